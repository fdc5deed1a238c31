// Stand-in for Microsoft.Office.Interop.PowerPoint (PowerPoint is the host program; not rebuilt): in-memory document windows, their view and selection.
using System;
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
        private readonly MemorySelection _selection = new MemorySelection();
        private MemorySlide _slide;

        internal MemoryWindow(MemoryPresentation presentation, int hwnd)
        {
            Pres = presentation;
            HWND = hwnd;
        }

        private ApplicationClass App => Pres.App;
        public Presentation Presentation => Pres;
        public Selection Selection => _selection;
        public View View => this;
        /// <summary>
        /// Always the normal view here, unlike PowerPoint, which reports whichever view the window
        /// is showing.
        /// </summary>
        public PpViewType ViewType => PpViewType.ppViewNormal;
        public int HWND { get; }

        // The slide in view: the one last gone to, else the first slide.
        internal MemorySlide CurrentSlide
        {
            get
            {
                if (_slide == null || _slide.Deleted || _slide.Presentation != Pres) _slide = Pres.SlideList.FirstOrDefault();
                return _slide;
            }
        }

        object View.Slide => CurrentSlide ?? throw new COMException("View.Slide : Invalid request.  No slide is currently in view.");

        void View.GotoSlide(int Index)
        {
            if (Index < 1 || Index > Pres.SlideList.Count) throw new ArgumentException("View.GotoSlide : Index out of bounds.");
            Select(Pres.SlideList[Index - 1], null, null);
        }

        // Goes to `slide` with the given selection (both null: nothing selected), raising the events PowerPoint raises.
        internal void Select(MemorySlide slide, MemorySlide selectedSlide, MemoryShape selectedShape)
        {
            _selection.Slide = selectedSlide;
            _selection.Shape = selectedShape;
            if (slide != null && slide != CurrentSlide)
            {
                _slide = slide;
                App.RaiseSlideSelectionChanged(new MemorySlideRange(slide));
            }
            App.RaiseWindowSelectionChange(_selection);
        }
    }

    public sealed partial class MemorySelection : Selection
    {
        internal MemorySlide Slide;
        /// <summary>
        /// At most one selected shape is held, so ShapeRange always has a single shape, unlike
        /// PowerPoint, where a selection can hold several.
        /// </summary>
        internal MemoryShape Shape;

        public PpSelectionType Type =>
            Shape != null && !Shape.Deleted ? PpSelectionType.ppSelectionShapes
            : Slide != null && !Slide.Deleted ? PpSelectionType.ppSelectionSlides
            : PpSelectionType.ppSelectionNone;

        public ShapeRange ShapeRange => Type == PpSelectionType.ppSelectionShapes ? new MemoryShapeRange(new List<MemoryShape> { Shape }) : throw NothingSelected();

        // Text is never selected here (nothing selects it).
        public TextRange TextRange => throw NothingSelected();

        private static COMException NothingSelected() =>
            new COMException("Selection (unknown member) : Invalid request.  Nothing appropriate is currently selected.");
    }
}
