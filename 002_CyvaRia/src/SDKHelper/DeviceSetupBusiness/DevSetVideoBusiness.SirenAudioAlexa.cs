/*
 * Reads and writes a device's siren config, speaker and microphone volume, Alexa switch, stream
 * format and white light through static handlers that all follow the same pattern. Each handler
 * validates the view parameters with SetupWindowHelper.CheckViewModule and returns the bad-params
 * code on failure. It then builds a JSON or CGI payload, sends it through DeviceCmdManager, and
 * turns the reply into a result code. When _IsOperatingIPC is false and
 * IsNVRChanNorvenixIPCNHasAbilities() is true, GetJsonNVRChanCGICmd rewrites both payload and
 * command before sending. Exceptions go to ExceptionHelper.ExceptionParser and are not rethrown,
 * so the handler returns nResult as it stood at the throw.
 */
using System;
using Newtonsoft.Json;
using CynoNia.Model.Wins;
using CynoNia.Model.WinApi;
using CynoNia.Defines;
using CynoNia.Defines.DeviceDefines;
using CynoNia.SDK;
using System.Text;
using CyvaRia.Defines;

namespace CyvaRia.SDKHelper.DeviceSetupBusiness
{
    public partial class DevSetVideoBusiness
    {
        #region sirenConfig

