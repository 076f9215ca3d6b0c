/*
 * Drives a WPF panel that configures a PTZ camera's cruise: whether cruising repeats by time or by
 * loop count, and which named cruise routes exist with their ordered preset points and per-point
 * dwell times. UI event handlers update private state and ask PTZSettingsView.DoTaskManagePatcher
 * for device work by menu value, while HandleSetting runs the matching device request for a given
 * menu value. The request methods call DevSetPTZBusiness and DeviceCmdManager, then push results
 * into observable collections bound to the lists through the Dispatcher. InitView must run first,
 * because it stores the device parameters every request checks. GetUICfgs validates typed values
 * before a save.
 */
using CyvaRia;
using CyvaRia.Defines;
using CyvaRia.Model.Device;
using CyvaRia.SDKHelper;
using CyvaRia.SDKHelper.DeviceSetupBusiness;
using CynoNia.Defines;
using CynoNia.Model.Others;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using EvraVia.ViewsModule;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace EvraVia.Views.DeviceSetup.IPCSetupViews.PTZChildViews
{
    /// <summary>
    /// CruiseSet.xaml 的交互逻辑
    /// </summary>
    public partial class CruiseSet : System.Windows.Controls.UserControl
	{
        #region define

        /// <summary>
        /// Set by the first InitView call so later calls return at once and do not add the
        /// loop-time entries or rebind the lists a second time.
        /// </summary>
        private bool _bIsInitedView = false;
        /// <summary>
        /// Device parameters passed to every device request; each Handle* request method returns
        /// its error code early while this is null or its unique key is empty.
        /// </summary>
        private SetupViewDevParams _objDevParams = null;
        /// <summary>
        /// Shared setup flags: _bIsSaveConfigs picks save or load in HandleSetting, and
        /// _bIsUserControlLoaded gates the selection-changed handlers.
        /// </summary>
        private SetupViewCommonParams _objDevSetupParams = null;
        /// <summary>
        /// True from pressing "add cruise" until a save is dispatched or the add is cancelled;
        /// while true, CheckPTZCruiseConfisUI refuses to pass so an unsaved route blocks the page
        /// save.
        /// </summary>
        private bool _bIsNeedSaveNewCruise = false;
        /// <summary>
        /// True when the "customized" loop-time entry is selected; decides whether a save writes
        /// the custom minutes or the list index.
        /// </summary>
        bool _bIsPTZCustomTime = false;
        /// <summary>
        /// Repeat mode: 0 repeats by loop time, 1 by loop count; read from the device and changed
        /// by the two radio handlers.
        /// </summary>
        int _nCruiseCtrlMode = 0;
        /// <summary>
        /// Selected loop-time position; 5 stands for the custom entry, whose key in _dicPTZLoopTime
        /// is 5 though it sits at position 4 in the list.
        /// </summary>
        int _nCruiseLoopTimeIndex;
        /// <summary>
        /// Custom loop time checked by CheckPTZCruiseConfisUI against 1 to 1440.
        /// </summary>
        int _nCruiseLoopCustomTime;
        /// <summary>
        /// Loop count checked by CheckPTZCruiseConfisUI against 1 to 100.
        /// </summary>
        int _nCruiseLoopCount;
        /// <summary>
        /// Device-side name of the cruise route that the get, set and delete route requests act on;
        /// empty while a new route is being added.
        /// </summary>
        string _sSelectedCruiseName;
        /// <summary>
        /// 是否显示巡航循环视图
        /// </summary>
        private bool _bIsShowCruiseLoopView = false;
        /// <summary>
        /// 巡航循环时间列表
        /// </summary>
        private Dictionary<int, string> _dicPTZLoopTime = null;
        /// <summary>
        /// 巡航点列表
        /// </summary>
        private ObservableCollection<CynoNia.Defines.DeviceDefines.PTZPointInfo> _dicCruiseList = null;
        /// <summary>
        /// 自定义预置点列表
        /// </summary>
        private ObservableCollection<CynoNia.Defines.DeviceDefines.PTZPointInfo> _dicCustomedPresetPoints = null;

        #endregion

        #region func
        /// <summary>
        /// Creates the bound collections before InitializeComponent, so handlers raised while the
        /// XAML loads see non-null collections; XAML load errors are passed to ExceptionHelper
        /// instead of escaping the constructor.
        /// </summary>
        public CruiseSet()
        {
            _bIsShowCruiseLoopView = true;
            _dicPTZLoopTime = new Dictionary<int, string>();
            _dicCruiseList = new ObservableCollection<CynoNia.Defines.DeviceDefines.PTZPointInfo>();
            _dicCustomedPresetPoints = new ObservableCollection<CynoNia.Defines.DeviceDefines.PTZPointInfo>();
            try
            {
                this.InitializeComponent();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
       
        /// <summary>
        /// Runs once per instance: stores the device and shared setup parameters and binds the UI,
        /// with the caller's preset list used directly as the source of points that can be added to
        /// a route.
        /// </summary>
        public void InitView(in SetupViewDevParams objDevParams, ref SetupViewCommonParams objSetupViewCommonParams, ref ObservableCollection<CynoNia.Defines.DeviceDefines.PTZPointInfo> dicPresetPoints)
        {
            try
            {
                if (_bIsInitedView)
                    return;

                _bIsInitedView = true;
                _objDevParams = objDevParams;
                _objDevSetupParams = objSetupViewCommonParams;
                InitViewUI(ref dicPresetPoints);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Dispatches one setup task by menu value, writing status into nResult and sNotification;
        /// menu values not listed leave both unchanged.
        /// </summary>
        public void HandleSetting(CynoNia.Defines.DeviceSetupMenu nSetupMenuName, ref int nResult, ref string sNotification)
        {
            try
            {
                switch (nSetupMenuName)
                {
                    case CynoNia.Defines.DeviceSetupMenu.CruiseSet:
                        // With _bIsSaveConfigs false this is a load; otherwise the repeat settings
                        // are written and then read back.
                        if (!_objDevSetupParams._bIsSaveConfigs)
                            HandleGetCruiseInfos(ref nResult, ref sNotification);
                        else
                        {
                            // The set result stays in nResult; the reread after the one-second
                            // wait writes into throwaway variables so a failing reread cannot hide
                            // the result of the save.
                            HandleSetCruiseInfos(ref nResult, ref sNotification);

                            int nTmpResult = 0;
                            string sTmpNotification = string.Empty;
                            // Blocks the calling thread for one second between writing and
                            // rereading.
                            Thread.Sleep(1000);
                            HandleGetCruiseInfos(ref nTmpResult, ref sTmpNotification);
                        }
                        break;
                    case CynoNia.Defines.DeviceSetupMenu.CruiseGetExtend:
                        HandleGetCruiseMapInfos(ref nResult, ref sNotification);
                        break;
                    case CynoNia.Defines.DeviceSetupMenu.CruiseSetExtend:
                        HandleSetCruiseMapInfos(ref nResult, ref sNotification);
                        break;
                    case CynoNia.Defines.DeviceSetupMenu.CruiseDelExtend:
                        HandleDelCruiseMapInfos(ref nResult, ref sNotification);
                        break;
                    case CynoNia.Defines.DeviceSetupMenu.ResetFocus:
                        HandleResetFocusInfos(ref nResult, ref sNotification);
                        break;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Runs validation on the UI thread because it reads text boxes; returns false when
        /// validation fails or throws.
        /// </summary>
        public bool GetUICfgs()
        {
            bool bIsOK = false;
            try
            {
                this.Dispatcher.Invoke(() =>
                {
                    bIsOK = CheckPTZCruiseConfisUI();
                });
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return bIsOK;
        }

        #endregion


        #region internal func

        /// <summary>
        /// Fills the loop-time choices, seeds the route and point lists with their defaults, binds
        /// the three lists and shows or hides the custom-route and repeat-count areas from device
        /// abilities.
        /// </summary>
        private void InitViewUI(ref ObservableCollection<CynoNia.Defines.DeviceDefines.PTZPointInfo> dicPresetPoints)
        {
            try
            {
                // Keys 0, 1, 2, 3 and 5 give five entries at positions 0 to 4, so position 4 is
                // "customized" with key 5; HandlePTZLoopTimeChg and HandleGetCruiseInfos rely on
                // this layout.
                _dicPTZLoopTime.Add(0, "15 " + LanguageDefines._sMinutes);
                _dicPTZLoopTime.Add(1, "30 " + LanguageDefines._sMinutes);
                _dicPTZLoopTime.Add(2, "1 " + LanguageDefines._sHour);
                _dicPTZLoopTime.Add(3, "2 " + LanguageDefines._sHour);
                _dicPTZLoopTime.Add(5, LanguageDefines._sCustomized);

                DeviceHelper.InitCruiseToDefault(ref _dicCruiseList);
                DeviceHelper.InitPresetToDefault(ref _dicCustomedPresetPoints);

                // Binds on Key and Value so SelectedValue gives the key while the text is shown.
                PTZLoopTimeList.ItemsSource = _dicPTZLoopTime;
                PTZLoopTimeList.SelectedValuePath = "Key";
                PTZLoopTimeList.DisplayMemberPath = "Value";
                PTZLoopTimeList.SelectedIndex = 0;

                // Routes are shown by display name and selected by point index; the device name is
                // kept in PTZPointNameInSDK.
                CruiseList.ItemsSource = _dicCruiseList;
                CruiseList.SelectedValuePath = "PTZPointIndex";
                CruiseList.DisplayMemberPath = "PTZPointName";
                CruiseList.SelectedIndex = 0;

                CruisePresetNameListUI.ItemsSource = dicPresetPoints;
                CruiseTrackListUI.ItemsSource = _dicCustomedPresetPoints;

                // The custom-route editing grid is shown only when the device reports the
                // preset-cruise ability.
                if (_objDevParams._objDeviceInfo._objAbilities._bPresetCruiseFlag)
                    DialogHelper.RefreshUIVisibility(DIYCruiseSetGrid, true);
                else
                    DialogHelper.RefreshUIVisibility(DIYCruiseSetGrid, false);

                // When the model check is true the repeat area is hidden and
                // _bIsShowCruiseLoopView is cleared, which makes HandleSelectPTZLoopTime keep the
                // time radio checked.
                if (PTZSettingsView.IsModelCruiseLoopsInvalidFlag())
                {
                    _bIsShowCruiseLoopView = false;
                    DialogHelper.RefreshUIVisibility(CruiseLoopsGrid, false);
                }
                else
                {
                    _bIsShowCruiseLoopView = true;
                    DialogHelper.RefreshUIVisibility(CruiseLoopsGrid, true);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Validates the field of the current repeat mode only and stores the parsed value; returns
        /// false, with a notice shown by the validator, when the value is bad.
        /// </summary>
        private bool CheckPTZCruiseConfisUI()
        {
            bool bIsOk = false;
            try
            {
                // An added route not yet saved must be saved first, so the notice is shown and
                // validation fails.
                if (_bIsNeedSaveNewCruise)
                {
                    NotificationViewModule.TranslateMsgToNotify(VMSTaskType.SetupTask, LanguageDefines._objSaveCruiseFirst.ToString());
                    return false;
                }

                if (_nCruiseCtrlMode == 0)
                {
                    // A fixed list choice needs no typed value; only the custom entry is read from
                    // the text box.
                    if (_bIsPTZCustomTime)
                    {
                        string sTmpTime = PTZCustomedTime.Text;
                        // An empty box is checked as "0" against the bounds 1 to 1440 with at most
                        // 5 characters.
                        if (StringHelper.IsEmpty(ref sTmpTime))
                            sTmpTime = "0";
                        if (!NumberValidationRule.CheckNumberRegex(sTmpTime, 5, LanguageDefines._objCruiseTime.ToString(), true, 1, 1440))
                            return false;
                        _nCruiseLoopCustomTime = Convert.ToInt32(sTmpTime);
                    }
                }
                else
                {
                    // In count mode an empty box is checked as "1" against the bounds 1 to 100
                    // with at most 3 characters.
                    string sTmpTime = CruiseLoopCount.Text;
                    if (StringHelper.IsEmpty(ref sTmpTime))
                        sTmpTime = "1";
                    if (!NumberValidationRule.CheckNumberRegex(sTmpTime, 3, LanguageDefines._objCruiseLoops.ToString(), true, 1, 100))
                        return false;
                    _nCruiseLoopCount = Convert.ToInt32(sTmpTime);
                }

                bIsOk = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return bIsOk;
        }

        /// <summary>
        /// Reads the repeat mode, then either the loop time (custom or listed) or the loop count,
        /// then the route list, and shows them all on the UI thread. The first failing step is kept
        /// in nTmpRes so later successes cannot hide it.
        /// </summary>
        private int HandleGetCruiseInfos(ref int nResult, ref string sNotification)
        {
            try
            {
                if (_objDevParams == null)
                    return 267386882;
                if (StringHelper.IsEmpty(ref _objDevParams._sDevUniqueKey))
                    return 267386882;

                bool bIsCustomTimeEnable = false;
                int nTmpRes = 0;
                DevSetPTZBusiness.GetCruiseCtrlMode(ref nResult, ref sNotification, ref _objDevParams, out _nCruiseCtrlMode);
                // nTmpRes keeps only the first non-zero result; each later step uses the same
                // pattern.
                if (nResult != 0 && nTmpRes == 0)
                    nTmpRes = nResult;
                if (_nCruiseCtrlMode == 0)
                {
                    // The custom-time query comes first; only when custom time is off is the
                    // listed loop-time index read.
                    DevSetPTZBusiness.GetCruiseLoopCustomTime(ref nResult, ref sNotification, ref _objDevParams, out bIsCustomTimeEnable, out _nCruiseLoopCustomTime);
                    if (nResult != 0 && nTmpRes == 0)
                        nTmpRes = nResult;

                    if (!bIsCustomTimeEnable)
                    {
                        DevSetPTZBusiness.GetCruiseLoopTime(ref nResult, ref sNotification, ref _objDevParams, out _nCruiseLoopTimeIndex);
                        if (nResult == 0)
                        {
                            // A device value of 4 would select the customized entry at position 4
                            // in the list, so it is reset to 0 and written back before it is
                            // shown.
                            if (_nCruiseLoopTimeIndex == 4)
                            {
                                _nCruiseLoopTimeIndex = 0;
                                DevSetPTZBusiness.SetCruiseLoopTime(ref nResult, ref sNotification, ref _objDevParams, _nCruiseLoopTimeIndex);
                            }
                        }
                        if (nResult != 0 && nTmpRes == 0)
                            nTmpRes = nResult;
                    }
                }
                else
                {
                    DevSetPTZBusiness.GetCruiseLoopCount(ref nResult, ref sNotification, ref _objDevParams, out _nCruiseLoopCount);
                    if (nResult != 0 && nTmpRes == 0)
                        nTmpRes = nResult;

                }

                // Every JSON request in this class uses this same command code and differs only in
                // the "cmd" field and its other fields; here the body is {"cmd":33}.
                UInt32 nCmd = 0x000065b5;
                string sJsonResult = "";
                dynamic objDynamicCruiseMapList = null;
                string sJsonConfig = "{\"cmd\":" + 33.ToString() + "}";
                byte[] bUTF8Byte = UTF8Encoding.Default.GetBytes(sJsonConfig);
                nResult = DeviceCmdManager.SetDevCommand(ref _objDevParams, nCmd, bUTF8Byte, ref sJsonResult, 15000, true, false);
                // An empty reply keeps the transport result; an unparsable reply becomes 1, and a
                // "ret" field in the reply replaces nResult.
                if (nResult == 0 && sJsonResult.Length > 0)
                {
                    objDynamicCruiseMapList = JsonConvert.DeserializeObject(sJsonResult);
                    if (objDynamicCruiseMapList == null)
                        nResult = 1;
                    else if (objDynamicCruiseMapList.ret != null)
                        nResult = objDynamicCruiseMapList.ret;
                }
                if (nResult != 0 && nTmpRes == 0)
                    nTmpRes = nResult;

                // UI updates go through the Dispatcher so this method can run off the UI thread.
                this.Dispatcher.Invoke(() =>
                {
                    PTZLoopTime.IsChecked = (_nCruiseCtrlMode == 0);
                    // The two radios are kept opposite; setting them can raise the radio handlers,
                    // which set _nCruiseCtrlMode to the same value.
                    PTZLoopCount.IsChecked = !PTZLoopTime.IsChecked;

                    if (_nCruiseCtrlMode == 0)
                    {
                        if (bIsCustomTimeEnable)
                        {
                            DialogHelper.RefreshUIVisibility(PTZCustomedTimePanel, true);
                            // Selecting position 4 raises HandlePTZLoopTimeChg once the control is
                            // loaded, which sets _bIsPTZCustomTime and the index 5 to match the
                            // device.
                            PTZLoopTimeList.SelectedIndex = 4;
                            PTZCustomedTime.Text = _nCruiseLoopCustomTime.ToString();
                        }
                        else
                        {
                            DialogHelper.RefreshUIVisibility(PTZCustomedTimePanel, false);
                            // A device index from 0 to 3 selects the list entry at that position.
                            PTZLoopTimeList.SelectedIndex = _nCruiseLoopTimeIndex;
                            PTZCustomedTime.Text = "";
                        }
                    }
                    else
                    {
                        CruiseLoopCount.Text = _nCruiseLoopCount.ToString();
                    }

                    if (objDynamicCruiseMapList != null)
                    {
                        JArray objJArray = null;
                        // The return only leaves the Dispatcher lambda; a missing "list" array
                        // leaves the route list as it was.
                        if (StringHelper.ParseDynamicToJArray(objDynamicCruiseMapList.list, out objJArray) == false)
                            return;
                        // Rebuilds _dicCruiseList from the reply and gives the index to select;
                        // changing the selection raises HandleSelectCruiseChg, which loads that
                        // route's points.
                        DeviceHelper.InitPTZPointWhithJArray(false, "", ref objJArray, ref _dicCruiseList, out int nSelectedIndex);
                        CruiseList.SelectedIndex = nSelectedIndex;
                    }
                });

                // When the route-list read succeeded but an earlier step failed, the caller still
                // gets the fixed error code; for example, a failed loop-count read followed by a
                // good list gives 267386882 rather than 0.
                if (nResult == 0 && nTmpRes != 0)
                    nResult = 267386882;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return nResult;
        }

        /// <summary>
        /// Writes the repeat mode and then the one value that belongs to it; if writing the mode
        /// fails the value is not sent.
        /// </summary>
        private int HandleSetCruiseInfos(ref int nResult, ref string sNotification)
        {
            try
            {
                if (_objDevParams == null)
                    return 267386882;
                if (StringHelper.IsEmpty(ref _objDevParams._sDevUniqueKey))
                    return 267386882;

                DevSetPTZBusiness.SetCruiseCtrlMode(ref nResult, ref sNotification, ref _objDevParams, _nCruiseCtrlMode);
                if (nResult != 0)
                    return nResult;

                if (_nCruiseCtrlMode == 0)
                {
                    // Listed time sends the index, custom time sends the minutes; in custom mode
                    // the index 5 is not written.
                    if (!_bIsPTZCustomTime)
                        DevSetPTZBusiness.SetCruiseLoopTime(ref nResult, ref sNotification, ref _objDevParams, _nCruiseLoopTimeIndex);
                    else
                        DevSetPTZBusiness.SetCruiseLoopCustomTime(ref nResult, ref sNotification, ref _objDevParams, _nCruiseLoopCustomTime);
                }
                else
                {
                    DevSetPTZBusiness.SetCruiseLoopCount(ref nResult, ref sNotification, ref _objDevParams, _nCruiseLoopCount);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return nResult;
        }

        /// <summary>
        /// Deletes the route named by _sSelectedCruiseName with body {"cmd":49,"name":...} and,
        /// only when the device accepts it, removes it from the route list.
        /// </summary>
        private int HandleDelCruiseMapInfos(ref int nResult, ref string sNotification)
        {
            try
            {
                if (_objDevParams == null)
                    return 267386882;
                if (StringHelper.IsEmpty(ref _objDevParams._sDevUniqueKey))
                    return 267386882;

                UInt32 nCmd = 0x000065b5;
                string sJsonResult = "";
                string sJsonConfig = "{\"cmd\":" + 49.ToString() + ",";
                sJsonConfig += "\"name\":\"" + _sSelectedCruiseName.ToString() + "\"}";
                byte[] bUTF8Byte = UTF8Encoding.Default.GetBytes(sJsonConfig);
                nResult = DeviceCmdManager.SetDevCommand(ref _objDevParams, nCmd, bUTF8Byte, ref sJsonResult, 15000, true, false);
                // An empty reply returns the transport result and leaves the list untouched.
                if (nResult != 0 || StringHelper.IsEmpty(ref sJsonResult))
                    return nResult;

                dynamic objDynamicCruiseMapList = JsonConvert.DeserializeObject(sJsonResult);
                if (objDynamicCruiseMapList == null)
                    return 1;
                else if (objDynamicCruiseMapList.ret != null)
                    nResult = objDynamicCruiseMapList.ret;

                if (nResult != 0)
                    return nResult;

                this.Dispatcher.Invoke(() =>
                {
                    // The loop breaks right after Remove because changing an ObservableCollection
                    // while enumerating it throws; only the first entry with that device name is
                    // removed.
                    foreach (var objPresetPoint in _dicCruiseList)
                    {
                        if (objPresetPoint.PTZPointNameInSDK.Equals(_sSelectedCruiseName))
                        {
                            _dicCruiseList.Remove(objPresetPoint);
                            break;
                        }
                    }
                    // Selecting the first route again raises HandleSelectCruiseChg, which loads
                    // the points of that route.
                    CruiseList.SelectedIndex = 0;
                });
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return nResult;
        }

        /// <summary>
        /// Loads the selected route's points with cmd 31 and, if there are any, its dwell times
        /// with cmd 46, then rebuilds the route's point list on the UI thread.
        /// </summary>
        private int HandleGetCruiseMapInfos(ref int nResult, ref string sNotification)
        {
            try
            {
                if (_objDevParams == null)
                    return 267386882;
                if (StringHelper.IsEmpty(ref _objDevParams._sDevUniqueKey))
                    return 267386882;

                UInt32 nCmd = 0x000065b5;
                string sJsonResult = "";
                string sJsonConfig = "{\"cmd\":" + 31.ToString() + ",";
                sJsonConfig += "\"name\":\"" + _sSelectedCruiseName + "\"}";
                byte[] bUTF8Byte = UTF8Encoding.Default.GetBytes(sJsonConfig);
                nResult = DeviceCmdManager.SetDevCommand(ref _objDevParams, nCmd, bUTF8Byte, ref sJsonResult, 15000, true, false);
                if (nResult == 0 && sJsonResult.Length > 0)
                {
                    dynamic objDynamicCruiseMapList = JsonConvert.DeserializeObject(sJsonResult);
                    if (objDynamicCruiseMapList == null)
                        return 1;
                    else if (objDynamicCruiseMapList.ret != null)
                        nResult = objDynamicCruiseMapList.ret;

                    if (nResult != 0)
                        return nResult;

                    // A reply with no "point" field returns here and leaves the current point list
                    // in place.
                    if (objDynamicCruiseMapList.point == null)
                        return nResult;

                    List<int> listPresetTime = new List<int>();
                    sJsonConfig = "{\"cmd\":" + 46.ToString() + ",";
                    sJsonConfig += "\"name\":\"" + _sSelectedCruiseName + "\"}";
                    bUTF8Byte = UTF8Encoding.Default.GetBytes(sJsonConfig);
                    // This reuses sJsonResult, so the point reply is already parsed before it is
                    // overwritten; a failed time request leaves listPresetTime empty and every
                    // point gets the default time.
                    nResult = DeviceCmdManager.SetDevCommand(ref _objDevParams, nCmd, bUTF8Byte, ref sJsonResult, 15000, true, false);
                    if (nResult == 0)
                    {
                        dynamic objDynamicCruisePresetTimeList = JsonConvert.DeserializeObject(sJsonResult);
                        if (objDynamicCruisePresetTimeList == null)
                            return 1;
                        else if (objDynamicCruisePresetTimeList.ret != null)
                            nResult = objDynamicCruisePresetTimeList.ret;

                        JArray objJArray = null;
                        // Each "time" element is converted to an int in order, so the i-th time
                        // belongs to the i-th point.
                        if (StringHelper.ParseDynamicToJArray(objDynamicCruisePresetTimeList.time, out objJArray) == true)
                        {
                            for (int i = 0; i < objJArray.Count; i++)
                            {
                                listPresetTime.Add(Convert.ToInt32(objJArray[i].ToString()));
                            }
                        }
                    }

                    JArray objJArray1 = null;
                    if (StringHelper.ParseDynamicToJArray(objDynamicCruiseMapList.point, out objJArray1) == false)
                        return nResult;

                    this.Dispatcher.Invoke(() =>
                    {
                        _dicCustomedPresetPoints.Clear();
                        // nPresetTime carries over between points: with times [10,20] and three
                        // points the times become 10, 20 and 20, and with no times each point gets
                        // 15.
                        int nPresetTime = 15;
                        string sName = string.Empty;
                        for (int i = 0; i < objJArray1.Count; i++)
                        {
                            sName = objJArray1[i].ToString();
                            // The shown name is derived from the device name, while
                            // PTZPointNameInSDK keeps the raw value for later requests and
                            // comparisons.
                            sName = StringHelper.GetPTZPresetPointName(sName);
                            if (listPresetTime.Count > i)
                            {
                                // Routes named "Vertical" or "Horizontal" always show 15 no matter
                                // what the device returned.
                                nPresetTime = _sSelectedCruiseName.Equals("Vertical") || _sSelectedCruiseName.Equals("Horizontal") ? 15 : listPresetTime[i];
                            }
                            CynoNia.Defines.DeviceDefines.PTZPointInfo objPTZPointInfo = new CynoNia.Defines.DeviceDefines.PTZPointInfo
                            {
                                PTZPointIndex = i,
                                PTZPointName = sName,
                                PTZPointNameInSDK = objJArray1[i].ToString(),
                                PTZPointTime = nPresetTime
                            };
                            _dicCustomedPresetPoints.Add(objPTZPointInfo);
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return nResult;
        }

        /// <summary>
        /// Sends the fixed plain-text CGI body "cmd=focusLock" instead of JSON; a non-empty reply
        /// is parsed, and its "ret" field, if present, replaces nResult.
        /// </summary>
        private int HandleResetFocusInfos(ref int nResult, ref string sNotification)
        {
            try
            {
                if (_objDevParams == null)
                    return 267386882;
                if (StringHelper.IsEmpty(ref _objDevParams._sDevUniqueKey))
                    return 267386882;

                string sJsonResult = "";
                string sJsonConfig = "cmd=focusLock";
                byte[] bUTF8Byte = UTF8Encoding.Default.GetBytes(sJsonConfig);

                nResult = DeviceCmdManager.DoCGI(_objDevParams._sDevUniqueKey, bUTF8Byte, ref sJsonResult, 15000);
                if (nResult == 0 && sJsonResult.Length > 0)
                {
                    DeviceCmdManager.ParseCGIRespToResult(ref sJsonResult, ref nResult, out dynamic objDynamicCruise);
                    if (objDynamicCruise.ret != null)
                        nResult = objDynamicCruise.ret;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return nResult;
        }

        /// <summary>
        /// Saves the edited route under _sSelectedCruiseName and, after both writes succeed, adds
        /// it to the route list if it is new.
        /// </summary>
        private int HandleSetCruiseMapInfos(ref int nResult, ref string sNotification)
        {
            try
            {
                if (_objDevParams == null)
                    return 267386882;
                if (StringHelper.IsEmpty(ref _objDevParams._sDevUniqueKey))
                    return 267386882;

                string sSelectedName = _sSelectedCruiseName;
                // A route needs a name; an empty one returns the error code without sending
                // anything.
                if (StringHelper.IsEmpty(ref sSelectedName))
                    return 267386882;

                //保存预制点到摄像头
                UInt32 nCmd = 0x000065b5;
                string sJsonResult = "";
                // A save takes two commands in order: first the point list, then a time list of
                // the same length and order. If the first command fails or returns a non-zero
                // "ret", the second is skipped.
                string sJsonConfig = "{\"cmd\":" + 29.ToString() + ",";
                sJsonConfig += "\"name\":\"" + sSelectedName + "\",";

                sJsonConfig += "\"point\":[";
                int nTmpCount = 0;
                foreach (var objPreset in _dicCustomedPresetPoints)
                {
                    // Writes a comma before every item except the first: points "P1" and "P2" give
                    // "point":["P1","P2"]. The names are inserted as they are, without JSON
                    // escaping.
                    if (++nTmpCount > 1)
                        sJsonConfig += ",";
                    sJsonConfig += "\"" + objPreset.PTZPointNameInSDK + "\"";
                }
                sJsonConfig += "]}";
                byte[] bUTF8Byte = UTF8Encoding.Default.GetBytes(sJsonConfig);
                nResult = DeviceCmdManager.SetDevCommand(ref _objDevParams, nCmd, bUTF8Byte, ref sJsonResult, 15000, true, false);
                if (nResult == 0 && sJsonResult.Length > 0)
                {
                    dynamic objDynamicCruiseMapList = JsonConvert.DeserializeObject(sJsonResult);
                    if (objDynamicCruiseMapList == null)
                        return 1;
                    else if (objDynamicCruiseMapList.ret != null)
                        nResult = objDynamicCruiseMapList.ret;
                }

                if (nResult != 0)
                    return nResult;

                //保存预制点运行时间到摄像头

                sJsonResult = "";
                sJsonConfig = "{\"cmd\":" + 45.ToString() + ",";
                sJsonConfig += "\"name\":\"" + sSelectedName + "\",";

                sJsonConfig += "\"time\":[";
                nTmpCount = 0;
                foreach (var objPreset in _dicCustomedPresetPoints)
                {
                    if (++nTmpCount > 1)
                        sJsonConfig += ",";
                    // Times over 60 are clamped, and the clamped value is stored back on the item
                    // as well, so 90 is both sent and kept as 60.
                    if (objPreset.PTZPointTime > 60)
                        objPreset.PTZPointTime = 60;
                    sJsonConfig += objPreset.PTZPointTime.ToString();
                }
                sJsonConfig += "]}";
                bUTF8Byte = UTF8Encoding.Default.GetBytes(sJsonConfig);
                nResult = DeviceCmdManager.SetDevCommand(ref _objDevParams, nCmd, bUTF8Byte, ref sJsonResult, 15000, true, false);
                if (nResult == 0 && sJsonResult.Length > 0)
                {
                    dynamic objDynamicCruiseMapList = JsonConvert.DeserializeObject(sJsonResult);
                    if (objDynamicCruiseMapList == null)
                        return 1;
                    else if (objDynamicCruiseMapList.ret != null)
                        nResult = objDynamicCruiseMapList.ret;
                }

                if (nResult != 0)
                    return nResult;

                this.Dispatcher.Invoke(() =>
                {
                    //添加到巡航点下拉列表
                    bool bIsFound = false;
                    // Compares device names so a route that already exists is not added a second
                    // time.
                    foreach (var objTmpPresetPoint in _dicCruiseList)
                    {
                        if (objTmpPresetPoint.PTZPointNameInSDK.Equals(sSelectedName))
                        {
                            bIsFound = true;
                            break;
                        }
                    }

                    if (!bIsFound)
                    {
                        CynoNia.Defines.DeviceDefines.PTZPointInfo objPTZCruiseInfo = new CynoNia.Defines.DeviceDefines.PTZPointInfo
                        {
                            PTZPointIndex = _dicCruiseList.Count,
                            PTZPointName = sSelectedName,
                            PTZPointNameInSDK = sSelectedName
                        };
                        _dicCruiseList.Add(objPTZCruiseInfo);
                    }

                    // Shows the route list again and clears the name box, ending the add started
                    // by HandleAddOneCruise.
                    DialogHelper.RefreshUIVisibility(CruiseList, true);
                    AddOneCruiseText.Text = "";
                });
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return nResult;
        }

        #endregion


        #region action case

        /// <summary>
        /// Chooses repeat by time. The null check skips the event when it is raised while the XAML
        /// is still loading and named controls are not assigned yet.
        /// </summary>
        private void HandleSelectPTZLoopTime(object sender, RoutedEventArgs e)
        {
            try
            {
                if (PTZCruiseLoopTimePanel == null)
                    return;

                _nCruiseCtrlMode = 0;
                // With the repeat area hidden, time mode is the only mode, so the time radio is
                // kept checked.
                if (!_bIsShowCruiseLoopView)
                    PTZLoopTime.IsChecked = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Chooses repeat by loop count; the same load-time guard applies.
        /// </summary>
        private void HandleSelectPTZLoopCount(object sender, RoutedEventArgs e)
        {
            try
            {
                if (PTZCruiseLoopTimePanel == null)
                    return;

                _nCruiseCtrlMode = 1;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Maps the list position to the stored index: position 4 (the customized entry) stores 5,
        /// shows the custom box and sets the custom flag; positions 0 to 3 store their own
        /// position.
        /// </summary>
        private void HandlePTZLoopTimeChg(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                // Selections made before the control is loaded, such as the default in InitViewUI,
                // are ignored.
                if (_objDevSetupParams == null || !_objDevSetupParams._bIsUserControlLoaded)
                    return;
                if (PTZLoopTimeList == null)
                    return;

                if (PTZLoopTimeList.SelectedIndex == 4)
                {
                    _nCruiseLoopTimeIndex = 5;
                    _bIsPTZCustomTime = true;
                    DialogHelper.RefreshUIVisibility(PTZCustomedTimePanel, true);
                }
                else
                {
                    _bIsPTZCustomTime = false;
                    DialogHelper.RefreshUIVisibility(PTZCustomedTimePanel, false);
                    _nCruiseLoopTimeIndex = PTZLoopTimeList.SelectedIndex;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Starts a new route: hides the route list, marks an unsaved route, empties the point list
        /// and clears the selected name.
        /// </summary>
        private void HandleAddOneCruise(object sender, RoutedEventArgs e)
        {
            try
            {
                if (AddOneCruiseBtn == null || AddOneCruiseBtn == null || _dicCustomedPresetPoints == null)
                    return;

                // At most 8 routes; at 8 or more the button does nothing.
                if (_dicCruiseList !=null && _dicCruiseList.Count >= 8 )
                    return;

                DialogHelper.RefreshUIVisibility(CruiseList, false);
                _bIsNeedSaveNewCruise = true;
                _dicCustomedPresetPoints.Clear();
                _sSelectedCruiseName = "";
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Acts as cancel or delete: while the name box is visible it cancels the new route;
        /// otherwise it asks for the selected route to be deleted.
        /// </summary>
        private void HandleDelOneCruise(object sender, RoutedEventArgs e)
        {
            try
            {
                if (AddOneCruiseText == null)
                    return;

                AddOneCruiseText.Text = "";
                if (AddOneCruiseText.Visibility == System.Windows.Visibility.Visible)
                {
                    DialogHelper.RefreshUIVisibility(CruiseList, true);
                    _bIsNeedSaveNewCruise = false;
                }
                else
                {
                    if (CruiseList.SelectedIndex < 0 || (_dicCruiseList.Count < CruiseList.SelectedIndex))
                        return;

                    _sSelectedCruiseName = _dicCruiseList[CruiseList.SelectedIndex].PTZPointNameInSDK;
                    // Routes named "Vertical" or "Horizontal" are refused with a notice instead of
                    // being deleted.
                    if (_sSelectedCruiseName.Equals("Vertical") || _sSelectedCruiseName.Equals("Horizontal"))
                    {
                        NotificationViewModule.TranslateMsgToNotify(VMSTaskType.SetupTask, LanguageDefines._objCruiseDelNotice.ToString());
                    }
                    else
                    {
                        // The delete runs as a setup task through HandleDelCruiseMapInfos, which
                        // reads _sSelectedCruiseName set just above.
                        PTZSettingsView.DoTaskManagePatcher(CynoNia.Defines.DeviceSetupMenu.CruiseDelExtend, true);
                    }

                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Adds the chosen preset to the end of the route with a default time of 15, refusing a
        /// ninth point and skipping a preset whose device name is already in the route.
        /// </summary>
        private void HandleSelectPresetPoint(object sender, RoutedEventArgs e)
        {
            try
            {
                if (CruisePresetNameListUI == null)
                    return;

                CynoNia.Defines.DeviceDefines.PTZPointInfo objPresetPoint = CruisePresetNameListUI.SelectedItem as CynoNia.Defines.DeviceDefines.PTZPointInfo;
                if (objPresetPoint == null)
                    return;

                bool bIsFound = false;
                if (_dicCustomedPresetPoints.Count >= 8)
                {
                    NotificationViewModule.TranslateMsgToNotify(VMSTaskType.SetupTask, LanguageDefines._objCruiseTrackMapCountNotice1.ToString());
                    return;
                }

                if (_dicCustomedPresetPoints.Count > 0)
                {
                    foreach (var objTmpPresetPoint in _dicCustomedPresetPoints)
                    {
                        if (objTmpPresetPoint.PTZPointNameInSDK.Equals(objPresetPoint.PTZPointNameInSDK))
                        {
                            bIsFound = true;
                            break;
                        }
                    }
                }

                if (!bIsFound)
                {
                    objPresetPoint.PTZPointTime = 15;
                    // The same object from the preset list is added, so the time set just above is
                    // also seen through the preset list.
                    _dicCustomedPresetPoints.Add(objPresetPoint);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Removes the point at the selected position in the route list; positions at or past the
        /// end are ignored.
        /// </summary>
        private void HandleDelPresetPoint(object sender, RoutedEventArgs e)
        {
            try
            {
                if (CruiseTrackListUI == null)
                    return;

                CynoNia.Defines.DeviceDefines.PTZPointInfo objPresetPoint = CruiseTrackListUI.SelectedItem as CynoNia.Defines.DeviceDefines.PTZPointInfo;
                if (objPresetPoint == null)
                    return;

                int nIndex = CruiseTrackListUI.SelectedIndex;
                if (_dicCustomedPresetPoints != null && _dicCustomedPresetPoints.Count > 0)
                {
                    if (nIndex < _dicCustomedPresetPoints.Count)
                        _dicCustomedPresetPoints.RemoveAt(nIndex);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// When the user picks another route, stores its device name and queues a load of that
        /// route's points through HandleGetCruiseMapInfos.
        /// </summary>
        private void HandleSelectCruiseChg(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                if (_objDevSetupParams == null || !_objDevSetupParams._bIsUserControlLoaded)
                    return;
                if (CruiseTrackListUI == null)
                    return;
                if (CruiseList.SelectedIndex < 0 || CruiseList.SelectedIndex > _dicCruiseList.Count)
                    return;
                // Positions equal to or past the end of the route list are rejected.
                if (_dicCruiseList.Count <= CruiseList.SelectedIndex)
                    return;

                //改变巡航线路
                _sSelectedCruiseName = _dicCruiseList[CruiseList.SelectedIndex].PTZPointNameInSDK;
                PTZSettingsView.DoTaskManagePatcher(CynoNia.Defines.DeviceSetupMenu.CruiseGetExtend, false);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
           
        /// <summary>
        /// Checks the route and queues a save. In add mode the typed name must be new and pass name
        /// validation with at most 20 characters; otherwise the selected route's device name is
        /// used.
        /// </summary>
        private void HandleSaveOneCruise(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_dicCustomedPresetPoints == null || AddOneCruiseText == null)
                    return;

                if (AddOneCruiseText.Visibility == System.Windows.Visibility.Visible)
                {
                    _sSelectedCruiseName = AddOneCruiseText.Text;


                    foreach (var objPresetPoint in _dicCruiseList)
                    {
                        if (objPresetPoint.PTZPointNameInSDK.Equals(_sSelectedCruiseName))
                        {
                            string sMsg = CruiseTracksStaticText.Text + CynoNia.Defines.LanguageDefines._sSplitColon + LanguageDefines._objAlreadyExists.ToString();
                            NotificationViewModule.TranslateMsgToNotify(VMSTaskType.SetupTask, sMsg);
                            return;
                        }
                    }

                    if (!UsernameValidationRule.CheckDeviceNameRegex(_sSelectedCruiseName, 20, true))
                        return;
                }
                else
                {
                    if (CruiseList.SelectedIndex < 0 || (_dicCruiseList.Count < CruiseList.SelectedIndex))
                        return;
                    _sSelectedCruiseName = _dicCruiseList[CruiseList.SelectedIndex].PTZPointNameInSDK;
                }

                // A route needs at least two points; with 0 or 1 point a notice is shown and
                // nothing is saved.
                if (_dicCustomedPresetPoints.Count <= 1)
                {
                    string sMsg = CruiseTrackText.Text + CynoNia.Defines.LanguageDefines._sSplitColon + LanguageDefines._objAddPresetPoint.ToString();
                    NotificationViewModule.TranslateMsgToNotify(VMSTaskType.SetupTask, sMsg);
                    return;
                }

                // Routes named "Vertical" or "Horizontal" are not saved, and no notice is shown.
                if (_sSelectedCruiseName.Equals("Vertical") || _sSelectedCruiseName.Equals("Horizontal"))
                {

                    return;
                }

                // The unsaved flag is cleared only here, just before the save task is queued; when
                // a check fails it stays set and blocks CheckPTZCruiseConfisUI.
                _bIsNeedSaveNewCruise = false;
                PTZSettingsView.DoTaskManagePatcher(CynoNia.Defines.DeviceSetupMenu.CruiseSetExtend, true);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        /// <summary>
        /// Disables every point row while the selected route is "Vertical" or "Horizontal", so
        /// their times cannot be edited; with no selected name the rows are left as they are.
        /// </summary>
        private void LoadingRow(object sender, DataGridRowEventArgs e)
        {
            try
            {
                if (_sSelectedCruiseName == null)
                    return;

                e.Row.IsEnabled = !_sSelectedCruiseName.Equals("Vertical") && !_sSelectedCruiseName.Equals("Horizontal");
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Key filter for the loop-count box: non-numeric keys are handled by HandleInputNumber,
        /// and appended digits are limited to 100.
        /// </summary>
        private void HandleInputPTZLoopCount(object sender, KeyEventArgs e)
        {
            try
            {
                if (!DialogHelper.HandleInputNumber(ref sender, ref e, out int nNumber))
                    return;

                if (!(sender is TextBox))
                    return;

                int nMaxValue = 100;
                TextBox ctlTextBox = (sender as TextBox);
                DialogHelper.HandleAppendNumber(ref ctlTextBox, ref e, ref nNumber, ref nMaxValue, 1);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
 
        }
        
        /// <summary>
        /// Key filter for the custom loop-time box, limiting the value to 1440 to match the 1 to
        /// 1440 check in CheckPTZCruiseConfisUI.
        /// </summary>
        private void HandleInputPTZCruiseTime(object sender, KeyEventArgs e)
        {
            try
            {
                if (!DialogHelper.HandleInputNumber(ref sender, ref e, out int nNumber))
                    return;

                if (!(sender is TextBox))
                    return;

                int nMaxValue = 1440;
                TextBox ctlTextBox = (sender as TextBox);
                DialogHelper.HandleAppendNumber(ref ctlTextBox, ref e, ref nNumber, ref nMaxValue, -1);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Key filter for a point's dwell time, limiting it to 60, the same ceiling
        /// HandleSetCruiseMapInfos clamps to before sending.
        /// </summary>
        private void HandleInputPTZTime(object sender, KeyEventArgs e)
        {
            try
            {
                if (!DialogHelper.HandleInputNumber(ref sender, ref e, out int nNumber))
                    return;

                if (!(sender is TextBox))
                    return;

                int nMaxValue = 60;
                TextBox ctlTextBox = (sender as TextBox);
                DialogHelper.HandleAppendNumber(ref ctlTextBox, ref e, ref nNumber, ref nMaxValue, -1);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        #endregion
    }
}
