/*
 * Keeps one live player module per device-channel operate key in a process-wide concurrent
 * dictionary, and routes start, stop, audio, talk and extra commands to those modules. Start and
 * command paths go through UpdateCheckLivePlayerMap, which first moves an entry when the device's
 * unique key has changed and creates a module only for _Start or VideoPlay requests. Stop paths
 * look up the device, turn a deleted DVR into one key per active channel, and apply the stop mode
 * to each key that has a module. Audio and talk are each tracked as a single target through static
 * flags and last-played copies, and icon refreshes go out through a static callback.
 */
using CyvaRia.SDKHelper;

using CynoNia.Defines;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using CynoNia.MVVM;
using CynoNia.SDK;

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Controls;

namespace CyvaRia.StreamPlayer
{
    /// <summary>
    /// All state is static, so every caller shares the same player map and the same audio and talk
    /// tracking, and the methods work without creating an instance.
    /// </summary>
    public class LivePlayerManager : IVYBaseMvvmModule
    {
        /// <summary>
        /// Callback shape used to tell the UI that a channel's audio or talk icon needs redrawing.
        /// </summary>
        public delegate void RefreshPlayerUIIcon(DevInfoInPlayer objDevInfoInPlayer);

        /// <summary>
        /// Invoked with a null-conditional call, so while nothing is assigned, audio and talk
        /// switches still happen but no icon refresh is sent.
        /// </summary>
        public static RefreshPlayerUIIcon HandleRefreshPlayerUIIconFun = null;

        /// <summary>
        /// True while the channel recorded in _objLastAudioPlayInfo is treated as playing audio;
        /// cleared by the audio toggle-off path and by the _StopAudio and default stop modes for
        /// any key.
        /// </summary>
        private static bool _bHasPlayAudio = false;
        /// <summary>
        /// Same role for talk, paired with _objLastTalkPlayInfo; _StopTalk and the default stop
        /// mode clear it whichever module they stop.
        /// </summary>
        private static bool _bHasPlayTalk = false;

        /// <summary>
        /// Readonly and created here, so it is never null; StartLivePlayerRelated copies the
        /// requested channel into it only after HandleOpenAudio has compared against the previous
        /// contents.
        /// </summary>
        private static readonly DevInfoInPlayer _objLastAudioPlayInfo = new DevInfoInPlayer();
        /// <summary>
        /// Talk counterpart of _objLastAudioPlayInfo, filled after HandleOpenTalk runs.
        /// </summary>
        private static readonly DevInfoInPlayer _objLastTalkPlayInfo = new DevInfoInPlayer();

        /// <summary>
        /// Keyed by the string from DevKeysInPlayer.GetDevOperateKey. Entries are added by
        /// UpdateCheckLivePlayerMap and re-keyed by UpdateIfUniqueKeyChanged. They are removed and
        /// disposed only in the finally block of StopLivePlayerRelated.
        /// </summary>
        private static readonly ConcurrentDictionary<string, LivePlayerModule> _dicLivePlayerModules =
            new ConcurrentDictionary<string, LivePlayerModule>();

        public LivePlayerManager()
        {
        }

