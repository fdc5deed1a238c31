namespace LanlaRo
{
    public enum ScaleInterval
    {
        Days,
        Weeks,
        Months,
        Quarters,
        Years,
        IsoWeeks
    }
}
