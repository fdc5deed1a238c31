using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace MelneRia
{
    /// <summary>
    /// Date format switcher based on DateSeparator (/, -, .) and type of date settings (US or European style).
    /// </summary>
    public static class OtlDateFormatManager
    {
        /// <summary>
        /// General basic formats Us English US.
        /// </summary>
        private static List<string> _supportedDateFormatListUs_Basic = new List<string>
        {
            "MM/dd/yyyy", // 12/12/2008
            "M/yy", // 12/08
            "M/d/yyyy", // 12/1/2008
            "M/d/yy", // 12/1/08
            "MM/dd/yy", // 01/13/08
            "MMM d, yyyy", // Dec 1, 2008
            "ddd, MMM d, yyyy", // Mon, Dec 1, 2008
        };

        /// <summary>
        /// General basic formats for Europe.
        /// </summary>
        private static readonly List<string> _supportedDateFormatListEuropean_Basic = new List<string>
        {
            "dd/MM/yyyy", // 12/12/2008
            "yy/M", // 08/12
            "d/M/yy", // 1/12/08
            "d/M/yyyy", // 1/12/2008
            "dd/MM/yy", // 13/01/08
            "d MMM, yyyy", // 1 Dec, 2008
            "ddd dd/MM/yy", // Mon 01/12/08
        };


        //options
        private static readonly List<string> _supportedDateFormatListEuropean_separatorForwardSlash = new List<string>
        {
            "d/M/yyyy",          // 1/1/2009
            "d MMM", // 1 Jan
            "d MMM \"'\"yy",     // 1 Jan '08
            "d MMM, yyyy",     // 1 Jan, 2009
            "d MMMM", // 1 January
            "d MMMM yyyy",       // 1 January 2009
            "d/M",               // 1/1
            "d/M/yy",            // 1/1/09
            "d MMMM yyyy",       // 1 January 2009
            "dd MMMM yyyy",      // 14 January 2009
            "dd/MM",             // 01/09
            "dd/MM/yy",          // 01/01/09
            "dd/MM/yyyy",        // 01/01/2009
            "ddd yy MMM dd", // Sun 09 Jan 01
            "ddd d MMM \"'\"yy", // Sun 1 Jan '09
            "ddd d/MM", // Sun 1/01
            "ddd d/MM/yy", // Sun 1/01/09
            "ddd d/MMM", // Sun 1/Jan
            "ddd dd MMM \"'\"yy",// Sun 11 Jan '09
            "ddd dd/MM/yy",      // Sun 06/01/09
            "ddd MM/dd",         // Sun 01/06
            "ddd yy/MM/dd",      // Sun 09/01/06
            "MM/dd",             // 01/13
            "MMM d",             // Jan 1
            "MMMM d",            // January 1
            "yy MMM dd",// 09 Jan 01
            "yy/M",              // 08/1
            "yy/M/d",            // 08/1/1
            "yy/MM/dd",          // 08/01/01
            "yyyy MMMM d", // 2009 January 16
            "yyyy/M/d",          // 2009/1/16
            "yyyy/MM",           // 2009/01
            "yyyy/MM/d",         // 2009/01/16
            "yyyy/MMM",          // 2008/Jan
            "yyyy/MMM/d",        // 2008/Dec/1
            "MMM yyyy",          // jan 2007
            "yyyy/MM/dd",        // 2008/12/01
            "yyyy MMM d",        // 2009 Feb 19
            "yyyy MMM dd"        // 2001 Feb 23
        };

        /// <summary>
        /// Each list's positions are the indexes that GetFormatByIndex and FormatDate resolve.
        /// Inserting, removing or reordering entries changes which format an existing index
        /// selects. Entries are not unique within or across the lists.
        /// </summary>
        private static readonly List<string> _supportedDateFormatListUs_separatorForwardSlash = new List<string>
        {
            "MM/dd/yyyy",
            "dd MMMM, yyyy",  // 14 January, 2009
            "ddd M/d",            // Sun 1/6
            "ddd M/d/yy",         // Sun 1/6/09
            "ddd MMM d",          // Sun Jan 6
            "ddd MMM d, \"'\"yy", // Sun Jan 6, '09
            "ddd, MMM d, yyyy",
            "M/d",                // 1/6
            "M/d/yy",             // 1/6/09
            "M/d/yyyy",           // 1/6/2009
            "M/yy",               // 1/09
            "M/yyyy",             // 1/2009
            "MM/dd",              // 01/06
            "MM/dd/yy",           // 01/06/09
            "MMM d",              // Jan 6
            "MMM d \"'\"yy",      // Jan 6 '09
            "MMM d, yyyy",
            "MMM yyyy",           // jan 2007,
            "MMMM d, yyyy",       // January 6, 2009
            "MMMM dd, yyyy",      // January 14, 2009
            "MMMM yyyy",      // January 2009
            "yy/M",               // 09/1
            "yy/MM/dd",           // 09/01/06
            "yyyy",               // 2009 (numeric)
            "yyyy/MM/dd",         // 2009/01/06 (numeric)
            "yyyy/MMM" //2001/Dec
        };

        /// <summary>
        /// General formats English European with '-'.
        /// </summary>
        private static readonly List<string> _supportedDateFormatListEuropean_separatorDash = new List<string>
        {
            "d-M-yyyy",          // 1-1-2009
            "d MMM", // 1 Jan
            "d MMM \"'\"yy",     // 1 Jan '08
            "d MMM,yyyy",     // 1 Jan,2009
            "d MMMM", // 1 January
            "d MMMM yyyy",       // 1 January 2009
            "d-M",               // 1-1
            "d-M-yy",            // 1-1-09
            "d MMMM yyyy",       // 1 January 2009
            "dd MMMM yyyy",      // 14 January 2009
            "dd-MM-yyyy",        // 01-01-2009
            "ddd yy MMM dd", // Sun 09 Jan 01
            "ddd d MMM \"'\"yy", // Sun 1 Jan '09
            "ddd d-MM", // Sun 1-01
            "ddd d-MM-yy", // Sun 1-01-09
            "ddd d-MMM", // Sun 1-Jan
            "ddd dd MMM \"'\"yy",// Sun 11 Jan '09
            "ddd dd-MM-yy",      // Sun 06-01-09
            "ddd dd-MM",         // Sun 06-01
            "ddd MM-dd",         // Sun 01-06
            "ddd yy-MM-dd",      // Sun 09-01-06
            "ddd, d MMM, yyyy",      // Fri, 28 Aug, 2009-user defined
            "d-M-yy",            // 6-1-09 (user defined)
            "MMM d",             // Jan 1
            "MMMM d",            // January 1
            "yy MMM dd",// 09 Jan 01
            "yy-M-d",            // 08-1-1
            "yy-MM-dd",          // 08-01-01
            "yyyy MMMM d", // 2009 January 16
            "yyyy-M-d",          // 2009-1-16
            "yyyy-MM",           // 2009-01
            "yyyy-MM-d",         // 2009-01-16
            "MMM-yyyy",          // jan-2007
            "yyyy-MMM",          // 2008-Jan
            "yyyy-MMM-d",        // 2008-Dec-1
            "yyyy-MMM-dd",        // 2008-Dec-01
            "yyyy-MM-dd",        // 2008-12-01
            "yyyy MMM d",        // 2009 Feb 19
            "yyyy MMM dd"        // 2001 Feb 23
        };

        /// <summary>
        /// The index order rule of the slash lists applies here too. yyyy-MM-dd sits at two
        /// positions, so a format string maps back to more than one index; IndexOf would return the
        /// first.
        /// </summary>
        private static readonly List<string> _supportedDateFormatListUs_separatorDash = new List<string>
        {
            "MM-dd-yyyy",
            "dd MMMM, yyyy",  // 14 January, 2009
            "ddd M-d",            // Sun 1-6
            "ddd M-d-yy",         // Sun 1-6-09
            "ddd MMM d",          // Sun Jan 6
            "ddd MMM d, \"'\"yy", // Sun Jan 6, '09
            "ddd, MMM d, yyyy",
            "dd-MMM-yy",
            "M-d",                // 1-6
            "M-d-yy",             // 1-6-09
            "M-d-yyyy",           // 1-6-2009
            "M-yy",               // 1-09
            "MM-dd",              // 01-06
            "MM-dd-yy",           // 01-06-09
            "MMM d",              // Jan 6
            "MMM d \"'\"yy",      // Jan 6 '09
            "MMM d, yyyy",
            "MMM-yyyy",           // jan-2007,
            "MMMM d, yyyy",       // January 6, 2009
            "MMMM dd, yyyy",      // January 14, 2009
            "MMMM yyyy",      // January 2009
            "yy-M",               // 09-1
            "yy-MM-dd",           // 09-01-06
            "yyyy-MM-dd",
            "yyyy-MMM" ,//2001-Dec
            "yyyy-MM-dd"
        };

        /// <summary>
        /// General formats English European with '.'.
        /// </summary>
        private static readonly List<string> _supportedDateFormatListEuropean_separatorDot = new List<string>
        {
            "dd.MM.yyyy",
            "d MMM", // 1 Jan
            "d MMM \"'\"yy",     // 1 Jan '08
            "d MMM,yyyy",
            "d MMMM", // 1 January
            "d MMMM yyyy",       // 1 January 2009
            "d.M.yy",
            "d.M",               // 1.1
            "d.M.yy",            // 1.1.09
            "d.M.yyyy",
            "d MMMM yyyy",       // 1 January 2009
            "dd MMMM yyyy",      // 14 January 2009
            "dd.MM",             // 01.09
            "dd.MM.yy",          // 01.01.09
            "dd.MM",             // 01.09
            "dd.MM.yyyy",        // 01.01.2009
            "ddd yy MMM dd", // Sun 09 Jan 01
            "ddd d MMM \"'\"yy", // Sun 1 Jan '09
            "ddd d.MM", // Sun 1.01
            "ddd d.MM.yy", // Sun 1.01.09
            "ddd d.MMM", // Sun 1.Jan
            "ddd dd MMM \"'\"yy",// Sun 11 Jan '09
            "ddd dd.MM.yy",      // Sun 06.01.09
            "ddd dd.MM",         // Sun 06.01
            "ddd dd.MM.yy",      // Sun 06.01.09
            "ddd MM.dd",         // Sun 01.06
            "ddd yy.MM.dd",// Sun 09.01.06
            "ddd, d MMM, yyyy", // Fri, 28 Aug, 2009 user defined
            "MM.dd",             // 01.13
            "MMM d",             // Jan 1
            "MMMM d",            // January 1
            "yy MMM dd",// 09 Jan 01
            "yy.M",              // 08.1
            "yy.M.d",            // 08.1.1
            "yy.MM.dd",          // 08.01.01
            "yyyy MMMM d", // 2009 January 16
            "yyyy.M.d",          // 2009.1.16
            "yyyy.MM",           // 2009.01
            "yyyy.MM.d",         // 2009.01.16
            "MMM.yyyy",          // jan.2007
            "yyyy.MMM",          // 2008.Jan
            "yyyy.MMM.d",        // 2008.Dec.1
            "yyyy.MMM.dd",        // 2008.Dec.15
            "yyyy.MM.dd",        // 2008.12.01
            "yyyy MMM d",        // 2009 Feb 19
            "yyyy MMM dd"        // 2001 Feb 23
        };


        /// <summary>
        /// The same index rule applies, and yyyy.MM.dd appears twice. The lists differ in length,
        /// so an index valid for one separator or style may be out of range for another.
        /// </summary>
        private static readonly List<string> _supportedDateFormatListUs_separatorDot = new List<string>
        {
            "MM.dd.yyyy",
            "dd MMMM, yyyy",  // 14 January, 2009
            "ddd M.d",            // Sun 1.6
            "ddd M.d.yy",         // Sun 1.6.09
            "ddd MMM d",          // Sun Jan 6
            "ddd MMM d, \"'\"yy", // Sun Jan 6, '09
            "ddd, MMM d, yyyy",
            "dd.MMM.yy",
            "M.d",                // 1.6
            "M.d.yy",             // 1.6.09
            "M.d.yyyy",           // 1.6.2009
            "M.yy",               // 1.09
            "M.yyyy",             // 1.2009
            "MM.dd",              // 01.06
            "MM.dd.yy",           // 01.06.09
            "MMM d",              // Jan 6
            "MMM d \"'\"yy",      // Jan 6 '09
            "MMM d, yyyy",
            "MMMM d, yyyy",       // January 6, 2009
            "MMM.yyyy",           // jan.2007,
            "MMMM dd, yyyy",      // January 14, 2009
            "MMMM yyyy",      // January 2009
            "yy.M",               // 09.1
            "yy.MM.dd",           // 09.01.06
            "yyyy.MM.dd",         // 2009.01.06 (numeric)
            "yyyy.MMM" , //2001.Dec
            "yyyy.MM.dd"
        };

        /// <summary>
        /// True if <c>dateFormat</c> is one of basic formats.
        /// </summary>
        /// <param name="dateFormat"></param>
        /// <returns></returns>
        public static bool IsBasicFormatUS(string dateFormat)
        {
            // This is an exact, case-sensitive match against the US basic list, so a null or
            // differently spaced format returns false. No string is in both basic lists, so this
            // and IsBasicFormatEuropean are never both true.
            return _supportedDateFormatListUs_Basic.Any(i => i == dateFormat);
        }

        /// <summary>
        /// This is the same exact match against the European basic list. Every basic format also
        /// appears in the matching slash list.
        /// </summary>
        public static bool IsBasicFormatEuropean(string dateFormat)
        {
            return _supportedDateFormatListEuropean_Basic.Any(i => i == dateFormat);
        }

        /// <summary>
        /// Gets the list of supported date formats based on date separator (must be treated as some sort of letter) and preferred
        /// number format to be used => US or European.
        /// </summary>
        /// <param name="separator">/, - or . preferred.</param>
        /// <param name="useEuropeanDateFormat">True for European formats.</param>
        /// <returns></returns>
        public static List<String> GetSupportedDateFormatList(char separator, bool useEuropeanDateFormat)
        {
            // Only '/', '-' and '.' are accepted. Any other character, including a space, falls
            // through to the throw below.
            switch (separator)
            {
                // slash, dot, dash
                case '/':
                    // The returned list is the shared static instance, not a copy. A caller that
                    // adds or removes items changes it for every later call and shifts the
                    // indexes.
                    return useEuropeanDateFormat ?
                        _supportedDateFormatListEuropean_separatorForwardSlash : _supportedDateFormatListUs_separatorForwardSlash;
                case '-':
                    return useEuropeanDateFormat ?
                        _supportedDateFormatListEuropean_separatorDash : _supportedDateFormatListUs_separatorDash;
                case '.':
                    return useEuropeanDateFormat ?
                        _supportedDateFormatListEuropean_separatorDot : _supportedDateFormatListUs_separatorDot;
            }
            // GetDateSeparatorFromDateFormat only ever returns one of the three accepted
            // characters, so its result never reaches this throw.
            throw new ArgumentException("Invalid date separator");
        }

        /// <summary>
        /// Returns format string for given index, using the date separator and European formatting.
        /// </summary>
        /// <param name="separator">Date separator.</param>
        /// <param name="useInternationalDateformat">Always use European date format.</param>
        /// <param name="dateTime">The date and time that will be displayed.</param>
        /// <param name="formatIndex">Index of format string that will be returned. </param>
        /// <returns>Formated datetime.</returns>
        public static string FormatDate(char separator, bool useInternationalDateformat, DateTime dateTime,
                                        int formatIndex)
        {
            // The index is resolved against the list for this separator and style, so the same
            // index gives different formats: 0 is MM/dd/yyyy for US slash but d/M/yyyy for
            // European slash.
            var formatString = GetFormatByIndex(separator, useInternationalDateformat, formatIndex);
            return FormatDate(dateTime, formatString);
        }

        /// <summary>
        /// Despite the name, this overload returns the format string itself, not a formatted date.
        /// </summary>
        public static string FormatDate(char separator, bool useInternationalDateFormat, int formatIndex)
        {
            return GetFormatByIndex(separator, useInternationalDateFormat, formatIndex);
        }

        public static string FormatDate(DateTime dateTime, string fmt)
        {
            // Month and day names come from the current culture. The separator argument here is
            // always '/', whatever separator chose fmt.
            return DataObjects.DateTimeUtils.OtlToString(dateTime, fmt, CultureInfo.CurrentCulture, '/');
        }

        /// <summary>
        /// Returns format string for given index, using the date separator and formatting style.
        /// </summary>
        /// <param name="dateSeparator">Date separator.</param>
        /// <param name="useEuropeanDateFormat">Always use European date format.</param>
        /// <param name="index">Index of formatting string.</param>
        /// <returns>Format to use for formatting DateTime.</returns>
        public static string GetFormatByIndex(char dateSeparator, bool useEuropeanDateFormat, int index)
        {
            // ElementAt on a List uses its indexer, so a negative index, or one at or past Count,
            // throws ArgumentOutOfRangeException.
            return GetSupportedDateFormatList(dateSeparator, useEuropeanDateFormat).ElementAt(index);
        }

        public static List<string> GetDisplayFormats(DateTime displayValue, char dateSeparator, bool useEuropeanDateFormat)
        {
            var dateFormatList = GetSupportedDateFormatList(dateSeparator, useEuropeanDateFormat);
            // This calls DateTime.ToString directly rather than FormatDate, so '/' in each format
            // becomes the current culture's date separator; under a '.' culture, January 6 with
            // M/d renders as 1.6. The result keeps the list's order, so display item i matches
            // format index i.
            return dateFormatList.Select(displayValue.ToString).ToList();
        }

        /// <summary>
        /// Retrieves DateSeparator from Date Format.
        /// </summary>
        /// <param name="dateFormat"></param>
        /// <returns></returns>
        public static char GetDateSeparatorFromDateFormat(string dateFormat)
        {
            // IndexOfAny returns whichever of these occurs first in the string, not first in this
            // array, so dd.MM-yyyy yields '.'. A null dateFormat throws.
            var items = new[] {'/', '-', '.'};

            var found = dateFormat.IndexOfAny(items);

            if (found == -1)
            {
                // A format with none of the three, such as MMMM yyyy, yields '/', which
                // GetSupportedDateFormatList accepts.
                return items[0]; // default is the forward slash
            }

            return dateFormat.Substring(found, 1).ToCharArray()[0];
        }
    }
}
