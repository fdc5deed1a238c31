/*
 * Models one milestone on a timeline: its date, title placement, colour, shape style and size,
 * visibility, and a per-milestone MilestoneSettings for fonts and connector. Some setters go
 * through SetObservableProperty, while others write the field directly and bypass it. Shape
 * dimensions are derived from Style and QuickShapeSize rather than stored. Several boolean
 * properties are inverted views over one stored field and are marked IgnoreDataMember. Each
 * instance gets a new InternalId at construction, and that id takes part in equality, so two
 * separately created milestones with identical fields are not equal.
 */
using System;
using System.Drawing;
using System.Runtime.Serialization;

namespace LanlaRo
{
    [Serializable]
    public class Milestone : ObservableObject, IEquatable<Milestone>
    {
        #region AUTO-GENERATED PROPERTIES

        private bool _belowTimeband;
        private Color _color;
        private MilestoneSettings _customSettings;
        private float _titleLeft;
        private float? _titleTop;
        private bool _titleTopIsCustom;
        private float? _titleWidth;
        private float _titleHeight;
        private bool _hideDate;
        private MilestoneStyle _style;
        private string _title;
        private System.DateTime _utcDate;
        /// <summary>
        /// Regular is the starting size, so a new milestone takes the middle entry of the
        /// ShapeWidth and ShapeHeight tables.
        /// </summary>
        private MilestoneShapeSize _quickShapeSize = MilestoneShapeSize.Regular;
        private BrabetroDateFormat _dateFormat;
        private float? _shapeTop;
        /// <summary>
        /// New milestones are visible, and IsHidden is the inverse view of this field.
        /// </summary>
        private bool _isVisible = true;
        private string _note;

        #endregion

        #region Constants
        const int DefaultWidthFlag = 15; // FLAG
        const int DefaultHeightFlag = 15;

        const int DefaultWidthNonFlag = 20; // NON-FLAG
        const int DefaultHeightNonFlag = 22;

        // flag widths and heights
        const int SmallFlagWidth = 8;
        /// <summary>
        /// Flag icons are square: each flag height constant equals its width.
        /// </summary>
        const int SmallFlagHeight = SmallFlagWidth;
        const int RegularFlagWidth = 13;
        const int RegularFlagHeight = RegularFlagWidth;
        const int LargeFlagWidth = 18;
        const int LargeFlagHeight = LargeFlagWidth;

        // shape (non-flag) widths and heights
        const int SmallShapeWidth = 12;
        const int SmallShapeHeight = 14;
        const int RegularShapeWidth = 18;
        const int RegularShapeHeight = 20;
        const int LargeShapeWidth = 24;
        const int LargeShapeHeight = 26;
        #endregion

        /// <summary>
        /// Creates an empty MilestoneSettings rather than leaving CustomSettings null, because
        /// MarkOld and Equals dereference it.
        /// </summary>
        public Milestone() : base()
        {
            _customSettings = new MilestoneSettings();
            InternalId = Guid.NewGuid();
        }

        /// <summary>
        /// Marks the custom settings old before the milestone itself, so CustomSettings must be
        /// non-null when this runs.
        /// </summary>
        public override void MarkOld()
        {
            CustomSettings.MarkOld();
            base.MarkOld();
        }

        public BrabetroDateFormat DateFormat
        {
            get { return _dateFormat; }

            set { _dateFormat = value; }
        }

        /// <summary>
        /// Flags use the square flag table, Rectangle and RoundedRectangle use the shape table
        /// minus 1.95, and every other style uses the shape table unchanged. For example, Rectangle
        /// at Regular gives 18 - 1.95 = 16.05, and a flag at Large gives 18. A QuickShapeSize other
        /// than Small, Regular or Large throws ArgumentOutOfRangeException.
        /// </summary>
        [IgnoreDataMember]
        public float ShapeWidth
        {
            get
            {
                switch (Style)
                {
                    case MilestoneStyle.Flag:
                        switch (QuickShapeSize)
                        {
                            case MilestoneShapeSize.Small:
                                return SmallFlagWidth;
                            case MilestoneShapeSize.Regular:
                                return RegularFlagWidth;
                            case MilestoneShapeSize.Large:
                                return LargeFlagWidth;
                            default:
                                throw new ArgumentOutOfRangeException();
                        }
                    case MilestoneStyle.Rectangle:
                    case MilestoneStyle.RoundedRectangle:
                        switch (QuickShapeSize)
                        {
                            case MilestoneShapeSize.Small:
                                return SmallShapeWidth - 1.95f;
                            case MilestoneShapeSize.Regular:
                                return RegularShapeWidth - 1.95f;
                            case MilestoneShapeSize.Large:
                                return LargeShapeWidth - 1.95f;
                            default:
                                throw new ArgumentOutOfRangeException();
                        }
                    default:
                        switch (QuickShapeSize)
                        {
                            case MilestoneShapeSize.Small:
                                return SmallShapeWidth;
                            case MilestoneShapeSize.Regular:
                                return RegularShapeWidth;
                            case MilestoneShapeSize.Large:
                                return LargeShapeWidth;
                            default:
                                throw new ArgumentOutOfRangeException();
                        }
                }
            }
        }

