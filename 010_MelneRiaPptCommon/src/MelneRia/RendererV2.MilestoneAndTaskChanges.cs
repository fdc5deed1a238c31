/*
 * Repositions and restyles the PowerPoint shapes of milestones and tasks after one of their
 * settings changes, and keeps the document model's stored positions in step. Most Apply methods
 * look up the item's map in the current document's RenderingMap, resolve the mapped shape names on
 * a slide, log an error and return if either lookup fails, and then edit the shapes. Edits that
 * can change a milestone's vertical extent run inside a
 * TasksShapesPositionHandlerForMilestoneBoundsChange using block, and afterwards write TitleTop
 * (and usually ShapeTop) back into the Milestone. The area helpers measure how far milestones
 * above or below the timeband reach, using the current shape bounds.
 */
using System;
using System.Drawing;
using System.Linq;
using DataObjects;
using log4net;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using MelneRia.Dom;
using MelneRia.TaskPanes;
using LanlaRo;
using LanlaRo.Mapping;

// ReSharper disable PossibleLossOfFraction
namespace MelneRia
{
	public partial class RendererV2
	{
        /// <summary>
        /// Moves every task shape by tasksDelta, where a positive delta moves shapes up because Top
        /// is reduced. With delta 10, a shape at Top 200 ends at 190. Vertical connectors are
        /// handled apart from the other shapes so that their end at the timeband stays attached.
        /// </summary>
        public static void ShiftVerticallyAllTasksShapes(float tasksDelta)
        {
            // Returns without touching any shape when Utils.SafeEquals treats the delta as zero.
            if (Utils.SafeEquals(tasksDelta, 0)) return;

            var shapesNames = PresentationDom.CurrentDocument.RenderingMap.GetAllTasksShapesNamesExceptVerticalConnectors();
            // This early return also skips the vertical connectors, so they are left unchanged
            // when no other task shape is mapped.
            if (!shapesNames.Any()) return;

            var activeSlide = PptUtils.GetActiveSlideSafe();
            foreach (var name in shapesNames)
            {
                var shape = PptUtils.GetShapeByNameSafe(activeSlide, name);
                // Names with no matching shape on the active slide are skipped silently.
                if (shape != null) shape.Top -= tasksDelta;
            }

            var verticalConnectorShapes = PresentationDom.CurrentDocument.RenderingMap.GetAllTasksVerticalConnectorsShapes();

            // Above the timeband, the connector's top moves with the tasks and its height grows by
            // the same amount, so its bottom stays put: top 100 and height 50 become top 90 and
            // height 60, still ending at 150. Below the timeband, only the height shrinks, so the
            // top stays and the bottom end follows the tasks up.
            if (PresentationDom.CurrentDocument.Style.DefaultTaskSettings.TasksAboveTimeband)
            {
                foreach (var name in verticalConnectorShapes)
                {
                    var shape = PptUtils.GetShapeByNameSafe(activeSlide, name);
                    if (shape == null) continue;
                    
                    shape.Top = shape.Top - tasksDelta;
                    shape.Height = shape.Height + tasksDelta;
                }
            }
            else
            {
                foreach (var name in verticalConnectorShapes)
                {
                    var shape = PptUtils.GetShapeByNameSafe(activeSlide, name);
                    if (shape != null) 
                        shape.Height = shape.Height - tasksDelta;
                }
            }
            
        }

        /// <summary>
        /// Returns the lowest edge of a milestone: the title's bottom, or, for a flag, the larger
        /// of the marker's and title's bottoms. With a marker bottom of 120 and a title bottom of
        /// 115, a flag gives 120. A non-flag milestone ignores its marker.
        /// </summary>
        public static float GetMilestoneBottom(Slide slide, OtlDocument doc, Milestone milestone)
        {
            var map = doc.RenderingMap.GetMilestoneMapById(milestone.InternalId);

            var titleShape = PptUtils.GetShapeByNameSafe(slide, map.TitleShapeName);
            var titleBottom = PptUtils.Bottom(titleShape);
            if (milestone.IsFlag)
            {
                var markerShape = PptUtils.GetShapeByNameSafe(slide, map.MarkerShapeName);
                var markerBounds = PptUtils.Bottom(markerShape);

                return Math.Max(markerBounds, titleBottom);
            }

            return titleBottom;
        }

