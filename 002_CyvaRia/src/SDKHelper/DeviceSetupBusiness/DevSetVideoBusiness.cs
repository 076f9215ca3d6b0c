/*
 * Sends video settings to a device and reads them back: RTMP streaming config with live start and
 * stop, light-vision switch mode, white or fill light, and siren config. Each handler first checks
 * the view parameters with SetupWindowHelper.CheckViewModule, then builds a command body, encodes
 * it with Encoding.Default and sends it through DeviceCmdManager.SetDevCommand, or through DoCGI
 * on the IVY_ONLY path. The outcome travels in the ref nResult, which each handler also returns,
 * and a read handler fills its out or ref model only after a successful reply. For a recorder
 * channel whose camera has abilities, GetJsonNVRChanCGICmd rewrites both the command text and the
 * command code. Exceptions are caught and passed to ExceptionHelper.ExceptionParser, after which
 * nResult is returned as it stands.
 */
using CyvaRia.Defines;
using CyvaRia.SDKHelper.DeviceSetupBusiness;
using CynoNia.Defines;
using CynoNia.Defines.DeviceDefines;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using Newtonsoft.Json;
using System;
using System.Text;

namespace CyvaRia.SDKHelper.DeviceSetupBusiness
{
    public partial class DevSetVideoBusiness
    {
        /// <summary>
        /// Builds an encoded copy of the caller's RTMP config, serializes that copy to JSON and
        /// sends it with IVY_CTRL_MSG_SET_LIVECAMERA_RTMP. Nothing is read back from the reply
        /// except the result code, so on success nResult is whatever ParseCmdRespToResult leaves in
        /// it.
        /// </summary>
        public static Int32 HandleSetRTMPConfig(ref Int32 nResult, ref String sNotification, in SetupViewDevParams objDevParams, in DeviceRTMPConfig objDeviceRTMPConfig)
        {
            try
            {
                // The config itself goes to the check, so a rejected view or config returns the
                // fixed hex code below and no command is sent.
                if (!SetupWindowHelper.CheckViewModule(objDevParams, objDeviceRTMPConfig))
                {
                    // The same hex literal is parsed on every failed check in this class, so
                    // callers can tell a rejected request apart from a device result.
                    nResult = Int32.Parse("0FF00002", System.Globalization.NumberStyles.HexNumber);
                    return nResult;
                }
                DeviceRTMPConfig objConfigEncoded = new DeviceRTMPConfig();
                // An in parameter cannot be passed by ref, so the reference is taken into a local
                // first, and any reassignment SetDeviceRTMPConfigEncoded makes through ref stays
                // inside this method.
                DeviceRTMPConfig objConfigSource = objDeviceRTMPConfig;
                objConfigEncoded.SetDeviceRTMPConfigEncoded(ref objConfigSource);
                // The encoded object, not the caller's, is what gets serialized, so the device
                // receives the encoded field values.
                String sJson = JsonConvert.SerializeObject(objConfigEncoded);
                Byte[] bCmdText = System.Text.Encoding.Default.GetBytes(sJson);
                uint nCmdCode = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SET_LIVECAMERA_RTMP;
                String sResponse = "";
                // SetDevCommand returns the transport result and fills sResponse with the device
                // reply.
                nResult = DeviceCmdManager.SetDevCommand(objDevParams, nCmdCode, bCmdText, ref sResponse);
                // Both the reply and nResult go in by ref, so the result the device reports can
                // replace the transport result; the third output is not needed here.
                DeviceCmdManager.ParseCmdRespToResult(ref sResponse, ref nResult, out _);
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    return nResult;
                }
            }
            catch (Exception ex)
            {
                // Any exception, a JSON error included, ends here; nResult then holds whatever was
                // last assigned, which is the caller's incoming value if the throw came before
                // SetDevCommand.
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return nResult;
        }

