using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using DataObjects.Model;
using log4net;
using MelneRia.Controller;
using MelneRia.Dom;
using LanlaRo;
using LanlaRo.Mapping;
using OtlLicenseManagement;

using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using PresentationSlide = Microsoft.Office.Interop.PowerPoint.Slide;
using PresentationShape = Microsoft.Office.Interop.PowerPoint.Shape;
    
namespace MelneRia
{
    public partial class AcceptChangesProcessor
    {
        #region Properties

        /// <summary>
        /// Properties of interest: all serializable properties.
        /// All of these properties can be changed by direct edit on the shapes, 
        /// but not all of them are visible to users!
        /// So, those properties that are not visible by serialization XML should first be
        /// copied from serialization XML, and when that is done, the scan for shape properties should
        /// occur.
        /// Changes must be applied to serialization XML, this is the primary data store,
        /// but at the end of any change in serialization XML we should issue a full render to ensure
        /// that all shapes are rendered in a fresh and identical manner.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
        public static ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly PresentationSlide _slide;
        private readonly OtlDocument _doc;
        #endregion

        private readonly bool _isPlusEdition;

        public AcceptChangesProcessor(PresentationSlide slide, OtlDocument doc, bool isPlusEdition)
        {
            _slide = slide;
            _doc = doc;
            _isPlusEdition = isPlusEdition;
        }

        private bool _defaultMilestoneTitleFontNameChanged;
        private bool _defaultMilestoneTitleTextColorChanged;
        private bool _defaultMilestoneDateFontNameChanged;
        private bool _defaultMilestoneDateTextColorChanged;
        private bool _defaultTaskTitleFontNameChanged;
        private bool _defaultTaskTitleTextColorChanged;

        /// <summary>
        /// Allows user to change fonts for entire project
        /// </summary>
        public bool ApplyColorAndFontChangesToDefaultSettings { get; set; }

        /// <summary>
        /// Accept changes from timeline's graphic on slide.
        /// </summary>
        /// <remarks>
        /// < IMPORTANT>
        /// Before executing this method, be sure an up-to-date renderering has been made!
        /// < /IMPORTANT>
        /// 
        /// This includes changes in position for the whole timeband that can happen with
        /// normal selection by user, moving timeband in upwards or downward direction.
        /// Changes include placement of flag milestone relative to the timeband line - all those
        /// changes should be available and applied into rendering map.
        /// Additional step: changes needed to cleanup user edits in the visual representation:
        /// Force selection of proper editing method (in case user deleted needed shape, task etc.)
        /// Change in category mismatch -> different rendering map (sets of tasks and milestones)
        /// </remarks>
        /// 
        public void AcceptChanges()
        {
            if (_doc == null)
            {
                Logger.Warn("Current document is null, accept changes sequence should not be initiated!");
                return;
            }

            if (_doc.RenderingMap == null)
            {
                Logger.Warn("Accept changes initiated, but rendering map is null!");
                return;
            }

            ScanTimebandChanges();
            ScanMilestonesChanges();
            ScanTasksChanges();
            ResetDefaultSettingsSetFlags();
            ScanLeftCapsChanges();
            ScanRightCapsChanges();
            ScanTodayMarkerTextChanges();
            ScanTodayMarkerChanges();
            ScanElapsedTimeChanges();
            ScanTimebandTextChanges();            
        }

        private void ResetDefaultSettingsSetFlags()
        {
            _defaultMilestoneTitleFontNameChanged = false;
            _defaultMilestoneTitleTextColorChanged = false;
            _defaultMilestoneDateFontNameChanged = false;
            _defaultMilestoneDateTextColorChanged = false;
            _defaultTaskTitleFontNameChanged = false;
            _defaultTaskTitleTextColorChanged = false;
        }

        private void ScanTimebandTextChanges()
        {
            if(!_isPlusEdition)
                return;

            //get alll tick names from rendering map
            List<string> tickNames = new List<string>(_doc.RenderingMap.Timeband.SegmentShapesNames);
            tickNames.RemoveAt(0);
            RectangleF timebandRc = RendererV2.GetTimebandRc(_slide, _doc);

            if (timebandRc.IsEmpty)
            {
                Logger.Warn("Cannot retrieve timeband rectangle, no scan executed");                
                return;
            }

            int currentColor = Utils.GetRgb(_doc.Style.TimelineSettings.TimebandFontSettings.ForegroundColor, false);
            IEnumerable<Color> slideTextColors = tickNames.Select(name => GetShapeByNameSafe(name)).Where(shape =>
                                                                    shape != null &&
                                                                    shape.AutoShapeType ==
                                                                    MsoAutoShapeType.msoShapeRectangle
                                                                    && shape.Top >= timebandRc.Top)
                                                                .Select(shape => GetShapeForegroundColor(shape));
            List<Color> result = slideTextColors.Where(i => Utils.GetRgb(i, false) != currentColor).ToList();
            if (result.Any())
            {
                Color changedColor = result.First();
                _doc.Style.TimelineSettings.TimebandFontSettings.ForegroundColor = Color.FromArgb(255, changedColor);
            }
        }

        private void ScanTimebandChanges()
        {
            //several things to accept changes:

            //1. Change of timeband color
            //2. Change of timeband vertical position


            if (!_isPlusEdition)
                return;

            string timebandShapeName = _doc.RenderingMap.Timeband.SegmentShapesNames[0];
            PresentationShape timebandShape = GetShapeByNameSafe(timebandShapeName);

            if (timebandShape == null)
                return;

            _doc.Style.TimelineSettings.TimebandColor = GetShapeFillColor(timebandShape);

            if (Utils.SafeEquals(_doc.TimebandVerticalPosition.AbsolutePosition, timebandShape.Top))
                return;

            _doc.TimebandVerticalPosition.AbsolutePosition = timebandShape.Top;
            _doc.TimebandVerticalPosition.PreviousAbsolutePosition =
               _doc.TimebandVerticalPosition.AbsolutePosition;

            _doc.TimebandVerticalPosition.QuickPosition = TimebandPositionDefinition.Custom;
            return;
        }