        /// <summary>
        /// Mirror of GetMilestoneBottom: the title's top, or, for a flag, the smaller of the marker
        /// and title tops.
        /// </summary>
        public static float GetMilestoneTop(Slide slide, OtlDocument doc, Milestone milestone)
        {
            var map = doc.RenderingMap.GetMilestoneMapById(milestone.InternalId);

            var titleShape = PptUtils.GetShapeByNameSafe(slide, map.TitleShapeName);
            var titleTop = titleShape.Top;
            
            if (milestone.IsFlag)
            {
                var markerShape = PptUtils.GetShapeByNameSafe(slide, map.MarkerShapeName);
                var markerBounds = markerShape.Top;

                return Math.Min(markerBounds, titleTop);
            }

            return titleTop;
        }

        /// <summary>
        /// Measures on the active slide.
        /// </summary>
        public static float? GetMilestonesAreaBottom(OtlDocument doc)
        {
            return GetMilestonesAreaBottom(PptUtils.GetActiveSlideSafe(), doc);
        }

        /// <summary>
        /// Returns null when no visible milestone sits below the timeband. Otherwise it returns the
        /// largest GetMilestoneBottom among those milestones, which is the lowest point they reach.
        /// </summary>
        public static float? GetMilestonesAreaBottom(Slide slide, OtlDocument doc)
        {
            var belowMilestones = doc.VisibleMilestones.Where(i => i.BelowTimeband).ToList();
            if (!belowMilestones.Any()) return null;

            return belowMilestones.Select(i => GetMilestoneBottom(slide, doc, i)).Max();
        }

        /// <summary>
        /// Measures on the active slide.
        /// </summary>
        public static float? GetMilestonesAreaTop(OtlDocument doc)
        {
            return GetMilestonesAreaTop(PptUtils.GetActiveSlideSafe(), doc);
        }

        /// <summary>
        /// Returns null when no visible milestone sits above the timeband. Otherwise it returns the
        /// smallest GetMilestoneTop among those milestones.
        /// </summary>
        public static float? GetMilestonesAreaTop(Slide slide, OtlDocument doc)
        {
            var aboveMilestones = doc.VisibleMilestones.Where(i => i.AboveTimeband).ToList();
            if (!aboveMilestones.Any()) return null;

            return aboveMilestones.Select(i => GetMilestoneTop(slide, doc, i)).Min();
        }

	    /// <summary>
	    /// Moves the marker up by delta, re-centres the title block on the marker's new vertical
	    /// middle, and stretches the connector to reach the marker. The block height is the title's
	    /// height plus the date's height when ShowDate is set. With a marker middle of 200, a title
	    /// of 20 and a shown date of 14, the block is 34, the title top is 183 and the date top is
	    /// 203. The method ends by storing the new TitleTop and ShapeTop in the milestone.
	    /// </summary>
	    public static void TranslateVerticallyAllMilestoneComponents(Milestone milestone, MilestoneMap map, float delta)
	    {
	        var markerShape = PptUtils.GetShapeByNameSafe(map.MarkerShapeName);
	        markerShape.Top -= delta;
	        var titleShape = PptUtils.GetShapeByNameSafe(map.TitleShapeName);

	        var extraHeight = titleShape.Height;
            var dateShape = PptUtils.GetShapeByNameSafe(map.DateShapeName);
            if (milestone.ShowDate) extraHeight += dateShape.Height;

            var markerMiddleY = PptUtils.MiddleY(markerShape);
            var titleTop = markerMiddleY - extraHeight / 2;
            titleShape.Top = titleTop;
            // The date is placed under the title whenever the shape exists, even if it is hidden.
            if (dateShape != null) dateShape.Top = PptUtils.Bottom(titleShape);
	        
            var connector = PptUtils.GetShapeByNameSafe(map.ConnectorShapeName);
	        var oldConnectorTop = connector.Top;
	        var oldConnectorBottom = PptUtils.Bottom(connector);
	        // Above the timeband, the connector's top follows the marker and its bottom stays at
	        // the old bottom. Below it, the top stays and the height is set so the bottom meets
	        // the marker's bottom.
	        if (milestone.AboveTimeband)
	        {
	            connector.Top = markerShape.Top;
	            connector.Height = oldConnectorBottom - connector.Top;
	        }
	        else
	        {
                connector.Height = PptUtils.Bottom(markerShape) - oldConnectorTop;
	        }

	        milestone.TitleTop = titleShape.Top;
	        milestone.ShapeTop = markerShape.Top;
	    }

