/*
 * Creates a milestone dated today, with date visibility from the caller and a shape taken from the
 * default of the style builder chosen for the timeline type and edition.
 */
using DataObjects;
using LanlaRo.Styles;

namespace LanlaRo
{
    public static class MilestoneFactory
    {
		public static Milestone NewMilestone(TimeLineType timeLineType, bool isDateVisible, bool isPlusEdition)
		{
			AbstractStyleBuilder builder = StyleBuilderFactory.Create(timeLineType, isPlusEdition);

			Milestone m = CreateMilestoneCore(isDateVisible);
            m.Style = builder.DefaultMilestoneShape;
            return m;
        }

        private static Milestone CreateMilestoneCore(bool isDateVisible)
        {
            return new Milestone
                       {
                           UtcDate = System.DateTime.Today,
                           ShowDate = isDateVisible,
                       };
        }
    }
}
