/*
 * Runs the add-in's PowerPoint side: it manages task panes and answers application events. Task
 * panes are created only when first needed. On Office 2007 one pane is kept in _taskPane; on later
 * hosts there is one pane per presentation, keyed by its first document window in _taskPanes, and
 * every lookup, create and delete repeats that version check. Selecting a milestone or task stores
 * it in _lastSelectedElement, can accept partial changes, and swaps the hosted content for a
 * control cached per window. RefreshTaskPanes later rebuilds that content from
 * PresentationDom.CurrentDocument, matching by InternalId and using _lastSelectedElement. Dock and
 * size changes are saved to user settings so new panes reopen the same way, and closing a
 * presentation removes its pane and cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DataObjects;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using Microsoft.Office.Tools;
using MelneRia.Controller;
using MelneRia.Dom;
using Brabetro.AddinInterop;
using Otl.Analytics.Client;
using Otl.ViewModels;
using LanlaRo;
using LanlaRo.Mapping;
using OtlLicenseManagement;
using log4net;
using PowerPoint = Microsoft.Office.Interop.PowerPoint;
using Office = Microsoft.Office.Core;


namespace MelneRia
{
    [System.Security.Permissions.PermissionSetAttribute( System.Security.Permissions.SecurityAction.Demand, Name="FullTrust")]
    [Microsoft.VisualStudio.Tools.Applications.Runtime.StartupObjectAttribute( 0 )]
    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public sealed partial class ThisAddIn : Microsoft.Office.Tools.AddInBase
    {
        /// <summary>
        /// The logger is named after the declaring type found through reflection, so log lines are
        /// tagged with ThisAddIn without a hard-coded type name.
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Uses the active presentation when none is passed. It reuses the pane found for that
        /// presentation, or builds one, and then makes it visible.
        /// </summary>
        public void ShowTaskPane(Presentation presentation = null)
        {   
            Logger.Info("Entered ShowTaskPane");                        
            presentation = presentation ?? PptUtils.GetActivePresentationSafe();

            // Because of the null-coalescing order, CreateTaskPane runs only when GetTaskPane
            // finds nothing: no pane keyed by the first window, or no shared pane on Office 2007.
            var taskPane = GetTaskPane(presentation) ?? CreateTaskPane(presentation);
            taskPane.Visible = true;
            
            Logger.Info("Exiting ShowTaskPane");                        
        }

        /// <summary>
        /// Does nothing when no pane exists. Otherwise it puts the placeholder content back and
        /// then hides the pane. ClearTaskPane looks up the pane of the active presentation, not the
        /// one passed in.
        /// </summary>
        public void HideTaskPane(Presentation presentation = null)
        {
            presentation = presentation ?? PptUtils.GetActivePresentationSafe();
            CustomTaskPane taskPane = GetTaskPane(presentation);
            if (taskPane != null)
            {
                ClearTaskPane();
                taskPane.Visible = false;
            }
        }

        /// <summary>
        /// Creates a unique task pane for the current presentation and the current document window
        /// </summary>
        private CustomTaskPane CreateTaskPane(Presentation presentation)
        {
            // Windows is a 1-based COM collection, so this is the first document window.
            // GetTaskPane and DeleteTaskPane use the same key, so a presentation open in several
            // windows still maps to one stored pane.
            var window = presentation.Windows[1];
            // The host control stays the pane's Control for its whole life; only ContentHost.Child
            // is replaced later, which is why other methods can cast Control to
            // CustomTaskPaneHost.
            var control = new TaskPanes.CustomTaskPaneHost();
            // Passing the window ties the new pane to that document window rather than to the
            // whole application.
            var taskPane = CustomTaskPanes.Add(control, "MelneRia", window);
            // The dock edge saved by HandleTaskPaneDockPositionChanged is restored before any size
            // is applied, because the switch below picks which saved size to use from this
            // position.
            var dockPosition = OtlUserSettings.GetTaskPanePosition();
            taskPane.DockPosition = dockPosition;

            // Side-docked panes get back only the saved width and top or bottom panes only the
            // saved height, the one size that matches their dock edge. Floating panes get both.
            // Any other enum value throws.
            switch (taskPane.DockPosition)
            {
                case MsoCTPDockPosition.msoCTPDockPositionLeft:
                case MsoCTPDockPosition.msoCTPDockPositionRight:
                    taskPane.Width = OtlUserSettings.GetTaskPaneWidth();
                    break;
                case MsoCTPDockPosition.msoCTPDockPositionTop:
                case MsoCTPDockPosition.msoCTPDockPositionBottom:
                    taskPane.Height = OtlUserSettings.GetTaskPaneHeight();
                    break;
                case MsoCTPDockPosition.msoCTPDockPositionFloating:
                    taskPane.Width = OtlUserSettings.GetTaskPaneWidth();
                    taskPane.Height = OtlUserSettings.GetTaskPaneHeight();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            // These three subscriptions are removed again in DeleteTaskPane, so the two lists must
            // stay in step when a handler is added or dropped.
            taskPane.VisibleChanged += HandleTaskPaneVisibleChanged;
            taskPane.Control.SizeChanged += HandleTaskPaneSizeChanged;
            taskPane.DockPositionChanged += HandleTaskPaneDockPositionChanged;
            taskPane.Visible = true;
            
            // A new pane starts with the no-selection placeholder until a milestone, task or
            // settings view is set.
            control.ContentHost.Child = new TaskPanes.CustomTaskPaneNoTimelineElementSelected();

            // This is the same Office 2007 split that GetTaskPane and DeleteTaskPane read, so a
            // pane stored in the wrong slot would never be found or removed.
            if (PptUtils.GetHostVersion() == HostVersion.Office2007)
            {
                _taskPane = taskPane;
            }
            else
            {
                _taskPanes.Add(window, taskPane);
            }

            return taskPane;
        }

        /// <summary>
        /// Ignores sender and looks up the active presentation's pane. The new dock edge is saved
        /// so the next CreateTaskPane restores it; with no pane, nothing is saved.
        /// </summary>
        private void HandleTaskPaneDockPositionChanged(object sender, System.EventArgs e)
        {
            var activePresentation = PptUtils.GetActivePresentationSafe();
            var taskPane = GetTaskPane(activePresentation);

            if (taskPane == null)
                return;

            var newPosition = taskPane.DockPosition;
            OtlUserSettings.SetTaskPanePosition(newPosition);
        }

        /// <summary>
        /// Saves both width and height on every size change, whatever the dock. CreateTaskPane
        /// later reads back only the sizes that match the dock position.
        /// </summary>
        private void HandleTaskPaneSizeChanged(object sender, System.EventArgs e)
        {
            var activePresentation = PptUtils.GetActivePresentationSafe();
            var taskPane = GetTaskPane(activePresentation);

            if (taskPane == null)
                return;

            OtlUserSettings.SetTaskPaneWidth(taskPane.Width);
            OtlUserSettings.SetTaskPaneHeight(taskPane.Height);
        }

        /// <summary>
        /// Returns null when there is no presentation, when it has no window, or when its first
        /// window has no stored pane. On Office 2007 it returns the single shared pane for any
        /// presentation.
        /// </summary>
        private CustomTaskPane GetTaskPane(Presentation presentation = null)
        {
            presentation = presentation ?? PptUtils.GetActivePresentationSafe();

            if (presentation == null)
                return null;

            if (PptUtils.GetHostVersion() == HostVersion.Office2007)
                return _taskPane;

            // The count check keeps Windows[1] from being read on a presentation that has no
            // document window.
            if (presentation.Windows.Count >= 1)
            {
                var window = presentation.Windows[1];
                // On a miss, TryGetValue leaves taskPane as null, so a missing window yields null
                // instead of throwing.
                _taskPanes.TryGetValue(window, out var taskPane);
                return taskPane;
            }

            return null;
        }

        /// <summary>
        /// False when there is no active presentation or no pane, so callers such as the ribbon can
        /// ask at any time.
        /// </summary>
        public bool IsTaskPaneVisible()
        {
            var activePresentation = PptUtils.GetActivePresentationSafe();

            if (activePresentation == null)
                return false;

            var taskPane = GetTaskPane(activePresentation);

            return taskPane != null && taskPane.Visible;
        }

        [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
        private void HandleTaskPaneVisibleChanged(object sender, EventArgs e)
        {
            // Invalidating this single control makes the ribbon query its callbacks again, so the
            // visibility button follows the pane whether it was closed from the pane itself or
            // from code.
            _ribbon.ribbon.InvalidateControl("btnSetTaskPaneVisibility");
        }

        /// <summary>
        /// Stores the element in _lastSelectedElement first, because SelectTimelineElement and
        /// RefreshTaskPanes later read its ElementType, Id and SectionType. The milestone is found
        /// by InternalId equal to element.Id. If none matches, null is logged and still passed on.
        /// </summary>
        public void ShowTaskPaneMilestones(TimelineElement element, bool withPartialAcceptChangesSequence = true)
        {
            _lastSelectedElement = element;
            Logger.Info("Entered ShowTaskPaneMilestones");

            var selectedMilestone = PresentationDom.CurrentDocument.Milestones.FirstOrDefault(i => i.InternalId == element.Id);
            Logger.InfoFormat("selected milestone is null:{0}", selectedMilestone == null);


            if (withPartialAcceptChangesSequence)
            {
                // Partial changes are accepted for the looked-up milestone before its data goes
                // into the pane, so the pane is filled after that step.
                AcceptChangesProcessor.AcceptPartialChanges(selectedMilestone);
            }
            SetTaskPaneMilestonesData(selectedMilestone, element.SectionType);
        }

        /// <summary>
        /// Same flow as ShowTaskPaneMilestones but for tasks. Here the partial-accept flag has no
        /// default and must be passed explicitly.
        /// </summary>
        public void ShowTaskPaneTasks(TimelineElement element, bool withPartialAcceptChangesSequence)
        {
            _lastSelectedElement = element;
            var selectedTask = PresentationDom.CurrentDocument.Tasks.FirstOrDefault(i => i.InternalId == element.Id);

            if (withPartialAcceptChangesSequence)
            {
                AcceptChangesProcessor.AcceptPartialChanges(selectedTask);
            }
            
            SetTaskPaneTasksData(selectedTask, element.SectionType);
        }

        private void SetTaskPaneTasksData(Task data, TimelineElementSection activeSection)
        {
            // The type arguments name the pane control, the UI wrapper and the data type, so one
            // generic path serves both tasks and milestones.
            SetTaskPaneData<TaskPanes.CustomTaskPaneTask, TaskUIWrapper, Task>(data, activeSection);
        }

        private void SetTaskPaneMilestonesData(Milestone data, TimelineElementSection activeSection)
        {
            SetTaskPaneData<TaskPanes.CustomTaskPaneMilestone, MilestoneUIWrapper, Milestone>(data, activeSection);
        }

        /// <summary>
        /// Returns the first cached control of type TP for this window, or creates and registers
        /// one. For example, a window that holds only a milestone pane and asks for a task pane
        /// gets a new task pane appended; later requests for either type reuse the cached one.
        /// </summary>
        private TP GetTaskPaneContent<TP>(DocumentWindow window) where TP: UserControl, new()
        {
            _taskPaneContents.TryGetValue(window, out var controls);

            TP content = default(TP);
            if (controls != null && controls.Count != 0)
            {
                // FirstOrDefault yields null when no control of type TP is cached, and the cast of
                // null succeeds, so the fallback below runs.
                content = (TP)controls.FirstOrDefault(c => c is TP);
            }

            content = content ?? RegisterNewTaskPaneContent<TP>(window);
            return content;
        }

        /// <summary>
        /// Always appends a new instance and never checks for an existing control of the same type.
        /// Callers must go through GetTaskPaneContent, or the list would hold duplicates.
        /// </summary>
        private TP RegisterNewTaskPaneContent<TP>(DocumentWindow window) where TP: UserControl, new()
        {
            TP content = new TP();

            if(_taskPaneContents.ContainsKey(window))
                _taskPaneContents[window].Add(content);
            else
                _taskPaneContents.Add(window, new List<UserControl>() {content});


            return content;
        }

        /// <summary>
        /// Only milestone and task panes carry ActiveSectionType. Any other control type is left
        /// unchanged.
        /// </summary>
        private static void SetActiveSelection<TP>(TP content, TimelineElementSection elementType) where TP: UserControl
        {
            var milestonePane = content as TaskPanes.CustomTaskPaneMilestone;
            if (milestonePane != null)
            {
                milestonePane.ActiveSectionType = elementType;
                return;
            }

            var taskPane = content as TaskPanes.CustomTaskPaneTask;
            if (taskPane != null)
            {
                taskPane.ActiveSectionType = elementType;
            }
        }

        /// <summary>
        /// The checks run in order of priority. A selected shape hands the refresh to the
        /// controller. Without a selected shape, a pane and content that has a data context are
        /// required, and then the data context type decides how the content is rebuilt.
        /// </summary>
        public void RefreshTaskPanes(bool withPartialAcceptChangesSequence = true)
        {
            Logger.Info("Entered RefreshTaskPanes");

            var activePresentation = PptUtils.GetActivePresentationSafe();
            if (activePresentation == null)
                return;

            var selectedShape = PptUtils.GetSelectedShape();
            if (selectedShape != null)
            {
                Logger.Info("Selected shape found, trying to sync task pane");
                // Clearing the flag makes HandleWindowSelectionChanged skip its next event and
                // then re-enable itself, so the controller's work is not repeated by that event.
                DisableShapeSelectionChangedHandler();
                OtlController.HandleShapeSelectionChanged(selectedShape.Name, withPartialAcceptChangesSequence);
                return;
            }

            var taskPane = GetTaskPane(activePresentation);

            if (taskPane == null)
                return;


            // The cast holds for panes made by CreateTaskPane, whose Control is always a
            // CustomTaskPaneHost.
            var content = (UserControl)((TaskPanes.CustomTaskPaneHost)taskPane.Control).ContentHost.Child;
            if (content == null)
                return;

            // Content without a data context is left as it is, with no placeholder swap.
            var dataContext = content.DataContext;
            if (dataContext == null)
                return;


            // With no timeline document loaded, element data cannot be rebuilt, so the placeholder
            // is shown instead.
            if (PresentationDom.CurrentDocument == null)
            {
                using (new WaitCursorManager())
                {
                    ((TaskPanes.CustomTaskPaneHost)taskPane.Control).ContentHost.Child = new TaskPanes.CustomTaskPaneNoTimelineElementSelected();
                }
                return;
            }

            // The last element's shape must still exist and be visible to be reselected. If it
            // cannot be, the pane is cleared rather than left showing data for a shape that is not
            // selected.
            var currentElementSelected = SelectTimelineElement();
            if (!currentElementSelected)
            {
                Globals.ThisAddIn.ClearTaskPane();
                return;
            }

            // The current milestone is looked up again by the wrapper's InternalId so the pane
            // shows the document's present state. SingleOrDefault throws if two milestones share
            // the id. SectionType may already have been reset to MilestoneMarker by
            // SelectTimelineElement.
            var selectedMilestone = dataContext as MilestoneUIWrapper;
            if (selectedMilestone != null)
            {
                var datacontextMilestone =
                    PresentationDom.CurrentDocument.Milestones.SingleOrDefault(
                        i => i.InternalId == selectedMilestone.Data.InternalId);
                if (datacontextMilestone != null)
                {
                    using (new WaitCursorManager())
                    {
                        SetTaskPaneMilestonesData(datacontextMilestone, _lastSelectedElement.SectionType);
                    }
                }
                else
                {
                    using (new WaitCursorManager())
                    {
                        ((TaskPanes.CustomTaskPaneHost)taskPane.Control).ContentHost.Child = new TaskPanes.CustomTaskPaneNoTimelineElementSelected();
                    }
                }
                return;
            }

            // Same pattern for tasks. When the task is no longer in the document, the placeholder
            // replaces the stale pane, and SectionType may have been reset to TaskSegment.
            var selectedTask = dataContext as TaskUIWrapper;
            if (selectedTask != null)
            {
                var datacontextTask =
                    PresentationDom.CurrentDocument.Tasks.SingleOrDefault(
                        i => i.InternalId == selectedTask.Data.InternalId);

                if (datacontextTask != null)
                {
                    using (new WaitCursorManager())
                    {
                        SetTaskPaneTasksData(datacontextTask, _lastSelectedElement.SectionType);
                    }
                }
                else
                {
                    using (new WaitCursorManager())
                    {
                        ((TaskPanes.CustomTaskPaneHost)taskPane.Control).ContentHost.Child = new TaskPanes.CustomTaskPaneNoTimelineElementSelected();
                    }
                }
                return;
            }

            // Settings content is always rebuilt from the document rather than from the old
            // wrapper, so values changed elsewhere show up after a refresh.
            var selectedTimelineGeneralSettings = dataContext as TimelineGeneralSettingsUIWrapper;
            if (selectedTimelineGeneralSettings != null)
            {
                using (new WaitCursorManager())
                {
                    TimelineGeneralSettingsUIWrapper wrapper = CreateTimelineGeneralSettingsUIWrapper();

                    SetTaskPaneGeneralData(wrapper);
                }
                return;
            }

            // Any other data context type falls back to the placeholder.
            using (new WaitCursorManager())
            {
                ((TaskPanes.CustomTaskPaneHost)taskPane.Control).ContentHost.Child = new TaskPanes.CustomTaskPaneNoTimelineElementSelected();
            }
        }

        /// <summary>
        /// Turns _lastSelectedElement into a rendered shape name through the document's
        /// RenderingMap, then selects that shape. It returns false for None, and when the shape
        /// cannot be found or its Visible is not msoTrue. Types not listed leave the name empty.
        /// </summary>
        private bool SelectTimelineElement()
        {
            var activeShapeName = string.Empty;
            var map = PresentationDom.CurrentDocument.RenderingMap;

            switch (_lastSelectedElement.ElementType)
            {
                case TimelineElementType.Milestone:
                    var milestoneMap = map.GetMilestoneMapById(_lastSelectedElement.Id);
                    activeShapeName = GetMilestoneSectionFromMap(milestoneMap);
                    break;
                case TimelineElementType.Task:
                    var taskMap = map.GetTaskMapById(_lastSelectedElement.Id);
                    activeShapeName = GetTaskSectionFromMap(taskMap);
                    break;
                case TimelineElementType.IndicatorToday:
                    activeShapeName = map.Timeband.TodayMarkerShapeName;
                    break;
                case TimelineElementType.IndicatorElapsed:
                    activeShapeName = map.Timeband.ElapsedTimeShapeName;
                    break;
                case TimelineElementType.IndicatorElapsedRectangle:
                    activeShapeName = map.Timeband.ElapsedRectangleShapeName;
                    break;
                case TimelineElementType.Timeband:
                    // First() throws on an empty sequence, so the timeband must have at least one
                    // segment shape name when this case is reached.
                    activeShapeName = map.Timeband.SegmentShapesNames.First();
                    break;
                case TimelineElementType.TimelineStartCap:
                    activeShapeName = map.Timeband.LeftEndCapsShapeName;
                    break;
                case TimelineElementType.TimelineEndCap:
                    activeShapeName = map.Timeband.RightEndCapsShapeName;
                    break;
                case TimelineElementType.None:
                    return false;
            }

            var activeShape = PptUtils.GetShapeByNameSafe(activeShapeName);
            // Visible is an MsoTriState, so the check compares against msoTrue rather than a bool.
            if (activeShape != null && activeShape.Visible == Microsoft.Office.Core.MsoTriState.msoTrue)
            {
                activeShape.Select();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns an empty name for a missing map. Otherwise it maps the section to its shape
        /// name. When the section is unmapped or its name is null or empty, it falls back to the
        /// segment and rewrites SectionType. For example, PercentageInside with an empty
        /// InsidePercentageShapeName returns SegmentShapeName and sets the section to TaskSegment.
        /// </summary>
        private string GetTaskSectionFromMap(TaskMap map)
        {
            if (map == null)
                return string.Empty;

            var activeShapeName = string.Empty;

            switch (_lastSelectedElement.SectionType)
            {
                case TimelineElementSection.TaskSegment:
                    activeShapeName = map.SegmentShapeName;
                    break;
                case TimelineElementSection.TaskDurationText:
                    activeShapeName = map.DurationTextShapeName;
                    break;
                case TimelineElementSection.TaskElbowConnectorSegment:
                    activeShapeName = map.HorizontalConnectorShapeName;
                    break;
                case TimelineElementSection.TaskLeftConnectorSegment:
                    activeShapeName = map.VerticalLeftConnectorShapeName;
                    break;
                case TimelineElementSection.TaskRightConnectorSegment:
                    activeShapeName = map.VerticalRightConnectorShapeName;
                    break;
                case TimelineElementSection.LeftDate:
                    activeShapeName = map.LeftDateShapeName;
                    break;
                case TimelineElementSection.RightDate:
                    activeShapeName = map.RightDateShapeName;
                    break;
                case TimelineElementSection.TaskTitle:
                    activeShapeName = map.TitleShapeName;
                    break;
                case TimelineElementSection.PercentageOutside:
                    activeShapeName = map.OutsidePercentageShapeName;
                    break;
                case TimelineElementSection.PercentageInside:
                    activeShapeName = map.InsidePercentageShapeName;
                    break;
            }

            if (string.IsNullOrEmpty(activeShapeName))
            {
                activeShapeName = map.SegmentShapeName;
                // Rewriting the section here keeps later refreshes, which pass
                // _lastSelectedElement.SectionType to the pane, in line with the shape that was
                // actually selected.
                _lastSelectedElement.SectionType = TimelineElementSection.TaskSegment;
            }
            return activeShapeName;
        }

        /// <summary>
        /// Same fallback rule as for tasks. A missing or empty section shape resolves to
        /// MarkerShapeName and resets SectionType to MilestoneMarker; a null map gives an empty
        /// name.
        /// </summary>
        private string GetMilestoneSectionFromMap(MilestoneMap map)
        {
            if (map == null)
                return string.Empty;

            var activeShapeName = string.Empty;

            switch (_lastSelectedElement.SectionType)
            {
                case TimelineElementSection.MilestoneMarker:
                    activeShapeName = map.MarkerShapeName;
                    break;
                case TimelineElementSection.MilestoneTitle:
                    activeShapeName = map.TitleShapeName;
                    break;
                case TimelineElementSection.MilestoneDate:
                    activeShapeName = map.DateShapeName;
                    break;
                case TimelineElementSection.MilestoneConnectorAndTriangle:
                    activeShapeName = map.ConnectorShapeName;
                    break;
            }
            if (string.IsNullOrEmpty(activeShapeName))
            {
                activeShapeName = map.MarkerShapeName;
                _lastSelectedElement.SectionType = TimelineElementSection.MilestoneMarker;
            }
            return activeShapeName;
        }

        /// <summary>
        /// Puts the placeholder into the active presentation's pane. A forced collection and a wait
        /// for pending finalizers follow only when there was content before. That wait blocks the
        /// calling thread until those finalizers have run.
        /// </summary>
        public void ClearTaskPane()
        {
            var taskPane = GetTaskPane();
            if (taskPane == null)
                return;

            var host = (TaskPanes.CustomTaskPaneHost)taskPane.Control;
            var originalContent = host.ContentHost.Child;


            var noTimelineElementSelected = new TaskPanes.CustomTaskPaneNoTimelineElementSelected();
            host.ContentHost.Child = noTimelineElementSelected;

            if (originalContent != null)
            {
                originalContent = null;

                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
        }

        /// <summary>
        /// Works on the active presentation, not on a presentation passed in. It drops the three
        /// handlers added in CreateTaskPane, removes the pane from CustomTaskPanes, and then clears
        /// the storage slot chosen by the Office 2007 split.
        /// </summary>
        private void DeleteTaskPane()
        {
            var activePresentation = PptUtils.GetActivePresentationSafe();

            if (activePresentation != null)
            {
                var taskPane = GetTaskPane(activePresentation);

                if (taskPane != null)
                {
                    taskPane.VisibleChanged -= HandleTaskPaneVisibleChanged;
                    taskPane.Control.SizeChanged -= HandleTaskPaneSizeChanged;
                    taskPane.DockPositionChanged -= HandleTaskPaneDockPositionChanged;
                    CustomTaskPanes.Remove(taskPane);
                    if (PptUtils.GetHostVersion() == HostVersion.Office2007)
                    {
                        _taskPane = null;
                    }
                    else
                    {
                        // The same first-window key used when the pane was stored, so the matching
                        // dictionary entry is removed.
                        var window = activePresentation.Windows[1];
                        _taskPanes.Remove(window);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the settings wrapper from the document style's timeline and scale settings, each
        /// passed through DeepClone, plus the document's UTC start date.
        /// PresentationDom.CurrentDocument must be non-null; RefreshTaskPanes checks this before it
        /// calls here.
        /// </summary>
        private static TimelineGeneralSettingsUIWrapper CreateTimelineGeneralSettingsUIWrapper()
        {
            var wrapper = new TimelineGeneralSettingsUIWrapper(
                PresentationDom.CurrentDocument.Style.TimelineSettings.DeepClone()
                , PresentationDom.CurrentDocument.Style.ScaleSettings.DeepClone()
                , PresentationDom.CurrentDocument.GetTimelineUtcStartDate());
            return wrapper;
        }

        /// <summary>
        /// On startup, sends first-run analytics when the settings flag is set and subscribes to
        /// PowerPoint events. It shows a splash screen only when the registry load behavior read as
        /// an int equals LoadOnDemand.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
        private void ThisAddIn_Startup(object sender, System.EventArgs e)
        {
            if (OtlUserSettings.GetIsFirstRun())
            {
                OtlController.SendFirstRunAnalyticsAsync();
            }

            SubscribeToPowerPointEvents();

            var loadBehavior = Utils.GetAddinLoadBehaviorNoThrow();

            if (loadBehavior == (int)OfficeAddinLoadBehavior.LoadOnDemand)
            {
                OtlController.ShowSplashScreen("Loading MelneRia...");
            }
        }

        /// <summary>
        /// The automation object exists only if RequestComAddInAutomationService was called, hence
        /// the null check before Dispose.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
        private void ThisAddIn_Shutdown(object sender, System.EventArgs e)
        {
            if (_presentationsManager != null)
                _presentationsManager.Dispose();

            Logger.Info("Add-in finished");
        }

        /// <summary>
        /// Each disabled period skips exactly one selection event and then re-enables the handler.
        /// On the first event of the session it also runs the first-run sequence and the trial
        /// notice. The finally block sets the flag even when these throw, so the pair is attempted
        /// once and the exception still propagates.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
        private void HandleWindowSelectionChanged(Selection selection)
        {
            if (_shapeSelectionChangedHandlerIsEnabled)
            {
                OtlController.HandleWindowSelectionChanged(selection);
            }
            else
            {
                // We assume that next time the event handler will be enabled
                _shapeSelectionChangedHandlerIsEnabled = true;
            }

            if (!_areWelcomeMessagesShown)
            {
                try
                {
                    _ribbon.CheckFirstRunAndExecuteFirstRunSequence();

                    TrialStatusNotification.ShowTrialStatusNotification();
                }
                finally
                {
                    // Internal parameter to avoid this sequence to trigger again
                    _areWelcomeMessagesShown = true;
                }
            }
        }

        /// <summary>
        /// Pairs with HandleWindowSelectionChanged: the next selection event is skipped and the
        /// handler re-enables itself, so an explicit Enable call is only needed when no event
        /// follows.
        /// </summary>
        public void DisableShapeSelectionChangedHandler()
        {
            _shapeSelectionChangedHandlerIsEnabled = false;
        }

        public void EnableShapeSelectionChangedHandler()
        {
            _shapeSelectionChangedHandlerIsEnabled = true;
        }

        /// <summary>
        /// Reads the installation id after setting it. If the id read back is Guid.Empty,
        /// SetInstallationId is called again and its returned id is used.
        /// </summary>
        private void SendAnalytics()
        {
            OtlUserSettings.SetInstallationId();
            var installationId = OtlUserSettings.GetInstallationId();
            if (installationId == Guid.Empty)
            {
                installationId = OtlUserSettings.SetInstallationId();
            }
            var installationIdStr = installationId.ToString();


            var analyticsManager = new AnalyticsManager();

            if (analyticsManager.ShouldSendAnalytics())
            {
                // The completion handler is attached before SendAnalyticsAsync starts, so the
                // completion event is not missed.
                analyticsManager.SendAnalyticsComplete += (sender, args) =>
                {
                    if (args.Exception != null)
                    {
                        //do not notify on analytics failure
                        Logger.Error("Could not send usage data", args.Exception);
                    }
                };

                analyticsManager.SendAnalyticsAsync();
            }

        }
        /// <summary>
        /// Removes the active presentation's pane, resets the current slide, and then drops the
        /// cache entry keyed by the closing presentation's FullName.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
        private void appt_PresentationClose(PowerPoint.Presentation ppt)
        {
            Logger.Debug("Entered appt_PresentationClose");

            DeleteTaskPane();

            PresentationDom.SetCurrentSlide(null);
            PresentationDom.Cache.RemovePresentationCache(ppt.FullName);
            
            Logger.Debug("Exiting appt_PresentationClose");
        }

        [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
        private void appt_PresentationSave(PowerPoint.Presentation ppt)
        {

            // Unsubscribes from PowerPoint events only when no slide is current (id 0) and at most
            // one presentation is open.
            if (PresentationDom.CurrentSlideId == 0 && Globals.ThisAddIn.Application.Presentations.Count <= 1)
            {
                UnsubscribeFromPowerPointEvents();
            }
        }

        /// <summary>
        /// Slide changes made while the wizard is showing are ignored. Otherwise stale cache
        /// entries are pruned before the controller handles the change, and the whole ribbon is
        /// invalidated so every control re-queries its state.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
        private void appt_SlideSelectionChanged(PowerPoint.SlideRange slideRange)
        {
            Logger.Debug("Entered appt_SlideSelectionChanged");

            // Skip this event if the wizard is visible
            if (_ribbon.InsideWizard)
                return;

            RemoveDeletedSlidesFromPresentationDomCache();

            OtlController.HandleSlideSelectionChanged();
            _ribbon.ribbon.Invalidate();

            UpdateViewTimelineCounters();

            Logger.Debug("Exiting appt_SlideSelectionChanged");
        }

        /// <summary>
        /// Removes cache entries whose keys are no longer slide IDs in the active presentation. For
        /// example, keys {256, 257, 260} against slides {256, 260} remove 257. Any exception is
        /// shown in an error message box instead of propagating.
        /// </summary>
        private void RemoveDeletedSlidesFromPresentationDomCache()
        {
            try
            {
                var activePresentation = PptUtils.GetActivePresentationSafe();
                if (activePresentation == null)
                    return;
                var fullName = Globals.ThisAddIn.Application.ActivePresentation.FullName;
                var presCache = PresentationDom.Cache.GetPresentationCache(fullName);

                if (presCache == null)
                    return;

                var slidesIds = new List<int>();
                foreach (Slide slide in Globals.ThisAddIn.Application.ActivePresentation.Slides)
                    slidesIds.Add(slide.SlideID);


                // Except runs lazily over this array snapshot of the keys, not over presCache
                // itself, so calling Remove inside the loop does not change the sequence being
                // enumerated.
                var cacheKeys = presCache.Keys.ToArray();
                var keysToDelete = cacheKeys.Except(slidesIds);

                foreach (var key in keysToDelete)
                    presCache.Remove(key);
            }
            catch (Exception exception)
            {
                OtlMessageBox.ErrorMsg(exception.Message);
            }

        }

        /// <summary>
        /// Adds one ViewTimeline count for each slide-selection change that lands on a slide with a
        /// timeline. No active slide means no count.
        /// </summary>
        private void UpdateViewTimelineCounters()
        {
            var activeSlide = PptUtils.GetActiveSlideSafe();
            if (activeSlide == null)
            {
                return;
            }
            var hasOtl = PresentationDom.SlideHasTimeline(activeSlide);
            if (hasOtl)
            {
                CountersManager.IncrementCounter(eCounters.ViewTimeline);
            }
        }

        /// <summary>
        /// Shows the pane only when the user setting is on. It never hides the pane;
        /// SetTaskPaneVisibility does both.
        /// </summary>
        public void ShowTaskPaneWithUserSettingCheck()
        {
            var activePresentation = PptUtils.GetActivePresentationSafe();


            var showTaskpane = OtlUserSettings.GetAutomaticallyShowTaskPaneWhenCreatingOrEditingATaskPane();
            if (showTaskpane)
                ShowTaskPane(activePresentation);

        }

        public void RibbonControlsCheck()
        {
            // Whether the active slide has a timeline becomes the intended state, which
            // EnableDisableTimeline still gates on the license.
            var activeSlide = PptUtils.GetActiveSlideSafe();
            var hasOtl = PresentationDom.SlideHasTimeline(activeSlide);
            EnableDisableTimeline(hasOtl);
        }

        /// <summary>
        /// Disables the power-on button only when the active slide exists and yields a timeline
        /// DOM. In every other case nothing changes.
        /// </summary>
        public void SetRibbonControlProperties()
        {
            var activeslide = PptUtils.GetActiveSlideSafe();

            if (activeslide == null)
                return;

            var doc = PresentationDom.GetTimelineDomFromSlide(activeslide);

            if (doc == null)
                return;
            _ribbon.DisablePowerOnButton();

        }

        /// <summary>
        /// _ribbon is assigned only here, so the handlers in this class that use _ribbon depend on
        /// this method having run.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
        protected override Office.IRibbonExtensibility CreateRibbonExtensibilityObject()
        {
            Logger.Info("Entered CreateRibbonExtensibilityObject");
            _ribbon = new Ribbon();
            Logger.Info("ribbon object created");
            return _ribbon;
        }

        /// <summary>
        /// Wires the startup and shutdown handlers; FinishInitialization calls this before
        /// OnStartup.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
        private void InternalStartup()
        {
            Startup += new System.EventHandler(ThisAddIn_Startup);
            Shutdown += new System.EventHandler(ThisAddIn_Shutdown);
        }

        /// <summary>
        /// The timeline is enabled only when the license is activated and the caller intends it.
        /// The ribbon is invalidated in either case. For example, intended true while not activated
        /// skips SetRibbonControlProperties but still refreshes the ribbon.
        /// </summary>
        public void EnableDisableTimeline(bool intendedEnabledState)
        {

            // FIRST, check if the license is activated..

            var enableTimeline = LicenseManager.IsActivated() && intendedEnabledState;

            if (enableTimeline)
            {
                SetRibbonControlProperties();
            }

            if (_ribbon.ribbon != null)
            {
                _ribbon.ribbon.Invalidate();
            }
        }

        [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
        protected override object RequestComAddInAutomationService()
        {
            // Created on first request and reused after that, so every caller gets the same
            // instance. ThisAddIn_Shutdown disposes it.
            if (_presentationsManager == null)
                _presentationsManager = new QueuedPresentationsManager();

            return _presentationsManager;
        }

        /// <summary>
        /// Shows the pane only when a timeline document is loaded and the auto-show setting is on.
        /// Otherwise it hides the pane, which also resets its content through HideTaskPane.
        /// </summary>
        public void SetTaskPaneVisibility()
        {
            var hasTimeline = PresentationDom.CurrentDocument != null;
            var showTaskPane = hasTimeline && OtlUserSettings.GetAutomaticallyShowTaskPaneWhenCreatingOrEditingATaskPane();

            if (showTaskPane)
            {
                ShowTaskPane();
            }
            else
            {
                HideTaskPane();
            }
        }
        #region VSTO generated code

        /// <summary>
        /// Required method for Designer support
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "11.0.0.0")]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void Initialize()
        {
            // Application and Globals.ThisAddIn are set before the data, control and component
            // steps, so anything reached from those steps through Globals.ThisAddIn already finds
            // this instance.
            base.Initialize();
            this.Application = base.GetHostItem<global::Microsoft.Office.Interop.PowerPoint.Application>(typeof(global::Microsoft.Office.Interop.PowerPoint.Application), "Application");
            Globals.ThisAddIn = this;
            global::System.Windows.Forms.Application.EnableVisualStyles();
            this.InitializeCachedData();
            this.InitializeControls();
            this.InitializeComponents();
            this.InitializeData();
        }

        /// <summary>
        /// Occurs when the VSTO runtime finishes initialization.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "11.0.0.0")]
        protected override void FinishInitialization()
        {
            // InternalStartup runs before OnStartup so ThisAddIn_Startup and ThisAddIn_Shutdown
            // are already attached when startup proceeds.
            this.InternalStartup();
            this.OnStartup();
        }

        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "11.0.0.0")]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void InitializeDataBindings()
        {
            // Data binding is bracketed by BeginInitialization and EndInitialization so the add-in
            // and its pane collection are in init mode while BindToData runs.
            this.BeginInitialization();
            this.BindToData();
            this.EndInitialization();
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "11.0.0.0")]
        private void InitializeCachedData()
        {
            // With no data host there is no cache to fill. With a host, cached data is filled only
            // when its cache is initialized.
            if ((this.DataHost == null))
            {
                return;
            }
            if (this.DataHost.IsCacheInitialized)
            {
                this.DataHost.FillCachedData(this);
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "11.0.0.0")]
        private void InitializeData()
        {
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "11.0.0.0")]
        private void BindToData()
        {
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        private void StartCaching(string MemberName)
        {
            // These helpers pass the member name straight to DataHost with this instance, so they
            // need a non-null DataHost.
            this.DataHost.StartCaching(this, MemberName);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        private void StopCaching(string MemberName)
        {
            this.DataHost.StopCaching(this, MemberName);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        private bool IsCached(string MemberName)
        {
            return this.DataHost.IsCached(this, MemberName);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "11.0.0.0")]
        private void BeginInitialization()
        {
            // The add-in enters init mode before its pane collection does; EndInitialization ends
            // them in the opposite order.
            this.BeginInit();
            this.CustomTaskPanes.BeginInit();
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "11.0.0.0")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void EndInitialization()
        {
            this.CustomTaskPanes.EndInit();
            this.EndInit();
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "11.0.0.0")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void InitializeControls()
        {
            // The pane collection is created here during initialization, before any CreateTaskPane
            // call can add to CustomTaskPanes.
            this.CustomTaskPanes = Globals.Factory.CreateCustomTaskPaneCollection(null, null, "CustomTaskPanes", "CustomTaskPanes", this);
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "11.0.0.0")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void InitializeComponents()
        {
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        private bool NeedsFill(string MemberName)
        {
            return this.DataHost.NeedsFill(this, MemberName);
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "11.0.0.0")]
        protected override void OnShutdown()
        {
            ((System.IDisposable)(this.CustomTaskPanes)).Dispose();
            // CustomTaskPanes is disposed before the base shutdown runs, so the panes are released
            // while the add-in is still shutting down.
            base.OnShutdown();
        }
        #endregion

    }
}
