/*
 * Lets the user view and edit a device's alarm pre-record switch, pre-record length and alarm
 * record length. InitView keeps the device and shared setup parameters once. HandleSetting then
 * does one of two things: it reads the settings from the device through DevSetRecordBusiness into
 * _objRecordPrerecords and pushes them to the controls, or it writes that same object back and
 * re-reads it. The radio buttons and sliders write into _objRecordPrerecords directly, so a write
 * sends whatever the controls last changed. Control updates go through Dispatcher.Invoke, which
 * runs them synchronously on the control's thread.
 */
using CyvaRia.Defines;
using CyvaRia.SDKHelper.DeviceSetupBusiness;
using CynoNia.Defines;
using CynoNia.Defines.DeviceDefines;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace EvraVia.Views.DeviceSetup.IPCSetupViews.RecordChildViews
{
    #region 相关控件显示逻辑

    public partial class AlarmRecord : UserControl
    {
        #region  私有变量

        /// <summary>
        /// Set on the first InitView call; later calls return early and keep the first parameters.
        /// </summary>
        private bool _bIsInitedView;                               // 是否已经初始化视图
        private SetupViewDevParams _objDevParams;                  // 当前设备参数
        private SetupViewCommonParams _objDevSetupParams;          // 设备配置通用参数       
        /// <summary>
        /// 报警预录参数
        /// </summary>
        private RecordPrerecords _objRecordPrerecords = null;

        #endregion // 私有变量

        #region 初始化接口

        public AlarmRecord()
        {
            // Created before InitializeComponent so that any radio or slider handler firing while
            // the XAML loads writes into an object rather than null. It is later passed by ref to
            // DevSetRecordBusiness, which fills or replaces it.
            _objRecordPrerecords = new RecordPrerecords();

            try
            {
                InitializeComponent();
            }
            catch (Exception e)
            {
                // A failure while building the XAML is reported through ExceptionParser and not
                // rethrown, so construction still completes.
                ExceptionHelper.ExceptionParser(false, ref e, true);
            }
        }

        /// <summary> 初始视图 </summary>
        /// <param name="objDevParams">键值对格式的设备参数</param>
        /// <param name="objSetupViewCommonParams">用户配置参数</param>
        public void InitView(in SetupViewDevParams objDevParams, ref SetupViewCommonParams objSetupViewCommonParams)
        {
            try
            {
                if (true == _bIsInitedView)
                {
                    return;
                }

                _bIsInitedView = true;

                _objDevParams = objDevParams;
                _objDevSetupParams = objSetupViewCommonParams;

                // For the DevIPC_XiongMai SDK type the whole pre-record area is hidden, so the
                // user cannot reach its controls.
                if (_objDevParams._objDeviceInfo._objBaseInfos._objDevFlagsFromVMS._nDevSDKType == DevSDKType.DevIPC_XiongMai)
                {
                    DialogHelper.RefreshUIVisibility(PreRecordGrid, false);
                }
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e, true);
            }
        }

        #endregion // 初始化接口

        #region 其它接口

        public void HandleSetting(ref int nResult, ref String sNotification)
        {
            try
            {
                // When not saving, a plain read fills the controls; the else branch, which is
                // exactly the saving case, writes first.
                if (false == _objDevSetupParams._bIsSaveConfigs)
                {
                    HandleGetAlarmRecordInfos(ref nResult, ref sNotification);
                }
                else if (true == _objDevSetupParams._bIsSaveConfigs)
                {
                    HandleSetAlarmRecordInfos(ref nResult, ref sNotification);

                    int nTmpResult = 0;
                    String sTmpNotification = String.Empty;
                    // After writing, wait one second and read back so the controls show what the
                    // device kept. The read-back result goes to temporary variables, so nResult
                    // and sNotification still report the write.
                    System.Threading.Thread.Sleep(1000);
                    HandleGetAlarmRecordInfos(ref nTmpResult, ref sTmpNotification);
                }
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e, true);
            }
        }

        /// <summary> 获取界面配置值 </summary>
        public bool GetUICfgs()
        {
            bool bIsOK = false;

            try
            {
                // Nothing is validated here, so this returns true unless Invoke itself throws.
                this.Dispatcher.Invoke(
                    delegate ()
                    {
                        bIsOK = true;
                    }
                );
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e, true);
            }

            return bIsOK;
        }

        #endregion // 其它接口

        #region 私有接口
        #region 获取录像信息

        private int HandleGetAlarmRecordInfos(ref int nResult, ref String sNotification)
        {
            try
            {
                DevSetRecordBusiness.HandleGetAlarmRecordInfos(ref nResult, ref sNotification, ref _objDevParams,
                    ref _objRecordPrerecords);
                // On a failed read the controls keep their previous values and the error code is
                // returned unchanged.
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    return nResult;
                }

                // 刷新界面
                // ReSharper disable ConvertToLocalFunction
                Action refreshUI = delegate
                {
                    // Devices whose PlatType is not this DevLanguageType value get a 2-second
                    // pre-record maximum with the three intermediate labels hidden; the matching
                    // type gets 5 seconds.
                    if (_objDevParams._objDeviceInfo._objBaseInfos._objInfoInDb.PlatType != (uint)DevLanguageType.Hikvision)
                    {
                        DialogHelper.RefreshUIVisibility(MiddleAlarmPreRecordTime1, false);
                        DialogHelper.RefreshUIVisibility(MiddleAlarmPreRecordTime2, false);
                        DialogHelper.RefreshUIVisibility(MiddleAlarmPreRecordTime3, false);
                        AlarmPreRecordTime.Maximum = 2.0;
                        MaxAlarmPreRecordTime.Text = "2s";
                    }
                    else
                    {
                        DialogHelper.RefreshUIVisibility(MiddleAlarmPreRecordTime1, true);
                        DialogHelper.RefreshUIVisibility(MiddleAlarmPreRecordTime2, true);
                        DialogHelper.RefreshUIVisibility(MiddleAlarmPreRecordTime3, true);
                        AlarmPreRecordTime.Maximum = 5.0;
                        MaxAlarmPreRecordTime.Text = "5s";
                    }

                    IsEnablePreRecord.IsChecked = _objRecordPrerecords._bIsEnablePreRecord;
                    IsDisablePreRecord.IsChecked = !_objRecordPrerecords._bIsEnablePreRecord;

                    // A stored value above the new Maximum is coerced by the slider. With a 2 s
                    // maximum and a device value of 4, Value becomes 2, and once the control is
                    // loaded HandlePreRecordTimeChg writes 2 back into _nPrerecordSeconds.
                    AlarmPreRecordTime.Value = _objRecordPrerecords._nPrerecordSeconds;    // 范围：0-2/5s

                    // The stored record length is on a different scale from the slider; the helper
                    // converts seconds to a position, and HandleRecordTimeChg uses the inverse
                    // conversion.
                    AlarmRecordTime.Value = SetupWindowHelper.AlarmRecordTimeTranslateToSlider(_objRecordPrerecords._nRecordSeconds);
                };

                // Invoke blocks until the update has run, so nResult is returned only after the
                // controls show the new values.
                this.Dispatcher.Invoke(refreshUI);
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e, true);
            }

            return nResult;
        }

        #endregion

        #region 设置录像信息

        private int HandleSetAlarmRecordInfos(ref int nResult, ref String sNotification)
        {
            try
            {
                // Sends the current _objRecordPrerecords as the controls left it; the read-back
                // after a write happens in HandleSetting, not here.
                DevSetRecordBusiness.HandleSetAlarmRecordInfos(ref nResult, ref sNotification, ref _objDevParams, ref _objRecordPrerecords);
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e, true);
            }

            return nResult;
        }
        #endregion 设置录像信息

        #region 界面处理响应

        #region 预录相关

        /// <summary>
        /// 使能预录
        /// </summary>
        private void HandleEnablePreRecord(object sender, RoutedEventArgs e)
        {
            try
            {
                // Unlike the slider handlers, the radio buttons change the flag without waiting
                // for _bIsUserControlLoaded.
                _objRecordPrerecords._bIsEnablePreRecord = true;
            }
            catch (Exception excp)
            {
                ExceptionHelper.ExceptionParser(false, ref excp, true);
            }
        }

        /// <summary>
        /// 禁用预录
        /// </summary>
        private void HandleDisablePreRecord(object sender, RoutedEventArgs e)
        {
            try
            {
                _objRecordPrerecords._bIsEnablePreRecord = false;
            }
            catch (Exception excp)
            {
                ExceptionHelper.ExceptionParser(false, ref excp, true);
            }
        }

        /// <summary>
        /// 处理预录时间变化
        /// </summary>
        private void HandlePreRecordTimeChg(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            try
            {
                // Slider changes are ignored until InitView has supplied the setup parameters and
                // the control is marked loaded, so values set while loading do not overwrite the
                // stored settings.
                if ((null == _objDevSetupParams) || (false == _objDevSetupParams._bIsUserControlLoaded))
                {
                    return;
                }

                // The cast truncates: a slider value of 1.7 stores 1.
                _objRecordPrerecords._nPrerecordSeconds = (int)AlarmPreRecordTime.Value;
            }
            catch (Exception excp)
            {
                ExceptionHelper.ExceptionParser(false, ref excp, true);
            }
        }
        #endregion  预录相关

        /// <summary>
        /// 处理录像时间变化
        /// </summary>
        private void HandleRecordTimeChg(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            try
            {
                if ((null == _objDevSetupParams) || (false == _objDevSetupParams._bIsUserControlLoaded))
                {
                    return;
                }

                // Converts the slider position back to seconds with the inverse of the mapping
                // used when the controls were filled.
                _objRecordPrerecords._nRecordSeconds = SetupWindowHelper.SliderTranslateToAlarmRecordTime((int)AlarmRecordTime.Value);
            }
            catch (Exception excp)
            {
                ExceptionHelper.ExceptionParser(false, ref excp, true);
            }
        }

        #endregion // 界面处理响应
        #endregion // 私有接口       
    }
    #endregion // 相关控件显示逻辑
}
