/*
 * Records, one boolean per setting, which default task and milestone settings differ between two
 * BrabetroStyle objects. GetChanges sets each flag by comparing the old and new
 * DefaultTaskSettings and DefaultMilestoneSettings value by value. HasTaskStyleChanges and
 * HasMilestoneStyleChanges then reduce the flags to a yes or no for tasks and for milestones. Each
 * of the fifteen flags is counted by exactly one of those checks: twelve by the task check and
 * three by the milestone check.
 */
namespace LanlaRo {
    public class BrabetroStyleChanges {
        public bool TaskTitleFontSettings { get; set; }
        public bool TaskDateFontSettings { get; set; }
        public bool TaskHorizontalConnectorSettings { get; set; }
        public bool TaskVerticalConnectorSettings { get; set; }
        /// <summary>
        /// The visibility flags are kept apart from the connector settings flags. Hiding a
        /// connector without changing its settings therefore sets only the matching visibility
        /// flag.
        /// </summary>
        public bool TaskIsVerticalConnectorVisible { get; set; }
        public bool TaskIsHorizontalConnectorVisible { get; set; }
        public bool TaskDurationFormat { get; set; }
        public bool TaskDurationPosition { get; set; }
        public bool MilestoneTitleFontSettings { get; set; }
        public bool MilestoneDateFontSettings { get; set; }
        public bool FlagMilestoneConnectorSettings { get; set; }
        public bool TaskShapeThickness { get; set; }
        public bool TaskSpacing { get; set; }
        /// <summary>
        /// Although it has no Task prefix, this flag is counted by HasTaskStyleChanges.
        /// </summary>
        public bool IncludeNonWorkingDaysInDuration { get; set; }
        public bool TaskPercentageCompletedPosition { get; set; }

        /// <summary>
        /// The parameter order differs from the property order: each connector visibility flag
        /// comes before its connector settings, and milestoneConnectorSettings sets
        /// FlagMilestoneConnectorSettings. Positional callers must follow this order.
        /// </summary>
        public BrabetroStyleChanges(bool taskTitleFontSettings, bool taskDateFontSettings, bool taskIsHorizontalConnectorVisible,
                               bool taskHorizontalConnectorSettings, bool taskIsVerticalConnectorVisible, bool taskVerticalConnectorSettings,
                               bool taskDurationFormat, bool taskDurationPosition,
                               bool milestoneTitleFontSettings, bool milestoneDateFontSettings, bool milestoneConnectorSettings, 
                               bool taskShapeThickness, bool taskSpacing, bool includeNonWorkingDaysInDuration, bool taskPercentageCompletedPosition) {
            TaskTitleFontSettings = taskTitleFontSettings;
            TaskDateFontSettings = taskDateFontSettings;
            TaskIsHorizontalConnectorVisible = taskIsHorizontalConnectorVisible;
            TaskHorizontalConnectorSettings = taskHorizontalConnectorSettings;
            TaskIsVerticalConnectorVisible = taskIsVerticalConnectorVisible;
            TaskVerticalConnectorSettings = taskVerticalConnectorSettings;
            TaskDurationFormat = taskDurationFormat;
            TaskDurationPosition = taskDurationPosition;
            MilestoneTitleFontSettings = milestoneTitleFontSettings;
            MilestoneDateFontSettings = milestoneDateFontSettings;
            FlagMilestoneConnectorSettings = milestoneConnectorSettings;
            TaskShapeThickness = taskShapeThickness;
            TaskSpacing = taskSpacing;
            IncludeNonWorkingDaysInDuration = includeNonWorkingDaysInDuration;
            TaskPercentageCompletedPosition = taskPercentageCompletedPosition;
        }

        /// <summary>
        /// Every flag starts false, which is the state GetChanges' object initializer starts from
        /// before it overwrites all fifteen.
        /// </summary>
        public BrabetroStyleChanges() {
            TaskTitleFontSettings = false;
            TaskDateFontSettings = false;
            TaskHorizontalConnectorSettings = false;
            TaskVerticalConnectorSettings = false;
            TaskIsVerticalConnectorVisible = false;
            TaskIsHorizontalConnectorVisible = false;
            TaskDurationFormat = false;
            TaskDurationPosition = false;
            TaskShapeThickness = false;
            TaskSpacing = false;
            IncludeNonWorkingDaysInDuration = false;
            MilestoneTitleFontSettings = false;
            MilestoneDateFontSettings = false;
            FlagMilestoneConnectorSettings = false;
            TaskPercentageCompletedPosition = false;
        }

