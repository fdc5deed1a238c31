/*
 * Moves each visible task's already-rendered shapes (title, segment bar, dates, duration,
 * percentage and connectors) to their final slide positions, then pushes the tasks after it by
 * however far the task's measured edge moved. TranslateAllTaskElements walks the current
 * document's visible tasks by Index and runs TranslateSingleTaskElements on each. That method
 * measures the task's shape extent, calls TranslateTaskElements to place everything, measures
 * again and hands the difference to TranslateTasksPosition_WithDeltaValue. TranslateTaskElements
 * threads one running top position by ref through five placement passes and the bar itself, so the
 * call order fixes the vertical stacking. Shapes are found by name through the task's
 * rendering-map entry, and the TasksAboveTimeband style setting decides which edge is measured and
 * which tasks count as later.
 */
namespace MelneRia
{
	using System;
	using System.Linq;
	using Dom;
	using DataObjects.Model;
	using Microsoft.Office.Core;
	using Microsoft.Office.Interop.PowerPoint;
	using LanlaRo;
	using LanlaRo.Mapping;
	using Task = LanlaRo.Task;

	public partial class RendererV2
	{
		/// <summary>
		/// Translates all the visible task elements according to the rendering map.
		/// </summary>
		/// <param name="slide"></param>
		/// <param name="doc"></param>
		/// <param name="themeFontName"></param>
		/// <param name="isPlusEdition"></param>
		public static void TranslateAllTaskElements(Slide slide, OtlDocument doc, string themeFontName, bool isPlusEdition)
		{
			// Tasks and the document handed on both come from PresentationDom.CurrentDocument.
			// Ordering by Index matters because each call can shift the tasks that come after it,
			// so every task is measured only after the earlier ones have already moved it.
			foreach (Task task in PresentationDom.CurrentDocument.VisibleTasks.OrderBy(i => i.Index))
			{
				TranslateSingleTaskElements(slide, PresentationDom.CurrentDocument, task, themeFontName, isPlusEdition);
			}
		}

		/// <summary>
		/// This function moves tasks and supporting elements on the Timeline
		/// When we render Tasks, we might have an issue since their title can be over the Timeband.
		/// In addition their heights can vary, so the final distance between the timeband and the element
		/// should be measured.
		/// To avoid overloading the Render call with this ad-hoc functionality, we will just change positions at the end
		/// If no adjustment is needed, the function will run through once and do nothing
		/// </summary>
		/// <param name="slide"></param>
		/// <param name="doc"></param>
		/// <param name="task"></param>
		/// <param name="themeFontName"></param>
		/// <param name="isPlusEdition"></param>
		public static void TranslateSingleTaskElements(Slide slide, OtlDocument doc, Task task, string themeFontName, bool isPlusEdition )
		{
			// SingleOrDefault throws if two map entries share this task's id and yields null if
			// none does; a null map fails on the first shape-name lookup in the measurement below.
			var map = doc.RenderingMap.Tasks.SingleOrDefault(i => i.TaskId == task.InternalId);
			float? minTaskTop = null;
			float? maxTaskBottom = null;
			// Measures the extent of the task's title, segment, date, duration and percentage
			// shapes before anything is moved; connectors are not part of this measurement.
			CalculateMinMaxPosition_ForCurrentTask(map, ref minTaskTop, ref maxTaskBottom);

			//Determine the scale of the deevelopment: 
			//TasksAbove = intervals have negative y translation
			//It is inversed down the timeband. This value is neeed for the rendering functions
			float taskLimitPosition = (doc.Style.DefaultTaskSettings.TasksAboveTimeband
				? maxTaskBottom
				: minTaskTop) ?? 0.0f;
			// taskLimitPosition is the bottom edge measured above when tasks sit above the
			// timeband and the top edge otherwise, falling back to 0 when the measurement left it
			// null. Placement in TranslateTaskElements starts from this edge.
			TranslateTaskElements(slide, doc, task, themeFontName, map, taskLimitPosition, isPlusEdition);

			//Now, after we translated the task to its final settings,
			//We measure the change in the top-boundary coordinated of the task
			//Step I: find the task's elements top-boundary (only visible elements)
			float? newMinTaskTop = null;
			float? newMaxTaskBottom = null;
			// Same measurement on the same shapes after placement, so the difference reflects only
			// what TranslateTaskElements moved.
			CalculateMinMaxPosition_ForCurrentTask(map, ref newMinTaskTop, ref newMaxTaskBottom);
			float deltaAdjustment = 0;
			// Above the timeband the top edge is compared, below it the bottom edge. Example:
			// tasks below with a bottom going from 200 to 215 give 15; tasks above with a top
			// going from 100 to 88 give -12. If either value is null the lifted subtraction yields
			// null and the adjustment is 0.
			if (doc.Style.DefaultTaskSettings.TasksAboveTimeband)
			{
				var delta = newMinTaskTop - minTaskTop;
				deltaAdjustment = delta ?? 0;
			}
			else
			{
				var delta = newMaxTaskBottom - maxTaskBottom;
				deltaAdjustment = delta ?? 0;
			}

			//Step II. We need to push the later tasks deltaAdjustment down/up
			if (deltaAdjustment != 0)
			{
				int taskIter;
				if (doc.Style.DefaultTaskSettings.TasksAboveTimeband)
				{
					// Later tasks are those with lower Index when tasks sit above the timeband and
					// higher Index otherwise. This order must match the one rebuilt in
					// TranslateTasksPosition_WithDeltaValue so that taskIter + 1 points at the
					// next task there.
					taskIter = doc.VisibleTasks.OrderByDescending(i => i.Index).ToList().IndexOf(task);
				}
				else
				{
					taskIter = doc.VisibleTasks.OrderBy(i => i.Index).ToList().IndexOf(task);
				}
				// Example: four tasks with Index 0 to 3 below the timeband and this task at Index
				// 1 give taskIter 1, so positions 2 and 3 move; above the timeband the list is
				// 3,2,1,0, taskIter is 2 and only Index 0 moves. If IndexOf returns -1, startIndex
				// is 0 and every visible task is shifted.
				TranslateTasksPosition_WithDeltaValue(deltaAdjustment, taskIter + 1);
			}
		}

