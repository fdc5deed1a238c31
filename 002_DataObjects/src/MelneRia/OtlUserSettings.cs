using System;
using Microsoft.Office.Core;
using System.Reflection;
using Microsoft.Win32;
using System.Globalization;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using DataObjects;
using log4net;

namespace MelneRia
{

    /// <summary>
    /// Per-user settings are string values under HKCU\Software\MelneRia, while the installation ID
    /// lives in a file shared by all accounts. Every setter writes REG_SZ through SetOtlSetting.
    /// Every getter falls back to its own default when the key or value is missing or empty.
    /// </summary>
    public static class OtlUserSettings
    {
        /// <summary>
        /// Registry key where OTL settings are stored:
        /// 
        /// HKEY_CURRENT_USER\Software\MelneRia
        /// </summary>
        public const string OtlRegKey = "Software\\MelneRia";

        /// <summary>
        /// Name of setting defining whether the user should get a warning
        /// when trying to activate the ribbon
        /// </summary>
        private const string SettingsShowEnableRibbonWarning = "ShowEnableRibbonWarning";

        /// <summary>
        /// These strings are the registry value names. Renaming one orphans values already stored,
        /// and its getter then returns the default.
        /// </summary>
        private const string SettingsIsFirstRun = "FirstRun";
        private const string SettingsFirstTimelineDate = "FirstTimelineCreated";
        private const string SettingsShowTaskPaneVideoPlayButton = "ShowTaskPaneTutorialVideo";
        private const string SettingsEuropeanDateFormat = "EuropeanDateFormat";
        private const string SettingsShowOverlapWarning = "ShowOverlapWarning";
        private const string SettingsAutomaticallyCheckForUpdates = "AutomaticallyCheckForUpdates";
        private const string SettingsCheckForNextUpdateDate = "CheckForNextUpdate";
        private const string InstallationIdRegistryKey = "InstallationId";
        private const string SettingsSendUsageCounters = "SendUsageCounters";
        private const string SettingsLastUsedStyleDialogTabIndex = "LastUsedStyleDialogTabIndex";
        private const string SettingsFirstTutorialWatched = "IsFirstTutorialWatched";
        private const string SettingsAutomaticallyShowTaskPaneWhenCreatingOrEditingATaskPane = "AutomaticallyShowTaskPaneWhenCreatingOrEditingATaskPane";
        private const string SettingsWorkingDays = "WorkingDays";
        private const string SettingsIncludeNonWorkingDaysInTasksDuration = "IncludeNonWorkingDaysInTasksDuration";
        private const string SettingsShowMilestoneTooltip = "ShowMilestoneTooltip";
        private const string SettingsShowTaskTooltip = "ShowTaskTooltip";
        private const string SettingsTaskPaneWidth = "TaskPaneWidth";
        private const string SettingsTaskPaneHeight = "TaskPaneHeight";
        private const string SettingsTaskPanePosition = "TaskPanePosition";
        private const string SettingsTimelineCreatedOnPlusActivatedFirst = "TimelineCreatedOnPlusActivatedFirst";

        private static Guid _installationId;

