/*
 * Draws the "Today" marker: a small triangle on the top or bottom edge of the timeband at today's
 * x position, with a localized label beyond it, and keeps task shapes clear of that label.
 * Initialize computes today's position, records in _previousPosition which side an existing marker
 * sits on, reads the theme body font and decides whether today falls within the timeline.
 * RenderTodayMarker then adds both shapes and stores their names in the timeband map, which
 * DeleteTodayMarkerShapes uses to remove them. TranslateTaskShapes compares the configured marker
 * side with the previous one to move tasks by the label's extent.
 */
using System;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using MelneRia.ShapeFormatters;
using LanlaRo;
using LanlaRo.Mapping;
using Shape = Microsoft.Office.Interop.PowerPoint.Shape;

namespace MelneRia
{
	class TodayMarkerRenderer : TimebandRendererBase
	{
		private const int TodayMarkerShapeHeight = 11;
		private const int TodayMarkerShapeWidth = 10;
		private const int TodayMarkerTextShapeHeight = 16;
		private float? _elapsedMarkerPosition;
		/// <summary>
		/// Marker side found during Initialize from the shape already on the slide; used to undo
		/// the task shift applied for an earlier placement.
		/// </summary>
		private TodayMarkerPosition _previousPosition;
		private string _themeFontName;
		/// <summary>
		/// True only when the marker position is non-null and today is within the start and end
		/// dates, which lets RenderTodayMarker read _elapsedMarkerPosition.Value.
		/// </summary>
		private bool _todayIsWithinTimelineLimits;
		private Shape _todayMarkerShape;
		private Shape _todayTextShape;

		public TodayMarkerRenderer(Slide slide, OtlDocument document)
			: base(slide, document)
		{
		}

		/// <summary>
		/// With an 11-high triangle and a 16-high label, the label top sits 27.5 above the band top
		/// when on top, and its bottom lies 28.5 below the band bottom when below. So
		/// TopTasksVerticalOffset is always -27.5 and BottomTasksVerticalOffset 28.5, whatever the
		/// band size.
		/// </summary>
		private float TopTasksVerticalOffset { get { return TodayMarkerTextAboveTimebandTop - _bandYposition; } }
		private float BottomTasksVerticalOffset { get { return TodayMarkerTextBelowTimebandTop + TodayMarkerTextShapeHeight - (_bandYposition + _bandHeight); } }
		private float TodayMarkerTextBelowTimebandTop { get { return _bandYposition + _bandHeight + TodayMarkerShapeHeight - 2 + 3.5f; } }
		private float TodayMarkerTextAboveTimebandTop { get { return _bandYposition - (TodayMarkerShapeHeight + TodayMarkerTextShapeHeight + 4) + 3.5f; } }

		public void DeleteTodayMarkerShapes()
		{
			EnsureInitialized();

			DeleteShape(_map.Timeband.TodayMarkerShapeName);
			_map.Timeband.TodayMarkerShapeName = null;

			DeleteShape(_map.Timeband.TodayMarkerTextShapeName);
			_map.Timeband.TodayMarkerTextShapeName = null;
		}

		/// <summary>
		/// Top when the existing triangle lies above the band's top edge, Bottom otherwise; None
		/// when no name is stored or the shape is gone.
		/// </summary>
		private TodayMarkerPosition GetPreviousMarkerPosition()
		{
			if (String.IsNullOrWhiteSpace(_map.Timeband.TodayMarkerShapeName)) return TodayMarkerPosition.None;

			var todayMarkerShape = GetShapeByName(_map.Timeband.TodayMarkerShapeName);
			if (todayMarkerShape == null) return TodayMarkerPosition.None;

			return (todayMarkerShape.Top < _bandYposition) ? TodayMarkerPosition.Top : TodayMarkerPosition.Bottom;
		}

