/*
 * Models a timeline interval as a set of public fields: name, group, colour string, start and
 * finish dates and shape. It also keeps a separate font name, size, ARGB colour and
 * bold/italic/underline flags for each of the title, start date and end date. IntShapeParser turns
 * a shape name into an IntShapes value without regard to case. The three getters each package one
 * group of font fields into a new FontSettings, and CompareTo orders intervals by start date,
 * latest first.
 */
using System;
using System.Drawing;
using System.Reflection;
using DataObjects.Model;

namespace DataObjects
{
    public static class IntShapeParser
    {
        /// <summary>
        /// The value is lower-cased with the invariant culture before the switch, so
        /// "ShapeEllipse", "SHAPEELLIPSE" and "shapeellipse" all map to ShapeEllipse. Any unmatched
        /// string falls back to ShapeRectangle rather than throwing, while a null value throws on
        /// ToLowerInvariant.
        /// </summary>
        public static IntShapes Parse(string value)
        {
            value = value.ToLowerInvariant();

            switch (value)
            {
                case "shaperectangle":
                    return IntShapes.ShapeRectangle;
                case "shaperoundedrectangle":
                    return IntShapes.ShapeRoundedRectangle;
                case "shaperounddiagonalcornerrectangle":
                    return IntShapes.RoundDiagonalCornerRectangle;
                case "shapesnipdiagonalcornerrectangle":
                    return IntShapes.SnipDiagonalCornerRectangle;
                case "shapeellipse":
                    return IntShapes.ShapeEllipse;
                case "shapepentagon":
                    return IntShapes.ShapePentagon;
                case "shapechevron":
                    return IntShapes.ShapeChevron;
                case "shaperightarrow":
                    return IntShapes.ShapeRightArrow;
                case "shapedoublearrow":
                    return IntShapes.ShapeDoubleArrow;
                default:
                    return IntShapes.ShapeRectangle;
            }
        }
    }

    /// <summary>
    ///  class represents  Interval entity 
    /// </summary>
    public class Interval: IComparable<Interval>
    {
        public String intervalColor;
        public String intervalGroup;
        public DateTime intervalStartDate;
        public DateTime intervalFinishDate;
        public String intervalName;
        public Boolean intervalHideDate;
        public IntShapes intervalShape;
        /// <summary>
        /// Set from the constructor's optional shapeType argument, which is "tbName" when the
        /// caller omits it.
        /// </summary>
        public String _shapeType;
        public string intervalNameFont;
        public float intervalNameFontSize;
        public string intervalStartDateFontName;
        public float intervalStartDateFontSize;
        public string intervalEndDateFontName;
        public float intervalEndDateFontSize;
        public int intervalID;
        /// <summary>
        /// The three font colours are packed 32-bit ARGB integers, which the font getters turn back
        /// into colours through Color.FromArgb.
        /// </summary>
        public int intervalNameFontColor;
        public int intervalStartDateFontColor;
        public int intervalEndDateFontColor;
        public bool intervalTitleBold;
        public float intervalTitleWidth;
        public bool intervalTitleItalic;
        public bool intervalTitleUnderline;
        public bool intervalStartDateBold;
        public bool intervalStartDateItalic;
        public bool intervalStartDateUnderline;
        public bool intervalEndDateBold ;
        public bool intervalEndDateItalic;
        public bool intervalEndDateUnderline;
        
