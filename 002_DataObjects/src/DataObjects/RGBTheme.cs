/*
 * Holds a ten-row palette of integer triples as static tables, one kept as a default and one
 * exposed for use, plus fixed interface colors.
 */
using System.Drawing;
using log4net;

namespace DataObjects
{
    public class RGBTheme
    {
        private static readonly int[,] _iRGBThemeValuesDefault = {
        {255, 255, 255},
        {0, 0, 0},
        {238, 236, 225},
        {31, 73, 125},
        {79, 129, 189},
        {192, 80, 77},
        {155, 187, 89},
        {128, 100, 162},
        {75, 172, 198},
        {247, 150, 70}};

        /// <summary>
        /// A separate array from the default, so changes made through RgbThemeValues leave
        /// RgbThemeValuesDefault unchanged.
        /// </summary>
        private static int[,] _rgbThemeValues = new[,] {
        {255, 255, 255},
        {0, 0, 0},
        {238, 236, 225},
        {31, 73, 125},
        {79, 129, 189},
        {192, 80, 77},
        {155, 187, 89},
        {128, 100, 162},
        {75, 172, 198},
        {247, 150, 70}};

        public static int[,] RgbThemeValues
        {
            get
            {
                // Returns the shared array itself, not a copy, so an element written by any caller
                // is seen by every other caller.
                return _rgbThemeValues;
            }
        }

        public static int[,] RgbThemeValuesDefault
        {
            get
            {
                return _iRGBThemeValuesDefault;
            }
        }

		public static Color _colorBorder = Color.FromArgb(153, 153, 153);
		public static Color _colorSelectedTemplate = Color.FromArgb(245, 186, 157);
		public static Color _colorHoverTemplate = Color.FromArgb(252, 228, 220);
		public static Color _colorTextTabOrange = Color.FromArgb(210, 71, 38);
		public static Color _colorTextTabStandard = Color.FromArgb(51, 51, 51);
    }
}