        /// <summary>
        /// Fills listNeedDelChanKey with the operate keys a stop should touch. Only when a DVR
        /// device is being deleted does it walk each channel and add the key of each channel that
        /// reports playing or having a stream; a 4-channel DVR with channels 0 and 2 active yields
        /// two keys. Every other case adds just the given key. Exceptions are logged, so the list
        /// may be only partly filled.
        /// </summary>
        static void GetLiveStopChanKeys(bool bIsDeleteDevice, ref DevKeysInPlayer objDevKeysInPlayer,
            ref DeviceInfo objDeviceInfo, ref List<string> listNeedDelChanKey)
        {
            try
            {
                // Passed to IsChannelPlaying so the live-view state is checked rather than
                // playback.
                bool bIsGetLiveNotPlayback = true;
                if (bIsDeleteDevice && objDeviceInfo._objBaseInfos._objDevFlagsFromVMS._nVMSDevType == VMSDevType._DVR)
                {
                    bool bIsChanPlaying = false;
                    bool bHasStream = false;
                    for (int nCnt = 0; nCnt < objDeviceInfo._objBaseInfos.GetDevChannels(); nCnt++)
                    {
                        // Both flags are reset on every pass so a channel that is neither playing
                        // nor streaming is not added because of the previous channel's result.
                        bIsChanPlaying = bHasStream = false;
                        objDeviceInfo._objDevUIStatus.IsChannelPlaying(nCnt, bIsGetLiveNotPlayback, out bIsChanPlaying, out bHasStream);
                        if (bIsChanPlaying || bHasStream)
                        {
                            DevKeysInPlayer objNewDevKeysInPlayer = new DevKeysInPlayer();
                            // A fresh copy per channel leaves the caller's objDevKeysInPlayer
                            // unchanged while only the channel number differs.
                            objNewDevKeysInPlayer.CopyDatas(objDevKeysInPlayer);
                            objNewDevKeysInPlayer._nDevChannel = nCnt;
                            listNeedDelChanKey.Add(objNewDevKeysInPlayer.GetDevOperateKey());
                        }
                    }
                }
                else
                {
                    listNeedDelChanKey.Add(objDevKeysInPlayer.GetDevOperateKey());
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Applies one stop mode to each collected key that has a module in the map.
        /// </summary>
        static void HandleStopLiveRelated(bool bIsFactoryMode, VMSDevType nDevTypeInVMS,
            PlayerOperateType nOperateMode, ref List<string> listNeedDelChanKey)
        {
            try
            {
                foreach (string strCurDevPlayKey in listNeedDelChanKey)
                {
                    // A key with no player module is skipped, so later keys in the list are still
                    // handled.
                    if (!_dicLivePlayerModules.ContainsKey(strCurDevPlayKey))
                        continue;

                    switch (nOperateMode)
                    {
                        case PlayerOperateType._Stop:
                            {
                                // Factory-mode devices always get the stream stop flag. Otherwise
                                // an NVR gets the show-only stop flag and any other device type
                                // gets the stream stop flag.
                                if (bIsFactoryMode)
                                    _dicLivePlayerModules[strCurDevPlayKey].SetStopLiveStreamFlag();
                                else
                                {
                                    if (nDevTypeInVMS == VMSDevType.VMS_DEV_NVR)
                                        _dicLivePlayerModules[strCurDevPlayKey].SetStopLiveShowOnlyFlag();
                                    else
                                        _dicLivePlayerModules[strCurDevPlayKey].SetStopLiveStreamFlag();
                                }
                                break;
                            }
                        case PlayerOperateType._StopTalk:
                            {
                                _dicLivePlayerModules[strCurDevPlayKey].StopTalkPlayer();
                                // The talk flag is global, so stopping talk on any key clears it
                                // even if another module was the last talk target.
                                _bHasPlayTalk = false;
                                break;
                            }
                        case PlayerOperateType._StopAudio:
                            {
                                _dicLivePlayerModules[strCurDevPlayKey].SetAudioPlayFlag(false, 0);
                                _dicLivePlayerModules[strCurDevPlayKey].StopAudioPlayer();
                                _bHasPlayAudio = false;
                                break;
                            }
                        case PlayerOperateType._StopRecord:
                            {
                                _dicLivePlayerModules[strCurDevPlayKey].StopScheduleRecord();
                                break;
                            }
                        // Any mode not listed, including StopAll and _StopIptCmd, stops video,
                        // audio and talk on the module and clears both global flags.
                        default:
                            {
                                _dicLivePlayerModules[strCurDevPlayKey].SetStopAllFlag();
                                _dicLivePlayerModules[strCurDevPlayKey].StopVideoPlayer();
                                _dicLivePlayerModules[strCurDevPlayKey].StopAudioPlayer();
                                _dicLivePlayerModules[strCurDevPlayKey].StopTalkPlayer();
                                _bHasPlayAudio = false;
                                _bHasPlayTalk = false;
                                break;
                            }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Re-keys a player when the device behind it now has a new unique key. The play key in
        /// objDevChanInfos is rewritten with SetPlayKey, and the module stored under the old
        /// operate key is moved to the new one. Nothing is moved for an empty unique key, a null
        /// info object, an unchanged key, no module under the old key, or old and new operate keys
        /// that compare equal.
        /// </summary>
        public static void UpdateIfUniqueKeyChanged(string sDevUniqueKey, ref DevInfoInPlayer objDevChanInfos)
        {
            try
            {
                if (StringHelper.IsEmpty(ref sDevUniqueKey) || objDevChanInfos == null)
                {
                    return;
                }

                string sNewUniqueKey = string.Empty;
                if (DeviceInfosModule.FindIfDevChgToNewUniqueKey(sDevUniqueKey, out sNewUniqueKey) == false)
                {
                    return;
                }

                // Read before SetPlayKey so the old entry can still be found after the info object
                // changes.
                string sOldPlayKey = objDevChanInfos.GetDevKeysInPlayer()?.GetDevOperateKey();

                objDevChanInfos.SetPlayKey(sNewUniqueKey);

                string sNewPlayKey = objDevChanInfos.GetDevKeysInPlayer()?.GetDevOperateKey();

                // With a null old key, ConcurrentDictionary.ContainsKey throws
                // ArgumentNullException, which the catch block logs.
                if (!_dicLivePlayerModules.ContainsKey(sOldPlayKey) ||
                    StringHelper.Compare(sOldPlayKey, sNewPlayKey, true))
                {
                    return;
                }

                // TryRemove hands back the module instance, so the same object with its running
                // state is stored under the new key.
                _dicLivePlayerModules.TryRemove(sOldPlayKey, out LivePlayerModule objLivePlayerModule);
                _dicLivePlayerModules.TryAdd(sNewPlayKey, objLivePlayerModule);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Makes sure a non-null module exists under the request's operate key and returns that key
        /// through sDevPlayKey. Only _Start and VideoPlay may create a module; every other mode
        /// returns false when none is stored yet, which is why callers index the map directly only
        /// after a true result. It also returns false when the info carries no keys or when an
        /// exception is logged.
        /// </summary>
        static bool UpdateCheckLivePlayerMap(PlayerOperateType nOperateMode, ref DevInfoInPlayer objDevInfoInPlayer,
            out string sDevPlayKey)
        {
            bool bIsLivePlayerMapReady = false;
            sDevPlayKey = string.Empty;
            try
            {
                DevKeysInPlayer objDevKeysInPlayer = null;
                if ((objDevKeysInPlayer = DevInfoInPlayer.GetDevKeysInPlayer(ref objDevInfoInPlayer)) == null)
                {
                    return bIsLivePlayerMapReady;
                }

                // 解决存在[设备与设备关键互转行为]时！界面键仍旧属于设备名称的BUG
                UpdateIfUniqueKeyChanged(objDevKeysInPlayer._sDevUniqueKey, ref objDevInfoInPlayer);

                // Read after the re-key step above.
                sDevPlayKey = objDevKeysInPlayer.GetDevOperateKey();

                LivePlayerModule objLivePlayerModule = null;
                if (!_dicLivePlayerModules.ContainsKey(sDevPlayKey))
                {
                    if (nOperateMode != PlayerOperateType.VideoPlay && nOperateMode != PlayerOperateType._Start)
                    {
                        return bIsLivePlayerMapReady;
                    }

                    objLivePlayerModule = new LivePlayerModule(ref objDevInfoInPlayer);
                    if (objLivePlayerModule == null)
                    {
                        return bIsLivePlayerMapReady;
                    }

                    // If another caller added this key first, TryAdd returns false and the indexer
                    // assignment below replaces that entry with this module.
                    _dicLivePlayerModules.TryAdd(sDevPlayKey, objLivePlayerModule);
                }


                if (!_dicLivePlayerModules.ContainsKey(sDevPlayKey))
                {
                    return bIsLivePlayerMapReady;
                }

                if (objLivePlayerModule != null)
                {
                    _dicLivePlayerModules[sDevPlayKey] = objLivePlayerModule;
                }

                // A stored null value also counts as not ready.
                if (_dicLivePlayerModules[sDevPlayKey] == null)
                {
                    return bIsLivePlayerMapReady;
                }

                bIsLivePlayerMapReady = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return bIsLivePlayerMapReady;
        }

        /// <summary>
        /// Toggles audio for the requested channel against the single tracked audio target. If
        /// audio is on and the last target equals the requested key, audio is switched off for it
        /// and the method returns, so a second press on the same channel stops it. If the last
        /// target differs, that channel's audio flag is cleared and its icon refreshed before the
        /// new one is switched on. With nothing tracked, or the old key gone from the map, audio is
        /// simply switched on.
        /// </summary>
        static void HandleOpenAudio(ref string sAboutToPlayDevKey, ref DevInfoInPlayer objAboutPlayDevChanInfo)
        {
            try
            {
                string sLastAudioPlayDevKey = string.Empty;
                // Before the first AudioPlay copy, the stored info may hold no keys, which leaves
                // sLastAudioPlayDevKey empty so no previous target matches.
                DevKeysInPlayer objLastAudioDevKeysInPlayer = _objLastAudioPlayInfo.GetDevKeysInPlayer();
                if (_objLastAudioPlayInfo != null && objLastAudioDevKeysInPlayer != null)
                {
                    sLastAudioPlayDevKey = _objLastAudioPlayInfo.GetDevKeysInPlayer().GetDevOperateKey();
                }

                DevKeysInPlayer objAboutPlayAudioDevKeysInPlayer = null;
                if ((objAboutPlayAudioDevKeysInPlayer = DevInfoInPlayer.GetDevKeysInPlayer(ref objAboutPlayDevChanInfo)) == null)
                {
                    return;
                }

                if (_bHasPlayAudio && _dicLivePlayerModules.ContainsKey(sLastAudioPlayDevKey))
                {
                    bool bIsCurrPlayIsLast = false;
                    // string.Equals here is an ordinal, case-sensitive comparison.
                    if (sLastAudioPlayDevKey.Equals(sAboutToPlayDevKey))
                    {
                        bIsCurrPlayIsLast = true;
                    }

                    if (!bIsCurrPlayIsLast)
                    {
                        _dicLivePlayerModules[sLastAudioPlayDevKey].SetAudioPlayFlag(false, objLastAudioDevKeysInPlayer._nDevChannel);
                        // The refresh gets the previous channel's info, so its icon updates, not
                        // the new one's.
                        HandleRefreshPlayerUIIconFun?.Invoke(_objLastAudioPlayInfo);
                    }
                    else
                    {
                        _bHasPlayAudio = false;

                        _dicLivePlayerModules[sAboutToPlayDevKey].SetAudioPlayFlag(false, objAboutPlayAudioDevKeysInPlayer._nDevChannel);
                        HandleRefreshPlayerUIIconFun?.Invoke(objAboutPlayDevChanInfo);
                        return;
                    }
                }

                _bHasPlayAudio = true;

                // Indexing by sAboutToPlayDevKey relies on UpdateCheckLivePlayerMap having
                // confirmed that entry.
                _dicLivePlayerModules[sAboutToPlayDevKey].SetAudioPlayFlag(true, objAboutPlayAudioDevKeysInPlayer._nDevChannel);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Uses the same toggle scheme for two-way talk. Switching to another channel stops the
        /// previous talk player, waits 500 ms, refreshes the old icon and then starts the talk
        /// thread on the requested module. The same channel a second time stops talk and returns.
        /// Because of the sleep, the calling thread is blocked for half a second on each switch.
        /// </summary>
        static void HandleOpenTalk(ref string sAboutToPlayDevKey, ref DevInfoInPlayer objDevInfoInPlayer)
        {
            try
            {
                string sLastTalkDevKey = string.Empty;
                DevKeysInPlayer objLastTalkDevKeysInPlayer = _objLastTalkPlayInfo?.GetDevKeysInPlayer();
                if (_objLastTalkPlayInfo != null && objLastTalkDevKeysInPlayer != null)
                {
                    sLastTalkDevKey = objLastTalkDevKeysInPlayer.GetDevOperateKey();
                }

                if (_bHasPlayTalk && _dicLivePlayerModules.ContainsKey(sLastTalkDevKey))
                {
                    bool bIsCurrPlayIsLast = false;
                    if (sLastTalkDevKey.Equals(sAboutToPlayDevKey))
                    {
                        bIsCurrPlayIsLast = true;
                    }

                    if (!bIsCurrPlayIsLast)
                    {
                        _dicLivePlayerModules[sLastTalkDevKey].StopTalkPlayer();

                        // Talk是异步无法立即关闭的，需要等500ms
                        System.Threading.Thread.Sleep(500);

                        HandleRefreshPlayerUIIconFun?.Invoke(_objLastTalkPlayInfo);
                    }
                    else
                    {
                        _bHasPlayTalk = false;

                        _dicLivePlayerModules[sAboutToPlayDevKey].StopTalkPlayer();
                        HandleRefreshPlayerUIIconFun?.Invoke(objDevInfoInPlayer);
                        return;
                    }
                }

                // Set here, before the thread starts, so the next call sees this channel as the
                // active talk target.
                _bHasPlayTalk = true;

                _dicLivePlayerModules[sAboutToPlayDevKey].StartTalkThread();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Stops one device channel or, for a deleted DVR, each active channel. The device is
        /// looked up by unique key so the stop rules can use its VMS type and login usage; if the
        /// lookup fails, nothing is stopped. The finally block then removes and disposes the module
        /// for _StopIptCmd, or for StopAll called from factory code, even when the earlier steps
        /// returned early or threw.
        /// </summary>
        public static void StopLivePlayerRelated(PlayerOperateType nOperateMode,
            ref DevInfoInPlayer objDevInfoInPlayer, bool bIsDeleteDevice, bool bIsCallFromFactory = false)
        {
            // Declared outside the try so the finally block can read it.
            DevKeysInPlayer objDevKeysInPlayer = null;
            try
            {
                if ((objDevKeysInPlayer = DevInfoInPlayer.GetDevKeysInPlayer(ref objDevInfoInPlayer)) == null)
                {
                    return;
                }

                DeviceInfo objCurrentDevice = null;
                if ((objCurrentDevice = DeviceInfosModule.FindDevice(objDevKeysInPlayer._sDevUniqueKey)) == null)
                {
                    return;
                }

                List<string> listNeedDelChanKey = new List<string>();
                GetLiveStopChanKeys(bIsDeleteDevice, ref objDevKeysInPlayer, ref objCurrentDevice, ref listNeedDelChanKey);

                bool bIsFactoryMode = false;
                // These defaults apply when the device info check fails: NVR type and non-factory,
                // so a _Stop request sets the show-only flag.
                VMSDevType nDevTypeInVMS = VMSDevType.VMS_DEV_NVR;
                if (DeviceInfo.CheckDevInfoNotNull(ref objCurrentDevice, false))
                {
                    nDevTypeInVMS = objCurrentDevice._objBaseInfos._objDevFlagsFromVMS._nVMSDevType;
                    bIsFactoryMode = objCurrentDevice._objBaseInfos._objDevFlagsFromVMS._nLoginUsageType ==
                                     LoginUsageType.FactoryLoginNeeded;
                }
                HandleStopLiveRelated(bIsFactoryMode, nDevTypeInVMS, nOperateMode, ref listNeedDelChanKey);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            finally
            {
                try
                {
                    // && binds tighter than ||, so this reads as _StopIptCmd, or StopAll together
                    // with bIsCallFromFactory; a non-factory StopAll leaves the module in the map.
                    if (nOperateMode == PlayerOperateType._StopIptCmd || nOperateMode == PlayerOperateType.StopAll && bIsCallFromFactory)
                    {
                        if (objDevKeysInPlayer != null)
                        {
                            string sPlayerKey = objDevKeysInPlayer.GetDevOperateKey();
                            LivePlayerModule objLivePlayerModule = null;
                            if (!StringHelper.IsEmpty(ref sPlayerKey))
                            {
                                // Only the key passed in is removed; for a deleted DVR, the other
                                // channel keys collected earlier keep their modules.
                                _dicLivePlayerModules.TryRemove(sPlayerKey, out objLivePlayerModule);

                                // The module is taken out of the map first, so a later _Start or
                                // VideoPlay for this key creates a new one.
                                objLivePlayerModule?.Dispose();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }
        }

        /// <summary>
        /// Sends extra commands to an existing module. UpdateCheckLivePlayerMap creates modules
        /// only for _Start and VideoPlay, so these command modes return IVY_RESULT_FAILED unless
        /// the channel already has a module in the map. A mode outside the three cases still
        /// returns IVY_RESULT_SUCCESS without touching the module.
        /// </summary>
        public static int OperateLivePlayerExCmd(PlayerOperateType nOperateMode, ref DevInfoInPlayer objDevInfoInPlayer,
            ref PlayerExCmdParams objPlayerExCmdParams)
        {
            int nRetStateCode = (int)ALVOVIA_RESULT.IVY_RESULT_FAILED;
            try
            {
                string sDevPlayKey;
                if (!UpdateCheckLivePlayerMap(nOperateMode, ref objDevInfoInPlayer, out sDevPlayKey))
                {
                    return (int)ALVOVIA_RESULT.IVY_RESULT_FAILED;
                }

                switch (nOperateMode)
                {
                    case PlayerOperateType._ExIptCmd:
                        {
                            _dicLivePlayerModules[sDevPlayKey].SetPlayerExCmdParams(ref objPlayerExCmdParams);
                            break;
                        }
                    case PlayerOperateType._SetIsPBKeyFrame:
                        {
                            _dicLivePlayerModules[sDevPlayKey].SetIsHiddenBehindTheScenes(true);
                            break;
                        }
                    case PlayerOperateType._SetIsNormFrame:
                        {
                            _dicLivePlayerModules[sDevPlayKey].SetIsHiddenBehindTheScenes(false);
                            break;
                        }
                }

                nRetStateCode = (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS;
            }
            catch (Exception ex)
            {
                #region Exception handler block
                ExceptionHelper.ExceptionParser(false, ref ex, true);
                #endregion
            }

            return nRetStateCode;
        }

        /// <summary>
        /// Starts or changes a live player and returns an ALVOVIA_RESULT code as an int. _Start and
        /// VideoPlay create the module if needed, set its hidden flag and bind the two Image
        /// targets with the channel's render scale ratio. SwitchStreamMode, AudioPlay and TalkTask
        /// need an existing module, and any other mode that passes the map check returns success
        /// with no action.
        /// </summary>
        public static int StartLivePlayerRelated(PlayerOperateType nOperateMode, ref DevInfoInPlayer objDevInfoInPlayer,
            ref Image objMainScreenView, ref Image objSecondScreenView, bool bIsHiddenBehindTheScenes = true)
        {
            int nRetStateCode = (int)ALVOVIA_RESULT.IVY_RESULT_FAILED;
            try
            {
                // 判断是否该设备是否已经GetDevStreamReady
                string sDevPlayKey;
                if (!UpdateCheckLivePlayerMap(nOperateMode, ref objDevInfoInPlayer, out sDevPlayKey))
                {
                    return (int)ALVOVIA_RESULT.IVY_RESULT_FAILED;
                }

                // Checked again after the map step, which may have re-keyed the info through
                // UpdateIfUniqueKeyChanged.
                if (DevInfoInPlayer.GetDevKeysInPlayer(ref objDevInfoInPlayer) == null)
                {
                    return (int)ALVOVIA_RESULT.IVY_RESULT_FAILED;
                }


                switch (nOperateMode)
                {
                    case PlayerOperateType._Start:
                    case PlayerOperateType.VideoPlay:
                        {
                            // bIsHiddenBehindTheScenes is true when the caller omits it.
                            _dicLivePlayerModules[sDevPlayKey].SetIsHiddenBehindTheScenes(bIsHiddenBehindTheScenes);
                            _dicLivePlayerModules[sDevPlayKey].SetImagePlayer(objDevInfoInPlayer._nRenderScaleRatio,
                                ref objMainScreenView,
                                ref objSecondScreenView);
                            break;
                        }
                    case PlayerOperateType.SwitchStreamMode:
                        {
                            _dicLivePlayerModules[sDevPlayKey].SetNeedSwitchStreamModeFlag();
                            break;
                        }
                    case PlayerOperateType.AudioPlay:
                        {
                            HandleOpenAudio(ref sDevPlayKey, ref objDevInfoInPlayer);

                            //// 记录最后一次播放
                            if (nOperateMode == PlayerOperateType.TalkTask ||
                                nOperateMode == PlayerOperateType.AudioPlay)
                            {
                                // The copy comes after HandleOpenAudio, so that method compared
                                // against the previous target; a toggle-off still records this
                                // channel as the last one.
                                _objLastAudioPlayInfo.CopyDatas(ref objDevInfoInPlayer);
                            }

                            break;
                        }
                    case PlayerOperateType.TalkTask:
                        {
                            HandleOpenTalk(ref sDevPlayKey, ref objDevInfoInPlayer);

                            //// 记录最后一次播放
                            if (nOperateMode == PlayerOperateType.TalkTask ||
                                nOperateMode == PlayerOperateType.AudioPlay)
                            {
                                // As with audio, copied after HandleOpenTalk so the switch logic
                                // saw the previous talk target first.
                                _objLastTalkPlayInfo.CopyDatas(ref objDevInfoInPlayer);
                            }

                            break;
                        }
                }

                // Success is reported even when HandleOpenAudio or HandleOpenTalk logged an
                // exception, since they catch their own errors.
                nRetStateCode = (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS;
            }
            catch (Exception ex)
            {
                #region Exception handler block
                ExceptionHelper.ExceptionParser(false, ref ex, true);
                #endregion
            }

            return nRetStateCode;
        }
    }
}
