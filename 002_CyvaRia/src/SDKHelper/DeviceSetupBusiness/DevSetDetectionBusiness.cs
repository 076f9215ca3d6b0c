/*
 * Sends radar, low-power MAC, siren linkage, human tracking and PIR alarm settings to a device and
 * reads them back for the setup view. Every handler takes the same path: it checks the view
 * parameters with SetupWindowHelper.CheckViewModule, builds a byte payload, sends it with
 * DeviceCmdManager.SetDevCommand, and lets ParseCmdRespToResult fold the device's reported status
 * into nResult. Get handlers send a small channel JSON built by DevSetBusinessHelper and, on
 * success, copy the response into the caller's ref argument. Set handlers send the config object
 * serialized by Newtonsoft.Json. The result is both written to the ref nResult and returned, and
 * no handler keeps state of its own between calls.
 */
using System;
using System.Text;
using VMSDatabase;
using CynoNia.SDK;
using CynoNia.Defines;
using CyvaRia.Defines;
using Newtonsoft.Json;
using CynoNia.Model.Wins;
using CynoNia.Model.WinApi;
using DeviceDefines = CynoNia.Defines.DeviceDefines;

namespace CyvaRia.SDKHelper.DeviceSetupBusiness
{
    public partial class DevSetDetectionBusiness
    {
        public const int MAX_COUNT_SCHEDULE = 7;
        public const int MAX_COUNT_ANBA_MOTION_AREA = 3;
        public const int OTHER_ALARM_TYPE_COUNT = 5;
        
        /// <summary>
        /// Reads the radar human-tracking schedule for the operating channel. The request is the
        /// model-and-channel JSON from GetJsonChanModelCmd, and on success the whole response
        /// string is deserialized into objRadarHumanTrackScheduleConfig. If the view module is bad
        /// or the command fails, the ref config keeps whatever the caller passed in, and nResult
        /// carries the reason.
        /// </summary>
        public static int HandleGetRadarHumanTrackScheduleInfos(ref int nResult,
                                                           ref string sNotification,
                                                           in SetupViewDevParams objDevParams,
                                                           ref DeviceDefines.RadarHumanTrackScheduleConfig objRadarHumanTrackScheduleConfig)
        {
            try
            {
                // Only the view parameters are checked here because a get has no config to
                // validate. A failure returns BAD_PARAMS before any device traffic.
                if (!SetupWindowHelper.CheckViewModule(objDevParams))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }

                uint nCmd = (uint)CynoNia.SDK.ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_HUMAN_TRACKING_RADAR_SCHEDULE;
                string sCmdResp = "";
                DevSetBusinessHelper.GetJsonChanModelCmd(objDevParams._nModel, (uint)objDevParams._nOperateChannel, out byte[] sSendInfo);
                // bIsCallFromSetup is fixed to true in every handler except
                // HandleSetPirAlarmInfos, which forwards its own flag.
                nResult = DeviceCmdManager.SetDevCommand(objDevParams, nCmd, sSendInfo, ref sCmdResp, bIsCallFromSetup: true);
                // The transport result from SetDevCommand is passed by ref so ParseCmdRespToResult
                // can replace it with the status the device reports in sCmdResp. The parsed object
                // is discarded here because the raw string is deserialized below.
                DeviceCmdManager.ParseCmdRespToResult(ref sCmdResp, ref nResult, out _);
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    return nResult;
                }
                // Deserialization runs only after success, so a failed command never overwrites
                // the caller's config. If the response is not valid JSON for this type, the
                // exception goes to the catch below, and nResult still holds the success code set
                // by the parse.
                objRadarHumanTrackScheduleConfig = JsonConvert.DeserializeObject<DeviceDefines.RadarHumanTrackScheduleConfig>(sCmdResp);
            }
            catch (Exception ex)
            {
                // Exceptions are handed to ExceptionParser and swallowed. The method then returns
                // nResult as it was last set, which is the caller's incoming value if the throw
                // came before SetDevCommand.
                _ = ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return nResult;
        }