		/// <summary>
		/// Translates all the task elements according to the rendering map.
		/// </summary>
		/// <param name="slide"></param>
		/// <param name="doc"></param>
		/// <param name="task"></param>
		/// <param name="themeFontName"></param>
		/// <param name="map"></param>
		/// <param name="taskLimitPosition"></param>
		/// <param name="isPlusEdition"></param>
		static void TranslateTaskElements(Slide slide, OtlDocument doc, Task task, string themeFontName, TaskMap map, float taskLimitPosition, bool isPlusEdition )
		{
			// The segment bar's current geometry supplies the horizontal bounds for every element,
			// and its Top as read here is kept in intervalTopPosition to detect at the end whether
			// the bar moved.
			var segshape = PptUtils.GetShapeByNameSafe(map.SegmentShapeName);

			var intervalTopPosition = segshape.Top;
			var intervalLeftPosition = segshape.Left;
			// The running top starts at the edge measured by the caller, not at the segment's Top,
			// and is passed by ref through every placement step below, each of which may advance
			// it.
			var intervalTopPosition_BeforeRendering = taskLimitPosition;
			var intervalRightPosition = segshape.Left + segshape.Width;

			// Shape height comes from the task's own settings, while width is taken from the
			// rendered segment.
			var taskShapeHeight = task.CustomSettings.ShapeHeight;
			var taskShapeWidth = segshape.Width;
			var tasksAboveTimeband = doc.Style.DefaultTaskSettings.TasksAboveTimeband;

			AdjustIntervalTopPositionLegacyForTasksAbove(ref intervalTopPosition_BeforeRendering, tasksAboveTimeband, task.CustomSettings.ShapeHeight);

			// Checked before any element moves; when it reports true, the matching post-render
			// step runs at the end of this method.
			var isLongElement = PrerenderTaskTest_IsCenteredElementWiderThenTaskShape(slide, doc, task, taskShapeWidth, isPlusEdition);

			// Five passes, each placing only the elements whose style position maps to that pass:
			// one outer group, then the bar at the running top, then the three inside groups, then
			// the other outer group. TasksAboveTimeband swaps which outer group comes first.
			// Because the running top is shared by ref, reordering these calls changes where the
			// bar and every later group end up.
			TranslateTaskElements_ByPosition(slide, doc, task, intervalRightPosition, intervalLeftPosition, ref
			intervalTopPosition_BeforeRendering, taskShapeHeight, taskShapeWidth, themeFontName, map, tasksAboveTimeband ? TaskElementsRenderingOrder.BelowTimeband : TaskElementsRenderingOrder.AboveTimeband);
			// The bar is set to wherever the first pass left the running top and resized to the
			// task's configured height.
			TranslateTaskShape(map, intervalTopPosition_BeforeRendering, taskShapeHeight);
			TranslateTaskElements_ByPosition(slide, doc, task, intervalRightPosition, intervalLeftPosition, ref
			intervalTopPosition_BeforeRendering, taskShapeHeight, taskShapeWidth, themeFontName, map, TaskElementsRenderingOrder.InsideTop);
			TranslateTaskElements_ByPosition(slide, doc, task, intervalRightPosition, intervalLeftPosition, ref
			intervalTopPosition_BeforeRendering, taskShapeHeight, taskShapeWidth, themeFontName, map, TaskElementsRenderingOrder.InsideCenter);
			TranslateTaskElements_ByPosition(slide, doc, task, intervalRightPosition, intervalLeftPosition, ref
			intervalTopPosition_BeforeRendering, taskShapeHeight, taskShapeWidth, themeFontName, map, TaskElementsRenderingOrder.InsideBottom);
			TranslateTaskElements_ByPosition(slide, doc, task, intervalRightPosition, intervalLeftPosition, ref
			intervalTopPosition_BeforeRendering, taskShapeHeight, taskShapeWidth, themeFontName, map, tasksAboveTimeband ? TaskElementsRenderingOrder.AboveTimeband : TaskElementsRenderingOrder.BelowTimeband);
	
			// Runs after all passes so it works on the final positions; it may change the running
			// top once more, and the horizontal connector below uses that final value.
			CorrectElementsTopPosition(slide, doc, map, task, taskLimitPosition, ref intervalTopPosition_BeforeRendering);

			//There are two cases when two elements might be displayed in the same position: left datetext+ taskduraation and 
			//righdate + percentage. When they might appear together, we need to have them side by side
			if (doc.Style.TasksTextAndDateAreCentered())
			{
				// Runs only when the style centers task text and dates, and gets the names of the
				// shapes that may land on the same spot inside the segment so they can be set side
				// by side.
				AdjustTaskShapesForTwoElementsInside(slide, doc, task, map.TitleShapeName, map.LeftDateShapeName,
					map.SegmentShapeName, map.DurationTextShapeName, map.OutsidePercentageShapeName);
			}
			// Example: a running top of 120 and a shape height of 20 put the connector's Top at
			// 130.
			Translate_TaskHorizontalConnector(slide, doc, task,map, intervalTopPosition_BeforeRendering,
				taskShapeHeight, intervalLeftPosition);

			var hSegment = PptUtils.GetShapeByNameSafe(map.SegmentShapeName);
			// The bar is fetched again because its Top may have changed since it was first read;
			// vertical connectors follow only when it moved, by the difference from the original
			// Top. The test is an exact float comparison.
			if (intervalTopPosition != hSegment.Top)
			{
				float delta = hSegment.Top - intervalTopPosition;
				Translate_TaskVerticalConnectors(map, delta);
			}

			if (isLongElement)
			{
				PostRenterTaskTest_IsCenteredElementWiderThenTaskShape(doc, task);
			}
		}