        public static ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Make sure the HKCU user key exsits and is setup with defaults
        /// </summary>
        public static void EnsureUserSettingsExist()
        {
            // Defaults are written only when the whole key is absent. If the key exists but a
            // value is missing, nothing is added here and the getter's own default applies. That
            // default can differ from the value written below: FirstTutorialWatched is written
            // False but reads as true when missing.
            if (OtlRegKeyExists())
            {
                return;
            }

            // The key must exist before the writable OpenSubKey below, which returns null for a
            // missing key.
            EnsureOtlUserSettingsRegKeyExists();

            using (var settingsKey = Registry.CurrentUser.OpenSubKey(OtlRegKey, true))
            {
                if (settingsKey == null)
                {
                    Logger.Warn("Cannot open user settings registry key under HKCU!");
                    return;
                }
                Logger.Info("Setting default settings values");

                // This is stored as the text True or False, the same form bool.ToString() gives in
                // SetOtlSetting, so initial and later values look alike.
                settingsKey.SetValue(SettingsEuropeanDateFormat, (Utils.GetUseEuropeanDateFormatBasedOnCurrentCulture() ? "True" : "False"));
                settingsKey.SetValue(SettingsIsFirstRun, ("True"));
                settingsKey.SetValue(SettingsShowOverlapWarning, ("True"));
                settingsKey.SetValue(SettingsShowEnableRibbonWarning, ("True"));
                settingsKey.SetValue(SettingsAutomaticallyCheckForUpdates, ("True"));
                settingsKey.SetValue(SettingsSendUsageCounters, ("True"));
                settingsKey.SetValue(SettingsShowTaskPaneVideoPlayButton, ("True"));
                settingsKey.SetValue(SettingsFirstTutorialWatched, ("False"));
            }

            // Default the update date to today.
            SetCheckForNextUpdateDate(DateTime.Today);
        }

        /// <summary>
        /// Create the OTL's suer settings key
        /// </summary>
        private static void EnsureOtlUserSettingsRegKeyExists()
        {
            if (OtlRegKeyExists())
            {
                return;
            }

            // CreateSubKey opens the key if it already exists, so another process creating it
            // first is not an error.
            var settingsKey = Registry.CurrentUser.CreateSubKey(OtlRegKey);
            if (settingsKey == null)
            {
                Logger.Warn("Cannot create OTL registry key in HKCU!");
                return;
            }
        }

        /// <summary>
        /// Check the OTL user settings regkey exists
        /// </summary>
        private static bool OtlRegKeyExists()
        {
            Logger.InfoFormat("Checking OTL registry key [{0}] exists ...", OtlRegKey);

            using (var settingsKey = Registry.CurrentUser.OpenSubKey(OtlRegKey))
            {
                // OpenSubKey returns null for a missing key. The key is opened read-only here, so
                // this check needs no write access.
                var keyExists = !(settingsKey == null);
                Logger.Info(keyExists ? "Key exists" : "Key does not exist.");
                return keyExists;
            }
        }

        /// <summary>
        /// Generate a new installation ID
        /// </summary>
        /// <returns></returns>
        public static Guid SetInstallationId()
        {
            // Make sure unique installation ID does not already exist
            var guid = GetInstallationId();
            // An ID already cached or read from the file is returned as is, so a readable ID is
            // never replaced by a new GUID.
            if (guid != Guid.Empty)
            {
                return guid;
            }

            // Generate new ID
            guid = Guid.NewGuid();

            // Make sure file is readable by all so all Windows account on the same device 
            // can find the installation ID once created
            var filename = GetAppDataInstallIdFilePath();
            // The file sits under CommonApplicationData, which is shared by every Windows account.
            // Guid.ToString() writes the hyphenated form that Guid.TryParse in GetInstallationId
            // reads back.
            File.WriteAllText(filename, guid.ToString());
            // The ACL can only be changed once the file exists. The Read rule is added to the
            // file's existing ACL rather than replacing it.
            GrantReadRightToEveryone(filename);

            _installationId = guid;

            return guid;
        }

        /// <summary>
        /// Read the installation ID from the installation info file
        /// </summary>
        /// <returns></returns>
        public static Guid GetInstallationId()
        {
            // Guid.Empty means not loaded yet. Once the cache is non-empty, the file is not read
            // again in this process, even if it changes on disk.
            if (_installationId != Guid.Empty)
            {
                return _installationId;
            }

            // Try to read the existing ID from the installation info file
            var guid = Guid.Empty;

            var filename = GetAppDataInstallIdFilePath();
            if (File.Exists(filename))
            {
                var strGuid = File.ReadAllText(filename);
                // Unparsable text leaves guid as Guid.Empty. The cache stays empty, so the file is
                // re-read on every call, and SetInstallationId would overwrite it with a new ID.
                Guid.TryParse(strGuid, out guid);

                _installationId = guid;
            }

            return guid;
        }

