using System;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace Otl.Views.Common
{
    /// <summary>A native window handle usable as a WinForms owner, and the Win32 calls the views make on PowerPoint's windows.</summary>
    public class Win32Window : System.Windows.Forms.IWin32Window
    {
        private const uint GA_ROOT = 2;

        public Win32Window(IntPtr handle)
        {
            Handle = handle;
        }

        public IntPtr Handle { get; private set; }

        /// <summary>The top-level window that holds the given (document) window.</summary>
        public static IntPtr GetMainWindow(IntPtr hwnd)
        {
            return GetAncestor(hwnd, GA_ROOT);
        }

        public static Rectangle GetWindowRect(IntPtr hwnd)
        {
            RECT rect;
            NativeGetWindowRect(hwnd, out rect);
            return Rectangle.FromLTRB(rect.Left, rect.Top, rect.Right, rect.Bottom);
        }

        /// <summary>Shows a WPF dialog owned by the given window (by default PowerPoint's main one), disabling the owner meanwhile.</summary>
        public static bool? ShowWpfDialog(Window dialog, IntPtr owner = default(IntPtr))
        {
            if (owner == IntPtr.Zero)
            {
                owner = Process.GetCurrentProcess().MainWindowHandle;
            }

            new WindowInteropHelper(dialog) { Owner = owner };
            EnableWindow(owner, false);
            try
            {
                return dialog.ShowDialog();
            }
            finally
            {
                EnableWindow(owner, true);
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        [DllImport("user32.dll")]
        private static extern IntPtr GetAncestor(IntPtr hwnd, uint flags);

        [DllImport("user32.dll")]
        public static extern bool EnableWindow(IntPtr hwnd, bool enable);

        [DllImport("user32.dll", EntryPoint = "GetWindowRect")]
        private static extern bool NativeGetWindowRect(IntPtr hwnd, out RECT rect);
    }
}
