/*
 * Gathers the licence-related dialogs. Upgrading runs in one order: a WinForms question, then
 * PurchaseAndActivate opens the purchase page in the browser and shows the activation window,
 * where a key gets activated. CheckPlusFeature guards Plus features: it lets Plus users through at
 * once, and otherwise offers the upgrade and asks LicenseManager again. The trigger and info
 * strings are only written to the log.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using DataObjects.WebSite;
using log4net;
using MelneRia;
using Otl.Views.Common;
using OtlLicenseManagement;

namespace Brabetro.Views.Common
{
    /// <summary>The upgrade, purchase and activation dialogs; a bought key is activated through LicenseManager.DoActivate only.</summary>
    public static class LicensingHelpers
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private const string PlusOnlyTitle = "Plus only feature";

        /// <summary>
        /// With the default handle the message box gets no owner; any other handle is wrapped so
        /// that window owns the box. Answering No does nothing beyond the log entry.
        /// </summary>
        public static void ShowWhyUpgradeDialog(string title, string feature, IntPtr parentHwnd = default(IntPtr))
        {
            Logger.InfoFormat("Plus only feature requested: {0}", feature);
            var answer = MessageBox.Show(parentHwnd != IntPtr.Zero ? new Win32Window(parentHwnd) : null,
                string.Format("\"{0}\" is a feature of MelneRia Plus.\n\nDo you want to upgrade to MelneRia Plus?", feature),
                title, MessageBoxButtons.YesNo, MessageBoxIcon.Information);
            if (answer == DialogResult.Yes)
            {
                PurchaseAndActivate("Why upgrade", feature);
            }
        }

        /// <summary>
        /// Non-first-run variant, so the cancel button reads "Close".
        /// </summary>
        public static void ShowActivationDialog(string activationTrigger, string additionalInfo)
        {
            Logger.InfoFormat("Activation dialog opened by [{0}] [{1}]", activationTrigger, additionalInfo);
            Win32Window.ShowWpfDialog(new ActivationWindow(false));
        }

        public static void ShowActivationFirstRunDialog(string activationTrigger, string additionalInfo)
        {
            Logger.InfoFormat("First run activation dialog opened by [{0}] [{1}]", activationTrigger, additionalInfo);
            Win32Window.ShowWpfDialog(new ActivationWindow(true));
        }

        /// <summary>
        /// An expired trial and a licence that was never activated both fall to the default text.
        /// The welcome window has no cancel button.
        /// </summary>
        public static void ShowPostActivationWelcomeScreen()
        {
            string text;
            switch (LicenseManager.GetLicenseStatus())
            {
                case OtlLicenseStatus.CurrentlyRegisteredToPro:
                    text = "Welcome to MelneRia Plus! All MelneRia features are available.";
                    break;
                case OtlLicenseStatus.CurrentlyRegisteredToTrial:
                    text = "Welcome to your MelneRia Plus trial! All MelneRia features are available until the trial ends.";
                    break;
                case OtlLicenseStatus.CurrentlyRegisteredToFree:
                    text = "Welcome to MelneRia! You are using the free edition. You can upgrade to MelneRia Plus at any time from the MelneRia tab.";
                    break;
                default:
                    text = "Welcome to MelneRia! MelneRia is not activated: activate it with your licence key from the MelneRia tab to make and edit timelines.";
                    break;
            }
            Win32Window.ShowWpfDialog(new InfoWindow("Welcome to MelneRia", text, "OK", null));
        }

        /// <summary>Asks whether to go to the purchase page; if so opens it, then the activation dialog. Returns whether the user chose to.</summary>
        public static bool ShowPurchaseDialogWithUserConfirmation(string activationTrigger, string additionalInfo)
        {
            var answer = MessageBox.Show("The MelneRia Plus purchase page will open in your browser. Once you have your licence key, enter it in the activation window.\n\nDo you want to continue?",
                "Upgrade to MelneRia Plus", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (answer != DialogResult.Yes)
            {
                return false;
            }

            PurchaseAndActivate(activationTrigger, additionalInfo);
            return true;
        }

        /// <summary>Whether a Plus feature may be used; the free edition is offered the upgrade first.</summary>
        internal static bool CheckPlusFeature(string feature)
        {
            if (LicenseManager.IsPlusEdition())
            {
                return true;
            }

            ShowWhyUpgradeDialog(PlusOnlyTitle, feature);
            return LicenseManager.IsPlusEdition();
        }

        private static void PurchaseAndActivate(string activationTrigger, string additionalInfo)
        {
            Utils.StartBrowser(KnownUrls.OtlPurchase);
            ShowActivationDialog(activationTrigger, additionalInfo);
        }
    }
}
