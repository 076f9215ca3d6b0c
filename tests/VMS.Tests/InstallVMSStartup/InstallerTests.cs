/*
 * Builds a throwaway app folder with setup and install subfolders and calls MyInstallerClass's
 * non-public steps on it through reflection. OnAfterInstall must take the runtime section from
 * install/VMSClient.exe.config into the app's own config and keep its other sections.
 * DeleteAllSelf must remove the program files and folders while keeping Data. Each test restores
 * the current directory in a finally block in case the step changes it, then deletes the folder.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using Xunit;

namespace VMS.Tests.InstallVMSStartup
{
    /// <summary>
    /// Drives MyInstallerClass's own steps on a scratch app folder (installer in app/setup); the
    /// steps that resolve the folder from the assembly location are not called here.
    /// </summary>
    public class InstallerTests
    {
        /// <summary>
        /// sSetupDir is the installer's own folder; its parent is the app folder, and the install
        /// subfolder holds the config file that is merged in.
        /// </summary>
        private static string MakeApp(out string sSetupDir)
        {
            string sAppDir = Path.Combine(Path.GetTempPath(), "vms-install-" + Guid.NewGuid().ToString("N"));
            sSetupDir = Path.Combine(sAppDir, "setup");
            Directory.CreateDirectory(sSetupDir);
            Directory.CreateDirectory(Path.Combine(sAppDir, "install"));
            return sAppDir;
        }

        /// <summary>
        /// GetMethod looks up a private instance step by name; if none is found it returns null and
        /// the Invoke call throws NullReferenceException, while an exception inside the step
        /// arrives wrapped in TargetInvocationException.
        /// </summary>
        private static void CallInstallerStep(MyInstallerClass objInstaller, string sMethod, params object[] arrArgs)
        {
            typeof(MyInstallerClass).GetMethod(sMethod, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(objInstaller, arrArgs);
        }

        [Fact]
        public void AfterInstallMergesRuntimeSectionIntoAppConfig()
        {
            string sSetupDir;
            string sAppDir = MakeApp(out sSetupDir);
            File.WriteAllText(Path.Combine(sAppDir, "install", "VMSClient.exe.config"),
                "<configuration><startup/><runtime><new/></runtime></configuration>");
            File.WriteAllText(Path.Combine(sAppDir, "VMSClient.exe.config"),
                "<configuration><appSettings><add key=\"Kept\" value=\"1\"/></appSettings><runtime><old/></runtime></configuration>");
            string sOldDir = Directory.GetCurrentDirectory();
            try
            {
                // The static folder is set before the call so the step works on sSetupDir instead
                // of the folder of the assembly.
                MyInstallerClass._sInstallerDirectory = sSetupDir;
                CallInstallerStep(new MyInstallerClass(), "OnAfterInstall", new Hashtable());
            }
            finally
            {
                Directory.SetCurrentDirectory(sOldDir);
            }

            // Only runtime is swapped: appSettings from the old file stays, <old/> becomes <new/>,
            // and the install file's startup element is not copied.
            Assert.Equal("<configuration><appSettings><add key=\"Kept\" value=\"1\"/></appSettings><runtime><new/></runtime></configuration>",
                File.ReadAllText(Path.Combine(sAppDir, "VMSClient.exe.config")));
            Directory.Delete(sAppDir, true);
        }

        [Fact]
        public void UninstallCleanupKeepsData()
        {
            string sSetupDir;
            string sAppDir = MakeApp(out sSetupDir);
            Directory.CreateDirectory(Path.Combine(sAppDir, "Data"));
            File.WriteAllText(Path.Combine(sAppDir, "Data", "VMS.db"), "db");
            Directory.CreateDirectory(Path.Combine(sAppDir, "SDK_X64"));
            File.WriteAllText(Path.Combine(sAppDir, "EvraVia.exe"), "exe");
            File.WriteAllText(Path.Combine(sAppDir, "CynoNia.dll"), "dll");
            string sOldDir = Directory.GetCurrentDirectory();
            try
            {
                // DeleteAllSelf is given the setup folder directly and clears its parent app
                // folder.
                CallInstallerStep(new MyInstallerClass(), "DeleteAllSelf", sSetupDir);
            }
            finally
            {
                Directory.SetCurrentDirectory(sOldDir);
            }

            Assert.True(File.Exists(Path.Combine(sAppDir, "Data", "VMS.db")));
            Assert.False(File.Exists(Path.Combine(sAppDir, "EvraVia.exe")));
            Assert.False(File.Exists(Path.Combine(sAppDir, "CynoNia.dll")));
            Assert.False(Directory.Exists(Path.Combine(sAppDir, "SDK_X64")));
            // The install folder made by MakeApp is removed along with the program files.
            Assert.False(Directory.Exists(Path.Combine(sAppDir, "install")));
            Directory.Delete(sAppDir, true);
        }
    }
}
