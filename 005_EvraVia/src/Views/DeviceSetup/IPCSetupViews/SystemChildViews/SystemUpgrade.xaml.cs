/*
 * Passes a chosen save path to the firmware download call, or sends a selected .bin file to the
 * device as an upgrade while a 300-second countdown runs. The button handler checks the user's
 * choice, stores the path in _sDevSysTaskFile and the operate type in the shared setup parameters,
 * then hands control to SystemSettingsView. HandleSetting reads both values and calls
 * DevSetSystemBusiness. The upgrade path restarts a DispatcherTimer that writes the remaining
 * seconds to DeviceSetupModule every second until zero. RefreshUpgradeNoticeUI stops that timer
 * and hides the notice grid. InitView must run before the setup and upgrade handlers, which read
 * the parameters it stores.
 */
#region Using directives

using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using CyvaRia.Defines;
using CyvaRia.Protocol.Defines;
using CyvaRia.SDKHelper.DeviceSetupBusiness;
using CynoNia.Defines;
using CynoNia.Model.Wins;
using CynoNia.Model.WinApi;
using CynoNia.SDK;
using EvraVia.Model;
using EvraVia.Model.Wins;
using EvraVia.ViewsModule;
using EvraVia.ViewsModule.DeviceSetup;

#endregion

namespace EvraVia.Views.DeviceSetup.IPCSetupViews.SystemChildViews
{
    public partial class SystemUpgrade : UserControl
    {
        #region Private Fields
        
        private bool _bIsInitedView;
        private SetupViewDevParams _objDevParams;
        private SetupViewCommonParams _objDevSetupParams;

        private DispatcherTimer _objUpgradeTimer;
        /// <summary>
        /// Starting value of the countdown; ResetUpgradeTimerTask restores _nUpgradingShowingSecs
        /// to it before each upgrade.
        /// </summary>
        private const int _nUpgradingShowMaxSecs = 300;
        /// <summary>
        /// 升级剩余显示秒数
        /// </summary>
        private int _nUpgradingShowingSecs = 0;
        /// <summary>
        /// 升级文件路径
        /// </summary>
        private string _sDevSysTaskFile = string.Empty;
        #endregion
        
