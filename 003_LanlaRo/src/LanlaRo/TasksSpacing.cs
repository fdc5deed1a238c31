/*
 * Three spacing levels, from Narrow (0, the default) to Wide (2).
 */
namespace LanlaRo
{
	public enum TasksSpacing
	{
		Narrow,
		Medium, 
		Wide
	}
}
