using System;
using CynoNia.Defines;
using CynoNia.Model.Log;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using VMSDatabase.Model.Database;

namespace CyvaRia.SDKHelper
{
    /// <summary>
    /// Client-side results of the test login (VMS result range, beside ErrorHead's).
    /// </summary>
    public enum IVYClient_ErrorEx
    {
        /// <summary>
        /// The login worked with an account the client has marked to be changed first.
        /// </summary>
        IVYClient_DeviceAccessIsAreadyModify = 0x0FF0000C,
    }

    /// <summary>
    /// Test logins of the add/check-account views, account creation at reset, and the delete flag.
    /// </summary>
    public partial class DeviceInfoManager
    {
        #region Test login
        /// <summary>
        /// Logs in with the values the user entered (bCanAccessCloud is not needed by the login
        /// itself). On success the device reports its real type: bIsNeedRefreshDevType tells
        /// whether it differs from the one given. For a device the client holds
        /// (bIsExistingDevice) a changed account is written to it (bIsSaveToVMSDevDic) and the
        /// handle made only for the test is released; an unchanged account the client marked to be
        /// changed gives IVYClient_DeviceAccessIsAreadyModify.
        /// </summary>
        public static int TestLoginDevice(bool bCanAccessCloud, bool bIsExistingDevice, bool bIsDevTypeNotConfirmed, bool bIsDifferentAccount,
            ref DevBaseInfos objDevBaseInfos, ref DeviceAbilities objDeviceAbilities,
            out bool bIsNeedRefreshDevType, out bool bIsSaveToVMSDevDic, out SDKDefinedDevType nRealDevType)
        {
            int nResult = CynoNia.ErrorHead.X_CallSdkApiFailedHead;
            bIsNeedRefreshDevType = false;
            bIsSaveToVMSDevDic = false;
            nRealDevType = (SDKDefinedDevType)(objDevBaseInfos?._objInfoInDb?.DevType ?? 0);
            try
            {
                DevInfoInDb objDevInfoInDb = objDevBaseInfos?._objInfoInDb;
                DevFlagsFromVMS objDevFlagsFromVMS = objDevBaseInfos?._objDevFlagsFromVMS;
                if (objDevInfoInDb == null || objDevFlagsFromVMS == null)
                {
                    return nResult;
                }

                if (objDeviceAbilities == null)
                {
                    objDeviceAbilities = new DeviceAbilities();
                }

                uint nDevTypeBefore = objDevInfoInDb.DevType;
                uint nHandleBefore = objDevFlagsFromVMS.LoginHandle;
                bool bIsDetectedAccountErr = false;
                nResult = GuardLoginHandlesEx(bIsDifferentAccount, LoginMode.Final, LoginUsageType.LoginUsageOnlyToGetInfos, ref objDevBaseInfos,
                    ref objDeviceAbilities, ref bIsDetectedAccountErr);

                nRealDevType = (SDKDefinedDevType)objDevInfoInDb.DevType;
                if (nResult != CynoNia.ErrorHead.X_ResultSucceedHead)
                {
                    return nResult;
                }

                bIsNeedRefreshDevType = nDevTypeBefore != objDevInfoInDb.DevType;
                LogHelper.WriteLog(nResult, LogWriteFilter._nSdkDebugLog, "TestLogin:", objDevInfoInDb.DevOperateUniqueKey,
                    bIsDevTypeNotConfirmed, bIsNeedRefreshDevType);
                if (!bIsExistingDevice)
                {
                    return nResult;
                }

                DeviceInfo objHeldDevice = DeviceInfosModule.FindDevice(objDevInfoInDb.DevMapUniqueKey);
                if (!bIsDifferentAccount && objHeldDevice != null && objHeldDevice._bIsNeedChgUserOrPwd)
                {
                    nResult = (int)IVYClient_ErrorEx.IVYClient_DeviceAccessIsAreadyModify;
                }

                if (bIsDifferentAccount && objHeldDevice != null)
                {
                    DevBaseInfos objCachedBaseInfos = objDevBaseInfos;
                    DeviceInfosModule.FindNModifyDevice(false, ref objCachedBaseInfos, objDevInfoInDb.User, objDevInfoInDb.Password);
                    bIsSaveToVMSDevDic = true;
                }

                // Only a handle this test created is released; a reused one stays with the device.
                uint nTestHandle = objDevFlagsFromVMS.LoginHandle;
                if (nTestHandle != nHandleBefore)
                {
                    LogoutOneHandle(objDevInfoInDb, ref nTestHandle, ref objDevFlagsFromVMS);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return nResult;
        }

        /// <summary>
        /// The account of the held device was confirmed by a test login: it needs no change.
        /// </summary>
        public static void SetTestLoginSuccess(ref DeviceInfo objDeviceInfo)
        {
            try
            {
                if (objDeviceInfo == null)
                {
                    return;
                }

                objDeviceInfo._bIsNeedChgUserOrPwd = false;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        #endregion

        #region Account at reset
        /// <summary>
        /// A device at reset: logs in with its present account and sets the new one. bIsNeedRetry
        /// is set when the failure was not an account error (link lost); the handle is then
        /// released so a retry logs in anew.
        /// </summary>
        public static int TestCreateAccountAtReset(ref DevBaseInfos objDevBaseInfos, string sNewUser, string sNewPassword, out bool bIsNeedRetry)
        {
            int nResult = CynoNia.ErrorHead.X_CallSdkApiFailedHead;
            bIsNeedRetry = false;
            try
            {
                DevInfoInDb objDevInfoInDb = objDevBaseInfos?._objInfoInDb;
                DevFlagsFromVMS objDevFlagsFromVMS = objDevBaseInfos?._objDevFlagsFromVMS;
                if (objDevInfoInDb == null || objDevFlagsFromVMS == null)
                {
                    return nResult;
                }

                DeviceAbilities objDeviceAbilities = new DeviceAbilities();
                bool bIsDetectedAccountErr = false;
                nResult = GuardLoginHandlesEx(false, LoginMode.Final, LoginUsageType.GuardLogin, ref objDevBaseInfos, ref objDeviceAbilities,
                    ref bIsDetectedAccountErr);
                if (nResult != CynoNia.ErrorHead.X_ResultSucceedHead)
                {
                    bIsNeedRetry = !bIsDetectedAccountErr;
                    return nResult;
                }

                nResult = ModifyDeviceAccount(ref objDevBaseInfos, objDevInfoInDb.User, objDevInfoInDb.Password, sNewUser, sNewPassword);
                if (nResult == (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    objDevFlagsFromVMS._bIsLoginAtReset = false;
                    return nResult;
                }

                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_USER_ACCOUNT_ERR)
                {
                    bIsNeedRetry = true;
                    uint nLoginHandle = objDevFlagsFromVMS.LoginHandle;
                    LogoutOneHandle(objDevInfoInDb, ref nLoginHandle, ref objDevFlagsFromVMS);
                    objDevFlagsFromVMS.LoginHandle = nLoginHandle;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return nResult;
        }
        #endregion

        #region Delete
        /// <summary>
        /// Marks the held device as being deleted, so no further login is made for it.
        /// </summary>
        public static void SetDeviceBeingDeletedFlag(string sDevUniqueKey)
        {
            try
            {
                DeviceInfo objDeviceInfo = DeviceInfosModule.FindDevice(sDevUniqueKey);
                if (objDeviceInfo != null)
                {
                    objDeviceInfo._bIsDeleted = true;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        #endregion
    }
}
