/*
 * Three connector styles; Invisible (2) is a third choice beside Thin and Thick.
 */
namespace LanlaRo
{
    public enum TaskConnectorThickness
    {
        Thin,
        Thick,
        Invisible
    }
}