        /// <summary>
        /// Runs a font edit on a milestone's date text. If the text box height changes, the
        /// milestone's other shapes are moved to keep the layout. The position handler wraps the
        /// whole edit.
        /// </summary>
        public static void ApplyMilestoneDateFontChange(Guid internalId, Action<Milestone, Font2> action)
        {
            var map = PresentationDom.CurrentDocument.RenderingMap.Milestones.FirstOrDefault(i => i.MilestoneId == internalId);
            if (map == null)
            {
                Logger.ErrorFormat("Cannot apply milestone change, unknown milestone id:{0}", internalId);
                return;
            }

            var activeSlide = PptUtils.GetActiveSlideSafe();
            var dateShape = PptUtils.GetShapeByNameSafe(activeSlide, map.DateShapeName);
            if (dateShape == null)
            {
                Logger.ErrorFormat("Cannot apply milestone change, unknown shape name:{0}", map.DateShapeName);
                return;
            }

            var milestone = PresentationDom.CurrentDocument.GetMilestoneById(internalId);
            using (var positionHandler = new TasksShapesPositionHandlerForMilestoneBoundsChange(milestone))
            {
                // apply change
                var font = dateShape.TextFrame2.TextRange.Font;
                var initialHeight = dateShape.Height;
                var initialMiddleY = PptUtils.MiddleY(dateShape);
                // The height is compared before and after the action to decide whether any
                // re-layout is needed.
                action(milestone, font);

                // check if height changed
                var newHeight = dateShape.Height;
                var heightDelta = newHeight - initialHeight;
                if (Utils.SafeEquals(heightDelta, 0))
                {
                    // if height did not change, no need to do anything, return
                    positionHandler.Discard = true;
                    return;
                }

                // if height changed, apply change a second time
                action(milestone, font);

                var titleShape = PptUtils.GetShapeByNameSafe(map.TitleShapeName);
                var markerShape = PptUtils.GetShapeByNameSafe(map.MarkerShapeName);

                // For flags, the whole group is translated by the height change, upward above the
                // timeband and downward below it. A date that grows by 6 lifts an above-timeband
                // flag's marker by 6.
                if (milestone.IsFlag)
                {
                    TranslateVerticallyAllMilestoneComponents(milestone, map, heightDelta * (milestone.AboveTimeband ? 1 : -1));
                }
                else
                {
                    // Non-flag case: the date grows away from the timeband. Above it, the date's
                    // top moves up by the growth, so its bottom edge stays; below it, the date
                    // moves down by the growth. The date is then re-centred horizontally on the
                    // marker, and the title is placed 2 points beyond it on the far side. Example:
                    // growth 6, date top 100, title height 20, above the timeband gives a date top
                    // of 94 and a title top of 72.
                    var dateDeltaTop = heightDelta * (milestone.AboveTimeband ? 1 : -1);
                    dateShape.Top -= dateDeltaTop;
                    PptUtils.HCenter(dateShape, markerShape);

                    if (milestone.AboveTimeband)
                    {
                        titleShape.Top = dateShape.Top - titleShape.Height - 2;
                    }
                    else
                    {
                        titleShape.Top = PptUtils.Bottom(dateShape) + 2;
                    }
                }

                // Stores the final positions in the model so they match the slide.
                milestone.TitleTop = titleShape.Top;
                milestone.ShapeTop = markerShape.Top;
            }
        }

