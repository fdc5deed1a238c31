/*
 * Formats PowerPoint shapes and lays out a timeline and its task labels for RendererV2. Colour
 * helpers first try to match a colour to one of the slide's theme colours and fall back to a plain
 * RGB value, and font helpers copy document font settings onto a shape's text. Timeline setup runs
 * in a fixed order: CalcTimebandSizeAndPosition sets the band's size and place, then
 * CalcTimelineRenderingParameters widens the document's dates to whole scale intervals and derives
 * the width of one day from the band width. For each task, RenderTaskElements first tests whether
 * centred labels fit inside the task shape, moving doc-wide default positions when they don't. It
 * then draws the elements pass by pass, threading a shared top position by reference, and finally
 * sets the moved positions to Inside.
 */
using System;
using System.Drawing;
using DataObjects.Model;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using Newtonsoft.Json;
using LanlaRo;
using RenviRo;

namespace MelneRia
{
    using Mapping = LanlaRo.Mapping;
    public partial class RendererV2
    {
        /// <summary>
        /// Applies name, size, bold, italic and underline to the whole text range of the shape.
        /// When the requested font name equals themeFontName, the theme font token is written
        /// instead of the literal name, so the text keeps following the theme. Because the two
        /// strings are compared with ==, a null FontName together with the default null
        /// themeFontName also gets the token.
        /// </summary>
        public static void SetShapeFont(Shape shape, OtlFontSettings settings, string themeFontName = null)
        {
            var font = shape.TextFrame2.TextRange.Font;
            font.Name = settings.FontName == themeFontName ? "+mn-lt" : settings.FontName;
            font.Size = (float) settings.FontSize;
            // BoolToMsoTriState yields only msoTrue or msoFalse, so a mixed bold or italic state
            // in the existing text is always overwritten.
            font.Bold = BoolToMsoTriState(settings.IsBold);
            font.Italic = BoolToMsoTriState(settings.IsItalic);
            font.UnderlineStyle = BoolToUnderline(settings.IsUnderlined);
        }


        /// <summary>
        /// Colours the text fill, not the shape body, and gives ForeColor and BackColor of that
        /// fill the same value. Only msoNotThemeColor leads to a fixed RGB built with GetRgb(true);
        /// any other index is stored as a theme reference, so a theme change recolours this text.
        /// </summary>
        static void SetShapeTextColor(Shape shape, Color color, MsoThemeColorIndex themeColorIndex)
        {
            var fillFormat = shape.TextFrame2.TextRange.Font.Fill;
            if (themeColorIndex == MsoThemeColorIndex.msoNotThemeColor)
            {
                fillFormat.ForeColor.RGB = fillFormat.BackColor.RGB = color.GetRgb(true);
            }
            else
            {
                fillFormat.ForeColor.ObjectThemeColor = fillFormat.BackColor.ObjectThemeColor = themeColorIndex;
            }
        }

        /// <summary>
        /// Looks up the theme index against the renderer's current _slide; the static overload
        /// below does the same for a slide passed in by the caller.
        /// </summary>
        void SetShapeTextColor(Shape shape, Color color)
        {
            var themeIndex = PptThemeUtils.GetObjectThemeColorIndex(_slide, color.ToArgb());
            SetShapeTextColor(shape, color, themeIndex);
        }

        public static void SetShapeTextColor(Slide slide, Shape shape, Color color)
        {
            var themeIndex = PptThemeUtils.GetObjectThemeColorIndex(slide, color.ToArgb());
            SetShapeTextColor(shape, color, themeIndex);
        }

        /// <summary>
        /// Colours the shape's own fill with either a fixed RGB or a theme reference. Transparency
        /// is written only when a value is given; with null, the fill keeps whatever transparency
        /// it already had.
        /// </summary>
        static void SetShapeBackColor(Shape shape, Color backColor, MsoThemeColorIndex themeColorIndex, float? transparency = null)
        {
            var fillFormat = shape.TextFrame2.TextRange.Font.Fill;

            if (themeColorIndex == MsoThemeColorIndex.msoNotThemeColor)
            {
                shape.Fill.ForeColor.RGB = backColor.GetRgb(true);
            }
            else
            {
                shape.Fill.ForeColor.ObjectThemeColor = themeColorIndex;
            }

            if (transparency.HasValue)
            {
                shape.Fill.Transparency = transparency ?? 0;
                
            }
        }

        /// <summary>
        /// Because transparency is a non-nullable float here, this entry point always writes it to
        /// the fill.
        /// </summary>
        public static void SetShapeBackColor(Slide slide, Shape shape, Color backColor, float transparency)
        {
            var themeIndex = PptThemeUtils.GetObjectThemeColorIndex(slide, backColor.ToArgb());
            SetShapeBackColor(shape, backColor, themeIndex, transparency);
        }

