// Stand-in for Microsoft.Office.Tools.CustomTaskPane and CustomTaskPaneCollection (the VSTO runtime; not rebuilt): panes that hold their control, visibility and dock position; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Office.Core;

namespace Microsoft.Office.Tools
{
    public partial interface CustomTaskPane
    {
        UserControl Control { get; }
        bool Visible { get; set; }
        MsoCTPDockPosition DockPosition { get; set; }
        int Width { get; set; }
        int Height { get; set; }
        event EventHandler VisibleChanged;
        event EventHandler DockPositionChanged;
    }

    public partial interface CustomTaskPaneCollection : IDisposable
    {
        CustomTaskPane Add(UserControl control, string title, object window);
        bool Remove(CustomTaskPane customTaskPane);
        void BeginInit();
        void EndInit();
    }

    public sealed partial class MemoryCustomTaskPane : CustomTaskPane
    {
        private bool _visible;
        private MsoCTPDockPosition _dockPosition = MsoCTPDockPosition.msoCTPDockPositionRight;

        internal MemoryCustomTaskPane(UserControl control) => Control = control;

        public event EventHandler VisibleChanged;
        public event EventHandler DockPositionChanged;

        public UserControl Control { get; }

        public bool Visible
        {
            get => _visible;
            set
            {
                if (_visible == value) return;
                _visible = value;
                VisibleChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public MsoCTPDockPosition DockPosition
        {
            get => _dockPosition;
            set
            {
                if (_dockPosition == value) return;
                _dockPosition = value;
                DockPositionChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        // The pane's size is its control's size.
        public int Width
        {
            get => Control.Width;
            // Neither size setter checks the dock position here, unlike VSTO, which throws when
            // Width is set while the pane is docked top or bottom, or Height while it is docked
            // left or right.
            set => Control.Width = value;
        }

        public int Height
        {
            get => Control.Height;
            set => Control.Height = value;
        }
    }

    public sealed partial class MemoryCustomTaskPaneCollection : CustomTaskPaneCollection
    {
        private readonly List<CustomTaskPane> _panes = new List<CustomTaskPane>();

        public CustomTaskPane Add(UserControl control, string title, object window)
        {
            // The title and window are ignored here, unlike VSTO, which shows the title on the
            // pane and attaches the pane to the given window.
            var pane = new MemoryCustomTaskPane(control);
            _panes.Add(pane);
            return pane;
        }

        // A removed pane is gone with its control.
        public bool Remove(CustomTaskPane customTaskPane)
        {
            if (!_panes.Remove(customTaskPane)) return false;
            customTaskPane.Control.Dispose();
            return true;
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        public void Dispose()
        {
            foreach (var pane in _panes.ToArray()) Remove(pane);
        }
    }
}
