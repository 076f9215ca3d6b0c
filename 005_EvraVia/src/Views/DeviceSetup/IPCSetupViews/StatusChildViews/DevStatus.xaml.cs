/*
 * A WPF user control that shows a device's alarm, recording, SD card, WiFi, IR LED, DDNS and NTP
 * status as text. InitView stores the device and common parameters once and hides rows that the
 * device's abilities, SDK type or WiFi type rule out. HandleSetting then fetches status through
 * DevSetBasicBusiness, may refine the human-detect state, reads the human-track state when
 * enabled, and writes every value into the text blocks through the Dispatcher. The fetch uses the
 * _objDevParams that InitView stored, so InitView has to run first. Exceptions in the constructor
 * and public methods are caught and passed to ExceptionHelper.ExceptionParser.
 */
using CyvaRia.Defines;
using CynoNia.Defines;
using CynoNia.Defines.DeviceDefines;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using CyvaRia.SDKHelper.DeviceSetupBusiness;
using EvraVia.ViewsModule.DeviceSetup;
using System;
using System.Windows.Controls;

namespace EvraVia.Views.DeviceSetup.IPCSetupViews.StatusChildViews
{
    /// <summary>
    /// DevStatus.xaml 的交互逻辑
    /// </summary>
    public partial class DevStatus : UserControl
    {
        #region 变量定义

        /// <summary>
        /// 标识子控件是在已初始化
        /// </summary>
        private bool _bIsInitedView = false;

        /// <summary>
        /// 当前SDK类型 70 plus，81-86， 281-286 是punit sdk
        /// 71-75是独立sdk
        /// </summary>
        private DevSDKType _nSDKType;

        /// <summary>
        /// 设备参数实体
        /// </summary>
        private SetupViewDevParams _objDevParams;

        /// <summary>
        /// 设备UI参数
        /// </summary>
        private SetupViewCommonParams _objDevSetupParams;
        /// <summary>
        /// 设备状态信息
        /// </summary>
        private DevStatusInfos _objDevStatusInfos = null;

        #endregion

        #region 构造函数

