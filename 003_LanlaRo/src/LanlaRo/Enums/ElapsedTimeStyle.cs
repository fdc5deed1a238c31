namespace LanlaRo
{
    public enum ElapsedTimeStyle
    {
        Hide,
        Thick,
        Thin
    }
}