        private void ScanElapsedTimeChanges()
        {
            if (!_isPlusEdition)
                return;

            string shapeName = _doc.RenderingMap.Timeband.ElapsedTimeShapeName;
            PresentationShape shape = GetShapeByNameSafe(shapeName);

            if (shape == null)
                return;

            _doc.Style.TimelineSettings.ElapsedTimeColor = GetShapeFillColor(shape);
        }
        
        private void ScanTodayMarkerChanges()
        {
            if (!_isPlusEdition)
                return;

            string shapeName = _doc.RenderingMap.Timeband.TodayMarkerShapeName;
            PresentationShape shape = GetShapeByNameSafe(shapeName);

            if (shape == null)
                return;

            _doc.Style.TimelineSettings.TodayMarkerColor = GetShapeFillColor(shape);
        }

        private void ScanTodayMarkerTextChanges()
        {
            if (!_isPlusEdition)
                return;

            string shapeName = _doc.RenderingMap.Timeband.TodayMarkerTextShapeName;
            PresentationShape shape = GetShapeByNameSafe(shapeName);

            if (shape == null)
                return;

            OtlFontSettings settings = _doc.Style.TimelineSettings.TodayMarkerFontSettings;
            Font2 shapeFont = shape.TextFrame2.TextRange.Font;

            ScanFontChanges(settings, shapeFont);
        }

        private void ScanLeftCapsChanges()
        {
            if (!_isPlusEdition)
                return;

            string shapeName = _doc.RenderingMap.Timeband.LeftEndCapsShapeName;
            PresentationShape shape = GetShapeByNameSafe(shapeName);

            if (shape == null)
                return;

            OtlFontSettings settings = _doc.Style.TimelineSettings.StartYearFont;
            Font2 shapeFont = shape.TextFrame2.TextRange.Font;

            ScanFontChanges(settings, shapeFont);
        }

        private void ScanRightCapsChanges()
        {
            if (!_isPlusEdition)
                return;

            string shapeName = _doc.RenderingMap.Timeband.RightEndCapsShapeName;
            PresentationShape shape = GetShapeByNameSafe(shapeName);

            if (shape == null)
                return;

            OtlFontSettings settings = _doc.Style.TimelineSettings.EndYearFont;
            Font2 shapeFont = shape.TextFrame2.TextRange.Font;
            ScanFontChanges(settings, shapeFont);
        }

        private void ScanTasksChanges()
        {
            foreach (TaskMap map in _doc.RenderingMap.Tasks)
            {
                ScanTaskChanges(map);
            }
        }

