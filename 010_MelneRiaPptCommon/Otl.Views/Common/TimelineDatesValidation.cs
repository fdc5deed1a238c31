/*
 * Parses and validates the date strings and titles users type for timeline milestones and
 * intervals. GetDateTimeFromInputString turns typed text into a date, falling back to the tag's
 * own date when parsing fails and fixing up the year when the format shows no year or only two
 * digits of it. SetYearCorrectCentury does that year fix-up. DateStringIsValid checks the same
 * kind of text without changing anything. The remaining helpers pick the display culture, check
 * title text and split an interval string into its start and end parts.
 */
using System;
using System.Globalization;
using System.Linq;
using DataObjects;
using log4net;

namespace MelneRia.Controller
{
    public class TimelineDatesValidation
    {
        /// <summary>
        /// Shared logger; the only entry it gets here is the parse-failure error in
        /// GetDateTimeFromInputString.
        /// </summary>
        public static ILog Logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// This function takes string date and parses it to obtain DateTime value.
        /// The task here is to get the current string representing date into datetime.
        /// If date is not parsed correctly, then the date part of the tag date is used
        /// and a log entry is made. 
        /// </summary>
        public static DateTime GetDateTimeFromInputString(string strInputDate, DateTime tagDateTime, string dateFormat, CultureInfo cultureInfo, char dateSeparator)
        {
            if (tagDateTime.ToString(dateFormat).Trim() == strInputDate.Trim())
            {
                return tagDateTime; // if the date string is equal to tag string, then return tagDate
            }
            DateTime newDateTime;
            DateTimeFormatInfo dtFormatInfo = cultureInfo.DateTimeFormat;
            // This sets the separator on the format object taken from cultureInfo itself, whereas
            // DateStringIsValid sets it on a clone.
            dtFormatInfo.DateSeparator = dateSeparator.ToString();
            if (!DateTime.TryParseExact(strInputDate, dateFormat, dtFormatInfo, DateTimeStyles.None, out newDateTime))
            {
                Logger.Error("Error parsing date time from Milestone text " + strInputDate);
                // On a failed parse, the tag's date is kept with its time of day dropped.
                newDateTime = new DateTime(tagDateTime.Year, tagDateTime.Month, tagDateTime.Day);
            }


            // With no year in the format, the parsed year is whatever TryParseExact supplies, so
            // the tag's year is used in its place.
            if (!dateFormat.Contains("y"))
            {
                int origYear = tagDateTime.Year;
                int newYear = newDateTime.Year;
                if (newDateTime.Year != tagDateTime.Year)
                {
                    newDateTime = new DateTime(tagDateTime.Year, newDateTime.Month, newDateTime.Day);
                    return newDateTime;
                }

                // Here the two years already match, so for four-digit years the result is
                // unchanged, e.g. 2024 and 2024 give 2000 + 24 = 2024.
                newYear = SetYearCorrectCentury(origYear, newYear);

                newDateTime = new DateTime(newYear, newDateTime.Month, newDateTime.Day);
                return newDateTime;
            }

            // A two-digit year is given the tag's century, e.g. tag year 1999 and parsed 2024 give
            // 1900 + 24 = 1924.
            if (!dateFormat.Contains("yyyy") && dateFormat.Contains("yy"))
            {
                int origYear = tagDateTime.Year;
                int newYear = newDateTime.Year;

                newYear = SetYearCorrectCentury(origYear, newYear);

                newDateTime = new DateTime(newYear, newDateTime.Month, newDateTime.Day);
                return newDateTime;
            }

            // if there is no m, single m, no d, single d, then return date without updating anything
            if (!dateFormat.ToLowerInvariant().Contains("d") &&
                !dateFormat.ToLowerInvariant().Contains("m") && newDateTime.Year == tagDateTime.Year)
            {
                newDateTime = new DateTime(tagDateTime.Year, tagDateTime.Month, tagDateTime.Day);
                return newDateTime;
            }
            return newDateTime;
        }

        /// <summary>
        /// Both cultures are built once, when the type is first initialized, so _ciLocal keeps the
        /// culture that was current at that time.
        /// </summary>
        private static readonly CultureInfo _ciLocal = new CultureInfo(CultureInfo.CurrentCulture.ToString());
        private static readonly CultureInfo _ci = new CultureInfo("en-US");

