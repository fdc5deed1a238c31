/*
 * Reads colors and fonts from a PowerPoint slide's theme and matches RGB values against the theme
 * palette. Each color method adds a zero-size textbox to the slide, sets its fill to one theme or
 * scheme color after another, and reads back the RGB value that PowerPoint resolves for it. It
 * then deletes the textbox. Office packs RGB with red in the lowest byte, so each read is unpacked
 * byte by byte into separate red, green and blue values. Both palette getters store their result
 * in one shared static array and return that array, so it holds whichever palette was read last.
 */
using log4net;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using System;
using System.Drawing;
using System.Reflection;

namespace MelneRia
{
    public class PptThemeUtils
    {
        public static ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Starting palette of ten rows of red, green and blue values; either palette getter
        /// replaces it with a table read from a slide, of 11 or 8 rows.
        /// </summary>
        private static int[,] _rgbThemeValues = new int[,]
            { { 255, 255, 255 },
            { 0, 0, 0 },
            { 238, 236, 225},
            { 31, 73, 125 },
            { 79, 129, 189},
            { 192, 80, 77},
            { 155, 187, 89},
            { 128, 100, 162},
            { 75, 172, 198},
            { 247, 150, 70}};

        /// <summary>
        /// Returns an 11-by-3 table whose rows are, in order, Background1, Text1, Background2,
        /// Text2, Accent1 to Accent6, and Light2, each as red, green, blue.
        /// </summary>
        public static int[,] GetThemeColorsForColorPickerControl(Slide slide)
        {
            // With no slide there is nowhere to place the probe textbox, so the result is null and
            // the shared array is left as it was.
            if (slide == null)
            {
                return null;
            }

            // The textbox is never seen: it has zero size at the slide origin and only serves to
            // resolve theme colors through its fill.
            Shape shape = slide.Shapes.AddTextbox(Microsoft.Office.Core.MsoTextOrientation.msoTextOrientationHorizontal, 0, 0,
                0, 0);

            shape.Fill.ForeColor.ObjectThemeColor = Microsoft.Office.Core.MsoThemeColorIndex.msoThemeColorBackground1;

            int[] Background1 = new int[3];

            Background1 = GetRGB(shape, MsoThemeColorIndex.msoThemeColorBackground1);

            int[] Text1 = new int[3];

            Text1 = GetRGB(shape, MsoThemeColorIndex.msoThemeColorText1);

            int[] Background2 = new int[3];

            Background2 = GetRGB(shape, MsoThemeColorIndex.msoThemeColorBackground2);

            int[] Text2 = new int[3];

            Text2 = GetRGB(shape, MsoThemeColorIndex.msoThemeColorText2);

            int[] Accent1 = new int[3];

            Accent1 = GetRGB(shape, MsoThemeColorIndex.msoThemeColorAccent1);

            int[] Accent2 = new int[3];

            Accent2 = GetRGB(shape, MsoThemeColorIndex.msoThemeColorAccent2);

            int[] Accent3 = new int[3];

            Accent3 = GetRGB(shape, MsoThemeColorIndex.msoThemeColorAccent3);

            int[] Accent4 = new int[3];

            Accent4 = GetRGB(shape, MsoThemeColorIndex.msoThemeColorAccent4);

            int[] Accent5 = new int[3];

            Accent5 = GetRGB(shape, MsoThemeColorIndex.msoThemeColorAccent5);

            int[] Accent6 = new int[3];

            Accent6 = GetRGB(shape, MsoThemeColorIndex.msoThemeColorAccent6);

            int[] MsoThemeColorIndexLight2= new int[3];

            MsoThemeColorIndexLight2 = GetRGB(shape, MsoThemeColorIndex.msoThemeColorLight2);

            // Removing the probe leaves the slide with the same shapes it had before the call.
            shape.Delete();

            int[,] themeColors = new int[11, 3];


            themeColors[0, 0] = Background1[0];
            themeColors[0, 1] = Background1[1];
            themeColors[0, 2] = Background1[2];

            themeColors[1, 0] = Text1[0];
            themeColors[1, 1] = Text1[1];
            themeColors[1, 2] = Text1[2];

            themeColors[2, 0] = Background2[0];
            themeColors[2, 1] = Background2[1];
            themeColors[2, 2] = Background2[2];

            themeColors[3, 0] = Text2[0];
            themeColors[3, 1] = Text2[1];
            themeColors[3, 2] = Text2[2];

            themeColors[4, 0] = Accent1[0];
            themeColors[4, 1] = Accent1[1];
            themeColors[4, 2] = Accent1[2];

            themeColors[5, 0] = Accent2[0];
            themeColors[5, 1] = Accent2[1];
            themeColors[5, 2] = Accent2[2];

            themeColors[6, 0] = Accent3[0];
            themeColors[6, 1] = Accent3[1];
            themeColors[6, 2] = Accent3[2];

            themeColors[7, 0] = Accent4[0];
            themeColors[7, 1] = Accent4[1];
            themeColors[7, 2] = Accent4[2];

            themeColors[8, 0] = Accent5[0];
            themeColors[8, 1] = Accent5[1];
            themeColors[8, 2] = Accent5[2];

            themeColors[9, 0] = Accent6[0];
            themeColors[9, 1] = Accent6[1];
            themeColors[9, 2] = Accent6[2];

            themeColors[10, 0] = MsoThemeColorIndexLight2[0];
            themeColors[10, 1] = MsoThemeColorIndexLight2[1];
            themeColors[10, 2] = MsoThemeColorIndexLight2[2];

            // The caller gets this same array object, not a copy, so a later call to either getter
            // replaces what the static field points to.
            _rgbThemeValues = themeColors;
            return _rgbThemeValues;
        }