        /// <summary>
        /// Scans changes on specific task, 
        /// applies changes to serialization xml.
        /// </summary>
        /// <param name="map"></param>
        /// <param name="taskData"></param>
        private void ScanTaskChanges(TaskMap map, Task taskData = null)
        {

            taskData = taskData ?? _doc.Tasks.Single(i => i.InternalId == map.TaskId);

            ScanTaskTitleChanges(map, taskData);

            switch (_doc.Style.DefaultTaskSettings.IntervalDatePosition)
            {
                case IntervalDatePosition.CombinedDateBothSides:
                case IntervalDatePosition.CombinedDateCentered:
                case IntervalDatePosition.CombinedDateLeftOutside:
                case IntervalDatePosition.CombinedDateRightOutside:
                    ScanTaskLeftDateCombinedChanges(map, taskData, _doc);
                    break;
                case IntervalDatePosition.SeparateDatesBothSides:
                    ScanTaskLeftDateChanges(map, taskData);
                    ScanTaskRightDateChanges(map, taskData);
                    break;
                case IntervalDatePosition.SeparateCombinedDatesBothSides:
                    ScanTaskRightDateCombinedChanges(map, taskData);
                    break;
                case IntervalDatePosition.Hidden:
                    // Do nothing
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            taskData.EnsureStartDateIsBeforeEndDate();

            Color previousTaskColor = taskData.Color;
            ScanTaskShapeChanges(map, taskData);

            Color newTaskColor = taskData.Color;
            bool taskColorChanged = Utils.GetRgb(newTaskColor, false) != Utils.GetRgb(previousTaskColor, false);
            ScanTaskDurationChanges(map, taskData);

            //NOTE 1: we need to scan centered text elements first, and then
            //proceed to all others that are not embedded to shape (duration)
            //Beacise, if we have, IntervalTextPosition = centered, we have to
            //scan fonts before assigning Color to main task. Same goes
            //to shape with background color.

            //NOTE 2: we can ignore color change of centered element only if
            //user changed foreground color of main task shape manually.
            if (taskColorChanged == false)
            {
                ScanTaskCenteredElementsChanges(map, taskData);
            }
            ScanTaskBorderChanges(map, taskData);
            ScanTaskPercentageCompletedChanges(map, taskData);
            return;

        }

        private void ScanTaskCenteredElementsChanges(TaskMap map, Task taskData)
        {
            //define name to compare
            //define object to scan
            //scan title
            if (_doc.Style.DefaultTaskSettings.IntervalTextPosition == IntervalTextPosition.Centered)
            {
                PresentationShape titleShape = GetShapeByNameSafe(map.TitleShapeName);

                if (titleShape != null && titleShape.Fill.Visible == MsoTriState.msoTrue)
                {
                    //title and date can be dragged outside task shape. In that case,
                    //we cannot update task' color, nor texts. And, when user changes
                    //colors of those texts outside task shape, those colors cannot be
                    //updated to task shape.

                    PresentationShape taskSegment = GetShapeByNameSafe(map.SegmentShapeName);
                    bool colorCanBeScanned = true;

                    if (taskSegment != null)
                    {
                        colorCanBeScanned = taskSegment.Top >= titleShape.Top &&
                                            PptUtils.Bottom(titleShape) <= PptUtils.Bottom(taskSegment);
                    }

                    if (colorCanBeScanned)
                    {
                        taskData.Color = Utils.SwapRAndBAndSetAlphaChannel(titleShape.Fill.ForeColor.RGB, 255);
                        return;
                    }
                }
            }

            //NOTE 3: if we have both date and title centered, ignore the date.

            //scan date  
            if (_doc.Style.DefaultTaskSettings.IntervalDatePosition == IntervalDatePosition.CombinedDateCentered)
            {
                //we need to use start date font settings and location!
                PresentationShape leftDateShape = GetShapeByNameSafe(map.LeftDateShapeName);

                if (leftDateShape != null && leftDateShape.Fill.Visible == MsoTriState.msoTrue)
                {
                    taskData.Color = Utils.SwapRAndBAndSetAlphaChannel(leftDateShape.Fill.ForeColor.RGB, 255);
                    return;
                }
            }

            //scan duration
            if (_doc.Style.DefaultTaskSettings.DurationPosition == TaskDurationPosition.Centered)
            {
                PresentationShape durationShape = GetShapeByNameSafe(map.DurationTextShapeName);

                if (durationShape != null && durationShape.Fill.Visible == MsoTriState.msoTrue)
                {
                    taskData.Color = Utils.SwapRAndBAndSetAlphaChannel(durationShape.Fill.ForeColor.RGB, 255);
                }
            }
        }

        private void ScanTaskShapeChanges(TaskMap map, Task data)
        {
            string shapeName = map.SegmentShapeName;

            if (string.IsNullOrEmpty(shapeName))
                return;

            PresentationShape shape = GetShapeByNameSafe(shapeName);

            if (shape == null)
                return;

            PresentationShape titleShape = GetShapeByNameSafe(map.TitleShapeName);
            //title
            if (_doc.Style.DefaultTaskSettings.IntervalTextPosition == IntervalTextPosition.Centered &&
                titleShape == null)
            {
                OtlFontSettings settings = data.CustomSettings.TitleFontSettings;
                Font2 shapeFont = shape.TextFrame2.TextRange.Font;
                ScanFontChanges(settings, shapeFont);
                data.Title = shape.TextFrame2.TextRange.Text;
            }

            //shape
            data.Color = Utils.SwapRAndBAndSetAlphaChannel(shape.Fill.ForeColor.RGB, 255);
        }

        private void ScanTaskRightDateCombinedChanges(TaskMap map, Task data)
        {
            if (string.IsNullOrEmpty(map.RightDateShapeName))
                return;

            PresentationShape shape = GetShapeByNameSafe(map.RightDateShapeName);

            if (shape == null)
                return;

            //user can change font settings, yet text should not be scanned if Combined text is used

            OtlFontSettings settings = data.CustomSettings.EndDateFontSettings;
            Font2 shapeFont = shape.TextFrame2.TextRange.Font;

            Color fontColor = settings.ForegroundColor;
            bool fontNameSetToDefault = settings.FontName == _doc.Style.DefaultTaskSettings.DateFontSettings.FontName;
            bool colorSetToDefault = settings.ForegroundColor == _doc.Style.DefaultTaskSettings.DateFontSettings.ForegroundColor;

            ScanFontChanges(settings, shapeFont);
            int color;
            if (data.CustomSettings.SmartDateForegroundIsActive)
            {
                color = data.CustomSettings.SmartDateForegroundIsActive ?
                        Utils.GetRgb(data.CustomSettings.SmartDateForeground, false) : Utils.GetRgb(settings.ForegroundColor, false);
                if (Utils.GetRgb(settings.ForegroundColor, false) == color)
                {
                    settings.ForegroundColor = fontColor;
                }
                else
                {
                    data.CustomSettings.SmartDateForegroundIsActive = false;
                }
            }
            
            //changes to start date and end date should be applied to both settings
            //with exception when combined dates are being used.

            data.CustomSettings.StartDateFontSettings.Copy(settings);

            string dateText = shape.TextFrame2.TextRange.Text;
            ScanTaskCombinedDateChanges(data, dateText);
        }

        private void ScanTaskLeftDateCombinedChanges(TaskMap map, Task data, OtlDocument doc)
        {
            if (string.IsNullOrEmpty(map.LeftDateShapeName))
                return;

            PresentationShape shape = GetShapeByNameSafe(map.LeftDateShapeName);

            if (shape == null)
                return;

            //user can change font settings, yet text should not be scanned if Combined text is used

            OtlFontSettings settings = data.CustomSettings.StartDateFontSettings;

            if (doc.Style.DefaultTaskSettings.IntervalDatePosition == IntervalDatePosition.CombinedDateCentered)
            {
                PresentationShape endDateShape = GetShapeByNameSafe(map.RightDateShapeName);
                if (shape.Visible == MsoTriState.msoFalse && endDateShape != null && endDateShape.Visible == MsoTriState.msoTrue)
                {
                    shape = endDateShape;
                    settings = data.CustomSettings.EndDateFontSettings.DeepClone();
                }
            }
            
            Font2 shapeFont = shape.TextFrame2.TextRange.Font;

            Color fontColor = settings.ForegroundColor;
            bool fontNameSetToDefault = settings.FontName == _doc.Style.DefaultTaskSettings.DateFontSettings.FontName;
            bool colorSetToDefault = settings.ForegroundColor == _doc.Style.DefaultTaskSettings.DateFontSettings.ForegroundColor;

            ScanFontChanges(settings, shapeFont);
            int color;

            if (data.CustomSettings.SmartDateForegroundIsActive)
            {
                color = data.CustomSettings.SmartDateForegroundIsActive ?
                        Utils.GetRgb(data.CustomSettings.SmartDateForeground, false)
                        : Utils.GetRgb(settings.ForegroundColor, false);
                if (Utils.GetRgb(settings.ForegroundColor, false) == color)
                {
                    settings.ForegroundColor = fontColor;
                }
                else
                {
                    data.CustomSettings.SmartDateForegroundIsActive = false;
                }
            }

            //changes to start date and end date should be applied to both settings
            data.CustomSettings.EndDateFontSettings.Copy(settings);

            string dateText = shape.TextFrame2.TextRange.Text;
            ScanTaskCombinedDateChanges(data, dateText);
        }

        private void ScanTaskCombinedDateChanges(Task data, string combinedDate)
        {
            string[] dates = combinedDate.Split(new[] { " - ", " – " }, StringSplitOptions.RemoveEmptyEntries);
            if (dates.Length != 2)
                return;

            string format = data.DateFormat.FormatString;
            CultureInfo culture = _doc.CultureInfo;

            DateTime left = data.UtcStartDate;
            bool wasLeftCommited = TryParseDate(dates[0], format, ref left, data.DateFormat.Separator);

            DateTime right = data.UtcEndDate;
            bool wasRightCommited = TryParseDate(dates[1], format, ref right, data.DateFormat.Separator);

            if (wasLeftCommited && wasRightCommited)
            {
                left = TimelineDatesValidation.GetDateTimeFromInputString(dates[0], data.UtcStartDate, format, culture, data.DateFormat.Separator);
                right = TimelineDatesValidation.GetDateTimeFromInputString(dates[1], data.UtcEndDate, format, culture, data.DateFormat.Separator);

                data.UtcStartDate = left.AsUtcDate();
                data.UtcEndDate = right.AsUtcDate();
                data.DurationValue = Task.GetDurationValueByEndDateAndDurationFormat(data.DurationFormat, data.UtcStartDate,
                         data.UtcEndDate, data.CustomSettings.IncludeNonWorkingDaysInDuration, data.CustomSettings.WorkingDays);
            }
        }

        private void ScanTaskRightDateChanges(TaskMap map, Task data)
        {
            if (string.IsNullOrEmpty(map.RightDateShapeName))
                return;

            PresentationShape shape = GetShapeByNameSafe(map.RightDateShapeName);

            if (shape == null)
                return;

            OtlFontSettings settings = data.CustomSettings.EndDateFontSettings;
            Font2 shapeFont = shape.TextFrame2.TextRange.Font;

            Color fontColor = settings.ForegroundColor;

            ScanFontChanges(settings, shapeFont);
            int color;
            if (data.CustomSettings.SmartDateForegroundIsActive)
            {
                color = data.CustomSettings.SmartDateForegroundIsActive ?
                        Utils.GetRgb(data.CustomSettings.SmartDateForeground, false)
                        : Utils.GetRgb(settings.ForegroundColor, false);
                if (Utils.GetRgb(settings.ForegroundColor, false) == color)
                {
                    settings.ForegroundColor = fontColor;
                }
                else
                {
                    data.CustomSettings.SmartDateForegroundIsActive = false;
                }
            }
            
            DateTime date = data.UtcEndDate;
            string dateText = shape.TextFrame2.TextRange.Text;            

            string format = data.DateFormat.FormatString;
            CultureInfo culture = _doc.CultureInfo;

            bool wasCommited = TryParseDate(dateText, format, ref date, data.DateFormat.Separator);
            if (wasCommited)
            {
                DateTime parsedDate = TimelineDatesValidation.GetDateTimeFromInputString(dateText, data.UtcEndDate, format, culture, data.DateFormat.Separator);
                data.UtcEndDate = parsedDate.AsUtcDate();
                data.DurationValue = Task.GetDurationValueByEndDateAndDurationFormat(data.DurationFormat, data.UtcStartDate,
                             data.UtcEndDate, data.CustomSettings.IncludeNonWorkingDaysInDuration, data.CustomSettings.WorkingDays);
            }
        }

        private void ScanTaskLeftDateChanges(TaskMap map, Task data)
        {
            if (string.IsNullOrEmpty(map.LeftDateShapeName))
                return;

            PresentationShape shape = GetShapeByNameSafe(map.LeftDateShapeName);

            if (shape == null)
                return;

            OtlFontSettings settings = data.CustomSettings.StartDateFontSettings;
            Font2 shapeFont = shape.TextFrame2.TextRange.Font;

            Color fontColor = settings.ForegroundColor;
            bool fontNameSetToDefault = settings.FontName == _doc.Style.DefaultTaskSettings.DateFontSettings.FontName;
            bool colorSetToDefault = settings.ForegroundColor == _doc.Style.DefaultTaskSettings.DateFontSettings.ForegroundColor;

            ScanFontChanges(settings, shapeFont);
            int color;
            if (data.CustomSettings.SmartDateForegroundIsActive)
            {
                color = data.CustomSettings.SmartDateForegroundIsActive ?
                        Utils.GetRgb(data.CustomSettings.SmartDateForeground, false)
                        : Utils.GetRgb(settings.ForegroundColor, false);
                if (Utils.GetRgb(settings.ForegroundColor, false) == color)
                {
                    settings.ForegroundColor = fontColor;
                }
                else
                {
                    data.CustomSettings.SmartDateForegroundIsActive = false;
                }
            }
            

            DateTime date = data.UtcStartDate;
            string dateText = shape.TextFrame2.TextRange.Text;            

            string format = data.DateFormat.FormatString;
            CultureInfo culture = _doc.CultureInfo;

            bool wasCommited = TryParseDate(dateText, format, ref date, data.DateFormat.Separator);
            if (wasCommited)
            {
                DateTime parsedDate = TimelineDatesValidation.GetDateTimeFromInputString(dateText, data.UtcStartDate, format, culture, data.DateFormat.Separator);
                data.UtcStartDate = parsedDate.AsUtcDate();
                data.DurationValue = Task.GetDurationValueByEndDateAndDurationFormat(data.DurationFormat, data.UtcStartDate,
                             data.UtcEndDate, data.CustomSettings.IncludeNonWorkingDaysInDuration, data.CustomSettings.WorkingDays);
            }
        }

        private void ScanTaskTitleChanges(TaskMap map, Task data)
        {
            if (string.IsNullOrEmpty(map.TitleShapeName))
                return;

            PresentationShape titleShape = GetShapeByNameSafe(map.TitleShapeName);

            if (titleShape == null)
                return;

            data.Title = titleShape.TextFrame2.TextRange.Text;

            if (data.TaskTitlePosition != IntervalTextPosition.Centered)
            {
                data.CustomSettings.TitleWidth = titleShape.Width;
            }

            if (_isPlusEdition)
            {
                Font2 shapeFont = titleShape.TextFrame2.TextRange.Font;
                OtlFontSettings settings = data.CustomSettings.TitleFontSettings;

                OtlFontSettings unchangedTitleFontSettings = data.CustomSettings.TitleFontSettings.DeepClone();
                Color fontColor = settings.ForegroundColor;
                bool fontNameSetToDefault = settings.FontName == _doc.Style.DefaultTaskSettings.TitleFontSettings.FontName;
                bool colorSetToDefault = settings.ForegroundColor == _doc.Style.DefaultTaskSettings.TitleFontSettings.ForegroundColor;

                ScanFontChanges(settings, shapeFont);

                if (ApplyColorAndFontChangesToDefaultSettings)
                {
                    //if default task font is not yet changed by user for some task
                    if (!_defaultTaskTitleFontNameChanged)
                    {
                        //and, if the font setting is not yet changed for selected task
                        if (fontNameSetToDefault)
                        {
                            //then all tasks should be changed, to be in sync.
                            _doc.Style.DefaultTaskSettings.TitleFontSettings.FontName = settings.FontName;
                            //This should be done only once.
                            _defaultTaskTitleFontNameChanged = true;
                        }
                    }

                    //same process as for the font size
                    if (!_defaultTaskTitleTextColorChanged)
                    {
                        if (colorSetToDefault)
                        {
                            _doc.Style.DefaultTaskSettings.TitleFontSettings.ForegroundColor =
                                settings.ForegroundColor;
                            _defaultTaskTitleTextColorChanged = true;

                            //no adjustment here since we changed the color only!
                        }
                    }
                    
                    //recalculate text of each task with new text size
                    data.CustomSettings.TitleWidth =
                        PptUtils.MeasureTextWidthOnChangingTemplate(data.Title,
                        settings, unchangedTitleFontSettings, data.CustomSettings.TitleWidth);

                    if (data.TaskTitlePosition != IntervalTextPosition.Centered)
                    {
                        titleShape.Width = data.CustomSettings.TitleWidth ?? titleShape.Width;
                    }
                }
                if (data.CustomSettings.SmartTitleForegroundIsActive)
                {
                    int color = data.CustomSettings.SmartTitleForegroundIsActive ?
                    Utils.GetRgb(data.CustomSettings.SmartTitleForeground, false) : Utils.GetRgb(settings.ForegroundColor, false);
                    if (Utils.GetRgb(settings.ForegroundColor, false) == color)
                    {
                        settings.ForegroundColor = fontColor;
                    }
                    else
                    {
                        data.CustomSettings.SmartTitleForegroundIsActive = false;
                    }
                }

                settings.IsNew = false;
            }

            //NOTE: custom setting font must be changed also on "default" style, if
            //all custom settings are the same in compare to default
            //when user accepts change, this might now occur.
            //One solution might be to set app-wide custom setting (do not apply to 
            //new elements) appropriately

            //NOTE2: another option for the concern above: to check on start-up if
            //any of default settings exist on all custom settings. Could be heavy
            //but improves general performance over time of use of addon (less memory used)
        }

        private void ScanTaskDurationChanges(TaskMap map, Task data)
        {

            if (string.IsNullOrEmpty(map.DurationTextShapeName))
                return;

            PresentationShape shape = GetShapeByNameSafe(map.DurationTextShapeName);

            if (shape == null)
                return;

            if (_isPlusEdition)
            {
                Font2 shapeFont = shape.TextFrame2.TextRange.Font;
                OtlFontSettings settings = data.CustomSettings.DurationFontSettings;

                int fontRgb = Utils.GetRgb(settings.ForegroundColor, false);
                Color fontColor = settings.ForegroundColor;

                ScanFontChanges(settings, shapeFont);
                int color;
                if (data.CustomSettings.SmartDurationForegroundIsActive)
                {
                    color = data.CustomSettings.SmartDurationForegroundIsActive ?
                            Utils.GetRgb(data.CustomSettings.SmartDurationForeground, false)
                            : Utils.GetRgb(settings.ForegroundColor, false);
                    if (Utils.GetRgb(settings.ForegroundColor, false) == color)
                    {
                        settings.ForegroundColor = fontColor;
                    }
                    else
                    {
                        data.CustomSettings.SmartDurationForegroundIsActive = false;
                    }
                }

                settings.IsNew = false;
            }

            //NOTE: custom setting font must be changed also on "default" style, if
            //all custom settings are the same in compare to default
            //when user accepts change, this might now occur.

            //**definition of "first time ever" task title font change accept
            
            //NOTE1: option: changes applies only if CustomSettings compare negative to all app-wide default
            //otherwise, there might be risk of changing app-wide defaults without an info to user

            //NOTE2: maybe we need a swich "apply default style changes when user makes period 
            //edit on shapes directly", default off.
        }

        public static void AcceptPartialChanges(Milestone milestone)
        {
            PresentationSlide slide = PptUtils.GetActiveSlideSafe();
            OtlDocument doc = PresentationDom.CurrentDocument;
            bool isPlusEdition = LicenseManager.IsPlusEdition();

            AcceptChangesProcessor processor = new AcceptChangesProcessor(slide, doc, isPlusEdition);
            processor.AcceptPartialChangesInternal(milestone);
        }

        private void AcceptPartialChangesInternal(Milestone milestone)
        {
            MilestoneMap map = _doc.RenderingMap.Milestones.FirstOrDefault(i => i.MilestoneId == milestone.InternalId);
            ScanMilestoneChanges(map, milestone);

            PresentationDom.SaveCurrentDocument();
        }

        public static void AcceptPartialChanges(Task task)
        {
            PresentationSlide slide = PptUtils.GetActiveSlideSafe();
            OtlDocument doc = PresentationDom.CurrentDocument;
            bool isPlusEdition = LicenseManager.IsPlusEdition();

            AcceptChangesProcessor processor = new AcceptChangesProcessor(slide, doc, isPlusEdition);
            processor.AcceptPartialChangesInternal(task);
        }

        private void AcceptPartialChangesInternal(Task task)
        {
            TaskMap map = _doc.RenderingMap.Tasks.FirstOrDefault(i => i.TaskId == task.InternalId);
            ScanTaskChanges(map, task);

            PresentationDom.SaveCurrentDocument();
        }

        private void ScanMilestonesChanges()
        {
            foreach (MilestoneMap map in _doc.RenderingMap.Milestones)
            {
                ScanMilestoneChanges(map);
            }
        }

        private void ScanMilestoneChanges(MilestoneMap map, Milestone milestoneData = null)
        {
            milestoneData = milestoneData ?? _doc.Milestones.Single(i => i.InternalId == map.MilestoneId);
            
            ScanMilestoneTitleChanges(map, milestoneData);
            ScanMilestoneDateChanges(map, milestoneData);
            //new shape color can lead to new connector color on milestones
            ScanMilestoneShapeChanges(map, milestoneData);
        }

        private void ScanMilestoneShapeChanges(MilestoneMap map, Milestone data)
        {

            PresentationShape markerShape = GetShapeByNameSafe(map.MarkerShapeName);
            if (markerShape == null)
                return;

            Color shapeColor = GetShapeFillColor(markerShape);
            if (shapeColor != data.Color)
            {
                data.Color = shapeColor;
                if (!data.IsFlag)
                {
                    data.CustomSettings.ConnectorSettings.Color = data.Color;
                }
            }

        }

        private void ScanFlagMilestoneTopPositionChanges(MilestoneMap map, Milestone data)
        {

            if (!data.IsFlag)
                return;

            PresentationShape markerShape = GetShapeByNameSafe(map.MarkerShapeName);
            if (markerShape == null)
            {
                Logger.WarnFormat("Accept changes: cannot find all milestone {0} shapes, cannot detect milestone custom top position",
                    data.InternalId);
                return;
            }

            //verify flag milestone position
            if (data.ShapeTop != null && !Utils.SafeEquals(markerShape.Top, data.ShapeTop.Value) ||
                data.ShapeTop == null)
            {
                data.ShapeTop = markerShape.Top;
                //need to adjust title top and left also!

                PresentationShape dateShape = GetShapeByNameSafe(map.DateShapeName);
                PresentationShape titleShape = GetShapeByNameSafe(map.TitleShapeName);
                if (titleShape == null)
                {
                    Logger.ErrorFormat("Cannot accept changes for milestone {0}, shape named '{1}' not found",
                        data.InternalId, map.TitleShapeName);
                    return;
                }

                float acceptedHeight = titleShape.Height + ((dateShape == null) ? 0 : (dateShape.Height + 2));

                titleShape.Top = PptUtils.MiddleY(markerShape) - (acceptedHeight / 2);

                data.TitleTop = titleShape.Top;
                data.TitleTopIsCustom = true;
            }
        }

        private void ScanMilestoneDateChanges(MilestoneMap map, Milestone milestoneData)
        {
            PresentationShape shape = GetShapeByNameSafe(map.DateShapeName);

            if (shape == null)
                return;

            string dateText = shape.TextFrame2.TextRange.Text;
            string format = milestoneData.DateFormat.FormatString;
            CultureInfo culture = _doc.CultureInfo;

            DateTime date = milestoneData.UtcDate;

            bool wasCommited = TryParseDate(dateText, format, ref date, milestoneData.DateFormat.Separator);
            if (wasCommited)
            {
                DateTime parsedDate = TimelineDatesValidation.GetDateTimeFromInputString(dateText, milestoneData.UtcDate, format, culture, milestoneData.DateFormat.Separator);
                milestoneData.UtcDate = parsedDate.AsUtcDate();
            }

            if (_isPlusEdition)
            {

                Font2 shapeFont = shape.TextFrame2.TextRange.Font;
                OtlFontSettings settings = milestoneData.CustomSettings.DateFontSettings;

                bool fontNameSetToDefault = settings.FontName == _doc.Style.DefaultMilestoneSettings.DateFontSettings.FontName;
                bool colorSetToDefault = settings.ForegroundColor == _doc.Style.DefaultMilestoneSettings.DateFontSettings.ForegroundColor;

                ScanFontChanges(settings, shapeFont);

                if (ApplyColorAndFontChangesToDefaultSettings)
                {
                    //if default task font is not yet changed by user for some task
                    if (!_defaultMilestoneDateFontNameChanged)
                    {
                        //and, if the font setting is not yet changed for selected task
                        if (fontNameSetToDefault)
                        {
                            //then all tasks should be changed, to be in sync.
                            _doc.Style.DefaultMilestoneSettings.DateFontSettings.FontName = settings.FontName;
                            //This should done only once.
                            _defaultMilestoneDateFontNameChanged = true;
                        }
                    }

                    //same process as for the font size
                    if (!_defaultMilestoneDateTextColorChanged)
                    {
                        if (colorSetToDefault)
                        {
                            _doc.Style.DefaultMilestoneSettings.DateFontSettings.ForegroundColor =
                                settings.ForegroundColor;
                            _defaultMilestoneDateTextColorChanged = true;
                        }
                    }
                }

                settings.IsNew = false;

                //NOTE: custom setting font must be changed also on "default" style, if
                //all custom settings are the same in compare to default
                //when user accepts change, this might now occur.
                //One solution might be to set app-wide custom setting (do not apply to 
                //new elements) appropriately
            }
        }

        private void ScanMilestoneTitleChanges(MilestoneMap map, Milestone data)
        {
            PresentationShape shape = GetShapeByNameSafe(map.TitleShapeName);

            if (shape == null)
                return;

            data.Title = shape.TextFrame2.TextRange.Text;

            data.TitleWidth = shape.TextFrame2.TextRange.BoundWidth;


            if (_isPlusEdition)
            {
                Font2 shapeFont = shape.TextFrame2.TextRange.Font;
                OtlFontSettings settings = data.CustomSettings.TitleFontSettings;

                bool fontNameSetToDefault = settings.FontName == _doc.Style.DefaultMilestoneSettings.TitleFontSettings.FontName;
                bool colorSetToDefault = settings.ForegroundColor == _doc.Style.DefaultMilestoneSettings.TitleFontSettings.ForegroundColor;

                ScanFontChanges(settings, shapeFont);

                if (ApplyColorAndFontChangesToDefaultSettings)
                {
                    //if default task font is not yet changed by user for some task
                    if (!_defaultMilestoneTitleFontNameChanged)
                    {
                        //and, if the font setting is not yet changed for selected task
                        if (fontNameSetToDefault)
                        {
                            //then all tasks should be changed, to be in sync.
                            _doc.Style.DefaultMilestoneSettings.TitleFontSettings.FontName = settings.FontName;
                            //This should done only once.
                            _defaultMilestoneTitleFontNameChanged = true;
                        }
                    }

                    //same process as for the font size
                    if (!_defaultMilestoneTitleTextColorChanged)
                    {
                        if (colorSetToDefault)
                        {
                            _doc.Style.DefaultMilestoneSettings.TitleFontSettings.ForegroundColor =
                                settings.ForegroundColor;
                            _defaultMilestoneTitleTextColorChanged = true;
                        }
                    }
                }


                if (data.IsFlag)
                {
                    if (data.TitleTop == null || !Utils.SafeEquals(data.TitleTop.Value, shape.Top))
                    {
                        data.TitleTop = shape.Top;
                        data.TitleTopIsCustom = true;

                        PresentationShape dateShape = GetShapeByNameSafe(map.DateShapeName);
                        //need to adjust marker top if in vertical relayout
                        PresentationShape markerShape = GetShapeByNameSafe(map.MarkerShapeName);
                        if (markerShape == null)
                        {
                            Logger.ErrorFormat("Cannot accept changes for milestone {0}, shape named '{1}' not found",
                                data.InternalId, map.MarkerShapeName);
                            return;
                        }

                        float totalHeight = shape.Height + ((dateShape == null) ? 0 : (dateShape.Height + 2));

                        markerShape.Top = shape.Top + (totalHeight / 2) - (markerShape.Height / 2);
                        data.ShapeTop = markerShape.Top;
                    }
                    else
                    {
                        ScanFlagMilestoneTopPositionChanges(map, data);
                    }
                }
                else
                {
                    if (data.TitleTop == null || !Utils.SafeEquals(data.TitleTop.Value, shape.Top))
                    {
                        data.TitleTop = shape.Top;
                        data.TitleTopIsCustom = true;
                    }
                }

                AcceptMilestoneAboveOrBelowTimebandChange(data);

                //both for flag and non-flag, we can update Left position now
                data.TitleLeft = shape.Left;

                settings.IsNew = false;

            }

            //NOTE: custom setting font must be changed also on "default" style, if
            //all custom settings are the same in compare to default
            //when user accepts change, this might now occur.

            //**definition of "first time ever" task title font change accept

            //NOTE1: option: changes applies only if CustomSettings compare negative to all app-wide default
            //otherwise, there might be risk of changing app-wide defaults without an info to user

            //NOTE2: maybe we need a swich "apply default style changes when user makes period 
            //edit on shapes directly", default off.
        }

        private void AcceptMilestoneAboveOrBelowTimebandChange(Milestone data)
        {
            float timebandTop = GetTimebandTop();

            if (data.TitleTop < timebandTop && data.BelowTimeband)
            {
                data.BelowTimeband = false;
            }
            else if (data.TitleTop > timebandTop && data.AboveTimeband)
            {
                data.BelowTimeband = true;
            }
        }

        private float GetTimebandTop()
        {
            if (_doc.RenderingMap.Timeband.SegmentShapesNames.Any())
            {
                PresentationShape timebandShape = GetShapeByNameSafe(_slide, _doc.RenderingMap.Timeband.SegmentShapesNames[0]);
                if (timebandShape == null)
                {
                    using (new WaitCursorManager())
                    {
                        OtlController.ResetChanges();
                        OtlController.HandleDocumentContentChanged(true);
                    }

                    throw new Exception("Your timeline could not be properly updated."
                    + "  In order to preserve your data, it was automatically reset."
                    + "  Some items may have changed.");

                }

                return timebandShape.Top;
            }
            else
            {
                using (new WaitCursorManager())
                {
                    OtlController.ResetChanges();
                    OtlController.HandleDocumentContentChanged(true);
                }
                throw new Exception("Your timeline could not be properly updated."
                    + "  In order to preserve your data, it was automatically reset."
                    + "  Some items may have changed.");
            }
        }

        private void ScanFontChanges(OtlFontSettings settings, Font2 shapeFont)
        {
            settings.FontName = shapeFont.Name;
            settings.FontSize = (int)shapeFont.Size;
            settings.IsBold = shapeFont.Bold == MsoTriState.msoTrue;
            settings.IsItalic = shapeFont.Italic == MsoTriState.msoTrue;
            settings.IsUnderlined = shapeFont.UnderlineStyle == MsoTextUnderlineType.msoUnderlineSingleLine;

            int shapeFontRgb = shapeFont.Fill.ForeColor.RGB;
            settings.ForegroundColor = Utils.SwapRAndBAndSetAlphaChannel(shapeFontRgb, 255);
        }

        private static Color GetShapeFillColor(PresentationShape shape)
        {
            int shapeRgb = shape.Fill.ForeColor.RGB;
            return Utils.SwapRAndBAndSetAlphaChannel(shapeRgb, 255);
        }

        private static Color GetShapeForegroundColor(PresentationShape shape)
        {
            int shapeRgb = shape.TextFrame2.TextRange.Font.Fill.ForeColor.RGB;
            return Utils.SwapRAndBAndSetAlphaChannel(shapeRgb, 255);
        }

        private static Color GetShapeBorderColor(PresentationShape shape)
        {
            int shapeRgb = shape.Line.ForeColor.RGB;
            return Utils.SwapRAndBAndSetAlphaChannel(shapeRgb, 255);
        }

        private PresentationShape GetShapeByNameSafe(string shapeName)
        {
            return GetShapeByNameSafe(_slide, shapeName);
        }

        public static PresentationShape GetShapeByNameSafe(PresentationSlide slide, string shapeName)
        {
            if (string.IsNullOrEmpty(shapeName))
            {
                return null;
            }
            try
            {
                return slide.Shapes[shapeName];
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Tries to parse date using local culture info.
        /// All cultures should be updated on all rendering occasions to
        /// accepted one, so we should read dates in exactly same
        /// culture as we uesd on those rendering occasion - application assembly
        /// culture
        /// </summary>
        /// <param name="formattedDate"></param>
        /// <param name="format"></param>
        /// <param name="date"></param>
        /// <returns></returns>
        protected bool TryParseDate(string formattedDate, string format, ref DateTime date, char dateSeparator)
        {
            DateTime result;

            DateTimeFormatInfo formatInfo = _doc.CultureInfo.DateTimeFormat;
            formatInfo.DateSeparator = dateSeparator.ToString(CultureInfo.InvariantCulture);

            bool canConvert = DateTime.TryParseExact(formattedDate, format, formatInfo, DateTimeStyles.None, out result);

            if (!canConvert)
            {
                return false;
            }

            date = result;
            return true;
        }

        private void ScanTaskBorderChanges(TaskMap map, Task data)
        {

            if (string.IsNullOrEmpty(map.SegmentShapeName))
                return;

            PresentationShape shape = GetShapeByNameSafe(map.SegmentShapeName);

            if (shape == null)
                return;

            if (!_isPlusEdition)
                return;

            ShapeBorderLineThickness dataThickness = data.CustomSettings.TaskShapeBorderSettings.GetShapeBorderThickness();

            if (shape.Line.Visible == MsoTriState.msoTrue)
            {
                //change border color for Stlye
                data.CustomSettings.TaskShapeBorderSettings.Color = GetShapeBorderColor(shape);

                if (shape.Line.Weight <= 1.5f)
                {
                    data.CustomSettings.TaskShapeBorderSettings.SetShapeBorderThickness(ShapeBorderLineThickness.Thin);
                }
                else if (shape.Line.Weight <= 2.25f)
                {
                    data.CustomSettings.TaskShapeBorderSettings.SetShapeBorderThickness(ShapeBorderLineThickness.Standard);
                }
                else
                {
                    data.CustomSettings.TaskShapeBorderSettings.SetShapeBorderThickness(ShapeBorderLineThickness.Thick);
                }
            }
            else
            {
                data.CustomSettings.TaskShapeBorderSettings.SetShapeBorderThickness(ShapeBorderLineThickness.None);
            }

        }

        private void ScanTaskPercentageCompletedChanges(TaskMap map, Task data)
        {
            if (!_isPlusEdition)
            {
                return;
            }

            if (data.CustomSettings.PercentageCompletedPosition == TaskPercentageCompletedPosition.Off)
            {
                return;
            }

            if (!data.PercentageCompleted.HasValue)
            {
                return;
            }

            PresentationShape outsideShape = GetShapeByNameSafe(map.OutsidePercentageShapeName);
            PresentationShape insideShape = GetShapeByNameSafe(map.InsidePercentageShapeName);
            PresentationShape usedShape = null;

            if (outsideShape != null && outsideShape.Visible == MsoTriState.msoTrue)
            {
                usedShape = outsideShape;
            }

            if (insideShape != null && insideShape.Visible == MsoTriState.msoTrue)
            {
                usedShape = insideShape;
            }

            if (usedShape == null)
            {
                return;
            }

            Font2 shapeFont = usedShape.TextFrame2.TextRange.Font;
            OtlFontSettings settings = data.CustomSettings.PercentageCompletedFontSettings;
            int fontRgb = Utils.GetRgb(settings.ForegroundColor, false);
            Color fontColor = settings.ForegroundColor;

            ScanFontChanges(settings, shapeFont);
            int color;
            if (data.CustomSettings.SmartPercentageCompletedIsActive)
            {
                color = data.CustomSettings.SmartPercentageCompletedIsActive ? Utils.GetRgb(data.CustomSettings.SmartPercentageCompletedForeground, false)
                        : Utils.GetRgb(settings.ForegroundColor, false);
                if (Utils.GetRgb(settings.ForegroundColor, false) == color)
                {
                    settings.ForegroundColor = fontColor;
                }
                else
                {
                    data.CustomSettings.SmartPercentageCompletedIsActive = false;
                }
            }

            double? percentageCompleted = data.GetPercentageCompletedFromDisplay(usedShape.TextFrame2.TextRange.Text);

            if (percentageCompleted.HasValue)
            {
                data.PercentageCompleted = percentageCompleted;
            }

            settings.IsNew = false;
        }
    }
}
