/*
 * Runs the main window's long-lived background job. After the UI loads, it sets up decoding,
 * startup and cleanup helpers and sends a one-time first-use report, then loops until the module's
 * _IsQuitVMS flag is set. Each pass checks for a new VMS version at most once an hour, handing the
 * notice to the callback supplied at start-up. When GlobalDefines._bIsHighCPUReminder is on, each
 * pass also samples total CPU once a second to raise or clear the module's _IsHighCPUWarning flag.
 * The upgrade check stores the download and temp paths in static fields, which the
 * download-completed handler reads to move the file, install the MSI and close the window.
 */
using CyvaRia.StreamPlayer;
using CyvaRia.StreamPlayer.Video;
using CynoNia.Defines;
using CynoNia.Model.TaskDispatcher;
using CynoNia.Model.Wins;
using CynoNia.Model.WinApi;
using EvraVia.Defines;
using EvraVia.ViewsModule.WebModule.CloudBusiness;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using CynoNia.Model.Log;
using System.Windows.Controls;
using CyvaRia.Defines;
using EvraVia.ViewsModule.SystemSetupModule;
using EvraVia.ViewsModule.DeviceInfoModule;

namespace EvraVia.ViewsModule
{
    class MainWindowBackgroundWorker
    {
        /// <summary>
        /// VMS更新路径
        /// </summary>
        static string _sVMSUpgradeDownloadFullPath = string.Empty;
        /// <summary>
        /// VMS更新 - 下载文件缓存路径
        /// </summary>
        static string _sVMSUpgradeDownloadTempFullPath = string.Empty;
        /// <summary>
        /// Worker handle passed by ref to WorkerBaseDispatcher.InitBackgroundWorker; nothing else
        /// in this class reads it.
        /// </summary>
        static BackgroundWorker _objEnsureMainJobWorker = null;

        /// <summary>
        /// 当有VMS新版本发布后，确认升级的动作
        /// </summary>
        static HandleConfirmVMSUpgradeUI HandleConfirmVMSUpgradeUIFun = null;
        /// <summary>
        /// 当有VMS新版本发布后，确认升级的动作
        /// </summary>
        public delegate bool HandleConfirmVMSUpgradeUI(bool bIsForceToUpgrade, string sUpgradeNotice, string sCloudVMSDownUrl, string sDownloadFullPath);

        public static void StartMainWndTaskWorker(HandleConfirmVMSUpgradeUI funHandleConfirmVMSUpgradeUI)
        {
            try
            {
                // Stored before the worker is set up so CheckUpgradeAfterLoaded already sees it; a
                // null callback means every upgrade found opens the download URL directly.
                HandleConfirmVMSUpgradeUIFun = funHandleConfirmVMSUpgradeUI;
                WorkerBaseDispatcher.InitBackgroundWorker(EnsureMainJobTaskWorker, null, null, ref _objEnsureMainJobWorker);
            }
            catch (Exception oEx)
            { ExceptionHelper.ExceptionParser(false, ref oEx); }
        }

        /// <summary>
        /// 后台常驻任务：每小时检查升级 & 观察高CPU状态
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        static void EnsureMainJobTaskWorker(object sender, DoWorkEventArgs e)
        {
            try
            {
                // Stops at once if the main module is unavailable; the instance obtained here is
                // the one the loop and its helpers watch and update.
                if (!MainWindowModule.CheckMainModuleCanProceed(out MainWindowModule objMainWindowModule))
                { return; }

                // Runs synchronously, so the first upgrade check and CPU sample wait for it,
                // including its wait of up to 40 seconds for the VMS to load.
                BusinessAfterLoadedUI();

                // Both counters are created once and reused across all passes; the memory counter
                // is only passed along with the CPU one.
                PerformanceCounter cpuCounter = new PerformanceCounter("Processor", "% Processor Time", "_Total");
                PerformanceCounter ramCounter = new PerformanceCounter("Memory", "Available MBytes");

                // Passed to HandleCheckVMSUpgrade and set after the first upgrade found, so later
                // checks know a prompt was already shown.
                bool bHasPopupUpgradeConfirmOnce = false;
                int nOneDetectCounter = 0;
                int nHighCpuDurationCounter = 30;
                // Both times start at now, so the first pass checks for an upgrade immediately and
                // a high-CPU notice period can open on the first qualifying sample.
                DateTime objNextNoticeTime = DateTime.Now;
                DateTime objNextCheckUploadTime = DateTime.Now;
                while (objMainWindowModule != null && !objMainWindowModule._IsQuitVMS)
                {
                    // Each part has its own try, so an error in the upgrade check does not skip
                    // CPU monitoring, and neither ends the loop.
                    try
                    {
                        CheckUpgradeAfterLoaded(ref bHasPopupUpgradeConfirmOnce, ref objNextCheckUploadTime, ref objMainWindowModule);
                    }
                    catch (Exception oEx)
                    { ExceptionHelper.ExceptionParser(false, ref oEx); }
                    try
                    {
                        if (GlobalDefines._bIsHighCPUReminder)
                        {
                            IntervalRefreshMachineUsage(ref nHighCpuDurationCounter, ref nOneDetectCounter, ref cpuCounter, ref ramCounter, ref objNextNoticeTime, ref objMainWindowModule);
                            Thread.Sleep(1000);
                        }
                        else
                        {
                            // With the reminder off, the warning is cleared and the loop polls
                            // only every 10 seconds, which still lets the hourly upgrade check
                            // run.
                            if (objMainWindowModule != null)
                            { objMainWindowModule._IsHighCPUWarning = false; }
                            Thread.Sleep(10000);
                        }
                    }
                    catch (Exception oEx)
                    { ExceptionHelper.ExceptionParser(false, ref oEx); }
                }
            }
            catch (Exception oEx)
            { ExceptionHelper.ExceptionParser(false, ref oEx); }
        }

