/*
 * Starts PowerPoint with the MelneRia add-in ready to load. Main logs, parses the command line,
 * starts a separate startup helper without waiting for it, and then, unless NoInitialize is set,
 * makes sure a license file exists and writes the add-in's 64-bit registry entry. Finally it
 * locates POWERPNT.EXE through Windows Installer component GUIDs and blocks Office 2007 builds
 * known to lack Service Pack 3. It then starts PowerPoint either directly or, for an
 * administrator, through one-shot Task Scheduler tasks that run as each interactive user. The
 * detected PowerPoint flavour and path are cached in a static field that the Office 2007 check
 * reads, so detection must run before that check.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text;
using Microsoft.Win32;
using CommandLine;
using CommandLine.Text;
using log4net;
using LogicNP.CryptoLicensing;
using MelneRia;
using OtlLicenseManagement;
using PptLauncher.Properties;

namespace PptLauncher
{
    static class Program
    {
        /// <summary>
        /// Logger named after the declaring type, so log entries from this class carry the Program
        /// type name.
        /// </summary>
        public static ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private const string BrabetroMsgBoxTitle = "MelneRia Error";
        private const string Office2007SP3DownloadLink = "http://www.microsoft.com/download/details.aspx?id=27838";

        /// <summary>
        /// Maps Windows Installer component GUIDs to the PowerPoint flavour they identify;
        /// GetPptExeFullPath probes them in enumeration order and the first installed one wins.
        /// </summary>
        private static readonly Dictionary<string, PowerPointTypes> OfficeComponentGuids = new Dictionary<string, PowerPointTypes>
            {
                {"{258D5292-6DDA-4B39-B301-58405FA16638}", PowerPointTypes.PPT2013_32},
                {"{8C1B8825-A280-4657-A7B8-8172C553A4C4}", PowerPointTypes.PPT2013_64},
                {"{E72E0D20-0D63-438B-BC71-92AB9F9E8B54}", PowerPointTypes.PPT2010_32},
                {"{EE8D8E0A-D905-401D-9BC3-0D20156D5E30}", PowerPointTypes.PPT2010_64},
                {"{0638C49D-BB8B-4CD1-B191-053E8F325736}", PowerPointTypes.PPT2007}
            };

        /// <summary>
        /// Known PowerPoint 2007 file versions and the service pack each denotes; a version missing
        /// from this table is not treated as an error.
        /// </summary>
        private static readonly Dictionary<string, string> Office2007SPVersions = new Dictionary<string, string>
            {
                {"12.0.4518.1014", "Original"},
                {"12.0.6211.1000", "SP1"},
                {"12.0.6425.1000", "SP2"},
                {"12.0.6600.1000", "SP3"}
            };

        /// <summary>
        /// Windows Installer install states that GetComponentInstallationFolder treats as "not
        /// installed"; every other return value is taken as success.
        /// </summary>
        private const int INSTALLSTATE_UNKNOWN = -1;
        private const int INSTALLSTATE_ABSENT = 2;

        private static readonly string NoSP3InstalledException = "It looks like you have Office 2007 installed but Service Pack 3 was not detected."
            + Environment.NewLine
            + "MelneRia requires Office 2007 with Service Pack 3 in order to function properly."
            + Environment.NewLine
            + Environment.NewLine
            + "Would you like to visit the download page for Office 2007 Service Pack 3?";

        /// <summary>
        /// Cache filled by GetPptExeFullPath and read by Office2007SP3NotInstalled; its key stays
        /// at the enum default (PPT2013_32) until a component is found.
        /// </summary>
        private static KeyValuePair<PowerPointTypes, string> _installedTypePathPair;

        [STAThread]
        private static void Main(string[] args)
        {
            // Logging is configured before anything else so that every later step, including
            // argument parsing failures, can be logged.
            Utils.ConfigureOtlLogger(true);
            Utils.ConfigureLoggerFileFullPath("PptLauncher.log", false);

            Logger.Info("Application started.");

            Options commandLineOptions = new Options();
            CommandLineParser parser = new CommandLineParser();
            // The parse result is not inspected; fields of Options that were not supplied keep
            // their defaults, so NoInitialize is false unless passed.
            parser.ParseArguments(args, commandLineOptions);

            //Setup WPF
            LaunchWpfOptimizer();

            // NoInitialize skips both the license check and the registry patch but still launches
            // PowerPoint.
            if (!commandLineOptions.NoInitialize)
            {
                //Checks for license.
                EnsureLicenseExists();

                //Fix 64bit registry
                Fix64BitRegistry();
            }

            //Launch PowerPoint
            LaunchPowerPoint();

            Logger.Info("Application finished.");
        }

        /// <summary>
        /// Windows Installer lookup of a component's key path; bufferSize is in characters, is
        /// passed in as the capacity and receives the path length on return.
        /// </summary>
        [DllImport("msi.dll")]
        private static extern int MsiLocateComponent(string szComponent, StringBuilder path, ref uint bufferSize);


        /// <summary>
        /// On 64-bit Windows, registers the add-in under the 64-bit view of HKLM so a 64-bit
        /// PowerPoint finds it; on 32-bit Windows it returns at once.
        /// </summary>
        private static void Fix64BitRegistry()
        {
            if (!Environment.Is64BitOperatingSystem)
            {
                return;
            }

            Logger.Info("Patching add-in registry in case Office x64 is run ...");

            try
            {
                // Registry64 is requested explicitly because a 32-bit process would otherwise be
                // redirected to the WOW6432Node view that 64-bit Office does not read.
                using (RegistryKey localMachine32_64BitView = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                {
                    // CreateSubKey opens the key if it already exists, so repeated runs overwrite
                    // the same values rather than failing.
                    using (RegistryKey createdKey = localMachine32_64BitView.CreateSubKey(@"Software\Microsoft\Office\PowerPoint\Addins\MelneRia"))
                    {
                        createdKey.SetValue(@"Description", @"Timeline Maker for PowerPoint - http://www.addin-vendor.example");
                        createdKey.SetValue(@"FriendlyName", @"MelneRia 2013");
                        createdKey.SetValue(@"LoadBehavior", (int)OfficeAddinLoadBehavior.LoadAtStartup);
                        string brabetroBaseDir = AppDomain.CurrentDomain.BaseDirectory;
                        string vstoLocation = Path.Combine(brabetroBaseDir, "MelneRia.vsto");
                        vstoLocation = @"file:///" + vstoLocation + @"|vstolocal";
                        createdKey.SetValue(@"Manifest", vstoLocation);
                    }
                }

                Logger.Info("Patching done");

            }
            catch (Exception ex)
            {
                // Any failure, such as missing rights to write under HKLM, is only logged, so
                // PowerPoint is still launched afterwards.
                Logger.Error("Cannot patch registry, add-in may not load", ex);
            }
        }

        /// <summary>
        /// Writes the embedded trial license when no license file exists or the existing one is
        /// unusable, then widens the file's permissions.
        /// </summary>
        private static void EnsureLicenseExists()
        {
            //Ensure Brabetro.lic Exists
            string licFilePath = Utils.GetLicenseFilePath();

            if (!File.Exists(licFilePath))
            {
                //file does not exist
                WriteLicenseFile(licFilePath);
            }
            else
            {
                //existing license file. Check:
                CryptoLicense lic = GetCurrentLicense(licFilePath);

                switch (lic.Status)
                {
                    // An exceeded usage-days status keeps the current file unchanged.
                    case LicenseStatus.UniqueUsageDaysExceeded:
                        break;
                    case LicenseStatus.Valid:
                        OtlLicenseStatus featureRst = OtlLicenseManagement.LicenseManager.CheckLicenseFeatures(lic);

                        // Taken together, these conditions rewrite the file only when the feature
                        // check reports ContainsOldFeatures; ContainsNoFeatures and any other
                        // result leave a valid license in place.
                        if ((featureRst == OtlLicenseStatus.ContainsOldFeatures || featureRst == OtlLicenseStatus.ContainsNoFeatures)
                            && featureRst != OtlLicenseStatus.ContainsNoFeatures)
                        {
                            WriteLicenseFile(licFilePath);
                        }
                        break;
                    // Any other status replaces the file with the trial license.
                    default:
                        WriteLicenseFile(licFilePath);
                        break;
                }
            }

            //Grants Write right to everyone to the file so that allow background license check process to save license information after the server check
            Utils.GrantWriteRightsToEveryone(licFilePath);
        }

        /// <summary>
        /// Loads the license from Utils.GetLicenseFilePath(), not from the path argument,
        /// configured with the validation key and activation service URL.
        /// </summary>
        private static CryptoLicense GetCurrentLicense(string path)
        {
            CryptoLicense cryptoLicense = new CryptoLicense(LicenseStorageMode.ToFile, Utils.GetLicenseFilePath(), "YOUR_LICENSE_VALIDATION_KEY")
                {
                    LicenseServiceURL = "https://activation.example/Service.asmx"
                };

            cryptoLicense.Load();
            return cryptoLicense;
        }

        /// <summary>
        /// FileMode.Create truncates an existing file, and BinaryWriter.Write(byte[]) writes the
        /// raw bytes with no length prefix, so the file becomes an exact copy of the embedded trial
        /// resource.
        /// </summary>
        private static void WriteLicenseFile(string licFilePath)
        {
            byte[] fileResourceBytes = Resources.MelneRia_Trial;

            using (FileStream fs = new FileStream(licFilePath, FileMode.Create))
            {
                using (BinaryWriter writer = new BinaryWriter(fs))
                {
                    writer.Write(fileResourceBytes);
                }
            }
        }

        /// <summary>
        /// Starts the helper from the executable's own folder and does not wait for it; a missing
        /// file or a start failure is only logged.
        /// </summary>
        private static void LaunchWpfOptimizer()
        {
            string currentFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string wpfOptimizerPath = Path.Combine(currentFolder, @"MelneRiaStartUp.exe");

            try
            {
                Logger.InfoFormat("Attempting to launch WPF initializer application from {0}", wpfOptimizerPath);
                // ReSharper disable once UnusedVariable
                Process process = Process.Start(wpfOptimizerPath);
                Logger.InfoFormat("WPF initializer launched");
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Runs every launch step inside one try block, so an exception anywhere becomes a warning
        /// box asking the user to start PowerPoint manually.
        /// </summary>
        private static void LaunchPowerPoint()
        {
            Logger.Info("Attempting to launch PowerPoint");

            try
            {
                // This call also fills _installedTypePathPair, which Office2007SP3NotInstalled
                // relies on next.
                string pptFullPath = GetPptExeFullPath();

                if (string.IsNullOrEmpty(pptFullPath))
                {
                    Logger.Warn(@"Cannot detect PPT installation folder.");

                    string errorMsg = @"Cannot find PowerPoint executable, please manually launch PowerPoint";

                    OtlMessageBox.WarnMsg(errorMsg);

                    return;
                }

                // Installer can report a key path for a component whose file is gone; this case is
                // logged without a message box.
                if (!File.Exists(pptFullPath))
                {
                    Logger.Error("Warning, POWERPNT.EXE full path reported by system does not exist, cannot launch");
                    return;
                }

                if (Office2007SP3NotInstalled(pptFullPath))
                {
                    Logger.Error("Office 2007 without Service Pack 3 detected. Exiting...");
                    return;
                }

                Logger.InfoFormat("Attempting to launch PowerPoint ({0})", pptFullPath);

                //Start Powerpoint as administrator
                if (UserIsAdministrator())
                {
                    LaunchPowerPointFromScheduler();
                }
                else
                {
                    Logger.Info("Trying to launch PowerPoint with Process.Start and Standard rights.");
                    // ReSharper disable once UnusedVariable
                    Process process = Process.Start(pptFullPath);
                }

                Logger.InfoFormat("PowerPoint started.");
            }
            catch (Exception ex)
            {
                Logger.Error("Cannot launch PPT! Exception: ", ex);

                string msg = "An error occured while trying to start PowerPoint. Please try to start PowerPoint manually." + Environment.NewLine +
                             "Reason:" + ex.Message;

                OtlMessageBox.WarnMsg(msg);
            }
        }

        /// <summary>
        /// Returns true and shows the SP3 prompt only for a detected PowerPoint 2007 whose file
        /// version maps to a service pack other than SP3.
        /// </summary>
        private static bool Office2007SP3NotInstalled(string filePath)
        {
            if (_installedTypePathPair.Key != PowerPointTypes.PPT2007)
            {
                return false;
            }

            FileVersionInfo pptFileInfo = FileVersionInfo.GetVersionInfo(filePath);
            
            //If version cannot be found due to some update, return false not to cause trouble
            if (!Office2007SPVersions.ContainsKey(pptFileInfo.FileVersion))
            {
                return false;
            }
            
            // For example, FileVersion "12.0.6425.1000" maps to "SP2", so the dialog is shown and
            // true stops the launch; "12.0.6600.1000" maps to "SP3" and returns false.
            if (Office2007SPVersions[pptFileInfo.FileVersion] != "SP3")
            {
                ShowOffice2007SP3Error();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Offers the SP3 download page; Process.Start on a URL opens it with the default browser,
        /// and answering No just closes the dialog.
        /// </summary>
        private static void ShowOffice2007SP3Error()
        {
            System.Windows.Forms.DialogResult rst = System.Windows.Forms.MessageBox.Show(NoSP3InstalledException, 
                                                                    BrabetroMsgBoxTitle, 
                                                                    System.Windows.Forms.MessageBoxButtons.YesNo, 
                                                                    System.Windows.Forms.MessageBoxIcon.Hand);
            
            if (rst == System.Windows.Forms.DialogResult.Yes)
            {
                Process.Start(Office2007SP3DownloadLink);
            }
        }
            

        /// <summary>
        /// Creates and runs one task per explorer.exe process, so a user owning two such processes
        /// gets two tasks; the current identity is recorded only as the task author.
        /// </summary>
        private static void LaunchPowerPointFromScheduler()
        {
            Logger.Info(@"Trying to launch PowerPoint with TaskScheduler...");

            string adminUser = WindowsIdentity.GetCurrent().Name;

            foreach (string currentUser in GetLoggedInUsers())
            {
                Logger.Info(@"Creating task for user: " + currentUser);
                CreateNewScheduledTaskForUserAndExecute(currentUser, adminUser);
            }
        }

        /// <summary>
        /// Builds a time-triggered task that runs POWERPNT.EXE as the given user with highest
        /// privileges, registers it under a unique name and runs it at once; any COM failure is
        /// logged and the remaining users are still processed.
        /// </summary>
        private static void CreateNewScheduledTaskForUserAndExecute(string currentUser, string adminUser)
        {
            try
            {
                TaskScheduler.TaskScheduler scheduler = new TaskScheduler.TaskScheduler();
                // Null arguments connect to the local Task Scheduler service as the current user.
                scheduler.Connect(null, null, null, null);

                TaskScheduler.ITaskDefinition task = scheduler.NewTask(0);

                task.RegistrationInfo.Author = adminUser;
                task.RegistrationInfo.Description = @"Launches PowerPoint after installing MelneRia 2013.";

                task.Principal.UserId = currentUser;
                task.Principal.RunLevel = TaskScheduler._TASK_RUNLEVEL.TASK_RUNLEVEL_HIGHEST;

                task.Settings.Enabled = true;
                task.Settings.DisallowStartIfOnBatteries = false;
                task.Settings.RunOnlyIfIdle = false;
                task.Settings.StopIfGoingOnBatteries = false;
                task.Settings.WakeToRun = true;
                task.Settings.AllowDemandStart = true;
                task.Settings.StartWhenAvailable = true;
                // PT10S is an ISO 8601 duration: the task is deleted ten seconds after its trigger
                // expires.
                task.Settings.DeleteExpiredTaskAfter = @"PT10S";
                // ReSharper disable once IdentifierTypo
                string powerpntExe = GetPptExeFullPath();
                string workingDir = Path.GetDirectoryName(powerpntExe);
                TaskScheduler.IExecAction action = (TaskScheduler.IExecAction)task.Actions.Create(TaskScheduler._TASK_ACTION_TYPE.TASK_ACTION_EXEC);
                action.Id = @"POWERPNT.EXE";
                action.Path = powerpntExe;
                action.WorkingDirectory = workingDir;
                
                var trigger = task.Triggers.Create(TaskScheduler._TASK_TRIGGER_TYPE2.TASK_TRIGGER_TIME);
                trigger.Enabled = true;
                // The zzz specifier adds the UTC offset, and the invariant culture keeps the
                // separators fixed; the end boundary is 30 seconds after the start.
                trigger.StartBoundary = System.DateTime.Now.ToString("yyyy-MM-ddTHH:mm:sszzz", System.Globalization.CultureInfo.InvariantCulture);
                trigger.EndBoundary = System.DateTime.Now.AddSeconds(30).ToString("yyyy-MM-ddTHH:mm:sszzz", System.Globalization.CultureInfo.InvariantCulture);

                TaskScheduler.ITaskFolder folder = scheduler.GetFolder("\\");
                // A fresh GUID in the name keeps tasks for different users and runs from colliding
                // in the root folder.
                Guid taskName = Guid.NewGuid();

                Logger.Info(@"Trying to register ScheduledTask with name: " + taskName);
                // The TASK_CREATE and TASK_UPDATE flags together create the task or replace one
                // with the same name; the interactive-token logon means it runs only in that
                // user's existing session without a stored password.
                TaskScheduler.IRegisteredTask regTask = folder.RegisterTaskDefinition(@"BRABETRO-" + taskName, task, (int)TaskScheduler._TASK_CREATION.TASK_CREATE | (int)TaskScheduler._TASK_CREATION.TASK_UPDATE, null,
                    null, TaskScheduler._TASK_LOGON_TYPE.TASK_LOGON_INTERACTIVE_TOKEN, "");
                Logger.Info("Successfully registered task: " + taskName);

                // Run starts the task immediately with no parameters, independent of the time
                // trigger.
                regTask.Run(null);
                Logger.Info("Successfully started task: " + taskName);
            }
            catch (Exception e)
            {
                Logger.Error("An error occured while scheduling task. Error: " + e);
            }
        }

        private static IEnumerable<string> GetLoggedInUsers()
        {
            const string objResultSetQuery = "SELECT * FROM Win32_Process WHERE Name = 'explorer.exe'";

            ObjectQuery objResultSet = new ObjectQuery(objResultSetQuery);
            ManagementObjectSearcher objSearcher = new ManagementObjectSearcher(objResultSet);
            ManagementObjectCollection objCollection = objSearcher.Get();

            foreach (ManagementObject mo in objCollection)
            {
                string[] argList = new string[2];
                // GetOwner fills its output arguments in place: index 0 receives the user name and
                // index 1 the domain.
                mo.InvokeMethod("GetOwner", (object[])argList);
                string user = argList[1] + @"\" + argList[0];
                yield return user;
            }
        }

        /// <summary>
        /// Checks the Administrators role of the current token; under UAC a non-elevated token of
        /// an administrator account reports false.
        /// </summary>
        public static bool UserIsAdministrator()
        {
            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            Debug.Assert(identity != null);
            WindowsPrincipal principal = new WindowsPrincipal(identity);
            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }

        /// <summary>
        /// Returns the cached path when the cached flavour is not the enum default; otherwise
        /// probes each component GUID and caches the first hit.
        /// </summary>
        private static string GetPptExeFullPath()
        {
            if (_installedTypePathPair.Key != default(PowerPointTypes))
            {
                return _installedTypePathPair.Value;
            }

            foreach (KeyValuePair<string, PowerPointTypes> guidTypePair in OfficeComponentGuids)
            {
                Logger.Info(@"Checking component with GUID " + guidTypePair.Key + @". Flavor: " + guidTypePair.Value);
                string curInstallPath = GetComponentInstallationFolder(guidTypePair.Key);

                if (string.IsNullOrEmpty(curInstallPath))
                {
                    continue;
                }

                _installedTypePathPair = new KeyValuePair<PowerPointTypes, string>(guidTypePair.Value, curInstallPath);
                return curInstallPath;
            }

            //Cannot determine
            return string.Empty;
        }

        /// <summary>
        /// Returns the component's key path, which callers use as the full path of POWERPNT.EXE, or
        /// an empty string when the component is absent or unknown.
        /// </summary>
        private static string GetComponentInstallationFolder(string componentGuid)
        {
            // Capacity of 1024 characters; the same value is passed as the in/out length.
            const int mBufSize = 1024;
            uint mLength = mBufSize;
            StringBuilder mResult = new StringBuilder(mBufSize);

            int retVal = MsiLocateComponent(componentGuid, mResult, ref mLength);
            Logger.Info(@"MsiLocateComponent returned " + retVal);

            //INSTALLSTATE_UNKNOWN or INSTALLSTATE_ABSENT
            if (retVal == INSTALLSTATE_ABSENT
                || retVal == INSTALLSTATE_UNKNOWN)
            {
                Logger.Info(@"Not installed");
                return string.Empty;
            }

            string foundPath = mResult.ToString();

            Logger.Info(@"Found path:" + foundPath);

            return foundPath;
        }

        /// <summary>
        /// Value 0 is also default(PowerPointTypes), which GetPptExeFullPath reads as "nothing
        /// cached yet".
        /// </summary>
        private enum PowerPointTypes
        {
            PPT2013_32 = 0,
            PPT2013_64 = 1,
            PPT2010_32 = 2,
            PPT2010_64 = 3,
            PPT2007 = 4
        }
    }
}
namespace TaskScheduler
{

    #region Comm

    /// <summary>
    /// Local declarations of the Task Scheduler COM interfaces, marked for type equivalence; each
    /// lists only the members this program calls, bound by their dispatch IDs.
    /// </summary>
    [ComImport]
    [Guid("416D8B73-CB41-4EA1-805C-9BE9A5AC4A74")]
    [TypeIdentifier]
    public interface IRegistrationInfo
    {
        string Description { [DispId(1)][return: MarshalAs(UnmanagedType.BStr)] get; [DispId(1)][param: In, MarshalAs(UnmanagedType.BStr)] set; }
        string Author { [DispId(2)][return: MarshalAs(UnmanagedType.BStr)] get; [DispId(2)][param: In, MarshalAs(UnmanagedType.BStr)] set; }

    }

    [ComImport]
    [Guid("D98D51E5-C9B4-496A-A9C1-18980261CF0F")]
    [TypeIdentifier]
    public interface IPrincipal
    {
        string UserId { [DispId(3)][return: MarshalAs(UnmanagedType.BStr)] get; [DispId(3)][param: In, MarshalAs(UnmanagedType.BStr)] set; }
        _TASK_RUNLEVEL RunLevel { [DispId(6)] get; [DispId(6)][param: In] set; }
    }

    [Guid("9C86F320-DEE3-4DD1-B972-A303F26B061E")]
    [TypeIdentifier]
    [DefaultMember("Path")]
    [ComImport]
    public interface IRegisteredTask
    {
        [DispId(5)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IRunningTask Run([In, MarshalAs(UnmanagedType.Struct)] object @params);
    }

    [ComImport]
    [Guid("02820E19-7B98-4ED2-B2E8-FDCCCEFF619B")]
    [DefaultMember("Item")]
    [TypeIdentifier]
    public interface IActionCollection : System.Collections.IEnumerable
    {
        /// <summary>
        /// Returns the general action interface; for TASK_ACTION_EXEC the caller casts it to
        /// IExecAction.
        /// </summary>
        [DispId(3)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IAction Create([In] _TASK_ACTION_TYPE Type);
    }

    [Guid("4C3D624D-FD6B-49A3-B9B7-09CB3CD3F047")]
    [TypeIdentifier]
    [ComImport]
    public interface IExecAction : IAction
    {
        /// <summary>
        /// Id is a free-form label for the action, Path the program to run and WorkingDirectory the
        /// folder it starts in.
        /// </summary>
        string Id { [DispId(1)][return: MarshalAs(UnmanagedType.BStr)] get; [DispId(1)][param: In, MarshalAs(UnmanagedType.BStr)] set; }
        string Path { [DispId(10)][return: MarshalAs(UnmanagedType.BStr)] get; [DispId(10)][param: In, MarshalAs(UnmanagedType.BStr)] set; }
        string WorkingDirectory { [DispId(12)][return: MarshalAs(UnmanagedType.BStr)] get; [DispId(12)][param: In, MarshalAs(UnmanagedType.BStr)] set; }
    }
    #endregion
}