        /// <summary>
        /// withSwapRAndB defaults to true in these public overloads, whereas the instance overloads
        /// further down default to false.
        /// </summary>
        public static void SetShapeColor(Slide slide, Shape shape, Color color, bool withSwapRAndB = true, bool forceNotThemeFill = false)
        {
            SetColor(slide, shape.Fill.ForeColor, color, withSwapRAndB, forceNotThemeFill);
        }

        public static void SetShapeLineColor(Slide slide, Shape shape, Color color, bool withSwapRAndB = true, bool forceNotThemeFill = false)
        {
            SetColor(slide, shape.Line.ForeColor, color, withSwapRAndB, forceNotThemeFill);
        }

        // The colour is matched to the slide's theme colours unless forceNotThemeFill; RGB in PowerPoint's order needs withSwapRAndB.
        static void SetColor(Slide slide, Microsoft.Office.Interop.PowerPoint.ColorFormat colorFormat, Color color, bool withSwapRAndB, bool forceNotThemeFill)
        {
            // forceNotThemeFill skips the theme lookup, so the colour is written as RGB even when
            // it equals a theme colour. withSwapRAndB only affects that RGB branch; a matched
            // theme index ignores it.
            var themeIndex = forceNotThemeFill ? MsoThemeColorIndex.msoNotThemeColor : PptThemeUtils.GetObjectThemeColorIndex(slide, color.ToArgb());
            if (themeIndex == MsoThemeColorIndex.msoNotThemeColor)
            {
                colorFormat.RGB = color.GetRgb(withSwapRAndB);
            }
            else
            {
                colorFormat.ObjectThemeColor = themeIndex;
            }
        }


        /// <summary>
        /// Maps true to a single underline and false to none; no other underline style is ever
        /// produced.
        /// </summary>
        static MsoTextUnderlineType BoolToUnderline(bool value)
        {
            return value ? MsoTextUnderlineType.msoUnderlineSingleLine : MsoTextUnderlineType.msoNoUnderline;
        }

        static MsoTriState BoolToMsoTriState(bool value)
        {
            return value ? MsoTriState.msoTrue : MsoTriState.msoFalse;
        }

        /// <summary>
        /// Instance shortcuts bound to _slide. They never pass forceNotThemeFill, so a theme match
        /// is always attempted first.
        /// </summary>
        void SetShapeLineColor(Shape shape, Color color, bool withSwapRAndB = false)
        {
            SetShapeLineColor(_slide, shape, color, withSwapRAndB);
        }

        void SetShapeColor(Shape shape, Color color, bool withSwapRAndB = false)
        {
            SetShapeColor(_slide, shape, color, withSwapRAndB);
        }

        #region Timeline logic

