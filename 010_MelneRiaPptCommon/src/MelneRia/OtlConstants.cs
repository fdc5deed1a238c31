namespace MelneRia
{
    using DataObjects;

    public static class OtlConstants
    {
        // Half the minimum task width, so the two vertical connectors of the narrowest task stay apart.
        public const float TaskVerticalConnectorLeftPadding = CommonConstants.F_INTERVAL_MINIMUM_WIDTH / 2;
    }
}
