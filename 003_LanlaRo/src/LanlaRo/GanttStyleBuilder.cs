/*
 * Supplies the Gantt default style: flag milestones, rounded-rectangle tasks and a mid-height
 * timeband. Each override fills one part of DefaultStyle when
 * AbstractStyleBuilder.CreateDefaultStyle calls it. They therefore require CreateDefaultStyle to
 * have set DefaultStyle to a fresh BrabetroStyle first. The task step reads the edition flag and
 * the user's working-day settings at build time.
 */
using DataObjects;
using DataObjects.Model;

namespace LanlaRo
{
	public class GanttStyleBuilder : AbstractStyleBuilder
	{
	    public GanttStyleBuilder(bool isPlusEdition) : base(isPlusEdition)
	    {

	    }
        
        public override MilestoneStyle DefaultMilestoneShape
        {
            get { return MilestoneStyle.Flag; }
        }

        public override TaskShape DefaultTaskShape
        {
            get { return TaskShape.RoundedRectangle; }
        }

        public override TimebandPositionDefinition DefaultTimebandPositionDefinition
        {
            // Matches the position DocumentStylist sets when it resets a Gantt document.
            get { return TimebandPositionDefinition.TimebandInMiddle; }
        }

        protected override void CreateDefaultTimelineSettings()
		{
			// Produces a thin, rounded band with right caps only; the elapsed-time bar is thick
			// red, and the today marker is hidden though its font is still set.
			DefaultStyle.TimelineSettings.TimebandColor = System.Drawing.Color.FromArgb(47, 54, 153);
			DefaultStyle.TimelineSettings.TimebandFontSettings = new OtlFontSettings { FontName = "Calibri", FontSize = 12, ForegroundColor = System.Drawing.Color.White, IsBold = false, IsItalic = false, IsUnderlined = false };
			DefaultStyle.TimelineSettings.ElapsedTimeColor = System.Drawing.Color.Red;
			DefaultStyle.TimelineSettings.ElapsedTimeStyle = ElapsedTimeStyle.Thick;
			DefaultStyle.TimelineSettings.TodayMarkerPosition = TodayMarkerPosition.Hide;
			DefaultStyle.TimelineSettings.TodayMarkerFontSettings = new OtlFontSettings { FontName = "Calibri", FontSize = 12, ForegroundColor = System.Drawing.Color.Black, IsBold = false, IsItalic = false, IsUnderlined = false };
			DefaultStyle.TimelineSettings.CapsPosition = CapsPosition.ShowRight;
			DefaultStyle.TimelineSettings.Has3DEffect = false;
			DefaultStyle.TimelineSettings.TimebandIsRounded = true;
			DefaultStyle.TimelineSettings.IsThin = true;
		}

		protected override void CreateDefaultMilestoneSettings()
		{
			// Milestone fonts are assigned as new OtlFontSettings instances, and the date font
			// uses the same dark blue as the task dates.
			DefaultStyle.DefaultMilestoneSettings.TitleFontSettings = new OtlFontSettings { FontName = "Calibri", FontSize = 11, ForegroundColor = System.Drawing.Color.Black, IsBold = true, IsItalic = false, IsUnderlined = false };
			DefaultStyle.DefaultMilestoneSettings.DateFontSettings = new OtlFontSettings { FontName = "Calibri", FontSize = 10, ForegroundColor = System.Drawing.Color.FromArgb(31, 73, 126), IsBold = false, IsItalic = false, IsUnderlined = false };
			// Only the color of the existing flag connector is changed here; its visibility and
			// weight are left as they were.
			DefaultStyle.DefaultMilestoneSettings.FlagConnectorSettings.Color = System.Drawing.Color.FromArgb(79, 129, 189);
			DefaultStyle.DefaultMilestoneSettings.IsDateVisible = true;

		}