        /// <summary>
        /// Sets the probe's fill to one theme color and reads back the resolved RGB. For example,
        /// val 0x00FF8040 gives r 64, g 128, b 255. The masks keep each part in 0 to 255, so the
        /// Color.FromArgb call and the read-back return the same three values.
        /// </summary>
        private static int[] GetRGB(Shape shape, Microsoft.Office.Core.MsoThemeColorIndex msoThemeColorIndex)
        {
            shape.Fill.ForeColor.ObjectThemeColor = msoThemeColorIndex;

            int val = shape.Fill.ForeColor.RGB;

            //get RGB
            int r = (val) & 0xff;
            int g = (val >> 8) & 0xff;
            int b = (val >> 16) & 0xff;

            Color col = Color.FromArgb(255, r, g, b);

            r = col.R;
            g = col.G;
            b = col.B;

            return new int[] { r, g, b };
        }

        /// <summary>
        /// Get the theme colors using a different slide->interop call
        /// 
        /// Need to add a textbox to get theme colors
        /// </summary>
        /// <param name="slide"></param>
        /// <returns></returns>
        public static int[,] GetThemeColors_By_PpColorSchemeIndex(Slide slide)
        {
            // As with the theme getter, a null slide returns null and adds no shape.
            if (slide == null)
            {
                return null;
            }

            Shape shape = slide.Shapes.AddTextbox(Microsoft.Office.Core.MsoTextOrientation.msoTextOrientationHorizontal, 0, 0,
                0, 0);

            // Uses the older PpColorSchemeIndex slots instead of theme indexes, so the rows are
            // Accent1, Accent2, Accent3, Background, Fill, Foreground, Shadow and Title, in that
            // order.
            shape.Fill.ForeColor.SchemeColor = PpColorSchemeIndex.ppBackground;

            int[] Accent1 = new int[3];

            Accent1 = GetRGB(shape, PpColorSchemeIndex.ppAccent1);

            int[] Accent2 = new int[3];

            Accent2 = GetRGB(shape, PpColorSchemeIndex.ppAccent2);

            int[] Accent3 = new int[3];

            Accent3 = GetRGB(shape, PpColorSchemeIndex.ppAccent3);

            int[] Background = new int[3];

            Background = GetRGB(shape, PpColorSchemeIndex.ppBackground);

            int[] Fill = new int[3];

            Fill = GetRGB(shape, PpColorSchemeIndex.ppFill);

            int[] Foreground = new int[3];

            Foreground = GetRGB(shape, PpColorSchemeIndex.ppForeground);

            int[] Shadow = new int[3];

            Shadow = GetRGB(shape, PpColorSchemeIndex.ppShadow);

            int[] Title = new int[3];

            Title = GetRGB(shape, PpColorSchemeIndex.ppTitle);

            shape.Delete();

            // Only eight rows here, so callers indexing the shared table must know which getter
            // filled it last.
            int[,] themeColors = new int[8, 3];


            themeColors[0, 0] = Accent1[0];
            themeColors[0, 1] = Accent1[1];
            themeColors[0, 2] = Accent1[2];

            themeColors[1, 0] = Accent2[0];
            themeColors[1, 1] = Accent2[1];
            themeColors[1, 2] = Accent2[2];

            themeColors[2, 0] = Accent3[0];
            themeColors[2, 1] = Accent3[1];
            themeColors[2, 2] = Accent3[2];

            themeColors[3, 0] = Background[0];
            themeColors[3, 1] = Background[1];
            themeColors[3, 2] = Background[2];

            themeColors[4, 0] = Fill[0];
            themeColors[4, 1] = Fill[1];
            themeColors[4, 2] = Fill[2];

            themeColors[5, 0] = Foreground[0];
            themeColors[5, 1] = Foreground[1];
            themeColors[5, 2] = Foreground[2];

            themeColors[6, 0] = Shadow[0];
            themeColors[6, 1] = Shadow[1];
            themeColors[6, 2] = Shadow[2];

            themeColors[7, 0] = Title[0];
            themeColors[7, 1] = Title[1];
            themeColors[7, 2] = Title[2];


            _rgbThemeValues = themeColors;
            return _rgbThemeValues;
        }

