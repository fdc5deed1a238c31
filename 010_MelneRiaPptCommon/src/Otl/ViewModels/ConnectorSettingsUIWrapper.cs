/*
 * Exposes one connector's settings to the task pane's connector control and writes each change
 * straight into the ConnectorSettings object it was given. IsHidden is the stored IsVisible flag
 * negated, so binding true hides the connector.
 */
using System.Drawing;
using LanlaRo;

namespace Otl.ViewModels
{
    /// <summary>A task's vertical or horizontal connector settings, as the connector control of the task pane edits them.</summary>
    public class ConnectorSettingsUIWrapper : UIWrapperBase
    {
        private readonly ConnectorSettings _data;

        public ConnectorSettingsUIWrapper(ConnectorSettings data)
        {
            _data = data;
        }

        public Color Color
        {
            get { return _data.Color; }
            set { SetProperty(Color, value, v => _data.Color = v); }
        }

        public bool IsHidden
        {
            get { return !_data.IsVisible; }
            set { SetProperty(IsHidden, value, v => _data.IsVisible = !v); }
        }

        public TaskConnectorThickness Thickness
        {
            // Thickness goes through methods on the settings rather than through a plain field.
            get { return _data.GetConnectorThickness(); }
            set { SetProperty(Thickness, value, v => _data.SetConnectorThickness(v)); }
        }
    }
}
