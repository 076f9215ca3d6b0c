/*
 * Sends lamp, PIR and snapshot settings to a device and reads some of them back. Each handler
 * first checks its inputs with SetupWindowHelper.CheckViewModule, then builds a command and
 * encodes it with Encoding.Default. The brightness and PIR handlers send a CGI query string
 * through DeviceCmdManager.DoCGI, keyed by the device's _sDevUniqueKey. The snapshot handler sends
 * a hand-built JSON body through SetDevCommand with CMD_ID_SNAP_SETTING. The response is parsed
 * back into nResult, which is both written through ref and returned, and exceptions go to
 * ExceptionHelper.ExceptionParser instead of reaching the caller.
 */
using CyvaRia.Defines;
using CynoNia;
using CynoNia.Defines;
using CynoNia.Defines.DeviceDefines;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using Newtonsoft.Json;
using System;
using System.Text;
using DeviceDefines = CynoNia.Defines.DeviceDefines;
using CynoNia.SDK;

namespace CyvaRia.SDKHelper.DeviceSetupBusiness
{
    public partial class DevSetVideoBusiness
    {

        #region LampConfig 

        //240514 白光
        public static int HandleGetWhiteLightBrightness(ref int nResult, ref string sNotification, in SetupViewDevParams objDevParams, ref DeviceDefines.WhiteLightBrightness objWhiteLightBrightness)
        {
            // Any exception is caught below, so after a failure past DoCGI the caller still
            // receives whatever code nResult last held.
            try
            {
                // When the check fails, no command is sent and the caller gets the handle-error
                // code.
                if (!SetupWindowHelper.CheckViewModule(objDevParams, objWhiteLightBrightness))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_HANDLE_ERR;
                    return nResult;
                }

                string sCmd = "cmd=getWhiteLightBrightness";

                string sCGI_Resp = string.Empty;
                byte[] asCmd = Encoding.Default.GetBytes(sCmd);
                nResult = DeviceCmdManager.DoCGI(objDevParams._sDevUniqueKey, asCmd, ref sCGI_Resp);
                // nResult goes in by ref, so the parse can replace the transport code from DoCGI
                // with a code taken from the device's reply.
                DeviceCmdManager.ParseCGIRespToResult(ref sCGI_Resp, ref nResult, out dynamic oRespCmdObj);
                // The caller's object is only replaced when the parse reports success and yields a
                // body; otherwise it keeps the value it came in with.
                if (nResult == 0 && oRespCmdObj != null)
                {
                    sCGI_Resp = oRespCmdObj.ToString();
                    // The parsed reply is turned back into JSON text and deserialized whole, so
                    // the caller's object is replaced rather than merged field by field.
                    objWhiteLightBrightness = JsonConvert.DeserializeObject<DeviceDefines.WhiteLightBrightness>(sCGI_Resp);

                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return nResult;
        }

        //240514 白光
        public static int HandleSetWhiteLightBrightness(ref int nResult, ref string sNotification, in SetupViewDevParams objDevParams, ref DeviceDefines.WhiteLightBrightness objWhiteLightBrightness)
        {
            try
            {
                if (!SetupWindowHelper.CheckViewModule(objDevParams, objWhiteLightBrightness))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_HANDLE_ERR;
                    return nResult;
                }
                // If the three fields hold 1, 80 and 30, this builds
                // "cmd=setWhiteLightBrightness&enable=1&brightness=80&lightinterval=30".
                string sCmd = "cmd=setWhiteLightBrightness" + "&enable=" + objWhiteLightBrightness.enable.ToString() +
                    "&brightness=" + objWhiteLightBrightness.brightness.ToString() +
                    "&lightinterval=" + objWhiteLightBrightness.lightinterval.ToString();
                string sCGI_Resp = string.Empty;
                byte[] asCmd = Encoding.Default.GetBytes(sCmd);
                nResult = DeviceCmdManager.DoCGI(objDevParams._sDevUniqueKey, asCmd, ref sCGI_Resp);
                // Only the result code is kept; nothing from the reply is copied back into
                // objWhiteLightBrightness.
                DeviceCmdManager.ParseCGIRespToResult(ref sCGI_Resp, ref nResult, out dynamic oRespCmdObj);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return nResult;
        }

        //240515 移动侦测灵敏度
        public static int HandleGetPIRSensitivity(ref int nResult, ref string sNotification, in SetupViewDevParams objDevParams, out int nSensitivity)
        {
            // The out value must be set before the early return, so 0 is what a caller sees when
            // validation fails or an exception occurs first.
            nSensitivity = 0;

            try
            {
                if (!SetupWindowHelper.CheckViewModule(objDevParams, ""))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_HANDLE_ERR;
                    return nResult;
                }
                string sCmd = "cmd=getPirSensitivity";

                string sCGI_Resp = string.Empty;
                byte[] asCmd = Encoding.Default.GetBytes(sCmd);
                nResult = DeviceCmdManager.DoCGI(objDevParams._sDevUniqueKey, asCmd, ref sCGI_Resp);
                DeviceCmdManager.ParseCGIRespToResult(ref sCGI_Resp, ref nResult, out dynamic oRespCmdObj);
                // Unlike the white-light getter, this reads the field whenever a body exists,
                // without first checking nResult. If the dynamic member cannot be bound or
                // converted to int, the exception is caught and nSensitivity stays 0.
                if (oRespCmdObj!= null)
                {
                    nSensitivity = oRespCmdObj.sensitivity;
                }
             }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return nResult;
        }

