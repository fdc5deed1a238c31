/*
 * Lays out milestones on a PowerPoint slide around a horizontal timeband, and also draws the
 * "Today" marker. RenderMilestonesLegacy first resets the shared measurement fields and sorts the
 * visible milestones so the latest date comes first. For each milestone it turns the date into an
 * x position, chooses a vertical position, and creates the marker, title, date and connector or
 * pole shapes. Their names go into a MilestoneMap added to _map, and the final title geometry is
 * written back onto the milestone. Titles already placed above or below the band are kept as flat
 * (top, left, height) triples so later flag milestones can step around them.
 * RenderTodayMarkerLegacy reads _elapsedMarkerPosition.Value, so CalcElapsedTimeMarkerPosition
 * must have produced a non-null value first.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using DataObjects;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using LanlaRo;
using LanlaRo.Mapping;
using OtlLicenseManagement;
using Shape = Microsoft.Office.Interop.PowerPoint.Shape;

namespace MelneRia
{
    public partial class RendererV2
    {
        /// <summary>
        /// Creates the date textbox for one milestone directly under the title's rendered text,
        /// then adjusts the title and date together when the milestone sits below the timeband. The
        /// returned shape is always created, even when the date is hidden, so the caller can record
        /// its name and include it in the extent checks.
        /// </summary>
        private Shape RenderMilestoneDateLegacy(Shape shapeMilestoneTitle, float mileDescLeft, float mileDescHeight,
            Milestone milestone, string themeFontName)
        {
            // Uses the text range bounds rather than the shape frame, so the date starts right
            // under the visible title text.
            var titleTextBottom = shapeMilestoneTitle.TextFrame2.TextRange.BoundTop + shapeMilestoneTitle.TextFrame2.TextRange.BoundHeight;
            var shapeMilestoneDate = _slide.Shapes.AddTextbox(MsoTextOrientation.msoTextOrientationHorizontal, mileDescLeft,
                titleTextBottom, CommonConstants.F_MILESTONE_DATE_WIDTH, mileDescHeight);
            shapeMilestoneDate.MarkAsOtlShape();
            shapeMilestoneDate.TextFrame2.TextRange.ParagraphFormat.Bullet.Type = MsoBulletType.msoBulletNone;
            shapeMilestoneDate.TextFrame2.TextRange.ParagraphFormat.Alignment = MsoParagraphAlignment.msoAlignLeft;
            SetShapeFont(shapeMilestoneDate, milestone.CustomSettings.DateFontSettings, themeFontName);
            this.SetShapeTextColor(shapeMilestoneDate, milestone.CustomSettings.DateFontSettings.ForegroundColor);

            shapeMilestoneDate.TextFrame2.AutoSize = MsoAutoSize.msoAutoSizeShapeToFitText;
            shapeMilestoneDate.TextFrame2.WordWrap = MsoTriState.msoFalse;
            // The date text uses the milestone's format string and separator with the document
            // culture.
            shapeMilestoneDate.TextFrame2.TextRange.Text = milestone.UtcDate.OtlToString(milestone.DateFormat.FormatString,
                _doc.CultureInfo, milestone.DateFormat.Separator);

            shapeMilestoneDate.TextFrame2.MarginLeft = 0;
            shapeMilestoneDate.TextFrame2.MarginRight = 0;
            shapeMilestoneDate.TextFrame2.MarginTop = 0;
            shapeMilestoneDate.TextFrame2.MarginBottom = 0;

            // Flag milestones keep no anchor, so the left alignment set above holds next to the
            // flag; other styles center the date in its box.
            shapeMilestoneDate.TextFrame2.HorizontalAnchor = milestone.Style == MilestoneStyle.FlagStyle
                ? MsoHorizontalAnchor.msoAnchorNone
                : MsoHorizontalAnchor.msoAnchorCenter;
            shapeMilestoneDate.Fill.Visible = MsoTriState.msoFalse;
            shapeMilestoneDate.TextEffect.NormalizedHeight = MsoTriState.msoFalse;


            // Only the above-timeband branch uses this spacing: the date is nudged 0.75 pt down
            // from the title text bottom.
            var spaceBetweenMilestoneAndName = 0.75f;
            // move milestone up
            var milestoneDateHeightFixed = 27f;
            // Below the timeband the date is lifted by a fixed 27 pt from its title-derived top.
            // For example, a title text bottom at 300 gives a date top of 273.
            if (milestone.BelowTimeband)
            {
                shapeMilestoneDate.Top = shapeMilestoneDate.Top - milestoneDateHeightFixed;
                shapeMilestoneDate.TextFrame2.VerticalAnchor = MsoVerticalAnchor.msoAnchorMiddle;

                // With no custom title top and wrapping on, the title is switched to fit its text
                // and placed 5 pt above the date's bottom. For example, a date top of 273 and
                // height 14 give a title top of 282.
                if (!milestone.TitleTopIsCustom)
                {
                    if (shapeMilestoneTitle.TextFrame2.WordWrap == MsoTriState.msoTrue)
                    {
                        shapeMilestoneTitle.TextFrame.AutoSize = PpAutoSize.ppAutoSizeShapeToFitText;
                        shapeMilestoneTitle.TextFrame2.AutoSize = MsoAutoSize.msoAutoSizeTextToFitShape;

                        shapeMilestoneTitle.Top = shapeMilestoneDate.Top +
                                                  shapeMilestoneDate.Height - 5;
                    }
                    else
                    {
                        shapeMilestoneTitle.TextFrame2.AutoSize = MsoAutoSize.msoAutoSizeTextToFitShape;
                    }
                }
                else
                {
                    // With a custom title top the title keeps its place, and the date instead
                    // moves up by how much taller the resized title is than the date. For example,
                    // a 30 pt title and a 14 pt date move the date 16 pt higher.
                    if (shapeMilestoneTitle.TextFrame2.WordWrap == MsoTriState.msoTrue)
                    {
                        shapeMilestoneTitle.TextFrame.AutoSize = PpAutoSize.ppAutoSizeShapeToFitText;
                        shapeMilestoneTitle.TextFrame2.AutoSize = MsoAutoSize.msoAutoSizeTextToFitShape;
                        shapeMilestoneDate.Top = shapeMilestoneDate.Top - (shapeMilestoneTitle.Height - shapeMilestoneDate.Height);
                    }
                    else
                    {
                        shapeMilestoneTitle.TextFrame2.AutoSize = MsoAutoSize.msoAutoSizeTextToFitShape;
                    }
                }
            }
            else
            {
                shapeMilestoneDate.Top += spaceBetweenMilestoneAndName;
            }

            // A hidden date is only made invisible; its shape stays on the slide.
            if (milestone.HideDate)
                shapeMilestoneDate.Visible = MsoTriState.msoFalse;
            return shapeMilestoneDate;
        }

        /// <summary>
        /// Renders every visible milestone in latest-first order. The per-milestone steps are:
        /// overlap-option toggling, marker placement, title textbox, date, connector or pole, width
        /// fitting, and final bookkeeping of positions and extents. After the loop it stores the
        /// current timeband position as the previous one, which the next render uses to shift
        /// custom title tops.
        /// </summary>
        private void RenderMilestonesLegacy()
        {
            // Clears the extents and largest title heights so values from an earlier render do not
            // carry over.
            ResetMilestoneMeasurementParameters();

            var milestoneList = _doc.VisibleMilestones;
            // With no visible milestones nothing is drawn, and PreviousAbsolutePosition is left
            // unchanged.
            if (milestoneList.Count == 0) return;

            #region Define Variables

            var mileNameTop = 0f;

            var mileMarkerLeft = 0f;
            var mileMarkerTop = 0f;
            var mileMarkerHeight = 0f;
            var mileMarkerWidth = 0f;

            var mileDescLeft = 0f;

            var mileNameWidth = 0f;
            var mileNameHeight = 0f;
            var mileNameVerticalSpace = 1f;

            var mileDescHorizontalSpace = 12f;
            // Set only for non-flag milestones with a custom title top; it is reset right after
            // the connector is drawn.
            bool createFlagConnectorLine = false;
            bool nameBelowFound = false;
            bool needMoveNameColumn = false;
            bool lastNameFlag = false;

            // Default top for flag titles above the band: 30 pt above the timeband's top edge.
            var mileMinTop = _bandYposition - 30;
            // These defaults are passed by ref to CalcMilestonesLimits, which may replace them
            // before they are used as thresholds.
            var topBasicLine = 71;
            var bottomBasicLine = 30;
            const int mileTextMapping = 10;

            // These hold the marker left and title text of the previous non-flag milestone on each
            // side. A left of zero means none has been placed yet, which skips the overlap tests
            // below.
            float aboveMileNameLeft = 0;
            string lastAboveMileName = string.Empty;
            string lastBelowMileName = string.Empty;

            float secondLastAbove = 0;
            float belowMileNameLeft = 0;

            // Each list holds one triple per placed title (top, left, bounding height) and is read
            // in steps of 3.
            var arrayAboveSpaceCount = new List<float>();
            var arrayBelowSpaceCount = new List<float>();
            var isNameBoxOverWarning = OtlUserSettings.GetShowOverlapWarning();
            // The difference between these two values shifts custom title tops when the timeband
            // has moved since the last render.
            var timebandAbsolutePosition = _doc.TimebandVerticalPosition.AbsolutePosition;
            var timebandPreviousAbsolutePosition = _doc.TimebandVerticalPosition.PreviousAbsolutePosition;

            #endregion Define Variables

            // Must run before the loop, because both basic lines feed the overlap and width
            // thresholds.
            CalcMilestonesLimits(ref topBasicLine, ref bottomBasicLine);
            #region Find Milestone longest text

            // With a positive day width, latest-first means each marker is at or left of the ones
            // already placed. Differences such as aboveMileNameLeft - mileMarkerLeft then give the
            // gap to the right-hand neighbour.
            milestoneList = milestoneList.OrderByDescending(u => u.UtcDate).ThenBy(u => u.Title).ToList(); // The milestone with latest date on the top
            var fontNameBody = PptThemeUtils.GetThemeFonts(_presentation).BodyFont;

            LicenseManager.IsPlusEdition();

            for (var idx = 0; idx < milestoneList.Count; idx++)
            {
                var milestone = milestoneList[idx];
                // A hidden milestone gets no map entry and no shapes.
                if (milestone.IsHidden) continue;

                #region Get Milestone details

                nameBelowFound = milestoneList[idx].BelowTimeband;
                var MileName = milestoneList[idx].Title;
                var mileParameters = _doc.RenderingOptions.MilestonesOverlappingHandlingOptions;
                mileMarkerLeft = CalcDateRenderingAbsolutePosition(milestoneList[idx].UtcDate);
                // The map entry is added before any shape exists; the shape names are filled in as
                // each shape is created.
                var milestoneMap = new MilestoneMap();
                milestoneMap.MilestoneId = milestoneList[idx].InternalId;
                _map.Milestones.Add(milestoneMap);
                #endregion

                #region set the overlapping handling option according to what the user has set

                #region if the render option is shrink and hide

                // Under ShrinkAndHideName with the overlap warning on, crowded titles switch the
                // document-wide option to RecursiveCollisionHandling. The option is re-read at the
                // top of each iteration, so the switch affects later milestones and stays in _doc
                // afterwards.
                if (mileParameters == MilestonesOverlappingHandlingOptions.ShrinkAndHideName)
                {
                    if (isNameBoxOverWarning)
                    {
                        #region toggle options

                        if (milestone.IsFlag || nameBelowFound)
                        {
                        }
                        else
                        {
                            if (aboveMileNameLeft != 0)
                            {
                                // Averages the two title lengths with integer division. For
                                // example, titles of 20 and 30 characters average 25, giving a
                                // threshold of 105, so a gap of 90 triggers the switch. A gap
                                // below bottomBasicLine or an average above 50 also triggers it.
                                var above = (milestone.Title.Length + lastAboveMileName.Length) / 2;
                                var AboveSpace = aboveMileNameLeft - mileMarkerLeft;
                                if (AboveSpace < bottomBasicLine || above > 50 || AboveSpace < above * 4.2)
                                    _doc.RenderingOptions.MilestonesOverlappingHandlingOptions =
                                        MilestonesOverlappingHandlingOptions.RecursiveCollisionHandling;
                            }

                            // This check uses only the current title's length. For example, 40
                            // characters give a threshold of 124, compared against the gap to
                            // secondLastAbove.
                            if (secondLastAbove != 0)
                            {
                                var above = milestone.Title.Length;
                                var AboveSpace = secondLastAbove - mileMarkerLeft;
                                if (AboveSpace < bottomBasicLine + 1 || above > 100 ||
                                    AboveSpace < above * 3.1)
                                    _doc.RenderingOptions.MilestonesOverlappingHandlingOptions =
                                        MilestonesOverlappingHandlingOptions.RecursiveCollisionHandling;
                            }
                        }

                        // Below-band milestones are checked against the previous non-flag title
                        // below the band, using the same thresholds as the above check.
                        if (nameBelowFound)
                        {
                            if (belowMileNameLeft != 0)
                            {
                                var below = (milestone.Title.Length + lastBelowMileName.Length) / 2;
                                var BelowSpace = belowMileNameLeft - mileMarkerLeft;
                                if (BelowSpace < bottomBasicLine || below > 50 || BelowSpace < below * 4.2)
                                    _doc.RenderingOptions.MilestonesOverlappingHandlingOptions =
                                        MilestonesOverlappingHandlingOptions.RecursiveCollisionHandling;
                            }
                        }

                        #endregion
                    }
                }

                #endregion

                #endregion

                #endregion

                #region Render Milestones

                // Flag milestones get a computed top that avoids earlier titles on the same side.
                // Other markers straddle a band edge instead: above, three quarters of the marker
                // sits above the band top; below, a quarter sits above the band bottom. For
                // example, with band top 100, band height 40 and marker height 20, the top is 85
                // above the band or 135 below it.
                if (milestone.IsFlag) // FlagStyle
                {
                    var flagExceed3D = false;
                    var flagExceedNeg = false;
                    // Measured with the title font and width; titles longer than 15 characters
                    // replace this with CalcMileNameHeight.
                    var mileHeight = RendererUtils.MeasureText(_slide, milestone.Title, milestone.CustomSettings.TitleFontSettings,
                        milestone.TitleWidth).Height;
                    mileNameWidth = milestone.TitleWidth ?? CommonConstants.F_MILESTONE_FLAG_TITLE_WIDTH;
                    var twoColumnHeight = 0f;

                    // For short titles the width comes from the two-column height plus 17 if that
                    // height exceeds topBasicLine, otherwise it is topBasicLine itself. For
                    // example, with topBasicLine 71, a height of 80 gives a width of 97, and a
                    // height of 60 gives 71.
                    if (MileName.Length > 15)
                    {
                        mileHeight = CalcMileNameHeight(MileName, false);
                    }
                    else
                    {
                        twoColumnHeight = CalcMileNameHeight(MileName, true);
                        if (twoColumnHeight > topBasicLine)
                        {
                            mileNameWidth = twoColumnHeight + 17;
                        }
                        else
                        {
                            mileNameWidth = topBasicLine;
                        }
                    }

                    #region Prepare milestone lists

                    var arrayMileYPosition = new List<MileMeasurements>();
                    if (milestone.BelowTimeband)
                    {
                        // Count / 3 >= 1 means at least one triple exists; the loop visits each
                        // triple's first index.
                        if (arrayBelowSpaceCount.Count / 3 >= 1)
                        {
                            for (var i = 0; i < arrayBelowSpaceCount.Count - 1; i += 3)
                            {
                                // A placed title whose left is less than this title's width to the
                                // right of the marker would be overlapped, so it is collected. Its
                                // stored height is the bound height / 9.6 * 10; for example, 24
                                // becomes 25.
                                if ((arrayBelowSpaceCount[i + 1] - mileMarkerLeft < mileNameWidth))
                                {
                                    flagExceedNeg = true;
                                    var mileName = arrayBelowSpaceCount[i];
                                    var mileLeft = arrayBelowSpaceCount[i + 1];
                                    var mileLen = arrayBelowSpaceCount[i + 2] / 9.6f;
                                    arrayMileYPosition.Add(new MileMeasurements(mileName, mileLeft, mileLen * mileTextMapping));
                                }
                            }
                        }
                    }
                    else
                    {
                        if (arrayAboveSpaceCount.Count / 3 >= 1)
                        {
                            for (var i = 0; i < arrayAboveSpaceCount.Count - 1; i += 3)
                            {
                                // With the 3D effect, the measured gap is reduced by 1 pt.
                                var _3dCount = (_doc.Style.TimelineSettings.Has3DEffect) ? 1 : 0;
                                if ((arrayAboveSpaceCount[i + 1] - mileMarkerLeft - _3dCount < mileNameWidth))
                                {
                                    flagExceed3D = true;
                                    var mileName = arrayAboveSpaceCount[i];
                                    var mileLeft = arrayAboveSpaceCount[i + 1];
                                    var mileLen = arrayAboveSpaceCount[i + 2] / 9.6f;
                                    arrayMileYPosition.Add(new MileMeasurements(mileName, mileLeft, mileLen * mileTextMapping));
                                }
                            }
                        }
                    }

                    #endregion

                    // A sentinel entry at the default row is added, then the entries are sorted so
                    // the last one is the farthest from the band. Above the band that is the
                    // smallest top; below it is the largest top.
                    if ((flagExceedNeg || flagExceed3D))
                    {
                        if (milestone.AboveTimeband)
                        {
                            arrayMileYPosition.Add(new MileMeasurements(mileMinTop, mileDescLeft, 10f));
                            arrayMileYPosition = arrayMileYPosition.OrderByDescending(u => u.mileTopPosition).ToList();
                        }
                        else
                        {
                            arrayMileYPosition.Add(new MileMeasurements(_bandYposition + _bandHeight + 30, mileDescLeft,
                                10f));
                            arrayMileYPosition = arrayMileYPosition.OrderBy(u => u.mileTopPosition).ToList();
                        }

                        // find the milestone max height
                        var tempShape = _slide.Shapes.AddTextbox(MsoTextOrientation.msoTextOrientationHorizontal, 0, 0, 0, 0);
                        // The temporary box is deleted straight after measuring, so it never stays
                        // on the slide.
                        tempShape.TextFrame2.TextRange.ParagraphFormat.Bullet.Type = MsoBulletType.msoBulletNone;
                        tempShape.TextFrame2.TextRange.Text = milestone.Title;
                        tempShape.Width = 150;
                        mileNameHeight = tempShape.TextFrame2.TextRange.BoundHeight;
                        tempShape.Delete();

                        // extapolate the top posititon of the milestone
                        if (milestone.BelowTimeband)
                            mileNameTop = arrayMileYPosition[arrayMileYPosition.Count - 1].mileTopPosition +
                                          mileHeight +
                                          mileDescHorizontalSpace + 15;
                        else
                            mileNameTop = arrayMileYPosition[arrayMileYPosition.Count - 1].mileTopPosition - mileHeight -
                                          mileDescHorizontalSpace - 15;
                        // Scans neighbouring entries for a gap larger than both heights plus 40.
                        // If one exists, the title goes just beyond the nearer entry of that pair;
                        // otherwise it stays past the farthest entry. Either way it is offset by
                        // mileHeight plus 27.
                        if (arrayMileYPosition.Count > 1)
                        {
                            for (var mileNum = 0; mileNum + 1 < arrayMileYPosition.Count; mileNum++)
                            {
                                if (arrayMileYPosition[mileNum].mileTopPosition -
                                    arrayMileYPosition[mileNum + 1].mileTopPosition >
                                    mileHeight + arrayMileYPosition[mileNum + 1].mileHeight + 40)
                                {
                                    if (milestone.BelowTimeband)
                                        mileNameTop = arrayMileYPosition[mileNum].mileTopPosition + mileHeight +
                                                      mileDescHorizontalSpace + 15;
                                    else
                                        mileNameTop = arrayMileYPosition[mileNum].mileTopPosition - mileHeight -
                                                      mileDescHorizontalSpace - 15;
                                    break;
                                }
                            }
                        }
                    }

                    // With no collision, flags use the default row: 30 pt below the band bottom,
                    // or mileHeight above mileMinTop.
                    if (!(flagExceedNeg || flagExceed3D))
                    {
                        if (milestone.BelowTimeband)
                        {
                            mileNameTop = _bandYposition + _bandHeight + 30;
                        }
                        else
                        {
                            mileNameTop = mileMinTop - mileHeight;
                        }
                    }

                    // A stored custom ShapeTop overrides every computed top for flags.
                    if (milestone.IsFlag)
                        if (milestone.TitleTopIsCustom)
                            if (milestone.ShapeTop != null)
                                mileNameTop = (float) milestone.ShapeTop;
                }
                else
                {
                    // set the milestone below or above the ribon 
                    mileNameTop = milestone.AboveTimeband
                        ? _bandYposition - (0.75f * milestone.ShapeHeight)
                        : _bandYposition + _bandHeight - (0.25f * milestone.ShapeHeight);
                }

                mileMarkerWidth = milestone.ShapeWidth;
                mileMarkerHeight = milestone.ShapeHeight;
                // The marker takes the computed top; from here on mileNameTop is reused for the
                // title box.
                mileMarkerTop = mileNameTop;

                // The marker is drawn first, because the title and date positions below are
                // derived from its final geometry.
                var shapeMileStone = this.RenderMilestoneShape(milestone,
                        new RectangleF(mileMarkerLeft, mileMarkerTop, mileMarkerWidth, mileMarkerHeight),
                        _doc.Style.TimelineSettings.Has3DEffect);
                milestoneMap.MarkerShapeName = shapeMileStone.Name;

                #region create milestone textbox

                if (milestone.IsFlag)
                {
                    // Flag titles start 12 pt right of the marker. The top is set 25 pt below the
                    // marker so that the later "- 25" (when the top is not custom) lands exactly
                    // on the marker top.
                    mileDescLeft = mileMarkerLeft + 12;
                    mileNameHeight = 7;
                    mileNameTop = mileMarkerTop + 25;
                }
                else
                {
                    mileNameHeight = 7;
                    mileNameWidth = 110;
                    // A 110 pt box is centered on the marker's horizontal middle.
                    mileDescLeft = (shapeMileStone.Left + shapeMileStone.Width / 2) - (mileNameWidth / 2);

                    // These are initial tops: above the band they sit just over the marker, below
                    // the band they leave room for the date text height. For example, with a date
                    // height of 14 and a marker top of 150, the title top is 135.
                    if (milestone.AboveTimeband)
                        mileNameTop = milestone.ShowDate ? mileMarkerTop - mileNameVerticalSpace : mileMarkerTop - mileMarkerHeight;
                    else if (milestone.ShowDate)
                    {
                        var h = CalcTextBoxHeight(milestone.UtcDate.OtlToString(milestone.DateFormat.FormatString,
                            _doc.CultureInfo, milestone.DateFormat.Separator),
                            milestone.CustomSettings.DateFontSettings);
                        mileNameTop = shapeMileStone.Top - mileNameVerticalSpace - h;
                    }
                    else
                        mileNameTop = PptUtils.Bottom(shapeMileStone) + mileDescHorizontalSpace;
                }

                // The title box starts 110 wide and only mileNameHeight tall; the width and
                // autosize settings below resize it.
                var shapeMilestoneTitle = _slide.Shapes.AddTextbox(MsoTextOrientation.msoTextOrientationHorizontal, mileDescLeft,
                    mileNameTop, 110, mileNameHeight);
                shapeMilestoneTitle.MarkAsOtlShape();
                shapeMilestoneTitle.TextFrame2.TextRange.ParagraphFormat.Bullet.Type = MsoBulletType.msoBulletNone;
                milestoneMap.TitleShapeName = shapeMilestoneTitle.Name;
                milestoneMap.MarkerShapeName = shapeMileStone.Name;

                SetShapeFont(shapeMilestoneTitle, milestoneList[idx].CustomSettings.TitleFontSettings, fontNameBody);
                this.SetShapeTextColor(shapeMilestoneTitle, milestoneList[idx].CustomSettings.TitleFontSettings.ForegroundColor);

                shapeMilestoneTitle.TextFrame2.AutoSize = MsoAutoSize.msoAutoSizeNone;
                // change milestone title initial width 
                shapeMilestoneTitle.TextFrame2.WordWrap = MsoTriState.msoTrue;
                shapeMilestoneTitle.TextFrame2.TextRange.ParagraphFormat.LineRuleWithin = MsoTriState.msoTrue;
                // Line spacing within a paragraph is set as 0.8 of a line.
                shapeMilestoneTitle.TextFrame2.TextRange.ParagraphFormat.SpaceWithin = 0.8f;
                shapeMilestoneTitle.TextFrame2.TextRange.ParagraphFormat.Alignment = MsoParagraphAlignment.msoAlignLeft;
                shapeMilestoneTitle.TextFrame2.TextRange.Text = milestoneList[idx].Title;
                shapeMilestoneTitle.Fill.Visible = MsoTriState.msoFalse;

                // without a custom title width the default width is used
                if (milestoneList[idx].TitleWidth == null || milestoneList[idx].TitleWidth == 0)
                {
                    if (needMoveNameColumn || lastNameFlag)
                        shapeMilestoneTitle.Width = 110;
                    else
                        shapeMilestoneTitle.Width = 120;
                }
                else
                    shapeMilestoneTitle.Width = (float) milestoneList[idx].TitleWidth;
                shapeMilestoneTitle.TextFrame2.HorizontalAnchor = MsoHorizontalAnchor.msoAnchorNone;
                shapeMilestoneTitle.TextFrame2.MarginLeft = 0;
                shapeMilestoneTitle.TextFrame2.MarginRight = 0;
                shapeMilestoneTitle.TextFrame2.MarginTop = 0;
                shapeMilestoneTitle.TextFrame2.MarginBottom = 0;

                // Non-flag titles are bottom-anchored and centered, so extra lines grow away from
                // the marker side.
                if (!milestone.IsFlag)
                {
                    shapeMilestoneTitle.TextFrame2.VerticalAnchor = MsoVerticalAnchor.msoAnchorBottom;
                    shapeMilestoneTitle.TextFrame2.HorizontalAnchor = MsoHorizontalAnchor.msoAnchorCenter;
                    shapeMilestoneTitle.TextFrame2.WordWrap = MsoTriState.msoTrue;
                    shapeMilestoneTitle.TextFrame2.TextRange.ParagraphFormat.Alignment = MsoParagraphAlignment.msoAlignCenter;
                }

                var titleHeight = shapeMilestoneTitle.TextFrame2.TextRange.BoundHeight;
                if (_fMilestoneLargestTextHeightBelowTimeband < titleHeight) _fMilestoneLargestTextHeightBelowTimeband = shapeMilestoneTitle.TextFrame2.TextRange.BoundHeight;

                // A custom flag title keeps its stored top unless the timeband has moved since the
                // previous render with a non-zero previous position. In that case both title and
                // marker shift by the move; for example, previous 200 and current 180 give diff
                // 20, so a stored top of 150 becomes 130.
                if (milestone.IsFlag)
                {
                    createFlagConnectorLine = false;

                    if (milestone.TitleTopIsCustom)
                    {
                        shapeMilestoneTitle.Top = (float) milestone.TitleTop;

                        if (!timebandPreviousAbsolutePosition.SafeEquals(timebandAbsolutePosition) &&
                            !timebandPreviousAbsolutePosition.SafeEquals(0))
                        {
                            var diff = timebandPreviousAbsolutePosition - timebandAbsolutePosition;
                            var titleTop = (float) milestoneList[idx].TitleTop - diff;
                            shapeMilestoneTitle.Top = titleTop;
                            shapeMileStone.Top = shapeMilestoneTitle.Top;
                        }
                    }
                    else
                    {
                        // Puts the title top back on the marker top (see the +25 set earlier).
                        shapeMilestoneTitle.Top = mileNameTop - 25f;
                    }
                }
                else
                {
                    // A custom non-flag title gets the same timeband shift. After fit-to-text
                    // autosize it is moved down by its height change; for example, growing from 20
                    // to 32 adds 12 to the top. Only this path requests a vertical connector.
                    if (milestone.TitleTopIsCustom)
                    {
                        if (timebandPreviousAbsolutePosition.SafeEquals(timebandAbsolutePosition) ||
                            timebandPreviousAbsolutePosition.SafeEquals(0))
                        {
                            shapeMilestoneTitle.Top = (float) milestoneList[idx].TitleTop;

                            if (shapeMilestoneTitle.TextFrame2.WordWrap == MsoTriState.msoTrue)
                            {
                                var tempHeightBefore = shapeMilestoneTitle.Height;
                                shapeMilestoneTitle.TextFrame.AutoSize = PpAutoSize.ppAutoSizeShapeToFitText;
                                shapeMilestoneTitle.TextFrame2.AutoSize = MsoAutoSize.msoAutoSizeTextToFitShape;
                                shapeMilestoneTitle.Top = shapeMilestoneTitle.Top + (shapeMilestoneTitle.Height - tempHeightBefore);
                            }

                            createFlagConnectorLine = true;
                        }
                        else
                        {
                            var diff = timebandPreviousAbsolutePosition - timebandAbsolutePosition;
                            var titleTop = (float) milestoneList[idx].TitleTop - diff;
                            shapeMilestoneTitle.Top = titleTop;
                            createFlagConnectorLine = true;

                            if (shapeMilestoneTitle.TextFrame2.WordWrap == MsoTriState.msoTrue)
                            {
                                var tempHeightBefore = shapeMilestoneTitle.Height;
                                shapeMilestoneTitle.TextFrame.AutoSize = PpAutoSize.ppAutoSizeShapeToFitText;
                                shapeMilestoneTitle.TextFrame2.AutoSize = MsoAutoSize.msoAutoSizeTextToFitShape;
                                shapeMilestoneTitle.Top = shapeMilestoneTitle.Top + (shapeMilestoneTitle.Height - tempHeightBefore);
                            }
                        }
                    }
                }

                // Both the legacy and the newer text frame are set, so the title fits its wrapped
                // text before the date is placed from the title's text bounds.
                shapeMilestoneTitle.TextFrame.WordWrap = MsoTriState.msoTrue;
                shapeMilestoneTitle.TextFrame2.WordWrap = MsoTriState.msoTrue;
                shapeMilestoneTitle.TextFrame.AutoSize = PpAutoSize.ppAutoSizeShapeToFitText;
                shapeMilestoneTitle.TextFrame2.AutoSize = MsoAutoSize.msoAutoSizeTextToFitShape;

                // Must follow the final title text and autosize, because the date's top is taken
                // from the title's text bottom.
                var shapeMilestoneDate = RenderMilestoneDateLegacy(shapeMilestoneTitle,
                    mileDescLeft, mileNameHeight, milestone, fontNameBody);
                milestoneMap.DateShapeName = shapeMilestoneDate.Name;

                // create line
                if (createFlagConnectorLine)
                {
                    // Draws the vertical connector for a custom-placed non-flag title; its name
                    // goes into the map.
                    milestoneMap.ConnectorShapeName = this.RenderMilestoneVerticalConnectorLegacy(
                        milestone, shapeMileStone, shapeMilestoneTitle, shapeMilestoneDate);
                    createFlagConnectorLine = false;
                }


                #endregion

                if (milestone.IsFlag)
                {
                    // The pole call writes its line name into map.ConnectorShapeName, which the
                    // lookup further down then finds.
                    RenderFlagMilestonePole(mileMarkerLeft, milestoneMap, milestone);
                }

                // A custom width is kept with wrapping on. Otherwise the title takes its unwrapped
                // width, capped at 120 pt with wrapping, and that width is stored in TitleWidth,
                // so a later render of this milestone takes the HasValue path.
                if (milestone.TitleWidth.HasValue)
                {
                    shapeMilestoneTitle.TextFrame2.WordWrap = MsoTriState.msoTrue;
                    shapeMilestoneTitle.Width = milestone.TitleWidth.Value;
                }
                else
                {
                    shapeMilestoneTitle.TextFrame2.WordWrap = MsoTriState.msoFalse;
                    if (shapeMilestoneTitle.TextFrame2.TextRange.BoundWidth > 120)
                    {
                        shapeMilestoneTitle.TextFrame2.WordWrap = MsoTriState.msoTrue;
                        shapeMilestoneTitle.Width = 120;
                    }

                    milestone.TitleWidth = shapeMilestoneTitle.TextFrame2.TextRange.BoundWidth;
                }

                // Re-centers non-flag titles on the marker after their width changed.
                if (!milestone.IsFlag)
                    shapeMilestoneTitle.Left = PptUtils.MiddleX(shapeMileStone) - shapeMilestoneTitle.Width / 2;

                // Finds the flag pole, the vertical connector, or nothing, depending on which was
                // drawn for this milestone.
                var shapeConnector = PptUtils.GetShapeByNameSafe(_slide, milestoneMap.ConnectorShapeName);

                // Vertical correction runs before the flag-specific left correction.
                FixTitleTopPosition(milestone, shapeMilestoneTitle, shapeMilestoneDate, shapeConnector, shapeMileStone);

                FixTitleAndDateLeftPositionForFlagMilestones(milestone, shapeMileStone, shapeMilestoneTitle, shapeMilestoneDate);

                // The condition holds for flags and for non-flag titles above the band. Their
                // geometry is appended as a triple to the list for their side, which later flags
                // use for collision checks.
                if (!milestone.IsFlag && !nameBelowFound || milestone.IsFlag)
                {
                    var ccLeft = shapeMilestoneTitle.Left;
                    if (!needMoveNameColumn && !lastNameFlag)
                    {
                        secondLastAbove = shapeMilestoneTitle.Left;
                    }

                    // Keeps the smallest title top seen so far, which is the highest point on the
                    // slide.
                    if (_mileStoneMaxHeight > shapeMilestoneTitle.Top) _mileStoneMaxHeight = shapeMilestoneTitle.Top;
                    if (needMoveNameColumn || lastNameFlag)
                    {
                        ccLeft = shapeMilestoneTitle.TextFrame2.TextRange.BoundLeft;
                    }

                    if (milestone.BelowTimeband)
                    {
                        arrayBelowSpaceCount.Add(shapeMilestoneTitle.Top);
                        arrayBelowSpaceCount.Add(ccLeft);
                        arrayBelowSpaceCount.Add(shapeMilestoneTitle.TextFrame2.TextRange.BoundHeight);
                    }
                    else
                    {
                        arrayAboveSpaceCount.Add(shapeMilestoneTitle.Top);
                        arrayAboveSpaceCount.Add(ccLeft);
                        arrayAboveSpaceCount.Add(shapeMilestoneTitle.TextFrame2.TextRange.BoundHeight);
                    }
                }
                else
                {
                    // Non-flag titles below the band are remembered for the below-side overlap
                    // check and anchored to the top.
                    if (nameBelowFound)
                    {
                        belowMileNameLeft = shapeMileStone.Left;
                        lastBelowMileName = shapeMilestoneTitle.TextFrame2.TextRange.Text;
                        shapeMilestoneTitle.TextFrame2.VerticalAnchor = MsoVerticalAnchor.msoAnchorTop;
                    }
                }

                if (!milestone.IsFlag && !nameBelowFound || !milestone.IsFlag && !nameBelowFound)
                {
                    // Non-flag titles above the band become the reference for the next milestone's
                    // above-side overlap check.
                    aboveMileNameLeft = shapeMileStone.Left;
                    lastAboveMileName = shapeMilestoneTitle.TextFrame2.TextRange.Text;
                }

                // The final title position is stored on the milestone, where later renders read it
                // back as the custom title top.
                milestone.TitleLeft = shapeMilestoneTitle.Left;
                milestone.TitleTop = shapeMilestoneTitle.Top;
                shapeMilestoneTitle.TextFrame2.AutoSize = MsoAutoSize.msoAutoSizeShapeToFitText;

                // Largest title heights and the overall vertical extents are updated from the
                // final shapes, including hidden dates.
                if (milestone.BelowTimeband)
                    CheckLargestMilestoneTitleHeigthBelow(shapeMilestoneTitle);
                else
                    CheckLargestMilestoneTitleHeigthAbove(shapeMilestoneTitle);
                CheckMilestoneMinMaxPosition(shapeMileStone);
                CheckMilestoneMinMaxPosition(shapeMilestoneTitle);
                CheckMilestoneMinMaxPosition(shapeMilestoneDate);

                milestone.TitleHeight = shapeMilestoneTitle.Height;
            }

            // Stored after all milestones, so the next render can compute how far the timeband
            // moved.
            _doc.TimebandVerticalPosition.PreviousAbsolutePosition = _doc.TimebandVerticalPosition.AbsolutePosition;

            #endregion //Markers/Shapes
        }

        // Flag milestones: keep the title and date to the right of the marker.
        void FixTitleAndDateLeftPositionForFlagMilestones(Milestone milestone, Shape shapeMilestone, Shape shapeMilestoneTitle,
            Shape shapeMilestoneDate)
        {
            // Non-flag milestones are left unchanged.
            if (!milestone.IsFlag) return;

            // Only pushes shapes right: title and date must start at least 5 pt right of the
            // marker's right edge.
            var goodLeft = shapeMilestone.Right() + 5;
            if (shapeMilestoneTitle.Left < goodLeft) shapeMilestoneTitle.Left = goodLeft;
            if (shapeMilestoneDate.Left < goodLeft) shapeMilestoneDate.Left = goodLeft;
        }

        /// <summary>
        /// Builds the timeband rectangle from the renderer's band fields and delegates to the
        /// static overload.
        /// </summary>
        void RenderFlagMilestonePole(float x, MilestoneMap map, Milestone milestone)
        {
            var timebandRc = new RectangleF(_bandXposition, _bandYposition, _bandWidth, _bandHeight);
            RenderFlagMilestonePole(_slide, x, map, milestone, timebandRc, _doc.Style.TimelineSettings.Has3DEffect);
        }

        public static void RenderFlagMilestonePole(Slide slide,
            float x, MilestoneMap map, Milestone milestone, RectangleF timebandRc, bool with3DEffect)
        {
            var shapeMarker = slide.GetShapeByNameSafe(map.MarkerShapeName); // flag

            var left = shapeMarker.Left - 2;
            var top = milestone.BelowTimeband ? timebandRc.Bottom : shapeMarker.Top;
            var bot = milestone.BelowTimeband ? shapeMarker.Top + shapeMarker.Height : timebandRc.Top;
            var shapeMileStoneConnector = CreateLine(slide, left, top, left, bot);

            // A date at or past the band's right edge has its pole pinned to that edge.
            if (x >= timebandRc.Right)
            {
                shapeMileStoneConnector.Left = timebandRc.Right;
            }

            SetShapeLineColor(slide, shapeMileStoneConnector, milestone.CustomSettings.ConnectorSettings.Color, true);

            // The pole is sent behind everything so it does not cover the marker or text.
            shapeMileStoneConnector.ZOrder(MsoZOrderCmd.msoSendToBack);
            shapeMileStoneConnector.Line.Weight = 1.25f;
            if (with3DEffect)
                Apply3DEffectToLine(shapeMileStoneConnector);

            // Overwrites any earlier connector name for this milestone.
            map.ConnectorShapeName = shapeMileStoneConnector.Name;
        }

        /// <summary>
        /// Gives the line a blurred shadow with zero offset, so it reads as a soft glow around the
        /// line.
        /// </summary>
        static void Apply3DEffectToLine(Shape shapeMileStoneConnector)
        {
            shapeMileStoneConnector.Shadow.Visible = MsoTriState.msoTrue;
            shapeMileStoneConnector.Shadow.Transparency = .6f;
            shapeMileStoneConnector.Shadow.Blur = 5;
            shapeMileStoneConnector.Shadow.Size = 100;
            shapeMileStoneConnector.Shadow.OffsetX = 0;
            shapeMileStoneConnector.Shadow.OffsetY = 0;
            shapeMileStoneConnector.Shadow.RotateWithShape = MsoTriState.msoTrue;
            shapeMileStoneConnector.Shadow.Transparency = 0.5f;
        }

        /// <summary>
        /// Keeps the tallest title text height seen below the band; the next method does the same
        /// above it.
        /// </summary>
        void CheckLargestMilestoneTitleHeigthBelow(Shape shape)
        {
            if (this._fMilestoneLargestTextHeightBelowTimeband < shape.TextFrame2.TextRange.BoundHeight)
                this._fMilestoneLargestTextHeightBelowTimeband = shape.TextFrame2.TextRange.BoundHeight;
        }

        void CheckLargestMilestoneTitleHeigthAbove(Shape shape)
        {
            if (this._fMilestoneLargestTextHeightAboveTimeband < shape.TextFrame2.TextRange.BoundHeight)
                this._fMilestoneLargestTextHeightAboveTimeband = shape.TextFrame2.TextRange.BoundHeight;
        }

        private void ResetMilestoneMeasurementParameters()
        {
            _minMilestoneTop = null;
            _maxMilestoneBottom = null;
            _fMilestoneLargestTextHeightAboveTimeband = 0;
            _fMilestoneLargestTextHeightBelowTimeband = 0;
        }

        /// <summary>
        /// The min-top and max-bottom fields are passed by ref so RendererUtils can widen them with
        /// this shape's bounds.
        /// </summary>
        private void CheckMilestoneMinMaxPosition(Microsoft.Office.Interop.PowerPoint.Shape shape)
        {
            RendererUtils.CheckMinMaxPosition(shape, ref _minMilestoneTop, ref _maxMilestoneBottom);
        }

        /// <summary>
        /// Drops any time of day and multiplies the whole-day difference by the day width. For
        /// example, 10 days after the start with a width of 3 gives the band x plus 30. Dates
        /// before the start give positions left of the band.
        /// </summary>
        private float CalcDateRenderingAbsolutePosition(DateTime date)
        {
            var dateDifference = (date.Date - _actualStartDate.Date);
            var dateIntervalLength = Convert.ToInt32(dateDifference.TotalDays);
            var positionOfDate = _oneDayRenderingWidth * dateIntervalLength;
            return _bandXposition + positionOfDate;
        }

        /// <summary>
        /// Draws a 10 x 11 triangle at today's x with a localized label. Upper markers sit 10 pt
        /// above the band and are rotated 180 degrees to point down; lower ones overlap the band
        /// bottom by 1 pt.
        /// </summary>
        private void RenderTodayMarkerLegacy()
        {
            if (!_doc.Style.TimelineSettings.TodayMarkerIsVisible) return;

            const float heightDef = 11f, widthDef = 10, hSpace = 22, vSpace = 3.5f;

            var isUpper = _doc.Style.TimelineSettings.TodayMarkerPosition == TodayMarkerPosition.Up;
            var itemTop = isUpper
                        ? _bandYposition - 10      // Upper marker is set according to the PPT old key timeline
                        : _bandYposition + _bandHeight - 1;
            // Despite its name this value is used as the triangle's left: today's x minus half the
            // width, which centers the triangle on today.
            var todayTop = _elapsedMarkerPosition.Value - widthDef / 2;
            var labelTop = isUpper
                         ? _bandYposition - 31 + vSpace
                         : _bandYposition + _bandHeight + 9 + vSpace;
            // This left is provisional; the label is centered on the triangle after its text and
            // font are set.
            var labelLeft = _elapsedMarkerPosition.Value - hSpace;

            var shape = _slide.Shapes.AddShape(MsoAutoShapeType.msoShapeIsoscelesTriangle, todayTop, itemTop, widthDef, heightDef);
            shape.MarkAsOtlShape();

            shape.Fill.Visible = MsoTriState.msoTrue;
            shape.Fill.Solid();
            shape.Shadow.Visible = MsoTriState.msoFalse; // 影を消す
            shape.Rotation = isUpper ? 180 : 0;

            // The color is converted to an RGB integer and applied as a solid fill.
            int color = Utils.GetRgb(_doc.Style.TimelineSettings.TodayMarkerColor, true);
            shape.Fill.ForeColor.RGB = color;
            shape.Line.Visible = MsoTriState.msoFalse; // 外枠
            shape.ZOrder(MsoZOrderCmd.msoBringToFront);
            _map.Timeband.TodayMarkerShapeName = shape.Name;

            var sh = _slide.Shapes.AddTextbox(MsoTextOrientation.msoTextOrientationHorizontal, labelLeft, labelTop, 50, 16);
            sh.MarkAsOtlShape();
            sh.TextFrame2.TextRange.ParagraphFormat.Bullet.Type = MsoBulletType.msoBulletNone;
            sh.TextFrame2.AutoSize = MsoAutoSize.msoAutoSizeShapeToFitText;
            sh.TextFrame2.WordWrap = MsoTriState.msoFalse;
            sh.TextFrame2.MarginTop = sh.TextFrame2.MarginBottom = sh.TextFrame2.MarginLeft = sh.TextFrame2.MarginRight = 0;
            sh.TextFrame2.TextRange.Text = this.TodayMarkerText;

            sh.TextFrame2.TextRange.Text = this.TodayMarkerText;
            SetShapeFont(sh,_doc.Style.TimelineSettings.TodayMarkerFontSettings, _themeFontName);
            this.SetShapeTextColor(sh, _doc.Style.TimelineSettings.TodayMarkerFontSettings.ForegroundColor);

            PptUtils.HCenter(sh, shape); // Justify Center
            sh.Fill.Visible = MsoTriState.msoFalse;
            _map.Timeband.TodayMarkerTextShapeName = sh.Name;
        }

        /// <summary>
        /// Looked up on each access from the localized string table.
        /// </summary>
        public string TodayMarkerText
        {
            get { return _localizedStrings.Get("Today"); }
        }

        /// <summary>
        /// Converts today's date to UTC and places it on the band. A position less than 2 pt right
        /// of the band start gives null; that includes any date before the start, since those give
        /// negative offsets.
        /// </summary>
        private void CalcElapsedTimeMarkerPosition()
        {
            var today = LanlaRo.ExtensionMethods.AsUtcDate(DateTime.Today);
            var todayPosition = CalcDateRenderingAbsolutePosition(today);
            this._elapsedMarkerPosition = (todayPosition - this._bandXposition) < 2 ? (float?) null : todayPosition;
        }
    }
}
