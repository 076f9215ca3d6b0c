/*
 * Wraps device setup queries and settings as static methods that all follow one sequence. Each
 * confirms the setup view through SetupWindowHelper.CheckViewModule, builds a JSON request as
 * bytes, sends it through DeviceCmdManager, and turns the reply into a result code and an object.
 * Every method returns early on a failed check or a non-success result. Exceptions go to
 * ExceptionHelper.ExceptionParser and are not rethrown. Successful replies are written back into
 * caller-owned state: flags and channel UID data in DevFlagsFromVMS, product configuration in
 * DevInfoInAddView, and battery data or the voice flag in ref parameters.
 */
using CyvaRia.Defines;
using CynoNia.Defines.DeviceDefines;
using CynoNia.Model.Log;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using Newtonsoft.Json;
using System;

namespace CyvaRia.SDKHelper.DeviceSetupBusiness
{
    public partial class DevSetBasicBusiness
    {
        #region 批量获取设备基础信息

        /// <summary>
        /// Queries P2P info for the operating channel and records what the reply shows in the
        /// device's DevFlagsFromVMS; nResult is both written through ref and returned.
        /// </summary>
        public static int HandleGetP2PInfos(ref int nResult, ref string sNotification, in SetupViewDevParams objDevParams)
        {
            try
            {
                //1.0 检查窗口状态
                if (!SetupWindowHelper.CheckViewModule(in objDevParams, ""))
                {
                    // The view check failed, so no command is sent and this fixed code is reported
                    // in place of a device result.
                    nResult = 267386882;
                    return nResult;
                }

                uint nCmdId = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_P2P_INFO;
                string sRespJson = "";

                //1.1 构建命令
                DevSetBusinessHelper.GetJsonChanModelCmd(objDevParams._nModel, (uint)objDevParams._nOperateChannel, out byte[] byteArrayRequest);

                //1.2 发送命令
                nResult = DeviceCmdManager.SetDevCommand(in objDevParams, nCmdId, byteArrayRequest, ref sRespJson);

                //1.3 解析命令响应
                DeviceCmdManager.ParseCmdRespToResult(ref sRespJson, ref nResult, out dynamic objResponse);

                // ParseCmdRespToResult can turn a send success into a failure taken from the reply
                // body, so the check comes after parsing; the flags below change only on a fully
                // successful reply.
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    return nResult;
                }

                //1.4 检查是否支持云主机新设备Id
                LogHelper.WriteDebugLog(nResult, LogWriteFilter._nDevSetupDebugLog, "GetP2PInfos", sRespJson);
                // The flags object comes from the device params; if none is returned, the reply is
                // logged but nothing is recorded.
                DevFlagsFromVMS objDevFlagsFromVMS = null;
                objDevParams?.GetDevFlagsFromVMS(ref objDevFlagsFromVMS);
                if (objDevFlagsFromVMS != null)
                {
                    objDevFlagsFromVMS._bHasGetP2PInfo = true;
                    // Any value in isEnableDevId, as long as the field is present, marks support;
                    // this code only ever sets the flag to true and never clears it.
                    if (objResponse.isEnableDevId != null)
                    {
                        objDevFlagsFromVMS._IsSupportCloudServerNewDevId = true;
                    }

                    // The same raw reply is deserialized a second time into the typed channel UID
                    // model, replacing any earlier one, and is then forced enabled whatever the
                    // device reported.
                    objDevFlagsFromVMS._objJsonChanUid = JsonConvert.DeserializeObject<JsonChanUid>(sRespJson);
                    if (objDevFlagsFromVMS._objJsonChanUid != null)
                    {
                        objDevFlagsFromVMS._objJsonChanUid.isEnable = 1;
                    }
                }
            }
            catch (Exception ex)
            {
                // The method then returns whatever nResult held when the exception occurred, which
                // can be the success code from the send.
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return nResult;
        }

        #endregion 批量获取设备基础信息

        #region 1935 透传到RTSP

