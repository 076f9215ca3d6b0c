/*
 * A WPF control for a device's sound detection settings: alarm linkages, sensitivity, trigger and
 * snapshot intervals, and the detection and siren schedules. InitView must run first, since every
 * other method reads the device parameters, shared setup parameters and selector controls it
 * stores. HandleSetting either reads settings from the device through DevSetDetectionBusiness and
 * shows them, or writes them and then reads them back. Before a write, GetUICfgs and
 * SetWeekDateSelectedArea copy the current UI state into _objAudioDetectInfos and
 * _objPCAudioAlarmInfos, the in-memory state shared by the read and write paths. UI work is
 * marshalled with Dispatcher.Invoke, so the public methods can be called from worker threads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

using System.Windows.Threading;
using IVYAppSkin.Controls.Button;
using CyvaRia.Defines;
using CyvaRia.SDKHelper.DeviceSetupBusiness;

using CynoNia.Defines;
using CynoNia.Defines.DeviceDefines;
using CynoNia.Model.Wins;
using CynoNia.Model.WinApi;
using CynoNia.SDK;
using EvraVia.Model.VMSHelper;
using EvraVia.Model.Wins;
using EvraVia.Views.DeviceSetup.DIYUserControls;


using Newtonsoft.Json;
using EvraVia.Views.DIYViews.SetupRelated;
using EvraVia.ViewsModule.DeviceSetup;

namespace EvraVia.Views.DeviceSetup.IPCSetupViews.DetectChildViews
{
    /// <summary>
    /// Interaction logic for SoundDetect.xaml
    /// </summary>
    public partial class SoundDetect : UserControl
    {
        #region 全局变量
        //声音检测设置信息
        private AudioDetectInfos _objAudioDetectInfos = new();
        /// <summary>
        /// PC-side alarm state, kept apart from _objAudioDetectInfos: the alarm flag plus whether
        /// the device can send a PC audio alarm, which InitViewUI fills through an out argument.
        /// </summary>
        private PCAudioAlarmInfos _objPCAudioAlarmInfos = new();

        //是否需要显示3级灵敏度，显示1级灵敏度还是不显示灵敏度
        private bool _bIsShow3LevelSenstivity;

        //是否是带灯系列设备
        private bool _bIsFloodLightModel;

        //判断窗口是否已经初始化
        private bool _bIsInitedView;

        //设备信息
        private SetupViewDevParams _objDevParams;

        //需要外部配合使用的参数
        private SetupViewCommonParams _objDevSetupParams;

        //uri视图窗口
        private UriView _UriView;

        //时间选择辅助类（上部分与布局一致的部分）
        private WeekDateSelect _objWeekDateSelect;

        //时间选择辅助类（布局稍微不一致的部分，暂时针对鱼眼增加）
        private WeekDateSelect _objWeekDateSelectEx;

        //使用专门控件实现灵敏度调节
        private DetectionSensitivity _objDetectionSensitivity;
        #endregion

        #region 全局函数
        public SoundDetect()
        {
            try
            {
                // A failure while loading the XAML goes to ExceptionHelper and is not rethrown, so
                // construction still completes.
                InitializeComponent();
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
        }

        /// <summary>
        /// 初始化视图
        /// </summary>
        public void InitView(in SetupViewDevParams objDevParams,
            ref SetupViewCommonParams objSetupViewCommonParams, ref DetectionSensitivity objDetectionSensitivity, ref WeekDateSelect objWeekDateSelect, ref WeekDateSelect objWeekDateSelectEx)
        {
            try
            {
                // Only the first call takes effect, so later calls cannot replace the stored
                // device or selector objects.
                if (_bIsInitedView)
                {
                    return;
                }

                _bIsInitedView = true;
                // The incoming values are assigned to fields. Assigning the fields does not write
                // back through the ref parameters, so a selector that InitViewUI creates later is
                // not seen by the caller.
                _objDevParams = objDevParams;
                _objDevSetupParams = objSetupViewCommonParams;
                _objDetectionSensitivity = objDetectionSensitivity;
                _objWeekDateSelect = objWeekDateSelect;
                _objWeekDateSelectEx = objWeekDateSelectEx;
                // Must come after the assignments above, because InitViewUI reads _objDevParams,
                // _objDevSetupParams and _objDetectionSensitivity.
                InitViewUI();
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
        }

        /// <summary>
        /// 获取或保存声音侦测设置
        /// </summary>
        public void HandleSetting(ref int nResult, ref string sNotification)
        {
            try
            {
                //需要获取信息
                if (!_objDevSetupParams._bIsSaveConfigs)
                {
                    HandleGetSoundDetectInfos(ref nResult, ref sNotification);
                    return;
                }

                // The caller's nResult and sNotification report the save. The read-back below uses
                // separate locals, so its outcome cannot overwrite the save result.
                HandleSetSoundDetectInfos(ref nResult, ref sNotification);
                //尝试重新获取信息
                int nOutResult = 0;
                string sOutNotification = string.Empty;
                // Blocks the calling thread for one second before the read-back. The read-back
                // then refreshes the UI with what the device reports.
                Thread.Sleep(1000);
                HandleGetSoundDetectInfos(ref nOutResult, ref sOutNotification);
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
        }
        /// <summary>
        /// Returns true only when the dispatcher lambda runs to its end. bIsDetectionEnabled is
        /// true only when the enable box is checked, and it stays false if an exception occurs.
        /// </summary>
        public bool GetUICfgs(out bool bIsDetectionEnabled)
        {
            bool bIsOK = false;
            bIsDetectionEnabled = false;

            try
            {
                bool bIsEnableDetect = false;
                //更新需手动操作的数据内容，注意UI层的特质
                //更新界面数据到内存(此类代码具有特定的位置，需要统一)
                Dispatcher.Invoke(() =>
                {
                    // A null IsChecked counts as unchecked, so enable becomes DISABLE.
                    _objAudioDetectInfos.enable = IsEnableSoundDetect.IsChecked.GetValueOrDefault() ? (int)EnableStatus.ENABLE : (int)EnableStatus.DISABLE;
                    // The sensitivity control returns a UI value. For devices without 3-level
                    // sensitivity it is translated to the SDK scale before storage.
                    if (!_bIsShow3LevelSenstivity)
                    {
                        int nSensitivity = _objDetectionSensitivity.GetSensitivity();

                        //由于1级灵敏度设备的灵敏度UI设计不规范，需要转换下
                        SetupWindowHelper.TransUIToSDKSensitivity(ref nSensitivity);
                        _objAudioDetectInfos.sensitivity = nSensitivity;
                    }
                    else
                    {
                        _objAudioDetectInfos.sensitivity = _objDetectionSensitivity.GetSensitivity();
                    }

                    // The slider values are truncated by the cast, so 2.7 is stored as 2.
                    _objAudioDetectInfos.triggerInterval = (int)DetectTriggerSlider.Value;
                    _objAudioDetectInfos.snapInterval = (int)SnapIntervalSlider.Value;
                    // The PC alarm is kept as a separate 1/0 flag, not as a bit in linkage.
                    _objPCAudioAlarmInfos._nDetectionPCAudioAlarmFlag = (uint)(PCSoundFlagCheckBox.IsChecked.GetValueOrDefault() ? 1 : 0);
                    // Each SetBitValue call rewrites one bit of linkage and keeps every other bit
                    // as last read from the device.
                    _objAudioDetectInfos.linkage = NumberHelper.SetBitValue(_objAudioDetectInfos.linkage, (int)AudioDetectLinkageEnum.SoundDetectAudioAlarmEnableBitIndex, CameraSoundFlagCheckBox.IsChecked.GetValueOrDefault());
                    _objAudioDetectInfos.linkage = NumberHelper.SetBitValue(_objAudioDetectInfos.linkage, (int)AudioDetectLinkageEnum.SoundDetectEmailAlarmEnableBitIndex, EmailFlagCheckBox.IsChecked.GetValueOrDefault());
                    _objAudioDetectInfos.linkage = NumberHelper.SetBitValue(_objAudioDetectInfos.linkage, (int)AudioDetectLinkageEnum.SoundDetectSnapInChainelBitIndex, SnapFlagCheckBox.IsChecked.GetValueOrDefault());
                    _objAudioDetectInfos.linkage = NumberHelper.SetBitValue(_objAudioDetectInfos.linkage, (int)AudioDetectLinkageEnum.SoundDetectSdRecordBitIndex, RecordFlagCheckBox.IsChecked.GetValueOrDefault());
                    _objAudioDetectInfos.linkage = NumberHelper.SetBitValue(_objAudioDetectInfos.linkage, (int)AudioDetectLinkageEnum.SoundDetectPushToPhoneBitIndex, PushToPhoneFlagCheckBox.IsChecked.GetValueOrDefault());
                    _objAudioDetectInfos.linkage = NumberHelper.SetBitValue(_objAudioDetectInfos.linkage, (int)AudioDetectLinkageEnum.SoundDetectFloodlightFlagBitIndex, FloodlightFlagCheckBox.IsChecked.GetValueOrDefault());
                    // The alarm-folder bit is always set, whatever the UI shows.
                    _objAudioDetectInfos.linkage = NumberHelper.SetBitValue(_objAudioDetectInfos.linkage, (int)AudioDetectLinkageEnum.SoundDetectSetAlarmFolderBitIndex, true);

                    if (_objAudioDetectInfos.enable == (int)EnableStatus.ENABLE)
                    {
                        bIsEnableDetect = true;
                        //验证是否开启FTP或者在线存储
                        if (RecordFlagCheckBox.IsChecked.GetValueOrDefault())
                        {
                            // Runs only when detection is on and recording is checked. It shows a
                            // notice based on the FTP-path flag and the storage path from the
                            // shared parameters.
                            VMSDeviceUIHelper.PopupRecordSetCheckPathNotice(_objDevSetupParams._bIsFtpPathSet, _objDevSetupParams._nStoragePath, ref _objDevParams._objDeviceInfo);
                        }
                    }

                    bIsOK = true;
                });

                // Copied out after Invoke returns, because an out parameter cannot be assigned
                // inside the lambda.
                bIsDetectionEnabled = bIsEnableDetect;
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }

            return bIsOK;
        }
        /// <summary>
        /// 设置选择区域
        /// </summary>
        /// <param name="szArea">区域数据</param>
        public void SetWeekDateSelectedArea(ref long[] szArea)
        {
            try
            {
                // Replaces the detection schedule with a list copy of the array. A null array
                // makes ToList throw, the exception is caught, and the old schedule stays.
                _objAudioDetectInfos.schedule = szArea.ToList();
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
        }
        #endregion

        #region 局部函数

        #region 初始化界面
        /// <summary>
        /// 初始化界面
        /// </summary>
        private void InitViewUI()
        {
            try
            {
                //需要进行灵敏度视图初始化（为了兼容1级灵敏度的情况）
                DetectSettingsView.GetDetectionParamInInit(ref _objDetectionSensitivity, out _bIsShow3LevelSenstivity, out _objPCAudioAlarmInfos._bCanSendPCAudioAlarm);

                //是否是带灯系列设备
                DevBaseInfos? objDevBaseInfos = null;
                // Requires _objDevParams and its base info to be present. Otherwise .Value on the
                // null result throws, and the catch skips the rest of this method.
                _bIsFloodLightModel = (_objDevParams?.GetDevBaseInfos(ref objDevBaseInfos)?.IsNorvenixF41()).Value;
                DialogHelper.RefreshUIVisibility(FloodlightFlagCheckBox, _bIsFloodLightModel, false, 0.4 );

                DeviceAbilities? objDeviceAbilities = null;
                _objDevParams?.GetDeviceAbilities(ref objDeviceAbilities);

                // A missing ability object is treated as false for both grids.
                DialogHelper.RefreshUIVisibility(WhiteLightGrid, objDeviceAbilities?._bWhiteLightUIFlag ?? false, false, 0.4);                
                DialogHelper.RefreshUIVisibility(CameraSoundScheduleGrid, objDeviceAbilities?._bSirenAlarmScheduleFlag ?? false, false, 0.4);

                // Schedule editing is supported when either the siren schedule flag or the
                // blue-red schedule flag is set.
                bool bSupportSetFlagCheckBoxSchedule = (objDeviceAbilities?._bSirenAlarmScheduleFlag == true || (objDeviceAbilities?._bBlueRedAlarmScheduleFlag ?? false));
                //判断非空，equals判断移动到后面，减少不必要的判断
                if (_objWeekDateSelectEx == null && bSupportSetFlagCheckBoxSchedule)
                {
                    // Created only when no extended selector was passed in and the device supports
                    // schedules. It uses a half-hour grid of the white-light schedule type.
                    _objWeekDateSelectEx = new WeekDateSelect(
                        _objDevSetupParams._bUnsupportSeperateRecordAndDetectDate, 
                        RowColumnBlockDataType.RCDT_WhiteLightSchedule, WeekDateUIMode.HalfAnHour);
                }
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
        }
        #endregion

        #region 灵敏度相关布局
        /// <summary>
        /// 清空灵敏度布局
        /// </summary>
        internal void ClearSensitivityView()
        {
            try
            {
                // Runs on the panel's own dispatcher, so it can be called from a non-UI thread.
                SDSensitivityView.Dispatcher.Invoke(() =>
                {
                    if (SDSensitivityView.Children.Count > 0)
                    {
                        SDSensitivityView.Children.Clear();
                    }
                });
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
        }

        /// <summary>
        /// 清空周日历控件相关布局
        /// </summary>
        public void ClearWeekSelectGrid()
        {
            try
            {
                WeekSelectGrid.Dispatcher.Invoke(() =>
                {
                    if (WeekSelectGrid.Children.Count > 0)
                    {
                        WeekSelectGrid.Children.Clear();
                    }
                });
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
        }

        /// <summary>
        /// 初始化周日历控件相关布局
        /// </summary>
        public void InitWeekSelectGrid()
        {
            try
            {
                WeekSelectGrid.Dispatcher.Invoke(() =>
                {
                    if (WeekSelectGrid.Children.Count > 0)
                    {
                        WeekSelectGrid.Children.Clear();
                    }

                    // The panel is cleared first so the shared selector is never added twice to
                    // the same grid. If it is still a child of another panel, WPF rejects the add,
                    // and the catch below handles it.
                    WeekSelectGrid.Children.Add(_objWeekDateSelect);
                });
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
        }

        /// <summary>
        /// 初始化灵敏度视图
        /// </summary>
        internal void InitSensitivityView()
        {
            try
            {
                SDSensitivityView.Dispatcher.Invoke(() =>
                {
                    if (SDSensitivityView.Children.Count > 0)
                    {
                        SDSensitivityView.Children.Clear();
                    }

                    // Adds the shared sensitivity control after clearing, following the same
                    // pattern as InitWeekSelectGrid.
                    SDSensitivityView.Children.Add(_objDetectionSensitivity);
                });
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
        }
        #endregion

        #region 信息处理相关方法
        /// <summary>
        /// 获取声音侦测信息
        /// </summary>
        private int HandleGetSoundDetectInfos(ref int nResult, ref string sNotification)
        {
            try
            {
                // Fills both info objects from the device. The UI below is refreshed from whatever
                // they hold, because nResult is not checked first.
                DevSetDetectionBusiness.HandleGetSoundDetectInfos(ref nResult, ref sNotification, ref _objDevParams, ref _objAudioDetectInfos, ref _objPCAudioAlarmInfos);

                //视图相关指令必须传递到重新UI线程执行
                Dispatcher.Invoke(() =>
                {
                    // Both boxes are set from one value. An enable value that is neither ENABLE
                    // nor DISABLE leaves both unchecked.
                    IsEnableSoundDetect.IsChecked = (_objAudioDetectInfos.enable == (int)EnableStatus.ENABLE);
                    IsNotEnableSoundDetect.IsChecked = (_objAudioDetectInfos.enable == (int)EnableStatus.DISABLE);

                    //影响到预览窗口的显示
                    DeviceSetupModule objInstance;
                    objInstance = DeviceSetupModule.GetDeviceSetupModule();
                    if (objInstance != null)
                    {
                        // Tells the setup module whether the detection schedule should be shown,
                        // which affects the preview window.
                        objInstance._IsShowDetectionSchedule = _objAudioDetectInfos.enable == (int)EnableStatus.ENABLE;
                    }

                    //处理是否需要显示灵敏度的问题
                    _objDetectionSensitivity.SetSensitivity(_bIsShow3LevelSenstivity, _objAudioDetectInfos.sensitivity);
                    // Uses the same fields and linkage bit indexes as GetUICfgs, so a read
                    // followed by GetUICfgs with no UI edits reproduces these values.
                    DetectTriggerSlider.Value = _objAudioDetectInfos.triggerInterval;
                    SnapIntervalSlider.Value = _objAudioDetectInfos.snapInterval;
                    CameraSoundFlagCheckBox.IsChecked = NumberHelper.GetBitValue(_objAudioDetectInfos.linkage, (int)AudioDetectLinkageEnum.SoundDetectAudioAlarmEnableBitIndex);
                    EmailFlagCheckBox.IsChecked = NumberHelper.GetBitValue(_objAudioDetectInfos.linkage, (int)AudioDetectLinkageEnum.SoundDetectEmailAlarmEnableBitIndex);
                    SnapFlagCheckBox.IsChecked = NumberHelper.GetBitValue(_objAudioDetectInfos.linkage, (int)AudioDetectLinkageEnum.SoundDetectSnapInChainelBitIndex);
                    RecordFlagCheckBox.IsChecked = NumberHelper.GetBitValue(_objAudioDetectInfos.linkage, (int)AudioDetectLinkageEnum.SoundDetectSdRecordBitIndex);

                    PushToPhoneFlagCheckBox.IsChecked = NumberHelper.GetBitValue(_objAudioDetectInfos.linkage, (int)AudioDetectLinkageEnum.SoundDetectPushToPhoneBitIndex);
                    FloodlightFlagCheckBox.IsChecked = NumberHelper.GetBitValue(_objAudioDetectInfos.linkage, (int)AudioDetectLinkageEnum.SoundDetectFloodlightFlagBitIndex);
                    // Any non-zero PC flag checks the box, while GetUICfgs writes back 1 or 0.
                    PCSoundFlagCheckBox.IsChecked = _objPCAudioAlarmInfos._nDetectionPCAudioAlarmFlag != 0;

                    // Loads the detection schedule into the main week selector. The siren schedule
                    // is loaded only when its dialog is opened.
                    _objWeekDateSelect.SetClickedAreaEx(RowColumnBlockDataType.RCDT_WhiteLightSchedule, _objAudioDetectInfos.schedule);
                    // Hides the PC alarm option when InitViewUI found the device cannot send it.
                    DialogHelper.RefreshUIVisibility(PCSoundFlagCheckBox, _objPCAudioAlarmInfos._bCanSendPCAudioAlarm, false, 0.4);
                });
            }
            catch (Exception e)
            {
                // Exceptions here do not go to ExceptionHelper. The method returns nResult as it
                // stood when the failure happened.
                string sOut = string.Format("{0}",e);
            }

            return nResult;
        }
        /// <summary>
        /// 设置声音告警信息
        /// </summary>
        /// <returns></returns>
        private int HandleSetSoundDetectInfos(ref int nResult, ref string sNotification)
        {
            try
            {
                // Sends the in-memory objects unchanged. UI edits are included only if GetUICfgs
                // and SetWeekDateSelectedArea ran beforehand.
                DevSetDetectionBusiness.HandleSetSoundDetectInfos(ref nResult, ref sNotification, ref _objDevParams, ref _objAudioDetectInfos, ref _objPCAudioAlarmInfos);
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }

            return nResult;
        }
        #endregion

        #region 进一步界面视图操作
        /// <summary>
        /// 全屏周日历CONTROL(界面)
        /// </summary>
        private void EnlargeWeekSelectView(object sender, RoutedEventArgs e)
        {
            try
            {
                // Moves the main week selector into the enlarged view held in _UriView. Both are
                // passed by ref, so the helper can replace either field.
                DialogHelperEx.HandleEnlargeWeekSelectView(WeekSelectGrid, ref _UriView, ref _objWeekDateSelect);
            }
            catch (Exception e1)
            {
                ExceptionHelper.ExceptionParser(false, ref e1);
            }
        }
        /// <summary>
        /// 切换声音侦测功能
        /// </summary>
        private void HandleSwitchSoundDetectOn(object sender, RoutedEventArgs e)
        {
            try
            {
                DeviceAbilities? objCurDeviceAbilities = null;
                _objDevParams?.GetDeviceAbilities(ref objCurDeviceAbilities);

                DevFlagsFromVMS? objDevFlagsFromVMS = null;
                _objDevParams?.GetDevFlagsFromVMS(ref objDevFlagsFromVMS);
                // Without both the ability data and the VMS flags, the switch is left as the user
                // set it.
                if (objCurDeviceAbilities == null || objDevFlagsFromVMS == null)
                {
                    return;
                }

                // On a device with the mute ability whose audio acquisition is off, a notice is
                // shown and the enable box is unchecked again.
                if (objCurDeviceAbilities._bMuteFlag && !objDevFlagsFromVMS._bIsAudioAcquisitionEnable)
                {
                    string sNotice = LanguageDefines._objAudioAcquisitionIsOffNotice.ToString();
                    DialogHelperEx.PopupOperateConfirmWnd(_objDevParams?._sDevUniqueKey, VMSTaskType.SetupTask, sNotice);
                    IsEnableSoundDetect.IsChecked = false;
                }
            }
            catch(Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// 设置摄像头声音告警计划数据
        /// </summary>
        private void HandleSetCameraSoundSchedule(object sender, RoutedEventArgs e)
        {
            try
            {
                // Without an extended selector, which comes from InitView or from InitViewUI when
                // schedules are supported, the button does nothing.
                if (_objWeekDateSelectEx == null)
                {
                    return;
                }

                // Queued at ApplicationIdle, so it runs after pending UI work such as the click
                // handling has finished.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    //需要从数据获取
                    long[]? szVMSSelectedArea = _objAudioDetectInfos?.sirenAlarmSchedule?.ToArray();

                    //弹出全屏窗口
                    _objWeekDateSelectEx.SetClickedArea(RowColumnBlockDataType.RCDT_WhiteLightSchedule, szVMSSelectedArea);
                    // No host grid is passed, so the selector is shown only in the enlarged view.
                    DialogHelperEx.HandleEnlargeWeekSelectView(null, ref _UriView, ref _objWeekDateSelectEx);
                    //关闭窗口之后会自动执行以下代码
                    szVMSSelectedArea = _objWeekDateSelectEx.GetClickedArea();
                    // The edited siren schedule is kept in memory and reaches the device on the
                    // next save through HandleSetSoundDetectInfos.
                    _objAudioDetectInfos.sirenAlarmSchedule = szVMSSelectedArea.ToList();

                }), DispatcherPriority.ApplicationIdle);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        #endregion

        #endregion
    }
}
