/*
 * Fills the DefaultStyle inherited from AbstractStyleBuilder with one fixed look: triangle
 * milestones, ellipse task shapes, the timeband above the tasks, and preset timeline, milestone,
 * task and scale settings. The isPlusEdition flag goes to the base constructor, and
 * CreateDefaultTaskSettings takes it as a parameter to pick the task title colour and the default
 * for counting non-working days.
 */
using System.Drawing;

namespace LanlaRo
{
    public class IntervalsStyleBuilder : AbstractStyleBuilder
    {
        public IntervalsStyleBuilder(bool isPlusEdition)
            : base(isPlusEdition) { }

        public override MilestoneStyle DefaultMilestoneShape { get { return MilestoneStyle.Triangle; } }

        public override TaskShape DefaultTaskShape { get { return TaskShape.Ellipse; } }

        public override DataObjects.Model.TimebandPositionDefinition DefaultTimebandPositionDefinition { get { return DataObjects.Model.TimebandPositionDefinition.AboveTasks; } }

        protected override void CreateDefaultTimelineSettings()
        {
            // The timeband is a mid grey (115 on each of red, green and blue) carrying plain white
            // 12-point Calibri labels.
            this.DefaultStyle.TimelineSettings.TimebandColor = Color.FromArgb(115, 115, 115);
            this.DefaultStyle.TimelineSettings.TimebandFontSettings = new OtlFontSettings
            {
                FontName = "Calibri",
                FontSize = 12,
                ForegroundColor = Color.White,
                IsBold = false,
                IsItalic = false,
                IsUnderlined = false
            };
            // Elapsed time is marked in a thick red style, and the today marker sits below with
            // plain black 12-point Calibri text.
            this.DefaultStyle.TimelineSettings.ElapsedTimeColor = Color.Red;
            this.DefaultStyle.TimelineSettings.ElapsedTimeStyle = ElapsedTimeStyle.Thick;
            this.DefaultStyle.TimelineSettings.TodayMarkerPosition = TodayMarkerPosition.Below;
            this.DefaultStyle.TimelineSettings.TodayMarkerFontSettings = new OtlFontSettings
            {
                FontName = "Calibri",
                FontSize = 12,
                ForegroundColor = Color.Black,
                IsBold = false,
                IsItalic = false,
                IsUnderlined = false
            };
            // The timeband shows caps on the right and is drawn flat (no 3D effect), rounded and
            // thick.
            this.DefaultStyle.TimelineSettings.CapsPosition = CapsPosition.ShowRight;
            this.DefaultStyle.TimelineSettings.Has3DEffect = false;
            this.DefaultStyle.TimelineSettings.TimebandIsRounded = true;
            this.DefaultStyle.TimelineSettings.IsThick = true;
        }
        protected override void CreateDefaultMilestoneSettings()
        {
            // Milestone fonts are assigned as new OtlFontSettings objects, replacing whatever
            // instances were there: bold 11-point black titles and 10-point dates in dark blue
            // (31, 73, 126).
            this.DefaultStyle.DefaultMilestoneSettings.TitleFontSettings = new OtlFontSettings
            {
                FontName = "Calibri",
                FontSize = 11,
                ForegroundColor = Color.Black,
                IsBold = true,
                IsItalic = false,
                IsUnderlined = false
            };
            this.DefaultStyle.DefaultMilestoneSettings.DateFontSettings = new OtlFontSettings
            {
                FontName = "Calibri",
                FontSize = 10,
                ForegroundColor = Color.FromArgb(31, 73, 126),
                IsBold = false,
                IsItalic = false,
                IsUnderlined = false
            };
            this.DefaultStyle.DefaultMilestoneSettings.FlagConnectorSettings.Color = Color.FromArgb(79, 129, 189);
            this.DefaultStyle.DefaultMilestoneSettings.IsDateVisible = true;
        }
        protected override void CreateDefaultTaskSettings(bool isPlusEdition)
        {
            // Task fonts, unlike milestone fonts, are edited in place on the existing
            // TitleFontSettings and DateFontSettings objects, so both must already exist when this
            // runs.
            var titleFont = this.DefaultStyle.DefaultTaskSettings.TitleFontSettings;
            titleFont.FontName = "Calibri";
            titleFont.FontSize = 11;
            // The title colour is the only edition-dependent font choice: white in the plus
            // edition, black otherwise.
            if (isPlusEdition)
            {
                titleFont.ForegroundColor = Color.White;
            }
            else
            {
                titleFont.ForegroundColor = Color.Black;
            }
            titleFont.IsBold = true;
            titleFont.IsItalic = false;
            titleFont.IsUnderlined = false;
            var dateFont = this.DefaultStyle.DefaultTaskSettings.DateFontSettings;
            dateFont.FontName = "Calibri";
            dateFont.FontSize = 10;
            dateFont.ForegroundColor = Color.FromArgb(31, 73, 126);
            dateFont.IsBold = false;
            dateFont.IsItalic = false;
            dateFont.IsUnderlined = false;
            // Duration is hidden by default but still given a days format and the document's
            // default duration font, so it is configured if later shown.
            this.DefaultStyle.DefaultTaskSettings.DurationPosition = TaskDurationPosition.Hide;
            this.DefaultStyle.DefaultTaskSettings.DurationFormat = TaskDurationFormat.days;
            this.DefaultStyle.DefaultTaskSettings.DurationFontSettings = OtlDocument.CreateDefaultDurationFontSettings();
            this.DefaultStyle.DefaultTaskSettings.RenderLongTaskTitleAboveTaskShape = false;
            // Both connectors are turned off through the task-level flag and through the connector
            // settings' own IsVisible, and given InvisibleConnectorThickness; their light grey
            // colour (204, 204, 204) is still set.
            this.DefaultStyle.DefaultTaskSettings.IsVerticalConnectorVisible = false;
            this.DefaultStyle.DefaultTaskSettings.VerticalConnectorSettings.IsVisible = false;
            this.DefaultStyle.DefaultTaskSettings.VerticalConnectorSettings.LineWeight = ConnectorSettings.InvisibleConnectorThickness;
            this.DefaultStyle.DefaultTaskSettings.VerticalConnectorSettings.Color = Color.FromArgb(204, 204, 204);
            this.DefaultStyle.DefaultTaskSettings.IsHorizontalConnectorVisible = false;
            this.DefaultStyle.DefaultTaskSettings.HorizontalConnectorSettings.IsVisible = false;
            this.DefaultStyle.DefaultTaskSettings.HorizontalConnectorSettings.LineWeight = ConnectorSettings.InvisibleConnectorThickness;
            this.DefaultStyle.DefaultTaskSettings.HorizontalConnectorSettings.Color = Color.FromArgb(204, 204, 204);
            // Tasks go below the timeband, which matches the AboveTasks timeband default, with the
            // title inside the interval shape and dates outside it.
            this.DefaultStyle.DefaultTaskSettings.TasksBelowTimeband = true;
            this.DefaultStyle.DefaultTaskSettings.IntervalTextPosition = DataObjects.Model.IntervalTextPosition.Inside;
            this.DefaultStyle.DefaultTaskSettings.IntervalDatePosition = DataObjects.Model.IntervalDatePosition.Outside;
            this.DefaultStyle.DefaultTaskSettings.SetTaskShapeThickness(TaskShapeThickness.Regular);
            this.DefaultStyle.DefaultTaskSettings.SetTasksSpacing(TasksSpacing.Medium);
            // Non-working-day handling and the working days are read from MelneRia.OtlUserSettings
            // each time this runs, so these defaults follow the current user settings instead of
            // constants.
            this.DefaultStyle.DefaultTaskSettings.IncludeNonWorkingDaysInDuration = MelneRia.OtlUserSettings.GetIncludeNonWorkingDaysInTasksDuration(isPlusEdition);
            this.DefaultStyle.DefaultTaskSettings.WorkingDays = MelneRia.OtlUserSettings.GetWorkingDays();

            this.DefaultStyle.DefaultTaskSettings.PercentageCompletedFontSettings = OtlDocument.CreateDefaultPercentageFontSettings();
            this.DefaultStyle.DefaultTaskSettings.PercentageCompletedPosition = TaskPercentageCompletedPosition.Hide;
        }

        protected override void CreateDefaultScaleSettings()
        {
            // The scale labels months with the MMM pattern, which gives abbreviated month names
            // such as Jan under an English culture, with automatic time scaling on.
            this.DefaultStyle.ScaleSettings.DateFormat = "MMM";
            this.DefaultStyle.ScaleSettings.IntervalType = ScaleInterval.Months;
            this.DefaultStyle.ScaleSettings.UseAutomaticTimeScale = true;
        }
    }
}
