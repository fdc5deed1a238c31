// Stand-in for Microsoft.Office.Interop.PowerPoint (PowerPoint is the host program; not rebuilt): in-memory document windows, their view and selection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.PowerPoint
{
    public sealed partial class MemoryWindows : DocumentWindows
    {
        private readonly Func<List<MemoryWindow>> _list;

        internal MemoryWindows(Func<List<MemoryWindow>> list) => _list = list;

        public int Count => _list().Count;
        public IEnumerator GetEnumerator() => _list().ToList().GetEnumerator();

        public DocumentWindow this[int Index]
        {
            get
            {
                var list = _list();
                if (Index < 1 || Index > list.Count) throw new ArgumentException("The index into the specified collection is out of bounds.");
                return list[Index - 1];
            }
        }
    }

    public sealed partial class MemoryWindow : DocumentWindow, View
    {
        internal readonly MemoryPresentation Pres;
        private readonly MemorySelection _selection;
        private MemorySlide _slide;

        internal MemoryWindow(MemoryPresentation presentation, int hwnd)
        {
            Pres = presentation;
            HWND = hwnd;
            _selection = new MemorySelection(this);
        }

        private ApplicationClass App => Pres.App;
        public Presentation Presentation => Pres;
        public Selection Selection => _selection;
        public View View => this;
        public PpViewType ViewType { get; set; } = PpViewType.ppViewNormal;
        public string Caption => Pres.Name;
        public int HWND { get; }
        public void Activate() => App.Active = this;

        // The slide in view: the one last gone to, else the first slide.
        internal MemorySlide CurrentSlide
        {
            get
            {
                if (_slide == null || _slide.Deleted || _slide.Presentation != Pres) _slide = Pres.SlideList.FirstOrDefault();
                return _slide;
            }
        }

        object View.Slide
        {
            get => CurrentSlide ?? throw new COMException("View.Slide : Invalid request.  No slide is currently in view.");
            set => GoToSlide((MemorySlide)value);
        }

        PpViewType View.Type => ViewType;

        void View.GotoSlide(int Index)
        {
            if (Index < 1 || Index > Pres.SlideList.Count) throw new ArgumentException("View.GotoSlide : Index out of bounds.");
            GoToSlide(Pres.SlideList[Index - 1]);
        }

        internal void GoToSlide(MemorySlide slide)
        {
            _selection.Clear();
            ChangeSlide(slide);
            App.RaiseWindowSelectionChange(_selection);
        }

        internal void SelectSlide(MemorySlide slide)
        {
            _selection.SetSlide(slide);
            ChangeSlide(slide);
            App.RaiseWindowSelectionChange(_selection);
        }

        internal void SelectShapes(IEnumerable<MemoryShape> shapes, bool replace)
        {
            var list = shapes.ToList();
            if (list.Count == 0) return;
            _selection.SetShapes(list, replace || list[0].Slide != CurrentSlide);
            ChangeSlide(list[0].Slide);
            App.RaiseWindowSelectionChange(_selection);
        }

        internal void SelectText(MemoryTextRange range)
        {
            _selection.SetText(range);
            ChangeSlide(range.Shape.Slide);
            App.RaiseWindowSelectionChange(_selection);
        }

        internal void Unselect()
        {
            _selection.Clear();
            App.RaiseWindowSelectionChange(_selection);
        }

        private void ChangeSlide(MemorySlide slide)
        {
            if (slide == null || slide == CurrentSlide) return;
            _slide = slide;
            App.RaiseSlideSelectionChanged(new MemorySlideRange(new List<MemorySlide> { slide }));
        }
    }

    public sealed partial class MemorySelection : Selection
    {
        private readonly MemoryWindow _window;
        private readonly List<MemoryShape> _shapes = new List<MemoryShape>();
        private MemorySlide _slide;
        private MemoryTextRange _text;
        private PpSelectionType _type = PpSelectionType.ppSelectionNone;

        internal MemorySelection(MemoryWindow window) => _window = window;

        private List<MemoryShape> Shapes => _shapes.Where(s => !s.Deleted).ToList();

        public PpSelectionType Type
        {
            get
            {
                if (_type == PpSelectionType.ppSelectionShapes && Shapes.Count == 0) return PpSelectionType.ppSelectionNone;
                if (_type == PpSelectionType.ppSelectionText && _text.Shape.Deleted) return PpSelectionType.ppSelectionNone;
                if (_type == PpSelectionType.ppSelectionSlides && _slide.Deleted) return PpSelectionType.ppSelectionNone;
                return _type;
            }
        }

        public ShapeRange ShapeRange
        {
            get
            {
                switch (Type)
                {
                    case PpSelectionType.ppSelectionShapes: return new MemoryShapeRange(Shapes);
                    case PpSelectionType.ppSelectionText: return new MemoryShapeRange(new List<MemoryShape> { _text.Shape });
                    default: throw NothingSelected();
                }
            }
        }

        public SlideRange SlideRange =>
            Type == PpSelectionType.ppSelectionNone || _window.CurrentSlide == null
                ? throw NothingSelected()
                : new MemorySlideRange(new List<MemorySlide> { Type == PpSelectionType.ppSelectionSlides ? _slide : _window.CurrentSlide });

        public TextRange TextRange => Type == PpSelectionType.ppSelectionText ? _text : throw NothingSelected();

        public void Unselect() => _window.Unselect();

        internal void Clear()
        {
            _type = PpSelectionType.ppSelectionNone;
            _shapes.Clear();
            _slide = null;
            _text = null;
        }

        internal void SetSlide(MemorySlide slide)
        {
            Clear();
            _type = PpSelectionType.ppSelectionSlides;
            _slide = slide;
        }

        internal void SetShapes(List<MemoryShape> shapes, bool replace)
        {
            var keep = replace || _type != PpSelectionType.ppSelectionShapes ? new List<MemoryShape>() : Shapes;
            Clear();
            _type = PpSelectionType.ppSelectionShapes;
            _shapes.AddRange(keep.Concat(shapes).Distinct());
        }

        internal void SetText(MemoryTextRange range)
        {
            Clear();
            _type = PpSelectionType.ppSelectionText;
            _text = range;
        }

        private static COMException NothingSelected() =>
            new COMException("Selection (unknown member) : Invalid request.  Nothing appropriate is currently selected.");
    }
}
