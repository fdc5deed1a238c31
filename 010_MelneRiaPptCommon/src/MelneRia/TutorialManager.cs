/*
 * Looks in the application's base folder for the demo deck that matches the licence edition and
 * host version. It returns that file's full path, or an empty string when the file is missing.
 */
using System;
using System.IO;
using OtlLicenseManagement;

namespace MelneRia
{
    public static class TutorialManager
    {
        public static string CreateTutorialWorkingCopy()
        {
            string appFilesDir = AppDomain.CurrentDomain.BaseDirectory;
            bool isPlus = LicenseManager.IsPlusEdition();
            
            string fileName = string.Empty;

            // Hosts other than Office2007 use names starting with "Demo Timeline"; Office2007 puts
            // the edition first.
            if (PptUtils.GetHostVersion() != HostVersion.Office2007)
            {
                fileName = isPlus ? "Demo Timeline Plus Edition.pptx" : "Demo Timeline Free Edition.pptx";
            }
            else
            {
                fileName = isPlus ? "Plus Edition Demo Timeline.pptx" : "Free Edition Demo Timeline.pptx";
            }

            string demoFilePath = Path.Combine(appFilesDir, fileName);

            if (File.Exists(demoFilePath))
            {
                return demoFilePath;
            }

            return string.Empty;
        }
    }
}
