/*
 * Static helpers over the PowerPoint object model. Methods ending in Safe, and the other
 * active-window readers, catch host exceptions, log them and return null, an empty string or
 * false; the rest let exceptions propagate. Members that read the active presentation or window
 * first check that presentations and windows exist.
 */
namespace MelneRia
{
    using System;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Reflection;
    using System.Windows.Forms;
    using LanlaRo;
    using log4net;
    using Microsoft.Office.Core;
    using Microsoft.Office.Interop.PowerPoint;
    using Shape = Microsoft.Office.Interop.PowerPoint.Shape;

    // PowerPoint helpers: members given a Slide or Shape work on it alone, the others on the active window, presentation and slide.
    public static class PptUtils
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        // The only place that reaches Globals, so the "Safe" members below catch a missing host.
        private static Microsoft.Office.Interop.PowerPoint.Application HostApplication
        {
            get { return Globals.ThisAddIn.Application; }
        }

        #region Active presentation, slide and selection

        public static Presentation GetActivePresentationSafe()
        {
            try
            {
                var application = HostApplication;
                // Checking both counts first returns null for the common case with nothing open
                // without going through the exception path; the catch covers any other failure.
                if (application.Presentations.Count == 0 || application.Windows.Count == 0)
                {
                    return null;
                }

                return application.ActivePresentation;
            }
            catch (Exception ex)
            {
                Logger.Debug("No active presentation", ex);
                return null;
            }
        }

        public static Slide GetActiveSlideSafe()
        {
            try
            {
                var application = HostApplication;
                if (application.Presentations.Count == 0 || application.Windows.Count == 0)
                {
                    return null;
                }

                // The "as" cast gives null when the view's current object is not a Slide.
                return application.ActiveWindow.View.Slide as Slide;
            }
            catch (Exception ex)
            {
                Logger.Debug("No active slide", ex);
                return null;
            }
        }

        public static bool PresentationIsOpen()
        {
            return GetActivePresentationSafe() != null;
        }

        public static bool IsNormalViewModeSelected()
        {
            try
            {
                var application = HostApplication;
                // The && short-circuits, so ActiveWindow is read only when a window exists.
                return application.Windows.Count > 0 && application.ActiveWindow.ViewType == PpViewType.ppViewNormal;
            }
            catch (Exception ex)
            {
                Logger.Debug("No active window", ex);
                return false;
            }
        }

        /// <summary>The single shape selected (or whose text is selected) in the active window, else null.</summary>
        public static Shape GetSelectedShape()
        {
            try
            {
                var application = HostApplication;
                if (application.Windows.Count == 0)
                {
                    return null;
                }

                var selection = application.ActiveWindow.Selection;
                // A text selection counts too: editing a shape's text still yields that shape.
                if (selection.Type != PpSelectionType.ppSelectionShapes && selection.Type != PpSelectionType.ppSelectionText)
                {
                    return null;
                }

                var shapeRange = selection.ShapeRange;
                // ShapeRange is 1-based; zero or several selected shapes give null.
                return shapeRange.Count == 1 ? shapeRange[1] : null;
            }
            catch (Exception ex)
            {
                Logger.Debug("Cannot read the selected shape", ex);
                return null;
            }
        }

        public static void SelectShapeByName(string shapeName)
        {
            // Does nothing when no shape on the active slide has that name.
            var shape = GetShapeByNameSafe(shapeName);
            if (shape != null)
            {
                shape.Select();
            }
        }

        public static Shape GetShapeByNameSafe(string shapeName)
        {
            return GetShapeByNameSafe(GetActiveSlideSafe(), shapeName);
        }

        public static Color GetActiveSlideBackgroundColor()
        {
            var slide = GetActiveSlideSafe();
            // Office keeps red in the low byte of an RGB value; the helper is given alpha 255 for
            // an opaque color. White is the fallback when no slide is active.
            return slide == null ? Color.White : Utils.SwapRAndBAndSetAlphaChannel(slide.Background.Fill.ForeColor.RGB, 255);
        }

