using System.Drawing;
using LanlaRo;

namespace Otl.ViewModels
{
    /// <summary>A task's vertical or horizontal connector settings, as the connector control of the task pane edits them.</summary>
    public class ConnectorSettingsUIWrapper : UIWrapperBase
    {
        public ConnectorSettingsUIWrapper(ConnectorSettings data)
        {
            Data = data;
        }

        public ConnectorSettings Data { get; private set; }

        public Color Color
        {
            get { return Data.Color; }
            set { SetProperty(Color, value, v => Data.Color = v); }
        }

        public bool IsHidden
        {
            get { return !Data.IsVisible; }
            set { SetProperty(IsHidden, value, v => Data.IsVisible = !v); }
        }

        public TaskConnectorThickness Thickness
        {
            get { return Data.GetConnectorThickness(); }
            set { SetProperty(Thickness, value, v => Data.SetConnectorThickness(v)); }
        }
    }
}
