namespace MelneRia {
    using Microsoft.Office.Interop.PowerPoint;
    using LanlaRo;
    using Otl.Views.Common;
    using Shape = Microsoft.Office.Interop.PowerPoint.Shape;

    public static class RendererUtils {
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

        public static bool IsPlusOnly(this MilestoneStyle milestoneType)
        {
            return !ImageListResources.FreeMilestoneStyles.Contains(milestoneType);
        }
    }
}
