/*
 * Drives a WPF panel that picks where an IPC device stores recordings (SD card, cloud, FTP or
 * none) and shows SD card status with format and manage buttons. InitView stores the device and
 * shared setup parameters once and shows or hides choices by SDK type and device abilities. The
 * radio button handlers only record the pending path. HandleSetting is the entry for menu actions:
 * for StorageManage it either saves the pending path and reads back, or only reads. Reads fill the
 * SD card and FTP objects, then update controls through the Dispatcher, so InitView must run
 * before HandleSetting or GetUICfgs use the stored parameters.
 */
#pragma warning disable CA1416
using CyvaRia.Defines;
using CyvaRia.SDKHelper;
using CyvaRia.SDKHelper.DeviceSetupBusiness;
using CynoNia;
using CynoNia.Defines;
using CynoNia.Model.Wins;
using EvraVia.Properties;
using EvraVia.Views.DeviceSetup.DIYUserControls;
using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using CynoNia.Model.WinApi;
using EvraVia.Model.VMSHelper;
using EvraVia.Model.Wins;
using EvraVia.ViewsModule.DeviceSetup;
using DeviceDefines = CynoNia.Defines.DeviceDefines;

namespace EvraVia.Views.DeviceSetup.IPCSetupViews.RecordChildViews
{
    using SDK = CynoNia.SDK;
    /// <summary>
    /// StorageManage.xaml 的交互逻辑
    /// </summary>
    public partial class StorageManage : UserControl
    {
        /// <summary>
        /// Set on the first InitView call; every later call returns at once, even with different
        /// parameters.
        /// </summary>
        private bool _bIsInitedView;
        /// <summary>
        /// Device parameters given to InitView; read by every device call, format check and
        /// confirmation popup.
        /// </summary>
        private SetupViewDevParams _objDevParams;
        /// <summary>
        /// Shared setup parameters; the stored storage path and the save flag are read here, and
        /// HandleManageSDCardInfos rejects a null value.
        /// </summary>
        private SetupViewCommonParams _objDevSetupParams;
        /// <summary>
        /// Stays false when the setup SDK type is VAL5, so the manage button stays hidden even when
        /// a card is present.
        /// </summary>
        private bool _bIsSupportSDManage;
        /// <summary>
        /// True only for NORMAL SDK devices that fail the IsNorvenixC2E check; it gates both the
        /// FTP radio button and the FTP read.
        /// </summary>
        private bool _bIsSupportFtpStorage;
        /// <summary>
        /// Taken from the VMS device flags in InitViewUI, not from the setup parameters' SDK type
        /// used for the SD manage check.
        /// </summary>
        private SDK.DevSDKType _nSDKType;
        /// <summary>
        /// 待设置的存储路径
        /// </summary>
        private SDK.RECORD_STORE_LOCATION_PATH _nStoragePathAboutToSet;
        /// <summary>
        /// SD卡信息
        /// </summary>
        private DeviceDefines.SDCardInfos _objSDCardInfos = null;
        /// <summary>
        /// FTP配置
        /// </summary>
        private DeviceDefines.NetworkFtpConfigs _objNetworkFtpConfigs = null;
        /// <summary>
        /// 定时录像信息
        /// </summary>
        private DeviceDefines.RecordScheculeInfos _objRecordScheculeInfos = null;

