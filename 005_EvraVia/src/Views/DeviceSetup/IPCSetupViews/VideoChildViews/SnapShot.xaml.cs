/*
 * Backs a settings panel for a camera's snapshot options: timed capture with its interval and
 * weekly schedule, storage location, image quality and file naming. InitView binds the device and
 * shared setup parameters once and builds the week-schedule grid. HandleSetting then either pushes
 * the stored snapshot settings to the device and re-reads them, or only reads them and fills the
 * controls. GetUICfgs must run before a save, because it validates the controls and writes them
 * into _objDevSnapInfos and _nStoragePathAboutToSet, which the save sends. Every public entry
 * point catches its own exceptions and hands them to ExceptionHelper, so callers see no exception.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using IVYAppSkin.Controls.Button;
using CyvaRia.Defines;
using CyvaRia.SDKHelper.DeviceSetupBusiness;
using CynoNia.Defines;
using CynoNia.Defines.DeviceDefines;
using CynoNia.Model.Others;
using CynoNia.Model.Wins;
using EvraVia.Model.VMSHelper;
using EvraVia.Model.Wins;
using EvraVia.ViewsModule;
using EvraVia.ViewsModule.DeviceSetup;

#pragma warning disable CA1416

namespace EvraVia.Views.DeviceSetup.IPCSetupViews.VideoChildViews
{
    /// <summary>
    /// SnapShot.xaml 的交互逻辑
    /// </summary>
    public partial class SnapShot
    {
        #region Private Var

        /// <summary>
        /// Device context and shared setup state, captured by reference semantics in InitView and
        /// passed by ref to the business helpers, which may update them.
        /// </summary>
        private SetupViewDevParams _objDevParams;
        private SetupViewCommonParams _objDevSetupParams;
        private bool _bIsInitedView;
        /// <summary>
        /// Snapshot settings exchanged with the device; filled by reads and by GetUICfgs, consumed
        /// by saves.
        /// </summary>
        private DevSnapInfos _objDevSnapInfos;
        private TimeRelatedParams _objTimeRelatedParams;
        /// <summary>
        /// Storage location chosen in GetUICfgs and sent by HandleSetSnapInfos; it keeps its last
        /// value until GetUICfgs runs again.
        /// </summary>
        private CynoNia.SDK.RECORD_STORE_LOCATION_PATH _nStoragePathAboutToSet;
        private DIYViews.SetupRelated.UriView _UriView;
        private DIYUserControls.WeekDateSelect _objWeekDateSelect;
        
        #endregion

        #region Init&Invoke Methods

        // 构造方法
        public SnapShot()
        {
            // Created here so GetUICfgs and the helpers never see a null settings object, even
            // before the first read.
            _objDevSnapInfos = new DevSnapInfos();

            _objTimeRelatedParams = new TimeRelatedParams();
            
            try
            {
                InitializeComponent();
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
        }

        // 初始化界面
        public void InitView(in SetupViewDevParams objDevParams, ref SetupViewCommonParams objSetupViewCommonParams)
        {
            try
            {
                // The flag is set before InitViewUI runs, so a failure inside InitViewUI is not
                // retried on a later call.
                if (_bIsInitedView)
                {
                    return;
                }

                _bIsInitedView = true;
                _objDevParams = objDevParams;
                _objDevSetupParams = objSetupViewCommonParams;

                InitViewUI();
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
        }

        // 处理配置
        public void HandleSetting(ref int nResult, ref string sNotification)
        {
            try
            {
                // On save, the set result is what the caller receives; the re-read uses throwaway
                // result variables so it cannot overwrite that outcome.
                if (_objDevSetupParams._bIsSaveConfigs)
                {
                    HandleSetSnapInfos(ref nResult, ref sNotification);

                    // Gives the device a second to apply the new settings before they are read
                    // back into the controls.
                    Thread.Sleep(1000);
                    int nResultTmp = 0;
                    string sNotificationTmp = string.Empty;
                    HandleGetSnapInfos(ref nResultTmp, ref sNotificationTmp);
                }
                else
                {
                    HandleGetSnapInfos(ref nResult, ref sNotification);
                }
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
        }

        public bool GetUICfgs()
        {
            bool bIsOK = false;

            try
            {
                // Runs synchronously on the UI thread, so the method can be called from a worker
                // thread and still read control state; each early return inside leaves bIsOK
                // false.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    if (EnableTimeCapture.IsChecked.GetValueOrDefault())
                    {
                        // Minimum interval depends on platform type: 1 when PlatType is 1,
                        // otherwise 5. For example, an entry of 3 passes on PlatType 1 but fails
                        // elsewhere.
                        var nValMin = _objDevParams._objDeviceInfo._objBaseInfos._objInfoInDb.PlatType == 1 ? 1 : 5;
                        if (!NumberValidationRule.CheckNumberRegex(CaptureInterval.Text, 6,
                                LanguageDefines._objSnapInterval.ToString(), true, nValMin))
                        {
                            // Rejected input stops before anything is written to _objDevSnapInfos.
                            return;
                        }

                        _objDevSnapInfos._nSnapTimingInterval = Convert.ToInt32(CaptureInterval.Text);
                    }
                    else
                    {
                        // With timed capture off, the interval is written as 2 regardless of the
                        // text box.
                        _objDevSnapInfos._nSnapTimingInterval = 2;
                    }

                    if (EnableTimeCapture.IsChecked.GetValueOrDefault())
                    {
                        // Fields written before this point stay changed even if the schedule check
                        // below fails.
                        _objDevSnapInfos._szSnapIntervalScheduleTimeUI = _objWeekDateSelect.GetClickedArea();
                        bool bValidity = false;
                        foreach (var val in _objDevSnapInfos._szSnapIntervalScheduleTimeUI)
                        {
                            // The schedule counts as set if any slot is greater than zero; an
                            // all-zero or empty schedule is rejected with a notification.
                            if (val > 0)
                            {
                                bValidity = true;
                                break;
                            }
                        }

                        if (!bValidity)
                        {
                            NotificationViewModule.TranslateMsgToNotify(VMSTaskType.SetupTask,LanguageDefines._objSnapTimeNotSet.ToString());
                            return;
                        }
                    }

                    // The first checked option wins, in the order FTP, SD, cloud; with none of
                    // them checked the location falls back to global. The field is set even if the
                    // check below then fails.
                    _nStoragePathAboutToSet = SnapSaveToFtp.IsChecked.GetValueOrDefault()
                        ? CynoNia.SDK.RECORD_STORE_LOCATION_PATH.RECORD_STORE_LOCATION_IPC_PATH
                        : SnapSaveToSD.IsChecked.GetValueOrDefault()
                            ? CynoNia.SDK.RECORD_STORE_LOCATION_PATH.SD
                            : SnapSaveToCloudNSD.IsChecked.GetValueOrDefault()
                                ? CynoNia.SDK.RECORD_STORE_LOCATION_PATH.RECORD_STORE_LOCATION_DIY
                                : CynoNia.SDK.RECORD_STORE_LOCATION_PATH.RECORD_STORE_LOCATION_GLOBAL;

                    // The global choice skips the path check; any other location must pass the
                    // popup check, which can stop the save.
                    if (_nStoragePathAboutToSet != CynoNia.SDK.RECORD_STORE_LOCATION_PATH.RECORD_STORE_LOCATION_GLOBAL)
                    {
                        if (!VMSDeviceUIHelper.PopupRecordSetCheckPathNotice(_objDevSetupParams._bIsFtpPathSet,
                            _nStoragePathAboutToSet, ref _objDevParams._objDeviceInfo, false))
                        {
                            return;
                        }
                    }

                    // Maps the quality radios to 0 for low, 1 for medium and 2 for high; if none
                    // is checked, the previously read quality is kept.
                    if (SnapLowQuality.IsChecked.GetValueOrDefault())
                    {
                        _objDevSnapInfos._nSnapQuality = 0;
                    }
                    else if (SnapMediumQuality.IsChecked.GetValueOrDefault())
                    {
                        _objDevSnapInfos._nSnapQuality = 1;
                    }
                    else if (SnapHighQuality.IsChecked.GetValueOrDefault())
                    {
                        _objDevSnapInfos._nSnapQuality = 2;
                    }

                    _objDevSnapInfos._sFileName = FtpSetNameText.Text;
                    _objDevSnapInfos._bIsEnableFileName = EnableSnapPath.IsChecked.GetValueOrDefault();
                    _objDevSnapInfos._bIsEnableTimeCapture = EnableTimeCapture.IsChecked.GetValueOrDefault();

                    bIsOK = true;
                }));
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }

            return bIsOK;
        }

        #endregion

        #region UI

        private void InitViewUI()
        {
            try
            {
                // week day select initial
                if (_objWeekDateSelect == null)
                {
                    // The schedule control is created on the first init and then reused with its
                    // selection cleared, so repeated inits do not build new controls.
                    _objWeekDateSelect =
                        new DIYUserControls.WeekDateSelect(_objDevSetupParams._bUnsupportSeperateRecordAndDetectDate,
                            RowColumnBlockDataType.Snap, DIYUserControls.WeekDateUIMode.HalfAnHour);
                }
                else
                {
                    _objWeekDateSelect.ClearAllSelected();
                }

                // Clearing first keeps the grid holding only this one schedule control.
                this.WeekSelectGrid.Children.Clear();
                this.WeekSelectGrid.Children.Add(_objWeekDateSelect);

                ref readonly var objDevAbilities = ref _objDevParams._objDeviceInfo._objAbilities;

                // The extra capture-interval element is shown only for platform type 1, matching
                // the lower minimum used in GetUICfgs.
                if (_objDevParams._objDeviceInfo._objBaseInfos._objInfoInDb.PlatType == 1)
                {
                    DialogHelper.RefreshUIVisibility(AmbaCaptureInterval, true);
                }
                else
                {
                    DialogHelper.RefreshUIVisibility(AmbaCaptureInterval, false);
                }

                // The cloud storage option is shown only when the device reports the matching
                // ability flag.
                if (!objDevAbilities._bDropBoxCloudFlag)
                {
                    DialogHelper.RefreshUIVisibility(SnapSaveToCloudNSD, false);
                }
                else
                {
                    DialogHelper.RefreshUIVisibility(SnapSaveToCloudNSD, true);
                }
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
        }

        #endregion

        #region Event Methods

        private void EnlargeWeekSelectView(object sender, RoutedEventArgs e)
        {
            try
            {
                // Passed by ref because the helper may replace the view or schedule control while
                // moving the schedule into a larger view.
                DialogHelperEx.HandleEnlargeWeekSelectView(this.WeekSelectGrid, ref _UriView, ref _objWeekDateSelect);
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception);
            }
        }

        #endregion

        #region Get&Set&Refresh DevInfos Methods

        private int HandleSetSnapInfos(ref int nResult, ref string sNotification)
        {
            try
            {
                // The storage location travels as its integer value alongside the settings
                // prepared by GetUICfgs.
                DevSetVideoBusiness.HandleSetSnapInfos(ref nResult, ref sNotification, ref _objDevParams,
                    ref _objDevSnapInfos, (int)_nStoragePathAboutToSet);
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }

            return nResult;
        }

        private int HandleGetSnapInfos(ref int nResult, ref string sNotification)
        {
            try
            {
                // Three reads share one result variable; only the value left after the last call
                // is checked before the controls are updated.
                SetupWindowHelperEx.HandleRefreshIPCStorageInfos(ref nResult, ref sNotification, ref _objDevParams,
                    ref _objDevSetupParams);

                NetworkFtpConfigs objCfgs = new NetworkFtpConfigs();
                DevSetNetworkBusiness.HandleGetFtpInfos(ref nResult, ref sNotification, ref _objDevParams,
                    ref _objDevSetupParams, ref objCfgs);

                DevSetVideoBusiness.HandleGetSnapInfos(ref nResult, ref sNotification, ref _objDevParams,
                    ref _objDevSetupParams, ref _objDevSnapInfos);

                // On a failed read the controls keep their current values.
                if (nResult != 0)
                {
                    return nResult;
                }

                this.Dispatcher.Invoke(new Action(() =>
                {
                    CaptureInterval.Text = _objDevSnapInfos._nSnapTimingInterval.ToString();
                    EnableTimeCapture.IsChecked = _objDevSnapInfos._bIsEnableTimeCapture;
                    // Exactly one quality radio is checked for values 0 to 2; any other value
                    // leaves all three unchecked.
                    SnapLowQuality.IsChecked = _objDevSnapInfos._nSnapQuality == 0;
                    SnapMediumQuality.IsChecked = _objDevSnapInfos._nSnapQuality == 1;
                    SnapHighQuality.IsChecked = _objDevSnapInfos._nSnapQuality == 2;
                    FtpSetNameText.Text = _objDevSnapInfos._sFileName;
                    EnableSnapPath.IsChecked = _objDevSnapInfos._bIsEnableFileName;

                    // The storage radio follows the location held in the shared setup parameters;
                    // any value other than SD, FTP or cloud selects the none option.
                    if (_objDevSetupParams._nStoragePath ==
                        CynoNia.SDK.RECORD_STORE_LOCATION_PATH.SD)
                    {
                        SnapSaveToSD.IsChecked = true;
                    }
                    else if (_objDevSetupParams._nStoragePath ==
                             CynoNia.SDK.RECORD_STORE_LOCATION_PATH.RECORD_STORE_LOCATION_IPC_PATH)
                    {
                        SnapSaveToFtp.IsChecked = true;
                    }
                    else if (_objDevSetupParams._nStoragePath ==
                             CynoNia.SDK.RECORD_STORE_LOCATION_PATH.RECORD_STORE_LOCATION_DIY)
                    {
                        SnapSaveToCloudNSD.IsChecked = true;
                    }
                    else
                    {
                        SnapSaveToNone.IsChecked = true;
                    }

                    // Loads the read schedule into the week grid, replacing the cleared selection.
                    _objWeekDateSelect.SetClickedArea(RowColumnBlockDataType.Snap, _objDevSnapInfos._szDetectScheduleTime, true);
                }));
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }

            return nResult;
        }

        #endregion
    }
}
