/*
 * Binds the general task pane to three inputs from the caller: the timeline settings, the scale
 * settings and the timeline's UTC start date. Properties are grouped by region (timeband, time
 * scale, elapsed time and today marker, left and right end caps). Each reads and writes one field
 * of those settings objects through SetProperty. The start date is only read, to render a sample
 * of the time-scale date format. The two time-scale setters add a rule: when SetProperty returns
 * true, they also raise the dependent sample or interval-name property as an internal-rule change.
 */
using System;
using System.Drawing;
using LanlaRo;

namespace Otl.ViewModels
{
    /// <summary>The timeline settings (timeband, time scale, elapsed time, today marker, end caps) shown in the general task pane.</summary>
    public class TimelineGeneralSettingsUIWrapper : UIWrapperBase
    {
        /// <summary>
        /// These settings objects are passed in by the constructor's caller, and the setters change
        /// them in place; nothing is copied here.
        /// </summary>
        private readonly TimelineSettings _timelineSettings;
        private readonly ScaleSettings _scaleSettings;
        /// <summary>
        /// Used only to format the sample. DateTime is a value type, so later changes to the
        /// timeline's start do not reach this field.
        /// </summary>
        private readonly DateTime _timelineUtcStartDate;

        public TimelineGeneralSettingsUIWrapper(TimelineSettings timelineSettings, ScaleSettings scaleSettings, DateTime timelineUtcStartDate)
        {
            _timelineSettings = timelineSettings;
            _scaleSettings = scaleSettings;
            _timelineUtcStartDate = timelineUtcStartDate;
        }

        #region Timeband

        /// <summary>
        /// The timeband font properties all target TimebandFontSettings. TimebandColor is a
        /// separate field on the timeline settings.
        /// </summary>
        public string TimebandFontName
        {
            get { return _timelineSettings.TimebandFontSettings.FontName; }
            set { SetProperty(TimebandFontName, value, v => _timelineSettings.TimebandFontSettings.FontName = v); }
        }

        public int TimebandFontSize
        {
            get { return _timelineSettings.TimebandFontSettings.FontSize; }
            set { SetProperty(TimebandFontSize, value, v => _timelineSettings.TimebandFontSettings.FontSize = v); }
        }

        public bool TimebandFontIsBold
        {
            get { return _timelineSettings.TimebandFontSettings.IsBold; }
            set { SetProperty(TimebandFontIsBold, value, v => _timelineSettings.TimebandFontSettings.IsBold = v); }
        }

        public bool TimebandFontIsItalic
        {
            get { return _timelineSettings.TimebandFontSettings.IsItalic; }
            set { SetProperty(TimebandFontIsItalic, value, v => _timelineSettings.TimebandFontSettings.IsItalic = v); }
        }

        public bool TimebandFontIsUnderlined
        {
            get { return _timelineSettings.TimebandFontSettings.IsUnderlined; }
            set { SetProperty(TimebandFontIsUnderlined, value, v => _timelineSettings.TimebandFontSettings.IsUnderlined = v); }
        }

        public Color TimebandForegroundColor
        {
            get { return _timelineSettings.TimebandFontSettings.ForegroundColor; }
            set { SetProperty(TimebandForegroundColor, value, v => _timelineSettings.TimebandFontSettings.ForegroundColor = v); }
        }

        public Color TimebandColor
        {
            get { return _timelineSettings.TimebandColor; }
            set { SetProperty(TimebandColor, value, v => _timelineSettings.TimebandColor = v); }
        }

        #endregion

        #region Time scale

        /// <summary>The month format of the time scale; TimescaleDateFormatSample shows it on the timeline start date.</summary>
        public string TimescaleDateFormat
        {
            get { return _scaleSettings.DateFormat; }
            set
            {
                // The sample is raised only when SetProperty returns true, so a set that
                // SetProperty turns down raises no sample change.
                if (SetProperty(TimescaleDateFormat, value, v => _scaleSettings.DateFormat = v))
                {
                    OnPropertyChangedByInternalRules(nameof(TimescaleDateFormatSample));
                }
            }
        }

        public string TimescaleDateFormatSample
        {
            // Formats the start date with the current format string under the thread's current
            // culture, since ToString gets no provider. For example, a start in March with format
            // MMM gives Mar under an English culture. A single-character string that is not a
            // standard format specifier throws FormatException here.
            get { return _timelineUtcStartDate.ToString(TimescaleDateFormat); }
        }

        public ScaleInterval TimescaleScaleInterval
        {
            get { return _scaleSettings.IntervalType; }
            set
            {
                // Mirrors TimescaleDateFormat: on a change, the name view is raised as well, so
                // controls bound to the name refresh.
                if (SetProperty(TimescaleScaleInterval, value, v => _scaleSettings.IntervalType = v))
                {
                    OnPropertyChangedByInternalRules(nameof(TimescaleScaleIntervalName));
                }
            }
        }

        /// <summary>The scale interval by name, as ScaleIntervalToBooleanConverter's radio buttons give it back (null from the one unchecked).</summary>
        public string TimescaleScaleIntervalName
        {
            get { return TimescaleScaleInterval.ToString(); }
            set
            {
                // A null value is ignored, so only a value naming an interval changes it.
                if (value != null)
                {
                    // The name must match a ScaleInterval member exactly, because Enum.Parse is
                    // called without ignoring case; any other string throws ArgumentException.
                    // Assigning through TimescaleScaleInterval also raises
                    // TimescaleScaleIntervalName again on a change.
                    TimescaleScaleInterval = (ScaleInterval)Enum.Parse(typeof(ScaleInterval), value);
                }
            }
        }

