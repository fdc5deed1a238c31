namespace LanlaRo
{
	public enum TodayMarkerPosition
	{
		Hide,
		None = Hide,
		Above,
		Top = Above,
		Up = Above,
		Below,
		Bottom = Below
	}
}
