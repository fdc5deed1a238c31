namespace LanlaRo
{
    public enum MilestoneShapeSize
    {
        Small,
        Regular,
        Large
    }
}
