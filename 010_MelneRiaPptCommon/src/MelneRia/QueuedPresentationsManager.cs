namespace MelneRia
{
    using System;
    using System.Collections.Concurrent;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using Brabetro.AddinInterop;
    using log4net;
    using MelneRia.Dom;
    using MelneRia.Controller;
    using MelneRia.Multithreading;
    using Microsoft.Office.Core;
    using Microsoft.Office.Interop.PowerPoint;
    using OtlLicenseManagement;

    /// <summary>
    /// The add-in's COM automation service. Each request is queued to one STA thread, which makes the presentations
    /// one at a time; the caller waits for its own request (a Send) and gets its error back. As the ribbon, it makes
    /// timelines only when the add-in is activated, and the free edition gets a Plus document downgraded first.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class QueuedPresentationsManager : IPresentationManager, IDisposable
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly Application _application;
        private readonly BlockingCollection<SendOrPostCallbackItem> _queue = new BlockingCollection<SendOrPostCallbackItem>();
        private readonly StaThread _staThread;

        public QueuedPresentationsManager()
            : this(Globals.ThisAddIn.Application)
        {
        }

        public QueuedPresentationsManager(Application application)
        {
            _application = application;
            _staThread = new StaThread(_queue);
            // The worker starts here and lives until Dispose stops it and disposes the queue, so
            // no request may follow Dispose.
            _staThread.Start();
        }

        public void CreatePresentation(string jsonDocument, string documentFilePath, string imageFilePath)
        {
            Send(jsonDocument, documentFilePath, imageFilePath, null);
        }

        public void AppendTimelineToPresentation(string json, string documentFilePath, string imageFilePath, string sourceDocument)
        {
            Send(json, documentFilePath, imageFilePath, sourceDocument);
        }

        public void Dispose()
        {
            _staThread.Stop();
        }

        private void Send(string json, string documentFilePath, string imageFilePath, string sourceDocument)
        {
            var result = new CreatePresentationResult { PresentationPath = documentFilePath, ImagePath = imageFilePath };
            // The result is passed as callback state so the worker reads both paths from it; the
            // outcome fields are filled in here, after the wait.
            var item = new SendOrPostCallbackItem(state => RenderPresentation((CreatePresentationResult)state, json, sourceDocument), result, ExecutionType.Send);

            _queue.Add(item);
            // Blocks the caller until the STA thread has run this item; the item's Exception is
            // only meaningful after this returns.
            item.ExecutionCompleteWaitHandle.WaitOne();

            result.Error = item.Exception;
            result.Success = result.Error == null;
            if (!result.Success)
            {
                Logger.Error("Cannot create the presentation " + documentFilePath, result.Error);
                // Rethrows the worker's exception on the caller's thread, keeping its original
                // stack trace.
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(result.Error).Throw();
            }
        }

        // A new presentation, or a copy of sourceDocument, with the timeline rendered on a new last slide; saved with its slide image.
        private void RenderPresentation(CreatePresentationResult result, string json, string sourceDocument)
        {
            // Checked on the STA thread before any presentation is opened, so an unactivated
            // add-in creates no file.
            if (!LicenseManager.IsActivated())
            {
                throw new InvalidOperationException("MelneRia is not activated: the timeline was not made.");
            }

            // A source document is opened read-only, untitled and windowless, so SaveAs below
            // writes a copy and the source file is not changed.
            var presentation = sourceDocument == null
                ? _application.Presentations.Add(MsoTriState.msoFalse)
                : _application.Presentations.Open(sourceDocument, MsoTriState.msoTrue, MsoTriState.msoTrue, MsoTriState.msoFalse);

            try
            {
                // Index Count + 1 appends the timeline slide after the last existing slide; an
                // empty presentation gets it as slide 1.
                var slide = presentation.Slides.Add(presentation.Slides.Count + 1, PpSlideLayout.ppLayoutBlank);

                var dom = PresentationDom.Load(json);
                // The downgrade runs before rendering, so the free edition renders the
                // already-downgraded content.
                if (PresentationDom.PlusIsOpenedInFreeEdition(dom.Edition))
                {
                    OtlController.DowngradeSlideToFreeEdition_NoRender(slide, dom);
                }

                var renderer = new RendererV2(slide, dom);
                renderer.RenderTimeline();

                PresentationDom.SaveDocumentToSlide(slide, dom);

                presentation.SaveAs(result.PresentationPath);
                PptUtils.ExportAsImage(slide, result.ImagePath, true);
            }
            finally
            {
                // Closed on success and on failure, so no request leaves a presentation open in
                // PowerPoint.
                presentation.Close();
            }
        }
    }
}
