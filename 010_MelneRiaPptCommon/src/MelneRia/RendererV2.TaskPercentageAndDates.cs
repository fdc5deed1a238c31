/*
 * Builds and positions the PowerPoint shapes around a timeline task bar: vertical and horizontal
 * connector lines, duration text, percentage-completed labels and start/end date labels. Each
 * Render...Legacy method creates text boxes or autoshapes on the slide and records their names in
 * the TaskMap. It then hands them to a static Adjust... method, which sets font, color, text, size
 * and position from the task's custom settings and the document's default task settings. Several
 * adjusters take taskTop by ref and shift it when a label is stacked above or below the bar. The
 * horizontal connector adjuster finds the title, date, duration and percentage shapes by the names
 * stored in the map, so those shapes must be rendered and named before it runs.
 */
using System;
using System.Globalization;
using System.Windows;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using LanlaRo;
using LanlaRo.Mapping;
using RenviRo;
using Shape = Microsoft.Office.Interop.PowerPoint.Shape;
using Point = System.Windows.Point;
using Color = System.Drawing.Color;

namespace MelneRia
{
    public partial class RendererV2
    {
        #region ------------ TASKS CONNECTORS -----------------

        // The connector's left/top/right/bottom; stands in for System.Windows.Thickness (WPF), which Mono cannot load.
        struct Thickness { public double Left, Top, Right, Bottom; }

        /// <summary>
        /// Returns the two x edges and the two y ends of a vertical connector joining the timeband
        /// to a task. Left and Right are inset by half the line weight so a line of that weight
        /// stays inside the task's width; for example Left 100 and weight 2 give 101. Top is the
        /// timeband end and Bottom the task end, so the pair names the two ends rather than an
        /// ordering. Task shapes missing from the switch, such as Circle or Triangle, throw
        /// ArgumentException.
        /// </summary>
        Thickness CalculateTaskVerticalConnectorPosition(Shape taskShape, TaskShape otlTaskShape, 
            float connectorWeight, bool isLeftVerticalConnector)
        {
            Thickness r = new Thickness();
            r.Left = taskShape.Left + connectorWeight / 2f;
            r.Right = taskShape.Right() - connectorWeight / 2f;
            // With tasks above the timeband the connector starts at the band's top edge; otherwise
            // it starts at the band's bottom edge (_bandYposition + _bandHeight).
            r.Top = _doc.Style.DefaultTaskSettings.TasksAboveTimeband ? _bandYposition: _bandYposition + _bandHeight;
            switch (otlTaskShape)
            {
                case TaskShape.Rectangle:
                    // For a rectangle the connector stops at the task edge that faces the band:
                    // the bottom edge when tasks sit above the band, the top edge otherwise.
                    r.Bottom = _doc.Style.DefaultTaskSettings.TasksAboveTimeband ? taskShape.Top + taskShape.Height : taskShape.Top;
                    break;
                case TaskShape.Square:
                case TaskShape.RoundedCornerSquare:
                case TaskShape.DoubleArrow:
                case TaskShape.RoundedRectangle:
                case TaskShape.Parallelogram:
                case TaskShape.Arrow:
                case TaskShape.ArrowReverse:
                    // For these shapes the connector runs to the task's vertical middle rather
                    // than to an edge.
                    r.Bottom = taskShape.Top + taskShape.Height / 2f;
                    break;
                case TaskShape.Pentagon:
                    // A pentagon's left connector stops at the edge facing the band, like a
                    // rectangle, while the right connector runs to the vertical middle, where the
                    // pointed side is.
                    if (isLeftVerticalConnector)
                    {
                        r.Bottom = _doc.Style.DefaultTaskSettings.TasksAboveTimeband ? taskShape.Top + taskShape.Height : taskShape.Top;
                    }
                    else
                    {
                        r.Bottom = taskShape.Top + taskShape.Height / 2f;
                    }

                    break;
                default:
                    throw new ArgumentException("otlTaskShape");
            }

            return r;
        }

        #region ------------ HORIZONTAL CONNECTOR ------------------
        /// <summary>
        /// Draws a line at the task's vertical middle from x = 5 to the task's left edge; the
        /// adjuster then replaces its left and width, so the starting x only seeds the line. The
        /// line's name goes into the map so later adjustments can find it again.
        /// </summary>
        void RenderTaskHorizontalConnector(float taskLeft, float taskTop, float taskHeight, 
            Task task, TaskMap map)
        {
            int taskLineX = 5;
            float taskLineY = taskTop + taskHeight / 2;
            Shape s = CreateLine(taskLineX, taskLineY, taskLeft, taskLineY);
            AdjustTaskHorizontalConnectorShape(_slide, _doc, task, map, s, taskLeft);
            map.HorizontalConnectorShapeName = s.Name;
        }

