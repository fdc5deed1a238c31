/*
 * Fills the default style for the phases layout by overriding the AbstractStyleBuilder hooks, each
 * of which writes to one section of DefaultStyle: timeline, milestones, tasks and scale. The
 * edition flag passed to the constructor picks the default milestone shape and the task title
 * colour. Some task defaults are read from OtlUserSettings and OtlDocument, so the result can
 * differ between users. Font objects are replaced whole for the timeline and milestones but edited
 * in place for tasks, and connector settings are edited on objects that DefaultStyle already
 * holds.
 */
namespace LanlaRo
{
    using DataObjects;
    using MelneRia;

    public class PhasesStyleBuilder : AbstractStyleBuilder
    {


        public PhasesStyleBuilder(bool isPlusEdition) : base(isPlusEdition)
        {
        }

        /// <summary>
        /// Picks a chevron in the plus edition and a triangle otherwise.
        /// </summary>
        public override MilestoneStyle DefaultMilestoneShape => _isPlusEdition ? MilestoneStyle.Chevron : MilestoneStyle.Triangle;
        public override TaskShape DefaultTaskShape => TaskShape.Rectangle;
        public override DataObjects.Model.TimebandPositionDefinition DefaultTimebandPositionDefinition => DataObjects.Model.TimebandPositionDefinition.PhasesStyle;

        /// <summary>
        /// Replaces the timeband and today-marker font objects with new ones instead of editing the
        /// existing ones. Turns on 3D, a thick band with square ends, and end caps on the right
        /// side only.
        /// </summary>
        protected override void CreateDefaultTimelineSettings()
        {
            // Set the default values for all properties.

            // Timeband.
            DefaultStyle.TimelineSettings.TimebandColor = System.Drawing.Color.FromArgb(178, 178, 178);
            DefaultStyle.TimelineSettings.TimebandFontSettings = new OtlFontSettings
            {
                FontName = "Calibri",
                FontSize = 12,
                ForegroundColor = System.Drawing.Color.Black,
                IsBold = false,
                IsItalic = false,
                IsUnderlined = false
            };

            // Elapsed Time.
            DefaultStyle.TimelineSettings.ElapsedTimeColor = System.Drawing.Color.FromArgb(255, 192, 0);
            DefaultStyle.TimelineSettings.ElapsedTimeStyle = ElapsedTimeStyle.Thick;

            // Today Marker.
            DefaultStyle.TimelineSettings.TodayMarkerPosition = TodayMarkerPosition.Above;
            DefaultStyle.TimelineSettings.TodayMarkerFontSettings = new OtlFontSettings
            {
                FontName = "Calibri",
                FontSize = 12,
                ForegroundColor = System.Drawing.Color.Black,
                IsBold = false,
                IsItalic = false,
                IsUnderlined = false
            };
            // Timeline End Caps.
            DefaultStyle.TimelineSettings.CapsPosition = CapsPosition.ShowRight;

            // 3D Effects.
            DefaultStyle.TimelineSettings.Has3DEffect = true;

            DefaultStyle.TimelineSettings.TimebandIsRounded = false;
            DefaultStyle.TimelineSettings.IsThick = true;
        }

        /// <summary>
        /// Assigns only the title and date fonts, the flag connector colour and date visibility.
        /// FlagConnectorSettings is edited in place, so it must already exist on the default
        /// milestone settings when this runs.
        /// </summary>
        protected override void CreateDefaultMilestoneSettings()
        {
            // Milestone Font.
            DefaultStyle.DefaultMilestoneSettings.TitleFontSettings = new OtlFontSettings
            {
                FontName = "Calibri",
                FontSize = 11,
                ForegroundColor = System.Drawing.Color.Black,
                IsBold = true,
                IsItalic = false,
                IsUnderlined = false
            };

            DefaultStyle.DefaultMilestoneSettings.DateFontSettings = new OtlFontSettings
            {
                FontName = "Calibri",
                FontSize = 10,
                ForegroundColor = System.Drawing.Color.FromArgb(31, 73, 126),
                IsBold = false,
                IsItalic = false,
                IsUnderlined = false
            };

            // Milestone Flag Connector line.
            DefaultStyle.DefaultMilestoneSettings.FlagConnectorSettings.Color = System.Drawing.Color.FromArgb(79, 129, 189);
            DefaultStyle.DefaultMilestoneSettings.IsDateVisible = true;
        }

