/*
 * Checks the ribbon XML embedded in the add-in assembly against the Ribbon class. Every callback
 * attribute must name a public instance method with the signature expected for that element and
 * attribute, and the ids the code reads must be present and unique. Drop-down items must appear in
 * a fixed order, every image name must load, and removing the dev tab must leave only the main
 * tab. Methods are found by reflection, so a renamed handler or a changed parameter list fails
 * here. A second class checks that automation refuses to create a presentation before activation.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using Templates;
using Xunit;

namespace MelneRia.Tests.AddIn
{
    public class RibbonTests
    {
        // Ids the add-in's code reads: the tabs, the controls it invalidates and the item ids its handlers switch on.
        private static readonly string[] ControlIds =
        {
            "OtlMainTab", "OtlDevTab", "btnSetTaskPaneVisibility", "glryChangeMilestoneDateFormat", "glryTaskDateFormat",
            "btnMilestoneDateSwitchEuropeanAndUsFormats", "btnTaskDateSwitchEuropeanAndUsFormats", "btnHideTaskDate",
            "comboIntervalDate", "comboIntervalTitle", "comboIntervalPosition", "comboTimelineVerticalPosition", "timebandPositionCustomValue"
        };

        /// <summary>
        /// Each drop-down's item ids, compared in order with its child elements' ids, so reordering
        /// or renaming an item in the XML fails the test.
        /// </summary>
        private static readonly Dictionary<string, string[]> ItemIds = new Dictionary<string, string[]>
        {
            { "comboIntervalTitle", new[] { "intervalTitleFarLeft", "intervalTitleLeft", "intervalTitleCenter", "intervalTitleRight", "intervalTitleAbove", "intervalTitleBelow" } },
            { "comboIntervalPosition", new[] { "intervalPositionAbove", "intervalPositionBelow" } },
            { "comboTimelineVerticalPosition", new[] { "timebandPositionTop", "timebandPositionMiddle", "timebandPositionBottom", "timebandPositionCustom" } }
        };

        // The ribbon XML as GetCustomUI reads it: the MelneRia assembly's resource, its name matched ignoring case.
        private static string RibbonXml()
        {
            var assembly = typeof(Ribbon).Assembly;
            // Single throws if no resource name matches, or if more than one does.
            var name = assembly.GetManifestResourceNames().Single(n => string.Equals(n, "MelneRia.Ribbon.Ribbon.xml", StringComparison.OrdinalIgnoreCase));
            using (var reader = new StreamReader(assembly.GetManifestResourceStream(name)))
                return reader.ReadToEnd();
        }

        // The callback signature the ribbon expects for an attribute on an element: return type, then parameter types.
        private static Type[] ExpectedSignature(string element, string attribute)
        {
            // Throwing on an unknown attribute makes any new callback attribute in the XML fail
            // the test until its signature is added here.
            switch (attribute)
            {
                case "onLoad": return new[] { typeof(void), typeof(IRibbonUI) };
                case "loadImage": return new[] { typeof(Bitmap), typeof(string) };
                case "onAction":
                    // Toggle buttons and check boxes also pass the pressed state. Galleries and
                    // drop-downs pass the selected item's id and index. Other controls pass only
                    // the control.
                    if (element == "toggleButton" || element == "checkBox") return new[] { typeof(void), typeof(IRibbonControl), typeof(bool) };
                    if (element == "gallery" || element == "dropDown") return new[] { typeof(void), typeof(IRibbonControl), typeof(string), typeof(int) };
                    return new[] { typeof(void), typeof(IRibbonControl) };
                case "onChange": return new[] { typeof(void), typeof(IRibbonControl), typeof(string) };
                case "getLabel":
                case "getText":
                case "getScreentip":
                case "getSupertip": return new[] { typeof(string), typeof(IRibbonControl) };
                case "getEnabled":
                case "getVisible":
                case "getPressed": return new[] { typeof(bool), typeof(IRibbonControl) };
                case "getImage": return new[] { typeof(Bitmap), typeof(IRibbonControl) };
                case "getItemCount":
                case "getSelectedItemIndex": return new[] { typeof(int), typeof(IRibbonControl) };
                case "getItemID":
                case "getItemLabel":
                case "getItemScreentip":
                case "getItemSupertip": return new[] { typeof(string), typeof(IRibbonControl), typeof(int) };
                case "getItemImage": return new[] { typeof(Bitmap), typeof(IRibbonControl), typeof(int) };
                default: throw new ArgumentException("No known callback signature for " + element + "/@" + attribute);
            }
        }

        [Fact]
        public void EveryCallbackTheXmlNamesExistsOnRibbonWithItsSignature()
        {
            // Any attribute named loadImage or starting with "on" or "get" is taken as a callback,
            // so an unrelated attribute with such a prefix reaches ExpectedSignature and throws.
            var callbacks = XDocument.Parse(RibbonXml()).Descendants().SelectMany(e => e.Attributes()
                .Where(a => a.Name.LocalName == "loadImage" || a.Name.LocalName.StartsWith("on") || a.Name.LocalName.StartsWith("get"))
                .Select(a => new { Element = e.Name.LocalName, Attribute = a.Name.LocalName, Method = a.Value })).ToList();
            // Guards against an empty list: if no callbacks were found, the loop below would pass
            // without checking anything.
            Assert.Contains(callbacks, c => c.Attribute == "onAction" && c.Method == "btnNewTimeline_Click");

            foreach (var callback in callbacks)
            {
                var signature = ExpectedSignature(callback.Element, callback.Attribute);
                // GetMethod matches the exact parameter types but ignores the return type, so
                // signature[0] is checked separately.
                var method = typeof(Ribbon).GetMethod(callback.Method, BindingFlags.Public | BindingFlags.Instance, null, signature.Skip(1).ToArray(), null);
                Assert.True(method != null && method.ReturnType == signature[0],
                    callback.Element + "/@" + callback.Attribute + "=\"" + callback.Method + "\" has no public method of that signature on Ribbon");
            }
        }

        [Fact]
        public void XmlHoldsTheIdsTheCodeReadsAndTheImagesItLoads()
        {
            var xml = RibbonXml();
            var elements = XDocument.Parse(xml).Descendants().ToList();
            var ids = elements.Select(e => (string)e.Attribute("id")).Where(id => id != null).ToList();

            // The count stays the same after Distinct only if no id appears twice.
            Assert.Equal(ids.Count, ids.Distinct().Count());
            foreach (var id in ControlIds)
                Assert.Contains(id, ids);
            foreach (var dropDown in ItemIds)
                Assert.Equal(dropDown.Value, elements.Single(e => (string)e.Attribute("id") == dropDown.Key).Elements().Select(e => (string)e.Attribute("id")));

            var ribbon = new Ribbon();
            // Each distinct image attribute is passed to LoadImage, which must return an image for
            // it.
            foreach (var image in elements.Select(e => (string)e.Attribute("image")).Where(i => i != null).Distinct())
                Assert.NotNull(ribbon.LoadImage(image));

            // GetCustomUI drops the dev tab, which must come last, and leaves well-formed XML with the main tab only.
            var removeDevTab = typeof(Ribbon).GetMethod("RemoveDevTabDef", BindingFlags.NonPublic | BindingFlags.Instance);
            // Parsing the returned string is what checks that the result is well-formed.
            var released = XDocument.Parse((string)removeDevTab.Invoke(ribbon, new object[] { xml }));
            Assert.Equal(new[] { "OtlMainTab" }, released.Descendants().Where(e => e.Name.LocalName == "tab").Select(e => (string)e.Attribute("id")));
        }
    }

    public class AutomationServiceTests
    {
        [Fact]
        public void CreatePresentationIsRefusedWhileTheAddInIsNotActivated()
        {
            // A fresh folder per run keeps files from earlier runs out of the File.Exists check.
            var folder = Path.Combine(Path.GetTempPath(), "MelneRia.Tests", Guid.NewGuid().ToString("N"));
            var documentFilePath = Path.Combine(folder, "timeline.pptx");
            var json = TemplateDataManager.ExtractJsonTemplate("ProjectPlan", true);
            var application = new ApplicationClass();

            using (var manager = new QueuedPresentationsManager(application))
            {
                var error = Assert.Throws<InvalidOperationException>(() => manager.CreatePresentation(json, documentFilePath, Path.Combine(folder, "timeline.png")));
                Assert.Contains("not activated", error.Message);
            }

            Assert.False(File.Exists(documentFilePath));
            // The new application must still have no presentations, so nothing was opened or left
            // behind by the refused call.
            Assert.Equal(0, application.Presentations.Count);
        }
    }
}
