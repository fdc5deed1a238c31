// Stand-in for Microsoft.VisualBasic (not shipped by Mono here): the members the add-in calls.
using System;

namespace Microsoft.VisualBasic
{
    public enum DateInterval { Quarter }

    public enum FirstDayOfWeek { System }

    public enum FirstWeekOfYear { System }

    public static class Information
    {
        // A colour as Office stores it: red in the lowest byte.
        public static int RGB(int Red, int Green, int Blue)
        {
            return Math.Min(Blue, 255) << 16 | Math.Min(Green, 255) << 8 | Math.Min(Red, 255);
        }
    }

    public static class DateAndTime
    {
        // Counts the calendar quarter boundaries crossed between the two dates.
        public static long DateDiff(DateInterval Interval, DateTime Date1, DateTime Date2,
            FirstDayOfWeek DayOfWeek = FirstDayOfWeek.System, FirstWeekOfYear WeekOfYear = FirstWeekOfYear.System)
        {
            return (Date2.Year * 4L + (Date2.Month - 1) / 3) - (Date1.Year * 4L + (Date1.Month - 1) / 3);
        }
    }
}
