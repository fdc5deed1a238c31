namespace LanlaRo
{
	public enum TaskElementTypeExtended
	{
		Title,
		LeftDate,
		RightDate,
		Duration,
		Shape,
		OutsidePercentageCompleted,
		InsidePercentageCompleted
	}
}
