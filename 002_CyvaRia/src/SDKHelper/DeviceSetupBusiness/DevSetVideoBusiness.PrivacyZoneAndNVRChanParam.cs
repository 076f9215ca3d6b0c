/*
 * Reads the privacy zone state of a device channel, and writes the image colour settings of an NVR
 * channel, using JSON commands sent through DeviceCmdManager. Each method first checks its inputs
 * with SetupWindowHelper.CheckViewModule, sends a command with SetDevCommand, and then lets
 * ParseCmdRespToResult turn the reply text into a result code and a parsed object. nResult is both
 * the ref output and the return value. When an exception is thrown, it is passed to
 * ExceptionParser and the last nResult is returned. sNotification is never written.
 */
using System;
using System.Text;
using CyvaRia.Defines;
using CynoNia.Defines.DeviceDefines;
using CynoNia.Model.WinApi;
using Newtonsoft.Json.Linq;

namespace CyvaRia.SDKHelper.DeviceSetupBusiness
{
    /// <summary>
    /// 设备设置层，具体功能的处理类
    /// Device setup layer, specific function processing class
    /// </summary>
    public partial class DevSetVideoBusiness
    {
        /// <summary>
        /// Sends up to two commands in order: the enable flag first, and the zone rectangles only
        /// when the zone is enabled. The results are written to bIsEnablePrivacyZone and, in place,
        /// to the four coordinate arrays of objPrivacyZoneArea.
        /// </summary>
        public static int HandleGetPrivacyZoneInfos(
            ref int nResult,
            ref string sNotification,
            in SetupViewDevParams objDevParams,
            ref bool bIsEnablePrivacyZone,
            ref PrivacyZoneArea objPrivacyZoneArea)
        {
            try
            {
                if (!SetupWindowHelper.CheckViewModule(objDevParams, objPrivacyZoneArea))
                {
                    // Failed validation returns this code without contacting the device.
                    nResult = 267386882;
                    return nResult;
                }
                // Reset before the query, so a failed reply or a reply without isEnable leaves the
                // flag false.
                bIsEnablePrivacyZone = false;

                uint nCmdID = (uint)CynoNia.SDK.ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_PRIVACY_ZONE_ENABLE;
                string szCmdRespJson = "";         
                // The request body carries the model and the operated channel.
                DevSetBusinessHelper.GetJsonChanModelCmd(objDevParams._nModel, (uint)objDevParams._nOperateChannel, out var reqJsonBytes);
                nResult = DeviceCmdManager.SetDevCommand(objDevParams, nCmdID, reqJsonBytes, ref szCmdRespJson);
                DeviceCmdManager.ParseCmdRespToResult(ref szCmdRespJson, ref nResult, out var rspJsonObj);
                // A nonzero code from either sending or parsing stops the method before any reply
                // field is read.
                if ((nResult != 0)) { return nResult; }
                //获取信息
                if (rspJsonObj.isEnable != null)
                {
                    bIsEnablePrivacyZone = (bool)rspJsonObj.isEnable;
                }
                if (!bIsEnablePrivacyZone)
                {
                    // A disabled zone returns success without the second command, so the area
                    // arrays keep whatever values they already held.
                    return nResult;
                }
                nCmdID = (uint)CynoNia.SDK.ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_PRIVACY_ZONE;
                szCmdRespJson = "";
                DevSetBusinessHelper.GetJsonChanModelCmd(objDevParams._nModel, (uint)objDevParams._nOperateChannel, out reqJsonBytes);
                nResult = DeviceCmdManager.SetDevCommand(objDevParams, nCmdID, reqJsonBytes, ref szCmdRespJson);
                DeviceCmdManager.ParseCmdRespToResult(ref szCmdRespJson, ref nResult, out rspJsonObj);
                if ((nResult != 0)) { return nResult; }
                // A missing area field, or one that is not a JSON array, returns success with the
                // arrays untouched.
                if (rspJsonObj.area == null)
                {
                    return nResult;
                }
                JArray rspArray = null;
                if (StringHelper.ParseDynamicToJArray(rspJsonObj.area, out rspArray) == false)
                {
                    return nResult;
                }
                // Copies the lesser of the reply count and the szXpos1 length. For example, 6
                // reply entries and 4 slots fill indices 0 to 3. The loop relies on the other
                // three arrays being at least as long as szXpos1.
                for (int i = 0; i < rspArray.Count && i < objPrivacyZoneArea.szXpos1.Length; i++)
                {
                    objPrivacyZoneArea.szXpos1[i] = (int)rspArray[i]["x1"];
                    objPrivacyZoneArea.szYpos1[i] = (int)rspArray[i]["y1"];
                    objPrivacyZoneArea.szXpos2[i] = (int)rspArray[i]["x2"];
                    objPrivacyZoneArea.szYpos2[i] = (int)rspArray[i]["y2"];
                }
            }
            catch (Exception ex)
            {
                // nResult keeps the last value assigned before the throw, or the caller's incoming
                // value if none was assigned.
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return nResult;
        }

        #region 设置画面参数
        /// <summary>
        /// 设置NVR通道的视频参数
        /// </summary>
        public static int HandleSetNVRChanVideoParam(
            ref int nResult,
            ref string sNotification,
            in SetupViewDevParams objDevParams,
            ref VideoColorParam objVideoColorParam)
        {
            try
            {
                if (!SetupWindowHelper.CheckViewModule(objDevParams, objVideoColorParam))
                {
                    nResult = 267386882;
                    return nResult;
                }

                // Set device
                uint nCmdID = (uint)CynoNia.SDK.ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SET_IMAGE_PARAM;
                string szCmdRespJson = "";
                // The body is built by string concatenation. For example, channel 2, brightness
                // 50, …, denoiseLevel 3 gives {"channel":2,"brightness":50,…,"denoiseLevel":3}.
                string sdkCallParams = "{\"channel\":" + objDevParams._nOperateChannel.ToString() + ",";
                sdkCallParams += "\"brightness\":" + objVideoColorParam.BrightnessValue.ToString() + ",";
                sdkCallParams += "\"contrast\":" + objVideoColorParam.ContrastValue.ToString() + ",";
                sdkCallParams += "\"hue\":" + objVideoColorParam.HueValue.ToString() + ",";
                sdkCallParams += "\"saturation\":" + objVideoColorParam.SaturationValue.ToString() + ",";
                sdkCallParams += "\"sharpness\":" + objVideoColorParam.SharpnessValue.ToString() + ",";
                sdkCallParams += "\"denoiseLevel\":" + objVideoColorParam.DenoiseLevelValue.ToString() + "}";
                // The string is converted to bytes with the system default encoding.
                byte[] cmdJsonBuff = Encoding.Default.GetBytes(sdkCallParams);
                nResult = DeviceCmdManager.SetDevCommand(objDevParams, nCmdID, cmdJsonBuff, ref szCmdRespJson);

                // Parse json
                DeviceCmdManager.ParseCmdRespToResult(ref szCmdRespJson, ref nResult, out var t);
                if (nResult != 0)
                {
                    return nResult;
                }

            }
            catch (Exception ex)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return nResult;
        }
        #endregion

    }
}