        public static string IntervalsValidationTitle(string value)
        {
            // Returns a message for the user, or "OK". Unlike MilestoneTitleIsValid, an empty or
            // blank title passes.
            if (value.Length > 200 || value.Contains(";"))
            {
                return "Please enter a valid Title.";
            }
            return "OK";
        }


        public static bool MilestoneTitleIsValid(string value)
        {
            return value.Trim() != "" && value.Length <= 200 && !value.Contains(";");
        }

        public static bool DateStringIsValid(string newDateString, DateTime originalDate, string dateFormat, CultureInfo cultureInfo, char dateSeparator)
        {
            // Text that still matches the original date in its formatted form counts as valid
            // before any parsing is tried.
            if (newDateString.Trim() == DateTimeUtils.OtlToString(originalDate, dateFormat, cultureInfo, dateSeparator).Trim())
            {
                return true;
            }

            DateTime newDate;
            DateTimeFormatInfo dtFormatInfo = (DateTimeFormatInfo)cultureInfo.DateTimeFormat.Clone();
            dtFormatInfo.DateSeparator = dateSeparator.ToString();
            bool valid = DateTime.TryParseExact(newDateString, dateFormat, dtFormatInfo, DateTimeStyles.None, out newDate);
            if (!valid)
            {
                return false;
            }
            // Even text that parses is rejected when its year is above 2098.
            return (newDate.Year >= 1 && newDate.Year <= 2098); 
        }

        public static CultureInfo GetCultureCiFormatted()
        {
            int useEuroFormat = OtlUserSettings.GetUseEuropeanDateFormat() ? 1 : 0;
            CultureInfo ci;

            // If the machine culture is en-US, the result is en-GB when the European setting is on
            // and en-US when it is off. For any other machine culture, the setting off gives en-US
            // and on gives the machine culture.
            if (_ciLocal.Name == _ci.Name && useEuroFormat == 0)
            {
                ci = _ci;
            }
            else if (_ciLocal.Name == _ci.Name && useEuroFormat == 1)
            {
                ci = new CultureInfo("en-GB");
            }
            else if (_ciLocal.Name != _ci.Name && useEuroFormat == 0)
            {
                ci = _ci;
            }
            else
            {
                ci = _ciLocal;
            }
            return ci;
        }

        public static string[] GetStartEndTimeFromIntervalDate(string intervalDate)
        {
            var dashSeparator1 = new[] { " - " };
            var dashSeparator2 = new[] { " – " };

            // For example, "01/02 - 03/04" gives ["01/02", "03/04"]. The split falls back to an en
            // dash only when no hyphen separator was found.
            string[] st = intervalDate.Split(dashSeparator1, StringSplitOptions.RemoveEmptyEntries);

            if (st.Length == 1)
            {
                // probably an en dash rather than a hyphen
                st = intervalDate.Split(dashSeparator2, StringSplitOptions.RemoveEmptyEntries);
            }
            if (st.Length == 2)
            {
                return new[] { st[0].Trim(), st[1].Trim() };
            }
            // With zero or more than two pieces, the array is returned as it is, without trimming.
            return st;
        }

        private static int SetYearCorrectCentury(int yearOriginal, int yearNewDate)
        {
            string stOriginalYear = yearOriginal.ToString(CultureInfo.InvariantCulture).ToLowerInvariant();
            string stNewDateYear = yearNewDate.ToString(CultureInfo.InvariantCulture).ToLowerInvariant();

            // Only four-digit parsed years change: the original year's century, or its decade for
            // a three-digit year, is kept, and the parsed year's last two digits are added to it.
            if (stNewDateYear.Length == 4 && stOriginalYear.Length == 4)
            {
                return yearNewDate = yearOriginal / 100 * 100 + (yearNewDate - yearNewDate / 100 * 100);
            }
            if (stNewDateYear.Length == 4 && stOriginalYear.Length == 3)
            {
                return yearNewDate = yearOriginal / 10 * 10 + (yearNewDate - yearNewDate / 100 * 100);
            }
            if (stNewDateYear.Length == 4 && stOriginalYear.Length <= 2)
            {
                return yearNewDate = yearNewDate - yearNewDate / 100 * 100;
            }
            return yearNewDate;
        }
    }
}
