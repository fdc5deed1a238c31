/*
 * Sets the timeband's solid colour, then turns the fill into a horizontal gradient with the
 * timeband colour as an inserted stop at position 1.
 */
using System.Drawing;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;

namespace MelneRia.ShapeFormatters
{
    public class StandardShapeFormatter : DefaultShapeFormatter
    {
        public StandardShapeFormatter(Slide slide) : base(slide)
        {
        }

        public override void ApplyTimeband3DStyle(Shape shape, Color timebandColor)
        {
            SetColor(shape, timebandColor, true);
            shape.Fill.TwoColorGradient(MsoGradientStyle.msoGradientHorizontal, 1);
            shape.Fill.GradientStops.Insert(Utils.GetRgb(timebandColor, true), 1.0f, 0f, 1);
            // After the insert, the original two stops sit at 2 and 3. Deleting 3 keeps the new
            // stop and the first original one.
            shape.Fill.GradientStops.Delete(3);
        }
    }
}
