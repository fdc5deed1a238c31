/*
 * Declares the two command-line switches: the activation key string and a flag that forces the
 * failure path for testing.
 */
using CommandLine;

namespace LkUtil
{
    public sealed class Options : CommandLineOptionsBase
    {
        [Option("L", "LicenseKey", Required = false, HelpText = "Activation data")]
        public string LicenseKey { get; set; }

        [Option("F", "SimulateFailure", Required = false, HelpText = "Simulate activation failure to test integration with the add-in")]
        public bool SimulateFailure { get; set; }
    }
}