	    /// <summary>
	    /// Rewrites the date text using the milestone's format string and separator and the
	    /// document's culture. No vertical layout is done here.
	    /// </summary>
	    public static void ApplyMilestoneDateFormatChange(Guid milestoneId)
	    {
            var map = PresentationDom.CurrentDocument.RenderingMap.Milestones.FirstOrDefault(i => i.MilestoneId == milestoneId);
            if (map == null)
            {
                Logger.ErrorFormat("Cannot apply milestone date format change, unknown milestone id:{0}", milestoneId);
                return;
            }

            var activeSlide = PptUtils.GetActiveSlideSafe();
            var dateShape = PptUtils.GetShapeByNameSafe(activeSlide, map.DateShapeName);
            if (dateShape == null)
            {
                Logger.ErrorFormat("Cannot apply milestone date format change, unknown shape name:{0}", map.DateShapeName);
                return;
            }

            var milestone = PresentationDom.CurrentDocument.GetMilestoneById(milestoneId);

            dateShape.TextFrame.TextRange.Text = DateTimeUtils.OtlToString(
                milestone.UtcDate, 
                milestone.DateFormat.FormatString, PresentationDom.CurrentDocument.CultureInfo,
                milestone.DateFormat.Separator);

            // Only non-flag dates are re-centred on the marker, because their width can change
            // with the new text. Flags keep their text aligned to the marker's right edge, as set
            // in ApplyMilestoneShapeSizeChange.
            if (milestone.IsFlag) return;
            var markerShape = PptUtils.GetShapeByNameSafe(activeSlide, map.MarkerShapeName);
            if (markerShape != null)
            {
                PptUtils.HCenter(dateShape, markerShape);
            }
	    }

	    /// <summary>
	    /// Same edit as the Guid overload, but it does nothing when ShowDate is false. In that case
	    /// a missing date shape is not logged either.
	    /// </summary>
	    public static void ApplyMilestoneDateFormatChange(Milestone milestone)
	    {
            var map = PresentationDom.CurrentDocument.RenderingMap.Milestones.FirstOrDefault(i => i.MilestoneId == milestone.InternalId);
            if (map == null)
            {
                Logger.ErrorFormat("Cannot apply milestone date format change, unknown milestone id:{0}", milestone.InternalId);
                return;
            }

            var activeSlide = PptUtils.GetActiveSlideSafe();
            var dateShape = PptUtils.GetShapeByNameSafe(activeSlide, map.DateShapeName);
            var markerShape = PptUtils.GetShapeByNameSafe(activeSlide, map.MarkerShapeName);

            bool hideOrShowDate = milestone.ShowDate;
            if (hideOrShowDate) // show date
            {
                if (dateShape == null)
                {
                    Logger.ErrorFormat("Cannot apply milestone date format change, unknown shape name:{0}", map.DateShapeName);
                    return;
                }

                dateShape.TextFrame.TextRange.Text = DateTimeUtils.OtlToString(
                    milestone.UtcDate,
                    milestone.DateFormat.FormatString, PresentationDom.CurrentDocument.CultureInfo,
                    milestone.DateFormat.Separator);

                if (!milestone.IsFlag)
                {
                    if (markerShape != null)
                    {
                        PptUtils.HCenter(dateShape, markerShape);
                    }
                }
            }
	    }

