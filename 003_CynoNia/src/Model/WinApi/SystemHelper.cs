/*
 * Gathers Windows helpers used across the app: an NTP time query, MSI installs, folder ACL checks,
 * throttled forced garbage collection, sound playback, process and shell launching, and HKLM
 * registry work. The registry work covers recorded install paths and the Run autostart key.
 * Registry access goes through IsRegExistKey, which opens or creates a key and reports whether a
 * named value exists; GetSystemInstallPath, RecordSystemInstallPath and SystemAutoRun all build on
 * it and use the key it hands back. Nearly every method catches its own exceptions, sends them to
 * ExceptionHelper.ExceptionParser and returns a default such as false, an empty string or the
 * local clock.
 */
namespace CynoNia.Model.WinApi;

using CynoNia.Defines;
using CynoNia.Model.Wins;
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Media;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;

public class SystemHelper
{
    /// <summary>
    /// Appended by GetTorroBexRegexPath to either uninstall root to form the key that holds
    /// recorded install paths.
    /// </summary>
    private const string _sSystemUninstallRegSubPath = "\\TorroBex";
    private const string _sSystemUninstallX64RegPath = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall";
    /// <summary>
    /// WOW6432Node is the registry view that 32-bit programs see for this key on 64-bit Windows.
    /// </summary>
    private const string _sSystemUninstallX86RegPath = "SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall";
    private const string _sSystemAutoRunRegPath = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run";
    /// <summary>
    /// PlaySound flags: SND_FILENAME makes the first argument a file path, and SND_ASYNC returns
    /// before playback ends.
    /// </summary>
    public const int SND_FILENAME = 0x00020000;
    public const int SND_ASYNC = 0x0001;

    /// <summary>
    /// Earliest time the next CallGCFunction may collect. It starts at class load time, so the
    /// first call always goes through.
    /// </summary>
    private static DateTime _objLastGCCallTime = DateTime.Now;

    /// <summary>
    /// Callback signature that MSI invokes for UI messages once it is registered with
    /// MsiSetExternalUI.
    /// </summary>
    private delegate int InstallUIHandler(IntPtr context, int messageType, string message);

    private static readonly InstallUIHandler _objInstallUIHandler = new InstallUIHandler(Handler);

    /// <summary>
    /// Field order and ushort sizes follow the Win32 SYSTEMTIME layout that SetSystemTime reads by
    /// reference; SetSystemTime treats the values as UTC.
    /// </summary>
    public struct SYSTEMTIME
    {
        public ushort Year;
        public ushort Month;
        public ushort DayOfWeek;
        public ushort Day;
        public ushort Hour;
        public ushort Minute;
        public ushort Second;
        public ushort Milliseconds;
    }

    [DllImport("msi.dll", EntryPoint = "MsiInstallProduct", CharSet = CharSet.Unicode)]
    private static extern int MsiInstallProduct(string packagePath, string commandLine);

    [DllImport("msi.dll", EntryPoint = "MsiSetExternalUI", CharSet = CharSet.Unicode)]
    private static extern int MsiSetExternalUI(InstallUIHandler handler, int messageFilter, IntPtr context);

    [DllImport("kernel32.dll", EntryPoint = "SetSystemTime", CharSet = CharSet.Auto, SetLastError = true)]
    public static extern bool SetSystemTime(ref SYSTEMTIME st);

    [DllImport("winmm.dll", EntryPoint = "PlaySound")]
    public static extern bool PlaySound(string pszSound, int hmod, int fdwSound);

