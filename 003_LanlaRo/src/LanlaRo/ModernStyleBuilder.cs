using System.Drawing;
using DataObjects.Model;

namespace LanlaRo
{
    /// <summary>
    /// Default look with rectangle milestones, snip-diagonal-corner task shapes and the timeband
    /// forced below milestones. Timeline and milestone defaults match LeafStyleBuilder; the
    /// differences are in the task settings.
    /// </summary>
    public class ModernStyleBuilder : AbstractStyleBuilder
    {
        public ModernStyleBuilder(bool isPlusEdition) : base(isPlusEdition)
        {
        }

        public override MilestoneStyle DefaultMilestoneShape
        {
            get { return MilestoneStyle.Rectangle; }
        }
        public override TaskShape DefaultTaskShape
        {
            get { return TaskShape.SnipDiagonalCornerRectangle; }
        }
        public override TimebandPositionDefinition DefaultTimebandPositionDefinition
        {
            get { return TimebandPositionDefinition.ForceBelowMilestones; }
        }

        protected override void CreateDefaultTimelineSettings()
        {
            this.DefaultStyle.TimelineSettings.TimebandColor = Color.FromArgb(31, 73, 125);
            this.DefaultStyle.TimelineSettings.TimebandFontSettings = new OtlFontSettings(){ FontName = "Calibri", FontSize = 12, ForegroundColor = Color.White, IsBold = false, IsItalic = false, IsUnderlined = false };
            this.DefaultStyle.TimelineSettings.ElapsedTimeColor = Color.Red;
            this.DefaultStyle.TimelineSettings.ElapsedTimeStyle = ElapsedTimeStyle.Thick;
            this.DefaultStyle.TimelineSettings.TodayMarkerPosition = TodayMarkerPosition.Below;
            this.DefaultStyle.TimelineSettings.TodayMarkerFontSettings = new OtlFontSettings() { FontName = "Calibri", FontSize = 12, ForegroundColor = Color.Black, IsBold = false, IsItalic = false, IsUnderlined = false };
            this.DefaultStyle.TimelineSettings.CapsPosition = CapsPosition.ShowBoth;
            this.DefaultStyle.TimelineSettings.Has3DEffect = false;
            this.DefaultStyle.TimelineSettings.TimebandIsRounded = false;
            this.DefaultStyle.TimelineSettings.IsThick = true;
        }

        protected override void CreateDefaultMilestoneSettings()
        {
            this.DefaultStyle.DefaultMilestoneSettings.TitleFontSettings = new OtlFontSettings(){ FontName = "Calibri", FontSize = 11, ForegroundColor = Color.Black, IsBold = true, IsItalic = false, IsUnderlined = false };
            this.DefaultStyle.DefaultMilestoneSettings.DateFontSettings = new OtlFontSettings(){ FontName = "Calibri", FontSize = 10, ForegroundColor = Color.FromArgb(31, 73, 126), IsBold = false, IsItalic = false, IsUnderlined = false };
            this.DefaultStyle.DefaultMilestoneSettings.FlagConnectorSettings.Color = Color.FromArgb(79, 129, 189);
            this.DefaultStyle.DefaultMilestoneSettings.IsDateVisible = true;
        }