	    /// <summary>
	    /// Shows or hides a milestone's date and moves the title so the date gets room or its space
	    /// closes up. TitleTop is written back; ShapeTop is not, since the marker does not move.
	    /// </summary>
	    public static void ApplyMilestoneDateVisibilityChange(Guid internalId)
	    {
            var map = PresentationDom.CurrentDocument.RenderingMap.Milestones.FirstOrDefault(i => i.MilestoneId == internalId);
            if (map == null)
            {
                Logger.ErrorFormat("Cannot apply milestone change, unknown milestone id:{0}", internalId);
                return;
            }

            var activeSlide = PptUtils.GetActiveSlideSafe();
            var dateShape = PptUtils.GetShapeByNameSafe(activeSlide, map.DateShapeName);
            if (dateShape == null)
            {
                Logger.ErrorFormat("Cannot apply milestone change, unknown shape name:{0}", map.DateShapeName);
                return;
            }
            var milestone = PresentationDom.CurrentDocument.GetMilestoneById(internalId);

            using (new TasksShapesPositionHandlerForMilestoneBoundsChange(milestone))
            {
                var activeShape = PptUtils.GetSelectedShape();
                // Selection is checked before the visibility changes, so a hidden date that was
                // selected can pass the selection to the title below.
                var wasActive = activeShape != null && activeShape.Name == dateShape.Name;

                dateShape.Visible = PptUtils.ToMsoTriState(milestone.ShowDate);

                var titleShape = PptUtils.GetShapeByNameSafe(map.TitleShapeName);
                var markerShape = PptUtils.GetShapeByNameSafe(map.MarkerShapeName);

                if (milestone.IsFlag)
                {
                    // Flag: the title and date, with a 2-point gap, are centred as one block on
                    // the marker's middle. With title 20, date 14 and middle 200, the block is 36,
                    // the title top is 182 and the date top is 204. With the date hidden, the
                    // block is 20 and the title top is 190.
                    var totalHeight = titleShape.Height + (milestone.ShowDate ? dateShape.Height + 2 : 0);
                    var oldMiddleY = PptUtils.MiddleY(markerShape);
                    titleShape.Top = oldMiddleY - totalHeight / 2;

                    dateShape.Top = PptUtils.Bottom(titleShape) + 2;
                }
                else
                {
                    // Non-flag: the title moves by the date height plus a 2-point gap, so the date
                    // sits between the marker and the title. Showing a date above the timeband, or
                    // hiding one below it, moves the title up. The other two cases flip the sign
                    // and move it down.
                    var heightDelta = (dateShape.Height) + 2;
                    if ((milestone.BelowTimeband && milestone.ShowDate) ||
                        (milestone.AboveTimeband && milestone.HideDate))
                    {
                        heightDelta = -heightDelta;
                    }
                    titleShape.Top -= heightDelta;

                    PptUtils.HCenter(dateShape, markerShape);
                    // Above the timeband, the date goes 2 points under the title. Below it, the
                    // date goes 2 points above the title, which is toward the marker in both
                    // cases.
                    dateShape.Top = milestone.AboveTimeband ? PptUtils.Bottom(titleShape) + 2 : titleShape.Top - 2 - dateShape.Height;
                }

                milestone.TitleTop = titleShape.Top;

                // When the date is hidden while selected, selection moves to the title so a
                // visible shape stays selected.
                if (milestone.HideDate)
                {
                    if (wasActive)
                    {
                        titleShape.Select();
                    }
                }
                
            }
	    }

		/// <summary>
		/// Sets the date text colour on the slide and map passed in, rather than on the current
		/// document.
		/// </summary>
		public static void ApplyMilestoneDateChange(Slide slide, OtlDocumentMap renderingMap, Guid milestoneId, Color foregroundColor)
		{
			var map = renderingMap.Milestones.FirstOrDefault(i => i.MilestoneId == milestoneId);
			if (map == null)
			{
				Logger.ErrorFormat("Cannot apply milestone change, unknown milestone id:{0}", milestoneId);
				return;
			}

			var shape = PptUtils.GetShapeByNameSafe(slide, map.DateShapeName);
			if (shape == null)
			{
				Logger.ErrorFormat("Cannot apply milestone change, unknown shape name:{0}", map.DateShapeName);
				return;
			}
			SetShapeTextColor(slide, shape, foregroundColor);
		}