    public static DateTime GetNetworkTime()
    {
        try
        {
            // A 48-byte NTP packet whose first byte 0x1B encodes leap indicator 0, version 3 and
            // mode 3 (client); the same buffer is reused for the reply.
            var ntpData = new byte[48];
            ntpData[0] = 0x1B;
            // Port 123 is NTP. Only the first address the host name resolves to is tried.
            var ipEndPoint = new IPEndPoint(Dns.GetHostEntry("time.windows.com").AddressList[0], 123);
            // A reply that does not come within 3 seconds throws. On any failure the local UtcNow
            // is returned instead, so callers cannot tell a network time from a fallback.
            using (var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
            {
                socket.ReceiveTimeout = 3000;
                socket.Connect(ipEndPoint);
                socket.Send(ntpData);
                socket.Receive(ntpData);
                socket.Close();
            }
            // Bytes 40 to 47 of the reply are the transmit timestamp: 32 bits of whole seconds,
            // then a 32-bit fraction. Both are big-endian, which is why they are swapped next.
            ulong intPart = BitConverter.ToUInt32(ntpData, 40);
            ulong fractPart = BitConverter.ToUInt32(ntpData, 44);
            intPart = SwapEndianness(intPart);
            fractPart = SwapEndianness(fractPart);
            // The fraction is fractPart/2^32 of a second, so 0x80000000 adds 500 ms. Multiplying
            // by 1000 before dividing keeps the precision, and ulong holds fractPart*1000 (below
            // 2^42) without overflow.
            var milliseconds = intPart * 1000 + fractPart * 1000 / 0x100000000UL;
            // The base DateTime has Kind Unspecified, so the result holds a UTC value but is not
            // marked as UTC.
            return new DateTime(1900, 1, 1).AddMilliseconds((long)milliseconds);
        }
        catch (Exception e)
        {
            ExceptionHelper.ExceptionParser(false, e);
        }
        return DateTime.UtcNow;
    }

    /// <summary>
    /// Reverses the order of the low four bytes, so 0x11223344 becomes 0x44332211 and any bits
    /// above 32 are dropped. On a little-endian host this turns the network-order bytes read by
    /// BitConverter into their real value.
    /// </summary>
    private static uint SwapEndianness(ulong x)
    {
        try
        {
            return (uint)(((x & 0x000000ff) << 24) +
                          ((x & 0x0000ff00) << 8) +
                          ((x & 0x00ff0000) >> 8) +
                          ((x & 0xff000000) >> 24));
        }
        catch (Exception e)
        {
            ExceptionHelper.ExceptionParser(false, e);
        }
        return 0;
    }

    /// <summary>
    /// Answers 0 to every UI message it receives, meaning no action was taken, so the installer
    /// goes on with its own handling.
    /// </summary>
    private static int Handler(IntPtr context, int messageType, string message)
    {
        return 0;
    }

    /// <summary>
    /// The integer results of both MSI calls are not read. True means both calls returned, and
    /// false comes only from an exception, such as msi.dll failing to load.
    /// </summary>
    public static bool InstallMsiSource(string sInstallSourcePath, string sInstallCmd)
    {
        bool bRes = false;
        try
        {
            // The delegate passed to native code is stored in a static field, so it stays
            // reachable for as long as MSI may call back during this install.
            MsiSetExternalUI(_objInstallUIHandler, 575, IntPtr.Zero);
            // Installs the package at the given path, using sInstallCmd as its property command
            // line. UI messages selected by the filter above go to Handler.
            MsiInstallProduct(sInstallSourcePath, sInstallCmd);
            return true;
        }
        catch (Exception e)
        {
            ExceptionHelper.ExceptionParser(false, e);
        }
        return bRes;
    }

    /// <summary>
    /// The return value says whether the check ran, not whether access is granted; the answer is in
    /// the two out flags. Explicit and inherited rules are read with accounts as NTAccount. A flag
    /// turns on when any Allow rule, for any account, contains every bit of Read or Write. Deny
    /// rules are not taken into account.
    /// </summary>
    public static bool IsDirectoryHasReadWritePrivilege(string sFolder, out bool bHasReadPrivilege, out bool bHasWritePrivilege)
    {
        bHasReadPrivilege = false;
        bHasWritePrivilege = false;
        try
        {
            // An empty path or a missing folder returns false with both flags still false.
            if (StringHelper.IsEmpty(sFolder) || !Directory.Exists(sFolder))
            {
                return false;
            }
            foreach (FileSystemAccessRule objRule in Directory.GetAccessControl(sFolder).GetAccessRules(true, true, typeof(NTAccount)))
            {
                if ((FileSystemRights.Read & objRule.FileSystemRights) == FileSystemRights.Read && objRule.AccessControlType == AccessControlType.Allow)
                {
                    bHasReadPrivilege = true;
                }
                if ((FileSystemRights.Write & objRule.FileSystemRights) == FileSystemRights.Write && objRule.AccessControlType == AccessControlType.Allow)
                {
                    bHasWritePrivilege = true;
                }
                // Once both flags are set, later rules cannot change the answer, so the scan
                // stops.
                if (bHasReadPrivilege && bHasWritePrivilege)
                {
                    break;
                }
            }
            return true;
        }
        catch (Exception e)
        {
            ExceptionHelper.ExceptionParser(false, e);
        }
        return false;
    }

    public static string GetCommonLibMajorVersion()
    {
        try
        {
            var objVersionAttr = (AssemblyFileVersionAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyFileVersionAttribute));
            if (objVersionAttr == null)
            {
                return "";
            }
            return objVersionAttr.Version;
        }
        catch (Exception e)
        {
            ExceptionHelper.ExceptionParser(false, e);
        }
        return "";
    }

