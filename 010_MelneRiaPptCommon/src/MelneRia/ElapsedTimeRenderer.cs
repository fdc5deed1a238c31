/*
 * Draws the elapsed-time band on a timeline slide: a translucent shape that runs from the left
 * edge of the timeband to today's position. It is drawn either as a thin strip 5 high on the
 * band's top or bottom edge, or as a thick overlay covering the full band height. Initialize
 * computes today's x coordinate once into _elapsedMarkerPosition, which RenderElapsedTime and both
 * drawing paths then read. RenderElapsedTime picks the path from the document's ElapsedTimeStyle
 * and afterwards brings milestone markers back to the front. The names of the created shapes are
 * written into the timeband map, which DeleteElapsedTimeShape later uses to remove them.
 */
using System;
using DataObjects;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using Microsoft.VisualBasic;
using MelneRia.ShapeFormatters;
using LanlaRo;
using LanlaRo.Mapping;
using Shape = Microsoft.Office.Interop.PowerPoint.Shape;

namespace MelneRia
{
	class ElapsedTimeRenderer : TimebandRendererBase
	{
		private const int PhasesElapsedRectangleDefaultHeight = 48;
		private const int TodayMarkerDefaultHeight = 7;
		/// <summary>
		/// Absolute x of today on the slide, or null when today lies less than 2 units right of the
		/// band's left edge; set during Initialize and read by every drawing method.
		/// </summary>
		private float? _elapsedMarkerPosition;

		public ElapsedTimeRenderer(Slide slide, OtlDocument document)
			: base(slide, document)
		{
		}

		/// <summary>
		/// A null result makes RenderElapsedTime draw nothing. Example: band x 100, today 10 days
		/// after the start date and 3 units per day gives 130; today on the start date gives 100, a
		/// gap of 0, so null.
		/// </summary>
		private void CalcElapsedTimeMarkerPosition()
		{
			var xpos = CalcDateRenderingAbsolutePosition(DateTime.Today.AsUtcDate());
			_elapsedMarkerPosition = (xpos - _bandXposition < 2) ? (float?)null : xpos;
		}

		/// <summary>
		/// Whole-day offset from the start date times the per-day width. Both dates are cut to
		/// midnight, so TotalDays is already a whole number before Convert.ToInt32. Dates before
		/// the start give a position left of the band.
		/// </summary>
		private float CalcDateRenderingAbsolutePosition(DateTime date)
		{
			var oProjSpan = date.Date - _actualStartDate.Date;
			var lintSpan = Convert.ToInt32(oProjSpan.TotalDays);
			var dblSize = OneDayRenderingWidth * lintSpan;
			return _bandXposition + dblSize;
		}

		/// <summary>
		/// Removes both the band shape and the Phases gradient rectangle and clears their names in
		/// the map, so a later render does not act on stale names.
		/// </summary>
		public void DeleteElapsedTimeShape()
		{
			DeleteShape(_map.Timeband.ElapsedRectangleShapeName);
			_map.Timeband.ElapsedRectangleShapeName = null;

			DeleteShape(_map.Timeband.ElapsedTimeShapeName);
			_map.Timeband.ElapsedTimeShapeName = null;
		}

		public void RenderElapsedTime()
		{
			EnsureInitialized();

			// Today outside the inclusive start–end range, or a null marker position, means
			// nothing is drawn; these checks come before the style switch so the .Value reads in
			// the drawing methods never meet null.
			var todayInsideTimebandBounds = _actualStartDate <= DateTime.Today && DateTime.Today <= _actualEndDate;

			if (_elapsedMarkerPosition.HasValue == false) return;
			if (todayInsideTimebandBounds == false) return;

			// Hidden returns before the z-order step; any style value not listed throws
			// ArgumentOutOfRangeException.
			switch (_doc.Style.TimelineSettings.ElapsedTimeStyle)
			{
				case ElapsedTimeStyle.Hidden:
					return;
				case ElapsedTimeStyle.Thick:
					RenderElapsedTimeThick();
					break;

				case ElapsedTimeStyle.Thin:
					RenderElapsedTimeThin();
					break;

				default:
					throw new ArgumentOutOfRangeException();
			}
			
			// The new elapsed shape is added on top of the slide's stack, so milestone markers are
			// raised above it again to stay visible.
			AjustMilestoneShapeZOrder();
		}

		/// <summary>
		/// Skips milestones with no marker name or whose shape is not on the slide; a null
		/// milestone list does nothing.
		/// </summary>
		private void AjustMilestoneShapeZOrder()
		{
			if (_map.Milestones != null)
			{
				Shape shp;
				foreach (var milestone in _map.Milestones)
				{
					if (!String.IsNullOrWhiteSpace(milestone.MarkerShapeName))
					{
						shp = GetShapeByName(milestone.MarkerShapeName);
						if (shp != null)
						{
							shp.ZOrder(MsoZOrderCmd.msoBringToFront);
						}
					}
				}
			}
		}

