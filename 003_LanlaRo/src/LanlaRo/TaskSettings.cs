/*
 * Holds the display and layout settings for a task: fonts, connectors, shape height, spacing,
 * duration rules and "smart" foreground colours, all exposed as observable properties on top of
 * ObservableObject. A DefaultTaskSettings object is the style-level template. The TaskSettings
 * constructor seeds a new task from it, and SetNewTaskSettings later re-applies only the parts
 * that a BrabetroStyleChanges object flags. Setting a title, date, duration or percentage font
 * whose foreground colour differs from the current one switches the matching smart-colour flag
 * off. The smart colour itself is kept. Equality and hashing cover a fixed subset of the fields,
 * so the two must be kept in step.
 */
using System;
using System.Drawing;
using System.Linq.Expressions;

namespace LanlaRo
{
    /// <summary>
    /// Per-task settings object. Every setter goes through SetObservableProperty with an expression
    /// lambda, so the property is identified by a compile-checked expression rather than a string.
    /// </summary>
    [Serializable]
    public class TaskSettings : ObservableObject, IEquatable<TaskSettings>
    {
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The exact runtime type must match, so a TaskSettings never equals a
            // DefaultTaskSettings through this overload even when all compared fields agree. The
            // typed Equals below does not make this check.
            if (obj.GetType() != GetType()) return false;
            return Equals((TaskSettings) obj);
        }

        /// <summary>
        /// Combines hashes of nine fields in multiply-by-397-then-xor style, using 0 for null
        /// references. For example, with title hash 5 and start-date hash 7 the first two steps
        /// give 5, then (5*397)^7 = 1985^7 = 1990. The multiplication can overflow int and wraps
        /// when unchecked.
        /// </summary>
        public override int GetHashCode()
        {
            // Every field hashed here is also compared in Equals(TaskSettings). A field added here
            // must be added there too, or equal objects could hash differently.
            int result = (_titleFontSettings != null ? _titleFontSettings.GetHashCode() : 0);
            result = (result*397) ^ (_startDateFontSettings != null ? _startDateFontSettings.GetHashCode() : 0);
            result = (result*397) ^ (_endDateFontSettings != null ? _endDateFontSettings.GetHashCode() : 0);
            result = (result*397) ^ (_durationFontSettings != null ? _durationFontSettings.GetHashCode() : 0);
            result = (result*397) ^ _tasksSpacing.GetHashCode();
            result = (result*397) ^ _shapeHeight.GetHashCode();
            result = (result*397) ^ (_verticalConnectorSettings != null ? _verticalConnectorSettings.GetHashCode() : 0);
            result = (result*397) ^
                     (_horizontalConnectorSettings != null ? _horizontalConnectorSettings.GetHashCode() : 0);
            result = (result*397) ^ _titleWidth.GetHashCode();
            return result;
        }

        /// <summary>
        /// Smart colour pairs: the colour is seeded from the default style, and the IsActive flag
        /// says whether it is in use. The flag starts false and is cleared whenever the
        /// corresponding font's foreground colour changes.
        /// </summary>
        private Color _smartTitleForeground;
        private bool _smartTitleForegroundIsActive;
        private Color _smartDurationForeground;
        private bool _smartDurationForegroundIsActive;
        private Color _smartDateForeground;
        private bool _smartDateForegroundIsActive;
        private Color _smartPercentageCompletedForeground;
        private bool _smartPercentageCompletedIsActive;
        /// <summary>
        /// Field initialisers supply the state used by the parameterless constructor and also when
        /// the copying constructor receives null.
        /// </summary>
        private OtlFontSettings _titleFontSettings = new OtlFontSettings();
        private OtlFontSettings _startDateFontSettings = new OtlFontSettings();
        private OtlFontSettings _endDateFontSettings = new OtlFontSettings();
        private OtlFontSettings _durationFontSettings = new OtlFontSettings();
        /// <summary>
        /// Defaults of 10 for spacing and 16 for shape height apply only when no
        /// DefaultTaskSettings source is copied.
        /// </summary>
        private int _tasksSpacing = 10;
        private float _shapeHeight = 16;
        private ConnectorSettings _verticalConnectorSettings = new ConnectorSettings();
        private ConnectorSettings _horizontalConnectorSettings = new ConnectorSettings();
        /// <summary>
        /// Nullable; it compares equal only to another null or to the same float value.
        /// </summary>
        private float? _titleWidth;
        private bool _includeNonWorkingDaysInDuration = true;
        private ShapeBorderSettings _taskShapeBorderSettings = new ShapeBorderSettings();
        private int _workingDays;
        private OtlFontSettings _percentageCompleteFontSettings = new OtlFontSettings();
        private TaskPercentageCompletedPosition _percentageCompletedPosition;

