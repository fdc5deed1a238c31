/*
 * Draws a project timeline onto a PowerPoint slide and records the name of every shape it creates
 * in a map kept by the document. A render first deletes the shapes named by the document's current
 * map and adapts the document to the slide size. It then computes timeband geometry into fields,
 * hands its own map to the document, and draws the band, its intervals, the today marker,
 * milestones and tasks in that order. The drawing steps read the fields filled by the earlier
 * calculation steps, so that order has to hold. Task rendering chooses an AutoShape, styles it,
 * places its title by the configured text position and can add vertical connector lines.
 */
using System;
using System.Drawing;
using System.Linq;
using DataObjects.Model;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using Brabetro;
using LanlaRo;
using LanlaRo.Mapping;
using Shape = Microsoft.Office.Interop.PowerPoint.Shape;

namespace MelneRia
{
    public partial class RendererV2
    {
        public const float TodayMarkerTopMargin = 3.5f;
        public const float TodayMarkerBottomMargin = 3.5f;
        /// <summary>
        /// Can be null, because the constructor accepts a null slide; _presentation is then never
        /// resolved and stays null as well.
        /// </summary>
        private readonly Slide _slide;
        private readonly Presentation _presentation;
        private readonly OtlDocument _doc;

        /// <summary>
        /// Timeband geometry in slide points. It is filled by CalcTimebandSizeAndPosition at the
        /// start of each render, and TimebandRight and the task width clipping both rely on it.
        /// </summary>
        private float _bandWidth;
        private float _bandHeight;
        private float _bandXposition;
        private float _bandYposition;
        /// <summary>
        /// Layout state for milestones: the tallest label heights above and below the band and the
        /// largest milestone height.
        /// </summary>
        private float _fMilestoneLargestTextHeightAboveTimeband;
        private float _fMilestoneLargestTextHeightBelowTimeband;
        private float _mileStoneMaxHeight;
        /// <summary>
        /// Visible date range of the timeline. RenderTimelineInternal draws the elapsed-time area
        /// and the today marker only when today falls inside it.
        /// </summary>
        private DateTime _actualStartDate;
        private DateTime _actualEndDate;
        /// <summary>
        /// Count of timeline divisions; each render copies it into _noOfMonQuarYeaDay.
        /// </summary>
        private int _timelineDivisionsCount;

        /// <summary>
        /// Number of year/day Date divisions across the timeline (x-axis) 
        /// </summary>
        private int _noOfMonQuarYeaDay;
        private float _timeScaleWidth;

        /// <summary>
        /// Stays null when no marker position is available; with a value, the marker is still drawn
        /// only if today lies within the actual date range.
        /// </summary>
        private float? _elapsedMarkerPosition;

        /// <summary>
        /// Horizontal points per day and the number of days covered, produced as rendering
        /// parameters before any shape is drawn.
        /// </summary>
        private float _oneDayRenderingWidth;
        private float _daysInTimeline;
    
        /// <summary>
        /// Body font of the presentation theme, read again on every render so the text boxes follow
        /// the current theme.
        /// </summary>
        private string _themeFontName;

        /// <summary>
        /// Created once per renderer, so every render on the same instance gives the document this
        /// same map object.
        /// </summary>
        readonly OtlDocumentMap _map = new OtlDocumentMap();
        /// <summary>
        /// Right edge of the band; for example, an x position of 50 and a width of 600 give 650.
        /// Task shapes are clipped to this edge.
        /// </summary>
        private float TimebandRight { get { return _bandXposition + _bandWidth; } }
        /// <summary>
        /// Top and bottom extremes of the milestones; null until a value has been recorded.
        /// </summary>
        private float? _minMilestoneTop;
        private float? _maxMilestoneBottom;
        /// <summary>
        /// Built from the document's culture name, so the document must be set before any localized
        /// text is produced.
        /// </summary>
        private LocalizedStrings _localizedStrings;

        /// <summary>
        /// doc must not be null, because its CultureInfoName is read here; a null slide is
        /// tolerated, but then no presentation is resolved.
        /// </summary>
        public RendererV2(Slide slide, OtlDocument doc)
        {
            _slide = slide;
            if (_slide != null)
            {
                _presentation = PptUtils.GetParentPresentation(slide);
            }
          
            _doc = doc;

            _localizedStrings = new LocalizedStrings(doc.CultureInfoName);
        }

        /// <summary>
        /// The using block times the whole render and disposes the logger even when rendering
        /// throws.
        /// </summary>
        public void RenderTimeline()
        {
            using (new DurationLogger("RenderTimeline"))
            {
                RenderTimelineInternal();
            }
        }
         
