/*
 * Shows and edits a camera's radar detection settings: an on/off switch, a sensitivity level and,
 * where the device supports it, separate left and right radar zones. InitView must run first; it
 * stores the device and setup parameters, adjusts which panels are visible, and creates the switch
 * config once. HandleSetting then either reads both radar configs from the device through
 * DevSetDetectionBusiness and pushes them into the controls, or, when the setup params ask for a
 * save, writes them and reads them back. GetUICfgs copies control values into the same two config
 * objects before a save, and the check box handlers keep the left/right panel in step with the
 * stored flags.
 */
using CyvaRia.Defines;
using CyvaRia.Model.Device;
using CyvaRia.SDKHelper.DeviceSetupBusiness;
using CynoNia.Defines;
using CynoNia.Defines.DeviceDefines;
using CynoNia.Model.Device;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using System;
using System.Windows;
using System.Windows.Controls;
using VMSDatabase.Model.Database;

namespace EvraVia.Views.DeviceSetup.IPCSetupViews.DetectChildViews
{
    /// <summary>
    /// RadarDetect.xaml 的交互逻辑
    /// </summary>
    public partial class RadarDetect : UserControl
    {
        /// <summary>
        /// Set on the first InitView call and never cleared here, so later calls skip the one-time
        /// config setup.
        /// </summary>
        private bool _bIsInitedView;
        /// <summary>
        /// Holds the switch state plus the left and right zone flags; filled by device reads and by
        /// the UI handlers, and passed by ref to DevSetDetectionBusiness.
        /// </summary>
        private RadarDetectConfig _objRadarDetectConfig;
        /// <summary>
        /// Only passed by ref to DevSetDetectionBusiness, so it holds whatever those calls leave in
        /// it.
        /// </summary>
        private RadarSensitiveConfig _objRadarSensitiveConfig;
        /// <summary>
        /// Told when the user turns radar detection on or off; may be null, so every call on it
        /// uses ?.
        /// </summary>
        private AutoTrack _objAutoTrack;
        private SetupViewDevParams _objDevParams;
        /// <summary>
        /// Shared setup state whose _bIsSaveConfigs flag decides whether HandleSetting reads or
        /// writes.
        /// </summary>
        private SetupViewCommonParams _objDevSetupParams;

