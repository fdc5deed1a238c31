/*
 * Task parts are numbered 0 to 6, with Task-prefixed and other aliases. None is pinned to 7, so it
 * follows InsidePercentageCompleted (6) and shifts no existing value, and it is not the default 0,
 * which is Title.
 */
namespace LanlaRo
{
	public enum TaskElementTypeExtended
	{
		Title,
		LeftDate,
		TaskLeftDate = LeftDate,
		RightDate,
		TaskRightDate = RightDate,
		Duration,
		TaskDuration = Duration,
		Shape,
		TaskShape = Shape,
		Segment = Shape,
		OutsidePercentageCompleted,
		TaskPercentageCompletedOutside = OutsidePercentageCompleted,
		Percentage = OutsidePercentageCompleted,
		InsidePercentageCompleted,
		TaskPercentageCompletedInside = InsidePercentageCompleted,
		// New: no task element selected (CustomTaskPaneTask.xaml.cs GetSelectedTaskElement).
		None = 7
	}
}