        /// <summary>
        /// Picks one of three paths. The NVR-channel condition or an IVYDev SDK type takes the JSON
        /// command path, and a CGI SDK type takes the query-string path. Any other SDK type sends
        /// nothing and returns nResult exactly as the caller passed it in.
        /// </summary>
        public static int HandleSetSirenConfig(DevSDKType nSDKType, ref int nResult, ref string sNotification, 
                                    in SetupViewDevParams objDevParams, ref SirenParams objSirenParams)
        {
            try
            {
                // Unlike the volume handlers, the siren parameters are passed to the check as
                // well, so a rejected siren object stops the call before anything is sent.
                if (SetupWindowHelper.CheckViewModule(in objDevParams, objSirenParams) == false)
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }
                string sRetData = string.Empty;
                // The NVR-channel condition is evaluated again inside this branch to choose the
                // payload. For an IVYDev device reached directly, only sirenEnable is sent, so
                // sirenvolume and reserved do not reach the device on that path.
                if (((objDevParams._IsOperatingIPC == false && objDevParams.IsNVRChanNorvenixIPCNHasAbilities())) || (nSDKType == DevSDKType.IVYDev))
                {
                    // Default command for a direct device. On the NVR path it is replaced by the
                    // out value from GetJsonNVRChanCGICmd.
                    uint nCommand = (uint)CMDType.DEV_SIREN_CONFIG_SET;
                    string sSendJsonInfo = string.Empty;
                    if (objDevParams._IsOperatingIPC == false && objDevParams.IsNVRChanNorvenixIPCNHasAbilities())
                    {
                        sSendJsonInfo = JsonConvert.SerializeObject(objSirenParams);
                        CynoNia.SDK.JsonNVRChanCGI objJsonNVRChanCGI;
                        // The full serialized siren params are handed over by ref, so the JSON
                        // that is actually sent is whatever this call leaves in sSendJsonInfo.
                        // nCommand is overwritten here as well.
                        DeviceCmdManager.GetJsonNVRChanCGICmd(objDevParams._objNVRChannelInfo.model, IVY_NVR_CGITYPE.IPC_SIREN_SET, in objDevParams, ref sSendJsonInfo, out nCommand, out objJsonNVRChanCGI);
                    }
                    else
                    {
                        sSendJsonInfo = JsonConvert.SerializeObject(new JsonChanIsEnable() { isEnable = objSirenParams.sirenEnable });
                    }
                    // Encoding.Default depends on the runtime and system, so the bytes produced
                    // for any non-ASCII text in the payload can differ between machines.
                    byte[] arySendData = Encoding.Default.GetBytes(sSendJsonInfo);
                    nResult = DeviceCmdManager.SetDevCommand(in objDevParams, nCommand, arySendData, ref sRetData, (int)SetDevCommandTimeOut.COMMAND_QUICK_TIMEOUT_MS, true);
                    object objTemp;
                    // The parse can turn a transport success into a failure code based on the
                    // reply content. The parsed object itself is not needed for a set.
                    DeviceCmdManager.ParseCmdRespToResult(ref sRetData, ref nResult, out objTemp);
                }
                else if (nSDKType == DevSDKType.CGI)
                {
                    // Values are appended with ToString and no escaping. If the three fields held
                    // 1, 80 and 0, the string would read
                    // cmd=setSirenConfig&sirenEnable=1&sirenvolume=80&reserved=0.
                    string sCGI = @"cmd=setSirenConfig&sirenEnable="+ objSirenParams.sirenEnable.ToString()+ "&sirenvolume="+ objSirenParams.sirenvolume.ToString()+ "&reserved="+ objSirenParams.reserved.ToString();
                    byte[] arySendCGI = Encoding.Default.GetBytes(sCGI);

                    nResult = DeviceCmdManager.DoCGI(objDevParams._sDevUniqueKey, arySendCGI, ref sRetData, (int)SetDevCommandTimeOut.CGI_QUICK_TIMEOUT_MS);
                    // On the CGI path the reply body is never parsed into a result. The value
                    // returned is the DoCGI code whether or not this early return is taken.
                    if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS ||
                       StringHelper.IsEmpty(ref sRetData))
                    {
                        return nResult;
                    }
                }
            }
            catch (Exception e)
            {
                // The exception is not rethrown here, so nResult keeps whatever value it held when
                // the throw happened, which may still be the caller's input.
                ExceptionHelper.ExceptionParser(false, ref e);
            }
            return nResult;
        }
        #endregion

        #region AudioVolume

        /// <summary>
        /// Sends the get-audio-state command for the operating channel and reads volume from the
        /// parsed reply. nAudioVolume stays 0 on a validation failure, an error result, an
        /// exception, or a reply without a volume field.
        /// </summary>
        public static int HandleGetSpeakerVolume(ref int nResult, ref string sNotification,
                                                in SetupViewDevParams objDevParams, out int nAudioVolume)
        {
            nAudioVolume = 0;
            try
            {
                if (SetupWindowHelper.CheckViewModule(in objDevParams) == false)
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }
                uint nCommand = (uint)CynoNia.SDK.ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_AUDIO_ENABLE_STATE;
                string sRetData = "";
                byte[] arySendData;
                // The channel is cast from int to uint, so a negative channel would wrap to a
                // large unsigned value in the request.
                DevSetBusinessHelper.GetJsonChanEnableCmd((int)DeviceCGIStatusMode.STATUS_MODE_GET, (uint)objDevParams._nOperateChannel, out arySendData);
                nResult = DeviceCmdManager.SetDevCommand(in objDevParams, nCommand, arySendData, ref sRetData, (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS, true);
                object objTemp;
                DeviceCmdManager.ParseCmdRespToResult(ref sRetData, ref nResult, out objTemp);
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    return nResult;
                }
                // objTemp is accessed dynamically. If it came back null, or without a usable
                // volume member, the access throws; the catch below absorbs it and nAudioVolume
                // stays at 0.
                if (((dynamic)objTemp).volume != null)
                {
                    nAudioVolume = (int)((dynamic)objTemp).volume;
                }
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
            return nResult;
        }

        /// <summary>
        /// Writes the speaker volume with a hand-built JSON body. For channel 2 and volume 60 the
        /// body is {"channel": 2, "volume":60}. No range check is applied to nAudioVolume before
        /// sending.
        /// </summary>
        public static int HandleSetSpeakerVolume(ref int nResult, ref string sNotification,
                                              in SetupViewDevParams objDevParams, int nAudioVolume)
        {
            try
            {
                if (SetupWindowHelper.CheckViewModule(in objDevParams) == false)
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }
                uint nCommand = (uint)CynoNia.SDK.ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SET_AUDIO_ENABLE_STATE;
                string sRetData = "";
                // The channel is _nOperateChannel here, as in the getter.
                string sSendData = "{\"channel\": " + objDevParams._nOperateChannel + ", \"volume\":" + nAudioVolume.ToString() + "}";
                byte[] arySendData = Encoding.Default.GetBytes(sSendData);
                nResult = DeviceCmdManager.SetDevCommand(in objDevParams, nCommand, arySendData, ref sRetData, (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS, true);
                object objTemp;
                // Only the status matters for a set, and it may be downgraded here from the reply
                // content.
                DeviceCmdManager.ParseCmdRespToResult(ref sRetData, ref nResult, out objTemp);
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    return nResult;
                }
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
            return nResult;
        }

        /// <summary>
        /// Reads the microphone volume. It defaults to DEV_RTSP_MODEL_GET with a channel/model
        /// payload, and NVR channels meeting the condition are redirected to IPC_MIC_VOLUME_GET.
        /// </summary>
        public static int HandleGetVoiceVolume(ref int nResult, ref string sNotification,
                                            in SetupViewDevParams objDevParams, out int nAudioVolume)
        {
            nAudioVolume = 0;
            try
            {
                if (SetupWindowHelper.CheckViewModule(in objDevParams) == false)
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }
                uint nCommand = (uint)CMDType.DEV_RTSP_MODEL_GET;
                string sRetData = "";
                string sSendData;
                byte[] arySendData;
                // The helper returns the payload both as a string and as bytes. The string is kept
                // so the NVR rewrite below can modify it.
                sSendData = DevSetBusinessHelper.GetJsonChanModelCmd(objDevParams._nModel, (uint)objDevParams._nOperateChannel, out arySendData);
                if (objDevParams._IsOperatingIPC == false && objDevParams.IsNVRChanNorvenixIPCNHasAbilities())
                {
                    CynoNia.SDK.JsonNVRChanCGI objJsonNVRChanCGI;
                    DeviceCmdManager.GetJsonNVRChanCGICmd(objDevParams._objNVRChannelInfo.model, IVY_NVR_CGITYPE.IPC_MIC_VOLUME_GET, in objDevParams, ref sSendData, out nCommand, out objJsonNVRChanCGI);
                    // Re-encoding is required after the rewrite. Without it, the original bytes
                    // from GetJsonChanModelCmd would be sent together with the new command.
                    arySendData = Encoding.Default.GetBytes(sSendData);
                }
                nResult = DeviceCmdManager.SetDevCommand(in objDevParams, nCommand, arySendData, ref sRetData, (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS, true);
                object objTemp;
                DeviceCmdManager.ParseCmdRespToResult(ref sRetData, ref nResult, out objTemp);
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    return nResult;
                }
                // Same dynamic read as the speaker getter: any failure accessing volume is
                // absorbed by the catch and leaves nAudioVolume at 0.
                if (((dynamic)objTemp).volume != null)
                {
                    nAudioVolume = (int)((dynamic)objTemp).volume;
                }
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
            return nResult;
        }

        /// <summary>
        /// Writes the microphone volume. For channel 0 and volume 100 the body starts as
        /// {"channel":0, "volume":100}. An NVR channel meeting the condition gets it rewritten for
        /// IPC_MIC_VOLUME_SET.
        /// </summary>
        public static int HandleSetVoiceVolume(ref int nResult, ref string sNotification,
                                          in SetupViewDevParams objDevParams, int nAudioVolume)
        {
            try
            {
                if (SetupWindowHelper.CheckViewModule(in objDevParams) == false)
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }
                uint nCommand = (uint)CMDType.DEV_RTSP_MODEL_SET;
                string sRetData = "";
                string sSendData = "{\"channel\":" + objDevParams._nOperateChannel +
                                                         ", \"volume\":" + nAudioVolume.ToString() + "}";
                if (objDevParams._IsOperatingIPC == false && objDevParams.IsNVRChanNorvenixIPCNHasAbilities())
                {
                    CynoNia.SDK.JsonNVRChanCGI objJsonNVRChanCGI;
                    DeviceCmdManager.GetJsonNVRChanCGICmd(objDevParams._objNVRChannelInfo.model, IVY_NVR_CGITYPE.IPC_MIC_VOLUME_SET, in objDevParams, ref sSendData, out nCommand, out objJsonNVRChanCGI);
                }
                // Encoding happens after the optional rewrite, so the bytes always match the final
                // payload and command.
                byte[] arySendData = Encoding.Default.GetBytes(sSendData);
                nResult = DeviceCmdManager.SetDevCommand(in objDevParams, nCommand, arySendData, ref sRetData, (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS, true);
                object objTemp;
                DeviceCmdManager.ParseCmdRespToResult(ref sRetData, ref nResult, out objTemp);
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    return nResult;
                }
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
            return nResult;
        }

        #endregion

        #region Alexa

        /// <summary>
        /// Reads the Alexa switch state. objJsonChanEnable is set only on success and is otherwise
        /// left null for the caller to test.
        /// </summary>
        public static int HandleGetAlexaSwitch(ref int nResult, ref string sNotification, 
                                                in SetupViewDevParams objDevParams, out JsonChanEnable objJsonChanEnable)
        {
            objJsonChanEnable = null;
            try
            {
                if (SetupWindowHelper.CheckViewModule(in objDevParams) == false)
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }
                uint nCommand = (uint)CynoNia.SDK.ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_ALEXA_ENABLE;
                string sRetData = "";
                byte[] arySendData;
                DevSetBusinessHelper.GetJsonChanModelCmd(objDevParams._nModel, (uint)objDevParams._nOperateChannel, out arySendData);
                nResult = DeviceCmdManager.SetDevCommand(in objDevParams, nCommand, arySendData, ref sRetData, (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS, true);
                object objTemp;
                DeviceCmdManager.ParseCmdRespToResult(ref sRetData, ref nResult, out objTemp);
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    return nResult;
                }
                // Deserializes from sRetData, not from objTemp. Because ParseCmdRespToResult
                // receives sRetData by ref, this reads whatever that call left in the string.
                objJsonChanEnable = JsonConvert.DeserializeObject<CynoNia.SDK.JsonChanEnable>(sRetData);

            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
            return nResult;
        }

        /// <summary>
        /// The caller's object is serialized as-is and sent to the device. It is checked by
        /// CheckViewModule first, and this method does not modify it.
        /// </summary>
        public static int HandleSetAlexaSwitch(ref int nResult, ref string sNotification, 
                                                in SetupViewDevParams objDevParams, ref JsonChanEnable objJsonChanEnable)
        {
            try
            {
                if (SetupWindowHelper.CheckViewModule(in objDevParams, objJsonChanEnable) == false)
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }
                string sSendData = JsonConvert.SerializeObject(objJsonChanEnable);
                byte[] arySendData = Encoding.Default.GetBytes(sSendData);
                uint nCommand = (uint)CynoNia.SDK.ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SET_ALEXA_ENABLE;
                string sRetData = "";
                nResult = DeviceCmdManager.SetDevCommand(in objDevParams, nCommand, arySendData, ref sRetData, (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS, true);
                object objTemp;
                DeviceCmdManager.ParseCmdRespToResult(ref sRetData, ref nResult, out objTemp);
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    return nResult;
                }

            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
            return nResult;
        }

        #endregion

        #region Single Stream

        /// <summary>
        /// Reads the stream format for the operating channel. The out object is null unless the
        /// command and its parse both report success.
        /// </summary>
        public static int HandleGetStreamFormat(ref int nResult, ref string sNotification,
                                               in SetupViewDevParams objDevParams, out JsonChanStreamFormat objJsonChanStreamFormat)
        {
            objJsonChanStreamFormat = null;
            try
            {
                if (SetupWindowHelper.CheckViewModule(in objDevParams) == false)
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }
                uint nCommand = (uint)CynoNia.SDK.ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_STREAM_FORMAT;
                string sRetData = "";

                byte[] arySendData;
                DevSetBusinessHelper.GetJsonChanModelCmd(objDevParams._nModel, (uint)objDevParams._nOperateChannel, out arySendData);
                nResult = DeviceCmdManager.SetDevCommand(in objDevParams, nCommand, arySendData, ref sRetData, (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS, true);
                object objTemp;
                DeviceCmdManager.ParseCmdRespToResult(ref sRetData, ref nResult, out objTemp);
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    return nResult;
                }
                objJsonChanStreamFormat = JsonConvert.DeserializeObject<CynoNia.SDK.JsonChanStreamFormat>(sRetData);

            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
            return nResult;
        }

        /// <summary>
        /// One value is applied to both streams: nStreamFormat 1 sends mainFormat 1 and subFormat
        /// 1. Any other members of JsonChanStreamFormat are serialized at their default values.
        /// </summary>
        public static int HandleSetStreamFormat(ref int nResult, ref string sNotification,
                                               in SetupViewDevParams objDevParams, int nStreamFormat)
        {
            try
            {
                if (SetupWindowHelper.CheckViewModule(in objDevParams) == false)
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }
                string sSendData = JsonConvert.SerializeObject(new JsonChanStreamFormat()
                {
                    mainFormat = nStreamFormat,
                    subFormat = nStreamFormat
                });
                byte[] arySendData = Encoding.Default.GetBytes(sSendData);
                uint nCommand = (uint)CynoNia.SDK.ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SET_STREAM_FORMAT;
                string sRetData = "";
                nResult = DeviceCmdManager.SetDevCommand(in objDevParams, nCommand, arySendData, ref sRetData, (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS, true);
                object objTemp;
                DeviceCmdManager.ParseCmdRespToResult(ref sRetData, ref nResult, out objTemp);
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    return nResult;
                }

            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
            return nResult;
        }

        #endregion

        #region white light cfg

        /// <summary>
        /// Always uses the CGI transport regardless of SDK type. The reply is run through
        /// ParseCGIRespToResult, so a transport success can still end as a failure code.
        /// </summary>
        public static int HandleOpenWhiteLight(ref int nResult, ref string sNotification, 
                                                ref SetupViewDevParams objDevParams)
        {
            try
            {
                if (SetupWindowHelper.CheckViewModule(in objDevParams) == false)
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }
                string sCGI = @"cmd=openWhiteLight";
                string sRetData = string.Empty;
                byte[] arySendCGI = Encoding.Default.GetBytes(sCGI);

                // Uses the quick CGI timeout, keyed by the device's unique key rather than the
                // full parameter object.
                nResult = DeviceCmdManager.DoCGI(objDevParams._sDevUniqueKey, arySendCGI, ref sRetData, (int)SetDevCommandTimeOut.CGI_QUICK_TIMEOUT_MS);
                object objTemp;
                DeviceCmdManager.ParseCGIRespToResult(ref sRetData, ref nResult, out objTemp);
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
            return nResult;
        }

        /// <summary>
        /// Counterpart of HandleOpenWhiteLight, with the same validation and the same CGI transport
        /// keyed by _sDevUniqueKey.
        /// </summary>
        public static int HandleCloseWhiteLight(ref int nResult, ref string sNotification,
                                                ref SetupViewDevParams objDevParams)
        {
            try
            {
                if (SetupWindowHelper.CheckViewModule(in objDevParams) == false)
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }
                string sCGI = @"cmd=closeWhiteLight";
                string sRetData = string.Empty;

                byte[] arySendCGI = Encoding.Default.GetBytes(sCGI);

                // Unlike the open call, this uses the 15000 ms COMMAND_TIMEOUT_MS, and the reply is not
                // parsed, so only the transport result is returned.
                nResult = DeviceCmdManager.DoCGI(objDevParams._sDevUniqueKey, arySendCGI, ref sRetData, (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS);
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
            return nResult;
        }

        #endregion

    }
}