        /// <summary>
        /// Styles the connector and stretches it from just after the title text to the nearest
        /// label, or the task itself, on the task's left side. The line is hidden when the setting
        /// says so or when either gap check finds less than 15 points of room. Sending it to the
        /// back keeps it behind the task and its labels.
        /// </summary>
        static void AdjustTaskHorizontalConnectorShape(Slide slide, OtlDocument doc, 
            Task task, TaskMap map, Shape shape, float taskShapeLeft)
        {
            SetShapeLineColor(slide,shape, task.CustomSettings.HorizontalConnectorSettings.Color, true);
            shape.Line.Weight = task.CustomSettings.HorizontalConnectorSettings.LineWeight;
            shape.ZOrder(MsoZOrderCmd.msoSendToBack);

            
            bool connectorShowText = false;

            // Title text
            Shape titleShape = slide.GetShapeByNameSafe(map.TitleShapeName);
            // The right end of the laid-out title text, not of the title shape, is where the
            // connector may begin.
            float titleEnd = titleShape.TextFrame2.TextRange.BoundLeft + titleShape.TextFrame2.TextRange.BoundWidth;
            // Hides the line when the title text ends within 15 points of the task; for example, a
            // title ending at 200 and a task at 212 give 205 >= 202, so the line is hidden.
            if (titleEnd + 5 >= taskShapeLeft - 10)
            {
                connectorShowText = true;
            }

            // The connector's right end starts at the task's left edge and is pulled back to any
            // label placed left of the task. Each later check overwrites it, so when several
            // apply, the outside-left percentage wins over the duration, which wins over the date.
            float taskShapeEnd = taskShapeLeft;
            
            // Interval dates
            if (doc.Style.DefaultTaskSettings.IntervalDatePosition == DataObjects.Model.IntervalDatePosition.OnLeft ||
                doc.Style.DefaultTaskSettings.IntervalDatePosition == DataObjects.Model.IntervalDatePosition.OnRight)
            {
                // For either interval date position, the left date shape's left edge is used.
                Shape leftDateShape = slide.GetShapeByNameSafe(map.LeftDateShapeName);
                taskShapeEnd = leftDateShape.Left;
            }
            
            // Duration
            if (doc.Style.DefaultTaskSettings.DurationPosition == TaskDurationPosition.Left)
            {
                Shape durationShape = slide.GetShapeByNameSafe(map.DurationTextShapeName);
                taskShapeEnd = durationShape.Left;
            }

            if (doc.Style.DefaultTaskSettings.PercentageCompletedPosition == TaskPercentageCompletedPosition.OutsideLeft)
            {
                // Without a percentage value the outside percentage label is hidden, so it is not
                // used as an end point.
                if (task.PercentageCompleted.HasValue)
                {
                    Shape percentageShape = slide.GetShapeByNameSafe(map.OutsidePercentageShapeName);
                    taskShapeEnd = percentageShape.Left;
                }
            }
            
            // The connector begins 5 points after the title text.
            float connectorLeft = titleEnd + 5f;
            // Second gap check, against the final end point: fewer than 10 points between the
            // connector start and its end hides the line.
            if (connectorLeft >= taskShapeEnd - 10)
            {
                connectorShowText = true;
            }
            shape.Left = connectorLeft;
            shape.Width = taskShapeEnd - connectorLeft;

            // The line is shown only when its settings make it visible and neither gap check
            // tripped.
            if (task.CustomSettings.HorizontalConnectorSettings.IsVisible)
            {
                shape.Visible = connectorShowText ? MsoTriState.msoFalse : MsoTriState.msoTrue;
            }
            else
            {
                shape.Visible = MsoTriState.msoFalse;
            }
        }
        #endregion

        #region ------------ DURATION TEXT -----------------
        /// <summary>
        /// Creates the duration text box, styles it for its position and lets the adjuster size and
        /// place it. Hide returns before anything is created, so the map then holds no duration
        /// shape name. The horizontal connector looks that name up only for the Left position.
        /// </summary>
        void RenderTaskDurationLegacy(Task task, float taskLeft, ref float taskTop, float taskRight,
            float taskHeight, string themeFontName, TaskMap map)
        {
            if (_doc.Style.DefaultTaskSettings.DurationPosition == TaskDurationPosition.Hide)
            {
                return;
            }

            // The duration string is formatted with the document's culture name.
            string duration = task.GetDurationDisplay(_doc.CultureInfoName);
            Shape durationShape = CreateTextBox(duration, task.CustomSettings.DurationFontSettings, themeFontName, false);
            
            durationShape.Left = taskLeft;
            durationShape.TextFrame2.AutoSize = MsoAutoSize.msoAutoSizeNone;
            durationShape.TextFrame2.WordWrap = MsoTriState.msoFalse;
            durationShape.TextFrame2.TextRange.Text = duration;
            // InternalCenter gets a fixed 10-point light theme color text centred both ways, since
            // the box will cover the whole task bar.
            if (_doc.Style.DefaultTaskSettings.DurationPosition == TaskDurationPosition.InternalCenter)
            {
                durationShape.TextFrame2.TextRange.Font.Size = 10;
                durationShape.TextFrame.TextRange.Font.Color.ObjectThemeColor = MsoThemeColorIndex.msoThemeColorLight2;
                durationShape.TextFrame2.TextRange.ParagraphFormat.Alignment = MsoParagraphAlignment.msoAlignCenter;
                durationShape.TextFrame2.VerticalAnchor = MsoVerticalAnchor.msoAnchorMiddle;
            }
            else
            {
                durationShape.TextFrame2.TextRange.ParagraphFormat.Alignment = MsoParagraphAlignment.msoAlignCenter;
                durationShape.TextFrame2.VerticalAnchor = MsoVerticalAnchor.msoAnchorMiddle;
                // Zero margins make the box width equal the text's bound width plus the 5-point
                // padding that the adjuster adds.
                durationShape.TextFrame2.MarginTop = durationShape.TextFrame2.MarginLeft
                    = durationShape.TextFrame2.MarginBottom = durationShape.TextFrame2.MarginRight = 0;
            }

            AdjustTaskDurationShape_ByPosition(_slide, durationShape, _doc, task, themeFontName, ref taskTop, taskLeft, taskHeight,
                taskRight);
            durationShape.ZOrder(MsoZOrderCmd.msoBringToFront);
            map.DurationTextShapeName = durationShape.Name;
        }

