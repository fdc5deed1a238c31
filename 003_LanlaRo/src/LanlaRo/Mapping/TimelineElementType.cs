namespace LanlaRo.Mapping
{
    public enum TimelineElementType
    {
        None,
        Milestone,
        Task,
        Timeband,
        LeftCaps,
        RightCaps,
        TodayMarker,
        ElapsedTime,
        ElapsedRectangle
    }
}
