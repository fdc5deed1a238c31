namespace MelneRia.TaskPanes {
    using System;
    using System.Globalization;
    using System.Reflection;
    using System.Windows.Data;
    using System.Windows.Markup;
    using LanlaRo;

    /// <summary>
    /// Converts a <see cref="ScaleInterval"/> values to true if it is equal to the specified converter parameter (which must be a <see cref="ScaleInterval"/> value), 
    /// or to false otherwise. Also converts a true or false to the respective <see cref="ScaleInterval"/> value (or a null if the boolean is false).
    /// </summary>
    [Obfuscation(Exclude = true, Feature = "renaming")]
    [ValueConversion(typeof(bool), typeof(string))]
    public class ScaleIntervalToBooleanConverter : MarkupExtension, IValueConverter  {
        public ScaleIntervalToBooleanConverter() {
           
        }

        /// <summary>
        /// Returning itself lets XAML use the converter inline.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
        #region IValueConverter

        /// <summary>
        /// <param name="value">The <see cref="ScaleInterval"/> to convert to bool.</param>
        /// <param name="targetType">The targeted binding type.</param>
        /// <param name="parameter">Contains T he <see cref="ScaleInterval"/> value to compare the <paramref name="value"/> to.</param>
        /// <param name="culture">The culture to use.</param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A missing value or parameter means "not selected" rather than an error.
            if (value == null || parameter == null) {
                return false;
            }

            // Both sides are compared as case-insensitive text, so the parameter can be a plain
            // string written in XAML.
            var scaleIntervalString = value.ToString();
            var otherScaleInterval = parameter.ToString();

            return scaleIntervalString.Equals(otherScaleInterval, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// <param name="value">The boolean value to convert to <see cref="ScaleInterval"/> value.</param>
        /// <param name="targetType">The targeted binding type.</param>
        /// <param name="parameter">Contains the <see cref="ScaleInterval"/> value to convert <paramref name="value"/> to.</param>
        /// <param name="culture">The culture to use.</param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // value must be a bool, and null throws. Unchecking yields null. Checking yields the
            // parameter's string form, not a ScaleInterval.
            var booleanValue = (bool)value;

            if (!booleanValue) {
                return null;
            }

            return parameter.ToString();
        }
        #endregion
    }
}