		/// <summary>
		/// Applies one shift to all task shapes, only when tasks sit on a side without milestones.
		/// Tasks above: Top gives +27.5, and leaving Top for None or Bottom gives -27.5. Tasks
		/// below: Bottom gives -28.5, and leaving Bottom gives +28.5. Any other case passes 0.
		/// </summary>
		public void TranslateTaskShapes()
		{
			var verticalOffset = 0f;

			if (_doc.Style.DefaultTaskSettings.TasksAboveTimeband && !_doc.HasMilestonesAboveTimeband())
			{
				switch (_doc.Style.TimelineSettings.TodayMarkerPosition)
				{
					case TodayMarkerPosition.Top:
						verticalOffset = -TopTasksVerticalOffset;
						break;
					case TodayMarkerPosition.None:
					case TodayMarkerPosition.Bottom:
						if (_previousPosition == TodayMarkerPosition.Top) verticalOffset = TopTasksVerticalOffset;
						break;
				}
			}
			else if (_doc.Style.DefaultTaskSettings.TasksBelowTimeband && !_doc.HasMilestonesBelowTimeband())
			{
				switch (_doc.Style.TimelineSettings.TodayMarkerPosition)
				{
					case TodayMarkerPosition.None:
					case TodayMarkerPosition.Top:
						if (_previousPosition == TodayMarkerPosition.Bottom) verticalOffset = BottomTasksVerticalOffset;
						break;
					case TodayMarkerPosition.Bottom:
						verticalOffset = -BottomTasksVerticalOffset;
						break;
				}
			}

			RendererV2.ShiftVerticallyAllTasksShapes(verticalOffset);
		}

		/// <summary>
		/// Per-task variant: shifts only tasks whose segment lies on the marker's side, by the
		/// matching offset; None does nothing.
		/// </summary>
		private void TranslateTaskShapesBasedOnCurrentPosition()
		{
			if (_doc.Style.TimelineSettings.TodayMarkerPosition == TodayMarkerPosition.None) return;

			foreach (var taskMap in _map.Tasks)
			{
				if (TaskShouldBeTranslated(taskMap, _doc.Style.TimelineSettings.TodayMarkerPosition))
				{
					var verticalOffset = (_doc.Style.TimelineSettings.TodayMarkerPosition == TodayMarkerPosition.Top)
						? TopTasksVerticalOffset
						: BottomTasksVerticalOffset;
					TranslateTask(taskMap, verticalOffset);
				}
			}
		}

		/// <summary>
		/// Undoes the per-task shift for the previous marker side by applying the negated offset.
		/// </summary>
		private void TranslateTaskShapesBasedOnPreviousPosition()
		{
			if (_previousPosition == TodayMarkerPosition.None) return;

			foreach (var taskMap in _map.Tasks)
			{
				if (TaskShouldBeTranslated(taskMap, _previousPosition))
				{
					var verticalOffset = (_previousPosition == TodayMarkerPosition.Top)
						? TopTasksVerticalOffset*-1
						: BottomTasksVerticalOffset*-1;
					TranslateTask(taskMap, verticalOffset);
				}
			}
		}

		/// <summary>
		/// Top selects tasks whose segment top is above the band top when no milestones are above;
		/// Bottom selects those below it when no milestones are below.
		/// </summary>
		private bool TaskShouldBeTranslated(TaskMap taskMap, TodayMarkerPosition todayMarkerPosition)
		{
			if (todayMarkerPosition == TodayMarkerPosition.None) return false;

			var shp = GetShapeByName(taskMap.SegmentShapeName);
			if (todayMarkerPosition == TodayMarkerPosition.Top && !_doc.HasMilestonesAboveTimeband())
			{
				return shp.Top < _bandYposition;
			}
			return todayMarkerPosition == TodayMarkerPosition.Bottom && !_doc.HasMilestonesBelowTimeband() && shp.Top > _bandYposition;
		}

		/// <summary>
		/// Vertical connectors change height instead of moving, so their top stays in place while
		/// their length follows the task.
		/// </summary>
		private void TranslateTask(TaskMap taskMap, float verticalOffset)
		{
			Shape shp;

			foreach (var shapeName in taskMap.GetAllShapesNamesExceptVerticalConnectors())
			{
				shp = GetShapeByName(shapeName);
				if (shp == null) continue;

				shp.Top += verticalOffset;
			}

			foreach (var shapeName in taskMap.GetVerticalConnectorsShapesNames())
			{
				shp = GetShapeByName(shapeName);
				if (shp == null) continue;

				shp.Height += verticalOffset;
			}
		}

		/// <summary>
		/// Same calculation as in ElapsedTimeRenderer: null when today is less than 2 units right
		/// of the band's left edge.
		/// </summary>
		private void CalcElapsedTimeMarkerPosition()
		{
			var xpos = CalcDateRenderingAbsolutePosition(DateTime.Today.AsUtcDate());
			_elapsedMarkerPosition = (xpos - _bandXposition < 2) ? (float?) null : xpos;
		}

		private float CalcDateRenderingAbsolutePosition(DateTime date)
		{
			var oProjSpan = date.Date - _actualStartDate.Date;
			var lintSpan = Convert.ToInt32(oProjSpan.TotalDays);
			var dblSize = OneDayRenderingWidth*lintSpan;
			return _bandXposition + dblSize;
		}

