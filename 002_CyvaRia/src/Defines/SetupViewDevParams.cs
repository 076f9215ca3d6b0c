/*
 * Carries the device and channel context that a setup view works on, and resolves it lazily.
 * SetDevKeyInfos or SetDevChan record the key and channel and mark the cached data as stale.
 * IsDevAvailablePsFirstParamFalseIsSendCmd then looks up the device, can log it in again,
 * validates it, and loads the root abilities and the IPC or NVR type. For an NVR,
 * ReefreshNVRChannelInfo pulls the channel info, the channel abilities and the model. When a check
 * fails, the finally block clears the cached abilities, channel data and model, so the next call
 * rebuilds them. The getters read sub-objects of the cached DeviceInfo and return null or defaults
 * when it is missing. Exceptions go to ExceptionParser instead of being thrown.
 */
namespace CyvaRia.Defines
{
    using System;
    using CyvaRia.SDKHelper;
    using CynoNia.Defines;
    using CynoNia.Model.Wins;
    using CynoNia.SDK;
    using VMSDatabase.Model.Database;

    /// <summary>
    /// [ not pod, internal users ]
    /// 视图操作入参结构体(含连接信息等...)。
    /// </summary>
    public class SetupViewDevParams
    {
        /// <summary>
        /// Marks the channel abilities as stale. SetDevChan, SetDevKeyInfos and a failed check set
        /// it to true, and only ReefreshNVRChannelInfo reads it when deciding whether to query the
        /// device.
        /// </summary>
        private bool _bIsNeedRefreshDevChanInfos = true;
        private bool _bNVRChanIsNorvenixIPCNHasAbilities = false;
        /// <summary>
        /// Forces the next availability check to look up the device again by key. That check resets
        /// it to false as soon as the lookup starts.
        /// </summary>
        private bool _bIsNeedRefreshDevInfos = true;
        /// <summary>
        /// Starts as true and goes back to true on failure. Because of this, the NVR channel
        /// refresh in the availability check runs only after the VMS flags have marked the device
        /// as non-IPC.
        /// </summary>
        public bool _IsOperatingIPC { get; set; } = true; // true -- IPC or connect failed; false -- NVR
        /// <summary>
        /// Holds the result of the last availability check. The finally block of that check writes
        /// it.
        /// </summary>
        public bool _IsOperatingDevCanProceed { get; set; } = false;
        public string _sDevUniqueKey = string.Empty;
        public int _nModel = 0;
        public int _nOperateChannel = 0;
        public DeviceInfo _objDeviceInfo = null;
        public DeviceAbilities _objDeviceRootAbilities = null;
        public NVRChannelInfo _objNVRChannelInfo = null;
        public DeviceAbilities _objNVRChanAbilities = null;
        /// <summary>
        /// Abilities and VMS flags a set-up call loads for its own use (GetDeviceAbilities / GetDevFlagsFromVMS).
        /// </summary>
        public DeviceAbilities _objAbilities = null;
        public DevFlagsFromVMS _objFlagsFromVMS = null;