        /// <summary>
        /// Reads the RTMP config for the operating channel. On success the reply is deserialized in
        /// its encoded form and decoded into the caller's ref object; on any failure that object is
        /// left as it was passed in.
        /// </summary>
        public static Int32 HandleGetRTMPConfig(ref Int32 nResult, ref String sNotification, in SetupViewDevParams objDevParams, ref DeviceRTMPConfig objDeviceRTMPConfig)
        {
            try
            {
                // A read has no model to validate, so an empty string is passed in its place.
                if (!SetupWindowHelper.CheckViewModule(objDevParams, ""))
                {
                    nResult = Int32.Parse("0FF00002", System.Globalization.NumberStyles.HexNumber);
                    return nResult;
                }
                uint nCmdCode = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_LIVECAMERA_RTMP;
                String sResponse = "";
                Byte[] bCmdText;
                // The request body is built from the device model and the operating channel, cast
                // to uint for the helper.
                DevSetBusinessHelper.GetJsonChanModelCmd(objDevParams._nModel, (uint)objDevParams._nOperateChannel, out bCmdText);
                nResult = DeviceCmdManager.SetDevCommand(objDevParams, nCmdCode, bCmdText, ref sResponse);
                DeviceCmdManager.ParseCmdRespToResult(ref sResponse, ref nResult, out _);
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    return nResult;
                }

                // The reply must be JSON shaped like DeviceRTMPConfig; a parse error is caught
                // below and leaves the caller's object untouched.
                DeviceRTMPConfig objConfigEncoded = JsonConvert.DeserializeObject<DeviceRTMPConfig>(sResponse);
                // Decoding writes into the caller's object by ref, which reverses what
                // SetDeviceRTMPConfigEncoded does on the set path.
                DeviceRTMPConfig.GetDeviceRTMPConfigDecoded(ref objConfigEncoded, ref objDeviceRTMPConfig);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return nResult;
        }



