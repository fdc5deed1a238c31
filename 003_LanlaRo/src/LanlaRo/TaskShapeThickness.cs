namespace LanlaRo
{
	public enum TaskShapeThickness
	{
		Thin,
		Regular,
		Thick
	}
}
