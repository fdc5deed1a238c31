/*
 * Updates an already-rendered timeline on a PowerPoint slide when task shapes, date formats,
 * milestone title fonts or the timeline's vertical position change, editing the existing slide
 * shapes in place. Each step finds its shapes by the names kept in the document's rendering map
 * (task, milestone and timeband maps) and reads its settings from the OtlDocument style and items.
 * Changing a task shape deletes and re-renders that task's segment and percentage shapes and
 * reattaches its vertical connectors to the timeband edge; when the task area's extent changes,
 * the tasks after it are pushed by the same delta. Vertical translation moves the timeband,
 * milestone and task shapes together and writes the new tops back into the milestone objects.
 * Milestone title font changes edit the title's text frame, rescale or recentre it, and let a
 * disposable handler react to any change in its height.
 */
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using MelneRia;
using MelneRia.Dom;
using MelneRia.TaskPanes;
using LanlaRo.Mapping;
using System;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using LanlaRo;
using System.ComponentModel;


namespace MelneRia
{
    /// <summary>
    /// This is the new extensive way of applying Otl document / settings in applicatino to power point
    /// 
    /// </summary>
    public partial class RendererV2
    {
        /// <summary>
        /// Replaces one task's segment after its shape setting changes, reusing the old left, top,
        /// width and height so the new shape takes the same place. The task area's bounds are
        /// measured before and after. When the percentage sits outside the task on the right, the
        /// task's elements are translated and later tasks are shifted by the change; in every other
        /// case only the vertical connectors are reattached to the timeband.
        /// </summary>
        public void ChangeSingleTaskShape(Slide slide, OtlDocument doc, Task task, string themeFontName,
            bool isPlusEdition)
        {
            var taskMap = doc.RenderingMap.GetTaskMapById(task.InternalId);


            // Both bounds start as null and are passed by ref, so only this task's map sets them;
            // a bound left null later makes the shift delta zero.
            float? taskAreaMinPos = null;
            float? taskAreaMaxPos = null;
            CalculateMinMaxPosition_ForCurrentTask(taskMap, ref taskAreaMinPos, ref taskAreaMaxPos);

            // The old geometry must be read here, because the shape is deleted a few steps later;
            // left and top are passed by ref so the re-render can change them.
            Shape segment = PptUtils.GetShapeByNameSafe(taskMap.SegmentShapeName);

            var left = segment.Left;
            var right = segment.Right();
            var top = segment.Top;
            var height = segment.Height;
            var width = segment.Width;

            CalcTimebandSizeAndPosition();
            segment.Delete();
            // The new segment is rendered with the saved geometry, so the replacement keeps the
            // old shape's slot on the slide.
            RenderTaskShapeLegacy(task, ref left, ref top, width, height, taskMap, isTaskPanelUpdate: true);
            Shape outsidePercentage = PptUtils.GetShapeByNameSafe(taskMap.OutsidePercentageShapeName);
            Shape insidePercentage = PptUtils.GetShapeByNameSafe(taskMap.InsidePercentageShapeName);

            // The outside percentage's top is kept (0 when there is none) so it can be restored
            // after the percentage is re-rendered.
            var oldPercentageTop = outsidePercentage != null ? outsidePercentage.Top : 0;
            if (outsidePercentage != null)
                outsidePercentage.Delete();

            if (insidePercentage != null)
                insidePercentage.Delete();

            // Runs before the percentage is re-rendered; a true result forces the OutTaskRight
            // position below, which sends control into the translation path.
            var forcePercentageWithWideText = PrerenderTaskTest_PercentageIsWider(slide, doc, task, width, OtlLicenseManagement.LicenseManager.IsPlusEdition());
            RenderTaskPercentageCompletedLegacy(task, left, ref top, right, height,
                width, themeFontName, taskMap);
            // This writes to the document-wide default task settings, not to the single task, so
            // every task rendered later uses the forced position as well.
            if (forcePercentageWithWideText)
                doc.Style.DefaultTaskSettings.PercentageCompletedPosition = TaskPercentageCompletedPosition.OutTaskRight;

            // Any position other than OutTaskRight, or a task without a percentage, only rebuilds
            // the vertical connectors against the timeband's first segment shape: its top when
            // tasks are above the band, its bottom when they are below.
            if (doc.Style.DefaultTaskSettings.PercentageCompletedPosition != TaskPercentageCompletedPosition.OutTaskRight
                || task.PercentageCompleted == null)
            {
                var topBottomShape = PptUtils.GetShapeByNameSafe(PresentationDom.CurrentDocument.RenderingMap.Timeband.SegmentShapesNames.FirstOrDefault());
                float bandTopBottomPos = doc.Style.DefaultTaskSettings.TasksAboveTimeband ? topBottomShape.Top :
                    topBottomShape.Bottom();
                SetVerticalConnectorsDependingOnTaskShape(task.Shape, taskMap, doc.Style.DefaultTaskSettings.TasksAboveTimeband, bandTopBottomPos);
                if (doc.Style.DefaultTaskSettings.PercentageCompletedPosition != TaskPercentageCompletedPosition.InTask
                    && task.PercentageCompleted != null)
                {
                    // The re-render placed the outside percentage at a new top; fetching it again
                    // by name and putting back the old top keeps the label where it was.
                    outsidePercentage = PptUtils.GetShapeByNameSafe(taskMap.OutsidePercentageShapeName);
                    outsidePercentage.Top = oldPercentageTop;
                }
                return;
            }


            // With tasks above the timeband the max bound is passed, with tasks below the min
            // bound; a missing bound becomes 0.
            var taskAreaMinPosOrDefault = doc.Style.DefaultTaskSettings.TasksAboveTimeband ?
                taskAreaMaxPos : taskAreaMinPos;
            var minPosValue = taskAreaMinPosOrDefault ?? 0;

            TranslateTaskElements(slide, doc, task, themeFontName, taskMap, minPosValue, isPlusEdition);

            // now we calculate the difference between the new min pos and expected min pos:
            float? newTaskAreaMinPos = null;
            float? newTaskAreaMaxPos = null;
            // Example: tasks above, old min 120 and new min 110 give a delta of -10; tasks below
            // compare max bounds instead, so old 400 and new 415 give 15. If either bound is null
            // the delta is 0 and nothing moves.
            CalculateMinMaxPosition_ForCurrentTask(taskMap, ref newTaskAreaMinPos, ref newTaskAreaMaxPos);
            float translateDelta = 0;
            if (doc.Style.DefaultTaskSettings.TasksAboveTimeband)
            {
                translateDelta = (newTaskAreaMinPos - taskAreaMinPos) ?? 0;
            }
            else
            {
                translateDelta = (newTaskAreaMaxPos - taskAreaMaxPos) ?? 0;
            }

            if (translateDelta != 0)
            {
                // Now we translate vertically all NEXT tasks by this delta to avoid overlapping:
                int currentIndex = 0;
                // The tasks that follow are those with a lower Index when tasks are above the band
                // (descending order) and a higher Index when below; the task's position in that
                // order plus one is passed as the start. If the task is not in the list, IndexOf
                // returns -1 and the start is 0.
                if (doc.Style.DefaultTaskSettings.TasksAboveTimeband)
                {
                    currentIndex = doc.VisibleTasks.OrderByDescending(i => i.Index).ToList().IndexOf(task);
                }
                else
                {
                    currentIndex = doc.VisibleTasks.OrderBy(i => i.Index).ToList().IndexOf(task);
                }
                TranslateTasksPosition_WithDeltaValue(translateDelta, currentIndex + 1);
            }
        }
        /// <summary>
        /// Stretches the task's left and right vertical connectors between the segment and
        /// bandTopBottomPos, which is the band's top when intervalAbove and its bottom otherwise.
        /// Returns without change if either connector is missing.
        /// </summary>
        private static void SetVerticalConnectorsDependingOnTaskShape(TaskShape newTaskShape,
  TaskMap taskMap, bool intervalAbove, float bandTopBottomPos)
        {
            Shape segment = PptUtils.GetShapeByNameSafe(taskMap.SegmentShapeName);

            Shape vconn1 = PptUtils.GetShapeByNameSafe(taskMap.VerticalLeftConnectorShapeName);
            Shape vconn2 = PptUtils.GetShapeByNameSafe(taskMap.VerticalRightConnectorShapeName);

            if (vconn1 == null || vconn2 == null)
                return;

            var cSegmentHalfH = segment.Height / 2;

            // Both connectors go to the back of the z-order, behind the segment and the band
            // shapes.
            vconn1.ZOrder(MsoZOrderCmd.msoSendToBack);
            vconn2.ZOrder(MsoZOrderCmd.msoSendToBack);

            switch (newTaskShape)
            {
                // A rectangle's connectors meet its edge facing the band. Example, above: band top
                // 300, segment top 200, height 40 give connector top 240 and height 60; below:
                // band bottom 100, segment top 200 give top 100 and height 100.
                case TaskShape.Rectangle:
                    if (intervalAbove)
                    {
                        vconn1.Height = vconn2.Height = bandTopBottomPos - segment.Bottom();
                        vconn1.Top = vconn2.Top = segment.Bottom();
                    }
                    else
                    {
                        vconn1.Height = vconn2.Height = segment.Top - bandTopBottomPos;
                        vconn1.Top = vconn2.Top = bandTopBottomPos;
                    }
                    break;
                // For these shapes the connectors meet the segment's vertical middle. Example,
                // above: band top 300, segment top 200, height 40 give top 220 and height 80.
                case TaskShape.RightArrow:
                case TaskShape.Diamond:
                case TaskShape.Star:
                case TaskShape.Circle:
                case TaskShape.Chevron:
                case TaskShape.Arrow:
                case TaskShape.Trapezoid:
                    if (intervalAbove)
                    {
                        vconn1.Height = vconn2.Height = bandTopBottomPos - (segment.Top + segment.Height / 2);
                        vconn1.Top = vconn2.Top = (segment.Top + segment.Height / 2);
                    }
                    else
                    {
                        vconn1.Height = vconn2.Height = (segment.Top + segment.Height / 2) - bandTopBottomPos;
                        vconn1.Top = vconn2.Top = bandTopBottomPos;
                    }
                    break;

                // For a pentagon the left connector meets the edge facing the band, as for a
                // rectangle, while the right connector meets the vertical middle.
                case TaskShape.Pentagon:
                    if (intervalAbove)
                    {
                        vconn1.Height = bandTopBottomPos - segment.Bottom();
                        vconn1.Top = segment.Bottom();
                        vconn2.Top = (segment.Top + segment.Height / 2);
                        vconn2.Height = bandTopBottomPos - (segment.Top + segment.Height / 2);
                    }
                    else
                    {
                        vconn1.Height = segment.Top - bandTopBottomPos;
                        vconn2.Height = (segment.Top + segment.Height / 2) - bandTopBottomPos;
                        vconn1.Top = vconn2.Top = bandTopBottomPos;
                    }
                    break;
                // Any other TaskShape value throws, so a new task shape kind needs its own case
                // here.
                default:
                    throw new ArgumentException("otlTaskShape");
            }

        }

