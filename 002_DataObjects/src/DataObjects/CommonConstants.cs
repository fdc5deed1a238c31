/*
 * Holds shared defaults for the data objects: font sizes, widths and heights, style flags, font
 * names, color parts, date limits, separators and regular-expression patterns for reading duration
 * text. Every member except F_TIMEBAND_POSITION is const, so callers compile its value into their
 * own assemblies and must be rebuilt when it changes. F_TIMEBAND_POSITION is the only field read
 * at run time.
 */
namespace DataObjects
{
    public static class CommonConstants
    {
        public const float F_VERTICAL_DELIMITER_TOP_OFFSET = 5;
        public const float F_VERTICAL_DELIMITER_HEIGHT = 25;
        public const float F_DEFAULT_TIMELINE_THICK_HEIGHT = 30;
        public const float F_DEFAULT_TIMELINE_THIN_HEIGHT = 20;
        /// <summary>
        /// These bounds equal the last and first entries of F_TIMEBAND_POSITION. Their sum is about
        /// 1.0, so the range is symmetric about 0.5.
        /// </summary>
        public const float F_TIMEBAND_POSITION_MAX_VALUE = 0.944450f;
        public const float F_TIMEBAND_POSITION_MIN_VALUE = 0.05555555f;
        /// <summary>
        /// Neighbouring entries of F_TIMEBAND_POSITION are ten of these steps apart, e.g. 0.944450
        /// - 0.8555606 = 0.0888894.
        /// </summary>
        public const float F_TIMEBAND_POSITION_INCREMENT = 0.008888945f;

        /// <summary>
        /// Eleven positions in descending order from the maximum to the minimum, with the midpoint
        /// 0.5000028 at index 5. As a plain static field, any caller can reassign it or change its
        /// elements, and every later reader sees that change.
        /// </summary>
        public static float[] F_TIMEBAND_POSITION = { 0.944450f, 0.8555606f, 0.7666711f, 0.6777817f, 0.5888922f, 0.5000028f, 0.4111133f, 0.3222239f, 0.2333344f, 0.1444450f, 0.05555555f };
        public const float F_MELNERIA_VERSION = 1.76f;
        public const float F_INTERVAL_TITLE_FONT_SIZE = 11;
        public const float F_INTERVAL_START_DATE_FONT_SIZE = 10;
        public const float F_INTERVAL_END_DATE_FONT_SIZE = 10;
        public const float F_MILESTONE_TITLE_FONT_SIZE = 11;
        public const float F_TODAY_MARKER_FONT_SIZE = 11;
        public const float F_MILESTONE_DATE_FONT_SIZE = 10;

        public const float F_TIMESCALE_YEAR_FONT_SIZE = 10;
        public const float F_TIMESCALE_DAYS_FONT_SIZE = 10;
        public const float F_TIMESCALE_WEEKS_FONT_SIZE = 10;
        public const float F_TIMESCALE_MONTHS_FONT_SIZE = 13;
        public const float F_TIMESCALE_QUARTERS_FONT_SIZE = 13;
        public const float F_TIMESCALE_YEARS_FONT_SIZE = 13;
        public const float F_TIMESCALE_THIN_BAND_FONT_SIZE = 10;

        public const float F_INTERVAL_TITLE_AND_DATES_HEIGHT = 18;

        public const float F_CHRONOLGY_TABLE_ITEM_FONT_SIZE = 12;
        public const float F_CHRONOLGY_TABLE_TITLE_FONT_SIZE = 14;
        public const float F_WATERMARK_FONT_SIZE = 10;
        public const float F_END_CAP_FONT_SIZE = 18;




        public const float F_MILESTONE_TITLE_WIDTH = 0;
        public const float F_INTERVAL_TITLE_WIDTH = 0;
        public const float F_INTERVAL_TITLE_DEFAULT_WIDTH = 180;
        public const float F_INTERVAL_DATAGRID_DEFAULT_CELL_FONT_EM_SIZE = 12.0F;
        public const float F_MILESTONE_DATAGRID_DEFAULT_CELL_FONT_EM_SIZE = 12.0F;
        public const float F_INTERVAL_MINIMUM_WIDTH = 4;

        public const int I_MILESTONE_FONT_COLOR_RGB = -1;
        public const int I_MILESTONE_DATE_FONT_COLOR_RGB = -1;
        public const int I_INTERVAL_TITLE_FONT_COLOR_RGB = -1;
        public const int I_INTERVAL_START_DATE_FONT_COLOR_RGB = -1;
        public const int I_INTERVAL_END_DATE_FONT_COLOR_RGB = -1;

        public const float F_INTERVAL_DURATION_FONT_SIZE = 8;

