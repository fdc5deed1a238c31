namespace DataObjects.Model
{
    // Several versions of the code use different names for the same task-date position;
    // those names are aliases of the member they mean. Do not reorder: the numbers are stored.
    public enum IntervalDatePosition
    {
        Left,
        OutsideLeft = Left,
        OutsideStart = Left,
        OutsideStartDate = Left,
        OnLeft = Left,
        StartDate = Left,
        CombinedDateLeftOutside = Left,
        Split,
        Outside = Split,
        BothSides = Split,
        StartAndEndOnEachSide = Split,
        SplitInsideOutside = Split,
        SeparateDatesBothSides = Split,
        Middle = Split,
        OnRight = Split,
        Top_of_interval = Split,
        TopInside = Split,
        Beneath_the_interval = Split,
        NoOverlapInterval = Split,
        Right,
        OutsideRight = Right,
        OutsideEndDate = Right,
        WideInsideOutside = Right,
        MiddleRight = Right,
        SeparateCombinedDatesBothSides = Right,
        Bottom_of_interval = Right,
        AboveTaskIntervalNoIndent = Right,
        Hide,
        Hidden = Hide,
        None = Hide,
        Off = Hide,
        Center = Hide,
        Inside,
        InsideShape = Inside,
        InsideShapeCentered = Inside,
        InsideCenter = Inside,
        Centered = Inside,
        Integrated_into_title = Inside,
        MiddleJoin = Inside,
        BelowShape = Inside,
        CombinedDateCentered = Inside,
        Above,
        AboveStart = Above,
        AboveTimeband = Below, // just above the timeband: below a task above it (MainRendering's pass before the task shape)
        CombinedDateBothSides = Above,
        Below,
        BelowStart = Below,
        BelowTimeband = Above, // just below the timeband: above a task below it
        CombinedDateRightOutside = Below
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

    // Task-title position. Aliases as above; Hide and Centered are new (see the notes at them).
    public enum IntervalTextPosition
    {
        Left,
        OutsideLeft = Left,
        OutsideStartDate = Left,
        InsideTop = Left,
        BesideShape = Left,
        LeftOfTask = Left,
        Center,
        Inside = Center,
        Timeline_scale = Center,
        Middle = Center,
        NoOverlapInterval = Center,
        InsideCenter = Center,
        TextCenter = Center,
        Right,
        OutsideRight = Right,
        OutsideEndDate = Right,
        AboveCenter = Right,
        AboveShape = Right,
        RightOfTask = Right,
        FarLeft,
        Far_Left = FarLeft,
        Horizontal_connector = FarLeft,
        InsideBottom = FarLeft,
        AboveTaskIntervalNoIndent = FarLeft,
        Above,
        AboveStart = Above,
        AboveTimeband = Below, // just above the timeband: below a task above it (MainRendering's pass before the task shape)
        BelowShapeFromDate = Above,
        Below,
        BelowStart = Below,
        BelowTimeband = Above, // just below the timeband: above a task below it
        BelowShape = Below,
        // New: no free slot left for the title (TaskElementsPositionManager.GetFirstFreeSlot).
        Hide = 6,
        // The title inside (centred on) the task shape, as BrabetroStyle.TasksTextAndDateAreCentered and
        // AcceptChangesProcessor read it. RenderTaskTitleLegacy's far-left case (x = 16) is FarLeft.
        Centered = Center
    }

    public enum ShowMilestoneDate
    {
        Show,
        Hide
    }
    
    // TimebandVerticalPosition.SetQuickPosition handles only Top, Middle, Bottom and Custom,
    // so every other name is an alias of one of them.
    public enum TimebandPositionDefinition
    {
        Top,
        TimebandAtTop = Top,
        AboveTasks = Top,
        StayOnTop = Top,
        Middle,
        TimebandInMiddle = Middle,
        YCenter = Middle,
        BetweenMilestoneRowsExcludeOutsideText = Middle,
        PhasesStyle = Middle,
        ForceBelowMilestones = Middle,
        Bottom,
        Down = Bottom,
        Custom
    }
}