        /// <summary>
        /// Each call may shift the tasks after it, so every later task is measured with the earlier
        /// shifts already applied.
        /// </summary>
        public void ChangeAllTaskShapes(Slide slide, OtlDocument doc, string themeFontName,
            bool isPlusEdition)
        {
            foreach (var visibleTask in doc.VisibleTasks)
            {
                ChangeSingleTaskShape(slide, doc, visibleTask, themeFontName, isPlusEdition);
            }
        }

        /// <summary>
        /// Reads the current document again for every task instead of taking a document argument.
        /// </summary>
        public static void ChangeAllTaskDateFormats()
        {
            foreach (var vTask in PresentationDom.CurrentDocument.VisibleTasks)
            {
                ApplyTaskDateFormatChange(PresentationDom.CurrentDocument, vTask);
            }
        }
        /// <summary>
        /// Iterates doc.Milestones rather than VisibleMilestones, so milestones outside the visible
        /// list also get the new format.
        /// </summary>
        public static void ChangeAllMilestoneDateFormats()
        {
            var doc = PresentationDom.CurrentDocument;
            foreach (var vMilestone in doc.Milestones)
            {
                ApplyMilestoneDateFormatChange(vMilestone);
            }
        }

        /// <summary>
        /// Moves the timeband and all milestones (and markers) and tasks
        /// </summary>
        public static void TranslateVerticallyAllTimelineShapes(OtlDocument doc, Slide slide, float delta, bool switchTasksOnTimeband)
        {
            // An empty timeband rectangle means nothing is moved. Otherwise the rectangle is
            // offset by delta before any shape moves, so flag connectors are sized against the
            // band's new position, which the band shapes reach in the loop below.
            var bandRc = GetTimebandRc();
            if (bandRc.IsEmpty) // timeband is empty
                return;
            bandRc.Offset(0, delta);
            // Timeband
            var bandShapesNames = doc.RenderingMap.GetTimebandShapesNames();
            foreach (var name in bandShapesNames)
            {
                // Names that no longer match a shape on the slide are skipped.
                var shape = PptUtils.GetShapeByNameSafe(slide, name);
                if (shape != null)
                    shape.Top += delta;
            }

            // Milestones:
            foreach (var milestone in doc.VisibleMilestones)
            {
                var milestoneMap = doc.RenderingMap.GetMilestoneMapById(milestone.InternalId);
                var titleShape = PptUtils.GetShapeByNameSafe(milestoneMap.TitleShapeName);
                TranslateShapeVertically(titleShape, delta);

                var dateShape = PptUtils.GetShapeByNameSafe(milestoneMap.DateShapeName);
                TranslateShapeVertically(dateShape, delta);

                var markerShape = PptUtils.GetShapeByNameSafe(milestoneMap.MarkerShapeName);
                TranslateShapeVertically(markerShape, delta);

                var connector = PptUtils.GetShapeByNameSafe(milestoneMap.ConnectorShapeName);
                if (connector != null)
                {
                    if (milestone.IsFlag)
                    {
                        // A flag's connector spans band to marker: below the band it runs from the
                        // band's bottom to the marker's bottom, above it runs from the marker's
                        // top to the band's top. Example, above: marker top 50 and band top 200
                        // give connector top 50 and height 150.
                        float topPos = milestone.BelowTimeband ? bandRc.Bottom : markerShape.Top;
                        float bottomPos = milestone.BelowTimeband ? markerShape.Top + markerShape.Height : bandRc.Top;

                        var height = bottomPos - topPos;
                        connector.Top = topPos;
                        connector.Height = height;
                    }
                    else
                    {
                        // Non-flag connectors are placed by a helper that also takes the title and
                        // date shapes into account.
                        SetMilestoneVerticalConnectorPositionAndHeight(connector, milestone, markerShape, titleShape, dateShape);
                    }
                }
                // now we must set the corresponding values in the dom:
                if (titleShape == null)
                    milestone.TitleTopIsCustom = false;
                else
                {
                    // The DOM keeps the moved title top, and flags also keep the marker top; a
                    // missing shape clears TitleTopIsCustom instead of storing a position.
                    milestone.TitleTop = titleShape.Top;

                    if (milestone.IsFlag)
                    {
                        if (markerShape == null)
                            milestone.TitleTopIsCustom = false;
                        else
                            milestone.ShapeTop = markerShape.Top;
                    }
                }
            }

            // Now tasks shapes:
            var isIntervalAbove = doc.Style.DefaultTaskSettings.TasksAboveTimeband;
            // When switchTasksOnTimeband is set, tasks move to the other side of the band instead
            // of being shifted by delta.
            if (switchTasksOnTimeband)
            {
                TranslateTaksPosition_BelowAboveTimeband(doc, slide, isIntervalAbove);
            }
            else
            {
                TranslateVerticallyTasksShapes(doc.RenderingMap, slide, delta, isIntervalAbove);
                //// now, move the elapsed rectangle if needed:
                float? taskAreaMinPos = null;
                float? taskAreaMaxPos = null;
                foreach (var visibleTask in doc.RenderingMap.Tasks)
                {
                    // The same two ref bounds are passed for every map in RenderingMap.Tasks,
                    // visible or not, starting from null; the min bound (0 if none) and the band's
                    // absolute position then place the phases' elapsed rectangle.
                    CalculateMinMaxPosition_ForCurrentTask(visibleTask, ref taskAreaMinPos, ref taskAreaMaxPos);
                }
                AdjustPhasesElapsedRectanglePosition(slide, doc,
                    taskAreaMinPos ?? 0, doc.TimebandVerticalPosition.AbsolutePosition, false);
            }
        }
        /// <summary>
        /// A null shape is skipped, since a milestone may have no title, date or marker shape.
        /// </summary>
        private static void TranslateShapeVertically(Shape shape, float delta)
        {
            if (shape == null)
                return;
            shape.Top += delta;
        }
        /// <summary>
        /// Shifts every task shape by delta in two passes, first the non-connector shapes and then
        /// the vertical connectors; names not found on the slide are skipped. Connectors are moved,
        /// not resized, because the band moves by the same delta.
        /// </summary>
        private static void TranslateVerticallyTasksShapes(OtlDocumentMap renderingMap, Slide slide,
            float delta, bool isIntervalAbove)
        {
            // first translate tasks shapes:
            var taskShapeNames = renderingMap.GetAllTasksShapesNamesExceptVerticalConnectors();
            foreach (var taskShapeName in taskShapeNames)
            {
                var taskShape = PptUtils.GetShapeByNameSafe(slide, taskShapeName);
                if (taskShape != null)
                    taskShape.Top += delta;
            }
            // now translate vertical connectors:
            var verticalConnectorsNames = renderingMap.GetAllTasksVerticalConnectorsShapes();

            foreach (var verticalConnectorsName in verticalConnectorsNames)
            {
                var verticalConnector = PptUtils.GetShapeByNameSafe(slide, verticalConnectorsName);
                if (verticalConnector != null)
                    verticalConnector.Top += delta;
            }
        }
        /// <summary>
        /// Moves each visible task's shapes by delta and then resizes its vertical connectors to
        /// reach the band edge, because here the tasks move relative to the band. Optional shapes
        /// are moved only when present, and connector visibility is updated for the whole document
        /// at the end.
        /// </summary>
        private static void TranslateVerticallyTaskShapes_SwitchOnTimeband(OtlDocument doc, Slide slide,
            float delta, bool isIntervalAbove)
        {
            var timebandTopBottomShape = PptUtils.GetShapeByNameSafe(doc.RenderingMap.Timeband.SegmentShapesNames.FirstOrDefault());
            var bandTopBottomPos = isIntervalAbove ? timebandTopBottomShape.Top : timebandTopBottomShape.Bottom();

            foreach (var otlTask in doc.VisibleTasks)
            {
                // SingleOrDefault throws if two task maps share the same task id.
                var taskMap = doc.RenderingMap.Tasks.SingleOrDefault(i => i.TaskId == otlTask.InternalId);
                var taskTitleShape = PptUtils.GetShapeByNameSafe(taskMap.TitleShapeName);
                var segmentShape = PptUtils.GetShapeByNameSafe(taskMap.SegmentShapeName);
                var leftDateShape = PptUtils.GetShapeByNameSafe(taskMap.LeftDateShapeName);
                var rightDateShape = PptUtils.GetShapeByNameSafe(taskMap.RightDateShapeName);
                var durationShape = PptUtils.GetShapeByNameSafe(taskMap.DurationTextShapeName);
                var percentageCompletedHorizontalConnectorShape = PptUtils.GetShapeByNameSafe(taskMap.HorizontalConnectorShapeName);
                var outsidePercentageShape = PptUtils.GetShapeByNameSafe(taskMap.OutsidePercentageShapeName);
                var insidePercentageShape = PptUtils.GetShapeByNameSafe(taskMap.InsidePercentageShapeName);
                taskTitleShape.Top += delta;
                segmentShape.Top += delta;
                if (leftDateShape != null)
                    leftDateShape.Top += delta;
                if (rightDateShape != null)
                    rightDateShape.Top += delta;
                if (durationShape != null)
                    durationShape.Top += delta;
                if (percentageCompletedHorizontalConnectorShape != null)
                    percentageCompletedHorizontalConnectorShape.Top += delta;
                if (outsidePercentageShape != null)
                    outsidePercentageShape.Top += delta;
                if (insidePercentageShape != null)
                    insidePercentageShape.Top += delta;
                SetVerticalConnectorsDependingOnTaskShape(otlTask.Shape, taskMap, isIntervalAbove, bandTopBottomPos);
            }

            SetVerticalConenctorsVisibility(slide, doc);
        }

