/*
 * Gives timebands a two-stop horizontal gradient running from the timeband colour to the result of
 * ColorConversion.LightenColor with factor 0.5.
 */
using System.Drawing;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;

namespace MelneRia.ShapeFormatters
{
    public class DefaultShapeFormatter : AbstractShapeFormatter
    {
        public DefaultShapeFormatter(Slide slide) : base(slide)
        {
        }

        public override void ApplyTimeband3DStyle(Shape shape, Color timebandColor)
        {
            shape.Fill.TwoColorGradient(MsoGradientStyle.msoGradientHorizontal, 1);
            shape.Fill.GradientStops.Insert(Utils.GetRgb(timebandColor, true), 0f, 0f, 1);
            var darkerColor = GetDarkerColor(timebandColor, 0.5f);
            shape.Fill.GradientStops.Insert(Utils.GetRgb(darkerColor, true), 1f, 0f, 2);
            // TwoColorGradient leaves two stops, which the two inserts push to indices 3 and 4.
            // Deleting index 3 twice removes both, so only the new stops remain.
            shape.Fill.GradientStops.Delete(3);
            shape.Fill.GradientStops.Delete(3);
        }

        private static Color GetDarkerColor(Color color, float factor)
        {
            var colorConv = new ColorConversion();
            return colorConv.LightenColor(color.R, color.G, color.B, factor);
        }
    }
}