        //240515 移动侦测灵敏度
        public static int HandleSetPIRSensitivity(ref int nResult, ref string sNotification, in SetupViewDevParams objDevParams,  int nPirSensitivity)
        {
            try
            {
                if (!SetupWindowHelper.CheckViewModule(objDevParams, ""))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_HANDLE_ERR;
                    return nResult;
                }
                // A value of 3 gives "cmd=setPirSensitivity&sensitivity=3". The number is sent as
                // given, with no range check here.
                string sCmd = "cmd=setPirSensitivity" +
                    "&sensitivity=" + nPirSensitivity;


                string sCGI_Resp = string.Empty;
                byte[] asCmd = Encoding.Default.GetBytes(sCmd);
                nResult = DeviceCmdManager.DoCGI(objDevParams._sDevUniqueKey, asCmd, ref sCGI_Resp);
                DeviceCmdManager.ParseCGIRespToResult(ref sCGI_Resp, ref nResult, out dynamic oRespCmdObj);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return nResult;
        }
        //240516 移动侦测设置启用状态
        public static int HandleGetPIREnableStatus(ref int nResult, ref string sNotification, in SetupViewDevParams objDevParams, out int nPirEnableStatus)
        {
            // Set first so the out parameter has a value on every return path.
            nPirEnableStatus = 0;

            try
            {
                if (!SetupWindowHelper.CheckViewModule(objDevParams, ""))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_HANDLE_ERR;
                    return nResult;
                }
                string sCmd = "cmd=getPirEnableStatus";

                string sCGI_Resp = string.Empty;
                byte[] asCmd = Encoding.Default.GetBytes(sCmd);
                nResult = DeviceCmdManager.DoCGI(objDevParams._sDevUniqueKey, asCmd, ref sCGI_Resp);
                DeviceCmdManager.ParseCGIRespToResult(ref sCGI_Resp, ref nResult, out dynamic oRespCmdObj);
                if (oRespCmdObj != null)
                {
                    // Same binding rule as the sensitivity getter: a failed dynamic read lands in
                    // the catch and leaves 0.
                    nPirEnableStatus = oRespCmdObj.status;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return nResult;
        }

        //240516 移动侦测设置启用状态
        public static int HandleSetPIREnableStatus(ref int nResult, ref string sNotification, in SetupViewDevParams objDevParams, int  nPirEnableStatus)
        {
            try
            {
                if (!SetupWindowHelper.CheckViewModule(objDevParams, ""))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_HANDLE_ERR;
                    return nResult;
                }
                // A status of 1 gives "cmd=setPirEnableStatus&status=1".
                string sCmd = "cmd=setPirEnableStatus" +"&status=" + nPirEnableStatus;


                string sCGI_Resp = string.Empty;
                byte[] asCmd = Encoding.Default.GetBytes(sCmd);
                nResult = DeviceCmdManager.DoCGI(objDevParams._sDevUniqueKey, asCmd, ref sCGI_Resp);
                DeviceCmdManager.ParseCGIRespToResult(ref sCGI_Resp, ref nResult, out dynamic oRespCmdObj);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return nResult;
        }


        /// <summary>
        /// Builds the snapshot settings as a JSON string by hand and sends it as a command ID
        /// through SetDevCommand, passing the whole objDevParams rather than only the device key.
        /// </summary>
        public static int HandleSetSnapInfos(
            ref int nResult,
            ref string sNotification,
            in SetupViewDevParams objDevParams,
            ref DeviceDefines.DevSnapInfos objDevSnapInfos,
            int nPath)
        {

            try
            {
                if (!SetupWindowHelper.CheckViewModule(objDevParams, objDevSnapInfos))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_HANDLE_ERR;
                    return nResult;
                }



                UInt32 uiCmdID = (UInt32)XML_CMD_ID.CMD_ID_SNAP_SETTING;
                string sCmdResp = "";

                string sSend = "";
                // A missing schedule is replaced on the caller's object, through ref, with seven
                // zero entries. As a result the null check further down is already satisfied.
                if (objDevSnapInfos._szSnapIntervalScheduleTimeUI == null)
                {
                    objDevSnapInfos._szSnapIntervalScheduleTimeUI = new long[7];
                }
                // Booleans are written as 1 or 0. When timed capture is off, the interval is sent
                // as 0 whatever value is stored.
                sSend = "{\"isEnable\":" + (objDevSnapInfos._bIsEnableTimeCapture ? "1" : "0");
                sSend += ",\"snapInterval\":" + (objDevSnapInfos._bIsEnableTimeCapture ? objDevSnapInfos._nSnapTimingInterval : 0);
                // Encoding.UTF8.GetBytes throws on a null string. A null file name therefore ends
                // in the catch block before anything is sent.
                var nameBytes = Encoding.UTF8.GetBytes(objDevSnapInfos._sFileName);
                // A schedule of {5,0,0,0,0,0,3} becomes "[5,0,0,0,0,0,3]".
                string sListSnapIntervalScheduleTime = "[";
                if (objDevSnapInfos._szSnapIntervalScheduleTimeUI != null)
                {
                    for (int i = 0; i < objDevSnapInfos._szSnapIntervalScheduleTimeUI.Length; i++)
                    {
                        sListSnapIntervalScheduleTime += objDevSnapInfos._szSnapIntervalScheduleTimeUI[i].ToString();
                        // The comma is added only between elements, so the last value has none
                        // after it.
                        if (i < objDevSnapInfos._szSnapIntervalScheduleTimeUI.Length - 1)
                        {
                            sListSnapIntervalScheduleTime += ",";
                        }
                    }
                }
                sListSnapIntervalScheduleTime += "]";
                sSend += ",\"schedule\":" + sListSnapIntervalScheduleTime;
                sSend += ",\"snapQuality\":" + objDevSnapInfos._nSnapQuality;
                sSend+= ",\"isEnableFileName\":" + (objDevSnapInfos._bIsEnableFileName ? "1" : "0");
                // The name is sent as its UTF-8 bytes passed through StringHelper.ToBase64String
                // inside quotes, not as raw text. Quotes or non-ASCII characters in the name
                // therefore never appear directly in the hand-built JSON.
                sSend += ",\"fileName\":\"" +StringHelper.ToBase64String(nameBytes)+"\"";
                // nPath closes the object as saveLocation. The full body reads, for example,
                // {"isEnable":1,"snapInterval":60,"schedule":[...],"snapQuality":2,"isEnableFileName":0,"fileName":"...","saveLocation":1}.
                sSend += ",\"saveLocation\":" + nPath + "}";

                byte[] asSend = Encoding.Default.GetBytes(sSend);
                nResult = DeviceCmdManager.SetDevCommand(objDevParams, uiCmdID, asSend, ref sCmdResp);
                // The XML-command parser, not the CGI one, decides the final nResult for this
                // handler.
                DeviceCmdManager.ParseCmdRespToResult(ref sCmdResp, ref nResult, out dynamic oRespCmdObj);

                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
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

        #endregion
    }
}
