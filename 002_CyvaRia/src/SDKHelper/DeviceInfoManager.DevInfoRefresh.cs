/*
 * Refreshes a device's stored network address, port and login privilege from SDK queries, and
 * makes sure a device is logged in with its SDK child process running before it collects device
 * information. The string-keyed GetDeviceInfos logs in through GuardDeviceLogin, pulls the flags,
 * database record and base infos from the result, starts or reuses the SDK child process, then
 * hands off to the GetDeviceInfos overload. UpdateDevNetInfos and GetDevLoginedPrivilege both work
 * on a shared DevBaseInfos passed by ref and write results straight into its _objInfoInDb and
 * _objDevFlagsFromVMS. Exceptions are passed to ExceptionHelper and the return code held at that
 * moment is returned.
 */
using CyvaRia.ChildProc;
using CyvaRia.Defines;
using CyvaRia.SDKHelper.DeviceSetupBusiness;
using CynoNia.Defines;
using CynoNia.Defines.DeviceDefines;
using CynoNia.Model.Log;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using VMSDatabase.Model.Database;
using System;
using System.Linq;

namespace CyvaRia.SDKHelper
{
    /// <summary>
    /// 管理协议差异性
    /// </summary>
    public partial class DeviceInfoManager
    {
        /// <summary>
        /// 更新设备的基本信息
        /// </summary>
        public static int UpdateDevNetInfos(ref DevBaseInfos objDevBaseInfo, bool bManualCallToRefresh)
        {
            // Starts as failed so that an invalid device record, or an exception thrown before the
            // IP query, reports failure; after the query it holds that query's result.
            int nRetCode = (int)ALVOVIA_RESULT.IVY_RESULT_FAILED;

            try
            {
                if (!DevBaseInfos.CheckDevInfoNotNull(ref objDevBaseInfo))
                {
                    return nRetCode;
                }
               
                string sSessionKey = "";

                SetupViewDevParams tmpSetupViewDevParams;
                // The setup parameters are built from the record as it stands, so the port default
                // below does not reach them.
                DevSetBusinessHelper.CreateSetupViewDevParamsEx(objDevBaseInfo._objInfoInDb.DevMapUniqueKey, ref objDevBaseInfo, out tmpSetupViewDevParams);

                // A non-positive port is replaced with 88. This only happens after the parameters
                // above have already been built from the record.
                if (objDevBaseInfo._objInfoInDb.Port <= 0)
                {
                    objDevBaseInfo._objInfoInDb.Port = 88;
                }
              
                #region IP
                DevIPSetParams tmpIPSetParams = new DevIPSetParams();
                // The IP query writes its status into nRetCode, and that status becomes this
                // method's return value.
                DeviceCmdManager.HandleGetDevNetParams(false, ref nRetCode, ref sSessionKey, in tmpSetupViewDevParams, ref tmpIPSetParams);

                if (nRetCode == 0)
                {
                    // UpdateDevInfoBySdk keeps the stored IP when the SDK returns a blank value,
                    // so a successful query with an empty answer does not wipe the address.
                    objDevBaseInfo._objInfoInDb.IP = DeviceInfoManager.UpdateDevInfoBySdk(objDevBaseInfo._objInfoInDb.IP, tmpIPSetParams.ip);//always needs updating
                }
                else
                {
                    // A failed IP query stops here, so the port is not queried either.
                    return nRetCode;
                }
                #endregion IP

                SDKDefinedDevType sdkDevType = (SDKDefinedDevType)objDevBaseInfo._objInfoInDb.DevType;

                // The port is queried only when the login is not just for reading infos and the
                // device type is not IVY.
                if (objDevBaseInfo._objDevFlagsFromVMS._nLoginUsageType != LoginUsageType.LoginUsageOnlyToGetInfos
                    && sdkDevType != SDKDefinedDevType.IVY)
                {
                    #region Port
                    int nPortRetCode = 0;
                    DevNetPortInfo tmpDevNetPortInfo = new DevNetPortInfo();
                    // This uses its own status variable: a failed port query leaves the stored
                    // port unchanged and does not change the method's return code.
                    DeviceCmdManager.HandleGetPortInfos(false, ref nPortRetCode, ref sSessionKey, in tmpSetupViewDevParams, ref tmpDevNetPortInfo);

                    if (nPortRetCode == 0)
                    {
                        objDevBaseInfo._objInfoInDb.Port = tmpDevNetPortInfo.webPort;
                    }
                    #endregion Port
                }
            }
            catch (Exception error)
            {
                ExceptionHelper.ExceptionParser(false, ref error, true);
            }

            return nRetCode;
        }