		public void RenderTodayMarker()
		{
			EnsureInitialized();

			if (_doc.Style.TimelineSettings.TodayMarkerIsVisible == false || !_todayIsWithinTimelineLimits) return;

			var renderOnTop = _doc.Style.TimelineSettings.TodayMarkerPosition == TodayMarkerPosition.Top;

			//marker shape

			var top = renderOnTop
				? _bandYposition + 1 - TodayMarkerShapeHeight
				: _bandYposition + _bandHeight - 1;
			// The triangle is 10 wide, so x - 5 centres it on today. On top it spans from 10 above
			// the band top to 1 inside it and is rotated 180; below, it starts 1 above the band
			// bottom.
			var left = _elapsedMarkerPosition.Value - 5;

			var markerShapeTextPosition = renderOnTop
				? TodayMarkerTextAboveTimebandTop
				: TodayMarkerTextBelowTimebandTop;

			_todayMarkerShape = _slide.Shapes.AddShape(MsoAutoShapeType.msoShapeIsoscelesTriangle, left, top, TodayMarkerShapeWidth, TodayMarkerShapeHeight);
			_todayMarkerShape.MarkAsOtlShape();
			_todayMarkerShape.Fill.Visible = MsoTriState.msoTrue;
			_todayMarkerShape.Fill.Solid();
			_todayMarkerShape.Shadow.Visible = MsoTriState.msoFalse;
			_todayMarkerShape.Rotation = renderOnTop ? 180 : 0;
			var color = Utils.GetRgb(_doc.Style.TimelineSettings.TodayMarkerColor, true);
			_todayMarkerShape.Fill.ForeColor.RGB = color;
			_todayMarkerShape.Line.Visible = MsoTriState.msoFalse;
			_todayMarkerShape.ZOrder(MsoZOrderCmd.msoBringToFront);

			_map.Timeband.TodayMarkerShapeName = _todayMarkerShape.Name;

			//today text

			var left2 = _elapsedMarkerPosition.Value - 22;
			// The text box starts 50 wide at x - 22, then autosizes to the text with no wrapping
			// or margins; HCenter afterwards aligns it with the triangle.
			_todayTextShape = _slide.Shapes.AddTextbox(MsoTextOrientation.msoTextOrientationHorizontal, left2, markerShapeTextPosition, 50, TodayMarkerTextShapeHeight);
			_todayTextShape.MarkAsOtlShape();
			_todayTextShape.TextFrame2.TextRange.ParagraphFormat.Bullet.Type = MsoBulletType.msoBulletNone;
			_todayTextShape.TextFrame2.AutoSize = MsoAutoSize.msoAutoSizeShapeToFitText;
			_todayTextShape.TextFrame2.WordWrap = MsoTriState.msoFalse;
			_todayTextShape.TextFrame2.MarginTop = _todayTextShape.TextFrame2.MarginBottom = _todayTextShape.TextFrame2.MarginLeft = _todayTextShape.TextFrame2.MarginRight = 0;
			_todayTextShape.TextFrame2.TextRange.Text = TodayMarkerText;

			var formatter = new DefaultShapeFormatter(_slide);
			// The theme body font captured in Initialize is passed along with the font settings.
			formatter.SetFont(_todayTextShape, _doc.Style.TimelineSettings.TodayMarkerFontSettings, _themeFontName);
			formatter.SetTextColor(_todayTextShape, _doc.Style.TimelineSettings.TodayMarkerFontSettings.ForegroundColor);
			_todayTextShape.HCenter(_todayMarkerShape);

			_map.Timeband.TodayMarkerTextShapeName = _todayTextShape.Name;
		}

		public string TodayMarkerText
		{
			get
			{
				// The label text is looked up for the document's culture each time the property is
				// read.
				var ls = new LocalizedStrings(_doc.CultureInfoName);
				return ls.Get("Today");
			}
		}

		#region TimebandRendererBase members

		public override bool Initialize()
		{
			SetTimebandPositionFieldsFromDocumentMap();

			CalcTimelineRenderingParameters();
			CalcElapsedTimeMarkerPosition();

			// Read from the map at Initialize time, so it reflects the marker on the slide before
			// any new one is drawn.
			_previousPosition = GetPreviousMarkerPosition();
			_themeFontName = PptThemeUtils.GetThemeFonts(PptUtils.GetParentPresentation(_slide)).BodyFont;
			_todayIsWithinTimelineLimits = _elapsedMarkerPosition.HasValue && _actualStartDate <= DateTime.Today && DateTime.Today <= _actualEndDate;

			return true;
		}

		#endregion
	}
}
