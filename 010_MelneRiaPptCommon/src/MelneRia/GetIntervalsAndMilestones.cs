/*
 * Rebuilds MileStone and Interval objects from the tags PowerPoint keeps on a slide's shapes. Each
 * method walks the shapes by 1-based index, looks only at a shape's first tag, and splits its
 * value on ';' into positional fields, the first being an "r,g,b,argb,flag" colour. The slide's
 * Version tag selects the layout: when it is empty the older, shorter layout is read, the colour
 * is rebuilt with red and blue swapped and absent heights become -1; otherwise the longer layout
 * is read. The slide is fixed at construction, either the active one or one passed in.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using DataObjects;
using MelneRia.Model;
using log4net;
using System.Reflection;
// ReSharper disable MergeConditionalExpression

namespace MelneRia
{
    using Microsoft.Office.Interop.PowerPoint;
    using Shape = Microsoft.Office.Interop.PowerPoint.Shape;

    /* This class gets an instance of active slide and parse it to retrieve the Miestones and then save these values in List of Mielstones */

    // ReSharper disable once InconsistentNaming
    public partial class GetMilestonesAndIntervals
    {
        public static ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Binds to whichever slide is active now; later calls do not look up the active slide
        /// again.
        /// </summary>
        public GetMilestonesAndIntervals()
        {
            ci = new CultureInfo("en-US");
            _slide = PptUtils.GetActiveSlideSafe();
        }

        /// <summary>
        /// Reads from the given slide instead of the active one.
        /// </summary>
        public GetMilestonesAndIntervals(Slide slide)
        {
            ci = new CultureInfo("en-US");
            _slide = slide;
        }

        /// <summary>
        /// Both Get methods read from this slide; only the constructors set it.
        /// </summary>
        private readonly Slide _slide;
        private CultureInfo ci;
        private CultureInfo ciLocal;

        /// <summary>
        /// Gets the milestones.
        /// </summary>
        /// <returns></returns>
        public List<MileStone> GetMilestones()
        {
            // Refreshed from the configured culture at the start of each Get call.
            ciLocal = Utils.GetConfiguredCultureInfo();
            var milestoneList = new List<MileStone>();
            // Slides with two or fewer shapes yield an empty list without any tag being inspected.
            if (_slide.Shapes.Count > 2)
            {
                // PowerPoint shape collections are 1-based, so the loop runs from 1 to Count
                // inclusive.
                for (var x = 1; x <= _slide.Shapes.Count; x++)
                {
                    Shape sh = _slide.Shapes[x];
                    if (sh.Tags.Count > 0)
                    {
                        // Only the first tag is checked; the length test keeps Substring from
                        // throwing on names shorter than nine characters, and the match is by
                        // prefix, so MILESTONE7 also qualifies.
                        if (sh.Tags.Name(1).Length >= 9)
                        {
                            if (sh.Tags.Name(1).Substring(0, 9) == "MILESTONE")
                            {
                                string tagvalueofshape = sh.Tags.Value(1);
                                // Parsing from here up to the try block is unguarded: a missing
                                // field or bad number throws out of GetMilestones and no list is
                                // returned.
                                string[] tagvalue = tagvalueofshape.Split(';');
                                string colortag = tagvalue[0];
                                // Field 0 holds "r,g,b,argb,flag"; the three channels are read
                                // first.
                                string[] colorarray = colortag.Split(',');
                                int RValue = Convert.ToInt32(colorarray[0]); //r
                                int GValue = Convert.ToInt32(colorarray[1]); //g
                                int BValue = Convert.ToInt32(colorarray[2]); //b

                                // The results are not kept; these calls only make a malformed
                                // fourth or fifth colour part throw.
                                Convert.ToInt32(colorarray[3]);
                                Convert.ToBoolean(colorarray[4]);
                                // Fields 1 to 5 sit at the same place in both layouts: date,
                                // label, then four flags kept as strings until the MileStone is
                                // built.
                                string msday = tagvalue[1];
                                string showlab = tagvalue[2];
                                string showrec = tagvalue[3];
                                string showlin = tagvalue[4];
                                string showdec = tagvalue[5];
                                string showdat;
                                string showdatweek;
                                string textpos;
                                float recsizefactor;
                                string andReqDate;
                                int s_text_Height;
                                // Fallbacks for fields a layout lacks: -1 for heights and sizes, 0
                                // for factors, false for text styles.
                                int s_date_height = -1;
                                int s_extra_height = -1;
                                string markerShapeTag;
                                bool sec;
                                float capfactor = 0;
                                float extraFactor = 0;
                                bool isTextItalic = false;
                                bool isTextBold = false;
                                bool isTextBullets = false;
                                bool isTextUnderline = false;
                                bool isTextStrikethrough = false;
                                float textWidth = -1;
                                float textHeight = -1;

                                // Marker Sizes and Date text are not applied if Version = "" because we don't have anything in the tags 
                                if (_slide.Tags["Version"] == "")
                                {
                                    // Writes default time-scale font and flag connector colour
                                    // tags onto the slide; this runs once for each matching
                                    // milestone shape.
                                    _slide.Tags.Add(TagsNames.TagTimeScaleFont, "Calibri;" + 13f + ";false");
                                    _slide.Tags.Add(TagsNames.TagFlagConnectorColor, "79,129,189" + "," + "true");


                                    // The older layout has no show-date field, so each later index
                                    // is one lower than in the newer layout: week flag at 6
                                    // instead of 7, marker at 7 instead of 8, text position at 9
                                    // instead of 10, through text height at 13 instead of 14;
                                    // index 8 is not read.
                                    showdat = "false";
                                    showdatweek = tagvalue[6];
                                    markerShapeTag = tagvalue[7];
                                    textpos = tagvalue[9];
                                    // Decimal fields use the invariant culture, so "1.5" means one
                                    // and a half whatever the user's locale.
                                    recsizefactor = Convert.ToSingle(tagvalue[10],
                                                                        CultureInfo.InvariantCulture);
                                    andReqDate = tagvalue[11];
                                    capfactor = Convert.ToSingle(tagvalue[12],
                                                                    CultureInfo.InvariantCulture);
                                    s_text_Height = Convert.ToInt32(tagvalue[13]);
                                    s_date_height = -1; // we don't have it anywhere, use default
                                    s_extra_height = -1;
                                    sec = true;


                                    // recreate color tag
                                    {
                                        // Color.FromArgb takes alpha, red, green, blue, so passing
                                        // B first swaps channels: a tag starting "255,0,0" gives
                                        // R=0, B=255 and is rewritten as
                                        // "0,0,255,-16776961,False", the last two being ToArgb and
                                        // the bool's text.
                                        Color cm = Color.FromArgb(255, BValue, GValue, RValue);
                                        var argb = cm.ToArgb();
                                        colortag = cm.R + "," + cm.G + "," + cm.B + "," + argb + "," + false;
                                    }
                                }
                                // Reading data from tags after the Version tag
                                else
                                {
                                    // Newer layout: field 6 is the show-date flag, index 9 is not
                                    // read, and fields 15 to 23 add date and extra heights, the
                                    // sec flag, the extra factor and five text style flags.
                                    showdat = tagvalue[6];
                                    showdatweek = tagvalue[7];
                                    markerShapeTag = tagvalue[8];
                                    textpos = tagvalue[10];
                                    recsizefactor = Convert.ToSingle(tagvalue[11],
                                                                        CultureInfo.InvariantCulture);
                                    andReqDate = tagvalue[12];
                                    capfactor = Convert.ToSingle(tagvalue[13],
                                                                    CultureInfo.InvariantCulture);
                                    s_text_Height = Convert.ToInt32(tagvalue[14]);
                                    s_date_height = Convert.ToInt32(tagvalue[15]);
                                    s_extra_height = Convert.ToInt32(tagvalue[16]);
                                    sec = Convert.ToBoolean(tagvalue[17]);
                                    extraFactor = Convert.ToSingle(tagvalue[18], CultureInfo.InvariantCulture);
                                    isTextItalic = Convert.ToBoolean(tagvalue[19]);
                                    isTextBold = Convert.ToBoolean(tagvalue[20]);
                                    isTextBullets = Convert.ToBoolean(tagvalue[21]);
                                    isTextUnderline = Convert.ToBoolean(tagvalue[22]);
                                    isTextStrikethrough = Convert.ToBoolean(tagvalue[23]);
                                    // Text width and height are read only when the value has more
                                    // than 24 fields; otherwise both stay -1.
                                    if (tagvalue.Length > 24)
                                    {
                                        textWidth = Convert.ToSingle(tagvalue[24], CultureInfo.InvariantCulture);
                                        textHeight = Convert.ToSingle(tagvalue[25], CultureInfo.InvariantCulture);
                                    }
                                }

                                // Only this part is guarded: a bad date or boolean is logged, that
                                // shape is skipped and the loop goes on.
                                try
                                {
                                    // Milestones whose marker field is not "tbName" are skipped
                                    // without a log entry.
                                    if (markerShapeTag == "tbName")
                                    {

                                        {
                                            // The date is parsed with the invariant culture, so
                                            // the tag text does not depend on the user's regional
                                            // settings.
                                            milestoneList.Add(
                                            new MileStone(showlab, colortag,
                                                            Convert.ToDateTime(msday,
                                                                                CultureInfo.InvariantCulture),
                                                            Convert.ToBoolean(showrec),
                                                            Convert.ToBoolean(showlin),
                                                            Convert.ToBoolean(showdec),
                                                            Convert.ToBoolean(showdat),
                                                            Convert.ToBoolean(showdatweek), textpos,
                                                            recsizefactor, andReqDate, capfactor,
                                                            s_text_Height, s_date_height, s_extra_height, sec, extraFactor,
                                                            isTextItalic, isTextBold, isTextBullets,
                                                            isTextUnderline, isTextStrikethrough, textWidth, textHeight, markerShapeTag));


                                        }

                                    }
                                }
                                catch (Exception ex)
                                {
                                    Logger.Error(ex);
                                }
                            }
                        }
                    }
                }
            }
            // Milestones come back in shape order; the list is empty when no shape matches.
            return milestoneList;
        }

        /// <summary>
        /// Gets the intervals.
        /// </summary>
        /// <returns></returns>
        [SuppressMessage("ReSharper", "PossibleInvalidOperationException")]
        public List<Interval> GetIntervals()
        {
            // Unlike GetMilestones, any slide with at least one shape is scanned.
            ciLocal = Utils.GetConfiguredCultureInfo();
            var intervalList = new List<Interval>();
            if (_slide.Shapes.Count > 0)
            {
                for (var k = 1; k <= _slide.Shapes.Count; k++)
                {
                    Shape sh = _slide.Shapes[k];
                    if (sh.Tags.Count > 0)
                    {
                        // Same first-tag prefix test as for milestones, here with the
                        // eight-character prefix INTERVAL.
                        if (sh.Tags.Name(1).Length >= 8)
                        {
                            if (sh.Tags.Name(1).Substring(0, 8) == "INTERVAL")
                            {
                                string tempvalue = sh.Tags.Value(1);
                                // Nothing in this method is caught, so a missing field or
                                // unparsable value in any interval tag throws out of GetIntervals.
                                string[] valarray = tempvalue.Split(';');
                                string colCode = valarray[0];
         
                                string itv_flag = valarray[1];
                                // Fields 2 and 3 are start and end dates in the invariant culture;
                                // their order is not checked here.
                                DateTime itv_start = Convert.ToDateTime(valarray[2], CultureInfo.InvariantCulture);
                                DateTime itv_end = Convert.ToDateTime(valarray[3], CultureInfo.InvariantCulture);
                                string itv_title = valarray[4];
                                string[] color = colCode.Split(',');

                                int RValue = Convert.ToInt32(color[0]); // r
                                int GValue = Convert.ToInt32(color[1]); // g
                                int BValue = Convert.ToInt32(color[2]); // b

                                // Kept only so that a malformed fourth or fifth colour part
                                // throws.
                                Convert.ToInt32(color[3]);
                                Convert.ToBoolean(color[4]);
                                // Field 5 is either a number cast straight to IntShapes, so "3"
                                // becomes (IntShapes)3, or text handed to IntShapeParser.
                                var intShapes = Utils.IsInteger(valarray[5])
                                    ? (IntShapes)Convert.ToInt32(valarray[5])
                                    : IntShapeParser.Parse(valarray[5]);

                                // Field 6 is tested below and field 7 is not read.
                                string itv_dat_pos = valarray[8];
                                var sizeRatio = Convert.ToSingle(valarray[9], CultureInfo.InvariantCulture);
                                string itv_lab_text_pos = valarray[10];

                                var itv_lab_text_size = Convert.ToSingle(valarray[11], CultureInfo.InvariantCulture);
                                string itv_dat_text_pos = valarray[12];
                                var itv_dat_text_size = Convert.ToSingle(valarray[13], CultureInfo.InvariantCulture);
                                // Unlike milestones, fields 0 to 14 sit at the same indices in
                                // both layouts; the Version tag only decides whether fields 15 to
                                // 27 are read.
                                int capSize = Convert.ToInt32(valarray[14]);
                                int s_text_Height;
                                int s_date_height;
                                int s_extra_height;
                                bool sec;

                                float extraFactor = 0;
                                bool itv_lab_text_italic = false;
                                bool itv_lab_text_bullets = false;
                                bool itv_lab_text_underline = false;
                                bool itv_lab_text_strikethrough = false;
                                bool itv_dat_text_italic = false;
                                bool itv_dat_text_bullets = false;
                                bool itv_dat_text_underline = false;
                                bool itv_dat_text_strikethrough = false;

                                // Versioning 
                                if (_slide.Tags["Version"] == "")
                                {
                                    // Older tags carry no heights, so -1 is passed and sec
                                    // defaults to true; the colour gets the same red and blue swap
                                    // as milestones.
                                    s_text_Height = -1;
                                    s_date_height = -1;
                                    s_extra_height = -1;
                                    sec = true;

                                    //recolor color tag
                                    {
                                        Color cm = Color.FromArgb(255, BValue, GValue, RValue);
                                        var argb = cm.ToArgb();
                                        colCode = cm.R + "," + cm.G + "," + cm.B + "," + argb + "," + false;
                                    }

                                }
                                else
                                {
                                    // Newer layout: thirteen more fields, namely three heights,
                                    // the sec flag, the extra factor, then four label and four
                                    // date text style flags.
                                    s_text_Height = Convert.ToInt32(valarray[15]);
                                    s_date_height = Convert.ToInt32(valarray[16]);
                                    s_extra_height = Convert.ToInt32(valarray[17]);
                                    sec = Convert.ToBoolean(valarray[18]);
                                    extraFactor = Convert.ToSingle(valarray[19], CultureInfo.InvariantCulture);
                                    itv_lab_text_italic = Convert.ToBoolean(valarray[20]);
                                    itv_lab_text_bullets = Convert.ToBoolean(valarray[21]);
                                    itv_lab_text_underline = Convert.ToBoolean(valarray[22]);
                                    itv_lab_text_strikethrough = Convert.ToBoolean(valarray[23]);
                                    itv_dat_text_italic = Convert.ToBoolean(valarray[24]);
                                    itv_dat_text_bullets = Convert.ToBoolean(valarray[25]);
                                    itv_dat_text_underline = Convert.ToBoolean(valarray[26]);
                                    itv_dat_text_strikethrough = Convert.ToBoolean(valarray[27]);
                                }

                                // Only intervals whose field 6 is "Shape" are returned; others are
                                // skipped without a log entry.
                                if (valarray[6] == "Shape")
                                {
                                    // The last argument is always "tbName", whatever the tag
                                    // holds.
                                    intervalList.Add(new Interval(itv_title, colCode,
                                                                    itv_flag,
                                                                    itv_start, itv_end,
                                                                    intShapes, itv_dat_pos, sizeRatio,
                                                                    itv_lab_text_pos, itv_lab_text_size,
                                                                    itv_dat_text_pos, itv_dat_text_size,
                                                                    capSize, s_text_Height,
                                                                    s_date_height, s_extra_height, sec,
                                                                    extraFactor,
                                                                    itv_lab_text_italic, itv_lab_text_bullets,
                                                                    itv_lab_text_underline, itv_lab_text_strikethrough,
                                                                    itv_dat_text_italic, itv_dat_text_bullets,
                                                                    itv_dat_text_underline, itv_dat_text_strikethrough,
                                                                    "tbName"
                                                                   ));
                                }
                            }
                        }
                    }
                }
            }
            return intervalList;
        }
    }
}
