using System.Windows;
using System.Windows.Controls;

namespace MelneRia.TaskPanes
{
    /// <summary>The task pane content shown while no timeline element is selected.</summary>
    public class CustomTaskPaneNoTimelineElementSelected : UserControl
    {
        public CustomTaskPaneNoTimelineElementSelected()
        {
            // Wrapping keeps the hint readable in a narrow pane, and the margin keeps it off the
            // pane edges.
            Content = new TextBlock
            {
                Text = "Select a milestone, a task or the timeband of a timeline to change its settings here.",
                TextWrapping = TextWrapping.Wrap,
                Margin = new Thickness(10)
            };
        }
    }
}