        public static float GetMasterSlideHeight()
        {
            // Precondition: a presentation must be active, since the Safe call's null is used
            // without a check.
            return GetActivePresentationSafe().SlideMaster.Height;
        }

        public static HostVersion GetHostVersion()
        {
            var version = HostApplication.Version;
            // The version string is parsed with the invariant culture and truncated: "15.0" gives
            // 15, "16.0" falls to FutureVersion and "11.0" to OldVersion.
            var major = (int)float.Parse(version, CultureInfo.InvariantCulture);
            switch (major)
            {
                case 12:
                    return HostVersion.Office2007;
                case 14:
                    return HostVersion.Office2010;
                case 15:
                    return HostVersion.Office2013;
                default:
                    return major < 12 ? HostVersion.OldVersion : HostVersion.FutureVersion;
            }
        }

        public static void StartNewUndoEntry()
        {
            // Application.StartNewUndoEntry exists from PowerPoint 2010 on.
            if (GetHostVersion() != HostVersion.Office2007)
            {
                HostApplication.StartNewUndoEntry();
            }
        }

        /// <summary>Adds a blank slide after the active slide (or at the end) and goes to it.</summary>
        public static void AddNewSlide()
        {
            var presentation = HostApplication.ActivePresentation;
            var activeSlide = GetActiveSlideSafe();
            // SlideIndex is 1-based, so +1 inserts right after the active slide: active slide 3 of
            // 5 gives index 4. With no active slide, Count + 1 appends.
            var index = activeSlide != null ? activeSlide.SlideIndex + 1 : presentation.Slides.Count + 1;

            var slide = presentation.Slides.Add(index, PpSlideLayout.ppLayoutBlank);
            // The new slide's index is read back after insertion.
            HostApplication.ActiveWindow.View.GotoSlide(slide.SlideIndex);
        }

        public static void DiscardActiveSlide()
        {
            var slide = GetActiveSlideSafe();
            if (slide != null)
            {
                slide.Delete();
            }
        }

        #endregion

        #region Slides and shapes

