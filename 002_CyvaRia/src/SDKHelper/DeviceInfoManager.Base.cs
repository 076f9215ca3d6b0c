/*
 * Links a device's cached base-info record to login, database persistence and capability queries.
 * UpdateDevInfoToDatabase writes flagged changes through a delegate and then clears the flags.
 * GetSelectedNVRChanAbilities fetches abilities for one NVR channel and caches them, under a lock
 * owned by the base-info object. WaitDeviceReconnected logs a device out after an upgrade, polls
 * until it counts as online again, and may then start playback. Every method catches its
 * exceptions and passes them to ExceptionHelper.ExceptionParser instead of throwing.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Runtime.Remoting.Messaging;
using System.Threading;
using System.Windows;
using CyvaRia.SDKHelper;
using CynoNia.Defines;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using Newtonsoft.Json;
using VMSDatabase.Model.Database;

namespace CyvaRia.SDKHelper
{
    partial class DeviceInfoManager
    {
        /// <summary>
        /// 统一处理获取并更新数据至数据库
        /// </summary>
        private static void UpdateDevInfoToDatabase(bool bIsCallAtGetDeviceInfo, LoginUsageType nLoginUsageType,
            ref DevBaseInfos objDevBaseInfo)
        {
            try
            {
                DevInfoInDb oDevInfoInDb;
                DevInfoInAddView devInfoInAddView;
                DevFlagsFromVMS objDevFlagsFromVMS;
                BaseInfosFromDev objBaseInfosFromDev;
                DevFlagsFromCloud objCloudFlags;
                // GetDevBaseInfoItems splits the composite record into its parts; when it fails,
                // nothing is written.
                if (!DevBaseInfos.GetDevBaseInfoItems(ref objDevBaseInfo, out oDevInfoInDb, out devInfoInAddView, out objDevFlagsFromVMS,
                        out objBaseInfosFromDev, out objCloudFlags))
                {
                    return;
                }
                //把新生成的设备唯一KEY更新至数据库，后续SOAP接口也会拿它做K
                if (objDevFlagsFromVMS._bIsNewUniqueKeySet ||
                    objDevFlagsFromVMS._bOtherNeedUpgradeToDbSet)
                {
                    // Only this login usage type writes to the database. For any other type the
                    // flags stay set, so a later call can still persist the change.
                    if (nLoginUsageType == LoginUsageType.Module8080LoginModule8081SoapLogin)
                    {
                        var bIsCalledBySaveSetting = false;
                        // The save-setting argument is false and the last argument is an empty
                        // string. The flags below are cleared whether or not a handler is
                        // attached.
                        HandleUpdateDevInfoToDbFun?.Invoke(bIsCalledBySaveSetting, bIsCallAtGetDeviceInfo, ref objDevBaseInfo, string.Empty);
                        // Clearing each flag after the write keeps the next call from writing the
                        // same change again.
                        if (objDevFlagsFromVMS._bIsNewUniqueKeySet)
                        {
                            objDevFlagsFromVMS._bIsNewUniqueKeySet = false;
                        }
                        if (objDevFlagsFromVMS._bOtherNeedUpgradeToDbSet)
                        {
                            objDevFlagsFromVMS._bOtherNeedUpgradeToDbSet = false;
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
        /// For NVR multi channels
        /// </summary>
        public static bool GetSelectedNVRChanAbilities(int nSelectedChannel, ref DeviceInfo objDeviceInfo,
            ref DeviceAbilities objNVRChanAbilities, ref NVRChannelInfo objNVRChanInfo, out bool bNVRChanIsNorvenixIPCNHasAbilities)
        {
            // The out flag is set first, so every return path, including the exception paths,
            // reports false unless a per-channel query is reached.
            bNVRChanIsNorvenixIPCNHasAbilities = false;
            try
            {
                DeviceAbilities nvrAbilities = null;
                objDeviceInfo.GetDeviceAbilities(ref nvrAbilities);
                BaseInfosFromDev objBaseInfosFromDev = null;
                objDeviceInfo.GetBaseInfosFromDev(ref objBaseInfosFromDev);
                // Missing abilities or base info count as failure (false). This differs from the
                // case below where no per-channel query is needed, which returns true.
                if (nvrAbilities == null || objBaseInfosFromDev == null)
                {
                    return false;
                }
                // Per-channel abilities are only fetched when the NVR reports it can query them
                // and the channel's devType is 1. Otherwise true is returned with the out flag
                // still false.
                if (!nvrAbilities._bNVRCanGetIPCAbilityFlag || objNVRChanInfo == null ||
                    objNVRChanInfo.devType != 1
                   )
                {
                    return true;
                }
                bNVRChanIsNorvenixIPCNHasAbilities = true;
                // The lock covers the cache check, the device query and the cache refresh, so two
                // threads can't both fetch and store the same channel at once.
                lock (objBaseInfosFromDev?._objNVRChildAbilitiesLock)
                {
                    try
                    {
                        // Cached abilities come back through the out parameter. A device query is
                        // only made when the channel has not been refreshed yet.
                        if (!objBaseInfosFromDev.IsNVRChanHasRefreshedAbility(nSelectedChannel, out bool bIsNVRChanHasIPC,
                                out objNVRChanAbilities))
                        {
                            if (objNVRChanAbilities == null)
                            {
                                objNVRChanAbilities = new DeviceAbilities();
                            }
                            // Calls the overload with true and the channel number. Only a result
                            // of 0 updates the cache.
                            if (GetDeviceAbilities(LoginUsageType.Module8080LoginModule8081SoapLogin,
                                    ref objDeviceInfo._objBaseInfos,
                                    ref objNVRChanAbilities, true, nSelectedChannel) == 0)
                            {
                                if (objNVRChanAbilities != null)
                                {
                                    objBaseInfosFromDev.RefreshNVRChanAbility(nSelectedChannel, ref objNVRChanAbilities);
                                }
                            }
                        }
                        // The channel model is copied whether the abilities came from the cache or
                        // from a fresh query.
                        if (objNVRChanAbilities != null && objNVRChanInfo != null)
                        {
                            objNVRChanInfo.model = objNVRChanAbilities._nNVRChanModel;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Because this catch sits inside the lock, a failure during the query
                        // still lets the method return true.
                        ExceptionHelper.ExceptionParser(false, ref ex, true);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return false;
        }

        /// <summary>
        /// 等待设备完成固件升级重启并能连上,并自动停止读取视频流直到成功或超时
        /// </summary>
        public static bool WaitDeviceReconnected(bool bHasGuardLoginModule, bool bIsDevWillReboot, string sDevUniqueKey,
            ref int nDeviceUpgradeResult, ref string sDeviceUpgradeNotification, ref DevBaseInfos objDevBaseInfo, int nWaitMinutes = 10)
        {
            var bFlagSucc = false;
            DevFlagsFromVMS objDevFlagsFromVMS = null;
            try
            {
                //重启获取设备基本数据
                DevInfoInDb oDevInfoInDb;
                DevInfoInAddView devInfoInAddView;
                BaseInfosFromDev objBaseInfosFromDev;
                DevFlagsFromCloud objCloudFlags;
                if (!DevBaseInfos.GetDevBaseInfoItems(ref objDevBaseInfo, out oDevInfoInDb, out devInfoInAddView,
                    out objDevFlagsFromVMS, out objBaseInfosFromDev, out objCloudFlags))
                {
                    return bFlagSucc;
                }
                // Read before LogoutDevice is called; it decides whether the 15-second wait below
                // applies.
                bool bHasNotLogouted = !objDevFlagsFromVMS._bIsLogout;
                //设备不会立即注销,休眠缩短等待时间
                Thread.Sleep(1000);
                LogoutDevice(LoginMode.Final, sDevUniqueKey, true, true, false);
                //在线断开则等待
                if (bHasNotLogouted)
                {
                    // A device that was online gets 15 extra seconds to go down before polling
                    // starts, on top of the 1-second sleep above.
                    Thread.Sleep(15000);
                }
                // With the default of 10 minutes the loop polls about once a second until this
                // deadline or the first success.
                var dtReconnect = DateTime.Now.AddMinutes(nWaitMinutes);
                while (dtReconnect.CompareTo(DateTime.Now) >= 0 && !bFlagSucc)
                {
                    try
                    {
                        // Without a guard login module the first pass succeeds. With one, the loop
                        // waits until _bIsLogout is cleared, which this loop does not do itself.
                        if (!bHasGuardLoginModule || bHasGuardLoginModule && !objDevFlagsFromVMS._bIsLogout)
                        {
                            UpdateDevNetInfos(ref objDevBaseInfo, true);
                            bFlagSucc = true;
                            // The upgrade result is reset to 0 and the notification cleared only
                            // when the new-version flag is set.
                            if (objDevFlagsFromVMS._bIsNewDeviceVersionUpgraded)
                            {
                                nDeviceUpgradeResult = 0;
                                sDeviceUpgradeNotification = string.Empty;
                            }
                            break;
                        }
                        Thread.Sleep(1000);
                    }
                    catch (Exception ex)
                    {
                        // A failed poll is logged and the loop keeps going until the deadline.
                        ExceptionHelper.ExceptionParser(false, ref ex, true);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            finally
            {
                //代表设备升级成功重新上线开始观看
                try
                {
                    // Kept in finally so playback is considered on every exit. When the base-info
                    // split failed, bFlagSucc is false, so the null flags object is never touched.
                    if (bFlagSucc && objDevFlagsFromVMS._nVMSDevType == VMSDevType.PrimaryDevice)
                    {
                        HandlePlayDirectlyFun?.Invoke(VMSTaskType.PlayDirectlyAfterIPCConnSuccess, sDevUniqueKey);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }
            return bFlagSucc;
        }

        /// <summary>
        /// Logs in by unique key, then fills the device's own abilities object in place. Returns 0
        /// on success and a nonzero code otherwise; nRet starts at 1, so an exception before login
        /// sets it yields 1.
        /// </summary>
        public static int GetDeviceAbilities(string sDevUniqueKey)
        {
            int nRet = 1;
            try
            {
                var objDeviceInfo = GuardDeviceLogin(sDevUniqueKey, ref nRet, LoginMode.Final, false, false);
                if (nRet != 0)
                {
                    return nRet;
                }
                if (objDeviceInfo == null)
                {
                    // A fixed error code is returned when login reports 0 but yields no device
                    // object.
                    return 267386882;
                }
                // Passes false and 255 as the channel argument, unlike the per-channel call above,
                // which passes true and a channel index.
                nRet = GetDeviceAbilities(LoginUsageType.Module8080LoginModule8081SoapLogin,
                    ref objDeviceInfo._objBaseInfos, ref objDeviceInfo._objAbilities, false, 255);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return nRet;
        }

    }
}
