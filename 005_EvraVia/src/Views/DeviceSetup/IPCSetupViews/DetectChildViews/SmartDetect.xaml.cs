/*
 * Backs a device-setup panel that shows and changes a camera's smart AI detection switches (human,
 * face, vehicle, package, animal), gated on whether the device has a smart AI plan. InitView
 * stores the device and setup parameters and sets the initial grid visibility, and HandleSetting
 * is the entry point that either reads the current state or writes it. Reading pulls pedestrian,
 * motion and OML face settings through DevSetDetectionBusiness, then the cloud switch list and
 * switch values, and pushes them to the toggles on the UI thread. Writing either activates smart
 * detection by rewriting motion, pedestrian and face settings, or sends each toggle captured by
 * GetUICfgs to the cloud. After either kind of write the state is read back.
 */
using CyvaRia.Defines;
using CyvaRia.SDKHelper.DeviceSetupBusiness;
using CynoNia.Defines;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using EvraVia.Model.VMSHelper;
using EvraVia.ViewsModule.DeviceSetup;
using EvraVia.ViewsModule.WebModule.CloudBusiness;
using System;
using System.Windows;
using System.Windows.Controls;
using DeviceDefines = CynoNia.Defines.DeviceDefines;
using CloudDefines = CynoNia.Defines.CloudDefines;

namespace EvraVia.Views.DeviceSetup.IPCSetupViews.DetectChildViews
{
    /// <summary>
    /// SmartDetect.xaml 的交互逻辑
    /// </summary>
    public partial class SmartDetect : UserControl
    {
        #region Properties
        /// <summary>
        /// Set to true at the end of the first InitView call and stays true from then on.
        /// </summary>
        private bool _bIsInitedView;

        private SetupViewDevParams _objDevParams;

        private SetupViewCommonParams _objDevSetupParams;

        /// <summary>
        /// Cloud flag for whether the device has a smart AI plan order. When false, HandleSetting
        /// reports success without touching the device, and InitViewUI shows the plan notice grid.
        /// </summary>
        private bool _bHasSmartAIPlanOrder;

        /// <summary>
        /// Copied from the database record's SupportAi value. InitViewUI uses it to decide whether
        /// AIFaceDetectGrid starts visible.
        /// </summary>
        private bool _bHasAIFaceAbility;

        /// <summary>
        /// Filled by HandleGetOMLFaceInfos. An isEnable of 1 counts as face detection enabled, and
        /// activation writes 0 here. It may be null, so every use checks it first.
        /// </summary>
        private DeviceDefines.OMLFaceParams _objOMLFaceParams;

        /// <summary>
        /// Carries _bIsHumanDetectEnable, which the read path reports and activation clears.
        /// </summary>
        private DeviceDefines.DevDetectAreaStyle _objDevDetectAreaStyle;

        /// <summary>
        /// UI-side detection parameters, created in the constructor. The two translate helpers fill
        /// it from, and convert it back to, the SDK structures.
        /// </summary>
        private DeviceDefines.DetectionRelatedParam _objVMSDetectUIParam;

        /// <summary>
        /// This and the next two motion-detect info sets are passed by ref through the get,
        /// translate and set calls, so each call sees what the previous one left.
        /// </summary>
        private DeviceDefines.JalvirexFreeBlockMDetectInfos _objJalvirexFreeBlockMDInfos;

        private DeviceDefines.JalvirexRowColumnMDetectInfos _objJalvirexRowColumnMDInfos;

        private DeviceDefines.IVYNVRMDetectInfos _objIvyRowColumnMDInfos;

        /// <summary>
        /// This and the next four flags become true once the cloud's initial switch list names the
        /// matching switch. They decide which cloud writes are sent and which grids stay visible.
        /// Nothing in this control resets them to false.
        /// </summary>
        private bool _bHasHumanSwitch;

        private bool _bHasFaceSwitch;

        private bool _bHasVehicleSwitch;

        private bool _bHasPackageSwitch;

        private bool _bHasAnimalSwitch;