        /// <summary>
        /// Must run before CalcTimelineRenderingParameters, which divides _bandWidth by the day
        /// count. The band takes 74% of the slide width and is centred: a slide 960 wide gives a
        /// band 710.4 wide at x = (960 − 710.4) / 2 = 124.8.
        /// </summary>
        private void CalcTimebandSizeAndPosition()
        {
            var slideSize = _slide.GetSlideSize();

            _bandWidth = slideSize.Width * .74f;
            // Height comes from one of two fixed constants, picked by the thin-timeline setting,
            // and does not depend on the slide size.
            _bandHeight = _doc.Style.TimelineSettings.IsThin ? DataObjects.CommonConstants.F_DEFAULT_TIMELINE_THIN_HEIGHT : DataObjects.CommonConstants.F_DEFAULT_TIMELINE_THICK_HEIGHT;

            _bandXposition = (slideSize.Width - _bandWidth) / 2;

            // The vertical place is read straight from the document rather than derived from the
            // slide height.
            _bandYposition = _doc.TimebandVerticalPosition.AbsolutePosition;
        }
        
        
        /// <summary>
        /// Widens the document's UTC start and end dates outward to whole units of the scale
        /// interval, so the timeline starts and ends on interval boundaries. Day leaves both
        /// unchanged. Week and BusinessWeek shift by whole days and keep the time of day, while
        /// Month, Quarter and Year rebuild the dates at midnight. Any other interval value throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        static void GetTimelineActualStartAndEndDates(OtlDocument doc, out DateTime actualStartDate, out DateTime actualEndDate)
        {
            actualStartDate = doc.GetTimelineUtcStartDate();
            actualEndDate = doc.GetTimelineUtcEndDate();

            switch (doc.Style.ScaleSettings.IntervalType)
            {
                case ScaleInterval.Day:
                    break;
                case ScaleInterval.Week:
                    // DayOfWeek counts Sunday as 0, so the start moves back to Sunday and the end
                    // forward to Saturday: a Wednesday start goes back 3 days, a Thursday end
                    // forward 6 − 4 = 2 days.
                    actualStartDate = actualStartDate.AddDays(-Convert.ToDouble(actualStartDate.DayOfWeek));
                    actualEndDate = actualEndDate.AddDays(
                        6 - Convert.ToDouble(actualEndDate.DayOfWeek));
                    break;
                case ScaleInterval.BusinessWeek:
                    // The start moves to the Monday of its week: a Wednesday (3) moves by 1 − 3 =
                    // −2 days, while a Sunday (0) moves forward 1 day to the following Monday. The
                    // end moves to Saturday exactly as for Week.
                    actualStartDate = actualStartDate.AddDays(
                        1 - Convert.ToDouble(actualStartDate.DayOfWeek));
                    actualEndDate = actualEndDate.AddDays(
                        6 - Convert.ToDouble(actualEndDate.DayOfWeek));
                    break;
                case ScaleInterval.Month:
                    // The last day is taken from the end date's own month and year; an end in
                    // February 2024 gives the 29th.
                    var lastDayOfMonth = DateTime.DaysInMonth(actualEndDate.Year, actualEndDate.Month);
                    actualStartDate = new DateTime(actualStartDate.Year, actualStartDate.Month, 1);
                    actualEndDate = new DateTime(actualEndDate.Year, actualEndDate.Month, lastDayOfMonth);
                    break;
                case ScaleInterval.Quarter:
                    // Integer division rounds the start month down to the first month of its
                    // quarter: May (5) gives 1 + 3 * (4 / 3) = 4, April.
                    var tempStartingMonth = 1 + 3 * ((actualStartDate.Month - 1) / 3);
                    // Rounds the end month up to the last month of its quarter: May gives 5 % 3 =
                    // 2, so 3 * (5 / 3 + 1) = 6, June, and June itself gives 6 % 3 = 0 and stays.
                    // November gives 12, so the result never exceeds 12.
                    var tempEndingMonth = actualEndDate.Month % 3 > 0
                        ? 3 * (actualEndDate.Month / 3 + 1)
                        : actualEndDate.Month;
                    var lastDayOfQuarterMonth = DateTime.DaysInMonth(actualEndDate.Year, tempEndingMonth);

                    actualStartDate = new DateTime(actualStartDate.Year, tempStartingMonth, 1);
                    actualEndDate = new DateTime(actualEndDate.Year, tempEndingMonth, lastDayOfQuarterMonth);
                    break;
                case ScaleInterval.Year:
                    // December always has 31 days, so the end becomes 31 December of the end year.
                    var lastDayOfYear = DateTime.DaysInMonth(actualEndDate.Year, 12);
                    actualStartDate = new DateTime(actualStartDate.Year, 1, 1);
                    actualEndDate = new DateTime(actualEndDate.Year, 12, lastDayOfYear);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Needs _bandWidth from CalcTimebandSizeAndPosition. Stores the widened dates in
        /// _actualStartDate and _actualEndDate, counts divisions and days between them, and spreads
        /// the band width evenly over the days: 710.4 over 30 days gives 23.68 per day.
        /// </summary>
        void CalcTimelineRenderingParameters()
        {
            GetTimelineActualStartAndEndDates(_doc, out _actualStartDate, out _actualEndDate);

            _timelineDivisionsCount = CalcTimelineDivisionsCount(_doc, _actualStartDate, _actualEndDate);

            _daysInTimeline = new TimeScaleCalculation().DaysCalculation(_actualStartDate, _actualEndDate);
            _oneDayRenderingWidth = _bandWidth / _daysInTimeline;
        }

        
        /// <summary>
        /// Counts the scale divisions between the already widened dates with the
        /// TimeScaleCalculation method for the interval; Week and BusinessWeek share the week
        /// count. Unknown intervals throw ArgumentOutOfRangeException, just as
        /// GetTimelineActualStartAndEndDates does.
        /// </summary>
        private static int CalcTimelineDivisionsCount(OtlDocument doc, DateTime actualStartDate, DateTime actualEndDate)
        {
            var calc = new TimeScaleCalculation();
            switch (doc.Style.ScaleSettings.IntervalType)
            {
                case ScaleInterval.Day:
                    return calc.DaysCalculation(actualStartDate, actualEndDate);
                case ScaleInterval.Week:
                case ScaleInterval.BusinessWeek:
                    return calc.WeeksCalculation(actualStartDate, actualEndDate);
                case ScaleInterval.Month:
                    return calc.MonthsCalculation(actualStartDate, actualEndDate);
                case ScaleInterval.Quarter:
                    return calc.QuartersCalculation(actualStartDate, actualEndDate);
                case ScaleInterval.Year:
                    return calc.YearCalculation(actualStartDate, actualEndDate);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        #endregion

        /// <summary>
        /// Measures a milestone title by adding a temporary textbox to _slide with 11-point bold
        /// text and 0.8 line spacing, reading a size from it, then deleting it. Without a given
        /// width, the text wraps in a fixed box 150 wide and the wrapped text height is returned.
        /// </summary>
        public float CalcMileNameHeight(string title, bool widthSpecified)
        {
            var mileName = _slide.Shapes.AddTextbox(MsoTextOrientation.msoTextOrientationHorizontal, 120, 120, 10, 20);
            mileName.MarkAsOtlShape();
            mileName.TextFrame2.TextRange.ParagraphFormat.Bullet.Type = MsoBulletType.msoBulletNone;
            mileName.TextFrame2.TextRange.Font.Size = 11;
            mileName.TextFrame2.TextRange.Font.Bold = MsoTriState.msoTrue;
            if (!widthSpecified)
            {
                mileName.TextFrame2.WordWrap = MsoTriState.msoTrue;
                mileName.TextFrame2.AutoSize = MsoAutoSize.msoAutoSizeNone;
                mileName.Width = 150;
            }
            else
            {
                mileName.TextFrame2.WordWrap = MsoTriState.msoFalse;
                mileName.TextFrame2.AutoSize = MsoAutoSize.msoAutoSizeShapeToFitText;
            }
            mileName.TextFrame2.TextRange.ParagraphFormat.LineRuleWithin = MsoTriState.msoTrue;
            mileName.TextFrame2.TextRange.ParagraphFormat.SpaceWithin = 0.8f;
            mileName.TextFrame2.TextRange.Text = title;
            mileName.TextFrame2.HorizontalAnchor = MsoHorizontalAnchor.msoAnchorNone;

            // With a given width, wrapping is off and the box has fitted itself to the single
            // line, so the value returned is that box's width rather than a text height.
            var mileNameHeight = !widthSpecified ? mileName.TextFrame2.TextRange.BoundHeight : mileName.Width;
            mileName.Delete();
            return mileNameHeight;
        }

        /// <summary>
        /// Reverses the doc-wide position changes made by the prerender tests. For each element the
        /// task flags as wider, the matching DefaultTaskSettings position is set to Inside,
        /// whatever position it had before the test moved it.
        /// </summary>
        public static void PostRenterTaskTest_IsCenteredElementWiderThenTaskShape(OtlDocument doc, Task task)
        {
            if (task.TaskTitleIsWider)
            {
                doc.Style.DefaultTaskSettings.IntervalTextPosition = IntervalTextPosition.Inside;
            }
            if (task.TaskDurationIsWider)
            {
                doc.Style.DefaultTaskSettings.DurationPosition = TaskDurationPosition.Inside;
            }
            if (task.TaskDateIsWider)
            {
                doc.Style.DefaultTaskSettings.IntervalDatePosition = IntervalDatePosition.Inside;
            }
            if (task.TaskPercentageCompletedIsWider)
            {
                doc.Style.DefaultTaskSettings.PercentageCompletedPosition = TaskPercentageCompletedPosition.Inside;
            }
        }

        public static bool PrerenderTaskTest_IsCenteredElementWiderThenTaskShape(Slide slide, OtlDocument doc, Task task, float intervalWidth, bool isPlusEdition)
        {
            // Each test runs in its own statement so every one sets its flag and moves its
            // position; a single || expression would skip the later tests once one returned true.
            // The order title, duration, date, percentage matters, because each later test sees
            // the positions the earlier ones chose.
            var isWider = PrerenderTaskTest_TitleIsWider(slide, doc, task, intervalWidth, isPlusEdition);
            var isWider2 = PrerenderTaskTest_DurationIsWider(slide, doc, task, intervalWidth, isPlusEdition);
            var isWider3 = PrerenderTaskTest_DateIsWider(slide, doc, task, intervalWidth, isPlusEdition);
            var isWider4 = PrerenderTaskTest_PercentageIsWider(slide, doc, task, intervalWidth, isPlusEdition);
            return isWider || isWider2 || isWider3 || isWider4;
        }

        static bool PrerenderTaskTest_PercentageIsWider(Slide slide, OtlDocument doc, Task task, float intervalWidth, bool isPlusEdition)
        {
            // A percentage label wider than the shape moves to AboveTimeband unless duration, date
            // or title is already there; otherwise GetFirstFreeSlot picks a slot not taken by
            // those three. For example, if the duration test just moved duration above the band,
            // this test finds it there and asks for a free slot.
            var isWider4 = PrerenderTest_PercentageCenter_IsWiderThenTaskShape(slide, doc, task, intervalWidth);
            if (isWider4)
            {
                task.TaskPercentageCompletedIsWider = true;
                if (doc.Style.DefaultTaskSettings.DurationPosition != TaskDurationPosition.AboveTimeband
                    &&
                    doc.Style.DefaultTaskSettings.IntervalDatePosition != IntervalDatePosition.AboveTimeband
                    &&
                    doc.Style.DefaultTaskSettings.IntervalTextPosition != IntervalTextPosition.AboveTimeband)
                {
                    doc.Style.DefaultTaskSettings.PercentageCompletedPosition = TaskPercentageCompletedPosition.AboveTimeband;
                }
                else
                {
                    doc.Style.DefaultTaskSettings.PercentageCompletedPosition =
                        TaskElementsPositionManager.GetFirstFreeSlot(
                            doc.Style.DefaultTaskSettings.IntervalTextPosition,
                            doc.Style.DefaultTaskSettings.IntervalDatePosition,
                            doc.Style.DefaultTaskSettings.DurationPosition, false);
                }

                // Once the label leaves the shape, the smart colour (contrast to the task colour)
                // is switched off and the stored foreground applies. If that foreground equals the
                // active slide's background, not the slide passed in, it is replaced by a
                // contrasting colour.
                if (task.CustomSettings.SmartPercentageCompletedIsActive)
                {
                    task.CustomSettings.SmartPercentageCompletedIsActive = false;
                    var fgColor = task.CustomSettings.PercentageCompletedFontSettings.ForegroundColor.GetRgb(false);
                    if (fgColor == PptUtils.GetActiveSlideBackgroundColor().GetRgb(false))
                    {
                        task.CustomSettings.PercentageCompletedFontSettings.ForegroundColor =
                            PptUtils.GetActiveSlideBackgroundColor().GetContrastColor();
                    }
                }
            }
            else if (task.TaskPercentageCompletedIsWider)
            {
                // The label fits again after having been wider, so the flag is cleared. In the
                // plus edition with the label Inside, smart colouring is turned back on with a
                // colour contrasting the task colour.
                task.TaskPercentageCompletedIsWider = false;
                if (isPlusEdition && doc.Style.DefaultTaskSettings.PercentageCompletedPosition == TaskPercentageCompletedPosition.Inside)
                {
                    task.CustomSettings.SmartPercentageCompletedIsActive = true;
                    task.CustomSettings.SmartPercentageCompletedForeground =
                        task.Color.GetContrastColor();
                }
            }
            return isWider4;
        }

        static bool PrerenderTaskTest_DateIsWider(Slide slide, OtlDocument doc, Task task, float intervalWidth, bool isPlusEdition)
        {
            // A wider date label moves to OutsideEndDate unless title, duration or percentage
            // already uses that slot; otherwise it gets the first free slot among the other three
            // positions.
            var isWider3 = PrerenderTest_DateCenter_IsWiderThenTaskShape(slide, doc, task, intervalWidth);
            if (isWider3)
            {
                task.TaskDateIsWider = true;
                if (doc.Style.DefaultTaskSettings.IntervalTextPosition != IntervalTextPosition.OutsideEndDate &&
                    doc.Style.DefaultTaskSettings.DurationPosition != TaskDurationPosition.OutsideEndDate &&
                    doc.Style.DefaultTaskSettings.PercentageCompletedPosition != TaskPercentageCompletedPosition.OutsideEndDate)
                {
                    doc.Style.DefaultTaskSettings.IntervalDatePosition = IntervalDatePosition.OutsideEndDate;
                }
                else
                {
                    doc.Style.DefaultTaskSettings.IntervalDatePosition =
                        TaskElementsPositionManager.GetFirstFreeSlot(
                            doc.Style.DefaultTaskSettings.IntervalTextPosition,
                            doc.Style.DefaultTaskSettings.DurationPosition,
                            doc.Style.DefaultTaskSettings.PercentageCompletedPosition, false);
                }

                // Only the end date colour is compared with the slide background, but both the end
                // and start date fonts receive the contrasting colour.
                if (task.CustomSettings.SmartDateForegroundIsActive)
                {
                    task.CustomSettings.SmartDateForegroundIsActive = false;
                    var fgColor = task.CustomSettings.EndDateFontSettings.ForegroundColor.GetRgb(false);
                    if (fgColor == PptUtils.GetActiveSlideBackgroundColor().GetRgb(false))
                    {
                        var color = PptUtils.GetActiveSlideBackgroundColor().GetContrastColor();
                        task.CustomSettings.EndDateFontSettings.ForegroundColor = color;
                        task.CustomSettings.StartDateFontSettings.ForegroundColor = color;
                    }
                }
            }
            else if (task.TaskDateIsWider)
            {
                task.TaskDateIsWider = false;
                // Clears the flag when the date fits again and, for the plus edition with dates
                // Inside, restores smart colouring from the task colour.
                if (isPlusEdition && doc.Style.DefaultTaskSettings.IntervalDatePosition == IntervalDatePosition.Inside)
                {
                    task.CustomSettings.SmartDateForegroundIsActive = true;
                    task.CustomSettings.SmartDateForeground = task.Color.GetContrastColor();
                }
            }
            return isWider3;
        }

        static bool PrerenderTaskTest_DurationIsWider(Slide slide, OtlDocument doc, Task task, float intervalWidth, bool isPlusEdition)
        {
            // A wider duration label prefers AboveTimeband. It runs after the title test and
            // before the percentage test, so it can take the above slot before percentage asks for
            // it.
            var isWider2 = PrerenderTest_DurationCenter_IsWiderThenTaskShape(slide, doc, task, intervalWidth);
            if (isWider2)
            {
                task.TaskDurationIsWider = true;
                if (doc.Style.DefaultTaskSettings.IntervalTextPosition != IntervalTextPosition.AboveTimeband &&
                    doc.Style.DefaultTaskSettings.IntervalDatePosition != IntervalDatePosition.AboveTimeband &&
                    doc.Style.DefaultTaskSettings.PercentageCompletedPosition != TaskPercentageCompletedPosition.AboveTimeband)
                {
                    doc.Style.DefaultTaskSettings.DurationPosition = TaskDurationPosition.AboveTimeband;
                }
                else
                {
                    doc.Style.DefaultTaskSettings.DurationPosition =
                        TaskElementsPositionManager.GetFirstFreeSlot(
                            doc.Style.DefaultTaskSettings.IntervalTextPosition,
                            doc.Style.DefaultTaskSettings.IntervalDatePosition,
                            doc.Style.DefaultTaskSettings.PercentageCompletedPosition,
                            false);
                }
                // Same colour handling as the other elements: smart colour off, and a foreground
                // equal to the active slide's background is replaced by a contrasting one.
                if (task.CustomSettings.SmartDurationForegroundIsActive)
                {
                    task.CustomSettings.SmartDurationForegroundIsActive = false;
                    var fgColor = task.CustomSettings.DurationFontSettings.ForegroundColor.GetRgb(false);
                    if (fgColor == PptUtils.GetActiveSlideBackgroundColor().GetRgb(false))
                    {
                        task.CustomSettings.DurationFontSettings.ForegroundColor =
                            PptUtils.GetActiveSlideBackgroundColor().GetContrastColor();
                    }
                }
            }
            else if (task.TaskDurationIsWider)
            {
                task.TaskDurationIsWider = false;
                if (isPlusEdition && doc.Style.DefaultTaskSettings.DurationPosition == TaskDurationPosition.Inside)
                {
                    task.CustomSettings.SmartDurationForegroundIsActive = true;
                    task.CustomSettings.SmartDurationForeground =
                        task.Color.GetContrastColor();
                }
            }
            return isWider2;
        }

        static bool PrerenderTaskTest_TitleIsWider(Slide slide, OtlDocument doc, Task task, float intervalWidth, bool isPlusEdition)
        {
            // A wider title prefers BelowTimeband unless date, duration or percentage is there. In
            // every test GetFirstFreeSlot receives the other three elements' positions plus false.
            var isWider = PrerenderTest_TextCenter_IsWiderThenTaskShape(slide, doc, task, intervalWidth);
            if (isWider)
            {
                task.TaskTitleIsWider = true;
                if (doc.Style.DefaultTaskSettings.DurationPosition != TaskDurationPosition.BelowTimeband &&
                    doc.Style.DefaultTaskSettings.IntervalDatePosition != IntervalDatePosition.BelowTimeband &&
                    doc.Style.DefaultTaskSettings.PercentageCompletedPosition !=
                    TaskPercentageCompletedPosition.BelowTimeband)
                {
                    doc.Style.DefaultTaskSettings.IntervalTextPosition = IntervalTextPosition.BelowTimeband;
                }
                else
                {
                    doc.Style.DefaultTaskSettings.IntervalTextPosition =
                        TaskElementsPositionManager.GetFirstFreeSlot(
                            doc.Style.DefaultTaskSettings.IntervalDatePosition,
                            doc.Style.DefaultTaskSettings.DurationPosition,
                            doc.Style.DefaultTaskSettings.PercentageCompletedPosition, false);
                }

                if (task.CustomSettings.SmartTitleForegroundIsActive)
                {
                    task.CustomSettings.SmartTitleForegroundIsActive = false;
                    var fgColor = task.CustomSettings.TitleFontSettings.ForegroundColor.GetRgb(false);
                    if (fgColor == PptUtils.GetActiveSlideBackgroundColor().GetRgb(false))
                    {
                        task.CustomSettings.TitleFontSettings.ForegroundColor =
                            PptUtils.GetActiveSlideBackgroundColor().GetContrastColor();
                    }
                }
            }
            else if (task.TaskTitleIsWider)
            {
                task.TaskTitleIsWider = false;
                if (isPlusEdition && doc.Style.DefaultTaskSettings.IntervalTextPosition == IntervalTextPosition.Inside)
                {
                    task.CustomSettings.SmartTitleForegroundIsActive = true;
                    task.CustomSettings.SmartTitleForeground =
                        task.Color.GetContrastColor();
                }
            }
            return isWider;
        }

        
        /// <summary>
        /// Lays out one task. The prerender test may change doc-wide default positions before
        /// anything is drawn, and those positions decide which pass draws each element.
        /// intervalTopPosition is shared by reference through every pass, so each pass stacks its
        /// elements after the previous ones, and the caller receives the final value.
        /// </summary>
        void RenderTaskElements(Task task, float intervalRightPosition, float intervalLeftPosition, ref float intervalTopPosition, float intervalHeight,
            float intervalWidth, string themeFontName, Mapping.TaskMap map, float taskLimitPosition, bool isPlusEdition)
        {
            var tasksAboveTimeband = _doc.Style.DefaultTaskSettings.TasksAboveTimeband;

            var isWider = PrerenderTaskTest_IsCenteredElementWiderThenTaskShape(_slide, _doc, task, intervalWidth, isPlusEdition);

            // With tasks above the timeband, the AboveTimeband group is drawn before the task
            // shape and the BelowTimeband group after it; otherwise the order is reversed.
            RenderTaskElements_ByPosition(task, intervalRightPosition, intervalLeftPosition, ref intervalTopPosition,
                intervalHeight, intervalWidth, themeFontName, map, tasksAboveTimeband
                    ? TaskElementsRenderingOrder.TitleMilestoneTimebandPercentageDate
                    : TaskElementsRenderingOrder.DatePercentageTimebandMilestoneTitle);
            // The task shape is drawn between the two vertical groups. intervalLeftPosition is
            // passed by reference, so later passes and the horizontal connector use whatever value
            // this call leaves.
            RenderTaskShapeLegacy(task, ref intervalLeftPosition, ref intervalTopPosition, intervalWidth, intervalHeight,
                map);

            // Next come the groups beside and inside the shape: OutsideStartDate first, then
            // OutsideEndDate, then Inside.
            RenderTaskElements_ByPosition(task, intervalRightPosition, intervalLeftPosition, ref intervalTopPosition,
                intervalHeight, intervalWidth, themeFontName, map, TaskElementsRenderingOrder.FreePop1);

            RenderTaskElements_ByPosition(task, intervalRightPosition, intervalLeftPosition, ref intervalTopPosition,
                intervalHeight, intervalWidth, themeFontName, map, TaskElementsRenderingOrder.FreePop2);
            RenderTaskElements_ByPosition(task, intervalRightPosition, intervalLeftPosition, ref intervalTopPosition,
                intervalHeight, intervalWidth, themeFontName, map, TaskElementsRenderingOrder.Middle);

            RenderTaskElements_ByPosition(task, intervalRightPosition, intervalLeftPosition, ref intervalTopPosition,
                intervalHeight, intervalWidth, themeFontName, map, tasksAboveTimeband
                    ? TaskElementsRenderingOrder.DatePercentageTimebandMilestoneTitle
                    : TaskElementsRenderingOrder.TitleMilestoneTimebandPercentageDate);

            // Runs only after every element exists and may adjust intervalTopPosition against
            // taskLimitPosition before the horizontal connector reads it.
            CorrectElementsTopPosition(_slide, _doc, map, task, taskLimitPosition, ref intervalTopPosition);

            RenderTaskHorizontalConnector(intervalLeftPosition, intervalTopPosition, intervalHeight, task, map);

            // The inside shapes are adjusted for two elements sharing the shape only when
            // TasksTextAndDateAreCentered returns true.
            if (_doc.Style.TasksTextAndDateAreCentered())
            {
                AdjustTaskShapesForTwoElementsInside(_slide, _doc, task, map.TitleShapeName, map.LeftDateShapeName,
                    map.SegmentShapeName, map.DurationTextShapeName,
                    map.OutsidePercentageShapeName);
            }

            RenderTaskVerticalConnectors(map, task);
            // Positions are set back only when a test reported a wider element, and only after all
            // drawing, so every pass above used the moved positions. The next task's test then
            // starts from these values.
            if(isWider)
                PostRenterTaskTest_IsCenteredElementWiderThenTaskShape(_doc, task);
        }


        /// <summary>
        /// Draws the elements whose doc-wide position belongs to one pass. Title, date, duration
        /// and percentage are checked in that order, and each one drawn may advance
        /// intervalTopPosition.
        /// </summary>
        void RenderTaskElements_ByPosition(Task task, float intervalRightPosition, float intervalLeftPosition, ref float intervalTopPosition, float intervalHeight, float intervalWidth, string themeFontName, Mapping.TaskMap map, TaskElementsRenderingOrder elementPosition)
        {
            // Everything defaults to BelowTimeband, so an order value the switch does not handle
            // draws the below-band group.
            IntervalTextPosition? intervalTextPosition = IntervalTextPosition.BelowTimeband;
            IntervalDatePosition? intervalDatePosition = IntervalDatePosition.BelowTimeband;
            TaskDurationPosition? taskDurationPosition = TaskDurationPosition.BelowTimeband;
            TaskPercentageCompletedPosition? taskPercentageCompletedPosition = TaskPercentageCompletedPosition.BelowTimeband;

            switch (elementPosition)
            {
                case TaskElementsRenderingOrder.TitleMilestoneTimebandPercentageDate:
                    intervalTextPosition = IntervalTextPosition.AboveTimeband;
                    intervalDatePosition = IntervalDatePosition.AboveTimeband;
                    taskDurationPosition = TaskDurationPosition.AboveTimeband;
                    taskPercentageCompletedPosition = TaskPercentageCompletedPosition.AboveTimeband;
                    break;

                case TaskElementsRenderingOrder.DatePercentageTimebandMilestoneTitle:
                    intervalTextPosition = IntervalTextPosition.BelowTimeband;
                    intervalDatePosition = IntervalDatePosition.BelowTimeband;
                    taskDurationPosition = TaskDurationPosition.BelowTimeband;
                    taskPercentageCompletedPosition = TaskPercentageCompletedPosition.BelowTimeband;
                    break;

                case TaskElementsRenderingOrder.FreePop1:
                    intervalTextPosition = IntervalTextPosition.OutsideStartDate;
                    intervalDatePosition = IntervalDatePosition.OutsideStartDate;
                    taskDurationPosition = TaskDurationPosition.OutsideStartDate;
                    taskPercentageCompletedPosition = TaskPercentageCompletedPosition.OutsideStartDate;
                    break;

                case TaskElementsRenderingOrder.Middle:
                    intervalTextPosition = IntervalTextPosition.Inside;
                    intervalDatePosition = IntervalDatePosition.Inside;
                    taskDurationPosition = TaskDurationPosition.Inside;
                    taskPercentageCompletedPosition = TaskPercentageCompletedPosition.Inside;
                    break;

                case TaskElementsRenderingOrder.FreePop2:
                    intervalTextPosition = IntervalTextPosition.OutsideEndDate;
                    intervalDatePosition = IntervalDatePosition.OutsideEndDate;
                    taskDurationPosition = TaskDurationPosition.OutsideEndDate;
                    taskPercentageCompletedPosition = TaskPercentageCompletedPosition.OutsideEndDate;
                    break;
            }

            // A FarLeft title is also drawn in the OutsideStartDate pass, along with the other
            // start-side elements.
            if (_doc.Style.DefaultTaskSettings.IntervalTextPosition == intervalTextPosition ||
                (intervalTextPosition == IntervalTextPosition.OutsideStartDate &&
                 _doc.Style.DefaultTaskSettings.IntervalTextPosition == IntervalTextPosition.FarLeft))
                RenderTaskTitleLegacy(task, intervalRightPosition, intervalLeftPosition, ref intervalTopPosition,
                    intervalHeight, themeFontName, map);
            
            // Dates set to Outside or Center are drawn in the OutsideStartDate pass; none of the
            // other passes matches those values.
            if (_doc.Style.DefaultTaskSettings.IntervalDatePosition == intervalDatePosition ||
                 (intervalDatePosition == IntervalDatePosition.OutsideStartDate &&
                  (_doc.Style.DefaultTaskSettings.IntervalDatePosition == IntervalDatePosition.Outside ||
                   _doc.Style.DefaultTaskSettings.IntervalDatePosition == IntervalDatePosition.Center)))
                RenderTaskDateLegacy(task, intervalLeftPosition, ref intervalTopPosition, intervalRightPosition,
                    intervalHeight, themeFontName, map);

            // Duration and percentage have no extra cases, so each is drawn only in the pass whose
            // position matches exactly.
            if (_doc.Style.DefaultTaskSettings.DurationPosition == taskDurationPosition)
                RenderTaskDurationLegacy(task, intervalLeftPosition, ref intervalTopPosition, intervalRightPosition,
                    intervalHeight, themeFontName, map);

            if (_doc.Style.DefaultTaskSettings.PercentageCompletedPosition == taskPercentageCompletedPosition)
                RenderTaskPercentageCompletedLegacy(task, intervalLeftPosition, ref intervalTopPosition,
                    intervalRightPosition, intervalHeight, intervalWidth, themeFontName, map);
            
        }
    }
}