        #region Constructor
        public SystemUpgrade()
        {
            _sDevSysTaskFile = string.Empty;
            _nUpgradingShowingSecs = _nUpgradingShowMaxSecs;
            try
            {
                this.InitializeComponent();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        #endregion
        
        #region interface methods

        public void InitView(in SetupViewDevParams objDevParams, ref SetupViewCommonParams objSetupViewCommonParams)
        {
            try
            {
                // Only the first call stores parameters and sets up the UI, so later calls cannot
                // swap in another device.
                if (_bIsInitedView) { return; }
                _bIsInitedView = true;
                _objDevParams = objDevParams;
                _objDevSetupParams = objSetupViewCommonParams;

                InitViewUI();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        public void HandleSetting(ref int nResult, ref string sNotification)
        {
            try
            {
                // Only DownloadFirmware and UpdateFirmware do anything here, and both use the path
                // the button handler stored in _sDevSysTaskFile.
                if (_objDevSetupParams._nOperateType == SetupOperateType.DownloadFirmware)
                {
                    HandleDownloadFirmwareInfos(ref nResult, ref sNotification);
                }
                else if (_objDevSetupParams._nOperateType == SetupOperateType.UpdateFirmware) //set cfgs
                {
                    // The countdown restarts at 300 seconds before the upgrade request is made.
                    ResetUpgradeTimerTask();
                    HandleUpgradeFirmwareInfos(ref nResult, ref sNotification);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// This page has no editable settings, so it reports success unless the dispatcher call
        /// throws.
        /// </summary>
        public bool GetUICfgs()
        {
            bool bIsOK = false;
            try
            {
                this.Dispatcher.Invoke((() =>
                {
                    bIsOK = true;
                }));
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return bIsOK;
        }

        /// <summary>
        /// Stops the countdown and hides the notice on the grid's dispatcher; the null check covers
        /// a call made before any upgrade has created the timer.
        /// </summary>
        public void RefreshUpgradeNoticeUI()
        {
            try
            {
                UpgradingNoticeGrid.Dispatcher.Invoke((() =>
               {
                    _objUpgradeTimer?.Stop();
                    DialogHelper.RefreshUIVisibility(UpgradingNoticeGrid, false, false, 0.4);
                }));
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        #endregion

        #region Private Methods
        private void InitViewUI()
        {
            try
            {
                // The upgrading notice starts hidden and is shown only by the upgrade button.
                DialogHelper.RefreshUIVisibility(UpgradingNoticeGrid, false, false, 0.4);
                // The current version is filled from the device's stored database record only when
                // the text block and the device info objects checked here exist.
                if (CurrentFirmwareText != null && _objDevParams != null &&
                    _objDevParams._objDeviceInfo != null && _objDevParams._objDeviceInfo._objBaseInfos != null)
                {
                    CurrentFirmwareText.Text = _objDevParams._objDeviceInfo._objBaseInfos._objInfoInDb.FirmwareVersion;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        #endregion
        
        #region Events
        private void HandleClickSetupBtn(object sender, RoutedEventArgs e)
        {
            try
            {
                // Both setup buttons share this handler, and the clicked one is told apart by
                // comparing its Name with the named XAML buttons.
                if(!(sender is Button objButton)){ return;}

                if (objButton.Name.Equals(DownloadFirmware.Name))
                {
                    bool bIsSelectOK = false;
                    string sSelectedFile = "";
                    VMSDatabase.Model.Database.DevInfoInDb objDevInfoInDb = null;
                    // The device's operate key from its database record is passed to the save
                    // dialog, and a missing record passes null.
                    _objDevParams.GetDevInfoInDb(ref objDevInfoInDb);
                    FilesManager.GetSaveFilePath(
                        GlobalDefines._sChooseZipFile, objDevInfoInDb?.DevOperateUniqueKey,
                        ref bIsSelectOK, ref sSelectedFile);
                    // Cancelling the save dialog returns before the operate type or the path
                    // changes.
                    if (!bIsSelectOK) { return;}
                    _objDevSetupParams._nOperateType = SetupOperateType.DownloadFirmware;
                    _sDevSysTaskFile = sSelectedFile;
                }
                else if (objButton.Name.Equals(SysUpgrade.Name))
                {
                    // The path must be non-empty and must still exist on disk when the button is
                    // clicked, not only when it was chosen.
                    if (StringHelper.IsEmpty(UpgradeFileText.Text) || !File.Exists(UpgradeFileText.Text))
                    {
                        NotificationViewModule.TranslateMsgToNotify(VMSTaskType.DefaultTask,
                            LanguageDefines._objSelectAFile.ToString());
                        return;
                    }
                    
                    _objDevSetupParams._nOperateType = SetupOperateType.UpdateFirmware;
                    _sDevSysTaskFile = UpgradeFileText.Text;
                    
                    // The notice appears at once, and RefreshUpgradeNoticeUI is what hides it
                    // again.
                    DialogHelper.RefreshUIVisibility(UpgradingNoticeGrid, true, false, 0.4);
                }
                
                // HandleSetting branches on the operate type and reads the path set above.
                SystemSettingsView.HandleClickSetupBtn();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        #endregion

        #region network interface

        private int HandleDownloadFirmwareInfos(ref int nResult, ref string sNotification)
        {
            try
            {
                bool bIsAutoImportFile = false;
                // Passes false for the auto-import flag, together with the path chosen in the save
                // dialog.
                DevSetSystemBusiness.HandleDownloadFirmwareInfos(ref nResult, ref sNotification, ref _objDevParams, bIsAutoImportFile, _sDevSysTaskFile);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return nResult;
        }
        
        private int HandleUpgradeFirmwareInfos(ref int nResult, ref string sNotification)
        {
            try
            {
                // Devices with the IVYDev SDK type use the private-protocol upgrade command with
                // the main-software upgrade type, and all others use the generic firmware upgrade
                // call with the same file.
                if (_objDevSetupParams._nDevSDKType == DevSDKType.IVYDev)
                {
                    DevSetSystemBusiness.HandleIVYUpgrade(
                        PrivProtocolSdkCmdEx.IVYUpgrade, ALVOVIA_UPGRADE_TYPE.ALVOVIA_UT_MAIN_SOFTWARE,
                        _sDevSysTaskFile, ref nResult, ref sNotification, ref _objDevParams);
                }
                else
                {
                    DevSetSystemBusiness.HandleUpgradeFirmwareInfos(ref nResult, ref sNotification, ref _objDevParams, _sDevSysTaskFile);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return nResult;
        }
        #endregion

        private void HandleSelectUpgradeFile(object sender, RoutedEventArgs e)
        {
            try
            {
                bool bIsGetFile = false;
                string sSelectedFile = "";
                FilesManager.GetDstExistedFile(GlobalDefines._sChooseBinFile, ref bIsGetFile, ref sSelectedFile);
                if (!bIsGetFile) { return; }

                // .bin is matched anywhere in the path, ignoring case, so C:\fw\CAM.BIN is
                // accepted, while C:\fw\cam.zip triggers the select-a-file notice and leaves the
                // text box unchanged.
                if (sSelectedFile.IndexOf(".bin", StringComparison.OrdinalIgnoreCase) < 0)
                {
                    NotificationViewModule.TranslateMsgToNotify(VMSTaskType.DefaultTask,
                        LanguageDefines._objSelectAFile.ToString());
                    return;
                }
                
                UpgradeFileText.Text = sSelectedFile;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        #region Upgradeing Counting View

        private void ResetUpgradeTimerTask()
        {
            try
            {
                this.Dispatcher.Invoke(() =>
                {
                    // The timer is created once and reused, so the Tick handler is attached only
                    // once and repeated upgrades add no extra handlers; creating it inside
                    // Dispatcher.Invoke ties it to the control's dispatcher thread, where its
                    // ticks run.
                    if (null == _objUpgradeTimer)
                    {
                        _objUpgradeTimer = new DispatcherTimer
                        {
                            Interval = TimeSpan.FromSeconds(1),
                            IsEnabled = true
                        };
                        _objUpgradeTimer.Tick += new EventHandler(TimerSetUpgradingNotice);
                    }
                    _nUpgradingShowingSecs = _nUpgradingShowMaxSecs;
                    _objUpgradeTimer.Start();
                });
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void TimerSetUpgradingNotice(object sender, EventArgs e)
        {
            try
            {
                DeviceSetupModule? objDeviceSetupModule = null;
                // Without a setup module there is nowhere to show the countdown, so the timer
                // stops.
                if (( objDeviceSetupModule = DeviceSetupModule.GetDeviceSetupModule()) == null)
                {
                    _objUpgradeTimer.Stop(); 
                    return;
                }

                // Post-decrement shows the value before subtracting, so the first tick shows 300s
                // and leaves 299, and the tick that shows 1s leaves 0 and stops the timer, which
                // gives 300 ticks in all.
                objDeviceSetupModule._UpgradingTimeNotice = $"{_nUpgradingShowingSecs--}s";
                
                if (_nUpgradingShowingSecs <= 0)
                {
                    _objUpgradeTimer.Stop();
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        #endregion
    }
}