        private void RenderTimelineInternal()
        {
            // Runs before the document's RenderingMap is replaced below, so the shapes from the
            // previous render are found through the map the document still holds.
            Brabetro.DeleteTimelineShapesCmd.DeleteTimelineShapes(_slide, _doc.RenderingMap);

            // this works in point values
            var slideSize = PptUtils.GetSlideSize(_slide);
            //ADJUST_POSITIONS_FOR_SLIDE_SIZES_CHANGE
            _doc.ExecuteInternalAdjustments(slideSize);

            // Calculate time-band dimensions based on text dimensions.
            CalcTimebandSizeAndPosition();

            // Calculate internal units
            CalcTimelineRenderingParameters();

            // Needs _presentation, which exists only when a slide was passed to the constructor.
            _themeFontName = PptThemeUtils.GetThemeFonts(_presentation).BodyFont;

            // NO_OF_MON_QUA_YEA_DAY = MM_DivisionsCount
            _noOfMonQuarYeaDay = _timelineDivisionsCount;

            // From here on, every shape name recorded into _map becomes what the next render's
            // delete step reads.
            _doc.RenderingMap = _map;

            using (new DurationLogger("RenderTimeline->Timeband"))
            {
                RenderTimeband();
                RenderTimelineStartYear();
                RenderTimelineIntervals();
                RenderTimelineEndYear();

                // ELAPSED_TIME_TODAY
                CalcElapsedTimeMarkerPosition();
                // Both bounds are inclusive, so the first and last day of the range still count as
                // being inside it.
                var bDateTimeInBetween = (_actualStartDate <= DateTime.Today && DateTime.Today <= _actualEndDate);
                // The marker needs both a computed position and today inside the range; either one
                // alone draws nothing.
                if (_elapsedMarkerPosition.HasValue)
                {
                    if (bDateTimeInBetween)
                    {
                        RenderElapsedTime();
                        RenderTodayMarkerLegacy();
                    }
                }
            }
            using (new DurationLogger("RenderTimeline->Milestones"))
            {
                RenderMilestonesLegacy();
            }
            using (new DurationLogger("RenderTimeline->Tasks"))
            {
                RenderTasksLegacy(0);
            }

            // Saves this render's band position as the previous one, so the next render can
            // compare against it.
            _doc.TimebandVerticalPosition.PreviousAbsolutePosition = _doc.TimebandVerticalPosition.AbsolutePosition;
        }

        /// <summary>
        /// Thick-band 3D look: three-point lighting, a circle bevel with inset 13.5 and depth 1,
        /// the outline hidden, and a centred soft shadow (offset 0, blur 3.5, 70% transparent).
        /// </summary>
        private static void Apply3DStyleToTaskShapeTimebandThick(Shape shape)
        {
            shape.ThreeD.PresetLighting = MsoLightRigType.msoLightRigThreePoint;
            shape.Line.Visible = MsoTriState.msoFalse;

            shape.ThreeD.BevelTopType = MsoBevelType.msoBevelCircle;
            shape.ThreeD.BevelTopInset = 13.5f;
            shape.ThreeD.BevelTopDepth = 1f;

            shape.Shadow.Visible = MsoTriState.msoTrue;
            shape.Shadow.Transparency = 0.7f;
            shape.Shadow.Blur = 3.5f;
            shape.Shadow.Size = 100f;
            shape.Shadow.OffsetX = 0f;
            shape.Shadow.OffsetY = 0f;
            shape.Shadow.Obscured = MsoTriState.msoTrue;
            shape.Shadow.RotateWithShape = MsoTriState.msoTrue;
        }

        /// <summary>
        /// Thin-band variant: balanced lighting at a 145° angle, bevel inset 13, and a darker but
        /// more blurred shadow (50% transparent, blur 5), still centred with no offset.
        /// </summary>
        private static void Apply3DStyleToTaskShapeTimebandThin(Shape shape)
        {
            shape.ThreeD.BevelTopType = MsoBevelType.msoBevelCircle;
            shape.ThreeD.PresetLighting = MsoLightRigType.msoLightRigBalanced;
            shape.ThreeD.BevelTopInset = 13f;
            shape.ThreeD.BevelTopDepth = 1f;
            shape.ThreeD.LightAngle = 145f;
            shape.Line.Visible = MsoTriState.msoFalse;


            shape.Shadow.Visible = MsoTriState.msoTrue;
            shape.Shadow.Transparency = 0.5f;
            shape.Shadow.Blur = 5f;
            shape.Shadow.Size = 100f;
            shape.Shadow.OffsetX = 0.0f;
            shape.Shadow.OffsetY = 0.0f;
            shape.Shadow.Obscured = MsoTriState.msoTrue;
            shape.Shadow.RotateWithShape = MsoTriState.msoTrue;
        }

