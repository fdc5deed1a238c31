/*
 * Runs a small top-most message window on its own STA thread with its own message loop, so the
 * window keeps painting while the calling thread is busy. Show starts that thread the first time
 * through CreateSplashWindow, which waits until the form's window handle exists. After that, Show,
 * Hide and Close only post work to the form with BeginInvoke and never touch it from the caller's
 * thread. All three hold _syncLock, so creating, reusing and discarding _form cannot interleave,
 * and a Show after Close builds a new window and thread.
 */
namespace MelneRia
{
    using System;
    using System.Drawing;
    using System.Threading;
    using System.Windows.Forms;
    using Otl.Views.Common;

    /// <summary>A "loading" window on its own thread, shown while PowerPoint's thread is busy.</summary>
    public class SplashScreenManager
    {
        /// <summary>
        /// Guards _form and _message. CreateSplashWindow also runs under this lock, because Show
        /// calls it while holding it.
        /// </summary>
        private readonly object _syncLock = new object();
        private Form _form;
        private Label _message;

        /// <summary>Shows the message centred on PowerPoint's main window, or on the desktop while it has none.</summary>
        public void Show(IntPtr desktopWindowHwnd, IntPtr mainWindowHwnd, string message)
        {
            lock (_syncLock)
            {
                if (_form == null)
                {
                    CreateSplashWindow();
                }

                // Copied into locals so the posted lambda keeps these instances even if Close sets
                // _form to null before the lambda runs.
                var form = _form;
                var label = _message;
                var bounds = Win32Window.GetWindowRect(mainWindowHwnd != IntPtr.Zero ? mainWindowHwnd : desktopWindowHwnd);
                form.BeginInvoke((Action)(() =>
                {
                    label.Text = message;
                    // Centres the form in the rectangle. For example, a window 1920 pixels wide at
                    // Left 0 and the 320-pixel form give X = 0 + (1920 - 320) / 2 = 800.
                    form.Location = new Point(bounds.Left + (bounds.Width - form.Width) / 2, bounds.Top + (bounds.Height - form.Height) / 2);
                    form.Show();
                }));
            }
        }

        public void Hide()
        {
            lock (_syncLock)
            {
                var form = _form;
                if (form != null)
                {
                    form.BeginInvoke((Action)(() => form.Hide()));
                }
            }
        }

        public void Close()
        {
            lock (_syncLock)
            {
                if (_form == null)
                {
                    return;
                }

                var form = _form;
                // Clearing the field under the lock turns a later Hide into a no-op and makes the
                // next Show start a new thread; ExitThread then ends that thread's Application.Run
                // loop.
                _form = null;
                form.BeginInvoke((Action)(() =>
                {
                    form.Close();
                    Application.ExitThread();
                }));
            }
        }

        private void CreateSplashWindow()
        {
            using (var created = new ManualResetEvent(false))
            {
                var thread = new Thread(() =>
                {
                    try
                    {
                        _message = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter };
                        _form = new Form { FormBorderStyle = FormBorderStyle.FixedSingle, ControlBox = false, StartPosition = FormStartPosition.Manual, ShowInTaskbar = false, TopMost = true, Size = new Size(320, 90) };
                        _form.Controls.Add(_message);
                        // The finally block signals the waiting caller even if building the form
                        // throws, so WaitOne cannot block forever.
                        var handle = _form.Handle; // creates the window, so that BeginInvoke works before it is shown
                    }
                    finally
                    {
                        created.Set();
                    }
                    Application.Run();
                }) { IsBackground = true, Name = "SplashScreen" };
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
                created.WaitOne();
            }
        }
    }
}