        /// <summary>
        /// Uses the isPlusEdition argument rather than the _isPlusEdition field for the title
        /// colour and the duration rule. The existing title and date font objects are changed field
        /// by field, so anything already holding a reference to them sees the new values.
        /// </summary>
        protected override void CreateDefaultTaskSettings(bool isPlusEdition)
        {
            // Task Default Font.
            var taskTitleFont = DefaultStyle.DefaultTaskSettings.TitleFontSettings;
            taskTitleFont.FontName = "Calibri";
            taskTitleFont.FontSize = 11;
            if (isPlusEdition)
            {
                taskTitleFont.ForegroundColor = System.Drawing.Color.White;
            }
            else
            {
                taskTitleFont.ForegroundColor = System.Drawing.Color.Black;
            }
            taskTitleFont.IsBold = true;
            taskTitleFont.IsItalic = false;
            taskTitleFont.IsUnderlined = false;
            var taskDateFont = DefaultStyle.DefaultTaskSettings.DateFontSettings;
            taskDateFont.FontName = "Calibri";
            taskDateFont.FontSize = 10;
            taskDateFont.ForegroundColor = System.Drawing.Color.FromArgb(31, 73, 126);
            taskDateFont.IsBold = false;
            taskDateFont.IsItalic = false;
            taskDateFont.IsUnderlined = false;

            // Task Duration.
            DefaultStyle.DefaultTaskSettings.DurationPosition = TaskDurationPosition.Hide;
            DefaultStyle.DefaultTaskSettings.DurationFormat = TaskDurationFormat.days;
            DefaultStyle.DefaultTaskSettings.DurationFontSettings = OtlDocument.CreateDefaultDurationFontSettings();

            // Long Tasks
            DefaultStyle.DefaultTaskSettings.RenderLongTaskTitleAboveTaskShape = false;

            // Vertical Task Connector.
            DefaultStyle.DefaultTaskSettings.IsVerticalConnectorVisible = true;
            DefaultStyle.DefaultTaskSettings.VerticalConnectorSettings.IsVisible = true; // Visible.
            DefaultStyle.DefaultTaskSettings.VerticalConnectorSettings.LineWeight = ConnectorSettings.ThinConnectorThickness;
            DefaultStyle.DefaultTaskSettings.VerticalConnectorSettings.Color = System.Drawing.Color.FromArgb(204, 204, 204);

            // Horizontal Task Connector.
            DefaultStyle.DefaultTaskSettings.IsHorizontalConnectorVisible = false;
            DefaultStyle.DefaultTaskSettings.HorizontalConnectorSettings.IsVisible = false; // Not Visible.
            // The hidden horizontal connector also gets the invisible thickness, and its colour
            // matches the vertical connector.
            DefaultStyle.DefaultTaskSettings.HorizontalConnectorSettings.LineWeight = ConnectorSettings.InvisibleConnectorThickness;
            DefaultStyle.DefaultTaskSettings.HorizontalConnectorSettings.Color = System.Drawing.Color.FromArgb(204, 204, 204);

            DefaultStyle.DefaultTaskSettings.TasksAboveTimeband = true;
            DefaultStyle.DefaultTaskSettings.IntervalTextPosition = DataObjects.Model.IntervalTextPosition.Middle;
            DefaultStyle.DefaultTaskSettings.IntervalDatePosition = DataObjects.Model.IntervalDatePosition.Off;
            DefaultStyle.DefaultTaskSettings.SetTaskShapeThickness(TaskShapeThickness.Thick);
            DefaultStyle.DefaultTaskSettings.SetTasksSpacing(TasksSpacing.Medium);

            // Duration by date.
            DefaultStyle.DefaultTaskSettings.IncludeNonWorkingDaysInDuration = OtlUserSettings.GetIncludeNonWorkingDaysInTasksDuration(isPlusEdition);
            DefaultStyle.DefaultTaskSettings.WorkingDays = OtlUserSettings.GetWorkingDays();

            DefaultStyle.DefaultTaskSettings.PercentageCompletedFontSettings = OtlDocument.CreateDefaultPercentageFontSettings();

            DefaultStyle.DefaultTaskSettings.PercentageCompletedPosition = TaskPercentageCompletedPosition.Hide;
        }

        /// <summary>
        /// "MMM" is the .NET custom format for the abbreviated month name, which fits the monthly
        /// interval. The automatic time scale is turned on.
        /// </summary>
        protected override void CreateDefaultScaleSettings()
        {
            DefaultStyle.ScaleSettings.DateFormat = "MMM";
            DefaultStyle.ScaleSettings.IntervalType = ScaleInterval.Months;
            DefaultStyle.ScaleSettings.UseAutomaticTimeScale = true;
        }

    }
}