        /// <summary>
        /// 加载完成后，后台运行的事项
        /// </summary>
        static void BusinessAfterLoadedUI()
        {
            try
            {
                if (!MainWindowModule.CheckMainModuleCanProceed(out MainWindowModule objMainWindowModule))
                { return; }

                if (FFmpegHelper.Init(false))
                { objMainWindowModule._IsLiveEnviLoaded = true; }

                new DecodeRelatedConfigs();

                // Deadline 40 seconds from now; the loop polls _IsVMSLoaded each second and breaks
                // once the deadline passes, so the setup steps below run even if loading never
                // completes.
                DateTime objTimeNow = DateTime.Now.AddMilliseconds(40000);
                while (!objMainWindowModule._IsVMSLoaded)
                {
                    if (objTimeNow.CompareTo(DateTime.Now) < 0)
                    { break; }

                    Thread.Sleep(1000);
                }

                SystemSetupModule.SystemSetupModule.InitAutoStartupCfgs();
                new LogAutoCleanup();
                VMSLibHelper.EnsureRuntimeLibInASCIIPath(false);
                DeviceSearchModule.EnsureDeviceSearchProcess();
                SystemHelper.RecordSystemInstallPath(false);
            }
            catch (Exception oEx)
            { ExceptionHelper.ExceptionParser(false, ref oEx); }

            // A separate try, so the first-use upload and the data-fix trigger still run when a
            // setup step above throws.
            try
            {
                UploadVMSFirstUseOnly();
                CloudDataFixerBusiness.TriggerDataFixTask();
            }
            catch (Exception oEx)
            { ExceptionHelper.ExceptionParser(false, ref oEx); }
        }

        /// <summary>
        /// 检查上传本机软件信息作为初始化信息，仅上传一次
        /// </summary>
        static void UploadVMSFirstUseOnly()
        {
            try
            {
                // The first-use check decides whether anything is sent; when it returns false,
                // nothing is uploaded.
                if (!VMSCommonFunction.HandleCheckVMSIsFirstUse())
                {
                    return;
                }

                string sUUID = WindowInfos.GetWinPCUuid();
                string sSystemVersion = WindowInfos.GetSystemVersion();
                WebModule.CommWebBusinessModule.UploadVMSUseInfo(true, VMSViewDefines._sSavedLanguage, sUUID, 0, sSystemVersion, LocalConfigHelper._VMSVersion);
            }
            catch (Exception oEx)
            { ExceptionHelper.ExceptionParser(false, ref oEx); }
        }

        static void CheckUpgradeAfterLoaded(ref bool bHasPopupUpgradeConfirmOnce, ref DateTime objNextCheckUploadTime, ref MainWindowModule objMainWindowModule)
        {
            try
            {
                // Runs only once the scheduled time has come. The next time is advanced from the
                // scheduled time, not from now, e.g. first check at T, next at T+1h. It is
                // advanced before the check, so a failing or negative check still waits an hour.
                if (objNextCheckUploadTime.CompareTo(DateTime.Now) > 0)
                { return; }
                objNextCheckUploadTime = objNextCheckUploadTime.AddHours(1);

                bool bIsForceToUpgrade;
                string sVMSVersion, sUpgradeNoticeCN, sCloudVMSDownUrl, sDownloadFullPath;
                if (!VMSCommonFunction.HandleCheckVMSUpgrade(bHasPopupUpgradeConfirmOnce, out bIsForceToUpgrade, out sVMSVersion, out sUpgradeNoticeCN, out sCloudVMSDownUrl, out sDownloadFullPath))
                { return; }

                // Saved in static fields for Client_DownloadFileCompleted; the temp path is the
                // final path plus .temp, e.g. a.msi becomes a.msi.temp.
                _sVMSUpgradeDownloadFullPath = sDownloadFullPath;
                _sVMSUpgradeDownloadTempFullPath = $"{_sVMSUpgradeDownloadFullPath}.temp";
                bHasPopupUpgradeConfirmOnce = true;
                // Set while the confirmation callback and the URL step run, and cleared once they
                // finish.
                objMainWindowModule._IsNeedUpgradeVMS = true;

                // Defaults to true, so without a callback the download URL is always opened;
                // otherwise the callback's return value decides.
                bool bIsOpenUpgradeUrl = true;
                if (HandleConfirmVMSUpgradeUIFun != null)
                {
                    bIsOpenUpgradeUrl = HandleConfirmVMSUpgradeUIFun(bIsForceToUpgrade, sUpgradeNoticeCN, sCloudVMSDownUrl, _sVMSUpgradeDownloadFullPath);
                }

                if (bIsOpenUpgradeUrl)
                {
                    SystemHelper.RunCmdToOpenUrl(sCloudVMSDownUrl);
                }

                objMainWindowModule._IsNeedUpgradeVMS = false;
            }
            catch (Exception oEx)
            { ExceptionHelper.ExceptionParser(false, ref oEx); }
        }

