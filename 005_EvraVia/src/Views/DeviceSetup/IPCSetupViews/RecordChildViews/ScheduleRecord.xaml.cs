/*
 * Code-behind for a schedule recording settings panel: it loads a device's recording schedule into
 * paired checkboxes and a week grid of half-hour blocks, and reads those controls back into one
 * shared schedule object. InitView must run first, since it stores the device and common setup
 * parameters that every other method uses and builds the grid. HandleSetting either writes the
 * shared object to the device through DevSetRecordBusiness and then reloads it, or only loads it.
 * GetUICfgs refills the shared object from the controls and reports whether the input is usable.
 * Exceptions in each method are passed to ExceptionHelper instead of being rethrown.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using CyvaRia.SDKHelper;
using CyvaRia.Defines;
using CyvaRia.SDKHelper.DeviceSetupBusiness;
using CynoNia.Defines;
using CynoNia.Model;
using CynoNia.Model.Wins;
using EvraVia.Model.VMSHelper;
using EvraVia.Model.Wins;
using EvraVia.ViewsModule;
using EvraVia.ViewsModule.DeviceSetup;
using EvraVia.Views.DeviceSetup.DIYUserControls;
using EvraVia.Views.DIYViews.SetupRelated;
using DeviceDefines = CynoNia.Defines.DeviceDefines;

namespace EvraVia.Views.DeviceSetup.IPCSetupViews.RecordChildViews
{
    //schedule record
    /// <summary>
    /// Interaction logic for ScheduleRecord.xaml
    /// </summary>
    public partial class ScheduleRecord
    {
        /// <summary>
        /// Set by the first InitView call, so later calls return at once and ignore their new
        /// parameters.
        /// </summary>
        private bool _bIsInitedView;

        /// <summary>
        /// Assigned only in InitView; the methods that dereference it directly throw inside their
        /// try blocks if it is still null.
        /// </summary>
        private SetupViewDevParams _objDevParams;
        private SetupViewCommonParams _objDevSetupParams;
        /// <summary>
        /// Passed by ref to the enlarge helper, which may assign it; this class never reads it
        /// itself.
        /// </summary>
        private UriView _UriView;
        /// <summary>
        /// Built in InitViewUI and passed by ref when enlarging, so the instance in this field can
        /// be replaced.
        /// </summary>
        private WeekDateSelect _objWeekDateSelect;
        /// <summary>
        /// 是否需要检查录像路径
        /// </summary>
        private bool _bIsNeedCheckRecordPath = false;
        /// <summary>
        /// 定时录像信息
        /// </summary>
        private DeviceDefines.RecordScheculeInfos _objRecordScheculeInfos = null;

        public ScheduleRecord()
        {
            // True for every device until InitView finds the VXG SDK type and turns the path check
            // off.
            _bIsNeedCheckRecordPath = true;
            // The one schedule object that is loaded, edited and written back; the device calls
            // receive it by ref.
            _objRecordScheculeInfos = new DeviceDefines.RecordScheculeInfos();

            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                // A failure here is only reported, so the control can exist without its named
                // elements.
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        #region InitView 初始化页面

        /// <summary>
        /// 初始化页面
        /// </summary>
        /// <param name="objDevParams"></param>
        /// <param name="objSetupViewCommonParams"></param>
        public void InitView(in SetupViewDevParams objDevParams, ref SetupViewCommonParams objSetupViewCommonParams)
        {
            try
            {
                if (_bIsInitedView) return;

                _bIsInitedView = true;
                _objDevParams = objDevParams;
                _objDevSetupParams = objSetupViewCommonParams;

                InitViewUI();

                // For every SDK type other than VXG the method ends here; for VXG the stream
                // switch grid is hidden and the record path check is skipped, which also changes
                // GetUICfgs and the status visibility on load.
                if (_objDevSetupParams._nDevSDKType != CynoNia.SDK.DevSDKType.VXG) return;
                DialogHelper.RefreshUIVisibility(StreamSwitchGrid,false,false);
                _bIsNeedCheckRecordPath = false;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        
        #endregion



        #region HandleSetting 处理配置

        /// <summary>
        /// 处理配置
        /// </summary>
        /// <param name="nResult"></param>
        /// <param name="sNotification"></param>
        public void HandleSetting(ref int nResult, ref string sNotification)
        {
            try
            {
                // When saving, the refresh result goes into separate locals, so the caller gets
                // the outcome of the write, not of the read-back.
                if (_objDevSetupParams._bIsSaveConfigs)
                {
                    HandleSetRecordScheduleInfos(ref nResult, ref sNotification);

                    var nRefreshResult = 0;
                    var sRefreshNotification = string.Empty;
                    // Blocks the calling thread for one second between the write and the
                    // read-back.
                    Thread.Sleep(1000);
                    HandleGetRecordScheduleInfos(ref nRefreshResult, ref sRefreshNotification);
                }
                else HandleGetRecordScheduleInfos(ref nResult, ref sNotification);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        #endregion



        #region GetUICfgs 获得界面配置

        /// <summary>
        /// 获得界面配置
        /// </summary>
        /// <returns></returns>
        public bool GetUICfgs()
        {
            var bIsOK = false;

            try
            {
                // Invoke runs the delegate synchronously on the UI thread, so bIsOK is final
                // before the method returns.
                Dispatcher.Invoke(delegate
                {
                    _objRecordScheculeInfos._bIsEnableRecordSchedule = IsEnableRecordSchedule.IsChecked.GetValueOrDefault();

                    // A disabled schedule is valid straight away; the audio, strategy, stream and
                    // block fields keep their previous values.
                    if (!_objRecordScheculeInfos._bIsEnableRecordSchedule)
                    {
                        bIsOK = true;

                        return;
                    }

                    //进行判断
                    if (_bIsNeedCheckRecordPath)
                    {
                        // If the path notice helper returns false, bIsOK stays false and nothing
                        // else is read.
                        if (!VMSDeviceUIHelper.PopupRecordSetCheckPathNotice(_objDevSetupParams._bIsFtpPathSet,
                            _objDevSetupParams._nStoragePath,
                            ref _objDevParams._objDeviceInfo)
                        )
                        {
                            return;
                        }
                    }

                    var bIsRecord = false;
                    // At least one block must be positive; for example, an all-zero array shows
                    // the no-date notice and returns false.
                    _objRecordScheculeInfos._szRecordScheduleTimeUI = _objWeekDateSelect.GetClickedArea(false);

                    foreach (var nBlock in _objRecordScheculeInfos._szRecordScheduleTimeUI)
                    {
                        if (nBlock <= 0) continue;

                        bIsRecord = true;

                        break;
                    }

                    if (!bIsRecord)
                    {
                        NotificationViewModule.TranslateMsgToNotify(VMSTaskType.RecordTask,
                            LanguageDefines._objRecordSetWithNoDate.ToString(),
                            0
                        );

                        return;
                    }

                    // These options are read only after every check has passed.
                    _objRecordScheculeInfos._bIsAudioRecord = IsAudioRecord.IsChecked.GetValueOrDefault();
                    _objRecordScheculeInfos._bIsFullStrategy = IsFullStrategy.IsChecked.GetValueOrDefault();
                    _objRecordScheculeInfos._bIsMainStream = IsMainStream.IsChecked.GetValueOrDefault();
                    bIsOK = true;
                });
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return bIsOK;
        }

        #endregion



        #region InitViewUI 初始化周日期选择栅格

        /// <summary>
        /// 初始化周日期选择栅格
        /// </summary>
        private void InitViewUI()
        {
            try
            {
                // The first call builds the grid in single-click, half-hour mode; a later call
                // only clears its selection.
                if (_objWeekDateSelect == null)
                {
                    _objWeekDateSelect = new WeekDateSelect(_objDevSetupParams._bUnsupportSeperateRecordAndDetectDate,
                        RowColumnBlockDataType.SingleClick,
                        WeekDateUIMode.HalfAnHour
                    );
                }
                else _objWeekDateSelect.ClearAllSelected();

                // The host grid is emptied first so the selector is its only child.
                SchduleRecordTimeGrid.Children.Clear();
                SchduleRecordTimeGrid.Children.Add(_objWeekDateSelect);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        #endregion



        #region EnlargeWeekSelectView 放大周日期选择栅格

        /// <summary>
        /// 放大周日期选择栅格
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EnlargeWeekSelectView(object sender, RoutedEventArgs e)
        {
            try
            {
                // The host grid and both fields go by ref, so the helper may swap the grid or the
                // view.
                DialogHelperEx.HandleEnlargeWeekSelectView(SchduleRecordTimeGrid,ref _UriView,
                    ref _objWeekDateSelect
                );
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        #endregion



        #region HandleGetRecordScheduleInfos 获得录像定时

        /// <summary>
        /// 获得录像定时
        /// </summary>
        /// <param name="nResult"></param>
        /// <param name="sNotification"></param>
        /// <returns></returns>
        private int HandleGetRecordScheduleInfos(ref int nResult, ref string sNotification)
        {
            try
            {
                // Both calls share nResult, and only its value after the schedule fetch is
                // checked.
                SetupWindowHelperEx.HandleRefreshIPCStorageInfos(ref nResult, ref sNotification,
                    ref _objDevParams,
                    ref _objDevSetupParams
                );

                DevSetRecordBusiness.HandleGetRecordScheduleInfos(ref nResult, ref sNotification,
                    ref _objDevParams, ref _objRecordScheculeInfos
                );
                // A non-zero result means the fetch failed, and the controls keep their current
                // state.
                if (nResult != 0) return nResult;

                Dispatcher.Invoke(delegate
                {
                    // The status element is hidden only while the path check is on and the storage
                    // path still holds its enum default.
                    if (_bIsNeedCheckRecordPath &&
                        _objDevSetupParams._nStoragePath == default(CynoNia.SDK.RECORD_STORE_LOCATION_PATH))
                    {
                        DialogHelper.RefreshUIVisibility(ScheduleRecordStatus, false, false);
                    }
                    else DialogHelper.RefreshUIVisibility(ScheduleRecordStatus, true, false);

                    // Each pair of radio-style controls is set to opposite values from one flag.
                    IsEnableRecordSchedule.IsChecked = _objRecordScheculeInfos._bIsEnableRecordSchedule;
                    IsDisableRecordSchedule.IsChecked = !_objRecordScheculeInfos._bIsEnableRecordSchedule;
                    IsAudioRecord.IsChecked = _objRecordScheculeInfos._bIsAudioRecord;
                    IsFullStrategy.IsChecked = _objRecordScheculeInfos._bIsFullStrategy;
                    IsNotFullStrategy.IsChecked = !_objRecordScheculeInfos._bIsFullStrategy;
                    IsMainStream.IsChecked = _objRecordScheculeInfos._bIsMainStream;
                    IsSubStream.IsChecked = !_objRecordScheculeInfos._bIsMainStream;
                    // Loads from _szRecordScheduleTime, while GetUICfgs writes the grid into
                    // _szRecordScheduleTimeUI, a separate field.
                    _objWeekDateSelect.SetClickedArea(RowColumnBlockDataType.SingleClick,
                        _objRecordScheculeInfos._szRecordScheduleTime,
                        true
                    );
                });
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            // After an exception this returns whatever nResult held when it was thrown.
            return nResult;
        }


        #endregion

        #region HandleSetRecordScheduleInfos 设置录像定时

        /// <summary>
        /// 设置录像定时
        /// </summary>
        /// <param name="nResult"></param>
        /// <param name="sNotification"></param>
        /// <returns></returns>
        private int HandleSetRecordScheduleInfos(ref int nResult, ref string sNotification)
        {
            try
            {
                // Sends whatever GetUICfgs last stored in the shared object; this method does not
                // read the controls.
                DevSetRecordBusiness.HandleSetRecordScheduleInfos(ref nResult, ref sNotification,
                    ref _objDevParams,
                    ref _objRecordScheculeInfos
                );
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return nResult;
        }

        #endregion



        #region HandleSwitchAudioOn 打开回放声音

        /// <summary>
        /// 打开回放声音
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleSwitchAudioOn(object sender, RoutedEventArgs e)
        {
            try
            {
                // Abilities and flags are fetched into locals; with no device parameters both stay
                // null.
                CynoNia.SDK.DeviceAbilities objAbilityValues = null;
                _objDevParams?.GetDeviceAbilities(
                    ref objAbilityValues
                );
                CynoNia.SDK.DevFlagsFromVMS objDevFlagsFromVMS = null;
                _objDevParams?.GetDevFlagsFromVMS(
                    ref objDevFlagsFromVMS
                );
                // Without both objects the handler leaves the checkbox as the user set it.
                if (objAbilityValues == null || objDevFlagsFromVMS == null) return;

                #region 打开录像声音需要先打开功率放大器

                // When the device reports the mute flag and audio acquisition is off, a notice is
                // shown and audio recording is turned back off.
                if (objAbilityValues._bMuteFlag && !objDevFlagsFromVMS._bIsAudioAcquisitionEnable) //如果功能支持而且没有打开
                {
                    var sFormatString = LanguageDefines._objAudioAcquisitionIsOffNotice.ToString();

                    DialogHelperEx.PopupOperateConfirmWnd(_objDevParams?._sDevUniqueKey,
                        VMSTaskType.SetupTask,
                        sFormatString
                    );

                    // Unchecked whatever the popup returns, since its result is not used.
                    IsAudioRecord.IsChecked = false;
                }

                #endregion
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        #endregion
    }
}
