namespace LanlaRo
{
    public enum TaskDurationPosition
    {
        Below,
        BelowShape = Below,
        /// <summary>
        /// This refers ahead to Above, so it equals 3. Above is 3 because None, just before it, is
        /// 2.
        /// </summary>
        BelowTimeband = Above, // just below the timeband: above a task below it
        Top = Below,
        OutsideLeft = Below,
        Inside, Centered = Inside,
        InsideBottom = Inside,
        InternalCenter = Inside,
        Scale = Inside,
        Middle = Inside,
        TextCenter = Inside,
        AboveShape = Inside,
        Center_Left = Inside,
        Hide, Hidden = Hide,
        None = Hide,
        Above,
        AboveCenter = Above,
        AboveTimeband = Below, // just above the timeband: below a task above it (MainRendering's pass before the task shape)
        Bottom = Above,
        OutsideRight = Above,
        Center = Above,
        /// <summary>
        /// Left is 4 because Center, the alias before it, is 3. Any alias inserted here changes
        /// Left and Right.
        /// </summary>
        Left,
        InsideTop = Left,
        OutsideStartDate = Left,
        Right,
        InsideCenter = Right,
        OutsideEndDate = Right,
        // New: RendererV2.TaskDatesAndMilestoneShapes.cs AdjustTaskShapesForTwoElementsInside has it beside Left, Right and Center_Left.
        Center_Right = 6
    }
}