        #endregion

        #region Elapsed time and today marker

        /// <summary>
        /// Each elapsed-time and today-marker property maps one to one onto a field of the timeline
        /// settings.
        /// </summary>
        public ElapsedTimeStyle ElapsedTimeStyle
        {
            get { return _timelineSettings.ElapsedTimeStyle; }
            set { SetProperty(ElapsedTimeStyle, value, v => _timelineSettings.ElapsedTimeStyle = v); }
        }

        public Color ElapsedTimeColor
        {
            get { return _timelineSettings.ElapsedTimeColor; }
            set { SetProperty(ElapsedTimeColor, value, v => _timelineSettings.ElapsedTimeColor = v); }
        }

        public TodayMarkerPosition TodayMarkerPosition
        {
            get { return _timelineSettings.TodayMarkerPosition; }
            set { SetProperty(TodayMarkerPosition, value, v => _timelineSettings.TodayMarkerPosition = v); }
        }

        public Color TodayMarkerColor
        {
            get { return _timelineSettings.TodayMarkerColor; }
            set { SetProperty(TodayMarkerColor, value, v => _timelineSettings.TodayMarkerColor = v); }
        }

        #endregion

        #region Left end cap

        /// <summary>
        /// The left cap is backed by LeftCapsIsVisible and StartYearFont. The right cap region
        /// mirrors it with RightCapsIsVisible and EndYearFont.
        /// </summary>
        public bool LeftCapsIsVisible
        {
            get { return _timelineSettings.LeftCapsIsVisible; }
            set { SetProperty(LeftCapsIsVisible, value, v => _timelineSettings.LeftCapsIsVisible = v); }
        }

        public string LeftCapsFontName
        {
            get { return _timelineSettings.StartYearFont.FontName; }
            set { SetProperty(LeftCapsFontName, value, v => _timelineSettings.StartYearFont.FontName = v); }
        }

        public int LeftCapsFontSize
        {
            get { return _timelineSettings.StartYearFont.FontSize; }
            set { SetProperty(LeftCapsFontSize, value, v => _timelineSettings.StartYearFont.FontSize = v); }
        }

        public bool LeftCapsFontIsBold
        {
            get { return _timelineSettings.StartYearFont.IsBold; }
            set { SetProperty(LeftCapsFontIsBold, value, v => _timelineSettings.StartYearFont.IsBold = v); }
        }

        public bool LeftCapsFontIsItalic
        {
            get { return _timelineSettings.StartYearFont.IsItalic; }
            set { SetProperty(LeftCapsFontIsItalic, value, v => _timelineSettings.StartYearFont.IsItalic = v); }
        }

        public bool LeftCapsFontIsUnderlined
        {
            get { return _timelineSettings.StartYearFont.IsUnderlined; }
            set { SetProperty(LeftCapsFontIsUnderlined, value, v => _timelineSettings.StartYearFont.IsUnderlined = v); }
        }

        public Color LeftCapsForegroundColor
        {
            get { return _timelineSettings.StartYearFont.ForegroundColor; }
            set { SetProperty(LeftCapsForegroundColor, value, v => _timelineSettings.StartYearFont.ForegroundColor = v); }
        }

        #endregion

        #region Right end cap

        /// <summary>
        /// The right-cap properties match the left ones one for one, and a change to one side never
        /// touches the other.
        /// </summary>
        public bool RightCapsIsVisible
        {
            get { return _timelineSettings.RightCapsIsVisible; }
            set { SetProperty(RightCapsIsVisible, value, v => _timelineSettings.RightCapsIsVisible = v); }
        }

        public string RightCapsFontName
        {
            get { return _timelineSettings.EndYearFont.FontName; }
            set { SetProperty(RightCapsFontName, value, v => _timelineSettings.EndYearFont.FontName = v); }
        }

        public int RightCapsFontSize
        {
            get { return _timelineSettings.EndYearFont.FontSize; }
            set { SetProperty(RightCapsFontSize, value, v => _timelineSettings.EndYearFont.FontSize = v); }
        }

        public bool RightCapsFontIsBold
        {
            get { return _timelineSettings.EndYearFont.IsBold; }
            set { SetProperty(RightCapsFontIsBold, value, v => _timelineSettings.EndYearFont.IsBold = v); }
        }

        public bool RightCapsFontIsItalic
        {
            get { return _timelineSettings.EndYearFont.IsItalic; }
            set { SetProperty(RightCapsFontIsItalic, value, v => _timelineSettings.EndYearFont.IsItalic = v); }
        }

        public bool RightCapsFontIsUnderlined
        {
            get { return _timelineSettings.EndYearFont.IsUnderlined; }
            set { SetProperty(RightCapsFontIsUnderlined, value, v => _timelineSettings.EndYearFont.IsUnderlined = v); }
        }

        public Color RightCapsForegroundColor
        {
            get { return _timelineSettings.EndYearFont.ForegroundColor; }
            set { SetProperty(RightCapsForegroundColor, value, v => _timelineSettings.EndYearFont.ForegroundColor = v); }
        }

        #endregion
    }
}
