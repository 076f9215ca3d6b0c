/*
 * A WPF control that reads, shows and saves a device's PIR motion detection settings: the enable
 * flag, the human filter, sensitivity, record time and siren linkage. InitView stores the device
 * and shared setup parameters on its first call only. HandleSetting then either reads the device
 * settings into the private config fields and queues them to the controls on the UI thread, or,
 * when the shared params ask for a save, writes those fields to the device, waits a second and
 * reads them back. The values written are those GetUICfgs last copied from the controls, or those
 * last read if it was not called. Turning detection off asks the user to confirm first.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using CyvaRia.Defines;
using CyvaRia.SDKHelper;
using CynoNia.Defines;
using CynoNia.Model.Wins;
using DeviceDefines = CynoNia.Defines.DeviceDefines;

namespace EvraVia.Views.DeviceSetup.IPCSetupViews.DetectChildViews
{
    /// <summary>
    /// ActivityDetect.xaml 的交互逻辑
    /// </summary>
    public partial class ActivityDetect : UserControl
    {
        #region 构造函数

        /// <summary>
        /// Exceptions from loading the XAML are passed to ExceptionHelper rather than thrown to the
        /// code creating the control.
        /// </summary>
        public ActivityDetect()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        #region 函数私有成员变量定义

        /// <summary>
        /// Guards InitView, so the parameters are stored and the sensitivity control mode is set
        /// only on the first call; nothing resets it. The two config fields stay null until a
        /// device read fills them.
        /// </summary>
        private bool _bIsInitedView = false;

        //设备参数类
        private SetupViewDevParams _objDevParams;
        //相机公共视图参数类
        private SetupViewCommonParams _objDevSetupParams;

        //用于存储侦测移动时是否联动Siren
        private bool _bIsSirLinkageEnable = false;
        //移动侦测中包含的 属性： 是否开启侦测，是否侦测人形，灵敏度
        private DeviceDefines.PIRAlarmConfig _objPIRAlarmConfig;
        //移动侦测次数（录像时间）
        private DeviceDefines.PIRAlarmTimeConfig _objPIRAlarmTimeConfig;

        #endregion
        #endregion

        #region View Init

        /// <summary>
        /// 初始化界面
        /// </summary>
        /// <param name="objDevParams"></param>
        /// <param name="objSetupViewCommonParams"></param>
        public void InitView(in SetupViewDevParams objDevParams, ref SetupViewCommonParams objSetupViewCommonParams)
        {
            try
            {
                //已经初始化过界面
                if (_bIsInitedView)
                {
                    // Later calls keep the parameters from the first call and ignore new
                    // arguments.
                    return;
                }

                //设置已经初始化界面标识位
                _bIsInitedView = true;

                //保存参数
                _objDevParams = objDevParams;
                // HandleSetting reads _bIsSaveConfigs from this stored value to choose between
                // reading and writing.
                _objDevSetupParams = objSetupViewCommonParams;

                InitViewUI();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        #endregion

        #region Use To UI Opeator

        /// <summary>
        /// 得到当前界面参数
        /// </summary>
        /// <param name="bIsEnableDetect"></param>
        /// <returns></returns>
        public bool GetUICfgs(out bool bIsEnableDetect)
        {
            //初始化
            bool bIsOK = false;
            //参数初始化
            bIsEnableDetect = false;

            try
            {
                // The out parameter is set outside the dispatcher lambda from this local, because
                // C# does not let a lambda capture an out parameter.
                bool bIsEnableMotionDetect = false;

                //切换到UI线程 保存修改后的值
                Dispatcher.Invoke(() =>
                {
                    #region 移动侦测

                    // Invoke runs synchronously, so the fields are updated before the method
                    // returns. While the config is still null, the checkbox, siren and sensitivity
                    // values are not stored, but the enable flag is still returned.
                    if (_objPIRAlarmConfig is not null)
                    {
                        //是否启用移动侦测
                        _objPIRAlarmConfig.isPirEnable = IsEnableMotionDetect.IsChecked.GetValueOrDefault() ? 1 : 0;
                        //启用移动和人形侦测
                        _objPIRAlarmConfig.isHumanFilter = IsEnableHumanDetect.IsChecked.GetValueOrDefault() ? 1 : 0;
                        //启用侦测时联动Siren
                        _bIsSirLinkageEnable = IsEnableSirLinkage.IsChecked.GetValueOrDefault();
                        //得到灵敏度选择状态
                        int nSensitivity = MDSensitivityView.GetSensitivity();
                        _objPIRAlarmConfig.sensitivity = nSensitivity;
                    }

                    #endregion

                    #region 移动侦测次数（录像时间）

                    if (_objPIRAlarmTimeConfig is not null)
                    {
                        // A checked dynamic button stores 0, the value the read path treats as
                        // dynamic; otherwise the AlarmRecordTime value is cast to int.
                        _objPIRAlarmTimeConfig.recordSecs = DynamicRecordTimeBtn.IsChecked.GetValueOrDefault() ? 0 : (int)AlarmRecordTime.Value;
                    }

                    #endregion

                    // Read outside both null checks, so callers get the checkbox state even before
                    // any device read has succeeded.
                    bIsEnableMotionDetect = IsEnableMotionDetect.IsChecked.GetValueOrDefault();

                    //标识完成
                    bIsOK = true;
                });

                //将是否打开还是关闭给到外层指针
                bIsEnableDetect = bIsEnableMotionDetect;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            // False when the dispatcher call threw; in that case bIsEnableDetect also stays false.
            return bIsOK;
        }
        /// <summary>
        /// 初始化控件
        /// </summary>
        private void InitViewUI()
        {
            try
            {
                // Three-level mode; the device sensitivity is later passed to this control
                // unchanged.
                MDSensitivityView.Set3LevelMode();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        #endregion

        #region 获取/设置侦测信息

        /// <summary>
        /// 函数ui处理设置
        /// </summary>
        /// <param name="nResult"></param>
        /// <param name="sNotification"></param>
        public void HandleSetting(ref int nResult, ref string sNotification)
        {
            // The choice between reading and saving comes from the shared flag, not from an
            // argument.
            try
            {
                //得到所有界面中的配置数据
                if (!_objDevSetupParams._bIsSaveConfigs)
                {
                    //获取设备配置的侦测消息
                    HandleGetActivityDetectInfos(ref nResult, ref sNotification);
                }
                else
                {
                    //设置设备配置整个页面的移动侦测消息
                    HandleSetActivityDetectInfos(ref nResult, ref sNotification);

                    //延迟1秒
                    System.Threading.Thread.Sleep(1000);

                    //重新重置所有界面配置
                    int nReGetResult = 0;
                    // After the one-second pause, the reread refreshes the controls with what the
                    // device now holds. Its result goes into these locals, so the caller's nResult
                    // and sNotification still describe the write.
                    string sReGetNotification = string.Empty;
                    //获取设备配置的侦测消息
                    HandleGetActivityDetectInfos(ref nReGetResult, ref sReGetNotification);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        /// <summary>
        /// 函数处理设置移动侦测配置
        /// </summary>
        /// <param name="nResult"></param>
        /// <param name="sNotification"></param>
        private void HandleSetActivityDetectInfos(ref int nResult, ref string sNotification)
        {
            // The PIR call and the record-time call share nResult and sNotification, so the caller
            // sees whatever the second call leaves in them. The siren result goes into locals and
            // is not reported.
            try
            {
                //设置移动侦测配置
                CyvaRia.SDKHelper.DeviceSetupBusiness.DevSetDetectionBusiness.HandleSetPirAlarmInfos(true, ref nResult, ref sNotification, ref _objDevParams, ref _objPIRAlarmConfig);
                //设置移动侦测次数（录像时间）
                CyvaRia.SDKHelper.DeviceSetupBusiness.DevSetDetectionBusiness.HandleSetPirAlarmTimeInfos(true, ref nResult, ref sNotification, ref _objDevParams, ref _objPIRAlarmTimeConfig);

                //设置移动侦测联动Siren配置
                int nSirenLinkageResult = 0;
                string sSirenLinkageNotification = string.Empty;
                // Sends the flag that GetUICfgs last copied from the siren checkbox, or the last
                // value read from the device.
                CyvaRia.SDKHelper.DeviceSetupBusiness.DevSetDetectionBusiness.HandleSetSirenLinkageInfos(_bIsSirLinkageEnable, ref nSirenLinkageResult, ref sSirenLinkageNotification, ref _objDevParams);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        /// <summary>
        /// 函数处理获取移动侦测配置
        /// </summary>
        /// <param name="nResult"></param>
        /// <param name="sNotification"></param>
        private void HandleGetActivityDetectInfos(ref int nResult, ref string sNotification)
        {
            // Each config field is passed by ref, so the call may assign it; the UI step below
            // uses whatever they leave.
            try
            {
                //获取移动侦测配置
                CyvaRia.SDKHelper.DeviceSetupBusiness.DevSetDetectionBusiness.HandleGetPirAlarmInfos(ref nResult, ref sNotification, ref _objDevParams, ref _objPIRAlarmConfig);
                //获取移动侦测次数（录像时间）
                CyvaRia.SDKHelper.DeviceSetupBusiness.DevSetDetectionBusiness.HandleGetPirAlarmTimeInfos(ref nResult, ref sNotification, ref _objDevParams, ref _objPIRAlarmTimeConfig);

                //获取移动侦测联动声光报警配置
                int nSirenLinkageResult = 0;
                string sSirenLinkageNotification = string.Empty;
                // The siren state is read into the field even when the PIR config stays null, but
                // it reaches the checkbox only inside the non-null PIR block.
                CyvaRia.SDKHelper.DeviceSetupBusiness.DevSetDetectionBusiness.HandleGetSirenLinkageInfos(ref nSirenLinkageResult, ref sSirenLinkageNotification, ref _objDevParams, ref _bIsSirLinkageEnable);

                //切换到UIthread进行Slider的值的填充
                Dispatcher.BeginInvoke((Action)(() =>
                {
                    #region 移动侦测

                    // BeginInvoke queues this fill at Background priority and returns without
                    // waiting, so the controls may update after this method has returned.
                    if (_objPIRAlarmConfig is not null)
                    {
                        //是否启用移动侦测
                        IsEnableMotionDetect.IsChecked = (_objPIRAlarmConfig.isPirEnable == 1);
                        //启用移动和人形侦测
                        IsEnableHumanDetect.IsChecked = (_objPIRAlarmConfig.isHumanFilter == 1);
                        //启用侦测时联动Siren
                        IsEnableSirLinkage.IsChecked = _bIsSirLinkageEnable;
                        //得到灵敏度选择状态
                        int nSensitivity = _objPIRAlarmConfig.sensitivity;
                        // GetUICfgs reads this value back with GetSensitivity on the next save.
                        MDSensitivityView.SetSensitivity(true,nSensitivity);
                    }

                    #endregion

                    #region 移动侦测次数（录像时间）

                    if (_objPIRAlarmTimeConfig is not null)
                    {
                        //是否动态录像时间
                        bool bIsDynamic = _objPIRAlarmTimeConfig.recordSecs == 0;
                        // A recordSecs of 0 means dynamic time. For example, 0 checks the button
                        // and leaves AlarmRecordTime at its previous value, while 20 unchecks the
                        // button and sets AlarmRecordTime to 20.
                        DynamicRecordTimeBtn.IsChecked = bIsDynamic;
                        //更新录像时间（0标识为动态录像时间）
                        if (!bIsDynamic)
                        {
                            AlarmRecordTime.Value = _objPIRAlarmTimeConfig.recordSecs;
                        }
                    }

                    #endregion
                }), System.Windows.Threading.DispatcherPriority.Background);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        #endregion

        #region 鼠标/键盘响应函数

        /// <summary>
        /// 确认是否确定用户开启/关闭移动侦测
        /// </summary>
        /// <param name="sPopupConfirmNotice"></param>
        /// <returns></returns>
        private bool ConfirmSwitchDetectOffUI(string sPopupConfirmNotice)
        {
            // Returns true only when the user confirms. A refusal sets the box back to checked, so
            // a later GetUICfgs reads detection as enabled.
            bool bIsOK = false;

            try
            {
                //弹出确认弹窗
                if (!Model.Wins.DialogHelperEx.PopupOperateConfirmWnd(string.Empty, VMSTaskType.SetupTask, sPopupConfirmNotice, string.Empty, string.Empty, true))
                {
                    //重置原样
                    IsEnableMotionDetect.IsChecked = true;
                    return bIsOK;
                }

                // Set explicitly on confirm, so the box ends unchecked whatever its state was when
                // the dialog opened.
                IsEnableMotionDetect.IsChecked = false;

                bIsOK = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            // Also false when the dialog or the checkbox update threw.
            return bIsOK;
        }
        /// <summary>
        /// 关闭移动侦测确认弹窗
        /// 操作：关闭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleCloseActivityDetect(object sender, RoutedEventArgs e)
        {
            try
            {
                string sPopupConfirmNotice = LanguageDefines._objActivityDetectOffNotice1.ToString();
                // The returned choice is not used here; the checkbox state set by
                // ConfirmSwitchDetectOffUI is the only result.
                ConfirmSwitchDetectOffUI(sPopupConfirmNotice);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        #endregion
    }
}
