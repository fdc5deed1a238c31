/*
 * A WPF button that shows a System.Drawing.Color as its background and edits it through the
 * WinForms colour dialog. The property-changed callback repaints the background on every change of
 * SelectedColor, including changes that a two-way binding pushes in.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Otl.Views.CustomControls
{
    /// <summary>A button filled with SelectedColor (two-way by default); clicking it opens the colour dialog.</summary>
    public class ColorPicker : Button
    {
        public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register(
            "SelectedColor", typeof(System.Drawing.Color), typeof(ColorPicker),
            new FrameworkPropertyMetadata(System.Drawing.Color.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((ColorPicker)d).ShowSelectedColor()));

        public ColorPicker()
        {
            MinWidth = 40;
            MinHeight = 20;
            // The change callback does not fire for the default value, so the first background is
            // painted here.
            ShowSelectedColor();
        }

        public System.Drawing.Color SelectedColor
        {
            get { return (System.Drawing.Color)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }

        protected override void OnClick()
        {
            base.OnClick();

            using (var dialog = new System.Windows.Forms.ColorDialog { Color = SelectedColor, FullOpen = true })
            {
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // Cancelling leaves the colour unchanged; accepting sets it, which repaints
                    // the button and updates any bound source.
                    SelectedColor = dialog.Color;
                }
            }
        }

        private void ShowSelectedColor()
        {
            var color = SelectedColor;
            // Copies each channel, alpha included, from the System.Drawing colour into a WPF
            // colour.
            Background = new SolidColorBrush(Color.FromArgb(color.A, color.R, color.G, color.B));
        }
    }
}