        /// <summary>
        /// Generic milestone edit: fieldSelector picks which shape name of the milestone map to
        /// use, action edits that shape, and the document is saved afterwards. Without an active
        /// slide it returns silently; an unknown id or a missing shape is logged and returns before
        /// the save.
        /// </summary>
        public static void ApplyMilestoneComponentChange(Guid milestoneId, Func<MilestoneMap, string> fieldSelector,
            Action<Slide, Microsoft.Office.Interop.PowerPoint.Shape> action)
        {
            var activeSlide = PptUtils.GetActiveSlideSafe();
            if (activeSlide == null)
                return;
            var renderingMap = PresentationDom.CurrentDocument.RenderingMap;
            var milestoneMap = renderingMap.Milestones.FirstOrDefault(i => i.MilestoneId == milestoneId);
            if (milestoneMap == null)
            {
                Logger.ErrorFormat("Cannot apply milestone change, unknown milestone id:{0}", milestoneId);
                return;
            }
            var effectedShape = PptUtils.GetShapeByNameSafe(activeSlide, fieldSelector.Invoke(milestoneMap));
            if (effectedShape == null)
            {
                Logger.ErrorFormat("Cannot apply milestone change, unknown shape name:{0}",
                    milestoneMap.TitleShapeName);
                return;
            }

            action.Invoke(activeSlide, effectedShape);

            PresentationDom.SaveCurrentDocument();
        }