		/// <summary>
		/// Sets the bar's Top and Height directly; Left and Width stay as rendered.
		/// </summary>
		static void TranslateTaskShape(TaskMap taskMap, float taskTop, float taskShapeHeight)
		{
			var taskShape = PptUtils.GetShapeByNameSafe(taskMap.SegmentShapeName);
			taskShape.Top = taskTop;
			taskShape.Height = taskShapeHeight;
		}

		/// <summary>
		/// Translates all the 'flying' elements of a task according to a custom layout.
		/// </summary>
		/// <param name="slide"></param>
		/// <param name="doc"></param>
		/// <param name="task"></param>
		/// <param name="intervalRightPosition"></param>
		/// <param name="intervalLeftPosition"></param>
		/// <param name="intervalTopPosition"></param>
		/// <param name="intervalHeight"></param>
		/// <param name="intervalWidth"></param>
		/// <param name="themeFontName"></param>
		/// <param name="taskMap"></param>
		/// <param name="elementPosition"></param>
		static void TranslateTaskElements_ByPosition(
					Slide slide, OtlDocument doc, Task task, float intervalRightPosition
				, float intervalLeftPosition, ref float intervalTopPosition, float intervalHeight
				, float intervalWidth, string themeFontName, TaskMap taskMap
				, TaskElementsRenderingOrder elementPosition)
		{
			// Each pass compares the document style's title, date, duration and percentage
			// settings with one value per element. The initial values equal the AboveTimeband
			// case, so a pass value with no case behaves like AboveTimeband.
			IntervalTextPosition? IntervalTextPosition_Compare = IntervalTextPosition.AboveStart;
			IntervalDatePosition? IntervalDatePosition_Compare = IntervalDatePosition.AboveStart;
			TaskDurationPosition? TaskDurationPosition_Compare = TaskDurationPosition.AboveCenter;
			TaskPercentageCompletedPosition? TaskPercentageCompletedPosition_Compare = TaskPercentageCompletedPosition.AboveCenter;
			// Example: with TasksAboveTimeband false the BelowTimeband pass runs last, so a title
			// set to BelowStart is placed after the bar and all inside elements.
			switch (elementPosition)
			{
				case (TaskElementsRenderingOrder.AboveTimeband):
					IntervalTextPosition_Compare = IntervalTextPosition.AboveStart;
					IntervalDatePosition_Compare = IntervalDatePosition.AboveStart;
					TaskDurationPosition_Compare = TaskDurationPosition.AboveCenter;
					TaskPercentageCompletedPosition_Compare = TaskPercentageCompletedPosition.AboveCenter;
					break;

				case (TaskElementsRenderingOrder.BelowTimeband):
					IntervalTextPosition_Compare = IntervalTextPosition.BelowStart;
					IntervalDatePosition_Compare = IntervalDatePosition.BelowStart;
					TaskDurationPosition_Compare = TaskDurationPosition.BelowShape;
					TaskPercentageCompletedPosition_Compare = TaskPercentageCompletedPosition.BelowCenter;
					break;

				case (TaskElementsRenderingOrder.InsideTop):
					IntervalTextPosition_Compare = IntervalTextPosition.InsideTop;
					IntervalDatePosition_Compare = IntervalDatePosition.OutsideStart;
					TaskDurationPosition_Compare = TaskDurationPosition.InsideTop;
					TaskPercentageCompletedPosition_Compare = TaskPercentageCompletedPosition.InsideTop;
					break;

				// The pairing does not follow the names: the InsideCenter pass takes AboveCenter
				// titles and WideInsideOutside dates, and the InsideBottom pass takes InsideCenter
				// titles and dates.
				case (TaskElementsRenderingOrder.InsideCenter):
					IntervalTextPosition_Compare = IntervalTextPosition.AboveCenter;
					IntervalDatePosition_Compare = IntervalDatePosition.WideInsideOutside;
					TaskDurationPosition_Compare = TaskDurationPosition.InsideCenter;
					TaskPercentageCompletedPosition_Compare = TaskPercentageCompletedPosition.InsideCenter;
					break;

				case (TaskElementsRenderingOrder.InsideBottom):
					IntervalTextPosition_Compare = IntervalTextPosition.InsideCenter;
					IntervalDatePosition_Compare = IntervalDatePosition.InsideCenter;
					TaskDurationPosition_Compare = TaskDurationPosition.InsideBottom;
					TaskPercentageCompletedPosition_Compare = TaskPercentageCompletedPosition.InsideBottom;
					break;
			}

			// A title set to InsideBottom is placed in the InsideTop pass together with InsideTop
			// titles. Each title value matches at most one pass; a value matching none leaves the
			// title where it is.
			if (doc.Style.DefaultTaskSettings.IntervalTextPosition == IntervalTextPosition_Compare
						|| (IntervalTextPosition_Compare == IntervalTextPosition.InsideTop && doc.Style.DefaultTaskSettings.IntervalTextPosition == IntervalTextPosition.InsideBottom))
			{
				Translate_TaskTitle(slide, taskMap, doc, task, themeFontName, ref intervalTopPosition, intervalLeftPosition, intervalHeight, intervalWidth);
			}
			// SplitInsideOutside dates are placed in the OutsideStart pass. A None setting matches
			// every pass, so Translate_TaskDate runs five times and hides both date shapes each
			// time.
			if (doc.Style.DefaultTaskSettings.IntervalDatePosition == IntervalDatePosition_Compare
						|| (IntervalDatePosition_Compare == IntervalDatePosition.OutsideStart && doc.Style.DefaultTaskSettings.IntervalDatePosition == IntervalDatePosition.SplitInsideOutside)
						|| doc.Style.DefaultTaskSettings.IntervalDatePosition == IntervalDatePosition.None)
			{
				Translate_TaskDate(slide, taskMap, doc, task, intervalLeftPosition, ref intervalTopPosition, intervalRightPosition, intervalHeight, themeFontName, doc.CultureInfo);
			}
			// Duration and percentage are matched against the document style only; a setting
			// outside the five compared values, such as None, is never placed by this method.
			if (doc.Style.DefaultTaskSettings.DurationPosition == TaskDurationPosition_Compare)
			{
				Translate_TaskDuration(slide, taskMap, doc, task, themeFontName, ref intervalTopPosition, intervalLeftPosition, intervalRightPosition, intervalHeight);
			}
			if (doc.Style.DefaultTaskSettings.PercentageCompletedPosition == TaskPercentageCompletedPosition_Compare)
			{
				Translate_TaskPercentageCompleted(slide, taskMap, doc, task, themeFontName, ref intervalTopPosition, intervalLeftPosition, intervalRightPosition, intervalHeight, intervalWidth);
			}
		}


