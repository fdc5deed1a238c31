/*
 * Eight rendering styles numbered 0 to 7; Metro, at 0, is the default.
 */
namespace LanlaRo
{
	public enum TimelineConversionStyle
	{
		Metro,
		Modern,
		Gantt,
		Phases,
		Intervals,
		Leaf,
		Chronology,
		FlatOrGel
	}
}
