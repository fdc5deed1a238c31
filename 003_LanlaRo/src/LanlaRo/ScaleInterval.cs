namespace LanlaRo
{
    // Day, Week, ... are the names other versions of the renderers use. ToString() of a value with
    // several names returns the one its binary search meets first; each alias is declared before
    // the original name (numbers unchanged) so that ToString() keeps returning Days, Weeks, ...
    // (ScaleIntervalToBooleanConverter compares ToString() texts). Keep that layout.
    public enum ScaleInterval
    {
        Day = 0,
        Days = 0,
        Week = 1,
        Weeks = 1,
        Month = 2,
        Months = 2,
        Quarter = 3,
        Quarters = 3,
        Year = 4,
        Years = 4,
        ISOWeek = 5,
        IsoWeeks = 5,
        Iso8601Weeks = IsoWeeks,
        BusinessWeek = IsoWeeks,
        Ruler = IsoWeeks
    }
}
