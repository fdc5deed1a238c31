/*
 * A dialog with a licence key box and a button that opens the purchase page in the browser. Accept
 * passes the typed key to LicenseManager.DoActivate. On failure it shows the error and stays open;
 * on success it reports the edition and closes with DialogResult true.
 */
using System.Windows;
using System.Windows.Controls;
using DataObjects.WebSite;
using MelneRia;
using Otl.Views.Common;
using OtlLicenseManagement;

namespace Brabetro.Views.Common
{
    /// <summary>
    /// Asks for a licence key and activates it through LicenseManager.DoActivate.
    /// </summary>
    internal class ActivationWindow : InfoWindow
    {
        private readonly TextBox _licenseKey = new TextBox { Margin = new Thickness(0, 0, 0, 8) };

        /// <summary>
        /// On first run the cancel button reads "Not now", otherwise "Close".
        /// </summary>
        public ActivationWindow(bool isFirstRun)
            : base("Activate MelneRia",
                   "Enter your MelneRia licence key to activate MelneRia. Until it is activated, MelneRia makes and edits no timelines.",
                   "Activate", isFirstRun ? "Not now" : "Close")
        {
            Body.Children.Add(new Label { Content = "Licence key:", Padding = new Thickness(0) });
            Body.Children.Add(_licenseKey);

            var buy = new Button { Content = "Buy a licence...", HorizontalAlignment = HorizontalAlignment.Left, Padding = new Thickness(8, 2, 8, 2) };
            buy.Click += (sender, e) => Utils.StartBrowser(KnownUrls.OtlPurchase);
            Body.Children.Add(buy);
        }

        protected override void OnAccept()
        {
            var errorInfo = string.Empty;
            var status = LicenseManager.DoActivate(_licenseKey.Text, ref errorInfo);
            // Returning without setting DialogResult keeps the window open so the key can be
            // corrected.
            if (status != ActivationStatus.ActivationOK)
            {
                OtlMessageBox.ErrorMsg("MelneRia could not be activated: " + errorInfo);
                return;
            }

            // GetEdition reloads the licence that DoActivate has just saved.
            OtlMessageBox.InfoMsg("MelneRia is activated (" + LicenseManager.GetEdition() + " edition).");
            DialogResult = true;
        }
    }
}
