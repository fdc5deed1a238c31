namespace DataObjects.Model
{
    public enum IntervalDatePosition
    {
        Left,
        Split,
        Right,
        Hide,
        Inside,
        Above,
        Below
    }
    public enum IntervalDurationFormat
    {
        Days,
        Weeks
    }
    public enum IntervalDurationPosition
    {
        Below,
        Inside,
        Hide
    }

    public enum IntervalTextPosition
    {
        Left,
        Center,
        Inside = Center,
        Right,
        FarLeft,
        Above,
        Below
    }

    public enum ShowMilestoneDate
    {
        Show,
        Hide
    }
    
    public enum TimebandPositionDefinition
    {
        Top,
        Middle,
        Bottom,
        Down = Bottom,
        Custom
    }
}
