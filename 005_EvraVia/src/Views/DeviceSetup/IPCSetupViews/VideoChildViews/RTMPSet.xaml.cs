/*
 * Shows a device's RTMP push settings in up to three detail views, and lets the user add an entry,
 * select one, and start or stop a live broadcast. InitView caches the device's parameters.
 * HandleSetting is then called by the surrounding save or load flow: when saving, it sends the
 * pending command, waits one second and reads the config back; otherwise it only reads. Each read
 * fills _objDeviceRTMPConfig, works out which slots have a URL and which one is live, and
 * refreshes the views on the dispatcher thread. The button handlers do not talk to the device
 * themselves: they set _nRtmpCmdExcuteType and call VideoSettingsView.HandleSaveConfigs. The
 * command then runs later, through HandleSetting.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using CynoNia.Defines;
using CynoNia.Defines.DeviceDefines;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using CyvaRia.Defines;
using CyvaRia.SDKHelper.DeviceSetupBusiness;
using EvraVia.Model.Wins;
using EvraVia.ViewsModule.DeviceSetup;
using EvraVia.Views.DeviceSetup.DIYUserControls;
using EvraVia.ViewsModule;

namespace EvraVia.Views.DeviceSetup.IPCSetupViews.VideoChildViews
{
    public partial class RTMPSet : UserControl
    {
        /// <summary>
        /// View slots are numbered from 1, and slot n shows _objDeviceRTMPConfig.info[n - 1].
        /// Elsewhere in the class, -1 means no slot.
        /// </summary>
        private const int _nView1Index = 1;
        private const int _nView2Index = 2;
        private const int _nView3Index = 3;

        /// <summary>
        /// Set by the first InitView call, after which later calls return early.
        /// </summary>
        private bool _bIsInitedView;
        /// <summary>
        /// Holds started == 1 from the last read. While true, the detail views are disabled, the
        /// start button is hidden, and adding an entry is refused if the VMS also reports pushing.
        /// </summary>
        private bool _bIsLiveBroadcasting;
        /// <summary>
        /// The pending command that HandleSetRtmpInfos runs on the next save. It returns to Normal
        /// only after that command succeeds.
        /// </summary>
        private RtmpCmdExcuteType _nRtmpCmdExcuteType;

        private SetupViewDevParams _objDevParams;
        private SetupViewCommonParams _objDevSetupParams;
        private bool _bIsRtmpSet;
        private DevBaseInfos _objDevBaseInfos;
        private DeviceAbilities _objDeviceAbilities;
        private DevFlagsFromVMS _objDevFlagsFromVMS;

        /// <summary>
        /// The last config read from the device. HandleAddRTMPConfig writes edited entries into its
        /// info list, and the Normal save sends the whole object back.
        /// </summary>
        private DeviceRTMPConfig _objDeviceRTMPConfig;
        private RTMPLiveBroadcastInfo _objRTMPLiveBroadcastInfo;
        /// <summary>
        /// The most recently constructed instance. The static entry points forward to it and do
        /// nothing when it is null.
        /// </summary>
        private static RTMPSet _objRTMPSet;

        public RTMPSet()
        {
            // Both indexes start at -1: nothing is selected and nothing is live.
            _nLiveBroadcastingRTMPConfigIndex = -1;
            _nSelectedRTMPConfigIndexUI = -1;

            try
            {
                InitializeComponent();
                _objRTMPSet = this;
                _objRTMPLiveBroadcastInfo = new RTMPLiveBroadcastInfo();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Only the first call takes effect, so a second call with other parameters is ignored. If
        /// objDevParams is null, the base infos and abilities stay null, and HandleGetRtmpInfos and
        /// HandleAddRTMPConfig then stop early.
        /// </summary>
        public void InitView(in SetupViewDevParams objDevParams, ref SetupViewCommonParams objSetupViewCommonParams)
        {
            try
            {
                if (_bIsInitedView)
                {
                    return;
                }
                _bIsInitedView = true;
                _objDevParams = objDevParams;
                _objDevSetupParams = objSetupViewCommonParams;

                _objDevParams?.GetDevBaseInfos(ref _objDevBaseInfos);
                _objDevParams?.GetDeviceAbilities(ref _objDeviceAbilities);
                _objDevParams?.GetDevFlagsFromVMS(ref _objDevFlagsFromVMS);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        public void HandleSetting(ref int nResult, ref string sNotification)
        {
            try
            {
                // Hides the shared Save and Close buttons while this view handles the request.
                if (null != DeviceSetupModule.GetDeviceSetupModule())
                {
                    DeviceSetupModule.GetDeviceSetupModule()._IsShowSaveBtn = false;
                    DeviceSetupModule.GetDeviceSetupModule()._IsShowCloseBtn = false;
                }

                #region Save Configure

                // Save path. The set result goes into the caller's nResult and sNotification. The
                // re-read uses separate variables, so a read error cannot overwrite the reported
                // set result.
                if (_objDevSetupParams._bIsSaveConfigs)
                {
                    HandleSetRtmpInfos(ref nResult, ref sNotification);
                    int nResult1 = 0;
                    string sNotification1 = string.Empty;
                    // Blocks the calling thread for one second, so the re-read below happens after
                    // the set request.
                    System.Threading.Thread.Sleep(1000);
                    HandleGetRtmpInfos(ref nResult1, ref sNotification1);
                }

                #endregion Save Configure

                #region Get Configure

                else
                {
                    HandleGetRtmpInfos(ref nResult, ref sNotification);
                }

                #endregion Get Configure
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Returns true (no conflict) when no instance exists, and false if the check throws.
        /// </summary>
        public static bool CheckUniqueInputInfos(int nIndex, string sRTMPTitle, string sRTMPName, string sRTMPUrlTitle, string sRTMPUrl)
        {
            try
            {
                if (null == _objRTMPSet)
                {
                    return true;
                }
                return _objRTMPSet.CheckUniqueInputInfosEx(nIndex, sRTMPTitle, sRTMPName, sRTMPUrlTitle, sRTMPUrl);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return false;
        }

        /// <summary>
        /// Checks a candidate against every stored entry except the one in slot nIndexInView. An
        /// index such as -1 matches no slot, so every entry is checked. Within each entry the name
        /// is tested before the URL. The stored URL is decoded before it is compared with sRTMPUrl.
        /// The first match shows a notice and returns false. Example: when editing slot 2 of three
        /// entries, only entries 1 and 3 are checked. With no config or an empty list, the result
        /// is true.
        /// </summary>
        private bool CheckUniqueInputInfosEx(int nIndexInView, string sRTMPTitle, string sRTMPName,
            string sRTMPUrlTitle, string sRTMPUrl)
        {
            try
            {
                if (null == _objDeviceRTMPConfig || null == _objDeviceRTMPConfig.info || _objDeviceRTMPConfig.info.Count <= 0)
                {
                    return true;
                }

                int nIndex = 0;
                foreach (CynoNia.Defines.DeviceDefines.DeviceRTMPConfigInfo info in _objDeviceRTMPConfig.info)
                {
                    // nIndex counts from 1, so the skip matches view numbering, and info[nIndex -
                    // 1] is the current entry.
                    nIndex++;
                    if (nIndexInView == nIndex)
                    {
                        continue;
                    }
                    if (StringHelper.Compare(_objDeviceRTMPConfig.info[nIndex - 1].name, sRTMPName, true))
                    {
                        string sTitle = LanguageDefines._objRepeatedNameNotice.ToString();
                        NotificationViewModule.TranslateMsgToNotify(VMSTaskType.SetupTask, sTitle);
                        return false;
                    }
                    if (StringHelper.Compare(StringHelper.DecodeUrlToString(_objDeviceRTMPConfig.info[nIndex - 1].url), sRTMPUrl, true))
                    {
                        string sTitle = LanguageDefines._objRTMPUrlRepeatedNotice.ToString();
                        NotificationViewModule.TranslateMsgToNotify(VMSTaskType.SetupTask, sTitle);
                        return false;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return false;
        }

        private int _nSelectedRTMPConfigIndexUI;
        private int _nLiveBroadcastingRTMPConfigIndex;
        /// <summary>
        /// Forwards to the current instance and does nothing when none exists.
        /// </summary>
        public static void SwitchSelectedRTMPConfigIndex(int nIndex)
        {
            try
            {
                if (null == _objRTMPSet)
                {
                    return;
                }
                
                _objRTMPSet.SwitchSelectedRTMPConfigIndexEx(nIndex);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Moves the selection highlight. While a slot is live, any requested index is replaced by
        /// the live one, so the selection cannot leave it. Example: with slot 2 live, a request for
        /// 3 highlights 2.
        /// </summary>
        private void SwitchSelectedRTMPConfigIndexEx(int nIndex)
        {
            try
            {
                
                if (-1 != _nLiveBroadcastingRTMPConfigIndex && nIndex != _nLiveBroadcastingRTMPConfigIndex)
                {
                    nIndex = _nLiveBroadcastingRTMPConfigIndex;
                }

                // -1 clears all three highlights. The stored selection then also becomes -1
                // through the step below.
                if (-1 == nIndex)
                {
                    RtmpConfigDetailsView1.SwitchSelectUIStyle(false);
                    RtmpConfigDetailsView2.SwitchSelectUIStyle(false);
                    RtmpConfigDetailsView3.SwitchSelectUIStyle(false);
                }


                // Un-highlights the previous slot and records the new index. An index outside 1..3
                // is still recorded, but it matches no case in either switch.
                if (_nSelectedRTMPConfigIndexUI != nIndex)
                {
                    switch (_nSelectedRTMPConfigIndexUI)
                    {
                        case _nView1Index:
                            RtmpConfigDetailsView1.SwitchSelectUIStyle(false);
                            break;
                        case _nView2Index:
                            RtmpConfigDetailsView2.SwitchSelectUIStyle(false);
                            break;
                        case _nView3Index:
                            RtmpConfigDetailsView3.SwitchSelectUIStyle(false);
                            break;
                    }
                    _nSelectedRTMPConfigIndexUI = nIndex;
                }
                // Highlights the new slot even when the index did not change, so the style is
                // reapplied after a refresh.
                switch (nIndex)
                {
                    case _nView1Index:
                        RtmpConfigDetailsView1.SwitchSelectUIStyle(true);
                        break;
                    case _nView2Index:
                        RtmpConfigDetailsView2.SwitchSelectUIStyle(true);
                        break;
                    case _nView3Index:
                        RtmpConfigDetailsView3.SwitchSelectUIStyle(true);
                        break;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Returns true once the dispatcher has run the delegate. It returns false only if Invoke
        /// throws.
        /// </summary>
        public bool GetUICfgs()
        {
            bool bIsOK = false;
            try
            {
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

        /// <summary>
        /// All outputs are set to their defaults first, so an exception leaves them at "nothing
        /// shown, nothing live". A slot is shown only when its entry exists and its URL is neither
        /// empty nor only spaces. The live index is set only when started is nonzero and the
        /// device's 0-based idx points at a shown slot. Example: three entries, only the second has
        /// a URL, started = 1, idx = 1. The result is view 2 shown, a count of 1, and live index 2.
        /// If idx pointed at entry 0 instead, the live index would stay -1.
        /// </summary>
        private void GetRTMPAvailableNums(out int nAvailableNums, out bool bIsShowView1, out bool bIsShowView2, out bool bIsShowView3, out int nLiveBroadcastingRTMPConfigIndex)
        {
            nAvailableNums = 0;
            bIsShowView1 = false;
            bIsShowView2 = false;
            bIsShowView3 = false;
            nLiveBroadcastingRTMPConfigIndex = -1;
            try
            {
                bool bHasConfigInfos = null != _objDeviceRTMPConfig &&
                                       null != _objDeviceRTMPConfig.info;
                string sUrl;

                if (bHasConfigInfos && _objDeviceRTMPConfig.info.Count > 0)
                {
                    sUrl = _objDeviceRTMPConfig.info[0].url;
                    bIsShowView1 = !StringHelper.IsEmptyOrSpace(ref sUrl);
                }

                if (bHasConfigInfos && _objDeviceRTMPConfig.info.Count > 1)
                {
                    sUrl = _objDeviceRTMPConfig.info[1].url;
                    bIsShowView2 = !StringHelper.IsEmptyOrSpace(ref sUrl);
                }

                if (bHasConfigInfos && _objDeviceRTMPConfig.info.Count > 2)
                {
                    sUrl = _objDeviceRTMPConfig.info[2].url;
                    bIsShowView3 = !StringHelper.IsEmptyOrSpace(ref sUrl);
                }
                if (bIsShowView1)
                {
                    nAvailableNums++;
                }
                if (bIsShowView2)
                {
                    nAvailableNums++;
                }
                if (bIsShowView3)
                {
                    nAvailableNums++;
                }
                if (null != _objDeviceRTMPConfig && _objDeviceRTMPConfig.started != 0)
                {
                    if (bIsShowView1 && _objDeviceRTMPConfig.idx == 0)
                    {
                        nLiveBroadcastingRTMPConfigIndex = _nView1Index;
                    }
                    else if (bIsShowView2 && _objDeviceRTMPConfig.idx == 1)
                    {
                        nLiveBroadcastingRTMPConfigIndex = _nView2Index;
                    }
                    else if (bIsShowView3 && _objDeviceRTMPConfig.idx == 2)
                    {
                        nLiveBroadcastingRTMPConfigIndex = _nView3Index;
                    }
                    
                }

                // The count is forced to 0 when no config has been read.
                nAvailableNums = null != _objDeviceRTMPConfig ? nAvailableNums : 0;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Returns BAD_PARAMS when InitView supplied no base infos or abilities, and NOT_SUPPORT
        /// when the device lacks the RTMP live ability; neither case reads the device. A read error
        /// or notification is copied to the caller only when it is nonzero or non-empty, so earlier
        /// values from the save path are kept otherwise.
        /// </summary>
        private int HandleGetRtmpInfos(ref int nResult, ref string sNotification)
        {
            try
            {

                if (null == _objDevBaseInfos || null == _objDeviceAbilities)
                {
                    return nResult = (int) ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                }

                if (!_objDeviceAbilities._bLiveRTMPFlag)
                {
                    return nResult = (int) ALVOVIA_RESULT.IVY_RESULT_NOT_SUPPORT;
                }

                int nResult1 = 0;
                string sNotification1 = string.Empty;
                DevSetVideoBusiness.HandleGetRTMPConfig(ref nResult1, ref sNotification1, ref _objDevParams,
                    ref _objDeviceRTMPConfig);
                if (0 != nResult1)
                {
                    nResult = nResult1;
                }

                if (!StringHelper.IsEmpty(ref sNotification1))
                {
                    sNotification = sNotification1;
                }


                int nAvailableNums = 0;
                bool bIsShowView1 = false;
                bool bIsShowView2 = false;
                bool bIsShowView3 = false;
                int nLiveBroadcastingRTMPConfigIndex = -1;
                GetRTMPAvailableNums(out nAvailableNums, out bIsShowView1, out bIsShowView2, out bIsShowView3, out nLiveBroadcastingRTMPConfigIndex);

                // Stored before the dispatcher block, so the selection call inside that block is
                // forced onto the live slot.
                _nLiveBroadcastingRTMPConfigIndex = nLiveBroadcastingRTMPConfigIndex;
                Dispatcher.Invoke(() =>
                {
                    
                    DialogHelper.RefreshUIVisibility(RtmpConfigDetailsView1, bIsShowView1);
                    DialogHelper.RefreshUIVisibility(RtmpConfigDetailsView2, bIsShowView2);
                    DialogHelper.RefreshUIVisibility(RtmpConfigDetailsView3, bIsShowView3);
                    // The "no config" placeholder appears only when none of the three slots has a
                    // URL.
                    DialogHelper.RefreshUIVisibility(NoRTMPConfigUI, !bIsShowView1 && !bIsShowView2 && !bIsShowView3);

                    // Hidden slots get a null entry, so a view never indexes past the list.
                    RtmpConfigDetailsView1.SetRTMPConfigInfos(_nView1Index,
                        bIsShowView1
                            ? _objDeviceRTMPConfig.info[_nView1Index - 1]
                            : null, in _objDevBaseInfos);
                    RtmpConfigDetailsView2.SetRTMPConfigInfos(_nView2Index,
                        bIsShowView2
                            ? _objDeviceRTMPConfig.info[_nView2Index - 1]
                            : null, in _objDevBaseInfos);
                    RtmpConfigDetailsView3.SetRTMPConfigInfos(_nView3Index,
                        bIsShowView3
                            ? _objDeviceRTMPConfig.info[_nView3Index - 1]
                            : null, in _objDevBaseInfos);

                    // Selects the live slot. When nothing is live it passes -1, which clears every
                    // highlight, so after each read the user must select a slot again.
                    SwitchSelectedRTMPConfigIndexEx(_nLiveBroadcastingRTMPConfigIndex);


                    // Uses started == 1 exactly, whereas GetRTMPAvailableNums treats any nonzero
                    // value as started.
                    _bIsLiveBroadcasting = _objDeviceRTMPConfig.started == 1;
                    DialogHelper.RefreshUIVisibility(StartLiveBtn, !_bIsLiveBroadcasting); //开始直播按钮可见性更新
                    RtmpConfigDetailsView1.IsEnabled = !_bIsLiveBroadcasting;
                    RtmpConfigDetailsView2.IsEnabled = !_bIsLiveBroadcasting;
                    RtmpConfigDetailsView3.IsEnabled = !_bIsLiveBroadcasting;
                });
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return nResult;
        }

        /// <summary>
        /// Runs the command queued by a button handler. A selected index outside 1..info.Count
        /// falls back to 1. Example: a selection of -1, or 3 with only two entries, becomes 1. When
        /// the device call returns nonzero, the method returns before the reset at the end, so the
        /// command stays pending for the next save.
        /// </summary>
        private int HandleSetRtmpInfos(ref int nResult, ref string sNotification)
        {
            try
            {
                if (_nSelectedRTMPConfigIndexUI > _objDeviceRTMPConfig.info.Count || _nSelectedRTMPConfigIndexUI - 1 < 0)
                {
                    _nSelectedRTMPConfigIndexUI = 1;
                }

                switch (_nRtmpCmdExcuteType)
                {
                    case RtmpCmdExcuteType.StartLive:
                        {
                            // Converts the 1-based view slot to the device's 0-based entry index.
                            _objRTMPLiveBroadcastInfo.idx = _nSelectedRTMPConfigIndexUI - 1;
                            DevSetVideoBusiness.HandleStartRTMPLiveBroadcast(ref nResult, ref sNotification, ref _objDevParams,
                                ref _objRTMPLiveBroadcastInfo);
                            if (0 != nResult)
                            {
                                return nResult;
                            }

                            // Hides the start button at once. The re-read in HandleSetting then
                            // updates the other controls.
                            DialogHelper.RefreshUIVisibility(StartLiveBtn, false);
                            break;
                        }
                    case RtmpCmdExcuteType.StopLive:
                        {
                            DevSetVideoBusiness.HandleStopRTMPLiveBroadcast(ref nResult, ref sNotification, ref _objDevParams);
                            if (0 != nResult)
                            {
                                return nResult;
                            }

                            // Shows the start button again after a stop succeeds.
                            DialogHelper.RefreshUIVisibility(StartLiveBtn, true);
                            break;
                        }
                    default:
                        {
                            // The Normal case writes the whole cached config, including any entry
                            // edited in HandleAddRTMPConfig.
                            DevSetVideoBusiness.HandleSetRTMPConfig(ref nResult, ref sNotification, ref _objDevParams,
                                ref _objDeviceRTMPConfig);
                            if (0 != nResult)
                            {
                                return nResult;
                            }
                            
                            break;
                        }
                }

                // Reached only when the command succeeded or an earlier case broke out normally.
                _nRtmpCmdExcuteType = RtmpCmdExcuteType.Normal;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return nResult;
        }

        /// <summary>
        /// Adds an entry in the first slot with no URL. It is refused when device info is missing
        /// or RTMP is not supported. It is also refused with a notice while live and the VMS
        /// reports pushing, or when all three slots are used. The edit window opens modally, and
        /// its result is written back into the chosen slot before _bIsNeedToSave is checked. A save
        /// then goes through HandleSetting with the Normal command.
        /// </summary>
        private void HandleAddRTMPConfig(object sender, RoutedEventArgs e)
        {
            try
            {
                if (null == _objDevBaseInfos || null == _objDeviceAbilities)
                {
                    return;
                }
                if (!_objDeviceAbilities._bLiveRTMPFlag)
                {
                    return;
                }
                if (_bIsLiveBroadcasting && null != _objDevFlagsFromVMS && _objDevFlagsFromVMS._bIsRTMPLivePushing)
                {
                    string sNotification1 = LanguageDefines._objRTMPLiveStreamingNotice.ToString();
                    NotificationViewModule.TranslateMsgToNotify(VMSTaskType.SetupTask, sNotification1);
                    return;
                }

                int nAvailableNums;
                bool bIsShowView1;
                bool bIsShowView2;
                bool bIsShowView3;
                int nLiveBroadcastingRTMPConfigIndex;
                GetRTMPAvailableNums(out nAvailableNums, out bIsShowView1, out bIsShowView2, out bIsShowView3, out nLiveBroadcastingRTMPConfigIndex);
                // Three is the number of detail views, so a fourth entry has no place.
                if (nAvailableNums >= 3)
                {
                    string sNotification = LanguageDefines._objReachMaxNumberNotice.ToString();
                    NotificationViewModule.TranslateMsgToNotify(VMSTaskType.SetupTask, sNotification);
                    return;
                }
                // Picks the first free slot. Example: slot 1 has a URL and slot 2 does not, so
                // info[1] is edited.
                DeviceRTMPConfigInfo objRTMPConfig = null;
                if (!bIsShowView1)
                {
                    objRTMPConfig = _objDeviceRTMPConfig.info[0];
                }
                else if (!bIsShowView2)
                {
                    objRTMPConfig = _objDeviceRTMPConfig.info[1];
                }
                else if (!bIsShowView3)
                {
                    objRTMPConfig = _objDeviceRTMPConfig.info[2];
                }

                RtmpConfigSetupWnd rtmpConfigSetupWnd = new RtmpConfigSetupWnd();
                // Passes -1 as the slot index, which matches no view slot.
                rtmpConfigSetupWnd.SetRTMPConfig(-1, in objRTMPConfig, in _objDevBaseInfos);
                rtmpConfigSetupWnd.ShowDialog();
                // Uses the same slot choice as above, because the show flags have not changed
                // since then.
                if (!bIsShowView1)
                {
                    _objDeviceRTMPConfig.info[0] = rtmpConfigSetupWnd._objRTMPConfig;
                }
                else if (!bIsShowView2)
                {
                    _objDeviceRTMPConfig.info[1] = rtmpConfigSetupWnd._objRTMPConfig;
                }
                else if (!bIsShowView3)
                {
                    _objDeviceRTMPConfig.info[2] = rtmpConfigSetupWnd._objRTMPConfig;
                }

                // Triggers the save only when the window reports that a save is needed. The edited
                // entry stays in the cache either way.
                if (rtmpConfigSetupWnd._bIsNeedToSave)
                {
                    VideoSettingsView.HandleSaveConfigs();
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Queues a start for the selected slot. The live index is refreshed from the cached
        /// config, not from the device. The start requires at least one shown slot and a selection
        /// of 1, 2 or 3. The actual call happens in HandleSetRtmpInfos once HandleSaveConfigs leads
        /// back to HandleSetting.
        /// </summary>
        private void HandleStartLiveRTMP(object sender, RoutedEventArgs e)
        {
            try
            {
                int nAvailableNums;
                bool bIsShowView1;
                bool bIsShowView2;
                bool bIsShowView3;
                // Passing the field as the out argument updates the live index directly.
                GetRTMPAvailableNums(out nAvailableNums, out bIsShowView1, out bIsShowView2, out bIsShowView3, out _nLiveBroadcastingRTMPConfigIndex);

                if (!bIsShowView1 && !bIsShowView2 && !bIsShowView3 || 
                    _nSelectedRTMPConfigIndexUI != _nView1Index && _nSelectedRTMPConfigIndexUI != _nView2Index && _nSelectedRTMPConfigIndexUI != _nView3Index)
                {
                    string sNotification = LanguageDefines._objSelectRTMPNotice.ToString();
                    NotificationViewModule.TranslateMsgToNotify(VMSTaskType.SetupTask, sNotification);
                    return;
                }
                _nRtmpCmdExcuteType = RtmpCmdExcuteType.StartLive;
                VideoSettingsView.HandleSaveConfigs();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Asks for confirmation first, and a declined dialog leaves everything unchanged.
        /// Otherwise it queues StopLive and starts the save that runs it.
        /// </summary>
        private void HandleStopLiveRTMP(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!DialogHelperEx.PopupOperateConfirmWnd(string.Empty, VMSTaskType.SetupTask, LanguageDefines._objRTMPStopLiveNotice.ToString()))
                {
                    return;
                }
                _nRtmpCmdExcuteType = RtmpCmdExcuteType.StopLive;
                VideoSettingsView.HandleSaveConfigs();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
    }
}
