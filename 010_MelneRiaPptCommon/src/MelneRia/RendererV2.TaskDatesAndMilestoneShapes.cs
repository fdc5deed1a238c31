/*
 * Lays out the PowerPoint shapes for task (interval) date labels and milestone markers on a
 * timeline slide. The legacy task pass sorts the visible tasks, turns each task's start date and
 * duration into a horizontal span using the band origin and the per-day width, and stacks tasks
 * vertically from a running limit position. Date labels are dispatched on the document's interval
 * date position; each variant creates a left and a right text box and stores both names in the
 * task's map. CalcTaskTotalHeight later finds those shapes by name and measures how far the task
 * reaches, which moves the running limit for the next task. The milestone helpers build the marker
 * auto shape with its rotation, adjustments and optional 3D effect, plus the vertical connector
 * line between the marker and its title or date.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using System.Linq;
using DataObjects;
using DataObjects.Model;
using Microsoft.Office.Core;
using Office = Microsoft.Office.Interop.PowerPoint;
using MelneRia.Properties;
using LanlaRo;
using LanlaRo.Mapping;

using LicenseManager = OtlLicenseManagement.LicenseManager;
using TimelineTodayMarkerPosition = LanlaRo.TodayMarkerPosition;

namespace MelneRia
{
    public partial class RendererV2
    {
        /// <summary>
        /// Puts the joined date text over the bar itself: only the left shape is shown, and it gets
        /// exactly the task's top, left, height and width (taskRight - taskLeft), so the text box
        /// covers the bar. The right shape stays hidden.
        /// </summary>
        private static void AdjustTaskDateShape_InsidePosition(Office.Slide slide, Office.Shape leftDateShape, Office.Shape rightDateShape,
            Task task, string themeFontName, float taskTop, float taskLeft, float taskHeight, float taskRight, CultureInfo culture)
        {
            leftDateShape.Visible = MsoTriState.msoTrue;
            rightDateShape.Visible = MsoTriState.msoFalse;

            leftDateShape.TextFrame.TextRange.Text = FormatTaskDateJoin(task, culture);
            // Text color rule shared by every date variant: the smart date foreground wins when it
            // is active; otherwise the start date font's own foreground color is used.
            var color = task.CustomSettings.SmartDateForegroundIsActive
                    ? task.CustomSettings.SmartDateForeground
                    : task.CustomSettings.StartDateFontSettings.ForegroundColor;
            SetShapeTextColor(slide, leftDateShape, color);
            leftDateShape.Top = taskTop;
            leftDateShape.Left = taskLeft;
            leftDateShape.Width = taskRight - taskLeft;
            leftDateShape.Height = taskHeight;
        }

        /// <summary>
        /// Creates both date text boxes for the Above layout, the left one with the start date font
        /// and the right one with the end date font. Only the left box ends up visible. taskTop is
        /// passed by ref because the positioning step can push the bar down below the date.
        /// </summary>
        private void RenderTaskDateAboveLegacy(Task task, float taskLeft, ref float taskTop, float taskRight, float taskHeight,
            string themeFont,
            TaskMap map)
        {
            var dummyText = "";
            var dateLeftTaskShape = CreateTextBox(dummyText, task.CustomSettings.StartDateFontSettings, themeFont, false);
            var dateRightTaskShape = CreateTextBox("", task.CustomSettings.EndDateFontSettings, themeFont, false);
            SetTaskDateShapeMargins(dateLeftTaskShape);
            SetTaskDateShapeMargins(dateRightTaskShape);

            AdjustTaskDateShape_AbovePosition(_slide, dateLeftTaskShape, dateRightTaskShape, _doc, task,
                themeFont, ref taskTop, taskLeft, taskHeight, taskRight, _doc.CultureInfo);

            // Brings the date to the front so it draws over shapes that were added earlier.
            dateLeftTaskShape.ZOrder(MsoZOrderCmd.msoBringToFront);

            // These names are how CalcTaskTotalHeight and later lookups find the date shapes. Both
            // names are stored even though the right box stays hidden.
            map.RightDateShapeName = dateRightTaskShape.Name;
            map.LeftDateShapeName = dateLeftTaskShape.Name;
        }

        /// <summary>
        /// Sizes the left date to its text: the width is the measured text width plus 5 points, and
        /// the height is the measured text height. With tasks above the timeband, the date sits
        /// directly on top of the bar and taskTop is left alone. Otherwise the date takes the bar's
        /// old top and the bar is moved down beneath it. For example, taskTop 200 with a date
        /// height of 14 puts the date at 200 and the bar at 214.
        /// </summary>
        private static void AdjustTaskDateShape_AbovePosition(Office.Slide slide, Office.Shape leftDateShape,
            Office.Shape rightDateShape,
            OtlDocument doc, Task task, string themeFontName, ref float taskTop,
            float taskLeft, float taskHeight, float taskRight, CultureInfo culture)
        {
            rightDateShape.Visible = MsoTriState.msoFalse;
            leftDateShape.Visible = MsoTriState.msoTrue;
            leftDateShape.TextFrame.TextRange.Text = FormatTaskDateJoin(task, culture);
            var color = task.CustomSettings.SmartDateForegroundIsActive
                ? task.CustomSettings.SmartDateForeground
                : task.CustomSettings.StartDateFontSettings.ForegroundColor;
            SetShapeTextColor(slide, leftDateShape, color);
            leftDateShape.Left = taskLeft;
            leftDateShape.Width = leftDateShape.TextFrame2.TextRange.BoundWidth + 5;
            leftDateShape.Height = leftDateShape.TextFrame2.TextRange.BoundHeight;

            if (doc.Style.DefaultTaskSettings.TasksAboveTimeband)
            {
                leftDateShape.Top = taskTop - leftDateShape.Height;
            }
            else
            {
                leftDateShape.Top = taskTop;
                taskTop = leftDateShape.Top + leftDateShape.Height;
            }
        }

        /// <summary>
        /// Same structure as the Above variant, but the right box is created with the start date
        /// font settings. The left box is brought to front and both names are recorded.
        /// </summary>
        private void RenderTaskDateBelowLegacy(Task task, float taskLeft, ref float taskTop, float taskRight, float taskHeight,
            string themeFont,
            TaskMap map)
        {
            var dummyText = "";
            var dateLeftTaskShape = CreateTextBox(dummyText, task.CustomSettings.StartDateFontSettings, themeFont, false);
            var dateRightTaskShape = CreateTextBox("", task.CustomSettings.StartDateFontSettings, themeFont, false);
            SetTaskDateShapeMargins(dateLeftTaskShape);
            SetTaskDateShapeMargins(dateRightTaskShape);

            AdjustTaskDateShape_BelowPosition(_slide, dateLeftTaskShape, dateRightTaskShape, _doc, task, themeFont,
                ref taskTop, taskLeft, taskHeight, taskRight, _doc.CultureInfo);

            dateLeftTaskShape.ZOrder(MsoZOrderCmd.msoBringToFront);

            map.LeftDateShapeName = dateLeftTaskShape.Name;
            map.RightDateShapeName = dateRightTaskShape.Name;
        }

        /// <summary>
        /// Places the date just under the bar, at taskTop + taskHeight. With tasks above the
        /// timeband the stack grows upward, so the date's bottom edge is kept where the bar's
        /// bottom was and the bar moves up instead. For example, taskTop 300, taskHeight 20 and
        /// date height 14 give a date top of 306 and a new taskTop of 286.
        /// </summary>
        private static void AdjustTaskDateShape_BelowPosition(Office.Slide slide, Office.Shape leftDateShape,
            Office.Shape rightDateShape,
            OtlDocument doc, Task task, string themeFontName, ref float taskTop,
            float taskLeft, float taskHeight, float taskRight, CultureInfo culture)
        {
            leftDateShape.Visible = MsoTriState.msoTrue;
            rightDateShape.Visible = MsoTriState.msoFalse;
            leftDateShape.TextFrame.TextRange.Text = FormatTaskDateJoin(task, culture);
            var color = task.CustomSettings.SmartDateForegroundIsActive
                ? task.CustomSettings.SmartDateForeground
                : task.CustomSettings.StartDateFontSettings.ForegroundColor;
            SetShapeTextColor(slide, leftDateShape, color);
            leftDateShape.Top = taskTop + taskHeight;
            leftDateShape.Left = taskLeft;
            leftDateShape.Width = leftDateShape.TextFrame2.TextRange.BoundWidth + 5;
            leftDateShape.Height = leftDateShape.TextFrame2.TextRange.BoundHeight;

            if (doc.Style.DefaultTaskSettings.TasksAboveTimeband)
            {
                leftDateShape.Top = taskTop + taskHeight - leftDateShape.Height;
                taskTop = leftDateShape.Top - taskHeight;
            }
        }

        /// <summary>
        /// Still creates both date boxes, but hidden, so the map always names two date shapes.
        /// CalcTaskTotalHeight ignores date shapes that are not visible, so hidden dates add no
        /// height.
        /// </summary>
        private void RenderTaskDateHideLegacy(Task task, string themeFontName, TaskMap map)
        {
            var dateLeftTaskShape = CreateTextBox("", task.CustomSettings.StartDateFontSettings, themeFontName, false);
            var dateRightTaskShape = CreateTextBox("", task.CustomSettings.StartDateFontSettings, themeFontName, false);

            SetTaskDateShapeMargins(dateLeftTaskShape);
            SetTaskDateShapeMargins(dateRightTaskShape);

            dateLeftTaskShape.Visible = MsoTriState.msoFalse;
            dateRightTaskShape.Visible = MsoTriState.msoFalse;

            map.LeftDateShapeName = dateLeftTaskShape.Name;
            map.RightDateShapeName = dateRightTaskShape.Name;
        }

        /// <summary>
        /// The taskTop here is a by-value copy. Anything written to it through the ref call below
        /// is not passed back to RenderTaskDateLegacy.
        /// </summary>
        private void RenderTaskDateLeftLegacy(Task task, float taskLeft, float taskTop, float taskRight, float taskHeight, string themeFontName, TaskMap map)
        {
            var dateLeftTaskShape = CreateTextBox("", task.CustomSettings.StartDateFontSettings, themeFontName, false);
            var dateRightTaskShape = CreateTextBox("", task.CustomSettings.StartDateFontSettings, themeFontName, false);

            SetTaskDateShapeMargins(dateLeftTaskShape);
            SetTaskDateShapeMargins(dateRightTaskShape);

            AdjustTaskDateShape_LeftPosition(_slide, dateLeftTaskShape, dateRightTaskShape, task, themeFontName,
                ref taskTop, taskLeft, taskHeight, _doc.CultureInfo);

            map.LeftDateShapeName = dateLeftTaskShape.Name;
            map.RightDateShapeName = dateRightTaskShape.Name;
        }

        /// <summary>
        /// Puts the date to the left of the bar: the width comes from the measured text plus 5
        /// points, and Left = taskLeft - width, so the right edge of the text touches the bar's
        /// left edge. The date is centered vertically on the bar. For example, taskTop 100,
        /// taskHeight 20 and date height 14 give top = 100 - (14 - 20) / 2 = 103, which makes both
        /// centers 110. The font is set before the text so that the bound measurements use it.
        /// </summary>
        private static void AdjustTaskDateShape_LeftPosition(Office.Slide slide, Office.Shape leftDateShape,
            Office.Shape rightDateShape,
            Task task, string themeFontName, ref float taskTop, float taskLeft, float taskHeight, CultureInfo culture)
        {
            leftDateShape.Visible = MsoTriState.msoTrue;
            rightDateShape.Visible = MsoTriState.msoFalse;
            SetShapeFont(leftDateShape, task.CustomSettings.StartDateFontSettings, themeFontName);
            var color = task.CustomSettings.SmartDateForegroundIsActive
                ? task.CustomSettings.SmartDateForeground
                : task.CustomSettings.StartDateFontSettings.ForegroundColor;
            SetShapeTextColor(slide, leftDateShape, color);
            leftDateShape.TextFrame2.TextRange.Text = FormatTaskDateJoin(task, culture);
            leftDateShape.Width = leftDateShape.TextFrame2.TextRange.BoundWidth + 5;
            leftDateShape.Left = taskLeft - leftDateShape.Width;
            leftDateShape.Height = leftDateShape.TextFrame2.TextRange.BoundHeight;
            leftDateShape.Top = taskTop - (leftDateShape.Height - taskHeight) / 2;
        }

        /// <summary>
        /// Chooses the date layout from the document-wide IntervalDatePosition. Only the Above and
        /// Below branches receive taskTop by ref, so they are the only ones that can move the bar.
        /// An enum value without a case throws ArgumentOutOfRangeException.
        /// </summary>
        private void RenderTaskDateLegacy(Task task, float taskLeft, ref float taskTop, float taskRight,
            float taskHeight, string themeFontName, TaskMap map)
        {
            switch (_doc.Style.DefaultTaskSettings.IntervalDatePosition)
            {
                case IntervalDatePosition.Left:
                    RenderTaskDateLeftLegacy(task, taskLeft, taskTop, taskRight, taskHeight, themeFontName, map);
                    break;
                case IntervalDatePosition.BothSides:
                    RenderTaskDateSplitLegacy(task, taskLeft, taskTop, taskRight, taskHeight, themeFontName, map);
                    break;
                case IntervalDatePosition.Right:
                    RenderTaskDateRightLegacy(task, taskLeft, taskTop, taskRight, taskHeight, themeFontName, map);
                    break;
                case IntervalDatePosition.Hide:
                    RenderTaskDateHideLegacy(task, themeFontName, map);
                    break;
                case IntervalDatePosition.Inside:
                    RenderTaskDateInsideLegacy(task, taskLeft, taskTop, taskRight, taskHeight, themeFontName, map);
                    break;
                case IntervalDatePosition.Above:
                    RenderTaskDateAboveLegacy(task, taskLeft, ref taskTop, taskRight, taskHeight, themeFontName, map);
                    break;
                case IntervalDatePosition.Below:
                    RenderTaskDateBelowLegacy(task, taskLeft, ref taskTop, taskRight, taskHeight, themeFontName, map);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Renders the tasks from startIndex onward. The index counts into the sorted list, which
        /// may be reversed. taskLimitPosition starts at the edge of the task area and, after each
        /// task, moves by that task's measured height: down for tasks below the timeband and up for
        /// tasks above it.
        /// </summary>
        private void RenderTasksLegacy(int startIndex)
        {
            var showTodayMarker = _doc.Style.TimelineSettings.TodayMarkerPosition ==
                                  TimelineTodayMarkerPosition.ShowAsHardLine;
            var showTodayMarkerAboveBand =
            _doc.Style.TimelineSettings.TodayMarkerPosition ==
            TimelineTodayMarkerPosition.ShowAboveTimeband;

            var taskLimitPosition = GetTasksRenderingAreaLimit(_slide, _doc);

            var showConnector = _doc.Style.DefaultTaskSettings.IsHorizontalConnectorVisible;

            var left = 0f;

            var tasksAboveTimeband = _doc.Style.DefaultTaskSettings.TasksAboveTimeband;

            var themeFont = PptThemeUtils.GetThemeFonts(_presentation).BodyFont;

            // Tasks are ordered by Index. When tasks sit above the band the list is reversed,
            // because stacking then runs upward from the band, and reversing keeps ascending Index
            // order when the slide is read top to bottom.
            List<Task> tasks = _doc.VisibleTasks.ToList();
            tasks = tasks.OrderBy(i => i.Index).ToList();

            if (tasksAboveTimeband)
            {
                tasks.Reverse();
            }

            var isPlusEdition = LicenseManager.IsPlusEdition();

            for (var t = startIndex; t < tasks.Count; t++)
            {
                if (tasks[t].IsVisible)
                {
                    // Adding one day makes the end date inclusive, so a task whose duration is
                    // zero still covers one day. For example, with a day width of 3, a start 10
                    // days after _actualStartDate and a duration of 4 days, the span is 5 days:
                    // left = band x + 30 and right = band x + 45. A span of 0 whole days falls
                    // back to one day's width.
                    var taskDurationSpan = tasks[t].Duration.Add(TimeSpan.FromDays(1));
                    var timeToStart = tasks[t].UtcStartDate.Subtract(_actualStartDate);
                    var days = timeToStart.Days;

                    left = _bandXposition + (_oneDayRenderingWidth * days);
                    var right = _bandXposition + (_oneDayRenderingWidth * (days + (taskDurationSpan.Days != 0 ? taskDurationSpan.Days : 1)));
                    var durationDays = taskDurationSpan.Days;

                    var taskHeight = 0f;
                    var taskMap = new TaskMap();
                    taskMap.TaskId = tasks[t].InternalId;

                    _map.Tasks.Add(taskMap);

                    taskHeight = tasks[t].CustomSettings.ShapeHeight;

                    var taskWidth = right - left;

                    // Clamps very short tasks to the minimum interval width. Only taskWidth is
                    // clamped; right keeps its date-based value.
                    if (taskWidth < CommonConstants.F_INTERVAL_MINIMUM_WIDTH)
                    {
                        taskWidth = CommonConstants.F_INTERVAL_MINIMUM_WIDTH;
                    }

                    // Spacing before each task after list position 0 is subtracted only for tasks
                    // above the band. For tasks below the band, CalcTaskTotalHeight adds the
                    // spacing after the task instead.
                    if (t != 0)
                    {
                        taskLimitPosition -= tasksAboveTimeband
                            ? tasks[t].CustomSettings.TasksSpacing
                            : 0;
                    }

                    // Keeps the limit as it was before RenderTaskElements may move it through ref.
                    // The task's height is measured from this saved value, and the next limit is
                    // derived from it as well.
                    var taskLimitPositionMemento = taskLimitPosition;

                    AdjustIntervalTopPositionLegacyForTasksAbove(ref taskLimitPosition, tasksAboveTimeband,tasks[t].CustomSettings.ShapeHeight);

                    RenderTaskElements(tasks[t], right, left, ref taskLimitPosition, taskHeight, taskWidth, themeFont, taskMap,
                    taskLimitPositionMemento, isPlusEdition);

                    // The next limit is the saved limit plus the measured height below the band,
                    // or minus it above the band. For example, a saved limit of 200 with a total
                    // height of 40 gives 240 below the band and 160 above it.
                    var taskTotalHeight = CalcTaskTotalHeight(taskMap, tasks[t], tasksAboveTimeband, taskLimitPositionMemento);

                    var positionChange = taskTotalHeight;

                    positionChange *= !tasksAboveTimeband ? 1 : -1;

                    taskLimitPosition = taskLimitPositionMemento + positionChange;
                }
            }

            // After the loop, taskLimitPosition is the far edge of the last task. For phase
            // timelines it becomes the reference for the elapsed rectangle, passed with
            // isFullRendering set to true.
            AdjustPhasesElapsedRectanglePosition(_slide, _doc, taskLimitPosition, _bandYposition, true);
            SetVerticalConenctorsVisibility(_slide, _doc);
        }

        //taskLimitPosition top of the area
        private static float GetTasksRenderingAreaLimit(Office.Slide slide, OtlDocument doc)
        {
            // Above the band, the area starts 16 points above the top of the milestones drawn
            // above the band, if there are any. Below the band, it starts 16 points under the
            // bottom of the milestone area. When there are no such milestones, the helper methods
            // named for those cases supply the edge.
            if (doc.Style.DefaultTaskSettings.TasksAboveTimeband)
            {
                var milestonesArea = GetMilestonesAreaTop(slide, doc);

                //When a milestone is above the timeline the task area bottom is
                //restricted by the milestone above area
                if (milestonesArea != null)
                {
                    return milestonesArea.Value - 16f;
                }

                return GetTasksAboveTimebandAreaBottomWhenNoMilestonesExistAboveTimeband(slide, doc); 
            }

            var milestonesBottom = GetMilestonesAreaBottom(slide, doc);

            if (milestonesBottom != null)
            {
                return milestonesBottom.Value + 16f;
            }

            return GetTasksBelowTimebandAreaTopWhenNoMilestonesExistBelowTimeband(slide, doc);
        }

        /// <summary>
        /// Measures how far a rendered task reaches from the limit it was laid out from. The
        /// segment and title shapes are used directly, so both must exist under the names in the
        /// map. The other shapes are optional, and date and percentage shapes only count when they
        /// are visible.
        /// </summary>
        private float CalcTaskTotalHeight(TaskMap map, Task task, bool bIntervalAbove, float taskLimitPosition)
        {
            var segmentShape = PptUtils.GetShapeByNameSafe(_slide, map.SegmentShapeName);
            var titleShape = PptUtils.GetShapeByNameSafe(_slide, map.TitleShapeName);
            var leftDateShape = PptUtils.GetShapeByNameSafe(_slide, map.LeftDateShapeName);
            var rightDateShape = PptUtils.GetShapeByNameSafe(_slide, map.RightDateShapeName);
            var durationTextShape = PptUtils.GetShapeByNameSafe(_slide, map.DurationTextShapeName);
            var outsideCompletedShape = PptUtils.GetShapeByNameSafe(_slide, map.OutsidePercentageShapeName);
            var insideCompletedShape = PptUtils.GetShapeByNameSafe(_slide, map.InsidePercentageShapeName);

            var taskTotalHeight = 0f;

            // Above the band, finds the smallest top among the task's shapes, and the height is
            // the limit minus that top. For example, a limit of 300 and a highest top of 250 give
            // 50.
            if (bIntervalAbove) //Above
            {
                var top = segmentShape.Top;

                if (titleShape.Top < top)
                {
                    top = titleShape.Top;
                }

                if (leftDateShape != null && leftDateShape.Visible == MsoTriState.msoTrue && leftDateShape.Top < top)
                {
                    top = leftDateShape.Top;
                }

                if (rightDateShape != null && rightDateShape.Visible == MsoTriState.msoTrue && rightDateShape.Top < top)
                {
                    top = rightDateShape.Top;
                }

                // The duration text counts whenever the shape exists, without a visibility check.
                if (durationTextShape != null && durationTextShape.Top < top)
                {
                    top = durationTextShape.Top;
                }

                if (outsideCompletedShape != null && outsideCompletedShape.Visible == MsoTriState.msoTrue && outsideCompletedShape.Top < top)
                {
                    top = outsideCompletedShape.Top;
                }

                if (insideCompletedShape != null && insideCompletedShape.Visible == MsoTriState.msoTrue && insideCompletedShape.Top < top)
                {
                    top = insideCompletedShape.Top;
                }

                taskTotalHeight = taskLimitPosition - top;
            }
            else
            {
                // Below the band, finds the largest bottom edge among the task's shapes, and
                // TasksSpacing is added to the result. For example, a limit of 100, a lowest
                // bottom of 140 and a spacing of 8 give 48.
                var bottom = segmentShape.Top + segmentShape.Height;
                if ((titleShape.Top + titleShape.Height) > bottom)
                {
                    bottom = titleShape.Top + titleShape.Height;
                }

                if (leftDateShape != null && leftDateShape.Visible == MsoTriState.msoTrue &&
                    (leftDateShape.Top + leftDateShape.Height) > bottom)
                {
                    bottom = leftDateShape.Top + leftDateShape.Height;
                }

                if (rightDateShape != null && rightDateShape.Visible == MsoTriState.msoTrue &&
                    (rightDateShape.Top + rightDateShape.Height) > bottom)
                {
                    bottom = rightDateShape.Top + rightDateShape.Height;
                }

                if (durationTextShape != null && (durationTextShape.Top + durationTextShape.Height) > bottom)
                {
                    bottom = durationTextShape.Top + durationTextShape.Height;
                }

                if (outsideCompletedShape != null && outsideCompletedShape.Visible == MsoTriState.msoTrue &&
                    (outsideCompletedShape.Top + outsideCompletedShape.Height) > bottom)
                {
                    bottom = outsideCompletedShape.Top + outsideCompletedShape.Height;
                }

                if (insideCompletedShape != null && insideCompletedShape.Visible == MsoTriState.msoTrue &&
                    (insideCompletedShape.Top + insideCompletedShape.Height) > bottom)
                {
                    bottom = insideCompletedShape.Top + insideCompletedShape.Height;
                }

                taskTotalHeight = bottom - taskLimitPosition + task.CustomSettings.TasksSpacing;
            }

            return taskTotalHeight;
        }

        /// <summary>
        /// Stacks two text shapes inside the task shape, each resized to its measured text height.
        /// The top shape is aligned to the task's top unless the task is a left or right arrow, in
        /// which case it keeps its current top. The needed height runs from the task top to the
        /// bottom of the lower text, plus 1 point. The task shape, and after it the duration and
        /// percentage shapes, are only changed when the task shape is shorter than that.
        /// </summary>
        private static void AdjustTaskShapesForTwoElementsInside(Office.Slide slide, OtlDocument doc, Task task, string topShapeName,
            string bottomShapeName, string taskShapeName,
            string durationShapeName, string percentageCompletedShapeName)
        {
            var topShape = PptUtils.GetShapeByNameSafe(slide, topShapeName);
            topShape.Height = topShape.TextFrame2.TextRange.BoundHeight;

            var bottomShape = PptUtils.GetShapeByNameSafe(slide, bottomShapeName);
            bottomShape.Height = bottomShape.TextFrame2.TextRange.BoundHeight;

            var taskShape = PptUtils.GetShapeByNameSafe(slide, taskShapeName);

            if (task.Shape != TaskShape.Arrow_Left && task.Shape != TaskShape.Arrow_Right)
            {
                topShape.Top = taskShape.Top;
            }

            bottomShape.Top = topShape.Top + topShape.Height;

            var neededTaskShapeHeight = bottomShape.Top + bottomShape.Height - taskShape.Top + 1;

            if (taskShape.Height < neededTaskShapeHeight)
            {
                // Arrow shapes get 1.2 times the needed height, for example 30 becomes 36. Other
                // shapes get exactly the needed height.
                if (task.Shape == TaskShape.Arrow_Left || task.Shape == TaskShape.Arrow_Right)
                {
                    var heightOffSet = 1.2f;
                    taskShape.Height = neededTaskShapeHeight * heightOffSet;
                }
                else
                {
                    taskShape.Height = neededTaskShapeHeight;
                }


                // Above the band, any growth beyond the configured ShapeHeight is pushed upward:
                // the task and its top text move up by the excess, and the bottom text is
                // restacked under the top text. For example, ShapeHeight 20 and a new height of 30
                // move everything up by 10.
                if (doc.Style.DefaultTaskSettings.TasksAboveTimeband)
                {
                    if (taskShape.Height > task.CustomSettings.ShapeHeight)
                    {
                        var tooTallOffset = taskShape.Height - task.CustomSettings.ShapeHeight;

                        taskShape.Top = taskShape.Top - tooTallOffset;
                        topShape.Top = topShape.Top - tooTallOffset;
                        bottomShape.Top = topShape.Top + topShape.Height;
                    }
                }
                var durationShape = PptUtils.GetShapeByNameSafe(slide, durationShapeName);
                // Re-places the duration text relative to the resized task. The Left, Right and
                // Hide positions are left untouched. The Bottom position is only moved when tasks
                // are above the band. In the center cases the text is offset by half the absolute
                // height difference, for example a 36-point task with a 12-point text gives an
                // offset of 12. Any other value throws ArgumentOutOfRangeException.
                switch (doc.Style.DefaultTaskSettings.DurationPosition)
                {
                    case TaskDurationPosition.Top:
                        durationShape.Top = taskShape.Bottom();
                        break;
                    case TaskDurationPosition.Left:
                    case TaskDurationPosition.Right:
                    case TaskDurationPosition.Hide:
                        break;
                    case TaskDurationPosition.Bottom:
                        if (doc.Style.DefaultTaskSettings.TasksAboveTimeband)
                        {
                            durationShape.Top = taskShape.Top - durationShape.Height;
                        }
                        break;
                    case TaskDurationPosition.Center_Left:
                    case TaskDurationPosition.Center_Right:
                        durationShape.Top = taskShape.Top +
                                                         Math.Abs((taskShape.Height - durationShape.Height) / 2);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                //PercentageCompleted
                var percentageShape = PptUtils.GetShapeByNameSafe(slide, percentageCompletedShapeName);
                // Same handling for the percentage-completed text: only the Top_Right,
                // Bottom_Right (above the band only) and center positions move, and unknown values
                // throw ArgumentOutOfRangeException.
                switch (doc.Style.DefaultTaskSettings.PercentageCompletedPosition)
                {
                    case TaskPercentageCompletedPosition.Top_Left:
                    case TaskPercentageCompletedPosition.Bottom_Left:
                    case TaskPercentageCompletedPosition.Hide:
                        break;
                    case TaskPercentageCompletedPosition.Top_Right:
                        percentageShape.Top = taskShape.Bottom();
                        break;
                    case TaskPercentageCompletedPosition.Bottom_Right:
                        if (doc.Style.DefaultTaskSettings.TasksAboveTimeband)
                        {
                            percentageShape.Top = taskShape.Top - percentageShape.Height;
                        }
                        break;
                    case TaskPercentageCompletedPosition.Center_Left:
                    case TaskPercentageCompletedPosition.Center_Right:
                        percentageShape.Top = taskShape.Top +
                                                           Math.Abs((taskShape.Height - percentageShape.Height)/2);
                        break;

                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Only applies to phase timelines that have an elapsed rectangle on the slide, found by
        /// its name in the rendering map. Note that the check below reads TasksBelowTimeband, not
        /// TasksAboveTimeband.
        /// </summary>
        private static void AdjustPhasesElapsedRectanglePosition(Office.Slide slide, OtlDocument doc, float taskTopPosition,
            float bandYPosition, bool isFullRendering)
        {
            if (doc.TimeLineType != TimeLineType.Phases)
            {
                return;
            }

            var elapsedRectangle = AcceptChangesProcessor.GetShapeByNameSafe(slide, doc.RenderingMap.Timeband.ElapsedRectangleShapeName);

            if (elapsedRectangle == null)
            {
                return;
            }

            //When options is set to Tasks Below Timeband this rectangle should cover the full heights of the tasks down to the bottom
            //When tasks are above this rectangle should cover all the are between the top of the task and the top of the timeband

            if (doc.Style.DefaultTaskSettings.TasksBelowTimeband)
            {
                // With tasks below the band, only a partial rendering resizes the rectangle: it
                // spans from y = 100 to the band's y, and its height is clamped at 0. A full
                // rendering leaves it as it is.
                if (!isFullRendering)
                {
                    var totalHeight = bandYPosition - 100f;

                    if (totalHeight <= 0)
                    {
                        totalHeight = 0;
                    }

                    elapsedRectangle.Top = 100f;
                    elapsedRectangle.Height = totalHeight;
                }

                return;
            }

            // With tasks above the band, the rectangle runs from 6 points above the top task down
            // to the band and is sent to the back. For example, a task top of 120 and a band y of
            // 300 give a top of 114 and a height of 186.
            elapsedRectangle.Top = taskTopPosition - 6f;
            elapsedRectangle.Height = bandYPosition - elapsedRectangle.Top;
            elapsedRectangle.ZOrder(MsoZOrderCmd.msoSendToBack);
        }

        /// <summary>
        /// Because of Conditional("DEBUG"), calls to this method are only compiled into DEBUG
        /// builds. It draws a 100-point horizontal line at the given y.
        /// </summary>
        [Conditional("DEBUG")]
        private void RenderMarker(float top, Color color)
        {
            var line = CreateLine(0, top, 100, top);

            line.Line.BackColor.RGB = Utils.GetRgb(color, false);
        }

        /// <summary>
        /// Sets the milestone width limits by matching the date format string exactly. The short
        /// numeric format only changes the diamond range, and unmatched formats leave both ref
        /// values untouched, so the caller's initial values act as defaults.
        /// </summary>
        private void CalcMilestonesLimits(ref int maxMileStoneRange, ref int maxMilestoneDiamRange)
        {
            var formatName = _doc.Style.DefaultMilestoneSettings.DateFormat.FormatString;
            switch (formatName)
            {
                case "MM/dd/yyyy": //ds
                    maxMilestoneDiamRange = 45;
                    break;
                case "ddd, MMM d, yyyy": //Long: Sat, Sep 19, 2020
                    maxMileStoneRange = 93;
                    maxMilestoneDiamRange = 70;
                    break;
                case "dddd, MMMM d, yyyy": //Long: Friday, October 18, 2023 
                    maxMileStoneRange = 150;
                    maxMilestoneDiamRange = 95;
                    break;
            }
        }

        /// <summary>
        /// After the static overload has positioned the shape, its left edge is clamped to
        /// TimebandRight, so a marker never starts past the timeband's right edge.
        /// </summary>
        private Office.Shape RenderMilestoneShape(Milestone m, RectangleF bounds, bool with3DEffect)
        {
            var shape = RenderMilestoneShape(_slide, m, bounds, with3DEffect);

            if (shape.Left >= TimebandRight)
            {
                shape.Left = TimebandRight;
            }

            return shape;
        }

        public static Office.Shape RenderMilestoneShape(Office.Slide slide, Milestone m, RectangleF bounds, bool with3DEffect)
        {
            // Circles are shifted right by 0.5 points, or 1.5 points when the 3D effect is on.
            // Other styles are not shifted.
            var autoShapeType = PowerPointShapeTypeConversion.ToMsoAutoShapeType(m.Style);
            var leftAdjustment = m.Style == MilestoneStyle.Circle
                ? with3DEffect ? 1.5f : 0.5f
                : 0f;

            var shape = slide.Shapes.AddShape(autoShapeType, bounds.Left + leftAdjustment,
                bounds.Top, bounds.Width, bounds.Height);

            // Tags the new shape as one of the timeline's own shapes.
            shape.MarkAsOtlShape();

            shape.Fill.Visible = MsoTriState.msoTrue;
            shape.Shadow.Visible = MsoTriState.msoFalse;

            if (with3DEffect)
            {
                Apply3DEffectToMilestoneShape(m, shape);
            }

            // Flags are rotated 270 degrees and nudged right. Other markers are rotated according
            // to their style and moved left by half their width, so bounds.Left becomes the
            // marker's center. For example, Left 200 with width 12 becomes 194.
            if (m.IsFlag)
            {
                shape.Rotation = 270;
                shape.Left = shape.Left + 2.25f; //I do not know why but this is needed
            }
            else
            {
                shape.Rotation = GetMilestoneMarkerShapeRotationAngle(m.Style, m.BelowTimeband);
                shape.Left = shape.Left - shape.Width /2;
            }

            shape.Line.Visible = MsoTriState.msoFalse;

            // Each style gets its own first adjustment value. Arrows are also flipped vertically
            // when the milestone is below the timeband, and diamonds keep their defaults.
            switch (m.Style)
            {
                case MilestoneStyle.Chevron:
                    shape.Adjustments[1] = 0.3f;
                    break;
                case MilestoneStyle.Star:
                    shape.Adjustments[1] = 0.25f;
                    break;
                case MilestoneStyle.Arrow:
                    shape.Adjustments[1] = 1.0f;
                    if (m.BelowTimeband)
                    {
                        shape.Flip(MsoFlipCmd.msoFlipVertical);
                    }
                    break;
                case MilestoneStyle.Diamond:
                    break;
            }

            // Fill transparency is forced to 0 after the color has been applied.
            SetShapeColor(slide, shape, m.Color, true);

            shape.Fill.Transparency = 0;

            return shape;
        }

        /// <summary>
        /// Only triangles depend on the side of the band: 0 degrees below it and 180 degrees above
        /// it. Every other style returns 0.
        /// </summary>
        public static float GetMilestoneMarkerShapeRotationAngle(MilestoneStyle style, bool belowTimeband)
        {
            switch (style)
            {
                case MilestoneStyle.Triangle:
                    return belowTimeband ? 0 : 180;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Adds a circle bevel, three-point lighting, a warm matte material and a soft centered
        /// shadow. Shadow.Transparency is assigned twice, and the value in effect afterward is
        /// 0.50.
        /// </summary>
        private static void Apply3DEffectToMilestoneShape(Milestone milestone, Office.Shape shape)
        {
            shape.ThreeD.BevelTopType = MsoBevelType.msoBevelCircle;
            shape.ThreeD.PresetLighting = MsoLightRigType.msoLightRigThreePoint;
            shape.ThreeD.PresetMaterial = MsoPresetMaterial.msoMaterialWarmMatte;
            shape.ThreeD.BevelTopInset = 6;
            shape.ThreeD.BevelTopDepth = 1;
            shape.Shadow.Visible = MsoTriState.msoTrue;
            shape.Shadow.Transparency = 0.6f;
            shape.Shadow.Blur = 5;
            shape.Shadow.Size = 100;
            shape.Shadow.OffsetX = 0;
            shape.Shadow.OffsetY = 0;
            shape.Shadow.RotateWithShape = MsoTriState.msoTrue;
            shape.Shadow.Transparency = 0.50f;
        }

        /// <summary>
        /// Gives the marker edge facing the connector: its top for milestones above the band and
        /// its bottom otherwise.
        /// </summary>
        private static float GetMilestoneShapeConnectorY(Milestone m, Office.Shape s)
        {
            return m.AboveTimeband ? s.Top : s.Bottom();
        }

        public static Office.Shape RenderMilestoneVerticalConnectorLegacy(Office.Slide slide, Milestone milestone,
            Office.Shape shapeMilestone, Office.Shape shapeMilestoneTitle, Office.Shape shapeMilestoneDate, bool with3DEffect)
        {
            // Creates the line with placeholder coordinates. The next call sets its real position
            // and height.
            var line = CreateMilestoneVerticalConnectorLine(slide, 0, 10, 10, milestone.CustomSettings.ConnectorSettings.Color, with3DEffect);

            SetMilestoneVerticalConnectorPositionAndHeight(line, milestone, shapeMilestone, shapeMilestoneTitle, shapeMilestoneDate);

            return line;
        }

        /// <summary>
        /// The connector starts at the marker's horizontal middle and runs from the lower edge of
        /// the upper element to the top of the lower one. Above the band, it runs from the date's
        /// bottom (or the title's bottom when no date is shown) to the marker's top. Below the
        /// band, it runs from the marker's bottom to the date's top (or the title's top). A line
        /// shorter than the minimum is hidden, and so is a negative height when the elements
        /// overlap. For example, a minimum of 5 and a height of 3 hide the line.
        /// </summary>
        public static void SetMilestoneVerticalConnectorPositionAndHeight(Office.Shape line, Milestone milestone,
            Office.Shape shapeMilestone, Office.Shape shapeMilestoneTitle, Office.Shape shapeMilestoneDate)
        {
            var middleX = PptUtils.MiddleX(shapeMilestone);
            var lineTop = milestone.AboveTimeband
                ? milestone.ShowDate ? shapeMilestoneDate.Bottom() : shapeMilestoneTitle.Bottom()
                : shapeMilestone.Bottom();

            var lineLimit = milestone.AboveTimeband
            ? shapeMilestone.Top :
            milestone.ShowDate ? shapeMilestoneDate.Top : shapeMilestoneTitle.Top;

            var lineHeight = lineLimit - lineTop;

            var minConnectorHeight = GetMilestoneMinConnectorHeight(milestone);

            line.Left = middleX;
            line.Top = lineTop;
            line.Height = lineHeight;

            if (lineHeight < minConnectorHeight)
            {
                line.Visible = MsoTriState.msoFalse;
            }
        }

        /// <summary>
        /// Draws a thin, 1-point line at 65% transparency and sends it to the back, so the markers
        /// and text draw on top of it.
        /// </summary>
        private static Office.Shape CreateMilestoneVerticalConnectorLine(Office.Slide slide, float x, float y1, float y2, Color color, bool with3DEffect)
        {
            var line = CreateLine(slide, x, y1, x, y2);

            SetShapeLineColor(slide, line, color,true);

            line.Line.Weight = 1f;
            line.Line.Transparency = 0.65f;

            if (with3DEffect)
            {
                Apply3DEffectToLine(line);
            }

            line.ZOrder(MsoZOrderCmd.msoSendToBack);

            return line;
        }
        /// <summary>
        /// Instance wrapper that takes the 3D setting from the document's timeline settings and
        /// returns the line's name so it can be stored in a map.
        /// </summary>
        public string RenderMilestoneVerticalConnectorLegacy(Milestone milestone, Office.Shape shapeMilestone,
            Office.Shape shapeMilestoneTitle, Office.Shape shapeMilestoneDate)
        {
            var line = RenderMilestoneVerticalConnectorLegacy(_slide, milestone, shapeMilestone, shapeMilestoneTitle, shapeMilestoneDate, _doc.Style.TimelineSettings.Has3DEffect);

            return line.Name;
        }
    }
}
