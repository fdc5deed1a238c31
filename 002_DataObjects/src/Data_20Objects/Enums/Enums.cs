using System;
using System.Reflection;

namespace DataObjects
{
    public enum TimeLineType
    {
        None,
        Standard,
        Gantt,
        Rounded = Gantt,
        Phases,
        Intervals,
        Roadmap = Intervals,
        Modern,
        Leaf
    }

    public enum TimeScale
    {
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