        /// <summary>
        /// The order of the Adjustments writes decides the result. Ellipse tasks arrive as rounded
        /// rectangles and get their first adjustment set to 1, as do the two diagonal-corner
        /// rectangles. Arrows and snip rectangles get 0.75 on thick and thin bands alike. Without
        /// 3D, only the outline is hidden.
        /// </summary>
        private static void ApplyTaskShapeStyle(Shape shape, bool isEllipse, bool has3DEffect, bool isThin)
        {
            if (isThin)
            {
                if (has3DEffect)
                {
                    Apply3DStyleToTaskShapeTimebandThin(shape);
                }
                else
                {
                    // just apply generic flat stlye
                    shape.Line.Visible = MsoTriState.msoFalse;
                }
                if (shape.AutoShapeType == MsoAutoShapeType.msoShapeRightArrow ||
                    shape.AutoShapeType == MsoAutoShapeType.msoShapeLeftRightArrow)
                {
                    // With a thin timeband, arrow shapes for tasks use a constant
                    // adjustment value for best rendering.
                    shape.Adjustments[1] = 0.75f;
                }

                
            }
            else
            {
                if (has3DEffect)
                {
                    Apply3DStyleToTaskShapeTimebandThick(shape);
                }
                else
                {
                    shape.Line.Visible = MsoTriState.msoFalse;
                }
            }

            if (isEllipse || 
                shape.AutoShapeType == MsoAutoShapeType.msoShapeSnip2DiagRectangle || 
                shape.AutoShapeType == MsoAutoShapeType.msoShapeRound2DiagRectangle)
            {
                shape.Adjustments[1] = 1f;
                
            }
            // This block runs for both band styles, so these shapes always end with a first
            // adjustment of 0.75.
            if (shape.AutoShapeType == MsoAutoShapeType.msoShapeRightArrow ||
                shape.AutoShapeType == MsoAutoShapeType.msoShapeLeftRightArrow || 
                shape.AutoShapeType == MsoAutoShapeType.msoShapeSnip1Rectangle || 
                shape.AutoShapeType == MsoAutoShapeType.msoShapeSnipRoundRectangle)
            {
                shape.Adjustments[1] = 0.75f;
            }
        }


        /// <summary>
        /// Adds one task segment: the shape type comes from the task shape, and the fill uses the
        /// task colour. The width is clipped to the band, then style and border are applied. The
        /// shape is sent to the back unless this is a task panel update and no title, date or
        /// duration text sits centred, below or above it; in that case it is brought to the front.
        /// taskLeft and taskTop are passed by ref but are not changed here.
        /// </summary>
        private void RenderTaskShapeLegacy(Task task, ref float taskLeft, ref float taskTop, float taskWidth,
            float taskHeight, TaskMap map, bool isTaskPanelUpdate = false)
        {
            // add shape to slide for a single task
            MsoAutoShapeType msoAutoShapeType;
            bool isEllipse;

            // get PPT specific task shape
            GetPowerPointShapeTypeForTask(task.Shape, out msoAutoShapeType, out isEllipse);


            // add shape for segment, set start, end, width, height, fill, border etc.
            var taskShape = _slide.Shapes.AddShape(msoAutoShapeType, taskLeft, taskTop, taskWidth, taskHeight);
            taskShape.MarkAsOtlShape();
            taskShape.Fill.Visible = MsoTriState.msoTrue;
            taskShape.Shadow.Visible = MsoTriState.msoFalse;
            // After the fill, a width clip follows. With the band at 50 and a width of 600, the
            // edge is 650, so a task at 600 with width 80 (ending at 680) shrinks to width 50.
            SetShapeColor(taskShape, task.Color, true);

            //// if task more than timeband then change width to timeband end
            if (taskLeft + taskWidth >= _bandXposition + _bandWidth)
                taskShape.Width = (_bandXposition + _bandWidth) - taskShape.Left;

            ApplyTaskShapeStyle(taskShape, isEllipse, _doc.Style.TimelineSettings.Has3DEffect, _doc.Style.TimelineSettings.IsThin);

            // Must follow ApplyTaskShapeStyle, which hides the outline; the border settings then
            // decide the outline's final visibility.
            ApplyShapeBorder(taskShape, task.CustomSettings.TaskShapeBorderSettings);

            //// Set z-order of the task segment depending on where its texts are placed.
            if (isTaskPanelUpdate &&
                _doc.Style.DefaultTaskSettings.IntervalTextPosition != IntervalTextPosition.Centered &&
                _doc.Style.DefaultTaskSettings.IntervalDatePosition != IntervalDatePosition.BelowShape &&
                _doc.Style.DefaultTaskSettings.DurationPosition != TaskDurationPosition.AboveShape)
            {
                // bring to front
                taskShape.ZOrder(MsoZOrderCmd.msoBringToFront);
            }
            else
            {
                // send to back
                taskShape.ZOrder(MsoZOrderCmd.msoSendToBack);
            }
            taskShape.Fill.Transparency = 0.0f;
            
            // RenderTaskVerticalConnectors finds the segment through this name, so the segment has
            // to be drawn before its connectors.
            map.SegmentShapeName = taskShape.Name;
        }

