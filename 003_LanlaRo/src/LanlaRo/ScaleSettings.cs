/*
 * Holds the time-scale settings for a timeline: the date format, the interval, whether the scale
 * is automatic, and a custom start and end date. Both dates start at DateTime.MinValue. Both are
 * passed through AsUtcDate on every set, so the stored value is always the normalized one.
 * Equality and hashing use all five backing fields.
 */
namespace LanlaRo
{
    using System;

    [Serializable]
    public class ScaleSettings : ObservableObject, IEquatable<ScaleSettings>
    {
        #region Member Variables

        string _dateFormat;

        ScaleInterval _intervalType;

        /// <summary>
        /// Starts at the minimum DateTime run through AsUtcDate, the same path the setter uses, so
        /// a fresh instance and one whose date was set to MinValue store the same value.
        /// </summary>
        DateTime _customTimeScaleUtcEndDate = DateTime.MinValue.AsUtcDate();

        DateTime _customTimeScaleUtcStartDate = DateTime.MinValue.AsUtcDate();

        bool _useAutomaticTimeScale;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets "DateFormat"
        /// </summary>
        public string DateFormat
        {
            get { return this._dateFormat; }
            set { SetObservableProperty(ref _dateFormat, value, () => DateFormat); }
        }

        /// <summary>
        /// Gets or sets "IntervalType"
        /// </summary>
        public ScaleInterval IntervalType
        {
            get { return this._intervalType; }
            set { SetObservableProperty(ref _intervalType, value, () => IntervalType); }
        }

        /// <summary>
        /// Gets or sets the "UseAutomaticTimeScale" managed state of the object.
        /// </summary>
        public bool UseAutomaticTimeScale
        {
            get { return this._useAutomaticTimeScale; }
            set { SetObservableProperty(ref _useAutomaticTimeScale, value, () => UseAutomaticTimeScale); }
        }

        public DateTime CustomTimeScaleUtcStartDate
        {
            get { return _customTimeScaleUtcStartDate; }
            // Normalizes before storing, so the getter returns the result of AsUtcDate and not the
            // value that was passed in.
            set { SetObservableProperty(ref _customTimeScaleUtcStartDate, value.AsUtcDate(), () => CustomTimeScaleUtcStartDate); }
        }

        public DateTime CustomTimeScaleUtcEndDate
        {
            get { return _customTimeScaleUtcEndDate; }
            set { SetObservableProperty(ref _customTimeScaleUtcEndDate, value.AsUtcDate(), () => CustomTimeScaleUtcEndDate); }
        }

        #endregion Public Properties

        #region Equality

        /// <summary>
        /// Compares the stored dates, which are already normalized, along with an ordinal string
        /// match on the format. The interval is compared as an enum value.
        /// </summary>
        public bool Equals(ScaleSettings other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return _customTimeScaleUtcEndDate.Equals(other._customTimeScaleUtcEndDate) 
                && _customTimeScaleUtcStartDate.Equals(other._customTimeScaleUtcStartDate)
                && string.Equals(_dateFormat, other._dateFormat) 
                && _intervalType == other._intervalType 
                && _useAutomaticTimeScale.Equals(other._useAutomaticTimeScale);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Requires the exact same runtime type, so instances of a subclass never equal a plain
            // ScaleSettings.
            if (obj.GetType() != GetType()) return false;
            return Equals((ScaleSettings) obj);
        }

        public override int GetHashCode()
        {
            // The unchecked block lets the multiply-by-397 steps wrap around on overflow instead
            // of throwing. A null format adds 0.
            unchecked
            {
                int result = _customTimeScaleUtcEndDate.GetHashCode();
                result = (result*397) ^ _customTimeScaleUtcStartDate.GetHashCode();
                result = (result*397) ^ (_dateFormat != null ? _dateFormat.GetHashCode() : 0);
                result = (result*397) ^ (int) _intervalType;
                result = (result*397) ^ _useAutomaticTimeScale.GetHashCode();
                return result;
            }
        }

        /// <summary>
        /// Delegates to the static object.Equals, which returns true for two nulls and false for a
        /// single null. Only then does it call the Equals(object) override.
        /// </summary>
        public static bool operator ==(ScaleSettings left, ScaleSettings right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(ScaleSettings left, ScaleSettings right)
        {
            return !Equals(left, right);
        }

        #endregion

    }

}
