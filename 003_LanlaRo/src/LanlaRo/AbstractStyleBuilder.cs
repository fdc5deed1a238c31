/*
 * Builds a default BrabetroStyle as a template. CreateDefaultStyle stores a new style in
 * DefaultStyle, runs the four abstract steps for timeline, milestone, task and scale settings,
 * then runs SetCommonSettings and returns the style. Subclasses fill DefaultStyle in those steps
 * and supply the default milestone shape, task shape and timeband position.
 */
using DataObjects;
using DataObjects.Model;
using MelneRia;

namespace LanlaRo
{
	public abstract class AbstractStyleBuilder
	{
		protected bool _isPlusEdition;

		protected AbstractStyleBuilder(bool isPlusEdition)
		{
			_isPlusEdition = isPlusEdition;
		}

		/// <summary>
		/// Replaced on each CreateDefaultStyle call, so a style returned earlier is not edited by
		/// later builds; it stays null until the first call.
		/// </summary>
		protected BrabetroStyle DefaultStyle;


		public virtual BrabetroStyle CreateDefaultStyle(bool isPlusEdition)
		{
			DefaultStyle = new BrabetroStyle();

			CreateDefaultTimelineSettings();
			CreateDefaultMilestoneSettings();
			// Passes the method's argument, not the _isPlusEdition field set by the constructor.
			CreateDefaultTaskSettings(isPlusEdition);
			CreateDefaultScaleSettings();

			// Runs last, so the start and end year fonts it sets override any that a subclass step
			// assigned.
			SetCommonSettings();

			return DefaultStyle;
		}

		protected WorkingDays DefaultWorkingDays
		{
			get { return (WorkingDays)OtlUserSettings.GetWorkingDays();  }
		}

        public abstract MilestoneStyle DefaultMilestoneShape { get; }
        public abstract TaskShape DefaultTaskShape { get; }
        public abstract TimebandPositionDefinition DefaultTimebandPositionDefinition { get; }
	    protected abstract void CreateDefaultTimelineSettings();
		protected abstract void CreateDefaultMilestoneSettings();
		protected abstract void CreateDefaultTaskSettings(bool isPlusEdition);
		protected abstract void CreateDefaultScaleSettings();

		/// <summary>
		/// Applies styles that don't change with document type.
		/// </summary>
		protected virtual void SetCommonSettings()
		{
			DefaultStyle.TimelineSettings.StartYearFont = new OtlFontSettings { FontName = "Calibri", FontSize = 18, IsBold = true, IsItalic = false, IsUnderlined = false, ForegroundColor = System.Drawing.Color.OrangeRed };
			DefaultStyle.TimelineSettings.EndYearFont = new OtlFontSettings { FontName = "Calibri", FontSize = 18, IsBold = true, IsItalic = false, IsUnderlined = false, ForegroundColor = System.Drawing.Color.OrangeRed };
		}
	}
}
