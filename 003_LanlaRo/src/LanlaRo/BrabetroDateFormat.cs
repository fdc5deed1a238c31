/*
 * Holds a date format as a format string, a separator character and a US/international flag, and
 * compares instances by all three values. FormatString and Separator setters go through
 * SetObservableProperty, while the flag is a plain auto-property.
 * SwitchBetweenEuropeanAndUsFormatsSafe and SetSeparatorSafe change one setting, then call
 * EnsureFormatStringIsValid, which keeps the format string only if OtlDateFormatManager lists it
 * for the current separator and flag. Those methods and Copy write the fields directly, bypassing
 * SetObservableProperty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using MelneRia;

namespace LanlaRo
{
    [Serializable]
    public class BrabetroDateFormat : ObservableObject, IEquatable<BrabetroDateFormat>
    {
        private string _formatString;
        private char _separator;


        #region "Equals"
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Exact type match, so a derived-class instance never equals a base instance even with
            // the same values.
            if (obj.GetType() != GetType()) return false;
            return Equals((BrabetroDateFormat) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Hashes the same three values Equals compares, so equal objects hash equally;
                // unchecked lets the multiply by 397 wrap instead of throwing.
                int hashCode = UseInternationalDateFormat.GetHashCode();
                hashCode = (hashCode*397) ^ _separator.GetHashCode();
                hashCode = (hashCode*397) ^ (_formatString != null ? _formatString.GetHashCode() : 0);
                return hashCode;
            }
        }

        #endregion "Equals"


        #region "Properties"

        public string FormatString
        {
            get { return _formatString; }
            set { SetObservableProperty(ref _formatString, value, () => FormatString); }
        }

        public char Separator
        {
            get { return _separator; }
            set { SetObservableProperty(ref _separator, value, () => Separator); }
        }

        public bool UseInternationalDateFormat { get; set; }

        /// <summary>
        /// Negation of UseInternationalDateFormat
        /// </summary>
        [IgnoreDataMember]
        public bool UseUsDateFormat
        {
            get { return !UseInternationalDateFormat; }
            set { UseInternationalDateFormat = !value; }
        }

        #endregion "Properties"


        #region "Methods"

        public bool Equals(BrabetroDateFormat other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return UseInternationalDateFormat.Equals(other.UseInternationalDateFormat) &&
                   _separator == other._separator && string.Equals(_formatString, other._formatString);
        }

        public void Copy(BrabetroDateFormat source)
        {
            _formatString = source.FormatString;
            _separator = source.Separator;
            // Negating on both sides leaves UseInternationalDateFormat equal to the source's; a
            // null source throws NullReferenceException at the first read.
            UseUsDateFormat = source.UseUsDateFormat;
        }

        public void SwitchBetweenEuropeanAndUsFormatsSafe()
        {
            UseInternationalDateFormat = !UseInternationalDateFormat;
            EnsureFormatStringIsValid();
        }

        private void EnsureFormatStringIsValid()
        {
            List<string> supportedFormats = OtlDateFormatManager.GetSupportedDateFormatList(_separator, UseInternationalDateFormat);
            if (supportedFormats.Any(i => i == _formatString)) return;

            // When the current string is absent from the list for the new separator or flag, the
            // list's first entry replaces it; an empty list leaves it null.
            _formatString = supportedFormats.FirstOrDefault();
        }

        public void SetSeparatorSafe(char newValue)
        {
            _separator = newValue;
            EnsureFormatStringIsValid();
        }

        #endregion "Methods"
    }
}
