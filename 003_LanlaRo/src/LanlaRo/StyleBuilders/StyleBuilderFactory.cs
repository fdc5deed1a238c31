/*
 * Picks a style builder for a timeline type, creating a new one per call and passing the edition
 * flag to it unchanged.
 */
using System;
using DataObjects;

namespace LanlaRo.Styles
{
    public class StyleBuilderFactory
    {
        public static AbstractStyleBuilder Create(TimeLineType timeLineType, bool isPlusEdition)
        {
            switch (timeLineType)
            {
                // None has no builder, so it fails with ArgumentException instead of reaching the
                // default case.
                case TimeLineType.None:
                    throw new ArgumentException("None timeLineType not supported");
                case TimeLineType.StandardTimeline:
                    return new StandardStyleBuilder(isPlusEdition);
                case TimeLineType.GanttChart:
                    return new GanttStyleBuilder(isPlusEdition);
                case TimeLineType.ProjectPhases:
                    return new PhasesStyleBuilder(isPlusEdition);
                case TimeLineType.ActivityIntervals:
                    return new IntervalsStyleBuilder(isPlusEdition);
                case TimeLineType.ModernTimeline:
                    return new ModernStyleBuilder(isPlusEdition);
                case TimeLineType.Leaf:
                    return new LeafStyleBuilder(isPlusEdition);
                // Values outside the listed members, such as an unnamed integer cast to
                // TimeLineType, throw ArgumentOutOfRangeException.
                default:
                    throw new ArgumentOutOfRangeException("timeLineType");
            }
        }
    }
}