        /// <summary>
        /// Gives the shape a single solid outline in the configured colour and weight. The weight
        /// is set even when the thickness is None, and then only visibility turns the outline off.
        /// </summary>
        private void ApplyShapeBorder(Shape taskShape, ShapeBorderSettings shapeBorderSettings)
        {
            var line = taskShape.Line;
            line.Style = MsoLineStyle.msoLineSingle;
            line.DashStyle = MsoLineDashStyle.msoLineSolid;
            SetShapeLineColor(taskShape, shapeBorderSettings.Color, true);
            line.Weight = shapeBorderSettings.LineWeight;
            var lineThickness = shapeBorderSettings.GetShapeBorderThickness();

            line.Visible = lineThickness == ShapeBorderLineThickness.None ? MsoTriState.msoFalse : MsoTriState.msoTrue;
        }

        /// <summary>
        /// Maps a task shape setting to an AutoShape type. Ellipse has no own type here: it becomes
        /// a rounded rectangle with isEllipse set, so ApplyTaskShapeStyle can round it fully. Any
        /// value not listed in the switch throws ArgumentException.
        /// </summary>
        private static void GetPowerPointShapeTypeForTask(TaskShape otlTaskShape, out MsoAutoShapeType shapeType, out bool isEllipse)
        {
            isEllipse = false;

            switch (otlTaskShape)
            {
                case TaskShape.Rectangle:
                    shapeType = MsoAutoShapeType.msoShapeRectangle;
                    return;
                case TaskShape.RightArrow:
                    shapeType = MsoAutoShapeType.msoShapeRightArrow;
                    return;
                case TaskShape.RoundedRectangle:
                    shapeType = MsoAutoShapeType.msoShapeRoundedRectangle;
                    return;
                case TaskShape.Ellipse:
                    shapeType = MsoAutoShapeType.msoShapeRoundedRectangle;
                    isEllipse = true;
                    return;
                case TaskShape.Pentagon:
                    shapeType = MsoAutoShapeType.msoShapePentagon;
                    return;
                case TaskShape.DoubleArrow:
                    shapeType = MsoAutoShapeType.msoShapeLeftRightArrow;
                    return;
                case TaskShape.Chevron:
                    shapeType = MsoAutoShapeType.msoShapeChevron;
                    return;
                case TaskShape.RoundDiagonalCornerRectangle:
                    shapeType = MsoAutoShapeType.msoShapeRound2DiagRectangle;
                    return;
                case TaskShape.SnipDiagonalCornerRectangle:
                    shapeType = MsoAutoShapeType.msoShapeSnip2DiagRectangle;
                    return;

                default:
                    throw new ArgumentException("otlTaskShape");
            }
        }

        /// <summary>
        /// Moves the top up by the shape height only when the interval sits above; for example, top
        /// 200 with height 20 becomes 180, and otherwise the top is unchanged.
        /// </summary>
        private static void AdjustIntervalTopPositionLegacyForTasksAbove(ref float intervalTopPosition, bool bIntervalAbove, float shapeHeight)
        {
            intervalTopPosition = intervalTopPosition - (bIntervalAbove ? shapeHeight : 0);
        }

        /// <summary>
        /// Creates the title text box, anchors it vertically in the middle and lets the right-side
        /// layout place it to the right of the task shape. Returns the box name for the task map.
        /// </summary>
        private string RenderTaskTitleRightLegacy(Task task, float taskRight, ref float taskTop, string themeFont)
        {
            var shapeHeight = task.CustomSettings.ShapeHeight;

            // create title n position it
            var textBoxShape = CreateTextBox(task.Title, task.CustomSettings.TitleFontSettings, themeFont, true);
            textBoxShape.TextFrame2.VerticalAnchor = MsoVerticalAnchor.msoAnchorMiddle;

            AdjustTaskTitleShape_RightPosition(_slide, textBoxShape, _doc, task, themeFont, ref taskTop, taskRight, shapeHeight);
            
            return textBoxShape.Name;
        }