        /// <summary>
        /// GetAppDataInstallIdFilePath
        /// </summary>
        /// <returns></returns>
        private static string GetAppDataInstallIdFilePath()
        {
            var root = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            // The file path resolves to CommonApplicationData\MelneRia\2013\installid.dat.
            var baseDir = Path.Combine(root, "MelneRia", "2013");

            // Set up directory
            Directory.CreateDirectory(baseDir);

            // CreateDirectory above runs on every call, including plain reads, and does nothing if
            // the folder already exists.
            return Path.Combine(baseDir, "installid.dat");
        }


        /// <summary>
        /// GrantReadRightToEveryone
        /// </summary>
        /// <param name="filename"></param>
        private static void GrantReadRightToEveryone(string filename)
        {
            // WorldSid is the Everyone group. A well-known SID of this type needs no domain SID,
            // hence null.
            var everyoneAccount = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
            // This grants Read only; any other rights come from whatever ACL the file already has.
            var addAccessRule = new FileSystemAccessRule(everyoneAccount, FileSystemRights.Read, AccessControlType.Allow);
            var securityRule = File.GetAccessControl(filename);
            securityRule.AddAccessRule(addAccessRule);
            File.SetAccessControl(filename, securityRule);
        }

        /// <summary>
        /// Get the last used tab index in the style dialog
        /// </summary>
        public static int GetLastUsedStyleDialogTabIndex()
        {
            return GetOtlSettingInt(SettingsLastUsedStyleDialogTabIndex, 0);
        }

        /// <summary>
        /// Get the value of SettingsShowOverlapWarning
        /// </summary>
        public static bool GetShowOverlapWarning()
        {
            return GetOtlSettingBool(SettingsShowOverlapWarning, false);
        }

        /// <summary>
        /// Get the value of SettingsShowEnableRibbonWarning
        /// </summary>
        public static bool GetShowEnableRibbonWarning()
        {
            return GetOtlSettingBool(SettingsShowEnableRibbonWarning, false);
        }

        /// <summary>
        /// Get Whether to exclude non working days in a task stats (duration)
        /// </summary>
        public static bool GetIncludeNonWorkingDaysInTasksDuration(bool isPlusEdition)
        {
            // Always true in Free edition, as it's deactivated
            return !isPlusEdition || GetOtlSettingBool(SettingsIncludeNonWorkingDaysInTasksDuration, false);
        }

        /// <summary>
        /// Get the 'first run' setting
        /// </summary>
        public static bool GetIsFirstRun()
        {
            // A missing value reads as false, while first setup writes True.
            return GetOtlSettingBool(SettingsIsFirstRun, false);
        }

        /// <summary>
        /// Get the 'SettingsFirstTimelineDate' settings: indicates whether this is the
        /// first time the user is creating a timeline
        /// </summary>
        public static bool GetFirstTimelineDate()
        {
            // This stays true until SetFirstTimelineDate stores 1. A missing value reads as 0, so
            // it counts as the first timeline.
            return GetOtlSettingInt(SettingsFirstTimelineDate) != 1;
        }

        /// <summary>
        /// Get the 'SettingsTimelineCreatedOnPlusActivatedFirst' settings: is the first ever timeline being created
        /// when Plus edition is activated
        /// </summary>
        public static bool GetTimelineCreatedOnPlusActivatedFirst()
        {
            // Only exactly 1 counts as true. The setter accepts any int, so a stored 2 reads as
            // false.
            return GetOtlSettingInt(SettingsTimelineCreatedOnPlusActivatedFirst, 0) == 1;
        }

        /// <summary>
        /// Get the 'first tutorial was watched'
        /// </summary>
        public static bool IsFirstTutorialWatched()
        {
            // A missing value reads as watched (true), but EnsureUserSettingsExist writes False,
            // so a fresh setup reads false.
            return GetOtlSettingBool(SettingsFirstTutorialWatched, true);
        }

