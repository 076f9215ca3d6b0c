/*
 * Deletes the .config file beside each installed copy of a fixed set of processes, stopping the
 * process first so the file is not held open. The public Ensure methods pick the process names,
 * look up the install path twice per name (once with false, once with true), and pass each name
 * and path pair to EnsureProcessConfigFile. That method does the checks, the kill and the delete.
 */
namespace IVYFactoryToolFixer.Models
{
    using CynoNia.Model.Wins;
    using CynoNia.Model.WinApi;
    using System;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Threading;

    internal class IVYFixerHelper
    {
        /// <summary>
        /// Win32 call that expands a short path into its long form, filling the buffer and
        /// returning a length.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        public static extern uint GetLongPathName(string shortPath, StringBuilder longPath, uint bufferLength);

        public static string GetLinkerDstAccessPath(string sShortCutFile)
        {//模拟获取快捷方式指向的应用程序。
            return string.Empty;
        }

        public static string GetLongPathNameEx(string sPath)
        {
            try
            {

                // The buffer holds up to 1024 characters. The call's return value is ignored, so
                // the result is whatever text was written into the builder, and an empty string
                // when nothing was written.
                StringBuilder longPath = new StringBuilder(1024);
                GetLongPathName(sPath, longPath, (uint)longPath.Capacity);
                return (longPath.ToString());
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return (string.Empty);
        }

        /// <summary>
        /// Steps run in a fixed order: validate the inputs, find the folder, kill the process,
        /// wait, then delete. Reordering risks deleting a file the running process still holds.
        /// </summary>
        private static void EnsureProcessConfigFile(string sProcessName, string sProcessFullPath)
        {
            try
            {
                if (StringHelper.IsEmpty(ref sProcessName) ||
                    StringHelper.IsEmpty(ref sProcessFullPath))
                    return;

                // The name is put inside a quoted TASKKILL command line. Names holding quotes,
                // shell operators, percent signs or line breaks are rejected so they cannot alter
                // that command.
                if (sProcessName.IndexOfAny(new[] { '"', '&', '|', '<', '>', '^', '%', '\r', '\n' }) >= 0)
                    return;

                // The folder is everything before the last backslash, for example
                // "C:\A\B\IVYAgentService.exe" gives "C:\A\B". A path with no backslash makes
                // LastIndexOf return -1, so Substring throws and the catch below handles it.
                string csProcessBinPath = sProcessFullPath.Substring(0, sProcessFullPath.LastIndexOf("\\"));
                if (!Directory.Exists(csProcessBinPath))
                    return;

                // The config name is the full process name plus ".config", for example
                // "IVYFactoryTool.exe.config".
                string csConfigFilePath = Path.Combine(csProcessBinPath, sProcessName + ".config");
                SystemHelper.RunCMDCommand("TASKKILL /F /IM \"" + sProcessName + "\"", false, true, true);
                Thread.Sleep(100);//适当等待结束进程，避免config文件锁定导致重建文件失败
                if (File.Exists(csConfigFilePath))//清理现有config文件
                    File.Delete(csConfigFilePath);

                // For these two process names, VMSClient.exe is also killed and its config in the
                // same folder is deleted.
                if (StringHelper.Compare("IVYFactoryTool.exe", sProcessName, true)
                    || StringHelper.Compare("EvraVia.exe", sProcessName, true))
                {
                    //目前碰到VMSClient.exe.config此类对客户端无效的奇怪问题
                    //用此机制统一维护，修复
                    string csVMSClientConfigFilePath = Path.Combine(csProcessBinPath, "VMSClient.exe.config");
                    SystemHelper.RunCMDCommand("TASKKILL /F /IM VMSClient.exe", false, true, true);
                    Thread.Sleep(100);//适当等待结束进程，避免config文件锁定导致重建文件失败
                    if (File.Exists(csVMSClientConfigFilePath))//清理现有config文件
                        File.Delete(csVMSClientConfigFilePath);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        #region IVYFactoryToolFixer
        /// <summary>
        /// 修复服务配置
        /// </summary>
        public static void EnsureIVYAgentServiceConfigs()
        {
            try
            {
                string sProcessName = "IVYAgentService.exe";
                // Each process name is handled for both install-path lookups, so the false and
                // true locations are cleaned separately. An empty path is skipped by the callee.
                string sProcessFullPath = SystemHelper.GetSystemInstallPath(false, sProcessName);
                EnsureProcessConfigFile(sProcessName, sProcessFullPath);
                sProcessFullPath = SystemHelper.GetSystemInstallPath(true, sProcessName);
                EnsureProcessConfigFile(sProcessName, sProcessFullPath);

                sProcessName = "IVYAgentDataManager.exe";
                sProcessFullPath = SystemHelper.GetSystemInstallPath(false, sProcessName);
                EnsureProcessConfigFile(sProcessName, sProcessFullPath);
                sProcessFullPath = SystemHelper.GetSystemInstallPath(true, sProcessName);
                EnsureProcessConfigFile(sProcessName, sProcessFullPath);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        public static void EnsureIVYFactoryToolConfigs()
        {
            try
            {
                string sProcessName = "IVYFactoryTool.exe";
                string sProcessFullPath = SystemHelper.GetSystemInstallPath(false, sProcessName);
                EnsureProcessConfigFile(sProcessName, sProcessFullPath);
                sProcessFullPath = SystemHelper.GetSystemInstallPath(true, sProcessName);
                EnsureProcessConfigFile(sProcessName, sProcessFullPath);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// The name comes from the caller as given. An empty name makes both calls for it return
        /// early, and VMSWebBrowser.exe is still processed.
        /// </summary>
        public static void EnsureEvraViaConfigs(string sVMSName)
        {
            try
            {
                string sProcessFullPath = SystemHelper.GetSystemInstallPath(false, sVMSName);
                EnsureProcessConfigFile(sVMSName, sProcessFullPath);
                sProcessFullPath = SystemHelper.GetSystemInstallPath(true, sVMSName);
                EnsureProcessConfigFile(sVMSName, sProcessFullPath);

                string sProcessName = "VMSWebBrowser.exe";
                sProcessFullPath = SystemHelper.GetSystemInstallPath(false, sProcessName);
                EnsureProcessConfigFile(sProcessName, sProcessFullPath);
                sProcessFullPath = SystemHelper.GetSystemInstallPath(true, sProcessName);
                EnsureProcessConfigFile(sProcessName, sProcessFullPath);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        #endregion IVYFactoryToolFixer
    }
}
