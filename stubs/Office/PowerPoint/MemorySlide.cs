// Stand-in for Microsoft.Office.Interop.PowerPoint (PowerPoint is the host program; not rebuilt): in-memory slides, the slide collection and slide ranges; Export writes a blank image.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.PowerPoint
{
    public sealed partial class MemorySlides : Slides
    {
        private readonly MemoryPresentation _presentation;

        internal MemorySlides(MemoryPresentation presentation) => _presentation = presentation;

        private List<MemorySlide> List => _presentation.SlideList;
        public int Count => List.Count;
        public IEnumerator GetEnumerator() => List.ToList().GetEnumerator();

        // Every slide here has the blank layout (the only one the code asks for).
        public Slide Add(int Index, PpSlideLayout Layout)
        {
            if (Index < 1 || Index > List.Count + 1) throw new ArgumentException("Slides.Add : Index out of bounds.");
            var slide = new MemorySlide(_presentation, _presentation.NextSlideId++);
            List.Insert(Index - 1, slide);
            return slide;
        }

        public Slide FindBySlideID(int SlideID) =>
            List.FirstOrDefault(s => s.SlideID == SlideID) ?? throw new ArgumentException("Slides.FindBySlideID : Item " + SlideID + " not found in the Slides collection.");
    }

    public sealed partial class MemorySlide : Slide
    {
        internal MemoryPresentation Presentation;
        internal readonly List<MemoryShape> Items = new List<MemoryShape>();
        internal int LastShapeId;
        internal bool Deleted;
        private readonly MemoryTags _tags = new MemoryTags();
        private readonly MemoryShape _background;

        internal MemorySlide(MemoryPresentation presentation, int slideId)
        {
            Presentation = presentation;
            SlideID = slideId;
            Shapes = new MemoryShapes(this);
            _background = new MemoryShape(this, MsoShapeType.msoAutoShape, MsoAutoShapeType.msoShapeRectangle, "Background", 0, 0, 0, 0);
            _background.Fill.ForeColor.ObjectThemeColor = MsoThemeColorIndex.msoThemeColorBackground1;
            _background.Line.Visible = MsoTriState.msoFalse;
        }

        public object Parent => Presentation;
        public int SlideID { get; }
        public int SlideIndex => Presentation == null ? 0 : Presentation.SlideList.IndexOf(this) + 1;
        public Shapes Shapes { get; }
        public Tags Tags => _tags;
        public ShapeRange Background => new MemoryShapeRange(new List<MemoryShape> { _background });

        public SlideRange Duplicate()
        {
            var copy = CloneTo(Presentation, Presentation.NextSlideId++);
            Presentation.SlideList.Insert(SlideIndex, copy);
            return new MemorySlideRange(copy);
        }

        public void Delete()
        {
            Presentation?.SlideList.Remove(this);
            Deleted = true;
        }

        public void Select() => Presentation?.FirstWindow?.Select(this, this, null);
        public void Copy() => Presentation?.App.CopySlides(new[] { this });

        // No renderer: a blank (white) image of the requested size.
        public void Export(string FileName, string FilterName, int ScaleWidth, int ScaleHeight)
        {
            using (var bitmap = new Bitmap(ScaleWidth, ScaleHeight))
            {
                using (var graphics = Graphics.FromImage(bitmap)) graphics.Clear(Color.White);
                bitmap.Save(FileName, ImageFormatOf(FilterName));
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

        // A new shape on top of the others, with the next id and a name unique on this slide, like "Rectangle 3".
        internal MemoryShape Add(MsoShapeType type, MsoAutoShapeType autoShapeType, string label, float left, float top, float width, float height)
        {
            var shape = NewShape(type, autoShapeType, label, left, top, width, height);
            Items.Add(shape);
            return shape;
        }

        // As Add, but not yet in any list.
        internal MemoryShape NewShape(MsoShapeType type, MsoAutoShapeType autoShapeType, string label, float left, float top, float width, float height)
        {
            var name = label + " " + ++LastShapeId;
            while (Items.SelectMany(Flatten).Any(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase))) name = label + " " + ++LastShapeId;
            return new MemoryShape(this, type, autoShapeType, name, left, top, width, height);
        }

        private static IEnumerable<MemoryShape> Flatten(MemoryShape shape) => new[] { shape }.Concat(shape.Children.SelectMany(Flatten));

        // Deep copy with its shapes, tags and background, for `presentation` (null: the clipboard).
        internal MemorySlide CloneTo(MemoryPresentation presentation, int slideId)
        {
            var copy = new MemorySlide(presentation, slideId) { LastShapeId = LastShapeId };
            copy._tags.CopyFrom(_tags);
            ((MemoryFill)copy._background.Fill).CopyFrom((MemoryFill)_background.Fill);
            foreach (var shape in Items) copy.Items.Add(shape.CloneTo(copy));
            return copy;
        }
    }

    public sealed partial class MemorySlideRange : SlideRange
    {
        private readonly MemorySlide _slide;

        internal MemorySlideRange(MemorySlide slide) => _slide = slide;

        /// <summary>
        /// The range always holds one slide and takes only the index 1; a slide name cannot be
        /// converted to a number and throws, unlike PowerPoint, whose SlideRange also accepts
        /// names.
        /// </summary>
        public Slide this[object Index] => Convert.ToInt32(Index) == 1 ? _slide : throw new ArgumentException("The index into the specified collection is out of bounds.");
    }
}
