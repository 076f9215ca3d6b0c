/*
 * Runs the firmware upgrade tab of the NVR system settings: it takes a local firmware file, a save
 * path for a firmware download, or an online upgrade address, and hands the chosen operation to
 * DevSetSystemBusiness. InitView must run first, because it stores the device and common setup
 * params that the other handlers dereference. CheckIfCanProcess checks the input for the pressed
 * button and records a pair: the operation type in _objDevSetupParams._nOperateType and the path
 * or address in _sDevSysRestoreFile. HandleUpgradeSettings later reads that pair to decide how the
 * service result is handled. For a firmware or online upgrade it also shows an upgrading notice
 * and starts a one-second DispatcherTimer that counts down from 120 into the setup module's
 * _UpgradingTimeNotice. Exceptions are caught where they occur and passed to
 * ExceptionHelper.ExceptionParser rather than rethrown.
 */
namespace EvraVia.Views.DeviceSetup.NVRSetupViews.SystemChildViews
{
    using IVYAppSkin.Model;
    using CyvaRia.Defines;
    using CyvaRia.Protocol.Defines;
    using CyvaRia.SDKHelper;
    using CyvaRia.SDKHelper.DeviceSetupBusiness;
    using CynoNia.Defines;
    using CynoNia.Model.WinApi;
    using CynoNia.Model.Wins;
    using CynoNia.SDK;
    using WeltaRia;
    using EvraVia.ViewsModule;
    using EvraVia.ViewsModule.DeviceSetup;
    using EvraVia.Views.DeviceSetup.NVRSetupViews;
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Timers;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Threading;
    using VMSDatabase.Model.Database;


    /// <summary>
    /// SystemUpgrade.xaml 的交互逻辑
    /// </summary>
    public partial class SystemUpgrade : UserControl
    {

        const int _upgrade_right_now = 1;//立即升级

        /// <summary>
        /// Device params stored by InitView; read for the version text, the brand type and the
        /// database record, and passed by ref to the DevSetSystemBusiness calls.
        /// </summary>
        CyvaRia.Defines.SetupViewDevParams _objDevParams = null;

        /// <summary>
        /// Common params stored by InitView; _nDevSDKType selects the SDK-specific branches, and
        /// _nOperateType carries the pending operation from CheckIfCanProcess or
        /// OnNVROnlineDownloadFirmware to HandleUpgradeSettings.
        /// </summary>
        CyvaRia.Defines.SetupViewCommonParams _objDevSetupParams = null;

        /// <summary>
        /// Path or address of the file chosen for the device
        /// </summary>
        string _sDevSysRestoreFile;