        /// <summary>
        /// Unlike Leaf and Phases, the task title color ignores isPlusEdition and is always black.
        /// Here the flag only reaches the non-working-day setting.
        /// </summary>
        protected override void CreateDefaultTaskSettings(bool isPlusEdition)
        {
            OtlFontSettings titleFontSettings = this.DefaultStyle.DefaultTaskSettings.TitleFontSettings;
            titleFontSettings.FontName = "Calibri";
            titleFontSettings.FontSize = 11;
            titleFontSettings.ForegroundColor = Color.Black;
            titleFontSettings.IsBold = true;
            titleFontSettings.IsItalic = false;
            titleFontSettings.IsUnderlined = false;

            OtlFontSettings dataFontSettings = this.DefaultStyle.DefaultTaskSettings.DateFontSettings;
            dataFontSettings.FontName = "Calibri";
            dataFontSettings.FontSize = 10;
            dataFontSettings.ForegroundColor = Color.FromArgb(31, 73, 126);
            dataFontSettings.IsBold = false;
            dataFontSettings.IsItalic = false;
            dataFontSettings.IsUnderlined = false;

            this.DefaultStyle.DefaultTaskSettings.RenderLongTaskTitleAboveTaskShape = false;

            // Reverses Leaf's connectors: vertical ones are hidden with the invisible thickness,
            // and horizontal ones are visible and thin. Each flag is kept in step with the
            // settings' own IsVisible.
            this.DefaultStyle.DefaultTaskSettings.IsVerticalConnectorVisible = false;
            this.DefaultStyle.DefaultTaskSettings.VerticalConnectorSettings.IsVisible = false;
            this.DefaultStyle.DefaultTaskSettings.VerticalConnectorSettings.LineWeight = ConnectorSettings.InvisibleConnectorThickness;
            this.DefaultStyle.DefaultTaskSettings.VerticalConnectorSettings.Color = Color.FromArgb(0xCC, 0xCC, 0xCC);

            this.DefaultStyle.DefaultTaskSettings.IsHorizontalConnectorVisible = true;
            this.DefaultStyle.DefaultTaskSettings.HorizontalConnectorSettings.IsVisible = true;
            this.DefaultStyle.DefaultTaskSettings.HorizontalConnectorSettings.LineWeight = ConnectorSettings.ThinConnectorThickness;
            this.DefaultStyle.DefaultTaskSettings.HorizontalConnectorSettings.Color = Color.FromArgb(0xCC, 0xCC, 0xCC);

            // Duration is drawn inside the shape, while title and dates sit above the task
            // interval without indent.
            this.DefaultStyle.DefaultTaskSettings.DurationPosition = TaskDurationPosition.Inside;
            // Days is the only format valid both with and without non-working days in Task's
            // duration maths.
            this.DefaultStyle.DefaultTaskSettings.DurationFormat = TaskDurationFormat.days;
            this.DefaultStyle.DefaultTaskSettings.DurationFontSettings = OtlDocument.CreateDefaultDurationFontSettings();
            this.DefaultStyle.DefaultTaskSettings.TasksAboveTimeband = true;
            this.DefaultStyle.DefaultTaskSettings.IntervalTextPosition = IntervalTextPosition.AboveTaskIntervalNoIndent;
            this.DefaultStyle.DefaultTaskSettings.IntervalDatePosition = IntervalDatePosition.AboveTaskIntervalNoIndent;

            this.DefaultStyle.DefaultTaskSettings.SetTaskShapeThickness(TaskShapeThickness.Regular);
            this.DefaultStyle.DefaultTaskSettings.SetTasksSpacing(TasksSpacing.Medium);

            // Depends on the edition and on the user settings at the time the builder runs.
            this.DefaultStyle.DefaultTaskSettings.IncludeNonWorkingDaysInDuration = MelneRia.OtlUserSettings.GetIncludeNonWorkingDaysInTasksDuration(isPlusEdition);
            this.DefaultStyle.DefaultTaskSettings.WorkingDays = MelneRia.OtlUserSettings.GetWorkingDays();
            this.DefaultStyle.DefaultTaskSettings.PercentageCompletedFontSettings = OtlDocument.CreateDefaultPercentageFontSettings();
            this.DefaultStyle.DefaultTaskSettings.PercentageCompletedPosition = TaskPercentageCompletedPosition.Hide;
        }

        protected override void CreateDefaultScaleSettings()
        {
            // Abbreviated month names ("Jan" under en-US) to match the monthly scale interval.
            this.DefaultStyle.ScaleSettings.DateFormat = "MMM";
            this.DefaultStyle.ScaleSettings.IntervalType = ScaleInterval.Months;
            this.DefaultStyle.ScaleSettings.UseAutomaticTimeScale = true;
        }
    }
}
