/*
 * Runs the add-in outside PowerPoint from the command line. Main checks the arguments, creates the
 * output folder and an in-memory PowerPoint application, and registers that application in a
 * service container, which RunAddIn passes to the add-in. RunAddIn starts the add-in with its
 * entry-point calls in a fixed order, prints the tab ids from its ribbon XML, asks its automation
 * service to write a presentation and a slide image, and shuts it down. The exit code is 2 for bad
 * arguments, 1 when the add-in throws, and 0 otherwise.
 */
using System;
using System.ComponentModel.Design;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Brabetro.AddinInterop;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using Microsoft.Office.Tools;
using Microsoft.VisualStudio.Tools.Applications.Runtime;

namespace AddinHost
{
    // Does PowerPoint's part for the add-in: starts it, reads its ribbon XML and has its automation service render a JSON timeline.
    internal static class Program
    {
        private static int Main(string[] args)
        {
            // A missing argument and a path that is not an existing file both end here, before any
            // add-in work; exit code 2 keeps usage errors apart from add-in failures, which return
            // 1.
            if (args.Length < 1 || !File.Exists(args[0]))
            {
                Console.Error.WriteLine("Usage: AddinHost <timeline.json> [output folder]");
                return 2;
            }

            var json = File.ReadAllText(args[0]);
            // Without a second argument the current directory is used; GetFullPath makes the
            // folder absolute, so the file paths handed to the service below are absolute too.
            var outputFolder = Path.GetFullPath(args.Length > 1 ? args[1] : ".");
            Directory.CreateDirectory(outputFolder);

            var application = new ApplicationClass();
            var hostServices = new ServiceContainer();
            // The add-in finds the application in this container under the Application interface
            // type.
            hostServices.AddService(typeof(Application), application);
            Console.WriteLine("Host: " + application.Name + " " + application.Version);

            Console.WriteLine("Loading the add-in");
            try
            {
                RunAddIn(hostServices, json, outputFolder);
                return 0;
            }
            catch (Exception exception)
            {
                // Only the exception's type and message are printed, not its stack trace.
                Console.WriteLine("The add-in stopped: " + exception.GetType().FullName + ": " + exception.Message);
                return 1;
            }
        }

        // Kept apart from Main: loading ThisAddIn (it holds WPF types) can fail, and that failure surfaces at this call.
        private static void RunAddIn(IServiceProvider hostServices, string json, string outputFolder)
        {
            var addIn = new MelneRia.ThisAddIn(new MemoryFactory(), hostServices);

            // The three initialization calls run in this order before any service is requested,
            // and OnShutdown below closes the sequence.
            var entryPoint = (IEntryPoint)addIn;
            entryPoint.Initialize();
            entryPoint.InitializeDataBindings();
            entryPoint.FinishInitialization();
            Console.WriteLine("Add-in started");

            var extension = (IAddInExtension)addIn;
            // The ribbon object is requested by the GUID of the IRibbonExtensibility interface;
            // the ribbon id passed selects the ribbon of a presentation window.
            var ribbon = (IRibbonExtensibility)extension.RequestService(typeof(IRibbonExtensibility).GUID);
            var ribbonXml = XDocument.Parse(ribbon.GetCustomUI("Microsoft.PowerPoint.Presentation"));
            // Matching on the local name finds tab elements whatever customUI namespace the XML
            // declares; a tab without an id attribute yields null, which Join prints as an empty
            // entry.
            var tabIds = ribbonXml.Descendants().Where(e => e.Name.LocalName == "tab").Select(e => (string)e.Attribute("id"));
            Console.WriteLine("Ribbon tabs: " + string.Join(", ", tabIds));

            // If the service object does not implement IPresentationManager, this cast throws
            // InvalidCastException, which Main reports with exit code 1.
            var service = (IPresentationManager)extension.RequestComAddInAutomationService();
            var documentFilePath = Path.Combine(outputFolder, "timeline.pptx");
            var imageFilePath = Path.Combine(outputFolder, "timeline.png");
            try
            {
                service.CreatePresentation(json, documentFilePath, imageFilePath);
                Console.WriteLine("Presentation: " + documentFilePath);
                Console.WriteLine("Slide image: " + imageFilePath);
            }
            catch (InvalidOperationException refused) when (!OtlLicenseManagement.LicenseManager.IsActivated())
            {
                // The service makes timelines only for an activated add-in; the licence stand-in activates none.
                Console.WriteLine("Automation service refused: " + refused.Message);
            }

            // Reached only when CreatePresentation succeeded or was refused while the licence was
            // not activated; any other exception skips shutdown and goes straight to Main.
            entryPoint.OnShutdown();
            Console.WriteLine("Add-in shut down");
        }
    }
}
