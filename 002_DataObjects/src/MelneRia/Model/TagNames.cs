/*
 * Holds the string keys under which values are stored in PowerPoint slide tags. The same names are
 * used when writing a tag and when reading it back; for example, SetCultureInfo writes under
 * TagTimelineCulture. Each key is a static readonly string, not a const, so it cannot be used in
 * switch cases or attribute arguments. The values mix lower case and camel case, so they must be
 * reused exactly as written.
 */
namespace MelneRia.Model
{  /// <summary>
     /// Contains the names of the tags used in the application.
     /// </summary>
    public static class TagsNames
    {
        /// <summary>
        /// Changing any value below means that tags already saved under the old string are no
        /// longer found by lookups that use this field.
        /// </summary>
        public static readonly string TagFlagConnectorColor = "flagconnectorcolor";

        public static readonly string TagLeftBandDate = "leftbanddate";
        public static readonly string TagMarkerColor = "markercolor";

        public static readonly string TagRightBandDate = "rightbanddate";
        public static readonly string TagShowFlagDialog = "showflagdialog";
        public static readonly string TagTimeBandColor = "timebandcolor";

        public static readonly string TagTodayMarker = "todaymarker";
        public static readonly string TagTodayMarkerAbove = "todaymarkerabove";
        public static readonly string TagTodayMarkerFontChanges = "todaymarkerfontchanges";
        public static readonly string TagVersion = "version";
        public static readonly string TagVersionType = "versiontype";
        public static readonly string TagWordWrapInterval = "wordwrapinterval";
        public static readonly string TagWordWrapMilestone = "wordwrapmilestone";
        /// <summary>
        /// These two keys keep their capital letters, unlike the lower-case keys around them. Refer
        /// to them through the field, never by retyping the string.
        /// </summary>
        public static readonly string TagIntervalHorizConnectorColor = "IntervalHorizConnectorColor";
        public static readonly string TagIntervalVertConnectorColor = "IntervalVertConnectorColor";

        /// <summary>
        /// The _Top variant is a separate key with its own tag, not a suffix added by the code.
        /// </summary>
        public static readonly string TagAdjustIntervalTitleText = "AdjustIntervalTitleText";
        public static readonly string TagAdjustIntervalTitleText_Top = "AdjustIntervalTitleText_Top";
        public static readonly string TagAutoFit = "autofit";
        public static readonly string TagConfigureTimeScaleStartDate = "ConfigureTimeScaleStartDate";
        public static readonly string TagConfigureAutomaticFlag = "configureautomaticflag";
        public static readonly string TagConfigureTimeScaleEndDate = "configuretimescaleenddate";
        public static readonly string TagElapsed = "elapsed";
        public static readonly string TagElapsedStyle = "elapsedstyle";

        public static readonly string TagIntervalAbove = "intervalabove";
        public static readonly string TagIntervalDateFormat = "intervaldateformat";
        public static readonly string TagIntervalDate = "intervaldate";
        /// <summary>
        /// Duration keys are written in camel case, while most other interval keys are all lower
        /// case.
        /// </summary>
        public static readonly string TagIntervalDurationFormat = "IntervalDurationFormat";
        public static readonly string TagIntervalDurationPosition = "IntervalDurationPosition";
        public static readonly string TagIntervalHorizConnector = "intervalhorizconnector";
        public static readonly string TagIntervalText = "intervaltext";
        public static readonly string TagIntervalThickBand = "intervalthickband";
        public static readonly string TagIntervalTimescaleEndDate = "intervaltimescaleenddate";
        public static readonly string TagIntervalTimescaleStartDate = "intervaltimescalestartdate";
        public static readonly string TagIntervalVertconnector = "intervalvertconnector";
        public static readonly string TagMilestoneDate = "milestonedate";
        public static readonly string TagMilestoneDateDefaultFont = "MilestoneDateDefaultFont";
        public static readonly string TagMilestoneDateFormat = "milestonedateformat";
        public static readonly string TagMilestoneDateSeparator = "MilestoneDateSeparator";
        public static readonly string TagMilestoneDateUseEuropeanFormat = "MilestoneDateUseEuropeanFormat";
        public static readonly string TagMilestoneDefaultFont = "MilestoneDefaultFont";
        public static readonly string TagMilestoneTimescaleEndDate = "milestonetimescaleenddate";
        public static readonly string TagMilestoneTimescaleStartDate = "milestonetimescalestartdate";

        /// <summary>
        /// A single key. Its value is the field name unchanged.
        /// </summary>
        public static readonly string TagPreviousTimebandPosition = "PreviousTimebandPosition";

        public static readonly string TagSlideHeight = "slideheight";
        public static readonly string TagTimeBandDates = "timebanddates";
        public static readonly string TagTimeBandRounded = "timebandrounded";
        /// <summary>
        /// Aliases resolve by static initialisation in declaration order. TagIntervalDate is
        /// declared earlier, so this field gets its value. Moving TagIntervalDate below this line
        /// would leave the alias null.
        /// </summary>
        public static readonly string TagTaskDate = TagIntervalDate;

        public static readonly string TagTaskDateDefaultFont = "TaskDateDefaultFont";
        /// <summary>
        /// Same order rule as TagTaskDate: this alias takes the value of TagIntervalDateFormat,
        /// declared above it, so task and interval date formats share one tag.
        /// </summary>
        public static readonly string TagTaskDateFormat = TagIntervalDateFormat;
        public static readonly string TagTaskDateSeparator = "TaskDateSeparator";
        public static readonly string TagTaskDateUseEuropeanFormat = "TaskDateUseEuropeanFormat";
        public static readonly string TagTaskDefaultFont = "TaskDefaultFont";
        public static readonly string TagTimeScaleDateFormat = "timescaledateformat";
        public static readonly string TagTimeScaleFont = "timescalefont";
        public static readonly string TagTimeScalePoint = "timescalepoint";
        public static readonly string TagTimebandPos = "timebandpos";
        public static readonly string TagTimebandPosValue = "timebandposvalue";
        public static readonly string TagTimebandPosValueCustom = "timebandposcustom";
        public static readonly string TagTimelineType = "timelinetype";

        public static readonly string TagAutomaticUpgradeProcessRun = "AutomaticUpgradeToDomProcessRun";
        public static readonly string TagAutomaticDowngradeProcessRun = "AutomaticDowngradeToDomProcessRun";

        public static readonly string TagTimeBandThin = "timebandthin";

        /// <summary>
        /// The value starts with a digit and is in camel case. It is used exactly as written.
        /// </summary>
        public static readonly string Tag3DEffect = "3dEffect";
        public static readonly string TagActualTimescaleEndDate= "actualtimescaleenddate";
        public static readonly string TagActualTimescaleStartDate = "actualtimescalestartdate";
        /// <summary>
        /// Written by TagData.SetCultureInfo with the current culture's name, such as "en-US".
        /// </summary>
        public static readonly string TagTimelineCulture = "TimelineCulture";
    }
}
