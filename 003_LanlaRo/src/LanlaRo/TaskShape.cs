namespace LanlaRo
{
	// The names after each member are aliases used by other versions of the renderers
	// (chosen so that every switch over TaskShape keeps distinct case labels).
	// Ribbon.cs builds gallery ids, image names and usage counters from TaskShape.ToString(), and
	// ToString() of a value with several names returns the one its binary search meets first: the
	// aliases declared before Ellipse and Pentagon (with those members' unchanged numbers written
	// out) keep ToString() returning the original names. Keep that layout (adding or removing an alias moves
	// the search: check ToString() of every member afterwards).
	public enum TaskShape
	{
		Rectangle,
		Default = Rectangle,
		RoundedRectangle,
		Circle = RoundedRectangle,
		RoundedCornerSquare = 2,
		Ellipse = 2,
		/// <summary>
		/// Star is 2, the same value as Ellipse. A switch cannot have case labels for both, because
		/// duplicate constants do not compile.
		/// </summary>
		Star = Ellipse,
		Triangle = 3,
		Pentagon = 3,
		ArrowReverse = 4,
		Chevron = 4,
		ChevronRight = Chevron,
		/// <summary>
		/// RightArrow is 5 because ChevronRight is 4. Inserting an alias with another value here
		/// renumbers every later member.
		/// </summary>
		RightArrow,
		Parallelogram = RightArrow,
		Arrow_Right = RightArrow,
		DoubleArrow,
		Diamond = DoubleArrow,
		ChevronLeft = DoubleArrow,
		Arrow_Left = DoubleArrow,
		SnipDiagonalCornerRectangle,
		Trapezoid = SnipDiagonalCornerRectangle,
		Square = SnipDiagonalCornerRectangle,
		RoundDiagonalCornerRectangle,
		Arrow = RoundDiagonalCornerRectangle,
		// New shapes with no counterpart above (only in RendererV2.Layout.cs).
		Bar = 9,
		/// <summary>
		/// Bar and Wave are written out. If a member is inserted before Bar, they no longer follow
		/// on from Arrow (8).
		/// </summary>
		Wave = 10
	}
}
