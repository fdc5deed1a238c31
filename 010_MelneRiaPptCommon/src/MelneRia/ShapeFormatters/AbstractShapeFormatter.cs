/*
 * Applies timeband and text styling to PowerPoint shapes on one slide, and subclasses choose the
 * gradient for the 3D look. ApplyDefautlTimeband3DStyle sets the shared bevel, lighting, material
 * and reflection, then hands the fill to the subclass's ApplyTimeband3DStyle, so the subclass step
 * runs last. Colour calls go through RendererV2.SetShapeColor with the slide given at
 * construction. The font and text-colour helpers map settings onto the shape's TextFrame2.
 */
using System.Drawing;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using LanlaRo;
using Extensions = MelneRia.Extensions;
using TextFrame2 = Microsoft.Office.Interop.PowerPoint.TextFrame2;

namespace MelneRia.ShapeFormatters
{
    public abstract partial class AbstractShapeFormatter : IShapeFormatter
    {
        public AbstractShapeFormatter(Slide slide)
        {
            Slide = slide;
        }

        /// <summary>
        /// Set once in the constructor and used for every colour lookup made through this
        /// formatter.
        /// </summary>
        public Slide Slide { get; private set; }

        public abstract void ApplyTimeband3DStyle(Shape shape, Color timebandColor);

        public void ApplyDefautlTimeband3DStyle(Shape shape, Color timebandColor)
        {
            shape.ThreeD.BevelTopType = MsoBevelType.msoBevelCircle;
            shape.ThreeD.PresetLighting = MsoLightRigType.msoLightRigThreePoint;
            shape.ThreeD.PresetMaterial = MsoPresetMaterial.msoMaterialWarmMatte;
            shape.ThreeD.BevelTopInset = 13;
            shape.ThreeD.BevelTopDepth = 1.5f;
            shape.ThreeD.LightAngle = 145;
            shape.Reflection.Type = MsoReflectionType.msoReflectionType5;
            shape.Shadow.Visible = MsoTriState.msoFalse;

            ApplyTimeband3DStyle(shape, timebandColor);
        }

        public void ApplyTimebandFlatStyle(Shape shape, Color timebandColor)
        {
            SetColor(shape, timebandColor, true);
            shape.Shadow.Visible = MsoTriState.msoFalse;
        }

        public void SetColor(Shape shape, Color color, bool withSwapRAndB = false)
        {
            SetColor(Slide, shape, color, withSwapRAndB);
        }

        private static void SetColor(Slide slide, Shape shape, Color color, bool withSwapRAndB)
        {
            RendererV2.SetShapeColor(slide, shape, color, withSwapRAndB);
        }

        /// <summary>
        /// Does nothing here; PhasesShapeFormatter overrides it to add a gradient.
        /// </summary>
        public virtual void SetElapsedTimeRactangleShapeGradient(Shape shape, Color color)
        {
            //noop
        }

        public void SetFont(Shape shape, OtlFontSettings settings, string themeFontName = null)
        {
            var font = shape.TextFrame2.TextRange.Font;
            // "+mn-lt" makes PowerPoint use the theme's minor (body) Latin font, so a setting that
            // names the current theme font follows the theme. With themeFontName left null, only a
            // null FontName takes that path.
            font.Name = settings.FontName == themeFontName ? "+mn-lt" : settings.FontName;
            font.Size = (float)settings.FontSize;
            font.Bold = BoolToMsoTriState(settings.IsBold);
            font.Italic = BoolToMsoTriState(settings.IsItalic);
            font.UnderlineStyle = BoolToUnderline(settings.IsUnderlined);
        }

        public void SetTextColor(Shape shape, Color color)
        {
            // Extensions.SetTextColor gets both the raw colour and the theme colour index that
            // PptThemeUtils finds for its ARGB value on this slide.
            Microsoft.Office.Core.MsoThemeColorIndex themeColorIndex = PptThemeUtils.GetObjectThemeColorIndex(Slide, color.ToArgb());
            Extensions.SetTextColor(shape, color, themeColorIndex);
        }

        private static MsoTextUnderlineType BoolToUnderline(bool value)
        {
            return value ? MsoTextUnderlineType.msoUnderlineSingleLine : MsoTextUnderlineType.msoNoUnderline;
        }

        private static MsoTriState BoolToMsoTriState(bool value)
        {
            return value ? MsoTriState.msoTrue : MsoTriState.msoFalse;
        }
    }
}
