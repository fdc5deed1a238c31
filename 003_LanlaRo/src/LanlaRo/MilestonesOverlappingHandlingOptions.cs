/*
 * Four distinct options, 0 to 3; the names after each first name are aliases of it.
 */
namespace LanlaRo
{
    public enum MilestonesOverlappingHandlingOptions
    {
        Check,
		ShrinkAndHideName = Check,
		Rearrange,
		RecursiveCollisionHandling = Rearrange,
		Finish,
		DisableAfterRender = Finish,
		DoNotRearrange
	}
}
