/*
 * Supplies the standard edition's default look for a timeline by overriding the hooks of
 * AbstractStyleBuilder. Three properties name the default milestone shape, task shape and timeband
 * position, and four protected methods each write one part of the inherited DefaultStyle: scale,
 * tasks, milestones and timeline. Tasks and milestones get matching title and date fonts. The task
 * defaults also read user settings.
 */
using DataObjects.Model;
using System.Drawing;
using MelneRia;

namespace LanlaRo
{
    public class StandardStyleBuilder
        : AbstractStyleBuilder
    {
        /// <summary>
        /// The edition flag is only passed on to the base here. Within this class, its only visible
        /// use is the separate isPlusEdition argument of CreateDefaultTaskSettings, which feeds
        /// IncludeNonWorkingDaysInDuration.
        /// </summary>
        public StandardStyleBuilder(bool isPlusEdition)
            : base(isPlusEdition)
        {
        }

        public override MilestoneStyle DefaultMilestoneShape
        {
            get { return MilestoneStyle.Triangle; }
        }

        public override TaskShape DefaultTaskShape
        {
            get { return TaskShape.Rectangle; }
        }

        public override TimebandPositionDefinition DefaultTimebandPositionDefinition
        {
            get { return TimebandPositionDefinition.BetweenMilestoneRowsExcludeOutsideText; }
        }

        protected override void CreateDefaultScaleSettings()
        {
            // By default we will use a Monthly scale
            DefaultStyle.ScaleSettings.DateFormat = "MMM";
            // "MMM" is the .NET custom format for an abbreviated month name; under an English
            // culture, a date in January shows as "Jan".
            DefaultStyle.ScaleSettings.IntervalType = ScaleInterval.Months;
            DefaultStyle.ScaleSettings.UseAutomaticTimeScale = true;
        }

        protected override void CreateDefaultTaskSettings(bool isPlusEdition)
        {
            // The same local variable is reused for the date font below, so each block of
            // assignments applies to whichever settings object font was last taken from.
            var font = DefaultStyle.DefaultTaskSettings.TitleFontSettings;
            font.FontName = "Calibri";
            font.FontSize = 11;
            font.ForegroundColor = Color.Black;
            font.IsBold = true;
            font.IsItalic = false;
            font.IsUnderlined = false;

            font = DefaultStyle.DefaultTaskSettings.DateFontSettings;
            font.FontName = "Calibri";
            font.FontSize = 10;
            font.ForegroundColor = Color.FromArgb(31, 73, 126);
            font.IsBold = false;
            font.IsItalic = false;
            font.IsUnderlined = false;

            // Duration and percentage text get factory-made fonts but are hidden by default, so
            // their fonts only matter once a user turns them on.
            DefaultStyle.DefaultTaskSettings.DurationPosition = TaskDurationPosition.Hide;
            DefaultStyle.DefaultTaskSettings.DurationFormat = TaskDurationFormat.days;
            DefaultStyle.DefaultTaskSettings.DurationFontSettings = OtlDocument.CreateDefaultDurationFontSettings();
            DefaultStyle.DefaultTaskSettings.RenderLongTaskTitleAboveTaskShape = false;
            // The visibility flag on the task settings and the IsVisible flag inside the connector
            // settings are set to the same value, both here and for the horizontal connector
            // below.
            DefaultStyle.DefaultTaskSettings.IsVerticalConnectorVisible = false;

            DefaultStyle.DefaultTaskSettings.VerticalConnectorSettings.IsVisible = false;
            // Besides being hidden, the vertical connector is given the invisible thickness, while
            // the horizontal one gets the thin thickness and the same colour.
            DefaultStyle.DefaultTaskSettings.VerticalConnectorSettings.LineWeight = ConnectorSettings.InvisibleConnectorThickness;
            DefaultStyle.DefaultTaskSettings.VerticalConnectorSettings.Color = Color.FromArgb(204, 204, 204);

            DefaultStyle.DefaultTaskSettings.IsHorizontalConnectorVisible = true;

            DefaultStyle.DefaultTaskSettings.HorizontalConnectorSettings.IsVisible = true;
            DefaultStyle.DefaultTaskSettings.HorizontalConnectorSettings.LineWeight = ConnectorSettings.ThinConnectorThickness;
            DefaultStyle.DefaultTaskSettings.HorizontalConnectorSettings.Color = Color.FromArgb(204, 204, 204);

            DefaultStyle.DefaultTaskSettings.TasksBelowTimeband = true;
            DefaultStyle.DefaultTaskSettings.IntervalTextPosition = IntervalTextPosition.Above;
            DefaultStyle.DefaultTaskSettings.IntervalDatePosition = IntervalDatePosition.StartDate;

            // Thickness and spacing are set through methods rather than direct property
            // assignments.
            DefaultStyle.DefaultTaskSettings.SetTaskShapeThickness(TaskShapeThickness.Regular);
            DefaultStyle.DefaultTaskSettings.SetTasksSpacing(TasksSpacing.Medium);
            // Working days and the non-working-day rule are read from user settings each time the
            // defaults are built, so they follow the user's stored choices rather than fixed
            // values.
            DefaultStyle.DefaultTaskSettings.IncludeNonWorkingDaysInDuration = OtlUserSettings.GetIncludeNonWorkingDaysInTasksDuration(isPlusEdition);
            DefaultStyle.DefaultTaskSettings.WorkingDays = OtlUserSettings.GetWorkingDays();

            DefaultStyle.DefaultTaskSettings.PercentageCompletedFontSettings = OtlDocument.CreateDefaultPercentageFontSettings();
            DefaultStyle.DefaultTaskSettings.PercentageCompletedPosition = TaskPercentageCompletedPosition.Hide;
        }

        protected override void CreateDefaultMilestoneSettings()
        {
            // The milestone title and date fonts are built as new objects with the same values as
            // the task title and date fonts above.
            DefaultStyle.DefaultMilestoneSettings.TitleFontSettings = new OtlFontSettings
            {
                FontName = "Calibri",
                FontSize = 11,
                ForegroundColor = Color.Black,
                IsBold = true,
                IsItalic = false,
                IsUnderlined = false
            };

            DefaultStyle.DefaultMilestoneSettings.DateFontSettings = new OtlFontSettings
            {
                FontName = "Calibri",
                FontSize = 10,
                ForegroundColor = Color.FromArgb(31, 73, 126),
                IsBold = false,
                IsItalic = false,
                IsUnderlined = false
            };

            // Only the flag connector's colour is changed here; its other connector settings are
            // left as they were.
            DefaultStyle.DefaultMilestoneSettings.FlagConnectorSettings.Color = Color.FromArgb(79, 129, 189);
            DefaultStyle.DefaultMilestoneSettings.IsDateVisible = true;
        }

        protected override void CreateDefaultTimelineSettings()
        {
            DefaultStyle.TimelineSettings.TimebandColor = Color.FromArgb(31, 73, 125);
            DefaultStyle.TimelineSettings.TimebandFontSettings = new OtlFontSettings
            {
                FontName = "Calibri",
                FontSize = 12,
                ForegroundColor = Color.White,
                IsBold = false,
                IsItalic = false,
                IsUnderlined = false
            };
            // Elapsed time is drawn thin and in red, and the today marker sits below the timeband
            // with its own black font.
            DefaultStyle.TimelineSettings.ElapsedTimeColor = Color.Red;
            DefaultStyle.TimelineSettings.ElapsedTimeStyle = ElapsedTimeStyle.Thin;
            DefaultStyle.TimelineSettings.TodayMarkerPosition = TodayMarkerPosition.Below;
            DefaultStyle.TimelineSettings.TodayMarkerFontSettings = new OtlFontSettings
            {
                FontName = "Calibri",
                FontSize = 12,
                ForegroundColor = Color.Black,
                IsBold = false,
                IsItalic = false,
                IsUnderlined = false
            };
            // The band is thick and flat: caps at both ends, with no 3D effect and no rounding.
            DefaultStyle.TimelineSettings.CapsPosition = CapsPosition.ShowBoth;
            DefaultStyle.TimelineSettings.Has3DEffect = false;
            DefaultStyle.TimelineSettings.TimebandIsRounded = false;
            DefaultStyle.TimelineSettings.IsThick = true;
        }
    }
}