        /// <summary>
        /// Get the setting corresponding to settingName as a boolean
        /// </summary>
        private static bool GetOtlSettingBool(string settingName, bool defaultValue=false)
        {
            var strValue = GetOtlSettingString(settingName);
            // A missing key, a missing value or an empty string all give defaultValue; any other
            // text goes to Utils.StringToBool. The setters write True or False.
            return string.IsNullOrEmpty(strValue) ? defaultValue : Utils.StringToBool(strValue);
        }

        /// <summary>
        /// Get the setting corresponding to settingName as an int
        /// </summary>
        private static int GetOtlSettingInt(string settingName, int defaultValue = 0)
        {
            var strValue = GetOtlSettingString(settingName);
            if (!string.IsNullOrEmpty(strValue))
            {
                // Non-empty text goes to Utils.StringToInt with the same default.
                return Utils.StringToInt(strValue, defaultValue);
            }

            return defaultValue;
        }

        /// <summary>
        /// GetOTLSetting
        /// </summary>
        private static string GetOtlSettingString(string settingName)
        {
            using (var settingsKey = Registry.CurrentUser.OpenSubKey(OtlRegKey))
            {
                    if (settingsKey == null)
                    {
                        return null;
                    }
                    // GetValue returns null for a missing value. The cast expects a string value,
                    // which is what SetOtlSetting always writes (RegistryValueKind.String); a
                    // DWORD stored by other means would throw InvalidCastException.
                    return (string) settingsKey.GetValue(settingName);
                }
            }

        /// <summary>
        /// Set SettingsShowEnableRibbonWarning
        /// </summary>
        public static void SetShowEnableRibbonWarning(bool value)
        {
            SetOtlSetting(SettingsShowEnableRibbonWarning, value);
        }

        /// <summary>
        /// Set value of SettingsShowOverlapWarning
        /// </summary>
        public static void SetShowOverlapWarning(bool value)
        {
            SetOtlSetting(SettingsShowOverlapWarning, value);
        }

        /// <summary>
        /// Set the SettingsAutomaticallyCheckForUpdates flag
        /// </summary>
        public static void SetCheckAutomaticUpdates(bool value)
        {
            SetOtlSetting(SettingsAutomaticallyCheckForUpdates, value);
        }

        /// <summary>
        /// Set the SettingsSendUsageCounters flag
        /// </summary>
        public static void SetCheckSendUsageCounters(bool value)
        {
            SetOtlSetting(SettingsSendUsageCounters, value);
        }

        /// <summary>
        /// Set Whether to exclude non working days in a task stats (duration)
        /// </summary>
        public static void SetIncludeNonWorkingDaysInTasksDuration(bool value)
        {
            SetOtlSetting(SettingsIncludeNonWorkingDaysInTasksDuration, value);
        }


        /// <summary>
        /// SetOTLSetting
        /// </summary>
        private static void SetOtlSetting(string settingName, object value)
        {
            // If the key is missing, the write is dropped with only a warning, so setters called
            // before EnsureUserSettingsExist store nothing.
            using (var settingsKey = Registry.CurrentUser.OpenSubKey(OtlRegKey, true))
            {
                if (settingsKey == null)
                {
                    Logger.Warn("Cannot write setting to registry.");
                    return;
                }
                Logger.InfoFormat("Storing setting {0}, new value {1}", settingName, value);
                // Every value, bool or int, is stored as its ToString() text: true becomes True
                // and 280 becomes 280. A null value throws NullReferenceException.
                settingsKey.SetValue(settingName, value.ToString(), RegistryValueKind.String);
            }
        }
    
        /// <summary>
        /// Set the 'first time' setting
        /// </summary>
        public static void SetIsFirstRun(bool value)
        {
            SetOtlSetting(SettingsIsFirstRun, value);
        }

        /// <summary>
        /// Set whether the first tutorial was watched
        /// </summary>
        public static void SetIsFirstTutorialWatched(bool value)
        {
            SetOtlSetting(SettingsFirstTutorialWatched, value);
        }