		private void RenderElapsedTimeThin()
		{
			// The strip sits on the band's top edge for TodayMarkerPosition.Top; for any other
			// setting its bottom lies on the band's bottom edge.
			var top = (_doc.Style.TimelineSettings.TodayMarkerPosition == TodayMarkerPosition.Top) ? _bandYposition : _bandYposition + _bandHeight - 5;
			var left = (_doc.TimeLineType == TimeLineType.Chevron16by9) ? _bandXposition + 16.56f : _bandXposition;

			// Width reaches 0.6 past today's x. Example: band x 100, marker 160 gives 60.6 wide,
			// or 44.04 for Chevron16by9, whose left is 116.56.
			var width = _elapsedMarkerPosition.Value - left + 0.6f;
			var height = 5;

			MsoAutoShapeType autoShapeType;

			// Shape kind per timeline type; the same mapping is repeated in
			// RenderElapsedTimeThick, so a new TimeLineType must be added to both or rendering
			// throws.
			switch (_doc.TimeLineType)
			{
				case TimeLineType.Plain:
					autoShapeType = MsoAutoShapeType.msoShapeRectangle;
					break;

				case TimeLineType.Classic4by3:
					autoShapeType = MsoAutoShapeType.msoShapeRectangle;
					break;

				case TimeLineType.Intervals:
					autoShapeType = MsoAutoShapeType.msoShapeRoundRectangle;
					break;

				case TimeLineType.Phases:
					autoShapeType = MsoAutoShapeType.msoShapeRectangle;
					break;

				case TimeLineType.Chevron16by9:
					autoShapeType = MsoAutoShapeType.msoShapeRoundRectangle;
					break;

				case TimeLineType.Chevron16by9Cyan:
					autoShapeType = MsoAutoShapeType.msoShapeSnip2DiagRectangle;
					break;

				case TimeLineType.Chevron16by9Simple:
					autoShapeType = MsoAutoShapeType.msoShapeRound2DiagRectangle;
					break;

				default:
					throw new ArgumentOutOfRangeException();
			}

			var shp = _slide.Shapes.AddShape(autoShapeType, left, top, width, height);
			shp.MarkAsOtlShape();
			shp.Fill.Visible = MsoTriState.msoTrue;
			shp.Shadow.Visible = MsoTriState.msoFalse;
			// Adjustments[1] sets the corner rounding or snip size of the rounded and snipped
			// autoshapes chosen above.
			if (_doc.TimeLineType == TimeLineType.Intervals)
			{
				shp.Adjustments[1] = 0.3f;
			}
			if (_doc.TimeLineType == TimeLineType.Chevron16by9Cyan)
			{
				shp.Adjustments[1] = 1f;
				shp.Width = shp.Width - 5; //10 pixels wide doesn't work fine, so subtract on this line and bellow.
				shp.Left = shp.Left + 5;
			}
			if (_doc.TimeLineType == TimeLineType.Chevron16by9Simple)
			{
				shp.Adjustments[1] = 1f;
			}
			// The thin strip is 25% transparent, while the thick overlay uses 70%.
			shp.Fill.Transparency = 0.25f;
			IShapeFormatter sf = ShapeFormatterFactory.Create(_doc.TimeLineType, _slide);
			sf.SetColor(shp, _doc.Style.TimelineSettings.ElapsedTimeColor, true);
			shp.Line.Visible = MsoTriState.msoFalse;

			// This stored name is what DeleteElapsedTimeShape removes later.
			_map.Timeband.ElapsedTimeShapeName = shp.Name;

			// Optional bevel for 3D styles: the thin strip uses depth 0.3 with inset 7, and the
			// thick overlay uses depth 11 with inset 1.
			if(_doc.Style.TimelineSettings.Has3DEffect){
				shp.ThreeD.BevelTopType = MsoBevelType.msoBevelCircle;
				shp.ThreeD.PresetLighting = MsoLightRigType.msoLightRigThreePoint;
				shp.ThreeD.PresetMaterial = MsoPresetMaterial.msoMaterialWarmMatte;
				shp.ThreeD.BevelTopInset = 7.0f;
				shp.ThreeD.BevelTopDepth = 0.3f;
				shp.ThreeD.LightAngle = 0;
			}
		}

