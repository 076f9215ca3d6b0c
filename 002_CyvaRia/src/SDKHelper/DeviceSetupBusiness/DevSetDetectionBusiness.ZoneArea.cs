/*
 * Fetches a device's polygon detection area over a CGI command and copies it into the caller's
 * zone-area object. The device's reply is parsed into a dynamic object, and its result code and
 * sixteen X/Y coordinate pairs are copied field by field into objDetectionParams. The area style
 * is marked as coordinate-based motion detection and keeps the parsed reply's text. Exceptions are
 * handed to ExceptionHelper, and nResult is always the return value.
 */
using CyvaRia.Defines;
using CynoNia;
using CynoNia.Defines;
using CynoNia.Model.Wins;
using Newtonsoft.Json;
using System;
using System.Text;
using CyvaRia.SDKHelper;
using static CyvaRia.SDKHelper.DeviceSetupBusiness.DevSetNetworkBusiness;
using DeviceDefines = CynoNia.Defines.DeviceDefines;

namespace CyvaRia.SDKHelper.DeviceSetupBusiness
{
    public partial class DevSetDetectionBusiness
    {
        /// <summary>
        /// X0 ~ X15
        /// </summary>
        public static int HandleGetX0ToX15ZoneArea(ref int nResult, ref string sNotification
            , in SetupViewDevParams objDevParams, ref DeviceDefines.X0ToX15ZoneArea objDetectionParams
            , ref DeviceDefines.DevDetectAreaStyle objDevDetectAreaStyle, bool bIsGetHumanDetectOnly = false)
        {
            try
            {
                // If the view and module check fails, the method returns the fixed code 267386882
                // without contacting the device.
                if (false == SetupWindowHelper.CheckViewModule(objDevParams, objDetectionParams))
                    return nResult = 267386882;

                var sRespBody = string.Empty;
                var cmdBytes = Encoding.Default.GetBytes("cmd=getPolygonAreaConfig");
                // DoCGI sets nResult to the transport status and fills sRespBody with the device's
                // reply text.
                nResult = DeviceCmdManager.DoCGI(objDevParams._sDevUniqueKey, cmdBytes, ref sRespBody, (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS);

                dynamic objPolyArea;
                // Parsing may change nResult and yields the reply as a dynamic object.
                DeviceCmdManager.ParseCGIRespToResult(ref sRespBody, ref nResult, out objPolyArea);
                // A missing object or missing X0 returns nResult as DoCGI and parsing left it,
                // with both output objects untouched.
                if (objPolyArea == null || objPolyArea.X0 == null)
                    return nResult;

                objDevDetectAreaStyle._nDevDetectionType = DeviceDefines.DevDetectionType.Motion_Coordinate;
                // The whole parsed reply is kept as text, so callers can read every field the
                // device sent.
                objDevDetectAreaStyle._sMotionDetectArea = objPolyArea.ToString();
                // The device's own result field overwrites the transport status in both the return
                // value and the struct.
                nResult = objDetectionParams.result = objPolyArea.result;
                // Members are bound at runtime, so a failing conversion throws and is caught
                // below, and fields assigned before it keep their new values.
                objDetectionParams.X0 = objPolyArea.X0;
                objDetectionParams.Y0 = objPolyArea.Y0;
                objDetectionParams.X1 = objPolyArea.X1;
                objDetectionParams.Y1 = objPolyArea.Y1;
                objDetectionParams.X2 = objPolyArea.X2;
                objDetectionParams.Y2 = objPolyArea.Y2;
                objDetectionParams.X3 = objPolyArea.X3;
                objDetectionParams.Y3 = objPolyArea.Y3;
                objDetectionParams.X4 = objPolyArea.X4;
                objDetectionParams.Y4 = objPolyArea.Y4;
                objDetectionParams.X5 = objPolyArea.X5;
                objDetectionParams.Y5 = objPolyArea.Y5;
                objDetectionParams.X6 = objPolyArea.X6;
                objDetectionParams.Y6 = objPolyArea.Y6;
                objDetectionParams.X7 = objPolyArea.X7;
                objDetectionParams.Y7 = objPolyArea.Y7;
                objDetectionParams.X8 = objPolyArea.X8;
                objDetectionParams.Y8 = objPolyArea.Y8;
                objDetectionParams.X9 = objPolyArea.X9;
                objDetectionParams.Y9 = objPolyArea.Y9;
                objDetectionParams.X10 = objPolyArea.X10;
                objDetectionParams.Y10 = objPolyArea.Y10;
                objDetectionParams.X11 = objPolyArea.X11;
                objDetectionParams.Y11 = objPolyArea.Y11;
                objDetectionParams.X12 = objPolyArea.X12;
                objDetectionParams.Y12 = objPolyArea.Y12;
                objDetectionParams.X13 = objPolyArea.X13;
                objDetectionParams.Y13 = objPolyArea.Y13;
                objDetectionParams.X14 = objPolyArea.X14;
                objDetectionParams.Y14 = objPolyArea.Y14;
                objDetectionParams.X15 = objPolyArea.X15;
                objDetectionParams.Y15 = objPolyArea.Y15;
            }
            catch (Exception ex)
            {
                // Any exception ends up here, and nResult keeps the value it had when the
                // exception was thrown.
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return nResult;
        }
    }
}
