/*
 * Runs the factory tool fixer's Main in-process and checks which .exe.config files it deletes.
 * RunFixer registers install paths under the TorroBex uninstall key and switches the working
 * directory to a scratch root. It then invokes the non-public static Main through reflection, and
 * afterwards restores the directory and deletes the registered values. MakeBin builds the bin
 * folder with minimal config files. The VMS-mode tests also write an Is_VMS marker in the test's
 * base directory naming a process, while the agent-mode test writes none.
 */
using System;
using System.IO;
using System.Reflection;
using Microsoft.Win32;
using Xunit;

namespace VMS.Tests.FactoryToolFixer
{
    /// <summary>
    /// Runs IVYFactoryToolFixer's Program.Main in a scratch folder; the install paths it reads are
    /// registered under the TorroBex key (x86 view) and removed again afterwards.
    /// </summary>
    public class FactoryToolFixerTests
    {
        /// <summary>
        /// An HKLM path under the 32-bit registry view, from which the fixer reads the install
        /// paths.
        /// </summary>
        private const string _sTorroBexX86Path = "SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\TorroBex";

        private static void RunFixer(string sWorkDir, string sBinDir, string[] arrRegistered)
        {
            // Mono keeps the registry in files, and a location is set only when none is given, so
            // an existing one is left alone.
            if (Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH") == null)
            {
                Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Path.GetTempPath(), "vms-tests-registry"));
            }
            string sOldDir = Directory.GetCurrentDirectory();
            // CreateSubKey opens the key if it already exists and returns it writable.
            RegistryKey objKey = Registry.LocalMachine.CreateSubKey(_sTorroBexX86Path);
            try
            {
                foreach (string sName in arrRegistered)
                {
                    // Each value name is an executable and its data is the bin path joined with a
                    // backslash; for example, "IVYFactoryTool.exe" becomes sBinDir +
                    // "\IVYFactoryTool.exe".
                    objKey.SetValue(sName, sBinDir + "\\" + sName);
                }
                // The working directory is the root, not bin, so the fixer can only reach the
                // config files through the registered paths.
                Directory.SetCurrentDirectory(sWorkDir);
                MethodInfo objMain = Assembly.Load("IVYFactoryToolFixer").GetType("IVYFactoryToolFixer.Program")
                    .GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
                // Called with an empty argument array, and an exception from Main arrives wrapped
                // in TargetInvocationException.
                objMain.Invoke(null, new object[] { new string[0] });
            }
            finally
            {
                // Restored first so that a failing Main does not leave later tests in the scratch
                // folder.
                Directory.SetCurrentDirectory(sOldDir);
                foreach (string sName in arrRegistered)
                {
                    // The false argument ignores a value that is already gone.
                    objKey.DeleteValue(sName, false);
                }
                objKey.Close();
            }
        }

        private static string MakeBin(string sRoot, params string[] arrConfigs)
        {
            string sBinDir = Path.Combine(sRoot, "bin");
            Directory.CreateDirectory(sBinDir);
            foreach (string sConfig in arrConfigs)
            {
                // A bare root element is enough content, since the tests only check whether each
                // file still exists.
                File.WriteAllText(Path.Combine(sBinDir, sConfig), "<configuration/>");
            }
            return sBinDir;
        }

        [Fact]
        public void AgentModeRemovesToolConfigsOnly()
        {
            string sRoot = Path.Combine(Path.GetTempPath(), "vms-fixer-" + Guid.NewGuid().ToString("N"));
            string sBinDir = MakeBin(sRoot, "IVYAgentService.exe.config", "IVYAgentDataManager.exe.config",
                "IVYFactoryTool.exe.config", "VMSClient.exe.config", "EvraVia.exe.config");

            // No Is_VMS marker is written for this run.
            RunFixer(sRoot, sBinDir, new[] { "IVYAgentService.exe", "IVYAgentDataManager.exe", "IVYFactoryTool.exe" });

            Assert.False(File.Exists(Path.Combine(sBinDir, "IVYAgentService.exe.config")));
            Assert.False(File.Exists(Path.Combine(sBinDir, "IVYAgentDataManager.exe.config")));
            Assert.False(File.Exists(Path.Combine(sBinDir, "IVYFactoryTool.exe.config")));
            // VMSClient.exe is not registered, yet its config is expected to be gone along with
            // the three tool configs.
            Assert.False(File.Exists(Path.Combine(sBinDir, "VMSClient.exe.config")));
            Assert.True(File.Exists(Path.Combine(sBinDir, "EvraVia.exe.config")));
            Directory.Delete(sRoot, true);
        }

        [Fact]
        public void VmsModeRemovesConfigsOfTheMarkedProcess()
        {
            string sRoot = Path.Combine(Path.GetTempPath(), "vms-fixer-" + Guid.NewGuid().ToString("N"));
            string sBinDir = MakeBin(sRoot, "EvraVia.exe.config", "VMSClient.exe.config",
                "VMSWebBrowser.exe.config", "IVYAgentService.exe.config");
            // The installer writes the marker beside the fixer and starts it from another folder.
            string sMarker = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Is_VMS");
            // The marker holds the name of the process, here EvraVia.exe.
            File.WriteAllText(sMarker, "EvraVia.exe");
            try
            {
                RunFixer(sRoot, sBinDir, new[] { "EvraVia.exe", "VMSWebBrowser.exe", "IVYAgentService.exe" });
            }
            finally
            {
                // Deleted in finally so that a failing run does not leave the marker behind for
                // the other tests.
                File.Delete(sMarker);
            }

            Assert.False(File.Exists(Path.Combine(sBinDir, "EvraVia.exe.config")));
            // Removed although VMSClient.exe is not registered, while the registered
            // IVYAgentService.exe keeps its config.
            Assert.False(File.Exists(Path.Combine(sBinDir, "VMSClient.exe.config")));
            Assert.False(File.Exists(Path.Combine(sBinDir, "VMSWebBrowser.exe.config")));
            Assert.True(File.Exists(Path.Combine(sBinDir, "IVYAgentService.exe.config")));
            Directory.Delete(sRoot, true);
        }

        [Fact]
        public void VmsModeMarkerEndingWithNewlineStillNamesTheProcess()
        {
            string sRoot = Path.Combine(Path.GetTempPath(), "vms-fixer-" + Guid.NewGuid().ToString("N"));
            string sBinDir = MakeBin(sRoot, "EvraVia.exe.config");
            // A marker saved by a text editor ends with a newline.
            string sMarker = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Is_VMS");
            // The same name with a trailing "\n", so the config is only removed if the fixer trims
            // it before matching.
            File.WriteAllText(sMarker, "EvraVia.exe\n");
            try
            {
                RunFixer(sRoot, sBinDir, new[] { "EvraVia.exe" });
            }
            finally
            {
                File.Delete(sMarker);
            }

            Assert.False(File.Exists(Path.Combine(sBinDir, "EvraVia.exe.config")));
            Directory.Delete(sRoot, true);
        }
    }
}
