/*
 * Lays out the PowerPoint shapes of a timeline's tasks and milestones. For each task it keeps the
 * bar and its labels inside a rendering-area limit and stops wide labels from colliding with side
 * labels. It also tests whether centred labels fit inside a bar, places milestone markers, titles
 * and dates, and hides connectors that would draw on top of each other. Shapes are found by the
 * names held in the rendering-map objects, and the milestone methods write the resulting positions
 * and shape names back to the milestone and its map. Label placement follows the document-wide
 * DefaultTaskSettings, so every task uses the same arrangement.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.PowerPoint;

using Microsoft.Office.Core;
using System.Windows;
using System.Windows.Forms;
using DataObjects.Model;
using LanlaRo;

namespace MelneRia
{
    public partial class RendererV2
    {
        /// <summary>
        /// Top position of shape considering when is above/below top limit render area
        /// </summary>
        private static void CorrectElementsTopPosition(Slide slide, OtlDocument doc, LanlaRo.Mapping.TaskMap map, Task task, float taskLimitPosition, ref float intervalTopPosition)
        {
            // Every label position below comes from the document-wide DefaultTaskSettings rather
            // than per-task settings, and tasksAboveTimeband decides whether taskLimitPosition
            // acts as a top edge or a bottom edge.
            bool tasksAboveTimeband = doc.Style.DefaultTaskSettings.TasksAboveTimeband;

            Shape shapeTask = PptUtils.GetShapeByNameSafe(slide, map.SegmentShapeName);
            Shape shapeTaskTitle = PptUtils.GetShapeByNameSafe(slide, map.TitleShapeName);
            Shape shapeLeftDate = PptUtils.GetShapeByNameSafe(slide, map.LeftDateShapeName);
            Shape shapeRightDate = PptUtils.GetShapeByNameSafe(slide, map.RightDateShapeName);
            Shape shapeDuration = PptUtils.GetShapeByNameSafe(slide, map.DurationTextShapeName);
            Shape shapePercentageCompleted = PptUtils.GetShapeByNameSafe(slide, map.OutsidePercentageShapeName);
            Shape shapePercentageCompletedInside = PptUtils.GetShapeByNameSafe(slide, map.InsidePercentageShapeName);

            IntervalTextPosition taskTitlePos = doc.Style.DefaultTaskSettings.IntervalTextPosition;
            IntervalDatePosition taskDatePos = doc.Style.DefaultTaskSettings.IntervalDatePosition;
            TaskDurationPosition taskDurationPos = doc.Style.DefaultTaskSettings.DurationPosition;
            TaskPercentageCompletedPosition percentageCompletedPos = doc.Style.DefaultTaskSettings.PercentageCompletedPosition;

            // Picks the first label configured Above, in the order title, left date, percentage,
            // duration. For example, with the title Inside and the date Above, topShape is the
            // left date shape.
            Shape topShape = taskTitlePos == IntervalTextPosition.Above ? shapeTaskTitle :
                             taskDatePos == IntervalDatePosition.Above ? shapeLeftDate :
                             percentageCompletedPos == TaskPercentageCompletedPosition.Above ? shapePercentageCompleted :
                             taskDurationPos == TaskDurationPosition.Above ? shapeDuration :
                             null;

            // Picks the label that sits under the bar, using the same priority order as topShape.
            Shape bottomShape = taskTitlePos == IntervalTextPosition.Below ? shapeTaskTitle :
                                taskDatePos == IntervalDatePosition.Below ? shapeLeftDate :
                                percentageCompletedPos == TaskPercentageCompletedPosition.Below ? shapePercentageCompleted :
                                taskDurationPos == TaskDurationPosition.Below ? shapeDuration :
                                  null;

            // Picks the label that sits level with the bar: title Inside or LeftOfTask, left date
            // Inside or Middle, percentage Inside, or duration Middle.
            Shape taskInteriorShape = (taskTitlePos == IntervalTextPosition.Inside
                                        || taskTitlePos == IntervalTextPosition.LeftOfTask ? shapeTaskTitle :
                                       taskDatePos == IntervalDatePosition.Inside
                                        || taskDatePos == IntervalDatePosition.Middle ? shapeLeftDate :
                                       percentageCompletedPos == TaskPercentageCompletedPosition.Inside ? shapePercentageCompleted :
                                       taskDurationPos == TaskDurationPosition.Middle ? shapeDuration : null);

            // Picks the label to the right of the bar. A Middle date supplies the right date shape
            // here and the left date shape as the interior label.
            var rightShape = taskTitlePos == IntervalTextPosition.RightOfTask ? shapeTaskTitle :
              taskDatePos == IntervalDatePosition.MiddleRight || taskDatePos == IntervalDatePosition.Middle ? shapeRightDate :
              percentageCompletedPos == TaskPercentageCompletedPosition.Right ? shapePercentageCompleted :
              taskDurationPos == TaskDurationPosition.Right ? shapeDuration : null;

            // Picks the label centred on the bar (TextCenter or MiddleJoin). This shape is only
            // shifted by the bar's net vertical move at the end.
            Shape leftShape = taskTitlePos == IntervalTextPosition.TextCenter ? shapeTaskTitle :
                             taskDatePos == IntervalDatePosition.MiddleJoin ? shapeLeftDate :
                             percentageCompletedPos == TaskPercentageCompletedPosition.TextCenter ? shapePercentageCompletedInside :
                             taskDurationPos == TaskDurationPosition.TextCenter ? shapeDuration : null;

            // Each tallest-element check below needs a label that is level with or to the right of
            // the bar. Without one, the method changes nothing, even if the segment itself crosses
            // the limit.
            if (taskInteriorShape == null && rightShape == null) return;

            // The original top is kept so that the label centred on the bar can later be moved by
            // exactly the distance the bar moved.
            float taskTopPosition = shapeTask.Top;
            float taskHeight = shapeTask.Height;

            // Searches for the tallest shape in the bar's row, starting with the segment. A
            // candidate replaces the current one only when strictly taller. For example, with a
            // bar 10 high, an inside title 18 and a middle date 14, the title wins.
            var highestShape= shapeTask;
            var highestElement = TaskElementTypeExtended.Segment;

            switch (taskTitlePos)
            {
                case IntervalTextPosition.Inside:
                case IntervalTextPosition.LeftOfTask:
                case IntervalTextPosition.RightOfTask:
                    if (shapeTaskTitle.Height > taskHeight)
                    {
                        highestElement = TaskElementTypeExtended.Title;
                        highestShape = shapeTaskTitle;
                        taskHeight = shapeTaskTitle.Height;
                    }
                    break;
            }

            if (taskDatePos == IntervalDatePosition.Inside || taskDatePos == IntervalDatePosition.Middle)
            {
                if (shapeLeftDate.Height > taskHeight)
                {
                    highestElement = TaskElementTypeExtended.LeftDate;
                    highestShape = shapeLeftDate;
                    taskHeight = shapeLeftDate.Height;
                }
            }

            if (taskDatePos == IntervalDatePosition.MiddleRight)
            {
                if (shapeRightDate.Height > taskHeight)
                {
                    highestElement = TaskElementTypeExtended.RightDate;
                    highestShape = shapeRightDate;
                    taskHeight = shapeRightDate.Height;
                }
            }

            if (taskDurationPos == TaskDurationPosition.Middle || taskDurationPos == TaskDurationPosition.Right)
            {
                if (shapeDuration.Height > taskHeight)
                {
                    highestElement = TaskElementTypeExtended.Duration;
                    highestShape = shapeDuration;
                    taskHeight = shapeDuration.Height;
                }
            }

            if (percentageCompletedPos == TaskPercentageCompletedPosition.Inside
               || percentageCompletedPos == TaskPercentageCompletedPosition.Right)
            {
                if (shapePercentageCompleted != null && shapePercentageCompleted.Height > taskHeight)
                {
                    highestElement = TaskElementTypeExtended.Percentage;
                    highestShape = shapePercentageCompleted;
                    taskHeight = shapePercentageCompleted.Height;
                }
            }

            bool phaseBetweenTwoMilestones = false;

            // Below the timeband the limit is a top edge, so the row's tallest shape must not
            // start above it.
            if (!tasksAboveTimeband)
            {
                // Task below timeband, and task is out of top limit render area
                if (highestShape.Top < taskLimitPosition)
                {
                    // Example: limit 100, tallest title at top 90 with height 20, bar height 10.
                    // The title moves to 100 and the bar to 100 + (20 - 10) / 2 = 105, centred on
                    // the title.
                    highestShape.Top = taskLimitPosition;
                    intervalTopPosition = taskLimitPosition + (highestShape.Height - shapeTask.Height) / 2;
                    shapeTask.Top = intervalTopPosition;

                    // Re-centres the other row labels on the moved bar. The tallest element is
                    // skipped because it has already been placed at the limit.
                    CorrectElementsTopPosition_AdjustMiddle(highestElement, shapeTask, shapeTaskTitle, shapeLeftDate, shapeRightDate,
                      shapeDuration, taskTitlePos,
                      taskDatePos, taskDurationPos, shapePercentageCompleted, percentageCompletedPos);

                    phaseBetweenTwoMilestones = true;                    
                }

                // Verify overlapping above timeband phase task with right task or below timeband phase task with right task
                bool shapesOverlappingLeft = CanOverlappAboveBelowElement(tasksAboveTimeband ? bottomShape : topShape,
                                                                          shapeTask, rightShape, tasksAboveTimeband);
                // A true result guarantees that topShape and rightShape both exist. It means the
                // label above is wider than the bar and the right label rises above the bar into
                // that label's space.
                if (shapesOverlappingLeft)
                {
                    // Drops the right label just under the above label and re-centres the bar on
                    // it vertically.
                    rightShape.Top = topShape.Top + topShape.Height;
                    intervalTopPosition = rightShape.Top + (rightShape.Height - shapeTask.Height) / 2;
                    shapeTask.Top = intervalTopPosition;
                    
                    // Re-centres the interior label on the bar. Example: bar top 50, height 10,
                    // label height 16 gives 50 - (16 - 10) / 2 = 47.
                    if (taskInteriorShape != null)
                        taskInteriorShape.Top = shapeTask.Top - (taskInteriorShape.Height - shapeTask.Height) / 2;

                    phaseBetweenTwoMilestones = true;
                }

                // Runs only when the bar moved, to reattach the labels that depend on its
                // position.
                if (phaseBetweenTwoMilestones)
                {
                    // Task below timeband, adjust the below shape
                    if (bottomShape != null)
                    {
                        // Attaches the below label to the bar's bottom edge. If the label is wider
                        // than the bar and a right label exists, it goes under the right label
                        // instead, because it would extend beneath it.
                        bottomShape.Top = PptUtils.Bottom(shapeTask);

                        if (rightShape != null && bottomShape.Width > shapeTask.Width)
                            bottomShape.Top = PptUtils.Bottom(rightShape);
                    }

                    if (leftShape != null)
                    {
                        // Shifts the centred label by the bar's net movement. Example: original
                        // top 40, new top 55, so the label moves down 15.
                        leftShape.Top += (shapeTask.Top - taskTopPosition);
                    }
                }
            }
            else
            {
                // Task Above timeband, and task is out of bottom limit render area
                if (PptUtils.Bottom(highestShape) > taskLimitPosition)
                {
                    // Above the timeband the limit is a bottom edge. Example: limit 300, tallest
                    // height 20, bar height 10 gives a tallest top of 280 and a bar top of 280 + 5
                    // = 285.
                    highestShape.Top = taskLimitPosition - highestShape.Height;
                    intervalTopPosition = highestShape.Top + (highestShape.Height - shapeTask.Height) / 2;
                    shapeTask.Top = intervalTopPosition;

                    CorrectElementsTopPosition_AdjustMiddle(highestElement, shapeTask, shapeTaskTitle, shapeLeftDate, shapeRightDate,
                      shapeDuration, taskTitlePos,
                      taskDatePos, taskDurationPos, shapePercentageCompleted, percentageCompletedPos);

                    phaseBetweenTwoMilestones = true;
                }

                // Verify overlapping above timeband phase task with right task or below timeband phase task with right task
                bool shapesOverlappingLeft = CanOverlappAboveBelowElement(tasksAboveTimeband ? bottomShape : topShape,
                                                                          shapeTask, rightShape, tasksAboveTimeband);
                if (shapesOverlappingLeft)
                {
                    // A true result guarantees that bottomShape exists. The right label is lifted
                    // to sit directly on top of the below label, and the bar is re-centred on it.
                    rightShape.Top = bottomShape.Top - rightShape.Height;
                    intervalTopPosition = rightShape.Top + (rightShape.Height - shapeTask.Height) / 2;
                    shapeTask.Top = intervalTopPosition;

                    if (taskInteriorShape != null)
                        taskInteriorShape.Top = shapeTask.Top - (taskInteriorShape.Height - shapeTask.Height) / 2;

                    phaseBetweenTwoMilestones = true;
                }

                if (phaseBetweenTwoMilestones)
                {
                    // Above Timeband, adjust the above shape
                    if (topShape != null)
                    {
                        // Puts the above label directly over the bar, or over the right label when
                        // the label is wider than the bar and a right label exists.
                        topShape.Top = shapeTask.Top - topShape.Height;

                        if (rightShape != null && topShape.Width > shapeTask.Width)
                            topShape.Top = rightShape.Top - topShape.Height;
                    }

                    if (leftShape != null)
                        leftShape.Top += (shapeTask.Top - taskTopPosition);
                }

            }
        }

        /// <summary>
        /// Re-centres each label that is level with the bar on the bar's current top, using top =
        /// bar.Top - (labelHeight - barHeight) / 2. Example: bar top 105, height 10, label height
        /// 14 gives 103. The caller's tallest element is left where it is.
        /// </summary>
        private static void CorrectElementsTopPosition_AdjustMiddle(TaskElementTypeExtended highestElement,
                                                         Shape taskShape,
                                                         Shape titleShape, Shape leftDateShape, Shape rightDateShape,
                                                         Shape durationShape,
                                                         IntervalTextPosition taskTitlePos,
                                                         IntervalDatePosition taskDatePos,
                                                         TaskDurationPosition taskDurationPos,
                                                         Shape percentageCompletedShape, TaskPercentageCompletedPosition percentageCompletedPos)
        {
            if (highestElement != TaskElementTypeExtended.Title)
            {
                switch (taskTitlePos)
                {
                    case IntervalTextPosition.Inside:
                    case IntervalTextPosition.LeftOfTask:
                    case IntervalTextPosition.RightOfTask:
                        titleShape.Top = taskShape.Top - (titleShape.Height - taskShape.Height) / 2;
                        break;
                }
            }

            if (highestElement != TaskElementTypeExtended.LeftDate)
            {
                if (taskDatePos == IntervalDatePosition.Inside || taskDatePos == IntervalDatePosition.Middle)
                {
                    leftDateShape.Top = taskShape.Top - (leftDateShape.Height - taskShape.Height) / 2;
                }
            }

            if (highestElement != TaskElementTypeExtended.RightDate)
            {
                // A Middle date positions both the left and the right date shapes, so both are
                // re-centred.
                if (taskDatePos == IntervalDatePosition.MiddleRight || taskDatePos == IntervalDatePosition.Middle)
                {
                    rightDateShape.Top = taskShape.Top - (rightDateShape.Height - taskShape.Height) / 2;
                }
            }

            if (highestElement != TaskElementTypeExtended.Duration)
            {
                if (taskDurationPos == TaskDurationPosition.Middle || taskDurationPos == TaskDurationPosition.Right)
                {
                    durationShape.Top = taskShape.Top - (durationShape.Height - taskShape.Height) / 2;
                }
            }

            if (highestElement != TaskElementTypeExtended.Percentage)
            {
                if (percentageCompletedPos == TaskPercentageCompletedPosition.Inside || percentageCompletedPos == TaskPercentageCompletedPosition.Right)
                {
                    percentageCompletedShape.Top = taskShape.Top - (percentageCompletedShape.Height - taskShape.Height) / 2;
                }
            }            
        }

        /// <summary>
        /// Returns true only when both shapes exist and the above/below label is wider than the
        /// bar. The right label must also stick out on that label's side. When tasks are below the
        /// timeband, that means the right label's top is higher than the bar's top. When tasks are
        /// above it, the right label's bottom is lower than the bar's bottom.
        /// </summary>
        private static bool CanOverlappAboveBelowElement(Shape shapeAboveBelow, Shape taskShape, Shape rightShape, bool isTaskAbove)
        {
            if (rightShape == null || shapeAboveBelow == null) return false;

            var taskBellow = !isTaskAbove && (taskShape.Top > rightShape.Top);
            var taskAbove = isTaskAbove && PptUtils.Bottom(rightShape) > PptUtils.Bottom(taskShape);

            if (shapeAboveBelow.Width > taskShape.Width)
            {
                if (taskBellow || taskAbove)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Returns false for any title position other than TextCenter. Otherwise it reports whether
        /// the title, measured in the task's own title font, is wider than shapeWidth.
        /// </summary>
        private static bool PrerenderTest_TextCenter_IsWiderThenTaskShape(Slide slide, OtlDocument doc, Task task, float shapeWidth)
        {
            var titlePos = doc.Style.DefaultTaskSettings.IntervalTextPosition;
            if (titlePos != IntervalTextPosition.TextCenter) return false;

            var labelWidth = RendererUtils.MeasureText(slide, task.Title, task.CustomSettings.TitleFontSettings, null).Width;

            if (labelWidth > shapeWidth) return true;

            return false;
        }


        /// <summary>
        /// The width compared here includes the per-shape padding added by
        /// GetMinTaskPercentageTextWidth, not just the text width.
        /// </summary>
        private static bool PrerenderTest_PercentageCenter_IsWiderThenTaskShape(Slide slide, OtlDocument doc, Task task, float shapeWidth)
        {
            var labelPosition = doc.Style.DefaultTaskSettings.PercentageCompletedPosition;
            if (labelPosition != TaskPercentageCompletedPosition.TextCenter) return false;

            var labelWidth = GetMinTaskPercentageTextWidth(slide, task);

            if (labelWidth > shapeWidth) return true;

            return false;
        }

        /// <summary>
        /// Measures the formatted percentage text and adds padding for the bar outline. Chevrons
        /// add 15, Bar adds 10, and Arrow, Pentagon, Rectangle and Wave add 5. For example, text 30
        /// wide on a chevron needs 45.
        /// </summary>
        private static float GetMinTaskPercentageTextWidth(Slide slide, Task task)
        {
            var formattedText = FormatTaskPercentageCompleted(task);
            var workingWidth = RendererUtils.MeasureText(slide, formattedText, task.CustomSettings.PercentageCompletedFontSettings, null).Width;

            switch (task.Shape)
            {
                case TaskShape.ChevronLeft:
                case TaskShape.ChevronRight:
                    workingWidth += 15;
                    break;
                case TaskShape.Bar:
                    workingWidth += 10;
                    break;
                case TaskShape.Arrow:
                case TaskShape.Pentagon:
                case TaskShape.Rectangle:
                case TaskShape.Wave:
                    workingWidth += 5;
                    break;
                default:
                    break;
            }
            return workingWidth;
        }

        /// <summary>
        /// Applies only to the TextCenter duration position. It measures the culture-formatted
        /// duration text in the task's duration font.
        /// </summary>
        private static bool PrerenderTest_DurationCenter_IsWiderThenTaskShape(Slide slide, OtlDocument doc, Task task, float shapeWidth)
        {
            var dateJoinPosition = doc.Style.DefaultTaskSettings.DurationPosition;
            if (dateJoinPosition != TaskDurationPosition.TextCenter) return false;

            var text = task.GetDurationDisplay(doc.CultureInfoName);
            var labelWidth = RendererUtils.MeasureText(slide, text, task.CustomSettings.DurationFontSettings, null).Width;

            if (labelWidth > shapeWidth) return true;

            return false;
        }

        /// <summary>
        /// Applies only to the MiddleJoin date position. The joined date text is measured in the
        /// end-date font.
        /// </summary>
        private static bool PrerenderTest_DateCenter_IsWiderThenTaskShape(Slide slide, OtlDocument doc, Task task, float shapeWidth)
        {
            var dateJoinPosition = doc.Style.DefaultTaskSettings.IntervalDatePosition;
            if (dateJoinPosition != IntervalDatePosition.MiddleJoin) return false;

            var text = FormatTaskDateJoin(task, doc.CultureInfo);
            var labelWidth = RendererUtils.MeasureText(slide, text, task.CustomSettings.EndDateFontSettings, null).Width;

            if (labelWidth > shapeWidth) return true;

            return false;
        }          

        /// <summary>
        /// Creates the flag marker and its pole at xPos and records the marker name in the map. The
        /// title and date shapes already exist and are found by their map names. They are placed to
        /// the right of the marker as one block, vertically centred on it.
        /// </summary>
        public static void CreateFlagMilestoneShapes(Milestone milestone, float xPos, LanlaRo.Mapping.MilestoneMap map)
        {
            Shape marker = CreateMilestoneFlagMarker(milestone, xPos);
            map.MarkerShapeName = marker.Name;

            CreateMilestoneFlagPole(milestone, xPos);

            Shape title = PptUtils.GetShapeByNameSafe(map.TitleShapeName);
            Shape date = PptUtils.GetShapeByNameSafe(map.DateShapeName);
            float totalsHeight = title.Height + (milestone.ShowDate ? date.Height : 0f);
            // Example: marker middle 200, title height 20, shown date height 12. The total is 32,
            // so the title top is 184 and the date follows at 204.
            float titleTop = PptUtils.MiddleY(marker) - totalsHeight / 2;

            title.Top = titleTop;
            title.Left = PptUtils.Right(marker);
            title.TextFrame2.TextRange.ParagraphFormat.Alignment = MsoParagraphAlignment.msoAlignLeft;
            title.TextFrame2.VerticalAnchor = MsoVerticalAnchor.msoAnchorTop;
            title.TextFrame2.HorizontalAnchor = MsoHorizontalAnchor.msoAnchorNone;

            if (date != null)
            {
                date.Top = PptUtils.Bottom(title);
                date.Left = title.Left;
                date.TextFrame2.TextRange.ParagraphFormat.Alignment = MsoParagraphAlignment.msoAlignLeft;
            }

            // Stores the final title and marker tops on the milestone so later passes can read
            // them.
            milestone.TitleTop = title.Top;
            milestone.ShapeTop = marker.Top;            
        }

        /// <summary>
        /// Creates a non-flag marker, at left for CenterTimebar and at xPos otherwise, then stacks
        /// title and date around it. A custom title top gets a vertical connector, which is created
        /// or repositioned.
        /// </summary>
        public static void CreateNonFlagMilestoneShapes(Slide slide, MilestoneStyle oldShapeType, float left, float xPos, Milestone milestone, LanlaRo.Mapping.MilestoneMap map, Shape cnx, bool with3DEffect)
        {
            float markerX = oldShapeType == MilestoneStyle.CenterTimebar ? left : xPos;
            Shape marker = CreateMilestoneMarker(milestone,markerX);
            map.MarkerShapeName = marker.Name;

            Shape title = PptUtils.GetShapeByNameSafe(map.TitleShapeName);
            Shape date = PptUtils.GetShapeByNameSafe(map.DateShapeName);
            if (oldShapeType == MilestoneStyle.CenterTimebar)
            {
                PptUtils.HCenter(title, marker);
                if (date != null)
                    PptUtils.HCenter(date, marker);
            }

            // A custom TitleTop takes priority. Otherwise, above the timeband: marker top 100,
            // title 20, date 12 gives 100 - 20 - 12 - 2 = 66. Below: marker bottom 120, date 12
            // gives 134, leaving room for the date between marker and title.
            float titleTop = milestone.TitleTopIsCustom ? milestone.TitleTop.Value :
                            milestone.AboveTimeband ? marker.Top - title.Height - (milestone.ShowDate ? date.Height : 0f) - 2 :
                            PptUtils.Bottom(marker) + (milestone.ShowDate ? date.Height : 0) + 2;

            title.Top = titleTop;

            title.TextFrame2.TextRange.ParagraphFormat.Alignment = MsoParagraphAlignment.msoAlignCenter;
            title.TextFrame2.VerticalAnchor = MsoVerticalAnchor.msoAnchorTop;
            title.TextFrame2.HorizontalAnchor = MsoHorizontalAnchor.msoAnchorCenter;

            if (date != null)
            {
                // Above the timeband the date sits under the title. Below, it sits 2 above the
                // title: with a title top of 134 and date height 12, the date top is 120.
                float dateTop = milestone.AboveTimeband ? PptUtils.Bottom(title) : titleTop - 2f - date.Height;                
                date.Top = dateTop;
            }

            // Only a custom title top gets a vertical connector. A new connector is created on the
            // active slide and its name is stored in the map; an existing one is resized.
            if (milestone.TitleTopIsCustom)
            {
                if (cnx == null)
                {
                    cnx = RenderMilestoneVerticalConnectorLegacy(PptUtils.GetActiveSlideSafe(), milestone, marker, title, date, with3DEffect);
                    map.ConnectorShapeName = cnx.Name;
                }
                else
                {
                    SetMilestoneVerticalConnectorPositionAndHeight(cnx, milestone, marker, title, date);
                }
            }
        }

        /// <summary>
        /// Works in two passes. The first sets each task's left and right connector visibility from
        /// its settings and collects the visible ones. The second groups visible connectors of
        /// equal line weight that start at nearly the same x position and keeps only the tallest in
        /// each group.
        /// </summary>
        public static void SetVerticalConenctorsVisibility(Slide slide, OtlDocument doc)
        {
            var connectors = new List<Shape>();

            foreach (var task in doc.VisibleTasks)
            {
                var map = doc.RenderingMap.GetTaskMapById(task.InternalId);
                var leftCnx = PptUtils.GetShapeByNameSafe(slide, map.VerticalLeftConnectorShapeName);
                var rightCnx = PptUtils.GetShapeByNameSafe(slide, map.VerticalRightConnectorShapeName);
                var taskShape = PptUtils.GetShapeByNameSafe(slide, map.SegmentShapeName);

                var newVisible = task.CustomSettings.VerticalConnectorSettings.IsVisible ?
                    MsoTriState.msoTrue : MsoTriState.msoFalse;

                leftCnx.Visible = rightCnx.Visible = newVisible;

                // Bars 4 points wide or narrower show only the left connector, because their two
                // edges are almost at the same x.
                if (taskShape.Width <= 4f)
                {
                    rightCnx.Visible = MsoTriState.msoFalse;
                }

                if (leftCnx.Visible == MsoTriState.msoTrue)
                {
                    connectors.Add(leftCnx);
                }
                if (rightCnx.Visible == MsoTriState.msoTrue)
                {
                    connectors.Add(rightCnx);
                }
            }

            //Now, removing the overlapping shapes so we avoid overlapping lines
            const int DEF_TOLERANCE_X = 3;

            var overlappingShapes = new List<Shape>();

            foreach (var conn in connectors)
            {
                // Skips a connector that an earlier group has hidden. Hidden connectors never
                // start a group or join one.
                if (conn.Visible == MsoTriState.msoFalse) continue;

                overlappingShapes.Clear();
                overlappingShapes.Add(conn);

                Shape tallestConnector = conn;

                //Select overlapping connectors with close Left positions
                foreach (Shape conn2 in connectors)
                {
                    if (conn != conn2 && conn2.Visible != MsoTriState.msoFalse && conn.Line.Weight == conn2.Line.Weight)
                    {
                        // Only connectors starting at or to the right of conn, within its right
                        // edge plus 3, join the group. Example: conn at left 100 with width 0
                        // takes conn2 at 102 but not at 104. Connectors further left are grouped
                        // when the outer loop reaches them.
                        if ((conn.Left <= conn2.Left && (PptUtils.Right(conn) + DEF_TOLERANCE_X >= conn2.Left)))
                        {
                            // On equal heights conn2 replaces the current choice, so ties go to
                            // the connector later in the list.
                            tallestConnector = tallestConnector.Height > conn2.Height ? tallestConnector : conn2;

                            overlappingShapes.Add(conn2);
                        }
                    }
                }

                if (overlappingShapes.Count > 1)
                {
                    foreach (Shape c in overlappingShapes)
                    {
                        if (c != tallestConnector)
                        {
                            c.Visible = MsoTriState.msoFalse;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds a text box 180 wide at (1, 1) and tags it with MarkAsOtlShape. Auto-size sets its
        /// height from the text, and with word wrap on, lines wrap at 180. Zero margins and no fill
        /// make the shape bounds match the text.
        /// </summary>
        public Shape CreateTextBox(string content, OtlFontSettings font, string themeFont, bool withWordWrap = true)
        {
            Shape shp = _slide.Shapes.AddTextbox(MsoTextOrientation.msoTextOrientationHorizontal,
                                                1f, 1f, 180f, 1f);

            shp.MarkAsOtlShape();

            SetShapeFont(shp, font, themeFont);
            SetShapeTextColor(shp, font.ForegroundColor);

            shp.TextFrame2.TextRange.Text = content;
            shp.TextFrame2.WordWrap = withWordWrap ? MsoTriState.msoTrue : MsoTriState.msoFalse;

            shp.TextFrame.MarginTop = 0;
            shp.TextFrame.MarginBottom = 0;
            shp.TextFrame.MarginLeft = 0;
            shp.TextFrame.MarginRight = 0;

            shp.TextFrame2.TextRange.ParagraphFormat.Bullet.Type = MsoBulletType.msoBulletNone;
            shp.Fill.Visible = MsoTriState.msoFalse;
            shp.TextFrame2.AutoSize = MsoAutoSize.msoAutoSizeShapeToFitText;

            return shp;
        }

        public Shape CreateLine(float x1, float y1, float x2, float y2)
        {
            return CreateLine(_slide, x1, y1, x2, y2);
        }

        /// <summary>
        /// Adds a plain line between the two points, without arrowheads or shadow, and tags it with
        /// MarkAsOtlShape like other created shapes.
        /// </summary>
        public static Shape CreateLine(Slide slide, float x1, float y1, float x2, float y2)
        {
            Shape line = slide.Shapes.AddLine(x1, y1, x2, y2);
            line.MarkAsOtlShape();

            line.Line.BeginArrowheadStyle = MsoArrowheadStyle.msoArrowheadNone;
            line.Line.EndArrowheadStyle = MsoArrowheadStyle.msoArrowheadNone;    

            line.Line.Visible = MsoTriState.msoTrue;
            line.Shadow.Visible = MsoTriState.msoFalse;

            return line;
        }

        /// <summary>
        /// Chooses the flag or non-flag layout by milestone.IsFlag. The two layouts stack title and
        /// date differently.
        /// </summary>
        private void FixTitleTopPosition(Milestone milestone, Shape shapeTitle, Shape shapeDate, Shape shapeConnector, Shape shape)
        {
            if (milestone.IsFlag)
                FixTitleTopPositionForMilestoneFlag(milestone, shapeTitle, shapeDate, shape);
            else
                FixTitleTopPositionForMilestoneNotFlag(milestone, shapeTitle, shapeDate, shapeConnector, shape);
        }

        private void FixTitleTopPositionForMilestoneFlag(Milestone milestone, Shape shapeTitle, Shape shapeDate, Shape shape)
        {
            //para nao ter diferencas quando existir primeiro run em italico
            shapeTitle.TextFrame.MarginTop = shapeTitle.TextFrame.MarginBottom = 0;
            if (milestone.ShowDate)
                shapeDate.TextFrame.MarginTop = shapeDate.TextFrame.MarginBottom = 0;

            // Centres the title and date as one block on the marker's middle, with a 2-point gap.
            // Example: middle 200, title 20, date 12 gives a total of 34, a title top of 183 and a
            // date top of 205.
            float totalHeight = shapeTitle.Height + (milestone.ShowDate ? (shapeDate.Height + 2f) : 0);
            float middleY = PptUtils.MiddleY(shape);
            float decale_y_title = middleY - totalHeight / 2;
            shapeTitle.Top = decale_y_title;
            milestone.TitleTop = shapeTitle.Top;

            if (shapeDate != null)
                shapeDate.Top = PptUtils.Bottom(shapeTitle) + 2f;

            milestone.ShapeTop = shape.Top;
        }

        private void FixTitleTopPositionForMilestoneNotFlag(Milestone milestone, Shape shapeTitle, Shape shapeDate, Shape shapeConnector, Shape shape)
        {
            // para nao ter diferencas quando existir primeiro run em italico
            float initTitleY = shapeTitle.Top;
            shapeTitle.TextFrame.MarginBottom = shapeTitle.TextFrame.MarginTop = 0;
            // Restores the title's top edge after the margin change, so the title starts where it
            // started whatever the resize did.
            shapeTitle.Top = initTitleY;

            // the date label position is always placed beside of milestone shape border
            if (milestone.ShowDate)
            {
                shapeDate.TextFrame.MarginTop = shapeDate.TextFrame.MarginBottom = 0;
                // Places the date 2 points beyond the marker on the timeband side: above the
                // marker's top or below its bottom. It is also centred horizontally on the marker.
                float decaleY_Date = milestone.AboveTimeband ? shape.Top - shapeDate.Height - 2f : PptUtils.Bottom(shape) + 2;
                shapeDate.Top = decaleY_Date;
                PptUtils.HCenter(shapeDate, shape);
            }

            // correct the title top position 
            if (milestone.AboveTimeband)
            {
                // The title must end at least 1 point above the date, or above the marker when
                // there is no date. It is only ever moved up here.
                float titleHightPosition = (milestone.ShowDate ? shapeDate.Top : shape.Top) - shapeTitle.Height - 1;

                if(shapeTitle.Top > titleHightPosition)
                {
                    shapeTitle.Top = titleHightPosition;
                    milestone.TitleTop = shapeTitle.Top;
                }

                // Math.Abs means an overlapping title counts as too close as well. In either case
                // the title is placed 2 points above the marker.
                if (milestone.HideDate && (Math.Abs(PptUtils.Bottom(shapeTitle) - shape.Top) < GetMilestoneMinConnectorHeight(milestone)))
                {
                    shapeTitle.Top = shape.Top - shapeTitle.Height - 2;
                    milestone.TitleTop = shapeTitle.Top;
                }

                // Finally places the date 2 points under the title, so the stack reads title,
                // date, marker from the top.
                shapeDate.Top = PptUtils.Bottom(shapeTitle) + 2;

                if (shapeConnector != null)
                {
                    // Stretches the connector from its bottom up to the date's bottom when the
                    // date is visible, or to the title's bottom otherwise. A connector shorter
                    // than the minimum is hidden.
                    var connectorHeight = Math.Abs(PptUtils.Bottom(shapeConnector) - (shapeDate.Visible == MsoTriState.msoTrue? PptUtils.Bottom(shapeDate) : PptUtils.Bottom(shapeTitle)));
                    shapeConnector.Height = connectorHeight;                 
                
                    if (connectorHeight < GetMilestoneMinConnectorHeight(milestone))
                        shapeConnector.Visible = MsoTriState.msoFalse;
                }
            }
            else
            {
                // A title inside the minimum gap, or overlapping the marker (negative gap), is
                // moved to 2 points under the marker.
                if (milestone.HideDate && ((shapeTitle.Top - PptUtils.Bottom(shape)) < GetMilestoneMinConnectorHeight(milestone)))
                {
                    shapeTitle.Top = PptUtils.Bottom(shape) + 2;
                    milestone.TitleTop = shapeTitle.Top;
                }

                shapeDate.Top = shapeTitle.Top - shapeDate.Height - 2;

                if (milestone.ShowDate)
                {
                    // If the date above the title would overlap the marker, both are pushed down.
                    // Example: marker bottom 120, title top 125, date height 12 gives a date top
                    // of 111, so the date moves to 122 and the title to 136.
                    if(shapeDate.Top < PptUtils.Bottom(shape))
                    {
                        shapeDate.Top = PptUtils.Bottom(shape) + 2;
                        shapeTitle.Top = PptUtils.Bottom(shapeDate) + 2;
                        milestone.TitleTop = shapeTitle.Top;
                    }
                }                 

                // correct the connector Height and position
                if (shapeConnector != null)
                {
                    // The connector's height runs from its top down to the date's top when the
                    // date is visible, otherwise to the title's top. Connectors under the minimum
                    // are hidden.
                    float connectorHeight = Math.Abs((shapeConnector.Top - ((shapeDate.Visible == MsoTriState.msoTrue)? shapeDate.Top : shapeTitle.Top)));
                    shapeConnector.Height = connectorHeight;

                    if (connectorHeight < GetMilestoneMinConnectorHeight(milestone))
                        shapeConnector.Visible = MsoTriState.msoFalse;
                }                
            }    
        }

        /// <summary>
        /// Returns 5 whether the milestone is above or below the timeband.
        /// </summary>
        private static double GetMilestoneMinConnectorHeight(Milestone milestone)
        {
            return milestone.AboveTimeband ? 5f : 5f;
        }

        /// <summary>
        /// Measures the text height with a temporary text box that has no word wrap and auto-sizes
        /// to the text. It reads BoundHeight and then deletes the box, so nothing is left on the
        /// slide.
        /// </summary>
        private float CalcTextBoxHeight(string text, OtlFontSettings font)
        {
            Shape shpTmp = _slide.Shapes.AddTextbox(MsoTextOrientation.msoTextOrientationHorizontal,
                                                    120, 120, 10, 20);

            shpTmp.TextFrame2.TextRange.ParagraphFormat.Bullet.Type = MsoBulletType.msoBulletNone;
            SetShapeFont(shpTmp, font, null);            
            shpTmp.TextFrame2.WordWrap = MsoTriState.msoFalse;
            shpTmp.TextFrame2.AutoSize = MsoAutoSize.msoAutoSizeShapeToFitText;
            shpTmp.TextFrame2.TextRange.Text = text;

            float h = shpTmp.TextFrame2.TextRange.BoundHeight;
            shpTmp.Delete();

            return h;
        }

        public static void TranslateTaksPosition_BelowAboveTimeband(OtlDocument doc, Slide slide, bool isAboveDirection)
        {
            /// Set default min and max positions
            float? minTop = null;
            float? maxBottom = null;

            /// Calculates/Isolates the tasks bounding box
            foreach (var taskMap in doc.RenderingMap.Tasks)
            {
                CalculateMinMaxPosition_ForCurrentTask(taskMap, ref minTop, ref maxBottom);
            }

            /// Get the total area used with the adjusted positions [tasks only]
            float? tasksMinHeight = maxBottom - minTop;
            // With no task maps both bounds stay null, so the height becomes 0 and
            // GetValueOrDefault later treats minTop as 0.
            float tasksHeight = tasksMinHeight.HasValue ? (float)tasksMinHeight : 0f;

            PptUtils.GetShapeByNameSafe(doc.RenderingMap.Timeband.SegmentShapesNames.FirstOrDefault());

            float tasksTopPosition = 0;
            float tasksYOffset = 0;

            // The same limit value is used as the block's bottom edge above the timeband and as
            // its top edge below it.
            var pptBottomLimit = GetTasksRenderingAreaLimit(slide, doc);

            /// ABOVE TIMEBAND
            /// The tasks end at the rendering area limit.
            /// Find the retranslate offset by using the top positions on axis y to push the tasks across the Y axis
            if (isAboveDirection)
            {
                // Example: limit 300, task bounds 120 to 200, height 80. The new top is 220 and
                // the offset is -(120 - 220) = 100, moving every task down 100 so the block ends
                // at 300.
                tasksTopPosition = pptBottomLimit - tasksHeight;

                tasksYOffset = minTop.GetValueOrDefault() - tasksTopPosition;
                tasksYOffset = -tasksYOffset;
            }
            else
            /// BELLOW TIMEBAND
            /// The tasks start at the rendering area limit.
            /// Find the retranslate offset by using the top positions on axis y to push the tasks across the Y axis
            {
                tasksTopPosition = pptBottomLimit;
                // Example: limit 350 and minTop 120 give an offset of 230, so the topmost task
                // starts exactly at the limit.
                tasksYOffset = tasksTopPosition - minTop.GetValueOrDefault();
            }

            // All task shapes are moved first. The elapsed-phase rectangles are then aligned to
            // the new tasks top and the timeband's absolute position.
            TranslateVerticallyTaskShapes_SwitchOnTimeband(doc, slide, tasksYOffset, isAboveDirection);

            AdjustPhasesElapsedRectanglePosition(slide,
                                                 doc,
                                                 tasksTopPosition, 
                                                 doc.TimebandVerticalPosition.AbsolutePosition, false);
        }
    }
}
