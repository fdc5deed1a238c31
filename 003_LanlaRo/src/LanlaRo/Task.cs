/*
 * Models a timeline task as a serializable, observable object holding its dates, duration, shape,
 * colors, text positions and a shared CustomSettings object, plus the arithmetic that converts
 * between a start/end date pair and a duration value. Duration works in two modes chosen by
 * CustomSettings.IncludeNonWorkingDaysInDuration. Calendar mode handles days, weeks, months,
 * quarters and years, while business-day mode handles days, wks and mons counted through
 * WorkingDaysManager and CustomSettings.WorkingDays. GetDurationValueByEndDateAndDurationFormat
 * turns dates into a value, and GetTaskEndDateByDuration goes back from UtcStartDate and
 * DurationValue to an end date. Static helpers shift text positions by shape and pick contrasting
 * text colors, and TaskFactory creates a task whose shape comes from a style builder.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using DataObjects;
using DataObjects.Model;
using LanlaRo.Styles;
using MelneRia;

namespace LanlaRo
{
    /// <summary>
    /// Equality is field based and includes InternalId, which each constructor call sets to a new
    /// Guid. Two tasks built separately therefore never compare equal unless InternalId is copied
    /// from one to the other.
    /// </summary>
    [Serializable]
    public class Task : ObservableObject, IEquatable<Task>
    {
        //Represents the space between the task and the tasks before and after.
        public const int NarrowSpacingTask = 2;
        /// <summary>
        /// The three spacing values are written to CustomSettings.TasksSpacing by SetTasksSpacing.
        /// GetTaskSpacing reads them back using them as upper bounds.
        /// </summary>
        public const int MediumSpacingTask = 5;
        public const int WideSpacingTask = 10;
        /// <summary>
        /// Thickness values are stored in CustomSettings.ShapeHeight. GetTaskShapeThickness maps
        /// any height back to the nearest band at or above it.
        /// </summary>
        public const float ThinShapeThickness = 10f;
        public const float RegularShapeThickness = 16f;
        public const float ThickShapeThickness = 22f;
       
        private Color _color;
        /// <summary>
        /// Created eagerly so the many members that dereference CustomSettings work on a new task.
        /// The public setter can still replace it with another instance or null.
        /// </summary>
        private TaskSettings _customSettings = new TaskSettings();
        private int _index;
        private TaskShape _shape;
        private string _title;
        private DateTime _utcEndDate;
        private DateTime _utcStartDate;
        private double _durationValue;
        /// <summary>
        /// New tasks measure their duration in months until DurationFormat is changed.
        /// </summary>
        private TaskDurationFormat _durationFormat = TaskDurationFormat.months;
        private IntervalDatePosition _taskDatePosition;
        private IntervalTextPosition _taskTitlePosition;
        private TaskDurationPosition _taskDurationPosition;
        private Color _durationColor;
        private BrabetroDateFormat _dateFormat;
        private bool _isVisible = true;
        //there are some properties that will be automatically resized.
        private bool _taskTitleIsWider;
        private bool _taskDurationIsWider;
        private bool _taskDateIsWider;
        private bool _taskPercentageCompletedIsWider;
        /// <summary>
        /// Null means no completion value has been set. GetPercentageCompletedDisplay renders it as
        /// "-".
        /// </summary>
        private double? _percentageCompleted = null;

        private string _note;
        /// <summary>
        /// Requires an exact runtime type match, so an instance of a subclass never equals a plain
        /// Task even when every field matches.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((Task)obj);
        }

        /// <summary>
        /// Folds the same fields that Equals(Task) compares, so equal tasks produce equal hashes.
        /// Overflow wraps inside unchecked. Because the hash reads mutable fields, a task kept in a
        /// hash-based collection must not have these fields changed while it is stored there.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                int hashCode = _color.GetHashCode();
                hashCode = (hashCode * 397) ^ (_customSettings != null ? _customSettings.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ _index;
                hashCode = (hashCode * 397) ^ (int)_shape;
                hashCode = (hashCode * 397) ^ (_title != null ? _title.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ _utcEndDate.GetHashCode();
                hashCode = (hashCode * 397) ^ _utcStartDate.GetHashCode();
                hashCode = (hashCode * 397) ^ _durationValue.GetHashCode();
                hashCode = (hashCode * 397) ^ (int)_durationFormat;
                hashCode = (hashCode * 397) ^ (int)_taskDatePosition;
                hashCode = (hashCode * 397) ^ _durationColor.GetHashCode();
                hashCode = (hashCode * 397) ^ (_dateFormat != null ? _dateFormat.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ InternalId.GetHashCode();
                return hashCode;
            }
        }

        public Task()
        {
            // This is the only place the identity is created. It takes part in both Equals and
            // GetHashCode.
            InternalId = Guid.NewGuid();
        }

        public override void MarkOld()
        {
            // Cascades to the settings object first, so the task and its settings leave the
            // changed state together.
            CustomSettings.MarkOld();
            base.MarkOld();
        }

        [IgnoreDataMember]
        public TimeSpan Duration
        {
            // Uses only the date parts, so time of day is ignored and the span is exclusive. For
            // example, start Jan 1 and end Jan 10 give 9 days, whereas DurationValue in days
            // counts 10.
            get { return _utcEndDate.Date - _utcStartDate.Date; }            
        }

        public double DurationValue
        {
            get
            {
                // Zero serves as the "not yet computed" marker. The value is derived from the
                // dates and settings and cached straight into the field without a change
                // notification. A genuine zero result is recomputed on every read, and assigning 0
                // forces a fresh derivation. This read can throw when DurationFormat does not suit
                // the current mode.
                if (_durationValue == 0)
                    _durationValue = GetDurationValueByEndDateAndDurationFormat(DurationFormat, UtcStartDate,
                                                                                UtcEndDate,
                                                                                CustomSettings.
                                                                                    IncludeNonWorkingDaysInDuration,
                                                                                CustomSettings.WorkingDays);
                return _durationValue;
            }
            set { SetObservableProperty(ref _durationValue, value, () => DurationValue); }
        }

        public TaskDurationFormat DurationFormat
        {
            get
            {
                return _durationFormat;
            }
            set
            {
                SetObservableProperty(ref _durationFormat, value, () => DurationFormat);
            }
        }

       
        /// <summary>
        /// A plain auto property with no notification. It is part of equality and hashing.
        /// </summary>
        public Guid InternalId { get; set; }

        public int Index
        {
            get { return _index; }
            set { SetObservableProperty(ref _index, value, () => Index); }
        }

        public Color Color
        {
            get { return _color; }
            set { SetObservableProperty(ref _color, value, () => Color); }
        }

        public DateTime UtcStartDate
        {
            get { return _utcStartDate; }
            set
            {
                // Unlike UtcEndDate, the value is stored exactly as given, without AsUtcDate and
                // without raising a change notification.
                _utcStartDate = value;
            }
        }

        public string Note
        {
            get { return _note; }
            set { SetObservableProperty(ref _note, value, () => Note); }
        }

        public DateTime UtcEndDate
        {
            get { return _utcEndDate; }
            set
            {
                // The value is normalized through AsUtcDate before the observable comparison, so
                // the stored end date is always that normalized form.
                SetObservableProperty(ref _utcEndDate, value.AsUtcDate(), () => UtcEndDate);
            }
        }

        public string Title
        {
            get { return _title; }
            set
            {
                // Acts only on a real change. The cached TitleWidth is cleared before the new
                // title is stored, so any width computed for the old text is not reused.
                if (value!=_title)
                {
                    CustomSettings.TitleWidth = null; //title width changed. So we need to recalc the size of titlte and Mark slide as outOfSync.
                    SetObservableProperty(ref _title, value, () => Title);              
                }
            }
        }

        public TaskShape Shape
        {
            get { return _shape; }
            set { SetObservableProperty(ref _shape, value, () => Shape); }
        }

        /// <summary>
        /// Settings that can be set as defaults and then copied to different tasks and milestones
        /// </summary>
        public TaskSettings CustomSettings
        {
            // Settings can be shared or copied between tasks and milestones. Every setter below
            // that writes to CustomSettings affects whoever else holds the same instance.
            get { return _customSettings; }
            set { _customSettings = value; }
        }

        public IntervalDatePosition TaskDatePosition
        {
            get { return _taskDatePosition; }
            set { SetObservableProperty(ref _taskDatePosition, value, () => TaskDatePosition); }
        }

        public IntervalTextPosition TaskTitlePosition
        {
            get { return _taskTitlePosition; }
            set { SetObservableProperty(ref _taskTitlePosition, value, () => TaskTitlePosition); }
        }

        public TaskDurationPosition TaskDurationPosition
        {
            get
            {
                return _taskDurationPosition;
            }
            set
            {
                SetObservableProperty(ref _taskDurationPosition, value, () => TaskDurationPosition);
            }
        }

        public bool TaskTitleIsWider
        {
            get
            {
                return _taskTitleIsWider;
            }
            set
            {
                SetObservableProperty(ref _taskTitleIsWider, value, () => TaskTitleIsWider);
            }
        }
        public bool TaskDurationIsWider
        {
            get
            {
                return _taskDurationIsWider;
            }
            set
            {
                SetObservableProperty(ref _taskDurationIsWider, value, () => TaskDurationIsWider);
            }
        }
        public bool TaskDateIsWider
        {
            get
            {
                return _taskDateIsWider;
            }
            set
            {
                SetObservableProperty(ref _taskDateIsWider, value, () => TaskDateIsWider);
            }
        }
        public bool TaskPercentageCompletedIsWider
        {
            get
            {
                return _taskPercentageCompletedIsWider;
            }
            set
            {
                SetObservableProperty(ref _taskPercentageCompletedIsWider, value, () => TaskPercentageCompletedIsWider);
            }
        }

        public void SetTasksSpacing(TasksSpacing taskSpacing)
        {
            // Maps the enum to its stored number: Narrow to 2, Medium to 5, Wide to 10. Any other
            // enum value throws ArgumentOutOfRangeException.
            switch (taskSpacing)
            {
                case TasksSpacing.Narrow:
                    CustomSettings.TasksSpacing = NarrowSpacingTask;
                    break;
                case TasksSpacing.Medium:
                    CustomSettings.TasksSpacing = MediumSpacingTask;
                    break;
                case TasksSpacing.Wide:
                    CustomSettings.TasksSpacing = WideSpacingTask;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("taskSpacing invalid value");
            }
        }

        public TasksSpacing GetTaskSpacing()
        {
            // Thresholds make any stored number map to a band, not just the three constants. For
            // example, 0 or less gives Narrow, 3 gives Medium, and 7 gives Wide.
            if (CustomSettings.TasksSpacing <= NarrowSpacingTask)
            {
                return TasksSpacing.Narrow;
            }
            if (CustomSettings.TasksSpacing <= MediumSpacingTask)
            {
                return TasksSpacing.Medium;
            }
            return TasksSpacing.Wide;
        }

        public void SetTaskShapeThickness(TaskShapeThickness taskShapeHeight)
        {
            // Stores 10, 16 or 22 in CustomSettings.ShapeHeight. Values outside the enum throw.
            switch (taskShapeHeight)
            {
                case TaskShapeThickness.Thin:
                    CustomSettings.ShapeHeight = ThinShapeThickness;
                    break;
                case TaskShapeThickness.Regular:
                    CustomSettings.ShapeHeight = RegularShapeThickness;
                    break;
                case TaskShapeThickness.Thick:
                    CustomSettings.ShapeHeight = ThickShapeThickness;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("taskShapeHeight invalid value");
            }
        }

        public TaskShapeThickness GetTaskShapeThickness()
        {
            float shapeHeight = CustomSettings.ShapeHeight;
            // Banding like GetTaskSpacing: a height of 12 reads back as Regular, and 30 as Thick.
            if (shapeHeight <= ThinShapeThickness)
            {
                return TaskShapeThickness.Thin;
            }
            if (shapeHeight <= RegularShapeThickness)
            {
                return TaskShapeThickness.Regular;
            }
            return TaskShapeThickness.Thick;
        }

        public BrabetroDateFormat DateFormat
        {
            get { return _dateFormat; }
            // Stored without change notification, unlike most other properties.
            set { _dateFormat = value; }
        }
        
        public bool IsVisible
        {
            get { return _isVisible; }
            // Stored without change notification.
            set { _isVisible = value; }
        }

        [IgnoreDataMember]
        public bool IsHided
        {
            // Pure inverse of IsVisible. It is excluded from data contract serialization, so only
            // IsVisible is persisted.
            get { return !IsVisible; }
            set { IsVisible = !value; }
        }

        public double? PercentageCompleted
        {
            get { return _percentageCompleted; }
            set { SetObservableProperty(ref _percentageCompleted, value, () => this.PercentageCompleted); }
        }

        public string GetPercentageCompletedDisplay()
        {
            // Formats with at most one decimal in the current culture and no percent sign. For
            // example, 42.56 becomes "42.6", 50 becomes "50", and null becomes "-".
            return PercentageCompleted == null ? "-" : string.Format(CultureInfo.CurrentCulture, "{0:0.#}", PercentageCompleted);
        }
        public double? GetPercentageCompletedFromDisplay(string percentageDisplay)
        {
            // Inverse of the display form. Spaces and "%" are removed first, so "42.5 %" parses to
            // 42.5 when the current culture uses '.' as its decimal separator. The input must not
            // be null, since Replace is called on it.
            percentageDisplay = percentageDisplay.Replace(" ", "").Replace("%", "");

            if (percentageDisplay == "-")
                return null;

            // double.Parse uses the current culture. An empty string or any unparsable text lands
            // in the catch and yields null, the same result as "-".
            try
            {
                return double.Parse(percentageDisplay);
            }
            catch
            {
                return null;
            }
        }

        public Color GetPercentageCompletedDefaultBackColor()
        {
            // An explicit back color in the percentage font settings always wins over the
            // position-based defaults below.
            if (CustomSettings.PercentageCompletedFontSettings.BackColor.HasValue)
                return CustomSettings.PercentageCompletedFontSettings.BackColor ?? Color.Black;

            switch (CustomSettings.PercentageCompletedPosition)
            {
                case TaskPercentageCompletedPosition.Inside:
                    return Color.Black;
                case TaskPercentageCompletedPosition.Above:
                case TaskPercentageCompletedPosition.Below:
                    // Above and below the shape, the background is the task color darkened by 0.1.
                    // The other positions get black.
                    return ColorConversion.DarkenColor(Color, 0.1f);
                case TaskPercentageCompletedPosition.Left:
                case TaskPercentageCompletedPosition.Right:
                default:                    
                    return Color.Black;
            }
        }

        public void EnsureStartDateIsBeforeEndDate()
        {
            // When the start is after the end, one year is added to the end once, and the duration
            // value is then recomputed from the new dates. For example, start Nov 1 2023 and end
            // Feb 1 2023 become an end of Feb 1 2024. A gap larger than a year still leaves the
            // start after the end.
            if (UtcStartDate > UtcEndDate)
            {
                UtcEndDate = UtcEndDate.AddYears(1);
                DurationValue = GetDurationValueByEndDateAndDurationFormat(DurationFormat, this.UtcStartDate, this.UtcEndDate, CustomSettings.IncludeNonWorkingDaysInDuration, CustomSettings.WorkingDays);                
            }
        }

        public string GetDurationDisplay(string cultrureName)
        {
            // The number is formatted in the current culture, while the unit word comes from the
            // named culture. The unit is empty for unknown formats, which leaves a trailing space,
            // for example "3 ".
            return string.Format(CultureInfo.CurrentCulture, "{0:0.#} {1}", DurationValue, GetDurationShortFormatDisplay(cultrureName));
        }

        private string GetDurationShortFormatDisplay(string cultureName)
        {
            // Unit words are looked up by resource key in the requested culture and lowercased
            // with that culture's rules.
            var localized = new LocalizedStrings(cultureName);
            string durationValue = string.Format(CultureInfo.CurrentCulture, "{0:0.#}", DurationValue);
            // Singular is decided on the rounded text, not the raw number. For example, 0.96
            // formats as "1" and gets the singular word, while 1.2 gets the plural.
            bool isSingular = durationValue == "1";

            switch (DurationFormat)
            {
                case TaskDurationFormat.days:

                    return isSingular ? localized.Get("Day").ToLower(localized.Culture) : localized.Get("Days").ToLower(localized.Culture);

                case TaskDurationFormat.months:

                    return isSingular ? localized.Get("Month").ToLower(localized.Culture) : localized.Get("Months").ToLower(localized.Culture);

                case TaskDurationFormat.quarters:

                    return isSingular ? localized.Get("Quarter").ToLower(localized.Culture) : localized.Get("Quarters").ToLower(localized.Culture);

                case TaskDurationFormat.weeks:

                    return isSingular ? localized.Get("Week").ToLower(localized.Culture) : localized.Get("Weeks").ToLower(localized.Culture);

                case TaskDurationFormat.years:

                    return isSingular ? localized.Get("Year").ToLower(localized.Culture) : localized.Get("Years").ToLower(localized.Culture);

                case TaskDurationFormat.mons:

                    // The abbreviated formats are not looked up in the resources. Fixed
                    // abbreviations are lowercased instead.
                    return isSingular ? "Mon".ToLower(localized.Culture) : "Mons".ToLower();

                case TaskDurationFormat.wks:
                    return isSingular ? "Wk".ToLower(localized.Culture) : "Wks".ToLower();

                default:
                    return "";
            }
        }


        public string GetDurationDisplay()
        {
            // English-only counterpart of the culture-aware overload, for example "2.5 months" or
            // "1 wk".
            return string.Format(CultureInfo.CurrentCulture, "{0:0.#} {1}", DurationValue, GetDurationShortFormatDisplay());
        }

        private string GetDurationShortFormatDisplay()
        {
            var durationValue = string.Format(CultureInfo.CurrentCulture, "{0:0.#}", DurationValue);
            var isSingular = durationValue == "1";

            switch (DurationFormat)
            {
                case TaskDurationFormat.days:

                    return isSingular ? "day" : "days";

                case TaskDurationFormat.months:

                    return isSingular ? "month" : "months";

                case TaskDurationFormat.mons:

                    return isSingular ? "mon" : "mons";

                case TaskDurationFormat.quarters:

                    return isSingular ? "quarter" : "quarters";

                case TaskDurationFormat.weeks:

                    return isSingular ? "week" : "weeks";
                    
                case TaskDurationFormat.wks:
                    
                    return isSingular ? "wk" : "wks";

                case TaskDurationFormat.years:

                    return isSingular ? "year" : "years";

                default:
                    return "";
            }
        }

        public bool HasTwoElementsInside()
        {
            // True only when both the title and the date sit inside the shape. Duration and
            // percentage positions are not considered.
            return TaskTitlePosition == IntervalTextPosition.Inside &&
                   TaskDatePosition == IntervalDatePosition.InsideShape;
        }
        public bool TaskHasTextInsideShape()
        {
            // True when any one of the four text elements is placed inside the shape.
            return TaskTitlePosition == IntervalTextPosition.Inside ||
                   TaskDatePosition == IntervalDatePosition.InsideShape ||
                   TaskDurationPosition == TaskDurationPosition.Inside ||
                   CustomSettings.PercentageCompletedPosition == TaskPercentageCompletedPosition.Inside;
        }

        /// <summary>
        /// Reverses GetDurationValueByEndDateAndDurationFormat: it turns UtcStartDate and
        /// DurationValue into an end date, counting the start day as day one.
        /// </summary>
        public DateTime GetTaskEndDateByDuration()
        {
            double totalCalendarMonths;
            if (CustomSettings.IncludeNonWorkingDaysInDuration)
            {
                totalCalendarMonths = 0;
                switch (DurationFormat)
                {
                    case TaskDurationFormat.days:
                        // The end day is inclusive, hence the one-day subtraction. For example,
                        // start Jan 1 with 3 days gives Jan 3. A fractional value keeps its part
                        // of a day, so 2.5 days gives start plus 1.5 days.
                        return UtcStartDate.AddDays(DurationValue) - TimeSpan.FromDays(1);

                    case TaskDurationFormat.weeks:
                        // Weeks are seven calendar days each, so 2 weeks from a Monday end on the
                        // Sunday 13 days later.
                        return UtcStartDate.AddDays(DurationValue * 7) - TimeSpan.FromDays(1);

                    case TaskDurationFormat.months:
                        return GetDateByStartAndMonthDurationValue(UtcStartDate, DurationValue);

                    case TaskDurationFormat.quarters:
                        // Quarters and years are turned into calendar months and passed through
                        // the same month logic as months.
                        totalCalendarMonths = DurationValue * 3;
                        return GetDateByStartAndMonthDurationValue(UtcStartDate, totalCalendarMonths);

                    case TaskDurationFormat.years:
                        totalCalendarMonths = DurationValue * 12;
                        return GetDateByStartAndMonthDurationValue(UtcStartDate, totalCalendarMonths);
                }
            }
            else
            {
                double businessDaysDuration = DurationValue;
                // Business mode converts the value into a count of working days. A wk is one week
                // of working days, and a mon is four such weeks. With 5 working days, 2 mons
                // become 40 business days.
                int weekWorkingDays = WorkingDaysManager.GetWeekWorkingDaysNumber(CustomSettings.WorkingDays);
                switch (DurationFormat)
                {
                    // Days are used as is. Calendar-only formats also reach AddBusinessDaysToDate
                    // with the raw value treated as a day count, because they match no case.
                    case TaskDurationFormat.days:                       
                        break;
                    case TaskDurationFormat.wks:
                        businessDaysDuration = DurationValue * weekWorkingDays;
                        break;
                    case TaskDurationFormat.mons:
                        businessDaysDuration = DurationValue * weekWorkingDays * 4;
                        break;
                }
                return AddBusinessDaysToDate(UtcStartDate, businessDaysDuration, CustomSettings.WorkingDays);
            }

            // Reached only in calendar mode with a format outside the five handled cases, such as
            // wks or mons. The current end date is then returned unchanged.
            return UtcEndDate;
        }

        /// <summary>
        /// Counts forward from startDate so that startDate is business day one when it is a working
        /// day. The day count is truncated to an integer, so 7.8 behaves as 7. A count of zero
        /// returns startDate unchanged.
        /// </summary>
        private DateTime AddBusinessDaysToDate(DateTime startDate, double businessDays, int workingDays)
        {
            int weekWorkingDays = WorkingDaysManager.GetWeekWorkingDaysNumber(workingDays);            
            // Whole weeks of working days are jumped as seven calendar days each. If the
            // working-day count per week is zero, this integer division throws
            // DivideByZeroException.
            var weeks = (int)businessDays / weekWorkingDays;
            var daysMissing = (int)businessDays % weekWorkingDays;

            DateTime resultDate = startDate;
            resultDate = resultDate.AddDays(weeks * 7);
            if (weeks > 0 || daysMissing > 0)
            {
                // Stepping back one day makes the forward count below land inclusively on the
                // right day.
                resultDate = resultDate.AddDays(-1);
            }

            if (daysMissing > 0)
            {
                // Walks forward one day at a time and counts only working days. With Monday to
                // Friday working, starting Monday with 7 days: jump to next Monday, back to
                // Sunday, then Monday and Tuesday consume the 2 remaining days, giving Tuesday.
                // Starting Saturday with 1 day: back to Friday, then Saturday and Sunday are
                // skipped, giving Monday.
                while (daysMissing > 0)
                {
                    resultDate = resultDate.AddDays(1);
                    if (WorkingDaysManager.DayIsWorkingDay(workingDays, resultDate.DayOfWeek.ToString()))
                    {
                        daysMissing--;
                    }

                }
            }
            else
            {
                if (weeks > 0)
                {
                    // With an exact multiple of weeks, the day before the jump target may be
                    // non-working, so it backs up to the last working day. From Monday with 5
                    // days, the Sunday result moves back to Friday.
                    while (!WorkingDaysManager.DayIsWorkingDay(workingDays, resultDate.DayOfWeek.ToString()))
                    {
                        resultDate = resultDate.AddDays(-1);
                    }
                }                
            }

            return resultDate;
        }

        private DateTime GetDateByStartAndMonthDurationValue(DateTime startDate, double monthDurationValue)
        {
            DateTime result = DateTime.MinValue;
            // Whole months are added with AddMonths, which clamps to the end of shorter months.
            int totalCalendarMonthsInt = Convert.ToInt32(Math.Truncate(monthDurationValue));
            result = startDate.AddMonths(totalCalendarMonthsInt);
            // The fractional month is scaled by the length of the month reached, and one day is
            // removed to make the end inclusive. For example, Jan 15 plus 2.5 months gives Mar 15,
            // then 0.5 × 31 − 1 = 14.5 days, which is Mar 29 at noon. Jan 1 plus 3 months gives
            // Mar 31.
            double doubleDaysToAdd = monthDurationValue - Math.Truncate(monthDurationValue);
            var calendarDaysInMonth = DateTime.DaysInMonth(result.Year, result.Month);
            result = result.AddDays(doubleDaysToAdd * calendarDaysInMonth - 1);
            //when durationValue is integer, the result should the same for both modes calalendrar or business days, so, with this method we can ensure that.

            return result;
        }

        public static Color GetPercentageInsideDefaultColor()
        {
            // Returns a fixed color that does not depend on any task state.
            return Color.FromArgb(241, 230, 230);
        }

        /// <summary>
        /// This function is similar to WorkingDaysManager.CalculateDurationBetweenDates
        /// The difference is that WorkingDaysManager.CalculateDurationBetweenDates is for set the duration based on the start and End Dates and the current duration format
        /// This function is for calculating the durationValue (in number) based on oy start Date, End Date, Duration Format and workDays.
        /// </summary>
        /// <param name="durationFormat"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <param name="includeNonWorkingDays"></param>
        /// <param name="workingDays"></param>
        /// <returns></returns>
        public static double GetDurationValueByEndDateAndDurationFormat(TaskDurationFormat durationFormat, DateTime startDate, DateTime endDate, bool includeNonWorkingDays, int workingDays)
        {
            // In calendar mode only days, weeks, months, quarters and years are valid. In business
            // mode only days, wks and mons are valid. Any other combination throws
            // ArgumentException, including when called lazily from the DurationValue getter.
            if (includeNonWorkingDays)
            {
                double totalCalendarMonths = 0;
                // Adding one day makes the span inclusive. For example, Jan 1 to Jan 14 gives 14
                // days or 2 weeks. Times of day are kept, so they can add fractions.
                TimeSpan ts = endDate - startDate + TimeSpan.FromDays(1);
                switch (durationFormat)
                {
                    case TaskDurationFormat.days:
                        return ts.TotalDays;

                    case TaskDurationFormat.weeks:
                        return ts.TotalDays / 7;

                    case TaskDurationFormat.months:
                        return GetMonthsDurationByStartDateAndEndDate(startDate, endDate);

                    case TaskDurationFormat.quarters:
                        totalCalendarMonths = GetMonthsDurationByStartDateAndEndDate(startDate, endDate);
                        // Quarters and years are derived from the fractional month count, for
                        // example 6 months gives 2 quarters or 0.5 years.
                        return totalCalendarMonths / 3;

                    case TaskDurationFormat.years:
                        totalCalendarMonths = GetMonthsDurationByStartDateAndEndDate(startDate, endDate);
                        return totalCalendarMonths / 12;

                    default:
                        throw new ArgumentException("durationFormat");
                }
            }
            else
            {
                double durationValue = GetBusinessDaysBetweenTwoDates(startDate, endDate, workingDays);
                int weekWorkingDays = WorkingDaysManager.GetWeekWorkingDaysNumber(workingDays);
                switch (durationFormat)
                {

                    case TaskDurationFormat.days:
                        return durationValue;

                    case TaskDurationFormat.wks:
                        // Divides by working days per week. For example, 15 business days with 5
                        // working days give 3 wks, which matches the multiplication in
                        // GetTaskEndDateByDuration.
                        return durationValue / weekWorkingDays;

                    case TaskDurationFormat.mons:
                        // A mon is four weeks of working days, the same factor
                        // GetTaskEndDateByDuration multiplies by.
                        return durationValue / (4 * weekWorkingDays);

                    default:
                        throw new ArgumentException("durationFormat");
                }
            }
        }

        /// <summary>
        /// Counts working days between the two dates, both included. The parameter is the same
        /// working-day value the other members pass as workingDays: it is handed to
        /// GetWeekWorkingDaysNumber and DayIsWorkingDay.
        /// </summary>
        public static double GetBusinessDaysBetweenTwoDates(DateTime startDate, DateTime endDate, int weekWorkingDays)
        {
            int numberOfNonCalendarDaysPerWeek = 7 - WorkingDaysManager.GetWeekWorkingDaysNumber(weekWorkingDays);
            // The cast truncates partial days, so the time-of-day parts can shift the count by
            // one.
            var totalDays = (int)(endDate - startDate).TotalDays + 1;

            //calcula el número de semanas enteras. Por ejemplo, empezamos un jueves el día 15, y termina día 30, hay 24 / 7 = 3 semanas exactas.
            var totalWeeks = totalDays / 7;

            //Para el caso anterior, las 3 semanas enteras tendrán los sabados y domingos que no cuentan. es decir, 6 días no cuentan en las 3 semanas. O dicho de otra manera, 15 días si cuentan.
            //Restamos estos días no laborales.
            //Calculamos y restamos el número de días que faltan.
            //En este caso faltarán jueves,viernes,lunes y martes.
            var missingDays = totalDays % 7;
            // Each full week contains a fixed number of non-working days, which are subtracted in
            // one step. The leftover days are then checked one by one.
            totalDays -= totalWeeks * numberOfNonCalendarDaysPerWeek;

            DateTime currentDate = startDate;
            bool incrementDay = true;
            // The leftover days are checked either backwards from the end or forwards from the
            // start. Both walks visit the same weekdays, because the full weeks cover whole
            // seven-day cycles. Example with Monday to Friday working: Monday to the following
            // Wednesday is 10 days, 1 week and 3 leftover. 10 − 2 = 8, and walking back over
            // Wednesday, Tuesday and Monday removes nothing, giving 8.
            if ((int)startDate.DayOfWeek < (int)endDate.DayOfWeek)
            {
                currentDate = endDate;
                incrementDay = false;
            }

            while (missingDays > 0)
            {
                
              
                // The weekday is passed by name, as in AddBusinessDaysToDate.
                if (!WorkingDaysManager.DayIsWorkingDay(weekWorkingDays, currentDate.DayOfWeek + ""))
                {
                    totalDays--;
                }
                missingDays--;
                currentDate = currentDate.AddDays(incrementDay ? 1 : -1);
            }

            return totalDays;
        }

        public static double GetMonthsDurationByStartDateAndEndDate(DateTime startDate, DateTime endDate)
        {
            // Counts whole calendar months between the two months, then adds the day difference,
            // inclusive, as a fraction of the end month's length. Jan 1 to Mar 31 gives 2 + 31/31
            // = 3. Jan 20 to Feb 10, 2023 gives 1 + (10 − 20 + 1)/28 ≈ 0.68.
            var monthsDuration = (endDate.Year-startDate.Year)*12 + endDate.Month - startDate.Month;
            var daysInTheCurrentMonth = DateTime.DaysInMonth(endDate.Year, endDate.Month);
            return monthsDuration + ((endDate.Day - startDate.Day + 1) / Convert.ToDouble(daysInTheCurrentMonth));
        }

        /// <summary>
        /// Text next to a pointed end needs extra room. Pentagon and RightArrow shift only when
        /// isLeft is false, while Chevron and DoubleArrow shift on both sides. The shift is 0.37 ×
        /// height, for example 5.92 for a height of 16. A null minPosition stays null, and unlisted
        /// shapes throw.
        /// </summary>
        public static void CalcTaskTextHorizontalPositionByShape(TaskShape taskShape, float shapeHeight, ref float? minPosition, bool isLeft)
        {
            switch (taskShape)
            {
                case TaskShape.Pentagon:                    
                case TaskShape.RightArrow:
                    if (!isLeft)
                        minPosition += 0.37f * shapeHeight;
                    break;
                case TaskShape.Chevron:
                case TaskShape.DoubleArrow:
                    minPosition += 0.37f * shapeHeight;
                    break;
                case TaskShape.Rectangle:
                case TaskShape.RoundedRectangle:
                case TaskShape.Ellipse:
                case TaskShape.SnipDiagonalCornerRectangle:
                case TaskShape.RoundDiagonalCornerRectangle:
                    break;
                default:
                    throw new ArgumentException("brabetroTaskShape");
            }
        }


        /// <summary>
        /// Only the arrow shapes push text down, by 0.15 × height, for example 3.3 for a height of
        /// 22. The other listed shapes leave the position as it is, and unlisted shapes throw.
        /// </summary>
        public static void CalcTaskTextVerticalPositionByShape(TaskShape taskShape, float shapeHeight, ref float minPosition)
        {
            switch (taskShape)
            {
                case TaskShape.RightArrow:
                case TaskShape.DoubleArrow:
                    minPosition += 0.15f * shapeHeight;
                    break;
                case TaskShape.Rectangle:
                case TaskShape.RoundedRectangle:
                case TaskShape.Ellipse:
                case TaskShape.Pentagon:
                case TaskShape.Chevron:
                case TaskShape.SnipDiagonalCornerRectangle:
                case TaskShape.RoundDiagonalCornerRectangle:
                    break;
                default:
                    throw new ArgumentException("brabetroTaskShape");
            }
        }

        public static void ApplyTextSmartColor(Color slideColor, Color taskShapeColor, Color originalColor, TaskElementType elementType, object newElementPosition, object oldElementPosition, ref bool isSmartColorApplied, ref Color smartColor)
        {
            // The flag is reset first, so callers can rely on it reflecting only this call.
            isSmartColorApplied = false;
            // Text moved inside the shape gets a color contrasting with the shape fill, whatever
            // its original color.
            if (IsTaskElementMovedInsideShape(elementType, newElementPosition))
            {
                isSmartColorApplied = true;
                smartColor = Utils.GetContrastColor(taskShapeColor);
                return;

            }
            // Text outside the shape whose color matches the slide background would be invisible,
            // so it switches to a color contrasting with the slide.
            if (Utils.GetRgb(originalColor, false) == Utils.GetRgb(slideColor, false))
            {
                isSmartColorApplied = true;
                smartColor = Utils.GetContrastColor(slideColor);
                return;
            }            
            // Otherwise the original color is kept and the flag stays false.
            smartColor = originalColor;
        }

        private static bool IsTaskElementMovedInsideShape(TaskElementType elementType, object elementPosition)
        {            
            // elementPosition must be a boxed value of the position enum that matches elementType.
            // Unmatched element types return false.
            switch (elementType)
            {
                case TaskElementType.Title:
                    var newTitleTextPosition = (IntervalTextPosition)elementPosition;
                    if (newTitleTextPosition == IntervalTextPosition.Inside)
                    {
                        return true;
                    }
                    break;
                case TaskElementType.Date:
                    var newDatePosition = (IntervalDatePosition)elementPosition;                                                         
                    if (newDatePosition == IntervalDatePosition.InsideShape)
                    {
                        return true;
                    }
                    break;
                case TaskElementType.Duration:
                    var newDurationPosition = (TaskDurationPosition) elementPosition;
                    if (newDurationPosition == TaskDurationPosition.Inside)
                    {
                        return true;
                    }
                    break;
                case TaskElementType.PercentageCompleted:
                    var newPercentagePosition = (TaskPercentageCompletedPosition)elementPosition;
                    if (newPercentagePosition == TaskPercentageCompletedPosition.Inside)
                    {
                        return true;
                    }
                    break;                
            }
            return false;
        }

        /// <summary>
        /// Reports a move from inside to outside the shape. For dates, both inside variants count
        /// as the old inside state, but only InsideShape counts as still inside, so
        /// InsideShapeCentered to InsideShapeCentered reports true. PercentageCompleted is not
        /// handled and returns false.
        /// </summary>
        private static bool IsTaskElementMovedOutsideShape(TaskElementType elementType, object newElementPosition, object oldElementPosition)
        {                                      
            switch (elementType)
            {
                case TaskElementType.Title:
                    var newTitleTextPosition = (IntervalTextPosition)newElementPosition;
                    var oldTitleTextPosition = (IntervalTextPosition) oldElementPosition;
                    if (oldTitleTextPosition == IntervalTextPosition.Inside && newTitleTextPosition != IntervalTextPosition.Inside)
                    {
                        return true;
                    }
                    break;
                case TaskElementType.Date:
                    var newDatePosition = (IntervalDatePosition)newElementPosition;
                    var oldDatePosition = (IntervalDatePosition)oldElementPosition;
                    if (oldDatePosition == IntervalDatePosition.InsideShape || oldDatePosition == IntervalDatePosition.InsideShapeCentered)
                    {
                        if (newDatePosition != IntervalDatePosition.InsideShape)
                        {
                            return true;
                        }                        
                    }

                    break;
                case TaskElementType.Duration:
                    var newDurationPosition = (TaskDurationPosition)newElementPosition;
                    var oldDurationPosition = (TaskDurationPosition)oldElementPosition;
                    if (oldDurationPosition == TaskDurationPosition.Inside && newDurationPosition != TaskDurationPosition.Inside)
                    {
                        return true;
                    }
                    break;            
            }
            return false;
        }

        public bool Equals(Task other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            // The title is compared ordinally. Note, visibility, percentage, the wider flags and
            // the title and duration positions are not part of equality.
            return _color.Equals(other._color) && Equals(_customSettings, other._customSettings) && _index == other._index && _shape == other._shape && string.Equals(_title, other._title) && _utcEndDate.Equals(other._utcEndDate) && _utcStartDate.Equals(other._utcStartDate) && _durationValue.Equals(other._durationValue) && _durationFormat == other._durationFormat && _taskDatePosition == other._taskDatePosition && _durationColor.Equals(other._durationColor) && Equals(_dateFormat, other._dateFormat) && InternalId.Equals(other.InternalId);
        }
    }

    public static class TaskFactory
    {
        public static Task NewTask(TimeLineType timeLineType, bool isPlusEdition)
        {
            var task = new Task();
            // The builder is chosen by timeline type and edition. Only its default task shape is
            // copied onto the new task.
            var styleBuilder = StyleBuilderFactory.Create(timeLineType, isPlusEdition);
            task.Shape = styleBuilder.DefaultTaskShape;
            return task;
        }
    }
}
