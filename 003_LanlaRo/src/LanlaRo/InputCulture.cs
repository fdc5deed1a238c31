/*
 * Represents a selectable input culture, compared only by IsoCultureName. A static list of all
 * named .NET cultures, sorted by display name, is built through the converter registered on the
 * type. DefaultCulture picks the parent of the current UI culture when that list contains it, and
 * otherwise falls back to English.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace LanlaRo
{
    [TypeConverter(typeof(InputCultureToCultureConverter))]
    public class InputCulture
    {
        public string IsoCultureName { get; set; }
        public string DisplayName { get; set; }
        public string ParentIsoCultureName { get; set; }



        /// <summary>
        /// Uses ordinal, case-sensitive name comparison; DisplayName and ParentIsoCultureName are
        /// ignored, and two null names count as equal.
        /// </summary>
        protected bool Equals(InputCulture other)
        {
            return string.Equals(IsoCultureName, other.IsoCultureName);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((InputCulture)obj);
        }

        public override int GetHashCode()
        {
            return IsoCultureName == null ? 0 : IsoCultureName.GetHashCode();
        }

        public static readonly List<InputCulture> SupportedCultures;
        static InputCulture()
        {
            // Skips cultures with an empty Name, such as the invariant culture.
            SupportedCultures = CultureInfo.GetCultures(CultureTypes.AllCultures)
                .Where(c => !string.IsNullOrEmpty(c.Name))
                .OrderBy(c => c.DisplayName)
                .Select(c => (InputCulture)TypeDescriptor.GetConverter(typeof(InputCulture)).ConvertTo(c, typeof(InputCulture)))
                .ToList();
        }

        private static readonly InputCulture DefaultSupportedCulture = new InputCulture { DisplayName = "English", IsoCultureName = "en" };
        private static InputCulture _inputCulture;

        /// <summary>
        /// Resolved once and cached, so later changes to CurrentUICulture are not picked up. For
        /// example, a UI culture of en-US converts its parent en, and a result not found in
        /// SupportedCultures is replaced by the English entry.
        /// </summary>
        public static InputCulture DefaultCulture
        {
            get
            {
                if (_inputCulture == null)
                {
                    _inputCulture = (InputCulture) TypeDescriptor.GetConverter(
                                                       typeof(InputCulture)).ConvertTo(
                                                           CultureInfo.CurrentUICulture.Parent,
                                                           typeof (InputCulture));
                    if (!SupportedCultures.Contains(_inputCulture))
                    {
                        _inputCulture = DefaultSupportedCulture;
                    }
                }
                return _inputCulture;
            }
        }
    }
}