		private void RenderElapsedTimeThick()
		{
			MsoAutoShapeType autoShapeType;

			switch (_doc.TimeLineType)
			{
				case TimeLineType.Plain:
					autoShapeType = MsoAutoShapeType.msoShapeRectangle;
					break;

				case TimeLineType.Classic4by3:
					autoShapeType = MsoAutoShapeType.msoShapeRectangle;
					break;

				case TimeLineType.Intervals:
					autoShapeType = MsoAutoShapeType.msoShapeRoundRectangle;
					break;

				case TimeLineType.Phases:
					autoShapeType = MsoAutoShapeType.msoShapeRectangle;
					break;

				case TimeLineType.Chevron16by9:
					autoShapeType = MsoAutoShapeType.msoShapeRoundRectangle;
					break;

				case TimeLineType.Chevron16by9Cyan:
					autoShapeType = MsoAutoShapeType.msoShapeSnip2DiagRectangle;
					break;

				case TimeLineType.Chevron16by9Simple:
					autoShapeType = MsoAutoShapeType.msoShapeRound2DiagRectangle;
					break;

				default:
					throw new ArgumentOutOfRangeException();
			}

			// The overlay spans from the band's left edge to today's x at full band height; for
			// example, band x 100 and marker 160 give 60 wide.
			var width = _elapsedMarkerPosition.Value - _bandXposition;
			var shp = _slide.Shapes.AddShape(autoShapeType, _bandXposition, _bandYposition, width, _bandHeight);
			shp.MarkAsOtlShape();

			IShapeFormatter sf = ShapeFormatterFactory.Create(_doc.TimeLineType, _slide);
			sf.SetColor(shp, _doc.Style.TimelineSettings.ElapsedTimeColor, true);
			shp.Line.Visible = MsoTriState.msoFalse;
			shp.Fill.Transparency = 0.7f;
			shp.Fill.Visible = MsoTriState.msoTrue;
			shp.Fill.Solid();
			shp.Shadow.Visible = MsoTriState.msoFalse;


			// For Chevron16by9 the minimum width of 37 can push the overlay past today's x when
			// today is close to the start date.
			if (_doc.TimeLineType == TimeLineType.Chevron16by9)
			{
				shp.Adjustments[1] = 100;
				if (shp.Width < 37) //less than 37 pixels, the chevron takes over all the space
				{
					shp.Width = 37;
				}
			}

			if (_doc.TimeLineType == TimeLineType.Chevron16by9Cyan)
			{
				MakeAjustmentsForModernTimeline(shp);
			}

			if (_doc.TimeLineType == TimeLineType.Chevron16by9Simple)
			{
				MakeAjustmentsForLeafTimeline(shp);
			}

			if (_doc.Style.TimelineSettings.Has3DEffect)
			{
				shp.ThreeD.BevelTopType = MsoBevelType.msoBevelCircle;
				shp.ThreeD.PresetLighting = MsoLightRigType.msoLightRigThreePoint;
				shp.ThreeD.PresetMaterial = MsoPresetMaterial.msoMaterialWarmMatte;
				shp.ThreeD.BevelTopInset = 1.0f;
				shp.ThreeD.BevelTopDepth = 11.0f;
				shp.ThreeD.LightAngle = 0;
			}

			_map.Timeband.ElapsedTimeShapeName = shp.Name;

			// Phases also gets a second, gradient-filled rectangle from y = 100 down to the band
			// top, sent behind all other shapes. Example: band y 250 gives 150 high; a band at or
			// above y = 100 gives 0.
			if (_doc.TimeLineType == TimeLineType.Phases)
			{
				var elapsedRectangleHeight = _bandYposition - 100;
				if (elapsedRectangleHeight <= 0)
				{
					elapsedRectangleHeight = 0;
				}

				const MsoAutoShapeType autoShapeType2 = MsoAutoShapeType.msoShapeRectangle;
				var color = Information.RGB(_doc.Style.TimelineSettings.ElapsedTimeColor.R,
					_doc.Style.TimelineSettings.ElapsedTimeColor.G,
					_doc.Style.TimelineSettings.ElapsedTimeColor.B);
				var shp2 = _slide.Shapes.AddShape(autoShapeType2, _bandXposition, 100, width, elapsedRectangleHeight);
				shp2.MarkAsOtlShape();
				shp2.Fill.Visible = MsoTriState.msoTrue;
				shp2.Shadow.Visible = MsoTriState.msoFalse;
				// Two stops in the elapsed colour are inserted at indexes 1 and 2 (position 1 at
				// 70% transparency, position 0 fully transparent), pushing the two default stops
				// to 3 and 4; deleting index 3 twice removes both defaults.
				shp2.Fill.TwoColorGradient(MsoGradientStyle.msoGradientHorizontal, 1);
				shp2.Fill.GradientStops.Insert(color, 1.0F, 0.7F, 1);
				shp2.Fill.GradientStops.Insert(color, 0.0F, 1F, 2);
				shp2.Fill.GradientStops.Delete(3);
				shp2.Fill.GradientStops.Delete(3);
				shp2.Line.Visible = MsoTriState.msoFalse;
				shp2.ZOrder(MsoZOrderCmd.msoSendToBack);
				// Saved so DeleteElapsedTimeShape removes the rectangle along with the band shape.
				_map.Timeband.ElapsedRectangleShapeName = shp2.Name;
			}
		}

