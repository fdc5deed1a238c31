namespace LanlaRo
{
	public enum TaskPercentageCompletedPosition
	{
		Hide,
		None = Hide,
		Off = Hide,
		Inside,
		InsideBottom = Inside,
		InTask = Inside,
		TextCenter = Inside,
		Center_Left = Inside,
		Left,
		InsideTop = Left,
		OutsideLeft = Left,
		OutsideStartDate = Left,
		Top_Left = Left,
		Right,
		InsideCenter = Right,
		OutsideRight = Right,
		OutsideEndDate = Right,
		OutTaskRight = Right,
		Bottom_Left = Right,
		Above,
		AboveCenter = Above,
		/// <summary>
		/// This refers ahead to Below, which is 5 because Bottom_Right, just before it, aliases
		/// Above (4).
		/// </summary>
		AboveTimeband = Below, // just above the timeband: below a task above it (MainRendering's pass before the task shape)
		OutsideLeftBottom = Above,
		Bottom_Right = Above,
		/// <summary>
		/// Below is 5 only while the member just above it equals 4. Center_Right's 6 is the first
		/// value after Hide through Below (0 to 5).
		/// </summary>
		Below,
		BelowCenter = Below,
		BelowTimeband = Above, // just below the timeband: above a task below it
		OutsideRightBottom = Below,
		Top_Right = Below,
		// New: RendererV2.TaskDatesAndMilestoneShapes.cs AdjustTaskShapesForTwoElementsInside has it beside all six positions.
		Center_Right = 6
	}
}