        /// <summary>
        /// Builds a task's settings from a style template, giving the task new font and connector
        /// objects rather than holding the source's own instances.
        /// </summary>
        public TaskSettings(DefaultTaskSettings source)
        {
            // A null source leaves every field at its initialiser value instead of throwing.
            if (source == null) return;
            
            _titleFontSettings = new OtlFontSettings(source.TitleFontSettings);
            // Both start and end date fonts come from the one DateFontSettings of the template, as
            // two separate instances.
            _startDateFontSettings = new OtlFontSettings(source.DateFontSettings);
            _endDateFontSettings = new OtlFontSettings(source.DateFontSettings);
            _durationFontSettings = new OtlFontSettings(source.DurationFontSettings);
            // The connector is constructed first and its IsVisible is overwritten afterwards. The
            // template keeps visibility in its own flags, separate from the connector settings it
            // is built from.
            _verticalConnectorSettings = new ConnectorSettings(source.VerticalConnectorSettings);
            _verticalConnectorSettings.IsVisible = source.IsVerticalConnectorVisible;
            _horizontalConnectorSettings = new ConnectorSettings(source.HorizontalConnectorSettings);
            _horizontalConnectorSettings.IsVisible = source.IsHorizontalConnectorVisible;

            // Smart colours start as the template's foreground colours with their flags off. These
            // reads dereference the source's font objects, so those must not be null.
            _smartTitleForeground = source.TitleFontSettings.ForegroundColor;
            _smartTitleForegroundIsActive = false;

            _smartDurationForeground = source.DurationFontSettings.ForegroundColor;
            _smartDurationForegroundIsActive = false;

            _smartDateForeground = source.DateFontSettings.ForegroundColor;
            _smartDateForegroundIsActive = false;

            // Plain value copies; later changes to the template do not reach this object.
            _tasksSpacing = source.TasksSpacing;
            _shapeHeight = source.ShapeHeight;
            _includeNonWorkingDaysInDuration = source.IncludeNonWorkingDaysInDuration;
            _workingDays = source.WorkingDays;

            // Percentage-complete font and position are taken from the template here, but
            // SetNewTaskSettings has no flag that refreshes them.
            _percentageCompleteFontSettings = new OtlFontSettings(source.PercentageCompletedFontSettings);
            _percentageCompletedPosition = source.PercentageCompletedPosition;
            _smartPercentageCompletedForeground = source.PercentageCompletedFontSettings.ForegroundColor;
            _smartPercentageCompletedIsActive = false;
        }

