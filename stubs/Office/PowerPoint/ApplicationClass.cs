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
        /// <summary>
        /// The name and version are fixed here, unlike PowerPoint, which reports the version that
        /// is installed.
        /// </summary>
        public string Name => "Microsoft PowerPoint";
        public string Version => "16.0";
        public MsoTriState Visible { get; set; } = MsoTriState.msoTrue;

        public Presentation ActivePresentation =>
            Active?.Pres ?? throw new COMException("Application.ActivePresentation : Invalid request.  There is no active presentation.");

        public DocumentWindow ActiveWindow =>
            Active ?? throw new COMException("Application.ActiveWindow : Invalid request.  There is no currently active document window.");

        /// <summary>
        /// An empty body: no undo entry is started, unlike PowerPoint, where the changes that
        /// follow are grouped into a new undo entry.
        /// </summary>
        public void StartNewUndoEntry()
        {
        }

        internal void RaiseWindowSelectionChange(Selection Sel) => WindowSelectionChange?.Invoke(Sel);
        internal void RaiseSlideSelectionChanged(SlideRange SldRange) => SlideSelectionChanged?.Invoke(SldRange);
        internal void RaisePresentationSave(Presentation Pres) => PresentationSave?.Invoke(Pres);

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
            PresentationClose?.Invoke(presentation);
            foreach (var window in presentation.WindowList) WindowList.Remove(window);
            presentation.WindowList.Clear();
            PresentationList.Remove(presentation);
            if (Active != null && Active.Pres == presentation) Active = WindowList.LastOrDefault();
        }

        internal void CopySlides(IEnumerable<MemorySlide> slides) => _copiedSlides = slides.Select(s => s.CloneTo(null, 0)).ToList();

        // The "Paste" commands: the copied slides go after the slide in view.
        internal void Paste()
        {
            if (Active == null || _copiedSlides.Count == 0) return;
            var presentation = Active.Pres;
            var index = (Active.CurrentSlide?.SlideIndex ?? 0) + 1;
            foreach (var slide in _copiedSlides)
                presentation.SlideList.Insert(index++ - 1, slide.CloneTo(presentation, presentation.NextSlideId++));
        }
    }

    public sealed partial class MemoryPresentations : Presentations
    {
        private readonly ApplicationClass _app;

        internal MemoryPresentations(ApplicationClass app) => _app = app;

        public int Count => _app.PresentationList.Count;
        public IEnumerator GetEnumerator() => _app.PresentationList.ToList().GetEnumerator();

        public Presentation Add(MsoTriState WithWindow = MsoTriState.msoTrue) => _app.NewPresentation(WithWindow != MsoTriState.msoFalse);

        // The file's content is not read (only this stand-in's own listing format exists here): the presentation opens empty.
        public Presentation Open(string FileName, MsoTriState ReadOnly = MsoTriState.msoFalse, MsoTriState Untitled = MsoTriState.msoFalse, MsoTriState WithWindow = MsoTriState.msoTrue)
        {
            if (!File.Exists(FileName)) throw new COMException("Presentations.Open : PowerPoint couldn't open the file " + FileName + ".");
            var presentation = _app.NewPresentation(WithWindow != MsoTriState.msoFalse);
            if (Untitled == MsoTriState.msoFalse) presentation.FullName = Path.GetFullPath(FileName);
            return presentation;
        }
    }

    // The command bars and the one bar the code asks for ("Ribbon"); only the paste commands do something.
    public sealed partial class MemoryCommandBars : CommandBars, CommandBar
    {
        private readonly ApplicationClass _app;

        internal MemoryCommandBars(ApplicationClass app) => _app = app;

        public CommandBar this[object Index] => this;

        public void ExecuteMso(string idMso)
        {
            if (idMso != null && idMso.StartsWith("Paste", StringComparison.Ordinal)) _app.Paste();
        }
    }
}
