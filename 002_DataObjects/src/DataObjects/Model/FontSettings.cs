/*
 * Holds a font description (size, name, style flags and foreground colour) and defines value
 * equality over it: names compare ignoring case and colours compare by ARGB value. The
 * parameterless constructor supplies Calibri 12 in white. Copy overwrites all six properties from
 * another instance, and SwapRAndB exchanges the red and blue bytes of a packed colour.
 */
using System;
using System.Drawing;

namespace DataObjects.Model
{
	/// <summary>
	/// Represents font of particular cultural setting
	/// </summary>
	public class FontSettings
	{
        public int FontSize { get; set; }
	    public string FontName { get; set; }
        public bool IsBold { get; set; }
        public bool IsItalic { get; set; }
        public bool IsUnderlined { get; set; }
        public Color ForegroundColor { get; set; }

        /// <summary>
        /// Creates <see cref="FontSettings"/> with given settings
        /// </summary>
        /// <param name="fontSize"></param>
        /// <param name="fontName"></param>
        /// <param name="isBold"></param>
        /// <param name="isItalic"></param>
        /// <param name="isUnderlined"></param>
        public FontSettings(int fontSize, string fontName, bool isBold, bool isItalic, bool isUnderlined)
        {
            // This constructor never assigns ForegroundColor, so it keeps the default Color value,
            // whose ToArgb() is 0, instead of the White set by the parameterless constructor.
            FontSize = fontSize;
            FontName = fontName;
            IsBold = isBold;
            IsItalic = isItalic;
            IsUnderlined = isUnderlined;
        }

        #region Default constructor

        public FontSettings()
        {
            FontSize = 12;
            FontName = "Calibri";
            IsBold = false;
            IsItalic = false;
            IsUnderlined = false;
            ForegroundColor = Color.White;
        }

        #endregion

        /// <summary>
        /// Unpacks rgb as 0xAARRGGBB and repacks it with red and blue exchanged, keeping alpha and
        /// green in place, so 0xFF112233 becomes 0xFF332211. Applying it twice returns the original
        /// value.
        /// </summary>
        public static int SwapRAndB(int rgb)
        {
            var color = Color.FromArgb(rgb);
            return Color.FromArgb(color.A, color.B, color.G, color.R).ToArgb();
        }

        #region Equality members

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Requires an exact type match, so an instance of a subclass never equals a
            // FontSettings through this overload.
            if (obj.GetType() != typeof (FontSettings)) return false;
            return Equals((FontSettings) obj);
        }

        public bool Equals(FontSettings other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            // Colours are compared by ToArgb, so Color.Red and Color.FromArgb(255, 255, 0, 0)
            // count as equal even though Color's own equality tells them apart.
            return string.Compare(other.FontName, FontName, StringComparison.OrdinalIgnoreCase) == 0 && other.FontSize == FontSize && 
                other.IsBold.Equals(IsBold) 
                && other.IsItalic.Equals(IsItalic) 
                && other.IsUnderlined.Equals(IsUnderlined) 
                && other.ForegroundColor.ToArgb().Equals(ForegroundColor.ToArgb());
        }

        public override int GetHashCode()
        {
            // unchecked lets the multiply-by-397 and XOR steps wrap on overflow instead of
            // throwing in a checked build.
            unchecked
            {
                int result = FontSize;
                result = (result*397) ^ (FontName != null ? FontName.GetHashCode() : 0);
                result = (result*397) ^ (IsBold.GetHashCode());
                result = (result*397) ^ (IsItalic.GetHashCode());
                result = (result*397) ^ (IsUnderlined.GetHashCode());
                result = (result * 397) ^ (ForegroundColor.GetHashCode());
                return result;
            }
        }

        /// <summary>
        /// Two nulls are equal and a single null is unequal; only when both sides are non-null does
        /// this delegate to Equals.
        /// </summary>
        public static bool operator ==(FontSettings first, FontSettings second)
        {
            if (ReferenceEquals(null, first) && ReferenceEquals(null, second)) return true;
            if (ReferenceEquals(null, first) || ReferenceEquals(null, second)) return false;
            return first.Equals(second);
        }

        public static bool operator !=(FontSettings first, FontSettings second)
        {
            return !(first == second);
        }

        #endregion

        /// <summary>
        /// other must be non-null. Because all six compared properties are copied,
        /// this.Equals(other) is true afterwards.
        /// </summary>
        public void Copy(FontSettings other)
        {
            FontName = other.FontName;
            FontSize = other.FontSize;
            ForegroundColor = other.ForegroundColor;
            IsBold = other.IsBold;
            IsItalic = other.IsItalic;
            IsUnderlined = other.IsUnderlined;
        }
	}
}
