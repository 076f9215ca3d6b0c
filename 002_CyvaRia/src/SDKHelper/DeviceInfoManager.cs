/*
 * Logs a device in through the SDK layer and records the resulting handles and flags on the
 * device's shared state objects. GuardDeviceLogin finds the device and checks publish-mode
 * preconditions, dormancy and the allowed login time. It then takes the device's login mutex in
 * GuardLoginHandlesInsideMutex and runs GuardLoginHandlesEx. That method picks a route (UID, LAN
 * IP, DDNS or full info) with GetLoginMethod, creates an SDK handle when no live one can be
 * reused, and passes the handle to LoginDetailLogic for the blocking login call. LoginDetailLogic
 * stores the handle in the publish or play slot of DevFlagsFromVMS, updates the route-preference
 * bits on the database record, and destroys handles whose login failed; on success it runs
 * DoOtherLogicAtLogin. Results travel back as int codes, and most exceptions are logged and
 * swallowed, so the caller gets whatever code was held at the throw.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using CyvaRia.ChildProc;
using CyvaRia.Defines;
using CyvaRia.Protocol.Defines;
using CynoNia.Defines;
using CynoNia.Defines.CloudDefines;
using CynoNia.Defines.DeviceDefines;
using CynoNia.Model.Log;
using CynoNia.Model.Wins;
using CynoNia.Model.Cloud;
using CynoNia.SDK;
using CynoNia.Model.WinApi;
using CyvaRia.Model.Device.Child;
using CyvaRia.Model.Device;
using VMSDatabase.Model.Database;
using CyvaRia.SDKHelper.DeviceSetupBusiness;

namespace CyvaRia.SDKHelper
{
    // 底层操作设备登录，初始化等相关业务SDK交互的中间类
    public partial class DeviceInfoManager
    {
        /// <summary>
        /// Result codes that the login paths below write into nResult, next to the ErrorHead codes
        /// and SDK result values that callers also compare against.
        /// </summary>
        private const int LoginResultDefaultFailed = 1;
        private const int LoginResultNotAllowed = 6;
        private const int LoginResultNoPermission = 16;
        /// <summary>
        /// GuardDeviceLogin returns this code with the device, without attempting a login, when the
        /// VMS flags ask for dormancy.
        /// </summary>
        private const int LoginResultDormant = 267386883;
        private const int LoginResultExceptionBeforeSdk = 267386884;
        /// <summary>
        /// GuardLoginHandlesEx's finally block puts this in place of any failed result when
        /// GetLoginMethod reported a repeated UID, and marks the account as erroneous.
        /// </summary>
        private const int LoginResultUidLoginFailed = 267386886;

        /// <summary>
        /// 登录设备，结果通过nResult返回
        /// </summary>
        /// <param name="sDevUniqueKey">设备唯一标识</param>
        /// <param name="nResult">登录结果</param>
        /// <returns></returns>
        public static DeviceInfo GuardDeviceLogin(string sDevUniqueKey, ref int nResult, LoginMode nLoginMode = LoginMode.LoginForPlay, bool bIsIgnoreDeleteToLogin = false, bool bIsCallAtUpgrade = false)
        {
            // The device is returned even on most failure paths, so callers can read it together
            // with nResult. Null comes back only when the device is not found, its base items
            // cannot be split out, or an account change is pending.
            DeviceInfo objOriginalDev = null;

            try
            {
                // Starts as the SDK-call-failed code, so every early return before a real login
                // attempt carries a failure.
                nResult = CynoNia.ErrorHead.X_CallSdkApiFailedHead;

                objOriginalDev = DeviceInfosModule.FindDevice(sDevUniqueKey);
                if (objOriginalDev == null)
                {
                    return null;
                }

                DevInfoInDb objInfoInDb = null;
                DevInfoInAddView objInfoInAddView = null;
                DevFlagsFromVMS objFlagsFromVMS = null;
                BaseInfosFromDev objInfoFromDev = null;
                DevFlagsFromCloud objFlagsFromCloud = null;

                // Splits the device into its database, add-view, VMS-flag, device and cloud parts.
                // bIsIgnoreDeleteToLogin is passed along so that a device marked deleted can still
                // be resolved when the caller asks for it.
                if (!DeviceInfosModule.GetDevBaseInfoItems(null, ref objOriginalDev, out objInfoInDb, out objInfoInAddView, out objFlagsFromVMS, out objInfoFromDev, 
                    out objFlagsFromCloud, bIsIgnoreDeleteToLogin))
                {
                    return null;
                }

                uint nLoginHandle = uint.MaxValue;
                bool bIsLogout = true;
                // Reads the handle currently held for this mode: the publish slot for
                // LoginForPublish and the play slot for every other mode, LoginForPlayPublish
                // included.
                ChooseLoginMode(nLoginMode, ref objFlagsFromVMS, out bIsLogout, out nLoginHandle);

                bool bDoNeedLogout = false;
                // LoginForPlayPublish depends on an existing play login. The play-slot handle must
                // be in _dicLoginedHandleFlags with the value true, unless the usage type is
                // AppendVerifyInfoToDev.
                if (nLoginMode is LoginMode.LoginForPlayPublish)
                {
                    bDoNeedLogout = true;
                    ConcurrentDictionary<uint, bool> dicLoginedHandleFlags = objFlagsFromVMS._dicLoginedHandleFlags;
                        
                    // (注意)这里登录publish里. 那种情况(重置前 or 重置网页跳转的时候)会带时间戳的参数和密码，从而使账号异常转改为登录
                    if (objOriginalDev._bIsNeedChgUserOrPwd)
                    {
                        nResult = CynoNia.ErrorHead.LoginDetectedIncorrectNameOrPwdHead;
                        return null;
                    }
                    else if (nLoginHandle == uint.MaxValue || !dicLoginedHandleFlags.ContainsKey(nLoginHandle) || dicLoginedHandleFlags[nLoginHandle] is false)
                    {
                        if (objFlagsFromVMS._nLoginUsageType != LoginUsageType.AppendVerifyInfoToDev)
                        {
                            nResult = CynoNia.ErrorHead.LoginForPlayPublish_NoLoginForPlayHandleAtXth;
                            return null;
                        }
                    }

                    // (注意) c2e 这里付出的代价逻辑上：避免后期做了sdk的优化需要做同步改动
                    if (objOriginalDev._objBaseInfos.IsNorvenixC2E())
                    {
                        // Switching the mode to LoginForPlay makes the check further below return
                        // success at once, so this device type reuses the play login and opens no
                        // handle of its own.
                        nLoginMode = LoginMode.LoginForPlay;
                    }
                }

                // The pending-account-change guard also applies to append-verify usage in every
                // mode, not only in the publish branch above.
                if (objFlagsFromVMS._nLoginUsageType == LoginUsageType.AppendVerifyInfoToDev && objOriginalDev._bIsNeedChgUserOrPwd)
                {
                    nResult = CynoNia.ErrorHead.LoginDetectedIncorrectNameOrPwdHead;
                    return null;
                }

                // Dormancy is checked before the time window. Both return the device, not null,
                // with a code that is not the success code.
                if (objFlagsFromVMS.IsNeedToExcuteDormant())
                {
                    nResult = LoginResultDormant;
                    return objOriginalDev;
                }
                else if (!objFlagsFromVMS.IsAllowTimeToLogin())
                {
                    nResult = LoginResultNotAllowed;
                    return objOriginalDev;
                }
                else if (bDoNeedLogout is true && nLoginMode is LoginMode.LoginForPlay)
                {
                    nResult = CynoNia.ErrorHead.X_ResultSucceedHead;
                    return objOriginalDev;
                }

                bool bIsNeedLogout = true;
                // The returned flag decides whether the stored handle slot is cleared below. If
                // the call writes the incorrect-name-or-password code, the login stops here with
                // null.
                bIsNeedLogout = CheckLoginHandleContainMutex(nLoginMode, objOriginalDev._bIsNeedChgUserOrPwd, ref nResult, ref objOriginalDev);

                if (nResult == CynoNia.ErrorHead.LoginDetectedIncorrectNameOrPwdHead)
                {
                    return null;
                }

                // Clearing the slot to uint.MaxValue makes GuardLoginHandlesEx create a new SDK
                // handle instead of reusing the stored one.
                if (bIsNeedLogout)
                {
                    if (nLoginMode is LoginMode.LoginForPublish)
                    {
                        objFlagsFromVMS.PublishLoginHandle = uint.MaxValue;
                    }
                    else
                    {
                        objFlagsFromVMS.LoginHandle = uint.MaxValue;
                    }
                }

                // An optional hook may update the UID in the base infos before the route is
                // chosen. The null-conditional call skips it when no hook is set.
                HandleCheckNewUIDFromCloudFun?.Invoke(ref objOriginalDev._objBaseInfos);
                // The usage type comes from the VMS flags, not from the caller. It decides the
                // credentials, the SDK create command and the login timeout further down.
                nResult = GuardLoginHandlesInsideMutex(nLoginMode, ref objOriginalDev, ref objInfoInDb, bIsIgnoreDeleteToLogin, objFlagsFromVMS._nLoginUsageType);
                if (nResult != CynoNia.ErrorHead.X_ResultSucceedHead)
                {
                    return objOriginalDev;
                }

                // Upgrade callers skip CheckDevInfoIfCanProceed, so its output cannot overwrite
                // the result of a login made during an upgrade.
                if (!bIsCallAtUpgrade)
                {
                    if (!DeviceInfo.CheckDevInfoIfCanProceed(ref objOriginalDev, out nResult, false))
                    {
                        return objOriginalDev;
                    }
                }

            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed. nResult keeps the code it held when the
                // throw happened.
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return objOriginalDev;
        }

        private static int GuardLoginHandlesInsideMutex(LoginMode nLoginMode, ref DeviceInfo objDeviceInfo, ref DevInfoInDb objDevInfoInDb, bool bIsIgnoreDeleteToLogin = false, LoginUsageType nLoginUsageType = LoginUsageType.LoginForPublish)
        {
            // Returned unchanged when the guarded block throws before GuardLoginHandlesEx assigns
            // a result.
            int nResult = LoginResultDefaultFailed;

            try
            {
                // A missing device or database record fails before the mutex is touched.
                if (objDeviceInfo == null || objDevInfoInDb == null)
                {
                    return CynoNia.ErrorHead.X_CallSdkApiFailedHead;
                }

                // Login and logout for one device are serialised on its _mutexLoginRelated. The
                // using block disposes the helper on every exit, including the early returns
                // inside.
                using (MutexHelper mutexHelper = new MutexHelper(ref objDeviceInfo._mutexLoginRelated))
                {
                    try
                    {
                        // Waits at most MaxLockingTime_10S. On timeout the call reports that
                        // another process is logging the device in or out, without trying to log
                        // in.
                        if (!mutexHelper.WaitOne(MutexDefines.MaxLockingTime_10S))
                        {
                            return CynoNia.ErrorHead.X_OtherProcLoginingOrLogouting;
                        }

                        // Deletion is checked after the lock is taken, so a delete that finished
                        // during the wait is still seen.
                        if (bIsIgnoreDeleteToLogin is false && objDeviceInfo._bIsDeleted)
                        {
                            return CynoNia.ErrorHead.X_CallSdkApiFailedHead;
                        }

                        // Passing false for bUsrInputDifferentAccount lets a live stored handle be
                        // reused. The account-error flag it sets feeds the database update that
                        // follows.
                        nResult = GuardLoginHandlesEx(false, nLoginMode, nLoginUsageType, ref objDeviceInfo._objBaseInfos, ref objDeviceInfo._objAbilities,
                            ref objDeviceInfo._bIsNeedChgUserOrPwd);

                        // 这个涉及修改DB
                        DeviceInfosModule.SetDevAccountNeedModify(objDevInfoInDb.DevMapUniqueKey, nResult == CynoNia.ErrorHead.LoginDetectedIncorrectNameOrPwdHead || objDeviceInfo._bIsNeedChgUserOrPwd);

                    }
                    catch (Exception ex)
                    {
                        ExceptionHelper.ExceptionParser(false, ref ex);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return nResult;
        }

        # region 设备login里用到的util
        /// <summary>
        /// 获取是否有相同登录UID
        /// </summary>
        /// <param name="bHasDetectedUidRepeated"></param>
        /// <param name="listLoginUid"></param>
        /// <returns></returns>
        public static bool GetTUIDList(string sUid, out bool bHasDetectedUidRepeated, out List<string> listLoginUid)
        {
            // The outputs are set to "no repeat" and a null list first, so callers see those
            // values when the helper throws.
            bHasDetectedUidRepeated = false;
            listLoginUid = null;
            try
            {
                // Shares the class-wide _dicRepeatMacOrUidInfos cache with the helper by ref, so a
                // lookup here works on the same data that JudgeNUseCorrectUid refreshes.
                return IVYCloudCommonHelper.CheckIfRepeatedUidAtNoDevMac(sUid, ref _dicRepeatMacOrUidInfos, out bHasDetectedUidRepeated, out listLoginUid);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return false;
        }

        /// <summary>
        /// 判定设置信息是否需要修改（UID）并且获取有效的Uid
        /// </summary>
        /// <param name="sLoginUid"></param>
        /// <returns></returns>
        public static bool JudgeNUseCorrectUid(bool bIsResetToEmptyAtRepeatedUid,  ref DevInfoInDb objDevInfoInDb, out bool bHasDetectedUidRepeated, out string sLoginUid, bool bIsNeedCutUid = true, bool bIsRefreshImmediately = false)
        {
            // Defaults to no repeat and an empty UID, so a throw leaves these values along with
            // the false return.
            bHasDetectedUidRepeated = false;
            sLoginUid = string.Empty;

            try
            {
                // The repeat-UID cache fields (timestamp, refresh interval, decoded cloud data and
                // the MAC and UID index dictionaries) are passed by ref. The helper can update
                // them in place for every caller of this method and of GetLoginMethod.
                return IVYCloudCommonHelper.JudgeNUseCorrectUid(bIsResetToEmptyAtRepeatedUid, ref _nCurrentRepeatedUidDataTimeStamp, ref _objLocalRepeatedUidRefreshInterval, ref _objDecodedCloudRepeatUidInfo, 
                    ref _dicRepeatMacOrUidInfos, ref _dicRepeatedMacToIndexs, ref _dicRepeatedUidToIndexs, ref objDevInfoInDb, out bHasDetectedUidRepeated, out sLoginUid, bIsNeedCutUid, bIsRefreshImmediately);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return false;
        }

        /// <summary>
        /// 判断采用哪种登录方式
        /// </summary>
        /// <returns></returns>
        private static bool GetLoginMethod(bool bCanUseAsLocalDevice, LoginUsageType nLoginUsageType, ref DevInfoInDb objDevInfoInDb, ref ALVOVIA_URL objALVOVIA_URL,
            out DevLoginMethod nDevLoginMethod, out string sLoginUid, out bool bHasDetectedUidRepeated, bool bIsResetToEmptyAtRepeatedUid)
        {
            // Stays false unless the route chosen at the end has at least one usable address or
            // UID.
            bool bResult = false;

            nDevLoginMethod = DevLoginMethod.IPLogin;
            sLoginUid = string.Empty;
            bHasDetectedUidRepeated = false;
            try
            {
                // Only the outputs are used and the boolean return is ignored. The UID is
                // requested cut, without forcing an immediate refresh.
                IVYCloudCommonHelper.JudgeNUseCorrectUid(bIsResetToEmptyAtRepeatedUid, ref _nCurrentRepeatedUidDataTimeStamp, ref _objLocalRepeatedUidRefreshInterval, ref _objDecodedCloudRepeatUidInfo,
                    ref _dicRepeatMacOrUidInfos, ref _dicRepeatedMacToIndexs, ref _dicRepeatedUidToIndexs, ref objDevInfoInDb, out bHasDetectedUidRepeated, out sLoginUid, true, false);
                string sUidTrimedTail;
                // The tail is cut again on the returned UID, and the trimmed value replaces it for
                // everything below.
                StringHelper.CutTheUidTail(sLoginUid, out sUidTrimedTail);
                sLoginUid = sUidTrimedTail;

                // Each route counts as available only when its value is non-null and non-empty.
                bool bCanUseUid = sLoginUid != null && sLoginUid.Length > 0;
                bool bCanUseDdns = objDevInfoInDb.DdnsIP != null && objDevInfoInDb.DdnsIP.Length > 0;
                bool bCanUseLan = objDevInfoInDb.IP != null && objDevInfoInDb.IP.Length > 0;

                // 最开始这样考虑是为了能确保如果UID连接不到，LAN可以接管 ，但确实获取时多次获取
                if (bCanUseLan)
                {
                    // LAN takes precedence when both a LAN and a DDNS address are stored. Ports
                    // are cast to ushort.
                    objALVOVIA_URL.szUrl = objDevInfoInDb.IP;
                    objALVOVIA_URL.usPort = (ushort)objDevInfoInDb.Port;
                }
                else if (bCanUseDdns)
                {
                    objALVOVIA_URL.szUrl = objDevInfoInDb.DdnsIP;
                    objALVOVIA_URL.usPort = (ushort)objDevInfoInDb.DdnsPort;
                }

                // LoginDetailLogic writes these two bits in DevOtherAbility after failed logins,
                // so earlier failures steer this choice. Example: preference bit set, retry bit
                // set and a DDNS address present gives DDNSLogin. Preference bit set with the
                // retry bit clear gives IPLogin. Preference bit clear gives UIDLogin.
                bool bUseLanOrDdns = NumberHelper.GetBitValue((int)objDevInfoInDb.DevOtherAbility, (ushort)DevLoginMethodBit.PriorTryDdnsDomainOrIp);
                bool bUseDdns = NumberHelper.GetBitValue((int)objDevInfoInDb.DevOtherAbility, (ushort)DevLoginMethodBit.DdnsRetryFlag);

                nDevLoginMethod = bUseLanOrDdns ? (bUseDdns && bCanUseDdns ? DevLoginMethod.DDNSLogin : DevLoginMethod.IPLogin) : DevLoginMethod.UIDLogin;

                // Append-verify usage turns any other route into a LAN IP login whenever an IP is
                // stored.
                if (nLoginUsageType is LoginUsageType.AppendVerifyInfoToDev && nDevLoginMethod is not DevLoginMethod.IPLogin)
                {
                    if (bCanUseLan)
                    {
                        nDevLoginMethod = DevLoginMethod.IPLogin;
                    }
                }

                // A UID route becomes an IP login for a device usable as local that has a LAN
                // address. It becomes FullInfo when no UID is available.
                if (nDevLoginMethod is DevLoginMethod.UIDLogin)
                {
                    if (bCanUseAsLocalDevice && bCanUseLan is true)
                    {
                        nDevLoginMethod = DevLoginMethod.IPLogin;
                    }
                    else if (!bCanUseUid)
                    {
                        nDevLoginMethod = DevLoginMethod.FullInfo;
                    }
                }

                // This normalises the address routes to whichever address actually exists. For
                // example, OnlyUseLAN with no IP but a DDNS address becomes OnlyUseDDNS, and with
                // neither address it becomes NotDecided. OnlyUseDDNS (chosen above only when a DDNS
                // address exists) stays DDNS even when an IP is stored too.
                if (nDevLoginMethod is DevLoginMethod.IPLogin or DevLoginMethod.DDNSLogin)
                {
                    nDevLoginMethod = !bCanUseLan && !bCanUseDdns ?
                        DevLoginMethod.FullInfo : (!bCanUseLan || nDevLoginMethod is DevLoginMethod.DDNSLogin ? DevLoginMethod.DDNSLogin: DevLoginMethod.IPLogin);
                }

                // The final route decides the result and clears the fields that route does not
                // use, so the SDK gets either a UID or an address.
                switch (nDevLoginMethod)
                {
                    case DevLoginMethod.FullInfo:
                        // FullInfo keeps both the UID and any address set above, and succeeds when
                        // any of the three is available.
                        if (bCanUseUid || bCanUseDdns || bCanUseLan)
                        {
                            bResult = true;
                        }
                        break;

                    case DevLoginMethod.UIDLogin:
                        // A UID login clears the URL so that only the UID reaches the create call.
                        objALVOVIA_URL.szUrl = string.Empty;
                        if (bCanUseUid)
                        {
                            bResult = true;
                        }
                        break;

                    case DevLoginMethod.IPLogin:
                        // IP and DDNS routes clear the UID and reload the address and port for
                        // their own route over the earlier LAN-first pick.
                        sLoginUid = string.Empty;
                        if (bCanUseLan)
                        {
                            objALVOVIA_URL.szUrl = objDevInfoInDb.IP;
                            objALVOVIA_URL.usPort = (ushort)objDevInfoInDb.Port;
                        }
                        if (bCanUseLan || bCanUseDdns)
                        {
                            bResult = true;
                        }
                        break;

                    case DevLoginMethod.DDNSLogin:
                        sLoginUid = string.Empty;
                        if (bCanUseDdns)
                        {
                            objALVOVIA_URL.szUrl = objDevInfoInDb.DdnsIP;
                            objALVOVIA_URL.usPort = (ushort)objDevInfoInDb.DdnsPort;
                        }

                        if (bCanUseLan || bCanUseDdns)
                        {
                            bResult = true;
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return bResult;
        }

        /// <summary>
        /// 登录核心流程接口
        /// </summary>
        /// <returns></returns>
        private static int GuardLoginHandlesEx(bool bUsrInputDifferentAccount, LoginMode nLoginMode, LoginUsageType nLoginUsageType, ref DevBaseInfos objDevBaseInfo, ref DeviceAbilities objRefDeviceAbilities, ref bool bIsDetectedAccountErr, bool bIsResetToEmptyAtRepeatedUid = true)
        {
            // Failure is the default until LoginDetailLogic assigns a real result.
            int nResult = CynoNia.ErrorHead.X_CallSdkApiFailedHead;
            // Receives GetLoginMethod's repeated-UID output. The finally block below uses it to
            // decide whether to replace a failed result.
            bool bIsUidLoginTried = false;
            DevFlagsFromVMS objRefDevFlagsFromVMS = null;

            try
            {
                DevInfoInDb objDevInfoInDb = null;
                DevInfoInAddView objInfoInAddView = null;
                BaseInfosFromDev objInfoFromDev = null;
                DevFlagsFromCloud objFlagsFromCloud = null;
                if (!DevBaseInfos.GetDevBaseInfoItems(ref objDevBaseInfo, out objDevInfoInDb, out objInfoInAddView, out objRefDevFlagsFromVMS, out objInfoFromDev, 
                    out objFlagsFromCloud))
                {
                    return CynoNia.ErrorHead.X_CallSdkApiFailedHead;
                }

                uint nLoginHandle = uint.MaxValue;
                bool bIsLogout = true;
                // A ref local aliasing the caller's abilities, so LoginDetailLogic writes the
                // abilities it reads straight into the caller's object.
                ref DeviceAbilities objDevAbilities = ref objRefDeviceAbilities;

                ChooseLoginMode(nLoginMode, ref objRefDevFlagsFromVMS, out bIsLogout, out nLoginHandle);

                // For the same account, a stored handle that is not logged out ends the call with
                // success and no new login. A different account discards the stored handle value
                // so that a new one is created.
                if (!bUsrInputDifferentAccount)
                {
                    if (!bIsLogout && nLoginHandle != uint.MaxValue)
                    {
                        return CynoNia.ErrorHead.X_ResultSucceedHead;
                    }
                }
                else
                {
                    nLoginHandle = uint.MaxValue;
                }

                bool bCanUseAsLocalDevice = objRefDevFlagsFromVMS._bCanUseAsLocalDevice;
                ALVOVIA_URL objALVOVIA_URL = new ALVOVIA_URL();
                DevLoginMethod nDevLoginMethod;
                string sLoginUid;
                // No usable route means failure before any SDK handle is created.
                if (!GetLoginMethod(bCanUseAsLocalDevice, nLoginUsageType, ref objDevInfoInDb, ref objALVOVIA_URL, out nDevLoginMethod, out sLoginUid,
                    out bIsUidLoginTried, bIsResetToEmptyAtRepeatedUid))
                {
                    return CynoNia.ErrorHead.X_CallSdkApiFailedHead;
                }

                // A null password is replaced with an empty string, because Encoding.GetBytes
                // throws on a null string.
                if (objDevInfoInDb.Password is null)
                {
                    objDevInfoInDb.Password = "";
                }

                // An optional pre-login hook can veto the login, which then returns
                // LoginResultNotAllowed.
                if (HandleSpecialDeviceTaskBeforeLoginFun != null && (!HandleSpecialDeviceTaskBeforeLoginFun(ref objDevBaseInfo)))
                {
                    return LoginResultNotAllowed;
                }

                bool bIsJoinNet = false;

                // Makes sure the SDK child process for this device type is running before the
                // create and login calls below go out.
                ChildProcessManager.EnsureSDKChildProcess((SDKDefinedDevType)objDevInfoInDb.DevType, objRefDevFlagsFromVMS._nVMSDevType,
                    bIsJoinNet, objDevInfoInDb.DevMapUniqueKey);

                int nMasterThreadIndex = 0;
                DevSDKType nDevSDKType = objRefDevFlagsFromVMS._nDevSDKType;
                VMSDevType nVMSDevType = objRefDevFlagsFromVMS._nVMSDevType;
                string sUsrName = objDevInfoInDb.User;
                string sPwd = objDevInfoInDb.Password;

                // A handle is created only when none is being reused.
                if (nLoginHandle is uint.MaxValue)
                {
                    if (nLoginUsageType is LoginUsageType.AppendVerifyInfoToDev)
                    {
                        // Append-verify usage in LoginForPublish mode logs in with the adapter's
                        // default user and password. All other cases use the credentials stored in
                        // the database.
                        sUsrName = nLoginMode is LoginMode.LoginForPublish ? DevAdapterDefines.GetUser() : objDevInfoInDb.User;
                        sPwd = nLoginMode is LoginMode.LoginForPublish ? DevAdapterDefines.GetPassword() : objDevInfoInDb.Password;
                    }

                    // Append-verify logins on JalvirexDirectP2P devices create the handle with
                    // CreateEx1. Every other case uses CreateEx3.
                    nLoginHandle = nLoginUsageType == LoginUsageType.AppendVerifyInfoToDev && nDevSDKType is DevSDKType.JalvirexDirectP2P ?
                        SdkProtocolCaller.ALVOVIA_CreateEx(objDevInfoInDb.DevMapUniqueKey, ref objALVOVIA_URL, Encoding.Default.GetBytes(sLoginUid),
                        Encoding.Default.GetBytes(objDevInfoInDb.Mac), Encoding.Default.GetBytes(sUsrName), Encoding.Default.GetBytes(sPwd),
                        ALVOVIA_P2P_MODE.IO_MODE_LOCAL_REMOTE_RELAY, (int)objDevInfoInDb.DevType, nMasterThreadIndex, PrivProtocolSdkCmdEx.CreateEx1) :
                        SdkProtocolCaller.ALVOVIA_CreateEx(objDevInfoInDb.DevMapUniqueKey, ref objALVOVIA_URL, Encoding.Default.GetBytes(sLoginUid),
                        Encoding.Default.GetBytes(objDevInfoInDb.Mac), Encoding.Default.GetBytes(sUsrName), Encoding.Default.GetBytes(sPwd),
                        ALVOVIA_P2P_MODE.IO_MODE_LOCAL_REMOTE_RELAY, (int)objDevInfoInDb.DevType, nMasterThreadIndex,PrivProtocolSdkCmdEx.CreateEx3);
                    
                    // When a dispatch server is configured, it is applied to the new handle before
                    // login.
                    string sDispatchServer = LocalConfigHelper._P2PDispatchSrv;
                    if (sDispatchServer != null && sDispatchServer.Length > 0)
                    {
                        SdkProtocolCaller.ALVOVIA_SetNorvenixDispatchServer(objDevInfoInDb.DevMapUniqueKey, objDevInfoInDb.DevType, nLoginHandle, sDispatchServer, ALVOVIA_DEFINE.DEFAULT_CMD_TIMEOUT_MILLSECS);
                    }
                }

                // The create call returning uint.MaxValue means no handle could be allocated.
                if (nLoginHandle is uint.MaxValue)
                {
                    return CynoNia.ErrorHead.X_AllocDevHandleFailedForLogin;
                }

                // LoginDetailLogic performs the blocking login and writes nResult, the
                // account-error flag, the handle slots and the abilities.
                LoginDetailLogic(nLoginMode, nDevLoginMethod, nLoginUsageType, nLoginHandle, ref bIsDetectedAccountErr, ref nResult, ref objDevBaseInfo, ref objDevInfoInDb, 
                    ref objRefDevFlagsFromVMS, ref objDevAbilities);

            }
            catch (Exception ex)
            {
                // Maps the exception to a result code and records its sequence on the device
                // flags.
                ParaseLoginException(ref nResult, in ex, ref objDevBaseInfo);
            }
            finally
            {
                try
                {
                    // Example: a repeated UID was detected and the login returned an account
                    // error. The result becomes LoginResultUidLoginFailed and the account is
                    // flagged. Success and system-upgrading results are left as they are.
                    if (bIsUidLoginTried && (nResult != CynoNia.ErrorHead.X_ResultSucceedHead && nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SYSTEM_UPGRADING))
                    {
                        bIsDetectedAccountErr = true;
                        nResult = LoginResultUidLoginFailed;
                        if (objRefDevFlagsFromVMS != null)
                        {
                            objRefDevFlagsFromVMS._nLoginResult = nResult;
                        }
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
            }

            return nResult;
        }

        private static void LoginDetailLogic(LoginMode nLoginMode, DevLoginMethod nDevLoginMethod, LoginUsageType nLoginUsageType, uint nLoginHandle, ref bool bIsDetectedAccountErr, ref int nResult, ref DevBaseInfos objDevBaseInfo,  ref DevInfoInDb objDevInfoInDb,
            ref DevFlagsFromVMS objDevFlagsFromVMS, ref DeviceAbilities objDevAbilities)
        {
            // The handle is kept for the log entry, because DestroyLoginHandle receives
            // nLoginHandle by ref.
            uint nOriginalLoginHandle = nLoginHandle;

            try
            {
                if (objDevInfoInDb == null)
                {
                    return;
                }

                bool bIsLoginReturnNoPermission = false;

                // The timeouts are in milliseconds: 10 s for append-verify and 120 s for all other
                // usage types.
                int nTimeToWait = (nLoginUsageType is LoginUsageType.AppendVerifyInfoToDev) ? 10000 
                    : 120000;
                nResult = SdkProtocolCaller.ALVOVIA_Login(objDevInfoInDb.DevMapUniqueKey, objDevInfoInDb.DevType, nLoginHandle, nTimeToWait);

                if (nResult is not (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    // A device that is upgrading gets flagged for cloud upload at reset. In
                    // factory login mode, or for guard and append-verify usage, the result is
                    // rewritten to X_ResultSucceedHead.
                    if (nResult is (int)ALVOVIA_RESULT.IVY_RESULT_SYSTEM_UPGRADING)
                    {
                        objDevFlagsFromVMS._bIsUploadCloudAtReset = true;
                        if (FactorySetupConfigs._IsUseFactoryLoginMode || nLoginUsageType is LoginUsageType.GuardLogin or LoginUsageType.AppendVerifyInfoToDev)
                        {
                            nResult = CynoNia.ErrorHead.X_ResultSucceedHead;
                        }
                    }
                    else if (nResult is LoginResultNoPermission)
                    {
                        // A no-permission reply counts as a successful login. The flag makes
                        // DoOtherLogicAtLogin ignore a failed device-info read.
                        bIsLoginReturnNoPermission = true;
                        nResult = CynoNia.ErrorHead.X_ResultSucceedHead;
                    }
                    else if (nResult is not (int)ALVOVIA_RESULT.IVY_RESULT_USER_ACCOUNT_ERR)
                    {
                        // Any failure other than an account error updates the route bits that
                        // GetLoginMethod reads. UID failed: preference bit set, retry bit set when
                        // a DDNS address exists, so the next try uses DDNS. DDNS failed:
                        // preference bit set, retry bit cleared, so IP is next. IP failed:
                        // preference bit cleared, so UID is next.
                        bool bJudgeUidAbility = nDevLoginMethod is not DevLoginMethod.IPLogin;
                        objDevInfoInDb.DevOtherAbility = (uint)NumberHelper.SetBitValue((int)objDevInfoInDb.DevOtherAbility, (ushort)DevLoginMethodBit.PriorTryDdnsDomainOrIp, bJudgeUidAbility);

                        if (bJudgeUidAbility)
                        {
                            bool bDummyValue = ((objDevInfoInDb.DdnsIP != null) && (objDevInfoInDb.DdnsIP.Length > 0));
                            bool bJudgeDdnsRetryAbility = nDevLoginMethod is not DevLoginMethod.DDNSLogin;
                            objDevInfoInDb.DevOtherAbility = (uint)NumberHelper.SetBitValue((int)objDevInfoInDb.DevOtherAbility,
                                (ushort)DevLoginMethodBit.DdnsRetryFlag, bDummyValue && bJudgeDdnsRetryAbility);
                        }
                    }
                }
                else
                {
                    // A successful login clears any recorded upgrade status.
                    objDevFlagsFromVMS.SetDevUpgradeStatus(DevUpgradeStatus.None);
                }

                bIsDetectedAccountErr = nResult is (int)ALVOVIA_RESULT.IVY_RESULT_USER_ACCOUNT_ERR;

                // Only an SDK success stores the real handle. Every other result stores
                // uint.MaxValue in the slot.
                uint nLoginHandleToSave = (nResult is (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS) ? nLoginHandle : uint.MaxValue;

                // Publish logins fill only the publish slot. All other modes fill the play slot
                // and the stored login result.
                if (nLoginMode is LoginMode.LoginForPublish)
                {
                    objDevFlagsFromVMS.PublishLoginHandle = nLoginHandleToSave;
                }
                else
                {
                    objDevFlagsFromVMS.LoginHandle = nLoginHandleToSave;
                    objDevFlagsFromVMS._nLoginResult = nResult;
                }

                // The logout flag follows SDK success, and the at-reset flag follows the upgrading
                // result. This happens before any rewrite of nResult is considered.
                objDevFlagsFromVMS._bIsLogout = nResult is not (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS;
                objDevFlagsFromVMS._bIsLoginAtReset = nResult is (int)ALVOVIA_RESULT.IVY_RESULT_SYSTEM_UPGRADING;

                // Records whether the saved handle is logged in. Failed logins record false under
                // uint.MaxValue, which GuardDeviceLogin's play-publish check treats as not logged
                // in.
                if (!objDevFlagsFromVMS._dicLoginedHandleFlags.ContainsKey(nLoginHandleToSave))
                {
                    objDevFlagsFromVMS._dicLoginedHandleFlags.TryAdd(nLoginHandleToSave, nResult is (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS);
                }
                else
                {
                    objDevFlagsFromVMS._dicLoginedHandleFlags[nLoginHandleToSave] = nResult is (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS;
                }

                // The login time is stamped for both a success and an upgrading reply.
                if (nResult is (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS or (int)ALVOVIA_RESULT.IVY_RESULT_SYSTEM_UPGRADING)
                {
                    objDevFlagsFromVMS._objLoginTime = DateTime.Now;
                }

                if (nResult is not (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS is true)
                {
                    // A maximum-users reply is handled first, before the handle is destroyed.
                    if (nResult is (int)ALVOVIA_RESULT.IVY_RESULT_REACH_MAX )
                    {
                        HandleMaximumUserError(nLoginMode, ref objDevBaseInfo);
                    }
                    // The handle is kept open only when all of these hold: the result is
                    // in-upgrading, the publish flag is set, the kit type is LowPower, and the usage
                    // is play or normal. Every other failed result destroys the handle that was
                    // created.
                    bool bShouldCloseUpdatingHandle = IVYPublishDefines._bIsNoLogoutAfterCreateAccount && objDevFlagsFromVMS._nDevKitType is DevKitType.LowPower  && (nLoginUsageType is LoginUsageType.LoginForPlay or LoginUsageType.GuardLogin)
                        && (nResult is (int)ALVOVIA_RESULT.IVY_RESULT_SYSTEM_UPGRADING);
                    if (!(nResult is (int)ALVOVIA_RESULT.IVY_RESULT_SYSTEM_UPGRADING && bShouldCloseUpdatingHandle))
                    {
                        bool bIsLoginHandle = true;
                        DestroyLoginHandle(nLoginUsageType, bIsLoginHandle, objDevInfoInDb.DevMapUniqueKey, objDevInfoInDb.DevType, ref nLoginHandle, ref objDevFlagsFromVMS);
                    }
                    // Failed logins skip the post-login reads. The finally block still writes the
                    // login log.
                    return;
                }

                // Runs only after an SDK success.
                DoOtherLogicAtLogin(bIsLoginReturnNoPermission, nLoginUsageType, ref nResult, ref objDevBaseInfo, ref objDevAbilities);

            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            finally
            {
                try
                {
                    // Logged with the handle as it was before DestroyLoginHandle could reset it.
                    WriteLoginLogoutLogs(true, nLoginUsageType, nResult, nOriginalLoginHandle, ref objDevInfoInDb);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
            }
        }

        private static void DoOtherLogicAtLogin(bool bIsLoginReturnNoPermission, LoginUsageType nLoginUsageType, ref int nResult,
            ref DevBaseInfos objDevBaseInfo, ref DeviceAbilities objDevAbilities)
        {
            try
            {
                int nGetDeviceAbilityResult = LoginResultDefaultFailed;

                // Append-verify usage skips reading the logged-in user's privileges.
                if (nLoginUsageType is not LoginUsageType.AppendVerifyInfoToDev)
                {
                    GetDevLoginedPrivilege(ref objDevBaseInfo);
                }

                // For usage types other than append-verify, a failed ability read becomes the
                // result.
                nGetDeviceAbilityResult = GetDeviceAbilities(nLoginUsageType, ref objDevBaseInfo, ref objDevAbilities, false, 255);
                if (nLoginUsageType is not LoginUsageType.AppendVerifyInfoToDev && nGetDeviceAbilityResult is not (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    nResult = nGetDeviceAbilityResult;
                }

                // For usage types other than append-verify, a failed device-info read becomes the
                // result, unless the login reply was no-permission.
                int nGetDeviceInfosResult = GetDeviceInfos(false, ref objDevBaseInfo, nLoginUsageType);
                if (nLoginUsageType is not LoginUsageType.AppendVerifyInfoToDev &&
                    nGetDeviceInfosResult is not (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS && !bIsLoginReturnNoPermission)
                {
                    nResult = nGetDeviceInfosResult;
                }

                // 其他设备业务LOGIN附加动作寻找地点
                string sDateTimeString = string.Empty;
                DevFlagsFromVMS objDevFlagsFromVMS = null;
                // The device clock is read into the VMS flags' system-time field only when the
                // flags can be resolved.
                objDevBaseInfo?.GetDevFlagsFromVMS(ref objDevFlagsFromVMS);

                if (objDevFlagsFromVMS is not null)
                {
                    int nDummyUsedNTPValue = CynoNia.ErrorHead.X_ResultSucceedHead;
                    DeviceCmdManager.HandleGetDeviceTime(ref nDummyUsedNTPValue, ref sDateTimeString, in objDevBaseInfo, ref objDevFlagsFromVMS._objDeviceSystemTime);
                }

                // Append-verify usage builds setup parameters and fetches the publish
                // configuration. Both outputs are discarded here.
                if (nLoginUsageType is LoginUsageType.AppendVerifyInfoToDev)
                {
                    SetupViewDevParams objSetupViewDevInfos;
                    DevSetBusinessHelper.CreateSetupViewDevParamsEx(objDevBaseInfo._objInfoInDb.DevMapUniqueKey, ref objDevBaseInfo, out objSetupViewDevInfos);

                    string _dummyResponse;
                    IVYPTZConfigParamEx _dummyPtzConfig;
                    DevSetBasicBusiness.ExcuteGetDevPublishConfig(objDevFlagsFromVMS._nDevSDKType, in objSetupViewDevInfos, out _dummyResponse, out _dummyPtzConfig);

                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            finally
            {
                try
                {
                    // For play and guard usage this finally block forces success, so ability and
                    // info failures above reach the caller only for other usage types.
                    if (nLoginUsageType == LoginUsageType.LoginForPlay ||
                        nLoginUsageType == LoginUsageType.GuardLogin)
                    {
                        // 如果要将ResultCode给到外部 ，该处置为0
                        nResult = CynoNia.ErrorHead.X_ResultSucceedHead;
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
            }
        }

        private static void WriteLoginLogoutLogs(bool bIsLoginLogsNotLogout, LoginUsageType nLoginUsageType, int nResult, uint nOriginalLoginHandle, ref DevInfoInDb objDevInfoInDb)
        {
            try
            {
                string sOperation = bIsLoginLogsNotLogout ? "DevLogin:" : "DevLogout:";

                if (objDevInfoInDb != null)
                {
                    // The user name and the password both pass through OutputUserNameInPublish
                    // before being written.
                    string sUserName = IVYCommonFunction.OutputUserNameInPublish(objDevInfoInDb.User);
                    string sPwd = IVYCommonFunction.OutputUserNameInPublish(objDevInfoInDb.Password);

                    // 配置模式各种组合
                    if (bIsLoginLogsNotLogout && nLoginUsageType is LoginUsageType.AppendVerifyInfoToDev)
                    {
                        // An append-verify login logs the user and password joined by an
                        // underscore.
                        sUserName = sUserName + "_" + sPwd;
                    }

                    LogHelper.WriteLog(nResult, sOperation, objDevInfoInDb.DevMapUniqueKey, objDevInfoInDb.DevType, sUserName,
                        nOriginalLoginHandle);
                }
                else
                {
                    // Without a database record, only the result, operation and handle are logged.
                    LogHelper.WriteLog(nResult, sOperation, nOriginalLoginHandle);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private static void ParaseLoginException(ref int nResult,in Exception objException, ref DevBaseInfos objDevBaseInfo)
        {
            try
            {
                DevInfoInDb objDevInfoInDb = null;
                DevInfoInAddView objInfoInAddView = null;
                DevFlagsFromVMS objFlagsFromVMS = null;
                BaseInfosFromDev objInfoFromDev = null;
                DevFlagsFromCloud objFlagsFromCloud = null;
                // Without resolvable base items the result is left unchanged.
                if (!DevBaseInfos.GetDevBaseInfoItems(ref objDevBaseInfo, out objDevInfoInDb, out objInfoInAddView, out objFlagsFromVMS, out objInfoFromDev,
                    out objFlagsFromCloud))
                {
                    return;
                }

                // Classifies the exception. Only an exception raised before the SDK call replaces
                // nResult.
                ExceptionSequence nExceptionSequence = ExceptionHelper.ExceptionParser(false, in objException, false);
                if (nExceptionSequence == ExceptionSequence.XExceptionBeforeCallingSDK)
                {
                    nResult = LoginResultExceptionBeforeSdk;
                    if (objDevBaseInfo != null)
                    {
                        objFlagsFromVMS._nLoginResult = nResult;
                    }
                }

                // The exception sequence is stored on the VMS flags for every classified
                // exception, not only the pre-SDK kind.
                if (objDevBaseInfo != null)
                {
                    objFlagsFromVMS._nExceptionSequence = nExceptionSequence;
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("Exception2", ex);
            }
        }

        private static void ChooseLoginMode(LoginMode nLoginMode, ref DevFlagsFromVMS objDevFlagsFromVMS, out bool bIsLogout, out uint nLoginHandle)
        {
            // Defaults of logged out and uint.MaxValue stay in place if the flags throw.
            bIsLogout = true;
            nLoginHandle = uint.MaxValue;

            try
            {
                bIsLogout = objDevFlagsFromVMS._bIsLogout;
                // Only LoginForPublish reads the publish slot. Every other mode reads the play
                // slot.
                if (nLoginMode is LoginMode.LoginForPublish)
                {
                    nLoginHandle = objDevFlagsFromVMS.PublishLoginHandle;
                }
                else
                {
                    nLoginHandle = objDevFlagsFromVMS.LoginHandle;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        
        /// <summary>
        /// 获取直播相关的唯一id(配合isPublisherCalled判断) 目前采用该唯一ID实际上是不影响IOTag唯一性的
        /// </summary>
        /// <param name="bIsPublisherCalled"></param>
        /// <param name="objDevInfos"></param>
        /// <returns></returns>
        public static uint GetLiveRelatedHandle(bool bIsPublisherCalled, ref DevBaseInfos objDevInfos)
        {
            // Returns 0, not uint.MaxValue, when the device or its VMS flags are missing.
            uint nLoginHandle = 0;

            try
            {
                if (objDevInfos is null || objDevInfos._objDevFlagsFromVMS is null)
                {
                    return 0;
                }

                ref readonly DevFlagsFromVMS objDevFlagsFromVMS = ref objDevInfos._objDevFlagsFromVMS;
                // The publisher gets the publish handle and other callers get the play handle.
                nLoginHandle = bIsPublisherCalled ? objDevFlagsFromVMS.PublishLoginHandle : objDevFlagsFromVMS.LoginHandle;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return nLoginHandle;
        }

        /// <summary>
        /// 获取设备状态，执行失败返回error
        /// </summary>
        /// <param name="nResult"></param>
        /// <param name="objDevParams"></param>
        /// <returns></returns>
        public static int GetDeviceStatus(ref int nResult, ref string sNotification, in SetupViewDevParams objDevParams, out DevStatusInfos objDevStatusInfos)
        {
            // Starts as a failure, so a throw before the status read returns
            // LoginResultDefaultFailed.
            nResult = LoginResultDefaultFailed;
            objDevStatusInfos = null;

            try
            {
                // The status object is created before the call, so callers get a non-null object
                // unless its construction throws.
                objDevStatusInfos = new DevStatusInfos();
                DevSetBasicBusiness.HandleGetDeviceStatus(ref nResult, ref sNotification, in objDevParams, ref objDevStatusInfos);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            // Returns the same value that was written into nResult.
            return nResult;
        }
        #endregion
    }
}