        /// <summary>
        /// Set the proper european date format corresponding to the current culture
        /// </summary>
        public static void SetEuropeanDateFormatFromCurrentCulture()
        {
            // This writes True or False from the current culture, overwriting any choice made
            // through SetUseEuropeanDateFormat.
            SetOtlSetting(SettingsEuropeanDateFormat, Utils.GetUseEuropeanDateFormatBasedOnCurrentCulture());
        }

        /// <summary>
        /// Get the setting that tells us whether to use the etropean date format for hte timeline dates
        /// </summary>
        public static bool GetUseEuropeanDateFormat()
        {
            // A missing value reads as false, which selects the US lists, until
            // EnsureUserSettingsExist stores the culture-based value.
            return GetOtlSettingBool(SettingsEuropeanDateFormat);
        }

        /// <summary>
        /// Sets the european date format flag
        /// </summary>
        public static void SetUseEuropeanDateFormat(bool newValue)
        {
            SetOtlSetting(SettingsEuropeanDateFormat, newValue);
        }

        /// <summary>
        /// Are we automatically checking for updates at startup 
        /// </summary>
        public static bool GetAutomaticallyCheckForUpdates()
        {
            return GetOtlSettingBool(SettingsAutomaticallyCheckForUpdates);
        }

        /// <summary>
        /// Send user tracking counters
        /// </summary>
        public static bool GetSendUsageCounters()
        {
            return GetOtlSettingBool(SettingsSendUsageCounters);
        }

        /// <summary>
        /// Get the next update check date
        /// </summary>
        public static DateTime GetCheckForNextUpdateDate()
        {
            var strValue = GetOtlSettingString(SettingsCheckForNextUpdateDate);
            // A missing value, like an unparsable one below, returns the current time.
            if (string.IsNullOrEmpty(strValue))
            {
                return DateTime.Now;
            }

            var result = DateTime.Now;
            // InvariantCulture with RoundtripKind reads back the O-format text from
            // SetCheckForNextUpdateDate with its original DateTimeKind, whatever the current
            // locale.
            var success = DateTime.TryParse(strValue, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out result);
            if(!success)
            {
                return DateTime.Now;
            }
            
            return result;
        }

        /// <summary>
        /// Set new last version check date in the registry
        /// </summary>
        /// <param name="nextCheckDate"></param>
        public static void SetCheckForNextUpdateDate(DateTime nextCheckDate)
        {
            // Convert date time to a roundtrip-formatted string to be sure we get exactly the same date time when reading
            // in a different locale
            var strDate = nextCheckDate.ToString("O", CultureInfo.InvariantCulture);
            SetOtlSetting(SettingsCheckForNextUpdateDate, strDate);
        }

        /// <summary>
        /// Set the last used tab index in the style dialog
        /// </summary>
        public static void SetLastUsedStyleDialogTabIndex(int value)
        {
            SetOtlSetting(SettingsLastUsedStyleDialogTabIndex, value);
        }

        /// <summary>
        /// Get whether to automatically display task pane when creating or editing a task pane
        /// </summary>
        /// <returns></returns>
        public static bool GetAutomaticallyShowTaskPaneWhenCreatingOrEditingATaskPane()
        {
            // A missing value reads as true, unlike most flags here.
            return GetOtlSettingBool(SettingsAutomaticallyShowTaskPaneWhenCreatingOrEditingATaskPane, true);
        }

        /// <summary>
        /// Set whether to automatically display task pane when creating or editing a task pane
        /// </summary>
        public static void SetAutomaticallyShowTaskPaneWhenCreatingOrEditingATaskPane(bool value)
        {
            SetOtlSetting(SettingsAutomaticallyShowTaskPaneWhenCreatingOrEditingATaskPane, value);
        }

        /// <summary>
        /// Whether to display or not the tooltip when the mouse is over a milestone
        /// </summary>
        /// <returns></returns>
        public static void SetShowMilestoneTooltip(bool value)
        {
            // This is stored as 1 or 0, not True or False, to match the int read in
            // GetShowMilestoneTooltip.
            SetOtlSetting(SettingsShowMilestoneTooltip, value ? 1 : 0);
        }