    /// <summary>
    /// Throttled: each run pushes the next allowed time five seconds ahead, and calls before then
    /// return at once. For example, a run at time t blocks further collections until t+5 s.
    /// </summary>
    public static void CallGCFunction()
    {
        try
        {
            if (_objLastGCCallTime.CompareTo(DateTime.Now) > 0)
            {
                return;
            }
            _objLastGCCallTime = DateTime.Now.AddSeconds(5);
            // Collect, wait for finalizers, then collect again, so objects released by finalizers
            // are reclaimed within the same call.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            GC.WaitForFullGCComplete();
        }
        catch (Exception e)
        {
            ExceptionHelper.ExceptionParser(false, e);
        }
    }

    /// <summary>
    /// Plays the alarm file asynchronously and returns at once. A missing file is skipped without
    /// any sound.
    /// </summary>
    public static void PlayDevAlarmSound()
    {
        try
        {
            var sSoundPath = GlobalDefines._sAppPath + "Resources/Sound/alarm.wav";
            if (!File.Exists(sSoundPath))
            {
                return;
            }
            PlaySound(sSoundPath, 0, SND_FILENAME | SND_ASYNC);
        }
        catch (Exception e)
        {
            ExceptionHelper.ExceptionParser(false, e);
        }
    }

    /// <summary>
    /// Uses the Windows Asterisk system sound rather than a file. When bIsEnableSound is false it
    /// returns without playing anything.
    /// </summary>
    public static void PlayVMSAlarmSound(bool bIsEnableSound = true, VMSTaskType nTaskType = VMSTaskType.DoNothingTask)
    {
        try
        {
            if (!bIsEnableSound)
            {
                return;
            }
            SystemSounds.Asterisk.Play();
        }
        catch (Exception e)
        {
            ExceptionHelper.ExceptionParser(false, e);
        }
    }

    /// <summary>
    /// cmd /C runs sCmd and then closes; the text is appended as is, so cmd parses any quoting or
    /// operators in it. The method does not wait and captures no output.
    /// </summary>
    public static void RunCMDCommandInShell(string sCmd)
    {
        try
        {
            Process.Start(new ProcessStartInfo
            {
                FileName = "cmd.exe",
                Arguments = "/C " + sCmd,
                UseShellExecute = true
            });
        }
        catch (Exception e)
        {
            ExceptionHelper.ExceptionParser(false, e);
        }
    }

    /// <summary>
    /// Explorer's /open, switch opens the given folder in a window. The method returns without
    /// waiting.
    /// </summary>
    public static void OpenFolder(string sOpenPath)
    {
        try
        {
            Process.Start(new ProcessStartInfo("Explorer.exe")
            {
                Arguments = "/open," + sOpenPath
            });
        }
        catch (Exception e)
        {
            ExceptionHelper.ExceptionParser(false, e);
        }
    }

    /// <summary>
    /// cmd's start launches sCmd as its own process, or opens it with its associated program. start
    /// takes a leading quoted token in sCmd as a window title.
    /// </summary>
    public static void RunCMDStartCommand(string sCmd)
    {
        try
        {
            Process.Start(new ProcessStartInfo
            {
                FileName = "cmd.exe",
                Arguments = "/C start " + sCmd,
                UseShellExecute = false
            });
        }
        catch (Exception e)
        {
            ExceptionHelper.ExceptionParser(false, e);
        }
    }

    public static void RunProcessStartCommand(string sCmd)
    {
        try
        {
            Process.Start(sCmd);
        }
        catch (Exception e)
        {
            ExceptionHelper.ExceptionParser(false, e);
        }
    }

