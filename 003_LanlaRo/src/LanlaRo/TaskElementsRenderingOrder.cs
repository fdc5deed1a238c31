/*
 * Five placements, 0 to 4; every other name, such as Middle or FreePop1, is an alias of one of
 * them.
 */
namespace LanlaRo
{
	public enum TaskElementsRenderingOrder
	{
		Above,
		AboveTimeband = Above,
		TitleMilestoneTimebandPercentageDate = Above,
		Below,
		BelowTimeband = Below,
		DatePercentageTimebandMilestoneTitle = Below,
		Center,
		InsideBottom = Center,
		Middle = Center,
		Left,
		InsideTop = Left,
		FreePop1 = Left,
		Right,
		InsideCenter = Right,
		FreePop2 = Right
	}
}