        /// <summary>
        /// Mirrors ShapeWidth for heights, with rectangle styles subtracting 3.75. Rectangle at
        /// Regular gives 20 - 3.75 = 16.25, a Small flag gives 8, and any other style at Small
        /// gives 14.
        /// </summary>
        [IgnoreDataMember]
        public float ShapeHeight
        {
            get
            {
                switch (Style)
                {
                    case MilestoneStyle.Flag:
                        switch (QuickShapeSize)
                        {
                            case MilestoneShapeSize.Small:
                                return SmallFlagHeight;
                            case MilestoneShapeSize.Regular:
                                return RegularFlagHeight;
                            case MilestoneShapeSize.Large:
                                return LargeFlagHeight;
                            default:
                                throw new ArgumentOutOfRangeException();
                        }
                    case MilestoneStyle.Rectangle:
                    case MilestoneStyle.RoundedRectangle:
                        switch (QuickShapeSize)
                        {
                            case MilestoneShapeSize.Small:
                                return SmallShapeHeight - 3.75f;
                            case MilestoneShapeSize.Regular:
                                return RegularShapeHeight - 3.75f;
                            case MilestoneShapeSize.Large:
                                return LargeShapeHeight - 3.75f;
                            default:
                                throw new ArgumentOutOfRangeException();
                        }
                    default:
                        switch (QuickShapeSize)
                        {
                            case MilestoneShapeSize.Small:
                                return SmallShapeHeight;
                            case MilestoneShapeSize.Regular:
                                return RegularShapeHeight;
                            case MilestoneShapeSize.Large:
                                return LargeShapeHeight;
                            default:
                                throw new ArgumentOutOfRangeException();
                        }
                }
            }
        }

        /// <summary>
        /// Assigned in the constructor and compared in Equals, and the public setter means it can
        /// be replaced after construction.
        /// </summary>
        public Guid InternalId { get; set; }

        #region AUTO-GENERATED PROPERTIES

        public float TitleLeft
        {
            get { return _titleLeft; }
            set { SetObservableProperty(ref _titleLeft, value, () => TitleLeft); }
        }

        /// <summary>
        /// Null is a valid value for TitleTop and TitleWidth. Equals and GetHashCode treat them as
        /// nullables, so null matches only null.
        /// </summary>
        public float? TitleTop
        {
            get { return _titleTop; }
            set { _titleTop = value; }
        }

        public float TitleHeight
        {
            get { return _titleHeight; }
            set { _titleHeight = value; }
        }

        public bool TitleTopIsCustom
        {
            get { return _titleTopIsCustom; }
            set { _titleTopIsCustom = value; }
        }

        public float? TitleWidth
        {
            get { return _titleWidth; }
            set { _titleWidth = value; }
        }

        public System.Drawing.Color Color
        {
            get { return _color; }
            set { SetObservableProperty(ref _color, value, () => Color); }
        }

        public System.DateTime UtcDate
        {
            get { return _utcDate; }
            // The incoming value is passed through AsUtcDate before it is stored, so the stored
            // date is whatever that extension returns, not necessarily the raw argument.
            set { SetObservableProperty(ref _utcDate, value.AsUtcDate(), () => UtcDate); }
        }

        public string Note
        {
            get { return _note; }
            set { SetObservableProperty(ref _note, value, () => Note); }
        }

        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }

        public MilestoneStyle Style
        {
            get { return _style; }
            set { SetObservableProperty(ref _style, value, () => Style); }
        }

