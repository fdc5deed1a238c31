/*
 * Holds four padding sides as floats and a UseCustomSettings flag, with each side defaulting to 2
 * and the flag off. The setters go straight to SetObservableProperty without any range check,
 * unlike the margins class, so negative or very large values are stored as given. Equality and
 * hashing cover all five values.
 */
using System;
using System.Linq.Expressions;


namespace LanlaRo {
    [Serializable]
    public class BrabetroPaddingSettings : ObservableObject, IEquatable<BrabetroPaddingSettings> {
        public BrabetroPaddingSettings() {
            PaddingLeft = (float)2.0;
            PaddingRight = (float)2.0;
            PaddingTop = (float)2.0;
            PaddingBottom = (float)2.0;
            UseCustomSettings = false;
        }

        /// <summary>
        /// Reads every value from source and writes the fields directly, bypassing the setters, so
        /// a null source throws NullReferenceException.
        /// </summary>
        public BrabetroPaddingSettings(BrabetroPaddingSettings source) {
            _paddingLeft = source.PaddingLeft;
            _paddingRight = source.PaddingRight;
            _paddingTop = source.PaddingTop;
            _paddingBottom = source.PaddingBottom;
            _useCustomSettings = source.UseCustomSettings;
        }
        private float _paddingLeft;
        private float _paddingRight;
        private float _paddingTop;
        private float _paddingBottom;
        private bool _useCustomSettings;

        #region "Properties"

        public float PaddingLeft {
            get { return _paddingLeft; }
            set { SetObservableProperty(ref _paddingLeft, value, () => PaddingLeft); }
        }

        public float PaddingRight {
            get { return _paddingRight; }
            set { SetObservableProperty(ref _paddingRight, value, () => PaddingRight); }
        }

        public float PaddingTop {
            get { return _paddingTop; }
            set { SetObservableProperty(ref _paddingTop, value, () => PaddingTop); }
        }

        public float PaddingBottom {
            get { return _paddingBottom; }
            set { SetObservableProperty(ref _paddingBottom, value, () => PaddingBottom); }
        }

        public bool UseCustomSettings {
            get { return _useCustomSettings; }
            set { SetObservableProperty(ref _useCustomSettings, value, () => UseCustomSettings); }
        }

        #endregion

        #region "Methods"
        public bool Equals(BrabetroPaddingSettings other) {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            // The flag is part of equality, so two instances with identical padding but a
            // different UseCustomSettings are not equal.
            return _paddingLeft.Equals(other._paddingLeft) && _paddingRight.Equals(other._paddingRight) && _paddingTop.Equals(other._paddingTop) && _paddingBottom.Equals(other._paddingBottom) && _useCustomSettings.Equals(other._useCustomSettings);
        }

        public override bool Equals(object obj) {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The exact-type check keeps a subclass instance from comparing equal to a base
            // instance even when every field matches.
            if (obj.GetType() != GetType()) return false;
            return Equals((BrabetroPaddingSettings)obj);
        }

        public override int GetHashCode() {
            // Each step multiplies the running hash by 397 and XORs in the next field's hash.
            // unchecked lets the multiplication wrap instead of throwing in a checked build.
            unchecked {
                int hashCode = _paddingLeft.GetHashCode();
                hashCode = (hashCode * 397) ^ _paddingRight.GetHashCode();
                hashCode = (hashCode * 397) ^ _paddingTop.GetHashCode();
                hashCode = (hashCode * 397) ^ _paddingBottom.GetHashCode();
                hashCode = (hashCode * 397) ^ _useCustomSettings.GetHashCode();
                return hashCode;
            }
        }
        #endregion
    }
}
