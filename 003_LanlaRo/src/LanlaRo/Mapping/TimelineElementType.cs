/*
 * Timeline parts get eight distinct values, 0 through 7. Each name after the first in a group is
 * an alias equal to that first name, so TimebandArea and Shape both compare equal to Timeband. A
 * switch over this type can take only one label per value, and ToString of an aliased value
 * returns one of its names, not necessarily the one used.
 */
namespace LanlaRo.Mapping
{
    public enum TimelineElementType
    {
        /// <summary>
        /// None is 0, so an unassigned field of this type reads as None, which is also Unknown.
        /// </summary>
        None,
        Unknown = None,
        Milestone,
        Task,
        Timeband,
        TimebandArea = Timeband,
        Shape = Timeband,
        LeftCaps,
        TimelineStartCap = LeftCaps,
        LeftEndCapText = LeftCaps,
        TimelineContainer = LeftCaps,
        RightCaps,
        TimelineEndCap = RightCaps,
        RightEndCapText = RightCaps,
        MilestonesArea = RightCaps,
        TodayMarker,
        IndicatorToday = TodayMarker,
        TodayMarkerText = TodayMarker,
        ElapsedTime,
        IndicatorElapsed = ElapsedTime,
        ElapsedTimeText = ElapsedTime,
        ElapsedTimeContainer = ElapsedTime,
        ElapsedRectangle,
        IndicatorElapsedRectangle = ElapsedRectangle,
        ElapsedTimeLabelText = ElapsedRectangle,
        TasksGroup = ElapsedRectangle
    }
}
