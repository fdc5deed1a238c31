namespace LanlaRo
{
	public enum ShapeBorderLineThickness
	{
		NoLine,
		OnePointAndHalf,
		TwoPointsAndQuarter,
		ThreePoints
	}
}
