/*
 * Installer custom action that hooks into the install, commit and uninstall phases of a setup
 * package. Before install, it stops running copies of the application and starts an msiexec
 * removal of another registered product with the same display name. It then launches a bundled
 * DirectX runtime package when registry checks find no suitable version; after install, it hands
 * runtime files to FilesManager. At commit and after uninstall, it deletes folders and file types
 * in the parent of the installer's directory, chosen by a bit flag. The static
 * _sInstallerDirectory is shared by these steps, and nearly every step catches and discards its
 * own exceptions.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Timers;
using System.Diagnostics;
using System.Configuration.Install;
using System.ComponentModel;
using System.Collections;
using System.Net.NetworkInformation;
using System.Text;
using Microsoft.Win32;
using System.Security.Cryptography;
using System.Net.Sockets;
using System.Reflection;
using System.Linq;
using InstallVMSStartup;
using CynoNia.Model.Wins;
using CynoNia.Model.WinApi;

/// <summary>
///   The service installer
/// </summary>
[RunInstaller(true)]
public class MyInstallerClass : Installer
{
    #region Events


    /// <summary>
    /// This is the directory holding this assembly. It is static, set by OnBeforeInstall,
    /// OnCommitting, OnAfterUninstall and UninstallOtherBuildAPP, and read by the DirectX, runtime
    /// and after-install steps, which treat its parent ("..\\") as the application folder.
    /// </summary>
    public static string _sInstallerDirectory;
    /// <summary>
    /// Looked up under HKEY_CLASSES_ROOT; the x64 key below is only tried when this one gives no
    /// version.
    /// </summary>
    private const string _sDirectX86RegPath = "Installer\\Dependencies\\Microsoft.Windows.WindowsSDKDirectXx86Remote.x86.10";
    private const string _sDirectX64RegPath = "Installer\\Dependencies\\Microsoft.Windows.WindowsSDKDirectXx64Remote.x64.10";
    /// <summary>
    /// Looked up under HKEY_LOCAL_MACHINE, and only when neither SDK key exists.
    /// </summary>
    private const string _sDirectXWin7RegPath = "SOFTWARE\\Microsoft\\DirectX";
    /// <summary>
    /// Passed as the first argument of FilesManager.CopyInstallConfigedAppRuntimeToCurrentVMS.
    /// </summary>
    private const string _sInstallLogFile = "C:\\installvms.txt";

    /// <summary>
    ///   The constructor
    /// </summary>
    public MyInstallerClass()
    {
        try
        {
            Committed += MyInstaller_Committed;
            Committing += MyInstaller_Committing;
        }
        catch (Exception)
        {
        }
    }

    private void MyInstaller_Committing(object sender, InstallEventArgs e)
    {
        try
        {
        }
        catch (Exception)
        {
        }
    }

    private void MyInstaller_Committed(object sender, InstallEventArgs e)
    {
        try
        {
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    ///   Perform the Install
    /// </summary>
    /// <param name="savedState">
    ///   The saved state of the install
    /// </param>
    public override void Install(IDictionary savedState)
    {
        // Exceptions from base.Install are caught and discarded here, so they are not reported to
        // the caller.
        try
        {
            base.Install(savedState);
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    ///   Perform the Commit
    /// </summary>
    /// <param name="savedState">
    ///   The saved state of the install
    /// </param>
    public override void Commit(IDictionary savedState)
    {
        try
        {
            base.Commit(savedState);
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    ///   Perform the Rollback
    /// </summary>
    /// <param name="savedState">
    ///   The saved state of the install
    /// </param>
    public override void Rollback(IDictionary savedState)
    {
        try
        {
            base.Rollback(savedState);
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    ///   Perform the Uninstall
    /// </summary>
    /// <param name="savedState">
    ///   The saved state of the uninstall
    /// </param>
    public override void Uninstall(IDictionary savedState)
    {
        try
        {
            base.Uninstall(savedState);
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    ///   Overrides Committing
    /// </summary>
    /// <param name="savedState">
    ///   The saved state of the service
    /// </param>
    protected override void OnCommitting(IDictionary savedState)
    {
        try
        {
            _sInstallerDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            // The flag adds up to 1+4+8+16+32+64+128+256 = 509, which sets every bit
            // DeletePartFiles tests except bit 1. The ..\\Data folder is kept, while backup,
            // FFmpeg, Resources, the x64/x86 and SDK folders, and *.exe, *.dll and *.bat files in
            // the parent folder are removed.
            var deleteFlag = 1;
            deleteFlag += 4;
            deleteFlag += 8;
            deleteFlag += 16;
            deleteFlag += 32;
            deleteFlag += 64;
            deleteFlag += 128;
            deleteFlag += 256;
            DeletePartFiles(_sInstallerDirectory, deleteFlag, false);
        }
        catch (Exception)
        {
        }
        // Called outside the try, so the Committing event is still raised when the deletion fails.
        base.OnCommitting(savedState);
    }

    /// <summary>
    /// Returns true as soon as the subkey opens, even when it has no "Version" value. sVersion is
    /// only overwritten when that value exists, so the caller's earlier value survives otherwise.
    /// Forward slashes become backslashes first, e.g. "SOFTWARE/Microsoft/DirectX" becomes
    /// "SOFTWARE\\Microsoft\\DirectX". An exception before the key opens yields false.
    /// </summary>
    private bool CheckRegeditVersions(string sRegeditPath, ref RegistryKey objRootKey, ref string sVersion)
    {
        var bAppInstalled = false;
        try
        {
            RegistryKey reginfo = null;
            if (sRegeditPath.Contains("/"))
            {
                sRegeditPath = sRegeditPath.Replace("/", "\\");
            }

            reginfo = objRootKey.OpenSubKey(sRegeditPath);
            if (reginfo == null)
            {
                return bAppInstalled;
            }

            bAppInstalled = true;
            var versionValue = reginfo.GetValue("Version");
            if (versionValue != null)
            {
                sVersion = versionValue.ToString();
            }
        }
        catch (Exception)
        {
        }
        return bAppInstalled;
    }

    /// <summary>
    ///   根据显示命获取注册码
    /// </summary>
    /// <param name="displayName">要卸载的软件显示名称</param>
    /// <returns>返回卸载所需要的注册码</returns>
    private string GetProductGuid(string displayName)
    {
        // Scans the HKLM Uninstall subkeys for an exact DisplayName match whose UninstallString
        // contains "MsiExec.exe" (case-sensitive), and returns the text between the first braces.
        // For example, "MsiExec.exe /X{ABC}" splits into "MsiExec.exe /X", "ABC" and "", giving
        // "ABC" without braces. The result stays empty when nothing matches.
        var guid = string.Empty;
        try
        {
            const string registryKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
            var key = Registry.LocalMachine.OpenSubKey(registryKey, true);
            // 开始循环遍历键值
            foreach (var keyName in key.GetSubKeyNames())
            {
                // 打开子键, 开始判断.
                var subkey = key.OpenSubKey(keyName);
                // A subkey that cannot be read is skipped, and the scan moves on to the next one.
                try
                {
                    // 如果含有DisplayName字符串.
                    if (subkey.GetValueNames().Any(n => n == "DisplayName"))
                    {
                        if (subkey.GetValue("DisplayName").ToString() == displayName &&
                            subkey.GetValueNames().Any(n => n == "UninstallString"))
                        {
                            string uninstallString = subkey.GetValue("UninstallString").ToString();
                            if (uninstallString.Contains("MsiExec.exe"))
                            {
                                guid = uninstallString.Split('{', '}')[1];
                                break;
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }
        catch (Exception)
        {
        }

        return guid;
    }

    /// <summary>
    ///   卸载安装的软件
    /// </summary>
    private void UninstallOtherBuildAPP()
    {
        try
        {
            var installVMSAssembly = Assembly.GetExecutingAssembly();
            var installVMSAssemblyName = installVMSAssembly.FullName;

            // A parameter missing from the install context reads as null.
            var guid = Context.Parameters["ProductCode"];
            var productName = Context.Parameters["ProductName"];
            var sourcePath = Context.Parameters["SourcePath"];
            var targetdir = Context.Parameters["targetdir"];
            // This is the brace-less code of an installed product whose display name equals
            // ProductName, or empty if there is none.
            var productGuid = GetProductGuid(productName);
            if (StringHelper.IsEmpty(ref guid))
            {
                return;
            }

            // Stops when the registered entry's code equals this package's ProductCode parameter.
            if (guid.Equals(productGuid))
            {
                return;
            }

            // Braces are put back around the code for msiexec; e.g. "ABC" gives "/x {ABC} /quiet
            // /norestart", which removes it without UI or reboot.
            var argumentsString = "/x {" + productGuid + "} /quiet /norestart";
            var objUninstallProcess = new Process
                                    {
                                        StartInfo =
                                            {
                                                FileName = "msiexec.exe",
                                                Arguments = argumentsString
                                            }
                                    };
            // The removal is started but not awaited, so it runs alongside the rest of this
            // install.
            objUninstallProcess.Start();

            // 生成install文件
            var sInstallContent = productGuid + "|" + productName + "|" + guid + "@" + sourcePath + "@" +
                                  targetdir;
            // The record reads productGuid|productName|ProductCode@SourcePath@targetdir, e.g.
            // "A|B|C@S@T". It is encoded as UTF-8 without a byte-order mark.
            var installContentArray = new UTF8Encoding().GetBytes(sInstallContent);
            _sInstallerDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            // install.txt is created beside this assembly, and FileMode.Create replaces any
            // earlier file.
            var fs = new FileStream(Path.Combine(_sInstallerDirectory, "install.txt"), FileMode.Create);
            if (fs != null && fs.CanWrite)
            {
                fs.Write(installContentArray, 0, installContentArray.Length);
                fs.Flush();
                fs.Close();
            }
        }
        catch (Exception)
        {
        }
    }

    private void CheckNInstallDX()
    {
        try
        {
            var bIsSdkInstalled = false;
            var bIsDirectXInstalled = false;

            var regRootKeyClassesRoot = Registry.ClassesRoot;
            var regRootKeyLocalMachine = Registry.LocalMachine;

            string sSdkVersion = null;
            // The SDK dependency is looked up under the x86 key first, then under the x64 key.
            // Both results go into sSdkVersion.
            bIsSdkInstalled = CheckRegeditVersions(_sDirectX86RegPath, ref regRootKeyClassesRoot, ref sSdkVersion);
            if ((!bIsSdkInstalled) || (sSdkVersion == null))
            {
                bIsSdkInstalled = CheckRegeditVersions(_sDirectX64RegPath, ref regRootKeyClassesRoot, ref sSdkVersion);
            }
            if (bIsSdkInstalled && (sSdkVersion != null))
            {
                var sVersionArray = sSdkVersion.Split('.');
                if (sVersionArray.Length > 1)
                {
                    var nSdkMajor = Convert.ToInt32(sVersionArray[0]);
                    var nSdkMinor = Convert.ToInt32(sVersionArray[1]);
                    // Any SDK major version of 10 or more ends the method without installing
                    // anything; e.g. "10.0.1" gives 10 and returns. A non-numeric part makes
                    // Convert.ToInt32 throw, and the outer catch then ends the method with nothing
                    // launched.
                    if (nSdkMajor >= 10 || (nSdkMajor == 10 && nSdkMinor >= 1))
                    {
                        return;
                    }
                }
            }

            string sDirectXVersion = null;
            // The DirectX key is consulted only when no SDK key was found. An SDK found with a
            // lower version skips this check and goes straight to the package launch.
            if (!bIsSdkInstalled)
            {
                bIsDirectXInstalled = CheckRegeditVersions(_sDirectXWin7RegPath, ref regRootKeyLocalMachine, ref sDirectXVersion);
            }
            if (bIsDirectXInstalled && (sDirectXVersion != null))
            {
                var sVersionArray = sDirectXVersion.Split('.');
                if (sVersionArray.Length > 1)
                {
                    var nDirectXMajor = Convert.ToInt32(sVersionArray[0]);
                    var nDirectXMinor = Convert.ToInt32(sVersionArray[1]);
                    // A major version of 4 or more counts as present; e.g. "4.09.00.0904" gives 4
                    // and returns.
                    if (nDirectXMajor >= 4 || (nDirectXMajor == 4 && nDirectXMinor >= 9))
                    {
                        return;
                    }
                }
            }

            // Relies on _sInstallerDirectory having been set in OnBeforeInstall. The process
            // working directory is moved there and stays there.
            var sCurrentPath = _sInstallerDirectory;
            Directory.SetCurrentDirectory(sCurrentPath);
            var sFilePath = Path.Combine(sCurrentPath, "SlimDX_Env.msi");
            if (!File.Exists(sFilePath))
            {
                return;
            }
            // Started through the shell so the .msi is opened by Windows Installer; the call does
            // not wait for it to finish.
            Process.Start(sFilePath);
        }
        catch (Exception)
        {
        }
    }

    private void CopyNewestVersionRuntimeDlls(string sAppPath)
    {
        try
        {
            // Exceptions are passed to ExceptionHelper.ExceptionParser instead of escaping to the
            // install hook.
            FilesManager.CopyNewestVersionRuntimeDlls(_sInstallerDirectory, sAppPath);
        }
        catch (Exception ex)
        {
            ExceptionHelper.ExceptionParser(false, ref ex, true);
        }
    }

    /// <summary>
    ///   Overrides BeforeInstall
    /// </summary>
    /// <param name="savedState">
    ///   The saved state of the service
    /// </param>
    protected override void OnBeforeInstall(IDictionary savedState)
    {
        try
        {
            // Must be set first, because CheckNInstallDX reads it and OnAfterInstall later reuses
            // it. Running copies are killed before the other product is removed and before the
            // runtime check.
            _sInstallerDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            TerminateVMSProcess();
            UninstallOtherBuildAPP();
            CheckNInstallDX();

        }
        catch (Exception)
        {
        }
        // Called outside the try, so the BeforeInstall event is raised even when the steps above
        // fail.
        base.OnBeforeInstall(savedState);
    }

    /// <summary>
    ///   Overrides AfterInstall
    /// </summary>
    protected override void OnAfterInstall(IDictionary savedState)
    {
        try
        {
            // Both steps target the parent of _sInstallerDirectory, which is not refreshed here.
            // If it was never set in this process, Path.Combine throws on null, and the catch
            // skips both steps.
            LoadInstallConfigedAppRuntime();
            var sAppPath = Path.Combine(_sInstallerDirectory, "..\\");
            CopyNewestVersionRuntimeDlls(sAppPath);
        }
        catch (Exception)
        {
        }
        base.OnAfterInstall(savedState);
    }

    private void LoadInstallConfigedAppRuntime()
    {
        try
        {
            var sAppPath = Path.Combine(_sInstallerDirectory, "..\\");
            var productname = GetProductName();
            FilesManager.CopyInstallConfigedAppRuntimeToCurrentVMS(_sInstallLogFile, sAppPath, productname, true);
        }
        catch (Exception ex)
        {
            ExceptionHelper.ExceptionParser(false, ref ex, true);
        }
    }

    private string GetProductName()
    {
        // When ProductName is missing, the null makes ToLower throw, so null is returned after the
        // exception is handed on. Names without ".exe" in any case get it appended: "VMS" becomes
        // "VMS.exe", while "Tool.EXE" is left as is.
        var sAppName = string.Empty;
        try
        {
            sAppName = Context.Parameters["ProductName"];
            if (!sAppName.ToLower().Contains(".exe"))
            {
                sAppName = sAppName + ".exe";
            }
        }
        catch (Exception ex)
        {
            ExceptionHelper.ExceptionParser(false, ref ex, true);
        }
        return sAppName;
    }

    private void TerminateVMSProcess()
    {
        try
        {
            var sAppName = GetProductName();
            // Characters cmd treats specially (& | < > ^ " %) are removed before the name is
            // placed inside quotes on the command line; e.g. "A&B.exe" becomes "AB.exe". A null
            // name becomes empty and skips the first TASKKILL.
            var sSafeAppName = sAppName == null
                                   ? string.Empty
                                   : new string(sAppName.Where(c => "&|<>^\"%".IndexOf(c) < 0).ToArray());
            if (!string.IsNullOrEmpty(sSafeAppName))
            {
                // The trailing * makes TASKKILL match image names beginning with this name; /F
                // forces termination and /T also ends child processes.
                CommonFunction.RunCMDCommand("TASKKILL /F /T /IM \"" + sSafeAppName + "*\"");
            }
            // VMSClient.exe is killed every time, even when no product name was found.
            CommonFunction.RunCMDCommand("TASKKILL /F /T /IM VMSClient.exe");
        }
        catch (Exception ex)
        {
            ExceptionHelper.ExceptionParser(false, ref ex, true);
        }
    }

    /// <summary>
    ///   Overrides BeforeUninstall
    /// </summary>
    /// <param name="savedState">
    ///   The saved state of the service
    /// </param>
    protected override void OnBeforeUninstall(IDictionary savedState)
    {
        try
        {
            // Stops running copies before the uninstall removes their files.
            TerminateVMSProcess();
        }
        catch (Exception)
        {
        }
        base.OnBeforeUninstall(savedState);
    }

    /// <summary>
    ///   Overrides the AfterUninstall
    /// </summary>
    /// <param name="savedState">
    ///   The saved state of the service
    /// </param>
    protected override void OnAfterUninstall(IDictionary savedState)
    {
        try
        {
            // 找到安装目录
            _sInstallerDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            DeleteAllSelf(_sInstallerDirectory);
        }
        catch (Exception)
        {
        }
        base.OnAfterUninstall(savedState);
    }
    /// <summary>
    /// Each bit of nDeleteFlag selects what is removed from the parent of sAppDirectory: 0 backup,
    /// 1 Data, 2 FFmpeg, 3 Resources, 4 x64 and SDK_X64, 5 x86 and SDK_X86, 6 *.exe, 7 *.dll, 8
    /// *.bat.
    /// </summary>
    private void DeletePartFiles(string sAppDirectory, int nDeleteFlag, bool bIsNeedProcessExit)
    {
        // The first exception ends the method, so any deletions after it are skipped.
        try
        {
            // Every "..\\" path below is relative, so it resolves against this working directory
            // and points at the parent of sAppDirectory.
            Directory.SetCurrentDirectory(sAppDirectory);
            if ((nDeleteFlag & 1) == 1)
            {
                FilesManager.DeleteDirectory("..\\backup");
            }
            if (((nDeleteFlag >> 1) & 1) == 1)
            {
                FilesManager.DeleteDirectory("..\\Data");
            }
            if (((nDeleteFlag >> 2) & 1) == 1)
            {
                FilesManager.DeleteDirectory("..\\FFmpeg");
            }
            if (((nDeleteFlag >> 3) & 1) == 1)
            {
                FilesManager.DeleteDirectory("..\\Resources");
            }
            if (((nDeleteFlag >> 4) & 1) == 1)
            {
                FilesManager.DeleteDirectory("..\\x64");
                FilesManager.DeleteDirectory("..\\SDK_X64");
            }
            if (((nDeleteFlag >> 5) & 1) == 1)
            {
                FilesManager.DeleteDirectory("..\\x86");
                FilesManager.DeleteDirectory("..\\SDK_X86");
            }
            if (((nDeleteFlag >> 6) & 1) == 1)
            {
                FilesManager.DeleteDstTypeFile("..\\", "*.exe");
            }
            if (((nDeleteFlag >> 7) & 1) == 1)
            {
                FilesManager.DeleteDstTypeFile("..\\", "*.dll");
            }
            // These file types and the install folder are removed whatever the flag holds.
            FilesManager.DeleteDstTypeFile("..\\", "*.xml");
            FilesManager.DeleteDstTypeFile("..\\", "*.pdb");
            FilesManager.DeleteDstTypeFile("..\\", "*.dmp");
            FilesManager.DeleteDirectory("..\\install");
            if (((nDeleteFlag >> 8) & 1) == 1)
            {
                FilesManager.DeleteDstTypeFile("..\\", "*.bat");
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    ///   Deletes all self directory
    /// </summary>
    /// <param name="sAppDirectory">
    ///   The application directory
    /// </param>
    private void DeleteAllSelf(string sAppDirectory)
    {
        try
        {
            // 0xFFFFFF - 2 = 0xFFFFFD clears only bit 1, so ..\\Data is kept. For the nine bits
            // DeletePartFiles tests, this selects the same set as the commit flag 509.
            var deleteFlag = 0xFFFFFF;
            deleteFlag -= 2;

            DeletePartFiles(sAppDirectory, deleteFlag, true);
        }
        catch (Exception)
        {
        }
    }

    #endregion
    /// <summary>
    /// Does nothing; all work runs through the installer overrides above.
    /// </summary>
    public static void Main()
    {
    }
}