      /// <summary>
      /// Resizes the marker to the milestone's ShapeWidth and ShapeHeight, then moves the title,
      /// date and connector to fit around the new size.
      /// </summary>
      public static void ApplyMilestoneShapeSizeChange(Guid internalId)
        {
            var map = PresentationDom.CurrentDocument.RenderingMap.Milestones.FirstOrDefault(i => i.MilestoneId == internalId);
            if (map == null)
            {
                Logger.ErrorFormat("Cannot apply milestone change, unknown milestone id:{0}", internalId);
                return;
            }

            var shape = PptUtils.GetShapeByNameSafe(map.MarkerShapeName);
            if (shape == null)
            {
                Logger.ErrorFormat("Cannot apply milestone change, unknown shape name:{0}", map.DateShapeName);
                return;
            }
            var milestone = PresentationDom.CurrentDocument.GetMilestoneById(internalId);

            using (new TasksShapesPositionHandlerForMilestoneBoundsChange(milestone))
            {
                var oldTop = shape.Top;
                var oldMiddleX = PptUtils.MiddleX(shape);
                var oldMiddleY = PptUtils.MiddleY(shape);
                var oldWidth = shape.Width;
                var oldHeight = shape.Height;
                shape.Width = milestone.ShapeWidth;
                shape.Height = milestone.ShapeHeight;

                var tbRc = GetTimebandRc();

                var titleShape = PptUtils.GetShapeByNameSafe(map.TitleShapeName);
                var dateShape = PptUtils.GetShapeByNameSafe(map.DateShapeName);
                var connector = PptUtils.GetShapeByNameSafe(map.ConnectorShapeName);

                // Flag: above the timeband, the marker's top is pinned to its old top, and the
                // title and date move down by the height change. Below it, they move up. For
                // height 20 to 30 above the timeband, deltaY is -10 and a title top of 100 becomes
                // 110. Both text shapes are then lined up against the marker's right edge.
                if (milestone.IsFlag)
                {
                    var deltaY = (shape.Height - oldHeight) * (milestone.AboveTimeband ? -1 : 1);
                    if (milestone.AboveTimeband) shape.Top = oldTop;
                    titleShape.Top -= deltaY;
                    titleShape.Left = PptUtils.Right(shape);
                    dateShape.Top -= deltaY;
                    dateShape.Left = PptUtils.Right(shape);
                }
                else
                {
                    // Non-flag: the marker keeps its old horizontal centre and overlaps the
                    // timeband by a quarter of its height. Above it, the marker pokes three
                    // quarters out above the top edge; below it, three quarters hang under the
                    // bottom edge. With a timeband top of 300 and a height of 20, the marker's top
                    // is 285.
                    PptUtils.HCenter(shape, oldMiddleX);
                    shape.Top = milestone.AboveTimeband
                        ? tbRc.Top - 0.75f * shape.Height
                        : tbRc.Bottom - 0.25f * shape.Height;

                    // The text shapes move away from the timeband by the growth in height: up when
                    // above it, down when below it.
                    var deltaY = (milestone.ShapeHeight - oldHeight) * (milestone.AboveTimeband ? 1 : -1);
                    titleShape.Top -= deltaY;
                    dateShape.Top -= deltaY;
                    if (connector != null)
                    {
                        // The connector spans the gap between the marker and the text shape
                        // nearest to it, which is the date when shown and the title otherwise.
                        var topShape = milestone.ShowDate ? dateShape : titleShape;
                        if (milestone.AboveTimeband)
                        {
                            connector.Top = PptUtils.Bottom(topShape);
                            connector.Height = shape.Top - PptUtils.Bottom(topShape);
                        }
                        else
                        {
                            connector.Top = PptUtils.Bottom(shape);
                            connector.Height = topShape.Top - PptUtils.Bottom(shape);
                        }
                    }

                }

                milestone.TitleTop = titleShape.Top;
                // apply new top
                milestone.ShapeTop = shape.Top;
            }
        }

