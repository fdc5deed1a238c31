using System;


namespace DataObjects.Model
{
    /// <summary>
    /// Wrapper around FontSettings for storage changes of font settings between two dialog calls
    /// </summary>
    public class FontChanges
    {
        /// <summary>
        /// Each flag records whether that property differs, not its new value.
        /// </summary>
        public bool FontSize { set; get; }
        public bool FontName { set; get; }
        public bool IsBold { set; get; }
        public bool IsItalic { set; get; }
        public bool IsUnderlined { set; get; }
        public bool ForegroundColor { set; get; }

        /// <summary>
        /// Default constructor. Sets all changes to false.
        /// </summary>
        public FontChanges()
        {
            FontSize = false;
            FontName = false;
            IsBold = false;
            IsItalic = false;
            IsUnderlined = false;
            ForegroundColor = false;
        }

        /// <summary>
        /// Constructor for settings font changes.
        /// </summary>
        /// <param name="fontSize">Font size changed if is <c>true</c></param>
        /// <param name="fontName">Font name changed if is <c>true</c></param>
        /// <param name="isBold">Font's isBold setting changed if is <c>true</c></param>
        /// <param name="isItalic">Font's isItalic setting changed if is <c>true</c></param>
        /// <param name="isUnderlined">Font's isUnderlined setting changed if is <c>true</c></param>
        /// <param name="foregroundColor">Font's foreground color changed if is <c>true</c></param>
        public FontChanges(bool fontSize, bool fontName, bool isBold, bool isItalic, bool isUnderlined, bool foregroundColor)
        {
            FontSize = fontSize;
            FontName = fontName;
            IsBold = isBold;
            IsItalic = isItalic;
            IsUnderlined = isUnderlined;
            ForegroundColor = foregroundColor;
        }

        /// <summary>
        /// Returns <c>true</c> if there are changes
        /// </summary>
        public bool HasFontChanges()
        {
            // False only when all six flags are false, which is the state the parameterless
            // constructor creates.
            return FontSize || FontName || IsBold || IsItalic || IsUnderlined || ForegroundColor;
        }

        /// <summary>
        /// Computes font settings changes between given font settings
        /// </summary>
        /// <param name="oldSettings">Old font settings</param>
        /// <param name="newSettings">New font settings</param>
        /// <returns>FontChanges with differences between parameters</returns>
        public static FontChanges GetChanges(FontSettings oldSettings, FontSettings newSettings)
        {
            // Names differ only when they differ ignoring case, so "Calibri" against "calibri" is
            // no change. Two null names compare equal. Colours are compared by ARGB, so a named
            // colour and an unnamed one with the same value count as unchanged. Null settings
            // throw.
            return new FontChanges
            {
                FontName        = (String.Compare(oldSettings.FontName, newSettings.FontName, StringComparison.OrdinalIgnoreCase) != 0),
                FontSize        = (oldSettings.FontSize != newSettings.FontSize),
                IsBold          = (oldSettings.IsBold != newSettings.IsBold),
                IsItalic        = (oldSettings.IsItalic != newSettings.IsItalic),
                IsUnderlined    = (oldSettings.IsUnderlined != newSettings.IsUnderlined),
                ForegroundColor = (oldSettings.ForegroundColor.ToArgb() != newSettings.ForegroundColor.ToArgb())
            };
        }
    }
}
