/*
 * Checks that exactly one command-line argument was given and that it parses as a GUID, then
 * starts msiexec from the system folder with /x and that argument, logging each step and not
 * waiting for msiexec to finish.
 */
using System;
using System.Reflection;
using log4net;
using MelneRia;
using System.Diagnostics;
using Environment=System.Environment;
using Path=System.IO.Path;

namespace MsiExecStub
{
    internal static class Program
    {
        // Create a logger for use in this class
        public static ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        [STAThread]
        private static void Main(string[] args)
        {
            // Configure the sub-system logging
            Utils.ConfigureLoggerFileFullPath("MsiExecStub.log", false);

            Logger.Info("Application started");

            if (args.Length != 1)
            {
                Logger.ErrorFormat("Invalid command line.");
                return;
            }

            string guidString = args[0];
            Guid productCode;
            // TryParse accepts several GUID formats, such as braced or hyphenated, so productCode
            // is used only for validation and the raw argument text is what msiexec receives.
            if (!Guid.TryParse(guidString, out productCode))
            {
                Logger.ErrorFormat("Invalid command line.");
                return;
            }

            Logger.InfoFormat("Launching msiexec with GUID {0}", guidString);

            string msiExecFullPath = GetMsiexecFullPath();
            Process.Start(msiExecFullPath, "/x " + guidString);
            Logger.Info("Msiexec started");

            Logger.Info("Application finished");
        }

        private static string GetMsiexecFullPath()
        {
            // The full path is built from the system folder instead of relying on a bare name
            // being found on PATH.
            string systemFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.System);
            return Path.Combine(systemFolderPath, "msiexec.exe");
        }
    }
}
