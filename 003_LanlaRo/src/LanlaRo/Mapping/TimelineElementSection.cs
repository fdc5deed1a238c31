namespace LanlaRo.Mapping
{
    public enum TimelineElementSection
    {
        MilestoneDate,
        MilestoneTitle,
        MilestoneConnector,
        MilestoneShape,
        TaskTitle,
        TaskDateLeft,
        TaskDateRight,
        TaskConnectorHorizontal,
        TaskConnectorVerticalLeft,
        TaskConnectorVerticalRight,
        TaskDuration,
        TaskShape,
        TaskPercentageOutside,
        TaskPercentageInside
    }
}
