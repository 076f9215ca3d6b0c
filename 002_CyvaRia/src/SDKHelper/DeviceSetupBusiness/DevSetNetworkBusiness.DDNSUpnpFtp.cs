/*
 * Reads and writes a device's DDNS, UPnP and FTP network settings through JSON commands. Each
 * handler first checks its inputs with SetupWindowHelper.CheckViewModule, then builds a JSON
 * payload, sends it with DeviceCmdManager.SetDevCommand using a fixed timeout, and passes the
 * reply to ParseCmdRespToResult. The set handlers build their JSON by string concatenation, while
 * the get handlers build a channel and model payload with GetJsonChanModelCmd and copy fields from
 * the parsed reply into the caller's ref objects. All handlers report their outcome through
 * nResult, which is both a ref parameter and the return value.
 */
using System;
using System.Text;
using System.Xml.Serialization;
using CyvaRia.Defines;
using CynoNia.Defines;
using CynoNia.Model.Wins;
using CynoNia.Model.WinApi;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using static CyvaRia.SDKHelper.DeviceSetupBusiness.DevSetBusinessHelper;
using DeviceDefines = CynoNia.Defines.DeviceDefines;
using CynoNia.SDK;

namespace CyvaRia.SDKHelper.DeviceSetupBusiness
{
    public partial class DevSetNetworkBusiness
    {
        //处理 DDNS设置
        public static int HandleSetDDNSInfos(ref int nResult, ref string sNotification, in SetupViewDevParams objDevParams, ref DeviceDefines.NetworkDDNSConfig objNetworkDDNSConfig)
        {
            try
            {
                // When validation fails, BAD_PARAMS is stored in nResult and returned before any
                // device command is sent.
                if (!SetupWindowHelper.CheckViewModule(objDevParams, objNetworkDDNSConfig))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }
                //操作
                uint nOperateAPI = (uint)CynoNia.SDK.ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SET_DDNS_CONFIG;
                string sRespBuffer = "";//通过json返回给上层
                // The JSON is assembled by hand, and numeric fields are written unquoted. For
                // example, channel 1, enabled, server index 2 gives
                // {"channel":1,"isEnable":1,"ddnsServer":2,...}.
                string sStrCmd = "{" + "\"channel\":" + objDevParams._nOperateChannel.ToString() + ",";
                sStrCmd = sStrCmd + "\"isEnable\":" + (objNetworkDDNSConfig._bIsEnable ? "1" : "0") + ",";
                sStrCmd = sStrCmd + "\"ddnsServer\":" + objNetworkDDNSConfig._nDDNSServerIndex.ToString() + ",";
                // JsonConvert.ToString quotes and escapes the value, so a host name a"b is sent as
                // "a\"b". A null value becomes "" rather than JSON null.
                sStrCmd = sStrCmd + "\"hostName\":" + JsonConvert.ToString(objNetworkDDNSConfig._sHostName ?? "") + ",";
                sStrCmd = sStrCmd + "\"user\":" + JsonConvert.ToString(objNetworkDDNSConfig._sUserName ?? "") + ",";
                sStrCmd = sStrCmd + "\"password\":" + JsonConvert.ToString(objNetworkDDNSConfig._sPassword ?? "") + ",";
                // factoryDDNS is sent as an empty string on every call.
                sStrCmd = sStrCmd + "\"factoryDDNS\":\"\",";
                sStrCmd = sStrCmd + "\"port\":" + objNetworkDDNSConfig._nPort.ToString() + "}";
                byte[] byCmd = Encoding.Default.GetBytes(sStrCmd);
                // SetDevCommand returns the command's result code and fills sRespBuffer with the
                // device's reply text.
                nResult = DeviceCmdManager.SetDevCommand(objDevParams, nOperateAPI, byCmd, ref sRespBuffer, (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS);
                dynamic objJsonResult;
                // nResult is passed by ref, so the success check below sees its value after the
                // reply has been parsed. The parsed reply, objJsonResult, is unused in this
                // handler.
                DeviceCmdManager.ParseCmdRespToResult(ref sRespBuffer, ref nResult, out objJsonResult);
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    return nResult;
                }
            }
            catch (Exception ex)
            {
                // The exception is handed to ExceptionParser and not rethrown. The method then
                // returns whatever nResult held at that point, which can still be the caller's
                // incoming value if the throw came before the first assignment.
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return nResult;
        }

        //处理 Upnp设置 - 获取
        public static int HandleGetUpnpInfos(ref int nResult, ref string sNotification, in SetupViewDevParams objDevParams
            , ref bool bIsEnableUpnp)
        {
            try
            {
                if (!SetupWindowHelper.CheckViewModule(objDevParams))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }
                uint nOperateAPI = (uint)CynoNia.SDK.ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_UPNP_CONIG;
                string sRespBuffer = "";//通过json返回给上层
                 //生成json格式参数
                byte[] byParam;
                // Get requests send only the model and channel, packed by the shared helper,
                // instead of a hand-built string.
                DevSetBusinessHelper.GetJsonChanModelCmd(objDevParams._nModel, (uint)objDevParams._nOperateChannel, out byParam);
                nResult = DeviceCmdManager.SetDevCommand(objDevParams, nOperateAPI, byParam, ref sRespBuffer, (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS);
                dynamic objJsonResult;
                DeviceCmdManager.ParseCmdRespToResult(ref sRespBuffer, ref nResult, out objJsonResult);
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    return nResult;
                }

                // enable is converted to bool at runtime through dynamic binding. If the reply
                // lacks the key or its value cannot be converted, the exception goes to the catch
                // below, and bIsEnableUpnp keeps its previous value.
                bIsEnableUpnp = objJsonResult.enable;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return nResult;
        }

