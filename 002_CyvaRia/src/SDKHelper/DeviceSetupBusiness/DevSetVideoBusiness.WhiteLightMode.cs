/*
 * Reads and writes a device's white-light mode over one of two routes. When the target is an NVR
 * channel (not an IPC being operated directly) that passes IsNVRChanNorvenixIPCNHasAbilities, a
 * JSON request is sent through SetDevCommand. Otherwise a query-string CGI command goes through
 * DoCGI, keyed by the device unique key. Both methods check the view module first and send any
 * exception to ExceptionHelper. They then return nResult as it stood when the work stopped.
 */
using CyvaRia.Defines;
using CynoNia;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using Newtonsoft.Json;
using System;
using System.Text;

namespace CyvaRia.SDKHelper.DeviceSetupBusiness
{
    public partial class DevSetVideoBusiness
    {
        #region 【IPC_WHITELAMP 设备白光灯开关】2020-10-26
        /// <summary>
        ///  获取白光灯模式
        /// </summary>
        public static int HandleGetWhiteLightMode(ref int nResult, ref string sNotification,
            in SetupViewDevParams objDevParams, out int nLightMode)
        {
            // This is assigned before the try, so callers read 0 on an early return, an exception,
            // or a reply with no mode field.
            nLightMode = 0;
            try
            {
                // When the check fails, the fixed code is stored in nResult and returned, and no
                // request is sent.
                if (!SetupWindowHelper.CheckViewModule(in objDevParams, ""))
                    return nResult = 267386882;
                string strOutCfg = string.Empty;

                if (!objDevParams._IsOperatingIPC && objDevParams.IsNVRChanNorvenixIPCNHasAbilities())
                {
                    JsonNVRChanCGI nvrChanCGIType;
                    uint cmdtype = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SEND_NORVENIX_CGI;
                    // The returned string is only a seed: GetJsonNVRChanCGICmd may rewrite it and
                    // also replaces cmdtype. The reqData produced here is overwritten before it is
                    // sent.
                    string strJsonReqCmd = DevSetBusinessHelper.GetJsonChanModelCmd(objDevParams._nModel, (uint)objDevParams._nOperateChannel, out byte[] reqData);
                    DeviceCmdManager.GetJsonNVRChanCGICmd(objDevParams._objNVRChannelInfo.model, IVY_NVR_CGITYPE.IVY_NVR_GET_WHITELAMP_CONFIG,
                      in objDevParams, ref strJsonReqCmd, out cmdtype, out nvrChanCGIType);
                    // The encoding happens after the rewrite, so the bytes match the final command
                    // text.
                    reqData = Encoding.Default.GetBytes(strJsonReqCmd);
                    nResult = DeviceCmdManager.SetDevCommand(in objDevParams, cmdtype, reqData, ref strOutCfg);

                    // The reply parser may change nResult as well as produce the dynamic object
                    // read below.
                    DeviceCmdManager.ParseCmdRespToResult(ref strOutCfg, ref nResult, out dynamic jsonObj);
                    if (jsonObj != null)
                    {
                        // Both keys are checked and Lightmode is read second, so it wins when both
                        // are present. For example, mode 1 and Lightmode 2 give 2.
                        if (jsonObj.mode != null)
                        {
                            nLightMode = jsonObj.mode;
                        }
                        if (jsonObj.Lightmode != null)
                        {
                            nLightMode = jsonObj.Lightmode;
                        }
                    }
                }
                else
                {
                    string strReqCmd = "cmd=getWhiteLightConfig";
                    byte[] reqData = Encoding.Default.GetBytes(strReqCmd);
                    nResult = DeviceCmdManager.DoCGI(objDevParams._sDevUniqueKey, reqData, ref strOutCfg);

                    DeviceCmdManager.ParseCGIRespToResult(ref strOutCfg, ref nResult, out dynamic jsonObj);
                    // On the direct CGI route only the Lightmode key is read.
                    if (jsonObj != null && jsonObj.Lightmode != null)
                    {
                        nLightMode = jsonObj.Lightmode;
                    }
                }
            }
            catch (Exception e)
            {
                // The exception is not rethrown, so the method still returns the last value
                // written to nResult.
                ExceptionHelper.ExceptionParser(false, ref e, true);
            }
            return nResult;
        }

        /// <summary>
        ///  设置白光灯模式
        /// </summary>
        public static int HandleSetWhiteLightMode(ref int nResult, ref string sNotification,
            in SetupViewDevParams objDevParams, int nLightMode)
        {
            try
            {
                if (!SetupWindowHelper.CheckViewModule(in objDevParams, ""))
                    return nResult = 267386882;
                string strOutCfg = string.Empty;
                if (!objDevParams._IsOperatingIPC && objDevParams.IsNVRChanNorvenixIPCNHasAbilities())
                {
                    // NVR的通道IPC接入
                    uint cmdtype = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SEND_NORVENIX_CGI;

                    // The same value goes under both keys the getter accepts. For example, channel
                    // 3 and mode 2 give {"channel":3, "Lightmode":2, "mode":2}.
                    string nvrfmt = "{\"channel\":" + objDevParams._nOperateChannel +
                                        ", \"Lightmode\":" + nLightMode + ", \"mode\":" + nLightMode + "}";

                    JsonNVRChanCGI nvrChanCGIType;

                    // This can rewrite nvrfmt and replaces cmdtype, so the IVY_CTRL_MSG_SEND_NORVENIX_CGI default is kept
                    // only if the call leaves it as is.
                    DeviceCmdManager.GetJsonNVRChanCGICmd(objDevParams._objNVRChannelInfo.model, IVY_NVR_CGITYPE.IVY_NVR_SET_WHITELAMP_CONFIG,
                       in objDevParams, ref nvrfmt, out cmdtype, out nvrChanCGIType);
                    byte[] by = Encoding.Default.GetBytes(nvrfmt);

                    nResult = DeviceCmdManager.SetDevCommand(in objDevParams, cmdtype, by, ref strOutCfg);

                    // Parsing lets the device's reply adjust nResult, which is the value returned.
                    DeviceCmdManager.ParseCmdRespToResult(ref strOutCfg, ref nResult, out dynamic jsonObj);
                }
                else
                {
                    // For example, nLightMode 1 yields "cmd=setWhiteLightConfig&Lightmode=1".
                    string strReqCmd = "cmd=setWhiteLightConfig&Lightmode=" + nLightMode;
                    byte[] reqData = Encoding.Default.GetBytes(strReqCmd);
                    nResult = DeviceCmdManager.DoCGI(objDevParams._sDevUniqueKey, reqData, ref strOutCfg);

                    DeviceCmdManager.ParseCGIRespToResult(ref strOutCfg, ref nResult, out dynamic jsonObj);
                }
            }
            catch (Exception e)
            {
                // As in the getter, a failure here leaves nResult at whatever it held before the
                // throw.
                ExceptionHelper.ExceptionParser(false, ref e, true);
            }
            return nResult;
        }
        #endregion
    }
}