	    /// <summary>
	    /// Recolours the marker. It then copies the colour into the connector settings, so a later
	    /// connector recolour picks it up.
	    /// </summary>
	    public static void ApplyMilestoneShapeColorChange(Guid milestoneId)
	    {
            var map = PresentationDom.CurrentDocument.RenderingMap.Milestones.FirstOrDefault(i => i.MilestoneId == milestoneId);
            if (map == null)
            {
                Logger.ErrorFormat("Cannot apply milestone change, unknown milestone id:{0}", milestoneId);
                return;
            }

            var shape = PptUtils.GetShapeByNameSafe(map.MarkerShapeName);
            if (shape == null)
            {
                Logger.ErrorFormat("Cannot apply milestone change, unknown shape name:{0}", map.DateShapeName);
                return;
            }

            var milestone = PresentationDom.CurrentDocument.GetMilestoneById(milestoneId);
            var slide = PptUtils.GetActiveSlideSafe();
            SetShapeColor(slide, shape, milestone.Color, forceNotThemeFill: true); // let's set force new theme fill as we noticed that real flags don't adopt the slide theme color and stay the same
            
            // as OTL doesn't have a Connector tab I think it will better to sync milestone color with connector color
            milestone.CustomSettings.ConnectorSettings.Color = milestone.Color;
            // The connector shape is repainted right away only for the Connector style.
            if (milestone.Style == MilestoneStyle.Connector)
            {
                ApplyMilestoneConnectorColorChange(milestoneId);
            }
        }


	    /// <summary>
	    /// Paints the connector's line using the colour held in the milestone's connector settings.
	    /// A connector shape missing from the slide is ignored without logging.
	    /// </summary>
	    public static void ApplyMilestoneConnectorColorChange(Guid milestoneId)
	    {
            var milestone = PresentationDom.CurrentDocument.GetMilestoneById(milestoneId);

            var map = PresentationDom.CurrentDocument.RenderingMap.GetMilestoneMapById(milestoneId);
            if (map == null)
            {
                Logger.ErrorFormat("Cannot apply milestone change, unknown milestone id:{0}", milestoneId);
                return;
            }

            var activeSlide = PptUtils.GetActiveSlideSafe();
            var connector = PptUtils.GetShapeByNameSafe(activeSlide, map.ConnectorShapeName);

            if (connector != null)
                SetShapeLineColor(activeSlide, connector, milestone.CustomSettings.ConnectorSettings.Color, forceNotThemeFill: true);
        }


	    /// <summary>
	    /// General helper for task shapes: fieldSelector chooses which mapped shape name to use,
	    /// and action edits that shape. After the edit, the current document is saved. It returns
	    /// silently when there is no active slide.
	    /// </summary>
	    public static void ApplyTaskShapeChange(Guid taskId, Func<TaskMap, string> fieldSelector, Action<Slide, Shape> action)
	    {
	        var slide = PptUtils.GetActiveSlideSafe();
            if (slide == null) return;

	        var map = PresentationDom.CurrentDocument.RenderingMap;

            var taskMap = map.Tasks.FirstOrDefault(i => i.TaskId == taskId);
            if (taskMap == null)
            {
                Logger.ErrorFormat("Cannot apply task change, unknown task id:{0}", taskId);
                return;
            }

            var shape = PptUtils.GetShapeByNameSafe(slide, fieldSelector(taskMap));
            if (shape == null)
            {
                Logger.ErrorFormat("Cannot apply task change, unknown shape name:{0}", taskMap.TitleShapeName);
                return;
            }

            action(slide, shape);
            PresentationDom.SaveCurrentDocument();
	        
	    }

        /// <summary>
        /// Sets the task title's text colour on the slide and map passed in.
        /// </summary>
        public static void ApplyTaskTitleChange(Slide slide, OtlDocumentMap renderingMap, Guid taskId, Color foregroundColor)
        {
            var map = renderingMap.Tasks.FirstOrDefault(i => i.TaskId == taskId);
            if (map == null)
            {
                Logger.ErrorFormat("Cannot apply task change, unknown task id:{0}", taskId);
                return;
            }

            var shape = PptUtils.GetShapeByNameSafe(slide, map.TitleShapeName);
            if (shape == null)
            {
                Logger.ErrorFormat("Cannot apply task change, unknown shape name:{0}", map.TitleShapeName);
                return;
            }
            SetShapeTextColor(slide, shape, foregroundColor);
        }