        /// <summary>
        /// This and the next four flags hold the toggle states captured by GetUICfgs.
        /// HandleSetSmartDetectInfos sends them to the cloud.
        /// </summary>
        private bool _bIsHumanOpenSwitch;

        private bool _bIsFaceOpenSwitch;

        private bool _bIsVehicleOpenSwitch;

        private bool _bIsPackageOpenSwitch;

        private bool _bIsAnimalOpenSwitch;

        /// <summary>
        /// Cloud switch values fetched by MAC address. Only the first item of its data list is
        /// applied to the toggles.
        /// </summary>
        private CloudDefines.SmartAISwitchStatus _objSmartAISwitchStatus;
        #endregion

        #region Construct
        public SmartDetect()
        {
            try
            {
                // 初始组件
                InitializeComponent();

                // 实例化
                _objVMSDetectUIParam ??= new DeviceDefines.DetectionRelatedParam();
            }
            catch (Exception ex)
            {
                // Exceptions here and in every other method are passed to ExceptionHelper and not
                // rethrown, so a failure ends that method early.
                ExceptionHelper.ExceptionParser(false,ref ex);
            }
        }
        #endregion

        #region Func
        public void InitView(in SetupViewDevParams objDevParams, ref SetupViewCommonParams objSetupViewCommonParams)
        {
            try
            {
                // 先赋值给私有变量
                _objDevParams = objDevParams;
                _objDevSetupParams = objSetupViewCommonParams;

                // 填
                if (_objDevParams != null && DeviceInfo.CheckDevInfoNotNull(ref _objDevParams._objDeviceInfo, false))
                {
                    ref readonly var objDevBaseInfos = ref _objDevParams._objDeviceInfo._objBaseInfos;
                    _bHasSmartAIPlanOrder = objDevBaseInfos._objDevFlagsFromCloud._bHasSmartAIPlanOrder;
                    _bHasAIFaceAbility = objDevBaseInfos._objInfoInDb.SupportAi;
                }

                // 初始化AI人像开关
                InitViewUI();

                if (_bIsInitedView)
                {
                    return;
                }

                _bIsInitedView = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false,ref ex);
            }
        }

        /// <summary>
        /// Does nothing when device info is missing, leaving nResult as the caller passed it.
        /// Without a plan order it returns 0. When _bIsSaveConfigs is false it only reads the
        /// state. When it is true it writes the state and then reads it back.
        /// </summary>
        public void HandleSetting(ref int nResult, ref string sNotification)
        {
            try
            {
                // 判断
                if (_objDevParams == null ||
                    !DeviceInfo.CheckDevInfoNotNull(ref _objDevParams._objDeviceInfo, false))
                {
                    return;
                }

                if (!_bHasSmartAIPlanOrder)
                {
                    nResult = 0;
                    return;
                }

                // 拉取智能侦测配置
                if (!_objDevSetupParams._bIsSaveConfigs)
                {
                    HandleGetSmartDetectInfos(ref nResult, ref sNotification);
                }
                else
                {
                    // 启用智能侦测
                    if (_objDevSetupParams._nOperateType == SetupOperateType.ActivateSmartAI)
                    {
                        HandleActivateSmartDetectInfos(ref nResult, ref sNotification);
                    }
                    else
                    {
                        HandleSetSmartDetectInfos(ref nResult, ref sNotification);
                    }

                    // The read-back uses its own result and message variables, so a failure while
                    // reading cannot overwrite the outcome of the write that was just reported.
                    var nRetryRequest = 0;
                    var sNotificationRetry = string.Empty;
                    // Waits one second on the calling thread before reading back. This gives the
                    // device and cloud time to apply the write before the read.
                    System.Threading.Thread.Sleep(1000);
                    HandleGetSmartDetectInfos(ref nRetryRequest, ref sNotificationRetry);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false,ref ex);
            }
        }

