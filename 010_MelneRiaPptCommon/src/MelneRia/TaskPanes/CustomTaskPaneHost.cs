using System.Windows.Forms;
using System.Windows.Forms.Integration;

namespace MelneRia.TaskPanes
{
    /// <summary>The WinForms control each custom task pane holds; the WPF pane is ContentHost.Child.</summary>
    public class CustomTaskPaneHost : UserControl
    {
        public CustomTaskPaneHost()
        {
            // Docked to fill, so the hosted WPF content resizes with the task pane.
            ContentHost = new ElementHost { Dock = DockStyle.Fill };
            Controls.Add(ContentHost);
        }

        public ElementHost ContentHost { get; private set; }
    }
}
