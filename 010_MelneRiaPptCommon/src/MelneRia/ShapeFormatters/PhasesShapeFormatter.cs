/*
 * Builds the phases timeline's timeband and elapsed-time fills as horizontal gradients. The
 * timeband mixes the timeband colour with two LightenColor results, at 0.7 and 0.95. The
 * elapsed-time rectangle uses one colour at two transparencies. Every stop is placed and deleted
 * by index, so both methods depend on the stop count TwoColorGradient leaves.
 */
using System.Drawing;
using log4net;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;

namespace MelneRia.ShapeFormatters
{
    public class PhasesShapeFormatter : DefaultShapeFormatter
    {
        public static ILog Logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public PhasesShapeFormatter(Slide slide) : base(slide)
        {
        }

        public override void ApplyTimeband3DStyle(Shape shape, Color timebandColor)
        {
            var r = timebandColor.R;
            var g = timebandColor.G;
            var b = timebandColor.B;

            var darkColor = Utils.GetRgb(timebandColor, true);
            // The channels go to LightenColor as b, g, r, the reverse of DefaultShapeFormatter's
            // order. GetRgb is then called with false instead of true.
            var mediumColor = Utils.GetRgb(new ColorConversion().LightenColor(b, g, r, 0.7), false);
            var lightestColor = Utils.GetRgb(new ColorConversion().LightenColor(b, g, r, 0.95), false);
            var tmpColor = mediumColor;

            shape.Fill.TwoColorGradient(MsoGradientStyle.msoGradientHorizontal, 1);
            // Only warns and carries on, because the index-based inserts and deletes below assume
            // two starting stops.
            if (shape.Fill.GradientStops.Count > 2)
            {
                Logger.Warn("Default gradient definition has more than two colors, resulted timeband will look odd!");
            }
            shape.Fill.GradientStops.Insert(tmpColor, 0.01f, 0f, 1);
            shape.Fill.GradientStops.Insert(lightestColor, 0.5f, 0f, 2);
            shape.Fill.GradientStops.DeleteSafe(1);
            shape.Fill.GradientStops.DeleteSafe(4);

            // The second pass puts the medium colour at 0, the lightest at 0.5 and the timeband
            // colour at 1, then removes stops 2 and 4 by index.
            shape.Fill.GradientStops.Insert(tmpColor, 0f, 0f, 1);
            shape.Fill.GradientStops.Insert(lightestColor, 0.5f, 0f, 2);
            shape.Fill.GradientStops.Insert(darkColor, 1f, 0f, 3);

            shape.Fill.GradientStops.DeleteSafe(2);
            shape.Fill.GradientStops.DeleteSafe(4);
        }

        public override void SetElapsedTimeRactangleShapeGradient(Shape shape, Color color)
        {
            var r = color.R;
            var g = color.G;
            var b = color.B;
            var darkColor = Microsoft.VisualBasic.Information.RGB(r, g, b);

            shape.Fill.TwoColorGradient(MsoGradientStyle.msoGradientHorizontal, 1);
            // The arguments are colour, position, transparency and index: 70% transparent at
            // position 1 and fully transparent at position 0. The two deletes at index 3 drop the
            // original stops.
            shape.Fill.GradientStops.Insert(darkColor, 1f, 0.7f, 1);
            shape.Fill.GradientStops.Insert(darkColor, 0f, 1f, 2);
            shape.Fill.GradientStops.Delete(3);
            shape.Fill.GradientStops.Delete(3);
        }
    }
}
