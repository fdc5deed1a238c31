/*
 * Enumerations that the timeline model uses: the timeline style, whose many names collapse onto a
 * few numbers, the time scale, working-day bit flags, and the positions, styles and shapes chosen
 * for timeline elements. A member with no explicit value takes one more than the member above it,
 * so the order of the members fixes their numbers.
 */
using System;
using System.Reflection;

namespace DataObjects
{
    // Aliases: names that other versions of the code use for the same timeline type. Do not reorder.
    public enum TimeLineType
    {
        None,
        /// <summary>
        /// Default equals None (0). An alias shares its number, so parsing either name gives 0, and
        /// ToString on 0 returns only one of the two names.
        /// </summary>
        Default = None,
        Standard,
        StandardTimeline = Standard,
        Thick = Standard,
        Weekly = Standard,
        Metro = Standard,
        PlainArrow = Standard,
        Classic4by3 = Standard,
        PerspectiveTimeline = Standard,
        /// <summary>
        /// Gantt is 2 because PerspectiveTimeline, the member above it, equals Standard (1), and an
        /// implicit value is one more than that.
        /// </summary>
        Gantt,
        Rounded = Gantt,
        GanttChart = Gantt,
        Thin = Gantt,
        Linear = Gantt,
        Circular = Gantt,
        Chevron16by9 = Gantt,
        Landmark = Gantt,
        CompressedTimeline = Gantt,
        Phases,
        ProjectPhases = Phases,
        Timeband = Phases,
        SemiYearly = Phases,
        PlainGradient = Phases,
        Classic = Phases,
        PhasesTimeline = Phases,
        Intervals,
        Roadmap = Intervals,
        ActivityIntervals = Intervals,
        Flag = Intervals,
        Yearly = Intervals,
        ArrowsLeftRight = Intervals,
        GapTimeline = Intervals,
        Modern,
        ModernTimeline = Modern,
        Callout = Modern,
        Monthly = Modern,
        ModernTimelineFlatStyle = Modern,
        CircularFancy = Modern,
        Chevron16by9Cyan = Modern,
        BasicTimeline = Modern,
        Leaf,
        Alternating = Leaf,
        Quarterly = Leaf,
        ModernTimelineLeafStyle = Leaf,
        CircularClassic = Leaf,
        Chevron16by9Simple = Leaf,
        ParallelTimeline = Leaf,
        // New: each sits in a switch beside the names of all six types above
        // (RendererV2.Timeband.cs, ElapsedTimeRenderer.cs, ShapeFormatterFactory.cs).
        Plain = 7,
        /// <summary>
        /// Leaf is 6 and Plain is 7, so 8 names no member of this type.
        /// </summary>
        RelativeTimeline = 9
    }

    public enum TimeScale
    {
        /// <summary>
        /// Numbering starts at 1, so default(TimeScale), which is 0, matches no named scale.
        /// </summary>
        Days = 1,
        Weeks = 2,
        Months = 3,
        Quarters = 4,
        Years = 5
    }
    
    public enum SelectedControlWizard1
    {
        New,
        Templates
    }

    public enum TimeBandDates
    {
        remove,
        left,
        right,
        both
    }

    // WorkingDays values
    [Flags]
    public enum WorkingDays
    {
        None = 0,
        /// <summary>
        /// Each day has its own bit, so days combine with |. Monday to Friday gives 1+2+4+8+16 =
        /// 31, and all seven days give 127.
        /// </summary>
        Monday = 1 << 0,
        Tuesday = 1 << 1,
        Wednesday = 1 << 2,
        Thursday = 1 << 3,
        Friday = 1 << 4,
        Saturday = 1 << 5,
        Sunday = 1 << 6
    }

    public enum TimeLinePosition
    {
        Top,
        Middle,
        Down,
        Custom
    }

    public enum ElapsedStyle
    {
        none, wide, thin
    }

    public enum MileStoneShapes
    {
        Triangle,
        Diamond,
        Flag
    }

    [Obfuscation(Exclude=true, Feature="renaming")]
    public enum IntShapes
    {
        ShapeRectangle,
        ShapePentagon,
        ShapeChevron,
        ShapeRightArrow,
        ShapeDoubleArrow,
        SnipDiagonalCornerRectangle,
        ShapeRoundedRectangle,
        RoundDiagonalCornerRectangle,
        ShapeEllipse
    }
}
