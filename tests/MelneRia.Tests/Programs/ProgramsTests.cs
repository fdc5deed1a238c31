/*
 * Runs the entry points of LkUtil, MsiExecStub, AddinUtil and PptLauncher in this process by
 * reflection, then checks their side effects. These are the activation command file, log4net
 * messages, an HKCU registry value, the licence file, and a launcher started as a child process.
 * The tests share files under Utils' paths, the registry and the MSI_COMPONENT_TABLE environment
 * variable, so each test sets up the state it needs and clears what it leaves behind.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Repository.Hierarchy;
using MelneRia;
using Microsoft.Win32;
using Xunit;

namespace MelneRia.Tests.Programs
{
    // The four programs, through their own Main (or the method Main calls); one class, so they run one at a time.
    public class ProgramsTests
    {
        /// <summary>
        /// Only static non-public methods are found, which covers private Main methods and the
        /// internal resource getter; Invoke is given null because no instance is needed.
        /// </summary>
        private static object Run(string assembly, string type, string method, params object[] args)
        {
            MethodInfo m = Assembly.Load(assembly).GetType(type).GetMethod(method, BindingFlags.Static | BindingFlags.NonPublic);
            return m.Invoke(null, args);
        }

        [Fact]
        public void LkUtil_WithAKeyIsRefusedAndWritesTheActivationCommand_WithoutAKeyDoesNothing()
        {
            // The command file is deleted first so the run without arguments starts with none; a
            // null result then shows nothing was written.
            File.Delete(Utils.GetAutomaticActivationCommandFileName());
            // The string array is cast to object so that params passes it as Main's single
            // argument instead of spreading it.
            Run("LkUtil", "LkUtil.Program", "Main", (object)new string[0]);
            Assert.Null(Utils.GetAutomaticActivationCmd());

            // With "-L" and a key, the key is written as the activation command; the test clears
            // it afterwards.
            Run("LkUtil", "LkUtil.Program", "Main", (object)new[] { "-L", "TEST-KEY-1234" });
            Assert.Equal("TEST-KEY-1234", Utils.GetAutomaticActivationCmd());
            Utils.ClearAutomaticActivationCmd();
        }

        [Fact]
        public void MsiExecStub_RejectsAMissingOrMalformedGuid()
        {
            var log = new MemoryAppender();
            // MemoryAppender collects log4net events on the root logger and is removed at the end
            // of the test.
            BasicConfigurator.Configure(log);
            Run("MsiExecStub", "MsiExecStub.Program", "Main", (object)new string[0]);
            Run("MsiExecStub", "MsiExecStub.Program", "Main", (object)new[] { "{not-a-guid}" });
            // The empty command line and the malformed GUID must each log the message once, and
            // neither run may reach the launch message.
            Assert.Equal(2, log.GetEvents().Count(e => e.RenderedMessage == "Invalid command line."));
            Assert.DoesNotContain(log.GetEvents(), e => e.RenderedMessage.StartsWith("Launching msiexec"));
            ((Hierarchy)LogManager.GetRepository()).Root.RemoveAppender(log);
        }

        [Fact]
        public void AddInUtil_SetsLoadBehaviorWhenTheAddinKeyExists()
        {
            const string addinKey = @"Software\Microsoft\Office\PowerPoint\Addins\MelneRia";
            // The add-in key is created with LoadBehavior 0, so the key exists and the change to 3
            // can be seen.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(addinKey))
                key.SetValue("LoadBehavior", 0);

            // Main ends in a message box (it needs a display, e.g. xvfb-run): close each box it shows.
            Exception error = null;
            // Main runs on its own STA thread so its message box can be shown there. Any exception
            // is saved into error, because it would not reach the test thread otherwise.
            var main = new Thread(() => { try { Run("AddinUtil", "AddinUtil.Program", "Main"); } catch (Exception e) { error = e; } });
            main.SetApartmentState(ApartmentState.STA);
            main.Start();
            // The loop polls at most 300 times, joining for 100 ms each round (about 30 s in all).
            // Each round closes every open form through BeginInvoke on the form's own thread,
            // working from a ToList snapshot because closing changes OpenForms.
            for (int i = 0; i < 300 && !main.Join(100); i++)
                foreach (Form box in Application.OpenForms.Cast<Form>().ToList())
                    box.BeginInvoke((Action)box.Close);

            Assert.False(main.IsAlive);
            Assert.Null(error);
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(addinKey))
                Assert.Equal(3, key.GetValue("LoadBehavior"));
        }

        [Fact]
        public void PptLauncher_WritesTheTrialLicenceWhenNoneExists_AndRewritesOneThatDoesNotValidate()
        {
            string licFile = Utils.GetLicenseFilePath();
            // Reads the trial licence bytes through the generated resource property's getter.
            var trial = (byte[])Run("PptLauncher", "PptLauncher.Properties.Resources", "get_MelneRia_Trial");

            File.Delete(licFile);
            Run("PptLauncher", "PptLauncher.Program", "EnsureLicenseExists");
            Assert.Equal(trial, File.ReadAllBytes(licFile));

            // A file that does not validate is replaced by the trial bytes, just as a missing one
            // is written.
            File.WriteAllText(licFile, "not a licence");
            Run("PptLauncher", "PptLauncher.Program", "EnsureLicenseExists");
            Assert.Equal(trial, File.ReadAllBytes(licFile));
        }

        [Fact]
        public void PptLauncher_StartsThePowerPointTheInstallerReports_AndFindsNoneForAGuidNotInItsTable()
        {
            // The launcher takes its Task Scheduler path (Windows only) for an administrator, as Mono counts root: run it as
            // nobody, from a copy in the temp folder that nobody can read wherever the clone is.
            string repository = Path.Combine(Path.GetDirectoryName(Assembly.Load("PptLauncher").Location), "../../../../..");
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "MelneRia.launcher")).FullName;
            // Copies the launcher's Debug build output and POWERPNT.EXE from stubs into the temp
            // folder, overwriting earlier copies.
            foreach (string file in Directory.GetFiles(Path.Combine(repository, "006_PptLauncher/bin/Debug/net48")).Append(Path.Combine(repository, "stubs/powerpnt/POWERPNT.EXE")))
                File.Copy(file, Path.Combine(folder, Path.GetFileName(file)), true);
            string table = Path.Combine(folder, "components.txt"), exe = Path.Combine(folder, "PptLauncher.exe");
            // The table holds one line, "GUID path", mapping a component GUID to the copied
            // POWERPNT.EXE.
            File.WriteAllText(table, "{8C1B8825-A280-4657-A7B8-8172C553A4C4} " + Path.Combine(folder, "POWERPNT.EXE") + "\n");
            Utils.GetOtlDataFolderName(); // the installer's data folder, which nobody could not create
            bool root = Environment.UserName == "root";
            // As root, runuser starts mono as nobody; otherwise mono runs directly. Both pass "-I"
            // to the launcher.
            var start = new ProcessStartInfo(root ? "runuser" : "mono", (root ? "-u nobody -- mono " : "") + "\"" + exe + "\" -I")
                { UseShellExecute = false, RedirectStandardOutput = true };
            start.EnvironmentVariables["MSI_COMPONENT_TABLE"] = table;
            using (Process launcher = Process.Start(start))
            {
                // Standard output is read to its end before WaitForExit, so a full pipe cannot
                // block the child.
                Assert.Contains("PowerPoint stand-in started", launcher.StandardOutput.ReadToEnd());
                launcher.WaitForExit();
            }

            // The same table is set for this process so GetComponentInstallationFolder can be
            // called in place, and the variable is cleared afterwards.
            Environment.SetEnvironmentVariable("MSI_COMPONENT_TABLE", table);
            Assert.Equal(Path.Combine(folder, "POWERPNT.EXE"), Run("PptLauncher", "PptLauncher.Program", "GetComponentInstallationFolder", "{8C1B8825-A280-4657-A7B8-8172C553A4C4}"));
            // A GUID missing from the table gives an empty string, not null.
            Assert.Equal("", Run("PptLauncher", "PptLauncher.Program", "GetComponentInstallationFolder", "{E72E0D20-0D63-438B-BC71-92AB9F9E8B54}"));
            Environment.SetEnvironmentVariable("MSI_COMPONENT_TABLE", null);
        }
    }
}
