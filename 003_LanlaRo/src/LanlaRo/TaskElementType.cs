/*
 * Four selectable task parts, numbered 0 to 3 in declaration order.
 */
namespace LanlaRo
{
	public enum TaskElementType
	{
		Title,
		Date,
		Duration,
		PercentageCompleted,
	}
}
