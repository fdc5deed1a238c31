using System;
using System.Globalization;

namespace DataObjects
{
    /// <summary>
    /// Date helpers shared by the model. Week maths uses the invariant calendar so results never
    /// depend on the current thread culture.
    /// </summary>
    public static class DateTimeUtils
    {
        public static String OtlToString(this DateTime value, String format, CultureInfo cultureInfo, char dateSeparator)
        {
            //The culture's DateTimeFormat may be read-only, which is why the Date Separator is set on a copy
            var dtfi = (DateTimeFormatInfo)cultureInfo.DateTimeFormat.Clone();
            // The "/" placeholder in a custom format is replaced by this separator, so formats
            // without "/" are unaffected.
            dtfi.DateSeparator = dateSeparator.ToString();
            return value.ToString(format, dtfi);
        }

        public static DateTime Min(this DateTime left, DateTime right)
        {
            // When the two are equal, left is returned. Comparison ignores Kind, so that choice
            // decides which Kind survives.
            return left <= right ? left : right;
        }

        public static DateTime Max(this DateTime left, DateTime right)
        {
            return left >= right ? left : right;
        }

        public static DateTime FirstDayOfMonth(this DateTime date)
        {
            return new DateTime(date.Year, date.Month, 1);
        }

        public static DateTime LastDayOfMonth(this DateTime date)
        {
            // DaysInMonth covers leap years, so a leap-year February ends on the 29th. The time is
            // midnight, so later times that day compare greater.
            return new DateTime(date.Year, date.Month, DateTime.DaysInMonth(date.Year, date.Month));
        }

        public static int GetIso8601WeekOfYear(this DateTime time)
        {
            // Seriously cheat.  If its Monday, Tuesday or Wednesday, then it'll 
            // be the same week# as whatever Thursday, Friday or Saturday are,
            // and we always get those right
            var day = Cal.GetDayOfWeek(time);
            // Adding 3 days never leaves the Monday-started week, so only the calendar's answer
            // for Mon–Wed near the year boundary is changed.
            if (day >= DayOfWeek.Monday && day <= DayOfWeek.Wednesday)
            {
                time = time.AddDays(3);
            }

            // Return the week of our adjusted day
            return Cal.GetWeekOfYear(time, CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);
        }

        /// <summary>
        /// Adds the given number of weeks to the date using the invariant calendar.
        /// </summary>
        /// <param name="date"></param>
        /// <param name="weekNumber"></param>
        /// <returns></returns>
        public static DateTime AddWeeksToDate(
            DateTime date,
            int weekNumber
            )
        {
            // A negative count moves backwards. A result outside the DateTime range throws
            // ArgumentOutOfRangeException.
            return Cal.AddWeeks(
                                   date,
                                   weekNumber
                               );
        }

        static readonly Calendar Cal = CultureInfo.InvariantCulture.Calendar;
    }
}
