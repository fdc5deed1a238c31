using System;
using System.Windows.Controls;
using LanlaRo;
using LanlaRo.Mapping;
using Otl.ViewModels;

namespace MelneRia
{
    public sealed partial class ThisAddIn
    {
        /// <summary>Shows the pane TP bound to a TW view model of a copy of data (the pane's handlers write changes back by id).</summary>
        private void SetTaskPaneData<TP, TW, TD>(TD data, TimelineElementSection activeSection)
            where TP : UserControl, new()
            where TD : class
        {
            // The deep clone keeps pane edits from reaching the document object directly. TW needs
            // a public constructor taking a TD, which Activator finds only at run time. Null data
            // gives a null DataContext.
            var wrapper = data == null ? null : Activator.CreateInstance(typeof(TW), ObjectCopier.DeepClone(data));
            var content = SetTaskPaneContent<TP>(wrapper);
            if (content != null)
            {
                SetActiveSelection(content, activeSection);
            }
        }

        private void SetTaskPaneGeneralData(TimelineGeneralSettingsUIWrapper wrapper)
        {
            SetTaskPaneContent<TaskPanes.CustomTaskPaneGeneral>(wrapper);
        }

        public void ShowTaskPaneGeneral(TimelineElement element)
        {
            _lastSelectedElement = element;

            var content = SetTaskPaneContent<TaskPanes.CustomTaskPaneGeneral>(CreateTimelineGeneralSettingsUIWrapper());
            if (content != null)
            {
                content.ActiveSectionType = element.ElementType;
            }
        }

        /// <summary>Puts the window's TP pane, with the given data context, into its task pane; null when the window has no task pane.</summary>
        private TP SetTaskPaneContent<TP>(object dataContext) where TP : UserControl, new()
        {
            var presentation = PptUtils.GetActivePresentationSafe();
            var taskPane = GetTaskPane(presentation);
            if (taskPane == null)
            {
                return null;
            }

            // Content is cached per first document window, so every show of TP reuses the same
            // control instance.
            var content = GetTaskPaneContent<TP>(presentation.Windows[1]);
            content.DataContext = dataContext;

            var host = (TaskPanes.CustomTaskPaneHost)taskPane.Control;
            // Child is replaced only when a different control is shown, so a reused control stays
            // in place.
            if (host.ContentHost.Child != content)
            {
                host.ContentHost.Child = content;
            }

            return content;
        }
    }
}
