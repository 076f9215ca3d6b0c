/*
 * Backs a WPF panel for a camera's pan-tilt settings: movement speed, zoom and focus speed, auto
 * focus, a guard position with its idle time, and the position taken at startup. InitView binds
 * the lists once and shows or hides parts by device ability. HandleSetting then either reads
 * values from the device into the controls or, when saving, sends the values held in fields and
 * reads them back. Fields carry values between the UI thread and the device calls: GetUICfgs and
 * the slider and radio-button handlers fill them, the set methods send them as small JSON
 * commands, and the get methods overwrite them from device replies before updating controls
 * through the Dispatcher.
 */
#region Using Directives

using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

using CynoNia.Defines;
using CynoNia.Defines.DeviceDefines;
using CynoNia.Model;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using CyvaRia.Defines;
using CyvaRia.SDKHelper;
using CyvaRia.SDKHelper.DeviceSetupBusiness;
using EvraVia.ViewsModule;

using Newtonsoft.Json;

#endregion


namespace EvraVia.Views.DeviceSetup.IPCSetupViews.PTZChildViews
{
    public partial class PanTileSet : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Returned in place of a device result when the device or setup parameters are missing;
        /// nResult itself is left unchanged in that case.
        /// </summary>
        private const int _nDevParamsInvalid = 267386882;

        /// <summary>
        /// Set by the first InitView call; later calls return at once, so the lists and parameter
        /// objects are bound only once.
        /// </summary>
        private bool _bIsInitedView;
        /// <summary>
        /// Device identity and abilities; every device command takes it by ref, and the guards
        /// below require its _sDevUniqueKey to be non-empty.
        /// </summary>
        private SetupViewDevParams _objDevParams;
        /// <summary>
        /// Shared setup state, read here for the save flag, the loaded flag and the SDK type.
        /// </summary>
        private SetupViewCommonParams _objDevSetupParams;
        /// <summary>
        /// Auto focus choice, filled either from a device reply or from the radio buttons.
        /// </summary>
        private bool _bIsAutoFocus;
        /// <summary>
        /// True only when InitViewUI finds a non-Private SDK type; it gates every read and write of
        /// the startup mode and startup position.
        /// </summary>
        private bool _bHasPTZStartup;
        /// <summary>
        /// Startup mode sent to the device: 0 disabled, 1 home, 2 preset, 3 guard, as set by
        /// HandleStartupSetChg.
        /// </summary>
        private int _nPTZStartupMode;
        /// <summary>
        /// Speed sent to the device, kept as the slider's Maximum minus its value, so the slider
        /// runs opposite to the stored number.
        /// </summary>
        private int _nPTZSpeed;
        /// <summary>
        /// Zoom and focus speed: 0 fast, 1 normal, 2 or any other value slow.
        /// </summary>
        private int _nZoomFocusSpeed;
        /// <summary>
        /// Idle minutes before the guard position applies; set to 0 before each read and kept at 0
        /// when the device gives none.
        /// </summary>
        private int _nGuardStartupTime;
        /// <summary>
        /// 看守位名称
        /// </summary>
        private string _sGuardPositionName = string.Empty;
        /// <summary>
        /// 开机位名称
        /// </summary>
        private string _sPTZStartupName = string.Empty;