        public static void ApplyMilestoneMarkerChange(Guid milestoneId)
        {
            var activeSlide = PptUtils.GetActiveSlideSafe();
            if (activeSlide == null)
                return;
            var renderingMap = PresentationDom.CurrentDocument.RenderingMap;
            var milestoneMap = renderingMap.Milestones.FirstOrDefault(i => i.MilestoneId == milestoneId);
            if (milestoneMap == null)
            {
                Logger.ErrorFormat("Cannot apply milestone change, unknown milestone id:{0}", milestoneId);
                return;
            }
            var effectedShape = PptUtils.GetShapeByNameSafe(activeSlide, milestoneMap.MarkerShapeName);
            if (effectedShape == null)
            {
                Logger.ErrorFormat("Cannot apply milestone change, unknown shape name:{0}",
                    milestoneMap.MarkerShapeName);
                return;
            }
            var milestone = PresentationDom.CurrentDocument.GetMilestoneById(milestoneId);
        }
        /// <summary>
        /// Works on the given slide and rendering map rather than the active slide, and only
        /// recolours the title text; nothing is saved here.
        /// </summary>
        public static void ApplyMilestoneTitleChange(Slide slide, OtlDocumentMap renderingMap, Guid milestoneId,
            Color foregroundColor)
        {
            var milestoneMap = renderingMap.Milestones.FirstOrDefault(i => i.MilestoneId == milestoneId);
            if (milestoneMap == null)
            {
                Logger.ErrorFormat("Cannot apply milestone change, unknown milestone id:{0}", milestoneId);
                return;
            }
            var titleShape = PptUtils.GetShapeByNameSafe(slide, milestoneMap.TitleShapeName);
            if (titleShape == null)
            {
                Logger.ErrorFormat("Cannot apply milestone change, unknown shape name:{0}",
                    milestoneMap.TitleShapeName);
                return;
            }

            SetShapeTextColor(slide, titleShape, foregroundColor);
        }