        /// <summary>
        /// Centres the title vertically on the task shape: top = taskTop − (textHeight −
        /// taskHeight) / 2. For example, taskTop 100, task height 20 and text height 30 give 95.
        /// The left edge sits 5 points right of the shape (−2 + 7). taskTop is not changed.
        /// </summary>
        private static void AdjustTaskTitleShape_RightPosition(Slide slide, Shape shape, OtlDocument doc, Task task, string themeFont, 
            ref float taskTop, float taskShapeRight, float taskHeight)
        {
            // since textbox has multiple text items with different properties, set default as from panel settings
            SetShapeFont(shape, task.CustomSettings.TitleFontSettings, themeFont);

            // An active smart title colour takes precedence over the font's own foreground colour;
            // the other title layouts choose the colour the same way.
            var color = task.CustomSettings.SmartTitleForegroundIsActive ? task.CustomSettings.SmartTitleForeground : task.CustomSettings.TitleFontSettings.ForegroundColor;
            SetShapeTextColor(slide, shape, color);

            shape.TextFrame2.HorizontalAnchor = MsoHorizontalAnchor.msoAnchorNone;
            shape.TextFrame2.TextRange.Text = task.Title;
            if (task.CustomSettings.TitleWidth == null)
            {
                // Without a stored width, a title wider than 120 points wraps at 120, and a
                // shorter one stays on a single line.
                if (shape.TextFrame2.TextRange.BoundWidth > 120f)
                {
                    shape.TextFrame2.WordWrap = MsoTriState.msoTrue;
                    shape.Width = 120f;
                }
                else
                {
                    shape.TextFrame2.WordWrap = MsoTriState.msoFalse;
                }
            }
            else
            {
                shape.Width = task.CustomSettings.TitleWidth.Value;
                shape.TextFrame2.WordWrap = MsoTriState.msoTrue;
            }
            // Set after the width and wrap choice, so the height reflects the final number of
            // wrapped lines.
            shape.Height = shape.TextFrame2.TextRange.BoundHeight;
            shape.Top = taskTop - (shape.Height - taskHeight) / 2;
            shape.TextFrame.VerticalAnchor = MsoVerticalAnchor.msoAnchorMiddle;
            shape.Left = taskShapeRight - 2f + 7f;
            shape.TextFrame2.TextRange.ParagraphFormat.Alignment = MsoParagraphAlignment.msoAlignLeft;
        }

        /// <summary>
        /// Title layout used for BelowShapeFromDate. It places the title at the task's left edge
        /// and can move taskTop for the caller.
        /// </summary>
        private string RenderTaskTitleAboveLegacy(Task task, float taskLeft, ref float taskTop, string themeFont)
        {
            // create title n position it
            var textBoxShape = CreateTextBox(task.Title, task.CustomSettings.TitleFontSettings, themeFont, true);
            textBoxShape.TextFrame2.VerticalAnchor = MsoVerticalAnchor.msoAnchorMiddle;
            AdjustTaskTitleShape_AbovePosition(_slide, textBoxShape, _doc, task, themeFont, ref taskTop, taskLeft);
            return textBoxShape.Name;
        }

        /// <summary>
        /// The title starts 2 points right of the task's left edge. With tasks above the band, the
        /// title ends at taskTop. Otherwise it starts at taskTop and taskTop moves down by its
        /// height, so a title 15 high at 100 pushes the task to 115. The chosen width is written
        /// back to the task.
        /// </summary>
        private static void AdjustTaskTitleShape_AbovePosition(Slide slide, Shape shape, OtlDocument doc, Task task, string themeFont, 
            ref float taskTop, float taskLeft)
        {
            var color = task.CustomSettings.SmartTitleForegroundIsActive ? task.CustomSettings.SmartTitleForeground : task.CustomSettings.TitleFontSettings.ForegroundColor;
            SetShapeTextColor(slide, shape, color);

            shape.TextFrame2.HorizontalAnchor = MsoHorizontalAnchor.msoAnchorNone;
            shape.TextFrame2.TextRange.Text = task.Title;
            shape.Left = taskLeft + 2;

            var shapeWidth = 0f;
            if (task.CustomSettings.TitleWidth == null)
            {
                if (shape.TextFrame2.TextRange.BoundWidth > 120f)
                {
                    shape.TextFrame2.WordWrap = MsoTriState.msoTrue;
                    shape.Width = shapeWidth = 120f;
                }
                else
                {
                    shape.TextFrame2.WordWrap = MsoTriState.msoFalse;
                    shapeWidth = shape.TextFrame2.TextRange.BoundWidth;
                }
            }
            else
            {
                shape.Width = task.CustomSettings.TitleWidth.Value;
                shapeWidth = task.CustomSettings.TitleWidth.Value;
                shape.TextFrame2.WordWrap = MsoTriState.msoTrue;
            }
            shape.Height = shape.TextFrame2.TextRange.BoundHeight;


            if (doc.Style.DefaultTaskSettings.TasksAboveTimeband)
            {
                shape.Top = taskTop - shape.Height;
            }
            else
            {
                shape.Top = taskTop;
                taskTop += shape.Height;
            }

            // Once this is stored, later renders take the fixed-width branch with wrapping on
            // instead of measuring the text again.
            task.CustomSettings.TitleWidth = shapeWidth;

            shape.TextFrame2.TextRange.ParagraphFormat.Alignment = MsoParagraphAlignment.msoAlignLeft;
        }

