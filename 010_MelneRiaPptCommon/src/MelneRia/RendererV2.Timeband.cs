/*
 * Draws the timeband of a timeline onto a PowerPoint slide: the band shape itself, an optional
 * elapsed-time overlay up to the today marker, the start and end year captions at the band's ends,
 * and a row of timescale labels across the band. Every method reads shared renderer state: the
 * _doc style settings, the band geometry in _bandXposition, _bandYposition, _bandWidth and
 * _bandHeight, the date range in _actualStartDate and _actualEndDate, and the division fields
 * _timelineDivisionsCount and _timeScaleWidth. Each method adds shapes to _slide and records their
 * names in _map.Timeband. RenderTimeband overwrites _bandHeight for the thin style, and the
 * overlay, caps and labels size themselves from _bandHeight, so their result depends on running
 * after it. RenderTimelineIntervals first reduces a long division count to at most 12 and then
 * places one label per division.
 */
using System;
using System.Drawing;
using Microsoft.VisualBasic;
using System.Globalization;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using Microsoft.Office.Tools.Ribbon;
using MelneRia;
using Shape = Microsoft.Office.Interop.PowerPoint.Shape;
using TimeLineType = DataObjects.TimeLineType;

namespace MelneRia
{
    public partial class RendererV2
    {
        /// <summary>
        /// Renders Elapsed Time marker
        /// </summary>
        private void RenderElapsedTime()
        {
            // Off draws nothing. Thick covers the whole band height up to the marker, and Thin
            // draws a 5-point strip along one band edge. Any other enum value throws.
            switch (_doc.Style.TimelineSettings.ElapsedTimeStyle)
            {
                case LanlaRo.ElapsedTimeStyle.Off:
                    return;
                case LanlaRo.ElapsedTimeStyle.Thick:
                    RenderElapsedTimeThick();
                    break;
                case LanlaRo.ElapsedTimeStyle.Thin:
                    RenderElapsedTimeThin();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Builds a thin strip from the band's left edge to _elapsedMarkerPosition, aligned with
        /// the band edge where the today marker is drawn. It picks the same corner shape as the
        /// band, trims it per timeline type, and applies the optional 3D bevel.
        /// </summary>
        private void RenderElapsedTimeThin()
        {
            // For a Top marker the strip sits on the band's top edge. Otherwise it fills the
            // band's last 5 points: a band at y=200 with height 30 gives top 225.
            var top = _doc.Style.TimelineSettings.TodayMarkerPosition == LanlaRo.TodayMarkerPosition.Top ? _bandYposition : _bandYposition + _bandHeight - 5;

            // Circular bands start the strip 16.56 points to the right. Width is measured from
            // that adjusted left and gets 0.6 points extra. Example with band x 50 and marker 300:
            // Circular gives left 66.56 and width 234.04, while other types give left 50 and width
            // 250.6.
            var left = _doc.TimeLineType == TimeLineType.Circular ? _bandXposition + 16.56f : _bandXposition;
            var width = _elapsedMarkerPosition.Value - left + 0.6f;
            var height = 5;

            MsoAutoShapeType shapeType;
            // Uses the same type-to-shape mapping as GetTimebandShape, so the strip's corners
            // match those of the band.
            switch (_doc.TimeLineType)
            {
                case TimeLineType.Plain:
                    shapeType = MsoAutoShapeType.msoShapeRectangle;
                    break;
                case TimeLineType.PlainArrow:
                    shapeType = MsoAutoShapeType.msoShapeRectangle;
                    break;
                case TimeLineType.ArrowsLeftRight:
                    shapeType = MsoAutoShapeType.msoShapeRoundedRectangle;
                    break;
                case TimeLineType.PlainGradient:
                    shapeType = MsoAutoShapeType.msoShapeRectangle;
                    break;
                case TimeLineType.Circular:
                    shapeType = MsoAutoShapeType.msoShapeRoundedRectangle;
                    break;
                case TimeLineType.CircularFancy:
                    shapeType = MsoAutoShapeType.msoShapeSnip2DiagRectangle;
                    break;
                case TimeLineType.CircularClassic:
                    shapeType = MsoAutoShapeType.msoShapeRound2DiagRectangle;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            var elapsedMarkerShape = _slide.Shapes.AddShape(shapeType, left, top, width, height);
            elapsedMarkerShape.MarkAsOtlShape();

            elapsedMarkerShape.Fill.Visible = MsoTriState.msoTrue;
            elapsedMarkerShape.Shadow.Visible = MsoTriState.msoFalse;
            // On the rounded rectangle, adjustment 1 sets the corner rounding. Here it is set to
            // 0.3 so the 5-point strip keeps rounded ends.
            if (_doc.TimeLineType == TimeLineType.ArrowsLeftRight)
            {
                elapsedMarkerShape.Adjustments[1] = 0.3f;
            }
            // For CircularFancy the left end is moved right while the right end stays fixed,
            // because Width shrinks by the same amount that Left grows. Example: left 66.56 and
            // width 234.04 become left 84.06 and width 216.54 for a Top marker, and the right edge
            // stays at 300.6.
            if (_doc.TimeLineType == TimeLineType.CircularFancy)
            {
                elapsedMarkerShape.Adjustments[1] = 1;
                if (_doc.Style.TimelineSettings.TodayMarkerPosition == LanlaRo.TodayMarkerPosition.Top)
                {
                    elapsedMarkerShape.Width -= 17.5f;
                    elapsedMarkerShape.Left += 17.5f;
                }
                else
                {
                    elapsedMarkerShape.Width -= 5;
                    elapsedMarkerShape.Left += 5;
                }
            }
            if (_doc.TimeLineType == TimeLineType.CircularClassic)
            {
                elapsedMarkerShape.Adjustments[1] = 1;
            }

            // The thin strip is 25% transparent. The thick overlay uses 70% instead, because it
            // lies over the full band.
            elapsedMarkerShape.Fill.Transparency = 0.25f;
            SetShapeColor(elapsedMarkerShape, _doc.Style.TimelineSettings.ElapsedTimeColor, true);
            elapsedMarkerShape.Line.Visible = MsoTriState.msoFalse;
            // Both the thin and the thick variant store their overlay under this same map field,
            // and only one of them runs per render.
            _map.Timeband.ElapsedTimeShapeName = elapsedMarkerShape.Name;

            // The thin strip uses a wide inset and a very shallow bevel depth (7 and 0.3), unlike
            // the thick overlay (1 and 11).
            if (_doc.Style.TimelineSettings.Has3DEffect)
            {
                elapsedMarkerShape.ThreeD.BevelTopType = MsoBevelType.msoBevelCircle;
                elapsedMarkerShape.ThreeD.PresetLighting = MsoLightRigType.msoLightRigThreePoint;
                elapsedMarkerShape.ThreeD.PresetMaterial = MsoPresetMaterial.msoMaterialWarmMatte;
                elapsedMarkerShape.ThreeD.BevelTopInset = 7;
                elapsedMarkerShape.ThreeD.BevelTopDepth = 0.3f;
                elapsedMarkerShape.ThreeD.LightAngle = 0f;
            }
        }

        /// <summary>
        /// Builds a band-high translucent overlay from the band's left edge to the marker. It then
        /// reshapes the overlay per timeline type. For PlainGradient it also adds a faded rectangle
        /// reaching up from the band.
        /// </summary>
        private void RenderElapsedTimeThick()
        {
            MsoAutoShapeType shapeType;
            switch (_doc.TimeLineType)
            {
                case TimeLineType.Plain:
                    shapeType = MsoAutoShapeType.msoShapeRectangle;
                    break;
                case TimeLineType.PlainArrow:
                    shapeType = MsoAutoShapeType.msoShapeRectangle;
                    break;
                case TimeLineType.ArrowsLeftRight:
                    shapeType = MsoAutoShapeType.msoShapeRoundedRectangle;
                    break;
                case TimeLineType.PlainGradient:
                    shapeType = MsoAutoShapeType.msoShapeRectangle;
                    break;
                case TimeLineType.Circular:
                    shapeType = MsoAutoShapeType.msoShapeRoundedRectangle;
                    break;
                case TimeLineType.CircularFancy:
                    shapeType = MsoAutoShapeType.msoShapeSnip2DiagRectangle;
                    break;
                case TimeLineType.CircularClassic:
                    shapeType = MsoAutoShapeType.msoShapeRound2DiagRectangle;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // There is no circular offset and no 0.6 padding here: a band at x=50 with the marker
            // at 300 gives width 250.
            var width = _elapsedMarkerPosition.Value - _bandXposition;
            var elapsedMarkerShape = _slide.Shapes.AddShape(shapeType, _bandXposition, _bandYposition, width, _bandHeight);
            elapsedMarkerShape.MarkAsOtlShape();
            SetShapeColor(elapsedMarkerShape, _doc.Style.TimelineSettings.ElapsedTimeColor, true);
            elapsedMarkerShape.Line.Visible = MsoTriState.msoFalse;
            elapsedMarkerShape.Fill.Transparency = 0.7f;
            elapsedMarkerShape.Fill.Visible = MsoTriState.msoTrue;
            elapsedMarkerShape.Fill.Solid();
            elapsedMarkerShape.Shadow.Visible = MsoTriState.msoFalse;
            // Adjustment 100 fully rounds the ends. Overlays narrower than 35 points are widened
            // to 35. Left is unchanged, so the extra width extends to the right of the marker.
            if (_doc.TimeLineType == TimeLineType.Circular)
            {
                elapsedMarkerShape.Adjustments[1] = 100;
                if (elapsedMarkerShape.Width < 35)
                {
                    elapsedMarkerShape.Width = 35;
                }

            }
            // Narrow overlays are made shorter and moved down. The offset is computed from the
            // already reduced height. With band height 26 and width under 20, the height becomes
            // 16 and Top moves by 16 − 16/1.625 + 5 ≈ 11.15. With width 20 to 30, the height
            // becomes about 19.62 and Top moves by about 5.81.
            if (_doc.TimeLineType == TimeLineType.CircularFancy)
            {
                if (elapsedMarkerShape.Width < 20)
                {
                    elapsedMarkerShape.Adjustments[1] = 1;
                    elapsedMarkerShape.Adjustments[2] = 0.3f;
                    elapsedMarkerShape.Height = elapsedMarkerShape.Height / 1.625f;
                    elapsedMarkerShape.Top = elapsedMarkerShape.Top + (elapsedMarkerShape.Height - elapsedMarkerShape.Height / 1.625f) + 5;
                }
                else if (elapsedMarkerShape.Width < 30)
                {
                    elapsedMarkerShape.Adjustments[1] = 1;
                    elapsedMarkerShape.Adjustments[2] = 0.25f;
                    elapsedMarkerShape.Height = elapsedMarkerShape.Height / 1.325f;
                    elapsedMarkerShape.Top = elapsedMarkerShape.Top + (elapsedMarkerShape.Height - elapsedMarkerShape.Height / 1.325f) + 1;
                }
                else
                {
                    elapsedMarkerShape.Adjustments[1] = 1;
                }
            }
            // Same height and offset rules as CircularFancy, but only adjustment 1 is set, because
            // this shape type has no second snip adjustment in use here.
            if (_doc.TimeLineType == TimeLineType.CircularClassic)
            {
                if (elapsedMarkerShape.Width < 20)
                {
                    elapsedMarkerShape.Adjustments[1] = 1;
                    elapsedMarkerShape.Height = elapsedMarkerShape.Height / 1.625f;
                    elapsedMarkerShape.Top = elapsedMarkerShape.Top + (elapsedMarkerShape.Height - elapsedMarkerShape.Height / 1.625f) + 5;
                }
                else if (elapsedMarkerShape.Width < 30)
                {
                    elapsedMarkerShape.Adjustments[1] = 1;
                    elapsedMarkerShape.Height = elapsedMarkerShape.Height / 1.325f;
                    elapsedMarkerShape.Top = elapsedMarkerShape.Top + (elapsedMarkerShape.Height - elapsedMarkerShape.Height / 1.325f) + 1;
                }
                else
                {
                    elapsedMarkerShape.Adjustments[1] = 1;
                }
            }

            if (_doc.Style.TimelineSettings.Has3DEffect)
            {
                elapsedMarkerShape.ThreeD.BevelTopType = MsoBevelType.msoBevelCircle;
                elapsedMarkerShape.ThreeD.PresetLighting = MsoLightRigType.msoLightRigThreePoint;
                elapsedMarkerShape.ThreeD.PresetMaterial = MsoPresetMaterial.msoMaterialWarmMatte;
                elapsedMarkerShape.ThreeD.BevelTopInset = 1;
                elapsedMarkerShape.ThreeD.BevelTopDepth = 11;
                elapsedMarkerShape.ThreeD.LightAngle = 0;
            }

            // The name is recorded after all resizing so the map refers to the final overlay.
            _map.Timeband.ElapsedTimeShapeName = elapsedMarkerShape.Name;

            //PlainGradient additional shape creation
            if (_doc.TimeLineType == TimeLineType.PlainGradient)
            {
                // The extra rectangle spans from y=100 down to the band's top: a band at y=250
                // gives height 150. If the band starts at or above y=100, the height is clamped to
                // 0.
                var height = _bandYposition - 100;
                if (height <= 0) height = 0;
                // Information.RGB packs the channels as R + G·256 + B·65536, which is the integer
                // colour form that GradientStops.Insert expects.
                int rgb = Information.RGB(
                    _doc.Style.TimelineSettings.ElapsedTimeColor.R,
                    _doc.Style.TimelineSettings.ElapsedTimeColor.G,
                    _doc.Style.TimelineSettings.ElapsedTimeColor.B);

                var shape = _slide.Shapes.AddShape(MsoAutoShapeType.msoShapeRectangle, _bandXposition, 100, width, height);
                shape.MarkAsOtlShape();

                shape.Fill.Visible = MsoTriState.msoTrue;
                shape.Shadow.Visible = MsoTriState.msoFalse;

                // TwoColorGradient creates two default stops. Inserting at indices 1 and 2 pushes
                // those defaults to indices 3 and 4, so deleting index 3 twice removes both. This
                // leaves the elapsed colour fully transparent at position 0 and 70% transparent at
                // position 1.
                shape.Fill.TwoColorGradient(MsoGradientStyle.msoGradientHorizontal, 1);
                //Solving multiple styles problem
                shape.Fill.GradientStops.Insert(rgb, 1f, 0.7f, 1);
                shape.Fill.GradientStops.Insert(rgb, 0f, 1f, 2);

                shape.Fill.GradientStops.Delete(3);
                shape.Fill.GradientStops.Delete(3);

                shape.Line.Visible = MsoTriState.msoFalse;
                // Sent to the back so the faded area lies behind the band and all other slide
                // content.
                shape.ZOrder(MsoZOrderCmd.msoSendToBack);
                _map.Timeband.ElapsedRectangleShapeName = shape.Name;
            }
        }

        /// <summary>
        /// The year caption for the timeband right end
        /// </summary>
        private void RenderTimelineEndYear()
        {
          // Returns without creating a shape or a map entry when right caps are hidden.
          if (!_doc.Style.TimelineSettings.RightCapsIsVisible)
            return;
                
          // Uses the current UI culture, not _doc.CultureInfo as the month labels do.
          var yearStr = _actualEndDate.Year.ToString(CultureInfo.CurrentCulture);

          //Use thick timeband year font settings for thin timeband also, 
          //because thin timeband does not have different font settings (but has the same property names)
          var font = _doc.Style.TimelineSettings.EndYearFont;
          // The shape comes back autosized to its text, with the band's height and top already
          // set.
          var endYear = RenderEndCapsShape(yearStr, font);

          // Set left position
          endYear.Left = _bandXposition + _bandWidth;

          // The caption's left edge touches the band's right edge, so the caption sits outside the
          // band.
          _map.Timeband.RightEndCapsShapeName = endYear.Name;
        }

        /// <summary>
        /// The year caption for the timeband left end
        /// </summary>
        private void RenderTimelineStartYear()
        {
          // Returns without creating a shape or a map entry when left caps are hidden.
          if (!_doc.Style.TimelineSettings.LeftCapsIsVisible) 
            return;

          var yearStr = _actualStartDate.Year.ToString(CultureInfo.CurrentCulture);

          //Use thick timeband year font settings for thin timeband also, 
          //because thin timeband does not have different font settings (but has the same property names)
          var font = _doc.Style.TimelineSettings.StartYearFont;
          // The Width read below is the autosized width returned here, so the caption's right edge
          // lands exactly on the band's left edge.
          var startYear = RenderEndCapsShape(yearStr, font);

          // Set left position
          startYear.Left = _bandXposition - startYear.Width;

          _map.Timeband.LeftEndCapsShapeName = startYear.Name;
        }

        /// <summary>
        /// Creates a borderless, unfilled text box in the presentation theme's body font. The text
        /// is centred both ways, with 10-point side margins. Height and top are then forced to
        /// match the band. Callers position the box horizontally afterwards using its resulting
        /// Width.
        /// </summary>
        private Shape RenderEndCapsShape(string content, LanlaRo.OtlFontSettings font)
        {
            // Set font
            var fonts = PptThemeUtils.GetThemeFonts(_presentation);
            var bodyFont = fonts.BodyFont;
            var endYear = CreateTextBox(content, font, bodyFont, false);

            endYear.TextFrame2.TextRange.ParagraphFormat.Alignment = MsoParagraphAlignment.msoAlignCenter;
            endYear.TextFrame2.VerticalAnchor = MsoVerticalAnchor.msoAnchorMiddle;

            // No fill
            endYear.Fill.Visible = MsoTriState.msoFalse;

            // With right caps, the text was often extended to right due to the font rendering differences (there was always extra space at the end) 
            endYear.TextFrame2.AutoSize = MsoAutoSize.msoAutoSizeShapeToFitText;

            // Equal left and right margins keep the year centred after the autosize has set the
            // width.
            endYear.TextFrame2.MarginLeft = 10;
            endYear.TextFrame2.MarginRight = 10;

            // Set shape height same as for the timeline band
            endYear.Height = _bandHeight;

            // Set shape vertical center same as timeband
            endYear.Top = _bandYposition;
            // The caller still has to set Left; until then the box keeps the position
            // CreateTextBox gave it.
            return endYear;
        }

        /// <summary>
        /// Returns timescale value text for the months scale
        /// </summary>
        private static string GetTimescaleValueText_Months(string dateFormat, bool timebandIsThick, DateTime timescaleIntervalStartDate,
            DateTime previousTimescaleIntervalStartDate, CultureInfo culture)
        {
            // A thin band, or a label in the same year as the previous one, uses the configured
            // format. For the first segment the caller passes the same date as both arguments, so
            // this branch always applies there.
            if (!timebandIsThick || timescaleIntervalStartDate.Year == previousTimescaleIntervalStartDate.Year)
                return timescaleIntervalStartDate.ToString(dateFormat, culture);

            // A thick band at a year change gets a two-line label of month abbreviation and year.
            // In en-US, going from Dec 2023 to Jan 2024 gives "Jan\n2024".
            return string.Format(culture, "{0:MMM}\n{0:yyyy}", timescaleIntervalStartDate);
        }

        /// <summary>
        /// Returns timescale value text for rendering based on current parameters
        /// </summary>
        private string GetTimescaleValueText(DateTime startDate, DateTime prevDate)
        {
            // Builds the label text for one segment from its start date and the previous segment's
            // start. The first segment receives identical dates, which is how the first-label
            // cases below are detected.
            switch (_doc.Style.ScaleSettings.IntervalType)
            {
                case LanlaRo.ScaleInterval.Days:
                    {
                        // Counts days from the timeline start, 1-based. A segment starting four
                        // days after _actualStartDate is labelled "5".
                        var actDiff = startDate.Subtract(_actualStartDate);

                        var actMonthDayCount = actDiff.Days + 1; //Need first day in the month. then plus one.

                        //When by days scaling is enabled we show date starting from startDate + 1
                        if (_doc.Style.DefaultTaskSettings.DateFormat.UseInternationalDateFormat ||
                        _doc.Style.DefaultMilestoneSettings.DateFormat.UseInternationalDateFormat)
                            return actMonthDayCount.ToString(CultureInfo.InvariantCulture);

                        // Only the first segment (offset 0) gets the localized "Day 1" prefix. The
                        // international-format flag on either tasks or milestones suppresses the
                        // prefix.
                        if (actDiff.Days != 0)
                            return actMonthDayCount.ToString(CultureInfo.InvariantCulture);

                        return (_localizedStrings.Get("Day") + " 1");
                    }
                case LanlaRo.ScaleInterval.Weeks:
                    {
                        // The week number is (days since start / 7) + 1, rounded by
                        // Convert.ToInt32 with round-half-to-even. An offset of 10 days gives
                        // 2.43, which becomes 2. An offset of 14 days gives 3.
                        var actDiff = startDate.Subtract(_actualStartDate);

                        //We should convert days into weeks. current start point to first day in the range. +1 The first day.
                        var actWeekCount = Convert.ToInt32((actDiff.TotalDays / 7) + 1);

                        if (_doc.Style.DefaultTaskSettings.DateFormat.UseInternationalDateFormat ||
                            _doc.Style.DefaultMilestoneSettings.DateFormat.UseInternationalDateFormat)
                            return actWeekCount.ToString(CultureInfo.InvariantCulture);

                        // Only a count of exactly 1 gets the localized "Week" prefix.
                        if (actWeekCount != 1)
                            return actWeekCount.ToString(CultureInfo.InvariantCulture);

                        return (_localizedStrings.Get("Week") + " 1");
                    }
                case LanlaRo.ScaleInterval.Iso8601Weeks:
                    {
                        // Uses the ISO 8601 week of the date itself, not an offset from the start,
                        // so labels can restart at 1 after a year boundary.
                        var weekNumber = DataObjects.DateTimeUtils.GetIso8601WeekOfYear(startDate);

                        if (_doc.Style.DefaultTaskSettings.DateFormat.UseInternationalDateFormat ||
                            _doc.Style.DefaultMilestoneSettings.DateFormat.UseInternationalDateFormat)
                            return weekNumber.ToString(CultureInfo.InvariantCulture);

                        // Equal dates only occur for the first segment, which gets the "Week"
                        // prefix.
                        if (startDate == prevDate)
                        {
                            return _localizedStrings.Get("Week") + " " + weekNumber.ToString(CultureInfo.InvariantCulture);
                        }
                        return weekNumber.ToString(CultureInfo.InvariantCulture);
                    }
                case LanlaRo.ScaleInterval.Months:
                    {
                        // Month labels use the document culture and the scale's own date format.
                        return GetTimescaleValueText_Months(_doc.Style.ScaleSettings.DateFormat, _doc.Style.TimelineSettings.IsThick, startDate,
                            prevDate, _doc.CultureInfo);
                    }
                case LanlaRo.ScaleInterval.Quarters:
                    {
                        // Maps a month to its quarter number: February gives 2%3=2, so 1+0=1.
                        // March gives 0, so 3/3=1. April gives 1, so 1+1=2.
                        var quarter = (startDate.Month % 3) > 0 ? 1 + (startDate.Month / 3) : startDate.Month / 3;

                        // The year is added on a second line only for a thick band at a year
                        // change. string.Format here uses the current culture.
                        if (startDate.Year == prevDate.Year || !_doc.Style.TimelineSettings.IsThick)
                            return string.Format("Q{0}", quarter);

                        return string.Format("Q{0}\n{1:yyyy}", quarter, startDate);
                    }
                case LanlaRo.ScaleInterval.Years:
                    {
                        // Year labels use the current culture.
                        return startDate.Year.ToString(CultureInfo.CurrentCulture);
                    }
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Draws a short vertical divider at a segment's left edge on thick bands. The first
        /// segment gets none, because it would sit on the band's edge, and PlainGradient bands get
        /// none at all.
        /// </summary>
        private void RenderTimescaleValueThick(int segmentNumber, float timescaleLeftPosition)
        {
            if (segmentNumber == 0)
            {
                return;
            }
            if (_doc.TimeLineType == TimeLineType.PlainGradient)
                return;

            // The divider runs from 5 to 25 points below the band top, a fixed 20-point length
            // regardless of _bandHeight.
            var dividerShape = CreateLine(timescaleLeftPosition, _bandYposition + 5, timescaleLeftPosition,
                _bandYposition + 25);
            dividerShape.Line.ForeColor.ObjectThemeColor = MsoThemeColorIndex.msoThemeColorLight1;

            dividerShape.Line.Weight = 0.75f;
            dividerShape.Line.Transparency = 0.3f;
            _map.Timeband.SegmentShapesNames.Add(dividerShape.Name);
        }

        /// <summary>
        /// On thin bands, adds a year caption 20 points above the band at the first segment and at
        /// each segment whose year differs from the previous one. Nothing is added for a Years
        /// scale, since its labels already show the year.
        /// </summary>
        private void RenderTimescaleValueThin(float timescaleLeftPosition, DateTime startDate, DateTime prevDate, int segmentNumber)
        {
            if (_doc.Style.ScaleSettings.IntervalType == LanlaRo.ScaleInterval.Years)
            {
                return;
            }
            // With months Nov 2023, Dec 2023 and Jan 2024, captions "2023" and "2024" are created
            // at the first and third segments only.
            if (startDate.Year == prevDate.Year && segmentNumber != 0)
            {
                return;
            }

            // The 50×10 size is provisional; autosize below resizes the box to fit the year text.
            var yearTextbox = _slide.Shapes.AddTextbox(MsoTextOrientation.msoTextOrientationHorizontal,
                timescaleLeftPosition, _bandYposition - 20, 50, 10);
            yearTextbox.MarkAsOtlShape();
            yearTextbox.TextFrame2.TextRange.ParagraphFormat.Bullet.Type = MsoBulletType.msoBulletNone;

            SetShapeFont(yearTextbox, _doc.Style.TimelineSettings.TimebandFontSettings, null);

            yearTextbox.TextFrame2.WordWrap = MsoTriState.msoFalse;
            yearTextbox.TextFrame2.TextRange.Font.Fill.ForeColor.ObjectThemeColor = MsoThemeColorIndex.msoThemeColorText2;

            yearTextbox.TextFrame2.AutoSize = MsoAutoSize.msoAutoSizeShapeToFitText;
            yearTextbox.TextFrame2.VerticalAnchor = MsoVerticalAnchor.msoAnchorBottom;
            yearTextbox.TextFrame2.HorizontalAnchor = MsoHorizontalAnchor.msoAnchorNone;
            yearTextbox.TextFrame2.TextRange.Text = startDate.ToString("yyyy", CultureInfo.CurrentCulture);

            _map.Timeband.SegmentShapesNames.Add(yearTextbox.Name);
        }

        /// <summary>
        /// Renders one segment. It first draws the thin-style year caption or the thick-style
        /// divider, then a label text box one _timeScaleWidth wide over the band. The label's name
        /// is added to the same SegmentShapesNames list as the band and the dividers.
        /// </summary>
        private void RenderTimescaleValue(float timeScaleLeftPosition, DateTime startDate, DateTime prevDate, int segmentNumber)
        {
            var font = _doc.Style.TimelineSettings.TimebandFontSettings;


            // A thin band uses the fixed thin height for the label box. A thick band uses the
            // current band height.
            var shapeHeight = _doc.Style.TimelineSettings.IsThin ? DataObjects.CommonConstants.F_DEFAULT_TIMELINE_THIN_HEIGHT : _bandHeight;
            var shapeTop = _bandYposition;

            if (_doc.Style.TimelineSettings.IsThin)
            {
                RenderTimescaleValueThin(timeScaleLeftPosition, startDate, prevDate, segmentNumber);
            }
            else
            {
                RenderTimescaleValueThick(segmentNumber, timeScaleLeftPosition);
            }

            var shape = _slide.Shapes.AddTextbox(MsoTextOrientation.msoTextOrientationHorizontal, timeScaleLeftPosition, shapeTop, _timeScaleWidth, shapeHeight);
            shape.MarkAsOtlShape();
            shape.TextFrame2.TextRange.ParagraphFormat.Bullet.Type = MsoBulletType.msoBulletNone;
            
            SetShapeFont(shape, font, null);
            shape.TextFrame2.WordWrap = MsoTriState.msoCTrue;
            SetShapeTextColor(shape, font.ForegroundColor);
            shape.TextFrame2.VerticalAnchor = MsoVerticalAnchor.msoAnchorMiddle;
            shape.TextFrame2.HorizontalAnchor = MsoHorizontalAnchor.msoAnchorNone;
            // Autosize is turned off before size and position are set, so the box keeps exactly
            // one segment's width and the band's height.
            shape.TextFrame2.AutoSize = MsoAutoSize.msoAutoSizeNone;
            shape.Height = shapeHeight;
            shape.Width = _timeScaleWidth;
            shape.Left = timeScaleLeftPosition;
            shape.Top = shapeTop;
            shape.TextFrame2.TextRange.Text = GetTimescaleValueText(startDate, prevDate);
            shape.Fill.Visible = MsoTriState.msoFalse;
            if (_doc.Style.TimelineSettings.IsThin)
            {
                shape.TextFrame2.TextRange.Font.Bold = MsoTriState.msoTrue;
            }
            //Set n general values text top margin was greater than bottom and left was less than right
            shape.TextFrame2.MarginLeft = 7.2f;
            shape.TextFrame2.MarginTop = 3.6f;
            shape.TextFrame2.MarginRight = 7.2f;
            shape.TextFrame2.MarginBottom = 3.6f;
            // isVeryOldDate is true when the timeline starts before year 1753 or spans more than
            // 1095 days (3 × 365).
            var range = _actualEndDate - _actualStartDate;

            var isVeryOldDate = _actualStartDate.Year < 1753 || range.TotalDays > 1095;

            // && binds tighter than ||: the text is centred when there is a single division, on
            // any Quarters scale, or on a Years scale that is not isVeryOldDate. Otherwise it is
            // not anchored horizontally.
            shape.TextFrame2.HorizontalAnchor =
                _timelineDivisionsCount == 1 ||
                _doc.Style.ScaleSettings.IntervalType == LanlaRo.ScaleInterval.Quarters ||
                _doc.Style.ScaleSettings.IntervalType == LanlaRo.ScaleInterval.Years &&
                !isVeryOldDate
                    ? MsoHorizontalAnchor.msoAnchorCenter
                    : MsoHorizontalAnchor.msoAnchorNone;

            shape.TextFrame2.VerticalAnchor = MsoVerticalAnchor.msoAnchorMiddle;
            shape.TextFrame2.TextRange.ParagraphFormat.Alignment = MsoParagraphAlignment.msoAlignLeft;
            shape.TextFrame2.TextRange.ParagraphFormat.Bullet.Type = MsoBulletType.msoBulletNone;
            _map.Timeband.SegmentShapesNames.Add(shape.Name);
        }

        /// <summary>
        /// When there are more than 12 divisions, replaces the count with a divisor from 7 to 11,
        /// or keeps 12, and sets how many scale units each label covers. It also recomputes the
        /// label width and extends the end date so that the labels times the step cover the range.
        /// With 12 or fewer divisions, it only sets the label width and leaves step and end date
        /// unchanged.
        /// </summary>
        private void CalcTimelineDivisionsRenderingParameters(ref DateTime revisedEndDT, ref int step)
        {
            var sourceDivCount = _timelineDivisionsCount;
            if (_timelineDivisionsCount > 12)
            {
                //1^st CASE. Searching for divider which equal or close sourceDivCount
                var delta = sourceDivCount % 12;
                var noExactSourceDivider = true;
                var timeScaleDivisionsCount = 12; //default value

                var deltaPlus = 0; //new delta calc'ed with plus

                if (delta > 0)
                {
                    delta = 12 - delta;

                    // The search prefers exact divisors. Once one is found, non-exact candidates
                    // are ignored, and later exact divisors override earlier ones, so the largest
                    // exact divisor from 7 to 11 wins. Example: 30 picks 7, then 8 as the closest
                    // non-exact, then 10 as exact; 11 is then ignored, so the result is 10.
                    for (var divisor = 7; divisor < 12; divisor++)
                    {
                        var remainder = sourceDivCount % divisor;

                        if (remainder != 0 && noExactSourceDivider != false)
                        {
                            // Among non-exact divisors, the one needing the fewest extra units to
                            // round up wins, with ties going to the larger divisor. For 25,
                            // divisor 7 needs 3 and divisor 9 needs 2, so 9 is chosen.
                            deltaPlus = divisor - remainder;
                            if (delta >= deltaPlus)
                            {
                                timeScaleDivisionsCount = divisor;
                                delta = deltaPlus;
                            }
                            continue;
                        }
                        //There is exact dividers 
                        if (remainder == 0)
                        {
                            noExactSourceDivider = false;
                            timeScaleDivisionsCount = divisor;
                        }
                    }
                }
                // Overwrites the shared division count, which the label loop and the centring
                // check in RenderTimescaleValue both read.
                _timelineDivisionsCount = timeScaleDivisionsCount;
                _timeScaleWidth = _bandWidth / timeScaleDivisionsCount;

                // result of dividing actual range per new divisors count (it better for 7-12 audience)
                step = sourceDivCount / timeScaleDivisionsCount;

                // deltaRest is the number of padding units needed. For 25 with divisor 9: 9 − 25%9
                // = 2, step becomes 25/9 + 1 = 3, and the end date moves 2 months out, so 9 × 3 =
                // 27 = 25 + 2.
                var deltaRest = timeScaleDivisionsCount - (sourceDivCount % timeScaleDivisionsCount);

                //2^nd case. Case when exists fract part of the day. NEW VERSION (15.05.2006)
                if (sourceDivCount % timeScaleDivisionsCount != 0)
                {
                    switch (_doc.Style.ScaleSettings.IntervalType)
                    {
                        case LanlaRo.ScaleInterval.Months:
                            step = step + 1;
                            revisedEndDT = _actualEndDate.AddMonths(deltaRest);
                            break;
                        case LanlaRo.ScaleInterval.Quarters:
                            step = step + 1;
                            revisedEndDT = _actualEndDate.AddMonths(3 * deltaRest);
                            break;
                        case LanlaRo.ScaleInterval.Years:
                            step = step + 1;
                            revisedEndDT = _actualEndDate.AddYears(deltaRest);
                            break;
                        case LanlaRo.ScaleInterval.Days:
                            step = step + 1;
                            revisedEndDT = _actualEndDate.AddDays(deltaRest);
                            break;
                        case LanlaRo.ScaleInterval.Weeks:
                        case LanlaRo.ScaleInterval.Iso8601Weeks:
                            step = step + 1;
                            revisedEndDT = _actualEndDate.AddDays(7 * deltaRest);
                            break;
                    }
                }
                else
                {
                    // With an exact divisor, for example 30 with divisor 10 and step 3, the end
                    // date stays as it is.
                    revisedEndDT = _actualEndDate;
                }
            }
            else
            {
                // No reduction is needed, so there is one label per scale unit.
                _timeScaleWidth = _bandWidth / _timelineDivisionsCount;
            }
        }

        /// <summary>
        /// Walks the divisions from _actualStartDate, rendering one label per division and then
        /// advancing the date by step units. The previous date is passed along so labels can detect
        /// year changes and the first segment.
        /// </summary>
        private void RenderTimelineIntervalsInternal(ref float timeScaleLeftPosition, int step)
        {
            var startDate = _actualStartDate;
            var previousDateTime = _actualStartDate;
            var initialTimeScaleLeftPosition = timeScaleLeftPosition;

            for (var i = 0; i < _timelineDivisionsCount; i++)
            {
                //Determine X coord
                if (_doc.Style.ScaleSettings.IntervalType == LanlaRo.ScaleInterval.Months)
                {
                    // On a Months scale, x advances by the real day count between label dates
                    // times _oneDayRenderingWidth, so a 31-day month is wider than February. In
                    // the first iteration the delta is zero, so the first label sits at the
                    // initial position.
                    var delta = startDate - previousDateTime;

                    timeScaleLeftPosition = timeScaleLeftPosition + (_oneDayRenderingWidth * delta.Days);
                }
                else
                {
                    // Other scales use equal spacing: the i-th label sits at i label widths from
                    // the initial position.
                    timeScaleLeftPosition = i * _timeScaleWidth + initialTimeScaleLeftPosition;
                }
                RenderTimescaleValue(timeScaleLeftPosition, startDate, previousDateTime, i);

                previousDateTime = startDate;
                startDate = CalcNextTimescaleStartDate(startDate, _doc.Style.ScaleSettings.IntervalType, step);
            }
        }

        /// <summary>
        /// Adds step units of the scale type to a date. Quarters use step × 3 months and weeks use
        /// step × 7 days. AddMonths clamps to the last day of a shorter month, so Jan 31 becomes
        /// Feb 29 in a leap year, and later steps continue from day 29.
        /// </summary>
        private DateTime CalcNextTimescaleStartDate(DateTime actualDate, LanlaRo.ScaleInterval scaleType, int step)
        {
            switch (scaleType)
            {
                case LanlaRo.ScaleInterval.Days:
                    return actualDate.AddDays(step);
                case LanlaRo.ScaleInterval.Weeks:
                case LanlaRo.ScaleInterval.Iso8601Weeks:
                    return actualDate.AddDays(step * 7);
                case LanlaRo.ScaleInterval.Months:
                    return actualDate.AddMonths(step);
                case LanlaRo.ScaleInterval.Quarters:
                    return actualDate.AddMonths(step * 3);
                case LanlaRo.ScaleInterval.Years:
                    return actualDate.AddYears(step);
                default:
                    throw new ArgumentOutOfRangeException("scaleType");
            }
        }

        private void RenderTimelineIntervalsDividers()
        {
        }

        /// <summary>
        /// Labels start at the band's left edge. The step stays 1 unless the division count exceeds
        /// 12.
        /// </summary>
        private void RenderTimelineIntervals()
        {
            float timeScaleLeftPosition = _bandXposition;

            var initialTimeScaleLeftPosition = timeScaleLeftPosition;

            // Calculate the end date and step
            var endDate = _actualEndDate;
            int step = 1; //Default

            CalcTimelineDivisionsRenderingParameters(ref endDate, ref step);
            // Must run after the parameter calculation, which sets _timelineDivisionsCount,
            // _timeScaleWidth and step.
            RenderTimelineIntervalsInternal(ref initialTimeScaleLeftPosition, step);
            RenderTimelineIntervalsDividers();
        }

        /// <summary>
        /// Returns the auto shape type used for the timeband of the given timeline type
        /// </summary>
        public static MsoAutoShapeType GetTimebandShape(TimeLineType type)
        {
            switch (type)
            {
                case TimeLineType.Plain:
                    return MsoAutoShapeType.msoShapeRectangle;
                case TimeLineType.PlainArrow:
                    return MsoAutoShapeType.msoShapeRectangle;
                case TimeLineType.ArrowsLeftRight:
                    return MsoAutoShapeType.msoShapeRoundedRectangle;
                case TimeLineType.PlainGradient:
                    return MsoAutoShapeType.msoShapeRectangle;
                case TimeLineType.Circular:
                    return MsoAutoShapeType.msoShapeRoundedRectangle;
                case TimeLineType.CircularFancy:
                    return MsoAutoShapeType.msoShapeSnip2DiagRectangle;
                case TimeLineType.CircularClassic:
                    return MsoAutoShapeType.msoShapeRound2DiagRectangle;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Renders the timeband rectangle
        /// </summary>
        private void RenderTimeband()
        {
            // Thick or thin?
            var isThin = _doc.Style.TimelineSettings.IsThin;
            if (isThin)
            {
                // Overwrites the shared band height, which later drawing code reads for the
                // overlay, caps and labels.
                _bandHeight = DataObjects.CommonConstants.F_DEFAULT_TIMELINE_THIN_HEIGHT;
            }

            var type = GetTimebandShape(_doc.TimeLineType);
            var shape = _slide.Shapes.AddShape(type, _bandXposition, _bandYposition, _bandWidth, _bandHeight);
            shape.MarkAsOtlShape();

            shape.Line.Visible = MsoTriState.msoFalse;
            shape.Shadow.Visible = MsoTriState.msoFalse;

            var has3D = _doc.Style.TimelineSettings.Has3DEffect;

            if (has3D)
            {
                Apply3DStyleToTimebandShape(shape);
            }
            else
            {
                ApplyFlatStyleToTimebandShape(shape);
            }

            if (_doc.TimeLineType == TimeLineType.Circular || _doc.TimeLineType == TimeLineType.CircularClassic || _doc.TimeLineType == TimeLineType.CircularFancy)
            {
                // Adjustment 1 is only set when the shape exposes adjustments, and 100 fully
                // rounds the ends.
                if (shape.Adjustments != null && shape.Adjustments.Count > 0)
                {
                    shape.Adjustments[1] = 100;
                }
            }

            // Resets transparency after styling so the band is drawn opaque whichever style was
            // applied.
            shape.Fill.Transparency = 0;
            shape.Fill.Visible = MsoTriState.msoTrue;
            _map.Timeband.SegmentShapesNames.Add(shape.Name);
        }

        /// <summary>
        /// Adds a bevel, three-point lighting, a matte material and a reflection, then replaces the
        /// fill with a gradient built from TimebandColor. PlainGradient uses lightened shades.
        /// PlainArrow and Circular keep the band colour plus one default stop. The other types run
        /// from the band colour to a shade made by GetDarkerColor.
        /// </summary>
        private void Apply3DStyleToTimebandShape(Shape shape)
        {
            shape.ThreeD.BevelTopType = MsoBevelType.msoBevelCircle;
            shape.ThreeD.PresetLighting = MsoLightRigType.msoLightRigThreePoint;
            shape.ThreeD.PresetMaterial = MsoPresetMaterial.msoMaterialWarmMatte;
            shape.ThreeD.BevelTopInset = 13;
            shape.ThreeD.BevelTopDepth = 1.5f;
            shape.ThreeD.LightAngle = 145;
            shape.Reflection.Type = MsoReflectionType.msoReflectionType5;
            shape.Shadow.Visible = MsoTriState.msoFalse;
            var bkColor = _doc.Style.TimelineSettings.TimebandColor;
            var R = bkColor.R;
            var G = bkColor.G;
            var B = bkColor.B;
            if (_doc.TimeLineType == TimeLineType.PlainGradient)
            {
                int rgb = Utils.GetRgb(_doc.Style.TimelineSettings.TimebandColor, true);
                int rgb2 = Utils.GetRgb(new ColorConversion().LightenColor(B, G, R, 0.7), false);
                int rgb3 = Utils.GetRgb(new ColorConversion().LightenColor(B, G, R, 0.95), false);
                int rgb4 = rgb2;

                // The stop indices used below assume TwoColorGradient created exactly two stops,
                // which is why more than two triggers the warning.
                shape.Fill.TwoColorGradient(MsoGradientStyle.msoGradientHorizontal, 1);

                //Solving incompatibles style problem
                if (shape.Fill.GradientStops.Count > 2)
                {
                    Logger.Warn("Default gradient definition has more than two colors, resulted timeband will look odd!");
                }

                // Inserts stops in the lightened shades and removes stops by index through
                // PptUtils.DeleteSafe, finishing with the band colour inserted at position 1.
                shape.Fill.GradientStops.Insert(rgb4, 0.01f, 0f, 1);
                shape.Fill.GradientStops.Insert(rgb3, 0.5f, 0f, 2);

                PptUtils.DeleteSafe(shape.Fill.GradientStops, 1);
                PptUtils.DeleteSafe(shape.Fill.GradientStops, 4);

                shape.Fill.GradientStops.Insert(rgb4, 0f, 0f, 1);
                shape.Fill.GradientStops.Insert(rgb3, 0.5f, 0f, 2);
                shape.Fill.GradientStops.Insert(rgb, 1f, 0f, 3);

                PptUtils.DeleteSafe(shape.Fill.GradientStops, 2);
                PptUtils.DeleteSafe(shape.Fill.GradientStops, 4);
            }
            else if (_doc.TimeLineType == TimeLineType.PlainArrow || _doc.TimeLineType == TimeLineType.Circular)
            {
                SetShapeColor(shape, _doc.Style.TimelineSettings.TimebandColor, true);
                shape.Fill.TwoColorGradient(MsoGradientStyle.msoGradientHorizontal, 1);
                // Inserting at index 1 pushes the two default stops to indices 2 and 3. Deleting
                // index 3 leaves the band colour at position 1 and the first default stop.
                shape.Fill.GradientStops.Insert(Utils.GetRgb(_doc.Style.TimelineSettings.TimebandColor, true), 1f, 0f, 1);
                shape.Fill.GradientStops.Delete(3);
            }
            else
            {
                shape.Fill.TwoColorGradient(MsoGradientStyle.msoGradientHorizontal, 1);
                // The band colour at position 0 and GetDarkerColor's shade at position 1 are
                // inserted ahead of the defaults. Deleting index 3 twice then removes both default
                // stops.
                shape.Fill.GradientStops.Insert(Utils.GetRgb(_doc.Style.TimelineSettings.TimebandColor, true), 0f, 0f, 1);
                var darkerColor = GetDarkerColor(_doc.Style.TimelineSettings.TimebandColor, 0.5f);
                shape.Fill.GradientStops.Insert(Utils.GetRgb(darkerColor, true), 1f, 0f, 2);
                shape.Fill.GradientStops.Delete(3);
                shape.Fill.GradientStops.Delete(3);
            }
        }

        /// <summary>
        /// Passes the channels in R, G, B order and the factor straight to
        /// ColorConversion.LightenColor and returns its result.
        /// </summary>
        private static Color GetDarkerColor(Color color, float factor)
        {
            return new ColorConversion().LightenColor(color.R, color.G, color.B, factor);
        }

        /// <summary>
        /// Flat style: fills the band with TimebandColor and hides the shadow, without any gradient
        /// or bevel.
        /// </summary>
        private void ApplyFlatStyleToTimebandShape(Shape shape)
        {
            SetShapeColor(shape, _doc.Style.TimelineSettings.TimebandColor, true);
            shape.Shadow.Visible = MsoTriState.msoFalse;
        }
    }
}