        /// <summary>
        /// Re-applies selected template values to an existing task, one BrabetroStyleChanges flag
        /// per group. It mutates and returns the same taskSettings instance passed in.
        /// </summary>
        public static TaskSettings SetNewTaskSettings(DefaultTaskSettings source, BrabetroStyleChanges styleChanges,
                                                      TaskSettings taskSettings)
        {
            // With no change set the task is returned untouched. When styleChanges is not null,
            // taskSettings and source must be non-null, as both are dereferenced below.
            if (styleChanges == null) return taskSettings;

            // Assigning through the property compares foreground colours first, so a template with
            // a different colour switches the smart title colour off.
            if (styleChanges.TaskTitleFontSettings) taskSettings.TitleFontSettings = new OtlFontSettings(source.TitleFontSettings);

            if (styleChanges.TaskDateFontSettings)
            {
                taskSettings.StartDateFontSettings = new OtlFontSettings(source.DateFontSettings);
                taskSettings.EndDateFontSettings = new OtlFontSettings(source.DateFontSettings);
            }
            // Connector objects are replaced before visibility is applied. The visibility lines
            // therefore act on the new instances, and doing them first would let the replacement
            // overwrite the chosen visibility.
            if (styleChanges.TaskVerticalConnectorSettings) taskSettings.VerticalConnectorSettings = new ConnectorSettings(source.VerticalConnectorSettings);
            if (styleChanges.TaskHorizontalConnectorSettings) taskSettings.HorizontalConnectorSettings = new ConnectorSettings(source.HorizontalConnectorSettings);

            if (styleChanges.TaskIsVerticalConnectorVisible) taskSettings.VerticalConnectorSettings.IsVisible = source.IsVerticalConnectorVisible;
            if (styleChanges.TaskIsHorizontalConnectorVisible) taskSettings.HorizontalConnectorSettings.IsVisible = source.IsHorizontalConnectorVisible;
            // The TaskShapeThickness flag copies the raw ShapeHeight value, not an enum.
            if (styleChanges.TaskShapeThickness) taskSettings.ShapeHeight = source.ShapeHeight;
            if (styleChanges.TaskSpacing) taskSettings.TasksSpacing = source.TasksSpacing;

            // Duration font, title width, border and percentage settings are not covered by any
            // flag and keep their task values.
            if (styleChanges.IncludeNonWorkingDaysInDuration) taskSettings.IncludeNonWorkingDaysInDuration = source.IncludeNonWorkingDaysInDuration;
            
            return taskSettings;
        }

        /// <summary>
        /// Parameterless constructor leaves all fields at their initialisers.
        /// </summary>
        public TaskSettings()
        {
        }

        /// <summary>
        /// Clears IsNew on this object and passes MarkOld down to the title, start-date and
        /// end-date fonts. The duration and percentage fonts are not marked here.
        /// </summary>
        public override void MarkOld()
        {
            IsNew = false;

            // These calls dereference the font objects, so none of the three may be null when
            // MarkOld runs.
            TitleFontSettings.MarkOld();
            StartDateFontSettings.MarkOld();
            EndDateFontSettings.MarkOld();
        }
        
        public float? TitleWidth
        {
            get { return _titleWidth; }
            // Null means no explicit title width has been stored.
            set { SetObservableProperty(ref _titleWidth, value, () => TitleWidth); }
        }
        public OtlFontSettings TitleFontSettings
        {
            get { return _titleFontSettings; }
            set
            {
                // The incoming value and the current field are both dereferenced, so assigning
                // null, or setting it while the field is null, throws NullReferenceException.
                if (!value.ForegroundColor.Equals(_titleFontSettings.ForegroundColor))
                {
                    SmartTitleForegroundIsActive = false;
                }
                SetObservableProperty(ref _titleFontSettings, value, () => TitleFontSettings);
            }
        }
        /// <summary>
        /// Start and end date fonts share one smart flag, SmartDateForegroundIsActive, so a colour
        /// change on either one turns it off.
        /// </summary>
        public OtlFontSettings StartDateFontSettings
        {
            get { return _startDateFontSettings; }
            set
            {
                if (!value.ForegroundColor.Equals(_startDateFontSettings.ForegroundColor))
                {
                    SmartDateForegroundIsActive = false;
                }
                SetObservableProperty(ref _startDateFontSettings, value, () => StartDateFontSettings);
            }
        }
        public OtlFontSettings EndDateFontSettings
        {
            get { return _endDateFontSettings; }
            set
            {
                if (!value.ForegroundColor.Equals(_endDateFontSettings.ForegroundColor))
                {
                    SmartDateForegroundIsActive = false;
                }
                SetObservableProperty(ref _endDateFontSettings, value, () => EndDateFontSettings);
            }
        }
        /// <summary>
        /// Virtual so DefaultTaskSettings can swap the backing store. In the template, this
        /// property reads and writes the derived class's own field, not the one declared here.
        /// </summary>
        public virtual OtlFontSettings DurationFontSettings
        {
            get { return _durationFontSettings; }
            set
            {
                if (!value.ForegroundColor.Equals(_durationFontSettings.ForegroundColor))
                {
                    SmartDurationForegroundIsActive = false;
                }
                SetObservableProperty(ref _durationFontSettings, value, () => DurationFontSettings);
            }
        }
        /// <summary>
        /// Spacing between tasks as an int. DefaultTaskSettings maps it to and from the Narrow,
        /// Medium and Wide levels.
        /// </summary>
        public int TasksSpacing
        {
            get { return _tasksSpacing; }
            set { SetObservableProperty(ref _tasksSpacing, value, () => TasksSpacing); }
        }
        public float ShapeHeight
        {
            get { return _shapeHeight; }
            set { SetObservableProperty(ref _shapeHeight, value, () => ShapeHeight); }
        }
        public ConnectorSettings VerticalConnectorSettings
        {
            get { return _verticalConnectorSettings; }
            set { SetObservableProperty(ref _verticalConnectorSettings, value, () => VerticalConnectorSettings); }
        }
        public ConnectorSettings HorizontalConnectorSettings
        {
            get { return _horizontalConnectorSettings; }
            set { SetObservableProperty(ref _horizontalConnectorSettings, value, () => HorizontalConnectorSettings); }
        }
        public ShapeBorderSettings TaskShapeBorderSettings
        {
            get { return _taskShapeBorderSettings; }
            set { SetObservableProperty(ref _taskShapeBorderSettings, value, () => TaskShapeBorderSettings); }
        }

