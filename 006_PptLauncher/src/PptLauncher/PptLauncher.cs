/*
 * Holds the program's entry point: Main receives the command-line arguments and returns at once,
 * so starting the process does no work and exits normally.
 */
using CommandLine;
using LogicNP.CryptoLicensing;
using System.Windows.Forms;

using log4net;
using log4net.Config;
using System.Management;

using TaskScheduler;


namespace PptLauncher
{
    class PptLauncher
    {
        #region entryPoint
        //////////////////////////////////////////////////
        //                   入口程序                   //
        //////////////////////////////////////////////////
        static void Main(string[] args)
        {
        }
        #endregion
    }
}
