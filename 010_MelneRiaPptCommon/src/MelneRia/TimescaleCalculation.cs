using Microsoft.VisualBasic;
using System;

namespace MelneRia
{
    /// <summary>
    /// Each method returns an inclusive count of time-scale units between the two dates, so a range
    /// inside a single unit gives 1. A reversed range is not normalised.
    /// </summary>
    public class TimeScaleCalculation
    {
        #region Days
        /// <summary>
        /// Calculations for Days start date and End dates
        /// </summary>
        /// <param name="minimumDate">The minimum date.</param>
        /// <param name="maximumDate">The maximum date.</param>
        /// <returns></returns>
        public int DaysCalculation(DateTime minimumDate, DateTime maximumDate)
        {

            // Time of day is dropped first, so 23:00 on one day to 01:00 the next counts as 2
            // days.
            TimeSpan timeSpan = maximumDate.Date.Subtract(minimumDate.Date);
            return timeSpan.Days + 1;
        }
        #endregion


        #region Weeks
        /// <summary>
        /// Calculations of start date and end date for weeks.
        /// </summary>
        /// <param name="minimumDate">The minimum date.</param>
        /// <param name="maximumDate">The maximum date.</param>
        /// <returns></returns>
        public int WeeksCalculation(DateTime minimumDate, DateTime maximumDate)
        {
            // Time of day is kept here: 23:00 on day 1 to 01:00 on day 8 is 6 whole days, plus 1
            // gives 7, which is 1 week.
            TimeSpan timeSpan = maximumDate.Subtract(minimumDate);
            int days = timeSpan.Days + 1;
            // Partial weeks round up: 7 days give 1, 8 give 2, 15 give 3.
            return Convert.ToInt32(Math.Ceiling(days / (decimal)7));
        }
        #endregion

        #region Quarters
        /// <summary>
        /// Calculations for Quarters start date and End dates
        /// </summary>
        /// <param name="minimumDate">The minimum date.</param>
        /// <param name="maximumDate">The maximum date.</param>
        /// <returns></returns>
        public int QuartersCalculation(DateTime minimumDate, DateTime maximumDate)
        {
            // DateDiff counts calendar-quarter boundaries crossed, so the last day of March to the
            // first of April gives 1, reported as 2 quarters.
            var interval = Convert.ToInt32(DateAndTime.DateDiff(DateInterval.Quarter, minimumDate, maximumDate, FirstDayOfWeek.System, FirstWeekOfYear.System));
            return interval + 1;
        }
        #endregion

        #region Months
        /// <summary>
        /// Calculations for Months start date and End dates
        /// </summary>
        /// <param name="minimumDate">The minimum date.</param>
        /// <param name="maximumDate">The maximum date.</param>
        /// <returns></returns>
        public int MonthsCalculation(DateTime minimumDate, DateTime maximumDate)
        {
            int diffYear = maximumDate.Year - minimumDate.Year;
            // Days are ignored: November 30 to February 1 of the next year is 1*12 + (2 - 11) + 1
            // = 4 months.
            return (diffYear * 12) + (maximumDate.Month - minimumDate.Month) + 1;
        }
        #endregion


        #region Years
        /// <summary>
        /// Calculations for Years start date and End dates
        /// </summary>
        /// <param name="minimumDate">The minimum date.</param>
        /// <param name="maximumDate">The maximum date.</param>
        /// <returns></returns>
        public int YearCalculation(DateTime minimumDate, DateTime maximumDate)
        {
            int interval = 0;
            interval = maximumDate.Year - minimumDate.Year;
            // Different years count both ends, so one year apart gives 2. The same year gives 1. A
            // maximum year before the minimum year returns the negative difference unchanged.
            if (interval >= 1)
            {
                interval = interval + 1;
            }
            if (interval == 0)
            { interval = 1; }
            return interval;
        }
        #endregion
    }
}
