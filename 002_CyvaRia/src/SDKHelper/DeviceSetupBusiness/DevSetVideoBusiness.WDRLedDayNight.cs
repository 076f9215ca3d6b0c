/*
 * Reads and writes a device's wide dynamic range flag, infrared LED state and day/night light
 * mode, all kept in one DevLightState passed by ref. Each handler first checks the view module
 * with CheckViewModule, then builds a JSON payload, sends it with SetDevCommand and runs the reply
 * through ParseCmdRespToResult. On success, the getters copy reply fields into the shared state,
 * and the setters read that state to build their payload. The status is written to nResult and
 * also returned, and nonzero means failure. The day/night handlers swap in an NVR channel CGI
 * command when the target is an NVR channel with an ability set.
 */
using System;
using System.Text;
using CynoNia.Defines;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using CyvaRia.Defines;
using Newtonsoft.Json;
using DeviceDefines = CynoNia.Defines.DeviceDefines;

namespace CyvaRia.SDKHelper.DeviceSetupBusiness
{
    public partial class DevSetVideoBusiness
    {
        //--@Func 获取设备WDR状态
        public static int HandleGetWDRState(ref int nResult, ref string sNotification, in SetupViewDevParams objDevParams, ref DeviceDefines.DevLightState objDevLEDState)
        {
            try
            {
                // If the check fails, the method returns a fixed error code without contacting the
                // device.
                if (false == SetupWindowHelper.CheckViewModule(in objDevParams, objDevLEDState))
                {
                    nResult = 267386882;
                    return nResult;
                }

                //****************************************** 1. 构造设备指令参数 ******************************************//
                String sCmdResponse = "";
                byte[] BTSendCmd;
                uint nCommandCode = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_WDR;

                // The out byte array, which carries the channel and model payload, is what gets
                // sent.
                string sPostParam = DevSetBusinessHelper.GetJsonChanModelCmd(objDevParams._nModel, (uint)objDevParams._nOperateChannel, out BTSendCmd);
                // SetDevCommand gives a status and fills sCmdResponse. The parse call after it can
                // overwrite nResult from the reply, so nResult is only tested once both have run.
                nResult = DeviceCmdManager.SetDevCommand(in objDevParams, nCommandCode, BTSendCmd, ref sCmdResponse);
                dynamic objResJsonDes;
                DeviceCmdManager.ParseCmdRespToResult(ref sCmdResponse, ref nResult, out objResJsonDes);
                if (0 != nResult)
                {
                    return nResult;
                }
                // A reply without a mode field leaves bIsWdrOn at the value the caller passed in.
                if (null != objResJsonDes.mode)
                {
                    // Any nonzero mode counts as on. For example, mode 2 gives true and mode 0
                    // gives false.
                    objDevLEDState.bIsWdrOn = !(objResJsonDes.mode == 0);
                }


            }
            catch (Exception ex)
            {
                // The exception is passed to ExceptionParser, and nResult keeps whatever value it
                // had when the exception was thrown. That can be the caller's own value if nothing
                // had been assigned yet.
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return nResult;
        }
        //--@Func 设置设备WDR状态
        public static int HandleSetWdrState(ref int nResult, ref string sNotification, in SetupViewDevParams objDevParams, ref DeviceDefines.DevLightState objDevLEDState)
        {
            try
            {
                if (false == SetupWindowHelper.CheckViewModule(in objDevParams, objDevLEDState))
                {
                    nResult = 267386882;
                    return nResult;
                }

                //****************************************** 1. 构造设备指令参数 ******************************************//
                uint nCommandCode = 0;
                String sCmdResponse = "";
                String sCmdBehavior = "";
                byte[] BTSendCmd = null;

                sCmdResponse = "";
                nCommandCode = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SET_WDR;

                sCmdResponse = "";
                // The payload holds only the flag, for example {"mode":1} when bIsWdrOn is true,
                // and no channel.
                sCmdBehavior = "{\"mode\":" + (objDevLEDState.bIsWdrOn ? "1" : "0") + "}";
                // The JSON text is turned into bytes with Encoding.Default before sending.
                BTSendCmd = System.Text.Encoding.Default.GetBytes(sCmdBehavior);

                nResult = DeviceCmdManager.SetDevCommand(in objDevParams, nCommandCode, BTSendCmd, ref sCmdResponse);
                // The reply body is discarded, and only the status that the parse writes into
                // nResult matters.
                DeviceCmdManager.ParseCmdRespToResult(ref sCmdResponse, ref nResult, out _);
                if (0 != nResult)
                {
                    return nResult;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return nResult;
        }
        //--@Func 获取设备IR-Led状态

        public static int HandleGetIRLedState(ref int nResult, ref string sNotification,
                                              in SetupViewDevParams objDevParams,
                                              ref DeviceDefines.DevLightState objDevLEDState)
        {
            try
            {
                if (false == SetupWindowHelper.CheckViewModule(in objDevParams, objDevLEDState))
                {
                    nResult = 267386882;
                    return nResult;
                }

                uint nCommandCode = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_LED_STATE;
                String sRSString = "";

                byte[] BTSendCmd;
                string sPostParam = DevSetBusinessHelper.GetJsonChanModelCmd(objDevParams._nModel, (uint)objDevParams._nOperateChannel, out BTSendCmd);
                nResult = DeviceCmdManager.SetDevCommand(in objDevParams, nCommandCode, BTSendCmd, ref sRSString);
                dynamic objResJsonDes;
                DeviceCmdManager.ParseCmdRespToResult(ref sRSString, ref nResult, out objResJsonDes);
                if (0 != nResult)
                {
                    return nResult;
                }
                // If isEnable is missing, bIsLedOn keeps its previous value.
                if (null != objResJsonDes.isEnable)
                {
                    // The dynamic value is converted to bool at runtime when it is assigned.
                    objDevLEDState.bIsLedOn = objResJsonDes.isEnable;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return nResult;
        }

        //--@Func 获取设备夜视状态
        public static int HandleGetDayNightMode(ref int nResult, ref string sNotification, in SetupViewDevParams objDevParams, ref DeviceDefines.DevLightState objDevLEDState)
        {

            try
            {
                if (false == SetupWindowHelper.CheckViewModule(in objDevParams, objDevLEDState))
                {
                    nResult = 267386882;
                    return nResult;
                }

                //****************************************** 1. 构造设备指令参数 ******************************************//
                String sCmdResponse = "";
                uint nCommandCode = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_DAY_NIGHT_MODE;
                //注意：1. 此指令会使用设备IP和对应查询的通道传参数
                String sJsonPostParam = DevSetBusinessHelper.GetJsonChanModelCmd(objDevParams._nModel, (uint)objDevParams._nOperateChannel, out byte[] BTSendCmd);// 构造命令执行内容

                // The NVR path is taken only when IPC operation is not selected and the NVR
                // channel's camera reports an ability set. Otherwise the command code and payload
                // built above are used.
                if (false == objDevParams._IsOperatingIPC)// 如果勾选了操作IPC
                {
                    if (objDevParams.IsNVRChanNorvenixIPCNHasAbilities())// 如果NVR连接的是含能力集的IPC摄像机
                    {
                        // This call replaces both the JSON payload (by ref) and the command code
                        // (out), so the code set above no longer applies.
                        DeviceCmdManager.GetJsonNVRChanCGICmd(objDevParams._objNVRChannelInfo.model, IVY_NVR_CGITYPE.GET_LIGHTMODE, in objDevParams, ref sJsonPostParam, out nCommandCode, out _);
                    }
                }

                // This encoding replaces the byte array from GetJsonChanModelCmd, so whatever the
                // JSON string holds at this point, original or rewritten, is what gets sent.
                BTSendCmd = System.Text.Encoding.Default.GetBytes(sJsonPostParam);
         
                nResult = DeviceCmdManager.SetDevCommand(in objDevParams, nCommandCode, BTSendCmd, ref sCmdResponse);
                DeviceCmdManager.ParseCmdRespToResult(ref sCmdResponse, ref nResult, out dynamic objResJsonDes);
                if (0 != nResult)
                {
                    return nResult;
                }
                if (null != objResJsonDes.mode)
                {
                    // The numeric light mode is copied as the device reports it, and fields
                    // missing from the reply leave the state unchanged.
                    objDevLEDState.nLedMode = objResJsonDes.mode;
                }
                if (null != objResJsonDes.onoff)
                {
                    // Only onoff equal to exactly 1 means on. A value of 2, for example, sets
                    // bIsLedOn to false.
                    objDevLEDState.bIsLedOn = 1 == (int)objResJsonDes.onoff;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return nResult;
        }
        //--@Func 设置设备夜视状态
        public static int HandleSetDayNightMode(ref int nResult, ref string sNotification,
                                                in SetupViewDevParams objDevParams,
                                                ref DeviceDefines.DevLightState objDevLEDState)
        {
            try
            {
                if (false == SetupWindowHelper.CheckViewModule(in objDevParams, objDevLEDState))
                {
                    nResult = 267386882;
                    return nResult;
                }

                //****************************************** 1. 构造设备指令参数 ******************************************//
                uint nCommandCode = 0;
                String sCmdResponse = "";
                String sCmdBehavior = "";
                byte[] BTSendCmd = null;


                nCommandCode = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SET_DAY_NIGHT_MODE;
                // For channel 3, mode 2 and LED on, these three lines build
                // {"channel":3,"mode":2,"onoff":1}.
                sCmdBehavior = "{\"channel\":" + objDevParams._nOperateChannel + ",";
                sCmdBehavior += "\"mode\":" + objDevLEDState.nLedMode.ToString() + ",";
                sCmdBehavior += "\"onoff\":" + (objDevLEDState.bIsLedOn ? "1" : "0") + "}";

                // This uses the same NVR condition as the getter, here with SET_LIGHTMODE.
                if (false == objDevParams._IsOperatingIPC)// 如果勾选了操作IPC
                {
                    if (objDevParams.IsNVRChanNorvenixIPCNHasAbilities())// 如果NVR连接的是含能力集的IPC摄像机
                    {
                        // The payload built above is passed by ref, and this call can turn it into
                        // the NVR channel form and change the command code.
                        DeviceCmdManager.GetJsonNVRChanCGICmd(objDevParams._objNVRChannelInfo.model, IVY_NVR_CGITYPE.SET_LIGHTMODE, in objDevParams, ref sCmdBehavior, out nCommandCode, out _);
                    }
                }
                // Encoding has to come after the NVR rewrite so that the rewritten payload is the
                // one sent.
                BTSendCmd = System.Text.Encoding.Default.GetBytes(sCmdBehavior);

                nResult = DeviceCmdManager.SetDevCommand(in objDevParams, nCommandCode, BTSendCmd, ref sCmdResponse);
                // The setter uses only the status from the reply. The state object is not updated
                // from the device's answer.
                DeviceCmdManager.ParseCmdRespToResult(ref sCmdResponse, ref nResult, out _);
                if (0 != nResult)
                {
                    return nResult;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            // The final status is returned, or the value nResult held when an exception was
            // caught.
            return nResult;
        }
    }
}
