/*
 * Checks whether cached devices are logged in, logs them in again on a timed refresh, logs out and
 * releases their SDK handles, and changes a device's login account. Each DeviceInfo keeps a login
 * handle and a publish handle in its DevFlagsFromVMS, plus a dictionary from handle to a logged-in
 * flag, and IsHandleLogined trusts a handle only when that flag is true. Logout and handle checks
 * take the device's _mutexLoginRelated, so they run one at a time with logins on the same device.
 * DestroyLoginHandle is the one place that releases a handle in the SDK, drops its flag and
 * empties it. LogoutOneHandle calls the SDK logout before it.
 */
using System;
using System.Text;
using CyvaRia.ChildProc;
using CyvaRia.Defines;
using CynoNia.Model.Log;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using Newtonsoft.Json;
using VMSDatabase.Model.Database;

namespace CyvaRia.SDKHelper
{
    /// <summary>
    /// Login-state checks, logout and handle release of the cached devices.
    /// </summary>
    public partial class DeviceInfoManager
    {
        #region Login state
        /// <summary>
        /// True when the device is cached and its handle for the mode is logged in.
        /// </summary>
        public static bool CheckIsLogined(string sDevUniqueKey, out DeviceInfo objDeviceInfo, LoginMode nLoginMode)
        {
            // Set before the try, so the out parameter is assigned even when the lookup throws.
            objDeviceInfo = null;
            try
            {
                objDeviceInfo = DeviceInfosModule.FindDevice(sDevUniqueKey);
                // A device that is not cached, or has no base infos or flags, counts as not logged
                // in.
                DevFlagsFromVMS objDevFlagsFromVMS = objDeviceInfo?._objBaseInfos?._objDevFlagsFromVMS;
                if (objDevFlagsFromVMS == null)
                {
                    return false;
                }

                // ChooseLoginMode gives the handle and the logout flag that belong to nLoginMode.
                ChooseLoginMode(nLoginMode, ref objDevFlagsFromVMS, out bool bIsLogout, out uint nLoginHandle);
                // Both must hold: the mode is not marked logged out, and its handle is non-empty
                // with a true entry in the flag dictionary.
                return !bIsLogout && IsHandleLogined(objDevFlagsFromVMS, nLoginHandle);
            }
            catch (Exception ex)
            {
                // Exceptions are only logged, and the method falls through to false.
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return false;
        }

        /// <summary>
        /// Once the refresh time has come, logs the device in again (the next refresh a minute
        /// later); otherwise only checks the login state.
        /// </summary>
        public static bool CheckIsLoginedByIntervalRefresh(string sDevUniqueKey, ref DateTime objRefreshTime, ref DeviceInfo objDeviceInfo,
            LoginMode nLoginMode, bool bIsIgnoreDeleteToLogin)
        {
            try
            {
                // Fast path: before the refresh time, a device that is still logged in is returned
                // as it is. After that time, or when the login is lost, it logs in again. For
                // example, a call at T+31 s with the refresh time at T+30 s logs in again and sets
                // the next refresh to T+91 s.
                if (DateTime.Now < objRefreshTime && CheckIsLogined(sDevUniqueKey, out DeviceInfo objLoginedDevice, nLoginMode))
                {
                    // objDeviceInfo changes only when a logged-in or newly logged-in device was
                    // found; otherwise the caller's value stays.
                    objDeviceInfo = objLoginedDevice;
                    return true;
                }

                // The next refresh is set before the login attempt, so it moves forward whether or
                // not the login succeeds.
                objRefreshTime = DateTime.Now.AddSeconds(60);
                // Starts at the default failure, so success counts only if GuardDeviceLogin sets
                // the succeed head.
                int nResult = LoginResultDefaultFailed;
                DeviceInfo objLogined = GuardDeviceLogin(sDevUniqueKey, ref nResult, nLoginMode, bIsIgnoreDeleteToLogin);
                if (objLogined != null)
                {
                    objDeviceInfo = objLogined;
                }

                // Needs both a device and the succeed result; a device returned with any other
                // result gives false.
                return objLogined != null && nResult == CynoNia.ErrorHead.X_ResultSucceedHead;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return false;
        }

        /// <summary>
        /// Under the device's login lock: whether the stored handle of the mode must be dropped
        /// before a new login (none, failed, logged out, or no longer valid in the SDK). A device
        /// whose account must be changed sets the account-error result.
        /// </summary>
        private static bool CheckLoginHandleContainMutex(LoginMode nLoginMode, bool bIsNeedChgUserOrPwd, ref int nResult, ref DeviceInfo objDeviceInfo)
        {
            // Starts as true, so a missing device, a lock timeout, an account error or an
            // exception all report that the handle must be dropped.
            bool bIsNeedLogout = true;
            try
            {
                if (objDeviceInfo == null)
                {
                    return bIsNeedLogout;
                }

                // The using block releases the login lock on every return inside it.
                using (MutexHelper mutexHelper = new MutexHelper(ref objDeviceInfo._mutexLoginRelated))
                {
                    if (!mutexHelper.WaitOne(MutexDefines.MaxLockingTime_10S))
                    {
                        // Another login or logout held the lock for the whole wait, so this one
                        // gives up and reports it.
                        nResult = CynoNia.ErrorHead.X_OtherProcLoginingOrLogouting;
                        return bIsNeedLogout;
                    }

                    if (bIsNeedChgUserOrPwd)
                    {
                        // Checked only after the lock is taken. The stored handle is left alone
                        // and the caller gets the wrong-name-or-password result.
                        nResult = CynoNia.ErrorHead.LoginDetectedIncorrectNameOrPwdHead;
                        return bIsNeedLogout;
                    }

                    DevFlagsFromVMS objDevFlagsFromVMS = objDeviceInfo._objBaseInfos._objDevFlagsFromVMS;
                    DevInfoInDb objDevInfoInDb = objDeviceInfo._objBaseInfos._objInfoInDb;
                    ChooseLoginMode(nLoginMode, ref objDevFlagsFromVMS, out bool bIsLogout, out uint nLoginHandle);
                    // An empty handle or a missing flag needs no SDK check; the caller must log in
                    // again.
                    if (bIsLogout || !IsHandleLogined(objDevFlagsFromVMS, nLoginHandle))
                    {
                        return bIsNeedLogout;
                    }

                    // The SDK decides whether a handle that looks logged in is still alive. Any
                    // state other than valid means it must be dropped.
                    bIsNeedLogout = SdkProtocolCaller.ALVOVIA_CheckHandle(objDevInfoInDb.DevMapUniqueKey, objDevInfoInDb.DevType, nLoginHandle)
                                    != ALVOVIA_HANDLE_STATE.EN_HANDLE_STATE_VALID;
                    if (bIsNeedLogout)
                    {
                        // The bIsLoginHandle argument is false only for publish mode, and it
                        // changes only the debug log text.
                        DestroyLoginHandle(objDevFlagsFromVMS._nLoginUsageType, nLoginMode is not LoginMode.LoginForPublish,
                            objDevInfoInDb.DevMapUniqueKey, objDevInfoInDb.DevType, ref nLoginHandle, ref objDevFlagsFromVMS);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return bIsNeedLogout;
        }

        private static bool IsHandleLogined(DevFlagsFromVMS objDevFlagsFromVMS, uint nLoginHandle)
        {
            // The empty handle short-circuits before the lookup, and a handle missing from the
            // dictionary counts as not logged in.
            return nLoginHandle != DevFlagsFromVMS._nEmptyLoginHandle &&
                   objDevFlagsFromVMS._dicLoginedHandleFlags.TryGetValue(nLoginHandle, out bool bIsLogined) && bIsLogined;
        }
        #endregion

        #region Logout
        /// <summary>
        /// Logs the device's handle of the mode out (both handles when bIsLogoutAllHandles) and
        /// releases it in the SDK; bIsWaitLoginLock waits for a running login first.
        /// </summary>
        public static int LogoutDevice(LoginMode nLoginMode, string sDevUniqueKey, bool bIsNotifyLogoutUI = false,
            bool bIsLogoutAllHandles = false, bool bIsWaitLoginLock = true)
        {
            // Stays failed only when an exception escapes before the success assignment.
            int nResult = (int)ALVOVIA_RESULT.IVY_RESULT_FAILED;
            try
            {
                DeviceInfo objDeviceInfo = DeviceInfosModule.FindDevice(sDevUniqueKey);
                // Both parts are needed, because the SDK calls use the database keys and the flags
                // hold the handles.
                if (objDeviceInfo?._objBaseInfos?._objDevFlagsFromVMS == null || objDeviceInfo._objBaseInfos._objInfoInDb == null)
                {
                    return (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                }

                using (MutexHelper mutexHelper = new MutexHelper(ref objDeviceInfo._mutexLoginRelated))
                {
                    // With bIsWaitLoginLock false, the logout runs at once without waiting for a
                    // running login.
                    if (bIsWaitLoginLock && !mutexHelper.WaitOne(MutexDefines.MaxLockingTime_10S))
                    {
                        return CynoNia.ErrorHead.X_OtherProcLoginingOrLogouting;
                    }

                    DevFlagsFromVMS objDevFlagsFromVMS = objDeviceInfo._objBaseInfos._objDevFlagsFromVMS;
                    DevInfoInDb objDevInfoInDb = objDeviceInfo._objBaseInfos._objInfoInDb;
                    bool bIsPublishMode = nLoginMode is LoginMode.LoginForPublish;
                    // Which handles are logged out: a non-publish mode logs out the login handle,
                    // publish mode logs out the publish handle, and bIsLogoutAllHandles logs out
                    // both.
                    if (bIsLogoutAllHandles || !bIsPublishMode)
                    {
                        // Properties cannot be passed by ref, so the handle is copied into a local
                        // and written back. After the write-back the stored handle is empty.
                        uint nLoginHandle = objDevFlagsFromVMS.LoginHandle;
                        LogoutOneHandle(objDevInfoInDb, ref nLoginHandle, ref objDevFlagsFromVMS);
                        objDevFlagsFromVMS.LoginHandle = nLoginHandle;
                        // Login flags are reset only on the login-handle path, not when only the
                        // publish handle is logged out.
                        objDevFlagsFromVMS.ResetAtLogout();
                    }

                    if (bIsLogoutAllHandles || bIsPublishMode)
                    {
                        uint nPublishHandle = objDevFlagsFromVMS.PublishLoginHandle;
                        LogoutOneHandle(objDevInfoInDb, ref nPublishHandle, ref objDevFlagsFromVMS);
                        objDevFlagsFromVMS.PublishLoginHandle = nPublishHandle;
                    }

                    // Logs the login handle, which is already empty when the first branch ran.
                    WriteLoginLogoutLogs(false, objDevFlagsFromVMS._nLoginUsageType, 0, objDevFlagsFromVMS.LoginHandle, ref objDevInfoInDb);
                }

                // Success is set before the hook runs, so an exception in the hook is logged but
                // the result is still success. The hook runs after the lock is released.
                nResult = (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS;
                HandleLogoutExtendLogicFun?.Invoke(bIsNotifyLogoutUI, sDevUniqueKey);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return nResult;
        }

        private static void LogoutOneHandle(DevInfoInDb objDevInfoInDb, ref uint nLoginHandle, ref DevFlagsFromVMS objDevFlagsFromVMS)
        {
            if (nLoginHandle == DevFlagsFromVMS._nEmptyLoginHandle)
            {
                return;
            }

            // The SDK logout runs first, then DestroyLoginHandle releases the handle and empties
            // it.
            SdkProtocolCaller.ALVOVIA_Logout(objDevInfoInDb.DevMapUniqueKey, objDevInfoInDb.DevType, nLoginHandle);
            DestroyLoginHandle(objDevFlagsFromVMS._nLoginUsageType, true, objDevInfoInDb.DevMapUniqueKey, objDevInfoInDb.DevType,
                ref nLoginHandle, ref objDevFlagsFromVMS);
        }

        /// <summary>
        /// Releases a handle in the SDK and forgets its login flag; the handle becomes empty.
        /// </summary>
        private static void DestroyLoginHandle(LoginUsageType nLoginUsageType, bool bIsLoginHandle, string sDevUniqueKey, uint nDevType,
            ref uint nLoginHandle, ref DevFlagsFromVMS objDevFlagsFromVMS)
        {
            try
            {
                if (nLoginHandle == DevFlagsFromVMS._nEmptyLoginHandle)
                {
                    return;
                }

                // If this call throws, the handle keeps its value, because it is emptied only on
                // the last step.
                SdkProtocolCaller.ALVOVIA_Destroy(sDevUniqueKey, nDevType, nLoginHandle);
                // The flag is removed, so IsHandleLogined reports false for this handle from now
                // on.
                objDevFlagsFromVMS?._dicLoginedHandleFlags.TryRemove(nLoginHandle, out _);
                LogHelper.WriteDebugLog(0, LogWriteFilter._nDevInfoDebugLog, "Destroy handle:", sDevUniqueKey, nLoginHandle,
                    bIsLoginHandle ? "login" : "publish", nLoginUsageType);
                nLoginHandle = DevFlagsFromVMS._nEmptyLoginHandle;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// The device refused the login because it serves its maximum number of users: the
        /// failure is kept as the login result and written to the log.
        /// </summary>
        private static void HandleMaximumUserError(LoginMode nLoginMode, ref DevBaseInfos objDevBaseInfo)
        {
            try
            {
                DevFlagsFromVMS objDevFlagsFromVMS = objDevBaseInfo?._objDevFlagsFromVMS;
                if (objDevFlagsFromVMS == null)
                {
                    return;
                }

                // The result is stored on the device flags, where later checks can read it.
                objDevFlagsFromVMS._nLoginResult = (int)ALVOVIA_RESULT.IVY_RESULT_REACH_MAX;
                LogHelper.WriteDebugLog(1, LogWriteFilter._nDevInfoDebugLog, "Login max users:",
                    objDevBaseInfo._objInfoInDb?.DevOperateUniqueKey, nLoginMode);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        #endregion

        #region Account
        /// <summary>
        /// Changes the device's login account; on success the stored user and password follow.
        /// </summary>
        public static int ModifyDeviceAccount(ref DevBaseInfos objDevBaseInfos, string sUser, string sPassword, string sNewUser, string sNewPassword)
        {
            // Stays bad-params when the device has no database info or flags.
            int nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
            try
            {
                DevInfoInDb objDevInfoInDb = objDevBaseInfos?._objInfoInDb;
                DevFlagsFromVMS objDevFlagsFromVMS = objDevBaseInfos?._objDevFlagsFromVMS;
                if (objDevInfoInDb == null || objDevFlagsFromVMS == null)
                {
                    return nResult;
                }

                // The command body is JSON with the old and the new user and password.
                string sCmd = JsonConvert.SerializeObject(new
                {
                    oldUser = sUser,
                    oldPassword = sPassword,
                    user = sNewUser,
                    password = sNewPassword
                });
                byte[] byteCmd = Encoding.UTF8.GetBytes(sCmd);
                // A 4096-byte reply buffer. nRespLen goes in as its capacity and comes back as the
                // reply length.
                byte[] byteResp = new byte[4096];
                int nRespLen = byteResp.Length;
                nResult = SdkProtocolCaller.ALVOVIA_SendCommand(objDevInfoInDb.DevMapUniqueKey, objDevInfoInDb.DevType, objDevFlagsFromVMS.LoginHandle,
                    (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_CHANGE_USER_INFO, byteCmd, byteCmd.Length, ref byteResp, ref nRespLen,
                    (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS);
                // The length is clamped to the buffer, so a reported length larger than the buffer
                // cannot read past its end.
                string sResponse = (byteResp == null || nRespLen <= 0) ? string.Empty : Encoding.UTF8.GetString(byteResp, 0, Math.Min(nRespLen, byteResp.Length));
                // Parsing the device reply can overwrite nResult with the device's own result.
                DeviceCmdManager.ParseCmdRespToResult(ref sResponse, ref nResult, out _);
                if (nResult == (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    // The stored credentials change only on success, and in place on the caller's
                    // DevBaseInfos.
                    objDevInfoInDb.User = sNewUser;
                    objDevInfoInDb.Password = sNewPassword;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return nResult;
        }
        #endregion
    }
}