        /// <summary>
        /// Get whether to display or not the tooltip when the mouse is over a milestone
        /// </summary>
        public static bool GetShowMilestoneTooltip()
        {
            // A missing value gives 1, so the tooltip shows by default; any value above 0 means
            // shown.
            return GetOtlSettingInt(SettingsShowMilestoneTooltip, 1) > 0;
        }

        /// <summary>
        /// Whether to display or not the tooltip when the mouse is over a task
        /// </summary>
        public static void SetShowTaskTooltip(bool value)
        {
            SetOtlSetting(SettingsShowTaskTooltip, value ? 1 : 0);
        }

        /// <summary>
        /// Get whether to display or not the tooltip when the mouse is over a task
        /// </summary>
        public static bool GetShowTaskTooltip()
        {
            // This works like the milestone tooltip: the default is 1, and any value above 0 means
            // shown.
            return GetOtlSettingInt(SettingsShowTaskTooltip, 1) > 0;
        }

        public static int GetWorkingDays()
        {
            var defaultValue = WorkingDaysManager.DefaultWorkingDays;
            // A missing value falls back to WorkingDaysManager.DefaultWorkingDays, stored and read
            // as its int value.
            return GetOtlSettingInt(SettingsWorkingDays, (int) defaultValue);
        }

        public static void SetWorkingDays(int value)
        {
            SetOtlSetting(SettingsWorkingDays, value);
        }

        public static void SetTaskPaneWidth(int width)
        {
            SetOtlSetting(SettingsTaskPaneWidth, width);
        }

        public static void SetTaskPaneHeight(int height)
        {
            SetOtlSetting(SettingsTaskPaneHeight, height);
        }

        public static int GetTaskPaneWidth()
        {
            return GetOtlSettingInt(SettingsTaskPaneWidth, 280);
        }

        public static int GetTaskPaneHeight()
        {
            return GetOtlSettingInt(SettingsTaskPaneHeight, 280);
        }

        public static MsoCTPDockPosition GetTaskPanePosition()
        {
            // The enum is stored as its int and cast back without a range check, so only values
            // written by SetTaskPanePosition map to a defined position. A missing value gives the
            // right-docked position.
            return (MsoCTPDockPosition)GetOtlSettingInt(SettingsTaskPanePosition, (int) MsoCTPDockPosition.msoCTPDockPositionRight);
        }

        public static void SetTaskPanePosition(MsoCTPDockPosition value)
        {
            SetOtlSetting(SettingsTaskPanePosition, (int) value);
        }

        /// <summary>
        /// Set the 'FirstTimelineDate' setting
        /// </summary>
        public static void SetFirstTimelineDate()
        {
            // This always stores 1, which GetFirstTimelineDate treats as no longer first; nothing
            // here resets it.
            SetOtlSetting(SettingsFirstTimelineDate, 1);
        }

        /// <summary>
        /// Set the 'SettingsTimelineCreatedOnPlusActivatedFirst' setting
        /// </summary>
        public static void SetTimelineCreatedOnPlusActivatedFirst(int value)
        {
            SetOtlSetting(SettingsTimelineCreatedOnPlusActivatedFirst, value);
        }

        /// <summary>
        /// Hide the tutorial video in the taskpane
        /// </summary>
        public static void SetTaskPaneTutorialVideoDisplay()
        {
            // This always writes False: despite the name, it only hides the tutorial video.
            SetOtlSetting(SettingsShowTaskPaneVideoPlayButton, false);
        }

        /// <summary>
        /// Get whether to show or not the task pane tutorial video
        /// </summary>
        public static bool GetShowTaskPaneTutorialVideo()
        {
            // A missing value reads as false, while EnsureUserSettingsExist writes True on first
            // setup.
            return GetOtlSettingBool(SettingsShowTaskPaneVideoPlayButton);
        }
    }
}
