using DataObjects.Model;
using DataObjects;

namespace DataObjects
{
    public class TimelineTypeDefaultTags
    {
        /// <summary>
        /// Gets the task date default font.
        /// </summary>
        /// <returns></returns>
        public static FontSettings GetTaskDateDefaultFont()
        {
            return GetDateDefaultFont();
        }

        /// <summary>
        /// Gets the task default font.
        /// </summary>
        /// <returns></returns>
        public static FontSettings GetTaskDefaultFont()
        {
            return GetTextDefaultFont();
        }

        /// <summary>
        /// Gets the milestone date default font.
        /// </summary>
        /// <returns></returns>
        public static FontSettings GetMilestoneDateDefaultFont(bool isPlusEdition)
        {
            return GetDateDefaultFont(isPlusEdition);
        }

        /// <summary>
        /// Gets the milestone default font.
        /// </summary>
        /// <returns></returns>
        public static FontSettings GetMilestoneDefaultFont(bool isPlusEdition)
        {
            return GetTextDefaultFont(isPlusEdition);
        }

        #region "Internal Helpers"
        /// <summary>
        /// Gets the date default font settings.
        /// </summary>
        /// <returns></returns>
        private static FontSettings GetDateDefaultFont(bool isPlusEdition = false)
        {
            return new FontSettings
            {
                FontName = "Calibri",
                FontSize = 10,
                ForegroundColor = isPlusEdition ? System.Drawing.Color.Black : System.Drawing.Color.FromArgb(31, 73, 126),
                IsBold = false,
                IsItalic = false,
                IsUnderlined = false
            };
        }

        /// <summary>
        /// Gets the text default font settings.
        /// </summary>
        /// <returns></returns>
        private static FontSettings GetTextDefaultFont(bool isPlusEdition = false)
        {
            //postfix - changed color from 0,0,0 to 0,0,1 because default value 0,0,0
            //indicates "Use template color" which we want to avoid 
            FontSettings fontSettings = new FontSettings
            {
                FontName = "Calibri",
                FontSize = 11,
                ForegroundColor = isPlusEdition ? System.Drawing.Color.Black : System.Drawing.Color.FromArgb(0, 0, 1),
                IsBold = false,
                IsItalic = false,
                IsUnderlined = false
            };
            return fontSettings;
        }
        #endregion

        #region "Downgraded"
        /// <summary>
        /// Gets the task date default font.
        /// </summary>
        /// <returns></returns>
        public static FontSettings GetTaskDateDefaultFontDownGrade()
        {
            return GetDateDefaultFontDownGrade();
        }

        /// <summary>
        /// Gets the task default font.
        /// </summary>
        /// <returns></returns>
        public static FontSettings GetTaskDefaultFontDowngrade()
        {
            return GetTextDefaultFont();
        }

        /// <summary>
        /// Gets the milestone date default font.
        /// </summary>
        /// <returns></returns>
        public static FontSettings GetMilestoneDateDefaultFontDowngrade()
        {
            return GetDateDefaultFontDownGrade();
        }

        /// <summary>
        /// Gets the milestone default font.
        /// </summary>
        /// <returns></returns>
        public static FontSettings GetMilestoneDefaultFontDowngrade()
        {
            return GetTextDefaultFont();
        }

        #region "Internal Helpers"

        /// <summary>
        /// Gets the date default font settings.
        /// </summary>
        /// <returns></returns>
        private static FontSettings GetDateDefaultFontDownGrade()
        {
            FontSettings fontsetting = new FontSettings
            {
                FontName = "Calibri",
                FontSize = 10,
                ForegroundColor = System.Drawing.Color.FromArgb(77, 77, 77),
                IsBold = false,
                IsItalic = false,
                IsUnderlined = false
            };
            return fontsetting;
        }
        #endregion

        #endregion
    }
}
