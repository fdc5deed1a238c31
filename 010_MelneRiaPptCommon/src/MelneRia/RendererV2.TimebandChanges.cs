/*
 * Applies formatting and layout changes to an already-rendered timeline slide by finding its
 * shapes by name, with no full re-render. Task methods look up the task's entry in the rendering
 * map and then edit that task's connector or segment shapes. Timeband methods walk the recorded
 * segment names and change only the text boxes among them. Helpers read the first segment's
 * bounds, which milestone markers and task-area limits build on. Today-marker, elapsed-time and
 * end-cap changes delete and rebuild their shapes through dedicated renderers, and the rendering
 * map is updated to match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.PowerPoint;
using MelneRia.ShapeFormatters;
using System.Drawing;
using System.Windows;
using MelneRia.Dom;
using LanlaRo;
using LanlaRo.Mapping;
using System.Windows.Controls;
using System.Windows.Automation;
using System.Windows.Interop;
using System.Reflection;
using log4net;
using Microsoft.Office.Core;
using MelneRia.Properties;


namespace MelneRia
{
  public partial class RendererV2
  {
    /// <summary>
    /// One logger shared by every static method of the partial class, named from the declaring type
    /// as resolved by reflection.
    /// </summary>
    public static ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    public static void ApplyTaskVerticalConnectorDisplay(Slide slide, OtlDocumentMap renderingMap, Task task)
    {
      // Only the first map entry with a matching id is used; a task missing from the map is logged
      // and skipped rather than thrown.
      TaskMap taskMap = renderingMap.Tasks.FirstOrDefault(i => i.TaskId == task.InternalId);

      if (taskMap == null)
      {
        Logger.ErrorFormat("Cannot apply task change, unknown task id:{0}", task.InternalId);
        return;
      }

      Shape shpLeftConnector = PptUtils.GetShapeByNameSafe(slide, taskMap.VerticalLeftConnectorShapeName);

      // A missing left connector ends the method here, so the right connector's weight is not
      // updated in that case.
      if (shpLeftConnector == null)
        return;

      // Both vertical connectors take the same line weight from the task's vertical connector
      // settings.
      shpLeftConnector.Line.Weight = task.CustomSettings.VerticalConnectorSettings.LineWeight;

      Shape shpRightConnector = PptUtils.GetShapeByNameSafe(slide, taskMap.VerticalRightConnectorShapeName);

      if (shpRightConnector == null)
        return;

      shpRightConnector.Line.Weight = task.CustomSettings.VerticalConnectorSettings.LineWeight;
    }

    public static void ApplyTaskHorizontalConnectorDisplay(Slide slide, OtlDocumentMap renderingMap, Task task)
    {
      TaskMap taskMap = renderingMap.Tasks.FirstOrDefault(i => i.TaskId == task.InternalId);

      if (taskMap == null)
      {
        Logger.ErrorFormat("Cannot apply task change, unknown task id:{0}", task.InternalId);
        return;
      }

      Shape connector = PptUtils.GetShapeByNameSafe(slide, taskMap.HorizontalConnectorShapeName);

      if (connector == null)
        return;

      // A connector is shown only when the setting is on and its rendered width is at least the
      // minimum constant. For example, a connector shorter than that threshold stays hidden even
      // when the setting asks for it.
      if (task.CustomSettings.HorizontalConnectorSettings.IsVisible)
      {
        if (connector.Width >= DataObjects.CommonConstants.F_INTERVAL_MINIMUM_HORIZONTAL_CONNECTOR_WIDTH)
          connector.Visible = MsoTriState.msoTrue;
        else
          connector.Visible = MsoTriState.msoFalse;
      }
      else
        connector.Visible = MsoTriState.msoFalse;


      // The weight is written whether or not the connector ended up visible, so it is already
      // correct if the connector is shown later.
      connector.Line.Weight = task.CustomSettings.HorizontalConnectorSettings.LineWeight;

    }

    public static void ApplyTaskHorizontalConnectorColorChange(Slide slide, OtlDocumentMap renderingMap, Guid taskId, Color horizontalConnectorColor)
    {
      // Takes only the task id and colour, not the task, so it can be called without the full task
      // object.
      TaskMap taskMap = renderingMap.Tasks.FirstOrDefault(i => i.TaskId == taskId);

      if (taskMap == null)
      {
        Logger.ErrorFormat("Cannot apply task change, unknown task id:{0}", taskId);
        return;
      }

      Shape connector = PptUtils.GetShapeByNameSafe(slide, taskMap.HorizontalConnectorShapeName);

      if (connector == null)
        return;

      SetShapeLineColor(slide, connector, horizontalConnectorColor, true);
    }

    public static void ApplyTaskShapeBorderColorChange(Slide slide, OtlDocumentMap renderingMap, Task task)
    {
      TaskMap taskMap = renderingMap.Tasks.FirstOrDefault(i => i.TaskId == task.InternalId);

      if (taskMap == null)
      {
        Logger.ErrorFormat("Cannot apply task change, unknown task id:{0}", task.InternalId);
        return;
      }

      Shape shape = PptUtils.GetShapeByNameSafe(slide, taskMap.SegmentShapeName);

      if (shape == null)
        return;

      // Forces a solid single line before colouring, so any earlier dash or compound style is
      // replaced by a plain border.
      shape.Line.Weight = task.CustomSettings.TaskShapeBorderSettings.LineWeight;
      shape.Line.Style = MsoLineStyle.msoLineSingle;
      shape.Line.DashStyle = MsoLineDashStyle.msoLineSolid;

      SetShapeLineColor(slide, shape, task.CustomSettings.TaskShapeBorderSettings.Color, true);
      // The line is made visible last, which undoes a hidden border left by the None thickness
      // path in ApplyTaskShapeBorderDisplay.
      shape.Line.Visible = MsoTriState.msoTrue;
    }

    public static void ApplyTaskShapeBorderDisplay(Slide slide, OtlDocumentMap renderingMap, Task task)
    {
      TaskMap taskMap = renderingMap.Tasks.FirstOrDefault(i => i.TaskId == task.InternalId);

      if (taskMap == null)
      {
        Logger.ErrorFormat("Cannot apply task change, unknown task id:{0}", task.InternalId);
        return;
      }

      Shape shape = PptUtils.GetShapeByNameSafe(slide, taskMap.SegmentShapeName);

      if (shape == null)
        return;

      // None thickness means no border: weight is set to zero and the line hidden, and the method
      // returns before any colour is applied.
      if (task.CustomSettings.TaskShapeBorderSettings.GetShapeBorderThickness() == ShapeBorderLineThickness.None)
      {
        shape.Line.Weight = 0;
        shape.Line.Visible = MsoTriState.msoFalse;

        return;
      }

      shape.Line.Weight = task.CustomSettings.TaskShapeBorderSettings.LineWeight;
      shape.Line.Style = MsoLineStyle.msoLineSingle;
      shape.Line.DashStyle = MsoLineDashStyle.msoLineSolid;

      // Unlike ApplyTaskShapeBorderColorChange, this writes the RGB value directly instead of
      // going through SetShapeLineColor.
      shape.Line.ForeColor.RGB = Utils.GetRgb(task.CustomSettings.TaskShapeBorderSettings.Color, true);
      shape.Line.Visible = MsoTriState.msoTrue;
    }

    public static void ApplyTimebandFontNameChange(Slide slide, OtlDocumentMap renderingMap, string timebandFontName)
    {
      ThemeFonts themeFonts = PptThemeUtils.GetThemeFonts(PptUtils.GetActivePresentationSafe());

      // When the chosen font equals the theme body font, the theme's minor Latin font reference is
      // stored instead of the name. The text then follows the theme if its fonts are changed
      // later.
      string vFontName = themeFonts.BodyFont == timebandFontName ? "+mn-lt" : timebandFontName;

      foreach (string segmentShapeName in renderingMap.Timeband.SegmentShapesNames)
      {
        Shape shape = PptUtils.GetShapeByNameSafe(slide, segmentShapeName);

        // Segment names include non-text shapes, so only text boxes are edited; missing shapes are
        // skipped and the loop continues.
        if (shape == null || shape.Type != MsoShapeType.msoTextBox)
          continue;

        shape.TextFrame2.TextRange.Font.Name = vFontName;
      }
    }

    public static void ApplyTimebandFontSizeChange(Slide slide, OtlDocumentMap renderingMap, int fontSize)
    {
      foreach (string segmentShapeName in renderingMap.Timeband.SegmentShapesNames)
      {
        Shape shape = PptUtils.GetShapeByNameSafe(slide, segmentShapeName);

        if (shape == null || shape.Type != MsoShapeType.msoTextBox)
          continue;

        shape.TextFrame2.TextRange.Font.Size = fontSize;
      }
    }

    public static void ApplyTimebandFontIsBoldChange(Slide slide, OtlDocumentMap renderingMap, bool isBold)
    {
      // Converted once before the loop, because the Office API takes a tri-state rather than a
      // bool.
      MsoTriState triState = isBold ? MsoTriState.msoTrue : MsoTriState.msoFalse;

      foreach (string segmentShapeName in renderingMap.Timeband.SegmentShapesNames)
      {
        Shape shape = PptUtils.GetShapeByNameSafe(slide, segmentShapeName);

        if (shape == null || shape.Type != MsoShapeType.msoTextBox)
          continue;

        shape.TextFrame2.TextRange.Font.Bold = triState;
      }
    }

    public static void ApplyTimebandFontIsItalicChange(Slide slide, OtlDocumentMap renderingMap, bool isItalic)
    {
      MsoTriState triState = isItalic ? MsoTriState.msoTrue : MsoTriState.msoFalse;

      foreach (string segmentShapeName in renderingMap.Timeband.SegmentShapesNames)
      {
        Shape shape = PptUtils.GetShapeByNameSafe(slide, segmentShapeName);

        if (shape == null || shape.Type != MsoShapeType.msoTextBox)
          continue;

        shape.TextFrame2.TextRange.Font.Italic = triState;
      }
    }

    public static void ApplyTimebandFontIsUnderlinedChange(Slide slide, OtlDocumentMap renderingMap, bool isUnderlined)
    {
      // The underline style is worked out once by BoolToUnderline and reused for every segment
      // text box.
      MsoTextUnderlineType msoTextUnderlineType = BoolToUnderline(isUnderlined);

      foreach (string segmentShapeName in renderingMap.Timeband.SegmentShapesNames)
      {
        Shape shape = PptUtils.GetShapeByNameSafe(slide, segmentShapeName);

        if (shape == null || shape.Type != MsoShapeType.msoTextBox)
          continue;

        shape.TextFrame2.TextRange.Font.UnderlineStyle = msoTextUnderlineType;
      }
    }

    public static void ApplyTimebandForegroundColorChange(Slide slide, OtlDocumentMap renderingMap, Color color)
    {
      foreach (string segmentShapeName in renderingMap.Timeband.SegmentShapesNames)
      {
        Shape shape = PptUtils.GetShapeByNameSafe(slide, segmentShapeName);

        if (shape == null || shape.Type != MsoShapeType.msoTextBox)
          continue;

        // Changes the text colour of segment labels only; the band fill colour is set by
        // ApplyTimebandColorChange.
        SetShapeTextColor(slide, shape, color);
      }
    }

    public static void ApplyTimebandColorChange(Slide slide, OtlDocumentMap renderingMap, Color color)
    {
      Logger.Info("Entered ApplyTimebandColorChange");
      // The shape is taken from the active slide and the current document, not from the slide and
      // map passed in, and only the first segment is recoloured.
      Shape shpFirstTimeBandSegment = GetTimebandShape();
      if (shpFirstTimeBandSegment == null)
        return;
      SetShapeColor(slide, shpFirstTimeBandSegment, color, true);
    }

    public static void ApplyElapsedTimeChange(Slide slide, OtlDocument document)
    {
      Color color = document.Style.TimelineSettings.ElapsedTimeColor;
      string elapsedTimeShapeName = document.RenderingMap.Timeband.ElapsedTimeShapeName;
      Shape elapsedTimeShp = PptUtils.GetShapeByNameSafe(slide, elapsedTimeShapeName);
      // The formatter is chosen by timeline type, so colouring and gradient details can differ per
      // type while this method stays the same.
      IShapeFormatter formatter = ShapeFormatterFactory.Create(document.TimeLineType, slide);

      if (elapsedTimeShp != null)
      {
        formatter.SetColor(elapsedTimeShp, color, true);
      }
      // The rectangle gradient is applied only when the map records a non-blank rectangle name;
      // the main elapsed shape is coloured only if it was found.
      if (!string.IsNullOrWhiteSpace(document.RenderingMap.Timeband.ElapsedRectangleShapeName))
      {
        Shape elapsedRectangle =
          PptUtils.GetShapeByNameSafe(slide, document.RenderingMap.Timeband.ElapsedRectangleShapeName);
        formatter.SetElapsedTimeRactangleShapeGradient(elapsedRectangle, color);
      }
    }

    public static void ApplyTodayMarkerChange(Slide slide, OtlDocumentMap renderingMap, Color color)
    {
      string todayShapeName = renderingMap.Timeband.TodayMarkerShapeName;
      Shape todayShape = PptUtils.GetShapeByNameSafe(slide, todayShapeName);

      if (todayShape == null)
        return;

      // One RGB value is computed and used for both fill and outline, so the marker shows a single
      // colour.
      int rgb = Utils.GetRgb(color, true);

      todayShape.Fill.ForeColor.RGB = rgb;
      todayShape.Line.ForeColor.RGB = rgb;
    }

    public static void ApplyLeftCapsChange(Slide slide, OtlDocumentMap renderingMap, Color color)
    {
      string leftEndCapsShapeName = renderingMap.Timeband.LeftEndCapsShapeName;
      Shape leftEndCapsShape = PptUtils.GetShapeByNameSafe(slide, leftEndCapsShapeName);

      if (leftEndCapsShape == null)
        return;

      // End caps are text shapes, so their colour change uses the text colour helper rather than
      // fill.
      SetShapeTextColor(slide, leftEndCapsShape, color);
    }

    public static void ApplyRightCapsChange(Slide slide, OtlDocumentMap renderingMap, Color color)
    {
      string rightEndCapsShapeName = renderingMap.Timeband.RightEndCapsShapeName;
      Shape rightEndCapsShape = PptUtils.GetShapeByNameSafe(slide, rightEndCapsShapeName);

      if (rightEndCapsShape == null)
        return;

      SetShapeTextColor(slide, rightEndCapsShape, color);
    }

    public static Shape CreateMilestoneMarker(Milestone milestone, float centerX)
    {
      bool has3DEffect = PresentationDom.CurrentDocument.Style.TimelineSettings.Has3DEffect;

      Slide activeSlide = PptUtils.GetActiveSlideSafe();

      // Needs at least one recorded segment name; index zero on an empty list throws.
      string shapeName = PresentationDom.CurrentDocument.RenderingMap.Timeband.SegmentShapesNames[0];

      Shape firstTimebandSegment = PptUtils.GetShapeByNameSafe(shapeName);

      float x = centerX;

      // The marker is placed to straddle the band edge. For example, with band top 200 and height
      // 20, an above marker starts at 185 and ends at 205, overlapping the band by a quarter.
      // Below, with band bottom 220, it starts at 215.
      float y = milestone.AboveTimeband
                  ? firstTimebandSegment.Top - milestone.ShapeHeight * 0.75f
                  : PptUtils.Bottom(firstTimebandSegment) - milestone.ShapeHeight * 0.25f;

      RectangleF rect = new RectangleF(x, y, milestone.ShapeWidth, milestone.ShapeHeight);

      return RenderMilestoneShape(activeSlide, milestone, rect, has3DEffect);
    }

    public static Shape CreateMilestoneFlagMarker(Milestone milestone, float xPos)
    {
      Slide activeSlide = PptUtils.GetActiveSlideSafe();

      bool has3DEffect = PresentationDom.CurrentDocument.Style.TimelineSettings.Has3DEffect;

      float x = xPos;

      // Flags sit 30 points clear of the band. For example, with band top 200 an above flag's
      // rectangle starts at 170, and with bottom 220 a below flag starts at 250.
      float y = milestone.AboveTimeband
                  ? GetTimebandTop(activeSlide, PresentationDom.CurrentDocument) - 30
                  : GetTimebandBottom(activeSlide, PresentationDom.CurrentDocument) + 30;

      RectangleF rect = new RectangleF(x, y, milestone.ShapeWidth, milestone.ShapeHeight);

      return RenderMilestoneShape(activeSlide, milestone, rect, has3DEffect);
    }

    /// <summary>
    /// Reads the first segment only; the result is used as the top of the whole band.
    /// </summary>
    public static float GetTimebandTop(Slide slide, OtlDocument doc)
    {
      string shapeName = doc.RenderingMap.Timeband.SegmentShapesNames[0];

      Shape shpTimeband = PptUtils.GetShapeByNameSafe(slide, shapeName);

      return shpTimeband.Top;
    }

    public static float GetTimebandBottom(Slide slide, OtlDocument doc)
    {
      string shapeName = doc.RenderingMap.Timeband.SegmentShapesNames[0];

      Shape shpTimeband = PptUtils.GetShapeByNameSafe(slide, shapeName);

      return PptUtils.Bottom(shpTimeband);
    }

    /// <summary>
    /// Uses the overload without a slide, unlike GetTimebandTop and GetTimebandBottom.
    /// </summary>
    public static float GetTimebandRight(OtlDocument doc)
    {
      string shapeName = doc.RenderingMap.Timeband.SegmentShapesNames[0];

      Shape shpTimeband = PptUtils.GetShapeByNameSafe(shapeName);

      return PptUtils.Right(shpTimeband);
    }

    public static void CreateMilestoneFlagPole(Milestone milestone, float xPos)
    {
      Slide activeSlide = PptUtils.GetActiveSlideSafe();

      bool has3DEffect = PresentationDom.CurrentDocument.Style.TimelineSettings.Has3DEffect;

      MilestoneMap milestoneMap = PresentationDom.CurrentDocument.RenderingMap.GetMilestoneMapById(milestone.InternalId);

      RectangleF timeBandRc = GetTimebandRc();

      // The pole is drawn from the band rectangle of the active slide and the milestone's map
      // entry, which holds the pole's shape names.
      RenderFlagMilestonePole(activeSlide, xPos, milestoneMap, milestone, timeBandRc, has3DEffect);
    }

    public static Shape GetTimebandShape()
    {
      return GetTimebandShape(PptUtils.GetActiveSlideSafe(), PresentationDom.CurrentDocument);
    }

    /// <summary>
    /// The first segment shape stands in for the band in every bounds calculation in this file.
    /// </summary>
    public static Shape GetTimebandShape(Slide slide, OtlDocument doc)
    {
      string shapeName = doc.RenderingMap.Timeband.SegmentShapesNames[0];

      return PptUtils.GetShapeByNameSafe(slide, shapeName);
    }

    public static RectangleF GetTimebandRc()
    {
      return GetTimebandRc(PptUtils.GetActiveSlideSafe(), PresentationDom.CurrentDocument);
    }

    public static RectangleF GetTimebandRc(Slide slide, OtlDocument doc)
    {
      Shape shpFirstTimeBandSegment = GetTimebandShape(slide, doc);

      if (shpFirstTimeBandSegment != null)
      {
        return new RectangleF(shpFirstTimeBandSegment.Left,
                                   shpFirstTimeBandSegment.Top,
                                   shpFirstTimeBandSegment.Width,
                                   shpFirstTimeBandSegment.Height);
      }

      // A missing band gives an all-zero rectangle instead of null, so callers get zero bounds
      // rather than an exception.
      return Rectangle.Empty;
    }

    public static float GetTasksAboveTimebandAreaBottomWhenNoMilestonesExistAboveTimeband(OtlDocument doc)
    {
      return GetTasksAboveTimebandAreaBottomWhenNoMilestonesExistAboveTimeband(PptUtils.GetActiveSlideSafe(), doc);
    }

    /// <summary>
    /// Gives the lowest y that tasks above the band may use. With the today marker on top and its
    /// text present, the marker top is used: a marker top of 150 gives 150 − 16 −
    /// TodayMarkerTopMargin. Otherwise a band top of 200 gives 184.
    /// </summary>
    public static float GetTasksAboveTimebandAreaBottomWhenNoMilestonesExistAboveTimeband(Slide slide, OtlDocument doc)
    {
      if (doc.Style.TimelineSettings.TodayMarkerPosition == TodayMarkerPosition.Top)
      {
        float? todayMarkerTop = GetTodayMarkerTop(slide, doc);

        if (todayMarkerTop.HasValue)
          return todayMarkerTop.Value - 16f - TodayMarkerTopMargin;

        return GetTimebandTop(slide, doc) - 16f;
      }
      else
      {
        return GetTimebandTop(slide, doc) - 16f;
      }
    }

    private static float? GetTodayMarkerTop(Slide slide, OtlDocument doc)
    {
      // Uses the marker's text shape, not the marker itself, because the text sets how far the
      // marker reaches.
      Shape todayMarker = PptUtils.GetShapeByNameSafe(slide, doc.RenderingMap.Timeband.TodayMarkerTextShapeName);

      if (todayMarker != null)
        return todayMarker.Top;

      return null;
    }

    public static float GetTasksBelowTimebandAreaTopWhenNoMilestonesExistBelowTimeband(OtlDocument doc)
    {
      return GetTasksBelowTimebandAreaTopWhenNoMilestonesExistBelowTimeband(PptUtils.GetActiveSlideSafe(), doc);
    }

    /// <summary>
    /// Mirror of the above-band case. With a bottom today marker whose text exists, the limit is
    /// its bottom + 16 + TodayMarkerBottomMargin; otherwise a band bottom of 220 gives 236.
    /// </summary>
    public static float GetTasksBelowTimebandAreaTopWhenNoMilestonesExistBelowTimeband(Slide slide, OtlDocument doc)
    {
      if (doc.Style.TimelineSettings.TodayMarkerPosition == TodayMarkerPosition.Bottom)
      {
        float? todayMarkerBottom = GetTodayMarkerBottom(slide, doc);

        if (todayMarkerBottom.HasValue)
          return todayMarkerBottom.Value + 16f + TodayMarkerBottomMargin;

        return GetTimebandBottom(slide, doc) + 16f;
      }
      else
      {
        //Its tasks below the timeband. and only the timeband may be deep
        return GetTimebandBottom(slide, doc) + 16f;
      }
    }

    private static float? GetTodayMarkerBottom(Slide slide, OtlDocument doc)
    {
      Shape todayMarker = PptUtils.GetShapeByNameSafe(slide, doc.RenderingMap.Timeband.TodayMarkerTextShapeName);

      if (todayMarker == null)
        return null;

      return PptUtils.Bottom(todayMarker);
    }

    public static void HideAllMilestonesDates()
    {
      Slide activeSlide = PptUtils.GetActiveSlideSafe();

      foreach (MilestoneMap milestoneMap in PresentationDom.CurrentDocument.RenderingMap.Milestones)
      {
        Milestone milestone = PresentationDom.CurrentDocument.GetMilestoneById(milestoneMap.MilestoneId);

        Shape shpTitle = PptUtils.GetShapeByNameSafe(activeSlide, milestoneMap.TitleShapeName);
        Shape shpDate = PptUtils.GetShapeByNameSafe(activeSlide, milestoneMap.DateShapeName);

        // Milestones with no date shape are left untouched, so their title does not move.
        if (shpDate != null)
        {
          shpDate.Visible = PptUtils.ToMsoTriState(false);

          //Need to refresh state:
          if (milestone.IsFlag)
            shpTitle.Top += (shpDate.Height / 2f);
          else
          {
            // Non-flag titles close the gap the date left. For example, with date height 14, a
            // title above the band at top 100 moves to 114, and one below moves up by 14.
            shpTitle.Top += (shpDate.Height * (milestone.AboveTimeband ? 1 : -1));

          }

          // Stores the moved title position in the model so later layout uses where the title now
          // sits.
          milestone.TitleTop = shpTitle.Top;
        }
      }
    }

    public static void ShowAllMilestonesDates()
    {
      Slide activeSlide = PptUtils.GetActiveSlideSafe();

      foreach (MilestoneMap milestoneMap in PresentationDom.CurrentDocument.RenderingMap.Milestones)
      {

        Milestone milestone = PresentationDom.CurrentDocument.GetMilestoneById(milestoneMap.MilestoneId);

        Shape shpTitle = PptUtils.GetShapeByNameSafe(activeSlide, milestoneMap.TitleShapeName);
        Shape shpDate = PptUtils.GetShapeByNameSafe(activeSlide, milestoneMap.DateShapeName);

        if (shpDate != null)
        {
          shpDate.Visible = PptUtils.ToMsoTriState(true);

          // Reverses the shifts made by HideAllMilestonesDates exactly, so hiding then showing
          // returns titles to their first place if the date height has not changed.
          if (milestone.IsFlag)
            shpTitle.Top -= (shpDate.Height / 2f);
          else
            shpTitle.Top -= (shpDate.Height * (milestone.AboveTimeband ? 1 : -1));

          milestone.TitleTop = shpTitle.Top;
        }
      }
    }

    public void RenderOnlyMilestones()
    {
      // The document's milestone map is cleared first so stale entries do not outlive the
      // re-render.
      _doc.RenderingMap.Milestones.Clear();

      // Order matters: band size and timeline parameters must be worked out before milestones are
      // placed against them.
      CalcTimebandSizeAndPosition();
      CalcTimelineRenderingParameters();
      RenderMilestonesLegacy();
      // A deep copy is stored so the document's map does not share entries with the renderer's
      // working map.
      _doc.RenderingMap.Milestones = _map.Milestones.DeepClone();
    }

    public static void ApplyTodayMarkerPositionChange(Slide slide, OtlDocument document)
    {

      TodayMarkerRenderer todayMarkerRenderer = new TodayMarkerRenderer(slide, document);

      // Old today-marker shapes are removed first so the new render does not leave duplicates
      // behind.
      todayMarkerRenderer.DeleteTodayMarkerShapes();

      todayMarkerRenderer.RenderTodayMarker();

      //After rendering the periodMarker we need to adjust the BarProgress (ElapsedTime) if exist:
      ApplyElapsedTimeStyleChange(slide, document);

      //Need to refresh tasks shapes positions:
      todayMarkerRenderer.TranslateTaskShapes();
    }

    public static void ApplyElapsedTimeStyleChange(Slide slide, OtlDocument document)
    {

      ElapsedTimeRenderer elapsedTimeRenderer = new ElapsedTimeRenderer(slide, document);

      // The old shape is deleted before rendering so only one elapsed-time shape exists
      // afterwards.
      elapsedTimeRenderer.DeleteElapsedTimeShape();

      elapsedTimeRenderer.RenderElapsedTime();
    }

    public static void ApplyTimebandDateFormatChange(Slide slide, OtlDocument document)
    {
      Logger.Info("Entered ApplyTimebandDateFormatChange");
      List<Shape> textBoxes = GetTimebandTextBoxes(slide, document);

      DateTime actualTimelineStartDate, actualTimelineEndDate;

      // Relabels segment text boxes in order, starting from the timeline's actual start date.
      GetTimelineActualStartAndEndDates(document, out actualTimelineStartDate, out actualTimelineEndDate);

      DateTime segmentStartDate = actualTimelineStartDate;
      DateTime segmentEndDate = actualTimelineStartDate;

      foreach (Shape textBox in textBoxes)
      {
        string segmentDateText = GetTimescaleValueText_Months(document.Style.ScaleSettings.DateFormat,
          document.Style.TimelineSettings.IsThick, segmentStartDate, segmentEndDate, document.CultureInfo);

        textBox.TextFrame2.TextRange.Text = segmentDateText;
        // Each box gets the month after the one before. Starting at month M, the first box gets
        // (M, M), the second (M+1, M), the third (M+2, M+1).
        segmentEndDate = segmentStartDate;

        segmentStartDate = segmentStartDate.AddMonths(1);
      }
    }

    private static List<Shape> GetTimebandTextBoxes(Slide slide, OtlDocument document)
    {
      // Keeps map order, so the text boxes line up with the month order used in
      // ApplyTimebandDateFormatChange.
      return (from shapeName in document.RenderingMap.Timeband.SegmentShapesNames
                      select PptUtils.GetShapeByNameSafe(slide, shapeName)
                       into shape where shape.Type == MsoShapeType.msoTextBox select shape).ToList();
    }

    public static void ApplyLeftEndCapsVisibilityChange(Slide slide, OtlDocument document, bool isVisible)
    {
      // The selection is read before any delete so the code can tell whether the cap about to be
      // removed is the selected shape.
      Shape selectedShape = PptUtils.GetSelectedShape();

      bool isLeft = false;

      if (selectedShape != null)
      {
        isLeft = selectedShape.Name == document.RenderingMap.Timeband.LeftEndCapsShapeName;
      }

      if (!isVisible)
      {
        Shape leftYear = PptUtils.GetShapeByNameSafe(slide, document.RenderingMap.Timeband.LeftEndCapsShapeName);

        if (leftYear == null)
          return;

        leftYear.Delete();

        // Clearing the name records that no left cap exists, so later lookups for it find nothing.
        document.RenderingMap.Timeband.LeftEndCapsShapeName = null;

        if (isLeft)
          PptUtils.SelectShapeByName(document.RenderingMap.Timeband.GetContainerShapeName());

        return;
      }

      // When made visible, the cap is rebuilt by the end-caps renderer instead of being unhidden.
      TimebandEndCapsRenderer timebandEndCapsRenderer = new TimebandEndCapsRenderer(slide, document);

      timebandEndCapsRenderer.RenderTimelineStartYear();
    }

    public static void ApplyRightEndCapsVisibilityChange(Slide slide, OtlDocument document, bool isVisible)
    {
      Shape selectedShape = PptUtils.GetSelectedShape();

      bool isRight = false;

      if (selectedShape != null)
      {
        // Same pattern as the left cap, applied to the right (end-year) cap.
        isRight = selectedShape.Name == document.RenderingMap.Timeband.RightEndCapsShapeName;
      }

      if (!isVisible)
      {
        Shape rightYear = PptUtils.GetShapeByNameSafe(slide, document.RenderingMap.Timeband.RightEndCapsShapeName);

        if (rightYear == null)
          return;

        rightYear.Delete();

        // Clearing the name records that no right cap exists.
        document.RenderingMap.Timeband.RightEndCapsShapeName = null;

        if (isRight)
          PptUtils.SelectShapeByName(document.RenderingMap.Timeband.GetContainerShapeName());

        return;
      }

      TimebandEndCapsRenderer timebandEndCapsRenderer = new TimebandEndCapsRenderer(slide, document);

      // Renders the end-year cap on the right side of the band.
      timebandEndCapsRenderer.RenderTimelineEndYear();
    }
    #region new_endCaps_FormattingChange

    public static void ApplyEndCapsFontNameChange(PptTextboxChangeManager changeManager , string fontName)
    {
      changeManager.ApplyFontNameChange(fontName);
      // A font change can change the text width, so the horizontal offset is applied again after
      // it.
      changeManager.ApplyHorizontalOffset();
    }

    public static void ApplyEndCapsFontSizeChange(PptTextboxChangeManager changeManager, int fontSize)
    {
      changeManager.ApplyFontSizeChange(fontSize);
      // A size change alters the text width as well, so the offset is applied again here too.
      changeManager.ApplyHorizontalOffset();
    }

    public static void ApplyEndCaptFontWeight(PptTextboxChangeManager changeManager, bool isBold)
    {
      // Bold, italic and underline are set through properties on the change manager, and no offset
      // step follows them here.
      changeManager.IsBold = isBold;
    }

    public static void ApplyEndCapsFontStyle(PptTextboxChangeManager changeManager, bool isItalic)
    {
      changeManager.IsItalic = isItalic;
    }

    public static void ApplyEndCapsTextDecoration(PptTextboxChangeManager changeManager, bool isUnderlined)
    {
      changeManager.IsUnderlined = isUnderlined;
    }

    #endregion new_endCaps_FormattingChange
  }
}
