namespace MelneRia.TaskPanes {
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using System.Windows.Data;
    using System.Windows.Markup;
    using LanlaRo;

    /// <summary>
    /// Represents the data held by items of milestone shape combobox
    /// </summary>
    [Obfuscation(Exclude = true, Feature = "renaming")]
    public class MilestoneShapeComboBoxItemData  {
         
        /// <summary>
        /// This is the fixed list shared by every shape combo box. Convert picks the first item
        /// with a matching Shape, so each shape should appear only once. Image values are pack URIs
        /// into this assembly's resources.
        /// </summary>
        public static readonly List<MilestoneShapeComboBoxItemData> ItemsSource = new List<MilestoneShapeComboBoxItemData>
                                                                                        {
                                                                                             new MilestoneShapeComboBoxItemData{Shape = MilestoneStyle.Triangle, Image = "/MelneRia;component/Resources/MilestoneShapeImages/Triangle.ico"}, 
                                                                                             new MilestoneShapeComboBoxItemData{Shape = MilestoneStyle.Diamond, Image = "/MelneRia;component/Resources/MilestoneShapeImages/Diamond.ico"}, 
                                                                                             new MilestoneShapeComboBoxItemData{Shape = MilestoneStyle.Flag, Image = "/MelneRia;component/Resources/MilestoneShapeImages/Flag.ico"}
                                                                                        };
        /// <summary>
        /// Gets the milestone shape that is represented by item
        /// </summary>
        public MilestoneStyle Shape {
            get;
            set;
        }

        /// <summary>
        /// Gets the image that represents <see cref="Shape"/> value
        /// </summary>
        public string Image {
            get;
            set;
        }
    }

    /// <summary>
    /// Converts milestone shape value to combobox item that should be selected
    /// </summary>
    [ValueConversion(typeof(MilestoneStyle), typeof(MilestoneShapeComboBoxItemData))]
    [Obfuscation(Exclude = true, Feature = "renaming")]
    public class MilestoneShapeToMilestoneShapeComboBoxItemDataConvertor : MarkupExtension, IValueConverter {
        public MilestoneShapeToMilestoneShapeComboBoxItemDataConvertor() {
        }

        /// <summary>
        /// Returning itself lets XAML use the converter inline as a markup extension, with no
        /// resource entry.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider) {
            return this;
        }

        #region IValueConverter

        /// <summary>
        /// Converts the <paramref name="value"/> holding <see cref="MilestoneStyle"/> value 
        /// to a <see cref="MilestoneShapeComboBoxItemData"/> instance.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            // value must be a boxed MilestoneStyle, and null throws on unboxing. A shape with no
            // item in ItemsSource yields null, which leaves the combo box with nothing selected.
            var shape = (MilestoneStyle)value;
            return MilestoneShapeComboBoxItemData.ItemsSource.FirstOrDefault(i => i.Shape == shape);
        }
       
      
        /// <summary>
        /// Converts a <see cref="MilestoneShapeComboBoxItemData"/> value back to a <see cref="MilestoneStyle"/> value
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Expects the selected item object, and a null selection throws here.
            var selectedItemData = (MilestoneShapeComboBoxItemData)value;
            return selectedItemData.Shape;
        }
        #endregion
    }
}
