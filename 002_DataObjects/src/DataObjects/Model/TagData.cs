/*
 * Reads values kept as string tags on PowerPoint slides and turns them into typed values, font
 * settings, milestones and intervals, and writes those objects back into tag strings. Typed reads
 * go through slide.Tags and return the caller's default when a tag is empty. TryConvert is the
 * shared fallback: it tries the current culture first and then the invariant culture. Font,
 * milestone and task tags are semicolon-separated records, and each Format method writes the field
 * order that its matching Parse method reads. Conversion failures are logged through the single
 * static Logger that every method shares.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using log4net;
using Microsoft.Office.Interop.PowerPoint;
using MelneRia.Model;

namespace DataObjects.Model
{
    /// <summary>
    /// Helper class to retrieve information from slide tags.
    /// </summary>
    public class TagData
    {
        /// <summary>
        /// One log4net logger named after the declaring type, shared by all static methods here. It
        /// is a public mutable field, so code elsewhere can replace it for the whole class.
        /// </summary>
        public static ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        ///     Parse the specified tag value and convert it to the specified type
        /// </summary>
        /// <typeparam name="T">Value of the resulting object (must be a struct)</typeparam>
        /// <param name="slide">Slide containing the tag</param>
        /// <param name="tagName">Name of the tag</param>
        /// <param name="defaultValue">Default value configured in the default value argument</param>
        /// <returns>Converted value or the default value</returns>
        public static T GetValue<T>(Slide slide, string tagName, T defaultValue = default(T)) where T : struct
        {
            // A null slide is not an error here: the caller's default comes back before the tag
            // collection is touched.
            if (slide == null)
                return defaultValue;

            // The PowerPoint Tags indexer returns the stored string for the name. Both a missing
            // tag and an empty value fall into the default branch below, so the two cases cannot
            // be told apart.
            var tagValue = slide.Tags[tagName];
            if (string.IsNullOrEmpty(tagValue))
                return defaultValue;

            // DateTime is rejected only after a non-empty value is found, so an empty DateTime tag
            // still returns the default instead of throwing. Dates must go through
            // GetDateTimeValue, which parses with the invariant culture only.
            if (typeof (T) == typeof (DateTime))
                throw new ArgumentException("Use GetDateTimeValue to read datetime values from tags");

            // Try a conversion using current system culture
            return TryConvert(tagValue, defaultValue);
        }

        /// <summary>
        ///     Parse the specified tag value and convert it to the specified enum
        /// </summary>
        /// <typeparam name="T">Value of the resulting object (must be a struct)</typeparam>
        /// <param name="slide">Slide containing the tag</param>
        /// <param name="tagName">Name of the tag</param>
        /// <param name="defaultValue">Default value configured in the default value argument</param>
        /// <returns>Enum value requested</returns>
        public static T GetEnumValue<T>(Slide slide, string tagName, T defaultValue = default(T)) where T : struct
        {
            // Unlike GetValue, this has no null check on the slide, so callers must pass a live
            // slide.
            var tagValue = slide.Tags[tagName];
            if (string.IsNullOrEmpty(tagValue))
                return defaultValue;

            return TryParseEnum(tagValue, defaultValue);
        }

        /// <summary>Convert from a string to an enum value.</summary>
        /// <typeparam name="T">Generic parameter</typeparam>
        /// <param name="value">String value</param>
        /// <param name="defaultValue">Result in case of failure</param>
        public static T TryParseEnum<T>(string value, T defaultValue = default(T)) where T : struct
        {
            // The struct constraint cannot restrict T to enums, so the check happens at run time
            // and throws before any parsing.
            if (!typeof (T).IsEnum)
                throw new ArgumentException("Generic parameter must be an enum");

            try
            {
                // The third argument makes the name match case-insensitive, so "high" and "HIGH"
                // give the same member. Enum.Parse also accepts a numeric string, which gives that
                // value even when no member is defined for it.
                return (T) Enum.Parse(typeof (T), value, true);
            }
            catch (Exception)
            {
                // Any parse failure, such as an unknown name or whitespace, is logged and turned
                // into the default. The exception is never passed on.
                Logger.WarnFormat("Cannot convert string '{0}' to enum {1}", value, typeof (T));
                return defaultValue;
            }
        }

        #region Various sets of methods

        /// <summary>Try to convert a string to the specific generic type using current culture and a fallback to invariant culture</summary>
        /// <typeparam name="T">Generic parameter (type to be returned)</typeparam>
        /// <param name="input">String-serialized value</param>
        /// <param name="defaultValue">Value to use in case of failure</param>
        public static T TryConvert<T>(string input, T defaultValue = default(T))
        {
            // TypeDescriptor supplies the component-model converter for T, for example
            // Int32Converter for int or BooleanConverter for bool. A type with no specific
            // converter gets the base TypeConverter, whose ConvertFromString throws, so the
            // default is returned.
            var converter = TypeDescriptor.GetConverter(typeof (T));

            // first, try with current system culture
            try
            {
                // The current culture is tried first. For example, with a comma-decimal culture,
                // "1,5" parses here, while "1.5" may be rejected and left to the invariant
                // attempt.
                return (T) converter.ConvertFromString(null, System.Globalization.CultureInfo.CurrentCulture, input);
            }
            catch (Exception ex)
            {
                Logger.WarnFormat(
                    "Cannot convert from string '{0}' to type {1} using local system culture({2}) (exception info follows)",
                    input, typeof (T), System.Globalization.CultureInfo.CurrentCulture.Name);
                // The full exception is logged as an error even when the invariant attempt below
                // succeeds, so error entries do not by themselves mean the value was lost.
                Logger.Error(ex);
            }

            // if current culture conversion fails, try with invariant culture
            try
            {
                // This second attempt reads culture-neutral text, such as a dot decimal separator,
                // whatever the machine's regional settings.
                return (T) converter.ConvertFromString(null, System.Globalization.CultureInfo.InvariantCulture, input);
            }
            catch (Exception ex)
            {
                Logger.WarnFormat(
                    "Cannot convert from string '{0}' to type {1} using invariant culture (exception info follows)", input,
                    typeof (T));
                Logger.Error(ex);
            }

            // Reached only when both cultures fail. Two warnings and two errors have been logged
            // by then.
            return defaultValue;
        }

        /// <summary>
        ///     Retrieve a DateTime value from the specified tag, use invariant culture to parse time,
        ///     because we assume that invariant time is the multilingual format used in slide tags.
        /// </summary>
        public static DateTime GetDateTimeValue(Slide slide, string tagName, DateTime defaultValue)
        {
            // Like GetEnumValue, this reads the tag without checking the slide for null.
            var tagValue = slide.Tags[tagName];
            if (string.IsNullOrEmpty(tagValue))
            {
                // An empty tag is logged here, whereas GetValue returns its default silently.
                Logger.WarnFormat("Tag {0} is empty, returning default value.", tagName);
                return defaultValue;
            }

            try
            {
                // The tag is parsed with the invariant culture only, so a date written in a
                // culture-specific order is either rejected or read with its parts in invariant
                // order.
                return Convert.ToDateTime(tagValue, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {
                // Only FormatException is caught. Any other exception from the conversion reaches
                // the caller.
                Logger.WarnFormat("Tag {0} contains an invalid date", tagName);
                return defaultValue;
            }
        }

        /// <summary>
        ///     Check if the specified slide contains a certain tag, note that this method doesn't test if the tag has valid data,
        ///     so don't rely exclusively on retrieving tag names for reading data from slides.
        /// </summary>
        public static bool HasTag(Slide slide, string tagName)
        {
            var tagValue = slide.Tags[tagName];
            // A tag that exists with an empty value counts as absent, because presence is judged
            // by the returned string only.
            return (!string.IsNullOrEmpty(tagValue));
        }

        /// <summary>
        ///     Check if the specified tag already exists in the specified slide, and if not, add it.
        /// </summary>
        public static void EnsureTagExists(Slide slide, string tagName, string tagValue)
        {
            // HasTag treats an empty value as missing, so an existing empty tag still reaches the
            // Add call below.
            if (HasTag(slide, tagName))
                return;

            slide.Tags.Add(tagName, tagValue);
        }

        #endregion

        #region ## Color, font tags helpers

        public static string UnthemeColor(string color)
        {
            // Expects a comma-separated colour such as "255,0,0,true". Only the first three parts
            // are kept, without checking that they are numbers.
            var parts = color.Split(',');

            if (parts.Length >= 3)
            {
                var red = parts[0];
                var green = parts[1];
                var blue = parts[2];

                // The fourth part is forced to "false". For example, "255,0,0,true" becomes
                // "255,0,0,false", and any parts after the third are dropped.
                return string.Format("{0},{1},{2},false", red, green, blue);
            }

            // With fewer than three parts, the input comes back unchanged, so callers cannot tell
            // from the result whether anything changed.
            Logger.WarnFormat("Cannot untheme color string [{0}], returning original parameter", color);
            return color;
        }

        public static void ParseFontTag(string tagValue, ref string fontFamily, ref float fontSize, ref bool fontBold,
                                        ref int fontColorRgb)
        {
            // Reads the four leading fields of a font tag in the order family;size;bold;rgb. Extra
            // fields are ignored, and with fewer than four fields none of the ref arguments
            // change.
            var items = tagValue.Split(';');

            if (items.Length >= 4)
            {
                fontFamily = items[0];
                // TryParse sets its out argument to 0 or false on failure, so a bad field
                // overwrites the caller's previous value instead of keeping it. The float is read
                // with the current culture.
                float.TryParse(items[1], out fontSize);
                bool.TryParse(items[2], out fontBold);
                int.TryParse(items[3], out fontColorRgb);
            }
        }

        /// <summary>
        ///     Create a new font settings class from a slide, based on a certain tag
        /// </summary>
        public static FontSettings GetFontSettings(Slide slide, string tagName)
        {
            // An absent tag yields whatever the Tags indexer returns, and ParseFontTagSafe then
            // splits that string directly.
            var tagValue = slide.Tags[tagName];
            return ParseFontTagSafe(tagValue);
        }

        /// <summary>
        ///     Parse font tag value, using safe conversion methods
        /// </summary>
        public static FontSettings ParseFontTagSafe(string tagValue)
        {
            var result = new FontSettings();

            // Each group of fields below is applied only if enough ';'-separated items exist, so a
            // short tag sets a prefix of the settings and leaves the rest at FontSettings
            // defaults.
            var items = tagValue.Split(';');
            if (items.Length >= 2)
            {
                result.FontName = items[0];
                // The literal 12 makes TryConvert infer T as int, so the size is parsed as an
                // integer. A value such as "12.5" fails in both cultures and yields 12.
                result.FontSize = TryConvert(items[1], 12);
            }
            if (items.Length >= 3)
                result.IsBold = TryConvert(items[2], false);
            if (items.Length >= 4)
            {
                // The default 16777215 is 0x00FFFFFF, which Color.FromArgb(int) reads as RGB
                // 255,255,255 with alpha 0. A tag written by FormatFontTag holds a signed ARGB
                // value, for example -1 for opaque white.
                var rgb = TryConvert(items[3], 16777215);
                result.ForegroundColor = Color.FromArgb(rgb);
            }
            // Italic and underline are read only when both of their fields exist. A five-field tag
            // therefore sets neither.
            if (items.Length >= 6)
            {
                result.IsItalic = TryConvert(items[4], false);
                result.IsUnderlined = TryConvert(items[5], false);
            }

            return result;
        }

        /// <summary>
        ///     Format font tag value
        /// </summary>
        public static string FormatFontTag(FontSettings fontSettings)
        {
            // Writes the six fields in the order ParseFontTagSafe reads them. Booleans appear as
            // "True" or "False", and the numbers use the current culture through string
            // concatenation. The font name must not contain ';', or every later field would shift.
            var result = fontSettings.FontName + ";" + fontSettings.FontSize + ";" + fontSettings.IsBold + ";" +
                         fontSettings.ForegroundColor.ToArgb() + ";" + fontSettings.IsItalic + ";" +
                         fontSettings.IsUnderlined;
            return result;
        }
        #endregion

        /// <summary> Add a <see cref="TagsNames.TagTimelineCulture"/> tag in the selected slide to set the current culture info.</summary>
        public static void SetCultureInfo(Slide activeSlide)
        {
            var currentCulture = System.Globalization.CultureInfo.CurrentCulture.Name;
            // Stores the current culture's name, such as "en-US", under the shared culture tag
            // name.
            activeSlide.Tags.Add(TagsNames.TagTimelineCulture, currentCulture);
        }

        #region ## milestone tag

        /// <summary> Try to parse a milestone from a slide tag. </summary>
        public static MileStone ParseMilestoneTagSafe(string tagValue, bool tagVersionExists = true)
        {
            // This fully defaulted milestone is returned as-is if parsing fails before the first
            // assignment.
            var result = new MileStone(string.Empty, string.Empty, DateTime.Today, false, false, false, false, false,
                                       string.Empty, 0f, string.Empty, 0f, 0, -1, -1, true, -1f, false, false, false, false,
                                       false, -1f, -1f, string.Empty);

            // Any exception inside this block, whether a missing index or a bad number or boolean,
            // stops the assignments at that point. Fields already set stay set, and the rest keep
            // the constructor defaults above.
            try
            {
                var items = tagValue.Split(';');
                // Colour normalisation depends on the layout flag. Its exceptions are also caught
                // below, leaving the whole milestone at defaults.
                result.mileStoneColor = ColorTagSwapRAndB(items[0], tagVersionExists);
                // The fallback here is DateTime.Now, not the DateTime.Today used by the
                // constructor default above.
                result.mileStoneDate = TryConvertDate(items[1], DateTime.Now);
                result.mileStoneName = items[2];
                result.mileStoneHide = Convert.ToBoolean(items[3], System.Globalization.CultureInfo.InvariantCulture);
                result.mileStoneHideDate = Convert.ToBoolean(items[4], System.Globalization.CultureInfo.InvariantCulture);
                result.mileStoneDiamStyle = Convert.ToBoolean(items[5], System.Globalization.CultureInfo.InvariantCulture);
                result.mileStoneTrueDiamondStyle = Convert.ToBoolean(items[6],
                    System.Globalization.CultureInfo.InvariantCulture);
                // When tagVersionExists is false, the fields from here through mileID are read one
                // index lower than in the layout that FormatMilestoneTag writes. With the flag
                // set, index 9 is skipped, and mileID is taken from index 14.
                result.mileStoneBelowBand = Convert.ToBoolean(tagVersionExists ? items[7] : items[6],
                    System.Globalization.CultureInfo.InvariantCulture);
                result.ItemCheckFlag = tagVersionExists ? items[8] : items[7];
                result.mileStoneNameFontName = tagVersionExists ? items[10] : items[9];
                result.mileStoneNameFontSize = tagVersionExists
                                                   ? Convert.ToSingle(items[11],
                                                                      System.Globalization.CultureInfo.InvariantCulture)
                                                   : Convert.ToSingle(items[10],
                                                                      System.Globalization.CultureInfo.InvariantCulture);
                result.mileStoneDateFontName = tagVersionExists ? items[12] : items[11];
                result.mileStoneDateFontSize = tagVersionExists
                                                   ? Convert.ToSingle(items[13],
                                                                      System.Globalization.CultureInfo.InvariantCulture)
                                                   : Convert.ToSingle(items[12],
                                                                      System.Globalization.CultureInfo.InvariantCulture);
                result.mileID = tagVersionExists ? Convert.ToInt32(items[14]) : Convert.ToInt32(items[13]);
                // From index 15 on, the indices are the same whichever way tagVersionExists is
                // set.
                result.mileStoneNameFontColor = Convert.ToInt32(items[15]);
                result.mileStoneDateFontColor = Convert.ToInt32(items[16]);
                result.mileStoneTitleBold = Convert.ToBoolean(items[17], System.Globalization.CultureInfo.InvariantCulture);
                result.milestoneTitleWidth = Convert.ToSingle(items[18], System.Globalization.CultureInfo.InvariantCulture);
                result.bMilestoneTitleItalic = Convert.ToBoolean(items[19],
                    System.Globalization.CultureInfo.InvariantCulture);
                result.bMilestoneTitleUnderline = Convert.ToBoolean(items[20],
                    System.Globalization.CultureInfo.InvariantCulture);
                result.bMilestoneDateBold = Convert.ToBoolean(items[21], System.Globalization.CultureInfo.InvariantCulture);
                result.bMilestoneDateItalic = Convert.ToBoolean(items[22], System.Globalization.CultureInfo.InvariantCulture);
                result.bMilestoneDateUnderline = Convert.ToBoolean(items[23],
                    System.Globalization.CultureInfo.InvariantCulture);
                result.fMilestoneTitleCoordinateTop = Convert.ToSingle(items[24],
                    System.Globalization.CultureInfo.InvariantCulture);
                result.fMilestoneTitleCoordinateLeft = Convert.ToSingle(items[25],
                    System.Globalization.CultureInfo.InvariantCulture);
            }
            catch
            {
            }

            return result;
        }

        private static DateTime TryConvertDate(string input, DateTime defaultValue)
        {
            DateTime value;
            // The invariant culture is tried first, which matches how FormatMilestoneTag and
            // FormatTaskTag write dates.
            if (DateTime.TryParse(input, System.Globalization.CultureInfo.InvariantCulture,
                                  System.Globalization.DateTimeStyles.None, out value))
                return value;
            // If invariant parsing fails, TryConvert retries with DateTimeConverter under the
            // current culture and then the invariant culture. Each failure is logged before the
            // default comes back.
            return TryConvert(input, defaultValue);
        }

        private static string ColorTagSwapRAndB(string colorTag, bool tagVersionExists)
        {
            // With the flag set, the colour tag is passed through untouched.
            if (tagVersionExists)
                return colorTag;

            // Expects "r,g,b,argb". Fewer than four parts or a non-integer part throws, and the
            // calling parser's catch then keeps its defaults.
            var items = colorTag.Split(',');
            var red = Convert.ToInt32(items[0]);
            var green = Convert.ToInt32(items[1]);
            var blue = Convert.ToInt32(items[2]);
            var argb = Convert.ToInt32(items[3]);
            // The RGB parts are checked against the stored ARGB integer. For example,
            // "0,0,255,-16776961" is consistent, because FromArgb(0,0,255).ToArgb() gives
            // 0xFF0000FF, which is -16776961.
            if (Color.FromArgb(red, green, blue).ToArgb() != argb)
            {
                Logger.WarnFormat("Color tag is inconsistent, will use argb value!");
            }

            // The ARGB integer wins whether or not the check passed, so the RGB parts are always
            // rebuilt from it.
            var c = Color.FromArgb(argb);

            red = c.R;
            green = c.G;
            blue = c.B;

            // For "0,0,255,-16776961" this returns "0,0,255,-16776961,false". The commas stay
            // inside a single ';'-separated milestone field.
            return string.Format("{0},{1},{2},{3},false", red, green, blue, c.ToArgb());
        }

        public static string FormatMilestoneTag(MileStone settings)
        {
            // Writes 26 fields with the invariant culture, so floats use a dot and dates use the
            // invariant general pattern that TryConvertDate reads first. mileID appears at both
            // index 9 and index 14, and the parser reads index 14. Names must not contain ';'.
            var result = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                       "{0};{1};{2};{3};{4};{5};{6};{7};{8};{9};{10};{11};{12};{13};{14};{15};{16};{17};{18};{19};{20};{21};{22};{23};{24};{25}",
                                       settings.mileStoneColor, settings.mileStoneDate, settings.mileStoneName,
                                       settings.mileStoneHide,
                                       settings.mileStoneHideDate, settings.mileStoneDiamStyle,
                                       settings.mileStoneTrueDiamondStyle,
                                       settings.mileStoneBelowBand, settings.ItemCheckFlag, settings.mileID,
                                       settings.mileStoneNameFontName, settings.mileStoneNameFontSize,
                                       settings.mileStoneDateFontName, settings.mileStoneDateFontSize, settings.mileID,
                                       settings.mileStoneNameFontColor, settings.mileStoneDateFontColor,
                                       settings.mileStoneTitleBold, settings.milestoneTitleWidth,
                                       settings.bMilestoneTitleItalic,
                                       settings.bMilestoneTitleUnderline,
                                       settings.bMilestoneDateBold, settings.bMilestoneDateItalic,
                                       settings.bMilestoneDateUnderline,
                                       settings.fMilestoneTitleCoordinateTop, settings.fMilestoneTitleCoordinateLeft);

            return result;
        }

        #endregion

        #region ## task parsing

        /// <summary> Parse text tag as a <see cref="Interval"/> task. </summary>
        public static Interval ParseTaskTagSafe(string tagValue, bool tagVersionExists = true)
        {
            // These defaults survive for any field the parse below does not reach.
            var result = new Interval(string.Empty, string.Empty, string.Empty, DateTime.Now, DateTime.Now.AddMonths(1),
                                      IntShapes.RoundDiagonalCornerRectangle, string.Empty, 0f, string.Empty, 0f,
                                      string.Empty, 0f, 0, -1, -1, -1, true, 0f, false, false, false, false, false, false,
                                      false, false, string.Empty);

            try
            {
                // Split runs inside the try, so a null tag is caught, like any other failure, and
                // the defaults are returned.
                var items = tagValue.Split(';');
                // As with milestones, tagVersionExists only affects the colour normalisation.
                // Every later index is fixed.
                result.intervalColor = ColorTagSwapRAndB(items[0], tagVersionExists);
                result.intervalGroup = items[1];

                var start = items[2];
                var finish = items[3];
                // The date fallbacks use DateTime.Today, while the constructor defaults above use
                // DateTime.Now.
                result.intervalStartDate = TryConvertDate(start, DateTime.Today);
                result.intervalFinishDate = TryConvertDate(finish, DateTime.Today.AddMonths(1));

                result.intervalName = items[4];
                // The integer is cast to IntShapes without a range check, so a number with no
                // matching member is kept as is.
                result.intervalShape = (IntShapes) Convert.ToInt32(items[5]);
                result._shapeType = items[6];
                // Index 7 is skipped because FormatTaskTag writes an empty string in that slot.
                result.intervalNameFont = items[8];
                result.intervalNameFontSize = Convert.ToSingle(items[9], System.Globalization.CultureInfo.InvariantCulture);
                result.intervalStartDateFontName = items[10];
                result.intervalStartDateFontSize = Convert.ToSingle(items[11],
                    System.Globalization.CultureInfo.InvariantCulture);
                result.intervalEndDateFontName = items[12];
                result.intervalEndDateFontSize = Convert.ToSingle(items[13],
                    System.Globalization.CultureInfo.InvariantCulture);
                result.intervalID = Convert.ToInt32(items[14]);
                result.intervalNameFontColor = Convert.ToInt32(items[15]);
                result.intervalStartDateFontColor = Convert.ToInt32(items[16]);
                result.intervalEndDateFontColor = Convert.ToInt32(items[17]);
                // These booleans use Convert.ToBoolean without a culture, which accepts "True" or
                // "False" in any letter case.
                result.intervalTitleBold = Convert.ToBoolean(items[18]);
                result.intervalTitleWidth = Convert.ToSingle(items[19], System.Globalization.CultureInfo.InvariantCulture);
                result.intervalTitleItalic = Convert.ToBoolean(items[20]);
                result.intervalTitleUnderline = Convert.ToBoolean(items[21]);
                result.intervalStartDateBold = Convert.ToBoolean(items[22]);
                result.intervalStartDateItalic = Convert.ToBoolean(items[23]);
                result.intervalStartDateUnderline = Convert.ToBoolean(items[24]);
                result.intervalEndDateBold = Convert.ToBoolean(items[25]);
                result.intervalEndDateItalic = Convert.ToBoolean(items[26]);
                result.intervalEndDateUnderline = Convert.ToBoolean(items[27]);
            }
            catch
            {
            }

            return result;
        }

        /// <summary> Create a tag for a give intervals. </summary>
        public static string FormatTaskTag(Interval settings)
        {
            // Writes 28 fields with the invariant culture, in the order ParseTaskTagSafe reads
            // them. The shape is written as its integer value, and index 7 is always an empty
            // placeholder.
            var result = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                       "{0};{1};{2};{3};{4};{5};{6};{7};{8};{9};{10};{11};{12};{13};{14};{15};{16};{17};{18};{19};{20};{21};{22};{23};{24};{25};{26};{27}",
                                       settings.intervalColor, settings.intervalGroup, settings.intervalStartDate,
                                       settings.intervalFinishDate, settings.intervalName, (int) settings.intervalShape,
                                       settings._shapeType, "", settings.intervalNameFont, settings.intervalNameFontSize,
                                       settings.intervalStartDateFontName, settings.intervalStartDateFontSize,
                                       settings.intervalEndDateFontName, settings.intervalEndDateFontSize,
                                       settings.intervalID, settings.intervalNameFontColor,
                                       settings.intervalStartDateFontColor, settings.intervalEndDateFontColor,
                                       settings.intervalTitleBold, settings.intervalTitleWidth, settings.intervalTitleItalic,
                                       settings.intervalTitleUnderline, settings.intervalStartDateBold,
                                       settings.intervalStartDateItalic, settings.intervalStartDateUnderline,
                                       settings.intervalEndDateBold, settings.intervalEndDateItalic,
                                       settings.intervalEndDateUnderline);
            return result;
        }

        #endregion
    }
}