		protected override void CreateDefaultTaskSettings(bool isPlusEdition)
		{
            // Task fonts are edited field by field through a local variable instead of being
            // replaced, unlike the milestone fonts above.
            OtlFontSettings fontSettings = DefaultStyle.DefaultTaskSettings.TitleFontSettings;
			fontSettings.FontName = "Calibri";
			fontSettings.FontSize = 11;
			fontSettings.ForegroundColor = System.Drawing.Color.Black;
			fontSettings.IsBold = true;
			fontSettings.IsItalic = false;
			fontSettings.IsUnderlined = false;

            fontSettings = DefaultStyle.DefaultTaskSettings.DateFontSettings;
			fontSettings.FontName = "Calibri";
			fontSettings.FontSize = 10;
			fontSettings.ForegroundColor = System.Drawing.Color.FromArgb(31, 73, 126);
			fontSettings.IsBold = false;
			fontSettings.IsItalic = false;
			fontSettings.IsUnderlined = false;

			DefaultStyle.DefaultTaskSettings.DurationPosition = TaskDurationPosition.Hide;
			DefaultStyle.DefaultTaskSettings.DurationFormat = TaskDurationFormat.days;
			// Duration and percentage fonts come from shared OtlDocument factories. Both labels
			// are hidden by default, so these fonts only matter once a user shows them.
			DefaultStyle.DefaultTaskSettings.DurationFontSettings = OtlDocument.CreateDefaultDurationFontSettings();

			DefaultStyle.DefaultTaskSettings.RenderLongTaskTitleAboveTaskShape = false;

			// Both the IsVerticalConnectorVisible flag and the connector's own IsVisible are set
			// so the two agree; a weight of 0.1 reads back as Thin from GetConnectorThickness.
			DefaultStyle.DefaultTaskSettings.IsVerticalConnectorVisible = true;
			DefaultStyle.DefaultTaskSettings.VerticalConnectorSettings.IsVisible = true;
			DefaultStyle.DefaultTaskSettings.VerticalConnectorSettings.LineWeight = ConnectorSettings.ThinConnectorThickness;
			DefaultStyle.DefaultTaskSettings.VerticalConnectorSettings.Color = System.Drawing.Color.FromArgb(204, 204, 204);

			DefaultStyle.DefaultTaskSettings.IsHorizontalConnectorVisible = false;
			DefaultStyle.DefaultTaskSettings.HorizontalConnectorSettings.IsVisible = false;
			// A weight of 0 makes GetConnectorThickness report Invisible, consistent with both
			// visibility flags being false.
			DefaultStyle.DefaultTaskSettings.HorizontalConnectorSettings.LineWeight = ConnectorSettings.InvisibleConnectorThickness;
			DefaultStyle.DefaultTaskSettings.HorizontalConnectorSettings.Color = System.Drawing.Color.FromArgb(204, 204, 204);

			DefaultStyle.DefaultTaskSettings.TasksAboveTimeband = true;
			DefaultStyle.DefaultTaskSettings.IntervalTextPosition = IntervalTextPosition.Center;
			DefaultStyle.DefaultTaskSettings.IntervalDatePosition = IntervalDatePosition.TopInside;

			// Plus edition tasks get NoBorder, and other editions get the OnePointAndHalf
			// thickness; this uses the parameter, not the inherited field.
			DefaultStyle.DefaultTaskSettings.SetTaskShapeThickness(isPlusEdition?TaskShapeThickness.NoBorder:TaskShapeThickness.OnePointAndHalf);
            DefaultStyle.DefaultTaskSettings.SetTasksSpacing(TasksSpacing.Medium);

			// Both values are read from user settings at the moment the style is built.
			DefaultStyle.DefaultTaskSettings.IncludeNonWorkingDaysInDuration = MelneRia.OtlUserSettings.GetIncludeNonWorkingDaysInTasksDuration(isPlusEdition);
			DefaultStyle.DefaultTaskSettings.WorkingDays = MelneRia.OtlUserSettings.GetWorkingDays();

			DefaultStyle.DefaultTaskSettings.PercentageCompletedFontSettings = OtlDocument.CreateDefaultPercentageFontSettings();
			DefaultStyle.DefaultTaskSettings.PercentageCompletedPosition = TaskPercentageCompletedPosition.Hide;
		}

		protected override void CreateDefaultScaleSettings()
		{
			// Labels a monthly scale with the "MMM" pattern and leaves the automatic time scale
			// enabled.
			DefaultStyle.ScaleSettings.DateFormat = "MMM";
			DefaultStyle.ScaleSettings.IntervalType = ScaleInterval.Months;
			DefaultStyle.ScaleSettings.UseAutomaticTimeScale = true;
		}

	}
}