        /// <summary>
        ///  设备状态界面构造函数
        /// </summary>
        public DevStatus()
        {
            // Created before InitializeComponent so the status object is non-null even if loading
            // the XAML throws.
            _objDevStatusInfos = new DevStatusInfos();

            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        #endregion

        #region Action

        /// <summary>
        /// 初始化子控件
        /// </summary>
        /// <param name="objDevParams">参数传递</param>
        /// <param name="objSetupViewCommonParams">公共参数传递</param>
        /// <returns>返回值</returns>
        public void InitView(in SetupViewDevParams objDevParams, ref SetupViewCommonParams objSetupViewCommonParams)
        {
            try
            {
                // Makes InitView one-shot: later calls with other parameters are ignored and the
                // first device's parameters stay in use.
                if (_bIsInitedView)
                {
                    return;
                }

                // The flag is set before the UI is built, so if InitViewUI fails the view still
                // counts as initialized and is not retried.
                _bIsInitedView = true;

                _objDevParams = objDevParams;
                _objDevSetupParams = objSetupViewCommonParams;

                InitViewUI();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// 处理设置
        /// </summary>
        /// <param name="nResult">返回值</param>
        /// <param name="sNotification">通知</param>
        /// <returns>返回值</returns>
        public void HandleSetting(ref int nResult, ref string sNotification)
        {
            try
            {
                // The int returned by HandleGetDeviceStatus is discarded; the caller sees the
                // result only through the nResult and sNotification refs.
                HandleGetDeviceStatus(ref nResult, ref sNotification);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// 获得UI的参数
        /// </summary>
        /// <returns>返回值</returns>
        public bool GetUICfgs()
        {
            bool bIsOK = false;

            try
            {
                // Nothing is read from the UI; the method returns true only when Dispatcher.Invoke
                // runs the lambda, and false if Invoke throws.
                Dispatcher.Invoke(() =>
                {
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

        #region UI操作方法

        /// <summary>
        /// 初始化界面
        /// </summary>
        private void InitViewUI()
        {
            try
            {
                // If the device info check fails, nothing is hidden and every status row keeps its
                // XAML visibility.
                if (!DeviceInfo.CheckDevInfoNotNull(ref _objDevParams._objDeviceInfo, false))
                {
                    return;
                }

                BaseInfosFromDev objBaseInfosFromDev = null;

                // 当前SDK类型 70 plus，81-86， 281-286 是punit sdk
                // 71-75是独立sdk
                DevFlagsFromVMS objDevFlagsFromVMS = null;

                // Both the VMS flags and the base infos are required; if either getter returns
                // null the method stops before any row is hidden and _nSDKType keeps its default.
                if (_objDevParams._objDeviceInfo._objBaseInfos.GetDevFlagsFromVMS(ref  objDevFlagsFromVMS) == null)
                {
                    return;
                }

                if (_objDevParams._objDeviceInfo._objBaseInfos.GetBaseInfosFromDev(ref objBaseInfosFromDev) == null)
                {
                    return;
                }

                // 传入数据
                ref readonly var objAbilities = ref _objDevParams._objDeviceInfo._objAbilities;

                // The IO and sound rows follow the ability flags directly: visible when the flag
                // is true, hidden when false.
                if (!objAbilities._bIOAlarmFlag)
                {
                    // IO告警隔开
                    DialogHelper.RefreshUIVisibility(IOAlarmStatus, false);
                }
                else
                {
                    // IO告警隔开
                    DialogHelper.RefreshUIVisibility(IOAlarmStatus, true);
                }

                if (objAbilities._bSoundMediaFlag)
                {
                    // 声音告警隔开
                    DialogHelper.RefreshUIVisibility(SoundAlarmStatus, true);
                }
                else
                {
                    // 声音告警隔开
                    DialogHelper.RefreshUIVisibility(SoundAlarmStatus, false);
                }

                _nSDKType = objDevFlagsFromVMS._nDevSDKType;

                // Only eBaseSDK changes visibility here; this method never shows the DDNS or NTP
                // rows again once hidden.
                if (_nSDKType == DevSDKType.eBaseSDK)
                {
                    // 独立SDK没有DDNS和NTP
                    DialogHelper.RefreshUIVisibility(DDNSStatusGrid, false);
                    DialogHelper.RefreshUIVisibility(NTPStatusGrid, false);
                }

                // WiFiType 0 hides the WiFi row; any non-zero value leaves it as it is.
                if (objBaseInfosFromDev.WiFiType == 0)
                {
                    DialogHelper.RefreshUIVisibility(WiFiStatusGrid, false);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        #endregion

        #region 设置

        /// <summary>
        /// 获得设备信息
        /// </summary>
        /// <param name="nResult">返回值</param>
        /// <param name="sNotification">通知</param>
        /// <returns>返回值</returns>
        private int HandleGetDeviceStatus(ref int nResult, ref string sNotification)
        {
            bool bIsHumanTrackEnable;

            try
            {
                // Fills _objDevStatusInfos in place; on any non-success result the method returns
                // before the UI update, so the text blocks keep their previous values.
                DevSetBasicBusiness.HandleGetDeviceStatus(ref nResult, ref sNotification, ref _objDevParams, ref _objDevStatusInfos);

                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    return nResult;
                }

                bool bIsAllInfo = false;
                DetectionRelatedParam objDetectionRelatedParam = new DetectionRelatedParam();

                // The pedestrian query runs only when the module shows human detection, the
                // reported state is eClose, and the device has pedestrian alarm ability; e.g.
                // state eClose with _bIsHumanDetectEnable true becomes eOpen and is then shown as
                // enabled.
                if (DeviceSetupModule._objDeviceSetupModule._IsShowHumanDetect && (_objDevStatusInfos.nHumanDetectAlarmState == (int)DevSwitchRelatedStatus.eClose) &&
                 _objDevParams._objDeviceInfo._objAbilities._bPedestrianAlarmFlagInTotal)
                {
                    int nHumanDetectMinSensitive = 0;
                    string sHumanDetectLink = string.Empty;
                    DevDetectAreaStyle objHumanStyle = new DevDetectAreaStyle();

                    // Only objHumanStyle is used afterwards; the sensitivity, link and detection
                    // parameter outputs are discarded, and this call does not touch nResult.
                    DevSetDetectionBusiness.HandleGetPedestrianInfos(bIsAllInfo, 0, ref nHumanDetectMinSensitive,
                                                                                          ref sHumanDetectLink, ref _objDevParams,
                                                                                          ref objDetectionRelatedParam, ref objHumanStyle);

                    _objDevStatusInfos.nHumanDetectAlarmState = objHumanStyle._bIsHumanDetectEnable ? (int)DevSwitchRelatedStatus.eOpen : (int)DevSwitchRelatedStatus.eClose;
                }

                // Reset to false so human tracking is shown from this value when the module does
                // not query it.
                bIsHumanTrackEnable = false;
                if (DeviceSetupModule._objDeviceSetupModule._IsShowHumanTrack)
                {
                    // This call writes into nResult and sNotification, so its failure becomes the
                    // method's return value even though the status fetch succeeded; the UI is
                    // still updated below.
                    DevSetDetectionBusiness.HandleGetHumanTrackInfos(ref nResult, ref sNotification, ref _objDevParams, ref bIsHumanTrackEnable);
                }

                // Invoke runs the lambda on the UI thread and blocks until it finishes, so this
                // method can be called off the UI thread and returns only after all text blocks
                // are set.
                Dispatcher.Invoke(() =>
                {
                    string sEnable = LanguageDefines._objEnable.ToString();
                    string sDisable = LanguageDefines._objDisable.ToString();

                    MotionStatusText.Text = GetAlarmStatusString(_objDevStatusInfos.nIsMotionDetectAlarm);
                    SoundStatusText.Text = GetAlarmStatusString(_objDevStatusInfos.nIsSoundDetectAlarm);
                    IOStatusText.Text = GetAlarmStatusString(_objDevStatusInfos.nIsIODetectAlarm);
                    HumanStatusText.Text = GetAlarmStatusString(_objDevStatusInfos.nHumanDetectAlarmState);
                    // The bool is turned into 1 or 0 so it can go through the same int-to-text
                    // mapping as the alarm states.
                    HumanTrackText.Text = GetAlarmStatusString(bIsHumanTrackEnable == true ? 1 : 0);
                    CarStatusText.Text = GetAlarmStatusString(_objDevStatusInfos.nCarDetectAlarmState);
                    PetStatusText.Text = GetAlarmStatusString(_objDevStatusInfos.nPetDetectAlarmState);
                    RecordingText.Text = _objDevStatusInfos.bIsRecording ? LanguageDefines._objIsRecording.ToString() : LanguageDefines._objNotRecording.ToString();
                    SDStatusText.Text = _objDevStatusInfos.bHasSDCard ? LanguageDefines._objHasSd.ToString() : LanguageDefines._objNoSd.ToString();
                    WiFiStatusText.Text = _objDevStatusInfos.bIsWiFiConnected ? LanguageDefines._objConnected.ToString() : LanguageDefines._objNotConnected.ToString();
                    IRLedStatus.Text = _objDevStatusInfos.bIsIrLed ? LanguageDefines._objIsOn.ToString() : LanguageDefines._objIsOff.ToString();
                    DDNSStatusText.Text = _objDevStatusInfos.bIsDDNSEnable ? sEnable : sDisable;
                    NtpStatusText.Text = _objDevStatusInfos.bIsNtpStatus ? sEnable : sDisable;

                    // The SD sizes are KB values; StringHelper.CaculateMemorySpaceFromKB turns
                    // them into display strings.
                    string sSDFreeSpaceValue = StringHelper.CaculateMemorySpaceFromKB(_objDevStatusInfos.nSDFreeSpace);
                    string sSDTotalSpaceValue = StringHelper.CaculateMemorySpaceFromKB(_objDevStatusInfos.nSDTotalSpace);
                    SDFreeSpaceText.Text = sSDFreeSpaceValue;
                    SDTotalSpaceText.Text = sSDTotalSpaceValue;
                });
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            // nResult may come from the human-track call rather than the status fetch; after an
            // exception it keeps whatever value it last held.
            return nResult;
        }

        /// <summary>
        /// 获得警报状态字符串
        /// </summary>
        /// <param name="nAlarmStatus">警报状态</param>
        /// <returns>返回值</returns>
        private string GetAlarmStatusString(int nAlarmStatus)
        {
            // If the language lookup throws, this empty string is returned.
            string sAlarmStatus = "";

            try
            {
                // Only eAlarm_record_off maps to disabled; every other value, including codes not
                // defined in the enum, is shown as enabled.
                if (nAlarmStatus == (int)AlarmRecordVaules.eAlarm_record_off)
                {
                    sAlarmStatus = LanguageDefines._objDisable.ToString();
                }
                else
                {
                    sAlarmStatus = LanguageDefines._objEnable.ToString();
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return sAlarmStatus;
        }

        #endregion

    }
}