        /// <summary>
        /// 根据(哪个配置可用)，来判断是否设置
        /// </summary>
        /// <param name="bIsDetectionEnabled"></param>
        /// <returns></returns>
        public bool GetUICfgs(out bool bIsDetectionEnabled)
        {
            // Returns true only if the dispatcher callback ran to the end.
            var bIsOK = false;
            bIsDetectionEnabled = false;
            try
            {
                // Nothing in this method changes bHasUsedDetection, so bIsDetectionEnabled comes
                // back false whatever the toggles show.
                var bHasUsedDetection = false;
                // Invoke runs the callback on the control's UI thread, which owns the toggle
                // buttons. The values it reads are stored in fields for a later HandleSetting call
                // to send.
                Dispatcher.Invoke(() =>
                {
                    _bIsHumanOpenSwitch = HumanBtn.IsChecked.GetValueOrDefault();
                    _bIsFaceOpenSwitch = FaceBtn.IsChecked.GetValueOrDefault();
                    _bIsVehicleOpenSwitch = VehicleBtn.IsChecked.GetValueOrDefault();
                    _bIsPackageOpenSwitch = PackageBtn.IsChecked.GetValueOrDefault();
                    _bIsAnimalOpenSwitch = AnimalBtn.IsChecked.GetValueOrDefault();
                    bIsOK = true;
                });
                bIsDetectionEnabled = bHasUsedDetection;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false,ref ex);
            }
            return bIsOK;
        }
        #endregion

        #region UI event
        private void InitViewUI()
        {
            try
            {
                // The plan notice is visible exactly when there is no plan order. For example,
                // when _bHasSmartAIPlanOrder is false the notice shows.
                DialogHelper.RefreshUIVisibility(ElitePlanNoticeGrid,!_bHasSmartAIPlanOrder);
                DialogHelper.RefreshUIVisibility(AIFaceDetectGrid,_bHasAIFaceAbility);
                // The plan-enable grid and the activate notice start hidden.
                // HandleGetSmartDetectInfos sets their real visibility after reading the device.
                DialogHelper.RefreshUIVisibility(EliteSmartPlanEnableGrid,false,true,0.8);
                DialogHelper.RefreshUIVisibility(ActivateAINoticeGrid,false);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false,ref ex);
            }
        }

        /// <summary>
        ///     启用AI侦测
        /// </summary>
        private void HandleActivateSmartDetectInfos(ref int nResult, ref string sNotification)
        {
            try
            {
                // Activation puts motion detection on, human detection off and OML face detection
                // off. This is the reverse of the condition that shows ActivateAINoticeGrid in
                // HandleGetSmartDetectInfos, so a successful activation followed by the read-back
                // hides that notice.
                var bSave2Dev = true;
                _objVMSDetectUIParam._bIsEnableMotionDetect = true;
                _objDevDetectAreaStyle._bIsHumanDetectEnable = false;
                if (_objOMLFaceParams != null)
                {
                    _objOMLFaceParams.isEnable = 0;
                }

                // A shared temporary result is used for each step. Only a non-zero value after a
                // step replaces nResult and sNotification, and a zero never clears an earlier
                // failure.
                var tmpNResult = 0;
                var sTmpNotification = string.Empty;
                NVRChannelInfo objNVRChannelInfo = new();

                // 先转换为sdk的参数
                VMSDeviceUIHelper.TranslateVMSMDetectionUIToSDK(false,false,ref objNVRChannelInfo, in _objDevParams,
                                                                ref _objDevDetectAreaStyle,
                                                                ref _objVMSDetectUIParam,
                                                                ref _objJalvirexFreeBlockMDInfos,
                                                                ref _objJalvirexRowColumnMDInfos,
                                                                ref _objIvyRowColumnMDInfos, bSave2Dev);

                const bool bIsByEvent = false;
                DevSetDetectionBusiness.HandleSetMotionDetect(bIsByEvent,
                                                              0,
                                                              ref tmpNResult, ref sTmpNotification,
                                                              ref _objDevParams,
                                                              ref _objDevDetectAreaStyle,
                                                              ref _objJalvirexFreeBlockMDInfos,
                                                              ref _objJalvirexRowColumnMDInfos,
                                                              ref _objIvyRowColumnMDInfos);
                if (tmpNResult != 0)
                {
                    nResult = tmpNResult;
                    sNotification = sTmpNotification;
                }

                //  设置 & 跟随之前的显示状态
                var bIsShowHumanDetect = DeviceSetupModule._objDeviceSetupModule._IsShowHumanDetect;
                DevSetDetectionBusiness.HandleSetPedestrianInfos(bIsByEvent,
                                                                 0,
                                                                 bIsShowHumanDetect,
                                                                 ref tmpNResult, ref sTmpNotification,
                                                                 ref _objDevParams,
                                                                 ref _objVMSDetectUIParam,
                                                                 ref _objDevDetectAreaStyle);
                if (tmpNResult != 0)
                {
                    nResult = tmpNResult;
                    sNotification = sTmpNotification;
                }

                // The face write is sent only to devices that report the OML face ability.
                // Elsewhere _objOMLFaceParams stays as it was read.
                if (_objDevParams._objDeviceInfo._objAbilities._bOMLFaceFlag)
                {
                    DevSetDetectionBusiness.HandleSetOMLFaceInfos(ref tmpNResult, ref sTmpNotification, ref _objDevParams, ref _objOMLFaceParams);
                    if (tmpNResult != 0)
                    {
                        nResult = tmpNResult;
                        sNotification = sTmpNotification;
                    }
                }

                // 重新拉取
                HandleGetSmartDetectInfos(ref tmpNResult, ref sTmpNotification);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false,ref ex);
            }
        }

        /// <summary>
        /// Sends only the switches that the last read found in the cloud's initial switch list.
        /// Each one uses the open state captured by GetUICfgs and its switch-name key. nResult and
        /// sNotification are not changed here.
        /// </summary>
        private void HandleSetSmartDetectInfos(ref int nResult, ref string sNotification)
        {
            try
            {
                var bIsEnable = true;

                // 设置：人形侦测
                if (_bHasHumanSwitch)
                {
                    CloudDevBusiness.SetDevSmartAIStatus(_bIsHumanOpenSwitch, bIsEnable, "switch_human_detect", ref _objDevParams._objDeviceInfo._objBaseInfos);
                }

                // 设置：AI人脸侦测
                if (_bHasFaceSwitch)
                {
                    CloudDevBusiness.SetDevSmartAIStatus(_bIsFaceOpenSwitch, bIsEnable, "switch_face_detect", ref _objDevParams._objDeviceInfo._objBaseInfos);
                }

                // 设置：AI车辆侦测
                if (_bHasVehicleSwitch)
                {
                    CloudDevBusiness.SetDevSmartAIStatus(_bIsVehicleOpenSwitch, bIsEnable, "switch_car_detect", ref _objDevParams._objDeviceInfo._objBaseInfos);
                }

                // 设置：AI快递侦测
                if (_bHasPackageSwitch)
                {
                    CloudDevBusiness.SetDevSmartAIStatus(_bIsPackageOpenSwitch, bIsEnable, "switch_delivery_detect", ref _objDevParams._objDeviceInfo._objBaseInfos);
                }

                // 设置：AI动物侦测
                if (_bHasAnimalSwitch)
                {
                    CloudDevBusiness.SetDevSmartAIStatus(_bIsAnimalOpenSwitch, bIsEnable, "switch_animal_detect", ref _objDevParams._objDeviceInfo._objBaseInfos);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false,ref ex);
            }
        }

        /// <summary>
        /// Reads the device state in this order: pedestrian, motion detect, OML face, translate to
        /// UI parameters, then cloud switches, then refreshes the UI. nResult and sNotification are
        /// passed straight to each device call.
        /// </summary>
        private void HandleGetSmartDetectInfos(ref int nResult, ref string sNotification)
        {
            try
            {
                const bool bIsByEvent = false;

                // 人形侦测
                var bHasEnableHumanDetect = false;
                // Pedestrian settings are read only when the device reports the pedestrian alarm
                // ability. Otherwise the area style keeps its earlier human-detect flag.
                if (_objDevParams._objDeviceInfo._objAbilities._bPedestrianAlarmFlagInTotal)
                {
                    DevSetDetectionBusiness.HandleGetPedestrianInfos(bIsByEvent,
                                                                     0,
                                                                     ref nResult, ref sNotification,
                                                                     ref _objDevParams,
                                                                     ref _objVMSDetectUIParam,
                                                                     ref _objDevDetectAreaStyle);
                }

                if (_objVMSDetectUIParam != null &&
                    _objDevDetectAreaStyle != null)
                {
                    bHasEnableHumanDetect = _objDevDetectAreaStyle._bIsHumanDetectEnable;
                }

                // 移动侦测
                DeviceDefines.X0ToX15ZoneArea objAreaZoneTpl = default;
                // The zone template returned through objAreaZoneTpl is not used afterwards.
                DevSetDetectionBusiness.HandleGetMotionDetectInfos(bIsByEvent,
                                                                   0,
                                                                   ref nResult, ref sNotification,
                                                                   ref _objDevParams,
                                                                   ref _objDevDetectAreaStyle,
                                                                   ref _objJalvirexFreeBlockMDInfos,
                                                                   ref _objJalvirexRowColumnMDInfos,
                                                                   ref _objIvyRowColumnMDInfos,
                                                                   out objAreaZoneTpl);

                // OML已启用智能人脸侦测
                var bHasEnableFace = false;
                if (_objDevParams._objDeviceInfo._objAbilities._bOMLFaceFlag)
                {
                    DevSetDetectionBusiness.HandleGetOMLFaceInfos(ref nResult, ref sNotification, ref _objDevParams, out _objOMLFaceParams);
                    // Face counts as enabled only for a non-null result whose isEnable is 1. Any
                    // other value, or a device without the OML face flag, leaves it false.
                    bHasEnableFace = _objOMLFaceParams != null && _objOMLFaceParams.isEnable == 1;
                }

                // 转为UI的参数
                VMSDeviceUIHelper.TranslateSDKMDetectionToVMSUI(false,
                                                                false,
                                                                ref _objDevParams._objDeviceInfo,
                                                                ref _objDevDetectAreaStyle,
                                                                ref _objJalvirexFreeBlockMDInfos,
                                                                ref _objJalvirexRowColumnMDInfos,
                                                                ref _objIvyRowColumnMDInfos,
                                                                ref _objVMSDetectUIParam);

                // 拉取当前的智能侦测开关状态
                CloudDevBusiness.GetDevSmartAIIniteStatus();
                // Supplies the list of switch names the device supports. GetDevSmartAIStatus
                // supplies their on/off values, looked up by the device MAC.
                CloudDevBusiness.CheckInitSmartAISwitches(ref _objDevParams._objDeviceInfo._objBaseInfos, out var objSmartAIInitStatusDataItem);
                CloudDevBusiness.GetDevSmartAIStatus(_objDevParams._objDeviceInfo._objBaseInfos._objInfoInDb.Mac, out _objSmartAISwitchStatus);

                // 更新界面
                DispatcherInvokeUI.Dispatcher.Invoke(() =>
                {
                    // 刷新精灵高级版界面
                    var bHasActivateOMLAICondition = !_objVMSDetectUIParam._bIsEnableMotionDetect | bHasEnableHumanDetect | bHasEnableFace;
                    var bShouldShowOMLAISwitchUIParam = _bHasSmartAIPlanOrder;
                    // The second and third arguments match those used in InitViewUI. Here the last
                    // value becomes 1.0 with a plan order and 0.8 without one.
                    DialogHelper.RefreshUIVisibility(EliteSmartPlanEnableGrid, bShouldShowOMLAISwitchUIParam, true, bShouldShowOMLAISwitchUIParam ? 1.0 : 0.8);
                    DialogHelper.RefreshUIVisibility(ActivateAINoticeGrid, bHasActivateOMLAICondition);

                    // 智能侦测各个开关存在的情况
                    if (objSmartAIInitStatusDataItem != null &&
                        objSmartAIInitStatusDataItem.switches != null)
                    {
                        // A name matching none of the five keys is ignored, and a name that
                        // appears twice just sets its flag again.
                        foreach (var v in objSmartAIInitStatusDataItem.switches)
                        {
                            if (v.switchName.Equals("switch_human_detect"))
                            {
                                _bHasHumanSwitch = true;
                            }

                            if (v.switchName.Equals("switch_face_detect"))
                            {
                                _bHasFaceSwitch = true;
                            }

                            if (v.switchName.Equals("switch_car_detect"))
                            {
                                _bHasVehicleSwitch = true;
                            }

                            if (v.switchName.Equals("switch_delivery_detect"))
                            {
                                _bHasPackageSwitch = true;
                            }

                            if (v.switchName.Equals("switch_animal_detect"))
                            {
                                _bHasAnimalSwitch = true;
                            }
                        }
                    }

                    // 智能侦测各个开关存在的情况
                    if (!_bHasHumanSwitch)
                    {
                        DialogHelper.RefreshUIVisibility(HumanDetectGrid, false);
                    }

                    if (!_bHasFaceSwitch)
                    {
                        DialogHelper.RefreshUIVisibility(AIFaceDetectGrid, false);
                    }

                    if (!_bHasVehicleSwitch)
                    {
                        DialogHelper.RefreshUIVisibility(VehicleDetectGrid, false);
                    }

                    if (!_bHasPackageSwitch)
                    {
                        DialogHelper.RefreshUIVisibility(PackageDetectGrid, false);
                    }

                    if (!_bHasAnimalSwitch)
                    {
                        DialogHelper.RefreshUIVisibility(AnimalDetectGrid, false);
                    }

                    // 智能侦测各个开关值
                    var nSwitchVal = 0;
                    if (_objSmartAISwitchStatus != null &&
                        _objSmartAISwitchStatus.data != null)
                    {
                        foreach (var v in _objSmartAISwitchStatus.data)
                        {
                            // Each value goes through Convert.ToInt32, and any non-zero result
                            // checks the toggle. For example, 1 checks it and 0 clears it.
                            nSwitchVal = Convert.ToInt32(v.switch_human_detect);
                            HumanBtn.IsChecked = nSwitchVal != 0;

                            nSwitchVal = Convert.ToInt32(v.switch_face_detect);
                            FaceBtn.IsChecked = nSwitchVal != 0;

                            nSwitchVal = Convert.ToInt32(v.switch_car_detect);
                            VehicleBtn.IsChecked = nSwitchVal != 0;

                            nSwitchVal = Convert.ToInt32(v.switch_delivery_detect);
                            PackageBtn.IsChecked = nSwitchVal != 0;

                            nSwitchVal = Convert.ToInt32(v.switch_animal_detect);
                            AnimalBtn.IsChecked = nSwitchVal != 0;
                            // Only the first status entry is applied. Toggles keep their previous
                            // state when the data is null or empty.
                            break;
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false,ref ex);
            }
        }

        /// <summary>
        /// 对接精灵高级版网页客户付款
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleBuyElitePlan(object sender, RoutedEventArgs e)
        {
            try
            {
                // Opens the cloud web flow at its buy-now step. The device MAC and name are added
                // only when device info is available; otherwise the request goes out without them.
                IVYWebGotoParamEx objIvyWebGotoParam = new()
                {
                    _nGotoStep = CyvaRia.Protocol.Defines.IVYWebGotoStep.GotoBuyNow
                };
                if (_objDevParams != null &&
                    DeviceInfo.CheckDevInfoNotNull(ref _objDevParams._objDeviceInfo, false))
                {
                    objIvyWebGotoParam._sDevMac = _objDevParams._objDeviceInfo._objBaseInfos._objInfoInDb.Mac;
                    objIvyWebGotoParam._sDevName = _objDevParams._objDeviceInfo._objBaseInfos._objInfoInDb.Name;
                }
                VMSCloudHelper.HandleCloudWebBusiness(ref objIvyWebGotoParam);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false,ref ex);
            }
        }

        /// <summary>
        /// 启用智能侦测
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleActivateSmartAI(object sender, RoutedEventArgs e)
        {
            try
            {
                // 标记正在处理启用智能侦测
                _objDevSetupParams._nOperateType = SetupOperateType.ActivateSmartAI;

                // 开通按钮
                DetectSettingsView.HandleClickSetupBtn();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false,ref ex);
            }
        }
        #endregion
    }
}