        public Color SmartTitleForeground
        {
            get { return _smartTitleForeground; }
            set { SetObservableProperty(ref _smartTitleForeground, value, () => SmartTitleForeground); }
        }
        /// <summary>
        /// When false, the normal title font foreground applies; the title font setter forces it
        /// false on a colour change.
        /// </summary>
        public bool SmartTitleForegroundIsActive {
            get { return _smartTitleForegroundIsActive;  }
            set { SetObservableProperty(ref _smartTitleForegroundIsActive, value, () => SmartTitleForegroundIsActive); }
        }
        public Color SmartDurationForeground
        {
            get { return _smartDurationForeground; }
            set { SetObservableProperty(ref _smartDurationForeground, value, () => SmartDurationForeground); }
        }
        public bool SmartDurationForegroundIsActive
        {
            get { return _smartDurationForegroundIsActive; }
            set { SetObservableProperty(ref _smartDurationForegroundIsActive, value, () => SmartDurationForegroundIsActive); }
        }
        public Color SmartDateForeground
        {
            get { return _smartDateForeground; }
            set { SetObservableProperty(ref _smartDateForeground, value, () => SmartDateForeground); }
        }
        public bool SmartDateForegroundIsActive
        {
            get { return _smartDateForegroundIsActive; }
            set { SetObservableProperty(ref _smartDateForegroundIsActive, value, () => SmartDateForegroundIsActive); }
        }
        public Color SmartPercentageCompletedForeground
        {
            get { return _smartPercentageCompletedForeground; }
            set { SetObservableProperty(ref _smartPercentageCompletedForeground, value, () => SmartPercentageCompletedForeground); }
        }
        public bool SmartPercentageCompletedIsActive
        {
            get { return _smartPercentageCompletedIsActive; }
            set { SetObservableProperty(ref _smartPercentageCompletedIsActive, value, () => SmartPercentageCompletedIsActive); }
        }

        /// <summary>
        /// Whether non-working days count toward a task's duration; it defaults to true.
        /// </summary>
        public bool IncludeNonWorkingDaysInDuration
        {
            get { return _includeNonWorkingDaysInDuration; }
            set { SetObservableProperty(ref _includeNonWorkingDaysInDuration, value, () => IncludeNonWorkingDaysInDuration); }
        }
        /// <summary>
        /// Defaults to 0 for a parameterless instance. Otherwise it is copied from the template in
        /// the constructor.
        /// </summary>
        public int WorkingDays
        {
            get { return _workingDays; }
            set { SetObservableProperty(ref _workingDays, value, () => WorkingDays); }
        }