        /// <summary>
        /// Hands the title shape's font to the action. Unlike the duration variant, it does no
        /// re-layout afterwards.
        /// </summary>
        public static void ApplyTaskTitleFontChange(Guid internalId, Action<Task, Font2> action)
        {
            var map = PresentationDom.CurrentDocument.RenderingMap.Tasks.FirstOrDefault(i => i.TaskId == internalId);
            if (map == null)
            {
                Logger.ErrorFormat("Cannot apply task change, unknown task id:{0}", internalId);
                return;
            }

            var activeSlide = PptUtils.GetActiveSlideSafe();
            var titleShape = PptUtils.GetShapeByNameSafe(activeSlide, map.TitleShapeName);
            if (titleShape == null)
            {
                Logger.ErrorFormat("Cannot apply task change, unknown shape name:{0}", map.TitleShapeName);
                return;
            }

            var task = PresentationDom.CurrentDocument.GetTaskById(internalId);
            var font = titleShape.TextFrame2.TextRange.Font;
            action(task, font);
        }

        /// <summary>
        /// Hands the duration text's font to the action, then resizes and places the text box
        /// according to TaskDurationPosition. The segment shape must exist even for the Hidden
        /// position; otherwise the method returns before the action runs.
        /// </summary>
        public static void ApplyTaskDurationFontChange(Guid internalId, Action<Task, Font2> action)
        {
            var map = PresentationDom.CurrentDocument.RenderingMap.Tasks.FirstOrDefault(i => i.TaskId == internalId);
            if (map == null)
            {
                Logger.ErrorFormat("Cannot apply task change, unknown task id:{0}", internalId);
                return;
            }

            var activeSlide = PptUtils.GetActiveSlideSafe();
            var durationShape = PptUtils.GetShapeByNameSafe(activeSlide, map.DurationTextShapeName);
            if (durationShape == null)
            {
                Logger.ErrorFormat("Cannot apply task change, unknown shape name:{0}", map.DurationTextShapeName);
                return;
            }

            var segmentShape = PptUtils.GetShapeByNameSafe(activeSlide, map.SegmentShapeName);
            if (segmentShape == null)
            {
                Logger.ErrorFormat("Cannot apply task change, unknown shape name:{0}", map.SegmentShapeName);
                return;
            }

            var task = PresentationDom.CurrentDocument.GetTaskById(internalId);
            var font = durationShape.TextFrame2.TextRange.Font;
            action(task, font);

            switch (task.TaskDurationPosition)
            {
                case TaskDurationPosition.Left:
                    // The box is sized to the text width plus 5 points, and its right edge sits on
                    // the segment's left edge. For a bound width of 40 and a segment left of 300,
                    // the width is 45 and the left is 255. The horizontal connector is then
                    // adjusted to the moved box.
                    durationShape.Width = durationShape.TextFrame2.TextRange.BoundWidth + 5;
                    durationShape.Left = segmentShape.Left - durationShape.Width;
                    AdjustHorizontalConnectorLenght_WhenLeftShapeIsChanging(activeSlide, map, task, durationShape);
                    break;
                case TaskDurationPosition.Scale:
                    // For Scale, the box spans the segment's width.
                    durationShape.Width = segmentShape.Width;
                    break;

                case TaskDurationPosition.Right:
                case TaskDurationPosition.Center:
                case TaskDurationPosition.Below:
                    // For these positions only the width is refit to the text; Left is left
                    // unchanged.
                    durationShape.Width = durationShape.TextFrame2.TextRange.BoundWidth + 5;
                    break;

                case TaskDurationPosition.Hidden:
                    break;

                default:
                    // Any TaskDurationPosition value not listed above throws.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Sets the duration text's colour on the slide and map passed in.
        /// </summary>
        public static void ApplyTaskDurationChange(Slide slide, OtlDocumentMap renderingMap, Guid taskId, Color foregroundColor)
        {
            var map = renderingMap.Tasks.FirstOrDefault(i => i.TaskId == taskId);
            if (map == null)
            {
                Logger.ErrorFormat("Cannot apply task change, unknown task id:{0}", taskId);
                return;
            }

            var shape = PptUtils.GetShapeByNameSafe(slide, map.DurationTextShapeName);
            if (shape == null)
            {
                Logger.ErrorFormat("Cannot apply task change, unknown shape name:{0}", map.DurationTextShapeName);
                return;
            }
            SetShapeTextColor(slide, shape, foregroundColor);
        }

	}

}