        public SystemUpgrade()
        {
            _sDevSysRestoreFile = string.Empty;

            // The countdown starts full, so it holds 120 even before ResetUpgradeTimerTask first
            // sets it.
            _nUpgradingShowingSecs = _nUpgradingShowMaxSecs;

            // A failure in InitializeComponent is reported, not thrown, so construction still
            // completes.
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Must be called before the button handlers or HandleUpgradeSettings, since they
        /// dereference _objDevSetupParams without a null check.
        /// </summary>
        public void InitView(in CyvaRia.Defines.SetupViewDevParams objDevParams, ref CyvaRia.Defines.SetupViewCommonParams objSetupViewCommonParams)
        {
            try
            {
                _objDevParams = objDevParams;

                _objDevSetupParams = objSetupViewCommonParams;

                InitViewUI();
            }
            catch (Exception ex)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void InitViewUI()
        {
            try
            {
                // Dispatcher.Invoke runs the block synchronously on the UI thread, so this may be
                // called from another thread and still touch controls.
                this.CurrentFirmwareText.Dispatcher.Invoke(() => {

                    SwitchViewContentToHide();

                    // The upgrading notice starts hidden; HandleUpgradeSettings shows it for
                    // upgrades and ClearUpgradingFlag hides it again.
                    DialogHelper.RefreshUIVisibility(this.UpgradingNoticeGrid, false, false, 0.4);

                    if (this.CurrentFirmwareText != null
                        && _objDevParams != null
                        && _objDevParams._objDeviceInfo != null
                        && _objDevParams._objDeviceInfo._objBaseInfos != null)
                    {
                        // Hardware and firmware versions are joined by an underscore, e.g. "H1"
                        // and "2.0.5" give "H1_2.0.5".
                        this.CurrentFirmwareText.Text = _objDevParams._objDeviceInfo._objBaseInfos._objInfoInDb.HardwareVersion + "_" + _objDevParams._objDeviceInfo._objBaseInfos._objInfoInDb.FirmwareVersion;
                    }

                    // RENNOREXType devices get the PC file browser control hidden.
                    if (_objDevSetupParams._nDevSDKType == DevSDKType.RENNOREXType)
                    {
                        CynoNia.Model.Wins.DialogHelper.RefreshUIVisibility(this.UpgradePCFileBrowser, false, false, 0.4);
                    }

                    EvraVia.ViewsModule.DeviceSetup.DeviceSetupModule objSetupModule = null;
                    if ((objSetupModule = EvraVia.ViewsModule.DeviceSetup.DeviceSetupModule.GetDeviceSetupModule()) != null)
                    {
                        // Binds the view to the module returned by GetDeviceSetupModule, which is
                        // also the object the countdown writes _UpgradingTimeNotice into.
                        this.DataContext = objSetupModule;
                    }
                });
            }
            catch (Exception ex)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void SwitchViewContentToHide()
        {
            try
            {
                bool bCanBind = false;

                bool bCanIVYType = false;

                // HandleCheckIfIsIVYType fills both flags; only the IVY flag is used, and it
                // decides whether the online upgrade area is visible.
                SystemSettingsView.HandleCheckIfIsIVYType(ref bCanIVYType, ref bCanBind);

                CynoNia.Model.Wins.DialogHelper.RefreshUIVisibility(this.OnlineUpgradeView, bCanIVYType, false, 0.4);
            }
            catch (Exception ex)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void HandleSelectUpgradeFile(object sender, RoutedEventArgs e)
        {
            try
            {
                bool bCanShow = false;

                string sDstDir = "";

                // Opens a chooser with the .bin filter; bCanShow stays false when nothing was
                // chosen, and then the text box keeps its old value.
                CynoNia.Model.Wins.FilesManager.GetDstExistedFile(CynoNia.Defines.GlobalDefines._sChooseBinFile, ref bCanShow, ref sDstDir);

                if (!bCanShow)
                {
                    return;
                }

                // The test looks for ".bin" anywhere in the path, ignoring case, so "FW.BIN"
                // passes.
                if (!CynoNia.Model.WinApi.StringHelper.Contains(sDstDir, ".bin", StringComparison.OrdinalIgnoreCase))
                {
                    EvraVia.ViewsModule.NotificationViewModule.TranslateMsgToNotify(CynoNia.Defines.VMSTaskType.DefaultTask, CynoNia.Defines.LanguageDefines._objSelectAFile.ToString());
                    return;
                }

                // The path is only displayed here; CheckIfCanProcess reads it back from
                // UpgradeFileText when the upgrade button is pressed.
                this.UpgradeFileText.Text = sDstDir;
            }
            catch (Exception ex)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void HandleSelectHHUpgradeFile(object sender, RoutedEventArgs e)
        {
            try
            {
                bool bCanShow = false;

                string sDstDir = "";

                // Same flow as HandleSelectUpgradeFile but with the update-file filter and
                // ".update" test; both write the same UpgradeFileText box, so the file chosen last
                // wins.
                CynoNia.Model.Wins.FilesManager.GetDstExistedFile(GlobalDefines._sChooseUpdateFile, ref bCanShow, ref sDstDir);

                if (!bCanShow)
                {
                    return;
                }

                if (!CynoNia.Model.WinApi.StringHelper.Contains(sDstDir, ".update", StringComparison.OrdinalIgnoreCase))
                {
                    EvraVia.ViewsModule.NotificationViewModule.TranslateMsgToNotify(CynoNia.Defines.VMSTaskType.DefaultTask, CynoNia.Defines.LanguageDefines._objSelectAFile.ToString());
                    return;
                }

                this.UpgradeFileText.Text = sDstDir;
            }
            catch (Exception ex)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// 处理系统窗口下勾选设置保存事件;
        /// </summary>
        private void HandleClickSetupBtn(object sender, RoutedEventArgs e)
        {
            try
            {
                // Forwards the clicked control as the sender to the shared SystemSettingsView
                // handler.
                SystemSettingsView.HandleClickSetupBtn(sender);
            }
            catch (Exception ex)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// 检查需要满足条件，才可以操作成功;
        /// </summary>
        /// <param name="sButtonName"></param>
        /// <returns></returns>
        public bool CheckIfCanProcess(string sButtonName)
        {
            // Stays false unless a branch completes, so a cancelled dialog, failed validation, an
            // unmatched button name or an exception all return false.
            bool bCanProcess = false;

            try
            {
                // Buttons are matched by their x:Name, so renaming a control in the XAML changes
                // which branch runs.
                if (sButtonName.Equals(this.DownloadFirmware.Name))
                {
                    bool bCanShow = false;

                    string sDstDir = "";

                    // The save filter defaults to zip; RENNOREXType devices use the update-file
                    // filter instead.
                    string _sFilter = GlobalDefines._sChooseZipFile;
                    if (_objDevSetupParams._nDevSDKType == DevSDKType.RENNOREXType)
                    {
                        _sFilter = GlobalDefines._sChooseUpdateFile;
                    }

                    DevInfoInDb objDevInDb = null;
                    _objDevParams.GetDevInfoInDb(ref objDevInDb);

                    // DevOperateUniqueKey is passed along with the filter; if no database record
                    // comes back, the null-conditional passes null.
                    CynoNia.Model.Wins.FilesManager.GetSaveFilePath(_sFilter, objDevInDb?.DevOperateUniqueKey, ref bCanShow, ref sDstDir);
                    if (!bCanShow)
                    {
                        return bCanProcess;
                    }

                    _objDevSetupParams._nOperateType = SetupOperateType.DownloadFirmware;
                    // For a download, _sDevSysRestoreFile holds the destination to save to, not a
                    // source file.
                    _sDevSysRestoreFile = sDstDir;

                    bCanProcess = true;
                }
                else if (sButtonName.Equals(this.SysUpgrade.Name))
                {
                    string sSelectFile = this.UpgradeFileText.Text;
                    // Rejects an empty box or a path that does not exist on disk at this moment,
                    // e.g. a file deleted after it was picked.
                    if (StringHelper.IsEmpty(ref sSelectFile) || !File.Exists(this.UpgradeFileText.Text))
                    {
                        EvraVia.ViewsModule.NotificationViewModule.TranslateMsgToNotify(CynoNia.Defines.VMSTaskType.DefaultTask, CynoNia.Defines.LanguageDefines._objSelectUpdateFile.ToString());
                        return bCanProcess;
                    }
                    _objDevSetupParams._nOperateType = SetupOperateType.UpdateFirmware;
                    _sDevSysRestoreFile = this.UpgradeFileText.Text;

                    bCanProcess = true;
                }
                else if (sButtonName.Equals(this.OnlineUpgrade.Name))
                {
                    string sSelectFile = this.OnlineUpgradeAddress.Text;
                    // Only emptiness is checked; the address goes into _sDevSysRestoreFile exactly
                    // as entered.
                    if (StringHelper.IsEmpty(ref sSelectFile))
                    {
                        EvraVia.ViewsModule.NotificationViewModule.TranslateMsgToNotify(CynoNia.Defines.VMSTaskType.DefaultTask, CynoNia.Defines.LanguageDefines._objInputUpgradeUrl.ToString());
                        return bCanProcess;
                    }
                    _objDevSetupParams._nOperateType = SetupOperateType.SetOnlineUpgrade;
                    _sDevSysRestoreFile = this.OnlineUpgradeAddress.Text;

                    bCanProcess = true;
                }
            }
            catch (Exception ex)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return bCanProcess;
        }

        public void ClearUpgradingFlag()
        {
            try
            {
                CynoNia.Model.Wins.DialogHelper.RefreshUIVisibility(this.UpgradingNoticeGrid, false, false, 0.4);
            }
            catch (Exception ex)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }


        /// <summary>
        /// Countdown length in seconds; with a one-second tick it shows 120s down to 1s.
        /// </summary>
        const int _nUpgradingShowMaxSecs = 120;

        /// <summary>
        /// Seconds left in the upgrading countdown
        /// </summary>
        int _nUpgradingShowingSecs;
        /// <summary>
        /// Created on the first ResetUpgradeTimerTask call and reused after that; it ticks on the
        /// UI dispatcher.
        /// </summary>
        DispatcherTimer _objUpgradeTimer = null;

        /// <summary>
        /// 按当前操作类型处理升级相关的服务返回结果;
        /// </summary>
        /// <param name="nResult"></param>
        /// <param name="sNotification"></param>
        /// <returns></returns>
        public int HandleUpgradeSettings(ref int nResult, ref string sNotification)
        {
            try
            {
                // 1.按下载固件完成逻辑处理服务返回结果;(命令透传)
                if (_objDevSetupParams._nOperateType == SetupOperateType.DownloadFirmware)
                {
                    HandleDownloadFirmwareInfos(ref nResult, ref sNotification);
                }
                else if (_objDevSetupParams._nOperateType == SetupOperateType.NVROnlineUpgradeWeb)
                {
                    HandleNVROnlineUpgradeWeb(ref nResult, ref sNotification);
                }
                else if (_objDevSetupParams._nOperateType == SetupOperateType.UpdateFirmware
                    || _objDevSetupParams._nOperateType == SetupOperateType.SetOnlineUpgrade)
                {
                    // The notice and countdown start before the business call, whatever its result
                    // turns out to be.
                    CynoNia.Model.Wins.DialogHelper.RefreshUIVisibility(this.UpgradingNoticeGrid, true, false, 0.4);

                    ResetUpgradeTimerTask();

                    HandleUpgradeFirmwareInfos(ref nResult, ref sNotification);
                }
            }
            catch (Exception ex)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex);
            }

            // Operation types not listed leave nResult and sNotification as they were and return
            // nResult unchanged.
            return nResult;
        }


        private void TimerSetUpgradingNotice(object sender, EventArgs e)
        {
            try
            {
                EvraVia.ViewsModule.DeviceSetup.DeviceSetupModule objSetupModule = null;
                if ((objSetupModule = EvraVia.ViewsModule.DeviceSetup.DeviceSetupModule.GetDeviceSetupModule()) == null)
                {
                    // With no setup module there is nothing to write the countdown into, so the
                    // timer stops.
                    _objUpgradeTimer.Stop();
                    return;
                }

                // Post-decrement shows the value before lowering it: at 120 the label reads "120s"
                // and the field becomes 119.
                objSetupModule._UpgradingTimeNotice = _nUpgradingShowingSecs-- + "s";

                // The tick that shows "1s" leaves 0 and stops the timer, so "0s" is never
                // displayed.
                if (_nUpgradingShowingSecs <= 0)
                {
                    _objUpgradeTimer.Stop();
                }
            }
            catch (Exception ex)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// 处理系统窗口下敲击升级服务返回响应;
        /// </summary>
        /// <param name="nResult"></param>
        /// <param name="sNotification"></param>
        /// <returns></returns>
        private int HandleUpgradeFirmwareInfos(ref int nResult, ref string sNotification)
        {
            try
            {
                // With no device params or device info, nResult and sNotification come back
                // unchanged.
                if (_objDevParams == null ||
                    (_objDevParams._objDeviceInfo == null))
                {
                    return nResult;
                }
                // Brand is checked before SDK type, so an HHBrandType device takes the
                // online-upgrade call even when its SDK type is RENNOREXType.
                if (_objDevParams._objDeviceInfo._objBaseInfos._objDevFlagsFromVMS._nDevBrandType == CynoNia.SDK.DevBrandType.HHBrandType)
                {
                    DevSetSystemBusiness.HandleOnlineUpgrade(0, _sDevSysRestoreFile,
                            ref nResult, ref sNotification, ref _objDevParams);

                    // On success the notification from the call is replaced with the localized
                    // online-upgrading text.
                    if (nResult == (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                    {
                        sNotification = CynoNia.Defines.LanguageDefines._objOnlineUpgrading.ToString();
                    }
                }
                else if (_objDevSetupParams._nDevSDKType == DevSDKType.RENNOREXType)
                {
                    // Sends the recorded file as a main-software upgrade through the IVYUpgrade
                    // command, with the transfer-confirmed result type.
                    DevSetSystemBusiness.HandleIVYUpgrade(PrivProtocolSdkCmdEx.IVYUpgrade,
                        ALVOVIA_UPGRADE_TYPE.ALVOVIA_UT_MAIN_SOFTWARE, _sDevSysRestoreFile, ref nResult, ref sNotification, ref _objDevParams
                        , (int)ALVOVIA_UPGRADE_RESULT_TYPE.ALVOVIA_TRANSFER_CONFIRMED);
                }
                else  // 应用程序更新;
                {
                    // Other devices take the general firmware upgrade path with the same path or
                    // address.
                    DevSetSystemBusiness.HandleUpgradeFirmwareInfos(ref nResult, ref sNotification, ref _objDevParams
                        , _sDevSysRestoreFile);
                }
            }
            catch (Exception ex)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return nResult;
        }

        private void ResetUpgradeTimerTask()
        {
            try
            {
                // Invoke runs on the UI thread because a DispatcherTimer ticks on the dispatcher
                // of the thread that creates it.
                this.Dispatcher.Invoke(
            new Action(
              delegate
              {
                  // The Tick handler is attached only when the timer is created, so repeated
                  // upgrades do not add duplicate handlers.
                  if (_objUpgradeTimer == null)
                  {
                      _objUpgradeTimer = new DispatcherTimer();
                      _objUpgradeTimer.Interval = TimeSpan.FromSeconds(1);
                      _objUpgradeTimer.IsEnabled = true;
                      _objUpgradeTimer.Tick += new EventHandler(TimerSetUpgradingNotice);
                  }

                  // Resetting to 120 restarts the countdown for a new upgrade even if the timer is
                  // still running.
                  _nUpgradingShowingSecs = _nUpgradingShowMaxSecs;
                  _objUpgradeTimer.Start();
              }
             )
            );
            }
            catch (Exception ex)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// 处理系统窗口下Nvr检查更新返回响应;
        /// </summary>
        /// <param name="nResult"></param>
        /// <param name="sNotification"></param>
        /// <returns></returns>
        private int HandleNVROnlineUpgradeWeb(ref int nResult, ref string sNotification)
        {
            try
            {
                // 下载更新固件;
                if (CynoNia.Model.Wins.LocalConfigHelper._UseTestCloud)
                {
                    Process.Start("https://test.vendor-cloud.example/vms/download_firmware?dType=" + _objDevParams._objDeviceInfo._objBaseInfos._objInfoInDb.ProductName);
                }
                else
                {
                    Process.Start("https://www.vendor-cloud.example/vms/download_firmware?dType=" + _objDevParams._objDeviceInfo._objBaseInfos._objInfoInDb.ProductName);
                }
            }
            catch (Exception ex)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex);
            }

            // Only a browser page is opened, so nResult comes back as it was passed in.
            return nResult;
        }

        /// <summary>
        /// 下载固件完成(客户端存储固件文件路径,NVR设置在线更新进程，通知设备更新);
        /// </summary>
        /// <param name="nResult"></param>
        /// <param name="sNotification"></param>
        /// <returns></returns>
        private int HandleDownloadFirmwareInfos(ref int nResult, ref string sNotification)
        {
            try
            {
                // False is passed together with the save path that CheckIfCanProcess recorded for
                // the download.
                bool bShowWeb = false;
                DevSetSystemBusiness.HandleDownloadFirmwareInfos(ref nResult, ref sNotification, ref _objDevParams, bShowWeb, _sDevSysRestoreFile);
            }
            catch (Exception ex)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return nResult;
        }

        private void OnNVROnlineDownloadFirmware(object sender, RoutedEventArgs e)
        {
            try
            {
                // Recording this type makes the next HandleUpgradeSettings call take the browser
                // branch.
                _objDevSetupParams._nOperateType = SetupOperateType.NVROnlineUpgradeWeb;

                // Hands the NVRUpgrade menu task to SystemSettingsView for processing.
                SystemSettingsView.DoTaskManagePatcher(DeviceSetupMenu.NVRUpgrade);
            }
            catch (Exception ex)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
    }
}
