/*
 * Helpers for laying out PowerPoint shapes: folding a shape into a running top and bottom extent,
 * measuring text by letting a temporary text box auto-size, and telling whether a milestone style
 * lies outside the free set.
 */
namespace MelneRia {
    using System.Drawing;
    using Microsoft.Office.Core;
    using Microsoft.Office.Interop.PowerPoint;
    using LanlaRo;
    using Otl.Views.Common;
    using Shape = Microsoft.Office.Interop.PowerPoint.Shape;

    public static class RendererUtils {
        /// <summary>
        /// Widens the running extent by one visible shape; both refs start as null and the first
        /// counted shape sets them. Example: tops 50 then 30 leave minTopPosition at 30. Null and
        /// hidden shapes leave the extent unchanged.
        /// </summary>
        public static void CheckMinMaxPosition(Shape shape, ref float? minTopPosition, ref float? maxBottomPosition) {
            if (shape == null) {
                return;
            }

            if (shape.Visible == Microsoft.Office.Core.MsoTriState.msoFalse) {
                return;
            }

            if (!minTopPosition.HasValue || shape.Top < minTopPosition)
                minTopPosition = shape.Top;

            if (!maxBottomPosition.HasValue || PptUtils.Bottom(shape) > maxBottomPosition)
                maxBottomPosition = PptUtils.Bottom(shape);
        }

        /// <summary>Bound size of the text in the font (wrapped at width when given), through a temporary text box on the renderer's slide.</summary>
        public static SizeF MeasureText(Slide slide, string text, OtlFontSettings fontSettings, float? width) {
            // Without a width the box starts 10 wide with wrapping off, so auto-size grows it to
            // the single-line text width.
            var textBox = slide.Shapes.AddTextbox(MsoTextOrientation.msoTextOrientationHorizontal, 120, 120, width ?? 10, 20);
            try {
                textBox.TextFrame2.TextRange.ParagraphFormat.Bullet.Type = MsoBulletType.msoBulletNone;
                textBox.SetShapeFont(fontSettings);
                textBox.TextFrame2.WordWrap = width.HasValue ? MsoTriState.msoTrue : MsoTriState.msoFalse;
                textBox.TextFrame2.AutoSize = MsoAutoSize.msoAutoSizeShapeToFitText;
                textBox.TextFrame2.TextRange.Text = text ?? string.Empty;

                return new SizeF(textBox.TextFrame2.TextRange.BoundWidth, textBox.TextFrame2.TextRange.BoundHeight);
            }
            finally {
                // Runs even when measuring throws, so the temporary box never stays on the slide.
                textBox.Delete();
            }
        }

        public static bool IsPlusOnly(this MilestoneStyle milestoneType)
        {
            // True for any style not listed in FreeMilestoneStyles.
            return !ImageListResources.FreeMilestoneStyles.Contains(milestoneType);
        }
    }
}
