namespace LanlaRo
{
    public enum MilestonesOverlappingHandlingOptions
    {
        Check,
		Rearrange,
		Finish,
		DoNotRearrange
	}
}
