/*
 * Parses the command-line arguments into Options and, when a license key is given, runs activation
 * and logs the outcome. On an error or an invalid key, it also calls
 * CreateAutomaticActivationCommand with the same key. ConfigureLoggerFileFullPath is called before
 * any message is logged. A simulated failure skips DoActivate, waits five seconds and then takes
 * the same error path as a real failure.
 */
using log4net;
using System.Reflection;
using System.Threading;
using CommandLine;
using OtlLicenseManagement;
using static MelneRia.Utils;
using static OtlLicenseManagement.LicenseManager;

namespace LkUtil
{
    class Program
    {
        public static ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        static void Main(string[] args)
        {
            ConfigureLoggerFileFullPath("LkUtil.log", false);

            Logger.Info("Application started.");

            Options options = new Options();
            CommandLineParser parser = new CommandLineParser();
            parser.ParseArguments(args, options);

            // Without a key there is nothing to activate, so SimulateFailure on its own has no
            // effect, because ActivateAddin only runs from here.
            if (!string.IsNullOrEmpty(options.LicenseKey))
            {
                ActivateAddin(options);
            }
            else
            {
                Logger.Info("No command line info, nothing to process.");
            }

            Logger.Info("Application finished.");
        }

        private static void ActivateAddin(Options options)
        {
            Logger.Info("Attempting to execute command ...");

            string errorInfo = string.Empty;
            // Starting at ActivationError lets the simulated-failure branch reach the error
            // handling without assigning status.
            ActivationStatus status = ActivationStatus.ActivationError;

            if (options.SimulateFailure)
            {
                Thread.Sleep(5000);
                // status is initialized to ActivationError
            }
            else
            {
                status = DoActivate(options.LicenseKey, ref errorInfo);
            }

            switch (status)
            {
                case ActivationStatus.ActivationOK:
                    Logger.Info("Succeeded.");
                    break;
                case ActivationStatus.ActivationError:
                    HandleActivationError(options, errorInfo);
                    break;
                // An invalid key logs an extra error code and then gets the same handling as a
                // general activation error.
                case ActivationStatus.ActivationKeyInvalid:
                    Logger.Error("LK0001 - Check the key");
                    HandleActivationError(options, errorInfo);
                    break;
                default:
                    Logger.Error("Unknown activation status");
                    break;
            }
        }

        private static void HandleActivationError(Options options, string errorInfo)
        {
            Logger.Info("Failed, error info follows");
            Logger.Info(errorInfo);
            CreateAutomaticActivationCommand(options.LicenseKey);
        }
    }
}
