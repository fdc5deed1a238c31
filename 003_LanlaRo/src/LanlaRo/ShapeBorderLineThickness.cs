/*
 * Four distinct thicknesses, 0 to 3; None, Thin, OnePoint, Standard, TwoPoints and Thick are
 * aliases.
 */
namespace LanlaRo
{
	public enum ShapeBorderLineThickness
	{
		NoLine,
		None = NoLine,
		OnePointAndHalf,
		Thin = OnePointAndHalf,
		OnePoint = OnePointAndHalf,
		TwoPointsAndQuarter,
		Standard = TwoPointsAndQuarter,
		TwoPoints = TwoPointsAndQuarter,
		ThreePoints,
		Thick = ThreePoints
	}
}