        /// <summary>
        /// Copies every argument into its field unchanged. The name-prefixed style parameters feed
        /// the intervalTitle fields, so nameItalic sets intervalTitleItalic and nameUnderline sets
        /// intervalTitleUnderline.
        /// </summary>
        public Interval(
            string name, string color, string group, 
            DateTime stdate, DateTime endate, IntShapes shape, 
            string nameFont, float nameFontSize, 
            string startDateFontName, float startDateFontSize, 
            string endDateFontName, float endDateFontSize, 
            int ID, int nameFontColor, int startDateFontColor, 
            int endDateFontColor,
            bool bIntervalTitleBold, 
            float fIntervalTitleWidth, 
            bool nameItalic, 
            bool nameUnderline, 
            bool startDateBold, 
            bool startDateItalic, 
            bool startDateUnderline, 
            bool endDateBold, 
            bool endDateItalic, 
            bool endDateUnderline,
            String shapeType = "tbName"
            )
        {
            intervalName = name;
            intervalGroup = group;
            intervalColor = color;
            intervalStartDate = stdate;
            intervalFinishDate = endate;
            intervalShape = shape;
            intervalNameFont = nameFont;
            intervalNameFontSize = nameFontSize;
            intervalStartDateFontName = startDateFontName;
            intervalStartDateFontSize = startDateFontSize;
            intervalEndDateFontName = endDateFontName;
            intervalEndDateFontSize = endDateFontSize;
            intervalID = ID;
            intervalNameFontColor = nameFontColor;
            intervalStartDateFontColor = startDateFontColor;
            intervalEndDateFontColor = endDateFontColor;
            intervalTitleBold = bIntervalTitleBold;
            intervalTitleWidth = fIntervalTitleWidth;
            intervalTitleItalic = nameItalic;
            intervalTitleUnderline = nameUnderline;
            intervalStartDateBold = startDateBold;
            intervalStartDateItalic = startDateItalic;
            intervalStartDateUnderline = startDateUnderline;
            intervalEndDateBold = endDateBold;
            intervalEndDateItalic = endDateItalic;
            intervalEndDateUnderline = endDateUnderline;
            _shapeType = shapeType;
        }

        /// <summary>
        /// Leaves every field at its type default: strings null, dates DateTime.MinValue, numbers 0
        /// and flags false. A font getter called on a fresh instance therefore yields a null name,
        /// size 0 and Color.FromArgb(0).
        /// </summary>
        public Interval() { }

        /// <summary>
        /// Compares the argument's start date against this one's, which reverses the usual order.
        /// Sorting a list of intervals therefore puts a March start before a January start, and
        /// equal dates give 0. obj must be non-null because it is dereferenced.
        /// </summary>
        [Obfuscation(Exclude = true, Feature = "renaming")]
        public int CompareTo(Interval obj)
        {
            return obj.intervalStartDate.CompareTo(intervalStartDate);
        }

        /// <summary>
        /// Returns FontSettings object for Interval Title
        /// </summary>
        /// <returns></returns>
        public FontSettings GetTitleFontSettings()
        {
            // The object initializer runs after FontSettings' parameterless constructor, so it
            // overwrites all of that constructor's defaults. Convert.ToInt32 rounds the float size
            // to the nearest integer and sends halves to the even neighbour, so 10.5 becomes 10
            // and 11.5 becomes 12.
            var titleSettings = new FontSettings
            {
                FontName = intervalNameFont,
                FontSize = Convert.ToInt32(intervalNameFontSize),
                ForegroundColor = Color.FromArgb(intervalNameFontColor),
                IsBold = intervalTitleBold,
                IsItalic = intervalTitleItalic,
                IsUnderlined = intervalTitleUnderline
            };

            return titleSettings;
        }

        /// <summary>
        /// Returns FontSettings object for Interval Start Date
        /// </summary>
        /// <returns></returns>
        public FontSettings GetStartDateFontSettings()
        {
            // Same mapping as the title getter, taken from the start-date fields. The colour int
            // is read as 0xAARRGGBB, so -16777216 (0xFF000000) gives opaque black.
            var startDateFontSettings = new FontSettings
            {
                FontName = intervalStartDateFontName,
                FontSize = Convert.ToInt32(intervalStartDateFontSize),
                ForegroundColor = Color.FromArgb(intervalStartDateFontColor),
                IsBold = intervalStartDateBold,
                IsItalic = intervalStartDateItalic,
                IsUnderlined = intervalStartDateUnderline
            };

            return startDateFontSettings;
        }

        /// <summary>
        /// Returns FontSettings object for Interval End Date
        /// </summary>
        /// <returns></returns>
        public FontSettings GetEndDateFontSettings()
        {
            // Mirrors the start-date getter using the end-date fields. Each call builds a new
            // FontSettings, so setting properties on the result leaves this interval's fields
            // untouched.
            var endDateFontSettings = new FontSettings
            {
                FontName = intervalEndDateFontName,
                FontSize = Convert.ToInt32(intervalEndDateFontSize),
                ForegroundColor = Color.FromArgb(intervalEndDateFontColor),
                IsBold = intervalEndDateBold,
                IsItalic = intervalEndDateItalic,
                IsUnderlined = intervalEndDateUnderline
            };

            return endDateFontSettings;
        }
    }
}