        /// <summary>
        /// 设置upnp信息
        /// </summary>
        public static int HandleSetUpnpInfos(ref int nResult, ref string sNotification, in SetupViewDevParams objDevParams
            ,  bool bIsEnableUpnp)
        {
            try
            {
                if (!SetupWindowHelper.CheckViewModule(objDevParams))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }
                //操作
                uint nOperateAPI = (uint)CynoNia.SDK.ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SET_UPNP_CONIG;
                string sRespBuffer = "";//通过json返回给上层
                string sStrCmd = "{" + "\"channel\":" + objDevParams._nOperateChannel.ToString() + ",";
                // The flag is sent as 1 or 0. For example, disabling on channel 3 sends
                // {"channel":3,"enable":0}.
                sStrCmd = sStrCmd + "\"enable\":" + (bIsEnableUpnp? "1" : "0") + "}";
                byte[] byCmd = Encoding.Default.GetBytes(sStrCmd);
                nResult = DeviceCmdManager.SetDevCommand(objDevParams, nOperateAPI, byCmd, ref sRespBuffer, (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS);
                dynamic objJsonResult;
                DeviceCmdManager.ParseCmdRespToResult(ref sRespBuffer, ref nResult, out objJsonResult);
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    return nResult;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are handled as in the other handlers. The returned nResult is the
                // last value assigned before the throw.
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return nResult;
        }

        //处理 FTP设置 - 获取
        public static int HandleGetFtpInfos(ref int nResult, ref string sNotification,
           in SetupViewDevParams objDevParams
          , ref SetupViewCommonParams objDevSetupParams, ref DeviceDefines.NetworkFtpConfigs objFtpParams)
        {
            try
            {
                if (!SetupWindowHelper.CheckViewModule(objDevParams, objFtpParams))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }
                uint nOperateAPI = (uint)CynoNia.SDK.ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_FTP_CONFIG;
                string sRespBuffer = "";//通过json返回给上层
                //生成json格式参数
                byte[] byParam;
                DevSetBusinessHelper.GetJsonChanModelCmd(objDevParams._nModel, (uint)objDevParams._nOperateChannel, out byParam);
                nResult = DeviceCmdManager.SetDevCommand(objDevParams, nOperateAPI, byParam, ref sRespBuffer, (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS);
                dynamic objJsonResult;
                DeviceCmdManager.ParseCmdRespToResult(ref sRespBuffer, ref nResult, out objJsonResult);
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    return nResult;
                }

                // A successful reply with no mode returns at once. objFtpParams is left untouched,
                // and _bIsFtpPathSet is not recomputed.
                if (objJsonResult.mode == null)
                {
                    return nResult;
                }

                // FTP通讯模式
                if (objJsonResult.mode != null)
                {
                    // Each FTP field is copied only when its key is present. Keys missing from the
                    // reply leave the caller's existing values in place.
                    objFtpParams._nFTPMode = objJsonResult.mode;
                }
                // FTP端口 0-65535
                if (objJsonResult.ftpPort != null)
                {
                    objFtpParams._nFTPPort = objJsonResult.ftpPort;
                }
                // FTP路径
                string sFTPAddress = "";
                byte[] byFTPAddress = null;
                if (objJsonResult.ftpAddr != null)
                {
                    sFTPAddress = objJsonResult.ftpAddr;
                    if (sFTPAddress != null && sFTPAddress.Length > 0)
                    {
                        // Each text field goes through three steps: it is Base64-decoded to bytes,
                        // the bytes are read as UTF-8, and the result is URL-decoded by
                        // StringHelper. An empty string skips all three steps and keeps the
                        // previous value.
                        byFTPAddress = StringHelper.FromBase64String(sFTPAddress);
                        sFTPAddress = Encoding.UTF8.GetString(byFTPAddress);
                        objFtpParams._sFTPAddress = StringHelper.DecodeUrlToString(sFTPAddress);
                    }
                }
                // FTP用户名
                if (objJsonResult.userName != null)
                {
                    // The user name is decoded by the same three steps as the address.
                    sFTPAddress = objJsonResult.userName;
                    if (sFTPAddress != null && sFTPAddress.Length > 0)
                    {
                        byFTPAddress = StringHelper.FromBase64String(sFTPAddress);
                        sFTPAddress = Encoding.UTF8.GetString(byFTPAddress);
                        objFtpParams._sFTPUser = StringHelper.DecodeUrlToString(sFTPAddress);
                    }
                }
                // FTP密码
                if (objJsonResult.password != null)
                {
                    // The password is decoded the same way and stored in _sFTPPassword.
                    sFTPAddress = objJsonResult.password;
                    if (sFTPAddress != null && sFTPAddress.Length > 0)
                    {
                        byFTPAddress = StringHelper.FromBase64String(sFTPAddress);
                        sFTPAddress = Encoding.UTF8.GetString(byFTPAddress);
                        objFtpParams._sFTPPassword = StringHelper.DecodeUrlToString(sFTPAddress);
                    }
                }
                // The flag is set from the final _sFTPAddress. That value may be the caller's
                // earlier address when the reply's ftpAddr was missing or empty, so the flag can
                // be true without a new path having been read.
                objDevSetupParams._bIsFtpPathSet = objFtpParams._sFTPAddress != null && objFtpParams._sFTPAddress.Length > 0;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            // On success, nResult holds the value left by ParseCmdRespToResult, and the caller's
            // ref objects carry the decoded fields.
            return nResult;
        }
    }
}