        /// <summary>
        /// Starts an RTMP live broadcast. Unlike the set-config path, the broadcast info is
        /// serialized as it is, with no encoding step, and the reply only yields a result code.
        /// </summary>
        public static Int32 HandleStartRTMPLiveBroadcast(ref Int32 nResult, ref String sNotification, in SetupViewDevParams objDevParams, in RTMPLiveBroadcastInfo objRTMPLiveBroadcastInfo)
        {
            try
            {
                if (!SetupWindowHelper.CheckViewModule(objDevParams, objRTMPLiveBroadcastInfo))
                {
                    nResult = Int32.Parse("0FF00002", System.Globalization.NumberStyles.HexNumber);
                    return nResult;
                }
                // Serialization happens after validation, so an info object that fails the check
                // is never converted to JSON.
                String sJson = JsonConvert.SerializeObject(objRTMPLiveBroadcastInfo);
                Byte[] bCmdText = System.Text.Encoding.Default.GetBytes(sJson);
                uint nCmdCode = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_LIVECAMERA_START_RTMP;
                String sResponse = "";
                nResult = DeviceCmdManager.SetDevCommand(objDevParams, nCmdCode, bCmdText, ref sResponse);
                DeviceCmdManager.ParseCmdRespToResult(ref sResponse, ref nResult, out _);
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


        /// <summary>
        /// Stops the RTMP live broadcast using the same model and channel body as the RTMP read,
        /// with only the command code changed; nothing is parsed from the reply apart from the
        /// result.
        /// </summary>
        public static Int32 HandleStopRTMPLiveBroadcast(ref Int32 nResult, ref String sNotification, in SetupViewDevParams objDevParams)
        {
            try
            {
                if (!SetupWindowHelper.CheckViewModule(objDevParams, ""))
                {
                    nResult = Int32.Parse("0FF00002", System.Globalization.NumberStyles.HexNumber);
                    return nResult;
                }
                uint nCmdCode = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_LIVECAMERA_STOP_RTMP;
                String sResponse = "";
                Byte[] bCmdText;
                // The same model and channel body as the read keeps the stop addressed to the
                // channel that is being operated.
                DevSetBusinessHelper.GetJsonChanModelCmd(objDevParams._nModel, (uint)objDevParams._nOperateChannel, out bCmdText);
                nResult = DeviceCmdManager.SetDevCommand(objDevParams, nCmdCode, bCmdText, ref sResponse);
                DeviceCmdManager.ParseCmdRespToResult(ref sResponse, ref nResult, out _);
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



        /// <summary>
        /// Reads the light-vision switch mode, filling the out config only after the device reports
        /// success.
        /// </summary>
        public static Int32 HandleGetIVYLightVisionMode(ref Int32 nResult, ref String sNotification, in SetupViewDevParams objDevParams, out IVYLightVisionModeConfig objIVYLightVisionModeConfig)
        {
            // An out parameter must be assigned before any return, so null stands for no config
            // received on early returns and on exceptions.
            objIVYLightVisionModeConfig = null;
            try
            {
                if (!SetupWindowHelper.CheckViewModule(objDevParams, ""))
                {
                    nResult = Int32.Parse("0FF00002", System.Globalization.NumberStyles.HexNumber);
                    return nResult;
                }
                uint nCmdCode = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_LIGHT_VISION_SWITCH_MODE_CONFIG;
                String sResponse = "";
                Byte[] bCmdText;
                // A recorder channel with abilities replaces both the command text and the command
                // code, so the default body and IVY_CTRL_MSG_GET_LIGHT_VISION_SWITCH_MODE_CONFIG apply only when the device is addressed
                // directly.
                string sCmd = DevSetBusinessHelper.GetJsonChanEnableCmd(1, (uint)objDevParams._nOperateChannel, out bCmdText);
                if (!objDevParams._IsOperatingIPC && objDevParams.IsNVRChanNorvenixIPCNHasAbilities())
                {
                    // sCmd is rewritten in place for the recorder channel and nCmdCode is
                    // overwritten; the last output is discarded.
                    DeviceCmdManager.GetJsonNVRChanCGICmd(objDevParams._objNVRChannelInfo.model, IVY_NVR_CGITYPE.IVY_NVR_GetSmartLightConfig, objDevParams, ref sCmd, out nCmdCode, out var _);
                }
                // Encoding sCmd again replaces the bytes GetJsonChanEnableCmd put in bCmdText, so
                // the command actually sent is the rewritten one when the channel branch ran.
                bCmdText = System.Text.Encoding.Default.GetBytes(sCmd);
                nResult = DeviceCmdManager.SetDevCommand(objDevParams, nCmdCode, bCmdText, ref sResponse);
                DeviceCmdManager.ParseCmdRespToResult(ref sResponse, ref nResult, out _);
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    return nResult;
                }
                // The reply is deserialized directly, so it must be JSON shaped like
                // IVYLightVisionModeConfig on both the device and the channel path.
                objIVYLightVisionModeConfig = JsonConvert.DeserializeObject<IVYLightVisionModeConfig>(sResponse);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return nResult;
        }

        /// <summary>
        /// The config is serialized as is. For a recorder channel it is wrapped into that channel's
        /// command, which also replaces IVY_CTRL_MSG_SET_LIGHT_VISION_SWITCH_MODE_CONFIG.
        /// </summary>
        public static Int32 HandleSetIVYLightVisionMode(ref Int32 nResult, ref String sNotification, in SetupViewDevParams objDevParams, ref IVYLightVisionModeConfig objIVYLightVisionModeConfig)
        {
            try
            {
                // The config is passed for validation, so a rejected object is never serialized or
                // sent.
                if (!SetupWindowHelper.CheckViewModule(objDevParams, objIVYLightVisionModeConfig))
                {
                    nResult = Int32.Parse("0FF00002", System.Globalization.NumberStyles.HexNumber);
                    return nResult;
                }
                uint nCmdCode = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SET_LIGHT_VISION_SWITCH_MODE_CONFIG;
                String sResponse = "";
                // Serialization comes before the channel check because GetJsonNVRChanCGICmd takes
                // this JSON by ref and wraps it.
                String sCmd = JsonConvert.SerializeObject(objIVYLightVisionModeConfig);
                if (!objDevParams._IsOperatingIPC && objDevParams.IsNVRChanNorvenixIPCNHasAbilities())
                {
                    DeviceCmdManager.GetJsonNVRChanCGICmd(objDevParams._objNVRChannelInfo.model, IVY_NVR_CGITYPE.IVY_NVR_SetSmartLightConfig, objDevParams, ref sCmd, out nCmdCode, out var _);
                }
                Byte[] bCmdText = System.Text.Encoding.Default.GetBytes(sCmd);
                nResult = DeviceCmdManager.SetDevCommand(objDevParams, nCmdCode, bCmdText, ref sResponse);
                DeviceCmdManager.ParseCmdRespToResult(ref sResponse, ref nResult, out _);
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



        /// <summary>
        /// Reads the white or fill light state through one of three paths chosen by the
        /// recorder-channel test and nSDKType, and sets bIsFloodLightModel before any command is
        /// sent. If neither path matches, for example another SDK type on a direct device, nothing
        /// is sent, nResult comes back unchanged and the out object stays null.
        /// </summary>
        public static Int32 HandleGetWhiteLightConfig(DevSDKType nSDKType, ref Int32 nResult, ref String sNotification, in SetupViewDevParams objDevParams, out WhiteLightBrightness objWhiteLightBrightness
            , out Boolean bIsFloodLightModel)
        {
            // Both outputs get defaults first so that every return and the catch path leave them
            // assigned.
            bIsFloodLightModel = false;
            objWhiteLightBrightness = null;
            try
            {
                if (!SetupWindowHelper.CheckViewModule(objDevParams, ""))
                {
                    nResult = Int32.Parse("0FF00002", System.Globalization.NumberStyles.HexNumber);
                    return nResult;
                }
                String sResponse = String.Empty;
                DevBaseInfos objDevBaseInfos = null;
                // This test does not look at _IsOperatingIPC, so the channel model decides the
                // flag whenever the channel has abilities.
                if (objDevParams.IsNVRChanNorvenixIPCNHasAbilities())
                {
                    // Only model 10003 counts here; for example a channel model of 10003 gives
                    // true and 10002 gives false.
                    bIsFloodLightModel = objDevParams._objNVRChannelInfo.model == 10003;
                }
                else
                {
                    // If GetDevBaseInfos yields null, the null-conditional chain gives null and
                    // the device is treated as not being a flood-light model.
                    bIsFloodLightModel = (Boolean)(objDevParams?.GetDevBaseInfos ( ref objDevBaseInfos )?.IsNorvenixF41() ?? false);
                }
                // Example: a direct device with IVY_CGI_ABLE takes this branch and keeps
                // IVY_CTRL_MSG_GET_FILL_LIGHT_CONFIG, while a recorder channel with abilities
                // takes it whatever nSDKType is and gets its code replaced.
                if ((!objDevParams._IsOperatingIPC && objDevParams.IsNVRChanNorvenixIPCNHasAbilities())
                    || nSDKType == DevSDKType.IVY_CGI_ABLE)
                {
                    uint nCmdCode = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_FILL_LIGHT_CONFIG;
                    // Direct CGI-capable devices send an empty command body with IVY_CTRL_MSG_GET_FILL_LIGHT_CONFIG; only
                    // the recorder-channel branch fills sCommonCmd and replaces nCmdCode.
                    String sCommonCmd = "";
                    Byte[] bCmdText;
                    if (!objDevParams._IsOperatingIPC && objDevParams.IsNVRChanNorvenixIPCNHasAbilities())
                    {
                        DeviceCmdManager.GetJsonNVRChanCGICmd(objDevParams._objNVRChannelInfo.model, IVY_NVR_CGITYPE.IVY_NVR_GetFillingLightConfig, objDevParams, ref sCommonCmd, out nCmdCode, out var _);
                    }
                    bCmdText = System.Text.Encoding.Default.GetBytes(sCommonCmd);
                    nResult = DeviceCmdManager.SetDevCommand(objDevParams, nCmdCode, bCmdText, ref sResponse);
                    DeviceCmdManager.ParseCmdRespToResult(ref sResponse, ref nResult, out _);
                    if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                    {
                        return nResult;
                    }
                    // The two senders answer in different formats, so the same channel test picks
                    // which type the reply is read as.
                    if (!objDevParams._IsOperatingIPC && objDevParams.IsNVRChanNorvenixIPCNHasAbilities())
                    {
                        objWhiteLightBrightness = JsonConvert.DeserializeObject<WhiteLightBrightness>(sResponse);
                    }
                    else
                    {
                        // A direct device answers with FillLightConfig, and only its isEnable
                        // value is carried over; brightness and interval keep the defaults of a
                        // new WhiteLightBrightness.
                        FillLightConfig objFillLightConfig = JsonConvert.DeserializeObject<FillLightConfig>(sResponse);
                        if (objWhiteLightBrightness == null)
                        {
                            objWhiteLightBrightness = new WhiteLightBrightness();
                        }
                        objWhiteLightBrightness.enable = objFillLightConfig.isEnable;
                    }
                }
                else if (nSDKType == DevSDKType.IVY_ONLY)
                {
                    // The IVY_ONLY path sends a query string through DoCGI, keyed by the device's
                    // unique key instead of the view parameters.
                    String sCmd = "cmd=getWhiteLightBrightness";
                    Byte[] bCommand = System.Text.Encoding.Default.GetBytes(sCmd);
                    nResult = DeviceCmdManager.DoCGI(objDevParams._sDevUniqueKey, bCommand, ref sResponse);
                    // An empty reply returns here even when nResult reports success, leaving
                    // objWhiteLightBrightness null, so callers must check the object as well as
                    // the code.
                    if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS || StringHelper.IsEmpty(ref sResponse))
                    {
                        return nResult;
                    }
                    // ParseCGIRespToResult yields a dynamic result and may change nResult; a null
                    // result also ends the read with no object.
                    DeviceCmdManager.ParseCGIRespToResult(ref sResponse, ref nResult, out dynamic objCGIResult);
                    if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS || objCGIResult == null)
                    {
                        return nResult;
                    }
                    // The dynamic result is turned back into text so it can be deserialized into
                    // the typed model.
                    sResponse = objCGIResult.ToString();
                    objWhiteLightBrightness = JsonConvert.DeserializeObject<WhiteLightBrightness>(sResponse);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return nResult;
        }

        /// <summary>
        /// Sets the white light state. When the light is enabled, brightness and interval are
        /// raised to a floor of 10 first, and the request then goes out in the format for a
        /// recorder channel, a CGI-capable device or an IVY_ONLY device. Because the config is
        /// passed by ref, the caller sees any adjusted values.
        /// </summary>
        public static Int32 HandleSetWhiteLightConfig(DevSDKType nSDKType, ref Int32 nResult, ref String sNotification, in SetupViewDevParams objDevParams, ref WhiteLightBrightness objWhiteLightBrightness)
        {
            try
            {
                if (!SetupWindowHelper.CheckViewModule(objDevParams, objWhiteLightBrightness))
                {
                    nResult = Int32.Parse("0FF00002", System.Globalization.NumberStyles.HexNumber);
                    return nResult;
                }
                // The floor applies only when enable is 1: brightness 5 becomes 10, an interval of
                // 0 becomes 10, and 30 stays 30; with enable 0 both values are sent as given.
                if (objWhiteLightBrightness.enable == 1)
                {
                    if (objWhiteLightBrightness.brightness <= 10)
                    {
                        objWhiteLightBrightness.brightness = 10;
                    }
                    if (objWhiteLightBrightness.lightinterval <= 10)
                    {
                        objWhiteLightBrightness.lightinterval = 10;
                    }
                }
                String sResponse = String.Empty;
                if ((!objDevParams._IsOperatingIPC && objDevParams.IsNVRChanNorvenixIPCNHasAbilities())
                    || nSDKType == DevSDKType.IVY_CGI_ABLE)
                {
                    uint nCmdCode = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SET_FILL_LIGHT_CONFIG;
                    String sCmd = String.Empty;
                    Byte[] bCmdText;
                    // A recorder channel receives the whole WhiteLightBrightness, whereas a direct
                    // device receives a FillLightConfig built only from enable, so brightness and
                    // interval are not sent on that path.
                    if (!objDevParams._IsOperatingIPC && objDevParams.IsNVRChanNorvenixIPCNHasAbilities())
                    {
                        sCmd = JsonConvert.SerializeObject(objWhiteLightBrightness);
                        DeviceCmdManager.GetJsonNVRChanCGICmd(objDevParams._objNVRChannelInfo.model, IVY_NVR_CGITYPE.IVY_NVR_SetFillingLightConfig, objDevParams, ref sCmd, out nCmdCode, out var _);
                    }
                    else
                    {
                        FillLightConfig objFillLightConfig = new FillLightConfig();
                        objFillLightConfig.isEnable = objWhiteLightBrightness.enable;
                        objFillLightConfig.lightType = objWhiteLightBrightness.enable;
                        sCmd = JsonConvert.SerializeObject(objFillLightConfig);
                    }
                    bCmdText = System.Text.Encoding.Default.GetBytes(sCmd);
                    nResult = DeviceCmdManager.SetDevCommand(objDevParams, nCmdCode, bCmdText, ref sResponse);
                    DeviceCmdManager.ParseCmdRespToResult(ref sResponse, ref nResult, out _);
                    if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                    {
                        return nResult;
                    }
                }
                else if (nSDKType == DevSDKType.IVY_ONLY)
                {
                    // The query string carries the possibly raised values, for example
                    // enable=1&brightness=10&lightinterval=30.
                    String sCmd = "cmd=setWhiteLightBrightness&enable=" + objWhiteLightBrightness.enable.ToString()
                        + "&brightness=" + objWhiteLightBrightness.brightness.ToString() + "&lightinterval=" + objWhiteLightBrightness.lightinterval.ToString();
                    Byte[] bCmdText = System.Text.Encoding.Default.GetBytes(sCmd);
                    nResult = DeviceCmdManager.DoCGI(objDevParams._sDevUniqueKey, bCmdText, ref sResponse);
                    // Beyond the result code and a non-empty check, the set reply is not parsed.
                    if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS || StringHelper.IsEmpty(ref sResponse))
                    {
                        return nResult;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return nResult;
        }



        /// <summary>
        /// Reads the siren configuration. On the direct CGI-capable path only the enable flag is
        /// filled in, while the recorder-channel and IVY_ONLY paths deserialize a full SirenParams;
        /// any other SDK type sends nothing and leaves the out value null.
        /// </summary>
        public static Int32 HandleGetSirenConfig(DevSDKType nSDKType, ref Int32 nResult, ref String sNotification, in SetupViewDevParams objDevParams, out SirenParams objSirenParams)
        {
            objSirenParams = null;
            try
            {
                if (!SetupWindowHelper.CheckViewModule(objDevParams, ""))
                {
                    nResult = Int32.Parse("0FF00002", System.Globalization.NumberStyles.HexNumber);
                    return nResult;
                }
                String sResponse = String.Empty;
                if ((!objDevParams._IsOperatingIPC && objDevParams.IsNVRChanNorvenixIPCNHasAbilities())
                    || nSDKType == DevSDKType.IVY_CGI_ABLE)
                {
                    uint nCmdCode = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_SIREN_KEY_CALL_CONFIG;
                    // The default body always names channel 0, not the operating channel; only the
                    // recorder-channel rewrite below changes it.
                    String sCmd = JsonConvert.SerializeObject(new JsonChanCmd() { channel = 0 });
                    if (!objDevParams._IsOperatingIPC && objDevParams.IsNVRChanNorvenixIPCNHasAbilities())
                    {
                        DeviceCmdManager.GetJsonNVRChanCGICmd(objDevParams._objNVRChannelInfo.model, IVY_NVR_CGITYPE.IVY_NVR_GetSirenParam, objDevParams, ref sCmd, out nCmdCode, out var objJsonNVRChanCGI);
                    }
                    Byte[] bCmdText = System.Text.Encoding.Default.GetBytes(sCmd);
                    nResult = DeviceCmdManager.SetDevCommand(objDevParams, nCmdCode, bCmdText, ref sResponse);
                    DeviceCmdManager.ParseCmdRespToResult(ref sResponse, ref nResult, out _);
                    if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                    {
                        return nResult;
                    }

                    // The same channel test chooses the reply format, because a recorder channel
                    // answers with SirenParams directly.
                    if (!objDevParams._IsOperatingIPC && objDevParams.IsNVRChanNorvenixIPCNHasAbilities())
                    {
                        objSirenParams = JsonConvert.DeserializeObject<SirenParams>(sResponse);
                    }
                    else
                    {
                        // A direct device answers with an enable flag only, so the new SirenParams
                        // holds sirenEnable and default values everywhere else.
                        JsonChanIsEnable objSiren = JsonConvert.DeserializeObject<JsonChanIsEnable>(sResponse);
                        if (objSirenParams == null)
                        {
                            objSirenParams = new SirenParams();
                        }
                        objSirenParams.sirenEnable = objSiren.isEnable;
                    }
                }
                else if (nSDKType == DevSDKType.IVY_ONLY)
                {
                    String sCmd = "cmd=getSirenConfig";
                    Byte[] bCommand = System.Text.Encoding.Default.GetBytes(sCmd);
                    nResult = DeviceCmdManager.DoCGI(objDevParams._sDevUniqueKey, bCommand, ref sResponse);
                    // As in the white light read, an empty reply returns with the current result
                    // and a null objSirenParams.
                    if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS || StringHelper.IsEmpty(ref sResponse))
                    {
                        return nResult;
                    }
                    DeviceCmdManager.ParseCGIRespToResult(ref sResponse, ref nResult, out dynamic objCGIResult);
                    if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS || objCGIResult == null)
                    {
                        return nResult;
                    }
                    sResponse = objCGIResult.ToString();
                    // The CGI result text is deserialized straight into SirenParams, so its fields
                    // must match that model's JSON names.
                    objSirenParams = JsonConvert.DeserializeObject<SirenParams>(sResponse);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return nResult;
        }
    }
}