		/// <summary>
		/// Translates the interval name shape of an interval.
		/// </summary>
		/// <param name="slide"></param>
		/// <param name="taskMap"></param>
		/// <param name="doc"></param>
		/// <param name="task"></param>
		/// <param name="themeFont"></param>
		/// <param name="taskTop"></param>
		/// <param name="taskLeft"></param>
		/// <param name="taskShapeHeight"></param>
		/// <param name="taskShapeWidth"></param>
		static void Translate_TaskTitle(Slide slide, TaskMap taskMap, OtlDocument doc, Task task
				, string themeFont, ref float taskTop, float taskLeft, float taskShapeHeight, float taskShapeWidth)
		{
			var title = PptUtils.GetShapeByNameSafe(taskMap.TitleShapeName);
			// The font is applied on every call, even for a position that has no case below and so
			// is not moved.
			SetShapeFont(title, task.CustomSettings.TitleFontSettings, themeFont);

			switch (doc.Style.DefaultTaskSettings.IntervalTextPosition)
			{
				// InsideTop and InsideBottom share the same left-aligned adjuster; AboveCenter is
				// anchored at the segment's right edge, taskLeft + taskShapeWidth.
				case (IntervalTextPosition.InsideTop):
					AdjustTaskTitleShape_LeftPosition(slide, title,  doc, task, themeFont, ref taskTop, taskLeft, taskShapeHeight);
					break;

				case (IntervalTextPosition.InsideBottom):
					AdjustTaskTitleShape_LeftPosition(slide, title, doc, task, themeFont, ref taskTop, taskLeft, taskShapeHeight);
					break;

				case (IntervalTextPosition.InsideCenter):
					AdjustTaskTitleShape_CenterPosition(slide, title, doc, task, themeFont, ref taskTop, taskLeft, taskShapeHeight, taskShapeWidth);
					break;

				case (IntervalTextPosition.AboveCenter):
					AdjustTaskTitleShape_RightPosition(slide, title, doc, task, themeFont, ref taskTop, taskLeft + taskShapeWidth, taskShapeHeight);
					break;

				case (IntervalTextPosition.AboveStart):
					AdjustTaskTitleShape_AbovePosition(slide, title, doc, task, themeFont, ref taskTop, taskLeft);
					break;

				case (IntervalTextPosition.BelowStart):
					AdjustTaskTitleShape_BelowPosition(slide, title, doc, task, themeFont, ref taskTop, taskLeft, taskShapeHeight);
					break;

				default:
				break;
			}
		}