        /// <summary>
        /// Returns true when channel info exists but its devType or model is zero. Otherwise it
        /// returns true only when the channel abilities carry the total pedestrian alarm flag. With
        /// neither object present, it returns false.
        /// </summary>
        public bool IsNVRChanHasPedestrianAlarmFlagInTotal()
        {
            try
            {
                // 参数都清除了，说明不能操作，忽略失败校验。
                if (_objNVRChannelInfo != null && (0 == _objNVRChannelInfo.devType || 0 == _objNVRChannelInfo.model))
                    return true;
                if (_objNVRChanAbilities != null && _objNVRChanAbilities._bPedestrianAlarmFlagInTotal)
                    return true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return false;
        }

        public void StoreConnectStatusFlag(DevConnectStatus nDevConnectStatus)
        {
            try
            {
                // This is a null-conditional call, so nothing is stored until a device has been
                // resolved.
                _objDeviceInfo?.StoreConnectStatusFlag(nDevConnectStatus);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Refreshes the channel data first, using the default no-command mode. In that mode the
        /// flag comes from the root abilities and the device is not queried. The method then
        /// returns true only when that flag is set and the channel info has a nonzero devType and
        /// model.
        /// </summary>
        public bool IsNVRChanNorvenixIPCNHasAbilities()
        {
            try
            {
                ReefreshNVRChannelInfo();

                if (_bNVRChanIsNorvenixIPCNHasAbilities && _objNVRChannelInfo != null)
                {
                    if (0 != _objNVRChannelInfo.devType && 0 != _objNVRChannelInfo.model)
                        return true;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return false;
        }
        /// <summary>
        /// Set the Device Channel in Operate ！！！
        /// </summary>
        /// <param name="nChannel">0-indexed</param>
        public void SetDevChan(int nChannel)
        {
            try
            {
                // Marking the channel as stale lets a later refresh that sends commands fetch this
                // channel's abilities again.
                _bIsNeedRefreshDevChanInfos = true;
                _nOperateChannel = nChannel;
                ReefreshNVRChannelInfo();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// A key change also marks the device as stale, so the next availability check runs
        /// FindDevice for the new key. The refresh here still works on whichever DeviceInfo is
        /// cached at the moment.
        /// </summary>
        public void SetDevKeyInfos(int nChannel, string sDevUniqueKey)
        {
            try
            {
                _bIsNeedRefreshDevChanInfos = true;
                _bIsNeedRefreshDevInfos = true;
                _nOperateChannel = nChannel;
                _sDevUniqueKey = sDevUniqueKey;
                ReefreshNVRChannelInfo();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// A static wrapper that returns false for a null params object instead of throwing. The
        /// `in` modifier passes the reference read-only and does not copy the object.
        /// </summary>
        public static bool IsDevAvailablePsFirstParamFalseIsSendCmd(in SetupViewDevParams objDevParams, bool bNoCheckDeviceInfoBySendCmd, bool bIsCheckDevInfoProceedNotEmpty = true, bool bIsIgnoreUpgrading = false)
        {
            bool bRet = false;
            try
            {
                if (objDevParams == null)
                    return bRet;

                bRet = objDevParams.IsDevAvailablePsFirstParamFalseIsSendCmd(bNoCheckDeviceInfoBySendCmd, bIsCheckDevInfoProceedNotEmpty, bIsIgnoreUpgrading);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return bRet;
        }

        /// <summary>
        /// The first argument reads opposite to its name. False means check the login through the
        /// VMS flags and log in again if needed. True skips that step, and it also keeps
        /// ReefreshNVRChannelInfo from querying channel abilities.
        /// </summary>
        public bool IsDevAvailablePsFirstParamFalseIsSendCmd(bool bNoCheckDeviceInfoBySendCmd, bool bIsCheckDevInfoProceedNotEmpty = true, bool bIsIgnoreUpgrading = false)
        {
            bool bRet = false, bIsNeedRefresh = false;
            int ret = 0;
            DevFlagsFromVMS objVMSDevFlag = null;
            try
            {
                // 若连接键值异常就不用在操作了。
                if (CynoNia.Model.WinApi.StringHelper.IsEmpty(ref _sDevUniqueKey))
                    return bRet;

                // 通道号值容错
                if (_nOperateChannel < 0)
                {
                    _nOperateChannel = 0;
                }
                if (_nOperateChannel > 64)
                {
                    _nOperateChannel = 64;
                }

                // 取得设备句柄：new object
                if (_objDeviceInfo == null || _bIsNeedRefreshDevInfos == true)
                {
                    _bIsNeedRefreshDevInfos = false;
                    bIsNeedRefresh = true;
                    _objDeviceInfo = CyvaRia.SDKHelper.DeviceInfosModule.FindDevice(_sDevUniqueKey);
                }

                // 需要发送命令校验时，若设备未登录则重新登录。
                if (!bNoCheckDeviceInfoBySendCmd)
                {
                    _objDeviceInfo?.GetDevFlagsFromVMS(ref objVMSDevFlag);

                    // A new login is attempted when the flags are missing, when the device is
                    // marked as logged out, or when its login handle equals uint.MaxValue.
                    // GuardDeviceLogin's result replaces the cached DeviceInfo, and ret is passed
                    // to it by ref.
                    if (objVMSDevFlag == null || objVMSDevFlag._bIsLogout || objVMSDevFlag.LoginHandle == uint.MaxValue)
                    {
                        _objDeviceInfo = CyvaRia.SDKHelper.DeviceInfoManager.GuardDeviceLogin(_sDevUniqueKey, ref ret);
                    }
                }

                // Both checks take the field by ref and can replace it. Only the first check
                // receives bIsIgnoreUpgrading; the second only requires a non-null DeviceInfo.
                if (bIsCheckDevInfoProceedNotEmpty)
                {
                    if (!DeviceInfo.CheckDevInfoIfCanProceed(ref _objDeviceInfo, out ret, bIsIgnoreUpgrading))
                        return bRet;
                }
                else
                {
                    if (!DeviceInfo.CheckDevInfoNotNull(ref _objDeviceInfo))
                        return bRet;
                }

                // 初始状态下值已经取得，为了优化速度，操作时不再重新获取根能力集合。
                if (bIsNeedRefresh)
                {
                    _objDeviceInfo?.GetDeviceAbilities(ref _objDeviceRootAbilities);
                    _objDeviceInfo?.GetDevFlagsFromVMS(ref objVMSDevFlag);
                    // Missing VMS flags count as NVR here, the opposite of the field's default, so
                    // the channel refresh below runs.
                    _IsOperatingIPC = objVMSDevFlag != null ? VMSDevType.VMS_DEV_IPC == objVMSDevFlag._nVMSDevType : false;
                    // IPC 时清除通道能力并取得 Model 类型。
                    if (_IsOperatingIPC)
                    {
                        // For an IPC, the channel abilities are dropped and the model comes from
                        // the database record. If that record is missing, _nModel keeps its
                        // previous value.
                        _objNVRChanAbilities = null;
                        DevInfoInDb objInfoInDb = null;
                        _objDeviceInfo?.GetDevInfoInDb(ref objInfoInDb);
                        if (objInfoInDb != null)
                        {
                            _nModel = objInfoInDb.Model;
                        }
                    }
                }

                // 取得通道信息（NVR 时刷新）
                if (!_IsOperatingIPC)
                    RefreshNVRChanAbilities(bNoCheckDeviceInfoBySendCmd);

                bRet = true;
                return bRet;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            finally
            {
                try
                {
                    // The finally block also runs after the early returns above. Every false
                    // result, including an empty key or a caught exception, therefore resets the
                    // model, the type flags, the root abilities and the channel data, and forces a
                    // fresh lookup on the next call. _objDeviceInfo itself is kept.
                    _IsOperatingDevCanProceed = bRet;
                    // 无论哪个环节失败，都要重新从VMS取设备句柄重新初始化
                    if (!bRet)
                    {
                        _bIsNeedRefreshDevInfos = true;
                        _bIsNeedRefreshDevChanInfos = true;
                        _nModel = 0;
                        _bNVRChanIsNorvenixIPCNHasAbilities = false;
                        _IsOperatingIPC = true;
                        _objDeviceRootAbilities = null;
                        _objNVRChannelInfo = null;
                        _objNVRChanAbilities = null;
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
            }
            return bRet;
        }

        /// <summary>
        /// Needs both the base infos and the root abilities from the cached device; if either is
        /// missing, it returns and leaves the channel fields unchanged. It always reads the cached
        /// channel info and abilities. GetSelectedNVRChanAbilities runs only when commands are
        /// allowed, the channel is marked as stale and the device reports the channel as refreshed.
        /// Through its ref arguments it can replace the device, the channel info and the abilities,
        /// and it sets the channel flag directly.
        /// </summary>
        private void ReefreshNVRChannelInfo(bool bNoCheckDeviceInfoBySendCmd = true)
        {
            try
            {
                BaseInfosFromDev objBaseInfosFromDev = null;
                _objDeviceInfo?.GetBaseInfosFromDev(ref objBaseInfosFromDev);
                DeviceAbilities objDeviceAbilities = null;
                _objDeviceInfo?.GetDeviceAbilities(ref objDeviceAbilities);
                if (objBaseInfosFromDev == null || objDeviceAbilities == null)
                    return;

                _objNVRChannelInfo = objBaseInfosFromDev.GetNVRChanInfos(_nOperateChannel);
                DeviceAbilities objNVRChanAbilities = null;
                bool bIsChanRefreshed = false;

                objBaseInfosFromDev.IsNVRChanHasRefreshedAbility(_nOperateChannel, out bIsChanRefreshed, out objNVRChanAbilities);
                if (!bNoCheckDeviceInfoBySendCmd && _bIsNeedRefreshDevChanInfos && bIsChanRefreshed == true)
                    CyvaRia.SDKHelper.DeviceInfoManager.GetSelectedNVRChanAbilities(
                        _nOperateChannel
                        , ref _objDeviceInfo
                        , ref objNVRChanAbilities
                        , ref _objNVRChannelInfo
                        , out _bNVRChanIsNorvenixIPCNHasAbilities
                        );
                else
                    _bNVRChanIsNorvenixIPCNHasAbilities = objDeviceAbilities._bNVRCanGetIPCAbilityFlag;

                // This assignment happens even when the value is null, so switching to a channel
                // without abilities clears the previous channel's abilities. _nModel changes only
                // when abilities exist.
                _objNVRChanAbilities = objNVRChanAbilities;

                if (objNVRChanAbilities != null)
                {
                    _nModel = objNVRChanAbilities._nNVRChanModel;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// A thin wrapper that passes the caller's command mode through.
        /// </summary>
        private void RefreshNVRChanAbilities(bool bNoCheckDeviceInfoBySendCmd)
        {
            try
            {
                ReefreshNVRChannelInfo(bNoCheckDeviceInfoBySendCmd);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Returns the base infos and also writes them to the ref argument. When the device or its
        /// base infos are missing, it returns null and leaves the ref argument unchanged. The
        /// sub-object getters below build on this method and behave the same way.
        /// </summary>
        public DevBaseInfos GetDevBaseInfos(ref DevBaseInfos objDevBaseInfos)
        {
            try
            {
                if (_objDeviceInfo == null || _objDeviceInfo?._objBaseInfos == null)
                    return null;

                objDevBaseInfos = _objDeviceInfo?._objBaseInfos;
                return _objDeviceInfo?._objBaseInfos;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return null;
        }
        /// <summary>
        /// Convenience overload that discards the extra UID value.
        /// </summary>
        public string GetMacOrNewCloudDevIdFromUid()
        {
            try
            {
                return GetMacOrNewCloudDevIdFromUid(out string sUIDTT3Value5);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return string.Empty;
        }
        public string GetMacOrNewCloudDevIdFromUid(out string sUIDTT3Value5)
        {
            sUIDTT3Value5 = string.Empty;
            try
            {
                // Returns an empty string unless the device, its UI status, its database record
                // and its VMS flags all exist. The VMS cloud-id flag is then passed to the
                // database record's own GetMacOrNewCloudDevIdFromUid.
                if (_objDeviceInfo == null 
                    || _objDeviceInfo?._objDevUIStatus == null)
                    return string.Empty;

                DevInfoInDb objDevInfoInDb = null;
                DevFlagsFromVMS objFromVMS = null;
                if (_objDeviceInfo == null
                    || null == _objDeviceInfo.GetDevInfoInDb(ref objDevInfoInDb)
                    || null == _objDeviceInfo.GetDevFlagsFromVMS(ref objFromVMS)
                    )
                    return string.Empty;

                return objDevInfoInDb.GetMacOrNewCloudDevIdFromUid(
                    objFromVMS._IsSupportCloudServerNewDevId
                    , out _
                    , out sUIDTT3Value5
                );
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns null only when the base infos are missing. Otherwise it returns whatever
        /// database record they hold, which can be null.
        /// </summary>
        public DevInfoInDb GetDevInfoInDb(ref DevInfoInDb objDevInfoInDb)
        {
            try
            {
                DevBaseInfos objDevBaseInfos = null;
                if (GetDevBaseInfos(ref objDevBaseInfos) == null)
                    return null;

                objDevInfoInDb = objDevBaseInfos._objInfoInDb;
                return objDevBaseInfos._objInfoInDb;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return null;
        }
        public DevInfoInAddView GetDevInfoInAddView(ref DevInfoInAddView objDevInfoInAddView)
        {
            try
            {
                DevBaseInfos objDevBaseInfos = null;
                if (GetDevBaseInfos(ref objDevBaseInfos) == null)
                    return null;

                objDevInfoInAddView = objDevBaseInfos._objInfoInAddView;
                return objDevBaseInfos._objInfoInAddView;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return null;
        }

        public DevFlagsFromVMS GetDevFlagsFromVMS(ref DevFlagsFromVMS objDevFlagsFromVMS)
        {
            try
            {
                DevBaseInfos objDevBaseInfos = null;
                if (GetDevBaseInfos(ref objDevBaseInfos) == null)
                    return null;

                objDevFlagsFromVMS = objDevBaseInfos._objDevFlagsFromVMS;
                return objDevBaseInfos._objDevFlagsFromVMS;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return null;
        }

        /// <summary>
        /// Returns false when the flags are unavailable, so an unresolved device reports no support
        /// for the new cloud id.
        /// </summary>
        public bool IsSupportCloudServerNewDevId()
        {
            try
            {
                DevFlagsFromVMS devFlagsFromVMS = null;
                GetDevFlagsFromVMS(ref devFlagsFromVMS);
                if (devFlagsFromVMS == null)
                    return false;

                return devFlagsFromVMS._IsSupportCloudServerNewDevId;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return false;
        }

        /// <summary>
        /// Unlike _IsOperatingIPC, which defaults to true, this reads the VMS flags at the time of
        /// the call and returns false when they are missing.
        /// </summary>
        public bool IsIPC()
        {
            try
            {
                DevFlagsFromVMS devFlagsFromVMS = null;
                GetDevFlagsFromVMS(ref devFlagsFromVMS);
                if (devFlagsFromVMS == null)
                    return false;

                return devFlagsFromVMS != null ? VMSDevType.VMS_DEV_IPC == devFlagsFromVMS._nVMSDevType : false;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return false;
        }

        /// <summary>
        /// Returns true only when the device supports the new cloud device id and its stored Uid
        /// counts as empty under StringHelper.IsEmptyUid. Missing flags or a missing database
        /// record give false.
        /// </summary>
        public bool IsSupportNewDevIdAndNeedPublishFirst()
        {
            try
            {
                DevFlagsFromVMS devFlagsFromVMS = null;
                GetDevFlagsFromVMS(ref devFlagsFromVMS);
                if (devFlagsFromVMS == null)
                    return false;

                DevInfoInDb objDevInfoInDb = null;
                GetDevInfoInDb(ref objDevInfoInDb);
                if(objDevInfoInDb == null)
                    return false;

                string sUid = objDevInfoInDb.Uid;
                return devFlagsFromVMS._IsSupportCloudServerNewDevId == true
                    && CynoNia.Model.WinApi.StringHelper.IsEmptyUid(ref sUid);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return false;
        }


        public BaseInfosFromDev GetBaseInfosFromDev(ref BaseInfosFromDev objBaseInfosFromDev)
        {
            try
            {
                DevBaseInfos objDevBaseInfos = null;
                if (GetDevBaseInfos(ref objDevBaseInfos) == null)
                    return null;

                objBaseInfosFromDev = objDevBaseInfos._objBaseInfosFromDev;
                return objDevBaseInfos._objBaseInfosFromDev;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return null;
        }

        public DevFlagsFromCloud GetDevFlagsFromCloud(ref DevFlagsFromCloud objDevFlagsFromCloud)
        {
            try
            {
                DevBaseInfos objDevBaseInfos = null;
                if (GetDevBaseInfos(ref objDevBaseInfos) == null)
                    return null;

                objDevFlagsFromCloud = objDevBaseInfos._objDevFlagsFromCloud;
                return objDevBaseInfos._objDevFlagsFromCloud;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return null;
        }

        /// <summary>
        /// Reads the abilities straight from DeviceInfo, not from the _objDeviceRootAbilities
        /// field.
        /// </summary>
        public DeviceAbilities GetDeviceAbilities(ref DeviceAbilities objDeviceAbilities)
        {
            try
            {
                if (_objDeviceInfo == null || _objDeviceInfo?._objAbilities == null)
                    return null;

                objDeviceAbilities = _objDeviceInfo?._objAbilities;
                return _objDeviceInfo?._objAbilities;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return null;
        }
        public DevUIRelatedStatus GetDevUIRelatedStatus(ref DevUIRelatedStatus objDevUIRelatedStatus)
        {
            try
            {
                if (_objDeviceInfo == null || _objDeviceInfo?._objDevUIStatus == null)
                    return null;

                objDevUIRelatedStatus = _objDeviceInfo?._objDevUIStatus;
                return _objDeviceInfo?._objDevUIStatus;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return null;
        }
        /// <summary>
        /// Returns null unless the UI status object is present. Otherwise it returns the device's
        /// dynamic values object, which can itself be null.
        /// </summary>
        public DevDynamicDatas GetDevDynamicDatas(ref DevDynamicDatas objDevDynamicDatas)
        {
            try
            {
                if (_objDeviceInfo == null || _objDeviceInfo?._objDevUIStatus == null)
                    return null;

                objDevDynamicDatas = _objDeviceInfo?._objDynValues;
                return _objDeviceInfo?._objDynValues;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return null;
        }
    };
}
