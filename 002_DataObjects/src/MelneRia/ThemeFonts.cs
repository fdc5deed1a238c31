/*
 * Holds heading and body font names read from a theme; both start null.
 */
using Microsoft.Office.Interop.PowerPoint;
using Microsoft.Office.Core;

namespace MelneRia
{
    public class ThemeFonts
    {
        public string HeadingFont { get; set; } = null;
        public string BodyFont { get; set; } = null;
    }
}
