namespace MelneRia.TaskPanes {
    using System;
    using System.Globalization;
    using System.Reflection;
    using System.Windows.Data;
    using System.Windows.Markup;
    using LanlaRo;

    /// <summary>
    /// Converter is used to check month format combo is eneabled or not based on shown scale.
    /// </summary>
    [Obfuscation(Exclude = true, Feature = "renaming")]
    [ValueConversion(typeof(bool), typeof(ScaleInterval))]
    public class ScaleIntervalToMonthFormatIsEnabledConverter :  MarkupExtension,IValueConverter
    {
        public ScaleIntervalToMonthFormatIsEnabledConverter() {
           
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Returning this lets XAML use the converter inline as a markup extension, with no
            // resource declaration; each such use makes its own instance.
            return this;
        }

        #region IValueConverter

        /// <summary>
        /// <param name="value">The <see cref="ScaleInterval"/> value that should map to true when format month combo is eneabled.</param>
        /// <param name="targetType">The targeted binding type.</param>
        /// <param name="parameter">Unused. Should be setn as null.</param>
        /// <param name="culture">The culture to use.</param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value, such as an unset binding source, yields false, so the month format
            // combo is disabled.
            if (value == null) {
                return false;
            }
            // Only Months enables the combo. A boxed value of any other type throws
            // InvalidCastException on the unboxing cast.
            return (ScaleInterval)(value) == ScaleInterval.Months;
        }
        
        /// <summary>
        /// <param name="value">No conversion back is required </param>
        /// <param name="targetType">No conversion back is required </param>
        /// <param name="parameter">No conversion back is required </param>
        /// <param name="culture">No conversion back is required </param>
        /// <returns>No conversion back is required </returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Always null; the combo's enabled state is never written back to a ScaleInterval.
            return null;
        }
        #endregion
    }
}
