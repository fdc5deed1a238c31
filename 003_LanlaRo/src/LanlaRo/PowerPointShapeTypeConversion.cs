/*
 * Maps milestone styles to Office autoshape types and back with two extension methods. The reverse
 * table is built from the forward one, so both stay in step. A value missing from either table
 * causes a KeyNotFoundException.
 */
using Microsoft.Office.Core;
using System.Collections.Generic;
using System.Linq;

namespace LanlaRo
{
    public static class PowerPointShapeTypeConversion
    {
        /// <summary>
        /// Holds sixteen entries, and each shape type appears only once. This matters because
        /// ReverseMap's ToDictionary throws on a duplicate key when the type is first loaded.
        /// </summary>
        private static readonly Dictionary<MilestoneStyle, MsoAutoShapeType> Map = new Dictionary<MilestoneStyle, MsoAutoShapeType>
        {
            {MilestoneStyle.Flag, MsoAutoShapeType.msoShapeFlowchartMerge},
            {MilestoneStyle.Triangle, MsoAutoShapeType.msoShapeIsoscelesTriangle},
            {MilestoneStyle.Diamond, MsoAutoShapeType.msoShapeDiamond},
            {MilestoneStyle.Teardrop, MsoAutoShapeType.msoShapeTear},
            {MilestoneStyle.Star5Point, MsoAutoShapeType.msoShape5pointStar},
            {MilestoneStyle.Star8Point, MsoAutoShapeType.msoShape8pointStar},
            {MilestoneStyle.Chevron, MsoAutoShapeType.msoShapeChevron},
            {MilestoneStyle.UpArrow, MsoAutoShapeType.msoShapeUpArrow},
            {MilestoneStyle.DownArrow, MsoAutoShapeType.msoShapeDownArrow},
            {MilestoneStyle.Cross, MsoAutoShapeType.msoShapeCross},
            {MilestoneStyle.Leaf, MsoAutoShapeType.msoShapeRound2DiagRectangle},
            {MilestoneStyle.Heart, MsoAutoShapeType.msoShapeHeart},
            {MilestoneStyle.Parallelogram, MsoAutoShapeType.msoShapeParallelogram},
            {MilestoneStyle.Rectangle, MsoAutoShapeType.msoShapeRectangle},
            {MilestoneStyle.RoundedRectangle, MsoAutoShapeType.msoShapeRoundedRectangle},
            {MilestoneStyle.TrapezoidFlipped, MsoAutoShapeType.msoShapeFlowchartManualOperation}
        };

        private static readonly Dictionary<MsoAutoShapeType, MilestoneStyle> ReverseMap = Map.ToDictionary(i => i.Value, i => i.Key);

        /// <summary>
        /// Flag is answered before the lookup, but it returns the same shape as its map entry. Any
        /// other style not in the map throws.
        /// </summary>
        public static MsoAutoShapeType ToMsoAutoShapeType(this MilestoneStyle milestoneStyle)
        {
            if (milestoneStyle == MilestoneStyle.Flag)
                return MsoAutoShapeType.msoShapeFlowchartMerge;

            return Map[milestoneStyle];
        }

        /// <summary>
        /// Works only for the sixteen shape types in the map; any other autoshape type throws.
        /// </summary>
        public static MilestoneStyle ToMilestoneStyle(this MsoAutoShapeType msoAutoShapeType)
        {
            return ReverseMap[msoAutoShapeType];
        }

    }
}