        /// <summary>
        /// The non-short-circuit | reads all twelve task flags, and any single true flag makes the
        /// result true. For example, if only TaskSpacing is set, this returns true while
        /// HasMilestoneStyleChanges stays false.
        /// </summary>
        public bool HasTaskStyleChanges() {
            return TaskTitleFontSettings | TaskDateFontSettings | TaskIsHorizontalConnectorVisible |
                   TaskHorizontalConnectorSettings | TaskIsVerticalConnectorVisible | TaskVerticalConnectorSettings |
                   TaskDurationFormat | TaskDurationPosition | TaskShapeThickness | TaskSpacing | IncludeNonWorkingDaysInDuration |
                   TaskPercentageCompletedPosition;
        }

        /// <summary>
        /// Covers only the three milestone flags, so task font, spacing or connector changes never
        /// show up here.
        /// </summary>
        public bool HasMilestoneStyleChanges() {
            return MilestoneTitleFontSettings | MilestoneDateFontSettings | FlagMilestoneConnectorSettings;
        }

        /// <summary>
        /// Both arguments and their DefaultTaskSettings and DefaultMilestoneSettings are
        /// dereferenced, so none of them may be null. Each flag is true when the old and new values
        /// differ. ShapeHeight feeds TaskShapeThickness and TasksSpacing feeds TaskSpacing. For
        /// example, an old ShapeHeight of 10 and a new one of 12 set TaskShapeThickness, which
        /// makes HasTaskStyleChanges true.
        /// </summary>
        public static BrabetroStyleChanges GetChanges(BrabetroStyle oldSettings, BrabetroStyle newSettings) {
            return new BrabetroStyleChanges {
                TaskTitleFontSettings = !oldSettings.DefaultTaskSettings.TitleFontSettings.Equals(newSettings.DefaultTaskSettings.TitleFontSettings),
                TaskDateFontSettings = !oldSettings.DefaultTaskSettings.DateFontSettings.Equals(newSettings.DefaultTaskSettings.DateFontSettings),
                TaskHorizontalConnectorSettings = !oldSettings.DefaultTaskSettings.HorizontalConnectorSettings.Equals(newSettings.DefaultTaskSettings.HorizontalConnectorSettings),
                TaskVerticalConnectorSettings = !oldSettings.DefaultTaskSettings.VerticalConnectorSettings.Equals(newSettings.DefaultTaskSettings.VerticalConnectorSettings),
                TaskIsVerticalConnectorVisible = oldSettings.DefaultTaskSettings.IsVerticalConnectorVisible != newSettings.DefaultTaskSettings.IsVerticalConnectorVisible,
                TaskIsHorizontalConnectorVisible = oldSettings.DefaultTaskSettings.IsHorizontalConnectorVisible !=  newSettings.DefaultTaskSettings.IsHorizontalConnectorVisible,
                TaskDurationFormat = oldSettings.DefaultTaskSettings.DurationFormat != newSettings.DefaultTaskSettings.DurationFormat,
                TaskDurationPosition =  !oldSettings.DefaultTaskSettings.DurationPosition.Equals(newSettings.DefaultTaskSettings.DurationPosition),
                TaskShapeThickness = !oldSettings.DefaultTaskSettings.ShapeHeight.Equals(newSettings.DefaultTaskSettings.ShapeHeight),
                TaskSpacing = !oldSettings.DefaultTaskSettings.TasksSpacing.Equals(newSettings.DefaultTaskSettings.TasksSpacing),
                IncludeNonWorkingDaysInDuration = !oldSettings.DefaultTaskSettings.IncludeNonWorkingDaysInDuration.Equals(newSettings.DefaultTaskSettings.IncludeNonWorkingDaysInDuration),
                TaskPercentageCompletedPosition = !oldSettings.DefaultTaskSettings.PercentageCompletedPosition.Equals(newSettings.DefaultTaskSettings.PercentageCompletedPosition),
                MilestoneTitleFontSettings = !oldSettings.DefaultMilestoneSettings.TitleFontSettings.Equals(newSettings.DefaultMilestoneSettings.TitleFontSettings),
                MilestoneDateFontSettings = !oldSettings.DefaultMilestoneSettings.DateFontSettings.Equals(newSettings.DefaultMilestoneSettings.DateFontSettings),
                FlagMilestoneConnectorSettings =
                    !oldSettings.DefaultMilestoneSettings.FlagConnectorSettings.Equals(newSettings.DefaultMilestoneSettings.FlagConnectorSettings)
            };
        }
    }
}
