/*
 * NoBorder aliases Thin and OnePointAndHalf aliases Regular; Thick is 2.
 */
namespace LanlaRo
{
	public enum TaskShapeThickness
	{
		Thin,
		NoBorder = Thin,
		Regular,
		OnePointAndHalf = Regular,
		Thick
	}
}
