/*
 * Lets a user view and edit how an LED light is driven: automatic, manual on/off, or up to three
 * daily time schedules. The settings move between the screen and DevSetVideoBusiness get and set
 * calls. InitView stores the device and shared setup parameters, fills the hour and minute lists
 * once per instance, and binds them to twelve combo boxes. The mode and on/off handlers only
 * update the shared _objDevLightState, while GetUICfgs validates the schedule times and copies
 * them into _objLightSchedule2Cfgs. HandleSetting then either passes these structures to the set
 * calls and reads them back, or only reads them; the read path refreshes the controls through the
 * Dispatcher.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using CynoNia.Defines;
using CyvaRia.Defines;
using CynoNia.Model.Wins;
using System.Threading;
using CyvaRia.SDKHelper.DeviceSetupBusiness;
using System.Diagnostics.CodeAnalysis;
using CynoNia.SDK;
using DeviceDef = CynoNia.Defines.DeviceDefines;
using EvraVia.ViewsModule;

namespace EvraVia.Views.DeviceSetup.IPCSetupViews.VideoChildViews
{
    #region

    /// <summary>
    /// 视频相关的LED灯配置界面
    /// </summary>
    public partial class LightCtrlLEDSet : UserControl
    {
        #region 成员变量

        //是否进行过界面初始化标志变量
        private bool _bIsInitedView;

        //设备参数变量
        private SetupViewDevParams _objDevParams;

        //通用界面参数变量(外部设置界面要保存的设备参数)
        private SetupViewCommonParams _objDevSetupParams;

        //IR灯配置参数变量(LIghtSchedule1)
        private DeviceDef.LightSchedule1Cfgs _objLightSchedule1Cfgs = new DeviceDef.LightSchedule1Cfgs();

        //IR灯配置参数变量(LightSchedule2)
        private DeviceDef.LightSchedule2Cfgs _objLightSchedule2Cfgs = new DeviceDef.LightSchedule2Cfgs();

        //获取时间参数变量
        private DeviceDef.TimeRelatedParams _objTimeRelatedParams = new DeviceDef.TimeRelatedParams();

        //IR灯配置决定变量(true is LightSchedule1 & false is LightSchedule2)
        private bool _bTrueIsSchedule1FalseIsSchedule2;

        //设备灯光状态变量
        private DeviceDef.DevLightState _objDevLightState = new DeviceDef.DevLightState();

        #endregion

        #region 构造函数
        /// <summary>
        /// 继承自UserControl以支持和导航等功能以及完成初始化工作
        /// </summary>      
        public LightCtrlLEDSet()
        {
            // If InitializeComponent throws, the error goes to ExceptionHelper and the control is
            // still constructed, so later methods that touch named controls depend on their own
            // try blocks.
            try
            {
                //Load functions
                InitializeComponent();
            }
            catch (Exception ex)
            {
                // Due to initialize failure of this instance
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        #endregion

        #region 接口函数
        /// <summary>
        /// 通用设备配置通用界面的初始化函数
        /// </summary>
        /// <param name="objDevParams">设备多通道参数</param>
        /// <param name="objSetupViewCommonParams">通用界面和设置对象交互参数对象</param>
        public void InitView(in SetupViewDevParams objDevParams, ref SetupViewCommonParams objSetupViewCommonParams)
        {
            try
            {
                ///获取界面参数
                _objDevParams = objDevParams;
                // Both objects are kept for later calls: SwitchShowIRLedUIByAbility reads the
                // abilities from _objDevParams, HandleSetting reads _bIsSaveConfigs from
                // _objDevSetupParams, and every DevSetVideoBusiness call takes _objDevParams by
                // ref.
                _objDevSetupParams = objSetupViewCommonParams;

                 //only do once a new session to prevent mix,because of text binding with mix.
                if (!_bIsInitedView)
                {
                    // The flag is set before filling, so the dictionaries are built only on the
                    // first InitView; later calls just rebind the combos and reset them in
                    // InitViewUI.
                    _bIsInitedView = true;
                    //初始化绑定下列列表框元素
                    ResetDictionaryBinding();
                }

                //Initialize View UI
                InitViewUI();
            }
            catch (Exception ex)
            {
                // Due to initialize failure of this instance
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// 重置字典绑定
        /// </summary>
        private void ResetDictionaryBinding()
        {
            try
            {
                //clear dic infos
                if (_objTimeRelatedParams._dicHour.Count > 0)
                {
                    // Clearing first keeps each key added only once if the lists are ever rebuilt.
                    _objTimeRelatedParams._dicHour.Clear();
                }
                if (_objTimeRelatedParams._dicMinute.Count > 0)
                {
                    _objTimeRelatedParams._dicMinute.Clear();
                }

                // Padded labels for 0 to 9 give every entry two digits; e.g. key 5 displays "05",
                // while key 15 takes the ToString branch and displays "15".
                string[] sArrData = new[] { "00", "01", "02", "03", "04", "05", "06", "07", "08", "09" };
                // One loop fills both lists: hours take keys 0 to 23 and minutes 0 to 59, in
                // ascending order, so a key always equals its position in the list. Iterations 60
                // to 100 add nothing. GetIRLedUIInfos and HandleGetIRLedInfos rely on this by
                // using SelectedIndex directly as the hour or minute.
                for (int i = 0; i <= 100; ++i)
                {
                    if (i < 24)
                    {
                        if (i <= 9)
                        {
                            _objTimeRelatedParams._dicHour.Add(i, sArrData[i]);
                        }
                        else
                        {
                            _objTimeRelatedParams._dicHour.Add(i, i.ToString());
                        }
                    }
                    if (i < 60)
                    {
                        if (i <= 9)
                        {
                            _objTimeRelatedParams._dicMinute.Add(i, sArrData[i]);
                        }
                        else
                        {
                            _objTimeRelatedParams._dicMinute.Add(i, i.ToString());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Due to initialize failure of this instance
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// 视频IR灯管理处理函数
        /// </summary>
        /// <param name="nResult">返回结果</param>
        /// <param name="sNotification">返回消息</param>
        public void HandleSetting(ref int nResult, ref string sNotification)
        {
            try
            {
                // _bIsSaveConfigs picks the direction: true passes the current structures to the
                // set calls and then re-reads them, false only reads into the structures and the
                // screen.
                if (_objDevSetupParams._bIsSaveConfigs)
                {
                    ////设置对应的LED信息
                    HandleSetIRLedInfos(ref nResult, ref sNotification);

                    #region 下面代码增加是因为外网情况下，V2.1.29.43设置之后马上获取显示数据出错问题
                    // The read-back after saving writes to its own result and message variables,
                    // so the caller sees the outcome of the set and not of the refresh. The
                    // one-second Sleep blocks the calling thread before that read.
                    int nGet = 0;
                    string sGet = string.Empty;
                    Thread.Sleep(1000);
                    HandleGetIRLedInfos(ref nGet, ref sGet);
                    #endregion
                }
                else
                {
                    ////获取设备的IR信息
                    HandleGetIRLedInfos(ref nResult, ref sNotification);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// 获取灯光配置信息处理函数，把界面上的配置结构逐一填充到对应的配置结构体中
        /// </summary>
        /// <returns>true is success</returns>
        public bool GetUICfgs()
        {
            bool bIsOK = false;
            try
            {
                // The controls are read through Dispatcher.Invoke so this can be called from a
                // non-UI thread. Invoke waits for the delegate to finish, so bIsOK is final when
                // it is returned.
                Dispatcher.Invoke(delegate
                {
                    // Schedule times are validated only when the schedule option is checked. In
                    // automatic or manual mode the method returns true without touching
                    // _objLightSchedule2Cfgs.
                    if (ScheduleLight.IsChecked ?? false)
                    {
                        string sOut = string.Empty;
                        bool bIsCorrectFormat;

                        //处理IPC/NVR的IR灯配置(公共调用)
                        GetIRLedUIInfos(ref sOut, out bIsCorrectFormat);
                        if (!bIsCorrectFormat)
                        {
                            // On a bad range or an overlap, the message built by GetIRLedUIInfos
                            // is shown. The return leaves only the delegate, so bIsOK stays false.
                            NotificationViewModule.TranslateMsgToNotify(VMSTaskType.SetupTask, sOut, 0);
                            return;
                        }
                    }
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

        #region 重要私有函数
        /// <summary>
        /// 给界面中的所有列表框元素赋值，便于后续的选择
        /// </summary>
        private void InitViewUI()
        {
            try
            {
                // Every hour combo shares _dicHour and every minute combo shares _dicMinute. With
                // Key as the value path and Value as the display path, the padded text is shown
                // while the integer is the selected value, and index 0 starts each combo at "00".
                Schedual1Hour.ItemsSource = _objTimeRelatedParams._dicHour;
                Schedual1Hour.SelectedValuePath = "Key";
                Schedual1Hour.DisplayMemberPath = "Value";
                Schedual1Hour.SelectedIndex = 0;

                Schedual1Minute.ItemsSource = _objTimeRelatedParams._dicMinute;
                Schedual1Minute.SelectedValuePath = "Key";
                Schedual1Minute.DisplayMemberPath = "Value";
                Schedual1Minute.SelectedIndex = 0;

                Schedual1ToHour.ItemsSource = _objTimeRelatedParams._dicHour;
                Schedual1ToHour.SelectedValuePath = "Key";
                Schedual1ToHour.DisplayMemberPath = "Value";
                Schedual1ToHour.SelectedIndex = 0;

                Schedual1ToMinute.ItemsSource = _objTimeRelatedParams._dicMinute;
                Schedual1ToMinute.SelectedValuePath = "Key";
                Schedual1ToMinute.DisplayMemberPath = "Value";
                Schedual1ToMinute.SelectedIndex = 0;

                Schedual2Hour.ItemsSource = _objTimeRelatedParams._dicHour;
                Schedual2Hour.SelectedValuePath = "Key";
                Schedual2Hour.DisplayMemberPath = "Value";
                Schedual2Hour.SelectedIndex = 0;

                Schedual2Minute.ItemsSource = _objTimeRelatedParams._dicMinute;
                Schedual2Minute.SelectedValuePath = "Key";
                Schedual2Minute.DisplayMemberPath = "Value";
                Schedual2Minute.SelectedIndex = 0;

                Schedual2ToHour.ItemsSource = _objTimeRelatedParams._dicHour;
                Schedual2ToHour.SelectedValuePath = "Key";
                Schedual2ToHour.DisplayMemberPath = "Value";
                Schedual2ToHour.SelectedIndex = 0;

                Schedual2ToMinute.ItemsSource = _objTimeRelatedParams._dicMinute;
                Schedual2ToMinute.SelectedValuePath = "Key";
                Schedual2ToMinute.DisplayMemberPath = "Value";
                Schedual2ToMinute.SelectedIndex = 0;

                Schedual3Hour.ItemsSource = _objTimeRelatedParams._dicHour;
                Schedual3Hour.SelectedValuePath = "Key";
                Schedual3Hour.DisplayMemberPath = "Value";
                Schedual3Hour.SelectedIndex = 0;

                Schedual3Minute.ItemsSource = _objTimeRelatedParams._dicMinute;
                Schedual3Minute.SelectedValuePath = "Key";
                Schedual3Minute.DisplayMemberPath = "Value";
                Schedual3Minute.SelectedIndex = 0;

                Schedual3ToHour.ItemsSource = _objTimeRelatedParams._dicHour;
                Schedual3ToHour.SelectedValuePath = "Key";
                Schedual3ToHour.DisplayMemberPath = "Value";
                Schedual3ToHour.SelectedIndex = 0;

                Schedual3ToMinute.ItemsSource = _objTimeRelatedParams._dicMinute;
                Schedual3ToMinute.SelectedValuePath = "Key";
                Schedual3ToMinute.DisplayMemberPath = "Value";
                Schedual3ToMinute.SelectedIndex = 0;

                // Runs after the lists are bound, so the mode and on/off controls are set from the
                // current _objDevLightState.
                SwitchShowIRLedUIByAbility();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// 通过受控源的能力集合，显示对应的灯光控制界面
        /// </summary>
        private void SwitchShowIRLedUIByAbility()
        {
            try
            {
                DeviceAbilities objAbilitySet = null;
                // IPC operation uses the device's root abilities; otherwise the abilities of the
                // NVR channel are used.
                if (_objDevParams._IsOperatingIPC)
                {
                    objAbilitySet = _objDevParams._objDeviceRootAbilities;
                }
                else
                {
                    objAbilitySet = _objDevParams._objNVRChanAbilities;
                }

                // A null ability set is treated like one without the automatic-LED flag and takes
                // the else branch.
                if(objAbilitySet != null && objAbilitySet._bAutoLedFlag)
                {
                    // With the automatic-LED ability, auto mode is checked and RefreshUIVisibility
                    // is called with false for the manual and schedule options. nLedMode itself is
                    // not changed here.
                    AutoLight.IsChecked = true;

                    DialogHelper.RefreshUIVisibility(ManualLight, false);
                    DialogHelper.RefreshUIVisibility(ScheduleLight, false);
                }
                else
                {
                    AutoLight.IsChecked = false;
                    DialogHelper.RefreshUIVisibility(ManualLight, true);
                    DialogHelper.RefreshUIVisibility(ScheduleLight, true);

                    // _objDevLightState starts as a new object, but HandleGetIRLedInfos passes it
                    // by ref to the get calls, which could replace it, so it is checked before
                    // being read.
                    if (_objDevLightState == null)
                        return;

                    // nLedMode 0, 1 and 2 map to automatic, manual and schedule. Any other value
                    // leaves all three unchecked.
                    AutoLight.IsChecked = _objDevLightState.nLedMode == 0;
                    ManualLight.IsChecked = _objDevLightState.nLedMode == 1;
                    ScheduleLight.IsChecked = _objDevLightState.nLedMode == 2;

                    // The on and off buttons are set as a pair from bIsLedOn, so exactly one of
                    // them ends up checked.
                    LightOnBtn.IsChecked = _objDevLightState.bIsLedOn;
                    LightOffBtn.IsChecked = !_objDevLightState.bIsLedOn;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
           
        }

        /// <summary>
        /// 处理IPC/NVR的IR灯配置，从到对应的数据结构
        /// </summary>
        /// <param name="sNotification">反馈消息</param>
        /// <param name="bIsCorrectFormat">true is success</param>
        private void GetIRLedUIInfos(ref string sNotification, out bool bIsCorrectFormat)
        {
            // Starts true and is set false only by a range or overlap failure. On each such
            // return, sNotification holds the message for that failure.
            bIsCorrectFormat = true;
            try
            {
                #region 公共变量初始化
                bool bIsEnableSchedule1 = IsEnableSchedule1.IsChecked ?? false;
                bool bIsEnableSchedule2 = IsEnableSchedule2.IsChecked ?? false;
                bool bIsEnableSchedule3 = IsEnableSchedule3.IsChecked ?? false;

                //设置界面一保底处理
                if (!bIsEnableSchedule1 && !bIsEnableSchedule2 && !bIsEnableSchedule3)
                {
                    // If no schedule is enabled, schedule 1 is enabled both on screen and for this
                    // run, so at least one slot is always validated and stored.
                    IsEnableSchedule1.IsChecked = true;
                    bIsEnableSchedule1 = true;
                }

                // All six times share the date of one DateTime.Now reading, so the comparisons
                // weigh only hour and minute. A range crossing midnight, such as 22:00 to 06:00,
                // has its start after its end and is rejected.
                DateTime objSchedule1StartTime = DateTime.Now;
                DateTime objSchedule2StartTime = objSchedule1StartTime;
                DateTime objSchedule3StartTime = objSchedule1StartTime;

                DateTime objSchedule1EndTime = objSchedule1StartTime;
                DateTime objSchedule2EndTime = objSchedule1StartTime;
                DateTime objSchedule3EndTime = objSchedule1StartTime;

                // These localized pieces are joined with the checkboxes' Content labels to form
                // the range and overlap messages below.
                string sAnd = " " + LanguageDefines._objAnd.ToString() + " ";
                string sCannotBeOverlapped = " " + LanguageDefines._objCannotBeOverlapped.ToString();

                //init default prompt infos
                string sIsABig = LanguageDefines._sSplitColon + LanguageDefines._objOperateInputError.ToString();
                #endregion

                #region 日程组一和日程组二之间时间区域比较判断
                //Default value
                _objLightSchedule2Cfgs.isEnable = 0;
                // isEnable was just reset to 0 and becomes 1 once any enabled slot passes its
                // checks, so it records whether at least one schedule is stored.
                if (bIsEnableSchedule1)
                {
                    objSchedule1StartTime = new DateTime(objSchedule1StartTime.Year, objSchedule1StartTime.Month, objSchedule1StartTime.Day,
                        Schedual1Hour.SelectedIndex, Schedual1Minute.SelectedIndex, 0);
                    objSchedule1EndTime = new DateTime(objSchedule1EndTime.Year, objSchedule1EndTime.Month, objSchedule1EndTime.Day,
                        Schedual1ToHour.SelectedIndex, Schedual1ToMinute.SelectedIndex, 0);
                    // A start equal to or after the end is rejected; e.g. 08:30 to 08:30 gives
                    // CompareTo 0 and fails, while 08:30 to 08:31 passes. Each slot is written as
                    // soon as it passes, so an early return for a later slot leaves earlier slots
                    // already updated.
                    if(objSchedule1StartTime.CompareTo(objSchedule1EndTime) >= 0)
                    {
                        bIsCorrectFormat = false;
                        sNotification = IsEnableSchedule1.Content.ToString() + sIsABig;
                        return;
                    }
                    else
                    {
                        _objLightSchedule2Cfgs.isEnable = 1;
                        // Hour and Minute of the rebuilt times are the selected indexes, so the
                        // structure receives the chosen values directly.
                        _objLightSchedule2Cfgs.startHour0 = objSchedule1StartTime.Hour;
                        _objLightSchedule2Cfgs.startMin0 = objSchedule1StartTime.Minute;
                        _objLightSchedule2Cfgs.endHour0 = objSchedule1EndTime.Hour;
                        _objLightSchedule2Cfgs.endMin0 = objSchedule1EndTime.Minute;
                    }
                }
                else
                {
                    // A disabled slot is stored as all zeros, which is exactly what
                    // HandleGetIRLedInfos reads back as an unchecked schedule.
                    _objLightSchedule2Cfgs.startHour0 = 0;
                    _objLightSchedule2Cfgs.startMin0 = 0;
                    _objLightSchedule2Cfgs.endHour0 = 0;
                    _objLightSchedule2Cfgs.endMin0 = 0;
                }

                if(bIsEnableSchedule2)
                {
                    objSchedule2StartTime = new DateTime(objSchedule2StartTime.Year, objSchedule2StartTime.Month, objSchedule2StartTime.Day,
                        Schedual2Hour.SelectedIndex, Schedual2Minute.SelectedIndex, 0);
                    objSchedule2EndTime = new DateTime(objSchedule2EndTime.Year, objSchedule2EndTime.Month, objSchedule2EndTime.Day,
                        Schedual2ToHour.SelectedIndex, Schedual2ToMinute.SelectedIndex, 0);
                    if (objSchedule2StartTime.CompareTo(objSchedule2EndTime) >= 0)
                    {
                        bIsCorrectFormat = false;
                        sNotification = IsEnableSchedule2.Content.ToString() + sIsABig;
                        return;
                    }
                    else if(objSchedule1StartTime.CompareTo(objSchedule2StartTime) >= 0 && objSchedule1StartTime.CompareTo(objSchedule2EndTime) < 0)
                    {
                        bIsCorrectFormat = false;
                    }
                    else if (objSchedule2StartTime.CompareTo(objSchedule1StartTime) >= 0 && objSchedule2StartTime.CompareTo(objSchedule1EndTime) < 0)
                    {
                        bIsCorrectFormat = false;
                    }

                    if (bIsCorrectFormat == false)
                    {
                        sNotification = IsEnableSchedule2.Content.ToString() + sAnd + IsEnableSchedule1.Content.ToString() + sCannotBeOverlapped;
                        return;
                    }
                    else
                    {
                        _objLightSchedule2Cfgs.isEnable = 1;
                        _objLightSchedule2Cfgs.startHour1 = objSchedule2StartTime.Hour;
                        _objLightSchedule2Cfgs.startMin1 = objSchedule2StartTime.Minute;
                        _objLightSchedule2Cfgs.endHour1 = objSchedule2EndTime.Hour;
                        _objLightSchedule2Cfgs.endMin1 = objSchedule2EndTime.Minute;
                    }
                }
                else
                {
                    _objLightSchedule2Cfgs.startHour1 = 0;
                    _objLightSchedule2Cfgs.startMin1 = 0;
                    _objLightSchedule2Cfgs.endHour1 = 0;
                    _objLightSchedule2Cfgs.endMin1 = 0;
                }

                if(bIsEnableSchedule3)
                {
                    objSchedule3StartTime = new DateTime(objSchedule3StartTime.Year, objSchedule3StartTime.Month, objSchedule3StartTime.Day,
                        Schedual3Hour.SelectedIndex, Schedual3Minute.SelectedIndex, 0);
                    objSchedule3EndTime = new DateTime(objSchedule3EndTime.Year, objSchedule3EndTime.Month, objSchedule3EndTime.Day,
                        Schedual3ToHour.SelectedIndex, Schedual3ToMinute.SelectedIndex, 0);
                    if (objSchedule3StartTime.CompareTo(objSchedule3EndTime) >= 0)
                    {
                        bIsCorrectFormat = false;
                        sNotification = IsEnableSchedule3.Content.ToString() + sIsABig;
                        return;
                    }
                    else if(objSchedule2StartTime.CompareTo(objSchedule3StartTime) >= 0 && objSchedule2StartTime.CompareTo(objSchedule3EndTime) <= 0)
                    {
                        bIsCorrectFormat = false;
                    }
                    else if (objSchedule3StartTime.CompareTo(objSchedule2StartTime) >= 0 && objSchedule3StartTime.CompareTo(objSchedule2EndTime) <= 0)
                    {
                        bIsCorrectFormat = false;
                    }

                    if (bIsCorrectFormat == false)
                    {
                        sNotification = IsEnableSchedule3.Content.ToString() + sAnd + IsEnableSchedule2.Content.ToString() + sCannotBeOverlapped;
                        return;
                    }

                    // Schedule 3 is then checked against schedule 1 with the end excluded, as for
                    // 1 against 2, so 3 may start exactly when 1 ends.
                    if (objSchedule1StartTime.CompareTo(objSchedule3StartTime) >= 0 && objSchedule1StartTime.CompareTo(objSchedule3EndTime) < 0)
                    {
                        bIsCorrectFormat = false;
                    }
                    else if (objSchedule3StartTime.CompareTo(objSchedule1StartTime) >= 0 && objSchedule3StartTime.CompareTo(objSchedule1EndTime) < 0)
                    {
                        bIsCorrectFormat = false;
                    }

                    if (bIsCorrectFormat == false)
                    {
                        sNotification = IsEnableSchedule3.Content.ToString() + sAnd + IsEnableSchedule1.Content.ToString() + sCannotBeOverlapped;
                        return;
                    }
                    else
                    {
                        _objLightSchedule2Cfgs.isEnable = 1;
                        _objLightSchedule2Cfgs.startHour2 = objSchedule3StartTime.Hour;
                        _objLightSchedule2Cfgs.startMin2 = objSchedule3StartTime.Minute;
                        _objLightSchedule2Cfgs.endHour2 = objSchedule3EndTime.Hour;
                        _objLightSchedule2Cfgs.endMin2 = objSchedule3EndTime.Minute;
                    }
                }
                else
                {
                    _objLightSchedule2Cfgs.startHour2 = 0;
                    _objLightSchedule2Cfgs.startMin2 = 0;
                    _objLightSchedule2Cfgs.endHour2 = 0;
                    _objLightSchedule2Cfgs.endMin2 = 0;
                }
                #endregion
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// 灯光模式选择函数
        /// </summary>
        /// <param name="sender">调用者对象</param>
        /// <param name="e">路由事件</param>
        private void HandleSelectLightSchedule(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only CheckBox senders are handled, and the three schedule boxes are told apart
                // by Name.
                if (!(sender is CheckBox))
                    return;

                //get current checkbox object
                var checkBox = sender as CheckBox;

                // Per sequence check it
                if (checkBox.Name.Equals(IsEnableSchedule3.Name))
                {
                    if(IsEnableSchedule3.IsChecked??false)
                    {
                        IsEnableSchedule1.IsChecked = true;
                        IsEnableSchedule2.IsChecked = true;
                    }
                }
                else if (checkBox.Name.Equals(IsEnableSchedule2.Name))
                {
                    if (IsEnableSchedule2.IsChecked ?? false)
                    {
                        IsEnableSchedule1.IsChecked = true;
                    }
                    else
                    {
                        IsEnableSchedule3.IsChecked = false;
                    }
                }
                else if (checkBox.Name.Equals(IsEnableSchedule1.Name))
                {
                    if (IsEnableSchedule1.IsChecked == false)
                    {
                        IsEnableSchedule1.IsChecked = true;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        #endregion

        #region 设备信息处理
        /// <summary>
        /// 获取IPC/NVR IR灯管理处理函数
        /// </summary>
        /// <param name="nResult">返回结果</param>
        /// <param name="sNotification">反馈消息</param>
        private int HandleGetIRLedInfos(ref int nResult, ref string sNotification)
        {
            // The steps run in order and stop at the first non-zero nResult, so a failed state
            // read skips the day/night read, the schedule read and the screen refresh.
            try
            {
                //获取IR Led状态配置
                DevSetVideoBusiness.HandleGetIRLedState(ref nResult, ref sNotification, ref _objDevParams, ref _objDevLightState);
                if (nResult != 0)
                    return nResult;

                //Get day night mode
                DevSetVideoBusiness.HandleGetDayNightMode(ref nResult, ref sNotification, ref _objDevParams, ref _objDevLightState);
                if (nResult != 0)
                    return nResult;

                //获取日程组一和日程组二
                int nTimeOutput = 0;
                bool bIsGetOperation = true;
                // The schedule read writes its status to nTimeOutput, not nResult, so the value
                // returned reflects only the first two reads. Its out flag is kept in
                // _bTrueIsSchedule1FalseIsSchedule2 and handed back unchanged by
                // HandleSetIRLedInfos.
                DevSetVideoBusiness.HandleGetLightSchedules(bIsGetOperation, ref nTimeOutput, ref sNotification,
                    ref _objDevParams, ref _objLightSchedule1Cfgs, ref _objLightSchedule2Cfgs, out _bTrueIsSchedule1FalseIsSchedule2);

                #region update UI
                // Controls are updated through Dispatcher.Invoke so this method can run from a
                // non-UI thread.
                Dispatcher.Invoke(delegate
                {
                    SwitchShowIRLedUIByAbility();

                    int nHourResult = 0;
                    int nToHourResult = 0;

                    int nMinuteResult = 0;
                    int nToMinuteResult = 0;

                    // Each chained assignment sets the combo to the stored value and captures that
                    // same value, not a re-read of the combo. Because keys equal positions, hour 7
                    // selects "07".
                    nHourResult = Schedual1Hour.SelectedIndex = _objLightSchedule2Cfgs.startHour0;
                    nToHourResult = Schedual1ToHour.SelectedIndex = _objLightSchedule2Cfgs.endHour0;
                    nMinuteResult = Schedual1Minute.SelectedIndex = _objLightSchedule2Cfgs.startMin0;
                    nToMinuteResult = Schedual1ToMinute.SelectedIndex = _objLightSchedule2Cfgs.endMin0;
                    // A slot counts as enabled when any of its four fields is non-zero, so a slot
                    // stored as 00:00 to 00:00 shows as disabled, matching how GetIRLedUIInfos
                    // zeroes disabled slots.
                    IsEnableSchedule1.IsChecked = (nHourResult != 0 || nToHourResult != 0 || nMinuteResult != 0 || nToMinuteResult != 0);

                    nHourResult = Schedual2Hour.SelectedIndex = _objLightSchedule2Cfgs.startHour1;
                    nToHourResult = Schedual2ToHour.SelectedIndex = _objLightSchedule2Cfgs.endHour1;
                    nMinuteResult = Schedual2Minute.SelectedIndex = _objLightSchedule2Cfgs.startMin1;
                    nToMinuteResult = Schedual2ToMinute.SelectedIndex = _objLightSchedule2Cfgs.endMin1;
                    IsEnableSchedule2.IsChecked = (nHourResult != 0 || nToHourResult != 0 || nMinuteResult != 0 || nToMinuteResult != 0);

                    nHourResult = Schedual3Hour.SelectedIndex = _objLightSchedule2Cfgs.startHour2;
                    nToHourResult = Schedual3ToHour.SelectedIndex = _objLightSchedule2Cfgs.endHour2;
                    nMinuteResult = Schedual3Minute.SelectedIndex = _objLightSchedule2Cfgs.startMin2;
                    nToMinuteResult = Schedual3ToMinute.SelectedIndex = _objLightSchedule2Cfgs.endMin2;
                    IsEnableSchedule3.IsChecked = (nHourResult != 0 || nToHourResult != 0 || nMinuteResult != 0 || nToMinuteResult != 0);
                });
                #endregion
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return nResult;
        }

        /// <summary>
        /// 设置IPC/NVR IR灯管理处理函数
        /// </summary>
        /// <param name="nResult">返回结果</param>
        /// <param name="sNotification">反馈消息</param>
        private int HandleSetIRLedInfos(ref int nResult, ref string sNotification)
        {
            // Each call writes nResult through ref, so the value returned is whatever the last
            // call that ran leaves in it.
            try
            {
                ///配置日程组一和日程组二的处理
                if(_objDevLightState.nLedMode == 2) //2 is meanings 日程调度模式
                {
                    // Schedules are passed only in mode 2. They use whatever
                    // _objLightSchedule2Cfgs holds from the last GetIRLedUIInfos run or read,
                    // together with the flag from the last read.
                    DevSetVideoBusiness.HandleSetLightSchedules(true, ref nResult, ref sNotification, ref _objDevParams,
                        _bTrueIsSchedule1FalseIsSchedule2, ref _objLightSchedule1Cfgs, ref _objLightSchedule2Cfgs);
                }

                ///设置白天、晚上模式
                DevSetVideoBusiness.HandleSetDayNightMode(ref nResult, ref sNotification, ref _objDevParams, ref _objDevLightState);

                ///开关灯模式配置(这个是针对开关灯模式设置的)
                if(_objDevLightState.nLedMode == 1) //1 is meanings 手动模式(按实际灯光状态进行选择)
                {
                    // The on/off state is passed only in manual mode, after the day/night call. In
                    // other modes this method does not pass bIsLedOn.
                    DevSetVideoBusiness.HandleSetIRLedState(ref nResult, ref sNotification, ref _objDevParams, ref _objDevLightState);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return nResult;
        }
        #endregion

        #region 响应函数
        /// <summary>
        /// 选中灯光模式按键处理
        /// </summary>
        /// <param name="sender">operation object</param>
        /// <param name="e">route event</param>
        private void HandleClickAutoLight(object sender, RoutedEventArgs e)
        {
            // The mode handlers change only nLedMode in memory. Nothing is passed to the set calls
            // until HandleSetting runs with _bIsSaveConfigs true.
            try
            {
                //0--自动灯光模式，1--开关灯模式，2--日程调度模式
                _objDevLightState.nLedMode = 0;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// 手动选中灯光模式按键处理
        /// </summary>
        /// <param name="sender">operation object</param>
        /// <param name="e">route event</param>
        private void HandleClickManualLight(object sender, RoutedEventArgs e)
        {
            // Mode 1 makes HandleSetIRLedInfos pass the on/off state chosen with LightOnBtn and
            // LightOffBtn.
            try
            {
                //0--自动灯光模式，1--开关灯模式，2--日程调度模式
                _objDevLightState.nLedMode = 1;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// 选中灯光日程按键处理
        /// </summary>
        /// <param name="sender">operation object</param>
        /// <param name="e">route event</param>
        private void HandleClickSchedualLight(object sender, RoutedEventArgs e)
        {
            // Mode 2 makes HandleSetIRLedInfos pass the schedules. GetUICfgs decides separately,
            // from the ScheduleLight check, whether to validate them.
            try
            {
                //0--自动灯光模式，1--开关灯模式，2--日程调度模式
                _objDevLightState.nLedMode = 2;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// 选中灯光开按键处理
        /// </summary>
        /// <param name="sender">operation object</param>
        /// <param name="e">route event</param>
        private void HandleSelectLightOn(object sender, RoutedEventArgs e)
        {
            // Only the in-memory flag changes. It is passed on only when nLedMode is 1 at save
            // time.
            try
            {
                //true is on, false is off
                _objDevLightState.bIsLedOn = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// 选中灯光关按键处理
        /// </summary>
        /// <param name="sender">operation object</param>
        /// <param name="e">route event</param>
        private void HandleSelectLightOff(object sender, RoutedEventArgs e)
        {
            // Like the on handler, the value is kept until a save in manual mode passes it on.
            try
            {
                //true is on, false is off
                _objDevLightState.bIsLedOn = false;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        #endregion
    }
    #endregion
}
