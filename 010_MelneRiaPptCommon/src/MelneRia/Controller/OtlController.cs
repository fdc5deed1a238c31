/*
 * Connects PowerPoint selection and slide events and ribbon commands to the timeline document that
 * PresentationDom holds for the current slide. Selection events look up the selected shape in the
 * document's rendering map and show the matching task pane. Slide changes detect older or
 * edition-mismatched documents and convert them on a duplicate slide, leaving the original behind
 * as a backup. Most editing helpers follow one cycle: change the document, save it to the slide,
 * render it with RendererV2, then refresh the task panes. Static state shared across calls
 * includes the last handled text-box name, a reentrancy flag for slide changes, the splash screen
 * manager and the first-timeline flag. Startup work runs on its own STA thread, and sharing builds
 * an Outlook mail with an embedded picture or an attached presentation.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using DataObjects;
using DataObjects.Model;
using DataObjects.WebSite;
using log4net;
using log4net.Config;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using Microsoft.Office.Tools;
using Office = Microsoft.Office.Core;
using Outlook = Microsoft.Office.Interop.Outlook;
using OutlookApplication = Microsoft.Office.Interop.Outlook.ApplicationClass;
using PowerPoint = Microsoft.Office.Interop.PowerPoint;
using Utils = MelneRia.Utils;
using Otl.Analytics.Client;
using Otl.Analytics.Client.Analytics.Services;
using MelneRia.Model;
using LanlaRo;
using LanlaRo.Mapping;
using LanlaRo.Styles;
using OtlLicenseManagement;
using MelneRia.Dom;
using Templates;
using Otl.Views.Common;

namespace MelneRia.Controller
{
    [Obfuscation(Exclude = true, Feature = "renaming")]
    [SuppressMessage("ReSharper", "UnusedMember.Global")]
    public class OtlController
    {
        /// <summary>
        /// Shape names given to the message text boxes. AddMessage uses the name to avoid adding a
        /// second box, and RemoveMessage uses it to strip the copied "original" box from the
        /// duplicate slide.
        /// </summary>
        private const string OldTimelineUpgradedMessageShapeName = "OldTimelineUpgradedMessage";
        private const string UpgradedTimelineMessageShapeName = "UpgradedTimelineShapeName";
        private const string OldTimelineDowngradedMessageShapeName = "OldTimelineDowngradedMessage";
        private const string DowngradedTimelineMessageShapeName = "DowngradedTimelineShapeName";

        /// <summary>
        /// HTML body whose img tag points at "cid:TimelinePicture.png". That reference resolves
        /// only because CreateEmailMessage gives the embedded attachment the same content id.
        /// </summary>
        public const string EmailWithEmbeddedPictureHtmlContent = "<html>" +
            "  <head></head>" +
            "  <body style=\"font-family: Calibri, Tahoma, Arial, sans-serif;\">" +
            "     <p>&nbsp;</p>" +
            "     <img src=\"cid:TimelinePicture.png\">" +
            "     <p style=\"padding-top:3em; font-family: 'Segoe UI', Calibri, Tahoma, sans-serif; font-size: 10pt; color:#666666;\">Made with MelneRia<br/>Free Timeline Maker for PowerPoint&trade; |      <a href=\"http://www.melneria.com\" style=\"color:#D24726;\">www.melneria.com</a></p>" +
            "  </body>" +
            "</html>";

        /// <summary>
        /// Feedback variant of the mail body. It shows the same "cid:TimelinePicture.png" image, so
        /// it needs the embedded picture attachment to display it.
        /// </summary>
        public const string EmailForBetaFeedbackHtmlContent = "<html>" +
            "  <head></head>" +
            "  <body style=\"font-family: Calibri, Tahoma, Arial, sans-serif;\">" +
            "     <p>Found a bug?<br/>Have a suggestion?<br/>Or you just want to tell us that we're doing a great job?</p>" +
            "     <p>Tell us by providing your comments in this email and sending it to us! &nbsp; We appreciate your time and take every bit of your candid feedback to heart.</p>" +
            "     <p>For your convenience, we've included an image of the slide you were on when you pressed the feedback button.&nbsp;Feel free to remove this content if it's not relevant to your feedback.</p>" +
            "     <p>Cheers,<br/>Jordan Blake | <a href=\"http://www.melneria.com\" style=\"color:#D24726; text-decoration: underline;\">www.melneria.com</a></p>" +
            "     <p><img src=\"cid:TimelinePicture.png\"></p>" +
            "  </body>" +
            "</html>;";

        /// <summary>
        /// Mail body without an image reference, for mails that carry only the attached
        /// presentation file.
        /// </summary>
        public const string EmailWithAttachedSlideHtmlContent = "<html>" +
            "  <head></head>" +
            "  <body style=\"font-family: Calibri, Tahoma, Arial, sans-serif;\">" +
            "     <p>&nbsp;</p>" +
            "     <p style=\"padding-top:3em; font-family: 'Segoe UI', Calibri, Tahoma, sans-serif; font-size: 10pt; color:#666666;\">Made with MelneRia<br/>Free Timeline Maker for PowerPoint&trade; |      <a href=\"http://www.melneria.com\" style=\"color:#D24726;\">www.melneria.com</a></p>" +
            "  </body>" +
            "</html>";

        /// <summary>
        /// Maps each PowerPoint document window to its own custom task pane instance.
        /// </summary>
        private readonly Dictionary<DocumentWindow, CustomTaskPane> _taskPanes = new Dictionary<DocumentWindow, CustomTaskPane>();
        /// <summary>
        /// Name of the shape whose text selection was last handled. Text-selection events inside
        /// the same text box are then ignored, so moving the caret does not rebuild the pane. It is
        /// reset whenever slides, nothing or a whole shape is selected, so the next text selection
        /// is always handled.
        /// </summary>
        private static string _lastSelectedTextBoxName = string.Empty;
        /// <summary>
        /// Reentrancy guard for HandleSlideSelectionChanged. It is static, so it covers every
        /// window, and it is cleared in a finally block so a failure cannot leave slide handling
        /// disabled.
        /// </summary>
        private static bool _handlingSlideSelectionChanged = false;
        public static ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Win32 call that returns the desktop window handle, which ShowSplashScreen passes to the
        /// splash manager.
        /// </summary>
        [DllImport("user32.dll", SetLastError = false)]
        private static extern IntPtr GetDesktopWindow();

        #region Public static methods

        /// <summary>
        /// Runs during startup on the initialization thread. It returns at once when automatic
        /// checking is off and starts a check only when the stored next-check date has been
        /// reached. Exceptions thrown inside the try block are logged and not rethrown.
        /// </summary>
        public static void ExecuteCheckForUpdatesWorkflow()
        {
            var automaticallyCheckForUpdatesEnabled = OtlUserSettings.GetAutomaticallyCheckForUpdates();

            if (!automaticallyCheckForUpdatesEnabled)
            {
                return;
            }

            try
            {
                DateTime checkForUpdatesDate = OtlUserSettings.GetCheckForNextUpdateDate();

                // The stored date is compared with local time. A stored date of yesterday, or one
                // equal to now, starts the check; a date tomorrow does nothing.
                bool isMomentToCheckForupdates = (checkForUpdatesDate <= DateTime.Now);
                if (isMomentToCheckForupdates)
                {
                    var cfu = new CheckForUpdates();
                    cfu.StartCheckingAutomatically();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Routes a window selection change by its type. Slide and empty selections clear the pane,
        /// whole shapes and text go to the matching overload, and any other selection type throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static void HandleWindowSelectionChanged(Selection selection)
        {
            switch (selection.Type)
            {
                case PpSelectionType.ppSelectionNone:
                case PpSelectionType.ppSelectionSlides:
                    // Clearing the remembered name means a later text selection in any shape, even
                    // the one edited before, shows its pane again.
                    Globals.ThisAddIn.ClearTaskPane();
                    _lastSelectedTextBoxName = string.Empty;
                    break;

                case PpSelectionType.ppSelectionShapes:
                    HandleShapeSelectionChanged(selection.ShapeRange);
                    break;

                case PpSelectionType.ppSelectionText:
                    HandleShapeSelectionChanged(selection.TextRange);
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Walks from the selected text to its owning shape through TextRange.Parent and
        /// TextFrame.Parent. If any step yields null or an unexpected type, or there is no current
        /// document, the method returns and leaves the pane as it is. The pane is updated only when
        /// the caret lands in a different shape than last time.
        /// </summary>
        private static void HandleShapeSelectionChanged(TextRange textRange)
        {
            // Prevent 'duplicate fire'
            if (textRange == null)
            {
                return;
            }

            if (PresentationDom.CurrentDocument == null)
            {
                return;
            }
            var textFrame = textRange.Parent as TextFrame;
            if (textFrame == null)
            {
                return;
            }
            var shape = textFrame.Parent as Shape;
            if (shape == null)
            {
                return;
            }

            if (shape.Name != _lastSelectedTextBoxName)
            {
                // The name is stored before the update so that a nested selection event for the
                // same shape is filtered by the check above.
                _lastSelectedTextBoxName = shape.Name;
                HandleShapeSelectionChanged(shape.Name);
            }
        }

        /// <summary>
        /// Handles a whole-shape selection. A multi-shape selection is ignored and leaves the pane
        /// unchanged; otherwise the single shape's name is processed.
        /// </summary>
        private static void HandleShapeSelectionChanged(ShapeRange shapeRange)
        {
            // Prevent 'duplicate fire'
            if (shapeRange == null)
            {
                return;
            }

            if (shapeRange.Count > 1)
            {
                return;
            }

            // COM shape ranges are 1-based, so index 1 is the only shape once Count is at most
            // one.
            var shape = shapeRange[1];

            if (PresentationDom.CurrentDocument == null)
            {
                return;
            }

            // Resetting here lets a later click into this shape's text count as a new text
            // selection and refresh the pane again.
            _lastSelectedTextBoxName = string.Empty;

            HandleShapeSelectionChanged(shape.Name);
        }

        /// <summary>
        /// Looks up the timeline element drawn by the named shape and shows the pane that edits it.
        /// A missing document or rendering map, or a shape that belongs to no element, clears the
        /// pane. The partial-accept flag is passed only to the milestone and task panes.
        /// </summary>
        public static void HandleShapeSelectionChanged(string shapeName, bool withPartialAcceptChangesSequence = true)
        {
            if (PresentationDom.CurrentDocument == null ||
                PresentationDom.CurrentDocument.RenderingMap == null)
            {
                Logger.Warn("HandleShapeSelectionChanged called, but no current document or no rendering map!");
                Globals.ThisAddIn.ClearTaskPane();
                return;
            }

            var timelineElement = PresentationDom.CurrentDocument.RenderingMap.GetTimelineElementByShapeName(shapeName);
            if (timelineElement == null)
            {
                Globals.ThisAddIn.ClearTaskPane();
                return;
            }

            // Clearing happens above even when the pane is hidden, but showing a pane needs it to
            // be visible already; a hidden pane is left hidden.
            if (Globals.ThisAddIn.IsTaskPaneVisible() == false)
            {
                return;
            }

            switch (timelineElement.ElementType)
            {
                case TimelineElementType.Milestone:
                    Globals.ThisAddIn.ShowTaskPaneMilestones(timelineElement, withPartialAcceptChangesSequence);
                    break;

                case TimelineElementType.Task:
                    Globals.ThisAddIn.ShowTaskPaneTasks(timelineElement, withPartialAcceptChangesSequence);
                    break;

                // Container-level elements all share the general pane, which takes no
                // partial-accept flag.
                case TimelineElementType.MilestonesArea:
                case TimelineElementType.TasksGroup:
                case TimelineElementType.ElapsedTimeContainer:
                case TimelineElementType.TimebandArea:
                case TimelineElementType.TimelineContainer:
                case TimelineElementType.TodayMarker:
                    Globals.ThisAddIn.ShowTaskPaneGeneral(timelineElement);
                    break;

                // Unknown elements leave whatever pane is currently shown untouched.
                case TimelineElementType.Unknown:
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Runs four steps in a fixed order: apply the change, save, fully redraw, then reselect.
        /// RedrawCurrentSlide renders the document it reads back from the active slide, so the
        /// setter's change must be saved first to appear. Selection comes last because the redraw
        /// recreates the shapes to be selected.
        /// </summary>
        public static void PersistRedrawAndSelect(Action setter, Action selector)
        {
            setter();
            PresentationDom.SaveCurrentDocument();
            RedrawCurrentSlide();
            selector();
        }

        /// <summary>
        /// Lighter variant for changes that need only part of the timeline redrawn. The renderer
        /// runs before the save, so anything it writes into the document, such as rendering map
        /// entries, is saved too. The selector is optional and skipped when null.
        /// </summary>
        [Obfuscation(Exclude = true, Feature = "renaming")]
        public static void PersistPartiallyRedrawAndSelect(Action setter, Action renderer, Action selector = null)
        {
            Logger.Info("Entered PersistPartiallyRedrawAndSelect");
            setter();
            renderer();
            PresentationDom.SaveCurrentDocument();
            selector?.Invoke();
        }

        /// <summary>
        /// Entry point for slide changes. A call made while one is already running, for example
        /// through the slide selects done during an upgrade, returns at once. Errors are logged and
        /// swallowed, so a failed upgrade does not reach PowerPoint's event handler.
        /// </summary>
        public static void HandleSlideSelectionChanged()
        {
            if (_handlingSlideSelectionChanged)
            {
                return;
            }

            try
            {
                _handlingSlideSelectionChanged = true;

                HandleSlideSelectionChangedInternal();

                if (Globals.ThisAddIn.IsTaskPaneVisible())
                {
                    RefreshTaskPanes(false);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
            finally
            {
                _handlingSlideSelectionChanged = false;
            }
        }

        /// <summary>
        /// Makes the active slide current, or clears the current slide when none is active, then
        /// runs at most one maintenance branch. The branches are upgrade of a tags-based or pre-2.1
        /// timeline, the 2.1 fixups, the 2.2 fixups, or a downgrade of a Plus timeline opened in
        /// the Free edition. Task pane visibility is set afterwards in every case, including when
        /// there is no active slide.
        /// </summary>
        private static void HandleSlideSelectionChangedInternal()
        {
            Slide activeSlide = PptUtils.GetActiveSlideSafe();
            PresentationDom.SetCurrentSlide(activeSlide == null ? (int?)null : activeSlide.SlideID);

            if (activeSlide != null)
            {
                OtlDocument doc = PresentationDom.CurrentDocument;
                // doc is the document just made current by SetCurrentSlide; it is null for slides
                // without a stored timeline, which is why the tags-based check exists.
                TimelineUpgradeType upgradeType = GetTimelineUpgradeType(activeSlide, doc);

                // The tag is written on the original slide by the upgrade, so returning to a
                // backup slide does not duplicate it a second time.
                if ((upgradeType == TimelineUpgradeType.TagsBasedTimelineToDom || upgradeType == TimelineUpgradeType.DomBasedTimelineToNewerDom) &&
                    activeSlide.Tags[TagsNames.TagAutomaticUpgradeProcessRun] != "True")
                {
                    UpgradeDOM_To_2_1_VersionWithBackup(slide: activeSlide, validateLicense: true, trackUsage: true);
                }
                else if (upgradeType == TimelineUpgradeType.None && doc != null && doc.Is_2_1_VersionFormat())
                {
                    SlideSelectionChanged_2_1_Version_Updates(activeSlide, doc);
                }
                else if (upgradeType == TimelineUpgradeType.None && doc != null && doc.Is_2_2_VersionFormat())
                {
                    SlideSelectionChanged_2_2_Version_Updates(activeSlide, doc);
                }
                else if (doc != null && LicenseManager.IsActivated() && PresentationDom.PlusIsOpenedInFreeEdition(doc.Edition) &&
                         activeSlide.Tags[TagsNames.TagAutomaticDowngradeProcessRun] != "True")
                {
                    DowngradeSlideToFreeEdition_WithBackup(activeSlide);
                }
            }

            Globals.ThisAddIn.SetTaskPaneVisibility();
        }

        /// <summary>
        /// Classifies what a slide needs. With no document, it is a tags-based upgrade if legacy
        /// tagged shapes exist, otherwise nothing. A newer document format is reported separately
        /// so callers can refuse to touch it. A format older than 2.1 needs the DOM upgrade, and
        /// anything else needs none.
        /// </summary>
        internal static TimelineUpgradeType GetTimelineUpgradeType(Slide slide, OtlDocument doc)
        {
            if (doc == null)
            {
                return HasTagsBasedTimeline(slide) ? TimelineUpgradeType.TagsBasedTimelineToDom : TimelineUpgradeType.None;
            }

            if (doc.IsNewerVersionFormat())
            {
                return TimelineUpgradeType.NewerDomVersionDetected;
            }

            return doc.IsOlderThen_2_1_VersionFormat() ? TimelineUpgradeType.DomBasedTimelineToNewerDom : TimelineUpgradeType.None;
        }

        /// <summary>
        /// Applies the 2.1 changes to the current document, stores it on the slide and redraws it
        /// from what was stored.
        /// </summary>
        private static void SlideSelectionChanged_2_1_Version_Updates(Slide activeSlide, OtlDocument doc)
        {
            Apply_2_1_Version_Updates(doc);
            PresentationDom.SaveDocumentToSlideAndSetCurrentSlide(activeSlide, doc);
            RedrawCurrentSlide();
        }

        /// <summary>
        /// Rewrites a document in place into the 2.1 layout and task rules. Default task settings
        /// are reset: non-working days are counted, working days come from user settings, and the
        /// percentage font is recreated. Each task copies those defaults and has its duration
        /// recomputed. Milestone titles are adjusted to the new margins, and the version is stamped
        /// last.
        /// </summary>
        private static void Apply_2_1_Version_Updates(OtlDocument doc)
        {
            doc.Style.DefaultTaskSettings.IncludeNonWorkingDaysInDuration = true;
            doc.Style.DefaultTaskSettings.WorkingDays = OtlUserSettings.GetWorkingDays();
            doc.Style.DefaultTaskSettings.PercentageCompletedFontSettings = OtlDocument.CreateDefaultPercentageFontSettings();

            //
            // Modifications with break from 2.0 to 2.1
            //
            foreach (Milestone m in doc.Milestones)
            {
                // TitleWidth is nullable; null means no stored width and stays null. A stored
                // width of 120 becomes 106.
                if (m.TitleWidth != null)
                {
                    // Add horizontal margins to the width of milestones when title shows over it
                    m.TitleWidth -= 14;
                }

                // Slide coordinates grow downward. A title above the band therefore moves 10 down,
                // for example a top of 50 becomes 60, and a title below the band moves 10 up
                // toward it.
                if (doc.Style.TimelineSettings.IsThick)
                {
                    // When thick timeline, in 2.0 shapes sticks to the timeband with margins, in 2.1 does not.
                    // Therefore there is a need to shift the position of the title so it will look the same.
                    if (m.TitleTop != null)
                    {
                        m.TitleTop += m.AboveTimeband ? 10 : -10;
                    }
                }
            }

            foreach (Task t in doc.Tasks)
            {
                // Working-day settings are copied before the duration is recomputed, because
                // GetDurationValueByEndDateAndDurationFormat reads them to count the days between
                // the start and end dates.
                t.CustomSettings.IncludeNonWorkingDaysInDuration = doc.Style.DefaultTaskSettings.IncludeNonWorkingDaysInDuration;
                t.CustomSettings.WorkingDays = doc.Style.DefaultTaskSettings.WorkingDays;

                t.DurationValue = LanlaRo.Task.GetDurationValueByEndDateAndDurationFormat(t.DurationFormat, t.UtcStartDate,
                    t.UtcEndDate, t.CustomSettings.IncludeNonWorkingDaysInDuration, t.CustomSettings.WorkingDays);
                // Each task gets its own deep copy, so a later change to one task's percentage
                // font does not alter the default or other tasks.
                t.CustomSettings.PercentageCompletedFontSettings = ObjectCopier.DeepClone(doc.Style.DefaultTaskSettings.PercentageCompletedFontSettings);
            }

            // Stamping MasterVersion marks the document as current; the caller then saves it.
            doc.Version = doc.MasterVersion;

            // A document with no recorded creating assembly gets the "not known" marker instead of
            // being left empty.
            if (string.IsNullOrEmpty(doc.OriginalAssemblyVersion))
            {
                doc.OriginalAssemblyVersion = Utils.GetNotKnownAssemblyVersionString();
            }
        }

        /// <summary>
        /// Fixups for documents in 2.2 format. If the default excludes non-working days but has
        /// zero working days, or any task's working days differ from the default, the default is
        /// reloaded from user settings when zero and every task is resynchronised to it with its
        /// duration recomputed. Then milestone titles get the same width and thick-band shifts as
        /// in Apply_2_1_Version_Updates, percentage fonts are recreated, the version is stamped and
        /// the document is saved and redrawn.
        /// </summary>
        private static void SlideSelectionChanged_2_2_Version_Updates(Slide activeSlide, OtlDocument doc)
        {
            bool pastDocHaveOneWorkingDay = false;

            if (!doc.Style.DefaultTaskSettings.IncludeNonWorkingDaysInDuration &&
                doc.Style.DefaultTaskSettings.WorkingDays == 0)
            {
                doc.Style.DefaultTaskSettings.WorkingDays = OtlUserSettings.GetWorkingDays();
                pastDocHaveOneWorkingDay = true;
            }

            // One task differing from the default is enough to trigger the resynchronisation,
            // which overwrites every task's own working-day setting with the default.
            if (doc.Tasks.Any(t => t.CustomSettings.WorkingDays != doc.Style.DefaultTaskSettings.WorkingDays))
            {
                pastDocHaveOneWorkingDay = true;
            }

            if (pastDocHaveOneWorkingDay)
            {
                // There are less working days now, tasks should recalculate.
                foreach (Task t in doc.Tasks)
                {
                    t.CustomSettings.IncludeNonWorkingDaysInDuration = doc.Style.DefaultTaskSettings.IncludeNonWorkingDaysInDuration;
                    t.CustomSettings.WorkingDays = doc.Style.DefaultTaskSettings.WorkingDays;
                    t.DurationValue = LanlaRo.Task.GetDurationValueByEndDateAndDurationFormat(t.DurationFormat, t.UtcStartDate,
                    t.UtcEndDate, t.CustomSettings.IncludeNonWorkingDaysInDuration, t.CustomSettings.WorkingDays);
                }
            }

            if (string.IsNullOrEmpty(doc.OriginalAssemblyVersion))
            {
                doc.OriginalAssemblyVersion = Utils.GetNotKnownAssemblyVersionString();
            }

            //
            // Modifications with break from 2.0 to 2.1
            //
            foreach (Milestone m in doc.Milestones)
            {
                if (m.TitleWidth != null)
                {
                    // Add horizontal margins to the width of milestones when title shows over it
                    m.TitleWidth -= 14;
                }

                if (doc.Style.TimelineSettings.IsThick)
                {
                    // When thick timeline, in 2.0 shapes sticks to the timeband with margins, in 2.1 does not.
                    // Therefore there is a need to shift the position of the title so it will look the same.
                    if (m.TitleTop != null)
                    {
                        m.TitleTop += m.AboveTimeband ? 10 : -10;
                    }
                }
            }
            // The default percentage font is recreated first and then deep-cloned into every task,
            // so all tasks start from identical but independent settings.
            doc.Style.DefaultTaskSettings.PercentageCompletedFontSettings = OtlDocument.CreateDefaultPercentageFontSettings();
            doc.Tasks.ForEach(i => i.CustomSettings.PercentageCompletedFontSettings = ObjectCopier.DeepClone(doc.Style.DefaultTaskSettings.PercentageCompletedFontSettings));

            doc.Version = doc.MasterVersion;
            PresentationDom.SaveDocumentToSlideAndSetCurrentSlide(activeSlide, doc);
            RedrawCurrentSlide();
        }

        /// <summary>
        /// Guarded entry point for the upgrade. It optionally requires activation, then recomputes
        /// the upgrade type from the document stored on the slide rather than the current one. It
        /// returns without changes for None or a newer format, optionally counts the upgrade under
        /// the type's name, and asks the overload to convert tags only for tags-based timelines.
        /// </summary>
        public static void UpgradeDOM_To_2_1_VersionWithBackup(Slide slide, bool validateLicense, bool trackUsage, bool withAddUpgradeMessage = true)
        {
            if (validateLicense && !LicenseManager.IsActivated())
            {
                Logger.Warn("Timeline upgrade not run, MelneRia is not activated");
                return;
            }

            TimelineUpgradeType upgradeType = GetTimelineUpgradeType(slide, PresentationDom.GetTimelineDomFromSlide(slide));
            if (upgradeType == TimelineUpgradeType.None || upgradeType == TimelineUpgradeType.NewerDomVersionDetected)
            {
                Logger.WarnFormat("Timeline upgrade requested, but the slide needs none ({0})", upgradeType);
                return;
            }

            if (trackUsage)
            {
                CountersManager.IncrementCounter(upgradeType.ToString(), eCountersGroups.Timeline);
            }

            UpgradeDOM_To_2_1_VersionWithBackup(activeSlide: slide, withAddUpgradeMessage: withAddUpgradeMessage,
                upgradeTagsBased: upgradeType == TimelineUpgradeType.TagsBasedTimelineToDom);
        }

        /// <summary>
        /// Upgrades by copying. It labels the original slide, duplicates it, and converts only the
        /// copy in stages, each stage running only if the previous one succeeded: tags to DOM, 2.0
        /// to 2.1, then edition check. On success the copy is rendered and labelled as updated;
        /// otherwise it is labelled as failed. The original is always tagged, reselected and made
        /// current again.
        /// </summary>
        public static void UpgradeDOM_To_2_1_VersionWithBackup(Slide activeSlide, bool withAddUpgradeMessage = true, bool upgradeTagsBased = false)
        {
            if (withAddUpgradeMessage)
            {
                AddMessage(activeSlide, OldTimelineUpgradedMessageShapeName, "Your Original Timeline", "This timeline was created with an early version of Office " +
                                                                                              "Timeline and is not editable.  MelneRia has attempted to update it." +
                                                                                              "  Please see the updated timeline on the next slide and verify it is editable before deleting this slide.", Color.FromArgb(89, 89, 89));
            }

            // Duplicate returns a slide range holding the new copy, which PowerPoint places right
            // after the original; the original stays untouched as the backup.
            var range = activeSlide.Duplicate();
            Slide firstTimelineSlide = range[1];

            // The copy inherits the "original timeline" message added above, so it is removed from
            // the copy before conversion.
            RemoveMessage(firstTimelineSlide, OldTimelineUpgradedMessageShapeName);

            firstTimelineSlide.Select();
            bool upgrade = true;
            if (upgradeTagsBased)
            {
                // Only tags-based slides need this stage. When it fails, upgrade stays false and
                // the later stages are skipped.
                upgrade = UpgradeTagsBasedTimelineNoRender(firstTimelineSlide);
            }

            // Read after the tags conversion because that stage saves the newly built document to
            // the slide; before it, a tags-based slide has no document.
            var doc = PresentationDom.GetTimelineDomFromSlide(firstTimelineSlide);
            if (upgrade)
            {
                upgrade = UpgradeDOM_2_0_To_2_1_NoRender(firstTimelineSlide, doc);
            }

            if (upgrade)
            {
                upgrade = CheckDowngradeSlideToFreeEdition_NoRender(firstTimelineSlide, doc);
            }

            // Written after duplication, so only the original carries the tag, and written
            // whatever the outcome, so a failed upgrade is not retried on each visit.
            activeSlide.Tags.Add(TagsNames.TagAutomaticUpgradeProcessRun, "True");

            if (upgrade)
            {
                // Reloaded because the conversion stages saved their results to the slide;
                // rendering works from that stored state.
                doc = PresentationDom.GetTimelineDomFromSlide(firstTimelineSlide);
                var renderer = new RendererV2(firstTimelineSlide, doc);
                renderer.RenderTimeline();
                PresentationDom.SaveDocumentToSlide(firstTimelineSlide, doc);
                AddMessage(firstTimelineSlide, UpgradedTimelineMessageShapeName, "Your Updated Timeline", "MelneRia was able to update your original timeline so it is editable" +
                                                                                                               " with the currently installed version of MelneRia, but some things may have" +
                                                                                                               " changed.  Delete this message box and continue using this updated timeline.", Color.FromArgb(98, 181, 123));
            }
            else
            {
                AddMessage(firstTimelineSlide, UpgradedTimelineMessageShapeName, "Timeline Update Unsuccessful", "This timeline was created with an early version of MelneRia and cannot be edited." +
                                                                                                                       "  MelneRia attempted to update this timeline but was unsuccessful.  Please" +
                                                                                                                       " create it again and notify feedback@melneria.com.  We apologize for this inconvenience.", Color.FromArgb(210, 74, 38));
            }

            // Selection goes back to the original. The Select calls here can fire slide events,
            // which the reentrancy guard ignores when this runs from HandleSlideSelectionChanged.
            activeSlide.Select();

            PresentationDom.SetCurrentSlide(activeSlide.SlideID);
            // The ribbon is invalidated so its controls re-query their state for the slide that is
            // current again.
            Globals.ThisAddIn._ribbon.ribbon.Invalidate();
        }

        /// <summary>
        /// Same backup pattern as the upgrade: label the original, duplicate it, strip the label
        /// from the copy, downgrade the copy, render and label it. The original is tagged so it is
        /// not processed again, then reselected and made current.
        /// </summary>
        public static void DowngradeSlideToFreeEdition_WithBackup(Slide activeSlide, bool withAddDowngradeMessage = true)
        {
            if (withAddDowngradeMessage)
            {
                AddMessage(activeSlide, OldTimelineDowngradedMessageShapeName, "Plus Edition Timeline",
                    "This timeline was created with a Plus edition of MelneRia and is not editable in the Free edition." +
                    "  To allow you to edit this timeline, Plus edition features from this timeline have been removed. Please see the updated timeline on the next slide.",
                    Color.FromArgb(89, 89, 89));
            }

            var range = activeSlide.Duplicate();
            Slide firstTimelineSlide = range[1];

            RemoveMessage(firstTimelineSlide, OldTimelineDowngradedMessageShapeName);

            firstTimelineSlide.Select();
            bool downgrade = true;

            var doc = PresentationDom.GetTimelineDomFromSlide(firstTimelineSlide);

            if (downgrade)
            {
                downgrade = DowngradeSlideToFreeEdition_NoRender(firstTimelineSlide, doc);
            }

            activeSlide.Tags.Add(TagsNames.TagAutomaticDowngradeProcessRun, "True");

            if (downgrade)
            {
                doc = PresentationDom.GetTimelineDomFromSlide(firstTimelineSlide);
                var renderer = new RendererV2(firstTimelineSlide, doc);
                renderer.RenderTimeline();
                PresentationDom.SaveDocumentToSlide(firstTimelineSlide, doc);
                AddMessage(firstTimelineSlide, DowngradedTimelineMessageShapeName, "Free Edition Timeline", "MelneRia was able to adjust the Plus edition timeline so it is editable" +
                                                                                                               " with the currently installed Free edition, but some things may have" +
                                                                                                               " changed.  Delete this message box and continue using this updated timeline.", Color.FromArgb(98, 181, 123));
            }
            else
            {
                AddMessage(firstTimelineSlide, UpgradedTimelineMessageShapeName, "Timeline Downgrade Failed", "This timeline was created with a Plus version of MelneRia and cannot be edited." +
                                                                                                                       "  MelneRia attempetd to adjust this timeline but was unsuccessful.  Please" +
                                                                                                                       " create the timeline again and notify feedback@melneria.com or upgrade to MelneRia Plus edition.", Color.FromArgb(210, 74, 38));
            }

            activeSlide.Select();

            PresentationDom.SetCurrentSlide(activeSlide.SlideID);
            Globals.ThisAddIn._ribbon.ribbon.Invalidate();
        }

        /// <summary>
        /// Deletes the named message shape if it exists; a slide without it is left as is.
        /// </summary>
        private static void RemoveMessage(Slide slide, string msgShapeName)
        {
            Shape shape = PptUtils.GetShapeByNameSafe(slide, msgShapeName);
            if (shape != null)
            {
                shape.Delete();
            }
        }

        /// <summary>
        /// Adds a centred, coloured message band across the slide unless a shape with that name
        /// already exists, which makes repeated calls harmless. The text is the title, a blank line
        /// and the message, in white 18 pt with a 28 pt title, over a solid fill of the given
        /// colour.
        /// </summary>
        private static void AddMessage(Slide slide, string msgShapeName, string title, string msg, Color backgroundColor)
        {
            //check it does not exists
            Shape shape = PptUtils.GetShapeByNameSafe(slide, msgShapeName);
            if (shape != null)
            {
                return;
            }

            var slideSize = PptUtils.GetSlideSize(slide);
            int offsetFromSlideLeft = 0;
            int offsetFromSlideRight = 0;

            // For a 540 pt high slide the band starts 140.4 pt down. The computed height would be
            // 540 − 2 × 140.4 = 259.2, but it is later fixed at 240.
            float verticalOffset = 0.26f * slideSize.Height;
            float shapeOffsetFromTopAndBottom = verticalOffset;

            var shapeOffsetFromLeft = offsetFromSlideLeft;
            var shapeOffsetFromTop = verticalOffset;
            var shapeWidth = slideSize.Width - offsetFromSlideLeft - offsetFromSlideRight;
            var shapeHeight = slideSize.Height - verticalOffset - shapeOffsetFromTopAndBottom;
            // Each side margin is 22% of the width. On a 960 pt wide slide that is 211.2 pt per
            // side, leaving about 537.6 pt for text.
            var horizontalMargin = 0.22f * slideSize.Width;

            Shape msgShape = slide.Shapes.AddTextbox(MsoTextOrientation.msoTextOrientationHorizontal, shapeOffsetFromLeft, shapeOffsetFromTop, shapeWidth, shapeHeight);
            msgShape.MarkAsOtlShape();
            msgShape.Name = msgShapeName;
            // Auto-size is off so the shape keeps the explicit height set below instead of growing
            // or shrinking with its text.
            msgShape.TextFrame2.AutoSize = Office.MsoAutoSize.msoAutoSizeNone;
            msgShape.TextFrame2.WordWrap = Office.MsoTriState.msoTrue;
            msgShape.TextFrame2.MarginLeft = horizontalMargin;
            msgShape.TextFrame2.MarginRight = horizontalMargin;
            msgShape.TextFrame2.MarginTop = 0;
            msgShape.TextFrame2.MarginBottom = 0;
            msgShape.TextFrame2.HorizontalAnchor = Office.MsoHorizontalAnchor.msoAnchorCenter;
            msgShape.TextFrame2.VerticalAnchor = Office.MsoVerticalAnchor.msoAnchorMiddle;
            msgShape.TextFrame.TextRange.Text = title + Environment.NewLine + Environment.NewLine + msg;
            var fontSettings = new OtlFontSettings() { FontName = "Segoe UI Light", FontSize = 18, ForegroundColor = Color.White, IsBold = false, IsItalic = false, IsUnderlined = false };
            RendererV2.SetShapeFont(msgShape, fontSettings, null);
            RendererV2.SetShapeTextColor(slide, msgShape, fontSettings.ForegroundColor);
            msgShape.Height = 240; // To accomodate the message inside

            msgShape.Fill.Solid();
            msgShape.Fill.Visible = MsoTriState.msoTrue;
            msgShape.Fill.ForeColor.RGB = Utils.GetRgb(backgroundColor, true);
            // The first paragraph is the title line, so only the title gets the larger size.
            var firstPara = msgShape.TextFrame2.TextRange.Paragraphs[1, -1];
            firstPara.Font.Size = 28;
            msgShape.TextFrame2.TextRange.Paragraphs[-1, -1].ParagraphFormat.Alignment = Office.MsoParagraphAlignment.msoAlignCenter;
            msgShape.TextFrame2.TextRange.ParagraphFormat.Bullet.Type = Office.MsoBulletType.msoBulletNone;
        }

        /// <summary>
        /// Final upgrade stage that aligns the document's edition with the license. A null slide or
        /// document, or an older format, fails the stage. A Free license with a Plus document
        /// triggers the full downgrade. A Plus license with a Free document is marked Plus in
        /// memory only. Every other combination succeeds without changes.
        /// </summary>
        private static bool CheckDowngradeSlideToFreeEdition_NoRender(Slide slide, OtlDocument doc)
        {
            bool isPlus = LicenseManager.IsPlusEdition();
            if (slide == null)
            {
                return false;
            }

            if (doc == null || doc.IsOlderVersionFormat())
            {
                return false;
            }

            if (!isPlus)
            {
                if (doc.Edition == BrabetroEdition.Plus)
                {
                    return DowngradeSlideToFreeEdition_NoRender(slide, doc);
                }
            }
            else
            {
                if (doc.Edition == BrabetroEdition.Free)
                {
                    doc.Edition = BrabetroEdition.Plus; // Upgrade
                    return true;
                }
            }
            return true;
        }

        /// <summary>
        /// Strips Plus-only content from a document and saves it to the slide. It sets the edition
        /// to Free, resets style and custom settings against the slide's theme font and colours,
        /// and replaces Plus-only milestone styles and task shapes outside the free set with the
        /// Free style builder's defaults. It returns false only when the slide or document is null.
        /// </summary>
        internal static bool DowngradeSlideToFreeEdition_NoRender(Slide slide, OtlDocument doc)
        {
            if (slide == null || doc == null)
            {
                return false;
            }

            var freeStyleBuilder = StyleBuilderFactory.Create(doc.TimeLineType, false);

            doc.Edition = BrabetroEdition.Free;
            doc.ResetStyle(GetThemeFontName(slide), PptThemeUtils.GetThemeColorsForColorPickerControl(slide), false);
            doc.ResetMilestonesCustomSettings();
            doc.ResetTasksCustomSettings();
            // ToList turns the filtered sequence into a List so that List.ForEach can be used to
            // assign the replacement style.
            doc.Milestones.Where(i => i.Style.IsPlusOnly()).ToList().ForEach(i => i.Style = freeStyleBuilder.DefaultMilestoneShape);
            doc.Tasks.Where(i => !ImageListResources.FreeTaskShapes.Contains(i.Shape)).ToList().ForEach(i => i.Shape = freeStyleBuilder.DefaultTaskShape);

            PresentationDom.SaveDocumentToSlide(slide, doc);
            return true;
        }

        /// <summary>
        /// Second upgrade stage. Null input fails, and a document already at 2.1 or later passes
        /// unchanged. Otherwise the stored timeband position is corrected to where the old
        /// rendering actually drew it, the 2.1 changes are applied, and the result is saved.
        /// </summary>
        private static bool UpgradeDOM_2_0_To_2_1_NoRender(Slide slide, OtlDocument doc)
        {
            if (slide == null || doc == null)
            {
                return false;
            }

            if (!doc.IsOlderThen_2_1_VersionFormat())
            {
                return true;
            }

            // The correction needs at least one drawn timeband segment, because the delta is
            // measured from the first segment shape.
            if (doc.RenderingMap != null && doc.RenderingMap.Timeband.SegmentShapesNames.Any())
            {
                // Keep the timeband where the 2.0 rendering left it on the slide
                doc.TimebandVerticalPosition.AbsolutePosition -= CalcTimebandRenderingAndStoredVerticalPositionDelta(slide, doc);
                doc.TimebandVerticalPosition.PreviousAbsolutePosition = doc.TimebandVerticalPosition.AbsolutePosition;
            }

            Apply_2_1_Version_Updates(doc);
            PresentationDom.SaveDocumentToSlide(slide, doc);
            return true;
        }

        /// <summary>
        /// Builds a new document from legacy per-shape tags and replaces the legacy drawing with
        /// it. Each tagged shape's tag is first normalised with default fonts and colours, then
        /// parsed into a milestone or task. Legacy shapes and slide tags are deleted only after at
        /// least one element was found; if none is found the method returns false and the slide is
        /// not changed. Any exception is logged and returns false, so the caller shows the failure
        /// message.
        /// </summary>
        private static bool UpgradeTagsBasedTimelineNoRender(Slide slide)
        {
            try
            {
                // Whether the slide has a version tag decides how legacy tags are parsed and
                // whether the timeband colour's red and blue parts are swapped first.
                bool tagVersionExists = TagData.HasTag(slide, TagsNames.TagVersion);
                int[,] themeColors = PptThemeUtils.GetThemeColorsForColorPickerControl(slide);
                // Rows 1 and 3 of the theme colour table supply the fallback name and date colours
                // used when a legacy tag has none.
                int text1ColorRgb = Color.FromArgb(themeColors[1, 0], themeColors[1, 1], themeColors[1, 2]).ToArgb();
                int text2ColorRgb = Color.FromArgb(themeColors[3, 0], themeColors[3, 1], themeColors[3, 2]).ToArgb();
                if (!tagVersionExists)
                {
                    SwapRAndBForColorTag(slide, TagsNames.TagTimeBandColor);
                }

                OtlDocument doc;
                var milestones = new List<Tuple<Milestone, MileStone>>();
                var tasks = new List<Tuple<Task, Interval>>();
                using (var builder = new BrabetroDocumentBuilder())
                {
                    // The document starts from the tagged timeline type, or Standard when the tag
                    // is missing, with the theme font and colours, the license edition and the
                    // user's date format.
                    builder.Initialize(OtlDocument.Create(TagData.GetEnumValue(slide, TagsNames.TagTimelineType, TimeLineType.Standard),
                        GetThemeFontName(slide), themeColors, LicenseManager.IsPlusEdition(), OtlUserSettings.GetUseEuropeanDateFormat()));
                    doc = builder.Document;
                    doc.Style.TimelineSettings.TimebandColor = ParseLegacyColorTag(slide.Tags[TagsNames.TagTimeBandColor], doc.Style.TimelineSettings.TimebandColor);

                    foreach (Shape shape in slide.Shapes)
                    {
                        // Only each shape's first tag is examined; its name prefix decides whether
                        // the shape is a milestone, a task or neither.
                        string tagName = shape.Tags.Count > 0 ? shape.Tags.Name(1) : string.Empty;
                        string originalTag = shape.Tags.Count > 0 ? shape.Tags.Value(1) : string.Empty;
                        if (tagName.StartsWith("MILESTONE", StringComparison.Ordinal))
                        {
                            UpgradeMilestoneShape(text1ColorRgb, text2ColorRgb, tagName, shape, tagVersionExists);
                            // The tag is re-read after normalisation. It is parsed as versioned
                            // when the slide had a version tag or when normalisation just rewrote
                            // the tag.
                            MileStone legacy = TagData.ParseMilestoneTagSafe(shape.Tags.Value(1), tagVersionExists || shape.Tags.Value(1) != originalTag);
                            // Only legacy entries with this check flag become milestones; other
                            // milestone-tagged shapes are skipped but are still removed later if
                            // their shape names match the legacy pattern.
                            if (legacy.ItemCheckFlag == "tbName")
                            {
                                Milestone milestone = builder.NewMilestone();
                                milestone.Title = legacy.mileStoneName;
                                milestone.UtcDate = legacy.mileStoneDate;
                                milestone.Color = ParseLegacyColorTag(legacy.mileStoneColor, milestone.Color);
                                milestone.IsVisible = !legacy.mileStoneHide;
                                milestone.ShowDate = !legacy.mileStoneHideDate;
                                milestone.BelowTimeband = legacy.mileStoneBelowBand;
                                doc.Milestones.Add(milestone);
                                milestones.Add(Tuple.Create(milestone, legacy));
                            }
                        }
                        else if (tagName.StartsWith("INTERVAL", StringComparison.Ordinal))
                        {
                            UpgradeTaskShape(tagName, text2ColorRgb, text1ColorRgb, shape, tagVersionExists);
                            Interval legacy = TagData.ParseTaskTagSafe(shape.Tags.Value(1), tagVersionExists || shape.Tags.Value(1) != originalTag);
                            // Only entries whose shape type is "Shape" become tasks.
                            if (legacy._shapeType == "Shape")
                            {
                                Task task = builder.NewTask();
                                task.Title = legacy.intervalName;
                                task.UtcStartDate = legacy.intervalStartDate.AsUtcDate();
                                task.UtcEndDate = legacy.intervalFinishDate;
                                task.Shape = legacy.intervalShape.ToTaskShape();
                                task.Color = ParseLegacyColorTag(legacy.intervalColor, task.Color);
                                doc.Tasks.Add(task);
                                tasks.Add(Tuple.Create(task, legacy));
                            }
                        }
                    }

                    // Default settings are applied to all collected elements here; the font copies
                    // below depend on this having run first.
                    builder.SetDefaultDocumentSettings();
                }

                if (!doc.Milestones.Any() && !doc.Tasks.Any())
                {
                    Logger.Warn("No milestone or task found in the tags based timeline");
                    return false;
                }

                // Fonts are copied once the style gave the new elements their settings
                foreach (var pair in milestones)
                {
                    pair.Item1.CustomSettings.TitleFontSettings.Copy(pair.Item2.GetTitleFontSettings());
                    pair.Item1.CustomSettings.DateFontSettings.Copy(pair.Item2.GetDateFontSettings());
                }

                foreach (var pair in tasks)
                {
                    pair.Item1.CustomSettings.TitleFontSettings.Copy(pair.Item2.GetTitleFontSettings());
                    pair.Item1.CustomSettings.StartDateFontSettings.Copy(pair.Item2.GetStartDateFontSettings());
                    pair.Item1.CustomSettings.EndDateFontSettings.Copy(pair.Item2.GetEndDateFontSettings());
                }

                // Shapes go before tags, and both go before the save, so the slide ends with only
                // the new document and no legacy markers.
                DeleteLegacyTimelineShapes(slide);
                DeleteLegacyTimelineTags(slide);
                PresentationDom.SaveDocumentToSlide(slide, doc);
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Starts initialization on a new thread set to STA, because PreparePresentationFramework
        /// creates a WPF window and WPF needs an STA thread. Analytics sending is started right
        /// after, without waiting for that thread.
        /// </summary>
        public static void InitializeAsync()
        {
            var staThreadPrepare = new Thread(InitializeInternal);
            staThreadPrepare.SetApartmentState(ApartmentState.STA);
            staThreadPrepare.Start();
            var analyticsManager = new AnalyticsManager();
            analyticsManager.SendAnalyticsAsync();
        }

        /// <summary>
        /// The logger is configured first so that the later steps' messages and timings are
        /// recorded.
        /// </summary>
        private static void InitializeInternal()
        {
            InitLogger();
            PreparePresentationFramework();
            ExecuteCheckForUpdatesWorkflow();
            TemplatesManager.EnsureTemplatesCreated();
        }

        private static void InitLogger()
        {
            Utils.ConfigureOtlLogger();
            Logger.Info("Log started");
            Logger.Info("Add-in version:" + Assembly.GetCallingAssembly().GetName().Version);
            Logger.Info("Warning: log has been started after ribbon_load, events occurring before that have not been logged.");
        }

        /// <summary>
        /// Showing and closing an invisible window forces the WPF infrastructure to initialise on
        /// this thread. The window is 1×1, fully transparent, off-screen at −3,−3, never activated
        /// and not in the taskbar, so the user never sees it or loses focus. DurationLogger times
        /// the step.
        /// </summary>
        private static void PreparePresentationFramework()
        {
            using (new DurationLogger("PreparePresentationFramework"))
            {
                var tempWindow = new System.Windows.Window()
                {
                    Width = 1,
                    Height = 1,
                    Opacity = 0,
                    WindowStartupLocation = System.Windows.WindowStartupLocation.Manual,
                    Top = -3,
                    Left = -3,
                    ShowActivated = false,
                    ShowInTaskbar = false
                };

                tempWindow.Show();
                tempWindow.Close();
            }
        }

        /// <summary>
        /// Office 2007 cannot switch ribbon tabs through its API, so UI automation is used there.
        /// Later versions call ActivateTab on the ribbon, bound at run time through dynamic.
        /// </summary>
        public static void ActivateOtlTab()
        {
            Logger.Debug("ActivateOtlTab");
            if (PptUtils.GetHostVersion() == HostVersion.Office2007)
            {
                UiAutomation.ActivateOtlRibbonTab();
            }
            else
            {
                dynamic ribbon = Globals.ThisAddIn._ribbon.ribbon;
                ribbon.ActivateTab("OtlMainTab");
            }
        }

        /// <summary>
        /// Accepts manual edits the user made to the timeline shapes on the active slide. The
        /// document is read from the slide itself, not from CurrentDocument. A missing slide or
        /// document returns without change, and task panes refresh only when requested and visible.
        /// </summary>
        public static void DoAcceptChanges(bool withRefreshTaskPanes = true)
        {
            Slide activeSlide = PptUtils.GetActiveSlideSafe();
            if (activeSlide == null)
            {
                return;
            }

            var doc = PresentationDom.GetTimelineDomFromSlide(activeSlide);
            if (doc == null)
            {
                Logger.Warn("DOM is null, nothing to accept changes for ...");
                return;
            }
            using (new DurationLogger("DoAcceptChanges"))
            {
                DoAcceptChanges(activeSlide, doc);
            }

            if (withRefreshTaskPanes && Globals.ThisAddIn.IsTaskPaneVisible())
            {
                RefreshTaskPanes(false);
            }
        }

        /// <summary>
        /// Variant run after the slide's colour scheme changes. It also pushes colour and font
        /// changes into the document's default settings, and it processes the slide without first
        /// checking SlideHasTimeline.
        /// </summary>
        public static void DoAcceptChangesAfterColorSchemeChanged(Slide slide)
        {
            if (slide == null)
            {
                return;
            }

            var doc = PresentationDom.GetTimelineDomFromSlide(slide);
            if (doc == null)
            {
                Logger.Warn("DOM is null, nothing to accept changes for ...");
                return;
            }

            bool isPlus;
            AcceptChangesProcessor processor;
            using (DurationLogger logger = new DurationLogger("DoAcceptChanges"))
            {
                isPlus = LicenseManager.IsPlusEdition();
                processor = new AcceptChangesProcessor(slide, doc, isPlus);
                processor.ApplyColorAndFontChangesToDefaultSettings = true;

                // The previous timeband position is synchronised to the current one before
                // processing, as in the other accept path.
                doc.TimebandVerticalPosition.PreviousAbsolutePosition = doc.TimebandVerticalPosition.AbsolutePosition;
                processor.AcceptChanges();
                PresentationDom.SaveDocumentToSlideAndSetCurrentSlide(slide, doc);
            }

            if (Globals.ThisAddIn.IsTaskPaneVisible())
            {
                RefreshTaskPanes(false);
            }
        }

        /// <summary>
        /// Forwards to the add-in. The flag chooses whether panes run their partial accept-changes
        /// sequence while refreshing.
        /// </summary>
        public static void RefreshTaskPanes(bool withPartialAcceptChangesSequence = true)
        {
            Globals.ThisAddIn.RefreshTaskPanes(withPartialAcceptChangesSequence);
        }

        /// <summary>
        /// Shared accept path. Slides without a timeline are skipped; otherwise the processor runs
        /// with the license edition, and the result is saved and the slide made current.
        /// </summary>
        private static void DoAcceptChanges(Slide slide, OtlDocument doc)
        {
            if (!PresentationDom.SlideHasTimeline(slide))
            {
                return;
            }

            bool isPlus = LicenseManager.IsPlusEdition();
            var processor = new AcceptChangesProcessor(slide, doc, isPlus);

            doc.TimebandVerticalPosition.PreviousAbsolutePosition = doc.TimebandVerticalPosition.AbsolutePosition;
            processor.AcceptChanges();
            PresentationDom.SaveDocumentToSlideAndSetCurrentSlide(slide, doc);
        }

        /// <summary>
        /// Fills in legacy task tag values that old versions left unset. A colour of −1 gets a
        /// theme colour (text1 for the name, text2 for the dates), and an empty font name gets
        /// Calibri. The tag is rewritten only if something changed, and PowerPoint's Tags.Add
        /// replaces the value of an existing tag with the same name. Note that the colour
        /// parameters come in a different order than in UpgradeMilestoneShape.
        /// </summary>
        private static void UpgradeTaskShape(string tagName, int text2ColorRgb, int text1ColorRgb, Shape shape, bool tagVersionExists)
        {
            string tag = shape.Tags.Value(1);
            var task = DataObjects.Model.TagData.ParseTaskTagSafe(tag, tagVersionExists);
            if (task == null)
            {
                Logger.Warn("Cannot import task shape");
                return;
            }

            // Setting default name and date font colors to default timeline colors if omitted
            bool changed = false;
            if (task.intervalNameFontColor == -1)
            {
                task.intervalNameFontColor = text1ColorRgb;
                changed = true;
            }

            // Setting default name font (for the case when it is empty because it has been set as the same as the date font name).
            if (string.IsNullOrEmpty(task.intervalNameFont))
            {
                task.intervalNameFont = "Calibri";
                changed = true;
            }

            if (task.intervalStartDateFontColor == -1)
            {
                task.intervalStartDateFontColor = text2ColorRgb;
                changed = true;
            }

            if (task.intervalEndDateFontColor == -1)
            {
                task.intervalEndDateFontColor = text2ColorRgb;
                changed = true;
            }

            if (string.IsNullOrEmpty(task.intervalStartDateFontName))
            {
                task.intervalStartDateFontName = "Calibri";
                changed = true;
            }

            if (string.IsNullOrEmpty(task.intervalEndDateFontName))
            {
                task.intervalEndDateFontName = "Calibri";
                changed = true;
            }

            // Generate new task tag
            if (changed)
            {
                tag = DataObjects.Model.TagData.FormatTaskTag(task);
                shape.Tags.Add(tagName, tag);
            }
        }

        /// <summary>
        /// Milestone counterpart of UpgradeTaskShape. An unparseable tag is logged and left alone;
        /// otherwise unset name and date colours take the text1 and text2 theme colours, empty font
        /// names take Calibri, and the tag is rewritten only when something changed.
        /// </summary>
        private static void UpgradeMilestoneShape(int text1ColorRgb, int text2ColorRgb, string tagName, Shape shape, bool tagVersionExists)
        {
            string tag = shape.Tags.Value(1);
            var milestone = DataObjects.Model.TagData.ParseMilestoneTagSafe(tag, tagVersionExists);
            if (milestone == null)
            {
                // Really old data
                Logger.Warn("Cannot import milestone data, really old data");
                return;
            }

            // Setting default name and date font colors to default timeline colors if omitted
            bool changed = false;

            if (milestone.mileStoneNameFontColor == -1)
            {
                milestone.mileStoneNameFontColor = text1ColorRgb;
                changed = true;
            }

            if (milestone.mileStoneDateFontColor == -1)
            {
                milestone.mileStoneDateFontColor = text2ColorRgb;
                changed = true;
            }

            if (string.IsNullOrEmpty(milestone.mileStoneNameFontName))
            {
                milestone.mileStoneNameFontName = "Calibri";
                changed = true;
            }

            if (string.IsNullOrEmpty(milestone.mileStoneDateFontName))
            {
                milestone.mileStoneDateFontName = "Calibri";
                changed = true;
            }

            // Re-generate milestone tag
            if (changed)
            {
                tag = DataObjects.Model.TagData.FormatMilestoneTag(milestone);
                shape.Tags.Add(tagName, tag);
            }
        }

        #region User actions

        public static void HandleUserRequest_Share()
        {
            Utils.StartBrowser(KnownUrls.OtlShare);
        }

        /// <summary>
        /// Toggles the document-wide milestone date setting, then shows or hides every milestone
        /// date to match the new default. It then saves and refreshes the panes without partial
        /// accept.
        /// </summary>
        public static void SwitchMilestoneShowDate()
        {
            PresentationDom.CurrentDocument.SwitchMilestoneShowDate();

            if (PresentationDom.CurrentDocument.Style.DefaultMilestoneSettings.IsDateVisible)
            {
                RendererV2.ShowAllMilestonesDates();
            }
            else
            {
                RendererV2.HideAllMilestonesDates();
            }

            PresentationDom.SaveCurrentDocument();
            RefreshTaskPanes(false);
        }

        public static void AddNewSlide()
        {
            PptUtils.AddNewSlide();
        }

        /// <summary>
        /// Applies the user's task duration settings to a freshly loaded template. The default
        /// include-non-working-days value depends on the edition. The default is set first, then
        /// every task copies it, takes the default duration format and has its duration value
        /// recomputed. The format must be set before the value because the value is computed in
        /// that format.
        /// </summary>
        private static void FillTemplateDomWithRegistryData(OtlDocument doc)
        {
            // Assigning now used elements to the template
            doc.Style.DefaultTaskSettings.IncludeNonWorkingDaysInDuration = OtlUserSettings.GetIncludeNonWorkingDaysInTasksDuration(LicenseManager.IsPlusEdition());
            doc.Style.DefaultTaskSettings.WorkingDays = OtlUserSettings.GetWorkingDays();
            if (!doc.Style.DefaultTaskSettings.IncludeNonWorkingDaysInDuration)
            {
                doc.Style.DefaultTaskSettings.ChangeDurationFormatWhenIncludeNonWorkingDaysIsApplied(doc.Style.DefaultTaskSettings.IncludeNonWorkingDaysInDuration);
            }

            doc.Tasks.ForEach(i => i.CustomSettings.IncludeNonWorkingDaysInDuration = doc.Style.DefaultTaskSettings.IncludeNonWorkingDaysInDuration);
            doc.Tasks.ForEach(i => i.CustomSettings.WorkingDays = doc.Style.DefaultTaskSettings.WorkingDays);
            doc.Tasks.ForEach(i => i.DurationFormat = doc.Style.DefaultTaskSettings.DurationFormat);
            doc.Tasks.ForEach(i => i.DurationValue = LanlaRo.Task.GetDurationValueByEndDateAndDurationFormat(i.DurationFormat, i.UtcStartDate,
                                                                                                                                i.UtcEndDate, i.CustomSettings.IncludeNonWorkingDaysInDuration, i.CustomSettings.WorkingDays));
        }

        /// <summary>
        /// Loads a template in the variant that suits the presentation's slide shape, then applies
        /// user settings to it. Nothing is saved or drawn here; the caller receives the document.
        /// </summary>
        public static OtlDocument ImportTimelineDomFromTemplate(TemplateDataObject data)
        {
            PowerPoint.PpSlideSizeType slideSize = Globals.ThisAddIn.Application.ActiveWindow.Presentation.PageSetup.SlideSize;

            //10 x 5.63 inch of LED TV (29 deg FOV)
            //370 mm x 222 mm
            //1.67 ratio

            //Based on the numbers above we can assume that public speaking generally uses 16:9
            //and often uses less (e.g. sometimes leaving more free space in the top of the slide) 
            //when using regular 4:3.
            PowerPoint.PageSetup pageSetup = Globals.ThisAddIn.Application.ActiveWindow.Presentation.PageSetup;
            // Wide means a 16:9 or 16:10 on-screen size, or a slide taller than 450 pt with a
            // width-to-height ratio above 1.5. A custom 960×540 slide has a ratio of 1.78 and is
            // wide; a 720×540 slide has 1.33 and is not.
            var is16_9 = slideSize == PowerPoint.PpSlideSizeType.ppSlideSizeOnScreen16x10 ||
                         slideSize == PowerPoint.PpSlideSizeType.ppSlideSizeOnScreen16x9 ||
                         (((pageSetup.SlideHeight > 450) && ((pageSetup.SlideWidth / pageSetup.SlideHeight) > 1.5)));

            string fullPath = TemplateDataManager.ExtractJsonTemplate(data.FolderName, is16_9);
            OtlDocument doc = PresentationDom.Load(fullPath);
            FillTemplateDomWithRegistryData(doc);

            return doc;
        }

        public static void DiscardActiveSlide()
        {
            PptUtils.DiscardActiveSlide();
        }

        /// <summary>
        /// Opens a working copy of the tutorial in place of the active presentation. The copy opens
        /// editable, with its own title and in a window. No path means nothing happens, and any
        /// error is logged and shown to the user.
        /// </summary>
        public static void DoOpenTutorial()
        {
            try
            {
                var workingFilename = TutorialManager.CreateTutorialWorkingCopy();
                if (!String.IsNullOrEmpty(workingFilename))
                {
                    Globals.ThisAddIn.Application.ActivePresentation.Close();
                    Globals.ThisAddIn.Application.Presentations.Open(workingFilename, MsoTriState.msoFalse, MsoTriState.msoFalse, MsoTriState.msoTrue);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                OtlMessageBox.ErrorMsg("An error occured while opening tutorial file, please browse to http://www.melneria.com to view it online.");
            }
        }

        /// <summary>
        /// Asks whether to download the tutorial and opens the download page only on Yes.
        /// </summary>
        private static void DoOpenTutorialOnOtlWebsite()
        {
            var result = OtlMessageBox.QuestionMsg("The tutorial file is missing.\n\nWould you like to download the tutorial file from the MelneRia website?", MessageBoxDefaultButton.Button1);
            if (result == DialogResult.Yes)
            {
                Utils.StartBrowser(KnownUrls.OtlDwlTutorial);
            }
        }

        /// <summary>
        /// Fully re-renders the timeline stored on the active slide and saves the result back,
        /// which also makes that slide current. A missing slide or document is only logged.
        /// </summary>
        public static void RedrawCurrentSlide()
        {
            Slide slide = PptUtils.GetActiveSlideSafe();
            if (slide == null)
            {
                Logger.Warn("RedrawCurrentSlide called, but no active slide!");
                return;
            }

            OtlDocument doc = PresentationDom.GetTimelineDomFromSlide(slide);
            if (doc == null)
            {
                Logger.Warn("RedrawCurrentSlide called, but no DOM in active slide!");
                return;
            }

            var renderer = new RendererV2(slide, doc);
            renderer.RenderTimeline();
            PresentationDom.SaveDocumentToSlideAndSetCurrentSlide(slide, doc);
        }

        /// <summary>
        /// The date toggle is applied to PresentationDom.CurrentDocument, while repositioning and
        /// saving use the doc and slide passed in. Panes refresh with partial accept.
        /// </summary>
        public static void SwitchTaskShowDate(Slide slide, OtlDocument doc, Color slideBackgroundColor, bool isPlusEdition)
        {
            PresentationDom.CurrentDocument.SwitchTaskShowDate(slideBackgroundColor, isPlusEdition);
            TranslateAllTasksElements(doc, slide);
            RefreshTaskPanes(true);
        }

        public static void SelectTimebandFirstTextSegment()
        {
            OtlDocument doc = PresentationDom.CurrentDocument;
            if (doc == null)
            {
                return;
            }

            // FirstOrDefault returns null when the timeband has no segments; that null is what
            // gets passed to SelectShapeByName.
            string shapeName = PresentationDom.CurrentDocument.RenderingMap.Timeband.SegmentShapesNames.FirstOrDefault();
            Slide slide = PptUtils.GetActiveSlideSafe();
            if (slide == null)
            {
                return;
            }

            PptUtils.SelectShapeByName(shapeName);
        }

        /// <summary>
        /// Selects the elapsed-time shape, or, when it is not drawn, the timeband container. If
        /// neither name is set, nothing is selected.
        /// </summary>
        public static void SelectElapsedTimeElementWithFallback()
        {
            OtlDocument doc = PresentationDom.CurrentDocument;
            if (doc == null)
            {
                return;
            }

            Slide slide = PptUtils.GetActiveSlideSafe();
            if (slide == null)
            {
                return;
            }

            string shapeName = PresentationDom.CurrentDocument.RenderingMap.Timeband.ElapsedTimeShapeName;
            if (!string.IsNullOrEmpty(shapeName))
            {
                PptUtils.SelectShapeByName(shapeName);
            }
            else
            {
                string fallbackShapeName = PresentationDom.CurrentDocument.RenderingMap.Timeband.GetContainerShapeName();
                if (!string.IsNullOrWhiteSpace(fallbackShapeName))
                {
                    PptUtils.SelectShapeByName(fallbackShapeName);
                }
            }
        }

        /// <summary>
        /// Unlike the neighbouring selectors there is no fallback: if no today marker is drawn, the
        /// selection stays unchanged.
        /// </summary>
        public static void SelectTodayMarkerWithFallback()
        {
            OtlDocument doc = PresentationDom.CurrentDocument;
            if (doc == null)
            {
                return;
            }

            Slide slide = PptUtils.GetActiveSlideSafe();
            if (slide == null)
            {
                return;
            }

            string shapeName = PresentationDom.CurrentDocument.RenderingMap.Timeband.TodayMarkerShapeName;
            if (!string.IsNullOrEmpty(shapeName))
            {
                PptUtils.SelectShapeByName(shapeName);
            }
        }

        /// <summary>
        /// Selects the left end cap, or the timeband container when no cap is drawn.
        /// </summary>
        public static void SelectLeftCaps()
        {
            OtlDocument doc = PresentationDom.CurrentDocument;
            if (doc == null)
            {
                return;
            }

            Slide slide = PptUtils.GetActiveSlideSafe();
            if (slide == null)
            {
                return;
            }

            string shapeName = PresentationDom.CurrentDocument.RenderingMap.Timeband.LeftEndCapsShapeName;
            if (!string.IsNullOrEmpty(shapeName))
            {
                PptUtils.SelectShapeByName(shapeName);
            }
            else
            {
                string fallbackShapeName = PresentationDom.CurrentDocument.RenderingMap.Timeband.GetContainerShapeName();
                if (!string.IsNullOrWhiteSpace(fallbackShapeName))
                {
                    PptUtils.SelectShapeByName(fallbackShapeName);
                }
            }
        }

        /// <summary>
        /// Selects the right end cap, or the timeband container when no cap is drawn.
        /// </summary>
        public static void SelectRightCaps()
        {
            OtlDocument doc = PresentationDom.CurrentDocument;
            if (doc == null)
            {
                return;
            }

            Slide slide = PptUtils.GetActiveSlideSafe();
            if (slide == null)
            {
                return;
            }

            string shapeName = PresentationDom.CurrentDocument.RenderingMap.Timeband.RightEndCapsShapeName;
            if (!string.IsNullOrEmpty(shapeName))
            {
                PptUtils.SelectShapeByName(shapeName);
            }
            else
            {
                string fallbackShapeName = PresentationDom.CurrentDocument.RenderingMap.Timeband.GetContainerShapeName();
                if (!string.IsNullOrWhiteSpace(fallbackShapeName))
                {
                    PptUtils.SelectShapeByName(fallbackShapeName);
                }
            }
        }

        /// <summary>
        /// Renders the current document on the slide found by CurrentSlideId. It saves before
        /// rendering so the stored state is current, and again after so changes the renderer made
        /// to the document are kept.
        /// </summary>
        public static void SaveAndRenderCurrentTimeline()
        {
            Slide slide = Globals.ThisAddIn.Application.ActivePresentation.Slides.FindBySlideID(PresentationDom.CurrentSlideId);
            PresentationDom.SaveCurrentDocument();
            RendererV2 renderer = new RendererV2(slide, PresentationDom.CurrentDocument);
            renderer.RenderTimeline();
            PresentationDom.SaveCurrentDocument();
        }

        /// <summary>
        /// Saves around the move so that both the state before and the new task positions are
        /// stored on the slide.
        /// </summary>
        public static void TranslateTasksPosition_BelowAboveTimeline(OtlDocument doc, Slide slide, bool isAboveDirection)
        {
            PresentationDom.SaveCurrentDocument();
            RendererV2.TranslateTaksPosition_BelowAboveTimeband(doc, slide, isAboveDirection);
            PresentationDom.SaveCurrentDocument();
        }

        /// <summary>
        /// Saves around a shift of tasks by delta starting from startIndex, the same way as the
        /// move above.
        /// </summary>
        public static void TranslateTaksPosition_WithDeltaValue(float delta, int startIndex)
        {
            PresentationDom.SaveCurrentDocument();
            Slide slide = Globals.ThisAddIn.Application.ActivePresentation.Slides.FindBySlideID(PresentationDom.CurrentSlideId);
            RendererV2.TranslateTasksPosition_WithDeltaValue(delta, startIndex);
            PresentationDom.SaveCurrentDocument();
        }

        /// <summary>
        /// Recomputes all task shapes for the theme body font and edition, then saves the document
        /// to the given slide.
        /// </summary>
        public static void TranslateAllTasksElements(OtlDocument doc, Slide slide)
        {
            RendererV2.TranslateAllTaskElements(slide, doc, GetThemeFontName(slide), LicenseManager.IsPlusEdition());
            PresentationDom.SaveDocumentToSlide(slide, doc);
        }

        public static void TranslateSingleTaskElements(OtlDocument doc, Slide slide, Task task, bool isPlusEdition)
        {
            RendererV2.TranslateSingleTaskElements(slide, doc, task, GetThemeFontName(slide), isPlusEdition);
            PresentationDom.SaveDocumentToSlide(slide, doc);
        }

        /// <summary>
        /// Redraws every task shape on the active slide; saves before and after, and only logs when
        /// there is no slide or current document.
        /// </summary>
        public static void SaveAndChangeAllTaskShapes()
        {
            Slide slide = PptUtils.GetActiveSlideSafe();
            OtlDocument doc = PresentationDom.CurrentDocument;
            if (slide == null || doc == null)
            {
                Logger.Warn("SaveAndChangeAllTaskShapes called, but no active slide or no current document!");
                return;
            }

            PresentationDom.SaveCurrentDocument();
            new RendererV2(slide, doc).ChangeAllTaskShapes(slide, doc, GetThemeFontName(slide), LicenseManager.IsPlusEdition());
            PresentationDom.SaveCurrentDocument();
        }

        /// <summary>
        /// Single-task counterpart of SaveAndChangeAllTaskShapes, using the edition passed in by
        /// the caller.
        /// </summary>
        public static void SaveAndChangeSingleTaskShape(Task task, bool isPlusEdition)
        {
            Slide slide = PptUtils.GetActiveSlideSafe();
            OtlDocument doc = PresentationDom.CurrentDocument;
            if (slide == null || doc == null)
            {
                Logger.Warn("SaveAndChangeSingleTaskShape called, but no active slide or no current document!");
                return;
            }

            PresentationDom.SaveCurrentDocument();
            new RendererV2(slide, doc).ChangeSingleTaskShape(slide, doc, task, GetThemeFontName(slide), isPlusEdition);
            PresentationDom.SaveCurrentDocument();
        }

        /// <summary>
        /// Resets the current document against the slide's theme font and colours. Nothing is saved
        /// or redrawn here, so callers must do that themselves.
        /// </summary>
        public static void ResetChanges()
        {
            Slide slide = PptUtils.GetActiveSlideSafe();
            OtlDocument doc = PresentationDom.CurrentDocument;
            if (slide == null || doc == null)
            {
                Logger.Warn("ResetChanges called, but no active slide or no current document!");
                return;
            }

            doc.ResetChanges(GetThemeFontName(slide), PptThemeUtils.GetThemeColorsForColorPickerControl(slide), LicenseManager.IsPlusEdition());
        }

        /// <summary>
        /// The renderer reformats the dates first, and the save then stores the result.
        /// </summary>
        public static void ChangeAllTaskDateFormats()
        {
            RendererV2.ChangeAllTaskDateFormats();
            PresentationDom.SaveCurrentDocument();
        }

        public static void ChangeAllMilestoneDateFormats()
        {
            RendererV2.ChangeAllMilestoneDateFormats();
            PresentationDom.SaveCurrentDocument();
        }

        /// <summary>
        /// Standard follow-up after a pane edits the document: save and render, enable the timeline
        /// controls, refresh the panes, then start a new PowerPoint undo entry so the next edit
        /// becomes a separate undo step. The wait cursor shows for the whole sequence.
        /// </summary>
        public static void HandleDocumentContentChanged(bool withPartialAcceptChangesSequence = true)
        {
            using (var cursorManager = new WaitCursorManager())
            {
                SaveAndRenderCurrentTimeline();
                Globals.ThisAddIn.EnableDisableTimeline(true);

                RefreshTaskPanes(withPartialAcceptChangesSequence);
                PptUtils.StartNewUndoEntry();
            }
        }

        /// <summary>
        /// Changes every milestone's style. Flag style needs a full milestone redraw. Other styles
        /// swap each visible marker in place at its old left edge and centre, reusing the connector
        /// unless the previous style was Flag. The milestone area's limits are captured first so
        /// the tasks can be shifted by however much that area moved.
        /// </summary>
        [Obfuscation(Exclude = true, Feature = "renaming")]
        public static void ChangeAllMilestonesStyle(MilestoneStyle milestoneStyle)
        {
            float? oldMilestonesAreaTop = null;
            float? oldMilestonesAreaBottom = null;
            GetMilestonesAreaLimits(ref oldMilestonesAreaTop, ref oldMilestonesAreaBottom);

            Slide slide = PptUtils.GetActiveSlideSafe();
            if (milestoneStyle == MilestoneStyle.Flag)
            {
                List<string> shapesToDelete = PresentationDom.CurrentDocument.RenderingMap.GetAllMilestonesShapesNames();
                Brabetro.DeleteTimelineShapesCmd.DeleteShapes(slide, shapesToDelete);

                var renderer = new RendererV2(slide, PresentationDom.CurrentDocument);
                foreach (var milestone in PresentationDom.CurrentDocument.Milestones)
                {
                    milestone.Style = milestoneStyle;
                    // Clearing the custom title position lets the flag rendering place titles
                    // itself.
                    milestone.TitleTopIsCustom = false;
                }

                renderer.RenderOnlyMilestones();
            }
            else
            {
                bool has3DEffect = PresentationDom.CurrentDocument.Style.TimelineSettings.Has3DEffect;

                foreach (var milestone in PresentationDom.CurrentDocument.Milestones)
                {
                    MilestoneStyle previousMilestoneStyle = milestone.Style;
                    milestone.Style = milestoneStyle;
                    if (milestone.IsVisible)
                    {
                        MilestoneMap milestoneMap = PresentationDom.CurrentDocument.RenderingMap.GetMilestoneMapById(milestone.InternalId);
                        var shape = PptUtils.GetShapeByNameSafe(slide, milestoneMap.MarkerShapeName);
                        var connectorShape = PptUtils.GetShapeByNameSafe(milestoneMap.ConnectorShapeName);
                        // The position is read before the old marker is deleted; the new marker is
                        // built at the same left edge and centre.
                        float left = shape.Left;
                        float centerX = PptUtils.MiddleX(shape);
                        shape.Delete();
                        if (connectorShape != null && previousMilestoneStyle == MilestoneStyle.Flag) // Delete always as starts being only needed and dead if not Flag
                        {
                            connectorShape.Delete();
                            connectorShape = null;
                            milestoneMap.ConnectorShapeName = null;
                        }

                        // Invisible milestones only get the new style value and have no shapes
                        // rebuilt.
                        RendererV2.CreateNonFlagMilestoneShapes(slide, previousMilestoneStyle, left, centerX, milestone, milestoneMap, connectorShape, has3DEffect);
                    }
                }

            }

            CorrectTasksVerticalPositionAfterMilestonesAreaLimitsChanged(oldMilestonesAreaTop, oldMilestonesAreaBottom);
        }

        /// <summary>
        /// Records the milestone-area edge the tasks depend on: the top when tasks sit above the
        /// band, otherwise the bottom. The other edge stays null, and both stay null when no task
        /// is visible.
        /// </summary>
        public static void GetMilestonesAreaLimits(ref float? oldMilestonesAreaTop, ref float? oldMilestonesAreaBottom)
        {
            if (PresentationDom.CurrentDocument.VisibleTasks.Any())
            {
                if (PresentationDom.CurrentDocument.Style.DefaultTaskSettings.TasksAboveTimeband)
                {
                    oldMilestonesAreaTop = RendererV2.GetMilestonesAreaTop(PresentationDom.CurrentDocument);
                }
                else
                {
                    oldMilestonesAreaBottom = RendererV2.GetMilestonesAreaBottom(PresentationDom.CurrentDocument);
                }
            }
        }

        /// <summary>
        /// Deletes and redraws only the milestones, then shifts tasks by however much the milestone
        /// area moved.
        /// </summary>
        public static void RerenderMilestones()
        {
            Slide slide = PptUtils.GetActiveSlideSafe();

            float? oldMilestonesAreaTop = null;
            float? oldMilestonesAreaBottom = null;
            GetMilestonesAreaLimits(ref oldMilestonesAreaTop, ref oldMilestonesAreaBottom);

            List<string> shapesToDelete = PresentationDom.CurrentDocument.RenderingMap.GetAllMilestonesShapesNames();
            Brabetro.DeleteTimelineShapesCmd.DeleteShapes(slide, shapesToDelete);
            var renderer = new RendererV2(slide, PresentationDom.CurrentDocument);

            renderer.RenderOnlyMilestones();
            CorrectTasksVerticalPositionAfterMilestonesAreaLimitsChanged(oldMilestonesAreaTop, oldMilestonesAreaBottom);
        }

        /// <summary>
        /// Keeps tasks at the same distance from the milestone area after the area changed. It
        /// compares the edge captured by GetMilestonesAreaLimits with the new one and shifts all
        /// task shapes by the difference. For example, an old top of 100 and a new top of 80 gives
        /// a shift of 20. SafeEquals keeps tiny float differences from causing a shift.
        /// </summary>
        public static void CorrectTasksVerticalPositionAfterMilestonesAreaLimitsChanged(float? oldMilestonesAreaTop, float? oldMilestonesAreaBottom)
        {
            if (PresentationDom.CurrentDocument.VisibleTasks.Any() == false)
            {
                return;
            }
            if (PresentationDom.CurrentDocument.Style.DefaultTaskSettings.TasksAboveTimeband)
            {
                float? newMilestonesAreaTop = RendererV2.GetMilestonesAreaTop(PresentationDom.CurrentDocument);
                if (newMilestonesAreaTop != null && !Utils.SafeEquals(newMilestonesAreaTop.Value, oldMilestonesAreaTop.Value))
                {
                    //Move tasks top by delta
                    float delta = oldMilestonesAreaTop.Value - newMilestonesAreaTop.Value;
                    RendererV2.ShiftVerticallyAllTasksShapes(delta);
                }
            }
            else
            {
                float? newMilestonesAreaBottom = RendererV2.GetMilestonesAreaBottom(PresentationDom.CurrentDocument);
                if (newMilestonesAreaBottom != null &&
                    !Utils.SafeEquals(newMilestonesAreaBottom.Value, oldMilestonesAreaBottom.Value))
                {
                    //Move tasks top by delta
                    float delta = oldMilestonesAreaBottom.Value - newMilestonesAreaBottom.Value;
                    RendererV2.ShiftVerticallyAllTasksShapes(delta);
                }
            }
        }

        /// <summary>
        /// Queued on the thread pool so sending does not block PowerPoint. Failures are only
        /// logged.
        /// </summary>
        public static void SendFirstTimelineAnalyticsAsync()
        {
            ThreadPool.QueueUserWorkItem(SendAnalyticsFirstTimelineThreadMethod);
        }

        /// <summary>
        /// Builds a "First timeline" event with the installation id and edition and hands it to the
        /// counter manager.
        /// </summary>
        private static void SendAnalyticsFirstTimelineThreadMethod(object state)
        {
            try
            {
                var appEvent = new ApplicationEvent()
                {
                    Date = DateTime.Now,
                    InstallationId = OtlUserSettings.SetInstallationId(),
                    Name = "First timeline",
                    ProductVersion = LicenseManager.GetEdition(),
                    ActivationTrigger = null,
                    AdditionalInfo = null
                };

                var manager = new ClientCounterManager();
                manager.Add(appEvent);
            }
            catch (Exception ex)
            {
                Logger.Error($"{nameof(SendAnalyticsFirstTimelineThreadMethod)}", ex);
                return;
            }
        }

        /// <summary>
        /// Queued on the thread pool so sending does not block PowerPoint. Failures are only
        /// logged.
        /// </summary>
        public static void SendFirstRunAnalyticsAsync()
        {
            ThreadPool.QueueUserWorkItem(SendAnalyticsFirstRunThreadMethod);
        }

        /// <summary>
        /// Builds a "First run" event with the installation id and edition and hands it to the
        /// counter manager.
        /// </summary>
        private static void SendAnalyticsFirstRunThreadMethod(object state)
        {
            try
            {
                var appEvent = new ApplicationEvent()
                {
                    Date = DateTime.Now,
                    InstallationId = OtlUserSettings.SetInstallationId(),
                    Name = "First run",
                    ProductVersion = LicenseManager.GetEdition(),
                    ActivationTrigger = null,
                    AdditionalInfo = null
                };

                var manager = new ClientCounterManager();
                manager.Add(appEvent);
            }
            catch (Exception ex)
            {
                Logger.Error($"{nameof(SendAnalyticsFirstRunThreadMethod)}", ex);
                return;
            }
        }

        /// <summary>
        /// Prepares the optional files, then builds the mail. The picture is the whole slide when
        /// no shape names are given, otherwise only those shapes; the attachment is a single-slide
        /// presentation. A null path means that part is left out of the mail.
        /// </summary>
        public static void ShareTimelineViaEmail(string subject, string addressee, string content, bool withAttachPptx, bool withInsertPicture, List<string> shapesNames = null)
        {
            string embeddedPictureFullPath = withInsertPicture ? (shapesNames == null ? SaveCurrentSlideAsPicture() : SaveShapesInCurrentSlideAsPicture(shapesNames)) : null;
            string attachedFileFullPath = withAttachPptx ? CopyCurrentSlideToNewFile() : null;
            CreateEmailMessage(subject, addressee, content, embeddedPictureFullPath, attachedFileFullPath);
        }

        /// <summary>
        /// Checks Outlook first: if it is not installed or not reachable, a specific message is
        /// shown and no mail is created. Otherwise an HTML mail is built, the picture is embedded
        /// with a content id the body can reference, the presentation is attached by value, and the
        /// mail is displayed for the user to send. Any failure is logged and reported.
        /// </summary>
        private static void CreateEmailMessage(string subject, string addressee, string content, string embeddedPictureFullPath, string attachedFileFullPath)
        {
            var outlookInstalledStatus = PptUtils.GetOutlookInstalledOnMachineStatus();

            switch (outlookInstalledStatus)
            {
                case OutlookInstalledStatus.NOT_INSTALLED:
                    OtlMessageBox.ErrorMsg("It appears you don't have Outlook installed.  In order to send timelines via email, Outlook must be installed.");
                    return;
                case OutlookInstalledStatus.NOT_REACHABLE:
                    OtlMessageBox.ErrorMsg("It appears that Outlook is not responding at this time. To try and fix this please follow the next steps:" +
                        Environment.NewLine + Environment.NewLine + "    1. Save your timeline" +
                        Environment.NewLine + "    2. Restart PowerPoint" +
                        Environment.NewLine + "    3. Reopen your timeline and try sending the email again" +
                        Environment.NewLine + Environment.NewLine +
                       "If the application is still not responding please send an email to feedback@melneria.com");
                    return;
            }

            try
            {
                var outlook = new OutlookApplication();
                var newMail = (Outlook.MailItem)outlook.CreateItem(Outlook.OlItemType.olMailItem);
                newMail.BodyFormat = Outlook.OlBodyFormat.olFormatHTML;
                newMail.Subject = subject;
                newMail.To = addressee;
                newMail.HTMLBody = content;
                if (!string.IsNullOrEmpty(embeddedPictureFullPath))
                {
                    Outlook.Attachment oAttach = newMail.Attachments.Add(embeddedPictureFullPath, Outlook.OlAttachmentType.olEmbeddeditem, Type.Missing, Type.Missing);
                    // This content id matches the "cid:TimelinePicture.png" source in the HTML
                    // body constants.
                    string contentId = "TimelinePicture.png"; // Note: setting a content id is mandatory! Otherwise is not shown.
                                                              // Specific for Outlook: http://msdn.microsoft.com/en-us/library/office/aa210896(v=office.11).aspx
                    oAttach.PropertyAccessor.SetProperty("http://schemas.microsoft.com/mapi/proptag/0x3712001E", contentId);

                }
                if (!string.IsNullOrEmpty(attachedFileFullPath))
                {
                    newMail.Attachments.Add(attachedFileFullPath, Outlook.OlAttachmentType.olByValue, Type.Missing, Type.Missing);
                }
                newMail.Display();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                // Tells the user to write to the intended recipient, or to a fixed feedback
                // address when none was given.
                string recipient = string.IsNullOrEmpty(addressee) ? "feedback@melneria.com" : addressee;
                OtlMessageBox.ErrorMsg("There was an error trying to create an Outlook email. Please send your feedback by emailing " + recipient);
            }
        }

        /// <summary>
        /// Renders the named shapes to an image through the clipboard. The shapes are grouped,
        /// copied and ungrouped again, the clipboard image is saved as PNG at a temp-based path,
        /// and the clipboard's earlier contents are put back afterwards whether or not this
        /// succeeds.
        /// </summary>
        private static string SaveShapesInCurrentSlideAsPicture(List<string> shapesNames)
        {
            Slide slide = PptUtils.GetActiveSlideSafe();
            if (slide == null)
            {
                return null;
            }

            IDataObject originalClipboardData = Clipboard.GetDataObject();
            try
            {
                string[] stringArrayShape = shapesNames.ToArray();
                ShapeRange shapeRange = slide.Shapes.Range(stringArrayShape);
                Shape groupShape = shapeRange.Group();
                groupShape.Copy();
                groupShape.Ungroup();

                Image img = PptUtils.GetClipboardImage();
                string temp = Path.GetTempFileName();
                // The PNG path takes the unique temp file's name with a .png extension.
                temp = Path.ChangeExtension(temp, "png");
                img.Save(temp, ImageFormat.Png);
                return temp;
            }
            catch
            {
                throw;
            }
            finally
            {
                if (originalClipboardData != null)
                {
                    Clipboard.SetDataObject(originalClipboardData);
                }
            }
        }


        /// <summary>
        /// Writes the active slide alone into a new presentation at a fixed temp path,
        /// Timeline.pptx, and returns that path. The old file is deleted first, and File.Delete
        /// does not throw when it does not exist. Pasting with source formatting keeps the slide's
        /// look in the new file.
        /// </summary>
        private static string CopyCurrentSlideToNewFile()
        {
            Slide slide = PptUtils.GetActiveSlideSafe();
            if (slide == null)
            {
                return null;
            }

            string tempfullPath = Path.GetTempPath() + "Timeline.pptx";

            File.Delete(tempfullPath);

            slide.Copy();
            var pptx = Globals.ThisAddIn.Application.Presentations.Add(MsoTriState.msoTrue);
            Globals.ThisAddIn.Application.CommandBars.ExecuteMso("PasteSourceFormatting");
            pptx.SaveAs(tempfullPath, PpSaveAsFileType.ppSaveAsDefault, MsoTriState.msoFalse);
            pptx.Close();

            return tempfullPath;
        }

        /// <summary>
        /// Exports the active slide as a PNG. A temporary rectangle just inside the slide edges,
        /// with a grey 2 pt outline and no fill, is sent to the back so the exported image has a
        /// frame. The rectangle is removed in the finally block even if the export fails.
        /// </summary>
        private static string SaveCurrentSlideAsPicture()
        {
            Slide slide = PptUtils.GetActiveSlideSafe();
            if (slide == null)
            {
                Logger.Warn("SaveCurrentTimelineAsPicture called, no active slide!");
                return null;
            }

            PowerPoint.Shape tempShape = null;

            try
            {
                tempShape = slide.Shapes.AddShape(MsoAutoShapeType.msoShapeRectangle, 0, 0, Globals.ThisAddIn.Application.ActivePresentation.PageSetup.SlideWidth - 1, Globals.ThisAddIn.Application.ActivePresentation.PageSetup.SlideHeight - 1);
                tempShape.Line.Visible = MsoTriState.msoTrue;
                tempShape.Line.Weight = 2;
                tempShape.Line.ForeColor.RGB = Microsoft.VisualBasic.Information.RGB(191, 191, 191);
                tempShape.Line.BackColor.RGB = Microsoft.VisualBasic.Information.RGB(191, 191, 191);
                tempShape.Fill.Transparency = 1;
                tempShape.ZOrder(MsoZOrderCmd.msoSendToBack);


                string temp = Path.GetTempFileName();

                temp = Path.ChangeExtension(temp, "png");

                PptUtils.ExportAsImage(slide, temp, true);

                return temp;
            }
            catch
            {
                throw;
            }
            finally
            {
                if (tempShape != null)
                {
                    tempShape.Delete();
                }
            }
        }
        #endregion

        /// <summary>
        /// Returns how far the stored timeband position is from the first segment shape's actual
        /// top, as stored minus actual. If that shape is missing it logs and returns 0, so no
        /// correction is made. Callers must make sure at least one segment name exists.
        /// </summary>
        private static float CalcTimebandRenderingAndStoredVerticalPositionDelta(Slide slide, OtlDocument document)
        {
            OtlDocumentMap map = document.RenderingMap;
            string timebandShapeName = map.Timeband.SegmentShapesNames[0];
            Shape shape = PptUtils.GetShapeByNameSafe(slide, timebandShapeName);
            if (shape == null)
            {
                Logger.Error("No timeband shape found!");
                return 0;
            }

            float realTop = shape.Top;
            float storedTop = document.TimebandVerticalPosition.AbsolutePosition;
            return storedTop - realTop;
        }

        /// <summary>
        /// Deletes every tag named by a public static string field of TagsNames, constants
        /// included, found by reflection. Adding a field there therefore also adds it to this
        /// cleanup.
        /// </summary>
        private static void DeleteLegacyTimelineTags(Slide slide)
        {
            var tagsToDelete = typeof(TagsNames).GetFields(BindingFlags.Public | BindingFlags.Static).Where(i => i.FieldType == typeof(string)).Select(i => (string)i.GetValue(null)).ToList();

            foreach (string name in tagsToDelete)
            {
                slide.Tags.Delete(name);
            }
        }

        private static void DeleteLegacyTimelineShapes(Slide slide)
        {
            // Iterates backwards from Count to 1 because shape indexes are 1-based and deleting a
            // shape shifts the ones after it.
            for (int i = slide.Shapes.Count; i >= 1; i--)
            {
                if (slide.Shapes[i].Name == "milestoneshape" || slide.Shapes[i].Name == "intervalshape" || slide.Shapes[i].Name.StartsWith("pgshape"))
                {
                    slide.Shapes[i].Delete();
                }
            }
        }

        /// <summary>
        /// Rewrites an "r,g,b" tag in swapped order with ",false" appended; "10,20,30" becomes
        /// "30,20,10,false". Values with fewer than three parts are left alone, and parts after the
        /// third are dropped.
        /// </summary>
        private static void SwapRAndBForColorTag(Slide slide, string tagName)
        {
            string color = slide.Tags[tagName];
            string[] values = color.Split(',');
            if (values.Length < 3)
            {
                return;
            }

            string red = values[0];
            string green = values[1];
            string blue = values[2];
            string tempValue = string.Format("{0},{1},{2},false", blue, green, red);
            slide.Tags.Add(tagName, tempValue);
        }

        /// <summary>
        /// Reads the first three comma-separated integers as RGB and returns the default if there
        /// are fewer or any is not an integer; "30,20,10,false" gives RGB 30,20,10. Color.FromArgb
        /// throws for components outside 0–255, and during a tags upgrade that lands in its catch
        /// and fails the upgrade.
        /// </summary>
        private static Color ParseLegacyColorTag(string colorTag, Color defaultColor)
        {
            string[] values = colorTag.Split(',');
            int red, green, blue;
            if (values.Length < 3 || !int.TryParse(values[0], out red) || !int.TryParse(values[1], out green) || !int.TryParse(values[2], out blue))
            {
                return defaultColor;
            }

            return Color.FromArgb(red, green, blue);
        }

        /// <summary>
        /// True when any shape's first tag name starts with MILESTONE or INTERVAL, the same
        /// prefixes the tags upgrade reads.
        /// </summary>
        private static bool HasTagsBasedTimeline(Slide slide)
        {
            return slide.Shapes.Cast<Shape>().Any(i => i.Tags.Count > 0 &&
                (i.Tags.Name(1).StartsWith("MILESTONE", StringComparison.Ordinal) || i.Tags.Name(1).StartsWith("INTERVAL", StringComparison.Ordinal)));
        }

        /// <summary>
        /// Uses the body font of the theme of the presentation that owns the slide.
        /// </summary>
        private static string GetThemeFontName(Slide slide)
        {
            return PptThemeUtils.GetThemeFonts(PptUtils.GetParentPresentation(slide)).BodyFont;
        }

        /// <summary>
        /// Static session flag, initially true.
        /// </summary>
        public static bool FirstTimelineCreationInSession { get { return _firstTimelineCreationInSession; } set { _firstTimelineCreationInSession = value; } }
        #endregion Public static methods
        /// <summary>
        /// Single splash manager shared by the show, hide and close methods.
        /// </summary>
        private static SplashScreenManager _splashScreenManager = new SplashScreenManager();
        private static bool _firstTimelineCreationInSession = true;

        /// <summary>
        /// Passes the desktop handle and the host process's main window handle to the splash
        /// manager along with the message.
        /// </summary>
        public static void ShowSplashScreen(string message)
        {
            IntPtr currentProcessMainWindowHwnd = Process.GetCurrentProcess().MainWindowHandle;
            IntPtr desktopWindowHwnd = GetDesktopWindow();
            _splashScreenManager.Show(desktopWindowHwnd, currentProcessMainWindowHwnd, message);
        }

        public static void CloseSplashScreen()
        {
            _splashScreenManager.Close();
        }

        public static void HideSplashScreen()
        {
            _splashScreenManager.Hide();
        }
    }
}
