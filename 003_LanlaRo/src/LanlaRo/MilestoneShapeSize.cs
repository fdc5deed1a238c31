/*
 * Medium is an alias of Regular, leaving three sizes: Small, Regular and Large.
 */
namespace LanlaRo
{
    public enum MilestoneShapeSize
    {
        Small,
        Regular,
        Medium = Regular,
        Large
    }
}
