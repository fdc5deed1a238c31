/*
 * Picks the shape formatter for a timeline type. Basic and Parallel get DefaultShapeFormatter;
 * Perspective, Gap, Relative and Compressed get StandardShapeFormatter; Phases gets
 * PhasesShapeFormatter.
 */
using System;
using DataObjects;
using Microsoft.Office.Interop.PowerPoint;

namespace MelneRia.ShapeFormatters
{
    class ShapeFormatterFactory
    {
        public static IShapeFormatter Create(TimeLineType timeLineType, Slide slide)
        {
            switch (timeLineType)
            {
                case TimeLineType.BasicTimeline:
                case TimeLineType.ParallelTimeline:
                    return new DefaultShapeFormatter(slide);
                case TimeLineType.PerspectiveTimeline:
                case TimeLineType.GapTimeline:
                case TimeLineType.RelativeTimeline:
                case TimeLineType.CompressedTimeline:
                    return new StandardShapeFormatter(slide);
                case TimeLineType.PhasesTimeline:
                    return new PhasesShapeFormatter(slide);
                default:
                    // Any other TimeLineType value throws instead of falling back, so every new
                    // timeline type needs a case here.
                    throw new ArgumentOutOfRangeException(nameof(timeLineType));
            }
        }
    }
}
