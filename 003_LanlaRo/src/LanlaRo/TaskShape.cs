namespace LanlaRo
{
	public enum TaskShape
	{
		Rectangle,
		RoundedRectangle,
		Ellipse,
		Pentagon,
		Chevron,
		RightArrow,
		DoubleArrow,
		SnipDiagonalCornerRectangle,
		RoundDiagonalCornerRectangle
	}
}
