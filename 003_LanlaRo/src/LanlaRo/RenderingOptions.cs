/*
 * Holds the milestone overlap handling choice, which raises change notification, and a flag
 * recording long task titles.
 */
namespace LanlaRo
{
    using System;

    /// <summary>
    /// Mutable class that captures rendering options.
    /// </summary>
    [Serializable]
    public class RenderingOptions : ObservableObject
    {
        MilestonesOverlappingHandlingOptions _milestonesOverlappingHandlingOptions;

        public MilestonesOverlappingHandlingOptions MilestonesOverlappingHandlingOptions
        {
            get { return _milestonesOverlappingHandlingOptions; }
            set { SetObservableProperty(ref _milestonesOverlappingHandlingOptions, value, () => MilestonesOverlappingHandlingOptions); }
        }

        /// <summary>
        /// A plain auto-property, so unlike the property above it does not go through
        /// SetObservableProperty.
        /// </summary>
        public bool TasksWithTitlesLongerThanTheTaskShapeDetected { get; set; }
    }

}
