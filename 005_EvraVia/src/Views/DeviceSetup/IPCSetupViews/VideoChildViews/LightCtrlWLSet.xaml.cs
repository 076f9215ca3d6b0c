/*
 * Lets the user view and change a device's white-light mode (0 auto, 1 manual, 2 schedule) and up
 * to three daily on-periods, and moves these settings between the view and the device through
 * DevSetVideoBusiness. InitView stores the device parameters, fills the shared hour and minute
 * lists on its first call and binds all twelve time combo boxes to them. GetUICfgs validates the
 * schedule controls on the UI thread and copies them into _objLightSchedule2Cfgs. HandleSetting
 * then either writes the stored mode and schedules and reads them back after a one-second pause,
 * or only reads. Reads store the mode, pass both schedule structures by ref to be filled, and
 * refresh the check boxes and combo boxes through the dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows;
using System.Windows.Controls;

using CynoNia;
using CynoNia.SDK;
using CynoNia.Model.Wins;

using CynoNia.Defines;
using DevSetVideoBusiness = CyvaRia.SDKHelper.DeviceSetupBusiness.DevSetVideoBusiness;
using VMSNotificationMgrInstance = EvraVia.ViewsModule.NotificationViewModule;

namespace EvraVia.Views.DeviceSetup.IPCSetupViews.VideoChildViews
{
    /// <summary>
    /// LightCtrlWLSet.xaml 的交互逻辑
    /// </summary>
    public partial class LightCtrlWLSet : UserControl
    {
        #region Init
        /// <summary>
        /// Creates the time-list holder and the light-state object before the XAML tree is built.
        /// Both live as long as the control and are reused by every later InitView call. A failure
        /// in InitializeComponent goes to ExceptionHelper instead of leaving the constructor.
        /// </summary>
        public LightCtrlWLSet()
        {
            _objTimeRelatedParams = new CynoNia.Defines.DeviceDefines.TimeRelatedParams();
            _objDevLightState = new CynoNia.Defines.DeviceDefines.DevLightState();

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
        /// Must run before HandleSetting or GetUICfgs, because it stores the device and setup
        /// parameters those methods read. Each call replaces the stored parameters, then rebinds
        /// the combo boxes and resets every time selection to index 0 through InitViewUI.
        /// </summary>
        public void InitView(in CyvaRia.Defines.SetupViewDevParams objDevParams, 
            ref CyvaRia.Defines.SetupViewCommonParams objSetupViewCommonParams)
        {

            try
            {
                _objDevParams = objDevParams;
                _objDevSetupParams = objSetupViewCommonParams;

                // The hour and minute dictionaries are filled only on the first call, before the
                // combo boxes are bound to them. Later calls rebind the combo boxes to the same
                // dictionaries without rebuilding them.
                if (!_bIsInitedView)
                {
                    _bIsInitedView = true;

                    ResetDictionaryBinding();
                }

                //根据设备信息，更新界面
                InitViewUI();
            }
            catch (Exception ex)
            {
                //异常处理
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        /// <summary>
        /// Use<see cref="CynoNia.Defines.DeviceDefines.TimeRelatedParams">TimeRelatedParams</see> 
        /// for instead of calling <see cref="DeviceDefines">DeviceDefines</see>
        /// </summary>
        private void ResetDictionaryBinding()
        {
            // Rebuilds the hour list with keys 0 to 23 and the minute list with keys 0 to 59, each
            // value a two-digit label. Both lists are emptied first so that Add never meets a key
            // that is already present, which would throw.
            try
            {
                if (_objTimeRelatedParams._dicHour.Count > 0)
                {
                    _objTimeRelatedParams._dicHour.Clear();
                }

                if (_objTimeRelatedParams._dicMinute.Count > 0)
                {
                    _objTimeRelatedParams._dicMinute.Clear();
                }

                // When filled a Schedual ComboBox, to change the index filled "00"->"9" of
                // the Schedule times to the one which filled from "0" to "9".
                string[] sTime = new string[] { "00", "01", "02", "03", "04",
                                                "05", "06", "07", "08", "09" };

                // Only counts below 24 reach the hour list and only counts below 60 reach the
                // minute list. For example, 7 becomes key 7 shown as "07" in both lists, while 15
                // becomes key 15 shown as "15". Counts from 60 to 100 add nothing.
                for (int nCount = 0; nCount <= 100; nCount++)
                {
                    // add for compare device time to set schedual time
                    if (nCount < 24)
                    {
                        if (nCount <= 9)
                        {
                            _objTimeRelatedParams._dicHour.Add(nCount, sTime[nCount]);
                        }
                        else
                        {
                            _objTimeRelatedParams._dicHour.Add(nCount, nCount.ToString());
                        }
                    }

                    if (nCount < 60)
                    {
                        if (nCount <= 9)
                        {
                            _objTimeRelatedParams._dicMinute.Add(nCount, sTime[nCount]);
                        }
                        else
                        {
                            _objTimeRelatedParams._dicMinute.Add(nCount, nCount.ToString());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                //异常处理
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        #endregion

        /// <summary>
        /// Get or set configure.
        /// </summary>
        public void HandleSetting(ref int nResult, ref string sNotification)
        {

            try
            {
                // _bIsSaveConfigs chooses the direction. When it is set, the stored mode and
                // schedules are written and then read back; otherwise the device values are only
                // read into the view. In both cases nResult and sNotification carry the outcome of
                // the first operation back to the caller.
                if (_objDevSetupParams._bIsSaveConfigs)
                {
                    HandleSetWhiteLightInfos(ref nResult, ref sNotification);

                    // The read-back uses its own result and message variables, so a failure while
                    // reloading cannot overwrite the write outcome that the caller receives. The
                    // sleep blocks the calling thread for one second between the write and the
                    // read.
                    int nStandard = 0;
                    string sStandard = string.Empty;
                    System.Threading.Thread.Sleep(1000);
                    HandleGetWhiteLightInfos(ref nStandard, ref sStandard);
                }
                else
                {
                    HandleGetWhiteLightInfos(ref nResult, ref sNotification);
                }
            }
            catch (Exception ex)
            {
                //异常处理
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
      
        /// <summary>
        /// Returns true when schedule mode is not selected, or when it is and the three periods
        /// pass validation. On a validation failure the message goes to the notification module and
        /// false is returned. The check runs inside Dispatcher.Invoke because it reads and sets WPF
        /// controls. bIsOK is set only at the end of the lambda, so an early return or a caught
        /// exception leaves it false.
        /// </summary>
        public bool GetUICfgs()
        {

            bool bIsOK = false;

            try
            {
                this.Dispatcher.Invoke(() =>
                {
                    if (ScheduleLight.IsChecked.GetValueOrDefault())
                    {
                        string sNotification = string.Empty;
                        
                        var bIsCorrectFormat = false;
                        // Besides validating, this call copies the selected times into
                        // _objLightSchedule2Cfgs, which HandleSetWhiteLightInfos sends when the
                        // stored mode is 2.
                        GetWhiteLightUIInfos(ref sNotification, out bIsCorrectFormat);

                        if (!bIsCorrectFormat)
                        {
                            // The message names the period, or the pair of periods, that failed.
                            VMSNotificationMgrInstance.TranslateMsgToNotify(VMSTaskType.SetupTask, sNotification, 0);
                            return;
                        }
                    }

                     bIsOK = true;
                });
            }
            catch (Exception ex)
            {
                //异常处理
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return bIsOK;
        }

        /// <summary>
        /// Points every start and end combo box at the shared hour or minute list, with Key as the
        /// selected value and Value as the label. Elsewhere SelectedIndex is treated as the hour or
        /// minute itself. That holds because index N lists key N, as long as the items appear in
        /// the order 0, 1, 2 in which they were added.
        /// </summary>
        private void InitViewUI()
        {
            try
            {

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
                
                // Runs last so that the mode check boxes reflect the current light state after the
                // time controls are reset.
                SwitchShowLightUIByAbility();
            }
            catch (Exception ex)
            {
                //异常处理
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Syncs the mode controls with _objDevLightState: mode 0 checks AutoLight, mode 2 checks
        /// ScheduleLight, and mode 1 leaves both unchecked. FloodLightModeText is shown only when
        /// the device, or the NVR channel when that channel carries abilities, matches the F41
        /// model.
        /// </summary>
        private void SwitchShowLightUIByAbility()
        {
            try
            {

                // AutoLight is cleared first so that it ends unchecked even when no light state is
                // present.
                AutoLight.IsChecked = false;

                DialogHelper.RefreshUIVisibility(
                    ScheduleLight, true);

                if (_objDevLightState != null)
                {
                    AutoLight.IsChecked = (_objDevLightState.nWhiteLightMode == 0);
                    ScheduleLight.IsChecked = (_objDevLightState.nWhiteLightMode == 2);
                }

                CynoNia.SDK.DevBaseInfos objDevBaseInfos = null;

                bool bIsNorvenixF41 = false;
                // An NVR channel with its own abilities is identified by the model number in its
                // channel info. Otherwise the device's base information decides through
                // IsNorvenixF41.
                if (_objDevParams.IsNVRChanNorvenixIPCNHasAbilities())
                {
                    bIsNorvenixF41 = (_objDevParams._objNVRChannelInfo.model == CynoNia.SDK.DevBaseInfos._nF41Model);
                }
                else
                {
                    bIsNorvenixF41 = (_objDevParams?.GetDevBaseInfos(ref objDevBaseInfos)?.IsNorvenixF41()).Value;
                }

                DialogHelper.RefreshUIVisibility(
                      FloodLightModeText, bIsNorvenixF41);

            }
            catch (Exception ex)
            {
                //异常处理
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

        }

        /// <summary>
        /// Reads the three period check boxes and their combo boxes into _objLightSchedule2Cfgs and
        /// validates them; suffixes 0, 1 and 2 belong to periods 1, 2 and 3. A disabled period is
        /// stored as 00:00 to 00:00, which is also how HandleGetWhiteLightInfos recognises a
        /// disabled period on reload. At the first failure bIsCorrectFormat is cleared and the
        /// method returns with sNotification set. Fields of later periods then keep their earlier
        /// values.
        /// </summary>
        private void GetWhiteLightUIInfos(ref string sNotification, out bool bIsCorrectFormat)
        {

            bIsCorrectFormat = true;

            try
            {

                bool bSchedule1 = IsEnableSchedule1.IsChecked.GetValueOrDefault();
                bool bSchedule2 = IsEnableSchedule2.IsChecked.GetValueOrDefault();
                bool bSchedule3 = IsEnableSchedule3.IsChecked.GetValueOrDefault();

                // At least one period must be on. With none checked, period 1 is checked in the
                // view and treated as enabled.
                if (!bSchedule1 && !bSchedule2 && !bSchedule3)
                {                  
                    IsEnableSchedule1.IsChecked = true;
                    bSchedule1 = true;
                }

                // All six times start as the same current moment, so a disabled period compares as
                // a zero-length range at the current time. Each enabled period is rebuilt on
                // today's date with the chosen hour and minute and zero seconds, so only the time
                // of day matters.
                DateTime objStartSchedule1 = DateTime.Now; DateTime objStartSchedule2 = objStartSchedule1; DateTime objStartSchedule3 = objStartSchedule1;
                DateTime objEndSchedule1 = objStartSchedule1; DateTime objEndSchedule2 = objStartSchedule1; DateTime objEndSchedule3 = objStartSchedule1;


                string sAnd = " " + LanguageDefines._objAnd.ToString() + " ";
                string sCanNotBeOverlapped = " " + LanguageDefines._objCannotBeOverlapped.ToString();
                string sGreaterThan = LanguageDefines._sSplitColon + LanguageDefines._objOperateInputError.ToString();

                // Each enabled period sets isEnable to 1. Because the forced check above always
                // enables at least one period, isEnable ends as 1 whenever the method gets this
                // far.
                _objLightSchedule2Cfgs.isEnable = 0;

                if (!bSchedule1)
                {

                    /////schedule 1
                    _objLightSchedule2Cfgs.startHour0 = 0;
                    _objLightSchedule2Cfgs.endHour0 = 0;
                    _objLightSchedule2Cfgs.startMin0 = 0;
                    _objLightSchedule2Cfgs.endMin0 = 0;
                }
                else
                {

                    _objLightSchedule2Cfgs.isEnable = 1;
                    /////schedule 1
                    _objLightSchedule2Cfgs.startHour0 = Schedual1Hour.SelectedIndex;
                    _objLightSchedule2Cfgs.endHour0 = Schedual1ToHour.SelectedIndex;
                    _objLightSchedule2Cfgs.startMin0 = Schedual1Minute.SelectedIndex;
                    _objLightSchedule2Cfgs.endMin0 = Schedual1ToMinute.SelectedIndex;

                    objStartSchedule1 = new DateTime(objStartSchedule1.Year, objStartSchedule1.Month, objStartSchedule1.Day, _objLightSchedule2Cfgs.startHour0, _objLightSchedule2Cfgs.startMin0, 0);
                    objEndSchedule1 = new DateTime(objEndSchedule1.Year, objEndSchedule1.Month, objEndSchedule1.Day, _objLightSchedule2Cfgs.endHour0, _objLightSchedule2Cfgs.endMin0, 0);

                    // A start equal to or after its end is rejected. So 08:00 to 08:00 fails, and
                    // a period that crosses midnight, such as 22:00 to 02:00, cannot be entered.
                    if (objStartSchedule1.CompareTo(objEndSchedule1) >= 0)
                    {
                        bIsCorrectFormat = false;
                        sNotification = IsEnableSchedule1.Content.ToString() + sGreaterThan;

                        return;
                    }
                }

                if (!bSchedule2)
                {

                    /////schedule 2
                    _objLightSchedule2Cfgs.startHour1 = 0;
                    _objLightSchedule2Cfgs.endHour1 = 0;
                    _objLightSchedule2Cfgs.startMin1 = 0;
                    _objLightSchedule2Cfgs.endMin1 = 0;
                }
                else
                {

                    _objLightSchedule2Cfgs.isEnable = 1;
                    /////schedule 2
                    _objLightSchedule2Cfgs.startHour1 = Schedual2Hour.SelectedIndex;
                    _objLightSchedule2Cfgs.endHour1 = Schedual2ToHour.SelectedIndex;
                    _objLightSchedule2Cfgs.startMin1 = Schedual2Minute.SelectedIndex;
                    _objLightSchedule2Cfgs.endMin1 = Schedual2ToMinute.SelectedIndex;

                    objStartSchedule2 = new DateTime(objStartSchedule2.Year, objStartSchedule2.Month, objStartSchedule2.Day, _objLightSchedule2Cfgs.startHour1, _objLightSchedule2Cfgs.startMin1, 0);
                    objEndSchedule2 = new DateTime(objEndSchedule2.Year, objEndSchedule2.Month, objEndSchedule2.Day, _objLightSchedule2Cfgs.endHour1, _objLightSchedule2Cfgs.endMin1, 0);

                    if (objStartSchedule2.CompareTo(objEndSchedule2) >= 0)
                    {
                        bIsCorrectFormat = false;
                        sNotification = IsEnableSchedule2.Content.ToString() + sGreaterThan;

                        return;
                    }

                    // Periods 1 and 2 overlap when either start falls inside the other's range,
                    // with the end excluded. Example: 08:00-12:00 and 11:00-13:00 fail because
                    // 11:00 lies in [08:00, 12:00). 08:00-12:00 and 12:00-13:00 pass, since 12:00
                    // is not before 12:00.
                    if ((objStartSchedule1.CompareTo(objStartSchedule2) >= 0) && (objStartSchedule1.CompareTo(objEndSchedule2) < 0))
                    {
                        bIsCorrectFormat = false;
                    }
                    else if ((objStartSchedule2.CompareTo(objStartSchedule1) >= 0) && (objStartSchedule2.CompareTo(objEndSchedule1) < 0))
                    {
                        bIsCorrectFormat = false;
                    }

                    if (!bIsCorrectFormat)
                    {
                        sNotification = IsEnableSchedule2.Content.ToString() + sAnd + IsEnableSchedule1.Content.ToString() + sCanNotBeOverlapped;

                        return;
                    }
                }

                if (!bSchedule3)
                {

                    /////schedule 3
                    _objLightSchedule2Cfgs.startHour2 = 0;
                    _objLightSchedule2Cfgs.endHour2 = 0;
                    _objLightSchedule2Cfgs.startMin2 = 0;
                    _objLightSchedule2Cfgs.endMin2 = 0;
                }
                else
                {

                    _objLightSchedule2Cfgs.isEnable = 1;
                    /////schedule 3
                    _objLightSchedule2Cfgs.startHour2 = Schedual3Hour.SelectedIndex;
                    _objLightSchedule2Cfgs.endHour2 = Schedual3ToHour.SelectedIndex;
                    _objLightSchedule2Cfgs.startMin2 = Schedual3Minute.SelectedIndex;
                    _objLightSchedule2Cfgs.endMin2 = Schedual3ToMinute.SelectedIndex;

                    objStartSchedule3 = new DateTime(objStartSchedule3.Year, objStartSchedule3.Month, objStartSchedule3.Day, _objLightSchedule2Cfgs.startHour2, _objLightSchedule2Cfgs.startMin2, 0);
                    objEndSchedule3 = new DateTime(objEndSchedule3.Year, objEndSchedule3.Month, objEndSchedule3.Day, _objLightSchedule2Cfgs.endHour2, _objLightSchedule2Cfgs.endMin2, 0);

                    if (objStartSchedule3.CompareTo(objEndSchedule3) >= 0)
                    {
                        bIsCorrectFormat = false;
                        sNotification = IsEnableSchedule3.Content.ToString() + sGreaterThan;

                        return;
                    }

                    // Against period 2 the end is included (<=), so touching ranges count as
                    // overlap here. Period 2 ending at 13:00 and period 3 starting at 13:00 are
                    // rejected.
                    if ((objStartSchedule2.CompareTo(objStartSchedule3) >= 0) && (objStartSchedule2.CompareTo(objEndSchedule3) <= 0))
                    {
                        bIsCorrectFormat = false;
                    }
                    else if ((objStartSchedule3.CompareTo(objStartSchedule2) >= 0) && (objStartSchedule3.CompareTo(objEndSchedule2) <= 0))
                    {
                        bIsCorrectFormat = false;
                    }

                    if (!bIsCorrectFormat)
                    {
                        sNotification = IsEnableSchedule3.Content.ToString() + sAnd + IsEnableSchedule2.Content.ToString() + sCanNotBeOverlapped;

                        return;
                    }

                    // Against period 1 the end is excluded again, so period 3 may start exactly
                    // when period 1 ends. This last failure only sets the message, since nothing
                    // follows it.
                    if ((objStartSchedule1.CompareTo(objStartSchedule3) >= 0) && (objStartSchedule1.CompareTo(objEndSchedule3) < 0))
                    {
                        bIsCorrectFormat = false;
                    }
                    else if ((objStartSchedule3.CompareTo(objStartSchedule1) >= 0) && (objStartSchedule3.CompareTo(objEndSchedule1) < 0))
                    {
                        bIsCorrectFormat = false;
                    }

                    if (!bIsCorrectFormat)
                    {
                        sNotification = IsEnableSchedule3.Content.ToString() + sAnd + IsEnableSchedule1.Content.ToString() + sCanNotBeOverlapped;
                    }
                }
            }
            catch (Exception ex)
            {
                //异常处理
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Keeps the enabled periods contiguous from period 1. Checking period 3 checks periods 1
        /// and 2, checking period 2 checks period 1, and unchecking period 2 unchecks period 3.
        /// Unchecking period 1 checks it again, so it cannot stay off. Unchecking period 3 changes
        /// nothing else.
        /// </summary>
        private void HandleSelectLightSchedule(object sender, RoutedEventArgs e)
        {

            try
            {
                // Only check boxes are handled, and the sender is matched to a period by control
                // name.
                if (!(sender is CheckBox))
                {
                    return;
                }

                CheckBox objCurrentSchedualCheckBox = sender as CheckBox;

                if (objCurrentSchedualCheckBox.Name.Equals(IsEnableSchedule3.Name))
                {
                    if (IsEnableSchedule3.IsChecked.GetValueOrDefault())
                    {
                        IsEnableSchedule1.IsChecked = true;
                        IsEnableSchedule2.IsChecked = true;
                    }
                }
                else if (objCurrentSchedualCheckBox.Name.Equals(IsEnableSchedule2.Name))
                {
                    if (IsEnableSchedule2.IsChecked.GetValueOrDefault())
                    {
                        IsEnableSchedule1.IsChecked = true;
                    }
                    else
                    {
                        IsEnableSchedule3.IsChecked = false;
                    }
                }
                else if (objCurrentSchedualCheckBox.Name.Equals(IsEnableSchedule1.Name))
                {
                    if (IsEnableSchedule1.IsChecked == false)
                    {
                        IsEnableSchedule1.IsChecked = true;
                    }
                }

            }
            catch (Exception ex)
            {
                //异常处理
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Reads the light mode first and returns its error code at once if the read fails, leaving
        /// the stored state and the view untouched. On success the mode is stored, the schedules
        /// are fetched into both structures and the schedule-type flag, and the controls are
        /// refreshed. The method returns the mode read's code. The schedule read reports into
        /// nStandard, which is not checked, but it shares sNotification.
        /// </summary>
        private int HandleGetWhiteLightInfos(ref int nResult, ref string sNotification)
        {

            int nWhiteLightMode = default;

            try
            {
                DevSetVideoBusiness.HandleGetWhiteLightMode(ref nResult, ref sNotification, ref _objDevParams,
                    out nWhiteLightMode);
                if (nResult != 0)
                {
                    return nResult;
                }

                _objDevLightState.nWhiteLightMode = nWhiteLightMode;

                int nStandard = 0;
                DevSetVideoBusiness.HandleGetLightSchedules(false, ref nStandard, ref sNotification, ref _objDevParams,
                    ref _objLightSchedule1Cfgs, ref _objLightSchedule2Cfgs, out _bTrueIsSchedule1FalseIsSchedule2);


                // Control updates go through Dispatcher.Invoke because WPF controls may only be
                // changed on the thread that owns them.
                Dispatcher.Invoke(() =>
                {
                    SwitchShowLightUIByAbility();

                    // Each combo index is set straight from the stored hour or minute, relying on
                    // index N showing value N. A period's check box is checked when any of its
                    // four values is nonzero, so 00:00-00:00 shows as disabled. For example, start
                    // 00:00 and end 06:00 has endHour 6 and is shown as enabled.
                    int nStartH, nEndH, nStartM, nEndM;

                    nStartH = Schedual1Hour.SelectedIndex = _objLightSchedule2Cfgs.startHour0;
                    nEndH = Schedual1ToHour.SelectedIndex = _objLightSchedule2Cfgs.endHour0;
                    nStartM = Schedual1Minute.SelectedIndex = _objLightSchedule2Cfgs.startMin0;
                    nEndM = Schedual1ToMinute.SelectedIndex = _objLightSchedule2Cfgs.endMin0;

                    IsEnableSchedule1.IsChecked = (0 != nStartH) || (0 != nEndH) || (0 != nStartM) || (0 != nEndM);

                    nStartH = Schedual2Hour.SelectedIndex = _objLightSchedule2Cfgs.startHour1;
                    nEndH = Schedual2ToHour.SelectedIndex = _objLightSchedule2Cfgs.endHour1;
                    nStartM = Schedual2Minute.SelectedIndex = _objLightSchedule2Cfgs.startMin1;
                    nEndM = Schedual2ToMinute.SelectedIndex = _objLightSchedule2Cfgs.endMin1;

                    IsEnableSchedule2.IsChecked = (0 != nStartH) || (0 != nEndH) || (0 != nStartM) || (0 != nEndM);

                    nStartH = Schedual3Hour.SelectedIndex = _objLightSchedule2Cfgs.startHour2;
                    nEndH = Schedual3ToHour.SelectedIndex = _objLightSchedule2Cfgs.endHour2;
                    nStartM = Schedual3Minute.SelectedIndex = _objLightSchedule2Cfgs.startMin2;
                    nEndM = Schedual3ToMinute.SelectedIndex = _objLightSchedule2Cfgs.endMin2;

                    IsEnableSchedule3.IsChecked = (0 != nStartH) || (0 != nEndH) || (0 != nStartM) || (0 != nEndM);

                });
            }
            catch (Exception ex)
            {
                //异常处理
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return nResult;
        }

        /// <summary>
        /// Writes the period schedules only while the stored mode is 2. It passes back
        /// _bTrueIsSchedule1FalseIsSchedule2 and _objLightSchedule1Cfgs as last read, with
        /// _objLightSchedule2Cfgs as last filled from the view or the device. Both calls report
        /// through the same nResult and sNotification, and the final nResult is returned.
        /// </summary>
        private int HandleSetWhiteLightInfos(ref int nResult, ref string sNotification)
        {

            try
            {

                if (_objDevLightState.nWhiteLightMode == 2)
                {

                    DevSetVideoBusiness.HandleSetLightSchedules(false, ref nResult, ref sNotification, ref _objDevParams,
                    _bTrueIsSchedule1FalseIsSchedule2, ref _objLightSchedule1Cfgs, ref _objLightSchedule2Cfgs);
                }

                // The mode write follows the optional schedule write and runs for every mode.
                DevSetVideoBusiness.HandleSetWhiteLightMode(ref nResult, ref sNotification, ref _objDevParams, _objDevLightState.nWhiteLightMode);
            }
            catch (Exception ex)
            {
                //异常处理
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return nResult;
        }

        /// <summary>
        /// The mode handlers only change the stored mode; nothing reaches the device until
        /// HandleSetting runs with saving enabled. Auto is mode 0, which SwitchShowLightUIByAbility
        /// maps back to AutoLight.
        /// </summary>
        private void HandleClickAutoLight(object sender, RoutedEventArgs e)
        {
            try
            {
                _objDevLightState.nWhiteLightMode = 0;
            }
            catch (Exception ex)
            {
                //异常处理
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void HandleClickManualLight(object sender, RoutedEventArgs e)
        {
            try
            {
                // Manual is mode 1, so no period times are sent on save.
                _objDevLightState.nWhiteLightMode = 1;
            }
            catch (Exception ex)
            {
                //异常处理
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void HandleClickSchedualLight(object sender, RoutedEventArgs e)
        {
            try
            {
                // Schedule is mode 2, the only mode for which HandleSetWhiteLightInfos also writes
                // the period times.
                _objDevLightState.nWhiteLightMode = 2;
            }
            catch (Exception ex)
            {
                //异常处理
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Set on the first InitView call so that the hour and minute lists are built only once.
        /// </summary>
        private bool _bIsInitedView;
        /// <summary>
        /// Device parameters from InitView. They are passed by ref to every DevSetVideoBusiness
        /// call and are used to detect the F41 model.
        /// </summary>
        CyvaRia.Defines.SetupViewDevParams _objDevParams;
        /// <summary>
        /// Its _bIsSaveConfigs flag decides whether HandleSetting writes or only reads.
        /// </summary>
        CyvaRia.Defines.SetupViewCommonParams _objDevSetupParams;
        /// <summary>
        /// 时间相关参数
        /// </summary>
        private CynoNia.Defines.DeviceDefines.TimeRelatedParams _objTimeRelatedParams;
        /// <summary>
        /// 设备灯光状态
        /// </summary>
        private CynoNia.Defines.DeviceDefines.DevLightState _objDevLightState;

        /// <summary>
        /// Filled by the schedule read and sent back on save; this view never sets it itself.
        /// </summary>
        private bool _bTrueIsSchedule1FalseIsSchedule2;
        /// <summary>
        /// Read from the device and written back with the schedules, without being edited by this
        /// view.
        /// </summary>
        CynoNia.Defines.DeviceDefines.LightSchedule1Cfgs _objLightSchedule1Cfgs;
        /// <summary>
        /// Holds isEnable and the start and end hours and minutes of the three periods, with
        /// suffixes 0 to 2. It is filled both by the device read and by GetWhiteLightUIInfos, and
        /// it supplies what the combo boxes show and what a save sends.
        /// </summary>
        CynoNia.Defines.DeviceDefines.LightSchedule2Cfgs _objLightSchedule2Cfgs;
    }
}
