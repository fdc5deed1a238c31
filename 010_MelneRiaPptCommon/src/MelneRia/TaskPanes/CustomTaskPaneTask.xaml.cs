/*
 * Hosts the WPF task pane that edits one timeline task in the current PowerPoint document and
 * pushes each change into the model and the slide. The DataContext is a TaskUIWrapper, and
 * HandleDataContextChanged subscribes to its PropertyChanged event. HandleDataPropertyChanged
 * looks up the changed property name in the static DataPropertyChangedHandlerMap and runs the
 * matching static handler. Most handlers first write the new value into the task held by
 * PresentationDom.CurrentDocument, then save the document and have RendererV2 or OtlController
 * redraw only the affected shapes. Handlers that re-render a whole task note the user's selected
 * shape first and select it again by name afterwards. Each handled change closes its own
 * PowerPoint undo entry and increments a usage counter in the background.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Microsoft.Office.Tools;
using System.Data;
using PowerPoint = Microsoft.Office.Interop.PowerPoint;
using log4net;
using DataObjects;
using MelneRia.Controller;
using MelneRia;
using Otl.Views.UserControls;
using LanlaRo;
using Otl.ViewModels;
using Otl.Views.Common;
using Otl.Views.CustomControls;
using MelneRia.Dom;
using Microsoft.Office.Core;

namespace MelneRia.TaskPanes
{
    /// <summary>
    /// Interaction logic for CustomTaskPaneTask.xaml
    /// </summary>
    [System.Reflection.Obfuscation(ApplyToMembers = true, Feature = "renaming", Exclude = true)]    
    public partial class CustomTaskPaneTask : UserControl
    {
        #region Props
        /// <summary>
        /// One logger per class, named after the declaring type, which GetCurrentMethod resolves
        /// while the static field initializer runs.
        /// </summary>
        public static log4net.ILog Logger = log4net.LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Write-only property that lets a caller open the expander section matching a timeline
        /// element. It first collapses every section, so at most one section stays open after a
        /// valid assignment.
        /// </summary>
        public LanlaRo.Mapping.TimelineElementSection ActiveSectionType
        {
            set
            {
                // Collapsing runs before the switch, so a value that reaches the default branch
                // leaves every section collapsed when the exception is thrown.
                CollapseAllSections();

                // Several enum values share one expander; for example TASK_DATE and TASK_END_DATE
                // both open SectionTaskDate.
                switch (value)
                {
                    case LanlaRo.Mapping.TimelineElementSection.TASK_TITLE:
                        SectionTaskTitle.IsExpanded = true;
                        break;
                    case LanlaRo.Mapping.TimelineElementSection.TASK_DATE:
                    case LanlaRo.Mapping.TimelineElementSection.TASK_END_DATE:
                        SectionTaskDate.IsExpanded = true;
                        break;
                    case LanlaRo.Mapping.TimelineElementSection.TASK_SHAPE:
                        SectionTaskShape.IsExpanded = true;
                        break;
                    case LanlaRo.Mapping.TimelineElementSection.TASK_CONNECTORS:
                    // The generic connector value and the vertical and horizontal ones all open
                    // the single connectors section.
                    case LanlaRo.Mapping.TimelineElementSection.TASK_VERTICAL_CONNECTOR:
                    case LanlaRo.Mapping.TimelineElementSection.TASK_HORIZONTAL_CONNECTOR:
                        SectionTaskConnectors.IsExpanded = true;
                        break;
                    case LanlaRo.Mapping.TimelineElementSection.TASK_DURATION:
                        SectionTaskDuration.IsExpanded = true;
                        break;
                    case LanlaRo.Mapping.TimelineElementSection.TASK_SHAPE_PERCENTAGE_COMPLETE:
                        SectionTaskPercentageCompleted.IsExpanded = true;
                        break;
                    case LanlaRo.Mapping.TimelineElementSection.TASK_SHAPE_DURATION:
                        SectionTaskPercentageCompleted.IsExpanded = true;
                        break;
                    // Any enum value not listed above, including any value added to
                    // TimelineElementSection later, throws instead of being ignored.
                    default:
                        throw new ArgumentOutOfRangeException("value");
                }
            }
        }
        #endregion Props

        //Mapping between TaskUIWrapper Properties and event handlers that should handle them.
        //This map is checked in HandleDataPropertyChanged handler.
        #region DataPropertyChangedMap

        private static readonly Dictionary<string, Action<TaskUIWrapper>> DataPropertyChangedHandlerMap = new Dictionary<string, Action<TaskUIWrapper>>()
        {
            //title
            { Nameof<TaskUIWrapper>.Property( i => i.TitleForegroundColor ) , data => ChangeTitleForegroundColor(data.Data.InternalId, data.TitleForegroundColor) },
            { Nameof<TaskUIWrapper>.Property( i => i.TitleFontName ) , data => ApplyPartialUpdate(data.Data.InternalId, i => i.CustomSettings.TitleFontSettings.FontName = data.TitleFontName, ()=>RendererV2.ApplyTaskTitleFontChange(data.Data.InternalId, (m, f) => f.Name = m.CustomSettings.TitleFontSettings.FontName)) },
            { Nameof<TaskUIWrapper>.Property( i => i.TitleFontSize ) , data => UpdateTaskTitleFontSize(data.Data.InternalId, data.TitleFontSize) },
            { Nameof<TaskUIWrapper>.Property( i => i.TitleFontIsBold ) , data => ApplyPartialUpdate(data.Data.InternalId, i=>i.CustomSettings.TitleFontSettings.IsBold = data.TitleFontIsBold, ()=>RendererV2.ApplyTaskTitleFontChange(data.Data.InternalId, (m, f)=>f.Bold = m.CustomSettings.TitleFontSettings.IsBold.ToMsoTriState())) },
            { Nameof<TaskUIWrapper>.Property( i => i.TitleFontIsItalic ) , data => ApplyPartialUpdate(data.Data.InternalId, i=>i.CustomSettings.TitleFontSettings.IsItalic = data.TitleFontIsItalic, ()=>RendererV2.ApplyTaskTitleFontChange(data.Data.InternalId, (m, f)=>f.Italic = m.CustomSettings.TitleFontSettings.IsItalic.ToMsoTriState())) },
            { Nameof<TaskUIWrapper>.Property( i => i.TitleFontIsUnderlined ) , data => ApplyPartialUpdate(data.Data.InternalId, i=> i.CustomSettings.TitleFontSettings.IsUnderlined = data.TitleFontIsUnderlined, ()=>RendererV2.ApplyTaskTitleFontChange(data.Data.InternalId, (m, f)=>f.UnderlineStyle = PptUtils.ToUnderlineStyle(m.CustomSettings.TitleFontSettings.IsUnderlined))) },

            //duration
            { Nameof<TaskUIWrapper>.Property( i => i.DurationFontName ) , data => ApplyPartialUpdate(data.Data.InternalId, i => i.CustomSettings.DurationFontSettings.FontName = data.DurationFontName, ()=>RendererV2.ApplyTaskDurationFontChange(data.Data.InternalId, (m, f) => f.Name = m.CustomSettings.DurationFontSettings.FontName)) },
            { Nameof<TaskUIWrapper>.Property(i=>i.DurationFontSize), d=>UpdateTaskDurationFontSize(d.Data.InternalId, d.DurationFontSize) },
            { Nameof<TaskUIWrapper>.Property( i => i.DurationFontIsBold) , data => ApplyPartialUpdate(data.Data.InternalId, i=>i.CustomSettings.DurationFontSettings.IsBold = data.DurationFontIsBold, ()=>RendererV2.ApplyTaskDurationFontChange(data.Data.InternalId, (m, f)=>f.Bold = m.CustomSettings.DurationFontSettings.IsBold.ToMsoTriState())) },
            { Nameof<TaskUIWrapper>.Property(i=>i.DurationFontIsItalic) , data => ApplyPartialUpdate(data.Data.InternalId, i=>i.CustomSettings.DurationFontSettings.IsItalic = data.DurationFontIsItalic, () => RendererV2.ApplyTaskDurationFontChange(data.Data.InternalId, (m, f)=>f.Italic = m.CustomSettings.DurationFontSettings.IsItalic.ToMsoTriState())) },
            { Nameof<TaskUIWrapper>.Property(i=>i.DurationFontIsUnderlined) , data => ApplyPartialUpdate(data.Data.InternalId, i=> i.CustomSettings.DurationFontSettings.IsUnderlined = data.DurationFontIsUnderlined, ()=>RendererV2.ApplyTaskDurationFontChange(data.Data.InternalId, (m, f)=>f.UnderlineStyle = PptUtils.ToUnderlineStyle(m.CustomSettings.DurationFontSettings.IsUnderlined))) },
            { Nameof<TaskUIWrapper>.Property( i => i.DurationFormat), data=> ChangeDurationFormat(data.Data) },
            { Nameof<TaskUIWrapper>.Property(i=>i.DurationForegroundColor), d=>ChangeDurationForegroundColor(d.Data.InternalId, d.DurationForegroundColor) },

            //date
            { Nameof<TaskUIWrapper>.Property(i=>i.DateFontName), d=>UpdateTaskDateFontName(d.Data, d.DateFontName) },
            { Nameof<TaskUIWrapper>.Property(i=>i.DateFontSize), d=>UpdateTaskDateFontSize(d.Data.InternalId, d.DateFontSize) },
            { Nameof<TaskUIWrapper>.Property( i => i.DateFontIsBold) , data =>ApplyPartialUpdate(data.Data.InternalId, i=>i.CustomSettings.StartDateFontSettings.IsBold = i.CustomSettings.EndDateFontSettings.IsBold = data.DateFontIsBold, ()=>RendererV2.ApplyTaskDateFontChange(data.Data.InternalId, (m, f)=>f.Bold = m.CustomSettings.StartDateFontSettings.IsBold.ToMsoTriState())) },
            { Nameof<TaskUIWrapper>.Property(i=>i.DateFontIsItalic) , data => ApplyPartialUpdate(data.Data.InternalId, i=>i.CustomSettings.StartDateFontSettings.IsItalic = i.CustomSettings.EndDateFontSettings.IsItalic = data.DateFontIsItalic, ()=>RendererV2.ApplyTaskDateFontChange(data.Data.InternalId, (m, f)=>f.Italic = m.CustomSettings.StartDateFontSettings.IsItalic.ToMsoTriState())) },
            { Nameof<TaskUIWrapper>.Property(i=>i.DateFontIsUnderlined) , data => ApplyPartialUpdate(data.Data.InternalId, i=>i.CustomSettings.StartDateFontSettings.IsUnderlined = i.CustomSettings.EndDateFontSettings.IsUnderlined = data.DateFontIsUnderlined, ()=>RendererV2.ApplyTaskDateFontChange(data.Data.InternalId, (m, f)=>f.UnderlineStyle = PptUtils.ToUnderlineStyle(m.CustomSettings.StartDateFontSettings.IsUnderlined))) },
            { Nameof<TaskUIWrapper>.Property(i=>i.DateFormat), data => ApplyPartialUpdate(data.Data.InternalId, i=>i.DateFormat = data.DateFormat.Data, ()=>RendererV2.ApplyTaskDateFormatChange(PresentationDom.CurrentDocument, data.Data)) },
            { Nameof<TaskUIWrapper>.Property(i=>i.DateForegroundColor), d=>ChangeDateForegroundColor(d.Data.InternalId, d.DateForegroundColor, d.IsDateJoined()) },

            //shape
            { Nameof<TaskUIWrapper>.Property(i=>i.ShapeColor), d=>ApplyPartialUpdate(d.Data.InternalId, i => i.Color = d.Color, ()=>RendererV2.ApplyTaskShapeColorChange(d.Data.InternalId)) },
            { Nameof<TaskUIWrapper>.Property(i=>i.TaskShape), d=>ChangeTaskShape(d.Data.InternalId, d.TaskShape)},
            { Nameof<TaskUIWrapper>.Property(i=>i.TaskShapeThickness), d=>ChangeTaskShapeThickness(d.Data.InternalId, d.TaskShapeThickness) },
            { Nameof<TaskUIWrapper>.Property(i=>i.TaskSpacing), d=>ChangeTaskSpacing(d.Data.InternalId, d.TaskSpacing) },

            //connectors
            { Nameof<TaskUIWrapper>.Property(i=>i.VerticalConnectorColor), d=>ChangeVerticalConnectorColor(d.Data.InternalId, d.VerticalConnectorColor) },
            { Nameof<TaskUIWrapper>.Property(i=>i.HideVerticalConnector), d=>ChangeVerticalConnectorDisplay(d.Data) },
            { Nameof<TaskUIWrapper>.Property(i=>i.VerticalConnectorThickness), d=>ChangeVerticalConnectorDisplay(d.Data) },

            { Nameof<TaskUIWrapper>.Property(i=>i.HorizontalConnectorColor), d=>ChangeHorizontalConnectorColor(d.Data.InternalId, d.HorizontalConnectorColor) },
            { Nameof<TaskUIWrapper>.Property(i=>i.HideHorizontalConnector), d=>ChangeHorizontalConnectorDisplay(d.Data) },
            { Nameof<TaskUIWrapper>.Property(i=>i.HorizontalConnectorThickness), d=>ChangeHorizontalConnectorDisplay(d.Data) },

            //shape border
            { Nameof<TaskUIWrapper>.Property(i => i.ShapeBorderColor), d => ChangeShapeBorderColor(d.Data) },
            { Nameof<TaskUIWrapper>.Property(i => i.ShapeBorderThickness), d => ChangeShapeBorderThickness(d.Data) },

            //percentage completed
            { Nameof<TaskUIWrapper>.Property(i => i.PercentageCompletedForegroundColor), d => ChangePercentageCompletedForegroundColor(d.Data) },
            { Nameof<TaskUIWrapper>.Property(i => i.PercentageCompletedBackColor), d => ChangePercentageCompletedBackColor(d.Data) },
            { Nameof<TaskUIWrapper>.Property(i => i.PercentageCompletedFontName), d => ApplyTaskPercentageCompletedFontChange(d.Data) },
            { Nameof<TaskUIWrapper>.Property(i => i.PercentageCompletedFontSize), d => UpdateTaskPercentageCompletedFontSize(d.Data.InternalId, d.PercentageCompletedFontSize) },
            { Nameof<TaskUIWrapper>.Property(i => i.PercentageCompletedFontIsBold), d => ApplyTaskPercentageCompletedFontChange(d.Data) },
            { Nameof<TaskUIWrapper>.Property(i => i.PercentageCompletedFontIsItalic), d => ApplyTaskPercentageCompletedFontChange(d.Data) },
            { Nameof<TaskUIWrapper>.Property(i => i.PercentageCompletedFontIsUnderlined), d => ApplyTaskPercentageCompletedFontChange(d.Data) },
        };

        #endregion DataPropertyChangedMap

        #region ctor
        /// <summary>
        /// Builds the control from its XAML. A failure while loading the XAML is logged and then
        /// rethrown to the caller.
        /// </summary>
        public CustomTaskPaneTask()
        {
            Logger.Info("Entered CustomTaskPaneTask");
            try
            {
                // InitializeComponent creates the named section expanders and controls that the
                // other methods of this class use.
                this.InitializeComponent();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                // A bare throw rethrows the same exception with its original stack trace, after it
                // has been logged.
                throw;
            }
            Logger.Info("CustomTaskPaneTask finished");
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Sets every expander section to collapsed. Both ActiveSectionType and any new section
        /// added to the XAML depend on this list being complete.
        /// </summary>
        private void CollapseAllSections()
        {
            SectionTaskTitle.IsExpanded = false;
            SectionTaskDate.IsExpanded = false;
            SectionTaskShape.IsExpanded = false;
            SectionTaskConnectors.IsExpanded = false;
            SectionTaskDuration.IsExpanded = false;
            SectionTaskPercentageCompleted.IsExpanded = false;
        }

        /// <summary>
        /// Runs whenever the pane's DataContext is replaced. A TaskUIWrapper enables the pane, sets
        /// up its controls and subscribes to the wrapper's property changes; null disables the
        /// whole pane.
        /// </summary>
        private void HandleDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The direct cast throws InvalidCastException if the DataContext is set to anything
            // other than a TaskUIWrapper or null.
            var task = (TaskUIWrapper)this.DataContext;
            if (task != null)
            {
                IsEnabled = true;
                ShowControlsOnDataContextChanged(task);

                // Subscribing here is what sends every later property edit on this wrapper to
                // HandleDataPropertyChanged.
                var taskWrapper = this.DataContext as TaskUIWrapper;
                taskWrapper.PropertyChanged += HandleDataPropertyChanged;
            }
            else
            {
                IsEnabled = false;
            }

            // Makes WPF re-query CanExecute on its commands, so command-bound controls reflect the
            // new task or the lack of one without waiting for the next input event.
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Sets up the connector controls and the shape list each time a new task is shown, because
        /// the document style and the edition can differ between calls.
        /// </summary>
        private void ShowControlsOnDataContextChanged(TaskUIWrapper initialDataWrapper)
        {
            HorizontalConnectorCtl.IsVerticalConnector = false;
            // The horizontal connector control is editable only when the document's default
            // interval text position is Center; for any other position it is shown disabled.
            HorizontalConnectorCtl.IsControlEnabled = PresentationDom.CurrentDocument.Style.DefaultTaskSettings.IntervalTextPosition == DataObjects.Model.IntervalTextPosition.Center;

            VerticalConnectorCtl.IsVerticalConnector = true;

            // the free edition is offered only the free task shapes, as in the ribbon's task shape gallery
            var isPlusEdition = OtlLicenseManagement.LicenseManager.IsPlusEdition();
            // The filter keeps every shape for the Plus edition. Otherwise it drops items flagged
            // IsPlusEditionOnly, so the combo box lists only the shapes the current edition may
            // use.
            fldTaskShape.ItemsSource = ImageListResources.TaskShapeItemsSource.Where(i => isPlusEdition || !i.IsPlusEditionOnly).ToList();
        }

        /// <summary>
        /// Central dispatcher for edits made in the pane. It filters out changes the wrapper made
        /// itself, clears the matching smart colour flag, then runs the mapped handler and records
        /// the edit.
        /// </summary>
        private void HandleDataPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            TaskUIWrapper data;

            data = (TaskUIWrapper)this.DataContext;
            // Changes that the wrapper or either of its connector wrappers raised while applying
            // their own internal rules are ignored, so derived values are not written back to the
            // slide as if the user had edited them.
            if (data.PropertyChangedByInternalRules || data.VerticalConnector.PropertyChangedByInternalRules || data.HorizontalConnector.PropertyChangedByInternalRules)
                return;

            // An invalid wrapper state is never pushed to the document or the slide. The edit is
            // dropped silently, without saving or starting an undo entry.
            if (!data.IsValid())
                return;

            // A colour picked by hand switches off the matching automatic "smart" foreground
            // colour. This runs even for property names that have no entry in the handler map,
            // such as StartDateForegroundColor.
            switch (e.PropertyName)
            {
                case "TitleForegroundColor":
                    data.Data.CustomSettings.SmartTitleForegroundIsActive = false;
                    break;
                case "DurationForegroundColor":
                    data.Data.CustomSettings.SmartDurationForegroundIsActive = false;
                    break;
                case "StartDateForegroundColor":
                case "EndDateForegroundColor":
                    data.Data.CustomSettings.SmartDateForegroundIsActive = false;
                    break;
            }

            // Property names that are not in the map return null and cause no rendering, no undo
            // entry and no counter update.
            var handler = GetDataPropertyChangedHandler(e.PropertyName);
            if (handler != null)
            {
                handler(data);
                // Closes the PowerPoint undo entry after the handler has finished, so each pane
                // edit can be undone as a single step.
                PptUtils.StartNewUndoEntry();

                // The usage counter is keyed by the property name and increments off the UI
                // thread, so counting does not hold up the pane.
                AsyncUtility.RunActionAsync(() => DataObjects.CountersManager.IncrementCounter(e.PropertyName, eCountersGroups.PropertiesWindow));
            }
        }

        /// <summary>
        /// Looks up the handler for a property name in DataPropertyChangedHandlerMap. The map's
        /// keys come from the Nameof lambdas, so they match the names the wrapper raises. Because
        /// the map is built with a collection initializer, a repeated key would throw while the
        /// class is first initialized.
        /// </summary>
        private static Action<TaskUIWrapper> GetDataPropertyChangedHandler(string propertyName)
        {
            Action<TaskUIWrapper> handler;
            // TryGetValue leaves handler null when the name is not mapped, and the caller relies
            // on that to skip the edit.
            DataPropertyChangedHandlerMap.TryGetValue(propertyName, out handler);
            return handler;
        }

        #region Partial updates (Color, Fonts and other properties)
        /// <summary>
        /// Shared path for most font and colour map entries. It finds the task by id, applies the
        /// field change to the model, saves, then runs the render step. The render lambdas in the
        /// map read values back from the model, for example
        /// m.CustomSettings.TitleFontSettings.IsBold, so the model has to be updated before
        /// rendering.
        /// </summary>
        private static void ApplyPartialUpdate(Guid taskId, Action<LanlaRo.Task> setFieldAction, Action renderAction)
        {
            LanlaRo.Task task = PresentationDom.CurrentDocument.GetTaskById(taskId);
            // For date font styles, the map's setter writes both StartDateFontSettings and
            // EndDateFontSettings, while the render lambda reads only the start settings; the two
            // are kept equal this way.
            setFieldAction(task);
            // Saving comes before rendering, so the stored document already holds the new value
            // even if rendering the shapes fails.
            PresentationDom.SaveCurrentDocument();
            renderAction();
        }

        #endregion Partial updates (Color, Fonts and other properties)


        /// <summary>
        /// Update the task title font size, automatically increases the title with according to the new font size, so it keeps the title within one line.
        /// </summary>
        private static void UpdateTaskTitleFontSize(Guid internalId, int newTitleFontSize)
        {
            // Both the model task and its rendering map are looked up by the same InternalId. The
            // map supplies the shape names used to restore the selection after re-rendering.
            LanlaRo.Task task = PresentationDom.CurrentDocument.GetTaskById(internalId);
            LanlaRo.Mapping.TaskMap taskMap = PresentationDom.CurrentDocument.RenderingMap.GetTaskMapById(internalId);

            //When the TitleWidth and TitleFontSize are set as well, The TitleWidth is correlated with the TitleFontSize.
            if (task.CustomSettings.TitleWidth.HasValue)
            {
                // Scales the stored width by the ratio of new to old font size. This reads the old
                // size before the assignment below overwrites it, and it relies on the stored size
                // being non-zero. Example: width 100 at size 10 changed to size 12 gives 100 × 12
                // / 10 = 120.
                task.CustomSettings.TitleWidth = (newTitleFontSize * task.CustomSettings.TitleWidth) / task.CustomSettings.TitleFontSettings.FontSize;

                //We need to increment the title width by 1, as we are dividing the new title width by the new title size, so the new title width might turn out to be somewhat smaller.
                if (task.CustomSettings.TitleFontSettings.FontSize < newTitleFontSize)
                {
                    // Only growing font sizes get the extra unit, so in the example above the
                    // width becomes 121. Shrinking from 10 to 8 gives 80 and stays at 80.
                    task.CustomSettings.TitleWidth = task.CustomSettings.TitleWidth + 1;
                }
            }

            // The new size is stored only after the width has been computed from the old size.
            task.CustomSettings.TitleFontSettings.FontSize = newTitleFontSize;

            // Font size changes the size of the text shapes, so the whole task is laid out again
            // instead of only being restyled.
            TranslateSingleTaskElements(taskMap, task);
        }

        /// <summary>
        /// Stores the duration font size and re-lays out the task's elements, keeping the selected
        /// element selected.
        /// </summary>
        private static void UpdateTaskDurationFontSize(Guid internalId, int durationFontSize)
        {
            LanlaRo.Task task = PresentationDom.CurrentDocument.GetTaskById(internalId);
            LanlaRo.Mapping.TaskMap taskMap = PresentationDom.CurrentDocument.RenderingMap.GetTaskMapById(internalId);
            task.CustomSettings.DurationFontSettings.FontSize = durationFontSize;

            TranslateSingleTaskElements(taskMap, task);
        }

        /// <summary>
        /// A single date size applies to both start and end date settings, so the two dates always
        /// share one size after this edit.
        /// </summary>
        private static void UpdateTaskDateFontSize(Guid internalId, int dateFontSize)
        {
            LanlaRo.Task task = PresentationDom.CurrentDocument.GetTaskById(internalId);
            LanlaRo.Mapping.TaskMap taskMap = PresentationDom.CurrentDocument.RenderingMap.GetTaskMapById(internalId);
            // Both settings are written before the re-layout so that the left and right date
            // shapes are measured with the same size.
            task.CustomSettings.StartDateFontSettings.FontSize = dateFontSize;
            task.CustomSettings.EndDateFontSettings.FontSize = dateFontSize;

            TranslateSingleTaskElements(taskMap, task);
        }

        /// <summary>
        /// Unlike the other font handlers, this one receives the wrapper's task object and writes
        /// to it directly. It renders first and saves last, the reverse of ApplyPartialUpdate.
        /// </summary>
        private static void UpdateTaskDateFontName(LanlaRo.Task task, string dateFontName)
        {
            task.CustomSettings.StartDateFontSettings.FontName = dateFontName;
            task.CustomSettings.EndDateFontSettings.FontName = dateFontName;

            // The renderer receives the document, the task and the active presentation. It is
            // expected to tolerate the presentation being unavailable, as the "Safe" suffix
            // suggests.
            RendererV2.ApplyTaskDateFontChange(PresentationDom.CurrentDocument, task, PptUtils.GetActivePresentationSafe());
            MelneRia.Dom.PresentationDom.SaveCurrentDocument();
        }

        /// <summary>
        /// Changes the task's shape. If the task's segment shape is on the slide, only that task is
        /// replaced; otherwise the whole slide is redrawn.
        /// </summary>
        private static void ChangeTaskShape(Guid internalId, LanlaRo.TaskShape newTaskShape)
        {
            LanlaRo.Task task = PresentationDom.CurrentDocument.GetTaskById(internalId);
            LanlaRo.Mapping.TaskMap taskMap = PresentationDom.CurrentDocument.RenderingMap.GetTaskMapById(internalId);

            // The selection is checked before any redraw, because afterwards the selected shape
            // may no longer be the segment.
            PowerPoint.Shape selectedShape = PptUtils.GetSelectedShape();
            bool isSegmentShapeSelected = selectedShape != null && selectedShape.Name == taskMap.SegmentShapeName;

            // A null result means the segment shape named in the rendering map was not found, so
            // the single-task replacement cannot be used.
            var segmentShape = PptUtils.GetShapeByNameSafe(taskMap.SegmentShapeName);
            if (segmentShape == null)
            {
                // The full slide redraw runs under a wait cursor, and the using block restores the
                // cursor even if the redraw throws.
                using (new WaitCursorManager())
                {
                    task.Shape = newTaskShape;
                    PresentationDom.SaveCurrentDocument();

                    MelneRia.Controller.OtlController.RedrawCurrentSlide();
                }
                return;
            }

            // Passing the edition flag lets the controller apply the edition rules when it
            // rebuilds this one shape.
            task.Shape = newTaskShape;
            MelneRia.Controller.OtlController.SaveAndChangeSingleTaskShape(task, OtlLicenseManagement.LicenseManager.IsPlusEdition());

            // Selection is restored only when the segment itself was selected, so a user who had
            // selected another shape does not find the segment selected afterwards.
            if (isSegmentShapeSelected)
            {
                PptUtils.SelectShapeByName(taskMap.SegmentShapeName);
            }
        }

        /// <summary>
        /// SetTaskShapeThickness updates the task model. The task is then laid out again, because
        /// thickness changes the segment's geometry and the positions of its neighbouring elements.
        /// </summary>
        private static void ChangeTaskShapeThickness(Guid internalId, LanlaRo.TaskShapeThickness shapeThickness)
        {
            LanlaRo.Task task = PresentationDom.CurrentDocument.GetTaskById(internalId);
            LanlaRo.Mapping.TaskMap taskMap = PresentationDom.CurrentDocument.RenderingMap.GetTaskMapById(internalId);

            task.SetTaskShapeThickness(shapeThickness);

            TranslateSingleTaskElements(taskMap, task);
        }

        /// <summary>
        /// Applies a new spacing to one task and shifts the tasks after it by the difference.
        /// Example: spacing 10 changed to 15 gives a delta of 5, or -5 when tasks sit above the
        /// timeband.
        /// </summary>
        private static void ChangeTaskSpacing(Guid internalId, LanlaRo.TasksSpacing tasksSpacing)
        {
            LanlaRo.Task task = PresentationDom.CurrentDocument.GetTaskById(internalId);
            LanlaRo.Mapping.TaskMap taskMap = PresentationDom.CurrentDocument.RenderingMap.GetTaskMapById(internalId);
            // The old spacing is captured before SetTasksSpacing, because the delta has to be
            // computed from both values.
            int existingTaskSpacing = task.CustomSettings.TasksSpacing;

            task.SetTasksSpacing(tasksSpacing);

            int newTasksSpacing = task.CustomSettings.TasksSpacing;
            bool tasksAboveTimeband = PresentationDom.CurrentDocument.Style.DefaultTaskSettings.TasksAboveTimeband;

            //If tasks are above the timeband, the tasks move the opposite way.
            float positionDelta = newTasksSpacing - existingTaskSpacing;
            // Above the timeband the tasks stack upward, so the sign of the shift is reversed.
            if (tasksAboveTimeband)
            {
                positionDelta = -positionDelta;
            }

            // A zero delta means the spacing value did not really change, and nothing is moved.
            if (positionDelta != 0)
            {
                List<LanlaRo.Task> orderedTasks = PresentationDom.CurrentDocument.VisibleTasks.ToList();
                // Tasks are ordered by Index so that the position passed to the controller counts
                // tasks in stacking order rather than in list order.
                orderedTasks = orderedTasks.OrderBy(i => i.Index).ToList();

                if (tasksAboveTimeband)
                {
                    // Reversing puts the tasks above the timeband in the order they are stacked
                    // upward, so the position counts from the other end.
                    orderedTasks.Reverse();
                }

                // Example with visible Indexes 0, 1 and 2, where the edited task has Index 1.
                // Below the timeband the position is 1 + 1 = 2. Above the timeband the reversed
                // list is 2, 1, 0 and the position is 1.
                int position = tasksAboveTimeband ? orderedTasks.IndexOf(task) : orderedTasks.IndexOf(task) + 1;

                // Above the timeband, a task at reversed position 0, the one with the highest
                // Index, has no tasks to shift. Only the model change is saved.
                if (tasksAboveTimeband && position == 0)
                {
                    PresentationDom.SaveCurrentDocument();
                    return;
                }

                // The controller shifts task positions by the signed delta, starting at the
                // computed position.
                MelneRia.Controller.OtlController.TranslateTaksPosition_WithDeltaValue(positionDelta, position);
            }
        }

        /// <summary>
        /// Returns which element of this task is currently selected. Nothing selected, a title
        /// shape or any unrelated shape all give None.
        /// </summary>
        private static LanlaRo.TaskElementTypeExtended GetSelectedTaskElement(LanlaRo.Mapping.TaskMap map)
        {
            PowerPoint.Shape selectedShape = PptUtils.GetSelectedShape();
            if (selectedShape == null)
                return TaskElementTypeExtended.None;

            // Matching is by shape name against the names stored in the rendering map, checked in
            // the order left date, right date, duration, segment, outside percentage, inside
            // percentage.
            var selectedTaskElement = selectedShape.Name == map.LeftDateShapeName ? TaskElementTypeExtended.TaskLeftDate :
                                        (selectedShape.Name == map.RightDateShapeName ? TaskElementTypeExtended.TaskRightDate :
                                            (selectedShape.Name == map.DurationTextShapeName ? TaskElementTypeExtended.TaskDuration :
                                                (selectedShape.Name == map.SegmentShapeName ? TaskElementTypeExtended.TaskShape :
                                                    (selectedShape.Name == map.OutsidePercentageShapeName ? TaskElementTypeExtended.TaskPercentageCompletedOutside :
                                                        (selectedShape.Name == map.InsidePercentageShapeName ? TaskElementTypeExtended.TaskPercentageCompletedInside :
                                                            TaskElementTypeExtended.None)))));

            return selectedTaskElement;
        }

        /// <summary>
        /// Selects the shape that matches a remembered element. Example: TaskRightDate selects
        /// RightDateShapeName. None, and any other value, falls through to the title shape.
        /// </summary>
        private static void SelectShapeByName(LanlaRo.TaskElementTypeExtended selectedTaskElement, LanlaRo.Mapping.TaskMap map)
        {
            string shapeToSelect = selectedTaskElement == TaskElementTypeExtended.TaskPercentageCompletedInside ? map.InsidePercentageShapeName :
                                    selectedTaskElement == TaskElementTypeExtended.TaskPercentageCompletedOutside ? map.OutsidePercentageShapeName :
                                    selectedTaskElement == TaskElementTypeExtended.TaskShape ? map.SegmentShapeName :
                                    selectedTaskElement == TaskElementTypeExtended.TaskDuration ? map.DurationTextShapeName :
                                    selectedTaskElement == TaskElementTypeExtended.TaskRightDate ? map.RightDateShapeName :
                                    selectedTaskElement == TaskElementTypeExtended.TaskLeftDate ? map.LeftDateShapeName : map.TitleShapeName;

            PptUtils.SelectShapeByName(shapeToSelect);
        }

        /// <summary>
        /// Re-lays out every element of one task on the active slide and keeps the user's selection
        /// where it was.
        /// </summary>
        private static void TranslateSingleTaskElements(LanlaRo.Mapping.TaskMap map, LanlaRo.Task task)
        {
            // The selection is read before re-rendering so that it can be restored afterwards by
            // shape name.
            var selectedTaskElement = GetSelectedTaskElement(map);

            bool isPlus = OtlLicenseManagement.LicenseManager.IsPlusEdition();
            // The active document and the current edition are passed, so the controller lays out
            // the task with the same edition rules used elsewhere.
            MelneRia.Controller.OtlController.TranslateSingleTaskElements(PresentationDom.CurrentDocument, PptUtils.GetActiveSlideSafe(), task, isPlus);

            // If nothing was selected before, this still selects the task's title shape, because
            // None maps to the title.
            SelectShapeByName(selectedTaskElement, map);
        }

        #region Partial update (Color, Fonts and other properties)
        /// <summary>
        /// Stores the title colour in the document, then recolours the title shape on the active
        /// slide and saves.
        /// </summary>
        private static void ChangeTitleForegroundColor(Guid internalId, System.Drawing.Color titleForegroundColor)
        {
            PresentationDom.CurrentDocument.UpdateTaskTitleFontSettings(internalId, titleForegroundColor);
            RendererV2.ApplyTaskTitleChange(PptUtils.GetActiveSlideSafe(), PresentationDom.CurrentDocument.RenderingMap, internalId, titleForegroundColor);
            MelneRia.Dom.PresentationDom.SaveCurrentDocument();
        }

        /// <summary>
        /// Same path as the title colour, applied to the duration text.
        /// </summary>
        private static void ChangeDurationForegroundColor(Guid internalId, System.Drawing.Color durationForegroundColor)
        {
            PresentationDom.CurrentDocument.UpdateTaskDurationFontSettings(internalId, durationForegroundColor);
            RendererV2.ApplyTaskDurationChange(PptUtils.GetActiveSlideSafe(), PresentationDom.CurrentDocument.RenderingMap, internalId, durationForegroundColor);
            MelneRia.Dom.PresentationDom.SaveCurrentDocument();
        }

        /// <summary>
        /// The joined flag from the wrapper is passed to the model update. The renderer receives
        /// only the colour, which is named for the start date.
        /// </summary>
        private static void ChangeDateForegroundColor(Guid internalId, System.Drawing.Color startDateForegroundColor, bool isDateJoined)
        {
            //For joined dates, change the dates color
            PresentationDom.CurrentDocument.UpdateTaskDateFontSettings(internalId, startDateForegroundColor, isDateJoined);
            RendererV2.ApplyTaskDateChange(PptUtils.GetActiveSlideSafe(), PresentationDom.CurrentDocument.RenderingMap, internalId, startDateForegroundColor);
            MelneRia.Dom.PresentationDom.SaveCurrentDocument();
        }
        #endregion Partial update (Color, Fonts and other properties)

        /// <summary>
        /// Rewrites the duration using the task's current format and value. It builds the display
        /// text with the document's culture and redraws the duration text at the task's duration
        /// position.
        /// </summary>
        private static void ChangeDurationFormat(LanlaRo.Task task)
        {
            // The model is updated first, so the display text built on the next line reflects the
            // new format.
            PresentationDom.CurrentDocument.UpdateTaskDuration(task.InternalId, task.DurationFormat, task.DurationValue);
            // The culture name is taken from the document, not from the running machine, so the
            // duration text follows the document's locale.
            string durationDisplay = task.GetDurationDisplay(PresentationDom.CurrentDocument.CultureInfoName);
            RendererV2.ApplyTaskDurationFormatChange(PresentationDom.CurrentDocument.RenderingMap, task, durationDisplay, task.TaskDurationPosition);

            PresentationDom.SaveCurrentDocument();
        }

        /// <summary>
        /// Stores and repaints the vertical connector colour only. Showing, hiding and thickness
        /// changes go through ChangeVerticalConnectorDisplay.
        /// </summary>
        private static void ChangeVerticalConnectorColor(Guid internalId, System.Drawing.Color verticalConnectorColor)
        {
            PresentationDom.CurrentDocument.UpdateTaskVerticalConnectorColor(internalId, verticalConnectorColor);
            RendererV2.ApplyTaskVerticalConnectorColorChange(PptUtils.GetActiveSlideSafe(), PresentationDom.CurrentDocument.RenderingMap, internalId, verticalConnectorColor);
            MelneRia.Dom.PresentationDom.SaveCurrentDocument();
        }

        /// <summary>
        /// Handles both the hide flag and the thickness of the vertical connectors by reading the
        /// settings already written on the task.
        /// </summary>
        private static void ChangeVerticalConnectorDisplay(LanlaRo.Task task)
        {
            //Handle possible scenario when the connectors are displayed \ hidden by the ribbon checbox
            //In this case, if the active selection is a connector one, and is being hidden, after rendering we 
            //need to re-select the task shape - because in this case the connectors are being recreated.
            PowerPoint.Shape selectedShape = PptUtils.GetSelectedShape();
            bool updateSelectionAfterRendering = false;
            LanlaRo.Mapping.TaskMap taskMap = PresentationDom.CurrentDocument.RenderingMap.GetTaskMapById(task.InternalId);
            if (selectedShape != null)
            {
                // Either of the task's two vertical connectors counts as a selected connector.
                updateSelectionAfterRendering = selectedShape.Name == taskMap.VerticalLeftConnectorShapeName
                    || selectedShape.Name == taskMap.VerticalRightConnectorShapeName;
            }

            PresentationDom.CurrentDocument.UpdateTaskVerticalConnector(task.InternalId, task.CustomSettings.VerticalConnectorSettings);
            PowerPoint.Slide activeSlide = PptUtils.GetActiveSlideSafe();
            RendererV2.ApplyTaskVerticalConnectorDisplay(activeSlide, MelneRia.Dom.PresentationDom.CurrentDocument.RenderingMap, task);
            // After this task's connectors are drawn, the connector visibility is applied across
            // the document's connectors on the active slide.
            RendererV2.SetVerticalConenctorsVisibility(activeSlide, PresentationDom.CurrentDocument);

            PresentationDom.SaveCurrentDocument();

            // The segment is selected again only when a connector was selected and the connectors
            // are now hidden. A visible connector keeps whatever selection the rendering left.
            if ((updateSelectionAfterRendering == true) && task.CustomSettings.VerticalConnectorSettings.IsVisible == false)
            {
                PptUtils.SelectShapeByName(taskMap.SegmentShapeName);
            }
        }

        /// <summary>
        /// Horizontal counterpart of ChangeVerticalConnectorDisplay. The task has one horizontal
        /// connector shape, and there is no document-wide visibility pass.
        /// </summary>
        private static void ChangeHorizontalConnectorDisplay(LanlaRo.Task task)
        {
            //Handle possible scenario when the connectors are displayed \ hidden by the ribbon checbox
            //In this case, if the active selection is a connector one, and is being hidden, after rendering we 
            //need to re-select the task shape - because in this case the connectors are being recreated.
            PowerPoint.Shape selectedShape = PptUtils.GetSelectedShape();
            bool updateSelectionAfterRendering = false;
            LanlaRo.Mapping.TaskMap taskMap = PresentationDom.CurrentDocument.RenderingMap.GetTaskMapById(task.InternalId);
            if (selectedShape != null)
            {
                // Only the task's single horizontal connector shape name is compared.
                updateSelectionAfterRendering = selectedShape.Name == taskMap.HorizontalConnectorShapeName;
            }

            PresentationDom.CurrentDocument.UpdateTaskHorizontalConnector(task.InternalId, task.CustomSettings.HorizontalConnectorSettings);
            RendererV2.ApplyTaskHorizontalConnectorDisplay(PptUtils.GetActiveSlideSafe(), MelneRia.Dom.PresentationDom.CurrentDocument.RenderingMap, task);
            PresentationDom.SaveCurrentDocument();

            // The segment is selected again only when the horizontal connector was selected and is
            // now hidden.
            if ((updateSelectionAfterRendering == true) && task.CustomSettings.HorizontalConnectorSettings.IsVisible == false)
            {
                PptUtils.SelectShapeByName(taskMap.SegmentShapeName);
            }
        }

        /// <summary>
        /// Stores the colour, recolours the horizontal connector on the active slide, then saves.
        /// </summary>
        private static void ChangeHorizontalConnectorColor(Guid internalId, System.Drawing.Color horizontalConnectorColor)
        {
            PresentationDom.CurrentDocument.UpdateTaskHorizontalConnectorColor(internalId, horizontalConnectorColor);
            RendererV2.ApplyTaskHorizontalConnectorColorChange(PptUtils.GetActiveSlideSafe(), PresentationDom.CurrentDocument.RenderingMap, internalId, horizontalConnectorColor);
            PresentationDom.SaveCurrentDocument();
        }

        /// <summary>
        /// Reads the border colour from the task's custom settings, writes it to the document and
        /// repaints the border.
        /// </summary>
        private static void ChangeShapeBorderColor(LanlaRo.Task task)
        {
            PresentationDom.CurrentDocument.UpdateTaskShapeBorderColor(task.InternalId, task.CustomSettings.TaskShapeBorderSettings.Color);
            RendererV2.ApplyTaskShapeBorderColorChange(PptUtils.GetActiveSlideSafe(), PresentationDom.CurrentDocument.RenderingMap, task);

            PresentationDom.SaveCurrentDocument();
        }

        /// <summary>
        /// Stores the whole border settings object, then redraws the border from the document's own
        /// copy of the task.
        /// </summary>
        private static void ChangeShapeBorderThickness(LanlaRo.Task task)
        {
            PresentationDom.CurrentDocument.UpdateTaskShapeBorder(task.InternalId, task.CustomSettings.TaskShapeBorderSettings);
            PowerPoint.Slide currentSlide = PptUtils.GetActiveSlideSafe();
            // The renderer is handed the instance held in PresentationDom.CurrentDocument.Tasks,
            // looked up by InternalId, rather than the wrapper's task object.
            var localTask = PresentationDom.CurrentDocument.Tasks.FirstOrDefault(i => i.InternalId == task.InternalId);
            RendererV2.ApplyTaskShapeBorderDisplay(currentSlide, MelneRia.Dom.PresentationDom.CurrentDocument.RenderingMap, localTask);

            PresentationDom.SaveCurrentDocument();
        }

        /// <summary>
        /// Font size affects the size of the percentage text, so the whole task is laid out again,
        /// as for the other font sizes.
        /// </summary>
        private static void UpdateTaskPercentageCompletedFontSize(Guid internalId, int percentageCompletedFontSize)
        {
            LanlaRo.Task task = PresentationDom.CurrentDocument.GetTaskById(internalId);
            LanlaRo.Mapping.TaskMap taskMap = PresentationDom.CurrentDocument.RenderingMap.GetTaskMapById(internalId);
            task.CustomSettings.PercentageCompletedFontSettings.FontSize = percentageCompletedFontSize;

            TranslateSingleTaskElements(taskMap, task);
        }

        /// <summary>
        /// Handles the percentage font name, bold, italic and underline edits in one path. The
        /// renderer reads the current values from the task and the document.
        /// </summary>
        private static void ApplyTaskPercentageCompletedFontChange(LanlaRo.Task task)
        {
            var map = PresentationDom.CurrentDocument.RenderingMap.GetTaskMapById(task.InternalId);
            RendererV2.ApplyTaskPercentageCompletedFontChange(PptUtils.GetActiveSlideSafe(), PresentationDom.CurrentDocument, task);
            PresentationDom.SaveCurrentDocument();
        }

        /// <summary>
        /// Stores and repaints the percentage text foreground colour, both read from the task's
        /// PercentageCompletedFontSettings.
        /// </summary>
        private static void ChangePercentageCompletedForegroundColor(LanlaRo.Task data)
        {
            PresentationDom.CurrentDocument.UpdateTaskPercentageCompletedFontSettingsForeColor(data.InternalId, data.CustomSettings.PercentageCompletedFontSettings.ForegroundColor);
            RendererV2.ApplyTaskPercentageCompletedChangeForeColor(PptUtils.GetActiveSlideSafe(), PresentationDom.CurrentDocument.RenderingMap, data.InternalId, data.CustomSettings.PercentageCompletedFontSettings.ForegroundColor);
            PresentationDom.SaveCurrentDocument();
        }

        /// <summary>
        /// Stores and repaints the background colour of the percentage text.
        /// </summary>
        private static void ChangePercentageCompletedBackColor(LanlaRo.Task task)
        {
            PresentationDom.CurrentDocument.UpdateTaskPercentageCompletedFontSettingsBackColor(task.InternalId, task.CustomSettings.PercentageCompletedFontSettings.BackColor);
            RendererV2.ApplyTaskPercentageCompletedChangeBackColor(PptUtils.GetActiveSlideSafe(), PresentationDom.CurrentDocument.RenderingMap, task);
            PresentationDom.SaveCurrentDocument();
        }
        #endregion Private Methods

        #region Event Handlers - WPF and WF
        //Open Popup
        private void BorderThicknessVisual_Click(object sender, RoutedEventArgs e)
        {
            (sender as Button).ContextMenu.IsEnabled = true;
            (sender as Button).ContextMenu.PlacementTarget = (sender as Button);
            (sender as Button).ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            (sender as Button).ContextMenu.IsOpen = true;
        }

        /// <summary>
        /// Opens the edit wizard on a deep copy of the ribbon's current document, so the wizard
        /// does not change the live document until it commits.
        /// </summary>
        private void HandleShowTaskPercentageCompletedClick(object sender, RoutedEventArgs e)
        {
            // The copy is taken before any branch, so both wizard paths receive a separate copy.
            var deepCopyDocument = LanlaRo.ObjectCopier.DeepClone(Globals.ThisAddIn._ribbon.CurrentDocument);

            var data = (TaskUIWrapper)DataContext;

            // A percentage position is set but the task has no percentage value, so the wizard
            // opens at a page instead of the position selector.
            if (data.Data.CustomSettings.PercentageCompletedPosition != LanlaRo.TaskPercentageCompletedPosition.None)
            {
                if (!data.Data.PercentageCompleted.HasValue)
                {
                    // The page is chosen by number through WizardPageSelector.
                    var initialPageNumber = 2;
                    Globals.ThisAddIn._ribbon.ShowWpfEditWizardDialog(deepCopyDocument, new WizardPageSelector(initialPageNumber));
                    return;
                }
            }

            // Reached when the position is None or a percentage value exists.
            Globals.ThisAddIn._ribbon.ShowWpfEditWizardDialog(deepCopyDocument, new TaskPercentageCompletePositionSelector());
        }

        /// <summary>
        /// Opens the wizard on a deep copy of the current document with the duration position
        /// selector.
        /// </summary>
        private void HandleShowTaskDurationClick(object sender, RoutedEventArgs e)
        {
            var deepCopyDocument = LanlaRo.ObjectCopier.DeepClone(Globals.ThisAddIn._ribbon.CurrentDocument);
            Globals.ThisAddIn._ribbon.ShowWpfEditWizardDialog(deepCopyDocument, new TaskDurationPositionSelector());
        }

        /// <summary>
        /// Each border menu item routes to the shared setter with a fixed thickness value.
        /// </summary>
        private void ShapeBorderOnePoint_Click(object sender, RoutedEventArgs e)
        {
            ChangeShapeBorderThickness(LanlaRo.ShapeBorderLineThickness.OnePoint);
        }

        private void ShapeBorderTwoPoints_Click(object sender, RoutedEventArgs e)
        {
            ChangeShapeBorderThickness(LanlaRo.ShapeBorderLineThickness.TwoPoints);
        }

        private void ShapeBorderThreePoints_Click(object sender, RoutedEventArgs e)
        {
            ChangeShapeBorderThickness(LanlaRo.ShapeBorderLineThickness.ThreePoints);
        }

        private void ShapeBorderNoLine_Click(object sender, RoutedEventArgs e)
        {
            ChangeShapeBorderThickness(LanlaRo.ShapeBorderLineThickness.NoLine);
        }

        /// <summary>
        /// Sets the thickness on the wrapper instead of rendering directly. The change then takes
        /// the same route as a bound edit, through HandleDataPropertyChanged and the map's
        /// ShapeBorderThickness entry, whenever the wrapper raises PropertyChanged.
        /// </summary>
        private void ChangeShapeBorderThickness(LanlaRo.ShapeBorderLineThickness thickness)
        {
            var data = (TaskUIWrapper)DataContext;

            // The direct cast means this handler expects a TaskUIWrapper DataContext, which
            // HandleDataContextChanged guarantees whenever the pane is enabled.
            data.ShapeBorderThickness = thickness;
        }
        #endregion
    }
}
