/*
 * Fetches a small XML file from an update server and compares its version with the running
 * assembly's version to tell the user whether an update exists. Manual checks run on the caller's
 * thread and ask the user whether to retry on failure. Automatic checks are skipped unless the
 * user setting allows them; they run on a separate STA thread and retry silently with pauses. A
 * newer version opens an update dialog owned by the PowerPoint main window, and every completed
 * check moves the stored next-check date forward one week.
 */
using Otl.Views.MISC.ViewModels;
using System;
using System.Reflection;
using System.Threading;
using Otl.Views.MISC;
using OtlLicenseManagement;
using System.Windows;
using Otl.Views.Common;
using System.Xml;
using System.Xml.XPath;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using System.Xml.Linq;
using log4net;

// ReSharper disable once CheckNamespace
namespace MelneRia
{
    [SuppressMessage("ReSharper", "LocalizableElement")]
    internal class CheckForUpdates
    {
        public static ILog Logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Set by the two entry methods before CheckForUpdate runs; it decides whether failures
        /// prompt the user and which date the next check is counted from.
        /// </summary>
        public bool autocheck;

        /// <summary>
        /// Static entry point that logs any exception instead of letting it reach the caller.
        /// </summary>
        public static void DoManualCheckForUpdatesNoThrow()
        {
            try
            {
                var cfu = new CheckForUpdates();
                cfu.StartCheckingManually();
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
        }

        public void StartCheckingManually()
        {
            autocheck = false;
            CheckForUpdate(false);
        }

        public void StartCheckingAutomatically()
        {
            var doAutomaticCheck = OtlUserSettings.GetAutomaticallyCheckForUpdates();
            if (!doAutomaticCheck)
            {
                return;
            }

            try
            {
                autocheck = true;
                var checkThread = new Thread(
                () =>
                {
                    try
                    {
                        CheckForUpdate(true);
                    }
                    catch (Exception threadEx)
                    {
                        Logger.Error("Cannot check for updates.", threadEx);
                    }
                }
                );
                // STA is required because the update dialog shown at the end of the check is a WPF
                // window, and WPF cannot create windows on an MTA thread.
                checkThread.SetApartmentState(ApartmentState.STA);
                checkThread.Start();

            }
            catch (Exception ex)
            {
                Logger.Error("Cannot check for updates.", ex);
            }
        }

        private void CheckForUpdate(bool isAutomaticallyCheck)
        {

            bool retry = true;
            string versionStrFromServer = string.Empty;
            string updatePageUrl = string.Empty;

            // Only automatic checks increment i, so they stop after 3 attempts with a 30-second
            // sleep after each failure. That is at most 90 seconds of waiting. Manual checks loop
            // until a download succeeds or the user cancels.
            int numRetries = 3;
            int i = 0;
            int sleepMilliseconds = 30000;
            bool gotResponse = false; // true if, at some retry, we got a response
            while (retry && i < numRetries)
            {
                try
                {
                    // Plus licences that are not trials read the Plus version file; all others
                    // read the Free file.
                    var versionUrl = (LicenseManager.IsPlusEdition() && !LicenseManager.IsTrialVersion()) ? "https://updates.example/app/version-2013-Plus.xml" : "https://updates.example/app/version-2013-Free.xml";

                    // Prohibiting DTDs makes the reader reject documents that declare a document
                    // type instead of processing them.
                    var readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit };
                    XDocument xml;
                    using (var reader = XmlReader.Create(versionUrl, readerSettings))
                    {
                        xml = XDocument.Load(reader);
                    }
                    // Expects a MelneRia root element with version and url children. A missing
                    // element makes .Value throw, and the catch below treats that like a network
                    // failure.
                    var versionElement = xml.XPathSelectElement("/MelneRia/version");
                    versionStrFromServer = versionElement.Value; // eg. 2.1.2.0

                    var urlElement = xml.XPathSelectElement("/MelneRia/url");
                    updatePageUrl = urlElement.Value; // the url of the page to perform the update
                    retry = false;
                    gotResponse = true;
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);

                    // don't interrupt the users on automatic update at startup
                    if (!autocheck)
                    {
                        // A Retry answer falls through and repeats the loop; any other answer
                        // abandons the check without updating the next-check date.
                        var res = OtlMessageBox.RetryCancelMsg("An error occured while checking for updates, please verify your computer has Internet connectivity. Do you want to retry?");
                        if (res == DialogResult.Retry)
                        {
                            // retry
                        }
                        else
                        {
                            return;
                        }
                    }
                    else
                    {
                        Thread.Sleep(sleepMilliseconds);
                    }

                }

                if (isAutomaticallyCheck)
                {
                    i++;
                }
            }

            // we were not able to get response - eg. network issues. Retry next time
            if (!gotResponse)
            {
                // Only automatic checks reach this point, because manual ones either succeed or
                // return on cancel.
                Logger.InfoFormat("Retried {0} times to detect add-in updates, failed each time. Will stop for now and retry the next time user starts PowerPoint", numRetries);
                return;
            }

            // we got response
            var versionFromServer = new Version(versionStrFromServer);
            var currentVersion = Assembly.GetExecutingAssembly().GetName().Version;
            bool isUpdateAvailable = currentVersion < versionFromServer;
            // Update available
            if (isUpdateAvailable)
            {

                // The "don't show" checkbox is offered only when the dialog comes from an
                // automatic check.
                var model = new FormUpdatesAvailableViewModel
                {
                    CurrentVersion = AddinVersion.GetAddinVerString(),
                    NewVersion = Utils.FormatVersionString(versionFromServer),
                    IsPlusEdition = OtlLicenseManagement.LicenseManager.IsPlusEdition(),
                    UpdateUrl = updatePageUrl,
                    IsDontShowCheckboxVisible = isAutomaticallyCheck
                };

                var win = new FormUpdatesAvailable(model);
                win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                var owner = Ribbon.GetPowerpointMainWindow();
                Win32Window.ShowWpfDialog(win, owner);
            }
            else
            {
                // manual check - show that no updates found
                if (!autocheck)
                {
                    // Automatic checks stay silent when no update exists, so they do not interrupt
                    // startup.
                    OtlMessageBox.InfoMsg("No new updates found.\n" + "You already have the latest version of MelneRia!" + "\n\nInstalled version: " + Utils.FormatVersionString(currentVersion) + ".");
                }
            }

            // update check date in windows registry
            UpdateRegistryCheckNextDate();
        }

        private void UpdateRegistryCheckNextDate()
        {
            // An automatic check counts forward from the stored date, so the weekly schedule
            // holds. A manual check on day D sets the next check to D + 7.
            DateTime temp = autocheck ? OtlUserSettings.GetCheckForNextUpdateDate() : DateTime.Now;
            var regNextCheck = temp.AddDays(7);
            OtlUserSettings.SetCheckForNextUpdateDate(regNextCheck);
        }
    }
}
