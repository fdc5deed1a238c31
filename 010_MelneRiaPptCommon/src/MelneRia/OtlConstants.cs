namespace MelneRia
{
    using DataObjects;

    public static class OtlConstants
    {
        /// <summary>
        /// Offset of a task's vertical connectors from each other on a narrow task: half the minimum task width,
        /// so the two connectors of a task of the minimum width stay apart.
        /// </summary>
        public const float TaskVerticalConnectorLeftPadding = CommonConstants.F_INTERVAL_MINIMUM_WIDTH / 2;
    }
}
