// Stand-in for Microsoft.Office.Interop.PowerPoint (PowerPoint is the host program; not rebuilt): an in-memory presentation; SaveAs writes a plain text listing, Export writes blank images.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.PowerPoint
{
    public sealed partial class MemoryPresentation : Presentation
    {
        internal readonly ApplicationClass App;
        internal readonly List<MemorySlide> SlideList = new List<MemorySlide>();
        internal readonly List<MemoryWindow> WindowList = new List<MemoryWindow>();
        internal readonly MemoryTheme Theme = new MemoryTheme();
        internal readonly MemoryMaster Master;
        internal readonly MemoryDesign Design;
        internal int NextSlideId = 256;
        private readonly MemoryPageSetup _pageSetup = new MemoryPageSetup();

        internal MemoryPresentation(ApplicationClass app, string name)
        {
            App = app;
            Name = FullName = name;
            Path = "";
            Master = new MemoryMaster(this);
            Design = new MemoryDesign(Master);
            Slides = new MemorySlides(this);
            Windows = new MemoryWindows(() => WindowList);
        }

        public Application Application => App;
        public string Name { get; private set; }
        public string FullName { get; private set; }
        public string Path { get; private set; }
        public Slides Slides { get; }
        public PageSetup PageSetup => _pageSetup;
        public Designs Designs => Design;
        public Master SlideMaster => Master;
        public DocumentWindows Windows { get; }
        public MsoTriState Saved { get; set; } = MsoTriState.msoFalse;
        internal MemoryWindow FirstWindow => WindowList.FirstOrDefault();

        internal void SetFile(string fileName)
        {
            FullName = System.IO.Path.GetFullPath(fileName);
            Name = System.IO.Path.GetFileName(FullName);
            Path = System.IO.Path.GetDirectoryName(FullName);
        }

        public void Save()
        {
            App.RaisePresentationSave(this);
            if (Path != "") File.WriteAllText(FullName, Listing());
            Saved = MsoTriState.msoTrue;
        }

        public void SaveAs(string FileName, PpSaveAsFileType FileFormat = PpSaveAsFileType.ppSaveAsDefault, MsoTriState EmbedTrueTypeFonts = MsoTriState.msoTriStateMixed)
        {
            SetFile(FileName);
            Save();
        }

        public void Export(string Path, string FilterName, int ScaleWidth = 0, int ScaleHeight = 0)
        {
            Directory.CreateDirectory(Path);
            foreach (var slide in SlideList)
                WriteBlankImage(System.IO.Path.Combine(Path, "Slide" + slide.SlideIndex + "." + FilterName.ToUpperInvariant()), FilterName, ScaleWidth, ScaleHeight);
        }

        public void Close() => App.ClosePresentation(this);

        internal void RemoveSlide(MemorySlide slide)
        {
            SlideList.Remove(slide);
            slide.Deleted = true;
        }

        // No renderer: a blank (white) image of the requested size, or of the slide size at 96 dpi.
        internal void WriteBlankImage(string fileName, string filterName, int width, int height)
        {
            var slideWidth = (int)Math.Round(_pageSetup.SlideWidth * 96 / 72);
            var slideHeight = (int)Math.Round(_pageSetup.SlideHeight * 96 / 72);
            if (width <= 0 && height <= 0) { width = slideWidth; height = slideHeight; }
            else if (width <= 0) width = Math.Max(1, height * slideWidth / slideHeight);
            else if (height <= 0) height = Math.Max(1, width * slideHeight / slideWidth);
            using (var bitmap = new Bitmap(width, height))
            {
                using (var graphics = Graphics.FromImage(bitmap)) graphics.Clear(Color.White);
                bitmap.Save(fileName, ImageFormatOf(filterName));
            }
        }

        private static ImageFormat ImageFormatOf(string filterName)
        {
            switch ((filterName ?? "").Trim('.').ToUpperInvariant())
            {
                case "JPG":
                case "JPEG": return ImageFormat.Jpeg;
                case "GIF": return ImageFormat.Gif;
                case "BMP": return ImageFormat.Bmp;
                case "TIF":
                case "TIFF": return ImageFormat.Tiff;
                default: return ImageFormat.Png;
            }
        }

        // The saved file: slides, their tags and shapes (name, type, geometry, visibility, text, tags).
        internal string Listing()
        {
            var text = new StringBuilder();
            text.AppendLine("Presentation " + FullName);
            text.AppendLine("SlideSize " + F(_pageSetup.SlideWidth) + " x " + F(_pageSetup.SlideHeight));
            foreach (var slide in SlideList)
            {
                text.AppendLine("Slide " + slide.SlideIndex + " SlideID=" + slide.SlideID + " Name=" + slide.Name + " Layout=" + slide.Layout);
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

    public sealed partial class MemoryPageSetup : PageSetup
    {
        public float SlideWidth { get; set; } = 960f;
        public float SlideHeight { get; set; } = 540f;

        public PpSlideSizeType SlideSize
        {
            get
            {
                if (SlideWidth == 720f && SlideHeight == 540f) return PpSlideSizeType.ppSlideSizeOnScreen;
                if (SlideWidth == 720f && SlideHeight == 405f) return PpSlideSizeType.ppSlideSizeOnScreen16x9;
                if (SlideWidth == 720f && SlideHeight == 450f) return PpSlideSizeType.ppSlideSizeOnScreen16x10;
                return PpSlideSizeType.ppSlideSizeCustom;
            }
            set
            {
                switch (value)
                {
                    case PpSlideSizeType.ppSlideSizeOnScreen: SlideWidth = 720f; SlideHeight = 540f; break;
                    case PpSlideSizeType.ppSlideSizeOnScreen16x9: SlideWidth = 720f; SlideHeight = 405f; break;
                    case PpSlideSizeType.ppSlideSizeOnScreen16x10: SlideWidth = 720f; SlideHeight = 450f; break;
                }
            }
        }
    }

    public sealed partial class MemoryDesign : Designs, Design
    {
        internal MemoryDesign(MemoryMaster master) => SlideMaster = master;

        public int Count => 1;
        public Design this[object Index] => Index is string || Convert.ToInt32(Index) == 1 ? this : throw new ArgumentException("The index into the specified collection is out of bounds.");
        public IEnumerator GetEnumerator() => new[] { this }.GetEnumerator();
        public string Name => "Office Theme";
        public Master SlideMaster { get; }
    }

    public sealed partial class MemoryMaster : Master, CustomLayouts
    {
        private readonly MemoryPresentation _presentation;
        private readonly List<MemoryLayout> _layouts;

        internal MemoryMaster(MemoryPresentation presentation)
        {
            _presentation = presentation;
            _layouts = new List<MemoryLayout>
            {
                new MemoryLayout("Title Slide", PpSlideLayout.ppLayoutTitle, true),
                new MemoryLayout("Title and Content", PpSlideLayout.ppLayoutText, true),
                new MemoryLayout("Title Only", PpSlideLayout.ppLayoutTitleOnly, true),
                new MemoryLayout("Blank", PpSlideLayout.ppLayoutBlank, false)
            };
        }

        public string Name => "Office Theme";
        public float Width => _presentation.PageSetup.SlideWidth;
        public float Height => _presentation.PageSetup.SlideHeight;
        public OfficeTheme Theme => _presentation.Theme;
        public CustomLayouts CustomLayouts => this;
        public int Count => _layouts.Count;
        public IEnumerator GetEnumerator() => _layouts.GetEnumerator();

        public CustomLayout this[object Index]
        {
            get
            {
                if (Index is string name) return _layouts.FirstOrDefault(l => l.Name == name) ?? throw new ArgumentException("Item " + name + " not found in the CustomLayouts collection.");
                var i = Convert.ToInt32(Index);
                if (i < 1 || i > _layouts.Count) throw new ArgumentException("The index into the specified collection is out of bounds.");
                return _layouts[i - 1];
            }
        }

        internal MemoryLayout Layout(PpSlideLayout layout) => _layouts.FirstOrDefault(l => l.Layout == layout) ?? _layouts.Last();
    }

    public sealed partial class MemoryLayout : CustomLayout
    {
        internal MemoryLayout(string name, PpSlideLayout layout, bool hasTitle)
        {
            Name = name;
            Layout = layout;
            HasTitle = hasTitle;
        }

        public string Name { get; }
        internal PpSlideLayout Layout { get; }
        internal bool HasTitle { get; }
    }
}
