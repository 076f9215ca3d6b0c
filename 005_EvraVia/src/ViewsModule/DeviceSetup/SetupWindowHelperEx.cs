/*
 * Static helpers for the device setup window. They refresh a device's status, record storage path
 * and FTP settings. They rename a device in up to three places (cloud, device, local device list)
 * and then in VMSExpandBarView. They check a proposed name against a length rule that depends on
 * cloud access, and they set or read a closing flag on the DeviceSetupModule returned by
 * GetDeviceSetupModule. Results travel back through ref nResult and sNotification.
 */
using CyvaRia.Defines;
using CyvaRia.SDKHelper;
using CyvaRia.SDKHelper.DeviceSetupBusiness;
using CynoNia.Defines;
using CynoNia.Model.Others;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using EvraVia.ViewsModule.WebModule;
using EvraVia.Views.MainWindowSplitDesign;
using System;
using EvraVia.ViewsModule.WebModule.CloudBusiness;
using DeviceDefines = CynoNia.Defines.DeviceDefines;

namespace EvraVia.ViewsModule.DeviceSetup
{
    public class SetupWindowHelperEx
    {
        /// <summary>
        /// Reads the device status first, then, for SDK types other than SDK_VER_NVR, the record
        /// storage path and the FTP settings. The path read reports into its own nGetPathResult, so
        /// the returned nResult holds whatever the status and FTP reads leave in it.
        /// </summary>
        public static int HandleRefreshIPCStorageInfos(ref int nResult,
            ref string sNotification, ref SetupViewDevParams objDevParams, ref SetupViewCommonParams objDevSetupParams)
        {
            try
            {
                DeviceDefines.DevStatusInfos objDevStatusInfos = default;
                DeviceInfoManager.GetDeviceStatus(ref nResult, ref sNotification, in objDevParams, out objDevStatusInfos);

                if (objDevSetupParams._nDevSDKType != DevSDKType.SDK_VER_NVR)
                {
                    int nGetPathResult = 0;
                    int nRecordStoragePath = 0;
                    DevSetRecordBusiness.HandleGetRecordPath(ref nGetPathResult, ref sNotification, ref objDevParams, ref nRecordStoragePath);
                    // The integer read from the device is cast straight to
                    // RECORD_STORE_LOCATION_PATH and stored in the caller's objDevSetupParams.
                    objDevSetupParams._nStoragePath = (RECORD_STORE_LOCATION_PATH)nRecordStoragePath;

                    DeviceDefines.NetworkFtpConfigs objFtpInfos = new DeviceDefines.NetworkFtpConfigs();
                    DevSetNetworkBusiness.HandleGetFtpInfos(ref nResult, ref sNotification, ref objDevParams, ref objDevSetupParams, ref objFtpInfos);
                }
            }
            catch (Exception errExp)
            {
                ExceptionHelper.ExceptionParser(false, ref errExp, true);
            }
            return nResult;
        }