        public static void ApplyMilestoneTitleFontNameChange(Guid internalId)
        {
            // Goes through ApplyMilestoneTitleFontChange, so a new font name that changes the
            // title's height also moves the milestone's parts.
            ApplyMilestoneTitleFontChange(internalId, (milestone, font) => font.Name = milestone.CustomSettings.TitleFontName);
        }
        /// <summary>
        /// Sets the size straight from the milestone's stored settings; unlike the overload that
        /// takes newFontSize, it does not rescale TitleWidth or react to a height change.
        /// </summary>
        public static void ApplyMilestoneTitleFontSizeChange(Guid internalId)
        {
            var milestoneMap =
                PresentationDom.CurrentDocument.RenderingMap.Milestones.FirstOrDefault(i =>
                        i.MilestoneId ==
                        internalId);

            if (milestoneMap == null)
            {
                Logger.ErrorFormat("Cannot apply milestone change, unknown milestone id:{0}", internalId);
                return;
            }
            var slide = PptUtils.GetActiveSlideSafe();
            var titleShape = PptUtils.GetShapeByNameSafe(slide, milestoneMap.TitleShapeName);
            if (titleShape == null)
            {
                Logger.ErrorFormat("Cannot apply milestone change, unknown shape name:{0}",
                    milestoneMap.TitleShapeName);
                return;
            }

            var milestone = PresentationDom.CurrentDocument.GetMilestoneById(internalId);
            var font = titleShape.TextFrame2.TextRange.Font;
            font.Size = milestone.CustomSettings.TitleFontSettings.FontSize;
        }
        public static void ApplyMilestoneTitleFontBoldChange(Guid internalId)
        {
            var milestoneMap =
               PresentationDom.CurrentDocument.RenderingMap.Milestones.FirstOrDefault(i =>
                       i.MilestoneId ==
                       internalId);

            if (milestoneMap == null)
            {
                Logger.ErrorFormat("Cannot apply milestone change, unknown milestone id:{0}", internalId);
                return;
            }
            var slide = PptUtils.GetActiveSlideSafe();
            var titleShape = PptUtils.GetShapeByNameSafe(slide, milestoneMap.TitleShapeName);
            if (titleShape == null)
            {
                Logger.ErrorFormat("Cannot apply milestone change, unknown shape name:{0}",
                    milestoneMap.TitleShapeName);
                return;
            }

            var milestone = PresentationDom.CurrentDocument.GetMilestoneById(internalId);
            var font = titleShape.TextFrame2.TextRange.Font;
            // The stored bool is converted to an MsoTriState for the Office Font2 object; no
            // height adjustment follows.
            font.Bold = milestone.CustomSettings.TitleFontSettings.IsBold.ToMsoTriState();
        }
        public static void ApplyMilestoneTitleFontItalicChange(Guid internalId)
        {
            var milestoneMap =
               PresentationDom.CurrentDocument.RenderingMap.Milestones.FirstOrDefault(i =>
                       i.MilestoneId ==
                       internalId);

            if (milestoneMap == null)
            {
                Logger.ErrorFormat("Cannot apply milestone change, unknown milestone id:{0}", internalId);
                return;
            }
            var slide = PptUtils.GetActiveSlideSafe();
            var titleShape = PptUtils.GetShapeByNameSafe(slide, milestoneMap.TitleShapeName);
            if (titleShape == null)
            {
                Logger.ErrorFormat("Cannot apply milestone change, unknown shape name:{0}",
                    milestoneMap.TitleShapeName);
                return;
            }

            var milestone = PresentationDom.CurrentDocument.GetMilestoneById(internalId);
            var font = titleShape.TextFrame2.TextRange.Font;
            // Italic counterpart of the bold change, with the same lookups and no height
            // adjustment.
            font.Italic = milestone.CustomSettings.TitleFontSettings.IsItalic.ToMsoTriState();
        }
        /// <summary>
        /// Scales a stored title width by the ratio of new size to old size so the text wraps the
        /// same way. Example: width 100 at size 10, new size 14: 14 * 100 / 10 = 140, plus 1
        /// because the font grows, giving 141. The width uses the old size, so it must be computed
        /// before the new size is stored.
        /// </summary>
        public static void ApplyMilestoneTitleFontSizeChange(Guid internalId, int newFontSize, Action<Milestone, Font2> action)
        {
            var oMilestone = PresentationDom.CurrentDocument.GetMilestoneById(internalId);
            // Adjust milestone width:
            if (oMilestone.TitleWidth != null)
            {
                oMilestone.TitleWidth = (newFontSize * oMilestone.TitleWidth) / oMilestone.CustomSettings.TitleFontSettings.FontSize;
                if (oMilestone.CustomSettings.TitleFontSettings.FontSize < newFontSize)
                    oMilestone.TitleWidth += 1; // so it does not break one more line
            }
            oMilestone.CustomSettings.TitleFontSettings.FontSize = newFontSize;
            // The new size is stored first, so the action can read it from the milestone's
            // settings.
            ApplyMilestoneTitleFontChange(internalId, action);

        }
        /// <summary>
        /// Applies action to the title's Font2 inside a
        /// TasksShapesPositionHandlerForMilestoneBoundsChange scope; the handler is disposed on
        /// every exit from the using block, including the early return.
        /// </summary>
        public static void ApplyMilestoneTitleFontChange(Guid internalId, Action<Milestone, Font2> action)
        {
            var milestoneMap =
                PresentationDom.CurrentDocument.RenderingMap.Milestones.FirstOrDefault(i =>
                        i.MilestoneId ==
                        internalId);

            if (milestoneMap == null)
            {
                Logger.ErrorFormat("Cannot apply milestone change, unknown milestone id:{0}", internalId);
                return;
            }
            var slide = PptUtils.GetActiveSlideSafe();
            var titleShape = PptUtils.GetShapeByNameSafe(slide, milestoneMap.TitleShapeName);
            if (titleShape == null)
            {
                Logger.ErrorFormat("Cannot apply milestone change, unknown shape name:{0}",
                    milestoneMap.TitleShapeName);
                return;
            }

            var milestone = PresentationDom.CurrentDocument.GetMilestoneById(internalId);
            using (var heightChanges = new TasksShapesPositionHandlerForMilestoneBoundsChange(milestone))
            {
                var font = titleShape.TextFrame2.TextRange.Font;
                // Top, height and middle X are taken before the action so the change it causes can
                // be measured.
                var oldTop = titleShape.Top;
                var oldHeight = titleShape.Height;
                var oldMidX = titleShape.MiddleX();

                action.Invoke(milestone, font);
                // now, we must adjust its vertical position so it expands towards the timeband only. The reason we don't use center
                // because it's easier to calculate the bounds of the timeband (prior to any milestones titles shown or hidden)
                if (milestone.TitleWidth != null)
                    titleShape.Width = milestone.TitleWidth.Value;

                // Titles that are not flags are recentred on their old middle. Example: middle 200
                // and new width 120 give left 140.
                if (milestone.IsFlag == false)
                {
                    titleShape.Left = oldMidX - titleShape.Width / 2;
                }
                var currentTop = titleShape.Top;
                float currentHeight = titleShape.Height;
                float deltaY = currentHeight - oldHeight;

                // A height change that SafeEquals treats as zero leaves nothing to move, so the
                // handler is flagged before the using block disposes it.
                if (Utils.SafeEquals(deltaY, 0))
                {
                    // discard
                    heightChanges.Discard = true;
                    return;
                }

                // Flags move all their parts by the height change, positive when above the band
                // and negative when below (a 6-point growth gives +6 or -6); titles that are not
                // flags only record their new top when above the band.
                if (milestone.IsFlag)
                    TranslateVerticallyAllMilestoneComponents(milestone, milestoneMap, deltaY * (milestone.AboveTimeband ? 1 : -1));
                else if (milestone.AboveTimeband)
                {
                    milestone.TitleTop = titleShape.Top;
                }

            }
        }
    }
}
