using LanlaRo;
using Microsoft.Office.Interop.PowerPoint;
using Color = System.Drawing.Color;

namespace MelneRia.ShapeFormatters
{
    /// <summary>
    /// Common interface for formating shapes - implemented by specific PowerPoint version
    /// </summary>
    public interface IShapeFormatter
    {
        /// <summary>
        /// Formats the interval using 3D shape fromat.
        /// </summary>
        /// <param name="shape">The shape.</param>
        /// <param name="timebandColor">Color</param>
        void ApplyTimeband3DStyle(Shape shape, Color timebandColor);
        
        /// <summary>
        /// Applies the flat style format.
        /// </summary>
        /// <param name="shape">The Shape.</param>
        /// <param name="timebandColor">Color</param>
        void ApplyTimebandFlatStyle(Shape shape, Color timebandColor);
        
        /// <summary>
        /// Sets the color.
        /// </summary>
        /// <param name="shape">The shape.</param>
        /// <param name="color">The color.</param>
        /// <param name="swapRAndB">R and B.</param>
        void SetColor(Shape shape, Color color, bool swapRAndB = false);

        /// <summary>
        /// Gets the elapsed time rectangle gradient.
        /// </summary>
        /// <param name="shape">shape</param>
        /// <param name="color">color</param>
        void SetElapsedTimeRactangleShapeGradient(Shape shape, Color color);
        
        /// <summary>
        /// Sets settings to a shape including the title within the shape and the font properties
        /// </summary>
        /// <param name="settings">The OtlFontSettings</param>
        /// <param name="shape">The Shape</param>
        /// <param name="themeFontName">theme font name - if any</param>
        void SetFont(Shape shape, OtlFontSettings settings, string themeFontName = null);

        /// <summary>
        /// Sets the color of all the text within the input PowerPoint shape.
        /// </summary>
        /// <param name="shape">The PowerPoint shape whose text color should be changed</param>
        /// <param name="color">The color to change the input PowerPoint shape's text to</param>
        void SetTextColor(Shape shape, Color color);
    }
}
