/*
 * Converts between parallel enums by casting the underlying integer, so each pair's members must
 * share numbering. ToScaleInterval subtracts one, mapping TimeScale value 3 to ScaleInterval value
 * 2, and the casts never reject undefined results.
 */
using DataObjects;
using DataObjects.Model;

namespace LanlaRo
{
	public static class Conversion
	{
		public static TaskShape ToTaskShape(this IntShapes shape)
		{
			return (TaskShape) shape;
		}

		public static TaskDurationPosition ToTaskDurationPosition(this IntervalDurationPosition duration)
		{
			return (TaskDurationPosition)duration;
		}

		public static TaskDurationFormat ToTaskDurationFormat(this IntervalDurationFormat format)
		{
			return (TaskDurationFormat) format;
		}

		public static ScaleInterval ToScaleInterval(this TimeScale value)
		{
			return ((ScaleInterval) (((int) value ) - 1));
		}
	}

}
