// Stand-in for Microsoft.Office.Interop.PowerPoint (PowerPoint is the host program; not rebuilt): in-memory slides, the slide collection and slide ranges.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.PowerPoint
{
    public sealed partial class MemorySlides : Slides
    {
        private readonly MemoryPresentation _presentation;

        internal MemorySlides(MemoryPresentation presentation) => _presentation = presentation;

        private List<MemorySlide> List => _presentation.SlideList;
        public int Count => List.Count;
        public Slide this[object Index] => MemorySlideRange.Find(List, Index);
        public IEnumerator GetEnumerator() => List.ToList().GetEnumerator();

        public Slide Add(int Index, PpSlideLayout Layout) => AddSlide(Index, _presentation.Master.Layout(Layout));

        public Slide AddSlide(int Index, CustomLayout pCustomLayout)
        {
            if (Index < 1 || Index > List.Count + 1) throw new ArgumentException("Slides.AddSlide : Index out of bounds.");
            var layout = _presentation.Master.Layout(((MemoryLayout)pCustomLayout).Layout);
            var slide = new MemorySlide(_presentation, _presentation.NextSlideId++, layout);
            List.Insert(Index - 1, slide);
            if (layout.HasTitle)
            {
                var width = _presentation.PageSetup.SlideWidth;
                var height = _presentation.PageSetup.SlideHeight;
                var title = slide.Add(MsoShapeType.msoPlaceholder, MsoAutoShapeType.msoShapeRectangle, "Title", width * 0.08f, height * 0.05f, width * 0.84f, height * 0.18f);
                title.TextFrame2.VerticalAnchor = MsoVerticalAnchor.msoAnchorMiddle;
            }
            return slide;
        }

        public Slide FindBySlideID(int SlideID) =>
            List.FirstOrDefault(s => s.SlideID == SlideID) ?? throw new ArgumentException("Slides.FindBySlideID : Item " + SlideID + " not found in the Slides collection.");

        public SlideRange Range(object Index = null) => MemorySlideRange.Pick(List, Index);

        public SlideRange Paste(int Index = -1) =>
            _presentation.App.PasteSlides(_presentation, Index < 1 ? List.Count + 1 : Index)
            ?? throw new InvalidOperationException("Slides.Paste : Invalid request.  Clipboard is empty or contains data which may not be pasted here.");
    }

    public sealed partial class MemorySlide : Slide
    {
        internal MemoryPresentation Presentation;
        internal readonly List<MemoryShape> Items = new List<MemoryShape>();
        internal MemoryLayout LayoutData;
        internal int LastShapeId;
        internal bool Deleted;
        private readonly MemoryTags _tags = new MemoryTags();
        private readonly MemoryShape _background;

        internal MemorySlide(MemoryPresentation presentation, int slideId, MemoryLayout layout)
        {
            Presentation = presentation;
            SlideID = slideId;
            Name = "Slide" + slideId;
            LayoutData = layout;
            Shapes = new MemoryShapes(this);
            _background = new MemoryShape(this, MsoShapeType.msoAutoShape, MsoAutoShapeType.msoShapeRectangle, "Background", 0, 0, 0, 0, 0);
            _background.Fill.ForeColor.ObjectThemeColor = MsoThemeColorIndex.msoThemeColorBackground1;
            _background.Line.Visible = MsoTriState.msoFalse;
        }

        internal ApplicationClass App => Presentation?.App;
        public Application Application => App;
        public object Parent => Presentation;
        public int SlideID { get; }
        public int SlideIndex => Presentation == null ? 0 : Presentation.SlideList.IndexOf(this) + 1;
        public int SlideNumber => SlideIndex;
        public string Name { get; set; }
        public Shapes Shapes { get; }
        public Tags Tags => _tags;
        public PpSlideLayout Layout { get => LayoutData.Layout; set => LayoutData = Presentation.Master.Layout(value); }
        public CustomLayout CustomLayout { get => LayoutData; set => LayoutData = (MemoryLayout)value; }
        public Design Design => Presentation.Design;
        public Master Master => Presentation.Master;
        public ShapeRange Background => new MemoryShapeRange(new List<MemoryShape> { _background });
        public MsoTriState FollowMasterBackground { get; set; } = MsoTriState.msoTrue;

        internal IEnumerable<MemoryShape> AllShapes => Items.SelectMany(Flatten);
        private static IEnumerable<MemoryShape> Flatten(MemoryShape shape) => new[] { shape }.Concat(shape.Children.SelectMany(Flatten));

        public SlideRange Duplicate()
        {
            var copy = CloneTo(Presentation, Presentation.NextSlideId++);
            Presentation.SlideList.Insert(SlideIndex, copy);
            return new MemorySlideRange(new List<MemorySlide> { copy });
        }

        public void Delete() => Presentation?.RemoveSlide(this);
        public void Select() => Presentation?.FirstWindow?.SelectSlide(this);
        public void Copy() => App?.CopySlides(new[] { this });

        public void Export(string FileName, string FilterName, int ScaleWidth = 0, int ScaleHeight = 0) =>
            Presentation.WriteBlankImage(FileName, FilterName, ScaleWidth, ScaleHeight);

        internal MemoryShape Add(MsoShapeType type, MsoAutoShapeType autoShapeType, string label, float left, float top, float width, float height)
        {
            var shape = NewShape(type, autoShapeType, label, left, top, width, height);
            Items.Add(shape);
            return shape;
        }

        // A new shape with the next id and a name unique on this slide, like "Rectangle 3"; not yet in any list.
        internal MemoryShape NewShape(MsoShapeType type, MsoAutoShapeType autoShapeType, string label, float left, float top, float width, float height)
        {
            var id = ++LastShapeId;
            return new MemoryShape(this, type, autoShapeType, UniqueName(label, ref id), id, left, top, width, height);
        }

        internal void Adopt(MemoryShape shape)
        {
            var id = ++LastShapeId;
            if (AllShapes.Any(s => string.Equals(s.Name, shape.Name, StringComparison.OrdinalIgnoreCase)))
                shape.Name = UniqueName(Regex.Replace(shape.Name, @" \d+$", ""), ref id);
            shape.Id = id;
            Items.Add(shape);
        }

        private string UniqueName(string label, ref int id)
        {
            var name = label + " " + id;
            while (AllShapes.Any(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase)))
            {
                id = ++LastShapeId;
                name = label + " " + id;
            }
            return name;
        }

        // Deep copy with its shapes, tags and background, for `presentation` (null: the clipboard).
        internal MemorySlide CloneTo(MemoryPresentation presentation, int slideId)
        {
            var layout = presentation == null ? LayoutData : presentation.Master.Layout(LayoutData.Layout);
            var copy = new MemorySlide(presentation, slideId, layout) { LastShapeId = LastShapeId, FollowMasterBackground = FollowMasterBackground };
            copy._tags.CopyFrom(_tags);
            ((MemoryFill)copy._background.Fill).CopyFrom((MemoryFill)_background.Fill);
            foreach (var shape in Items) copy.Items.Add(shape.CloneTo(copy));
            return copy;
        }
    }

    public sealed partial class MemorySlideRange : SlideRange
    {
        internal readonly IList<MemorySlide> Slides;

        internal MemorySlideRange(IList<MemorySlide> slides) => Slides = slides;

        public int Count => Slides.Count;
        public Slide this[object Index] => Find(Slides, Index);
        public IEnumerator GetEnumerator() => Slides.ToList().GetEnumerator();
        public int SlideID => ((MemorySlide)Find(Slides, 1)).SlideID;
        public int SlideIndex => ((MemorySlide)Find(Slides, 1)).SlideIndex;
        public void Select() => Find(Slides, 1).Select();
        public void Delete() => Slides.ToList().ForEach(s => s.Delete());

        internal static MemorySlide Find(IList<MemorySlide> list, object index)
        {
            if (index is string name)
                return list.FirstOrDefault(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase))
                       ?? throw new ArgumentException("Item " + name + " not found in the Slides collection.");
            var i = Convert.ToInt32(index);
            if (i < 1 || i > list.Count) throw new ArgumentException("The index into the specified collection is out of bounds.");
            return list[i - 1];
        }

        internal static MemorySlideRange Pick(IList<MemorySlide> list, object index)
        {
            if (index == null || index is System.Reflection.Missing) return new MemorySlideRange(list.ToList());
            if (index is Array items) return new MemorySlideRange(items.Cast<object>().Select(i => Find(list, i)).ToList());
            return new MemorySlideRange(new List<MemorySlide> { Find(list, index) });
        }
    }
}