        /// <summary>
        /// Clears both names and builds the XAML controls; a failure while building is handed to
        /// ExceptionHelper inside the constructor.
        /// </summary>
        public PanTileSet()
        {
            _sGuardPositionName = string.Empty;
            _sPTZStartupName    = string.Empty;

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
        /// Stores the parameter objects and binds the preset and guard collections to the lists;
        /// both objects must be stored before InitViewUI runs, since it and
        /// InitBySpecialDeviceAbility read them.
        /// </summary>
        public void InitView(in SetupViewDevParams objDevParams, ref SetupViewCommonParams objSetupViewCommonParams, ref ObservableCollection<PTZPointInfo> dicPresetPoints, ref ObservableCollection<PTZPointInfo> dicGuardPoints)
        {
            try
            {
                if (_bIsInitedView)
                {
                    return;
                }

                // The flag is set before the work, so even a call that fails partway is not
                // repeated.
                _bIsInitedView = true;
                _objDevParams = objDevParams;
                _objDevSetupParams = objSetupViewCommonParams;
                InitViewUI(ref dicPresetPoints, ref dicGuardPoints);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Without the save flag this only reads from the device. With it, the values held in
        /// fields are written, then after a one second pause read back so the controls show the
        /// device's values.
        /// </summary>
        public void HandleSetting(ref int nResult, ref string sNotification)
        {
            try
            {
                if (!_objDevSetupParams._bIsSaveConfigs)
                {
                    HandleGetPTZParameterInfos(ref nResult, ref sNotification);
                    return;
                }

                HandleSetPTZParameterInfos(ref nResult, ref sNotification);
                // The read-back uses its own result and notice, so the caller still receives the
                // outcome of the write.
                int nGetResult = 0;
                string sGetNotify = string.Empty;
                Thread.Sleep(1000);
                HandleGetPTZParameterInfos(ref nGetResult, ref sGetNotify);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Copies control states into fields and returns true only if the delegate runs to its end;
        /// Dispatcher.Invoke waits for the delegate, so bIsOK is settled before the return, and any
        /// exception inside it reaches the catch below and leaves false.
        /// </summary>
        public bool GetUICfgs(ObservableCollection<PTZPointInfo> dicPresetPoints)
        {
            bool bIsOK = false;

            try
            {
                Dispatcher.Invoke(
                delegate
                {
                    if (PTZSettingsView.IsSupportPTZAutoFocus())
                    {
                        _bIsAutoFocus = IsAutoFocusSelection.IsChecked.GetValueOrDefault();
                        // Radio buttons map to 0 fast, 1 normal, otherwise 2 slow, matching the
                        // switch in HandleGetPTZParameterInfos.
                        _nZoomFocusSpeed = FastZoomSpeedSelection.IsChecked.GetValueOrDefault() ? 0 :
                                            NormalZoomSpeedSelection.IsChecked.GetValueOrDefault() ? 1 : 2;
                    }

                    if (PTZSettingsView.IsUsePTZGuardRelated())
                    {
                        // The guard name is taken from the selected grid item's SDK name, not its
                        // display name.
                        _sGuardPositionName = ((PTZPointInfo) GuardPositionGridList.SelectedItem).PTZPointNameInSDK;

                        // The list's selected position is used as the dictionary key; the minutes
                        // text is stripped from the entry and the rest parsed, so an entry of 5
                        // followed by the minutes word gives 5. When the key is absent, 1 minute
                        // is used.
                        if (CommonDictionary._dicPTZStartupTime.ContainsKey(GuardStartupTimeList.SelectedIndex))
                        {
                            string sStartupTime = CommonDictionary._dicPTZStartupTime[GuardStartupTimeList.SelectedIndex];
                            sStartupTime = sStartupTime.Replace(LanguageDefines._sMinutes, string.Empty);
                            _nGuardStartupTime = Convert.ToInt32(sStartupTime);
                        }
                        else
                        {
                            _nGuardStartupTime = 1;
                        }
                    }

                    // Only preset mode needs a startup name; other modes clear it, so
                    // HandleSetStartupSetInfos then sends the mode alone.
                    if (SetGotoPresetAtStartupBtn.IsChecked.GetValueOrDefault())
                    {
                        int nPresetIndex = StartupPresetList.SelectedIndex;
                        // A position outside the preset collection notifies the user and leaves
                        // the delegate early, so the method returns false and _sPTZStartupName
                        // keeps its previous value.
                        if (nPresetIndex < 0 || dicPresetPoints == null || dicPresetPoints.Count <= nPresetIndex)
                        {
                            NotificationViewModule.TranslateMsgToNotify(VMSTaskType.PTZTask, LanguageDefines._objOperateIsEmpty.ToString());
                            return;
                        }

                        _sPTZStartupName = dicPresetPoints[nPresetIndex].PTZPointNameInSDK;
                    }
                    else
                    {
                        _sPTZStartupName = string.Empty;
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


        /// <summary>
        /// Reads each setting through its own JSON query, leaving nResult as the calls set it, then
        /// updates the controls on the UI thread. A query without a usable reply leaves that
        /// field's earlier value, except the guard name and time, which are cleared first.
        /// </summary>
        private int HandleGetPTZParameterInfos(ref int nResult, ref string sNotification)
        {
            try
            {
                // The setup object and the device key are checked before any device call; either
                // missing returns _nDevParamsInvalid.
                if (_objDevSetupParams == null)
                {
                    return _nDevParamsInvalid;
                }

                if (StringHelper.IsEmpty(ref _objDevParams._sDevUniqueKey))
                {
                    return _nDevParamsInvalid;
                }

                // Preset and guard point lists are fetched fresh here rather than taken from the
                // collections bound in InitView.
                PTZSettingsView.GetPresetPointInfos(ref nResult, ref sNotification, 
                                            out ObservableCollection<PTZPointInfo> dicPresetPoints,
                                            out ObservableCollection<PTZPointInfo> dicGuardPresetPoints);

                // Stays 0 when the reply has no speed, which puts the slider at its Maximum.
                int nPanTileSpeed = 0;
                dynamic objDevNodeJson = null;
                // Each query passes a GetDevInfosType code and returns the parsed reply through
                // objDevNodeJson, which is reused for every later query.
                DevSetBasicBusiness.GetDevInfosUsingJsonChanCmd(ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_DEVINFO, (int) GetDevInfosType.GetPanTileSpeed, ref nResult, ref sNotification, ref _objDevParams, out objDevNodeJson);
                if (objDevNodeJson != null 
                    && objDevNodeJson.speed != null)
                {
                    nPanTileSpeed = (int) objDevNodeJson.speed;
                }

                // Cleared before the reads so no earlier value survives a missing reply.
                _sGuardPositionName = string.Empty;
                _nGuardStartupTime = 0;
                if (PTZSettingsView.IsSupportPTZAutoFocus())
                {
                    DevSetBasicBusiness.GetDevInfosUsingJsonChanCmd(ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_DEVINFO, (int) GetDevInfosType.GetPTZZoomFocusSpeedInfo, ref nResult, ref sNotification, ref _objDevParams, out objDevNodeJson);
                    if (objDevNodeJson != null
                        && objDevNodeJson.speed != null)
                    {
                        _nZoomFocusSpeed = (int) objDevNodeJson.speed;
                    }

                    DevSetBasicBusiness.GetDevInfosUsingJsonChanCmd(ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_DEVINFO, (int) GetDevInfosType.GetPTZAutoFocus, ref nResult, ref sNotification, ref _objDevParams, out objDevNodeJson);
                    if (objDevNodeJson != null
                        && objDevNodeJson.isEnable != null)
                    {
                        _bIsAutoFocus = (bool) objDevNodeJson.isEnable;
                    }
                }

                if (PTZSettingsView.IsUsePTZGuardRelated())
                {
                    DevSetBasicBusiness.GetDevInfosUsingJsonChanCmd(ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_DEVINFO, (int) GetDevInfosType.GetPTZGuardInfo, ref nResult, ref sNotification, ref _objDevParams, out objDevNodeJson);
                    if (objDevNodeJson != null
                        && objDevNodeJson.name != null)
                    {
                        _sGuardPositionName = objDevNodeJson.name;
                    }

                    DevSetBasicBusiness.GetDevInfosUsingJsonChanCmd(ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_DEVINFO, (int) GetDevInfosType.GetIdleTriggerGuardTimeInMins, ref nResult, ref sNotification, ref _objDevParams, out objDevNodeJson);
                    if (objDevNodeJson != null
                        && objDevNodeJson.minutes != null)
                    {
                        // Minutes are cast to string and parsed to an int.
                        _nGuardStartupTime = Convert.ToInt32((string) objDevNodeJson.minutes);
                    }
                }

                // Startup mode and position are read only for SDK types that show the startup
                // options.
                if (_bHasPTZStartup)
                {
                    HandleGetStartupSetInfos(dicPresetPoints, ref nResult, ref sNotification);
                }
                
                // Control updates run on the UI thread; the device queries above ran on the
                // calling thread.
                Dispatcher.Invoke(
                delegate
                {
                    // Inverse of HandlePTZSpeedChg: with a Maximum of 10 and a device speed of 7,
                    // the slider sits at 3.
                    PTZSpeedSlider.Value = PTZSpeedSlider.Maximum - nPanTileSpeed;
                    IsAutoFocusSelection.IsChecked = _bIsAutoFocus;
                    IsNotAutoFocusSelection.IsChecked = !_bIsAutoFocus;

                    // 0 and 1 pick fast and normal; any other value, negative ones included, shows
                    // slow.
                    switch (_nZoomFocusSpeed)
                    {
                    case 0:
                        FastZoomSpeedSelection.IsChecked = true;
                        break;
                    case 1:
                        NormalZoomSpeedSelection.IsChecked = true;
                        break;
                    default:
                        SlowZoomSpeedSelection.IsChecked = true;
                        break;
                    }

                    if (PTZSettingsView.IsUsePTZGuardRelated())
                    {
                        // Positions are counted through the guard list; the last entry whose SDK
                        // name equals the guard name gives the selected index, and 0 is kept when
                        // none matches or the name is empty.
                        int nIndex = 0;
                        int nSelectedPresetIndex = 0;

                        foreach (PTZPointInfo objPresetPointDisplayInfo in dicGuardPresetPoints)
                        {
                            PTZPointInfo objNewPointDisplayInfo = new PTZPointInfo
                            {
                                PTZPointIndex = nIndex++,
                                PTZPointName = objPresetPointDisplayInfo.PTZPointName,
                                PTZPointNameInSDK = objPresetPointDisplayInfo.PTZPointNameInSDK
                            };

                            if (_sGuardPositionName != null && _sGuardPositionName.Length > 0 
                                && objPresetPointDisplayInfo.PTZPointNameInSDK.Equals(_sGuardPositionName))
                            {
                                nSelectedPresetIndex = objNewPointDisplayInfo.PTZPointIndex;
                            }
                        }

                        int nIndexOfStartupTime = 0;
                        foreach (KeyValuePair<int, string> keyValuePair in CommonDictionary._dicPTZStartupTime)
                        {
                            // Matches the number followed by a space inside the display text,
                            // taking the first such entry in the dictionary's enumeration order;
                            // its key becomes the selected index, or 0 when nothing matches.
                            if (keyValuePair.Value.Contains($"{_nGuardStartupTime} "))
                            {
                                nIndexOfStartupTime = keyValuePair.Key;
                                break;
                            }
                        }

                        GuardStartupTimeList.SelectedIndex = nIndexOfStartupTime;
                        GuardPositionGridList.SelectedIndex = nSelectedPresetIndex;
                    }

                });
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return nResult;
        }

        /// <summary>
        /// Sends each field as its own set command, in the order speed, zoom-focus speed, auto
        /// focus, guard name, guard time, then startup settings. For the first three, a non-zero
        /// ret stops the chain and is returned; the two guard commands both run, and only the later
        /// one's result stays in nResult.
        /// </summary>
        private int HandleSetPTZParameterInfos(ref int nResult, ref string sNotification)
        {
            try
            {
                if (_objDevParams == null)
                {
                    return _nDevParamsInvalid;
                }

                if (StringHelper.IsEmpty(ref _objDevParams._sDevUniqueKey))
                {
                    return _nDevParamsInvalid;
                }


                uint nCmdID = (uint) ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SET_DEVINFO;
                string sRequestResponseInfo = string.Empty;

                string sReqJsonStr = "{";
                // Request text is built by concatenation, for example {"cmd":N,"speed":7} with N
                // the command's enum value, then turned into bytes with Encoding.Default.
                sReqJsonStr += "\"cmd\":" + (int) SetDevInfosType.SetPTZSpeed + ",";
                sReqJsonStr += "\"speed\":" + _nPTZSpeed + "}";

                byte[] bReqBytes = Encoding.Default.GetBytes(sReqJsonStr);
                nResult = DeviceCmdManager.SetDevCommand(ref _objDevParams, nCmdID, bReqBytes, ref sRequestResponseInfo);
                // A transport result of 0 with an empty reply counts as success; otherwise the
                // reply's ret, when present, replaces nResult.
                if (nResult == 0 && sRequestResponseInfo.Length > 0)
                {
                    dynamic objDevNodeJson = JsonConvert.DeserializeObject(sRequestResponseInfo);
                    if (objDevNodeJson["ret"] != null)
                    {
                        nResult = (int) objDevNodeJson["ret"];
                    }

                    if (nResult != 0)
                    {
                        return nResult;
                    }
                }


                if (PTZSettingsView.IsSupportPTZAutoFocus())
                {
                    sRequestResponseInfo = string.Empty;

                    sReqJsonStr = "{";
                    sReqJsonStr += "\"cmd\":" + (int) SetDevInfosType.SetPTZZoomFocusSpeedInfo + ",";
                    sReqJsonStr += "\"speed\":" + _nZoomFocusSpeed + "}";

                    bReqBytes = Encoding.Default.GetBytes(sReqJsonStr);
                    nResult = DeviceCmdManager.SetDevCommand(ref _objDevParams, nCmdID, bReqBytes, ref sRequestResponseInfo);
                    if (nResult == 0 && sRequestResponseInfo.Length > 0)
                    {
                        dynamic objDevNodeJson = JsonConvert.DeserializeObject(sRequestResponseInfo);
                        if (objDevNodeJson["ret"] != null)
                        {
                            nResult = (int) objDevNodeJson["ret"];
                        }

                        if (nResult != 0)
                        {
                            return nResult;
                        }
                    }


                    sRequestResponseInfo = string.Empty;

                    sReqJsonStr = "{";
                    sReqJsonStr += "\"cmd\":" + (int) SetDevInfosType.SetPTZAutoFocus + ",";
                    // Auto focus is written as 1 or 0, while the read path casts the reply's
                    // isEnable to bool.
                    sReqJsonStr += "\"isEnable\":" + (_bIsAutoFocus ? "1" : "0");
                    sReqJsonStr += "}";

                    bReqBytes = Encoding.Default.GetBytes(sReqJsonStr);
                    nResult = DeviceCmdManager.SetDevCommand(ref _objDevParams, nCmdID, bReqBytes, ref sRequestResponseInfo);
                    if (nResult == 0 && sRequestResponseInfo.Length > 0)
                    {
                        dynamic objDevNodeJson = JsonConvert.DeserializeObject(sRequestResponseInfo);
                        if (objDevNodeJson["ret"] != null)
                        {
                            nResult = (int) objDevNodeJson["ret"];
                        }

                        if (nResult != 0)
                        {
                            return nResult;
                        }
                    }
                }


                if (PTZSettingsView.IsUsePTZGuardRelated())
                {
                    sRequestResponseInfo = string.Empty;

                    sReqJsonStr = "{";
                    sReqJsonStr += "\"cmd\":" + (int) SetDevInfosType.SetPTZGuardInfo + ",";
                    // Produces {"cmd":N,"name":"<guard SDK name>"} with the name inserted as it
                    // stands.
                    sReqJsonStr += "\"name\":" + "\"" + _sGuardPositionName;
                    sReqJsonStr += "\"" + "}";

                    bReqBytes = Encoding.Default.GetBytes(sReqJsonStr);
                    nResult = DeviceCmdManager.SetDevCommand(ref _objDevParams, nCmdID, bReqBytes, ref sRequestResponseInfo);
                    // Unlike the commands above, a non-zero ret here does not stop the chain; the
                    // time command below runs and overwrites nResult.
                    if (nResult == 0 && sRequestResponseInfo.Length > 0)
                    {
                        dynamic objDevNodeJson = JsonConvert.DeserializeObject(sRequestResponseInfo);
                        if (objDevNodeJson["ret"] != null)
                        {
                            nResult = (int) objDevNodeJson["ret"];
                        }
                    }

                    sRequestResponseInfo = string.Empty;

                    sReqJsonStr = "{";
                    sReqJsonStr += "\"cmd\":" + (int) SetDevInfosType.SetIdleTriggerGuardTimeInMins + ",";
                    sReqJsonStr += "\"minutes\":" + _nGuardStartupTime + "}";

                    bReqBytes = Encoding.Default.GetBytes(sReqJsonStr);
                    nResult = DeviceCmdManager.SetDevCommand(ref _objDevParams, nCmdID, bReqBytes, ref sRequestResponseInfo);
                    if (nResult == 0 && sRequestResponseInfo.Length > 0)
                    {
                        dynamic objDevNodeJson = JsonConvert.DeserializeObject(sRequestResponseInfo);
                        if (objDevNodeJson["ret"] != null)
                        {
                            nResult = (int) objDevNodeJson["ret"];
                        }
                    }
                }

                // Runs even when the guard commands reported an error, and its result then
                // replaces nResult.
                if (_bHasPTZStartup)
                {
                    HandleSetStartupSetInfos(ref nResult, ref sNotification);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return nResult;
        }

        /// <summary>
        /// Reads the startup mode and startup preset name from the device, then on the UI thread
        /// checks the radio button for that mode and selects the matching preset in
        /// StartupPresetList.
        /// </summary>
        private int HandleGetStartupSetInfos(ObservableCollection<PTZPointInfo> dicPresetPoints, ref int nResult, ref string sNotification)
        {
            try
            {
                if (_objDevParams == null)
                {
                    return _nDevParamsInvalid;
                }

                if (StringHelper.IsEmpty(ref _objDevParams._sDevUniqueKey))
                {
                    return _nDevParamsInvalid;
                }

                // The mode stays 0 when the reply has no mode, which checks the disable button.
                int nStartupMode = 0;
                dynamic objDevNodeJson = null;
                DevSetBasicBusiness.GetDevInfosUsingJsonChanCmd(ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_DEVINFO, (int) GetDevInfosType.GetPTZStartupMode, ref nResult, ref sNotification, ref _objDevParams, out objDevNodeJson);
                if (objDevNodeJson != null
                    && objDevNodeJson.mode != null)
                {
                    nStartupMode = Convert.ToInt32((string) objDevNodeJson.mode);
                }

                dynamic objDynamicStartupPreset = null;
                DevSetBasicBusiness.GetDevInfosUsingJsonChanCmd(ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_DEVINFO, (int) GetDevInfosType.GetPTZPositionAtStartup, ref nResult, ref sNotification, ref _objDevParams, out objDynamicStartupPreset);


                Dispatcher.Invoke(
                    delegate
                    {
                        // All four buttons are cleared first so only the one for the read mode
                        // ends checked: 1 home, 2 preset, 3 guard, anything else disable.
                        DisableGotoAtStartupBtn.IsChecked = false;
                        SetGotoHomeAtStartupBtn.IsChecked = false;
                        SetGotoPresetAtStartupBtn.IsChecked = false;
                        SetGotoGuardAtStartupBtn.IsChecked = false;

                        if (nStartupMode == 1)
                        {
                            SetGotoHomeAtStartupBtn.IsChecked = true;
                        }
                        else if (nStartupMode == 2)
                        {
                            SetGotoPresetAtStartupBtn.IsChecked = true;
                        }
                        else if (nStartupMode == 3)
                        {
                            SetGotoGuardAtStartupBtn.IsChecked = true;
                        }
                        else
                        {
                            DisableGotoAtStartupBtn.IsChecked = true;
                        }

                        // Selects the first entry of dicPresetPoints whose SDK name equals the
                        // device's name, or position 0 if none matches; the return leaves only the
                        // delegate. Without a name in the reply, the selection is left as it was.
                        if (objDynamicStartupPreset != null
                            && objDynamicStartupPreset.name != null)
                        {
                            int nIndex = 0;
                            string sDevSuppPresetName = objDynamicStartupPreset.name;
                            StartupPresetList.SelectedIndex = 0;
                            foreach (PTZPointInfo objInfo in dicPresetPoints)
                            {
                                if (objInfo.PTZPointNameInSDK.Equals(sDevSuppPresetName))
                                {
                                    StartupPresetList.SelectedIndex = nIndex;
                                    return;
                                }

                                nIndex++;
                            }
                        }
                    });
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return nResult;
        }

        /// <summary>
        /// Writes the startup mode, then, if a startup name is held, the startup preset; a non-zero
        /// ret from the mode write returns before the name is sent.
        /// </summary>
        private int HandleSetStartupSetInfos(ref int nResult, ref string sNotification)
        {
            try
            {
                if (_objDevParams == null)
                {
                    return _nDevParamsInvalid;
                }

                if (StringHelper.IsEmpty(ref _objDevParams._sDevUniqueKey))
                {
                    return _nDevParamsInvalid;
                }


                uint nCmdID = (uint) ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SET_DEVINFO;
                string sRequestResponseInfo;


                sRequestResponseInfo = string.Empty;
                string sReqJsonStr = "{";
                sReqJsonStr += "\"cmd\":" + (int) SetDevInfosType.SetPTZStartupMode + ",";
                sReqJsonStr += "\"mode\":" + _nPTZStartupMode + "}";
                byte[] bReqBytes = Encoding.Default.GetBytes(sReqJsonStr);
                nResult = DeviceCmdManager.SetDevCommand(ref _objDevParams, nCmdID, bReqBytes, ref sRequestResponseInfo);
                if (nResult == 0 && sRequestResponseInfo.Length > 0)
                {
                    dynamic objDevNodeJson = JsonConvert.DeserializeObject(sRequestResponseInfo);

                    // A reply that parses to null yields 1 as the result without changing nResult.
                    if (objDevNodeJson == null)
                    {
                        return 1;
                    }

                    if (objDevNodeJson["ret"] != null)
                    {
                        nResult = (int) objDevNodeJson["ret"];
                    }

                    if (nResult != 0)
                    {
                        return nResult;
                    }
                }

                // An empty name, which GetUICfgs sets for every mode except preset, skips the
                // position command.
                if (_sPTZStartupName != null && _sPTZStartupName.Length > 0)
                {
                    sRequestResponseInfo = string.Empty;
                    sReqJsonStr = "{";
                    sReqJsonStr += "\"cmd\":" + (int) SetDevInfosType.SetPTZPositionAtStartup + ",";
                    sReqJsonStr += "\"name\":" + "\"" + _sPTZStartupName;
                    sReqJsonStr += "\"" + "}";

                    bReqBytes = Encoding.Default.GetBytes(sReqJsonStr);
                    nResult = DeviceCmdManager.SetDevCommand(ref _objDevParams, nCmdID, bReqBytes, ref sRequestResponseInfo);
                    if (nResult == 0 && sRequestResponseInfo.Length > 0)
                    {
                        dynamic objDevNodeJson = JsonConvert.DeserializeObject(sRequestResponseInfo);
                        if (objDevNodeJson == null)
                        {
                            return 1;
                        }

                        if (objDevNodeJson["ret"] != null)
                        {
                            nResult = (int) objDevNodeJson["ret"];
                        }

                        if (nResult != 0)
                        {
                            return nResult;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return nResult;
        }

        /// <summary>
        /// Converts the slider value to the device speed: with a Maximum of 10 and a value of 3,
        /// _nPTZSpeed becomes 7. Changes before the setup state marks the control loaded are
        /// ignored, so _nPTZSpeed keeps its prior value until then.
        /// </summary>
        private void HandlePTZSpeedChg(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            try
            {
                if (_objDevSetupParams == null || !_objDevSetupParams._bIsUserControlLoaded)
                {
                    return;
                }

                // Returns early while the slider field is still unassigned.
                if(PTZSpeedSlider == null)
                {
                    return;
                }

                _nPTZSpeed = (int)(PTZSpeedSlider.Maximum - PTZSpeedSlider.Value);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Maps the sender's control name to the startup mode: home 1, preset 2, guard 3, and any
        /// other radio button, the disable button included, 0.
        /// </summary>
        private void HandleStartupSetChg(object sender, RoutedEventArgs e)
        {
            try
            {
                // Senders that are not radio buttons leave the mode unchanged.
                if (!(sender is RadioButton))
                {
                    return;
                }

                RadioButton sImageSelection = (RadioButton) sender;
                _nPTZStartupMode = sImageSelection.Name.Equals(SetGotoHomeAtStartupBtn.Name) ? 1 :
                                    sImageSelection.Name.Equals(SetGotoPresetAtStartupBtn.Name) ? 2 :
                                    sImageSelection.Name.Equals(SetGotoGuardAtStartupBtn.Name) ? 3 : 0;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Sets visibility by ability, binds the guard, preset and startup time lists with index
        /// values and display names, and selects the first entry of each. For the Private SDK type
        /// the startup options are hidden and _bHasPTZStartup stays false, so startup settings are
        /// never read or written.
        /// </summary>
        private void InitViewUI(ref ObservableCollection<PTZPointInfo> dicPresetPoints, 
                                ref ObservableCollection<PTZPointInfo> dicGuardPoints)
        {
            try
            {
                InitBySpecialDeviceAbility();

                GuardPositionGridList.ItemsSource = dicGuardPoints;
                GuardPositionGridList.SelectedValuePath = "PTZPointIndex";
                GuardPositionGridList.DisplayMemberPath = "PTZPointName";
                GuardPositionGridList.SelectedIndex = 0;

                StartupPresetList.ItemsSource = dicPresetPoints;
                StartupPresetList.SelectedValuePath = "PTZPointIndex";
                StartupPresetList.DisplayMemberPath = "PTZPointName";
                StartupPresetList.SelectedIndex = 0;

                // The startup time list shows dictionary values and uses the keys as selected
                // values.
                GuardStartupTimeList.ItemsSource = CommonDictionary._dicPTZStartupTime;
                GuardStartupTimeList.SelectedValuePath = "Key";
                GuardStartupTimeList.DisplayMemberPath = "Value";
                GuardStartupTimeList.SelectedIndex = 0;

                if (_objDevSetupParams._nDevSDKType == DevSDKType.Private)
                {
                    DialogHelper.RefreshUIVisibility(PTZStartupOptionGrid, false);

                    return;
                }

                _bHasPTZStartup = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Shows or hides groups of controls from PTZSettingsView ability checks and the device's
        /// reset focus flag.
        /// </summary>
        private void InitBySpecialDeviceAbility()
        {
            try
            {
                if (PTZSettingsView.IsUsePTZGuardRelated())
                {
                    DialogHelper.RefreshUIVisibility(GuardPositionGrid, true);
                    DialogHelper.RefreshUIVisibility(GuardStartupTimeGrid, true);
                }
                else
                {
                    DialogHelper.RefreshUIVisibility(GuardPositionGrid, false);
                    DialogHelper.RefreshUIVisibility(GuardStartupTimeGrid, false);
                }

                // The preset and guard startup buttons are never shown together: guard replaces
                // preset only when guard features are used and the cruise loops flag check returns
                // false.
                if (PTZSettingsView.IsUsePTZGuardRelated() && 
                        !PTZSettingsView.IsModelCruiseLoopsInvalidFlag())
                {
                    DialogHelper.RefreshUIVisibility(SetGotoPresetAtStartupBtn, false);
                    DialogHelper.RefreshUIVisibility(SetGotoGuardAtStartupBtn, true);
                }
                else
                {
                    DialogHelper.RefreshUIVisibility(SetGotoPresetAtStartupBtn, true);
                    DialogHelper.RefreshUIVisibility(SetGotoGuardAtStartupBtn, false);
                }

                if (PTZSettingsView.IsSupportPTZAutoFocus())
                {
                    DialogHelper.RefreshUIVisibility(AutoFocusGrid, true);
                    DialogHelper.RefreshUIVisibility(ZoomFocusSpeedGrid, true);
                }
                else
                {
                    DialogHelper.RefreshUIVisibility(AutoFocusGrid, false);
                    DialogHelper.RefreshUIVisibility(ZoomFocusSpeedGrid, false);
                }

                DialogHelper.RefreshUIVisibility(DisableGotoAtStartupBtn, PTZSettingsView.IsShowDisableStartupUI());

                // The reset focus group is only hidden here, never shown, so it keeps its default
                // visibility when the flag is set.
                if (!_objDevParams._objDeviceInfo._objAbilities._bResetFocusFlag)
                {
                    DialogHelper.RefreshUIVisibility(ResetFocusGrid, false);
                }

                // The startup notice is hidden for the Private SDK type, matching InitViewUI
                // hiding the startup options.
                if (_objDevSetupParams._nDevSDKType == DevSDKType.Private)
                {
                    DialogHelper.RefreshUIVisibility(PTZStartupNoticeGrid, false);
                    return;
                }

            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Passes the reset focus request to PTZSettingsView with the fixed arguments true and 0;
        /// errors go to ExceptionHelper.
        /// </summary>
        private void HandleResetFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                PTZSettingsView.DoTaskManagePatcher(DeviceSetupMenu.ResetFocus, true, 0);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
    }
}