        /// <summary>
        /// Writes a radar human-tracking schedule, then replaces objRadarHumanTrackScheduleConfig
        /// with the schedule the device sends back. The caller therefore ends up holding the
        /// device's response rather than what it sent.
        /// </summary>
        public static int HandleSetRadarHumanTrackScheduleInfos(ref int nResult,
                                                                ref string sNotification,
                                                                in SetupViewDevParams objDevParams,
                                                                ref DeviceDefines.RadarHumanTrackScheduleConfig objRadarHumanTrackScheduleConfig)
        {
            try
            {
                // This overload also validates the config object, so the set is refused before
                // serialization if either argument fails the check.
                if (!SetupWindowHelper.CheckViewModule(objDevParams, objRadarHumanTrackScheduleConfig))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }

                uint nCmd = (uint)CynoNia.SDK.ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SET_HUMAN_TRACKING_RADAR_SCHEDULE;
                string sCmdResp = "";
                string sSendJson = JsonConvert.SerializeObject(objRadarHumanTrackScheduleConfig);
                // Encoding.Default is the system ANSI code page on .NET Framework and UTF-8 on
                // .NET Core and later. Any non-ASCII text in the JSON is therefore encoded
                // according to the runtime in use.
                byte[] sSendInfo = Encoding.Default.GetBytes(sSendJson);
                nResult = DeviceCmdManager.SetDevCommand(objDevParams, nCmd, sSendInfo, ref sCmdResp, bIsCallFromSetup: true);
                DeviceCmdManager.ParseCmdRespToResult(ref sCmdResp, ref nResult, out _);
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    return nResult;
                }
                // Read-back happens only on success. On failure the ref schedule still holds the
                // values the caller tried to send.
                objRadarHumanTrackScheduleConfig = JsonConvert.DeserializeObject<DeviceDefines.RadarHumanTrackScheduleConfig>(sCmdResp);
            }
            catch (Exception ex)
            {
                _ = ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return nResult;
        }

        /// <summary>
        /// Writes the radar sensitivity config. Nothing from the response is copied back:
        /// objRadarSensitiveConfig is passed by ref but stays as the caller supplied it, and
        /// success is signalled only through nResult.
        /// </summary>
        public static int HandleSetRadarSensitiveInfos(ref int nResult,
                                                       ref string sNotification,
                                                       in SetupViewDevParams objDevParams,
                                                       ref DeviceDefines.RadarSensitiveConfig objRadarSensitiveConfig)
        {
            try
            {
                if (!SetupWindowHelper.CheckViewModule(objDevParams, objRadarSensitiveConfig))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }

                uint nCmd = (uint)CynoNia.SDK.ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SET_RADAR_DETECTION_SENSITIVE_CONFIG;
                string sCmdResp = "";
                // The whole config object is serialized as the request body, so every field it
                // holds is sent, not only the changed ones.
                string sSendJson = JsonConvert.SerializeObject(objRadarSensitiveConfig);
                byte[] sSendInfo = Encoding.Default.GetBytes(sSendJson);
                nResult = DeviceCmdManager.SetDevCommand(objDevParams, nCmd, sSendInfo, ref sCmdResp, bIsCallFromSetup: true);
                DeviceCmdManager.ParseCmdRespToResult(ref sCmdResp, ref nResult, out _);
                // The early return and the fall-through both return nResult, so success and
                // failure differ only in the value returned.
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    return nResult;
                }
            }
            catch (Exception ex)
            {
                _ = ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return nResult;
        }

        /// <summary>
        /// Reads the radar sensitivity config with the same model-and-channel request the other
        /// radar getters use. On success it replaces objRadarSensitiveConfig with the deserialized
        /// response.
        /// </summary>
        public static int HandleGetRadarSensitiveInfos(ref int nResult,
                                                       ref string sNotification,
                                                       in SetupViewDevParams objDevParams,
                                                       ref DeviceDefines.RadarSensitiveConfig objRadarSensitiveConfig)
        {
            try
            {
                if (!SetupWindowHelper.CheckViewModule(objDevParams))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }

                uint nCmd = (uint)CynoNia.SDK.ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_RADAR_DETECTION_SENSITIVE_CONFIG;
                string sCmdResp = "";
                DevSetBusinessHelper.GetJsonChanModelCmd(objDevParams._nModel, (uint)objDevParams._nOperateChannel, out byte[] sSendInfo);
                nResult = DeviceCmdManager.SetDevCommand(objDevParams, nCmd, sSendInfo, ref sCmdResp, bIsCallFromSetup: true);
                DeviceCmdManager.ParseCmdRespToResult(ref sCmdResp, ref nResult, out _);
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    return nResult;
                }
                // The ref argument is replaced wholesale by a new object, so fields the response
                // omits take the type's defaults rather than the caller's old values.
                objRadarSensitiveConfig = JsonConvert.DeserializeObject<DeviceDefines.RadarSensitiveConfig>(sCmdResp);
            }
            catch (Exception ex)
            {
                _ = ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return nResult;
        }

        /// <summary>
        /// Writes the radar detection config. Like the sensitivity setter, it reports only through
        /// nResult and does not read back the device's response.
        /// </summary>
        public static int HandleSetRadarDetectInfos(ref int nResult,
                                                    ref string sNotification,
                                                    in SetupViewDevParams objDevParams,
                                                    ref DeviceDefines.RadarDetectConfig objRadarDetectConfig)
        {
            try
            {
                if (!SetupWindowHelper.CheckViewModule(objDevParams, objRadarDetectConfig))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }

                uint nCmd = (uint)CynoNia.SDK.ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SET_RADAR_DETECTION_CONFIG;
                string sCmdResp = "";
                string sSendJson = JsonConvert.SerializeObject(objRadarDetectConfig);
                byte[] sSendInfo = Encoding.Default.GetBytes(sSendJson);
                nResult = DeviceCmdManager.SetDevCommand(objDevParams, nCmd, sSendInfo, ref sCmdResp, bIsCallFromSetup: true);
                DeviceCmdManager.ParseCmdRespToResult(ref sCmdResp, ref nResult, out _);
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    return nResult;
                }
            }
            catch (Exception ex)
            {
                _ = ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return nResult;
        }

        /// <summary>
        /// Reads the radar detection config for the operating channel and, on success, replaces
        /// objRadarDetectConfig with the deserialized response.
        /// </summary>
        public static int HandleGetRadarDetectInfos(ref int nResult,
                                                    ref string sNotification,
                                                    in SetupViewDevParams objDevParams,
                                                    ref DeviceDefines.RadarDetectConfig objRadarDetectConfig)
        {
            try
            {
                if (!SetupWindowHelper.CheckViewModule(objDevParams))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }

                uint nCmd = (uint)CynoNia.SDK.ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_RADAR_DETECTION_CONFIG;
                string sCmdResp = "";
                DevSetBusinessHelper.GetJsonChanModelCmd(objDevParams._nModel, (uint)objDevParams._nOperateChannel, out byte[] sSendInfo);
                nResult = DeviceCmdManager.SetDevCommand(objDevParams, nCmd, sSendInfo, ref sCmdResp, bIsCallFromSetup: true);
                DeviceCmdManager.ParseCmdRespToResult(ref sCmdResp, ref nResult, out _);
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    return nResult;
                }
                objRadarDetectConfig = JsonConvert.DeserializeObject<DeviceDefines.RadarDetectConfig>(sCmdResp);
            }
            catch (Exception ex)
            {
                _ = ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return nResult;
        }

        /// <summary>
        /// Reads the low-power device MAC record, but only for devices whose VMS flags mark them as
        /// JSON SDK type or MX module kit type. Any other device gets BAD_PARAMS without a command
        /// being sent.
        /// </summary>
        public static int HandleGetLowPowerDevThirdMacInfos(ref int nResult,
                                                            ref string sNotification,
                                                            in SetupViewDevParams objDevParams,
                                                            ref DeviceDefines.LowPowerDevThirdMac objLowPowerDevThirdMac)
        {
            try
            {
                if (!SetupWindowHelper.CheckViewModule(objDevParams))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }

                // The flags are looked up through objDevParams and come back by ref. They start as
                // null so the null-conditional checks below also cover a lookup that found
                // nothing.
                DevFlagsFromVMS objDevFlagsFromVms = null;
                objDevParams.GetDevFlagsFromVMS(ref objDevFlagsFromVms);
                // Both sides use ?. so a null flags object yields null, which is unequal to either
                // enum value; both tests are then true and the device is refused. The device
                // passes if either test is false. For example, SDK type JSON passes with any kit
                // type, and kit type MXMODULE passes with a non-JSON SDK type.
                if ((objDevFlagsFromVms?._nDevSDKType != DevSDKType.DEV_SDK_TYPE_JSON)
                    && objDevFlagsFromVms?._nDevKitType != DevKitType.DEV_KITTYPE_MXMODULE)
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }

                uint nCmd = (uint)CynoNia.SDK.ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_BT_MAC;
                string sCmdResp = "";
                // This request uses the channel-enable builder with an enable value of 0, not the
                // model-and-channel builder the radar getters use.
                DevSetBusinessHelper.GetJsonChanEnableCmd(0, (uint)objDevParams._nOperateChannel, out byte[] sSendInfo);
                nResult = DeviceCmdManager.SetDevCommand(objDevParams, nCmd, sSendInfo, ref sCmdResp, bIsCallFromSetup: true);
                DeviceCmdManager.ParseCmdRespToResult(ref sCmdResp, ref nResult, out _);
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    return nResult;
                }
                // On success the device's MAC record replaces objLowPowerDevThirdMac. On a failed
                // status the caller's value is kept.
                objLowPowerDevThirdMac = JsonConvert.DeserializeObject<DeviceDefines.LowPowerDevThirdMac>(sCmdResp);
            }
            catch (Exception ex)
            {
                _ = ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return nResult;
        }

        /// <summary>
        /// Writes the low-power MAC record behind the same JSON-or-MX-module gate as the getter.
        /// The response is not copied back into objLowPowerDevThirdMac.
        /// </summary>
        public static int HandleSetLowPowerDevThirdMacInfos(ref int nResult,
                                                            ref string sNotification,
                                                            in SetupViewDevParams objDevParams,
                                                            ref DeviceDefines.LowPowerDevThirdMac objLowPowerDevThirdMac)
        {
            try
            {
                if (!SetupWindowHelper.CheckViewModule(objDevParams, objLowPowerDevThirdMac))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }

                // The gate is checked after the parameter check, so invalid input and an
                // unsupported device both return RENNOREX_ERR_PARAM_INVALID and cannot be told
                // apart by code.
                DevFlagsFromVMS objDevFlagsFromVms = null;
                objDevParams.GetDevFlagsFromVMS(ref objDevFlagsFromVms);
                if ((objDevFlagsFromVms?._nDevSDKType != DevSDKType.DEV_SDK_TYPE_JSON)
                    && objDevFlagsFromVms?._nDevKitType != DevKitType.DEV_KITTYPE_MXMODULE)
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }

                uint nCmd = (uint)CynoNia.SDK.ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SET_BT_MAC;
                string sCmdResp = "";
                // The MAC record is sent only after both the parameter check and the device-type
                // gate pass, so a refused device causes no traffic.
                string sSendJson = JsonConvert.SerializeObject(objLowPowerDevThirdMac);
                byte[] sSendInfo = Encoding.Default.GetBytes(sSendJson);
                nResult = DeviceCmdManager.SetDevCommand(objDevParams, nCmd, sSendInfo, ref sCmdResp, bIsCallFromSetup: true);
                DeviceCmdManager.ParseCmdRespToResult(ref sCmdResp, ref nResult, out _);
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    return nResult;
                }
            }
            catch (Exception ex)
            {
                _ = ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return nResult;
        }

        /// <summary>
        /// Turns siren linkage on or off for the operating channel. Unlike the MAC handlers, the
        /// gate accepts only the JSON SDK type, so an MX module with another SDK type, or a device
        /// with no flags, is refused with BAD_PARAMS.
        /// </summary>
        public static int HandleSetSirenLinkageInfos(bool bIsSirenLinkageEnable,
                                                     ref int nResult,
                                                     ref string sNotification,
                                                     in SetupViewDevParams objDevParams)
        {
            try
            {
                if (!SetupWindowHelper.CheckViewModule(objDevParams))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }

                DevFlagsFromVMS objDevFlagsFromVms = null;
                objDevParams.GetDevFlagsFromVMS(ref objDevFlagsFromVms);
                if (objDevFlagsFromVms?._nDevSDKType != DevSDKType.DEV_SDK_TYPE_JSON)
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }

                uint nCmd = (uint)CynoNia.SDK.ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SET_SIREN_LINKAGE_CONFIG;
                string sCmdResp = "";
                // The flag goes in as a bool through GetJsonChanIsEnableCmd, and the channel is
                // cast to int here, whereas the other builders take it as uint.
                DevSetBusinessHelper.GetJsonChanIsEnableCmd(bIsSirenLinkageEnable, (int)objDevParams._nOperateChannel, out byte[] sSendInfo);
                nResult = DeviceCmdManager.SetDevCommand(objDevParams, nCmd, sSendInfo, ref sCmdResp, bIsCallFromSetup: true);
                DeviceCmdManager.ParseCmdRespToResult(ref sCmdResp, ref nResult, out _);
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    return nResult;
                }
            }
            catch (Exception ex)
            {
                _ = ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return nResult;
        }

        /// <summary>
        /// Reads the siren linkage state into bIsSirenLinkageEnable. The incoming value of that ref
        /// bool is also placed in the request payload, so the caller's current value is sent along
        /// with the read.
        /// </summary>
        public static int HandleGetSirenLinkageInfos(ref int nResult,
                                                     ref string sNotification,
                                                     in SetupViewDevParams objDevParams,
                                                     ref bool bIsSirenLinkageEnable)
        {
            try
            {
                if (!SetupWindowHelper.CheckViewModule(objDevParams))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }

                DevFlagsFromVMS objDevFlagsFromVms = null;
                objDevParams.GetDevFlagsFromVMS(ref objDevFlagsFromVms);
                if (objDevFlagsFromVms?._nDevSDKType != DevSDKType.DEV_SDK_TYPE_JSON)
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }

                uint nCmd = (uint)CynoNia.SDK.ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_SIREN_LINKAGE_CONFIG;
                string sCmdResp = "";
                DevSetBusinessHelper.GetJsonChanIsEnableCmd(bIsSirenLinkageEnable, (int)objDevParams._nOperateChannel, out byte[] sSendInfo);
                nResult = DeviceCmdManager.SetDevCommand(objDevParams, nCmd, sSendInfo, ref sCmdResp, bIsCallFromSetup: true);
                // The parsed result object is kept here because only one field of the response is
                // needed, not a whole typed config.
                DeviceCmdManager.ParseCmdRespToResult(ref sCmdResp, ref nResult, out object objCmdResult);
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    return nResult;
                }
                // The result is read through dynamic, so the member isEnable is bound at run time.
                // If it is null, the caller's value is kept. A binding failure surfaces as an
                // exception that the catch below absorbs.
                dynamic jsonvalue = objCmdResult;
                if (jsonvalue.isEnable != null)
                {
                    bIsSirenLinkageEnable = jsonvalue.isEnable;
                }
            }
            catch (Exception ex)
            {
                _ = ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return nResult;
        }

        /// <summary>
        /// Enables or disables human tracking by sending 1 or 0 through GetJsonChanEnableCmd. No
        /// device-flag gate applies here, and objDevParams is taken by ref rather than the in used
        /// by the other handlers.
        /// </summary>
        public static int HandleSetHumanTrackInfos(bool bIsHumanTrackEnable,
                                                   ref int nResult,
                                                   ref string sNotification,
                                                   ref SetupViewDevParams objDevParams)
        {
            try
            {
                if (!SetupWindowHelper.CheckViewModule(objDevParams))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }

                uint nCmd = (uint)CynoNia.SDK.ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SET_HUMAN_TRACKING_CONFIG;
                string sCmdResp = "";
                // true maps to 1 and false to 0, so the device receives a number, not a JSON
                // boolean.
                DevSetBusinessHelper.GetJsonChanEnableCmd(bIsHumanTrackEnable ? 1 : 0, (uint)objDevParams._nOperateChannel, out byte[] sSendInfo);
                nResult = DeviceCmdManager.SetDevCommand(objDevParams, nCmd, sSendInfo, ref sCmdResp, bIsCallFromSetup: true);
                DeviceCmdManager.ParseCmdRespToResult(ref sCmdResp, ref nResult, out _);
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    return nResult;
                }
            }
            catch (Exception ex)
            {
                _ = ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return nResult;
        }

        /// <summary>
        /// Reads the human-tracking switch using the model-and-channel payload. The value comes
        /// from the response's enable field, not isEnable as in the siren getter, and a null field
        /// leaves bIsHumanTrackEnable unchanged.
        /// </summary>
        public static int HandleGetHumanTrackInfos(ref int nResult,
                                                   ref string sNotification,
                                                   in SetupViewDevParams objDevParams,
                                                   ref bool bIsHumanTrackEnable)
        {
            try
            {
                if (!SetupWindowHelper.CheckViewModule(objDevParams))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }

                uint nCmd = (uint)CynoNia.SDK.ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_HUMAN_TRACKING_CONFIG;
                string sCmdResp = "";
                DevSetBusinessHelper.GetJsonChanModelCmd(objDevParams._nModel, (uint)objDevParams._nOperateChannel, out byte[] sSendInfo);
                nResult = DeviceCmdManager.SetDevCommand(objDevParams, nCmd, sSendInfo, ref sCmdResp, bIsCallFromSetup: true);
                DeviceCmdManager.ParseCmdRespToResult(ref sCmdResp, ref nResult, out object objCmdResult);
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    return nResult;
                }
                dynamic jsonvalue = objCmdResult;
                // Assigning the dynamic value to the bool converts it at run time. A value that
                // cannot become a bool throws, and the catch leaves the caller's flag untouched.
                if (jsonvalue.enable != null)
                {
                    bIsHumanTrackEnable = jsonvalue.enable;
                }
            }
            catch (Exception ex)
            {
                _ = ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return nResult;
        }

        /// <summary>
        /// Reads the PIR alarm config. The return value of GetJsonChanModelCmd is discarded, and
        /// only its out payload is used.
        /// </summary>
        public static int HandleGetPirAlarmInfos(ref int nResult,
                                          ref string sNotification,
                                          in SetupViewDevParams objDevParams,
                                          ref DeviceDefines.PIRAlarmConfig objPIRAlarmConfig)
        {
            try
            {
                if (!SetupWindowHelper.CheckViewModule(objDevParams))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }

                uint nCmd = (uint)CynoNia.SDK.ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_PIR_ALARM_CONFIG;
                _ = DevSetBusinessHelper.GetJsonChanModelCmd(objDevParams._nModel, (uint)objDevParams._nOperateChannel, out byte[] sSendInfo);
                string sCmdResp = "";
                nResult = DeviceCmdManager.SetDevCommand(objDevParams, nCmd, sSendInfo, ref sCmdResp, bIsCallFromSetup: true);
                DeviceCmdManager.ParseCmdRespToResult(ref sCmdResp, ref nResult, out _);
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    return nResult;
                }
                // On success the PIR config is replaced by the deserialized response. A failed
                // status returns earlier and keeps the caller's object.
                objPIRAlarmConfig = JsonConvert.DeserializeObject<DeviceDefines.PIRAlarmConfig>(sCmdResp);
            }
            catch (Exception ex)
            {
                _ = ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return nResult;
        }

        /// <summary>
        /// Writes the PIR alarm config. It is the only handler that lets the caller choose
        /// bIsCallFromSetup, which is forwarded to SetDevCommand as given.
        /// </summary>
        public static int HandleSetPirAlarmInfos(bool bIsCallFromSetup,
                                                 ref int nResult,
                                                 ref string sNotification,
                                                 in SetupViewDevParams objDevParams,
                                                 ref DeviceDefines.PIRAlarmConfig objPIRAlarmConfig)
        {
            try
            {
                if (!SetupWindowHelper.CheckViewModule(objDevParams, objPIRAlarmConfig))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }

                uint nCmd = (uint)CynoNia.SDK.ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SET_PIR_ALARM_CONFIG;
                string sCmdResp = "";
                string sSendJson = JsonConvert.SerializeObject(objPIRAlarmConfig);
                byte[] sSendInfo = Encoding.Default.GetBytes(sSendJson);
                nResult = DeviceCmdManager.SetDevCommand(objDevParams, nCmd, sSendInfo, ref sCmdResp, bIsCallFromSetup: bIsCallFromSetup);
                DeviceCmdManager.ParseCmdRespToResult(ref sCmdResp, ref nResult, out _);
                // An empty response ends the method here, just as a failed status does. Because
                // both paths return nResult, a success status with an empty body still returns
                // success.
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS || StringHelper.IsEmpty(ref sCmdResp))
                {
                    return nResult;
                }
            }
            catch (Exception ex)
            {
                _ = ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return nResult;
        }

        /// <summary>
        /// Reads the PIR alarm time config. The payload is built before the command id is chosen,
        /// and since the two steps are independent, their order has no effect.
        /// </summary>
        public static int HandleGetPirAlarmTimeInfos(ref int nResult,
                                                     ref string sNotification,
                                                     in SetupViewDevParams objDevParams,
                                                     ref DeviceDefines.PIRAlarmTimeConfig objPIRAlarmTimeConfig)
        {
            try
            {
                if (!SetupWindowHelper.CheckViewModule(objDevParams))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }

                _ = DevSetBusinessHelper.GetJsonChanModelCmd(objDevParams._nModel, (uint)objDevParams._nOperateChannel, out byte[] sSendInfo);
                uint nCmd = (uint)CynoNia.SDK.ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_ALARM_TIME_CONFIG;
                string sCmdResp = "";
                nResult = DeviceCmdManager.SetDevCommand(objDevParams, nCmd, sSendInfo, ref sCmdResp, bIsCallFromSetup: true);
                DeviceCmdManager.ParseCmdRespToResult(ref sCmdResp, ref nResult, out _);
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    return nResult;
                }
                // On success the response replaces objPIRAlarmTimeConfig. If deserialization
                // throws, the old value stays, and the success code already in nResult is
                // returned.
                objPIRAlarmTimeConfig = JsonConvert.DeserializeObject<DeviceDefines.PIRAlarmTimeConfig>(sCmdResp);
            }
            catch (Exception ex)
            {
                _ = ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return nResult;
        }
    }
}