        /// <summary>
        /// 获取设备管理员权限
        /// </summary>
        public static int GetDevLoginedPrivilege(ref DevBaseInfos objDevBaseInfo)
        {
            // Stays 1 only if an exception is thrown before the permission query runs.
            int nRetCode = 1;

            try
            {
                if (!DevBaseInfos.GetDevBaseInfoItems(ref objDevBaseInfo,
                    out VMSDatabase.Model.Database.DevInfoInDb objInfoInDb,
                    out DevInfoInAddView objInfoInAddView,
                    out DevFlagsFromVMS objDevFlagsFromVMS,
                    out BaseInfosFromDev objBaseInfosFromDev,
                    out DevFlagsFromCloud objDevFlagsFromCloud))
                {
                    return (int)ALVOVIA_RESULT.IVY_RESULT_FAILED;
                }

                int nErrorCodeToCheckLoginHandle = 0;
                // Returns success without an SDK call when the device cannot proceed or its
                // privilege is already cached in _bHasGetPrivilege, so the query runs at most once
                // per successful result.
                if (!DevBaseInfos.CheckDevInfoIfCanProceed(ref objDevBaseInfo, out nErrorCodeToCheckLoginHandle) || objDevBaseInfo._objDevFlagsFromVMS._bHasGetPrivilege)
                {
                    return 0;
                }

                // Admin is the default; if the SDK query below fails, it stays Admin while
                // _bHasGetPrivilege remains false, so the next call tries the query again.
                objDevBaseInfo._objDevFlagsFromVMS._nLoginedPrivilege = PrivilegeIndexValue.Admin;

                if (objDevBaseInfo._objDevFlagsFromVMS._nDevSDKType == DevSDKType.GD28181)
                {
                    // GD28181 devices get a fixed privilege level and are marked as fetched
                    // without any SDK query.
                    objDevBaseInfo._objDevFlagsFromVMS._nLoginedPrivilege = PrivilegeIndexValue.AuthenticateLevel;
                    objDevBaseInfo._objDevFlagsFromVMS._bHasGetPrivilege = true;
                    return 0;
                }

                string sDevIPNameInLog = IVYCommonFunction.OutputUserNameInPublish(objDevBaseInfo._objInfoInDb.User);

                LogHelper.WriteDebugLog(0, LogWriteFilter._nDevInfoDebugLog, "Get Dev Privilege", sDevIPNameInLog, objDevBaseInfo._objDevFlagsFromVMS.LoginHandle);

                int nPrivilegeValue = 0;
                // Runs before the permission query, which receives _objInfoInDb.DevType.
                objDevBaseInfo.RefreshDeviceType();

                nRetCode = SdkProtocolCaller.ALVOVIA_GetPermissionLevel(objDevBaseInfo._objInfoInDb.DevMapUniqueKey, objDevBaseInfo._objInfoInDb.DevType, objDevBaseInfo._objDevFlagsFromVMS.LoginHandle, ref nPrivilegeValue);
                if (nRetCode == 0)
                {
                    objDevBaseInfo._objDevFlagsFromVMS._nLoginedPrivilege = (PrivilegeIndexValue)(nPrivilegeValue);
                    objDevBaseInfo._objDevFlagsFromVMS._bHasGetPrivilege = true;

                    LogHelper.WriteDebugLog(0, LogWriteFilter._nDevInfoDebugLog, "Dev Privilege", objDevBaseInfo._objDevFlagsFromVMS.LoginHandle, objDevBaseInfo._objDevFlagsFromVMS._nLoginedPrivilege);
                }
            }
            catch (Exception error)
            {
                ExceptionHelper.ExceptionParser(false, ref error, true);
            }

            return nRetCode;
        }

        static string UpdateDevInfoBySdk(string sOldDevInfo, string sNewDevInfo)
        {
            try
            {
                if (StringHelper.IsEmptyOrSpace(ref sNewDevInfo))
                {
                    if (StringHelper.IsEmptyOrSpace(ref sOldDevInfo))
                    {
                        return "";
                    }
                    return sOldDevInfo;
                }

                // Embedded null characters are removed from the SDK string before it replaces the
                // stored value.
                if (sNewDevInfo.Contains("\0"))
                {
                    sNewDevInfo = sNewDevInfo.Replace("\0", "");
                }

                sOldDevInfo = sNewDevInfo;
            }
            catch (Exception error)
            {
                ExceptionHelper.ExceptionParser(false, ref error, true);
            }

            return sOldDevInfo;
        }

        public static int GetDeviceInfos(string sDevUniqueKey, bool bManualCallToRefresh, bool bIsIgnoreDeleteToLogin = false, bool bIsCallAtGenerateDeviceToVMS = false)
        {
            // An empty key returns this default failure code without trying to log in.
            int nRetCode = 1;

            try
            {
                if (StringHelper.IsEmpty(ref sDevUniqueKey))
                {
                    return nRetCode;
                }

                bool bUseTimeoutLogin = false;
                // GuardDeviceLogin sets nRetCode, and any non-zero login result is returned to the
                // caller unchanged.
                var objDevInfo = DeviceInfoManager.GuardDeviceLogin(sDevUniqueKey, ref nRetCode, LoginMode.Final, bIsIgnoreDeleteToLogin, bUseTimeoutLogin);

                if (nRetCode != 0)
                {
                    return nRetCode;
                }

                DevInfoInDb objInfoInDb = null;
                DevBaseInfos objDevBaseInfos = null;
                DevFlagsFromVMS objDevFlagsFromVMS = null;

                // All three parts of the logged-in device must be available; the method returns
                // early if any getter returns null.
                if (objDevInfo.GetDevFlagsFromVMS(ref objDevFlagsFromVMS) == null
                    || objDevInfo.GetDevInfoInDb(ref objInfoInDb) == null
                    || objDevInfo.GetDevBaseInfos(ref objDevBaseInfos) == null)
                {
                    return nRetCode;
                }

                bool bReuseSdkProcess = false;
                // The SDK child process is ensured before the early return below, so generating
                // the device for VMS still starts the process and returns the login result.
                ChildProcessManager.EnsureSDKChildProcess(objDevFlagsFromVMS._nSDKDefinedDevType, objDevFlagsFromVMS._nVMSDevType, bReuseSdkProcess, objInfoInDb.DevMapUniqueKey);

                if(bIsCallAtGenerateDeviceToVMS)
                {
                    return nRetCode;
                }

                // Delegates with LoginUsageOnlyToGetInfos, and the overload's result becomes the
                // return value.
                nRetCode = DeviceInfoManager.GetDeviceInfos(bManualCallToRefresh, ref objDevInfo._objBaseInfos, LoginUsageType.LoginUsageOnlyToGetInfos);
            }
            catch (Exception error)
            {
                ExceptionHelper.ExceptionParser(false, ref error, true);
            }

            return nRetCode;
        }
    }
}
