/*
 * Standard and Free are aliases of Basic, so only Basic and Plus differ.
 */
namespace LanlaRo
{
    public enum BrabetroEdition
    {
        Basic,
        Standard = Basic,
        Free = Basic,
        Plus
    }
}
