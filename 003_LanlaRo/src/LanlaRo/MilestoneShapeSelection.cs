/*
 * Which part of a milestone is selected; None (0) is also the default value.
 */
namespace LanlaRo
{
    public enum MilestoneShapeSelection
    {
        None,
        Title,
        Date,
        Marker,
        Connector
    }
}
