// Stand-in for Microsoft.Office.Interop.PowerPoint.ApplicationClass (PowerPoint is the host program; not rebuilt): an in-memory application that raises the events the add-in subscribes to.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.PowerPoint
{
    public partial class ApplicationClass : Application
    {
        internal readonly List<MemoryPresentation> PresentationList = new List<MemoryPresentation>();
        internal readonly List<MemoryWindow> WindowList = new List<MemoryWindow>();
        internal MemoryWindow Active;
        private int _presentationCount;
        private int _nextHwnd = 0x20000;
        private List<MemorySlide> _copiedSlides = new List<MemorySlide>();
        private List<MemoryShape> _copiedShapes = new List<MemoryShape>();

        public ApplicationClass()
        {
            Presentations = new MemoryPresentations(this);
            Windows = new MemoryWindows(() => WindowList);
            CommandBars = new MemoryCommandBars(this);
        }

        public event EApplication_WindowSelectionChangeEventHandler WindowSelectionChange;
        public event EApplication_SlideSelectionChangedEventHandler SlideSelectionChanged;
        public event EApplication_PresentationCloseEventHandler PresentationClose;
        public event EApplication_PresentationSaveEventHandler PresentationSave;

        public Presentations Presentations { get; }
        public DocumentWindows Windows { get; }
        public CommandBars CommandBars { get; }
        public string Name => "Microsoft PowerPoint";
        public string Version => "16.0";
        public string Caption { get; set; } = "PowerPoint";
        public MsoTriState Visible { get; set; } = MsoTriState.msoTrue;
        public int HWND { get; } = 0x10000;

        public Presentation ActivePresentation =>
            Active?.Pres ?? throw new COMException("Application.ActivePresentation : Invalid request.  There is no active presentation.");

        public DocumentWindow ActiveWindow =>
            Active ?? throw new COMException("Application.ActiveWindow : Invalid request.  There is no currently active document window.");

        public void StartNewUndoEntry()
        {
        }

        public void RaiseWindowSelectionChange(Selection Sel) => WindowSelectionChange?.Invoke(Sel);
        public void RaiseSlideSelectionChanged(SlideRange SldRange) => SlideSelectionChanged?.Invoke(SldRange);
        public void RaisePresentationClose(Presentation Pres) => PresentationClose?.Invoke(Pres);
        public void RaisePresentationSave(Presentation Pres) => PresentationSave?.Invoke(Pres);

        internal MemoryPresentation NewPresentation(bool withWindow)
        {
            var presentation = new MemoryPresentation(this, "Presentation" + ++_presentationCount);
            PresentationList.Add(presentation);
            if (withWindow)
            {
                var window = new MemoryWindow(presentation, _nextHwnd++);
                presentation.WindowList.Add(window);
                WindowList.Add(window);
                Active = window;
            }
            return presentation;
        }

        internal void ClosePresentation(MemoryPresentation presentation)
        {
            RaisePresentationClose(presentation);
            foreach (var window in presentation.WindowList) WindowList.Remove(window);
            presentation.WindowList.Clear();
            PresentationList.Remove(presentation);
            if (Active != null && Active.Pres == presentation) Active = WindowList.LastOrDefault();
        }

        internal void CopyShapes(IEnumerable<MemoryShape> shapes)
        {
            _copiedShapes = shapes.Select(s => s.CloneTo(null)).ToList();
            _copiedSlides = new List<MemorySlide>();
        }

        internal void CopySlides(IEnumerable<MemorySlide> slides)
        {
            _copiedSlides = slides.Select(s => s.CloneTo(null, 0)).ToList();
            _copiedShapes = new List<MemoryShape>();
        }

        internal ShapeRange PasteShapes(MemorySlide slide)
        {
            if (_copiedShapes.Count == 0) return null;
            var pasted = new List<MemoryShape>();
            foreach (var shape in _copiedShapes)
            {
                var copy = shape.CloneTo(slide);
                slide.Adopt(copy);
                pasted.Add(copy);
            }
            return new MemoryShapeRange(pasted);
        }

        internal SlideRange PasteSlides(MemoryPresentation presentation, int index)
        {
            if (_copiedSlides.Count == 0) return null;
            var pasted = new List<MemorySlide>();
            index = Math.Min(Math.Max(1, index), presentation.SlideList.Count + 1);
            foreach (var slide in _copiedSlides)
            {
                var copy = slide.CloneTo(presentation, presentation.NextSlideId++);
                presentation.SlideList.Insert(index - 1 + pasted.Count, copy);
                pasted.Add(copy);
            }
            return new MemorySlideRange(pasted);
        }

        // The "Paste" commands: slides go after the slide in view, shapes onto it.
        internal void Paste()
        {
            if (Active == null) return;
            var current = Active.CurrentSlide;
            if (_copiedSlides.Count > 0) PasteSlides(Active.Pres, current == null ? 1 : current.SlideIndex + 1);
            else if (current != null) PasteShapes(current);
        }
    }

    public sealed partial class MemoryPresentations : Presentations
    {
        private readonly ApplicationClass _app;

        internal MemoryPresentations(ApplicationClass app) => _app = app;

        public int Count => _app.PresentationList.Count;
        public IEnumerator GetEnumerator() => _app.PresentationList.ToList().GetEnumerator();

        public Presentation this[object Index]
        {
            get
            {
                var list = _app.PresentationList;
                if (Index is string name)
                    return list.FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase) || string.Equals(p.FullName, name, StringComparison.OrdinalIgnoreCase))
                           ?? throw new ArgumentException("Item " + name + " not found in the Presentations collection.");
                var i = Convert.ToInt32(Index);
                if (i < 1 || i > list.Count) throw new ArgumentException("The index into the specified collection is out of bounds.");
                return list[i - 1];
            }
        }

        public Presentation Add(MsoTriState WithWindow = MsoTriState.msoTrue) => _app.NewPresentation(WithWindow != MsoTriState.msoFalse);

        // The file's content is not read (only this stand-in's own listing format exists here): the presentation opens empty.
        public Presentation Open(string FileName, MsoTriState ReadOnly = MsoTriState.msoFalse, MsoTriState Untitled = MsoTriState.msoFalse, MsoTriState WithWindow = MsoTriState.msoTrue)
        {
            if (!File.Exists(FileName)) throw new COMException("Presentations.Open : PowerPoint couldn't open the file " + FileName + ".");
            var presentation = _app.NewPresentation(WithWindow != MsoTriState.msoFalse);
            if (Untitled == MsoTriState.msoFalse) presentation.SetFile(FileName);
            presentation.Saved = MsoTriState.msoTrue;
            return presentation;
        }
    }

    public sealed partial class MemoryCommandBars : CommandBars
    {
        private readonly ApplicationClass _app;

        internal MemoryCommandBars(ApplicationClass app) => _app = app;

        public CommandBar this[object Index] => new MemoryCommandBar(Convert.ToString(Index));

        // Only the paste commands do something; dialogs and the rest are not there.
        public void ExecuteMso(string idMso)
        {
            if (idMso != null && idMso.StartsWith("Paste", StringComparison.Ordinal)) _app.Paste();
        }
    }

    public sealed partial class MemoryCommandBar : CommandBar
    {
        internal MemoryCommandBar(string name) => Name = name;

        public string Name { get; }
    }
}