        /// <summary>
        /// AboveTimeband, ShowDate and IsHidden store nothing of their own: each reads and writes
        /// the negation of BelowTimeband, HideDate or IsVisible. IgnoreDataMember keeps them out of
        /// data-contract serialization, so only the stored field is written.
        /// </summary>
        [IgnoreDataMember]
        public bool AboveTimeband
        {
            get { return !BelowTimeband; }
            set { BelowTimeband = !value; }
        }

        public bool BelowTimeband
        {
            get { return _belowTimeband; }
            set { _belowTimeband = value; }
        }

        public MilestoneSettings CustomSettings
        {
            get { return _customSettings; }
            set { SetObservableProperty(ref _customSettings, value, () => CustomSettings); }
        }

        public bool HideDate
        {
            get { return _hideDate; }
            set { SetObservableProperty(ref _hideDate, value, () => HideDate); }
        }

        [IgnoreDataMember]
        public bool ShowDate
        {
            get { return !HideDate; }
            set { HideDate = !value; }
        }


        /// <summary>
        /// Derived from Style alone, and it matches the Flag branch taken by ShapeWidth and
        /// ShapeHeight.
        /// </summary>
        [IgnoreDataMember]
        public bool IsFlag
        {
            get { return Style == MilestoneStyle.Flag; }
        }

        public float? ShapeTop
        {
            get { return _shapeTop; }
            set { _shapeTop = value; }
        }

        public MilestoneShapeSize QuickShapeSize
        {
            get { return _quickShapeSize; }
            set { _quickShapeSize = value; }
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            set { _isVisible = value; }
        }

        [IgnoreDataMember]
        public bool IsHidden
        {
            get { return !IsVisible; }
            set { IsVisible = !value; }
        }


        #endregion
        #region IEquatable
        /// <summary>
        /// Compares timeband side, colour, custom settings, title left, top and width, date
        /// visibility, style, title, date, shape size, date format and InternalId. TitleHeight,
        /// TitleTopIsCustom, ShapeTop, IsVisible and Note do not affect the result. _customSettings
        /// is dereferenced, so it has to be non-null.
        /// </summary>
        public bool Equals(Milestone other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return _belowTimeband.Equals(other._belowTimeband) && _color.Equals(other._color)
                   && _customSettings.Equals(other._customSettings) && _titleLeft.Equals(other._titleLeft)
                   && _titleTop.Equals(other._titleTop) && _titleWidth.Equals(other._titleWidth)
                   && _hideDate.Equals(other._hideDate) && _style == other._style
                   && string.Equals(_title, other._title) && _utcDate.Equals(other._utcDate)
                   && _quickShapeSize.Equals(other._quickShapeSize) && Equals(_dateFormat, other._dateFormat)
                   && InternalId.Equals(other.InternalId);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The types must match exactly, so through this overload a Milestone is never equal to
            // an instance of a subclass.
            if (obj.GetType() != GetType()) return false;
            return Equals((Milestone)obj);
        }

        /// <summary>
        /// Hashes the same fields Equals compares, folding each in with multiply by 397 and XOR
        /// inside unchecked so overflow wraps. Null references contribute 0, and the style enum
        /// contributes its integer value.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                int hashCode = _belowTimeband.GetHashCode();
                hashCode = (hashCode * 397) ^ _color.GetHashCode();
                hashCode = (hashCode * 397) ^ (_customSettings != null ? _customSettings.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ _titleLeft.GetHashCode();
                hashCode = (hashCode * 397) ^ _titleTop.GetHashCode();
                hashCode = (hashCode * 397) ^ _titleWidth.GetHashCode();
                hashCode = (hashCode*397) ^ _hideDate.GetHashCode();
                hashCode = (hashCode * 397) ^ (int)_style;
                hashCode = (hashCode * 397) ^ (_title != null ? _title.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ _utcDate.GetHashCode();
                hashCode = (hashCode * 397) ^ _quickShapeSize.GetHashCode();
                hashCode = (hashCode * 397) ^ (_dateFormat != null ? _dateFormat.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ InternalId.GetHashCode();
                return hashCode;
            }
        }

        /// <summary>
        /// Both operators use object.Equals(left, right), which handles nulls before calling the
        /// overridden Equals, so two null milestones compare equal and a null never equals a
        /// non-null one.
        /// </summary>
        public static bool operator ==(Milestone left, Milestone right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(Milestone left, Milestone right)
        {
            return !Equals(left, right);
        }


        #endregion
    }
}
