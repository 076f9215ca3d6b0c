/*
 * Reads a device's wireless settings into a NetworkWiFiConfigs object. It sends a Wi-Fi parameter
 * query and copies fields from the dynamic response, decoding the Base64 SSID and password to
 * UTF-8 text. For some NVR devices, a second network-mode query follows and its value replaces the
 * mode. The result code is both written to nResult and returned.
 */
using CyvaRia.Defines;
using CynoNia.Defines.DeviceDefines;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using NetworkDefines = CynoNia.Defines.DeviceDefines;
using Newtonsoft.Json;
using System;
using System.Data.SqlTypes;
using System.Text;
using StringHelper = CynoNia.Model.WinApi.StringHelper;

namespace CyvaRia.SDKHelper.DeviceSetupBusiness
{
    public partial class DevSetNetworkBusiness
    {
        /// <summary>
        /// The configs object is filled field by field, so any field missing from the response
        /// keeps whatever value it had before the call.
        /// </summary>
        public static int HandleGetWirelessParams(ref int nResult, ref string sNotification, in SetupViewDevParams objDevParams,
            ref NetworkWiFiConfigs objNetworkWiFiConfigs)
        {
            try
            {
                if (!SetupWindowHelper.CheckViewModule(in objDevParams, objNetworkWiFiConfigs))
                {
                    // Fixed error code used when the view module check rejects the parameters.
                    nResult = 267386882;
                    return nResult;
                }
                DevBaseInfos objDevBaseInfo = null;
                // When no base info is found, nResult is returned unchanged and no command is
                // sent.
                if (objDevParams.GetDevBaseInfos(ref objDevBaseInfo) == null)
                {
                    return nResult;
                }


                byte[] buffer;
                // The same channel payload is reused for the optional network-mode query below.
                DevSetBusinessHelper.GetJsonChanModelCmd(objDevParams._nModel, (uint)objDevParams._nOperateChannel, out buffer);
                string strResp = "";
                //发送查询无线配置命令
                uint command = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_WIFI_PARAM;
                nResult = DeviceCmdManager.SetDevCommand(in objDevParams, command, buffer,
                    ref strResp, (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS, true, false, LoginMode.Final);

                dynamic objResp;
                // Parsing may overwrite nResult from the response, and a non-zero value stops the
                // method before any config field is written.
                DeviceCmdManager.ParseCmdRespToResult(ref strResp, ref nResult, out objResp);
                if (nResult != 0) { return nResult; }
                // A response without authMode is treated as carrying no Wi-Fi data, so the configs
                // stay untouched.
                if (objResp.authMode == null)
                {
                    return nResult;
                }
                if (objResp.mode != null)
                {
                    objNetworkWiFiConfigs._nMode = (int)objResp.mode;
                }
                if (objResp.authMode != null)
                {
                    objNetworkWiFiConfigs._nWiFiAuthMode = (int)objResp.authMode;
                }
                if (objResp.encType != null)
                {
                    objNetworkWiFiConfigs._nWiFiEncryptType = (int)objResp.encType;
                }

                string sFieldText = "";
                byte[] data = null;
                if (objResp.password != null)
                {
                    sFieldText = (string)objResp.password;
                    // For example, the Base64 value "YWJj" decodes to the bytes of "abc", which
                    // UTF-8 turns back into that text.
                    data = StringHelper.FromBase64String(sFieldText);
                    sFieldText = Encoding.UTF8.GetString(data);
                    objNetworkWiFiConfigs._sWiFiWPAExPassword = sFieldText;
                }

                if (objResp.ssid != null)
                {
                    sFieldText = (string)objResp.ssid;
                    data = StringHelper.FromBase64String(sFieldText);
                    sFieldText = Encoding.UTF8.GetString(data);
                    objNetworkWiFiConfigs._sWiFiSSID = sFieldText;
                }

                // The second query runs only for the NVR SDK type, when the model is not within
                // IsModelBetween(1000, 3000, true) and the stored model is not 5094.
                if (objDevBaseInfo._objDevFlagsFromVMS._nDevSDKType == DevSDKType.SDK_VER_NVR &&
                    !objDevBaseInfo.IsModelBetween(1000, 3000, true) && objDevBaseInfo._objInfoInDb.Model != 5094)
                {
                    //如果是NVR相关设备，再发送一条命令查询网络模式
                    command = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_NET_MODE;
                    nResult = DeviceCmdManager.SetDevCommand(in objDevParams, command, buffer,
                        ref strResp, (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS, true, false, LoginMode.Final);

                    DeviceCmdManager.ParseCmdRespToResult(ref strResp, ref nResult, out objResp);
                    if (nResult != 0)
                    {
                        return nResult;
                    }
                    if (objResp.netMode != null)
                    {
                        // This replaces the mode taken from the first response.
                        objNetworkWiFiConfigs._nMode = (int)objResp.netMode;
                    }
                }
            }
            catch (Exception ex)
            {
                // After an exception is handled here, the method returns nResult as it was last
                // set.
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return nResult;
        }
    }
}
