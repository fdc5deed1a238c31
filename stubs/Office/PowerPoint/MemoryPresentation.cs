// Stand-in for Microsoft.Office.Interop.PowerPoint (PowerPoint is the host program; not rebuilt): an in-memory presentation; SaveAs writes a plain text listing.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.PowerPoint
{
    // Also its own page setup: PowerPoint's default 13.33 x 7.5 in slide, which PowerPoint reports as a custom size.
    public sealed partial class MemoryPresentation : Presentation, PageSetup
    {
        internal readonly ApplicationClass App;
        internal readonly List<MemorySlide> SlideList = new List<MemorySlide>();
        internal readonly List<MemoryWindow> WindowList = new List<MemoryWindow>();
        internal readonly MemoryMaster Master;
        internal int NextSlideId = 256;

        internal MemoryPresentation(ApplicationClass app, string name)
        {
            App = app;
            FullName = name;
            Master = new MemoryMaster(this);
            Slides = new MemorySlides(this);
            Windows = new MemoryWindows(() => WindowList);
        }

        public string FullName { get; internal set; }
        public Slides Slides { get; }
        public PageSetup PageSetup => this;
        public Designs Designs => Master;
        public Master SlideMaster => Master;
        public DocumentWindows Windows { get; }
        /// <summary>
        /// The slide size is fixed at 960 x 540 points and cannot be changed, unlike PowerPoint,
        /// where SlideWidth and SlideHeight can be set.
        /// </summary>
        public float SlideWidth => 960f;
        public float SlideHeight => 540f;
        public PpSlideSizeType SlideSize => PpSlideSizeType.ppSlideSizeCustom;
        internal MemoryWindow FirstWindow => WindowList.FirstOrDefault();

        /// <summary>
        /// FileFormat and EmbedTrueTypeFonts are ignored: the text listing is written whatever
        /// format is requested, unlike PowerPoint, which saves in the requested format.
        /// </summary>
        public void SaveAs(string FileName, PpSaveAsFileType FileFormat = PpSaveAsFileType.ppSaveAsDefault, MsoTriState EmbedTrueTypeFonts = MsoTriState.msoFalse)
        {
            FullName = Path.GetFullPath(FileName);
            App.RaisePresentationSave(this);
            File.WriteAllText(FullName, Listing());
        }

        public void Close() => App.ClosePresentation(this);

        // The saved file: slides, their tags and shapes (name, type, geometry, visibility, text, tags).
        private string Listing()
        {
            var text = new StringBuilder();
            text.AppendLine("Presentation " + FullName);
            text.AppendLine("SlideSize " + F(SlideWidth) + " x " + F(SlideHeight));
            foreach (var slide in SlideList)
            {
                text.AppendLine("Slide " + slide.SlideIndex + " SlideID=" + slide.SlideID);
                WriteTags(text, "  ", (MemoryTags)slide.Tags);
                foreach (var shape in slide.Items) WriteShape(text, "  ", shape);
            }
            return text.ToString();
        }

        private static void WriteShape(StringBuilder text, string indent, MemoryShape shape)
        {
            text.AppendLine(indent + "Shape \"" + shape.Name + "\" Type=" + shape.Type + " AutoShapeType=" + shape.AutoShapeType +
                            " Left=" + F(shape.Left) + " Top=" + F(shape.Top) + " Width=" + F(shape.Width) + " Height=" + F(shape.Height) +
                            " Rotation=" + F(shape.Rotation) + " Visible=" + (shape.Visible == MsoTriState.msoTrue));
            if (shape.HasTextFrame == MsoTriState.msoTrue && shape.Text != "") text.AppendLine(indent + "  Text: " + Escape(shape.Text));
            WriteTags(text, indent + "  ", (MemoryTags)shape.Tags);
            if (shape.TableData != null)
                for (var r = 1; r <= shape.TableData.RowCount; r++)
                for (var c = 1; c <= shape.TableData.ColumnCount; c++)
                {
                    var cellText = ((MemoryShape)shape.TableData.Cell(r, c).Shape).Text;
                    if (cellText != "") text.AppendLine(indent + "  Cell(" + r + "," + c + "): " + Escape(cellText));
                }
            foreach (var child in shape.Children) WriteShape(text, indent + "  ", child);
        }

        private static void WriteTags(StringBuilder text, string indent, MemoryTags tags)
        {
            foreach (var tag in tags.Items) text.AppendLine(indent + "Tag " + tag.Key + "=" + Escape(tag.Value));
        }

        private static string F(float value) => value.ToString("0.##", CultureInfo.InvariantCulture);
        private static string Escape(string value) => value.Replace("\\", "\\\\").Replace("\r\n", "\\n").Replace("\r", "\\n").Replace("\n", "\\n").Replace("\v", "\\v");
    }

    // The presentation's one design and its slide master.
    public sealed partial class MemoryMaster : Designs, Design, Master
    {
        private readonly MemoryPresentation _presentation;

        internal MemoryMaster(MemoryPresentation presentation) => _presentation = presentation;

        public Design this[object Index] => this;
        public Master SlideMaster => this;
        public float Height => _presentation.SlideHeight;
        public OfficeTheme Theme => MemoryTheme.Default;
    }
}
