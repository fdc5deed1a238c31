/*
 * Two DateTime helpers: AsUtcDate relabels a value as UTC without shifting its clock time and
 * drops sub-millisecond ticks, and GetValueOrDefault replaces DateTime.MinValue with a fallback.
 */
using System;

namespace LanlaRo
{
    public static class ExtensionMethods
    {

		public static DateTime AsUtcDate(this DateTime date)
		{
            return new DateTime(date.Year, date.Month, date.Day, date.Hour, date.Minute, date.Second, date.Millisecond, DateTimeKind.Utc);
		}

		public static DateTime GetValueOrDefault(this DateTime date, DateTime defaultIfMinValue)
		{
			return date == DateTime.MinValue ? defaultIfMinValue : date;
		}
    }

}