        /// <summary>
        /// Renames in order: the cloud copy when cloud access is allowed, then the device, then the
        /// local device list, then the VMSExpandBarView entry. Each later step depends on nResult
        /// being IVY_RESULT_SUCCESS.
        /// </summary>
        public static int HandleSetDevShowName(int nChannel, string sSetDeviceName,
            ref int nResult, ref string sNotification, ref SetupViewDevParams objDevParams)
        {

            try
            {
                // A ref local, so changes made through it land directly in
                // objDevParams._objDeviceInfo._objBaseInfos.
                ref DevBaseInfos objDevBaseInfos = ref objDevParams._objDeviceInfo._objBaseInfos;

                if (CloudBusinessModule.IsCanAccess(CloudUsageType.Device))
                {
                    bool bIsCloudDev = objDevBaseInfos._objDevFlagsFromVMS._nVMSDevType == VMSDevType.CLOUDDEV ? true : false;
                    string sDevCloudID = objDevBaseInfos._objInfoInDb.DevIDInCloud.ToString();
                    CloudDevBusiness.UpdateDevNameToCloud(bIsCloudDev, sDevCloudID, objDevBaseInfos._objInfoInDb.Mac, sSetDeviceName,
                        out nResult, out sNotification);
                    // A cloud failure returns here, so the device and the local list keep the old
                    // name; the finally block still runs but skips the bar refresh.
                    if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                    {
                        return nResult;
                    }
                }


                // The 20-character device rule applies even with cloud access: a 30-character name
                // accepted by CheckIfNewDevNameOK reaches the cloud but skips the device call.
                // When this check fails, nResult keeps the cloud step's value or the caller's
                // input, and that value decides the steps below.
                if (UsernameValidationRule.CheckDeviceNameRegex(sSetDeviceName, 20, false))
                {
                    DevSetBasicBusiness.HandleSetDevShowName(ref nResult, ref sNotification, ref objDevParams, sSetDeviceName, nChannel);
                }

                if (nResult == (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    DeviceInfosModule.FindNModifyDevice(true
                        , ref objDevBaseInfos
                        , objDevBaseInfos._objInfoInDb.User
                        , objDevBaseInfos._objInfoInDb.Password
                        , objDevBaseInfos._objInfoInDb.IP
                        , objDevBaseInfos._objInfoInDb.Port
                        , sSetDeviceName
                    );
                }
            }
            catch (Exception errExp)
            {
                ExceptionHelper.ExceptionParser(false, ref errExp, true);
            }
            finally
            {
                try
                {
                    // Runs after the early return or an exception too, so only a successful
                    // nResult refreshes the bar.
                    if (nResult == (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                    {
                        VMSExpandBarView.RefreshNameByInfos(objDevParams._sDevUniqueKey, sSetDeviceName);
                    }
                }
                catch (Exception errExp2)
                {
                    ExceptionHelper.ExceptionParser(false, ref errExp2, true);
                }
            }
            return nResult;
        }

        /// <summary>
        /// Picks the limit by cloud access, so a 30-character name passes when cloud access is
        /// allowed and fails otherwise. Any exception yields false.
        /// </summary>
        public static bool CheckIfNewDevNameOK(bool bIsCallByUI, string sSetDeviceName)
        {
            bool bIsOK = false;
            try
            {
                if (CloudBusinessModule.IsCanAccess(CloudUsageType.Device))
                {
                    // 云接口最长可以有50个字符串
                    if (!TextCommonValidationRule.CheckLengthOnlyRegex(bIsCallByUI,
                        sSetDeviceName, null, 50))
                    {
                        return bIsOK;
                    }
                }
                else
                {
                    // 本地SDK最长只有20个字符串
                    if (!UsernameValidationRule.CheckDeviceNameRegex(sSetDeviceName, 20, bIsCallByUI))
                    {
                        return bIsOK;
                    }
                }

                bIsOK = true;
            }
            catch (Exception errExp)
            {
                ExceptionHelper.ExceptionParser(false, ref errExp, true);
            }
            return bIsOK;
        }


        ///<summary>
        ///设置菜单开启关闭参数重置
        ///</summary>
        public static void RefreshSetupParameters(bool bIsClosing)
        {
            // Returns quietly when GetDeviceSetupModule gives null. Opening only clears
            // _IsSetupWindowClosing, while closing also resets the menu through ResetMenu.
            try
            {
                DeviceSetupModule objDeviceSetupModule = null;
                if ((objDeviceSetupModule = DeviceSetupModule.GetDeviceSetupModule()) == null)
                {
                    return;
                }
                objDeviceSetupModule._IsSetupWindowClosing = bIsClosing;
                if (bIsClosing)
                {
                    objDeviceSetupModule.ResetMenu();
                }
            }
            catch (Exception errExp)
            {
                ExceptionHelper.ExceptionParser(false, ref errExp, true);
            }
        }

        ///<summary>
        ///检测设置窗口是否关闭
        ///</summary>
        public static bool CheckIfSetupQuited()
        {
            // Returns false when there is no module or the read failed, so callers then treat the
            // window as open; otherwise it returns the flag set by RefreshSetupParameters.
            bool isClosing = false;
            try
            {
                DeviceSetupModule objDeviceSetupModule = null;
                if ((objDeviceSetupModule = DeviceSetupModule.GetDeviceSetupModule()) == null)
                {
                    return isClosing;
                }
                isClosing = objDeviceSetupModule._IsSetupWindowClosing;
            }
            catch (Exception errExp)
            {
                ExceptionHelper.ExceptionParser(false, ref errExp, true);
            }
            return isClosing;
        }
    }
}
