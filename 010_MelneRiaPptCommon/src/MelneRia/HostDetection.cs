using log4net;
using Microsoft.Office.Interop.PowerPoint;
    
namespace MelneRia
{
    /// <summary>
    /// OldVersion is the zero default, so an unset HostVersion reads as OldVersion.
    /// </summary>
    public enum HostVersion
    {
        OldVersion,
        Office2007,
        Office2010,
        Office2013,
        FutureVersion
    }

    public enum OutlookInstalledStatus
    {
        INSTALLED,      // Outlook is installed
        NOT_INSTALLED,  // Outlook is not installed
        NOT_REACHABLE   // Looks like Outlook is installed, but client computer cannot access the installation (eg. no network connectivity)
    }
}
