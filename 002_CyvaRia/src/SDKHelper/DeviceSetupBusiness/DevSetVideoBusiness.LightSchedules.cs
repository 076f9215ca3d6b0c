/*
 * Sends device-setup commands for the IR LED on/off state, LED and white-light schedules, and
 * stream capabilities. Each handler validates its inputs with SetupWindowHelper.CheckViewModule,
 * builds a JSON body, encodes it with Encoding.Default and sends it with a command id through
 * DeviceCmdManager.SetDevCommand. The response then goes through ParseCmdRespToResult, which can
 * update nResult and yields a parsed object that the getters read. For NVR channels that pass
 * IsNVRChanNorvenixIPCNHasAbilities, the schedule handlers let GetJsonNVRChanCGICmd replace both
 * the command id and the JSON body. Exceptions go to ExceptionHelper.ExceptionParser, and the
 * handler then returns nResult as it stood.
 */
using CyvaRia.Defines;
using CyvaRia.Model.Device;
using CynoNia.Defines.DeviceDefines;
using CynoNia.Model.Device;
using CynoNia.SDK;
using Newtonsoft.Json;
using System;
using System.Text;

namespace CyvaRia.SDKHelper.DeviceSetupBusiness
{
    public partial class DevSetVideoBusiness
    {
        //led
        public static int HandleSetIRLedState(ref int nResult, ref string sNotification, in SetupViewDevParams objDevParams,
            ref DevLightState objDevLEDState)
        {
            try
            {
                // Failed validation returns the bad-params code before anything is sent to the
                // device.
                if (!SetupWindowHelper.CheckViewModule(in objDevParams, objDevLEDState))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }

                uint cmdId = 0;
                string infoJsonResp = "";
                string jsonCmd = "";
                byte[] cmdBufCmd = null;
                //填充命令号
                infoJsonResp = "";
                cmdId = (uint)IVYDevWinCmdCode.NVR.GODRAY_LED_SET;
                //填充命令内容
                infoJsonResp = "";
                // The body is built by hand and the boolean is sent as 1 or 0, so channel 3 with
                // the LED on gives {"channel":3,"isEnable":1}.
                jsonCmd = "{\"channel\":" + objDevParams._nOperateChannel + ",";
                jsonCmd += "\"isEnable\":" + (objDevLEDState.bIsLedOn ? "1" : "0") + "}";
                cmdBufCmd = System.Text.Encoding.Default.GetBytes(jsonCmd);
                //发命令
                nResult = DeviceCmdManager.SetDevCommand(in objDevParams, cmdId, cmdBufCmd, ref infoJsonResp);
                object objJObject;
                // nResult is passed by ref, so the parse step can change the code that the next
                // check reads, even after SetDevCommand reported success.
                DeviceCmdManager.ParseCmdRespToResult(ref infoJsonResp, ref nResult, out objJObject);
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    return nResult;
                }
            }
            catch (Exception ex)
            {
                // The catch does not assign nResult, so the caller gets the last value set, which
                // is the value passed in if the throw came before SetDevCommand.
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return nResult;
        }

