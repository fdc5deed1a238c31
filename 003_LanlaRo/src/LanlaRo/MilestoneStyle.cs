namespace LanlaRo
{
	public enum MilestoneStyle
	{
		Triangle,
		Diamond,
		Flag,
		Rectangle,
		RoundedRectangle,
		TrapezoidFlipped,
		Parallelogram,
		Chevron,
		Teardrop,
		Leaf,
		UpArrow,
		DownArrow,
		Cross, 
		Star5Point,
		Star8Point,
		Heart
	}
}
