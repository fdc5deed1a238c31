/*
 * Holds the command-line options for the CommandLine library, currently one optional switch that
 * defaults to false.
 */
using CommandLine;
using CommandLine.Text;

namespace PptLauncher
{
    public sealed class Options : CommandLineOptionsBase
    {
        [Option("I", "NoInitialize", HelpText = "Do not initialize", DefaultValue = false, Required = false)]
        public bool NoInitialize { get; set; }
    }
}