        private string RenderTaskTitleCenterLegacy(Task task, float taskLeft, ref float taskTop, float taskShapeWidth,
            float taskShapeHeight, string themeFont)
        {
            // create title n position it
            var textBoxShape = CreateTextBox(task.Title, task.CustomSettings.TitleFontSettings, themeFont, true);
            textBoxShape.TextFrame2.VerticalAnchor = MsoVerticalAnchor.msoAnchorMiddle;

            AdjustTaskTitleShape_CenterPosition(_slide, textBoxShape, _doc, task, themeFont, ref taskTop, taskLeft, taskShapeHeight, taskShapeWidth);

            return textBoxShape.Name;
        }

        /// <summary>
        /// Lays the title directly over the task shape with the same top, left and height, centred
        /// and unwrapped. Width is the stored title width when that is at least the shape width,
        /// else the shape width. Brought to the front so the text shows over the segment.
        /// </summary>
        private static void AdjustTaskTitleShape_CenterPosition(Slide slide, Shape shape, OtlDocument doc, Task task, string themeFont, 
            ref float taskTop, float taskLeft, float taskShapeHeight, float taskShapeWidth)
        {
            var color = task.CustomSettings.SmartTitleForegroundIsActive ? task.CustomSettings.SmartTitleForeground : task.CustomSettings.TitleFontSettings.ForegroundColor;
            SetShapeTextColor(slide, shape, color);

            shape.TextFrame2.WordWrap = MsoTriState.msoFalse;
            shape.TextFrame2.TextRange.ParagraphFormat.Alignment = MsoParagraphAlignment.msoAlignCenter;
            shape.Top = taskTop;
            shape.Left = taskLeft;
            shape.Height = taskShapeHeight;
            if (task.CustomSettings.TitleWidth != null)
            {
                if ((task.CustomSettings.TitleWidth.Value >= taskShapeWidth) &&
                    task.CustomSettings.TitleWidth.HasValue)
                {
                    shape.Width = task.CustomSettings.TitleWidth.Value;
                }
                else
                {
                    shape.Width = taskShapeWidth;
                }
            }

            else
                shape.Width = taskShapeWidth;

            shape.ZOrder(MsoZOrderCmd.msoBringToFront);
        }

        private string RenderTaskTitleBelowLegacy(Task task, float taskLeft, ref float taskTop, float taskShapeHeight, string themeFont)
        {
            // create title n position it
            var textBoxShape = CreateTextBox(task.Title, task.CustomSettings.TitleFontSettings, themeFont, true);
            textBoxShape.TextFrame2.VerticalAnchor = MsoVerticalAnchor.msoAnchorMiddle;
            AdjustTaskTitleShape_BelowPosition(_slide, textBoxShape, _doc, task, themeFont, ref taskTop, taskLeft, taskShapeHeight);
            return textBoxShape.Name;
        }

        /// <summary>
        /// Title under the task shape. Without tasks above the band, it sits one shape height below
        /// taskTop, and taskTop is unchanged. With tasks above, its bottom aligns with the shape
        /// bottom and taskTop moves above it. For example, taskTop 100, shape height 20 and text 15
        /// give top 105 and taskTop 85.
        /// </summary>
        private static void AdjustTaskTitleShape_BelowPosition(Slide slide, Shape shape, OtlDocument doc, Task task, string themeFont, 
            ref float taskTop, float taskLeft, float taskShapeHeight)
        {
            var color = task.CustomSettings.SmartTitleForegroundIsActive ? task.CustomSettings.SmartTitleForeground : task.CustomSettings.TitleFontSettings.ForegroundColor;
            SetShapeTextColor(slide, shape, color);

            shape.TextFrame2.TextRange.Text = task.Title;
            var shapeHeight = task.CustomSettings.ShapeHeight;

            shape.Top = taskTop;
            shape.Left = taskLeft + 2;

            var shapeWidth = 0f;
            if (task.CustomSettings.TitleWidth == null)
            {
                if (shape.TextFrame2.TextRange.BoundWidth > 120f)
                {
                    shape.TextFrame2.WordWrap = MsoTriState.msoTrue;
                    shape.Width = shapeWidth = 120f;
                }
                else
                {
                    shape.TextFrame2.WordWrap = MsoTriState.msoFalse;
                }
                // In the unset case, the width stored below is the text's bound width measured
                // after the wrap choice.
                shapeWidth = shape.TextFrame2.TextRange.BoundWidth;
            }
            else
            {
                shape.Width = task.CustomSettings.TitleWidth.Value;
                shapeWidth = task.CustomSettings.TitleWidth.Value;
                shape.TextFrame2.WordWrap = MsoTriState.msoTrue;
            }

            task.CustomSettings.TitleWidth = shapeWidth;
            shape.Height = shape.TextFrame2.TextRange.BoundHeight;

            if (doc.Style.DefaultTaskSettings.TasksAboveTimeband)
            {
                shape.Top = taskTop + shapeHeight - shape.Height;
                taskTop = shape.Top - shapeHeight;
            }
            else shape.Top = taskTop + shapeHeight;
            shape.TextFrame2.TextRange.ParagraphFormat.Alignment = MsoParagraphAlignment.msoAlignLeft;
        }