        //light schedules
        public static int HandleSetLightSchedules(bool bIsSetLEDNotWhiteLight, ref int nResult, ref string sNotification, in SetupViewDevParams objDevParams,
            bool bTrueIsSchedule1FalseIsSchedule2, ref LightSchedule1Cfgs objLightSchedule1Cfgs, ref LightSchedule2Cfgs objLightSchedule2Cfgs)
        {
            try
            {
                // Validation always checks objLightSchedule1Cfgs, whichever schedule form is sent.
                if (!SetupWindowHelper.CheckViewModule(in objDevParams, objLightSchedule1Cfgs))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }

                uint cmdId = 0;
                string infoJsonResp = "";
                string jsonCmd = "";
                // When the flag is true, both configs are passed by ref to the translation before
                // the schedule 1 object is serialized, so the body reflects that call. Otherwise
                // objLightSchedule2Cfgs is serialized as it is.
                if (bTrueIsSchedule1FalseIsSchedule2)
                {
                    DeviceHelper.TranslateLightScheduleUICfg2ToCfg1(ref objLightSchedule1Cfgs, ref objLightSchedule2Cfgs);
                    jsonCmd = JsonConvert.SerializeObject(objLightSchedule1Cfgs);
                }
                else
                {
                    jsonCmd = JsonConvert.SerializeObject(objLightSchedule2Cfgs);
                }
                // These bytes are encoded again after the command id is chosen, because the CGI
                // path below may rewrite jsonCmd.
                byte[] cmdBufCmd = System.Text.Encoding.Default.GetBytes(jsonCmd);

                if (bIsSetLEDNotWhiteLight)
                {
                    cmdId = (uint)IVYDevWinCmdCode.NVR.LIGHT_SCHEDULE_LED_SET;
                    // The device-specific CGI call overwrites both jsonCmd and cmdId by ref/out,
                    // so the default id set on the line above only applies when the condition is
                    // false.
                    if (!objDevParams._IsOperatingIPC && objDevParams.IsNVRChanNorvenixIPCNHasAbilities())
                    {
                        DeviceCmdManager.GetJsonNVRChanCGICmd(objDevParams._objNVRChannelInfo.model,
                            IVY_NVR_CGITYPE.IVY_NVR_CGI_SET_ADVANCE_EXT_L0SCHEDULE, in objDevParams, ref jsonCmd, out cmdId, out _);
                    }
                }
                else
                {
                    cmdId = (uint)IVYDevWinCmdCode.NVR.LIGHT_SCHEDULE_WHITE_LIGHT_SET;
                    if (!objDevParams._IsOperatingIPC && objDevParams.IsNVRChanNorvenixIPCNHasAbilities())
                    {
                        DeviceCmdManager.GetJsonNVRChanCGICmd(objDevParams._objNVRChannelInfo.model,
                            IVY_NVR_CGITYPE.IVY_NVR_CGI_SET_ADVANCE_EXT_WHITELIGHTSCHEDULE, in objDevParams, ref jsonCmd, out cmdId, out _);
                    }
                }
                // Re-encoding here makes the bytes match the final jsonCmd, whichever branch ran.
                cmdBufCmd = System.Text.Encoding.Default.GetBytes(jsonCmd);

                //发命令
                nResult = DeviceCmdManager.SetDevCommand(in objDevParams, cmdId, cmdBufCmd, ref infoJsonResp);
                object objJObject;
                DeviceCmdManager.ParseCmdRespToResult(ref infoJsonResp, ref nResult, out objJObject);
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    return nResult;
                }
            }
            catch (Exception ex)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return nResult;
        }
        public static int HandleGetLightSchedules(bool bIsGetLEDNotWhiteLight, ref int nResult, ref string sNotification, in SetupViewDevParams objDevParams,
            ref LightSchedule1Cfgs objLightSchedule1Cfgs, ref LightSchedule2Cfgs objLightSchedule2Cfgs, out bool bTrueIsSchedule1FalseIsSchedule2)
        {
            // The out flag must be set before any return. Defaulting to true means early returns
            // and unrecognised responses report the schedule 1 form.
            bTrueIsSchedule1FalseIsSchedule2 = true;
            try
            {
                // Null inputs are replaced so that validation and the translation calls always
                // receive objects.
                if (objLightSchedule1Cfgs == null)
                {
                    objLightSchedule1Cfgs = new LightSchedule1Cfgs();
                }
                if (objLightSchedule2Cfgs == null)
                {
                    objLightSchedule2Cfgs = new LightSchedule2Cfgs();
                }
                if (!SetupWindowHelper.CheckViewModule(in objDevParams, objLightSchedule1Cfgs))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }

                uint cmdId = 0;
                string infoJsonResp = "";
                string jsonCmd = "";
                byte[] cmdBufCmd = null;
                //填充命令号
                cmdId = (uint)IVYDevWinCmdCode.NVR.LIGHT_SCHEDULE_GET;
                //填充命令内容
                jsonCmd = DevSetBusinessHelper.GetJsonChanModelCmd(objDevParams._nModel,
                    (uint)objDevParams._nOperateChannel, out cmdBufCmd);
                // The generic LIGHT_SCHEDULE_GET id is overwritten in both branches, so only the
                // LED or white-light id is ever sent. cmdBufCmd keeps the bytes produced by
                // GetJsonChanModelCmd unless the CGI path rebuilds them.
                if (bIsGetLEDNotWhiteLight)
                {
                    cmdId = (uint)IVYDevWinCmdCode.NVR.LIGHT_SCHEDULE_LED_GET;
                    if (!objDevParams._IsOperatingIPC && objDevParams.IsNVRChanNorvenixIPCNHasAbilities())
                    {
                        DeviceCmdManager.GetJsonNVRChanCGICmd(objDevParams._objNVRChannelInfo.model,
                            IVY_NVR_CGITYPE.IVY_NVR_CGI_GET_ADVANCE_EXT_L0SCHEDULE, in objDevParams, ref jsonCmd, out cmdId, out _);
                        // Encoding is only needed on this path, because it is the only one that
                        // replaces jsonCmd after cmdBufCmd was produced.
                        cmdBufCmd = System.Text.Encoding.Default.GetBytes(jsonCmd);
                    }
                }
                else
                {
                    cmdId = (uint)IVYDevWinCmdCode.NVR.LIGHT_SCHEDULE_WHITE_LIGHT_GET;
                    if (!objDevParams._IsOperatingIPC && objDevParams.IsNVRChanNorvenixIPCNHasAbilities())
                    {
                        DeviceCmdManager.GetJsonNVRChanCGICmd(objDevParams._objNVRChannelInfo.model,
                            IVY_NVR_CGITYPE.IVY_NVR_CGI_GET_ADVANCE_EXT_WHITELIGHTSCHEDULE, in objDevParams, ref jsonCmd, out cmdId, out _);
                        cmdBufCmd = System.Text.Encoding.Default.GetBytes(jsonCmd);
                    }
                }

                //发命令
                nResult = DeviceCmdManager.SetDevCommand(in objDevParams, cmdId, cmdBufCmd, ref infoJsonResp);
                object objJObject;
                DeviceCmdManager.ParseCmdRespToResult(ref infoJsonResp, ref nResult, out objJObject);
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    return nResult;
                }
                // The response form is detected from the parsed object: a schedule property
                // selects schedule 1, otherwise a startHour0 property selects schedule 2. If
                // neither is present, both configs stay unchanged and the current code is
                // returned.
                if (((dynamic)objJObject).schedule != null)
                {
                    bTrueIsSchedule1FalseIsSchedule2 = true;
                    // The whole response string is deserialized. If the result is null, the method
                    // returns the success code with objLightSchedule1Cfgs set to null.
                    objLightSchedule1Cfgs = JsonConvert.DeserializeObject<LightSchedule1Cfgs>(infoJsonResp);
                    if (objLightSchedule1Cfgs == null)
                        return nResult;
                    // After translation, both objects hold the schedule, so the caller can read
                    // either form whatever the device returned.
                    DeviceHelper.TranslateLightScheduleCfg1ToUICfg2(ref objLightSchedule1Cfgs, ref objLightSchedule2Cfgs);
                }
                else if (((dynamic)objJObject).startHour0 != null)
                {
                    bTrueIsSchedule1FalseIsSchedule2 = false;
                    objLightSchedule2Cfgs = JsonConvert.DeserializeObject<LightSchedule2Cfgs>(infoJsonResp);
                    if (objLightSchedule2Cfgs == null)
                        return nResult;
                    // Here the schedule 2 data received from the device is translated so that
                    // objLightSchedule1Cfgs is filled as well.
                    DeviceHelper.TranslateLightScheduleUICfg2ToCfg1(ref objLightSchedule1Cfgs, ref objLightSchedule2Cfgs);
                }
            }
            catch (Exception ex)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return nResult;
        }

        //stream capabilities
        public static int HandleGetStreamCapability(ref int nResult, ref string sNotification, in SetupViewDevParams objDevParams,
            int nStreamType, int channel, ref NVRStreamAbilities objCapabilites)
        {
            try
            {
                if (!SetupWindowHelper.CheckViewModule(in objDevParams, objCapabilites))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }
                // The body uses the channel parameter rather than objDevParams._nOperateChannel,
                // together with the requested stream type.
                string jsonCmd = JsonConvert.SerializeObject(new NVRChanStreamType
                {
                    channel = channel,
                    type = nStreamType
                });
                string infoJsonResp = "";
                uint cmdId = (uint)IVYDevWinCmdCode.NVR.NATIVE_CGI_STREAM_ABILITY;
                byte[] cmdBufCmd = System.Text.Encoding.Default.GetBytes(jsonCmd);

                nResult = DeviceCmdManager.SetDevCommand(in objDevParams, cmdId,
                    cmdBufCmd, ref infoJsonResp);
                object objJObject;
                DeviceCmdManager.ParseCmdRespToResult(ref infoJsonResp, ref nResult, out objJObject);
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    return nResult;
                }
                // A null deserialization returns the failed code directly, without changing
                // nResult, so the ref value can still read success.
                objCapabilites = JsonConvert.DeserializeObject<NVRStreamAbilities>(infoJsonResp);
                if (objCapabilites == null)
                    return (int)ALVOVIA_RESULT.IVY_RESULT_FAILED;
            }
            catch (Exception ex)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex);
            }
            // On success this returns the code left by ParseCmdRespToResult, with objCapabilites
            // replaced by the newly deserialized object.
            return nResult;
        }
    }
}
