/*
 * Applies one task's edited display settings to shapes that are already drawn on a slide, without
 * drawing the task again. Each public method finds the task's TaskMap in a rendering map by task
 * id and resolves the stored shape names on the slide. If the map entry or a required shape is
 * missing, it logs an error and returns, leaving the rest unchanged. It then rewrites text, width,
 * position, colour or font. Date and duration label changes can move a label to the left of the
 * segment and resize the horizontal connector to match. In above and below date layouts, overlap
 * checks may move the task's shapes vertically and pass the same delta on to
 * TranslateTasksPosition_WithDeltaValue for the rows after it.
 */
using System;
using System.Drawing;
using System.Linq;
using DataObjects;
using DataObjects.Model;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using MelneRia.Dom;
using LanlaRo;
using LanlaRo.Mapping;
using log4net;
using Shape = Microsoft.Office.Interop.PowerPoint.Shape;

namespace MelneRia
{
    public partial class RendererV2
    {
        /// <summary>
        /// Puts new duration text into the task's duration label and resizes it for the chosen
        /// position. Only the label is required; the segment shape is read for the Left and Inside
        /// cases. The label's text is set before its width is measured in every case, because
        /// TextFrame2.TextRange.BoundWidth reports the width of the text currently in the range.
        /// </summary>
        public static void ApplyTaskDurationFormatChange(OtlDocumentMap renderingMap, LanlaRo.Task task, string durationDisplay, TaskDurationPosition durationPosition)
        {
            // The first map entry whose TaskId equals the task's InternalId is used. With no match
            // the slide is not touched.
            var taskMap = renderingMap.Tasks.FirstOrDefault(i => i.TaskId == task.InternalId);
            if (taskMap == null)
            {
                Logger.ErrorFormat("Cannot apply task change, unknown task id:{0}", task.InternalId);
                return;
            }

            // Shapes are looked up by name on the active slide, so this only finds the task if its
            // shapes are on the slide being shown.
            var slide = PptUtils.GetActiveSlideSafe();

            var textShape = PptUtils.GetShapeByNameSafe(slide, taskMap.DurationTextShapeName);
            var segmentShape = PptUtils.GetShapeByNameSafe(slide, taskMap.SegmentShapeName);

            // Only the duration label is checked here. The segment shape is looked up above but
            // not checked before the switch.
            if (textShape == null)
            {
                Logger.ErrorFormat("Cannot apply task change, unknown shape name:{0}", taskMap.DurationTextShapeName);
                return;
            }

            switch (durationPosition)
            {
                case TaskDurationPosition.Bottom:
                case TaskDurationPosition.Right:
                case TaskDurationPosition.Top:
                    textShape.TextFrame.TextRange.Text = durationDisplay;
                    // Fits the label to its text plus 5 points of padding; for example, a
                    // BoundWidth of 32 gives a width of 37.
                    textShape.Width = textShape.TextFrame2.TextRange.BoundWidth + 5;
                    break;
                case TaskDurationPosition.Left:
                    textShape.TextFrame.TextRange.Text = durationDisplay;
                    textShape.Width = textShape.TextFrame2.TextRange.BoundWidth + 5;
                    // Puts the label's right edge against the segment's left edge. With the
                    // segment at Left 100 and a label 37 wide, the label's Left becomes 63. The
                    // connector is then resized to end at this new left edge.
                    textShape.Left = segmentShape.Left - textShape.Width;

                    // adjust horizontal connector
                    AdjustHorizontalConnectorLenght_WhenLeftShapeIsChanging(slide, taskMap, task, textShape);

                    break;
                case TaskDurationPosition.Inside:
                    textShape.TextFrame.TextRange.Text = durationDisplay;
                    // Inside the segment the label takes the segment's full width instead of its
                    // measured text width, so the text is laid out across the bar.
                    textShape.Width = segmentShape.Width;
                    break;
                case TaskDurationPosition.None:
                    // We just don't change anything
                    break;
                // Any TaskDurationPosition value not listed above throws. None is listed, so it
                // returns without changes.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Recolours the text of both date labels with one colour on the given slide. The left
        /// label is handled first; if it is missing, the method returns and the right label keeps
        /// its old colour.
        /// </summary>
        public static void ApplyTaskDateChange(Slide slide, OtlDocumentMap renderingMap, Guid taskId, Color foregroundColor)
        {
            var taskMap = renderingMap.Tasks.FirstOrDefault(i => i.TaskId == taskId);
            if (taskMap == null)
            {
                Logger.ErrorFormat("Cannot apply task change, unknown task id:{0}", taskId);
                return;
            }

            var shape = PptUtils.GetShapeByNameSafe(slide, taskMap.LeftDateShapeName);
            if (shape == null)
            {
                Logger.ErrorFormat("Cannot apply task change, unknown shape name:{0}", taskMap.LeftDateShapeName);
                return;
            }

            SetShapeTextColor(slide, shape, foregroundColor);

            // The same local is reused for the right label. The colour set on the left label stays
            // even if this lookup fails.
            shape = PptUtils.GetShapeByNameSafe(slide, taskMap.RightDateShapeName);
            if (shape == null)
            {
                Logger.ErrorFormat("Cannot apply task change, unknown shape name:{0}", taskMap.RightDateShapeName);
                return;
            }

            SetShapeTextColor(slide, shape, foregroundColor);
        }

        /// <summary>
        /// Lets the caller change date fonts through a callback on the document held by
        /// PresentationDom.CurrentDocument. The callback gets the document's task and the live
        /// Font2 of each date label in turn, left then right. Whatever it sets on that Font2 is
        /// applied directly to the shape's text.
        /// </summary>
        public static void ApplyTaskDateFontChange(Guid internalId, Action<LanlaRo.Task, Font2> action)
        {
            var taskMap = PresentationDom.CurrentDocument.RenderingMap.Tasks.FirstOrDefault(i => i.TaskId == internalId);
            if (taskMap == null)
            {
                Logger.ErrorFormat("Cannot apply task change, unknown task id:{0}", internalId);
                return;
            }

            var slide = PptUtils.GetActiveSlideSafe();
            // The task is read from the current document by id, so the callback sees the
            // document's copy and not any copy held by the caller.
            var task = PresentationDom.CurrentDocument.GetTaskById(internalId);

            var shape = PptUtils.GetShapeByNameSafe(slide, taskMap.LeftDateShapeName);
            if (shape == null)
            {
                Logger.ErrorFormat("Cannot apply task change, unknown shape name:{0}", taskMap.LeftDateShapeName);
                return;
            }

            // This is the font of the whole text range, so one change restyles all of the date
            // text in the label.
            var currentFont = shape.TextFrame2.TextRange.Font;

            // The callback runs once per label. If the right label is missing it has already been
            // applied to the left label.
            action(task, currentFont);

            shape = PptUtils.GetShapeByNameSafe(slide, taskMap.RightDateShapeName);
            if (shape == null)
            {
                Logger.ErrorFormat("Cannot apply task change, unknown shape name:{0}", taskMap.RightDateShapeName);
                return;
            }

            currentFont = shape.TextFrame2.TextRange.Font;

            action(task, currentFont);
        }

        /// <summary>
        /// Stores the start and end date font names in the given document, then applies the task's
        /// full start and end date font settings to the left and right date labels on the active
        /// slide.
        /// </summary>
        public static void ApplyTaskDateFontChange(OtlDocument doc, LanlaRo.Task task, Presentation presentation)
        {
            var taskMap = doc.RenderingMap.Tasks.FirstOrDefault(i => i.TaskId == task.InternalId);
            if (taskMap == null)
            {
                Logger.ErrorFormat("Cannot apply task change, unknown task id:{0}", task.InternalId);
                return;
            }

            // the task pane's task is a copy: its date fonts go into the document's task
            doc.UpdateTaskStartDateFontName(task.InternalId, task.CustomSettings.StartDateFontSettings.FontName);
            // Both names are stored before any shape is looked up. The document keeps them even if
            // a date label is missing and the method returns early. Only the font names are copied
            // here; the other font settings are only applied to the shapes.
            doc.UpdateTaskEndDateFontName(task.InternalId, task.CustomSettings.EndDateFontSettings.FontName);

            var slide = PptUtils.GetActiveSlideSafe();
            // The body font of the given presentation's theme is passed to SetShapeFont together
            // with each font setting.
            var themeFontName = PptThemeUtils.GetThemeFonts(presentation).BodyFont;

            var shape = PptUtils.GetShapeByNameSafe(slide, taskMap.LeftDateShapeName);
            if (shape == null)
            {
                Logger.ErrorFormat("Cannot apply task change, unknown shape name:{0}", taskMap.LeftDateShapeName);
                return;
            }

            // The left label takes the start date settings and the right label takes the end date
            // settings, matching the StartAndEndOnEachSide layout in ApplyTaskDateFormatChange.
            SetShapeFont(shape, task.CustomSettings.StartDateFontSettings, themeFontName);

            shape = PptUtils.GetShapeByNameSafe(slide, taskMap.RightDateShapeName);
            if (shape == null)
            {
                Logger.ErrorFormat("Cannot apply task change, unknown shape name:{0}", taskMap.RightDateShapeName);
                return;
            }

            SetShapeFont(shape, task.CustomSettings.EndDateFontSettings, themeFontName);
        }

        /// <summary>
        /// Rewrites the task's date text after its format changes, then refits and repositions the
        /// labels for the date position in the document's default task settings. The map comes from
        /// PresentationDom.CurrentDocument, while layout settings come from doc. Most positions
        /// write the joined date text from FormatTaskDateJoin with the current document's culture
        /// and add 10 points of padding to the measured width.
        /// </summary>
        public static void ApplyTaskDateFormatChange(OtlDocument doc, LanlaRo.Task task)
        {
            var taskMap = PresentationDom.CurrentDocument.RenderingMap.Tasks.FirstOrDefault(i => i.TaskId == task.InternalId);
            if (taskMap == null)
            {
                Logger.ErrorFormat("Cannot apply task change, unknown task id:{0}", task.InternalId);
                return;
            }

            // All three shapes are looked up once, before the switch. Each case then checks only
            // the labels it writes.
            var slide = PptUtils.GetActiveSlideSafe();
            var leftDateShape = PptUtils.GetShapeByNameSafe(slide, taskMap.LeftDateShapeName);
            var rightDateShape = PptUtils.GetShapeByNameSafe(slide, taskMap.RightDateShapeName);
            var taskShape = PptUtils.GetShapeByNameSafe(slide, taskMap.SegmentShapeName);

            switch (doc.Style.DefaultTaskSettings.IntervalDatePosition)
            {
                case IntervalDatePosition.Left:
                    if (leftDateShape == null)
                    {
                        Logger.ErrorFormat("Cannot apply task change, unknown shape name:{0}", taskMap.LeftDateShapeName);
                        return;
                    }

                    // change date text
                    leftDateShape.TextFrame.TextRange.Text = FormatTaskDateJoin(task, PresentationDom.CurrentDocument.CultureInfo);
                    // Width is measured after the new text is set. For example, a BoundWidth of 60
                    // gives 70, and with the segment at Left 200 the label's Left becomes 130, so
                    // its right edge touches the segment.
                    leftDateShape.Width = leftDateShape.TextFrame2.TextRange.BoundWidth + 10;
                    leftDateShape.Left = taskShape.Left - leftDateShape.Width;

                    // adjust horizontal connector
                    AdjustHorizontalConnectorLenght_WhenLeftShapeIsChanging(slide, taskMap, task, leftDateShape);

                    break;
                // Inside layout: the left label spans the segment. The right label is refreshed
                // only while it is shown.
                case IntervalDatePosition.Inside:
                    if (leftDateShape == null)
                    {
                        Logger.ErrorFormat("Cannot apply task change, unknown shape name:{0}", taskMap.LeftDateShapeName);
                        return;
                    }

                    // change date text
                    leftDateShape.TextFrame.TextRange.Text = FormatTaskDateJoin(task, PresentationDom.CurrentDocument.CultureInfo);
                    leftDateShape.Width = taskShape.Width;

                    // Visible is an MsoTriState, so the shape counts as shown only when it equals
                    // msoTrue.
                    if (rightDateShape.Visible == MsoTriState.msoTrue)
                    {
                        rightDateShape.TextFrame.TextRange.Text = FormatTaskDateJoin(task, PresentationDom.CurrentDocument.CultureInfo);
                        rightDateShape.Width = rightDateShape.TextFrame2.TextRange.BoundWidth + 10;
                    }


                    // Check allowed slot
                    if (task.TaskDateIsWider)
                    {
                        // When the task reports that its date text is wider than the segment, the
                        // first free slot is chosen from the default title, duration and
                        // percentage positions. Only a Left result moves the label outside the
                        // segment. Any other slot leaves it where it was.
                        var slot = TaskElementsPositionManager.GetFirstFreeSlot(
                            doc.Style.DefaultTaskSettings.IntervalTextPosition,
                            doc.Style.DefaultTaskSettings.DurationPosition,
                            doc.Style.DefaultTaskSettings.PercentageCompletedPosition, true);

                        if (slot == IntervalDatePosition.Left)
                        {
                            // Puts the label just left of the segment, the same way as the Left
                            // case, and then resizes the connector to meet it.
                            leftDateShape.Left = taskShape.Left - leftDateShape.Width;
                            // adjust horizontal connector
                            AdjustHorizontalConnectorLenght_WhenLeftShapeIsChanging(slide, taskMap, task, leftDateShape);
                        }
                    }
                    break;
                case IntervalDatePosition.Above:
                case IntervalDatePosition.Below:
                    if (leftDateShape == null)
                    {
                        Logger.ErrorFormat("Cannot apply task change, unknown shape name:{0}", taskMap.LeftDateShapeName);
                        return;
                    }

                    // change date text
                    leftDateShape.TextFrame.TextRange.Text = FormatTaskDateJoin(task, PresentationDom.CurrentDocument.CultureInfo);
                    // Above and below, only the width is refitted. The label's Left is not
                    // changed, so a longer date grows to the right and can run past the segment's
                    // right edge.
                    leftDateShape.Width = leftDateShape.TextFrame2.TextRange.BoundWidth + 10;

                    // Adjust task position if required
                    var taskTitleShape = PptUtils.GetShapeByNameSafe(slide, taskMap.TitleShapeName);
                    // First a new overlap with the title is tested and corrected. Only if there is
                    // none is the second check run, for a date label that sits above or below the
                    // segment with a gap between them.
                    if (CheckDateOverlapText_onDateFormatChange(taskShape, leftDateShape, taskTitleShape, task))
                    {
                        // Correct overlap between date text and title text (between them)
                        CorrectOverlap_Between_Date_And_Title(doc, leftDateShape, taskShape, taskTitleShape, taskMap, task);
                    }
                    else
                    {
                        if (CheckExistingOverlapCorrection_onDateFormatChange(taskShape, leftDateShape, taskTitleShape, task))
                        {
                            // Correct overlap between date text and title text (between them)
                            CorrectExistingOverlap_Between_Date_And_Title(doc, leftDateShape, taskShape, taskTitleShape, taskMap, task);
                        }
                    }

                    break;
                case IntervalDatePosition.Right:
                    // The Right layout needs only the right label. Its text and width change, and
                    // its position is not changed.
                    if (rightDateShape == null)
                    {
                        Logger.ErrorFormat("Cannot apply task change, unknown shapes name:{0}", taskMap.RightDateShapeName);
                        return;
                    }

                    rightDateShape.TextFrame.TextRange.Text = FormatTaskDateJoin(task, PresentationDom.CurrentDocument.CultureInfo);
                    rightDateShape.Width = rightDateShape.TextFrame2.TextRange.BoundWidth + 10;
                    break;
                case IntervalDatePosition.StartAndEndOnEachSide:
                    // Both labels are required here. If either is missing, neither label is
                    // changed.
                    if (leftDateShape == null || rightDateShape == null)
                    {
                        Logger.ErrorFormat("Cannot apply task change, unknown shapes name:{0}{1}", taskMap.LeftDateShapeName, taskMap.RightDateShapeName);
                        return;
                    }

                    // Unlike the other cases, the start and end dates are formatted separately,
                    // using the task's own format string and separator with the current document's
                    // culture.
                    leftDateShape.TextFrame.TextRange.Text = task.UtcStartDate.OtlToString(task.DateFormat.FormatString, PresentationDom.CurrentDocument.CultureInfo, task.DateFormat.Separator);
                    rightDateShape.TextFrame.TextRange.Text = task.UtcEndDate.OtlToString(task.DateFormat.FormatString, PresentationDom.CurrentDocument.CultureInfo, task.DateFormat.Separator);
                    leftDateShape.Width = leftDateShape.TextFrame2.TextRange.BoundWidth + 10;
                    rightDateShape.Width = rightDateShape.TextFrame2.TextRange.BoundWidth + 10;
                    // Only the left label is moved against the segment. The right label keeps its
                    // Left and grows to the right.
                    leftDateShape.Left = taskShape.Left - leftDateShape.Width;

                    // adjust horizontal connector
                    AdjustHorizontalConnectorLenght_WhenLeftShapeIsChanging(slide, taskMap, task, leftDateShape);

                    break;
                case IntervalDatePosition.None:
                    // We just don't change anything
                    break;
                default:
                    // Any IntervalDatePosition value not listed above throws.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Recolours the text of whichever percentage-completed label is visible. If both are
        /// visible, the inside label wins because it is checked last. If neither is found and
        /// visible, the method returns without logging.
        /// </summary>
        public static void ApplyTaskPercentageCompletedChangeForeColor(Slide slide, OtlDocumentMap renderingMap, Guid internalId, Color foreColor)
        {
            var taskMap = renderingMap.Tasks.FirstOrDefault(i => i.TaskId == internalId);
            if (taskMap == null)
            {
                Logger.ErrorFormat("Cannot apply task change, unknown task id:{0}", internalId);
                return;
            }

            var outsideShape = PptUtils.GetShapeByNameSafe(slide, taskMap.OutsidePercentageShapeName);
            var insideShape = PptUtils.GetShapeByNameSafe(slide, taskMap.InsidePercentageShapeName);

            Shape shape = null;

            if (outsideShape != null && outsideShape.Visible == MsoTriState.msoTrue)
                shape = outsideShape;

            if (insideShape != null && insideShape.Visible == MsoTriState.msoTrue)
                shape = insideShape;

            if (shape == null)
                return;

            // The width is saved before recolouring and written back afterwards, so the label ends
            // with the width it had before the colour change.
            var originalWidth = shape.Width;
            SetShapeTextColor(slide, shape, foreColor);
            shape.Width = originalWidth;
        }

        /// <summary>
        /// Copies the percentage font settings into the document's task, then applies them to the
        /// visible percentage label on the given slide, keeping that label's width.
        /// </summary>
        public static void ApplyTaskPercentageCompletedFontChange(Slide slide, OtlDocument doc, LanlaRo.Task task)
        {
            var taskMap = doc.RenderingMap.Tasks.FirstOrDefault(i => i.TaskId == task.InternalId);
            if (taskMap == null)
            {
                Logger.ErrorFormat("Cannot apply task change, unknown task id:{0}", task.InternalId);
                return;
            }

            // the task pane's task is a copy: its percentage font goes into the document's task
            var font = task.CustomSettings.PercentageCompletedFontSettings;
            // Name, bold, italic and underline are copied through UpdateTask. The back colour is
            // not copied here; it is handled by ApplyTaskPercentageCompletedChangeBackColor.
            doc.UpdateTask(task.InternalId, i =>
            {
                i.CustomSettings.PercentageCompletedFontSettings.FontName = font.FontName;
                i.CustomSettings.PercentageCompletedFontSettings.IsBold = font.IsBold;
                i.CustomSettings.PercentageCompletedFontSettings.IsItalic = font.IsItalic;
                i.CustomSettings.PercentageCompletedFontSettings.IsUnderlined = font.IsUnderlined;
            });

            var outsideShape = PptUtils.GetShapeByNameSafe(slide, taskMap.OutsidePercentageShapeName);
            var insideShape = PptUtils.GetShapeByNameSafe(slide, taskMap.InsidePercentageShapeName);

            Shape shape = null;

            // The label is chosen the same way as in ApplyTaskPercentageCompletedChangeForeColor:
            // visible inside over visible outside, and nothing if neither is visible.
            if (outsideShape != null && outsideShape.Visible == MsoTriState.msoTrue)
                shape = outsideShape;

            if (insideShape != null && insideShape.Visible == MsoTriState.msoTrue)
                shape = insideShape;

            if (shape == null)
                return;

            var originalWidth = shape.Width;
            // The theme body font comes from the slide's own presentation, not from a presentation
            // passed in by the caller.
            var themeFontName = PptThemeUtils.GetThemeFonts(PptUtils.GetParentPresentation(slide)).BodyFont;
            SetShapeFont(shape, task.CustomSettings.PercentageCompletedFontSettings, themeFontName);
            shape.Width = originalWidth;
        }

        /// <summary>
        /// Sets the background of the inside percentage label and recomputes its width. The segment
        /// must exist for any position. Positions other than Inside make no change after that
        /// check.
        /// </summary>
        public static void ApplyTaskPercentageCompletedChangeBackColor(Slide slide, OtlDocumentMap renderingMap, LanlaRo.Task task)
        {
            var position = task.CustomSettings.PercentageCompletedPosition;
            var taskMap = renderingMap.Tasks.FirstOrDefault(i => i.TaskId == task.InternalId);
            if (taskMap == null)
            {
                Logger.ErrorFormat("Cannot apply task change, unknown task id:{0}", task.InternalId);
                return;
            }

            var taskShape = PptUtils.GetShapeByNameSafe(slide, taskMap.SegmentShapeName);
            if (taskShape == null)
            {
                Logger.ErrorFormat("Cannot apply task change, unknown shape name:{0}", taskMap.SegmentShapeName);
                return;
            }

            Shape shape = null;

            if (position == TaskPercentageCompletedPosition.Inside)
            {
                shape = PptUtils.GetShapeByNameSafe(slide, taskMap.InsidePercentageShapeName);
                if (shape == null)
                {
                    Logger.ErrorFormat("Cannot apply task change, unknown shape name:{0}", taskMap.InsidePercentageShapeName);
                    return;
                }

                // A missing BackColor falls back to black.
                SetShapeBackColor(slide, shape, task.CustomSettings.PercentageCompletedFontSettings.BackColor ?? Color.Black, 0.65F);
                var shapeWidth = shape.TextFrame2.TextRange.BoundWidth;
                // The width comes from CalculateInsidePercentageShapeWidth, which gets the label's
                // measured text width and the segment width. It is read after the back colour is
                // set.
                shape.Width = CalculateInsidePercentageShapeWidth(slide, task, shapeWidth, taskShape.Width);
            }
        }

        /// <summary>
        /// Stretches the horizontal connector from its own Left to the left edge of the given
        /// label. For example, a connector at Left 20 and a label at Left 130 gives a width of 110.
        /// The connector is shown only if that width reaches
        /// CommonConstants.F_INTERVAL_MINIMUM_HORIZONTAL_CONNECTOR_WIDTH and hidden otherwise. If
        /// the task's connector setting is off or the shape is missing, nothing changes.
        /// </summary>
        static void AdjustHorizontalConnectorLenght_WhenLeftShapeIsChanging(Slide slide, TaskMap taskMap, LanlaRo.Task task, Shape leftShape)
        {
            var connector = PptUtils.GetShapeByNameSafe(slide, taskMap.HorizontalConnectorShapeName);
            if (task.CustomSettings.HorizontalConnectorSettings.IsVisible && connector != null)
            {
                connector.Width = leftShape.Left - connector.Left;
            
                // Visibility is decided from the Width read back from the shape after it was set,
                // not from the value that was computed.
                if (connector.Width >= CommonConstants.F_INTERVAL_MINIMUM_HORIZONTAL_CONNECTOR_WIDTH)
                    connector.Visible = MsoTriState.msoTrue;
                else
                    connector.Visible = MsoTriState.msoFalse;
            }
        }

        /// <summary>
        /// Returns true when the title sits inside the segment and the date label does not reach
        /// past the segment's right edge. The label must also be strictly clear of the segment:
        /// above its top when the task's date position is Above, or below its bottom when it is
        /// Below. Any other position returns false.
        /// </summary>
        static bool CheckExistingOverlapCorrection_onDateFormatChange(Shape taskShape, Shape leftDateShape, Shape titleShape, LanlaRo.Task task)
        {
            if (task.TaskTitlePosition != IntervalTextPosition.Inside) 
                return false;
    
            // If the date reaches past the segment's right edge, the case belongs to
            // CheckDateOverlapText_onDateFormatChange, which the caller tests first.
            if (PptUtils.Right(leftDateShape) > PptUtils.Right(taskShape)) 
                return false;

            if ((task.TaskDatePosition == IntervalDatePosition.Above)
                && (PptUtils.Bottom(leftDateShape) < taskShape.Top))
            {
                // Correct
                return true;
            }
            else if ((task.TaskDatePosition == IntervalDatePosition.Below)
                && (leftDateShape.Top > PptUtils.Bottom(taskShape)))
            {
                // Correct
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true only when the title is inside the segment and the date label runs past both
        /// the segment's right edge and the title's left edge, without lying clear of the title
        /// vertically. For example, a date ending at 260 over a segment ending at 240 and a title
        /// starting at 210 passes both horizontal tests.
        /// </summary>
        static bool CheckDateOverlapText_onDateFormatChange(Shape taskShape, Shape leftDateShape, Shape titleShape, LanlaRo.Task task)
        {
            if (task.TaskTitlePosition != IntervalTextPosition.Inside) 
                return false;
    
            // If the dates are inside of the segment, there are no overlap at all
            if (PptUtils.Right(leftDateShape) <= PptUtils.Right(taskShape)) 
                return false;
    
            // Horizontal overlap
            if (PptUtils.Right(leftDateShape) <= titleShape.Left) 
                return false;

            // The vertical test uses the task's own TaskDatePosition. For any value other than
            // Above or Below, the else branch returns true once the horizontal tests have passed.
            if ((task.TaskDatePosition == IntervalDatePosition.Above)
                && (PptUtils.Bottom(leftDateShape) <= titleShape.Top))
            {
                //ok, no overlap            
            }
            else if ((task.TaskDatePosition == IntervalDatePosition.Below)
                && (leftDateShape.Top >= PptUtils.Bottom(titleShape)))
            {
                //ok, no overlap             
            }
            else
            {
                // there is overlap - fix it
                return true;
            }

            return false;
        }

        /// <summary>
        /// Removes an overlap between the date label and the title by moving shapes vertically.
        /// Which shapes move, and in which direction, depends on whether tasks are drawn above the
        /// timeband and whether the date is above or below. Moving the task moves the segment,
        /// title, duration and both percentage labels, plus the vertical connectors, by the same
        /// delta. A nonzero delta is then passed to the rows after this task.
        /// </summary>
        static void CorrectOverlap_Between_Date_And_Title(
            OtlDocument doc, 
            Shape leftDateShape,
            Shape taskShape, 
            Shape titleShape, 
            TaskMap taskMap, 
            LanlaRo.Task task)
        {
            var slide = PptUtils.GetActiveSlideSafe();

            var delta = 0.0F;
            if (doc.Style.DefaultTaskSettings.TasksAboveTimeband)
            {
                if (task.TaskDatePosition == IntervalDatePosition.Below)
                {
                    // The overlap is the title's bottom minus the date's top, and it is negated to
                    // move the task up. For example, a title bottom at 210 and a date top at 200
                    // give a delta of -10. The task moves up 10 and the date label stays put.
                    delta = PptUtils.Bottom(titleShape) - leftDateShape.Top;
                    delta = -delta;
                    titleShape.Top += delta;
                    taskShape.Top += delta;

                    var duration = PptUtils.GetShapeByNameSafe(slide, taskMap.DurationTextShapeName);
                    if (duration != null)
                    {
                        duration.Top += delta;
                    }

                    var outsidePercentCompleted = PptUtils.GetShapeByNameSafe(slide, taskMap.OutsidePercentageShapeName);
                    if (outsidePercentCompleted != null)
                    {
                        outsidePercentCompleted.Top += delta;
                    }

                    var insidePercentCompleted = PptUtils.GetShapeByNameSafe(slide, taskMap.InsidePercentageShapeName);
                    if (insidePercentCompleted != null)
                    {
                        insidePercentCompleted.Top += delta;
                    }

                    Translate_TaskVerticalConnectors(taskMap, delta);
                }
                else
                {
                    // With the date above, only the date label moves, up by the overlap between
                    // its bottom and the title's top. The delta is still kept for the row shift
                    // below.
                    delta = PptUtils.Bottom(leftDateShape)  - titleShape.Top;
                    delta = -delta;
                    leftDateShape.Top += delta;
                }
            }
            else
            {
                if (task.TaskDatePosition == IntervalDatePosition.Above)
                {
                    // Below the timeband with the date above, the delta is positive. The task is
                    // pushed down until the title's top meets the date's bottom.
                    delta = PptUtils.Bottom(leftDateShape) - titleShape.Top;
                    titleShape.Top += delta;
                    taskShape.Top += delta;

                    var duration = PptUtils.GetShapeByNameSafe(slide, taskMap.DurationTextShapeName);
                    if (duration != null)
                    {
                        duration.Top += delta;
                    }

                    var outsidePercentCompleted = PptUtils.GetShapeByNameSafe(slide, taskMap.OutsidePercentageShapeName);
                    if (outsidePercentCompleted != null)
                    {
                        outsidePercentCompleted.Top += delta;
                    }

                    var insidePercentCompleted = PptUtils.GetShapeByNameSafe(slide, taskMap.InsidePercentageShapeName);
                    if (insidePercentCompleted != null)
                    {
                        insidePercentCompleted.Top += delta;
                    }

                    // Connectors
                    Translate_TaskVerticalConnectors(taskMap, delta);
                }
                else
                {
                    // With the date below, only the date label moves, down until its top meets the
                    // title's bottom.
                    delta = PptUtils.Bottom(titleShape) - leftDateShape.Top;
                    leftDateShape.Top += delta;
                }
            }

            // Rows are counted in the order they are stacked. Visible tasks are ordered by Index,
            // descending above the timeband and ascending otherwise. The delta and the position
            // after this task's row go to TranslateTasksPosition_WithDeltaValue. If IndexOf finds
            // no match it returns -1, so 0 is passed.
            if (delta != 0)
            {
                // Shift tasks positions as needed
                int rowIndex = 0;
                if(doc.Style.DefaultTaskSettings.TasksAboveTimeband)
                    rowIndex = doc.VisibleTasks.OrderByDescending(i => i.Index).ToList().IndexOf(task);
                else
                    rowIndex = doc.VisibleTasks.OrderBy(i => i.Index).ToList().IndexOf(task);

                TranslateTasksPosition_WithDeltaValue(delta, rowIndex + 1);
            }
        }

        /// <summary>
        /// Adjusts spacing when the date label already sits clear of the segment above or below it.
        /// The delta is chosen from the current gap and the label height, the task's shapes and
        /// connectors move by it where the branch says so, and a nonzero delta is passed on to the
        /// rows after this task.
        /// </summary>
        static void CorrectExistingOverlap_Between_Date_And_Title(
            OtlDocument doc,
            Shape leftDateShape,
            Shape taskShape,
            Shape titleShape,
            TaskMap taskMap,
            LanlaRo.Task task)
        {
            var slide = PptUtils.GetActiveSlideSafe();

            var delta = 0.0F;
            if (doc.Style.DefaultTaskSettings.TasksAboveTimeband)
            {
                if (task.TaskDatePosition == IntervalDatePosition.Below)
                {
                    // If there is a proper distance then the finally distance must be the Heigh of leftDateShape
                    if (leftDateShape.Top - PptUtils.Bottom(taskShape) >= leftDateShape.Height)
                    {
                        delta = leftDateShape.Height;
                    }
                    else
                    {
                        // just translete the difference
                        delta = leftDateShape.Top - PptUtils.Bottom(taskShape);
                    }

                    titleShape.Top += delta;
                    taskShape.Top += delta;

                    var duration = PptUtils.GetShapeByNameSafe(slide, taskMap.DurationTextShapeName);
                    if (duration != null)
                    {
                        duration.Top += delta;
                    }

                    var outsidePercentCompleted = PptUtils.GetShapeByNameSafe(slide, taskMap.OutsidePercentageShapeName);
                    if (outsidePercentCompleted != null)
                    {
                        outsidePercentCompleted.Top += delta;
                    }

                    var insidePercentCompleted = PptUtils.GetShapeByNameSafe(slide, taskMap.InsidePercentageShapeName);
                    if (insidePercentCompleted != null)
                    {
                        insidePercentCompleted.Top += delta;
                    }

                    Translate_TaskVerticalConnectors(taskMap, delta);
                }
                else
                {
                    // store before move
                    var leftDateShapeTopBeforeMoving = leftDateShape.Top;

                    // The date is placed directly on top of the segment. The delta is how far it
                    // moved, or the distance from its old top to the title's top if the title is
                    // higher. No task shape moves in this branch; the delta is only used for the
                    // row shift.
                    leftDateShape.Top = taskShape.Top - leftDateShape.Height;

                    if (leftDateShape.Top < titleShape.Top)
                    {
                        delta = leftDateShape.Top - leftDateShapeTopBeforeMoving;
                    }
                    else
                    {
                        delta = titleShape.Top - leftDateShapeTopBeforeMoving;
                    }
                }
            }
            else
            {
                if (task.TaskDatePosition == IntervalDatePosition.Above)
                {
                    // Same gap-or-height rule as above, but measured from the date's bottom to the
                    // segment's top. The result is then negated, so the task moves up.
                    if (taskShape.Top - PptUtils.Bottom(leftDateShape) >= leftDateShape.Height)
                    {
                        delta = leftDateShape.Height;
                    }
                    else
                    {
                        // just translete the difference
                        delta = taskShape.Top - PptUtils.Bottom(leftDateShape);
                    }

                    delta = -delta;
                    titleShape.Top += delta;
                    taskShape.Top += delta;
                    // After the task moves, the date is set to sit directly on the segment's new
                    // top rather than moved by the delta.
                    leftDateShape.Top = taskShape.Top - leftDateShape.Height; ;

                    var duration = PptUtils.GetShapeByNameSafe(slide, taskMap.DurationTextShapeName);
                    if (duration != null)
                    {
                        duration.Top += delta;
                    }

                    var outsidePercentCompleted = PptUtils.GetShapeByNameSafe(slide, taskMap.OutsidePercentageShapeName);
                    if (outsidePercentCompleted != null)
                    {
                        outsidePercentCompleted.Top += delta;
                    }

                    var insidePercentCompleted = PptUtils.GetShapeByNameSafe(slide, taskMap.InsidePercentageShapeName);
                    if (insidePercentCompleted != null)
                    {
                        insidePercentCompleted.Top += delta;
                    }

                    Translate_TaskVerticalConnectors(taskMap, delta);
                }
                else
                {
                    // store before move
                    var leftDateShapeBottomBeforeMoving = PptUtils.Bottom(leftDateShape);

                    // The date label is placed directly under the segment. The old bottom is
                    // compared with the title's bottom if that is lower, otherwise with the
                    // label's new bottom. For example, an old bottom of 300, a segment bottom of
                    // 240 and a height of 20 give a new bottom of 260. With a title bottom of 250,
                    // the delta is -(300-260), or -40.
                    leftDateShape.Top = PptUtils.Bottom(taskShape);

                    if (PptUtils.Bottom(titleShape) > PptUtils.Bottom(leftDateShape))
                    {
                        delta = leftDateShapeBottomBeforeMoving - PptUtils.Bottom(titleShape);
                    }
                    else
                    {
                        // just translete the difference
                        delta = leftDateShapeBottomBeforeMoving - PptUtils.Bottom(leftDateShape);
                    }

                    delta = -delta;
                }
            }

            // Same row shift as in CorrectOverlap_Between_Date_And_Title, using the delta computed
            // in whichever branch ran above.
            if (delta != 0)
            {
                // Shift tasks positions as needed
                int rowIndex = 0;
                if (doc.Style.DefaultTaskSettings.TasksAboveTimeband)
                    rowIndex = doc.VisibleTasks.OrderByDescending(i => i.Index).ToList().IndexOf(task);
                else
                    rowIndex = doc.VisibleTasks.OrderBy(i => i.Index).ToList().IndexOf(task);

                TranslateTasksPosition_WithDeltaValue(delta, rowIndex + 1);
            }
        }

        /// <summary>
        /// Fills the task's segment with the given colour on the given slide, using the given
        /// rendering map rather than the current document's.
        /// </summary>
        public static void ApplyTaskShapeColorChange(Slide slide, OtlDocumentMap renderingMap, Guid taskId, Color shapeColor)
        {
            var taskMap = renderingMap.Tasks.FirstOrDefault(i => i.TaskId == taskId);
            if (taskMap == null)
            {
                Logger.ErrorFormat("Cannot apply task change, unknown task id:{0}", taskId);
                return;
            }

            var shape = PptUtils.GetShapeByNameSafe(slide, taskMap.SegmentShapeName);
            if (shape == null)
            {
                Logger.ErrorFormat("Cannot apply task change, unknown shape name:{0}", taskMap.SegmentShapeName);
                return;
            }

            SetShapeColor(slide, shape, shapeColor, true);
        }

        /// <summary>
        /// Refreshes the segment's fill from the colour stored on the current document's task. The
        /// shape is found by name through the PptUtils overload that takes no slide, while the
        /// colour call uses the active slide.
        /// </summary>
        public static void ApplyTaskShapeColorChange(Guid taskId)
        {
            var taskMap = PresentationDom.CurrentDocument.RenderingMap.Tasks.FirstOrDefault(i => i.TaskId == taskId);
            if (taskMap == null)
            {
                Logger.ErrorFormat("Cannot apply task change, unknown task id:{0}", taskId);
                return;
            }

            var shape = PptUtils.GetShapeByNameSafe(taskMap.SegmentShapeName);
            if (shape == null)
            {
                Logger.ErrorFormat("Cannot apply task change, unknown shape name:{0}", taskMap.SegmentShapeName);
                return;
            }

            // The colour is read from the document's task, so the segment shows the stored colour
            // rather than a value passed in by the caller.
            var task = PresentationDom.CurrentDocument.GetTaskById(taskId);
            var slide = PptUtils.GetActiveSlideSafe();
            SetShapeColor(slide, shape, task.Color, true);
        }

        /// <summary>
        /// Sets the line colour of the task's left and right vertical connectors. A missing left
        /// connector returns without logging and leaves the right one unchanged; a missing right
        /// connector also returns without logging.
        /// </summary>
        public static void ApplyTaskVerticalConnectorColorChange(Slide slide, OtlDocumentMap renderingMap, Guid taskId, Color varticalConnectorColor)
        {
            var taskMap = renderingMap.Tasks.FirstOrDefault(i => i.TaskId == taskId);
            if (taskMap == null)
            {
                Logger.ErrorFormat("Cannot apply task change, unknown task id:{0}", taskId);
                return;
            }

            var leftConnector = PptUtils.GetShapeByNameSafe(slide, taskMap.VerticalLeftConnectorShapeName);
            if (leftConnector == null)
            {
                return;
            }

            SetShapeLineColor(slide, leftConnector, varticalConnectorColor, true);

            var rightConnector = PptUtils.GetShapeByNameSafe(slide, taskMap.VerticalRightConnectorShapeName);
            if (rightConnector == null)
            {
                return;
            }

            SetShapeLineColor(slide, rightConnector, varticalConnectorColor, true);
        }
    }
}