        /// <summary>
        /// Reads the product configuration, for HIKVision-type devices only. It returns both the
        /// raw reply and its typed form, and copies the typed form into the add-view cache.
        /// </summary>
        public static int ExcuteGetDevPublishConfig(DevSDKType nSDKType, in SetupViewDevParams objDevParams, out string sResponse, out IVYPTZConfigParamEx objIVYPTZConfigParamEx)
        {
            // Starting from this code means any other SDK type gets it back without the device
            // being contacted, with sResponse empty and the out config null.
            const int RESULT_ERR_NOT_SUPPORT = 12;
            int nResult = RESULT_ERR_NOT_SUPPORT;
            sResponse = "";
            objIVYPTZConfigParamEx = null;
            try
            {
                if (nSDKType != DevSDKType.HIKVision)
                {
                    return nResult;
                }

                //1.0 检查窗口状态
                if (!SetupWindowHelper.CheckViewModule(in objDevParams, ""))
                {
                    nResult = 267386882;
                    return nResult;
                }

                // This request always targets channel 0, not the operating channel used by the
                // other methods.
                var objSetStatusDefine = new JsonChanCmd() { channel = 0 };
                string sObjContent = Newtonsoft.Json.JsonConvert.SerializeObject(objSetStatusDefine);
                uint nCmdId = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_DEVICE_PRODUCT_CONFIG;
                byte[] byteArrayRequest = System.Text.Encoding.Default.GetBytes(sObjContent);

                //1.0 发送命令
                nResult = DeviceCmdManager.SetDevCommandForPublishToolOnly(default(LoginMode), in objDevParams, nCmdId, byteArrayRequest, ref sResponse);

                //1.1 解析命令响应
                DeviceCmdManager.ParseCmdRespToResult(ref sResponse, ref nResult, out object objResponse);
                // The send uses the publish-tool-only path with a default LoginMode; as above, the
                // result is checked after parsing so that a failure reported in the reply body
                // also stops here.
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    return nResult;
                }

                // sResponse already holds the raw reply on both paths, but the typed config is set
                // only once this point is reached.
                objIVYPTZConfigParamEx = JsonConvert.DeserializeObject<IVYPTZConfigParamEx>(sResponse);

                //1.3拷贝到缓存中
                DevInfoInAddView objDevInfoInAddView = null;
                objDevParams?.GetDevInfoInAddView(ref objDevInfoInAddView);
                if (objDevInfoInAddView != null)
                {
                    // With no add-view object available, the config is still returned, just not
                    // cached.
                    objDevInfoInAddView.CopyFromDevConfig(ref objIVYPTZConfigParamEx);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return nResult;
        }

        #endregion 1935 透传到RTSP

        #region 使用JsonChanCmd的指令

        /// <summary>
        /// Generic fetch: nMainCmdId picks the device command and nSubCmdId is packed into a
        /// JsonChanCmd request for the operating channel. The parsed reply is handed back untyped
        /// for the caller to read.
        /// </summary>
        public static int GetDevInfosUsingJsonChanCmd(ALVOVIA_COMMAND_ID nMainCmdId, int nSubCmdId, ref int nResult, ref string sNotification, in SetupViewDevParams objDevParams, out object objDynamicResponse)
        {
            objDynamicResponse = null;
            try
            {
                //1.0 检查窗口状态
                if (!SetupWindowHelper.CheckViewModule(in objDevParams, ""))
                {
                    nResult = 267386882;
                    return nResult;
                }

                //1.1 构建命令
                DevSetBusinessHelper.GetJsonChanCmdCmd(nSubCmdId, (uint)objDevParams._nOperateChannel, out byte[] byteArrayRequest);

                //1.2 发送命令
                string sRespJson = "";
                // Only this send passes an explicit 50000 argument; the other sends here rely on
                // the default.
                nResult = DeviceCmdManager.SetDevCommand(in objDevParams, (uint)nMainCmdId, byteArrayRequest, ref sRespJson, 50000);

                //1.3 解析命令响应
                DeviceCmdManager.ParseCmdRespToResult(ref sRespJson, ref nResult, out objDynamicResponse);

                // On failure objDynamicResponse keeps whatever ParseCmdRespToResult produced, so
                // callers must check the returned code before reading it.
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    return nResult;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return nResult;
        }

        #endregion 使用JsonChanCmd的指令

        #region 电池电压

        /// <summary>
        /// Reads battery status into the caller's LowPowerDevBatteryQuantity; on an early return or
        /// an exception before deserialization, the caller's object is left as it was.
        /// </summary>
        public static int HandleGetBPIBatteryStatus(ref int nResult, ref string sNotification, in SetupViewDevParams objDevParams, ref LowPowerDevBatteryQuantity objLowPowerDevBatteryQuantity)
        {
            try
            {
                //1.0 检查窗口状态
                if (!SetupWindowHelper.CheckViewModule(in objDevParams, ""))
                {
                    nResult = 267386882;
                    return nResult;
                }

                uint nCmdId = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_BPI_BATTERY_STATUS;
                string sResponse = "";

                //1.1 构建命令
                DevSetBusinessHelper.GetJsonChanModelCmd(objDevParams._nModel, (uint)objDevParams._nOperateChannel, out byte[] byteArrayRequest);

                //1.2 发送命令
                nResult = DeviceCmdManager.SetDevCommand(in objDevParams, nCmdId, byteArrayRequest, ref sResponse);
                // The reply is never passed to ParseCmdRespToResult, so only the send result
                // decides success, and the raw JSON is deserialized directly.
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    return nResult;
                }

                objLowPowerDevBatteryQuantity = Newtonsoft.Json.JsonConvert.DeserializeObject<LowPowerDevBatteryQuantity>(sResponse);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return nResult;
        }

        #endregion 电池电压

        #region HandleSetVoiceState

        /// <summary>
        /// Sends the desired voice-enable state for the operating channel. bIsVoiceEnable is only
        /// read here, and success is judged from the parsed reply.
        /// </summary>
        public static int HandleSetVoiceState(ref int nResult, ref string sNotification, in SetupViewDevParams objDevParams, ref bool bIsVoiceEnable)
        {
            try
            {
                //1.0 检查窗口状态
                if (!SetupWindowHelper.CheckViewModule(in objDevParams, ""))
                {
                    nResult = 267386882;
                    return nResult;
                }

                uint nCmdId = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SET_VOICE_STATE;
                string sRespJson = "";

                //1.1 构建命令
                DevSetBusinessHelper.GetJsonChanIsEnableCmd(bIsVoiceEnable, objDevParams._nOperateChannel, out byte[] byteArrayRequest);

                //1.2 发送命令
                nResult = DeviceCmdManager.SetDevCommand(in objDevParams, nCmdId, byteArrayRequest, ref sRespJson);

                //1.3 解析命令响应
                DeviceCmdManager.ParseCmdRespToResult(ref sRespJson, ref nResult, out object objResponse);

                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    return nResult;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return nResult;
        }

        #endregion HandleSetVoiceState

        #region HandleGetVoiceState

        /// <summary>
        /// Reads the voice-enable state. bIsVoiceEnable changes only on a successful reply that
        /// contains isEnable, so callers should preset it to their fallback value.
        /// </summary>
        public static int HandleGetVoiceState(ref int nResult, ref string sNotification, in SetupViewDevParams objDevParams, ref bool bIsVoiceEnable)
        {
            try
            {
                //1.0 检查窗口状态
                if (!SetupWindowHelper.CheckViewModule(in objDevParams, ""))
                {
                    nResult = 267386882;
                    return nResult;
                }

                uint nCmdId = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_VOICE_STATE;
                string sRespJson = "";

                //1.1 构建命令
                DevSetBusinessHelper.GetJsonChanModelCmd(objDevParams._nModel, (uint)objDevParams._nOperateChannel, out byte[] byteArrayRequest);

                //1.2 发送命令
                nResult = DeviceCmdManager.SetDevCommand(in objDevParams, nCmdId, byteArrayRequest, ref sRespJson);

                //1.3 解析命令响应
                DeviceCmdManager.ParseCmdRespToResult(ref sRespJson, ref nResult, out dynamic objResponse);

                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    return nResult;
                }
                // A reply without isEnable leaves the caller's value untouched. The dynamic
                // assignment converts the field to bool at runtime; a value that cannot convert
                // throws and ends in the catch with nResult still holding success.
                if (objResponse.isEnable != null)
                {
                    bIsVoiceEnable = objResponse.isEnable;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return nResult;
        }

        #endregion HandleGetVoiceState
    }
}
