namespace MelneRia
{
	using System;
	using System.Diagnostics;
	using System.Reflection;
	using System.Windows;
	using System.Windows.Interop;
	using System.Windows.Media;
	using Brabetro.Views.Common;
	using log4net;
	using OtlLicenseManagement;
	using Otl.Views.Common;
	using Otl.Views.Misc.TrialExperience;

    /// <summary>
    ///  OTL-2841
    /// </summary>
    public static class TrialStatusNotification
    {
	    /// <summary>
		/// Logger instance
		/// </summary>
		public static ILog Logger = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Shows the trial start dialog once per trial, or the trial end dialog once after a trial
		/// licence has ended. Any exception is logged and swallowed, so the caller always
		/// continues.
		/// </summary>
		public static void ShowTrialStatusNotification()
		{
			try
			{
				if (LicenseManager.IsTrialVersion())
				{
					if (!TrialConfiguration.IsTrialStartedRegistryKeyPresent())
					{
						var beginDlg = new TrialBegin();
						ShowWpfDialog(beginDlg);
						// The started marker is written after the begin dialog returns, so later
						// calls skip the dialog.
						TrialConfiguration.SetTrialStartedRegistryData();
					}
				}
				else
				{
					if (LicenseManager.IsPlusEdition()) return; // no need for notify anymore
					if (TrialConfiguration.IsTrialFinishedRegistryKeyPresent()) return; // already notified
					if (!LicenseManager.IsLicenseTrial) return; // no need for notify anymore
					// The three early returns mean the end dialog only appears for a trial licence
					// that is no longer a trial version, is not the Plus edition, and has not been
					// notified yet.
					var endDlg = new TrialEnd();

					// The finished marker is written before the dialog is shown. The end notice is
					// therefore not repeated, even if showing the dialog fails, because
					// ShowWpfDialog catches and logs its own errors.
					TrialConfiguration.SetTrialFinishedRegistryData();
					var dlgDialogResult = ShowWpfDialog(endDlg);

					// show purchase screen if there was a user wish to upgrade
					if (dlgDialogResult == true)
					{
						LicensingHelpers.ShowPurchaseDialogWithUserConfirmation(@"TrialEnd", @"Upgrade");
					}
				}
				
			}
			catch (Exception ex)
			{
	            Logger.Error(ex);
			}
		}

		/// <summary>
		/// Loos and feel as Genie
		/// </summary>
		internal static bool? ShowWpfDialog(Window dlg, IntPtr? parentHwnd = null)
		{
		    // Shows dlg modally, owned by and centred on parentHwnd, which defaults to this
		    // process's main window. Returns the ShowDialog result, or null if anything throws.
		    bool? result = null;
			try
			{
				// hwnd wasn't passed as argument; get current process handle
                if (parentHwnd == null) parentHwnd = Process.GetCurrentProcess().MainWindowHandle;
				var parentHndl = parentHwnd.Value;

				// get caller window
				var rcWnd = Win32Window.GetWindowRect(parentHndl);

				// init window interop helper
				var wih = new WindowInteropHelper(dlg) { Owner = parentHndl };

                // The owner rectangle is in device pixels, and TransformFromDevice turns it into
                // WPF units. For example, at 150% scaling an owner at Left 300 and 1500 px wide
                // becomes Left 200 and 1000 wide, and a 400-wide dialog gets Left = 200 + (1000 -
                // 400) / 2 = 500.
                Action<Window> centerDialog = (w) =>
                {
                    var source = HwndSource.FromHwnd(wih.Handle);
                    // Without an HwndSource there is no device transform, so the dialog keeps its
                    // default position.
                    if (source == null) return;

                    Matrix m = source.CompositionTarget.TransformFromDevice;
                    Point dpiRect = m.Transform(new Point(rcWnd.Width, rcWnd.Height));
                    Point ptLeftTop = m.Transform(new Point(rcWnd.Left, rcWnd.Top));

                    // We have to do centering ourselves because the window interop mess up with setting dialog position
                    w.WindowStartupLocation = WindowStartupLocation.Manual;
                    // Uses the dialog's own Width and Height, so the dialog is expected to have
                    // them set explicitly.
                    w.Left = ptLeftTop.X + (dpiRect.X - w.Width) / 2;
                    w.Top = ptLeftTop.Y + (dpiRect.Y - w.Height) / 2;
                };
	            // Runs once the dialog's HWND exists but before it is shown.
	            dlg.SourceInitialized += (_, __) => centerDialog(dlg);
                
				// The owner is disabled while the dialog is up and enabled again once ShowDialog
				// returns.
				Win32Window.EnableWindow(wih.Owner, false);
				// Creating the handle here raises SourceInitialized, so centring happens before
				// ShowDialog.
				wih.EnsureHandle();
				result = dlg.ShowDialog();
				Win32Window.EnableWindow(wih.Owner, true);
			}
			catch (Exception ex)
			{
	            Logger.Error(ex);
			}
			return result;
		}

        /// <summary>
        /// Debugging function - helps to find correct positioning
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Used to test correct positioning")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Major Code Smell", "S1172:Unused method parameters should be removed", Justification = "Used to test correct positioning")]
        static void dlg_SourceInitialized(object sender, EventArgs e)
        {
            MessageBox.Show(@"Initialized");
        }
    }
}