        /// <summary>
        /// 下载过程通知
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        static void Client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
        }

        /// <summary>
        /// 下载完成移动TEMP文件--> 正式文件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        static void Client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            try
            {
                // Nothing is moved unless an upgrade check has set both paths and the temp file
                // exists.
                if (StringHelper.IsEmpty(ref _sVMSUpgradeDownloadTempFullPath) || StringHelper.IsEmpty(ref _sVMSUpgradeDownloadFullPath))
                {
                    return;
                }
                if (!File.Exists(_sVMSUpgradeDownloadTempFullPath))
                {
                    return;
                }

                // File.Move throws if the destination already exists; the catch logs it and the
                // finally block still proceeds.
                File.Move(_sVMSUpgradeDownloadTempFullPath, _sVMSUpgradeDownloadFullPath);
            }
            catch (Exception oEx)
            { ExceptionHelper.ExceptionParser(false, ref oEx); }
            finally
            {
                try
                {
                    // Runs whether or not the move succeeded, so an installer already present at
                    // the final path is installed too.
                    if (File.Exists(_sVMSUpgradeDownloadFullPath))
                    {
                        // Points the MSI's INSTALLDIR at the current application path.
                        string sCommandOption = string.Format("INSTALLDIR=\"{0}\"", GlobalDefines._sAppPath);
                        if (!SystemHelper.InstallMsiSource(_sVMSUpgradeDownloadFullPath, sCommandOption))
                        {
                            // Fallback when InstallMsiSource reports failure: a quiet msiexec
                            // install (/qn) with a verbose log written to install.log.
                            SystemHelper.RunCMDCommandInShell(string.Format("msiexec /i \"{0}\" /qn /l*v \"install.log\" {1}", _sVMSUpgradeDownloadFullPath, sCommandOption));
                        }

                        // The main window is closed after either install route has been started.
                        MainWindow.CloseMainWindow(true, true);
                    }
                }
                catch (Exception oEx)
                { ExceptionHelper.ExceptionParser(false, ref oEx); }
            }
        }

        /// <summary>
        /// 周期刷新系统资源占用
        /// </summary>
        static void IntervalRefreshMachineUsage(ref int nOneDetectCounter, ref int nHighCpuDurationCounter, ref PerformanceCounter objCPU, ref PerformanceCounter objMemory, ref DateTime objNextNoticeTime, ref MainWindowModule objMainWindowModule)
        {
            try
            {
                // The high-CPU count must reach 15 samples at or above 65 percent within one
                // detection window to raise the warning.
                int nMinHighCpuDurationNum = 15;
                // Each call is one sample; with the loop sleeping a second between calls, a window
                // of 30 calls spans roughly 30 seconds.
                nOneDetectCounter--;
                if (objCPU.NextValue() >= 65)
                { nHighCpuDurationCounter++; }

                if (nHighCpuDurationCounter >= nMinHighCpuDurationNum)
                {
                    if (objMainWindowModule != null && !objMainWindowModule._IsHighCPUWarning)
                    { objMainWindowModule._IsHighCPUWarning = true; }

                    // While the count is high, a notice period opens at most every 30 minutes;
                    // opening one zeroes the detect counter, so the window closes on this same
                    // call and the counts restart.
                    if (objNextNoticeTime.CompareTo(DateTime.Now) <= 0)
                    {
                        objNextNoticeTime = DateTime.Now.AddMinutes(30);
                        nOneDetectCounter = 0;
                    }
                }

                // End of a window: the warning is cleared only if the window held fewer than 15
                // high samples, then both counters restart. For example, 14 high samples out of 30
                // clears it, while 15 keeps it.
                if (nOneDetectCounter <= 0)
                {
                    if (nHighCpuDurationCounter < nMinHighCpuDurationNum && objMainWindowModule != null && objMainWindowModule._IsHighCPUWarning)
                    { objMainWindowModule._IsHighCPUWarning = false; }
                    nHighCpuDurationCounter = 0;
                    nOneDetectCounter = 30;
                }
            }
            catch (Exception oEx)
            { ExceptionHelper.ExceptionParser(false, ref oEx); }
        }
    }
}
