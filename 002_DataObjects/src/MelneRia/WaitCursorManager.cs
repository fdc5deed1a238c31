/*
 * Shows the system wait cursor for as long as an instance lives, so it suits a using block. The
 * constructor loads the stock wait cursor and sets it, keeping the cursor it replaced, and Dispose
 * or the finalizer sets that cursor back.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using log4net;
using System.Reflection;

namespace MelneRia
{
public sealed class WaitCursorManager : IDisposable
    {

        public static ILog Logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        const int IDC_WAIT = 32514;
        private readonly IntPtr _waitCursorHandle;
        private readonly IntPtr _previousCursorHandle;

        [DllImport("user32.dll", EntryPoint = "LoadCursor")]
        public static extern IntPtr LoadCursor(IntPtr hInstance, Int32 lpCursorName);

        [DllImport("user32.dll", EntryPoint = "SetCursor")]
        public static extern IntPtr SetCursor(IntPtr hCursor);
        [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        // Use C# destructor syntax for finalization code.
        ~WaitCursorManager()
        {
            this.Dispose(false);
        }

        /// <summary>
        /// Restores the saved cursor on both the dispose and finalizer paths; the flag is not
        /// consulted.
        /// </summary>
        private void Dispose(bool disposing)
        {
            SetCursor(_previousCursorHandle);
        }

        public WaitCursorManager()
        {

            _waitCursorHandle = LoadCursor(IntPtr.Zero, IDC_WAIT);
            _previousCursorHandle = SetCursor(_waitCursorHandle);

        }
    }
}