        /// <summary>
        /// The pending path starts at SD and the three info objects are created up front, so reads
        /// and saves always have objects to fill or send.
        /// </summary>
        public StorageManage()
        {
            _nStoragePathAboutToSet = SDK.RECORD_STORE_LOCATION_PATH.SD;
            _objSDCardInfos = new DeviceDefines.SDCardInfos();
            _objNetworkFtpConfigs = new DeviceDefines.NetworkFtpConfigs();
            _objRecordScheculeInfos = new DeviceDefines.RecordScheculeInfos();

            // An InitializeComponent failure goes to ExceptionParser and is not rethrown, so the
            // control still exists, possibly without its named elements.
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        /// <summary>
        /// Keeps references to both parameter objects for all later calls, then sets control
        /// visibility; nothing is read from the device here.
        /// </summary>
        public void InitView(in SetupViewDevParams objDevParams, ref SetupViewCommonParams objSetupViewCommonParams)
        {
            try
            {
                if (_bIsInitedView)
                {
                    return;
                }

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
        /// <summary>
        /// Save versus read is chosen by _bIsSaveConfigs; any menu other than the three listed
        /// cases does nothing and leaves nResult and sNotification unchanged.
        /// </summary>
        public void HandleSetting(DeviceSetupMenu nSetupMenuName, ref int nResult, ref string sNotification)
        {
            try
            {
                switch (nSetupMenuName)
                {
                    case DeviceSetupMenu.StorageManage:
                        if (_objDevSetupParams._bIsSaveConfigs == true)
                        {
                            // The save result goes to nResult and sNotification; the read-back
                            // below uses its own locals, so a failed refresh cannot hide the save
                            // outcome.
                            HandleSetRecordPathInfos(ref nResult, ref sNotification);
                            int nRefreshResult = 0;
                            string sRefreshNotification = string.Empty;

                            // Pauses the calling thread for one second between the set call and
                            // the read-back.
                            Thread.Sleep(1000);
                            HandleGetRecordPathInfos(ref nRefreshResult, ref sRefreshNotification, true);
                        }
                        else
                        {
                            // With saving off, the read result itself is what the caller receives.
                            HandleGetRecordPathInfos(ref nResult, ref sNotification, true);
                        }
                        break;
                    case DeviceSetupMenu.FormatSDCardExtend:
                        HandleFormatSDCardInfos(ref nResult, ref sNotification);
                        break;
                    case DeviceSetupMenu.SDCardManageExtend:
                        HandleManageSDCardInfos(ref nResult, ref sNotification);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        #region Private Method
        private void InitViewUI()
        {
            try
            {
                // The cloud choice is shown only when the device reports the DropBox cloud
                // ability.
                if (_objDevParams._objDeviceInfo._objAbilities._bDropBoxCloudFlag == false)
                {
                    DialogHelper.RefreshUIVisibility(CloudNSDSetCheckBtn, false, false);
                }
                else
                {
                    DialogHelper.RefreshUIVisibility(CloudNSDSetCheckBtn, true, false);
                }

                // This check uses the setup parameters' SDK type; the FTP and None checks below
                // use the VMS flag instead.
                if (_objDevSetupParams._nDevSDKType == SDK.DevSDKType.VAL5)
                {
                    DialogHelper.RefreshUIVisibility(SDCardManagementBtn, false, false);
                }
                else
                {
                    _bIsSupportSDManage = true;
                }

                var devInfo = _objDevParams._objDeviceInfo._objBaseInfos;
                _nSDKType = devInfo._objDevFlagsFromVMS._nDevSDKType;
                // Example: a NORMAL device failing IsNorvenixC2E shows FTP; a VAL5 device, or one
                // passing that check, hides it.
                _bIsSupportFtpStorage = (!devInfo.IsNorvenixC2E()) && _nSDKType == SDK.DevSDKType.NORMAL;


                DialogHelper.RefreshUIVisibility(FtpSetCheckBtn, _bIsSupportFtpStorage, false);
                // VAL5 devices lose the None choice and start with SD checked, matching the
                // SD-only path HandleGetRecordPathInfos forces for them.
                if (_nSDKType == SDK.DevSDKType.VAL5)
                {//only svc&Nas chn supports set
                    DialogHelper.RefreshUIVisibility(NoneSetCheckBtn, false, false);
                    SDSetCheckBtn.IsChecked = true;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        /// <summary>
        /// Runs the path check on the UI thread; bIsOK turns true only when
        /// PopupRecordSetCheckPathNotice accepts the pending path, and it is read after Invoke
        /// returns, which is synchronous.
        /// </summary>
        public bool GetUICfgs()
        {
            bool bIsOK = false;
            try
            {
                this.Dispatcher.Invoke(() =>
                {
                    bool bIsPopupNotice = true;
                    if (!VMSDeviceUIHelper.PopupRecordSetCheckPathNotice(_objDevSetupParams._bIsFtpPathSet,
                        _nStoragePathAboutToSet, ref _objDevParams._objDeviceInfo, bIsPopupNotice))
                    {
                        // Returning from the lambda leaves bIsOK false, so the caller receives
                        // false.
                        return;
                    }
                    bIsOK = true;
                });
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return bIsOK;
        }

        /// <summary>
        /// Order: storage path, then SD card info, then FTP, then the pending path and controls;
        /// each step works on the shared fields filled by the steps before it.
        /// </summary>
        private int HandleGetRecordPathInfos(ref int nResult, ref string sNotification, bool bIsSelfMenu = true)
        {
            try
            {
                // Only non-VAL5 devices are asked for their storage path; VAL5 is always treated
                // as SD without a device call.
                if (_nSDKType != SDK.DevSDKType.VAL5)
                {
                    SetupWindowHelperEx.HandleRefreshIPCStorageInfos(ref nResult, ref sNotification, ref _objDevParams
                        , ref _objDevSetupParams);
                }
                else
                {
                    _objDevSetupParams._nStoragePath = SDK.RECORD_STORE_LOCATION_PATH.SD;
                }

                // With bIsSelfMenu false only the path is refreshed; SD card, FTP and controls are
                // left as they were.
                if (!bIsSelfMenu)
                {
                    return nResult;//>>>>>>>>>>>>>>
                }

                DevSetBasicBusiness.HandleGetSDCardInfos(ref nResult, ref sNotification, ref _objDevParams, ref _objSDCardInfos);
                // A failed SD card read stops here, so FTP, the pending path and all controls keep
                // their previous values.
                if (nResult != 0)
                {
                    return nResult;//>>>>>>>>>>>>>>
                }

                if (_bIsSupportFtpStorage && null != _objNetworkFtpConfigs)
                {
                    // The address is cleared before the read so a read that does not fill it shows
                    // empty instead of an older address.
                    _objNetworkFtpConfigs._sFTPAddress = "";
                    // This result overwrites nResult, so an FTP failure is returned even though
                    // the SD card read succeeded.
                    DevSetNetworkBusiness.HandleGetFtpInfos(ref nResult, ref sNotification, ref _objDevParams, ref _objDevSetupParams,
                        ref _objNetworkFtpConfigs);
                }

                // The pending selection is set to what the device reports for NORMAL SDK devices,
                // whose radio buttons show that path. Otherwise it keeps the constructor's SD
                // default or the last radio button click, and that value is what the next save sends.
                if (_nSDKType == SDK.DevSDKType.NORMAL)
                {
                    _nStoragePathAboutToSet = _objDevSetupParams._nStoragePath;
                }

                // Control updates go through Dispatcher.Invoke because HandleSetting may be called
                // off the UI thread.
                this.Dispatcher.Invoke(() =>
                {
                    // All four choices are cleared first so that exactly one ends up checked.
                    SDSetCheckBtn.IsChecked = false;
                    CloudNSDSetCheckBtn.IsChecked = false;
                    FtpSetCheckBtn.IsChecked = false;
                    NoneSetCheckBtn.IsChecked = false;
                    if (_nSDKType == SDK.DevSDKType.NORMAL)
                    {
                        if (_objDevSetupParams._nStoragePath == SDK.RECORD_STORE_LOCATION_PATH.SD)
                        {
                            SDSetCheckBtn.IsChecked = true;
                            // The SD enable box is ticked for SD and cloud paths and cleared for
                            // FTP and none, the same pairing the radio button handlers use.
                            IsSDEnableCheckBox.IsChecked = true;
                        }
                        else if (_objDevSetupParams._nStoragePath == SDK.RECORD_STORE_LOCATION_PATH.CLOUD)
                        {
                            CloudNSDSetCheckBtn.IsChecked = true;
                            IsSDEnableCheckBox.IsChecked = true;
                        }
                        else if (_objDevSetupParams._nStoragePath == SDK.RECORD_STORE_LOCATION_PATH.FTP)
                        {
                            FtpSetCheckBtn.IsChecked = true;
                            IsSDEnableCheckBox.IsChecked = false;
                        }
                        else
                        {
                            NoneSetCheckBtn.IsChecked = true;
                            IsSDEnableCheckBox.IsChecked = false;
                        }
                    }
                    else
                    {
                        // Every non-NORMAL type shows SD regardless of the stored path.
                        SDSetCheckBtn.IsChecked = true;
                    }

                    FtpAddressText.Text = _objNetworkFtpConfigs._sFTPAddress;
                    // Runs inside the same Invoke, so the SD card controls are set on the UI
                    // thread.
                    HandleRefreshSDCardInfosUI();
                });
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return nResult;
        }

        private int HandleSetRecordPathInfos(ref int nResult, ref string sNotification)
        {
            try
            {
                // Sends the pending path as an int together with the current FTP address, which is
                // the one read last or an empty string.
                DevSetRecordBusiness.HandleSetRecordPathInfos(ref nResult, ref sNotification, ref _objDevParams
                    , (int)_nStoragePathAboutToSet, _objNetworkFtpConfigs._sFTPAddress);

                {
                    //仅为了更新SetIPC xml 的cfg file to be same with NVR side for App use
                    int nScheduleResult = 0;
                    string sScheduleNotification = string.Empty;
                    // The schedule is sent with all four flags on, whatever the path call
                    // returned.
                    _objRecordScheculeInfos._bIsEnableRecordSchedule = true;
                    _objRecordScheculeInfos._bIsAudioRecord = true;
                    _objRecordScheculeInfos._bIsFullStrategy = true;
                    _objRecordScheculeInfos._bIsMainStream = true;
                    // Fills the schedule times with defaults when they are null, so a schedule is
                    // sent even if no times were loaded before.
                    WeekDateSelect.ResetToDefaultIfIsNull(ref _objRecordScheculeInfos._szRecordScheduleTimeUI,false, out bool bIsResetDefault);
                    // The schedule result stays in its locals, so nResult reports only the path
                    // setting.
                    DevSetRecordBusiness.HandleSetRecordScheduleInfos(ref nScheduleResult, ref sScheduleNotification, ref _objDevParams, ref _objRecordScheculeInfos);
                }              
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return nResult;
        }

        private int HandleRefreshSDCardInfosUI()
        {
            // Stays 1 if an exception occurs before the controls are all set; 0 means the update
            // finished.
            int nResult = 1;
            try
            {
                // With no card, both buttons are hidden and sizes read "0 KB" so no earlier card's
                // values remain.
                if (!_objSDCardInfos.bIsExist)
                {
                    SDStatusText.Text = LanguageDefines._objNoneSD.ToString();
                    DialogHelper.RefreshUIVisibility(SDCardManagementBtn, false, false);
                    DialogHelper.RefreshUIVisibility(SDCardFormatBtn, false, false);
                    SDFreeText.Text = "0 KB";
                    SDTotalText.Text = "0 KB";
                }
                else
                {
                    SDStatusText.Text = LanguageDefines._objSD.ToString();
                    DialogHelper.RefreshUIVisibility(SDCardManagementBtn, _bIsSupportSDManage, false);
                    // The format button shows when PlatType equals 1 or the SD format ability flag
                    // is set; either one is enough.
                    if (_objDevParams._objDeviceInfo._objBaseInfos._objInfoInDb.PlatType == 1u
                        || _objDevParams._objDeviceInfo._objAbilities._bSDFormatFlag
                        )
                    {
                        DialogHelper.RefreshUIVisibility(SDCardFormatBtn, true, false);
                    }
                    else
                    {
                        DialogHelper.RefreshUIVisibility(SDCardFormatBtn, false, false);
                    }
                    // Sizes are shown exactly as the strings the device read returned, without
                    // conversion.
                    SDFreeText.Text = _objSDCardInfos.sFreeSpace;
                    SDTotalText.Text = _objSDCardInfos.sTotalSpace;
                }
                nResult = 0;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return nResult;
        }

        private int HandleFormatSDCardInfos(ref int nResult, ref string sNotification)
        {
            try
            {
                // On failure nResult is returned at once and the display keeps the card state from
                // before the attempt.
                DevSetBasicBusiness.HandleFormatSDCardInfos(ref nResult, ref sNotification, ref _objDevParams, ref _objSDCardInfos);
                if (nResult != 0)
                {
                    return nResult;
                }

                int nRefreshResult = 0;
                string sRefreshNotification = string.Empty;
                // After a successful format the full view is re-read into separate locals, so
                // nResult keeps the format result.
                HandleGetRecordPathInfos(ref nRefreshResult, ref sRefreshNotification, true);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return nResult;
        }

        private int HandleManageSDCardInfos(ref int nResult, ref string sNotification)
        {
            try
            {
                // Both guards return 267386882 as the method's value without writing it to
                // nResult.
                if (null == _objDevSetupParams)
                {
                    return 267386882;
                }

                if (StringHelper.IsEmpty(ref _objDevParams._sDevUniqueKey))
                {
                    return 267386882;
                }

                // No card, or no info object, returns 0 without opening anything.
                if (null == _objSDCardInfos || !_objSDCardInfos.bIsExist)
                {
                    return 0;
                }

                // Only this call writes nResult; every early return above leaves the caller's
                // value as passed in.
                nResult = DeviceCmdManager.OpenSDCard(ref _objDevParams);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return nResult;
        }
        #endregion
        #region UI EventHandler
        /// <summary>
        /// The radio button handlers change only the pending path and the SD enable box; nothing
        /// reaches the device until a save runs HandleSetRecordPathInfos.
        /// </summary>
        private void HandleSelectNonePath(object sender, RoutedEventArgs e)
        {
            try
            {
                IsSDEnableCheckBox.IsChecked = false;
                _nStoragePathAboutToSet = SDK.RECORD_STORE_LOCATION_PATH.NONE;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void HandleSelectSDPath(object sender, RoutedEventArgs e)
        {
            try
            {
                IsSDEnableCheckBox.IsChecked = true;
                _nStoragePathAboutToSet = SDK.RECORD_STORE_LOCATION_PATH.SD;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void HandleSelectFtpPath(object sender, RoutedEventArgs e)
        {
            try
            {
                IsSDEnableCheckBox.IsChecked = false;
                _nStoragePathAboutToSet = SDK.RECORD_STORE_LOCATION_PATH.FTP;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void HandleSelectCloudNSDPath(object sender, RoutedEventArgs e)
        {
            try
            {
                IsSDEnableCheckBox.IsChecked = true;
                _nStoragePathAboutToSet = SDK.RECORD_STORE_LOCATION_PATH.CLOUD;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void HandleManageSDCard(object sender, RoutedEventArgs e)
        {
            try
            {
                // Hands the SDCardManageExtend menu to RecordSettingsView.DoTaskManagePatcher;
                // HandleSetting has a case for this same menu.
                RecordSettingsView.DoTaskManagePatcher(DeviceSetupMenu.SDCardManageExtend, true);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void HandleClickFormatSDCard(object sender, RoutedEventArgs e)
        {
            try
            {
                // If the user declines the format notice, nothing is dispatched and the card is
                // left as it is.
                if (!Model.Wins.DialogHelperEx.PopupOperateConfirmWnd(_objDevParams._sDevUniqueKey
                    , VMSTaskType.SetupTask
                    , LanguageDefines._objDiskFormatNotice.ToString()
                    , "", ""))
                {
                    return;
                }

                RecordSettingsView.DoTaskManagePatcher(DeviceSetupMenu.FormatSDCardExtend, true);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        #endregion
    }
}
