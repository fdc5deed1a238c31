namespace LanlaRo
{
	// The names after each member are aliases used by other versions of the code.
	// Ribbon.cs builds gallery ids, image names and usage counters from MilestoneStyle.ToString(),
	// and ToString() of a value with several names returns the one its binary search meets first:
	// the aliases declared before Flag, DownArrow and Star5Point (with those members' unchanged
	// numbers written out) keep ToString() returning the original names. Keep that layout.
	public enum MilestoneStyle
	{
		/// <summary>
		/// Implicit numbering counts from the member just before, whether or not that member is an
		/// alias: Rectangle is 3 because Connector is 2.
		/// </summary>
		Triangle,
		Default = Triangle,
		Diamond,
		FlagStyle = 2,
		Curly = 2,
		Flag = 2,
		CenterTimebar = Flag,
		Connector = Flag,
		Rectangle,
		RoundedRectangle,
		TrapezoidFlipped,
		Parallelogram,
		Chevron,
		Teardrop,
		Leaf,
		UpArrow,
		Arrow = 11,
		DownArrow = 11,
		/// <summary>
		/// Cross is 12 because DownArrow is 11.
		/// </summary>
		Cross, 
		Star = 13,
		Star5Point = 13,
		/// <summary>
		/// Star8Point is 14 and Heart is 15, so Circle's written 16 is a new value.
		/// </summary>
		Star8Point,
		Heart,
		// New: RendererV2.TaskDatesAndMilestoneShapes.cs only; no circular milestone shape exists above.
		Circle = 16
	}
}
