/*
 * Reads the motion-detection settings for the operated channel and merges the returned area data
 * into the caller's objDevDetectAreaStyle. It builds a JSON request from the channel and model.
 * For a non-IPC channel whose flag is set, it switches to the NVR channel CGI command. It then
 * sends the request and parses the reply into a dynamic object. nResult is both written and
 * returned. Exceptions go to ExceptionHelper, and the current nResult is returned.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;

using CyvaRia.Defines;

using CynoNia.Defines;
using CynoNia.Model.Wins;
using CynoNia.SDK;

using Newtonsoft.Json;
using DeviceDefines = CynoNia.Defines.DeviceDefines;

namespace CyvaRia.SDKHelper.DeviceSetupBusiness
{
    /// <summary>
    /// (new add)移动侦测
    /// </summary>
    public partial class DevSetDetectionBusiness
    {
        #region 获取移测通道设置：HandleGetMotionDetectInfos



        /// <summary>
        /// HTTP API：获取移测通道设置
        /// </summary>
        /// <param name="sResponse">获取到的原始结果</param>
        private static int HandleGetMotionDetectInfos(bool bNVRChanIsNorvenixIPCNHasAbilities, int nModel, ref int nResult, ref string sNotification, in SetupViewDevParams objDevParams, 
            ref DeviceDefines.DevDetectAreaStyle objDevDetectAreaStyle, out string sResponse)
        {
            // Cleared first so the out parameter is assigned even on the early unsupported return
            // or an exception.
            sResponse = string.Empty;
            try
            {
                if (!SetupWindowHelper.CheckViewModule(in objDevParams, ""))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_NOT_SUPPORT;
                    return nResult;
                }
                string sParam = JsonConvert.SerializeObject(new JsonChanModel()
                {
                    channel = objDevParams._nOperateChannel,
                    model = nModel
                });

                // Default command, which GetJsonNVRChanCGICmd may replace, along with sParam, only
                // for non-IPC channels when bNVRChanIsNorvenixIPCNHasAbilities is true.
                uint nCmdId = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_MOTION_DETECT_CONFIG;
                JsonNVRChanCGI objJsonNVRChanCGI;
                #region 通道,如果不是IPC
                if (!objDevParams._IsOperatingIPC)
                {
                    if (bNVRChanIsNorvenixIPCNHasAbilities)
                    {
                        DeviceCmdManager.GetJsonNVRChanCGICmd(nModel, IVY_NVR_CGITYPE.MotionAlarm, in objDevParams, ref sParam, out nCmdId, out objJsonNVRChanCGI);
                    }
                }
                #endregion
                byte[] bCmd = Encoding.Default.GetBytes(sParam);
                nResult = DeviceCmdManager.SetDevCommand(in objDevParams, nCmdId, bCmd, ref sResponse);
                // Parsing can change nResult from the response body, so the success check below
                // sees the parsed status.
                DeviceCmdManager.ParseCmdRespToResult(ref sResponse, ref nResult, out dynamic objResult);

                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    return nResult;
                }
                // Both "area" and "Area" keys are accepted; if neither is present, the successful
                // result returns with objDevDetectAreaStyle untouched.
                if (objResult.area == null && objResult.Area == null)
                {
                    return nResult;
                }
                object objArea = null;
                if (objResult.area != null)
                {
                    objArea = objResult.area;
                }
                else if (objResult.Area != null)
                {
                    objArea = objResult.Area;
                }
                // The true flag marks the main motion area; the call below passes false for the
                // red/blue flashing-alarm area.
                AnalysisMDAreaToMDStyle(true, ref objArea, ref objDevDetectAreaStyle);

                if (objResult.flashMode != null)
                {
                    // The flashing area is read only when the response carries flashMode.
                    object objFlashArea = objResult.redBlueLightsFlashingAlarmArea;
                    AnalysisMDAreaToMDStyle(false, ref objFlashArea, ref objDevDetectAreaStyle);
                }



                #region 设备类型
                DevFlagsFromVMS objDevFlagsFromVMS = null;
                // Without VMS device flags, the SDK-type-specific pass is skipped and the result
                // so far is returned.
                if (objDevParams.GetDevFlagsFromVMS(ref objDevFlagsFromVMS) == null)
                {
                    return nResult;
                }

                AnalysisMDAreaToMDStyleEx(objDevFlagsFromVMS._nDevSDKType, ref objResult, ref objDevDetectAreaStyle);
                #endregion
            }
            catch (Exception ex)
            {
                // nResult keeps whatever value it held when the exception was thrown.
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return nResult;
        }
        #endregion

    }
}
