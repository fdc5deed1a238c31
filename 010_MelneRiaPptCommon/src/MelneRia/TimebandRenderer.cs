namespace MelneRia
{
    using System;
    using System.Globalization;

    using DataObjects;

    using Microsoft.Office.Core;
    using Microsoft.Office.Interop.PowerPoint;

    using MelneRia.ShapeFormatters;

    using LanlaRo;

    /// <summary>
    ///     Renders time band.
    /// </summary>
    internal class TimebandRenderer : TimebandRendererBase
    {
        #region Constructors and Destructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="TimebandRenderer" /> class.
        /// </summary>
        /// <param name="slide">
        ///     The slide.
        /// </param>
        /// <param name="document">
        ///     The document.
        /// </param>
        public TimebandRenderer(Slide slide, OtlDocument document)
            : base(slide, document)
        {
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// The initialize.
        /// </summary>
        /// <returns>
        /// The System.Boolean.
        /// </returns>
        public override bool Initialize()
        {
            // Document adjustments run against the slide size before any band size, position or
            // scale parameter is worked out from the document.
            _doc.ExecuteInternalAdjustments(_slide.GetSlideSize());
            this.CalcTimebandSizeAndPosition();
            this.CalcTimelineRenderingParameters();

            return true;
        }

        /// <summary>
        ///     The DeleteTimebandShapes
        /// </summary>
        public void DeleteTimebandShapes()
        {
            this.EnsureInitialized();

            if (this._map == null || this._map.Timeband == null || this._map.Timeband.SegmentShapesNames == null)
            {
                return;
            }

            // Iterating over a copy lets each name be removed from the list inside the loop.
            var shapesNames = this._map.Timeband.SegmentShapesNames.ToArray();
            foreach (string shapeName in shapesNames)
            {
                this.DeleteShape(shapeName);
                this._map.Timeband.SegmentShapesNames.Remove(shapeName);
            }
        }

        /// <summary>
        ///     The RenderTimelineIntervals.
        /// </summary>
        public void RenderTimelineIntervals()
        {
            this.EnsureInitialized();

            var timescaleLeftPosition = this._bandXposition;
            var initialTimescaleLeftPosition = timescaleLeftPosition;

            var revisedEndDate = this._actualEndDate;
            // With 12 or fewer divisions each division is one interval unit. The calculation below
            // only changes step when there are more than 12.
            var step = 1;

            // This may change revisedEndDate depending on whether we have space to add an additional label.
            CalcTimelineDivisionsRenderingParameters(ref revisedEndDate, ref step);

            this.RenderTimelineIntervalsInternal(ref initialTimescaleLeftPosition, step);

            this.RenderTimelineIntervalsDividers();

            // Runs last so that every segment and label created above is already in
            // SegmentShapesNames.
            this.SendTimebansShapesToBack();
        }

        /// <summary>
        /// This causes the timeband to appear BEHIND the today marker.
        /// </summary>
        private void SendTimebansShapesToBack()
        {
            // Do not bother unless we have a current date marker on the timeline.
            if (String.IsNullOrWhiteSpace(_map.Timeband.TodayMarkerShapeName))
            {
                return;
            }

            // Send to the back in reverse order so that the start of the timeband always appears in by the left bracket.
            var timebandContainer = _map.Timeband.GetContainerShapeName();
            if (timebandContainer != null)
            {
                // Each send-to-back puts the shape behind everything else, so the shape sent last
                // ends up rearmost.
                foreach (var shapeName in _map.Timeband.SegmentShapesNames)
                {
                    if (!String.IsNullOrWhiteSpace(shapeName) && shapeName != timebandContainer)
                    {
                        SendShapeToBack(shapeName);
                    }
                }

                // The container is sent last so it lies behind all of its segments. It is skipped
                // in the loop so it is not sent twice.
                SendShapeToBack(timebandContainer);
            }
        }

        /// <summary>
        /// The SendShapeToBack
        /// </summary>
        /// <param name="segmentShapesName">
        /// The segment shapes name.
        /// </param>
        private void SendShapeToBack(string segmentShapesName)
        {
            var shape = _slide.GetShapeByNameSafe(segmentShapesName);
            if (shape != null)
            {
                shape.ZOrder(MsoZOrderCmd.msoSendToBack);
            }
        }

        #endregion

        #region Methods

        #region Timescale Calculation

        /// <summary>
        ///     The calc timescale rendering parameters.
        /// </summary>
        /// <param name="revisedEndDT">
        /// The revised end date/time. This could increase if we are able to render more decades in the space available. Shifted end date/time.
        /// </param>
        /// <param name="step">
        /// </param>
        private void CalcTimelineDivisionsRenderingParameters(ref DateTime revisedEndDT, ref int step)
        {
            // -- add remainder scales until minimum scale width achieved
            var initialGap = this.TimelineDivisionsCount;
            // Regroups more than 12 units into 7 to 12 divisions. The largest exact divisor from 7
            // to 11 wins. Otherwise the choice is the count needing the fewest padding units, with
            // ties going to the later candidate. Example: 26 units gives 9 divisions of step 3,
            // padded by 1 unit. Another example: 14 units gives 7 divisions of step 2.
            if (this.TimelineDivisionsCount > 12)
            {
                var minGap = 12;
                var remainder = initialGap % minGap;
                bool attempt = true;
                // This is the higher figure of the two
                var newTimelineDivisions = 12;
                if (remainder > 0)
                {
                    // This is now the number of units needed to pad the count up to a multiple of
                    // 12. For 26 it is 12 - 2 = 10.
                    remainder = 12 - remainder;
                    for (int j = 7; j < 12; j++)
                    {
                        var testremainder = this.TimelineDivisionsCount % j;
                        // Once an exact divisor has been found, inexact candidates are ignored. A
                        // later exact divisor still replaces it.
                        if (testremainder != 0 && attempt != false)
                        {
                            int difference = j - testremainder;

                            if (remainder >= difference)
                            {
                                newTimelineDivisions = j;
                                remainder = difference;
                            }
                        }
                        else if (testremainder == 0)
                        {
                            attempt = false;
                            newTimelineDivisions = j;
                        }
                    }
                }

                this.TimelineDivisionsCount = newTimelineDivisions;
                this.TimeScaleWidth = this._bandWidth / newTimelineDivisions;
                // Integer division. For 26 units over 9 divisions this gives 2, which is raised to
                // 3 below because 26 % 9 != 0.
                step = initialGap / newTimelineDivisions;
                // These are the padding units needed to fill the last division. For 26 over 9 it
                // is 9 - 8 = 1.
                var difference2 = newTimelineDivisions - initialGap % newTimelineDivisions;

                // shift end date by number of units that were added
                if (initialGap % newTimelineDivisions != 0)
                {
                    // Interval types not listed here leave step at the truncated quotient and the
                    // end date unchanged.
                    switch (this._doc.Style.ScaleSettings.IntervalType)
                    {
                        case ScaleInterval.Month:
                            step = step + 1;
                            revisedEndDT = this._actualEndDate.AddMonths(difference2);
                            break;
                        case ScaleInterval.Quarter:
                            step = step + 1;
                            revisedEndDT = this._actualEndDate.AddMonths(3 * difference2);
                            break;
                        case ScaleInterval.Year:
                            step = step + 1;
                            revisedEndDT = this._actualEndDate.AddYears(difference2);
                            break;
                        case ScaleInterval.Day:
                            step = step + 1;
                            revisedEndDT = this._actualEndDate.AddDays(difference2);
                            break;
                        case ScaleInterval.Week:
                        case ScaleInterval.ISOWeek:
                            step = step + 1;
                            revisedEndDT = this._actualEndDate.AddDays(7 * difference2);
                            break;
                    }
                }
                else
                {
                    revisedEndDT = this._actualEndDate;
                }
            }
            else
            {
                // With 12 or fewer divisions each one gets an equal share of the band.
                this.TimeScaleWidth = this._bandWidth / this.TimelineDivisionsCount;
            }
        }

        /// <summary>
        /// The render timeline_ intervals_internal.
        /// </summary>
        /// <param name="timeScaleLeftPosition">
        ///     The time scale left position.
        /// </param>
        /// <param name="step">The step.</param>
        private void RenderTimelineIntervalsInternal(ref float timeScaleLeftPosition, int step)
        {
            DateTime startDate = this._actualStartDate;
            DateTime prevDate = this._actualStartDate;
            float savedTimeScaleLeftPos = timeScaleLeftPosition;

            for (int i = 0; i < this.TimelineDivisionsCount; i++)
            {
                if (this._doc.Style.ScaleSettings.IntervalType == ScaleInterval.Month)
                {
                    // On the first pass startDate equals prevDate, so the first label sits at the
                    // band's left edge.
                    var diff = startDate - prevDate;
                    var daysDiff = diff.Days;

                    // Adding to previous value to get the whole additive distance. Reason is that PowerPoint messes up the starting pointer if you mess with the left position too much.
                    timeScaleLeftPosition = timeScaleLeftPosition + (this.OneDayRenderingWidth * daysDiff); 
                }
                else
                {
                    // Other interval types use a fixed division width measured from the saved
                    // starting position.
                    timeScaleLeftPosition = (i * this.TimeScaleWidth) + savedTimeScaleLeftPos;
                }

                this.RenderTimescaleValue(timeScaleLeftPosition, startDate, prevDate, i);

                prevDate = startDate;
                startDate = this.CalcNextTimescaleStartDate(startDate, this._doc.Style.ScaleSettings.IntervalType, step);
            }
        }

        /// <summary>
        /// Method to calculate what the next increment start date within the timeline visualization should be.
        /// </summary>
        /// <param name="actualDate">The start date of the current increment.</param>
        /// <param name="scaleType">The type of time interval being used to divide up the timeline.</param>
        /// <param name="step">The number of units (day, week, month, quarter, year) to advance by.</param>
        /// <returns>Date representing the adjusted start date.</returns>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        private DateTime CalcNextTimescaleStartDate(DateTime actualDate, ScaleInterval scaleType, int step)
        {
            switch (scaleType)
            {
                case ScaleInterval.Day:
                    return actualDate.AddDays(step);
                case ScaleInterval.Week:
                case ScaleInterval.ISOWeek:
                    return actualDate.AddDays(7 * step);
                case ScaleInterval.Month:
                    // AddMonths clamps to the end of shorter months, and later steps continue from
                    // the clamped day. For example, Jan 31 then becomes Feb 28 (or 29), then Mar
                    // 28.
                    return actualDate.AddMonths(step);
                case ScaleInterval.Quarter:
                    return actualDate.AddMonths(3 * step);
                case ScaleInterval.Year:
                    return actualDate.AddYears(step);
                default:
                    throw new ArgumentOutOfRangeException("scaleType");
            }
        }

        /// <summary>
        /// Method for rendering whatever intervals are necessary within the timeband to represent boundaries between time segments.
        /// </summary>
        private void RenderTimelineIntervalsDividers()
        {
            // Do nothing
        }

        #endregion

        #region Shape Rendering

        /// <summary>
        ///     Renders the timeband shape to the slide
        /// </summary>
        public void RenderTimeband()
        {
            this.EnsureInitialized();
            var isThin = this._doc.Style.TimelineSettings.IsThin;
            if (isThin)
            {
                // This overwrites the band height field for the thin style. RenderTimescaleValue
                // repeats the same choice instead of reading this field.
                this._bandHeight = CommonConstants.F_DEFAULT_TIMELINE_THIN_HEIGHT;
            }

            var rounded = this._doc.Style.TimelineSettings.TimebandIsRounded;

            var shapeType = rounded ? MsoAutoShapeType.msoShapeRoundedRectangle : MsoAutoShapeType.msoShapeRectangle;
            var timeBandShape = this._slide.Shapes.AddShape(shapeType, this._bandXposition, this._bandYposition, this._bandWidth, this._bandHeight);
            timeBandShape.MarkAsOtlShape();
            timeBandShape.Line.Visible = MsoTriState.msoFalse;
            timeBandShape.Shadow.Visible = MsoTriState.msoFalse;

            // format timeband
            var has3DEffect = this._doc.Style.TimelineSettings.Has3DEffect;
            IShapeFormatter formatter = ShapeFormatterFactory.Create(this._doc.TimeLineType, this._slide);
            if (has3DEffect)
            {
                formatter.ApplyTimeband3DStyle(timeBandShape, this._doc.Style.TimelineSettings.TimebandColor);
            }
            else
            {
                formatter.ApplyTimebandFlatStyle(timeBandShape, this._doc.Style.TimelineSettings.TimebandColor);
            }

            // Reduce the half circle corner size in Landmark timelines otherwise looks ridiculous.
            if (this._doc.TimeLineType == TimeLineType.Landmark && timeBandShape.Adjustments != null && timeBandShape.Adjustments.Count > 0)
            {
                timeBandShape.Adjustments[1] = 100;
            }

            timeBandShape.Fill.Transparency = 0;
            timeBandShape.Fill.Visible = MsoTriState.msoTrue;
            // Recording the name lets DeleteTimebandShapes and the z-order pass find the band
            // later.
            this._map.Timeband.SegmentShapesNames.Add(timeBandShape.Name);
        }

        /// <summary>
        ///     Displays timeline dates at given points.
        /// </summary>
        /// <param name="timeScaleLeftPosition">
        /// The time scale left position.
        /// </param>
        /// <param name="startDate">
        /// The start date.
        /// </param>
        /// <param name="prevDate">
        /// The prev date.
        /// </param>
        /// <param name="segmentNumber">
        /// The segment number.
        /// </param>
        private void RenderTimescaleValue(float timeScaleLeftPosition, DateTime startDate, DateTime prevDate, int segmentNumber)
        {
            var font = this._doc.Style.TimelineSettings.TimebandFontSettings;

            if (this._doc.Style.TimelineSettings.IsThin)
            {
                this.RenderTimescaleValueThin(timeScaleLeftPosition, startDate, prevDate, segmentNumber);
            }
            else
            {
                this.RenderTimescaleValueThick(segmentNumber, timeScaleLeftPosition);
            }

            var timebandHeight = this._doc.Style.TimelineSettings.IsThin ? CommonConstants.F_DEFAULT_TIMELINE_THIN_HEIGHT : this._bandHeight;
            var topPos = this._bandYposition;

            // Use text frame otherwise whole day doesn't display properly
            var timeScaleLabel = this._slide.Shapes.AddTextbox(MsoTextOrientation.msoTextOrientationHorizontal, timeScaleLeftPosition, topPos, this.TimeScaleWidth, timebandHeight);
            timeScaleLabel.MarkAsOtlShape();
            timeScaleLabel.TextFrame2.TextRange.ParagraphFormat.Bullet.Type = MsoBulletType.msoBulletNone;
            timeScaleLabel.SetShapeFont(font);
            timeScaleLabel.TextFrame2.WordWrap = MsoTriState.msoCTrue;
            SetShapeTextColor(timeScaleLabel, font.ForegroundColor);
            timeScaleLabel.TextFrame2.VerticalAnchor = MsoVerticalAnchor.msoAnchorMiddle;
            timeScaleLabel.TextFrame2.HorizontalAnchor = MsoHorizontalAnchor.msoAnchorNone;
            timeScaleLabel.TextFrame2.AutoSize = MsoAutoSize.msoAutoSizeNone;
            timeScaleLabel.ScaleWidth(1, MsoTriState.msoTrue, MsoScaleFrom.msoScaleFromTopLeft);
            timeScaleLabel.Height = timebandHeight;
            timeScaleLabel.TextFrame2.TextRange.Text = this.GetTimescaleValueText(startDate, prevDate);
            if (this._doc.Style.TimelineSettings.IsThin)
            {
                timeScaleLabel.TextFrame2.TextRange.Font.Bold = MsoTriState.msoTrue;
            }

            timeScaleLabel.TextFrame2.MarginLeft = 7.2F;
            timeScaleLabel.TextFrame2.MarginTop = 3.6F;
            timeScaleLabel.TextFrame2.MarginRight = 7.2F;
            timeScaleLabel.TextFrame2.MarginBottom = 3.6F;

            // Very old dates need to be left aligned
            var totalTimelineRange = this._actualEndDate - this._actualStartDate;

            // Years before 1753, or a range over 1095 days, count as "very old" here. Such Year
            // labels are then left unanchored instead of centred.
            var isVeryOldDate = this._actualStartDate.Year < 1753 || totalTimelineRange.TotalDays > 365 * 3;

            // Single line to renderingParams.DivisionCount did not render a single date properly.
            timeScaleLabel.TextFrame2.HorizontalAnchor = this.TimelineDivisionsCount == 1 || this._doc.Style.ScaleSettings.IntervalType == ScaleInterval.Quarter
                                                         || (this._doc.Style.ScaleSettings.IntervalType == ScaleInterval.Year && !isVeryOldDate)
                                                             ? MsoHorizontalAnchor.msoAnchorCenter
                                                             : MsoHorizontalAnchor.msoAnchorNone;
            timeScaleLabel.TextFrame2.VerticalAnchor = MsoVerticalAnchor.msoAnchorMiddle;
            timeScaleLabel.TextFrame2.TextRange.ParagraphFormat.Alignment = MsoParagraphAlignment.msoAlignLeft; 

            // Hides the bullet put in by default when using DetectedInternationalUnicode
            timeScaleLabel.TextFrame2.TextRange.ParagraphFormat.Bullet.Type = MsoBulletType.msoBulletNone; 

            this._map.Timeband.SegmentShapesNames.Add(timeScaleLabel.Name);
        }

        #region methods

        /// <summary>
        /// The render timescale value thin. Reducing code by moving to method for thin version
        /// </summary>
        /// <param name="timescaleLeftPosition">
        /// The timescale left position.
        /// </param>
        /// <param name="startDate">
        /// The start date.
        /// </param>
        /// <param name="prevDate">
        /// The prev date.
        /// </param>
        /// <param name="segmentNumber">
        /// The segment number.
        /// </param>
        private void RenderTimescaleValueThin(float timescaleLeftPosition, DateTime startDate, DateTime prevDate, int segmentNumber)
        {
            if (this._doc.Style.ScaleSettings.IntervalType == ScaleInterval.Year)
            {
                // Year intervals already show the year inside the band, so no label is drawn above
                // it.
                return;
            }

            // crude but works - only want to display - check if years are the same to reduce repetition
            if (startDate.Year == prevDate.Year && segmentNumber != 0)
            {
                return;
            }

            // The year text sits 20 points above the band, and the box grows to fit the text.
            var scaleValue = this._slide.Shapes.AddTextbox(MsoTextOrientation.msoTextOrientationHorizontal, timescaleLeftPosition, this._bandYposition - 20, 50, 10);
            scaleValue.MarkAsOtlShape();
            scaleValue.TextFrame2.TextRange.ParagraphFormat.Bullet.Type = MsoBulletType.msoBulletNone;
            scaleValue.SetShapeFont(this._doc.Style.TimelineSettings.TimebandFontSettings);
            scaleValue.TextFrame2.WordWrap = MsoTriState.msoFalse;

            scaleValue.TextFrame2.TextRange.Font.Fill.ForeColor.ObjectThemeColor = MsoThemeColorIndex.msoThemeColorText2;
            scaleValue.TextFrame2.AutoSize = MsoAutoSize.msoAutoSizeShapeToFitText;
            scaleValue.TextFrame2.VerticalAnchor = MsoVerticalAnchor.msoAnchorBottom;
            scaleValue.TextFrame2.HorizontalAnchor = MsoHorizontalAnchor.msoAnchorNone;
            scaleValue.TextFrame2.TextRange.Text = startDate.ToString("yyyy", CultureInfo.CurrentCulture);

            this._map.Timeband.SegmentShapesNames.Add(scaleValue.Name);
        }

        /// <summary>
        /// Create horizontal marker for thick timescales
        /// </summary>
        /// <param name="segmentNumber">
        /// The segment number.
        /// </param>
        /// <param name="timescaleLeftPosition">
        /// The timescale left position.
        /// </param>
        private void RenderTimescaleValueThick(int segmentNumber, float timescaleLeftPosition)
        {
            // No divider is drawn before the first segment or on Classic timelines.
            if (segmentNumber == 0)
            {
                return;
            }

            if (this._doc.TimeLineType == TimeLineType.Classic)
            {
                return;
            }

            // A short vertical divider at the segment's left edge, from 12 to 28 points below the
            // band's top.
            var scaleMarker = this.CreateLine(timescaleLeftPosition, this._bandYposition + 12, timescaleLeftPosition, this._bandYposition + 28);
            scaleMarker.Line.ForeColor.ObjectThemeColor = MsoThemeColorIndex.msoThemeColorLight1;
            scaleMarker.Line.Weight = 1F;

            this._map.Timeband.SegmentShapesNames.Add(scaleMarker.Name);
        }

        /// <summary>
        /// The GetTimescaleValueText.
        /// </summary>
        /// <param name="startDate">
        /// The start date.
        /// </param>
        /// <param name="prevDate">
        /// The prev date.
        /// </param>
        /// <returns>
        /// The System.String.
        /// </returns>
        private string GetTimescaleValueText(DateTime startDate, DateTime prevDate)
        {
            var locales = new LocalizedStrings(this._doc.CultureInfoName);
            switch (this._doc.Style.ScaleSettings.IntervalType)
            {
                case ScaleInterval.Day:
                    var dayIntervalFromStart = startDate.Subtract(this._actualStartDate);
                    // Day numbers are 1-based from the timeline start. Only the first label gets
                    // the localized "Day" prefix, and international formats never show it.
                    var dayNumber = dayIntervalFromStart.Days + 1;
                    if (this._doc.Style.DefaultTaskSettings.DateFormat.UseInternationalDateFormat
                        || this._doc.Style.DefaultMilestoneSettings.DateFormat.UseInternationalDateFormat)
                    {
                        return dayNumber.ToString(CultureInfo.InvariantCulture);
                    }

                    return dayIntervalFromStart.Days != 0 ? dayNumber.ToString(CultureInfo.InvariantCulture) : locales.Get("Day") + " 1";
                case ScaleInterval.Week:
                    var weekIntervalFromStart = startDate.Subtract(this._actualStartDate);
                    // Convert.ToInt32 rounds to nearest, so a start that is not on a 7-day
                    // boundary is rounded. For example, 10 days gives 10/7 + 1 ≈ 2.43, which
                    // becomes 2.
                    var weekNumber = Convert.ToInt32((weekIntervalFromStart.TotalDays / 7) + 1);
                    if (this._doc.Style.DefaultTaskSettings.DateFormat.UseInternationalDateFormat
                        || this._doc.Style.DefaultMilestoneSettings.DateFormat.UseInternationalDateFormat)
                    {
                        return weekNumber.ToString(CultureInfo.InvariantCulture);
                    }

                    return weekNumber != 1 ? weekNumber.ToString(CultureInfo.InvariantCulture) : locales.Get("Week") + " 1";
                case ScaleInterval.ISOWeek:
                    // ISO8601 US compliant ISO 8601 week of year calculation.
                    // see http://www.codeproject.com/KB/cs/ISO8601Calendar.aspx
                    var isowkNbr = DateTimeUtils.GetIso8601WeekOfYear(startDate);
                    if (this._doc.Style.DefaultTaskSettings.DateFormat.UseInternationalDateFormat || this._doc.Style.DefaultMilestoneSettings.DateFormat.UseInternationalDateFormat)
                    {
                        return isowkNbr.ToString(CultureInfo.InvariantCulture);
                    }

                    // startDate equals prevDate only on the first segment, so only that label
                    // carries the localized "Week" prefix.
                    if (startDate == prevDate)
                    {
                        return locales.Get("Week") + " " + isowkNbr.ToString(CultureInfo.InvariantCulture);
                    }

                    return isowkNbr.ToString(CultureInfo.InvariantCulture);
                case ScaleInterval.Month:
                    return GetTimescaleValueText_Months(
                        this._doc.Style.ScaleSettings.DateFormat,
                        this._doc.Style.TimelineSettings.IsThick, 
                        startDate, 
                        prevDate, 
                        this._doc.CultureInfo);
                case ScaleInterval.Quarter:
                    // Gives the quarter, 1 to 4. For example, Feb gives 1 + 0 = 1, Mar gives 3 / 3
                    // = 1, and Apr gives 1 + 1 = 2.
                    var qtrNum = startDate.Month % 3 > 0 ? 1 + (startDate.Month / 3) : startDate.Month / 3;
                    // The year is added on a second line only for thick bands when the year
                    // changes. The first segment never shows it, because there startDate equals
                    // prevDate.
                    if (startDate.Year == prevDate.Year || !this._doc.Style.TimelineSettings.IsThick)
                    {
                        return string.Format("Q{0}", qtrNum);
                    }

                    return string.Format("Q{0}\n{1:yyyy}", qtrNum, startDate);
                case ScaleInterval.Year:
                    return startDate.Year.ToString(CultureInfo.CurrentCulture);
            }

            // Reached only for interval types not handled above.
            throw new ArgumentOutOfRangeException();
        }

        /// <summary>
        /// Create the Timeline division date text.
        /// </summary>
        /// <param name="dateFormat">
        /// The date format.
        /// </param>
        /// <param name="timebandIsThick">
        /// Is the time band thick.
        /// </param>
        /// <param name="timescaleIntervalStartDate">
        /// The timescale interval start date.
        /// </param>
        /// <param name="previousTimescaleIntervalStartDate">
        /// The previous timescale interval start date.
        /// </param>
        /// <param name="culture">Culture that was setup from document settings.</param> 
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        private static string GetTimescaleValueText_Months(string dateFormat, bool timebandIsThick, DateTime timescaleIntervalStartDate, DateTime previousTimescaleIntervalStartDate, CultureInfo culture)
        {
            // Same rule as quarters: the year goes on a second line only for thick bands when the
            // year differs from the previous label. Otherwise the style's own date format is used
            // with the document culture.
            if (!timebandIsThick || timescaleIntervalStartDate.Year == previousTimescaleIntervalStartDate.Year)
            {
                return timescaleIntervalStartDate.ToString(dateFormat, culture);
            }

            return string.Format(culture, "{0:MMM}\n{0:yyyy}", timescaleIntervalStartDate);
        }

        #endregion

        #endregion

        #endregion
    }
}