        /// <summary>
        /// Used for both BesideShape and FarLeft. The box is brought to the front after
        /// positioning, so it stays above the shapes drawn before it.
        /// </summary>
        private string RenderTaskTitleLeftLegacy(Task task, float taskLeft, ref float taskTop, string themeFont)
        {
            var taskHeight = task.CustomSettings.ShapeHeight;
            // create title n position it
            var textTaskShape = CreateTextBox(task.Title, task.CustomSettings.TitleFontSettings, themeFont, true);
            textTaskShape.TextFrame2.VerticalAnchor = MsoVerticalAnchor.msoAnchorMiddle;
            AdjustTaskTitleShape_LeftPosition(_slide, textTaskShape, _doc, task, themeFont, ref taskTop, taskLeft, taskHeight);
            textTaskShape.ZOrder(MsoZOrderCmd.msoBringToFront);
            return textTaskShape.Name;
        }

        /// <summary>
        /// Centres the title vertically on the task the same way as the right-side layout, and
        /// stores the chosen width on the task. BesideShape right-aligns the text and ends the box
        /// 7 points left of the task: taskLeft 200 and width 80 give left 113. FarLeft left-aligns
        /// it at x = 16. Other positions keep the left edge it was created with.
        /// </summary>
        private static void AdjustTaskTitleShape_LeftPosition(Slide slide, Shape shape, OtlDocument doc, Task task, string themeFont, 
            ref float taskTop, float taskLeft, float taskHeight)
        {
            // since textbox has multiple text items with different properties, set default as from panel settings
            SetShapeFont(shape, task.CustomSettings.TitleFontSettings, themeFont);

            var color = task.CustomSettings.SmartTitleForegroundIsActive ? task.CustomSettings.SmartTitleForeground : task.CustomSettings.TitleFontSettings.ForegroundColor;
            SetShapeTextColor(slide, shape, color);

            shape.TextFrame2.TextRange.Text = task.Title;

            // if the title width is not set, the text shape will resize to fit the contents, but maximum to 120 points
            shape.TextFrame2.WordWrap = MsoTriState.msoTrue; ;
            var shapeWidth = 0f;
            if (task.CustomSettings.TitleWidth == null)
            {
                if (shape.TextFrame2.TextRange.BoundWidth > 120f)
                {
                    shape.TextFrame2.WordWrap = MsoTriState.msoTrue;
                    shape.Width = shapeWidth = 120f;
                }
                else
                {
                    shape.TextFrame2.WordWrap = MsoTriState.msoFalse;
                    shapeWidth = shape.TextFrame2.TextRange.BoundWidth;
                }
            }
            else
            {
                shape.Width = task.CustomSettings.TitleWidth.Value;
                shapeWidth = task.CustomSettings.TitleWidth.Value;
                shape.TextFrame2.WordWrap = MsoTriState.msoTrue;
            }
            task.CustomSettings.TitleWidth = shapeWidth;
            shape.Height = shape.TextFrame2.TextRange.BoundHeight;
            shape.Top = taskTop - (shape.Height - taskHeight) / 2;
            if (doc.Style.DefaultTaskSettings.IntervalTextPosition == IntervalTextPosition.FarLeft)
            {
                shape.TextFrame2.TextRange.ParagraphFormat.Alignment = MsoParagraphAlignment.msoAlignLeft;
            }
            else
            {
                shape.TextFrame2.TextRange.ParagraphFormat.Alignment = MsoParagraphAlignment.msoAlignRight;
            }
            shape.TextFrame.VerticalAnchor = MsoVerticalAnchor.msoAnchorMiddle;
            if (doc.Style.DefaultTaskSettings.IntervalTextPosition == IntervalTextPosition.BesideShape)
            {
                shape.Left = taskLeft - shape.Width - 7f;
            }
            else
            {
                if (doc.Style.DefaultTaskSettings.IntervalTextPosition == IntervalTextPosition.FarLeft)
                {
                    shape.Left = 16f;
                }
            }
        }