        /// <summary>
        /// Applies the duration font and color and places the duration box around the task
        /// according to DurationPosition. The OutsideLeft and OutsideRight cases stack the label
        /// above or below the bar and may move taskTop so the task makes room; unknown positions
        /// throw.
        /// </summary>
        static void AdjustTaskDurationShape_ByPosition(Slide slide, Shape shape, OtlDocument doc, Task task, 
            string themeFontName, ref float taskTop, float taskLeft, float taskHeight, float taskRight)
        {
            SetShapeFont(shape, task.CustomSettings.DurationFontSettings, themeFontName);
            // A smart duration foreground, when active, overrides the font's own foreground color.
            var color = task.CustomSettings.SmartDurationForegroundIsActive
                ? task.CustomSettings.SmartDurationForeground
                : task.CustomSettings.DurationFontSettings.ForegroundColor;
            SetShapeTextColor(slide,shape, color);
            bool tasksAboveTimebands = doc.Style.DefaultTaskSettings.TasksAboveTimeband;
            switch (doc.Style.DefaultTaskSettings.DurationPosition)
            {
                // OutsideLeft starts the label at the task's left edge. Above the timeband, the
                // label takes the bar's bottom slot and the task moves up by the label's height;
                // for example, taskTop 100, height 20 and label height 12 give label top 108 and
                // taskTop 88. Below the band, the label sits under the task and taskTop stays the
                // same.
                case TaskDurationPosition.OutsideLeft:
                    shape.Left = taskLeft;
                    shape.Width = shape.TextFrame2.TextRange.BoundWidth + 5;
                    shape.Height = shape.TextFrame2.TextRange.BoundHeight;
                    if (tasksAboveTimebands)
                    {
                        shape.Top = taskTop + taskHeight - shape.Height;
                        taskTop = shape.Top - taskHeight;
                    }
                    else
                    {
                        shape.Top = taskTop + taskHeight;
                    }
                    break;
                case TaskDurationPosition.InternalCenter:
                    shape.Left = taskLeft;
                    shape.Top = taskTop;
                    shape.Height = taskHeight;
                    shape.Width = taskRight - taskLeft;
                    break;
                // OutsideRight also starts at the task's left edge. Above the band, the label sits
                // directly over the task and taskTop is unchanged. Below it, the label takes the
                // task's top slot and taskTop moves down by the label's height; for example,
                // taskTop 100 and label height 12 give taskTop 112.
                case TaskDurationPosition.OutsideRight:
                    shape.Left = taskLeft;
                    shape.Width = shape.TextFrame2.TextRange.BoundWidth + 5;
                    shape.Height = shape.TextFrame2.TextRange.BoundHeight;
                    if (tasksAboveTimebands)
                    {
                        shape.Top = taskTop - shape.Height;
                    }
                    else
                    {
                        shape.Top = taskTop;
                        taskTop = shape.Top + shape.Height;
                    }
                    break;
                // Left puts the label's right edge on the task's left edge and centres it
                // vertically on the bar: with label height 12 and task height 20, top = taskTop +
                // 4.
                case TaskDurationPosition.Left:
                    shape.Width = shape.TextFrame2.TextRange.BoundWidth + 5;
                    shape.Left = taskLeft - shape.Width;
                    shape.Height = shape.TextFrame2.TextRange.BoundHeight;
                    shape.Top = taskTop - (shape.Height - taskHeight) / 2;
                    break;
                // Right starts the label at the task's right edge, vertically centred the same way
                // as Left.
                case TaskDurationPosition.Right:
                    shape.Height = shape.TextFrame2.TextRange.BoundHeight;
                    shape.Top = taskTop - (shape.Height - taskHeight) / 2;
                    shape.Left = taskRight;
                    shape.Width = shape.TextFrame2.TextRange.BoundWidth + 5;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        #endregion

        #region ------------ TASK PERCENTAGE  ------------------
        /// <summary>
        /// Creates both possible percentage shapes, an empty outside text box and an inside
        /// autoshape shaped like the task, and records both names. Both exist for every task, and
        /// the adjuster shows at most one of them, so later adjustments can switch position by
        /// toggling visibility.
        /// </summary>
        void RenderTaskPercentageCompletedLegacy(Task task, float taskLeft, ref float taskTop,
            float taskRight, float taskHeight, float taskWidth, string themeFontName, TaskMap map)
        {
            string text = "";
            Shape outsidePercentageShape = CreateTextBox(text, task.CustomSettings.PercentageCompletedFontSettings, themeFontName, false);
            Shape insidePercentageShape = CreateTaskPercentageShape_InsidePosition(_slide, _doc, task.Shape, taskLeft, taskTop, taskWidth, taskHeight);

            map.OutsidePercentageShapeName = outsidePercentageShape.Name;
            map.InsidePercentageShapeName = insidePercentageShape.Name;
            
            AdjustTaskPercentageCompletedShape_ByPosition(_slide, _doc, task, insidePercentageShape, outsidePercentageShape, taskLeft,
                ref taskTop, taskRight, taskHeight, taskWidth, themeFontName, map);
        }
        /// <summary>
        /// Shows or hides the inside and outside percentage shapes and delegates layout by
        /// PercentageCompletedPosition. A task without a percentage value is handled the same as
        /// Hide, before the position is looked at. Positions not listed throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static void AdjustTaskPercentageCompletedShape_ByPosition(Slide slide, OtlDocument doc, Task task, 
            Shape insideShape, Shape outsideShape, float taskLeft, ref float taskTop, float taskRight, float taskHeight,
            float taskWidth, string themeFontName, TaskMap map)
        {
            if (!task.PercentageCompleted.HasValue)
            {
                insideShape.Visible = MsoTriState.msoFalse;
                outsideShape.Visible =  MsoTriState.msoFalse;
                return;
            }
            
            switch (doc.Style.DefaultTaskSettings.PercentageCompletedPosition)
            {
                case TaskPercentageCompletedPosition.Hide:
                    insideShape.Visible = MsoTriState.msoFalse;
                    outsideShape.Visible = MsoTriState.msoFalse;
                    break;
                case TaskPercentageCompletedPosition.OutsideLeft:
                case TaskPercentageCompletedPosition.OutsideRight:
                case TaskPercentageCompletedPosition.OutsideLeftBottom:
                case TaskPercentageCompletedPosition.OutsideRightBottom:
                    AdjustTaskPercentageShape_Outside(slide, doc, task, insideShape,outsideShape, taskLeft, ref taskTop, taskRight, taskHeight, taskWidth, themeFontName, map);
                    break;
                case TaskPercentageCompletedPosition.Inside:
                    AdjustTaskPercentageShape_Inside(slide, doc, task, insideShape ,outsideShape, taskLeft , ref taskTop, taskRight, taskHeight, taskWidth, themeFontName, map);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Adds an autoshape of the same PowerPoint type as the task, covering the task's bounds,
        /// to hold the inside percentage text. Text is right-aligned, unwrapped and vertically
        /// centred, so it sits at the end of the filled part. The shape gets the task shape style
        /// with the document's thin-timeline flag.
        /// </summary>
        public static Shape CreateTaskPercentageShape_InsidePosition(Slide slide, OtlDocument doc, TaskShape taskShape, float taskLeft, float taskTop, float taskWidth, float taskHeight)
        {
            bool isEllipse = false;
            MsoAutoShapeType shapeType;
            GetPowerPointShapeTypeForTask(taskShape, out shapeType, out isEllipse);
            Shape percentageShape = slide.Shapes.AddShape(shapeType, taskLeft, taskTop, taskWidth, taskHeight);
            
            percentageShape.MarkAsOtlShape();
            percentageShape.Fill.Visible = MsoTriState.msoTrue;
            percentageShape.Shadow.Visible = MsoTriState.msoFalse;
            percentageShape.Line.Visible = MsoTriState.msoFalse;
            percentageShape.TextFrame2.TextRange.ParagraphFormat.Bullet.Type = MsoBulletType.msoBulletNone;
            percentageShape.TextFrame2.AutoSize = MsoAutoSize.msoAutoSizeNone;
            percentageShape.TextFrame2.VerticalAnchor = MsoVerticalAnchor.msoAnchorMiddle;
            percentageShape.TextFrame2.TextRange.ParagraphFormat.Alignment = MsoParagraphAlignment.msoAlignRight;
            percentageShape.TextFrame2.WordWrap = MsoTriState.msoFalse;
            percentageShape.TextFrame.MarginTop = 0;
            percentageShape.TextFrame.MarginBottom = 0;
            // Circle, square, rounded square and triangle tasks get no side margins at all; other
            // shapes keep 0.5-point side margins.
            if (taskShape == TaskShape.Circle ||
                taskShape == TaskShape.Square ||
                taskShape == TaskShape.RoundedCornerSquare ||
                taskShape == TaskShape.Triangle)
            {
                percentageShape.TextFrame.MarginRight = 0;
                percentageShape.TextFrame.MarginLeft = 0;
            }
            else
            {
                percentageShape.TextFrame.MarginRight = 0.5f;
                percentageShape.TextFrame.MarginLeft = 0.5f;
            } 
            
            ApplyTaskShapeStyle(percentageShape, isEllipse, false, doc.Style.TimelineSettings.IsThin);
            return percentageShape;
        }
        /// <summary>
        /// Shows the outside text box, fills in the percentage text and font, and places it by the
        /// outside position. The text and font are set before BoundWidth is read, so the measured
        /// width matches the final look. Positions other than the four outside ones reach no case
        /// and leave the box unplaced; the dispatcher only sends outside positions here.
        /// </summary>
        static void AdjustTaskPercentageShape_Outside(Slide slide, OtlDocument doc, Task task, 
            Shape insideShape, Shape outsideShape,float taskLeft, ref float taskTop, float taskRight, 
            float taskHeight, float taskWidth, string themeFontName, TaskMap map)
        {
            insideShape.Visible = MsoTriState.msoFalse;
            outsideShape.Visible = MsoTriState.msoTrue;
            outsideShape.TextFrame2.AutoSize = MsoAutoSize.msoAutoSizeNone;
            outsideShape.TextFrame2.TextRange.Text = FormatTaskPercentageCompleted(task);
            SetTaskPercentageFont_byPosition(slide, task, outsideShape, themeFontName);
            float percentageTextWidth = outsideShape.TextFrame2.TextRange.BoundWidth;

            switch (doc.Style.DefaultTaskSettings.PercentageCompletedPosition)
            {
                // OutsideLeft puts the label's right edge on the task's left edge, centred
                // vertically on the bar.
                case TaskPercentageCompletedPosition.OutsideLeft:
                    outsideShape.Width = percentageTextWidth + 5;
                    outsideShape.Left = taskLeft - outsideShape.Width;
                    outsideShape.Height = outsideShape.TextFrame2.TextRange.BoundHeight;
                    outsideShape.Top = taskTop - (outsideShape.Height - taskHeight) / 2;
                    outsideShape.Visible = MsoTriState.msoTrue;
                    outsideShape.TextFrame2.TextRange.ParagraphFormat.Alignment = MsoParagraphAlignment.msoAlignCenter;
                    break;
                // OutsideRight starts the label at the task's right edge, centred vertically on
                // the bar.
                case TaskPercentageCompletedPosition.OutsideRight:
                    outsideShape.Height = outsideShape.TextFrame2.TextRange.BoundHeight;
                    outsideShape.Top = taskTop - (outsideShape.Height - taskHeight) / 2;
                    outsideShape.Left = taskRight;
                    outsideShape.Width = percentageTextWidth + 5;
                    outsideShape.TextFrame2.TextRange.ParagraphFormat.Alignment = MsoParagraphAlignment.msoAlignCenter;
                    break;
                // OutsideLeftBottom starts at the task's left edge. Above the timeband the label
                // sits over the task; below it, the label takes the task's top slot and taskTop
                // moves down by the label's height.
                case TaskPercentageCompletedPosition.OutsideLeftBottom:
                    outsideShape.Left = taskLeft;
                    outsideShape.Height = outsideShape.TextFrame2.TextRange.BoundHeight;
                    if (doc.Style.DefaultTaskSettings.TasksAboveTimeband)
                    {
                        outsideShape.Top = taskTop - outsideShape.Height;
                    }
                    else
                    {
                        outsideShape.Top = taskTop;
                        taskTop = outsideShape.Top + outsideShape.Height;
                    }
                    outsideShape.TextFrame2.TextRange.ParagraphFormat.Alignment = MsoParagraphAlignment.msoAlignRight;
                    outsideShape.Height = outsideShape.TextFrame2.TextRange.BoundHeight;
                    // The bottom variants are as wide as the completed part of the task, or the
                    // text width if that is larger. The right-aligned text then ends near the
                    // completion point; for example, 40% of a 200-point task gives a width of 80.
                    outsideShape.Width = CalculatePercentageShapeWidth(task, percentageTextWidth, taskWidth);
                    break;
                // OutsideRightBottom starts at the task's left edge. Above the timeband the label
                // is bottom-aligned with the bar and the task moves up by the label's height;
                // below it, the label sits under the task.
                case TaskPercentageCompletedPosition.OutsideRightBottom:
                    outsideShape.Left =  taskLeft;
                    outsideShape.Height = outsideShape.TextFrame2.TextRange.BoundHeight;
                    if (doc.Style.DefaultTaskSettings.TasksAboveTimeband)
                    {
                        outsideShape.Top = taskTop + taskHeight - outsideShape.Height;
                        taskTop = outsideShape.Top - taskHeight;
                    }
                    else
                    {
                        outsideShape.Top = taskTop + taskHeight;
                    }   
                    outsideShape.TextFrame2.TextRange.ParagraphFormat.Alignment = MsoParagraphAlignment.msoAlignRight;
                    outsideShape.Height = outsideShape.TextFrame2.TextRange.BoundHeight;
                    outsideShape.Width = CalculatePercentageShapeWidth(task, percentageTextWidth, taskWidth);
                    break;
            }
            
            outsideShape.ZOrder(MsoZOrderCmd.msoBringToFront);
        }
        /// <summary>
        /// Applies the percentage font settings, then the text color; the smart percentage
        /// foreground, when active, overrides the font's foreground color.
        /// </summary>
        static void SetTaskPercentageFont_byPosition(Slide slide, Task task, Shape shape, string themeFontName)
        {
            SetShapeFont(shape, task.CustomSettings.PercentageCompletedFontSettings,
                themeFontName);
            var color = task.CustomSettings.SmartPercentageCompletedIsActive
                ? task.CustomSettings.SmartPercentageCompletedForeground
                : task.CustomSettings.PercentageCompletedFontSettings.ForegroundColor;
            SetShapeTextColor(slide,shape, color);
        }
        /// <summary>
        /// Shows the inside overlay and hides the outside box. The overlay starts at the task's
        /// left edge with the task's top and height, so it covers the completed part of the bar.
        /// Its background comes from the percentage font's back color, black when none is set, with
        /// 0.65 passed to SetShapeBackColor.
        /// </summary>
        static void AdjustTaskPercentageShape_Inside(Slide slide, OtlDocument doc, Task task, Shape insideShape ,Shape outsideShape, 
            float taskLeft, ref float taskTop, float taskRight, float taskHeight, float taskWidth, string themeFontName, TaskMap map)
        {
            insideShape.Visible = MsoTriState.msoTrue;
            outsideShape.Visible = MsoTriState.msoFalse;
            insideShape.TextFrame2.TextRange.Text = FormatTaskPercentageCompleted(task);
            SetTaskPercentageFont_byPosition(slide, task, insideShape, themeFontName);
            SetShapeBackColor(slide,insideShape, task.CustomSettings.PercentageCompletedFontSettings.BackColor ?? Color.Black, 0.65f);
            float percentageTextWidth = insideShape.TextFrame2.TextRange.BoundWidth;
            insideShape.Width = CalculateInsidePercentageShapeWidth(slide, task, percentageTextWidth, taskWidth);
            insideShape.Left = taskLeft;
            insideShape.Top = taskTop;
            insideShape.Height = taskHeight;
        }
        
        /// <summary>
        /// Widens the proportional width to at least the minimum width from
        /// GetMinTaskPercentageTextWidth, so short completions still leave room for the text.
        /// </summary>
        static float CalculateInsidePercentageShapeWidth(Slide slide, Task task, float textWidth, float taskWidth)
        {
            float percentageTextWidth = CalculatePercentageShapeWidth(task, textWidth, taskWidth);
            float minTaskPercentageTextWidth = GetMinTaskPercentageTextWidth(slide, task);
            if (percentageTextWidth < minTaskPercentageTextWidth) return minTaskPercentageTextWidth;
            return percentageTextWidth;
        }

        /// <summary>
        /// Returns the completed fraction of the task width, or the text width if that is larger. A
        /// missing percentage counts as 0 and so yields the text width. Example: 25% of a 120-point
        /// task is 30; with text 36 points wide the result is 36.
        /// </summary>
        static float CalculatePercentageShapeWidth(Task task, float percentageTextWidth, float taskWidth)
        {
            float shapeWidth = 0;
            double width = (task.PercentageCompleted ?? 0) / 100.0 * taskWidth;
            if (width < percentageTextWidth) shapeWidth = percentageTextWidth;
            else shapeWidth = (float)width;
            return shapeWidth;
        }

        /// <summary>
        /// Replaces the fill with a horizontal two-stop gradient: the color at position 0 with
        /// transparency 0.5, fading to fully transparent white at 0.3. The two inserts push the
        /// stops that TwoColorGradient created to indices 3 and 4, and deleting index 3 twice
        /// removes both of them.
        /// </summary>
        public static void SetTaskPercentageGradientBelow(Shape shape, Color color)
        {
            shape.Fill.Visible = MsoTriState.msoTrue;
            shape.Fill.TwoColorGradient(MsoGradientStyle.msoGradientHorizontal, 1);
            shape.Fill.GradientStops.Insert(color.GetRgb(true), 0f, 0.5f, 1);
            shape.Fill.GradientStops.Insert(Color.White.GetRgb(true), 0.3f, 1f, 2);
            shape.Fill.GradientStops.DeleteSafe(3);
            shape.Fill.GradientStops.DeleteSafe(3);
            shape.Line.Visible = MsoTriState.msoFalse;
        }

        /// <summary>
        /// Same stop handling as the gradient below, but fully transparent white and the color at
        /// transparency 0.5 share position 0.8, so the fill changes sharply there instead of
        /// fading.
        /// </summary>
        static void SetTaskPercentageGradientAbove(Shape shape, Color color)
        {
            shape.Fill.Visible = MsoTriState.msoTrue;
            shape.Fill.TwoColorGradient(MsoGradientStyle.msoGradientHorizontal, 1);
            shape.Fill.GradientStops.Insert(Color.White.GetRgb(true), 0.8f, 1f, 1);
            shape.Fill.GradientStops.Insert(color.GetRgb(true), 0.8f, 0.5f, 2);
            shape.Fill.GradientStops.DeleteSafe(3);
            shape.Fill.GradientStops.DeleteSafe(3);
            shape.Line.Visible = MsoTriState.msoFalse;
        }

        #endregion

        #region ------------ TASK DATES ---------------

        /// <summary>
        /// Creates start and end date text boxes, each with its own font settings and zeroed
        /// margins, records both names and lets the adjuster place them on either side of the task.
        /// taskTop is a plain parameter here, so any change the adjuster makes through ref does not
        /// reach the caller.
        /// </summary>
        void RenderTaskDateSplitLegacy(Task task, float taskLeft, float taskTop, float taskRight, float taskHeight, 
            string themeFontName, TaskMap map)
        {
            Shape shapeLeftDate = CreateTextBox("", task.CustomSettings.StartDateFontSettings, themeFontName, false);
            SetTaskDateShapeMargins(shapeLeftDate);
            map.LeftDateShapeName = shapeLeftDate.Name;
            Shape shapeRightDate = CreateTextBox("", task.CustomSettings.EndDateFontSettings, themeFontName, false);
            SetTaskDateShapeMargins(shapeRightDate);
            map.RightDateShapeName = shapeRightDate.Name;

            AdjustTaskDateShape_SplitPosition(_slide, shapeLeftDate, shapeRightDate, task, themeFontName, ref taskTop, taskLeft,
                taskHeight, taskRight, _doc.CultureInfo);
        }

        /// <summary>
        /// Shows both date labels: the start date ends at the task's left edge with 10 points of
        /// padding, and the end date begins at the task's right edge with 5 points. Both are
        /// centred vertically on the bar. Each label's color is the smart date foreground when
        /// active, otherwise its font's foreground.
        /// </summary>
        static void AdjustTaskDateShape_SplitPosition(Slide slide, Shape leftShapeDate, Shape rightShapeDate, Task task, string themeFontName,
            ref float taskTop, float taskLeft, float taskHeight, float taskRight, CultureInfo culture)
        {
            leftShapeDate.Visible = MsoTriState.msoTrue;
            rightShapeDate.Visible = MsoTriState.msoTrue;
            
            SetShapeFont(leftShapeDate, task.CustomSettings.StartDateFontSettings, themeFontName);
            var color1 = task.CustomSettings.SmartDateForegroundIsActive
                ? task.CustomSettings.SmartDateForeground
                : task.CustomSettings.StartDateFontSettings.ForegroundColor;
            SetShapeTextColor(slide, leftShapeDate, color1);
            leftShapeDate.TextFrame2.TextRange.ParagraphFormat.Alignment = MsoParagraphAlignment.msoAlignCenter;
            leftShapeDate.TextFrame2.TextRange.Text = DataObjects.DateTimeUtils.OtlToString(task.UtcStartDate,
                task.DateFormat.FormatString, culture, task.DateFormat.Separator);
            leftShapeDate.Width = leftShapeDate.TextFrame2.TextRange.BoundWidth + 10;
            leftShapeDate.Left = taskLeft - leftShapeDate.Width;
            leftShapeDate.Height = leftShapeDate.TextFrame2.TextRange.BoundHeight;
            leftShapeDate.Top = taskTop - (leftShapeDate.Height - taskHeight) / 2;

            SetShapeFont(rightShapeDate, task.CustomSettings.EndDateFontSettings, themeFontName);
            var color = task.CustomSettings.SmartDateForegroundIsActive
                ? task.CustomSettings.SmartDateForeground
                : task.CustomSettings.EndDateFontSettings.ForegroundColor;
            SetShapeTextColor(slide, rightShapeDate, color);
            rightShapeDate.TextFrame2.TextRange.ParagraphFormat.Alignment = MsoParagraphAlignment.msoAlignCenter;
            rightShapeDate.TextFrame2.TextRange.Text = DataObjects.DateTimeUtils.OtlToString(task.UtcEndDate,
                task.DateFormat.FormatString, culture, task.DateFormat.Separator);
            rightShapeDate.Width = rightShapeDate.TextFrame2.TextRange.BoundWidth + 5;
            rightShapeDate.Left = taskRight;
            rightShapeDate.Height = rightShapeDate.TextFrame2.TextRange.BoundHeight;
            rightShapeDate.Top = taskTop - (rightShapeDate.Height - taskHeight) / 2;

            // For a task at most 4 points wide, the end date moves 2 points further right; for
            // example, a task from 300 to 303 puts it at 305.
            if (taskRight - taskLeft <= 4f)
            {
                rightShapeDate.Left = rightShapeDate.Left + 2;
            }
        }

        /// <summary>
        /// Creates both date boxes but shows only the right one, which carries the joined start-end
        /// text. Both names are still stored so the map covers the left box, and the connector can
        /// read its left edge.
        /// </summary>
        void RenderTaskDateRightLegacy(Task task, float taskLeft, float taskTop, float taskRight, float taskHeight, 
            string themeFontName, TaskMap map)
        {
            Shape rightShapeDate = CreateTextBox("", task.CustomSettings.EndDateFontSettings, themeFontName, false);
            Shape leftShapeDate = CreateTextBox("", task.CustomSettings.StartDateFontSettings, themeFontName, false);
            SetTaskDateShapeMargins(rightShapeDate);
            SetTaskDateShapeMargins(leftShapeDate);
            
            AdjustTaskDateShape_RightPosition(_slide, leftShapeDate, rightShapeDate, task, themeFontName, ref taskTop, taskLeft,
                taskHeight, taskRight, _doc.CultureInfo);
            map.RightDateShapeName = rightShapeDate.Name;
            map.LeftDateShapeName = leftShapeDate.Name;
        }

        /// <summary>
        /// Hides the left date box and places the joined date text just right of the task, centred
        /// vertically on the bar, using the end date font and the smart date color when active.
        /// </summary>
        private static void AdjustTaskDateShape_RightPosition(Slide slide, Shape leftDateShape, Shape rightDateShape, 
            Task task, string themeFontName, ref float taskTop, float taskLeft, float taskHeight, float taskRight, CultureInfo culture)
        {
            leftDateShape.Visible = MsoTriState.msoFalse;
            rightDateShape.Visible = MsoTriState.msoTrue;
            SetShapeFont(rightDateShape, task.CustomSettings.EndDateFontSettings, themeFontName);
            var color = task.CustomSettings.SmartDateForegroundIsActive
                ? task.CustomSettings.SmartDateForeground
                : task.CustomSettings.EndDateFontSettings.ForegroundColor;
            SetShapeTextColor(slide, rightDateShape, color);
            rightDateShape.TextFrame2.TextRange.Text = FormatTaskDateJoin(task, culture);
            rightDateShape.Width = rightDateShape.TextFrame2.TextRange.BoundWidth + 5;
            rightDateShape.Left = taskRight;
            rightDateShape.Height = rightDateShape.TextFrame2.TextRange.BoundHeight;
            rightDateShape.Top = taskTop - (rightDateShape.Height - taskHeight) / 2;
        }

        /// <summary>
        /// Removes margins, bullets, wrapping and autosizing so a box keeps the exact width and
        /// height later set from its text's bound size.
        /// </summary>
        static void SetTaskDateShapeMargins(Shape shape)
        {
            shape.TextFrame2.VerticalAnchor = MsoVerticalAnchor.msoAnchorMiddle;
            shape.TextFrame.MarginBottom = 0;
            shape.TextFrame.MarginTop = 0;
            shape.TextFrame.MarginLeft = 0;
            shape.TextFrame.MarginRight = 0;
            shape.TextFrame2.TextRange.ParagraphFormat.Bullet.Type = MsoBulletType.msoBulletNone;
            shape.TextFrame2.WordWrap = MsoTriState.msoFalse;
            shape.TextFrame2.AutoSize = MsoAutoSize.msoAutoSizeNone;
            shape.TextFrame2.TextRange.ParagraphFormat.Alignment = MsoParagraphAlignment.msoAlignCenter;
        }

        /// <summary>
        /// Gives one date when start and end fall on the same UTC calendar day, ignoring the time
        /// of day, and otherwise "start - end". For example, 09:00 and 17:00 on the same day give a
        /// single date.
        /// </summary>
        private static string FormatTaskDateJoin(Task task, CultureInfo culture)
        {
            if (task.UtcStartDate.Year == task.UtcEndDate.Year && task.UtcStartDate.Month == task.UtcEndDate.Month &&
                task.UtcStartDate.Day == task.UtcEndDate.Day)
            {
                return DataObjects.DateTimeUtils.OtlToString(task.UtcStartDate, task.DateFormat.FormatString, culture,
                    task.DateFormat.Separator);
            }

            return DataObjects.DateTimeUtils.OtlToString(task.UtcStartDate, task.DateFormat.FormatString, culture,
                       task.DateFormat.Separator) + " - " +
                   DataObjects.DateTimeUtils.OtlToString(task.UtcEndDate, task.DateFormat.FormatString, culture,
                       task.DateFormat.Separator);
        }

        /// <summary>
        /// Formats with at most one decimal and a trailing space, so 42 gives "42% " and 12.5 gives
        /// "12.5% "; a missing value gives an empty string.
        /// </summary>
        private static string FormatTaskPercentageCompleted(Task task)
        {
            string text = "";
            if (task.PercentageCompleted.HasValue)
            {
                text = string.Format(@"{0:0.#}% ", task.PercentageCompleted);
            }

            return text;
        }

        /// <summary>
        /// Creates two date boxes, both using the start date font settings, and lets
        /// AdjustTaskDateShape_InsidePosition place them, passing taskTop by value. The left box is
        /// brought to the front and both names are stored in the map.
        /// </summary>
        void RenderTaskDateInsideLegacy(Task task, float taskLeft, float taskTop, float taskRight, 
            float taskHeight, string themeFont, TaskMap map)
        {
            string dummyText = "";
            Shape leftShape = CreateTextBox(dummyText, task.CustomSettings.StartDateFontSettings, themeFont, false);
            Shape rightShape = CreateTextBox("", task.CustomSettings.StartDateFontSettings, themeFont, false);
            SetTaskDateShapeMargins(leftShape);
            SetTaskDateShapeMargins(rightShape);
            AdjustTaskDateShape_InsidePosition(_slide, leftShape, rightShape, task, themeFont, taskTop, taskLeft,
                taskHeight, taskRight, _doc.CultureInfo);
            leftShape.ZOrder(MsoZOrderCmd.msoBringToFront);
            
            map.LeftDateShapeName = leftShape.Name;
            map.RightDateShapeName = rightShape.Name;
        }

        #endregion
        
        #endregion
    }
}