        public static Shape GetShapeByNameSafe(this Slide slide, string shapeName)
        {
            // A null slide or an empty name returns null before touching the host.
            if (slide == null || string.IsNullOrEmpty(shapeName))
            {
                return null;
            }

            try
            {
                // Indexing Shapes by a name that does not exist throws; the catch turns that into
                // null.
                return slide.Shapes[shapeName];
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static Presentation GetParentPresentation(Slide slide)
        {
            // The cast assumes the slide's Parent is its presentation.
            return (Presentation)slide.Parent;
        }

        public static SizeF GetSlideSize(this Slide slide)
        {
            var pageSetup = GetParentPresentation(slide).PageSetup;
            // The size is in points, as the page setup gives it.
            return new SizeF(pageSetup.SlideWidth, pageSetup.SlideHeight);
        }

        public static string GetSlideTitleSafe(Slide slide)
        {
            try
            {
                // Returns an empty string when the slide has no title placeholder.
                if (slide == null || slide.Shapes.HasTitle != MsoTriState.msoTrue)
                {
                    return string.Empty;
                }

                return slide.Shapes.Title.TextFrame.TextRange.Text;
            }
            catch (Exception ex)
            {
                Logger.Warn("Cannot read the slide title", ex);
                return string.Empty;
            }
        }

        // The image format is named by the file extension; highResolution doubles the screen size.
        public static void ExportAsImage(Slide slide, string fileName, bool highResolution)
        {
            var slideSize = GetSlideSize(slide);
            // Converts points to pixels at 96 pixels per inch over 72 points per inch, doubled for
            // high resolution: a 720×540 slide exports at 960×720, or 1920×1440.
            var pixelsPerPoint = (highResolution ? 2f : 1f) * 96f / 72f;
            // "photo.png" gives the filter "PNG".
            var filterName = Path.GetExtension(fileName).TrimStart('.').ToUpperInvariant();

            // The int casts truncate fractional pixels toward zero.
            slide.Export(fileName, filterName, (int)(slideSize.Width * pixelsPerPoint), (int)(slideSize.Height * pixelsPerPoint));
        }

        public static float Bottom(this Shape shape)
        {
            return shape.Top + shape.Height;
        }

        public static float Right(this Shape shape)
        {
            return shape.Left + shape.Width;
        }

        public static float MiddleX(this Shape shape)
        {
            return shape.Left + shape.Width / 2;
        }

        public static float MiddleY(this Shape shape)
        {
            return shape.Top + shape.Height / 2;
        }

        public static void HCenter(this Shape shape, Shape reference)
        {
            HCenter(shape, reference.MiddleX());
        }

        public static void HCenter(this Shape shape, float middleX)
        {
            // Sets Left so the shape's center lands on middleX and leaves the width unchanged:
            // width 100 and middleX 300 give Left 250.
            shape.Left = middleX - shape.Width / 2;
        }

        public static void DeleteSafe(this GradientStops gradientStops, int index)
        {
            // Gradient stops are 1-based; an index outside 1..Count is ignored instead of reaching
            // Delete.
            if (index >= 1 && index <= gradientStops.Count)
            {
                gradientStops.Delete(index);
            }
        }

        public static MsoTriState ToMsoTriState(this bool value)
        {
            return value ? MsoTriState.msoTrue : MsoTriState.msoFalse;
        }

        public static MsoTextUnderlineType ToUnderlineStyle(this bool isUnderlined)
        {
            return isUnderlined ? MsoTextUnderlineType.msoUnderlineSingleLine : MsoTextUnderlineType.msoNoUnderline;
        }

        #endregion

        #region Text measuring

        // A user-set title width scaled to the text's width in the new font; an automatic (null) width stays as it is.
        public static float? MeasureTextWidthOnChangingTemplate(string text, OtlFontSettings newFontSettings, OtlFontSettings oldFontSettings, float? width)
        {
            var slide = GetActiveSlideSafe();
            // An automatic (null) width, or no active slide, returns the width unchanged.
            if (!width.HasValue || slide == null)
            {
                return width;
            }

            var oldTextWidth = RendererUtils.MeasureText(slide, text, oldFontSettings, null).Width;
            var newTextWidth = RendererUtils.MeasureText(slide, text, newFontSettings, null).Width;
            // Scales the width by the ratio of the text widths: width 100, old text 50 and new
            // text 60 give 120. An old text width of zero keeps the width and avoids a division by
            // zero.
            return oldTextWidth > 0 ? width.Value * newTextWidth / oldTextWidth : width;
        }

        #endregion

        #region Clipboard, e-mail

        public static Image GetClipboardImage()
        {
            // Returns null when the clipboard holds no image.
            return Clipboard.ContainsImage() ? Clipboard.GetImage() : null;
        }

        public static OutlookInstalledStatus GetOutlookInstalledOnMachineStatus()
        {
            // When the Outlook ProgID is not registered, the status is NOT_INSTALLED. When it is
            // registered but the Utils check fails, the status is NOT_REACHABLE.
            if (Type.GetTypeFromProgID("Outlook.Application") == null)
            {
                return OutlookInstalledStatus.NOT_INSTALLED;
            }

            return Utils.IsOutlookInstalledOnMachine() ? OutlookInstalledStatus.INSTALLED : OutlookInstalledStatus.NOT_REACHABLE;
        }

        public static void ShowEmailErrorWindow(Exception ex)
        {
            // The full exception is logged; the message box shows only its message.
            Logger.Error(ex);
            OtlMessageBox.ErrorMsg("An error occurred while sharing the timeline:\n\n" + ex.Message +
                                   "\n\nPlease try again, or send your feedback by emailing feedback@melneria.com");
        }

        #endregion
    }
}