        public OtlFontSettings PercentageCompletedFontSettings
        {
            get { return _percentageCompleteFontSettings; }
            set
            {
                // Unlike the other font setters, this clears the backing field directly instead of
                // going through the SmartPercentageCompletedIsActive property.
                if (!value.ForegroundColor.Equals(_percentageCompleteFontSettings.ForegroundColor))
                {
                    _smartPercentageCompletedIsActive = false;
                }
                SetObservableProperty(ref _percentageCompleteFontSettings, value, () => PercentageCompletedFontSettings);
            }
        }
        /// <summary>
        /// Enum position with no side effects; it takes its default enum value unless copied from a
        /// template.
        /// </summary>
        public TaskPercentageCompletedPosition PercentageCompletedPosition
        {
            get { return _percentageCompletedPosition; }
            set
            {
                SetObservableProperty(ref _percentageCompletedPosition, value, () => PercentageCompletedPosition);
            }
        }

        /// <summary>
        /// Reference checks first, then a field-by-field comparison. The font and connector objects
        /// are compared with static object.Equals, which treats two nulls as equal.
        /// </summary>
        public bool Equals(TaskSettings other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            // Border settings, working days, IncludeNonWorkingDaysInDuration and all
            // percentage-complete fields do not take part, so objects differing only there compare
            // equal.
            return Equals(_titleFontSettings, other._titleFontSettings) &&
                   Equals(_startDateFontSettings, other._startDateFontSettings) &&
                   Equals(_endDateFontSettings, other._endDateFontSettings) &&
                   Equals(_durationFontSettings, other._durationFontSettings) &&
                   Equals(_verticalConnectorSettings, other._verticalConnectorSettings) &&
                   Equals(_horizontalConnectorSettings, other._horizontalConnectorSettings) &&
                   _titleWidth.Equals(other._titleWidth) &&
                   _smartTitleForeground.Equals(other._smartTitleForeground) &&
                   _smartTitleForegroundIsActive.Equals(other._smartTitleForegroundIsActive) &&
                   _smartDurationForeground.Equals(other._smartDurationForeground) &&
                   _smartDurationForegroundIsActive.Equals(other._smartDurationForegroundIsActive) &&
                   _smartDateForeground.Equals(other._smartDateForeground) &&
                   _smartDateForegroundIsActive.Equals(other._smartDateForegroundIsActive) &&
                   _tasksSpacing.Equals(other._tasksSpacing) && _shapeHeight.Equals(other._shapeHeight);
        }
    }

    /// <summary>
    /// Template settings for a style. They add date format, duration layout, connector visibility,
    /// interval positions and timeband placement, and feed the TaskSettings constructor and
    /// SetNewTaskSettings.
    /// </summary>
    [Serializable]
    public class DefaultTaskSettings : TaskSettings
    {
        /// <summary>
        /// The template stores one date font for both start and end dates, which the TaskSettings
        /// constructor copies into each.
        /// </summary>
        private BrabetroDateFormat _taskDateFormat = new BrabetroDateFormat();
        private OtlFontSettings _dateFontSettings = new OtlFontSettings();
        /// <summary>
        /// Separate backing field used by the DurationFontSettings override below. The base class
        /// field of the same name stays at its initial value for a template unless base code writes
        /// it.
        /// </summary>
        private OtlFontSettings _durationFontSettings = new OtlFontSettings();
        private bool _renderLongTaskTitleAboveTaskShape;
        private TaskDurationFormat _durationFormat;
        private TaskDurationPosition _durationPosition;
        private bool _isHorizontalConnectorVisible;
        private bool _isVerticalConnectorVisible;
        private DataObjects.Model.IntervalTextPosition _intervalTextPosition;
        private DataObjects.Model.IntervalDatePosition _intervalDatePosition;
        private bool _tasksAboveTimeband;

        public OtlFontSettings DateFontSettings
        {
            get { return _dateFontSettings; }
            set { SetObservableProperty(ref _dateFontSettings, value, () => DateFontSettings); }
        }

        /// <summary>
        /// Hidden with new and excluded from data-contract serialization so serializers do not
        /// trigger the throwing accessors. Through a TaskSettings-typed reference, the base
        /// property still works.
        /// </summary>
        [System.Runtime.Serialization.IgnoreDataMember]
        public new OtlFontSettings StartDateFontSettings
        {
            // Any access through a DefaultTaskSettings-typed reference fails at runtime, pointing
            // callers to DateFontSettings.
            get { throw new Exception("Use DateFontSettings member"); }
            set { throw new Exception("Use DateFontSettings member"); }
        }

        [System.Runtime.Serialization.IgnoreDataMember]
        public new OtlFontSettings EndDateFontSettings
        {
            get { throw new Exception("Use DateFontSettings member"); }
            set { throw new Exception("Use DateFontSettings member"); }
        }

        /// <summary>
        /// Overrides without the base setter's colour comparison, so changing this font never
        /// touches SmartDurationForegroundIsActive.
        /// </summary>
        public override OtlFontSettings DurationFontSettings
        {
            get { return _durationFontSettings; }
            set { SetObservableProperty(ref _durationFontSettings, value, () => DurationFontSettings); }
        }
        private bool _isThick;

        /// <summary>
        /// IsThick is the stored flag; IsThin is only its inverse.
        /// </summary>
        public bool IsThick
        {
            get { return _isThick; }
            set { SetObservableProperty(ref _isThick, value, () => IsThick); }
        }

        /// <summary>
        /// Derived from IsThick, and not serialized, so only one flag is persisted; setting IsThin
        /// = true stores IsThick = false.
        /// </summary>
        [System.Runtime.Serialization.IgnoreDataMember]
        public bool IsThin
        {
            get { return !IsThick; }
            set { IsThick = !value; }
        }
        /// <summary>
        /// True for any date position other than None; it has no setter, and HideDate is the way to
        /// turn dates off.
        /// </summary>
        [System.Runtime.Serialization.IgnoreDataMember]
        public bool IsDateVisible
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return IntervalDatePosition != DataObjects.Model.IntervalDatePosition.None; }
        }
        /// <summary>
        /// Writes the plain property, which raises no change notification.
        /// </summary>
        public void HideDate()
        {
            IntervalDatePosition = DataObjects.Model.IntervalDatePosition.None;
        }
        public bool TasksAboveTimeband
        {
            get { return _tasksAboveTimeband; }
            set { SetObservableProperty(ref _tasksAboveTimeband, value, () => TasksAboveTimeband); }
        }

        /// <summary>
        /// Inverse view of TasksAboveTimeband and not serialized; setting it true stores
        /// TasksAboveTimeband = false.
        /// </summary>
        [System.Runtime.Serialization.IgnoreDataMember]
        public bool TasksBelowTimeband
        {
            get { return !TasksAboveTimeband; }
            set { TasksAboveTimeband = !value; }
        }
        
        public BrabetroDateFormat DateFormat
        {
            get { return _taskDateFormat; }
            set { SetObservableProperty(ref _taskDateFormat, value, () => DateFormat); }
        }

        /// <summary>
        /// The setter assigns and then raises a change notification on every set, even when the
        /// value is the same, instead of using SetObservableProperty.
        /// </summary>
        public TaskDurationPosition DurationPosition
        {
            get { return _durationPosition; }
            set
            {
                _durationPosition = value;
                OnPropertyChanged(() => DurationPosition);
            }
        }

        public TaskDurationFormat DurationFormat
        {
            get { return _durationFormat; }
            set { SetObservableProperty(ref _durationFormat, value, () => DurationFormat); }
        }

        public bool RenderLongTaskTitleAboveTaskShape
        {
            get { return _renderLongTaskTitleAboveTaskShape; }
            set
            {
                SetObservableProperty(ref _renderLongTaskTitleAboveTaskShape, value,
                                      () => RenderLongTaskTitleAboveTaskShape);
            }
        }
        public bool IsHorizontalConnectorVisible
        {
            get { return _isHorizontalConnectorVisible; }
            set { SetObservableProperty(ref _isHorizontalConnectorVisible, value, () => IsHorizontalConnectorVisible); }
        }
        public bool IsVerticalConnectorVisible
        {
            get { return _isVerticalConnectorVisible; }
            set { SetObservableProperty(ref _isVerticalConnectorVisible, value, () => IsVerticalConnectorVisible); }
        }
        /// <summary>
        /// The two interval position properties are plain fields with no change notification, so
        /// bound listeners are not told of updates.
        /// </summary>
        public DataObjects.Model.IntervalTextPosition IntervalTextPosition
        {
            get { return _intervalTextPosition; }
            set { _intervalTextPosition = value; }
        }
        public DataObjects.Model.IntervalDatePosition IntervalDatePosition
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return _intervalDatePosition; }
            set { _intervalDatePosition = value; }
        }
        /// <summary>
        /// Maps the enum level to the matching constant on Task and stores it in ShapeHeight. An
        /// undefined enum value throws ArgumentOutOfRangeException.
        /// </summary>
        public void SetTaskShapeThickness(TaskShapeThickness taskShapeHeight)
        {
            switch (taskShapeHeight)
            {
                case TaskShapeThickness.Thin:
                    ShapeHeight = Task.ThinShapeThickness;
                    break;
                case TaskShapeThickness.Regular:
                    ShapeHeight = Task.RegularShapeThickness;
                    break;
                case TaskShapeThickness.Thick:
                    ShapeHeight = Task.ThickShapeThickness;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("taskShapeHeight");
            }
        }
        /// <summary>
        /// Reverse of SetTaskShapeThickness by upper bounds. Any height at or below the thin
        /// constant is Thin; above that, anything up to the regular constant is Regular; everything
        /// else is Thick. This is correct only when the constants rise from thin to thick.
        /// </summary>
        public TaskShapeThickness GetTaskShapeThickness()
        {
            float shapeHeight = ShapeHeight;
            if (shapeHeight <= Task.ThinShapeThickness)
                return TaskShapeThickness.Thin;
            if (shapeHeight <= Task.RegularShapeThickness)
                return TaskShapeThickness.Regular;
            return TaskShapeThickness.Thick;
        }
        /// <summary>
        /// Stores the Task spacing constant for the chosen level in TasksSpacing. Undefined values
        /// throw ArgumentOutOfRangeException; the message text is passed as the parameter name.
        /// </summary>
        public void SetTasksSpacing(TasksSpacing taskSpacing)
        {
            switch (taskSpacing)
            {
                case LanlaRo.TasksSpacing.Narrow:
                    TasksSpacing = Task.NarrowSpacingTask;
                    break;
                case LanlaRo.TasksSpacing.Medium:
                    TasksSpacing = Task.MediumSpacingTask;
                    break;
                case LanlaRo.TasksSpacing.Wide:
                    TasksSpacing = Task.WideSpacingTask;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("Style.DefaultTaskSettings.TasksSpacing invalid value");
            }
        }
        /// <summary>
        /// Buckets the stored spacing by upper bounds, like GetTaskShapeThickness. A value such as
        /// the default 10 maps to whichever level's bound it first falls under.
        /// </summary>
        public TasksSpacing GetTasksSpacing()
        {
            int tasksSpacing = TasksSpacing;
            if (tasksSpacing <= Task.NarrowSpacingTask)
                return LanlaRo.TasksSpacing.Narrow;
            if (tasksSpacing <= Task.MediumSpacingTask)
                return LanlaRo.TasksSpacing.Medium;
            return LanlaRo.TasksSpacing.Wide;
        }
        /// <summary>
        /// Keeps DurationFormat in step with the non-working-days choice. Including them expands
        /// mons and wks to months and weeks. Excluding them turns quarters and years into days, and
        /// months and weeks into mons and wks.
        /// </summary>
        public void ChangeDurationFormatWhenIncludeNonWorkingDaysIsApplied(bool includeNonWorkingDays)
        {
            if (includeNonWorkingDays)
            {
                // The checks run one after another, but a value changed by one never matches a
                // later one. mons becomes months, and months is not tested again in this branch.
                if (DurationFormat == TaskDurationFormat.mons)
                    DurationFormat = TaskDurationFormat.months;
                if (DurationFormat == TaskDurationFormat.wks)
                    DurationFormat = TaskDurationFormat.weeks;
                return;
            }
            // For example, with includeNonWorkingDays false and DurationFormat years, the format
            // becomes days. The months and weeks checks then do not match, so days is kept.
            if (DurationFormat == TaskDurationFormat.quarters || DurationFormat == TaskDurationFormat.years)
                DurationFormat = TaskDurationFormat.days;
            if (DurationFormat == TaskDurationFormat.months)
                DurationFormat = TaskDurationFormat.mons;
            if (DurationFormat == TaskDurationFormat.weeks)
                DurationFormat = TaskDurationFormat.wks;
        }
    }
}
