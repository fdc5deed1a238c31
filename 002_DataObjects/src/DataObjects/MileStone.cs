/*
 * Models a timeline milestone as public fields: name, colour string, date, visibility and
 * diamond-style flags, a below-band flag and title coordinates. It also holds a separate font
 * name, size, ARGB colour and style flags for the title and for the date. CompareTo orders
 * milestones by date, latest first, and each of the two getters builds a new FontSettings from one
 * group of font fields.
 */
using System;
using System.Drawing;
using DataObjects.Model;

namespace DataObjects
{
    public class MileStone : IComparable<MileStone>
    {
        public string mileStoneName;
        public string mileStoneColor;
        public DateTime mileStoneDate;
        public bool mileStoneHide;
        public bool mileStoneHideDate;
        public bool mileStoneDiamStyle;
        public bool mileStoneTrueDiamondStyle;

        public Boolean mileStoneBelowBand;

        public string mileStoneNameFontName;
        public string mileStoneDateFontName;
        public float mileStoneNameFontSize;
        public float mileStoneDateFontSize;
        public int mileID;
        public int mileStoneNameFontColor;
        public int mileStoneDateFontColor;
        public bool mileStoneTitleBold;
        public float milestoneTitleWidth;
        public bool bMilestoneTitleItalic;
        public bool bMilestoneTitleUnderline;
        public bool bMilestoneDateBold;
        public bool bMilestoneDateItalic;
        public bool bMilestoneDateUnderline;
        public float fMilestoneTitleCoordinateTop;
        public float fMilestoneTitleCoordinateLeft;

        protected string _itemCheckFlag;
        /// <summary>
        /// Wraps the protected _itemCheckFlag with no checks, so a subclass can also read or write
        /// the field directly.
        /// </summary>
        public string ItemCheckFlag
        {
            get { return _itemCheckFlag; }
            set { _itemCheckFlag = value; }
        }

        /// <summary>
        /// Copies each argument into its field unchanged. The bTitle and bDate style parameters
        /// land in the bMilestone fields, while bMilestoneTitleBold feeds mileStoneTitleBold.
        /// </summary>
        public MileStone(
            string name, string color, DateTime date,
            bool hide, bool hidedate, bool diamstyle,
            bool trueDiamondStyle, Boolean belowband,
            string nameFont, float nameFontSize,
            string dateFont, float dateFontSize,
            int ID, int nameFontColor, int dateFontColor,
            bool bMilestoneTitleBold, float fMilestoneTitleWidth, 
            bool bTitleItalic, 
            bool bTitleUnderline, 
            bool bDateBold, 
            bool bDateItalic, 
            bool bDateUnderline, 
            float fCoordinateTop, 
            float fCoordinateLeft, 
            string itemCheckFlag
            )
        {
            mileStoneName = name;
            mileStoneColor = color;
            mileStoneDate = date;
            mileStoneHide = hide;
            mileStoneHideDate = hidedate;
            mileStoneDiamStyle = diamstyle;
            mileStoneTrueDiamondStyle = trueDiamondStyle;
            mileStoneBelowBand = belowband;
            mileStoneNameFontName = nameFont;
            mileStoneNameFontSize = nameFontSize;
            mileStoneDateFontName = dateFont;
            mileStoneDateFontSize = dateFontSize;
            mileID = ID;
            mileStoneNameFontColor = nameFontColor;
            mileStoneDateFontColor = dateFontColor;
            mileStoneTitleBold = bMilestoneTitleBold;
            milestoneTitleWidth = fMilestoneTitleWidth;
            bMilestoneTitleItalic = bTitleItalic;
            bMilestoneTitleUnderline = bTitleUnderline;
            bMilestoneDateBold = bDateBold;
            bMilestoneDateItalic = bDateItalic;
            bMilestoneDateUnderline = bDateUnderline;
            fMilestoneTitleCoordinateTop = fCoordinateTop;
            fMilestoneTitleCoordinateLeft = fCoordinateLeft;
            _itemCheckFlag = itemCheckFlag;
        }

        /// <summary>
        /// Compares the argument's date to this one's, the reverse of the usual order, so a sorted
        /// list runs from the latest milestone to the earliest. Equal dates compare as 0, and obj
        /// must be non-null.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
        public int CompareTo(MileStone obj)
        {
            return obj.mileStoneDate.CompareTo(mileStoneDate);
        }

        /// <summary>
        /// Returns FontSettings object for milestone Title font
        /// </summary>
        /// <returns></returns>
        public FontSettings GetTitleFontSettings()
        {
            // The initializer overwrites all six defaults set by the FontSettings constructor.
            // Convert.ToInt32 rounds the float size to the nearest integer with halves to even, so
            // 9.5 gives 10 and 8.5 gives 8.
            var titleSettings = new FontSettings
            {
                FontName = mileStoneNameFontName,
                FontSize = Convert.ToInt32(mileStoneNameFontSize),
                IsBold = mileStoneTitleBold,
                IsItalic = bMilestoneTitleItalic,
                IsUnderlined = bMilestoneTitleUnderline,
                ForegroundColor = Color.FromArgb(mileStoneNameFontColor)
            };
            return titleSettings;
        }

        /// <summary>
        /// Returns FontSettings object for milestone date font
        /// </summary>
        /// <returns></returns>
        public FontSettings GetDateFontSettings()
        {
            // Same as the title getter but built from the date fields. Color.FromArgb reads the
            // int as 0xAARRGGBB, so -1 (0xFFFFFFFF) yields opaque white.
            var dateFontSettings = new FontSettings
            {
                FontName = mileStoneDateFontName,
                FontSize = Convert.ToInt32(mileStoneDateFontSize),
                IsBold = bMilestoneDateBold,
                IsItalic = bMilestoneDateItalic,
                IsUnderlined = bMilestoneDateUnderline,
                ForegroundColor = Color.FromArgb(mileStoneDateFontColor)
            };
            return dateFontSettings;
        }
    }
}