        public const bool B_MILESTONE_TITLE_BOLD = false;
        public const bool B_INTERVAL_TITLE_BOLD = false;
        public const bool B_MILESTONE_TITLE_ITALIC = false;
        public const bool B_MILESTONE_TITLE_UNDERLINE = false;
        public const bool B_MILESTONE_DATE_BOLD = false;
        public const bool B_MILESTONE_DATE_ITALIC = false;
        public const bool B_MILESTONE_DATE_UNDERLINE = false;
        public const bool B_INTERVAL_TITLE_ITALIC = false;
        public const bool B_INTERVAL_TITLE_UNDERLINE = false;
        public const bool B_INTERVAL_START_DATE_BOLD = false;
        public const bool B_INTERVAL_START_DATE_ITALIC = false;
        public const bool B_INTERVAL_START_DATE_UNDERLINE = false;
        public const bool B_INTERVAL_END_DATE_BOLD = false;
        public const bool B_INTERVAL_END_DATE_ITALIC = false;
        public const bool B_INTERVAL_END_DATE_UNDERLINE = false;

        public const float F_MILESTONE_DATE_WIDTH = 110;
        public const float F_MILESTONE_FLAG_TITLE_WIDTH = 120;

        public const string STR_TIMESCALE_YEAR_FONT_NAME = "Calibri";
        public const string STR_END_CAP_FONT_NAME = "Calibri";
        public const string STR_INTERVAL_START_DATE_FONT_NAME = "";
        public const string STR_INTERVAL_END_DATE_FONT_NAME = "";
        public const string STR_INTERVAL_TITLE_FONT_NAME = "";
        public const string STR_TODAY_MARKER_FONT_NAME = "Calibri";

        public const char CHAR_SEMICOLON_REPLACEMENT = ';';

        public const int I_COLOR_PLATE_R = 0;
        public const int I_COLOR_PLATE_G = 114;
        public const int I_COLOR_PLATE_B = 188;

        public const int I_TIMELINE_MINIMUM_DATE = 1;
        public const int I_TIMELINE_MAXIMUM_DATE = 2098;

        /// <summary>
        /// The two separators differ only in the dash: the first is a hyphen-minus and the second
        /// an en dash, each with one space on either side.
        /// </summary>
        public const string STR_INTERVAL_DATE_SEPARATOR1 = " - ";
        public const string STR_INTERVAL_DATE_SEPARATOR2 = " – ";

        public const int TASK_TEXT_ELEMENT_DISTANCE_TO_TASK_SHAPE = 3;

        public const int TASK_MAX_SHAPE_HEIGHT = 100;


        /// <summary>
        /// displayValue is anchored at the start and takes digits with an optional fraction plus
        /// trailing spaces. One unit group must then reach the end of the string. E.g. "2.5 weeks"
        /// gives displayValue "2.5 " and displayWeekFormat "weeks", while "2 fortnights" does not
        /// match.
        /// </summary>
        public const string STR_ENGLISH_DURATION_FORMATS_INCLUDE_NON_WORKING_DAYS__TRUE = @"(?<displayValue>^\d+(\.\d*)?\s*)((?<displayDayFormat>(days|day|d)\s*$)|(?<displayWeekFormat>(w|week|weeks)\s*$)|(?<displayMonthFormat>(months|month|mo)\s*$)|(?<displayQuarterFormat>(q|quarter|quarters)\s*$)|(?<displayYearFormat>(y|year|years)\s*$))";

        /// <summary>
        /// Same layout as the English pattern above, with German words for day, week, month,
        /// quarter and year units, e.g. "3 wochen" captures "3 " and the week group.
        /// </summary>
        public const string STR_GERMAN_DURATIN_FORMATS_INCLUDE_NON_WORKING_DAYS__TRUE = @"(?<displayValue>^\d+(\.\d*)?\s*)((?<displayDayFormat>(t|tag|tage)\s*$)|(?<displayWeekFormat>(w|woch|woche|wochen)\s*$)|(?<displayMonthFormat>(monat|monate|monaten)\s*$)|(?<displayQuarterFormat>(quartal|quartalen)\s*$)|(?<displayYearFormat>(j|jahr|jahren)\s*$))";

        public const float F_INTERVAL_SHAPE_DEFAULT_HEIGHT = 16;

        public const float F_INTERVAL_MINIMUM_HORIZONTAL_CONNECTOR_WIDTH = 15;

        /// <summary>
        /// Drops the quarter and year units but accepts more abbreviations, such as "m" and "mon"
        /// for months and "wk" for weeks. So "4 m" captures the month group here but does not match
        /// the __TRUE pattern.
        /// </summary>
        public const string STR_ENGLISH_DURATION_FORMATS_INCLUDE_NON_WORKING_DAYS__FALSE = @"(?<displayValue>^\d+(\.\d*)?\s*)((?<displayDayFormat>(days|day|d)\s*$)|(?<displayWeekFormat>(w|wk|wks|week|weeks)\s*$)|(?<displayMonthFormat>(m|mon|mons|mo|month|months)\s*$))";
        /// <summary>
        /// Keeps only the German day, week and month units. The outer group ends with an empty
        /// alternative, so a bare number such as "7" also matches, with no unit group captured.
        /// </summary>
        public const string STR_GERMAN_DURATIN_FORMATS_INCLUDE_NON_WORKING_DAYS__FALSE = @"(?<displayValue>^\d+(\.\d*)?\s*)((?<displayDayFormat>(t|tag|tage)\s*$)|(?<displayWeekFormat>(w|woch|woche|wochen)\s*$)|(?<displayMonthFormat>(monat|monate|monaten)\s*$)|)";


    }
}