        /// <summary>
        /// Chooses the title layout from the document-wide text position and records the resulting
        /// shape name. Some positions use a layout named differently: AboveShape uses the
        /// right-side layout, and BelowShapeFromDate the above layout. The centred width is
        /// taskRight − taskLeft. Any other position throws ArgumentOutOfRangeException.
        /// </summary>
        private void RenderTaskTitleLegacy(Task task, float taskRight, float taskLeft, ref float taskTop, float taskShapeHeight,
            string themeFontName, TaskMap map)
        {
            string titleShapeName = string.Empty;
            switch (_doc.Style.DefaultTaskSettings.IntervalTextPosition)
            {
                case IntervalTextPosition.BesideShape:
                    titleShapeName = RenderTaskTitleLeftLegacy(task, taskLeft, ref taskTop, themeFontName);
                    break;

                case IntervalTextPosition.Centered:
                    titleShapeName = RenderTaskTitleCenterLegacy(task, taskLeft, ref taskTop, taskRight - taskLeft,
                        taskShapeHeight, themeFontName);
                    break;

                case IntervalTextPosition.AboveShape:
                    titleShapeName = RenderTaskTitleRightLegacy(task, taskRight, ref taskTop, themeFontName);
                    break;
                case IntervalTextPosition.BelowShapeFromDate:
                    titleShapeName = RenderTaskTitleAboveLegacy(task, taskLeft, ref taskTop, themeFontName);
                    break;
                case IntervalTextPosition.BelowShape:
                    titleShapeName = RenderTaskTitleBelowLegacy(task, taskLeft, ref taskTop, taskShapeHeight, themeFontName);
                    break;
                case IntervalTextPosition.FarLeft:
                    titleShapeName = RenderTaskTitleLeftLegacy(task, taskLeft, ref taskTop, themeFontName);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            map.TitleShapeName = titleShapeName;
        }

        /// <summary>
        /// Draws a vertical line at the left and at the right of the task segment, which is found
        /// by the name stored in the map. The lines use the connector colour and weight and are
        /// sent to the back, so they sit behind the segment. Their names go into the map.
        /// </summary>
        private void RenderTaskVerticalConnectors(TaskMap map, Task task)
        {
            var lineThickness = task.CustomSettings.VerticalConnectorSettings.LineWeight;

            var taskShape = PptUtils.GetShapeByNameSafe(_slide, map.SegmentShapeName);
            var line1Position = CalculateTaskVerticalConnectorPosition(
                taskShape, task.Shape, lineThickness, true);
            var verticalLeftLineShape = CreateLine(
                    (float)line1Position.Left, (float)line1Position.Top,
                    (float)line1Position.Left, (float)line1Position.Bottom);
            SetShapeLineColor(verticalLeftLineShape, task.CustomSettings.VerticalConnectorSettings.Color, true);
            verticalLeftLineShape.Line.Weight = lineThickness;

            map.VerticalLeftConnectorShapeName = verticalLeftLineShape.Name;
            verticalLeftLineShape.ZOrder(MsoZOrderCmd.msoSendToBack);

            var line2Position = CalculateTaskVerticalConnectorPosition(
                taskShape, task.Shape, lineThickness, false);
            var verticalRightLineShape = CreateLine(
                    (float)line2Position.Right, (float)line2Position.Top,
                    (float)line2Position.Right, (float)line2Position.Bottom);
            SetShapeLineColor(verticalRightLineShape, task.CustomSettings.VerticalConnectorSettings.Color, true);
            verticalRightLineShape.Line.Weight = lineThickness;

            map.VerticalRightConnectorShapeName = verticalRightLineShape.Name;
            verticalRightLineShape.ZOrder(MsoZOrderCmd.msoSendToBack);

            // For a segment no wider than twice the padding, both lines are shifted: the left line
            // moves right by the padding, and the right line is placed one padding further right
            // of that new left position.
            if (taskShape.Width <= 2 * OtlConstants.TaskVerticalConnectorLeftPadding)
            {
                verticalLeftLineShape.Left = verticalLeftLineShape.Left + OtlConstants.TaskVerticalConnectorLeftPadding;
                verticalRightLineShape.Left = verticalLeftLineShape.Left + OtlConstants.TaskVerticalConnectorLeftPadding;
            }
        }
    }
}
