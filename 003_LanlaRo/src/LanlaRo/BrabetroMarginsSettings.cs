/*
 * Holds the space above and below as floats, each kept within 0 to 100 and defaulting to 5. The
 * class provides value equality and goes through ObservableObject's SetObservableProperty for
 * updates.
 */
using System;
using System.Linq.Expressions;


namespace LanlaRo {
    [Serializable]
    public class BrabetroMarginsSettings : ObservableObject, IEquatable<BrabetroMarginsSettings> {
        #region Constants
        public const int MaxMargin = 100;
        public const int MinMargin = 0;
        #endregion
        private float _marginAbove;
        private float _marginBelow;

        public BrabetroMarginsSettings() {
            MarginAbove = (float)5.0;
            MarginBelow = (float)5.0;
        }

        /// <summary>
        /// Copies the backing fields directly instead of going through the setters, so no range
        /// check runs here.
        /// </summary>
        public BrabetroMarginsSettings(BrabetroMarginsSettings source) {
            _marginAbove = source.MarginAbove;
            _marginBelow = source.MarginBelow;
        }

        #region "Properties"

        public float MarginAbove {
            get { return _marginAbove; }
            set {
                // Out-of-range values are dropped silently, so setting 150 or -1 keeps the
                // previous value. NaN fails both comparisons, so it is ignored as well.
                if (value >= MinMargin && value <= MaxMargin) 
                    SetObservableProperty(ref _marginAbove, value, () => MarginAbove);
            }
        }

        public float MarginBelow {
            get { return _marginBelow; }
            set {
                if (value >= MinMargin && value <= MaxMargin)
                    SetObservableProperty(ref _marginBelow, value, () => MarginBelow);
            }
        }

        #endregion

        #region "Methods"

        public bool Equals(BrabetroMarginsSettings other) {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return _marginBelow.Equals(other._marginBelow) && _marginAbove.Equals(other._marginAbove);
        }

        public override bool Equals(object obj) {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((BrabetroMarginsSettings)obj);
        }

        /// <summary>
        /// Combines the two hashes with multiplier 397 over the same fields Equals uses, so equal
        /// instances hash alike.
        /// </summary>
        public override int GetHashCode() {
            return (_marginBelow.GetHashCode()*397) ^ _marginAbove.GetHashCode();
        }

        #endregion
    }
}
