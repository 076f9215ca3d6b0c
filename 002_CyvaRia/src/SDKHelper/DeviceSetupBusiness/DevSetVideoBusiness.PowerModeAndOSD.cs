/*
 * Sends video-related get and set requests to a device and copies the replies back into values the
 * caller passed in. Each handler first checks the view module against the device parameters. It
 * then builds a JSON body, sends it through DeviceCmdManager.SetDevCommand, and hands the reply to
 * ParseCmdRespToResult, which can change the result code and yields a parsed object. The body
 * comes from the model and channel, from the serialized caller object, or is written by hand. A
 * nonzero result ends a handler before any output is changed, and exceptions are passed to
 * ExceptionHelper rather than thrown.
 */
using CyvaRia.Defines;
using CynoNia.Defines;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using Newtonsoft.Json;
using System;
using System.Data;
using System.Text;
using DeviceDefines = CynoNia.Defines.DeviceDefines;

namespace CyvaRia.SDKHelper.DeviceSetupBusiness
{
    /// <summary>
    /// 设备配置-视频相关业务
    /// </summary>
    public partial class DevSetVideoBusiness
    {
        /// <summary>
        /// 获取主码流（云台）模式0-未知1-彩转黑，2-一直彩色，3-一直黑白
        /// </summary>
        /// <param name="nResult"></param>
        /// <param name="sNotification"></param>
        /// <param name="objDevParams"></param>
        /// <returns></returns>
        public static int HandleGetPowerMode(ref int nResult, ref string sNotification, in SetupViewDevParams objDevParams,
            ref int nPowerMode)
        {
            // nPowerMode is written only when the call succeeds and the reply carries a mode, so
            // callers should give it a starting value.
            try
            {
                // The check gets an empty string here instead of a data object; if it fails, the
                // fixed code below is returned and no device call is made.
                if (!SetupWindowHelper.CheckViewModule(in objDevParams, ""))
                {
                    nResult = 267386882;
                    return nResult;
                }

                // The request body holds only the model and the operating channel, as built by
                // GetJsonChanModelCmd.
                uint uCmdType = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_ENVIRONMENT;
                string strResp = "";
                DevSetBusinessHelper.GetJsonChanModelCmd(objDevParams._nModel,
                    (uint)objDevParams._nOperateChannel,
                    out var JsonCmdBytes);
                nResult = DeviceCmdManager.SetDevCommand(in objDevParams, uCmdType, JsonCmdBytes, ref strResp);
                // The reply is parsed even when SetDevCommand returned nonzero, and parsing can
                // replace nResult, so the check below sees its final value.
                DeviceCmdManager.ParseCmdRespToResult(ref strResp, ref nResult, out var objResult);
                if (nResult != 0)
                    return nResult;

                // mode is nullable in the parsed reply; when it is absent, nPowerMode keeps what
                // the caller passed in.
                if (objResult.mode != null)
                    nPowerMode = (int)objResult.mode;
            }
            catch (Exception ex)
            {
                // The exception is not rethrown, so nResult keeps whatever value it held when the
                // throw happened, which may still be the caller's input.
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return nResult;
        }

        /// <summary>
        /// 获取NVR叠加信息
        /// </summary>
        /// <param name="nResult"></param>
        /// <param name="sNotification"></param>
        /// <param name="objDevParams"></param>
        /// <returns></returns>
        public static int HandleGetNVRDisplayInfos(ref int nResult, ref string sNotification, in SetupViewDevParams objDevParams,
            ref DeviceDefines.NVROSDInfos objDevOSDInfos)
        {
            try
            {
                // Here the check also receives the caller's OSD object.
                if (!SetupWindowHelper.CheckViewModule(in objDevParams, objDevOSDInfos))
                {
                    nResult = 267386882;
                    return nResult;
                }

                uint uCmdType = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_OSD_PARAM;
                string strResp = "";
                DevSetBusinessHelper.GetJsonChanModelCmd(objDevParams._nModel,
                    (uint)objDevParams._nOperateChannel,
                    out var JsonCmdBytes);
                nResult = DeviceCmdManager.SetDevCommand(in objDevParams, uCmdType, JsonCmdBytes, ref strResp);
                DeviceCmdManager.ParseCmdRespToResult(ref strResp, ref nResult, out var objResult);
                if (nResult != 0)
                    return nResult;

                // The raw reply string is deserialized a second time, and the new object replaces
                // the caller's object outright; fields missing from the reply take their defaults.
                objDevOSDInfos = JsonConvert.DeserializeObject<DeviceDefines.NVROSDInfos>(strResp);
                
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return nResult;
        }

        /// <summary>
        /// 设置NVR叠加信息
        /// </summary>
        /// <param name="nResult"></param>
        /// <param name="sNotification"></param>
        /// <param name="objDevParams"></param>
        /// <param name="objDevOSDInfos"></param>
        /// <returns></returns>
        public static int HandleSetNVRDisplayInfos(ref int nResult, ref string sNotification, in SetupViewDevParams objDevParams, 
            ref DeviceDefines.NVROSDInfos objDevOSDInfos)
        {
            try
            {
                if (!SetupWindowHelper.CheckViewModule(in objDevParams, objDevOSDInfos))
                {
                    nResult = 267386882;
                    return nResult;
                }

                string strResp = "";
                //1. 设置协议
                uint uCmdType = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SET_OSD_PARAM;

                // The caller's object is serialized as it stands, so its property names form the
                // body; unlike the other handlers, no channel or model is added here.
                string strJosnCmd = JsonConvert.SerializeObject(objDevOSDInfos); ;
                // Encoding.Default is the system ANSI code page on .NET Framework and UTF-8 on
                // .NET Core, so non-ASCII text can be encoded differently on each runtime.
                byte[] JsonCmdBytes = Encoding.Default.GetBytes(strJosnCmd);
                nResult = DeviceCmdManager.SetDevCommand(in objDevParams, uCmdType, JsonCmdBytes, ref strResp);
                DeviceCmdManager.ParseCmdRespToResult(ref strResp, ref nResult, out var objResult);

                if (nResult != 0)
                    return nResult;

                // 获取结果
                if (objResult.osdType != null)
                    objDevOSDInfos.osdType = objResult.osdType;
                // Only osdType and dispPos from the reply are copied back into the caller's
                // object; its other fields keep the values that were sent.
                if (objResult.dispPos != null)
                    objDevOSDInfos.dispPos = objResult.dispPos;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return nResult;
        }

        /// <summary>
        /// 设置叠加OSD信息
        /// </summary>
        /// <param name="nResult"></param>
        /// <param name="sNotification"></param>
        /// <param name="objDevParams"></param>
        /// <param name="objDevOSDInfos"></param>
        /// <returns></returns>
        public static int HandleSetDisplayInfos(ref int nResult, ref string sNotification, in SetupViewDevParams objDevParams,
            ref DeviceDefines.DevOSDInfos objDevOSDInfos)
        {
            try
            {
                if (!SetupWindowHelper.CheckViewModule(in objDevParams, objDevOSDInfos))
                {
                    nResult = 267386882;
                    return nResult;
                }

                // nDisplayOtherTypes is the base value, and the two flags add 1 and 2 to it.
                // Example: a base of 4 with time and name both shown gives 4 + 1 + 2 = 7; a base
                // of 0 with only time shown gives 1.
                int nDispaySetFlag = objDevOSDInfos.nDisplayOtherTypes;
                nDispaySetFlag += objDevOSDInfos.bIsDisplayTime ? 1 : 0;    // 1：OSD上显示日期 
                nDispaySetFlag += objDevOSDInfos.bIsDisplayName ? 2 : 0;    // 2：OSD上显示名称
                //1. 设置协议
                uint uCmdType = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SET_OSD_PARAM;
                string strResp = "";

                // The body is built by hand, so the field names and the channel number must match
                // what IVY_CTRL_MSG_SET_OSD_PARAM expects; the values are plain integers and need no quoting.
                string strJosnCmd = "{\"channel\":" + objDevParams._nOperateChannel.ToString() + ",";
                strJosnCmd += "\"osdType\":" + nDispaySetFlag.ToString() + ",";
                // nDisplayPosition is sent as a raw integer with no range check.
                strJosnCmd += "\"dispPos\":" + objDevOSDInfos.nDisplayPosition.ToString() + "}";
                byte[] JsonCmdBytes = Encoding.Default.GetBytes(strJosnCmd);
                nResult = DeviceCmdManager.SetDevCommand(in objDevParams, uCmdType, JsonCmdBytes, ref strResp);
                // objResult is not read afterwards; only nResult decides the outcome, and the
                // caller's object is left unchanged.
                DeviceCmdManager.ParseCmdRespToResult(ref strResp, ref nResult, out var objResult);

                if (nResult != 0)
                    return nResult;

            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return nResult;
        }
    }
}