    /// <summary>
    /// An empty path returns without starting anything. The batch file starts with no window, and
    /// the method does not wait for it.
    /// </summary>
    public static void RunBatCommand(string sBatFileFullPath)
    {
        try
        {
            if (StringHelper.IsEmpty(sBatFileFullPath))
            {
                return;
            }
            Process.Start(new ProcessStartInfo
            {
                FileName = sBatFileFullPath,
                CreateNoWindow = true,
                UseShellExecute = false,
                Verb = "runas"
            });
        }
        catch (Exception e)
        {
            ExceptionHelper.ExceptionParser(false, e);
        }
    }

    /// <summary>
    /// UseShellExecute true lets the shell open the URL with its default handler, for example a
    /// browser for an http link.
    /// </summary>
    public static void RunCmdToOpenUrl(string sNetUrl)
    {
        try
        {
            Process.Start(new ProcessStartInfo
            {
                FileName = sNetUrl,
                UseShellExecute = true
            });
        }
        catch (Exception e)
        {
            ExceptionHelper.ExceptionParser(false, e);
        }
    }

    /// <summary>
    /// Returns what cmd writes to standard output, or an empty string on failure. Trailing
    /// ampersands are trimmed and " &amp;exit " is appended: "dir &amp;&amp;" becomes "dir
    /// &amp;exit ". This ends the shell after the command so ReadToEnd can finish.
    /// </summary>
    public static string RunCMDCommand(string sCmd, bool bIsUseShellExcute = false, bool bRedirectOutputStream = true, bool bCreateNoWindow = true)
    {
        var sCmdExe = "Cmd.exe";
        var sOutput = string.Empty;
        var objProcess = new Process();
        try
        {
            sCmd = sCmd.Trim().TrimEnd('&') + " &exit ";
            objProcess.StartInfo.FileName = sCmdExe;
            objProcess.StartInfo.UseShellExecute = bIsUseShellExcute;
            // bRedirectOutputStream sets all three streams. When it is false, StandardOutput is
            // not available, the read below throws, and the result stays empty.
            objProcess.StartInfo.RedirectStandardInput = bRedirectOutputStream;
            objProcess.StartInfo.RedirectStandardOutput = bRedirectOutputStream;
            objProcess.StartInfo.RedirectStandardError = bRedirectOutputStream;
            objProcess.StartInfo.CreateNoWindow = bCreateNoWindow;
            objProcess.StartInfo.Verb = "runas";
            // On the shell path the command goes in the /C arguments. Otherwise cmd starts bare
            // and the command is typed into its standard input.
            if (bIsUseShellExcute)
            {
                objProcess.StartInfo.Arguments = "/C " + sCmd;
            }
            objProcess.Start();
            if (!bIsUseShellExcute)
            {
                objProcess.StandardInput.WriteLine(sCmd);
                objProcess.StandardInput.AutoFlush = true;
                objProcess.StandardInput.Flush();
            }
            // Output is read to the end before WaitForExit, so a full output pipe cannot block cmd
            // while this method waits for it.
            sOutput = objProcess.StandardOutput.ReadToEnd();
            objProcess.WaitForExit();
            objProcess.Close();
        }
        catch (Exception e)
        {
            ExceptionHelper.ExceptionParser(false, e);
        }
        finally
        {
            try
            {
                objProcess.Dispose();
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, e);
            }
        }
        return sOutput;
    }

    /// <summary>
    /// Returns true only if the started process is still running right after Start, so a program
    /// that exits at once reports false. An empty or missing path returns false without starting
    /// anything. Disposing the Process object in finally releases only this handle; the program
    /// keeps running.
    /// </summary>
    public static bool CreateProcess(string sProcessFullPath)
    {
        bool bRes = false;
        var objProcess = new Process();
        try
        {
            if (StringHelper.IsEmpty(sProcessFullPath))
            {
                return bRes;
            }
            if (!File.Exists(sProcessFullPath))
            {
                return bRes;
            }
            objProcess.StartInfo.FileName = sProcessFullPath;
            objProcess.StartInfo.UseShellExecute = false;
            objProcess.StartInfo.Verb = "runas";
            objProcess.Start();
            if (!objProcess.HasExited)
            {
                bRes = true;
            }
        }
        catch (Exception e)
        {
            ExceptionHelper.ExceptionParser(false, e);
        }
        finally
        {
            try
            {
                objProcess.Dispose();
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, e);
            }
        }
        return bRes;
    }

    /// <summary>
    /// Scans the 64-bit uninstall entries for one whose DisplayName equals displayName exactly and
    /// whose UninstallString mentions MsiExec.exe, ignoring case. It returns the text between the
    /// first pair of braces, so "MsiExec.exe /X{ABC-123}" gives ABC-123. The result is empty when
    /// no entry matches.
    /// </summary>
    public static string GetProductGuid(string displayName)
    {
        var sProductGuid = string.Empty;
        try
        {
            var objUninstallKey = Registry.LocalMachine.OpenSubKey(_sSystemUninstallX64RegPath, true);
            foreach (var sSubKeyName in objUninstallKey.GetSubKeyNames())
            {
                var objSubKey = objUninstallKey.OpenSubKey(sSubKeyName);
                // An error in one entry is logged and the scan moves on to the next entry.
                try
                {
                    if (!objSubKey.GetValueNames().Any(n => n == "DisplayName"))
                    {
                        continue;
                    }
                    if (objSubKey.GetValue("DisplayName").ToString() != displayName || !objSubKey.GetValueNames().Any(n => n == "UninstallString"))
                    {
                        continue;
                    }
                    var sUninstallString = objSubKey.GetValue("UninstallString").ToString();
                    if (!StringHelper.Contains(sUninstallString, "MsiExec.exe", StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                    // Splitting on both braces leaves the text before '{' at index 0, so index 1
                    // is the GUID without its braces.
                    sProductGuid = sUninstallString.Split('{', '}')[1];
                    break;
                }
                catch (Exception e)
                {
                    ExceptionHelper.ExceptionParser(false, e);
                }
            }
        }
        catch (Exception e)
        {
            ExceptionHelper.ExceptionParser(false, e);
        }
        return sProductGuid;
    }

    /// <summary>
    /// Same pattern as the alarm: asynchronous playback, skipped when the file is missing.
    /// </summary>
    public static void PlayCaptureSound()
    {
        try
        {
            var sSoundPath = GlobalDefines._sAppPath + "Resources/Sound/snapshot.wav";
            if (!File.Exists(sSoundPath))
            {
                return;
            }
            PlaySound(sSoundPath, 0, SND_FILENAME | SND_ASYNC);
        }
        catch (Exception e)
        {
            ExceptionHelper.ExceptionParser(false, e);
        }
    }

    /// <summary>
    /// Unlike the other sounds, this one plays synchronously through SoundPlayer, so the caller is
    /// blocked until the file finishes.
    /// </summary>
    public static void PlayHumanFaceDetectedSound()
    {
        try
        {
            var sSoundPath = GlobalDefines._sAppPath + "Resources/Sound/humanface.wav";
            if (!File.Exists(sSoundPath))
            {
                return;
            }
            using (var objPlayer = new SoundPlayer(sSoundPath))
            {
                objPlayer.Load();
                objPlayer.PlaySync();
            }
        }
        catch (Exception e)
        {
            ExceptionHelper.ExceptionParser(false, e);
        }
    }

    /// <summary>
    /// Opens the HKLM key at sRegPath with the given rights, creating it if it is missing, and
    /// hands the key back through objRegistryKey. It returns whether a value named sRegItemName
    /// exists there, compared ignoring case. The key is left open for the caller.
    /// </summary>
    private static bool IsRegExistKey(string sRegPath, string sRegItemName, RegistryKeyPermissionCheck objPermission, RegistryRights objRights, ref RegistryKey objRegistryKey)
    {
        bool bRes = false;
        try
        {
            // Forward slashes become backslashes, because registry paths use only backslashes as
            // separators.
            if (sRegPath.Contains("/"))
            {
                sRegPath = sRegPath.Replace('/', '\\');
            }
            var objRootKey = Registry.LocalMachine;
            objRegistryKey = objRootKey.OpenSubKey(sRegPath, objPermission, objRights);
            if (objRegistryKey == null)
            {
                try
                {
                    objRegistryKey = objRootKey.CreateSubKey(sRegPath);
                }
                catch (Exception e)
                {
                    ExceptionHelper.ExceptionParser(false, e);
                }
            }
            if (objRegistryKey == null)
            {
                var arrPathParts = sRegPath.Split('\\');
                var objParentKey = objRootKey;
                RegistryKey objCreatedKey = null;
                foreach (var sPathPart in arrPathParts)
                {
                    objCreatedKey = objParentKey.CreateSubKey(sPathPart);
                }
                objRegistryKey = objCreatedKey;
            }
            if (objRegistryKey == null)
            {
                return false;
            }
            // The name check upper-cases both sides, so "App.EXE" matches "app.exe".
            foreach (var sValueName in objRegistryKey.GetValueNames())
            {
                if (sValueName.ToUpper() == sRegItemName.ToUpper())
                {
                    bRes = true;
                    break;
                }
            }
        }
        catch (Exception e)
        {
            ExceptionHelper.ExceptionParser(false, e);
        }
        return bRes;
    }

    /// <summary>
    /// Renames the shortcut named after VMSConfigFixer to a fixed name, on the public desktop and
    /// in a start-menu tools folder. A target that already exists is deleted first, so File.Move
    /// cannot fail on an existing destination. When the source shortcut is missing, that location
    /// is left unchanged.
    /// </summary>
    public static void FixFactoryToolLinkerFiles()
    {
        try
        {
            // Replacing "exe" with "lnk" turns the program name into the shortcut name
            // VMSConfigFixer.lnk.
            var sLinkName = "VMSConfigFixer.exe".Replace("exe", "lnk");
            var sDesktopPath = "C:\\Users\\Public\\Desktop";
            var sDesktopLink = Path.Combine(sDesktopPath, sLinkName);
            var sDesktopFixedLink = Path.Combine(sDesktopPath, "修复爱为工具无法打开.lnk");
            if (File.Exists(sDesktopLink) && File.Exists(sDesktopFixedLink))
            {
                File.Delete(sDesktopFixedLink);
            }
            if (File.Exists(sDesktopLink) && !File.Exists(sDesktopFixedLink))
            {
                File.Move(sDesktopLink, sDesktopFixedLink);
            }
            var sStartMenuPath = "C:\\ProgramData\\Microsoft\\Windows\\Start Menu\\Programs\\TORROBEX\\Tools";
            var sStartMenuLink = Path.Combine(sStartMenuPath, sLinkName);
            var sStartMenuFixedLink = Path.Combine(sStartMenuPath, "修复爱为工具无法打开.lnk");
            if (File.Exists(sStartMenuLink) && File.Exists(sStartMenuFixedLink))
            {
                File.Delete(sStartMenuFixedLink);
            }
            if (File.Exists(sStartMenuLink) && !File.Exists(sStartMenuFixedLink))
            {
                File.Move(sStartMenuLink, sStartMenuFixedLink);
            }
        }
        catch (Exception e)
        {
            ExceptionHelper.ExceptionParser(false, e);
        }
    }

    /// <summary>
    /// Chooses the 64-bit or WOW6432Node uninstall root from the caller's flag and appends the
    /// fixed subkey; the process bitness is not detected here.
    /// </summary>
    private static string GetTorroBexRegexPath(bool bIsX64Process)
    {
        var sRegPath = string.Empty;
        try
        {
            if (bIsX64Process)
            {
                sRegPath = _sSystemUninstallX64RegPath;
            }
            else
            {
                sRegPath = _sSystemUninstallX86RegPath;
            }
            sRegPath += _sSystemUninstallRegSubPath;
        }
        catch (Exception e)
        {
            ExceptionHelper.ExceptionParser(false, e);
        }
        return sRegPath;
    }

    /// <summary>
    /// Returns the recorded value as a string. It returns empty for an empty name, a key that
    /// cannot be opened, or a missing value. Because IsRegExistKey creates a key that is absent,
    /// even a read can leave an empty key behind.
    /// </summary>
    public static string GetSystemInstallPath(bool bIsX64Process, string sRegItemName)
    {
        try
        {
            if (StringHelper.IsEmpty(sRegItemName))
            {
                return string.Empty;
            }
            RegistryKey objRegistryKey = null;
            // The bool from IsRegExistKey is not needed here; the value is read directly, and
            // GetValue gives null when it is absent.
            IsRegExistKey(GetTorroBexRegexPath(bIsX64Process), sRegItemName, RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.FullControl, ref objRegistryKey);
            if (objRegistryKey == null)
            {
                return string.Empty;
            }
            var objValue = objRegistryKey.GetValue(sRegItemName);
            return objValue == null ? string.Empty : objValue.ToString();
        }
        catch (Exception e)
        {
            ExceptionHelper.ExceptionParser(false, e);
        }
        return string.Empty;
    }

    /// <summary>
    /// Stores the running executable's full path under a value named after its file name, so
    /// D:\App\Client.exe is stored as value Client.exe. Returns true when the value already matched
    /// or was written.
    /// </summary>
    public static bool RecordSystemInstallPath(bool bIsX64Process)
    {
        bool bRes = false;
        try
        {
            var sProcessPath = Process.GetCurrentProcess().MainModule.FileName;
            if (!File.Exists(sProcessPath))
            {
                return false;
            }
            var sFullPath = sProcessPath;
            // The text after the last backslash is the file name used as the value name.
            var sItemName = sFullPath.Substring(sFullPath.LastIndexOf('\\') + 1);
            var sRegPath = GetTorroBexRegexPath(bIsX64Process);
            RegistryKey objRegistryKey = null;
            IsRegExistKey(sRegPath, sItemName, RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.FullControl, ref objRegistryKey);
            if (objRegistryKey == null)
            {
                return false;
            }
            if (objRegistryKey.GetValue(sItemName) != null)
            {
                // Equals compares the stored object with the path string, so only an exact,
                // case-sensitive match skips the write.
                if (objRegistryKey.GetValue(sItemName).Equals(sFullPath))
                {
                    return true;
                }
                objRegistryKey.SetValue(sItemName, sFullPath);
            }
            else if (objRegistryKey.GetValue(sItemName) == null)
            {
                objRegistryKey.SetValue(sItemName, sFullPath);
            }
            objRegistryKey.Close();
            bRes = true;
        }
        catch (Exception e)
        {
            ExceptionHelper.ExceptionParser(false, e);
        }
        return bRes;
    }

    /// <summary>
    /// Adds this executable to the HKLM Run key, which Windows reads at sign-in to start listed
    /// programs, or removes it. With bIsNeedStart true, the path is written the same way as in
    /// RecordSystemInstallPath. With false, a value matching the file name, ignoring case, is
    /// deleted.
    /// </summary>
    public static bool SystemAutoRun(bool bIsNeedStart)
    {
        bool bRes = false;
        try
        {
            var sProcessPath = Process.GetCurrentProcess().MainModule.FileName;
            if (!File.Exists(sProcessPath))
            {
                return false;
            }
            var sFullPath = sProcessPath;
            var sItemName = sFullPath.Substring(sFullPath.LastIndexOf('\\') + 1);
            RegistryKey objRegistryKey = null;
            IsRegExistKey(_sSystemAutoRunRegPath, sItemName, RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.FullControl, ref objRegistryKey);
            if (objRegistryKey == null)
            {
                return false;
            }
            if (bIsNeedStart)
            {
                if (objRegistryKey.GetValue(sItemName) != null)
                {
                    if (objRegistryKey.GetValue(sItemName).Equals(sFullPath))
                    {
                        return true;
                    }
                    objRegistryKey.SetValue(sItemName, sFullPath);
                }
                else if (objRegistryKey.GetValue(sItemName) == null)
                {
                    objRegistryKey.SetValue(sItemName, sFullPath);
                }
                objRegistryKey.Close();
                bRes = true;
            }
            else
            {
                // Names are matched ignoring case, so a value written with different casing is
                // still removed.
                foreach (var sValueName in objRegistryKey.GetValueNames())
                {
                    if (sValueName.ToUpper() == sItemName.ToUpper())
                    {
                        objRegistryKey.DeleteValue(sValueName);
                        objRegistryKey.Close();
                        bRes = true;
                        break;
                    }
                }
            }
            // Both branches end up returning true once the key was opened, even when there was no
            // value to delete.
            bRes = true;
        }
        catch (Exception e)
        {
            ExceptionHelper.ExceptionParser(false, e);
        }
        return bRes;
    }
}
