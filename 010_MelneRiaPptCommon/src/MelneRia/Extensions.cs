/*
 * Extension helpers for PowerPoint shapes. They set a shape's text colour from either a raw colour
 * or a theme colour index, and apply font settings, with an option to map one font name to the
 * theme body font. They also tag a shape with a fixed name/value marker, which IsOtlShape tests so
 * that shapes created by this code can be found and swept later.
 */
namespace MelneRia {
    using Core = Microsoft.Office.Core;
    using PowerPoint = Microsoft.Office.Interop.PowerPoint;
    using LanlaRo;
    using System.Drawing;

    internal static class Extensions {
        /// <summary>
        /// MarkAsOtlShape and IsOtlShape both use this tag name and value, so changing either
        /// constant stops previously marked shapes from being recognised.
        /// </summary>
        const string OtlMarkerShapeName = "OtlMarkerShape";
        const string OtlMarkerShapeValue = "OTL";

        internal static void SetTextColor(this PowerPoint.Shape shape, Color color, Core.MsoThemeColorIndex themeColorIndex) {
            Core.TextFrame2 textFrame2 = shape.TextFrame2;
            Core.TextRange2 textRange = textFrame2.TextRange;
            Core.Font2 font = textRange.Font;

            Core.FillFormat fillFormat = font.Fill;
            // A non-theme colour is written as RGB with red and blue swapped, matching Office's
            // RGB order where red is the lowest byte. Otherwise the theme index is applied, so the
            // text follows the slide's theme. Both fore and back colours get the same value.
            if (themeColorIndex == Core.MsoThemeColorIndex.msoNotThemeColor) {
                fillFormat.ForeColor.RGB = fillFormat.BackColor.RGB = color.GetRgb(withSwapRAndB: true);
            }
            else {
                fillFormat.ForeColor.ObjectThemeColor = fillFormat.BackColor.ObjectThemeColor = themeColorIndex;
            }
        }
        public static void SetShapeFont(this PowerPoint.Shape shape, OtlFontSettings settings, string themeFontName = null) {
            Microsoft.Office.Core.Font2 font = shape.TextFrame2.TextRange.Font;

            // "+mn-lt" is Office's reference to the theme's minor (body) Latin font. A font equal
            // to themeFontName is stored as that reference instead of a fixed name, which also
            // happens when both names are null.
            font.Name = settings.FontName == themeFontName ? "+mn-lt" : settings.FontName;
            font.Size = (float)settings.FontSize;

            font.Bold = settings.IsBold.ToMsoTriState();
            font.Italic = settings.IsItalic.ToMsoTriState();

            font.UnderlineStyle = settings.IsUnderlined.ToUnderlineStyle();
        }

        public static void MarkAsOtlShape(this PowerPoint.Shape shape) {
            shape.Tags.Add(OtlMarkerShapeName, OtlMarkerShapeValue);
        }

        public static bool IsOtlShape(this PowerPoint.Shape shape) {
            return shape.Tags[OtlMarkerShapeName] == OtlMarkerShapeValue;
        }
    }
}
