namespace LanlaRo
{
	public enum TodayMarkerPosition
	{
		Hide,
		None = Hide,
		Above,
		Top = Above,
		Up = Above,
		Below,
		Bottom = Below,
		// RendererV2.TaskDatesAndMilestoneShapes.cs RenderTasksLegacy names the two shown positions (via its TimelineTodayMarkerPosition alias).
		ShowAsHardLine = Below,
		/// <summary>
		/// This equals Above (1), so it cannot share a switch with Above, Top or Up.
		/// </summary>
		ShowAboveTimeband = Above
	}
}
