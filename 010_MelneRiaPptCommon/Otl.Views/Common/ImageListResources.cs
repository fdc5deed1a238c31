/*
 * Holds the fixed gallery lists the views bind to, with each value paired with whether it needs
 * the Plus edition. It also holds the free subsets that the style setters check against. Items
 * keeps the given order and runs the Plus-only rule once per value when the class is initialised,
 * so the flags never change afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanlaRo;

namespace Otl.Views.Common
{
    /// <summary>A gallery item; its image is this assembly's resource named after Value.</summary>
    public class ImageListItem<T>
    {
        public T Value { get; set; }

        public bool IsPlusEditionOnly { get; set; }
    }

    /// <summary>The shapes and styles the ribbon galleries and the wizard offer, and which the free edition may use (no WPF here).</summary>
    public static class ImageListResources
    {
        /// <summary>
        /// Static initialisers run in textual order, and Items calls its predicate at once. These
        /// free lists must therefore stay declared above the item lists that read them, or the
        /// predicate would meet a null list.
        /// </summary>
        public static readonly List<MilestoneStyle> FreeMilestoneStyles = new List<MilestoneStyle> { MilestoneStyle.Triangle, MilestoneStyle.Diamond, MilestoneStyle.Flag };

        public static readonly List<TaskShape> FreeTaskShapes = new List<TaskShape> { TaskShape.Rectangle, TaskShape.RoundedRectangle, TaskShape.Ellipse };

        /// <summary>
        /// 16 milestone shapes: the 3 in FreeMilestoneStyles are free and the other 13 are
        /// Plus-only.
        /// </summary>
        public static readonly List<ImageListItem<MilestoneStyle>> MilestoneShapeItemsSource = Items(style => !FreeMilestoneStyles.Contains(style),
            MilestoneStyle.Triangle, MilestoneStyle.Diamond, MilestoneStyle.Flag, MilestoneStyle.Rectangle, MilestoneStyle.RoundedRectangle,
            MilestoneStyle.TrapezoidFlipped, MilestoneStyle.Parallelogram, MilestoneStyle.Chevron, MilestoneStyle.Teardrop, MilestoneStyle.Leaf,
            MilestoneStyle.UpArrow, MilestoneStyle.DownArrow, MilestoneStyle.Cross, MilestoneStyle.Star5Point, MilestoneStyle.Star8Point,
            MilestoneStyle.Heart);

        /// <summary>
        /// 9 task shapes: 3 are free and 6 are Plus-only.
        /// </summary>
        public static readonly List<ImageListItem<TaskShape>> TaskShapeItemsSource = Items(shape => !FreeTaskShapes.Contains(shape),
            TaskShape.Rectangle, TaskShape.RoundedRectangle, TaskShape.Ellipse, TaskShape.Pentagon, TaskShape.Chevron, TaskShape.RightArrow,
            TaskShape.DoubleArrow, TaskShape.SnipDiagonalCornerRectangle, TaskShape.RoundDiagonalCornerRectangle);

        /// <summary>
        /// Only Modern and Leaf are Plus-only here, decided by the predicate itself, since these
        /// styles have no free list.
        /// </summary>
        public static readonly List<ImageListItem<TimelineConversionStyle>> TimelineConversionShapeItemsSource = Items(
            style => style == TimelineConversionStyle.Modern || style == TimelineConversionStyle.Leaf,
            TimelineConversionStyle.Chronology, TimelineConversionStyle.FlatOrGel, TimelineConversionStyle.Metro, TimelineConversionStyle.Gantt,
            TimelineConversionStyle.Phases, TimelineConversionStyle.Intervals, TimelineConversionStyle.Modern, TimelineConversionStyle.Leaf);

        private static List<ImageListItem<T>> Items<T>(Func<T, bool> isPlusEditionOnly, params T[] values)
        {
            return values.Select(v => new ImageListItem<T> { Value = v, IsPlusEditionOnly = isPlusEditionOnly(v) }).ToList();
        }
    }
}
