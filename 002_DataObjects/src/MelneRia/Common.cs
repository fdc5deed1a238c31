/*
 * Static helpers for a desktop add-in. They point log4net's file appenders at a per-machine data
 * folder, find the license and activation files in that folder, format version strings, and parse
 * settings text and task durations. They also read screen metrics, work out colors, change the
 * add-in's registry load behavior and open a feedback mail in Outlook. GetOtlDataFolderName is the
 * hub: it creates the folder on demand, and the log, the license file and the activation file all
 * live there. Several file and registry helpers catch their failures and write them to the shared
 * Logger instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Repository;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Win32;
using System.Reflection;
using Exception = System.Exception;

namespace MelneRia
{
    public static class Utils
    {
        private const string RMS_VERSION_FORMAT = "{0}.{1:00}.{2:00}.{3:00}";
        private const string STANDARD_VERSION_FORMAT = "{0}.{1:0}.{2:0}.{3:0}";

        /// <summary>
        /// File name of the log, which ConfigureOtlLogger and GetLoggerFullPath place inside the
        /// data folder.
        /// </summary>
        public const string OtlLogName = "Otl.log";
        /// <summary>
        /// Logger named after the Utils type; every helper here that swallows an exception writes
        /// it through this instance.
        /// </summary>
        public static ILog Logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Index values passed to GetDeviceCaps by GetScreenDPI.
        /// </summary>
        public enum DeviceCap
        {
            LOGPIXELSX = 88,   // Logical pixels/inch in X
            LOGPIXELSY = 90,
        }

        /// <summary>
        /// Cache for GetVersionFormat, filled on first use.
        /// </summary>
        private static string _versionFormat;

        /// <summary>
        /// Reads the settings flag only while the cache is null or empty. Later changes to the
        /// setting are not seen until the process restarts.
        /// </summary>
        private static string GetVersionFormat
        {
            get
            {
                if (string.IsNullOrEmpty(_versionFormat))
                {
                    _versionFormat = DataObjects.Properties.Settings.Default.UseRmsVersionFormat
                                         ? RMS_VERSION_FORMAT
                                         : STANDARD_VERSION_FORMAT;
                }
                return _versionFormat;
            }
        }

        /// <summary>
        /// Raw GDI query. hDC must be a live device context, which GetScreenDPI gets from
        /// Graphics.GetHdc.
        /// </summary>
        [DllImport("gdi32.dll", EntryPoint = "GetDeviceCaps", ExactSpelling = true, CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int GetDeviceCaps(IntPtr hDC, int nIndex);

        /// <summary>
        /// Sends the log to the fixed log file name in the data folder. Pass true when another
        /// process must also be able to append to it.
        /// </summary>
        public static void ConfigureOtlLogger(bool grantWriteRights = false)
        {
            ConfigureLoggerFileFullPath(OtlLogName, grantWriteRights);
        }

        /// <summary>
        /// Builds the path only; the folder is created as a side effect, but the file itself may
        /// not exist.
        /// </summary>
        public static string GetLicenseFilePath()
        {
            string otlDataFolderName = GetOtlDataFolderName();
            string licenseFile = Path.Combine(otlDataFolderName, "MelneRia.dll.license");
            return licenseFile;
        }

        public static string GetOtlDataFolderName()
        {
            // CommonApplicationData is shared by all users of the machine, so files here can need
            // the extra rights from GrantWriteRightsToEveryone.
            var dataFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            var otlDataFolerName = Path.Combine(dataFolder, "MelneRia", "2013");
            // CreateDirectory does nothing when the folder already exists, so every call can
            // safely make sure it is there before callers build file paths.
            Directory.CreateDirectory(otlDataFolerName);            
            return otlDataFolerName;
        }

        public static string GetLoggerDirectoryPath()
        {
            return GetOtlDataFolderName();  
        }

        public static string GetLoggerFullPath()
        {
            var directory = GetLoggerDirectoryPath();
            return Path.Combine(directory, OtlLogName);
        }

        /// <summary>
        /// Configures the NEW log file
        /// </summary>
        public static void ConfigureLoggerFileFullPath(string logFileName, bool grantWriteRights = false)
        {
             // Loading the XML configuration comes first, so the appenders it builds are the ones
             // redirected below rather than replaced afterward with their configured paths.
             SetConfigLocation();

            var directory = GetLoggerDirectoryPath();
            var fileFullPath = Path.Combine(directory, logFileName);

            // File.GetAccessControl needs an existing file. If the log has not been created yet,
            // the grant fails and is only logged.
            if (grantWriteRights)
            {
                //Otherwise second process won't be able to append to log file!
                GrantWriteRightsToEveryone(fileFullPath);
            }
            
            var repositories = LogManager.GetRepository();
            var appenders = repositories.GetAppenders();
            var fileAppenders = appenders.OfType<FileAppender>();
            // Every FileAppender in the default repository is redirected, whatever file its
            // configuration named.
            foreach (var fileAppender in fileAppenders)
            {
                fileAppender.File = fileFullPath;
                // ActivateOptions makes the appender close its old file and open the new path;
                // setting File alone does not switch the file.
                fileAppender.ActivateOptions();
            }
        }

        public static void GrantWriteRightsToEveryone(string filename)
        {
            try
            {
                // WorldSid is the built-in Everyone group. Null is allowed as the domain because
                // the SID is not domain-specific.
                var everyone = new SecurityIdentifier(WellKnownSidType.WorldSid, null);

                // Grants read, write, append, attribute and read-permission rights, but not delete
                // or change-permission, so other accounts can share the log without controlling
                // it.
                var accessRule = new FileSystemAccessRule(everyone,
                                                          FileSystemRights.ReadData | FileSystemRights.WriteData |
                                                          FileSystemRights.AppendData |
                                                          FileSystemRights.ReadExtendedAttributes |
                                                          FileSystemRights.WriteExtendedAttributes |
                                                          FileSystemRights.ReadAttributes |
                                                          FileSystemRights.WriteAttributes |
                                                          FileSystemRights.ReadPermissions,
                                                          AccessControlType.Allow);

                var fileSecurity = File.GetAccessControl(filename);
                fileSecurity.AddAccessRule(accessRule);
                File.SetAccessControl(filename, fileSecurity);
            }
            catch (Exception)
            {
                Logger.Error("Could not grant write access to Everyone! Filename: " + filename);
            }
        }

        private static void SetConfigLocation()
        {
            // The config file sits next to the add-in DLL as "<dll name>.config". Without it,
            // log4net falls back to the host application's own configuration.
            string appFolder = GetAddinFullPath();
            string appConfigPath = appFolder + ".config";
            if (File.Exists(appConfigPath))
            {
                FileInfo configFile = new FileInfo(appConfigPath);
                XmlConfigurator.Configure(configFile);
            }
            else
            {
                XmlConfigurator.Configure();
            }
        }

        public static void StartBrowser(string webAddress)
        {
            // UseShellExecute lets the shell open the address with its default handler, such as
            // the default browser for a URL.
            var process = new Process {StartInfo = {FileName = webAddress, UseShellExecute = true}};
            process.Start();
        }

        /// <summary>
        /// "0" gives false and any other integer gives true, so "2" is true. Otherwise "true" or
        /// "false" is parsed in any letter case, and other text throws FormatException.
        /// </summary>
        public static bool StringToBool(string value)
        {
            int valueAsInt = 0;
            bool parseResult = Int32.TryParse(value, out valueAsInt);
            if (parseResult)
            {
                //check if valueAsInt is 0 or 1
                return Convert.ToBoolean(valueAsInt);
            }

            //if it is not an int - then the value is probably "true" or "false"
            return Convert.ToBoolean(value);
        }

        /// <summary>
        /// Extension method that uses the same cached format as FormatVersionString.
        /// </summary>
        public static string GetAssemblyVersionString(this Assembly assembly)
        {
            AssemblyName assemblyName = assembly.GetName();
            Version version = assemblyName.Version;
            return FormatVersionString(version);
        }

        public static string FormatVersionString(Version version)
        {
            var versionString = string.Format(GetVersionFormat, version.Major, version.Minor, version.Build,
                               version.Revision);
            return versionString;
        }

        public static string GetNotKnownAssemblyVersionString()
        {
            var fakeVersion = new Version("1.0.0.0");
            return FormatVersionString(fakeVersion);
        }

        public static bool GetUseEuropeanDateFormatBasedOnCurrentCulture()
        {
            CultureInfo currentCulture = CultureInfo.CurrentCulture;
            // Any culture other than exactly en-US counts as European; en-GB and de-DE both give
            // true.
            return currentCulture.Name != "en-US";
        }

        public static int[] GetScreenDPI()
        {
            int[] dpi = new int[2];
            // A Graphics built from a zero window handle covers the whole desktop.
            using (var graphics = Graphics.FromHwnd(IntPtr.Zero))
            {
                var desktop = graphics.GetHdc();
                try
                {
                    // Element 0 holds the horizontal DPI and element 1 the vertical DPI.
                    dpi[0] = GetDeviceCaps(desktop, (int)DeviceCap.LOGPIXELSX);
                    dpi[1] = GetDeviceCaps(desktop, (int)DeviceCap.LOGPIXELSY);
                }
                finally
                {
                    // ReleaseHdc must pair with GetHdc before the Graphics is disposed, even if a
                    // query throws, or the Graphics stays locked to the raw handle.
                    graphics.ReleaseHdc(desktop);
                }
            }
            return dpi;
        }

        public static int[] GetScreenResolution()
        {
            var resolution = new int[2];
            // VirtualScreen spans all monitors, so two 1920x1080 screens side by side give
            // 3840x1080 rather than one screen's size.
            var currentScreen = SystemInformation.VirtualScreen;
            resolution[0] = currentScreen.Width;
            resolution[1] = currentScreen.Height;
            return resolution;
        }

        public static string GetAddinFolder()
        {
            // Base directory of the current AppDomain, which SetConfigLocation also uses to find
            // the .config file.
            return AppDomain.CurrentDomain.BaseDirectory;
        }

        public static string GetAddinFullPath()
        {
            string folder = GetAddinFolder();
            return Path.Combine(folder, "MelneRia.dll");
        }

        public static CultureInfo GetConfiguredCultureInfo()
        {
            // When the user setting asks for non-European dates, en-US is forced; otherwise a
            // fresh culture with the current culture's name is used.
            bool useEuropeanFormat = OtlUserSettings.GetUseEuropeanDateFormat();
            if (useEuropeanFormat == false)
            {
                return new CultureInfo("en-US");
            }

            return new CultureInfo(CultureInfo.CurrentCulture.ToString());
        }

        /// <summary>
        /// Keeps only letters, digits, '+', '/' and '='. For example "ab c\r\n=" becomes "abc=",
        /// and URL-safe '-' and '_' are dropped too.
        /// </summary>
        public static string RemoveNonBase64Chars(string str)
        {
            StringBuilder b = new StringBuilder(str.Length);

            foreach (char c in str)
            {
                if (IsBase64Char(c))
                    b.Append(c);
            }

            return b.ToString();
        }

        public static bool IsBase64Char(char c)
        {
            return ("ABCDEFGHIJKLMNOPQRSTUVWXYZ" +
                    "abcdefghijklmnopqrstuvwxyz" +
                    "0123456789+/=").IndexOf(c) >= 0;
        }

        /// <summary>
        /// The initial value of ret is overwritten by TryParse, so defaultValue only matters
        /// through the explicit return on failure.
        /// </summary>
        public static int StringToInt(string value, int defaultValue)
        {
            int ret = defaultValue;
            if (int.TryParse(value, out ret))
                return ret;
            return defaultValue;
        }

        /// <summary>
        /// Reads a remote XML file and returns the text of its dataservice element, or an empty
        /// string when the download or parse fails.
        /// </summary>
        public static string GetOtlDataServiceUrl()
        {
            try
            {
                #region "downloads the XML"
                var textReader = new XmlTextReader("https://vendor.example/app/version.xml");
                textReader.XmlResolver = null;
                #endregion

                #region "Read XML file"
                string text = "";

                try
                {
                    // Read until end of file
                    textReader.MoveToContent();
                    string nodeName = "";
                    // The document is only searched when its root element has the expected name.
                    // Any other root leaves text empty.
                    if ((textReader.NodeType == XmlNodeType.Element) && (textReader.Name == "MelneRia"))
                    {
                        // nodeName remembers the last element opened, so a text node is credited
                        // to that element. When dataservice appears more than once, the last text
                        // wins.
                        while (textReader.Read())
                        {
                            // If node type is an element
                            if (textReader.NodeType == XmlNodeType.Element)
                            {
                                // Store element name
                                nodeName = textReader.Name;
                            }
                            else
                            {
                                // Check if node type is text and has a value
                                if ((textReader.NodeType == XmlNodeType.Text) && (textReader.HasValue))
                                {
                                    // Check for appropriate element
                                    switch (nodeName)
                                    {
                                        case "dataservice":
                                            text = textReader.Value;
                                            break;
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    #region " Handle Exception; " 

                    // The reader is closed here and again in finally; read errors fall back to an
                    // empty result.
                    if (textReader != null)
                    {
                        textReader.Close();
                    }
                    //Fall back to default
                    
                    Logger.Info("Data Service [Default]");

                    #endregion
                }
                finally
                {
                    if (textReader != null)
                    {
                        textReader.Close();
                    }
                }
                #endregion

                // Logs which source decided the result; an empty text means callers should use
                // their own default.
                Logger.Info(text != string.Empty ? "Data Service [XML]" : "Data Service [Default]");

                return text;
            }
            catch
            {
                Logger.Info("Data Service [Default]");
                //Fall back to default
                return string.Empty;
            }
        }

        /// <summary>
        /// Only the horizontal DPI is checked. Each call queries the device again rather than
        /// caching.
        /// </summary>
        public static bool ScreenIs120Dpi()
        {
            var horDpi = GetScreenDPI()[0];
            return horDpi == 120;
        }

        public static bool ScreenIs96Dpi()
        {
            var horDpi = GetScreenDPI()[0];
            return horDpi == 96;
        }

        /// <summary>
        /// Returns a new Font with the size in points; the caller owns and must dispose both fonts.
        /// </summary>
        public static Font ModifyFontSize(Font font, int newSize)
        {
            return new Font(font.FontFamily, newSize, font.Style);
        }

        public static void RenderComboBoxBorder(ComboBox cmb, Graphics graphics)
        {
            // Bounds is in the parent's coordinates, so graphics must belong to the parent
            // control.
            var bounds = cmb.Bounds;
            // Grows the rectangle by one pixel on each side, so (10,10,100,20) becomes
            // (9,9,102,22), and the border is drawn just outside the combo box.
            bounds.Inflate(1, 1);

            ControlPaint.DrawBorder(graphics, bounds, Color.Silver, ButtonBorderStyle.Solid);
        }

        /// <summary>
        /// Treats floats within 0.001 as equal: 1.0f and 1.0005f match, but 1.0f and 1.002f do not.
        /// </summary>
        public static bool SafeEquals(this float left, float right)
        {
            float diff = Math.Abs(right - left);
            return diff < 1e-3f;
        }

        /// <summary>
        /// A null left is replaced by today. If left is null and right is yesterday, yesterday is
        /// returned; if both are null, today is returned.
        /// </summary>
        public static DateTime SafeMin(this DateTime? left, DateTime? right)
        {
            var min = left ?? DateTime.Today;

            if (right.HasValue)
            {
                min = min <= right.Value ? min : right.Value;
            }

            return min;
        }

        /// <summary>
        /// Same null rule as SafeMin. With left null and right tomorrow, tomorrow is returned.
        /// </summary>
        public static DateTime SafeMax(this DateTime? left, DateTime? right)
        {
            var max = left ?? DateTime.Today;

            if (right.HasValue)
            {
                max = max < right.Value ? right.Value : max;
            }

            return max;
        }

        /// <summary>
        /// Packs the color into 0xRRGGBB and drops alpha. R=0x12, G=0x34, B=0x56 gives 0x123456, or
        /// 0x563412 when withSwapRAndB is set.
        /// </summary>
        public static int GetRgb(this Color color, bool withSwapRAndB = false)
        {
            byte r = color.R, g = color.G, b = color.B;

            if (withSwapRAndB)
            {            
                Swap(ref r, ref b);
            
            }
            return (r << 16) + (g << 8) + b;
        }

        /// <summary>
        /// Swaps the R and B & sets Alpha Channel
        /// </summary>
        /// <param name="rgb">The RGB.</param>
        /// <param name="alpha">The alpha.</param>
        /// <returns></returns>
        public static Color SwapRAndBAndSetAlphaChannel(int rgb, int alpha)
        {
            // FromArgb(int) reads blue from the low byte and red from bits 16 to 23. Rebuilding
            // with B and R swapped turns 0x123456 into R=0x56, G=0x34, B=0x12. Alpha must be 0 to
            // 255 or FromArgb throws.
            Color colorTemp = Color.FromArgb(rgb);
            return Color.FromArgb(alpha, colorTemp.B, colorTemp.G, colorTemp.R);
        }

        public static void Swap<T>(ref T left, ref T right) where T : struct
        {
            var swap = left;
            left = right;
            right = swap;
        }

        /// <summary>
        /// Uses invariant culture with NumberStyles.Integer, so "  -5 " is accepted but "1,000",
        /// "3.0" and values beyond the Int32 range are rejected.
        /// </summary>
        public static bool IsInteger(this string value)
        {
            int parsed = 0;
            return Int32.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out parsed);
        }

        #region Preparing license
         
        /// <summary>
        /// Lookup table built once when the class is first used; PrepareForStorage indexes it by
        /// character code.
        /// </summary>
        private static readonly char[] _storageShiftA = GenStorageShiftA();

        /// <summary>
        /// Moves each letter 13 places within its own case and leaves other characters as they are,
        /// so "Ab1" becomes "No1". Applying it twice gives back the input, which is why the same
        /// call both writes and reads the activation file.
        /// </summary>
        public static string PrepareForStorage(string input)
        {
            var chars = input.ToCharArray();
            for (int i = 0; i < chars.Length; i++)
            {
                int ii = chars[i];
                chars[i] = _storageShiftA[ii];
            }
            return new string(chars);
        }

        private static char[] GenStorageShiftA()
        {
            var chars = new char[65535];

            // Starts from an identity mapping, so every non-letter maps to itself.
            for (char i = (char)0; i < 65535; i++)
            {
                chars[i] = i;
            }
            for (char i = 'A'; i <= 'Z'; i++)
            {
                // Letters up to M move forward 13 and the rest move back 13, so A maps to N and N
                // maps back to A.
                chars[i] = (char)(i <= 'M' ? i + 13 : i - 13);
            }
            for (char i = 'a'; i <= 'z'; i++)
            {
                chars[i] = (char)(i <= 'm' ? i + 13 : i - 13);
            }
            return chars;
        }

        #endregion

        public static string GetAutomaticActivationCommandFileName()
        {
            string folder = GetOtlDataFolderName();
            string fullPath = Path.Combine(folder, "Lk.txt");
            return fullPath;
        }

        /// <summary>
        /// Returns null when the file is missing or its first line is empty. Otherwise it returns
        /// the first line after undoing PrepareForStorage.
        /// </summary>
        public static string GetAutomaticActivationCmd()
        {
            string fileName = GetAutomaticActivationCommandFileName();
            if (File.Exists(fileName) == false)
            {
                return null;
            }

            // The false argument turns off byte-order-mark detection, so the file is read in the
            // reader's default encoding.
            using (StreamReader sr = new StreamReader(fileName, false))
            {                
                string activationCode = sr.ReadLine();
                if (String.IsNullOrEmpty(activationCode))
                {
                    return null;
                }
                activationCode = PrepareForStorage(activationCode);
                return activationCode;
            }
        }

        public static void CreateAutomaticActivationCommand(string licenseKey)
        {
            string preparedLicense = PrepareForStorage(licenseKey);
            string fileName = GetAutomaticActivationCommandFileName();
            // Overwrites any earlier file. The key is written without a newline, so
            // GetAutomaticActivationCmd's ReadLine gets it whole as long as the key itself has no
            // line break.
            using (var writer = new StreamWriter(fileName, false))
            {
                writer.Write(preparedLicense);
            }           
        }

        public static void ClearAutomaticActivationCmd()
        {
            string fileName = GetAutomaticActivationCommandFileName();
            try
            {
                // File.Delete does not throw for a missing file. Other failures, such as access
                // denied, are logged and ignored.
                File.Delete(fileName);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);                
            }
        }

        /// <summary>
        /// Parses text such as "2 weeks" into a value and a unit name. With
        /// includeNonWorkingDaysInDuration the units are day, week, month ("mo"), quarter and year;
        /// otherwise day, week (including "wk") and month (including a bare "m").
        /// </summary>
        public static bool GetTaskDurationFormatFromDisplay(string durationDisplay, ref double durationValue, ref string durationFormat, bool includeNonWorkingDaysInDuration)
        {
            string regExFormat = includeNonWorkingDaysInDuration ?
                "(?<displayValue>^\\d+(\\.\\d*)?\\s*)((?<displayDayFormat>(days|day|d)\\s*$)|(?<displayWeekFormat>(w|week|weeks)\\s*$)|(?<displayMonthFormat>(months|month|mo)\\s*$)|(?<displayQuarterFormat>(q|quarter|quarters)\\s*$)|(?<displayYearFormat>(y|year|years)\\s*$))"
                : "(?<displayValue>^\\d+(\\.\\d*)?\\s*)((?<displayDayFormat>(days|day|d)\\s*$)|(?<displayWeekFormat>(w|wk|wks|week|weeks)\\s*$)|(?<displayMonthFormat>(m|mon|mons|mo|month|months)\\s*$))";

            //A] FIRST Check current culture:
            if (GetTaskDurationFormatFromDisplayByCulture(durationDisplay, regExFormat, ref durationValue, ref durationFormat))
            {
                return true;
            }

            //B] THEN try with German culture de-DE:
            bool isGerman = System.Globalization.CultureInfo.CurrentCulture.ToString().Contains("de");
            if (isGerman)
            {
                regExFormat = includeNonWorkingDaysInDuration ?
                     "(?<displayValue>^\\d+(\\.\\d*)?\\s*)((?<displayDayFormat>(days|day|d)\\s*$)|(?<displayWeekFormat>(w|week|weeks)\\s*$)|(?<displayMonthFormat>(months|month|mo)\\s*$)|(?<displayQuarterFormat>(q|quarter|quarters)\\s*$)|(?<displayYearFormat>(y|year|years)\\s*$))"
                   : "(?<displayValue>^\\d+(\\.\\d*)?\\s*)((?<displayDayFormat>(days|day|d)\\s*$)|(?<displayWeekFormat>(w|wk|wks|week|weeks)\\s*$)|(?<displayMonthFormat>(m|mon|mons|mo|month|months)\\s*$))";

                if (GetTaskDurationFormatFromDisplayByCulture(durationDisplay, regExFormat, ref durationValue, ref durationFormat))
                {
                    return true;
                }
            }

            return false;
        }

        private static bool GetTaskDurationFormatFromDisplayByCulture(string durationDisplay, string regExFormat, ref double durationValue, ref string durationFormat)
        {
            if (string.IsNullOrEmpty(durationDisplay))
            {
                return false;
            }

            // Lowercasing and trimming first lets " 3 Weeks " match the lowercase, end-anchored
            // pattern.
            durationDisplay = durationDisplay.ToLower().Trim();
            
            Match match = Regex.Match(durationDisplay, regExFormat);

            // A bare positive number counts as days. "5" gives 5 and "days" without using the
            // regex. "0" or text fails the parse, which sets the value to 0, so the regex path
            // runs.
            double.TryParse(durationDisplay, out durationValue);

            if (durationValue > 0)
            {
                durationFormat = "days";
                return true;
            }


            durationValue = (match.Groups["displayValue"].Length > 0) ? Convert.ToDouble(match.Groups["displayValue"].Value) : -1;

            string displayDayFormat = (match.Groups["displayDayFormat"].Length > 0) ? match.Groups["displayDayFormat"].Value : string.Empty;
            string displayWeekFormat = (match.Groups["displayWeekFormat"].Length > 0) ? match.Groups["displayWeekFormat"].Value : string.Empty;
            string displayMonthFormat = (match.Groups["displayMonthFormat"].Length > 0) ? match.Groups["displayMonthFormat"].Value : string.Empty;
            string displayQuarterFormat = (match.Groups["displayQuarterFormat"].Length > 0) ? match.Groups["displayQuarterFormat"].Value : string.Empty;
            string displayYearFormat = (match.Groups["displayYearFormat"].Length > 0) ? match.Groups["displayYearFormat"].Value : string.Empty;

            // Checks units in order from day to year. "3 mo" with non-working days gives "months";
            // "3 q" gives "quarters". Year maps to the singular "year".
            durationFormat = !string.IsNullOrEmpty(displayDayFormat) ? "days" : !string.IsNullOrEmpty(displayWeekFormat) ? "weeks" : !string.IsNullOrEmpty(displayMonthFormat) ? "months" : !string.IsNullOrEmpty(displayQuarterFormat) ? "quarters" : !string.IsNullOrEmpty(displayYearFormat) ? "year" : string.Empty;

            // Both a number and a unit are needed; "weeks" alone or "7 x" returns false.
            if (durationValue != -1 && !string.IsNullOrEmpty(durationFormat))
            {
                return true;
            }

			return false;
        }

        public static Color GetContrastColor(this Color color)
        {
            int d = 0;

            // Counting the perceptive luminance - human eye favors green color... 
            double a = 1 - (0.299 * color.R + 0.587 * color.G + 0.114 * color.B) / 255;

            // Values below 0.5 mean a light background, so black is returned; otherwise white.
            // Gray 128 therefore gets black.
            if (a < 0.5)
                d = 0; // bright colors - black font
            else
                d = 255; // dark colors - white font
            return Color.FromArgb(d,d,d);
        }

        public static void SetAddInLoadBehavior(int loadBehavior)
        {
            // Opens the current user's add-in key for writing; a missing key throws rather than
            // creating it.
            using (RegistryKey ck = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Office\PowerPoint\Addins\MelneRia", true))
            {
                if (ck == null)
                {
                    throw new Exception(@"Cannot open registry key Software\Microsoft\Office\PowerPoint\Addins\MelneRia");
                }
                // The old value is logged before overwriting it, so the log records the change.
                object oldValue = ck.GetValue("LoadBehavior");
                Logger.Info("Old value is " + oldValue);
                ck.SetValue("LoadBehavior", loadBehavior);
                Logger.InfoFormat("New value ({0}) set", loadBehavior);
            }
        }
        public static int GetAddinLoadBehaviorNoThrow()
        {
            using (RegistryKey ck = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Office\PowerPoint\Addins\MelneRia"))
            {
                if (ck == null)
                {
                    Logger.Warn("Cannot retrieve add-in load behavior, will return default value");
                    // Returns 0 when the key is missing, and also when LoadBehavior is absent or
                    // not an int, because casting null or another type throws and lands in the
                    // catch.
                    return 0;
                }
                object oldValue = ck.GetValue("LoadBehavior");
                try
                {
                    return (int)oldValue;
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                    return 0;
                }
            }
        }
        /// <summary>
        /// Changes nothing unless the current value equals LoadOnDemand. A missing key reads as 0,
        /// so this method writes nothing then.
        /// </summary>
        public static void ChangeLoadBehaviorFrom9To16()
        {
            int currentValue = GetAddinLoadBehaviorNoThrow();
            if (currentValue == (int)OfficeAddinLoadBehavior.LoadOnDemand)
            {
                SetAddInLoadBehavior((int)OfficeAddinLoadBehavior.LoadFirstTimeThenLoadOnDemand);
            }
        }

        /// <summary>
        /// Skips empty strings as well as null.
        /// </summary>
        public static void AddIfNotNull(this List<string> container, string value)
        {
            if (!String.IsNullOrEmpty(value))
            {
                container.Add(value);
            }
        }

        /// <summary>
        /// Logs both paths and the exception, then continues, so callers never see a failed move.
        /// </summary>
        public static void MoveSafe(string source, string destination)
        {
            try
            {
                File.Move(source, destination);
            }
            catch (Exception ex)
            {
                Logger.ErrorFormat("Cannot move file {0} to {1}, exception follows", source, destination);
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Same swallow-and-log behavior as MoveSafe.
        /// </summary>
        public static void DeleteSafe(string file)
        {
            try
            {
                File.Delete(file);
            }
            catch (Exception ex)
            {
                Logger.ErrorFormat("Cannot delete file {0}", file);
                Logger.Error(ex);
            }
        }

        public static void CreateOutlookFeedbackMessage(bool isLicensed)
        {
            // The install check starts and releases a separate Outlook instance before this method
            // starts its own.
            if (IsOutlookInstalledOnMachine())
            {
                #region "Outlook is installed"
                try
                {
                    var executingAssembly = Assembly.GetExecutingAssembly();
                    // ReSharper disable PossibleNullReferenceException
                    var outlookType = Type.GetTypeFromCLSID(new Guid("0006F03A-0000-0000-C000-000000000046"));
                    var oa = (Microsoft.Office.Interop.Outlook.Application)Activator.CreateInstance(outlookType);
                    object item = oa.CreateItem(OlItemType.olMailItem);
                    var message = item as MailItem;
                    var assemblyName = executingAssembly.GetName();
                    if (message != null)
                    {
                        var version = assemblyName.Version;
                        string assemblyVersion = String.Format("{0}.{1:00}.{2:00}", version.Major, version.Minor, version.Build);
                        var edition = isLicensed ? "Plus Edition" : "Free Edition";
                        message.BodyFormat = OlBodyFormat.olFormatHTML;
                        message.Subject = "Feedback for MelneRia " + edition + " [Version " + assemblyVersion + "]";
                        message.To = "feedback@vendor.example";
                        string body = "<html>\n";
                        body += "  </head>\n";
                        body += "  <body style=\"font-family: Calibri, Tahoma, Arial, sans-serif;\">\n";
                        body += "     <p>Dear MelneRia,</p>\n";
                        body += "     <p>It would be great if...</p>";
                        body += "     <p>Best Wishes,<br/>&lang;Your Name&rang;</p>";
                        body += "     <p>P.S. I <i>love</i> MelneRia! :)</p>";
                        body += "  </body>\n";
                        body += "</html>\n";
                        message.HTMLBody = body;
                        // Passing false shows the draft without blocking, so the user can edit and
                        // send it.
                        message.Display(false);
                    }
                }
                catch (Exception)
                {
                    MessageBox.Show("There was an error trying to create an Outlook email.  Please send your feedback by emailing feedback@vendor.example",
                                    "Send Feedback",
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Information);
                }
                #endregion
            }
            else
            {
                #region "Outlook is NOT installed"
                MessageBox.Show("It appears you don't have Outlook installed.  In order to send feedback via email, please email feedback@vendor.example using your preferred email client.", "MelneRia", MessageBoxButtons.OK, MessageBoxIcon.Information);

                #endregion
            }
        }

        public static bool IsOutlookInstalledOnMachine()
        {
            try
            {
                // create COM object with progid
                Type outlookType = System.Type.GetTypeFromProgID("Outlook.Application");
                // did we find the registered component?
                if (outlookType == null)
                {
                    return false;
                }
                // Starting and at once releasing an instance confirms that the registered COM
                // server really launches.
                object objApp = System.Activator.CreateInstance(outlookType);
                // close the outlook instance that we just created
                System.Runtime.InteropServices.Marshal.ReleaseComObject(objApp);
                return true;
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                return false;
            }
        }
    }
}