		/// <summary>
		/// Translates the date shape(s) of an interval.
		/// </summary>
		/// <param name="slide"></param>
		/// <param name="taskMap"></param>
		/// <param name="doc"></param>
		/// <param name="task"></param>
		/// <param name="taskLeft"></param>
		/// <param name="taskTop"></param>
		/// <param name="taskRight"></param>
		/// <param name="taskHeight"></param>
		/// <param name="themeFontName"></param>
		/// <param name="cultureInfo"></param>
		static void Translate_TaskDate(Slide slide, TaskMap taskMap, OtlDocument doc, Task task
				, float taskLeft, ref float taskTop, float taskRight, float taskHeight
				, string themeFontName, System.Globalization.CultureInfo cultureInfo)
		{
			var leftDateShape = PptUtils.GetShapeByNameSafe(taskMap.LeftDateShapeName);
			var rightDateShape = PptUtils.GetShapeByNameSafe(taskMap.RightDateShapeName);

			switch (doc.Style.DefaultTaskSettings.IntervalDatePosition)
			{
				case (IntervalDatePosition.OutsideStart):
					AdjustTaskDateShape_LeftPosition(slide, leftDateShape, rightDateShape
					, task, themeFontName, ref taskTop
					, taskLeft, taskHeight, cultureInfo);
					break;

				case (IntervalDatePosition.SplitInsideOutside):
					AdjustTaskDateShape_SplitPosition(slide, leftDateShape, rightDateShape
					, task, themeFontName, ref taskTop, taskLeft, taskHeight, taskRight
					, cultureInfo);
					break;

				case (IntervalDatePosition.WideInsideOutside):
					AdjustTaskDateShape_RightPosition(slide, leftDateShape, rightDateShape
					, task , themeFontName, ref taskTop, taskLeft, taskHeight, taskRight
					, cultureInfo);
					break;

				case (IntervalDatePosition.None):
					// Hiding needs both lookups to have found a shape; a null result would throw
					// here.
					leftDateShape.Visible = MsoTriState.msoFalse;
					rightDateShape.Visible = MsoTriState.msoFalse;
					break;

				case (IntervalDatePosition.InsideCenter):
					// taskTop is passed by value here, so inside-center dates never advance the
					// running top for the elements placed after them.
					AdjustTaskDateShape_InsidePosition(slide, leftDateShape, rightDateShape
					, task, themeFontName, taskTop, taskLeft, taskHeight
					, taskRight, cultureInfo);
					break;

				case (IntervalDatePosition.AboveStart):
					AdjustTaskDateShape_AbovePosition(slide, leftDateShape
					, rightDateShape, doc, task, themeFontName, ref taskTop, taskLeft
					, taskHeight, taskRight, cultureInfo);
					break;

				case (IntervalDatePosition.BelowStart):
					AdjustTaskDateShape_BelowPosition(slide, leftDateShape
					, rightDateShape, doc, task, themeFontName, ref taskTop, taskLeft
					, taskHeight, taskRight, cultureInfo);
					break;

				default:
					// Every value that TranslateTaskElements_ByPosition lets through has a case
					// above; any other value throws.
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Translates the duration shape(s) of an interval.
		/// </summary>
		/// <param name="slide"></param>
		/// <param name="taskMap"></param>
		/// <param name="doc"></param>
		/// <param name="task"></param>
		/// <param name="themeFontName"></param>
		/// <param name="intervalTopPosition"></param>
		/// <param name="intervalLeftPosition"></param>
		/// <param name="intervalRightPosition"></param>
		/// <param name="intervalHeight"></param>
		static void Translate_TaskDuration(Slide slide, TaskMap taskMap, OtlDocument doc, Task task
				, string themeFontName, ref float intervalTopPosition, float intervalLeftPosition
				, float intervalRightPosition, float intervalHeight)
		{
			// Returns without touching the duration shape when duration is switched off in the
			// style.
			if (doc.Style.DefaultTaskSettings.DurationPosition == TaskDurationPosition.None)
			{
				return;
			}

			var durationShape = PptUtils.GetShapeByNameSafe(taskMap.DurationTextShapeName);
			AdjustTaskDurationShape_ByPosition(slide, durationShape, doc, task, themeFontName
					, ref intervalTopPosition, intervalLeftPosition, intervalHeight, intervalRightPosition);
		}

		/// <summary>
		/// Translates the percentage completed shape(s) of an interval.
		/// </summary>
		/// <param name="slide"></param>
		/// <param name="taskMap"></param>
		/// <param name="doc"></param>
		/// <param name="task"></param>
		/// <param name="themeFontName"></param>
		/// <param name="intervalTopPosition"></param>
		/// <param name="intervalLeftPosition"></param>
		/// <param name="intervalRightPosition"></param>
		/// <param name="intervalHeight"></param>
		/// <param name="intervalWidth"></param>
		static void Translate_TaskPercentageCompleted(Slide slide, TaskMap taskMap, OtlDocument doc
				, Task task, string themeFontName, ref float intervalTopPosition
				, float intervalLeftPosition, float intervalRightPosition
				, float intervalHeight, float intervalWidth)
		{
			// This guard reads the task's own percentage setting, whereas the pass that led here
			// matched the document style setting. Both percentage shapes are then looked up and
			// handed on together.
			if (task.CustomSettings.PercentageCompletedPosition == TaskPercentageCompletedPosition.None)
			{
				return;
			}

			var percentageInside = PptUtils.GetShapeByNameSafe(taskMap.InsidePercentageShapeName);
			var percentageOutside = PptUtils.GetShapeByNameSafe(taskMap.OutsidePercentageShapeName);
			AdjustTaskPercentageCompletedShape_ByPosition(slide, doc, task
					, percentageInside, percentageOutside, intervalLeftPosition
					, ref intervalTopPosition, intervalRightPosition, intervalHeight
					, intervalWidth, themeFontName, taskMap);
		}

		static void Translate_TaskHorizontalConnector(Slide slide, OtlDocument doc, Task task, TaskMap taskMap, float intervalTop, float intervalHeight, float intervalLeftPosition)
		{
			var hConnecror = PptUtils.GetShapeByNameSafe(taskMap.HorizontalConnectorShapeName);
			// Top is set only when the connector exists; the adjust call receives the lookup
			// result either way.
			if(hConnecror != null) hConnecror.Top = intervalTop + (intervalHeight / 2);
			AdjustTaskHorizontalConnectorShape(slide, doc, task, taskMap, hConnecror, intervalLeftPosition);
		}

		static void Translate_TaskVerticalConnectors(TaskMap taskMap, float delta)
		{
			var vConnectorLeft = PptUtils.GetShapeByNameSafe(taskMap.VerticalLeftConnectorShapeName);
			var vConnectorRight = PptUtils.GetShapeByNameSafe(taskMap.VerticalRightConnectorShapeName);

			if (vConnectorLeft != null)
			{
				// Above the timeband the top edge moves by delta and the height shrinks by the
				// same amount, keeping the bottom edge fixed: delta -10 takes Top 50 to 40 and
				// Height 30 to 40, bottom still 80. Below the timeband only the height changes, so
				// the top edge stays and the bottom edge moves by delta.
				if (PresentationDom.CurrentDocument.Style.DefaultTaskSettings.TasksAboveTimeband)
				{
					vConnectorLeft.Top += delta;
					vConnectorLeft.Height -= delta;
				}
				else
				{
					vConnectorLeft.Height += delta;
				}
			}
			if (vConnectorRight != null)
			{
				if (PresentationDom.CurrentDocument.Style.DefaultTaskSettings.TasksAboveTimeband)
				{
					vConnectorRight.Top += delta;
					vConnectorRight.Height -= delta;
				}
				else
				{
					vConnectorRight.Height += delta;
				}
			}
		}

		public static void TranslateTasksPosition_WithDeltaValue(float delta, int startIndex)
		{
		      // Rebuilds the order TranslateSingleTaskElements used to find startIndex: ascending
		      // Index, reversed when tasks sit above the timeband. A startIndex at or past the
		      // count moves nothing.
		      var lstIntervals = PresentationDom.CurrentDocument.VisibleTasks.ToList();
					lstIntervals = lstIntervals.OrderBy(i => i.Index).ToList();
					if (PresentationDom.CurrentDocument.Style.DefaultTaskSettings.TasksAboveTimeband) lstIntervals.Reverse();
					for (var taskIter = startIndex; taskIter < lstIntervals.Count; taskIter++)
					{
						// A task with no map entry is logged and ends the whole loop, so the tasks
						// after it are not shifted either; a missing title or segment shape does
						// the same.
						var taskMap = PresentationDom.CurrentDocument.RenderingMap.Tasks.SingleOrDefault(i => i.TaskId == lstIntervals[taskIter].InternalId);
						if (taskMap == null)
						{
							Logger.ErrorFormat("Cannot apply task position change, unknown task id:{0}", lstIntervals[taskIter].InternalId);
							return;
						}
						var nameShape = PptUtils.GetShapeByNameSafe(taskMap.TitleShapeName);
							if (nameShape == null) { Logger.ErrorFormat("Cannot apply task position change, unknown shape name:{0}", taskMap.TitleShapeName); return; }
						var segmentShape = PptUtils.GetShapeByNameSafe(taskMap.SegmentShapeName);
							if (segmentShape == null) { Logger.ErrorFormat("Cannot apply task position change, unknown shape name:{0}", taskMap.SegmentShapeName); return; }
						// The remaining shapes are optional and shifted only when the lookup finds
						// them.
						var leftrDateShape = PptUtils.GetShapeByNameSafe(taskMap.LeftDateShapeName);
						var rightDateShape = PptUtils.GetShapeByNameSafe(taskMap.RightDateShapeName);
						var durationShape = PptUtils.GetShapeByNameSafe(taskMap.DurationTextShapeName);
						var connectorShape = PptUtils.GetShapeByNameSafe(taskMap.HorizontalConnectorShapeName);
						var outsidePercentageShape = PptUtils.GetShapeByNameSafe(taskMap.OutsidePercentageShapeName);
						var insidePercentageShape = PptUtils.GetShapeByNameSafe(taskMap.InsidePercentageShapeName);
						
						nameShape.Top = nameShape.Top + delta;
						segmentShape.Top = segmentShape.Top + delta;
						if (leftrDateShape != null) leftrDateShape.Top = leftrDateShape.Top + delta;
						if (rightDateShape != null) rightDateShape.Top = rightDateShape.Top + delta;
						if (durationShape != null) durationShape.Top = durationShape.Top + delta;
						if (connectorShape != null) connectorShape.Top = connectorShape.Top + delta;
						if (outsidePercentageShape != null) outsidePercentageShape.Top = outsidePercentageShape.Top + delta;
						if (insidePercentageShape != null) insidePercentageShape.Top = insidePercentageShape.Top + delta;
						// Unlike the shapes above, the vertical connectors are stretched rather
						// than moved when tasks are below the timeband, as
						// Translate_TaskVerticalConnectors shows.
						Translate_TaskVerticalConnectors(taskMap, delta);
					}
		}

		/// <summary>
		/// Gathers the seven shapes that make up the task's measured extent and lets
		/// RendererUtils.CheckMinMaxPosition fold each into the running minimum top and maximum
		/// bottom passed by ref. Callers start both at null. Connectors are not included, so moving
		/// them never changes the measured extent or the delta derived from it.
		/// </summary>
		static void CalculateMinMaxPosition_ForCurrentTask(TaskMap taskMap, ref float? _minTaskTop, ref float? _maxTaskBottom)
		{
			var nameShape = PptUtils.GetShapeByNameSafe(taskMap.TitleShapeName);
			var segmentShape = PptUtils.GetShapeByNameSafe(taskMap.SegmentShapeName);
			var leftDateTextShape = PptUtils.GetShapeByNameSafe(taskMap.LeftDateShapeName);
			var rightDateTextShape = PptUtils.GetShapeByNameSafe(taskMap.RightDateShapeName);
			var durationTextShape = PptUtils.GetShapeByNameSafe(taskMap.DurationTextShapeName);
			var outsidePercentageShape = PptUtils.GetShapeByNameSafe(taskMap.OutsidePercentageShapeName);
			var insidePercentageShape = PptUtils.GetShapeByNameSafe(taskMap.InsidePercentageShapeName);

			RendererUtils.CheckMinMaxPosition(nameShape, ref _minTaskTop, ref _maxTaskBottom);
			RendererUtils.CheckMinMaxPosition(segmentShape, ref _minTaskTop, ref _maxTaskBottom);
			RendererUtils.CheckMinMaxPosition(durationTextShape, ref _minTaskTop, ref _maxTaskBottom);
			RendererUtils.CheckMinMaxPosition(leftDateTextShape, ref _minTaskTop, ref _maxTaskBottom);
			RendererUtils.CheckMinMaxPosition(rightDateTextShape, ref _minTaskTop, ref _maxTaskBottom);
			RendererUtils.CheckMinMaxPosition(outsidePercentageShape, ref _minTaskTop, ref _maxTaskBottom);
			RendererUtils.CheckMinMaxPosition(insidePercentageShape, ref _minTaskTop, ref _maxTaskBottom);
		}
	}
}