		/// <summary>
		/// Shortens narrow overlays and moves them down: under 20 wide the height is divided by
		/// 1.625, from 20 up to below 30 by 1.325; 30 or wider keeps its height.
		/// </summary>
		private static void MakeAjustmentsForLeafTimeline(Shape shape)
		{
			shape.Adjustments[1] = 1f;
			if (shape.Width < 20)
			{
				shape.Height = shape.Height/1.625f;
				shape.Top = shape.Top + (shape.Height - shape.Height/1.625f) + 5;
			}
			else if (shape.Width < 30)
			{
				shape.Height = shape.Height/1.325f;
				shape.Top = shape.Top + (shape.Height - shape.Height/1.325f) + 1;
			}
		}

		/// <summary>
		/// Same resizing as the leaf variant, plus a second adjustment of 0.3 below 20 wide and
		/// 0.25 below 30.
		/// </summary>
		private static void MakeAjustmentsForModernTimeline(Shape shape)
		{
			shape.Adjustments[1] = 1f;
			if (shape.Width < 20)
			{
				shape.Adjustments[2] = 0.3f;
				shape.Height = shape.Height/1.625f;
				shape.Top = shape.Top + (shape.Height - shape.Height/1.625f) + 5;
			}
			else if (shape.Width < 30)
			{
				shape.Adjustments[2] = 0.25f;
				shape.Height = shape.Height/1.325f;
				shape.Top = shape.Top + (shape.Height - shape.Height/1.325f) + 1;
			}
		}

		/// <summary>
		/// Stretches the Phases rectangle up to 6 units above the highest task segment, or, with no
		/// tasks, above the highest milestone title or marker if that lies above the band; the
		/// height then ends at the band top. Example: highest task at 180, band y 250 gives top 174
		/// and height 76. Does nothing when tasks are below the band.
		/// </summary>
		private void AdjustPhasesElapsedRectanglePosition(Shape elapsedRectangle)
		{
			if (_doc.Style.DefaultTaskSettings.TasksBelowTimeband) return;

			var value = CalculateTaskTopPosition();
			if (value == null)
			{
				value = CalculateMilestonesTopPosition();
				if (value == null || value > _bandYposition) return;
			}

			elapsedRectangle.Top = value.Value - 6;
			elapsedRectangle.Height = _bandYposition - elapsedRectangle.Top;
			elapsedRectangle.ZOrder(MsoZOrderCmd.msoSendToBack);
		}

		/// <summary>
		/// Smallest Top among all milestone title and marker shapes found on the slide; null when
		/// none exist.
		/// </summary>
		private float? CalculateMilestonesTopPosition()
		{
			float? value = null;
			foreach (var mm in _map.Milestones)
			{
				Shape shp;
				if (!String.IsNullOrWhiteSpace(mm.TitleShapeName))
				{
					shp = _slide.GetShapeByNameSafe(mm.TitleShapeName);
					if (shp != null)
					{
						if (!value.HasValue || shp.Top < value) value = shp.Top;
					}
				}

				if (String.IsNullOrWhiteSpace(mm.MarkerShapeName)) continue;

				shp = _slide.GetShapeByNameSafe(mm.MarkerShapeName);
				if (shp == null) continue;

				if (value.HasValue && shp.Top >= value) continue;
				value = shp.Top;
			}
			return value;
		}

		/// <summary>
		/// Smallest Top among task segment shapes present on the slide; null when no task has one.
		/// </summary>
		private float? CalculateTaskTopPosition()
		{
			float? value = null;
			foreach (var t in _map.Tasks)
			{
				if (String.IsNullOrWhiteSpace(t.SegmentShapeName)) continue;

				var shp = _slide.GetShapeByNameSafe(t.SegmentShapeName);
				if (shp == null) continue;

				if (value.HasValue && shp.Top >= value) continue;
				value = shp.Top;
			}
			return value;
		}

		#region TimebandRendererBase members

		/// <summary>
		/// The marker position is computed after the two base-class setup calls because it reads
		/// _bandXposition, _actualStartDate and OneDayRenderingWidth; this override always returns
		/// true.
		/// </summary>
		public override bool Initialize()
		{
			SetTimebandPositionFieldsFromDocumentMap();

			CalcTimelineRenderingParameters();
			CalcElapsedTimeMarkerPosition();

			return true;
		}

		#endregion
	}
}
