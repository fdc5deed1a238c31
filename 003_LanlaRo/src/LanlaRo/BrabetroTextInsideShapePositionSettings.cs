/*
 * Holds the offsets for placing text inside a shape: four optional left and right offsets for text
 * above and below, an optional middle offset, fixed top and bottom offsets, and two flags. Each
 * property setter goes through SetObservableProperty from ObservableObject. The copy constructor
 * and the equality members read or write every one of these values. Two instances compare equal
 * when all nine values match and both are exactly this type.
 */
namespace LanlaRo
{
    using System;

    [Serializable]
    public class BrabetroTextInsideShapePositionSettings : ObservableObject
    {
        #region Private Members
        float? _positionLeftTextAbove;
        float? _positionRightTextAbove;
        float? _positionLeftTextBelow;
        float? _positionRightTextBelow;
        float _positionTop;
        float _positionBottom;
        float? _positionMiddle;
        bool _useCustomSettings;
        bool _singleElementInside;

        #endregion

        #region Constructor

        /// <summary>
        /// Assigns through the properties rather than the fields, so each default goes through
        /// SetObservableProperty. The four side offsets and the middle offset start as null, top
        /// and bottom start at 2, custom settings start off, and a single inside element is
        /// assumed.
        /// </summary>
        public BrabetroTextInsideShapePositionSettings()
        {
            // Set all properties to their default values.
            PositionLeftTextAbove = null;
            PositionRightTextAbove = null;
            PositionLeftTextBelow = null;
            PositionRightTextBelow = null;
            PositionTop = 2f;
            PositionBottom = 2f;
            PositionMiddle = null;
            UseCustomSettings = false;
            SingleElementInside = true;
        }

        /// <summary>
        /// Writes straight to the backing fields, so no SetObservableProperty call is made while
        /// copying. A null source throws NullReferenceException on the first read.
        /// </summary>
        public BrabetroTextInsideShapePositionSettings(BrabetroTextInsideShapePositionSettings source)
        {
            // Copy the source settings.
            _positionLeftTextAbove = source.PositionLeftTextAbove;
            _positionRightTextAbove = source.PositionRightTextAbove;
            _positionLeftTextBelow = source.PositionLeftTextBelow;
            _positionRightTextBelow = source.PositionRightTextBelow;
            _positionTop = source.PositionTop;
            _positionBottom = source.PositionBottom;
            _positionMiddle = source.PositionMiddle;
            _useCustomSettings = source.UseCustomSettings;
            _singleElementInside = source.SingleElementInside;
        }

        #endregion

        #region Public Properties

        public float? PositionLeftTextAbove
        {
            get { return _positionLeftTextAbove; }
            set { SetObservableProperty(ref _positionLeftTextAbove, value, () => PositionLeftTextAbove); }
        }

        public float? PositionRightTextAbove
        {
            get { return _positionRightTextAbove; }
            set { SetObservableProperty(ref _positionRightTextAbove, value, () => PositionRightTextAbove); }
        }

        public float? PositionLeftTextBelow
        {
            get { return _positionLeftTextBelow; }
            set { SetObservableProperty(ref _positionLeftTextBelow, value, () => PositionLeftTextBelow); }
        }

        public float? PositionRightTextBelow
        {
            get { return _positionRightTextBelow; }
            set { SetObservableProperty(ref _positionRightTextBelow, value, () => PositionRightTextBelow); }
        }

        public float PositionTop
        {
            get { return _positionTop; }
            set { SetObservableProperty(ref _positionTop, value, () => PositionTop); }
        }

        public float PositionBottom
        {
            get { return _positionBottom; }
            set { SetObservableProperty(ref _positionBottom, value, () => PositionBottom); }
        }

        public float? PositionMiddle
        {
            get { return _positionMiddle; }
            set { SetObservableProperty(ref _positionMiddle, value, () => PositionMiddle); }
        }

        public bool UseCustomSettings
        {
            get { return _useCustomSettings; }
            set { SetObservableProperty(ref _useCustomSettings, value, () => UseCustomSettings); }
        }

        public bool SingleElementInside
        {
            get { return _singleElementInside; }
            set { SetObservableProperty(ref _singleElementInside, value, () => SingleElementInside); }
        }

        #endregion

        #region Helper Methods

        #region Equality

        /// <summary>
        /// Compares exact runtime types, so an instance of a subclass never equals an instance of
        /// this class, even when every value matches.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != typeof(BrabetroTextInsideShapePositionSettings)) return false;
            return Equals((BrabetroTextInsideShapePositionSettings)obj);
        }

        /// <summary>
        /// Nullable floats are compared with lifted ==, where two nulls count as equal and null
        /// against a value does not. For example, two settings with PositionMiddle null on both
        /// sides match, but null against 0f does not. Non-null floats must match exactly, with no
        /// tolerance.
        /// </summary>
        public bool Equals(BrabetroTextInsideShapePositionSettings other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return other.PositionTop == PositionTop && other.PositionBottom == PositionBottom && other.PositionLeftTextAbove == PositionLeftTextAbove && other.PositionRightTextAbove == PositionRightTextAbove && other.PositionLeftTextBelow == PositionLeftTextBelow && other.PositionRightTextBelow == PositionRightTextBelow && other.PositionMiddle == PositionMiddle && other.UseCustomSettings.Equals(UseCustomSettings) && other.SingleElementInside.Equals(SingleElementInside);
        }

        /// <summary>
        /// Starts from the type's hash and folds in each value by multiplying the running result by
        /// 397 and XOR-ing the next hash. A null nullable float hashes as 0.
        /// </summary>
        public override int GetHashCode()
        {
            var result = GetType().GetHashCode();
            result = (result * 397) ^ PositionTop.GetHashCode();
            result = (result * 397) ^ PositionBottom.GetHashCode();
            result = (result * 397) ^ PositionMiddle.GetHashCode();
            result = (result * 397) ^ PositionLeftTextAbove.GetHashCode();
            result = (result * 397) ^ PositionLeftTextBelow.GetHashCode();
            result = (result * 397) ^ PositionRightTextAbove.GetHashCode();
            result = (result * 397) ^ PositionRightTextBelow.GetHashCode();
            result = (result * 397) ^ UseCustomSettings.GetHashCode();
            return result;
        }

        /// <summary>
        /// Checks for null before calling Equals, so comparing two null references yields true and
        /// a single null yields false without any exception.
        /// </summary>
        public static bool operator ==(BrabetroTextInsideShapePositionSettings first, BrabetroTextInsideShapePositionSettings second)
        {
            if (ReferenceEquals(null, first) && ReferenceEquals(null, second)) return true;
            if (ReferenceEquals(null, first) || ReferenceEquals(null, second)) return false;
            return first.Equals(second);
        }

        public static bool operator !=(BrabetroTextInsideShapePositionSettings first, BrabetroTextInsideShapePositionSettings second)
        {
            return !(first == second);
        }

        #endregion

        #endregion
    }
}
