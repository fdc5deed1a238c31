namespace LanlaRo
{
	public enum TaskPercentageCompletedPosition
	{
		Hide,
		Inside,
		Left,
		Right,
		Above,
		Below
	}
}