        /// <summary>
        /// Does the same unpacking as the theme overload, but selects the color through
        /// SchemeColor, so it is chosen by argument type.
        /// </summary>
        private static int[] GetRGB(Shape shape, PpColorSchemeIndex ppColorSchemeIndex)
        {
            shape.Fill.ForeColor.SchemeColor = ppColorSchemeIndex;

            int val = shape.Fill.ForeColor.RGB;

            //get RGB
            int r = (val) & 0xff;
            int g = (val >> 8) & 0xff;
            int b = (val >> 16) & 0xff;

            Color col = Color.FromArgb(255, r, g, b);

            r = col.R;
            g = col.G;
            b = col.B;

            return new int[] { r, g, b };
        }

        /// <summary>
        /// Get this is Theme color
        /// </summary>
        /// <param name="slide"></param>
        /// <param name="r"></param>
        /// <param name="g"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        public static MsoThemeColorIndex GetObjectThemeColorIndex(Slide slide, Int32 r, Int32 g, Int32 b)
        {
            // The slide must not be null, because the probe textbox is added to it directly.
            Boolean match = false;

            // This packs the inputs with red in the high byte, but only r, g and b themselves are
            // passed to the match test below.
            Int32 rgb = r;
            rgb = (rgb << 8) + g;
            rgb = (rgb << 8) + b;

            // Stays msoNotThemeColor unless one of the ten checks below matches.
            MsoThemeColorIndex retThemeColorIndex = MsoThemeColorIndex.msoNotThemeColor;

            Shape shape = slide.Shapes.AddTextbox(MsoTextOrientation.msoTextOrientationHorizontal, 0, 0, 0, 0);
            shape.Fill.ForeColor.ObjectThemeColor = MsoThemeColorIndex.msoThemeColorBackground1;

            // Every check runs, and a later match overwrites an earlier one. If Text1 and Accent2
            // resolve to the same RGB, the result is Accent2. The order Background1, Text1,
            // Background2, Text2, then Accent1 to Accent6 decides ties.
            match = ShapeColorThemeAndRGBMatchTest(r, g, b, shape.Fill.ForeColor.RGB);
            if (match == true) retThemeColorIndex = MsoThemeColorIndex.msoThemeColorBackground1;

            shape.Fill.ForeColor.ObjectThemeColor = MsoThemeColorIndex.msoThemeColorText1;
            match = ShapeColorThemeAndRGBMatchTest(r, g, b, shape.Fill.ForeColor.RGB);
            if (match == true) retThemeColorIndex = MsoThemeColorIndex.msoThemeColorText1;

            shape.Fill.ForeColor.ObjectThemeColor = MsoThemeColorIndex.msoThemeColorBackground2;
            match = ShapeColorThemeAndRGBMatchTest(r, g, b, shape.Fill.ForeColor.RGB);
            if (match == true) retThemeColorIndex = MsoThemeColorIndex.msoThemeColorBackground2;

            shape.Fill.ForeColor.ObjectThemeColor = MsoThemeColorIndex.msoThemeColorText2;
            match = ShapeColorThemeAndRGBMatchTest(r, g, b, shape.Fill.ForeColor.RGB);
            if (match == true) retThemeColorIndex = MsoThemeColorIndex.msoThemeColorText2;

            shape.Fill.ForeColor.ObjectThemeColor = MsoThemeColorIndex.msoThemeColorAccent1;
            match = ShapeColorThemeAndRGBMatchTest(r, g, b, shape.Fill.ForeColor.RGB);
            if (match == true) retThemeColorIndex = MsoThemeColorIndex.msoThemeColorAccent1;

            shape.Fill.ForeColor.ObjectThemeColor = MsoThemeColorIndex.msoThemeColorAccent2;
            match = ShapeColorThemeAndRGBMatchTest(r, g, b, shape.Fill.ForeColor.RGB);
            if (match == true) retThemeColorIndex = MsoThemeColorIndex.msoThemeColorAccent2;

            shape.Fill.ForeColor.ObjectThemeColor = MsoThemeColorIndex.msoThemeColorAccent3;
            match = ShapeColorThemeAndRGBMatchTest(r, g, b, shape.Fill.ForeColor.RGB);
            if (match == true) retThemeColorIndex = MsoThemeColorIndex.msoThemeColorAccent3;

            shape.Fill.ForeColor.ObjectThemeColor = MsoThemeColorIndex.msoThemeColorAccent4;
            match = ShapeColorThemeAndRGBMatchTest(r, g, b, shape.Fill.ForeColor.RGB);
            if (match == true) retThemeColorIndex = MsoThemeColorIndex.msoThemeColorAccent4;

            shape.Fill.ForeColor.ObjectThemeColor = MsoThemeColorIndex.msoThemeColorAccent5;
            match = ShapeColorThemeAndRGBMatchTest(r, g, b, shape.Fill.ForeColor.RGB);
            if (match == true) retThemeColorIndex = MsoThemeColorIndex.msoThemeColorAccent5;

            shape.Fill.ForeColor.ObjectThemeColor = MsoThemeColorIndex.msoThemeColorAccent6;
            match = ShapeColorThemeAndRGBMatchTest(r, g, b, shape.Fill.ForeColor.RGB);
            if (match == true) retThemeColorIndex = MsoThemeColorIndex.msoThemeColorAccent6;

            // The probe is deleted only after all ten slots have been read through the same shape.
            shape.Delete();

            return retThemeColorIndex;
        }

