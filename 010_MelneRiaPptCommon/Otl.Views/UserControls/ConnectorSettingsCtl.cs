/*
 * A control built in code that edits a connector's visibility, color and thickness through
 * bindings on the data context it inherits, under a bold header naming the connector vertical or
 * horizontal. One dependency property switches the header text; the other enables or disables the
 * settings panel while the header stays enabled.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using LanlaRo;
using Otl.Views.CustomControls;

namespace Otl.Views.UserControls
{
    /// <summary>Edits a task connector: a data context with Color, IsHidden and Thickness.</summary>
    public class ConnectorSettingsCtl : UserControl
    {
        public static readonly DependencyProperty IsVerticalConnectorProperty = DependencyProperty.Register(
            "IsVerticalConnector", typeof(bool), typeof(ConnectorSettingsCtl),
            new PropertyMetadata(false, (d, e) => ((ConnectorSettingsCtl)d).ShowHeader()));

        public static readonly DependencyProperty IsControlEnabledProperty = DependencyProperty.Register(
            "IsControlEnabled", typeof(bool), typeof(ConnectorSettingsCtl),
            new PropertyMetadata(true, (d, e) => ((ConnectorSettingsCtl)d)._settings.IsEnabled = (bool)e.NewValue));

        private readonly TextBlock _header = new TextBlock { FontWeight = FontWeights.Bold };
        private readonly StackPanel _settings = new StackPanel();

        public ConnectorSettingsCtl()
        {
            var hide = new CheckBox { Content = "Hide connector" };
            // These bindings have no Source, so they resolve against the DataContext, which the
            // control leaves to its parent.
            hide.SetBinding(ToggleButton.IsCheckedProperty, new Binding("IsHidden"));

            var color = new ColorPicker();
            color.SetBinding(ColorPicker.SelectedColorProperty, new Binding("Color"));

            var thickness = new ComboBox
            {
                ItemsSource = new[] { TaskConnectorThickness.Thin, TaskConnectorThickness.Thick, TaskConnectorThickness.Invisible }
            };
            thickness.SetBinding(Selector.SelectedItemProperty, new Binding("Thickness"));

            _settings.Children.Add(hide);
            _settings.Children.Add(new TextBlock { Text = "Color" });
            _settings.Children.Add(color);
            _settings.Children.Add(new TextBlock { Text = "Thickness" });
            _settings.Children.Add(thickness);

            var panel = new StackPanel();
            panel.Children.Add(_header);
            panel.Children.Add(_settings);
            Content = panel;

            // Sets the header for the default value, since the change callback does not run for
            // it.
            ShowHeader();
        }

        public bool IsVerticalConnector
        {
            get { return (bool)GetValue(IsVerticalConnectorProperty); }
            set { SetValue(IsVerticalConnectorProperty, value); }
        }

        public bool IsControlEnabled
        {
            get { return (bool)GetValue(IsControlEnabledProperty); }
            set { SetValue(IsControlEnabledProperty, value); }
        }

        private void ShowHeader()
        {
            _header.Text = IsVerticalConnector ? "Vertical connector" : "Horizontal connector";
        }
    }
}
