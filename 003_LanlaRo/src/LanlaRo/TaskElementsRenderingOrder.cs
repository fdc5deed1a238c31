namespace LanlaRo
{
	public enum TaskElementsRenderingOrder
	{
		Above,
		Below,
		Center,
		Left,
		Right
	}
}
