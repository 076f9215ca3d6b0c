/*
 * Reads and writes device detection and alarm settings by sending one of two kinds of requests:
 * CGI query strings for the polygon area and face detection, and JSON bodies sent with numeric
 * command IDs for the buzzer alarms (HDD lost, full and error, video loss, network error). Every
 * public handler first calls SetupWindowHelper.CheckViewModule and returns a fixed code when that
 * check fails. The Handle*OtherAlarm pair uses the calling menu and the device type to choose
 * which alarm kinds to touch. They pass each kind to GetOtherAlarm or SetOtherAlarm and fold the
 * returned codes into nResult. Exceptions are caught and handed to ExceptionParser, and each
 * method then returns whatever nResult holds at that point.
 */
using System;
using Newtonsoft.Json;
using CyvaRia.Defines;
using CynoNia.Defines;
using CynoNia.SDK;
using static CynoNia.Model.Wins.ExceptionHelper;
using DeviceDefines = CynoNia.Defines.DeviceDefines;

namespace CyvaRia.SDKHelper.DeviceSetupBusiness;
public partial class DevSetDetectionBusiness
{
    /// <summary>
    /// HandleSetX0ToX15ZoneArea
    /// </summary>
    public static int HandleSetX0ToX15ZoneArea(ref int nResult, ref string sNotification, in SetupViewDevParams objDevParams,
        ref DeviceDefines.X0ToX15ZoneArea objDetectionParams, bool bIsGetHumanDetectOnly = false)
    {
        try
        {
            // The detection params are passed as the object to check. On failure the fixed code is
            // both stored in nResult and returned, and nothing is sent to the device.
            if (!SetupWindowHelper.CheckViewModule(in objDevParams, objDetectionParams))
            {
                nResult = 267386882;
                return nResult;                              //返回查看设备模块销毁，操作非法
            }

            string sCmd = "cmd=setPolygonAreaConfig";              //例如:cmd=setPolygonAreaConfig&X0=1234

            // The sixteen vertices are appended as X0..X15 and Y0..Y15 pairs in index order, each
            // value turned into text by concatenation. For example, X0 = 120 and Y0 = 40 give
            // "cmd=setPolygonAreaConfig&X0=120&Y0=40&X1=...".
            sCmd += "&X0=" + objDetectionParams.X0 + "&Y0=" + objDetectionParams.Y0
             + "&X1=" + objDetectionParams.X1 + "&Y1=" + objDetectionParams.Y1
             + "&X2=" + objDetectionParams.X2 + "&Y2=" + objDetectionParams.Y2
             + "&X3=" + objDetectionParams.X3 + "&Y3=" + objDetectionParams.Y3
             + "&X4=" + objDetectionParams.X4 + "&Y4=" + objDetectionParams.Y4
             + "&X5=" + objDetectionParams.X5 + "&Y5=" + objDetectionParams.Y5
             + "&X6=" + objDetectionParams.X6 + "&Y6=" + objDetectionParams.Y6
             + "&X7=" + objDetectionParams.X7 + "&Y7=" + objDetectionParams.Y7
             + "&X8=" + objDetectionParams.X8 + "&Y8=" + objDetectionParams.Y8
             + "&X9=" + objDetectionParams.X9 + "&Y9=" + objDetectionParams.Y9
             + "&X10=" + objDetectionParams.X10 + "&Y10=" + objDetectionParams.Y10
             + "&X11=" + objDetectionParams.X11 + "&Y11=" + objDetectionParams.Y11
             + "&X12=" + objDetectionParams.X12 + "&Y12=" + objDetectionParams.Y12
             + "&X13=" + objDetectionParams.X13 + "&Y13=" + objDetectionParams.Y13
             + "&X14=" + objDetectionParams.X14 + "&Y14=" + objDetectionParams.Y14
             + "&X15=" + objDetectionParams.X15 + "&Y15=" + objDetectionParams.Y15;

            string sResp = "";
            // Encoding.Default is used here, as it is for every request built in this file.
            var b = System.Text.Encoding.Default.GetBytes(sCmd);

            // DoCGI sends the bytes to the device named by the unique key, waits up to the command
            // timeout and fills sResp. ParseCGIRespToResult takes nResult by ref, so the reply can
            // change the code that is returned.
            nResult = DeviceCmdManager.DoCGI(objDevParams._sDevUniqueKey, b, ref sResp, (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS);
            //解析返回的结果
            DeviceCmdManager.ParseCGIRespToResult(ref sResp, ref nResult, out var errMsg);
        }
        catch (Exception ex)
        {
            // The exception does not escape. nResult keeps the value it had when the throw
            // happened, and that value is returned below.
            ExceptionParser(false, ref ex, true);
        }

        return nResult;
    }

    /// <summary>
    /// HandleGetOMLFaceInfos
    /// </summary>
    public static int HandleGetOMLFaceInfos(ref int nResult, ref string sNotification, in SetupViewDevParams objDevParams,
        out DeviceDefines.OMLFaceParams objOMLFaceParams)
    {
        // As an out parameter it must be set on every path, so it stays null on every early exit,
        // including when the device lacks face support.
        objOMLFaceParams = null;
        try
        {
            // There is no input object when reading, so an empty string is passed to the check.
            if (!SetupWindowHelper.CheckViewModule(in objDevParams, ""))
            {
                nResult = 267386882;
                return nResult;                              //返回查看设备模块销毁，操作非法
            }

            DeviceAbilities objDeviceAbilities = null;
            // If the abilities cannot be obtained, nResult is returned with whatever value the
            // caller passed in.
            if (null == objDevParams.GetDeviceAbilities(ref objDeviceAbilities))
            {
                return nResult;
            }

            string sVectorRes = "";
            string sResp = "";
            byte[] b = null;

            // A device without the face flag counts as success: 0 is returned and objOMLFaceParams
            // stays null, so callers must test it before using it.
            if (!objDeviceAbilities._bOMLFaceFlag)
            {
                return 0;//设备无该命令支持标记
            }

            sVectorRes = "";
            // sResp only holds the command text here, while sVectorRes receives the device reply.
            sResp = "cmd=getFaceDetectConfig";
            b = System.Text.Encoding.Default.GetBytes(sResp);
            nResult = DeviceCmdManager.DoCGI(objDevParams._sDevUniqueKey, b, ref sVectorRes, (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS);
            // The reply is parsed only when the transport succeeded and returned text. Otherwise
            // the DoCGI code is returned and the params stay null.
            if (nResult == 0 && sVectorRes.Length > 0)
            {
                // The parse yields the reply body as a dynamic object. A nonzero code or a missing
                // body ends the method with that code.
                DeviceCmdManager.ParseCGIRespToResult(ref sVectorRes, ref nResult, out dynamic dlgResult);
                if (nResult != 0 || dlgResult == null)
                {
                    return nResult;
                }

                //解析返回的结果
                sVectorRes = dlgResult.ToString();
                // The dynamic body is turned back into JSON text and deserialized into
                // OMLFaceParams. A null result is reported as 1.
                objOMLFaceParams = JsonConvert.DeserializeObject<DeviceDefines.OMLFaceParams>(sVectorRes);
                if (null == objOMLFaceParams)
                {
                    return 1;
                }

                // A nonzero ret field in the body replaces nResult, so a refusal from the device
                // is reported even though the transport and the parse succeeded.
                if (0 != objOMLFaceParams.ret)
                {
                    nResult = objOMLFaceParams.ret;
                }
            }
        }
        catch (Exception ex)
        {
            ExceptionParser(false, ref ex, true);
        }

        return nResult;
    }

    /// <summary>
    /// HandleSetOMLFaceInfos
    /// </summary>
    public static int HandleSetOMLFaceInfos(ref int nResult, ref string sNotification, in SetupViewDevParams objDevParams,
        ref DeviceDefines.OMLFaceParams objOMLFaceParams)
    {
        try
        {
            // Here the check is made against the params object that is about to be written.
            if (!SetupWindowHelper.CheckViewModule(in objDevParams, objOMLFaceParams))
            {
                nResult = 267386882;
                return nResult;                              //返回查看设备模块销毁，操作非法
            }

            DeviceAbilities objDeviceAbilities = null;
            if (null == objDevParams.GetDeviceAbilities(ref objDeviceAbilities))
            {
                return nResult;
            }

            string sVectorRes = "";
            string sResp = "";
            byte[] b = null;

            if (!objDeviceAbilities._bOMLFaceFlag)
            {
                return 0;//设备无该命令支持标记
            }

            sResp = "cmd=setFaceDetectConfig";

            // The six face fields are appended in a fixed order. For example, isEnable = 1 and
            // sensitivity = 3 give "cmd=setFaceDetectConfig&isEnable=1&...&sensitivity=3&...".
            sResp += "&isEnable=" + objOMLFaceParams.isEnable + "&isTrackEnable=" + objOMLFaceParams.isTrackEnable + "&linkage=" + objOMLFaceParams.linkage + "&snapInterval=" + objOMLFaceParams.snapInterval + "&sensitivity=" + objOMLFaceParams.sensitivity + "&triggerInterval=" + objOMLFaceParams.triggerInterval;

            b = System.Text.Encoding.Default.GetBytes(sResp);
            nResult = DeviceCmdManager.DoCGI(objDevParams._sDevUniqueKey, b, ref sVectorRes, (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS);
            if (nResult == 0 && sVectorRes.Length > 0)
            {
                DeviceCmdManager.ParseCGIRespToResult(ref sVectorRes, ref nResult, out dynamic dlgResult);
                // When the parsed body carries a ret field, its value becomes the result the
                // caller receives.
                if (dlgResult.ret != null)
                {
                    nResult = dlgResult.ret;
                }
            }
        }
        catch (Exception ex)
        {
            ExceptionParser(false, ref ex, true);
        }

        return nResult;
    }

    /// <summary>
    /// HandleSetOtherAlarm
    /// </summary>
    public static int HandleSetOtherAlarm(DeviceSetupMenu nCallAtMenu, ref int nResult, ref string sNotification, in SetupViewDevParams objDevParams,
        ref DeviceDefines.NVROtherAlarmStatus objOtherAlarm)
    {
        try
        {
            if (!SetupWindowHelper.CheckViewModule(in objDevParams, objOtherAlarm))
            {
                nResult = 267386882;
                return nResult;                              //返回查看设备模块销毁，操作非法
            }

            // nResult starts at 0 and is overwritten by each failing sub-command, so the last
            // nonzero code wins. For example, if HDD_FULL fails with 4 and everything else
            // succeeds, 4 is returned.
            nResult = 0;
            int nRetCode = 0;

            // The HDD alarms are sent only from the HDD or other-alarm menus. From the video alarm
            // menu this block is skipped and only the video branch below can run.
            if (nCallAtMenu == DeviceSetupMenu.NVRHDDAlarm || nCallAtMenu == DeviceSetupMenu.NVROtherAlarm)
            {
                // nRetCode is shared by all the sub-commands and is refreshed through the ref
                // parameter on each call.
                SetOtherAlarm(ref nRetCode, in objDevParams, (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SET_ENABLE_BUZZER_HDD_LOST, objOtherAlarm.objHDDLost);

                if (nRetCode != 0)
                {
                    nResult = nRetCode;
                }

                SetOtherAlarm(ref nRetCode, in objDevParams, (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SET_ENABLE_BUZZER_HDD_FULL, objOtherAlarm.objHDDFull);

                if (nRetCode != 0)
                {
                    nResult = nRetCode;
                }

                SetOtherAlarm(ref nRetCode, in objDevParams, (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SET_ENABLE_BUZZER_HDD_ERROR, objOtherAlarm.objHDDError);

                if (nRetCode != 0)
                {
                    nResult = nRetCode;
                }
            }

            DevFlagsFromVMS objDevFlagsFromVMS = null;

            // Without the VMS device flags the device type cannot be tested, so the method returns
            // with the HDD outcome alone.
            if (null == objDevParams.GetDevFlagsFromVMS(ref objDevFlagsFromVMS))
            {
                return nResult;
            }

            // Video-loss and network-fault alarms are sent either from the SB alarm menu or for
            // any ALVOVIA_DEV_JALVIREX_NVR device, whatever the menu.
            if (nCallAtMenu == DeviceSetupMenu.NVRVideoAlarm || objDevFlagsFromVMS._nSDKDefinedDevType == SDKDefinedDevType.ALVOVIA_DEV_JALVIREX_NVR)
            {
                SetOtherAlarm(ref nRetCode, in objDevParams, (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SET_ENABLE_BUZZER_VIDEO_LOST, objOtherAlarm.objVideoLost);

                if (nRetCode != 0)
                {
                    nResult = nRetCode;
                }

                // From the SB alarm menu only video loss is sent; the network-fault alarm goes out
                // only when the ALVOVIA_DEV_JALVIREX_NVR type brought us here.
                if (nCallAtMenu != DeviceSetupMenu.NVRVideoAlarm)  //该类NVR的网络视频故障与视频丢失为同一个命令分别控制。
                {
                    SetOtherAlarm(ref nRetCode, in objDevParams, (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SET_ENABLE_BUZZER_NET_ERROR, objOtherAlarm.objNetError);

                    if (nRetCode != 0)
                    {
                        nResult = nRetCode;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            ExceptionParser(false, ref ex, true);
        }

        return nResult;
    }

    /// <summary>
    /// HandleGetOtherAlarm
    /// </summary>
    public static int HandleGetOtherAlarm(int nChannel, DeviceSetupMenu nCallAtMenu, ref int nResult, ref string sNotification, in SetupViewDevParams objDevParams,
        ref DeviceDefines.NVROtherAlarmStatus objOtherAlarm)
    {
        try
        {
            if (!SetupWindowHelper.CheckViewModule(in objDevParams, objOtherAlarm))
            {
                nResult = 267386882;
                return nResult;                              //返回查看设备模块销毁，操作非法
            }

            // Read results are combined with the same last-nonzero-wins rule. For example, if
            // HDD_LOST returns 5 and the other reads return 0, nResult ends as 5.
            nResult = 0;
            int nRetCode = 0;

            if (nCallAtMenu == DeviceSetupMenu.NVRHDDAlarm || nCallAtMenu == DeviceSetupMenu.NVROtherAlarm)
            {
                GetOtherAlarm(nChannel, ref nRetCode, in objDevParams, (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_ENABLE_BUZZER_HDD_LOST, ref objOtherAlarm.objHDDLost);

                // This runs whether or not the read succeeded. A reply with a capacity of 0 or
                // less is raised to 1, the same default GetOtherAlarm sets before sending. Only
                // the HDD-lost status is adjusted this way.
                if (objOtherAlarm.objHDDLost.capacity <= 0)
                {
                    objOtherAlarm.objHDDLost.capacity = 1; //该值不可能为0
                }

                if (nRetCode != 0)
                {
                    nResult = nRetCode;
                }

                GetOtherAlarm(nChannel, ref nRetCode, in objDevParams, (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_ENABLE_BUZZER_HDD_FULL, ref objOtherAlarm.objHDDFull);

                if (nRetCode != 0)
                {
                    nResult = nRetCode;
                }

                GetOtherAlarm(nChannel, ref nRetCode, in objDevParams, (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_ENABLE_BUZZER_HDD_ERROR, ref objOtherAlarm.objHDDError);

                if (nRetCode != 0)
                {
                    nResult = nRetCode;
                }
            }

            DevFlagsFromVMS objDevFlagsFromVMS = null;

            // If the flags are missing, the video-loss and network-error statuses are left as the
            // caller supplied them.
            if (null == objDevParams.GetDevFlagsFromVMS(ref objDevFlagsFromVMS))
            {
                return nResult;
            }

            // The same menu and device-type rule as in HandleSetOtherAlarm applies. Video loss is
            // read from the video alarm menu or for that NVR type, and network error only when the
            // device type led here.
            if (nCallAtMenu == DeviceSetupMenu.NVRVideoAlarm || objDevFlagsFromVMS._nSDKDefinedDevType == SDKDefinedDevType.ALVOVIA_DEV_JALVIREX_NVR)  //仅该类型(1001)NVR设备才读取网络视频异常。
            {
                GetOtherAlarm(nChannel, ref nRetCode, in objDevParams, (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_ENABLE_BUZZER_VIDEO_LOST, ref objOtherAlarm.objVideoLost);

                if (nRetCode != 0)
                {
                    nResult = nRetCode;
                }

                if (nCallAtMenu != DeviceSetupMenu.NVRVideoAlarm)  //该类NVR的网络视频故障与视频丢失为同一个命令分别控制。
                {
                    GetOtherAlarm(nChannel, ref nRetCode, in objDevParams, (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_ENABLE_BUZZER_NET_ERROR, ref objOtherAlarm.objNetError);

                    if (nRetCode != 0)
                    {
                        nResult = nRetCode;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            ExceptionParser(false, ref ex, true);
        }

        return nResult;
    }

    /// <summary>
    /// GetOtherAlarm
    /// </summary>
    public static int GetOtherAlarm(int nChannel, ref int nResult, in SetupViewDevParams objDevParams, uint nCmd, ref DeviceDefines.NVRAlarmStatus objNVRAlarmStatus)
    {
        try
        {
            // The status is created if it is absent and reset to defaults (disabled, no linkage,
            // capacity 1, empty schedule). A failed request then leaves known values instead of
            // values from an earlier read.
            if (objNVRAlarmStatus == null)
            {
                objNVRAlarmStatus = new DeviceDefines.NVRAlarmStatus();
            }

            if (objNVRAlarmStatus != null)
            {
                objNVRAlarmStatus.enable = 0;
                objNVRAlarmStatus.linkage = 0;
                objNVRAlarmStatus.capacity = 1;
                objNVRAlarmStatus.schedule.Clear();
            }

            var sResp = "";
            // The request body is only the channel number, serialized with Newtonsoft.
            var objJsonChanStandardization = new JsonChanStandardization
            {
                channel = nChannel
            };
            var b = System.Text.Encoding.Default.GetBytes(JsonConvert.SerializeObject(objJsonChanStandardization));

            // The numeric command ID and the body are sent with LoginMode.Final.
            // ParseCmdRespToResult can then replace nResult based on the reply text.
            nResult = DeviceCmdManager.SetDevCommand(in objDevParams, nCmd, b, ref sResp, (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS, true, false, LoginMode.Final);
            //解析返回的结果
            DeviceCmdManager.ParseCmdRespToResult(ref sResp, ref nResult, out var errMsg);
            // On failure the caller's object keeps the defaults set above.
            if (nResult != 0)
            {
                return nResult;
            }

            // On success the reply replaces the caller's object through the ref parameter, so
            // every field comes from the device and none of the defaults survive.
            objNVRAlarmStatus = Newtonsoft.Json.JsonConvert.DeserializeObject<DeviceDefines.NVRAlarmStatus>(sResp);
        }
        catch (Exception ex)
        {
            ExceptionParser(false, ref ex, true);
        }

        return nResult;
    }

    /// <summary>
    /// SetOtherAlarm
    /// </summary>
    public static int SetOtherAlarm(ref int nResult, in SetupViewDevParams objDevParams, uint nCmd, DeviceDefines.NVRAlarmStatus objNVRAlarmStatus)
    {
        try
        {
            // The channel sent is always the operate channel from the device params, whatever
            // channel the caller's status object carried.
            objNVRAlarmStatus.channel = objDevParams._nOperateChannel;

            string sResp = "";
            // The whole status object becomes the request body, so enable, linkage, capacity and
            // schedule are sent exactly as the caller left them.
            var sPostbody = Newtonsoft.Json.JsonConvert.SerializeObject(objNVRAlarmStatus);
            var b = System.Text.Encoding.Default.GetBytes(sPostbody);

            // This is the same send-then-parse sequence as in GetOtherAlarm. Here the reply is
            // used only for its result code, and no data is read back.
            nResult = DeviceCmdManager.SetDevCommand(in objDevParams, nCmd, b, ref sResp, (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS, true, false, LoginMode.Final);
            //解析返回的结果
            DeviceCmdManager.ParseCmdRespToResult(ref sResp, ref nResult, out var errMsg);
            if (nResult != 0)
            {
                return nResult;
            }
        }
        catch (Exception ex)
        {
            // As in the other handlers, the exception is absorbed, and the caller sees the last
            // value stored in nResult through both the ref parameter and the return value.
            ExceptionParser(false, ref ex, true);
        }

        return nResult;
    }
}
