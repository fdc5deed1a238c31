namespace LanlaRo
{
	public enum TodayMarkerPosition
	{
		Hide,
		Above,
		Below
	}
}
