/*
 * Builds a chronology slide from a timeline document. CreateChronology adds a new slide, then lays
 * out a milestones table, a tasks table below it and a text box with the timeline's start and end
 * dates. The three generators share layout state in fields: the centred table width and left, a
 * running table top that the milestones step pushes down, and a shape index used to fetch each new
 * table from the slide's Shapes. They must run in that order, after the new slide is obtained. A
 * table failure is logged and shown to the user without stopping the later steps.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using log4net;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using Shape = Microsoft.Office.Interop.PowerPoint.Shape;

using LanlaRo;



namespace MelneRia
{
    public partial class ChronologyBuilder
    {
        public static ILog Logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private readonly OtlDocument _doc;
        private readonly Slide _slide;
        /// <summary>
        /// Set by CreateChronology to the newly added slide; every generator draws into it, so they
        /// can only run after it is assigned.
        /// </summary>
        private Slide _chronologySlide;
        private readonly SizeF _slideSize;
        private float _tableWidth;
        private float _tableLeft;
        /// <summary>
        /// Top of the next table. It starts at 50 for the first table, and GenerateMilestonesTable
        /// moves it below its own table so the tasks table does not overlap it.
        /// </summary>
        private float _tableTop = 50;
        /// <summary>
        /// 1-based position in Shapes of the next table to be added. CreateChronology resets it to
        /// Count + 1 and each generator advances it after its AddTable, which relies on AddTable
        /// appending at the end.
        /// </summary>
        private int _shapeIndex = 2;
        /// <summary>
        /// Top of the date-range text box, which sits above the tables that start at _tableTop.
        /// </summary>
        private readonly float _timelineDateRangeTop = 26;

        public ChronologyBuilder(Slide slide, SizeF slideSize, OtlDocument doc)
        {
            _slide = slide;
            _slideSize = slideSize;
            _doc = doc;
        }

        public void CreateChronology()
        {
            string title = PptUtils.GetSlideTitleSafe(_slide);
            // Tables take 90% of the slide width and are centred: a 960-wide slide gives width 864
            // and left (960 - 864) / 2 = 48.
            _tableWidth = _slideSize.Width * 0.9f;
            _tableLeft = (_slideSize.Width - _tableWidth) / 2;

            PptUtils.AddNewSlide();

            _chronologySlide = PptUtils.GetActiveSlideSafe();
            // The new slide is taken from the active slide; when none is available the user is
            // told and nothing is drawn.
            if (_chronologySlide == null)
            {
                Logger.Error("Cannot create chronology, cannot add a new slide");
                OtlMessageBox.ErrorMsg("Cannot create chronology, please save your work, restart PowerPoint and then try again.");
                return;
            }


            _shapeIndex = _chronologySlide.Shapes.Count + 1;

            // Milestones must go first because that step moves _tableTop down for the tasks table.
            // When there are no milestones it returns early, so the tasks table takes its place at
            // top 50.
            GenerateMilestonesTable();
            GenerateTasksTable();
            GenerateStartFinishText();
        }

        private void GenerateStartFinishText()
        {
            
            DateTime startDateTime = _doc.GetTimelineUtcStartDate();
            DateTime endDateTime = _doc.GetTimelineUtcEndDate();

            string strStartDate = startDateTime.ToShortDateString();
            string strEndDate = endDateTime.ToShortDateString();


            // The box is placed at the tables' left edge and at _timelineDateRangeTop, above the
            // first table; the dates use the current culture's short date format.
            Shape txtBox = _chronologySlide.Shapes.AddTextbox(MsoTextOrientation.msoTextOrientationHorizontal, _tableLeft, _timelineDateRangeTop, 400, 50);
            txtBox.MarkAsOtlShape();
            txtBox.TextFrame.TextRange.Text = "Timeline: " + strStartDate + " - " + strEndDate;
            txtBox.TextFrame.TextRange.Font.Size = 14;
            txtBox.TextFrame2.TextRange.ParagraphFormat.Bullet.Type = MsoBulletType.msoBulletNone;
        }

        private void GenerateTasksTable()
        {
            int rows = _doc.VisibleTasks.Count;
            // With no visible tasks no table is added and _shapeIndex is left unchanged.
            if (rows == 0) return;


            // Rows follow each task's Index, not its dates.
            List<Task> visibleTasks = _doc.VisibleTasks.OrderBy(i => i.Index).ToList();

                string dateFormat = _doc.Style.DefaultTaskSettings.DateFormat.FormatString;
            try
            {
                // Two header rows precede the data rows, each given 20 points of starting height;
                // for example, 4 tasks make a 6-row table 120 high.
                Shape slideShape2 = _chronologySlide.Shapes.AddTable(rows + 2, 4, _tableLeft, _tableTop, _tableWidth, (rows + 2) * 20);
                slideShape2.MarkAsOtlShape();
                Table slideTable2 = _chronologySlide.Shapes[_shapeIndex].Table;
                _shapeIndex += 1;

                slideTable2.Columns[1].Width = 65;
                slideTable2.Columns[2].Width = 85;
                slideTable2.Columns[3].Width = 85;
                // The three fixed columns total 65 + 85 + 85 = 235 = 145 + 90, so the description
                // column takes the rest, for example 864 - 235 = 629.
                slideTable2.Columns[4].Width = _tableWidth - 145 - 90;

                // Table cells are 1-based; the title spans the first three columns, leaving cell
                // (1,4) blank above Description.
                slideTable2.Cell(1, 1).Merge(slideTable2.Cell(1, 3));
                slideTable2.Cell(1, 1).Shape.TextFrame2.TextRange.Text = "Task(s)";
                slideTable2.Cell(2, 1).Shape.TextFrame2.TextRange.Text = "Duration\n(days)";
                slideTable2.Cell(2, 2).Shape.TextFrame2.TextRange.Text = "Start Date";
                slideTable2.Cell(2, 3).Shape.TextFrame2.TextRange.Text = "End Date";
                slideTable2.Cell(2, 4).Shape.TextFrame2.TextRange.Text = "Description";

                slideTable2.Cell(1, 1).Shape.TextFrame2.TextRange.Font.Size = 12;

                slideTable2.Cell(2, 1).Shape.TextFrame2.TextRange.Font.Size = 12;
                slideTable2.Cell(2, 1).Shape.TextFrame2.TextRange.Font.Bold = MsoTriState.msoTrue;

                slideTable2.Cell(2, 2).Shape.TextFrame2.TextRange.Font.Size = 12;
                slideTable2.Cell(2, 2).Shape.TextFrame2.TextRange.Font.Bold = MsoTriState.msoTrue;

                slideTable2.Cell(2, 3).Shape.TextFrame2.TextRange.Font.Size = 12;
                slideTable2.Cell(2, 3).Shape.TextFrame2.TextRange.Font.Bold = MsoTriState.msoTrue;

                slideTable2.Cell(2, 4).Shape.TextFrame2.TextRange.Font.Size = 12;
                slideTable2.Cell(2, 4).Shape.TextFrame2.TextRange.Font.Bold = MsoTriState.msoTrue;

                // Data begins on row 3 after the two header rows, so task x goes to row x + 3.
                int i = 3;
                for (int x = 0; x < rows; x++)
                {
                    // Duration is shown inclusively as whole days plus one, so a Duration with
                    // Days 0 shows 1 and one with Days 4 shows 5.
                    int duration = visibleTasks[x].Duration.Days + 1;
                    slideTable2.Cell(i, 1).Shape.TextFrame2.TextRange.Text = duration.ToString(CultureInfo.InvariantCulture);
                    slideTable2.Cell(i, 2).Shape.TextFrame2.TextRange.Text = FormatDateTime(dateFormat, visibleTasks[x].UtcStartDate);
                    slideTable2.Cell(i, 3).Shape.TextFrame2.TextRange.Text = FormatDateTime(dateFormat, visibleTasks[x].UtcEndDate);
                    slideTable2.Cell(i, 4).Shape.TextFrame2.TextRange.Text = visibleTasks[x].Title;

                    slideTable2.Cell(i, 1).Shape.TextFrame2.TextRange.Font.Size = 12;

                    slideTable2.Cell(i, 2).Shape.TextFrame2.TextRange.Font.Size = 12;

                    slideTable2.Cell(i, 3).Shape.TextFrame2.TextRange.Font.Size = 12;

                    slideTable2.Cell(i, 4).Shape.TextFrame2.TextRange.Font.Size = 12;

                    i += 1;
                }
            }
            catch (Exception ex)
            {
                // The failure is reported and swallowed, so CreateChronology still goes on to add
                // the timeline text.
                Logger.Error(ex);
                OtlMessageBox.ErrorMsg(
                    "There was an error creating the Intervals table. The PowerPoint presentation itself may have a non-critical issue.\n\nTry copying and pasting this timeline slide into a new presentation and then click on Create Table.");
            }

        }

        /// <summary>
        /// Applies the style's format string with the current culture's names and separators; the
        /// UTC value is formatted as given, without conversion to local time.
        /// </summary>
        private static string FormatDateTime(string formatString, DateTime value)
        {
            return value.ToString(formatString, DateTimeFormatInfo.CurrentInfo);
        }

        private void GenerateMilestonesTable()
        {
            int rows = _doc.VisibleMilestones.Count;
            if (rows == 0) return;

            string dateFormat = _doc.Style.DefaultMilestoneSettings.DateFormat.FormatString;

            // Ordered by date, with TitleTop breaking ties between milestones on the same date.
            List<Milestone> visibleMilestones = _doc.VisibleMilestones.OrderBy(i => i.UtcDate).ThenBy(i => i.TitleTop).ToList();


            try
            {
                Shape slideShape = _chronologySlide.Shapes.AddTable(rows + 2, 2, _tableLeft, _tableTop, _tableWidth,
                                                                  (rows + 2) * 20);
                slideShape.MarkAsOtlShape();
                // The tasks table is placed 30 points below this one, using its starting height:
                // with top 50 and 3 milestones (5 rows, 100 high), the next top is 50 + 100 + 30 =
                // 180.
                _tableTop = slideShape.Top + (rows + 2) * 20 + 30;
                Table slideTable = _chronologySlide.Shapes[_shapeIndex].Table;
                _shapeIndex += 1;


                slideTable.Columns[1].Width = 85;
                slideTable.Columns[2].Width = _tableWidth - 85;

                slideTable.Cell(1, 1).Merge(slideTable.Cell(1, 2));
                slideTable.Cell(1, 1).Shape.TextFrame2.TextRange.Text = "Milestone(s)";
                slideTable.Cell(1, 1).Shape.TextFrame2.TextRange.Font.Size = 12;

                slideTable.Cell(2, 1).Shape.TextFrame2.TextRange.Text = "Date";
                slideTable.Cell(2, 1).Shape.TextFrame2.TextRange.Font.Size = 12;
                slideTable.Cell(2, 1).Shape.TextFrame2.TextRange.Font.Bold = MsoTriState.msoTrue;


                slideTable.Cell(2, 2).Shape.TextFrame2.TextRange.Text = "Description";
                slideTable.Cell(2, 2).Shape.TextFrame2.TextRange.Font.Size = 12;
                slideTable.Cell(2, 2).Shape.TextFrame2.TextRange.Font.Bold = MsoTriState.msoTrue;


                int i = 3;
                for (int x = 0; x < rows; x++)
                {
                    slideTable.Cell(i, 1).Shape.TextFrame2.TextRange.Text = FormatDateTime(dateFormat, visibleMilestones[x].UtcDate);
                    slideTable.Cell(i, 2).Shape.TextFrame2.TextRange.Text = visibleMilestones[x].Title;

                    slideTable.Cell(i, 1).Shape.TextFrame2.TextRange.Font.Size = 12;
                    slideTable.Cell(i, 2).Shape.TextFrame2.TextRange.Font.Size = 12;

                    i += 1;
                }
            }
            catch (Exception ex)
            {
                // As with the tasks table, the error is shown and generation then continues with
                // the tasks table and timeline text.
                Logger.Error(ex);
                OtlMessageBox.ErrorMsg(
                    "There was an error creating the Milestones table. The PowerPoint presentation itself may have a non-critical issue.\n\nTry copying and pasting this timeline slide into a new presentation and then click on Create Table.");
            }
        }

    }
}