        public RadarDetect()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                // Like every method here, failures are handed to ExceptionHelper instead of
                // propagating to the caller.
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// 初始化视图相关的值
        /// </summary>
        /// <param name="objDevParams"></param>
        /// <param name="objSetupViewCommonParams"></param>
        /// <param name="objAutoTrack"></param>
        public void InitView(in SetupViewDevParams objDevParams, ref SetupViewCommonParams objSetupViewCommonParams, in AutoTrack objAutoTrack)
        {
            try
            {
                /*
                * 由于该方法，会被多次调用，用此变量控制其中一个逻辑只执行一次：初始化数据
                */

                _objDevParams = objDevParams;
                // References are replaced on every call, so HandleSetting always works against the
                // latest device and setup params passed in.
                _objDevSetupParams = objSetupViewCommonParams;
                _objAutoTrack = objAutoTrack;

                /*
                * 刷新UI必须放在重新赋值后的前面,以及_bIsInitedView控制的位置之前
                */
                InitViewUI();

                //
                // 这部分数据，只取第一次，或者重新进入页面，即可刷新数据
                if (_bIsInitedView == true)
                {
                    // Repeat calls stop here after the UI refresh above, keeping the existing
                    // _objRadarDetectConfig and its values.
                    return;
                }

                _bIsInitedView = true;

                //
                // 初始化 SDK 值对象
                if (_objRadarDetectConfig == null)
                {
                    // Created empty only if absent, so the first device read and GetUICfgs have an
                    // object to work with.
                    _objRadarDetectConfig = new RadarDetectConfig
                    {

                    };
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Runs one read, or one write followed by a read, against the device; nResult and
        /// sNotification carry the outcome back, and bIsTurnRadarDetect reports the switch as last
        /// read from the device.
        /// </summary>
        public void HandleSetting(ref int nResult, ref string sNotification, out bool bIsTurnRadarDetect)
        {
            bIsTurnRadarDetect = false;

            try
            {
                /*
                * 检查设备是否存在
                */
                if (_objDevParams == null || DeviceInfo.CheckDevInfoNotNull(ref _objDevParams._objDeviceInfo, false) == false)
                {
                    // Without a device nothing is read or written and bIsTurnRadarDetect stays
                    // false.
                    return;
                }

                if (_objDevSetupParams._bIsSaveConfigs == false)
                {
                    /*
                    * 获取视图值
                    */

                    // 新版API接口
                    HandleGetRadarDetectInfos(ref nResult, ref sNotification, out bIsTurnRadarDetect);                                       
                }
                else
                {
                    /*
                   * 保存视图更草的值
                   */

                    // 新版API接口
                    HandleSetRadarDetectInfos(ref nResult, ref sNotification);

                    //
                    // 再次获取数据, 并刷新界面
                    int nResult1 = 0;
                    // The read-back uses its own result and message, so the outcome of the save,
                    // not of the refresh, reaches the caller.
                    string sNotification1 = string.Empty;

                    // Waits one second, blocking the calling thread, before reading the values
                    // back.
                    System.Threading.Thread.Sleep(1000);
                    HandleGetRadarDetectInfos(ref nResult1, ref sNotification1, out bIsTurnRadarDetect);                                      
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        /// <summary>
        ///  获取UI配置项
        /// </summary>
        /// <param name="bIsDetectionEnabled"></param>
        /// <returns></returns>
        public bool GetUICfgs(out bool bIsDetectionEnabled)
        {
            // True only when the dispatcher delegate ran to its end without throwing.
            var bIsOK = false;
            bIsDetectionEnabled = false;

            try
            {
                bool bIsRadarDetectionEnabled = false;

                // Runs synchronously on the UI thread, where the controls can be read; a caller on
                // a worker thread waits for it.
                Dispatcher.Invoke(() =>
                {                    
                    //
                    // 保存雷达检测开关
                    _objRadarDetectConfig.enable = (IsEnableRadarDetect.IsChecked == true) ? (int)EnumSwitchValue.On : (int)EnumSwitchValue.Off;

                    //
                    // 保存雷达灵敏度
                    _objRadarSensitiveConfig.sensitive = (int)RadarSensitivity.Value;
                    
                    //
                    // 返回状态
                    bIsOK = true;
                });

                bIsDetectionEnabled = bIsRadarDetectionEnabled;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return bIsOK;
        }


        /// <summary>
        /// 初始化视图值
        /// </summary>
        private void InitViewUI()
        {
            try
            {
                // 获取当前设备的数据库中的信息
                DevInfoInDb objDevInfoInDb = null;
                DeviceAbilities objDeviceAbilities = null;
                // Stops when _objDevParams is null (the ?. makes the whole expression null) or
                // when the lookup returns null.
                if (_objDevParams?.GetDevInfoInDb(ref objDevInfoInDb) == null)
                {
                    return;
                }

                if (_objDevParams?.GetDeviceAbilities(ref objDeviceAbilities) == null)
                {
                    return;
                }

                // The left/right zone grid is shown only for devices with the split flag; the
                // indoor grid only for devices without the outdoor flag.
                DialogHelper.RefreshUIVisibility(LeftRightRadarModeGrid, objDeviceAbilities._bRadarLeftRightSplitSetFlag, false);
                DialogHelper.RefreshUIVisibility(IndoorCameraTypeGrid, false == objDeviceAbilities._bOutdoorFlag, false);

                // For devices whose UID passes this check the five sensitivity ticks read 4m to
                // 8m; otherwise the labels from the XAML are kept, since nothing here sets them
                // back.
                if (DeviceHelper.IsRadarSensityStartBy4Meter(objDevInfoInDb.Uid) == true)
                {
                    RadarSensityFirstText.Text = "4m";
                    RadarSensitySecondText.Text = "5m";
                    RadarSensityThirdText.Text = "6m";
                    RadarSensityFourthText.Text = "7m";
                    RadarSensityFifthText.Text = "8m";
                }                
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Writes the switch config first and then the sensitivity config; both calls receive the
        /// same nResult and sNotification references.
        /// </summary>
        private void HandleSetRadarDetectInfos(ref int nResult, ref string sNotification)
        {
            try
            {
                // Step 1: 设置雷达开关
                DevSetDetectionBusiness.HandleSetRadarDetectInfos(ref nResult, ref sNotification, ref _objDevParams, ref _objRadarDetectConfig);

                // Step 2: 设置雷达灵敏度
                DevSetDetectionBusiness.HandleSetRadarSensitiveInfos(ref nResult, ref sNotification, ref _objDevParams, ref _objRadarSensitiveConfig);                
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Reads both configs from the device, then mirrors them into the controls; the switch
        /// result is returned through bIsTurnRadarDetect.
        /// </summary>
        private void HandleGetRadarDetectInfos(ref int nResult, ref string sNotification, out bool bIsTurnRadarDetect)
        {
            bIsTurnRadarDetect = false;
            try
            {
                // Step 1: 获取雷达开关
                DevSetDetectionBusiness.HandleGetRadarDetectInfos(ref nResult, ref sNotification, ref _objDevParams, ref _objRadarDetectConfig);
                
                // Step 2: 获取雷达灵敏度
                DevSetDetectionBusiness.HandleGetRadarSensitiveInfos(ref nResult, ref sNotification, ref _objDevParams, ref _objRadarSensitiveConfig);               

                //Step 3: 判断是否开启雷达检测
                bIsTurnRadarDetect = _objRadarDetectConfig.enable == (int)EnumSwitchValue.On ? true : false;

                // Control updates go through Dispatcher.Invoke so this can be called off the UI
                // thread; the call waits until the controls are set.
                Dispatcher.Invoke(() =>
                {

                    //
                    // 刷新雷达检测开关
                    IsEnableRadarDetect.IsChecked = (_objRadarDetectConfig.enable == (int)EnumSwitchValue.On) ? true : false;

                    //
                    // 刷新雷达灵敏度
                    if (_objRadarSensitiveConfig != null)
                    {
                        // The slider is left unchanged when no sensitivity config was obtained.
                        RadarSensitivity.Value = _objRadarSensitiveConfig.sensitive;
                    }     
                    
                    //
                    // 雷达的左右视图刷新
                    DeviceAbilities objDeviceAbilities = null;
                    _objDevParams?.GetDeviceAbilities(ref objDeviceAbilities);
                    // Zone flags are applied only on devices with the split ability, matching the
                    // grid visibility set in InitViewUI.
                    if (objDeviceAbilities?._bRadarLeftRightSplitSetFlag == true)
                    {
                        int nRadarLeftFlag = _objRadarDetectConfig.left;
                        int nRadarRightFlag = _objRadarDetectConfig.right;

                        RadarLeftBtn.IsChecked = nRadarLeftFlag == (int)EnumSwitchValue.On ? true : false;
                        RadarRightBtn.IsChecked = nRadarRightFlag == (int)EnumSwitchValue.On ? true : false;
                        RefreshLeftRightRadarUI(nRadarLeftFlag, nRadarRightFlag);
                    }
                });               
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }            
        }

        /// <summary>
        /// Shows exactly one of four panels for the left/right combination, e.g. left On and right
        /// Off shows RadarLeftOnRightOffUI; all four are hidden first, so a flag that is neither On
        /// nor Off leaves none visible.
        /// </summary>
        private void RefreshLeftRightRadarUI(int nRadarLeftFlag, int nRadarRightFlag)
        {
            try
            {
                //
                // 检查当前设备是否有雷达左右灵敏度快捷切换功能
                DeviceAbilities objDeviceAbilities = null;
                _objDevParams?.GetDeviceAbilities(ref objDeviceAbilities);
                // Devices without the split ability keep these panels untouched.
                if (objDeviceAbilities?._bRadarLeftRightSplitSetFlag != true)
                {
                    return;
                }

                // step 1: 更新雷达左右灵敏度UI
                DialogHelper.RefreshUIVisibility(RadarLeftOnRightOffUI, false, false);
                DialogHelper.RefreshUIVisibility(RadarLeftOffRightOnUI, false, false);
                DialogHelper.RefreshUIVisibility(RadarLeftOnRightOnUI, false, false);
                DialogHelper.RefreshUIVisibility(RadarLeftOffRightOffUI, false, false);
                
                if (nRadarLeftFlag == (int)EnumSwitchValue.Off && nRadarRightFlag == (int)EnumSwitchValue.Off)
                {
                    DialogHelper.RefreshUIVisibility(RadarLeftOffRightOffUI, true, false);
                }
                else if (nRadarLeftFlag == (int)EnumSwitchValue.On && nRadarRightFlag == (int)EnumSwitchValue.Off)
                {
                    DialogHelper.RefreshUIVisibility(RadarLeftOnRightOffUI, true, false);
                }
                else if (nRadarLeftFlag == (int)EnumSwitchValue.Off && nRadarRightFlag == (int)EnumSwitchValue.On)
                {
                    DialogHelper.RefreshUIVisibility(RadarLeftOffRightOnUI, true, false);
                }
                else if (nRadarLeftFlag == (int)EnumSwitchValue.On && nRadarRightFlag == (int)EnumSwitchValue.On)
                {
                    DialogHelper.RefreshUIVisibility(RadarLeftOnRightOnUI, true, false);
                }                                                                                                
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        #region 开启雷达检查
        /// <summary>
        /// Check box handler: notifies AutoTrack, then restores the panel for the stored zone
        /// flags; it needs _objRadarDetectConfig from InitView, otherwise the access throws and
        /// goes to ExceptionHelper.
        /// </summary>
        private void HandleEnableRadarDetect(object sender, RoutedEventArgs e)
        {
            try
            {
                _objAutoTrack?.SetRadarDetectEnable(true);
                //
                // 刷新雷达的左右灵敏度Grid
                RefreshLeftRightRadarUI(_objRadarDetectConfig.left, _objRadarDetectConfig.right);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        #endregion

        #region 关闭雷达检测
        private void TurnOffRadarDetectUI()
        {
            try
            {
                // Passes 0 for both sides instead of the stored flags, so only the panel changes
                // and _objRadarDetectConfig.left and right keep their values for the next enable.
                RefreshLeftRightRadarUI(0, 0);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Counterpart of HandleEnableRadarDetect: tells AutoTrack detection is off and updates the
        /// zone panel.
        /// </summary>
        private void HandleDisableRadarDetect(object sender, RoutedEventArgs e)
        {
            try
            {
                _objAutoTrack?.SetRadarDetectEnable(false);
                TurnOffRadarDetectUI();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        #endregion

        /// <summary>
        /// Sets the switch from outside; the config object is not touched here, and GetUICfgs picks
        /// the check box state up at save time.
        /// </summary>
        internal void TurnOnSwitch(bool bIsEnable)
        {
            try
            {
                /*
                * 更新UI
                */
                IsEnableRadarDetect.IsChecked = bIsEnable;

                // Turning on leaves the panel as it is; only turning off redraws it.
                if (bIsEnable == false)
                {
                    TurnOffRadarDetectUI();
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Stores the left zone choice from the sending check box and redraws the panel; ignored
        /// until InitView has created the config.
        /// </summary>
        private void HandleSwitchRadarLeftDetect(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_objRadarDetectConfig == null)
                {
                    return;
                }

                // If the sender is not a CheckBox, the as cast yields null and the next line
                // throws into the catch below.
                var radarLeftBtn = sender as System.Windows.Controls.CheckBox;
                _objRadarDetectConfig.left = radarLeftBtn.IsChecked == true ? (int)EnumSwitchValue.On : (int)EnumSwitchValue.Off;
                RefreshLeftRightRadarUI(_objRadarDetectConfig.left, _objRadarDetectConfig.right);                
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Mirror of the left handler, storing the right zone flag instead.
        /// </summary>
        private void HandleSwitchRadarRightDetect(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_objRadarDetectConfig == null)
                {
                    return;
                }

                var radarRightBtn = sender as System.Windows.Controls.CheckBox;
                _objRadarDetectConfig.right = radarRightBtn.IsChecked == true ? (int)EnumSwitchValue.On : (int)EnumSwitchValue.Off;
                RefreshLeftRightRadarUI(_objRadarDetectConfig.left, _objRadarDetectConfig.right);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
    }
}
