/*
 * Imports user32.dll's SetProcessDPIAware so the process can declare itself DPI aware.
 */
namespace MelneRia
{
    using System.Runtime.InteropServices;

    internal class DpiHandler
    {
        [DllImport("user32.dll")]
        public static extern bool SetProcessDPIAware();
    }
}
