/*
 * Converts between InputCulture and CultureInfo through the TypeConverter mechanism. An
 * InputCulture with a non-null IsoCultureName becomes a CultureInfo built from that name, and a
 * CultureInfo becomes a new InputCulture copying its Name and DisplayName; anything else is passed
 * to the base TypeConverter.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace LanlaRo
{
    public class InputCultureToCultureConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(InputCulture))
            {
                return true;
            }
            return base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var inputCulture = value as InputCulture;
            // A null value, a different type, or an InputCulture whose IsoCultureName is null is
            // handed to the base converter instead of producing a culture.
            if (inputCulture != null && inputCulture.IsoCultureName != null)
            {
                return new CultureInfo(inputCulture.IsoCultureName);
            }
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            var c = value as CultureInfo;
            if (destinationType == typeof(InputCulture) && c != null)
            {
                return new InputCulture
                {
                    IsoCultureName = c.Name,
                    DisplayName = c.DisplayName
                };
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