        /// <summary>
        /// Match a shape -> shape.Fill.ForeColor.ObjectThemeColor
        /// 
        /// Note: shapeRGB stores red in the lowest byte and blue in the third byte
        /// 
        /// </summary>
        /// <param name="R"></param>
        /// <param name="G"></param>
        /// <param name="B"></param>
        /// <param name="shapeRGB"></param>
        /// <returns></returns>
        private static Boolean ShapeColorThemeAndRGBMatchTest(Int32 R, Int32 G, Int32 B, Int32 shapeRGB)
        {
            // Compares the caller's color with the shape's resolved color by rebuilding both as
            // opaque ARGB integers. For example, R 16, G 32, B 48 matches shapeRGB 0x302010, since
            // its low byte 0x10 is red. An R, G or B outside 0 to 255 makes Color.FromArgb throw
            // ArgumentException.
            Boolean returnValue = false;

            int r = shapeRGB & 0xff;
            int g = (shapeRGB >> 8) & 0xff;
            int b = (shapeRGB >> 16) & 0xff;
            // Alpha is fixed at 255 on both sides, so only the three color bytes decide the match.
            Color col = Color.FromArgb(255, r, g, b);

            Int32 diskRGB = col.ToArgb();

            Color themeColor = Color.FromArgb(255, R, G, B);
            Int32 themeRGB = themeColor.ToArgb();

            if (themeRGB == diskRGB)
            {
                returnValue = true;
            }

            return returnValue;
        }

        /// <summary>
        /// GetThemeFonts
        /// </summary>
        /// <param name="presentation"></param>
        /// <returns></returns>
        public static ThemeFonts GetThemeFonts(Presentation presentation)
        {
            // Reads fonts only from the first design, since PowerPoint collections start at index
            // 1. Other designs in a presentation with several are not looked at.
            var designs = presentation.Designs;
            var design = designs[1];
            var master = design.SlideMaster;
            var officeTheme = master.Theme;
            var themeFontScheme = officeTheme.ThemeFontScheme;

            // Major and minor theme fonts are taken for the Latin script only, as heading and body
            // fonts respectively.
            var majorFont = themeFontScheme.MajorFont.Item(MsoFontLanguageIndex.msoThemeLatin);
            var minorFont = themeFontScheme.MinorFont.Item(MsoFontLanguageIndex.msoThemeLatin);

            ThemeFonts themeFonts = new ThemeFonts()
            {
                HeadingFont = majorFont.Name,
                BodyFont = minorFont.Name
            };


            return themeFonts;
        }

        /// <summary>
        /// Check whether color matches any of the theme ones
        /// 
        /// Returns msoNotThemeColor if no match found
        /// </summary>
        /// <param name="slide"></param>
        /// <param name="argb"></param>
        /// <returns></returns>
        public static MsoThemeColorIndex GetObjectThemeColorIndex(Slide slide, Int32 argb)
        {

            // Color.FromArgb(int) reads the value as alpha, red, green, blue from high byte to
            // low. For example, 0xFF102030 gives R 16, G 32, B 48, and the alpha byte is dropped.
            // This is the reverse of Office's byte order, which puts red in the lowest byte.
            var color = Color.FromArgb(argb);

            return GetObjectThemeColorIndex(slide, color.R, color.G, color.B);
        }

        /// <summary>
        /// Check whether the color is part of the theme palette
        /// </summary>
        /// <param name="slide"></param>
        /// <param name="color"></param>
        /// <returns></returns>
        public static bool IsThemeColor(Slide slide, Color color)
        {
            // Any color whose red, green and blue match a theme slot counts, whatever its alpha.
            var thIndex = GetObjectThemeColorIndex(slide, color.R, color.G, color.B);
            return thIndex != MsoThemeColorIndex.msoNotThemeColor;
        }
    }
}
