namespace MelneRia
{
    public sealed partial class ThisAddIn
    {
        internal Microsoft.Office.Tools.CustomTaskPaneCollection CustomTaskPanes;

        internal Microsoft.Office.Interop.PowerPoint.Application Application;

        internal Ribbon _ribbon;

        private Microsoft.Office.Tools.CustomTaskPane _taskPane;

        private readonly global::System.Collections.Generic.Dictionary<Microsoft.Office.Interop.PowerPoint.DocumentWindow, Microsoft.Office.Tools.CustomTaskPane> _taskPanes =
            new global::System.Collections.Generic.Dictionary<Microsoft.Office.Interop.PowerPoint.DocumentWindow, Microsoft.Office.Tools.CustomTaskPane>();

        private readonly global::System.Collections.Generic.Dictionary<Microsoft.Office.Interop.PowerPoint.DocumentWindow, global::System.Collections.Generic.List<global::System.Windows.Controls.UserControl>> _taskPaneContents =
            new global::System.Collections.Generic.Dictionary<Microsoft.Office.Interop.PowerPoint.DocumentWindow, global::System.Collections.Generic.List<global::System.Windows.Controls.UserControl>>();

        private QueuedPresentationsManager _presentationsManager;

        private LanlaRo.Mapping.TimelineElement _lastSelectedElement;

        private bool _shapeSelectionChangedHandlerIsEnabled = true;

        private bool _areWelcomeMessagesShown;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        public ThisAddIn(global::Microsoft.Office.Tools.Factory factory, global::System.IServiceProvider serviceProvider) :
                base(factory, serviceProvider, "AddIn", "ThisAddIn")
        {
            Globals.Factory = factory;
        }

        [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
        private void SubscribeToPowerPointEvents()
        {
            this.Application.WindowSelectionChange += HandleWindowSelectionChanged;
            this.Application.SlideSelectionChanged += appt_SlideSelectionChanged;
            this.Application.PresentationClose += appt_PresentationClose;
            this.Application.PresentationSave += appt_PresentationSave;
        }

        [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
        private void UnsubscribeFromPowerPointEvents()
        {
            this.Application.WindowSelectionChange -= HandleWindowSelectionChanged;
            this.Application.SlideSelectionChanged -= appt_SlideSelectionChanged;
            this.Application.PresentationClose -= appt_PresentationClose;
            this.Application.PresentationSave -= appt_PresentationSave;
        }
    }
}
