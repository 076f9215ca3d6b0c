/*
 * Sends video settings for one device channel (mirror and flip, power mode, or one color
 * adjustment) and reads back the mirror and flip state. Each handler first checks the view module
 * with SetupWindowHelper.CheckViewModule. It then builds a JSON body keyed by the operating
 * channel, encodes it with Encoding.Default and sends it through DeviceCmdManager.SetDevCommand.
 * ParseCmdRespToResult then works on the response text and the status held in nResult, and that
 * status is what the handler returns. Exceptions go to ExceptionHelper.ExceptionParser instead of
 * reaching the caller.
 */
using CyvaRia.Defines;
using CynoNia;
using CynoNia.Defines;
using CynoNia.Model.Wins;
using Newtonsoft.Json.Linq;
using System;
using System.Text;
using DeviceDefines = CynoNia.Defines.DeviceDefines;

namespace CyvaRia.SDKHelper.DeviceSetupBusiness
{
    #region  视频(亮度、对比度、色度、镜像...)
    public partial class DevSetVideoBusiness
    {
        /// <summary>
        /// 设置镜像反转
        /// </summary>
        /// <param name="nResult"></param>
        /// <param name="sNotification"></param>
        /// <param name="objDevParams"></param>
        /// <param name="objVideoColorParam"></param>
        /// <returns></returns>
        public static int HandleSetMirrorFlip(ref int nResult, ref string sNotification, in SetupViewDevParams objDevParams, ref DeviceDefines.VideoColorParam objVideoColorParam)
        {
            try
            {
                // If the check fails, the fixed code 267386882 is stored and returned, and no
                // command is sent to the device.
                if (!SetupWindowHelper.CheckViewModule(in objDevParams, objVideoColorParam))
                {
                    nResult = 267386882;
                    return nResult;
                }

                string result = "";
                uint nCommand_SetMirrorFlip = (uint)CynoNia.SDK.ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SET_VIDEO_MIRROR_FLIP;
                // The JSON is built by plain concatenation, with the booleans written as 1 or 0;
                // for example channel 2 with mirror on and flip off gives
                // {"channel":2,"mirror":1,"flip":0}.
                string StrSendCmd = "{\"channel\":" + objDevParams._nOperateChannel.ToString() + ",";
                StrSendCmd += "\"mirror\":" + (objVideoColorParam.bIsMirror ? "1" : "0") + ",";
                StrSendCmd += "\"flip\":" + (objVideoColorParam.bIsFlip ? "1" : "0") + "}";
                byte[] bytesSendCmd = Encoding.Default.GetBytes(StrSendCmd);

                // SetDevCommand's status lands in nResult, and the raw device reply is written
                // into result.
                nResult = DeviceCmdManager.SetDevCommand(in objDevParams, nCommand_SetMirrorFlip, bytesSendCmd, ref result);
               
                // ParseCmdRespToResult gets both the reply and nResult by reference, so the status
                // checked below is the one after parsing, not only the send status.
                DeviceCmdManager.ParseCmdRespToResult(ref result, ref nResult, out _);
                // Both this early return and the final return give back nResult, so the caller
                // sees the same value either way.
                if (nResult != 0)
                    return nResult;
            }
            catch (Exception ex)
            {

                // After the exception is handled, control falls to the final return, so the caller
                // gets nResult as last assigned; that is the value passed in if the throw came
                // before any assignment.
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return nResult;
        }
        /// <summary>
        /// Sends the environment command carrying the power mode for the operating channel, with
        /// the same check, send and parse steps as the mirror and flip setter.
        /// </summary>
        public static int HandleSetPowerMode(ref int nResult, ref string sNotification, in SetupViewDevParams objDevParams, ref DeviceDefines.VideoColorParam objVideoColorParam)
        {
            try
            {
                if (!SetupWindowHelper.CheckViewModule(in objDevParams, objVideoColorParam))
                {
                    nResult = 267386882;
                    return nResult;
                }

                string result = "";
                uint nCommand_SetPowerMode = (uint)CynoNia.SDK.ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SET_ENVIRONMENT;
                string StrSendCmd = "{\"channel\":" + objDevParams._nOperateChannel.ToString() + ",";
                // The mode's string form is inserted unquoted; for example channel 0 with
                // nPowerMode 2 gives {"channel":0,"mode":2}.
                StrSendCmd += "\"mode\":" + objVideoColorParam.nPowerMode + "}" ;
                byte[] bytesSendCmd = Encoding.Default.GetBytes(StrSendCmd);

                nResult = DeviceCmdManager.SetDevCommand(in objDevParams, nCommand_SetPowerMode, bytesSendCmd, ref result);

                DeviceCmdManager.ParseCmdRespToResult(ref result, ref nResult, out _);
                if (nResult != 0)
                    return nResult;
            }
            catch (Exception ex)
            {

                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return nResult;
        }
        /// <summary>
        /// Sends a single color adjustment, selected by _nColorAdjustType, together with that
        /// type's current value.
        /// </summary>
        public static int HandleSetColorAdjustInfos(ref int nResult, ref string sNotification, in SetupViewDevParams objDevParams, ref DeviceDefines.VideoColorParam objVideoColorParam)
        {
            try
            {
                if (!SetupWindowHelper.CheckViewModule(in objDevParams, objVideoColorParam))
                {
                    nResult = 267386882;
                    return nResult;
                }

                // nValue starts at -1, so white balance, exposure, gain, gamma and any unlisted
                // type send -1, while ResetAll sends 0.
                int nValue = -1;
                switch (objVideoColorParam._nColorAdjustType)
                {
                    case DeviceDefines.ColorAdjustType.ColorAdjustType_ResetAll:
                        nValue = 0;
                        break;
                    case DeviceDefines.ColorAdjustType.Hue:
                        nValue = objVideoColorParam.HueValue;
                        break;
                    case DeviceDefines.ColorAdjustType.Brightness:
                        nValue = objVideoColorParam.BrightnessValue;
                        break;
                    case DeviceDefines.ColorAdjustType.Contrast:
                        nValue = objVideoColorParam.ContrastValue;
                        break;
                    case DeviceDefines.ColorAdjustType.Saturation:
                        nValue = objVideoColorParam.SaturationValue;
                        break;
                    case DeviceDefines.ColorAdjustType.Sharpness:
                        nValue = objVideoColorParam.SharpnessValue;
                        break;
                    case DeviceDefines.ColorAdjustType.ColorAdjustType_Whitebalance:
                    case DeviceDefines.ColorAdjustType.ColorAdjustType_Exposure:
                    case DeviceDefines.ColorAdjustType.ColorAdjustType_Gain:
                    case DeviceDefines.ColorAdjustType.ColorAdjustType_Gamma:
                    default:
                        break;
                }

                string result = "";
                uint nCommand_SetColorAdjust = (uint)CynoNia.SDK.ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SET_IMAGE_COLOR;
                string StrSendCmd = "{\"channel\":" + objDevParams._nOperateChannel.ToString() + ",";
                // colorBit is the integer value of the adjustment enum; for example Brightness
                // with BrightnessValue 60 on channel 1 sends that integer as colorBit, plus
                // "value":60.
                StrSendCmd += "\"colorBit\":" + ((int)objVideoColorParam._nColorAdjustType).ToString() + ",";
                StrSendCmd += "\"value\":" + nValue.ToString() + "}";
                byte[] bytesSendCmd = Encoding.Default.GetBytes(StrSendCmd);

                nResult = DeviceCmdManager.SetDevCommand(in objDevParams, nCommand_SetColorAdjust, bytesSendCmd, ref result);

                DeviceCmdManager.ParseCmdRespToResult(ref result, ref nResult, out _);
                if (nResult != 0)
                    return nResult;
            }
            catch (Exception ex)
            {

                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return nResult;
        }
        /// <summary>
        /// 获取镜像翻转值
        /// </summary>
        /// <param name="nResult"></param>
        /// <param name="sNotification"></param>
        /// <param name="objDevParams"></param>
        /// <param name="objVideoColorParam"></param>
        /// <returns></returns>
        public static int HandleGetFlipMirrorInfos(ref int nResult, ref string sNotification, in SetupViewDevParams objDevParams, ref DeviceDefines.VideoColorParam objVideoColorParam)
        {
            try
            {
                if (!SetupWindowHelper.CheckViewModule(in objDevParams, objVideoColorParam))
                {
                    nResult = 267386882;
                    return nResult;
                }

                uint nCommand_GetMirrorFlip = (uint)CynoNia.SDK.ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_VIDEO_MIRROR_FLIP;
                string result = "";

                // For reading, the request body comes from GetJsonChanModelCmd, built from the
                // device model and channel, instead of from hand-written JSON.
                DevSetBusinessHelper.GetJsonChanModelCmd(objDevParams._nModel, (uint)objDevParams._nOperateChannel, out byte[] bytesSendCmdJson);
                nResult = DeviceCmdManager.SetDevCommand(in objDevParams, nCommand_GetMirrorFlip, bytesSendCmdJson, ref result);

                // The parsed reply object is kept here so that its mirror and flip fields can be
                // read after the status check.
                DeviceCmdManager.ParseCmdRespToResult(ref result, ref nResult, out object respCmdInfoObj);
                if (nResult != 0)
                    return nResult;

                // Both fields must be present; if either is missing, objVideoColorParam is left as
                // it was passed in while nResult still holds the success status.
                if ((respCmdInfoObj as dynamic).mirror != null && (respCmdInfoObj as dynamic).flip != null)
                {
                    // Only the value 1 counts as on, so any other integer sets the flag to false;
                    // the results reach the caller through the ref parameter.
                    objVideoColorParam.bIsFlip = (int)(respCmdInfoObj as dynamic).flip == 1;
                    objVideoColorParam.bIsMirror = (int)(respCmdInfoObj as dynamic).mirror == 1;
                }
            }
            catch (Exception ex)
            {
                // Errors from the send or from the dynamic field access are handled here, and the
                // method then returns the current nResult.
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return nResult;
        }
    }
    #endregion
}
