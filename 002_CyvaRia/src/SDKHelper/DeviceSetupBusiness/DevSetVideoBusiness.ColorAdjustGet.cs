/*
 * Reads one device channel's image color settings and copies them into the caller's color
 * parameter object. A JSON request naming the channel is sent through
 * DeviceCmdManager.SetDevCommand, and the reply is parsed into a dynamic object whose hue,
 * brightness, contrast, saturation and sharpness fields are copied over.
 */
using CyvaRia.Defines;
using CynoNia.Defines;
using CynoNia.Model;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net.NetworkInformation;
using System.Text;
using System.Windows;
using VMSDatabase;

namespace CyvaRia.SDKHelper.DeviceSetupBusiness
{
    public partial class DevSetVideoBusiness
    {
        /// <summary>
        /// nResult is both written and returned, and 0 means success.
        /// </summary>
        public static int HandleGetColorAdjustInfos(ref int nResult, ref string sNotification, in SetupViewDevParams objDevParams, ref CynoNia.Defines.DeviceDefines.VideoColorParam objVideoColorParam)
        {
            try
            {
                // If this check fails, a fixed nonzero code is returned and no command is sent.
                if (!SetupWindowHelper.CheckViewModule(in objDevParams, objVideoColorParam))
                {
                    nResult = 267386882;
                    return nResult;
                }

                JsonChanModel objVideoColor = new JsonChanModel();
                objVideoColor.channel = objDevParams._objDeviceInfo._objBaseInfos.GetDevChannels();

                uint nCmdType = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_IMAGE_COLOR;
                string strResp = "";
                string strRequest = JsonConvert.SerializeObject(objVideoColor);

                byte[] baSend = Encoding.Default.GetBytes(strRequest);
                nResult = DeviceCmdManager.SetDevCommand(in objDevParams, nCmdType, baSend, ref strResp, (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS, true, false, default(LoginMode));

                // Parsing may replace nResult with the device's own result, and the parsed values
                // are only read when it ends at 0.
                DeviceCmdManager.ParseCmdRespToResult(ref strResp, ref nResult, out dynamic outVideoColors);
                if (nResult != 0)
                {
                    return nResult;
                }

                // Each setting is copied only when the reply contains it, so missing fields keep
                // their old values.
                if (outVideoColors.hue != null)
                {
                    objVideoColorParam.HueValue = (int)outVideoColors.hue;
                }
                if (outVideoColors.brightness != null)
                {
                    objVideoColorParam.BrightnessValue = (int)outVideoColors.brightness;
                }
                if (outVideoColors.contrast != null)
                {
                    objVideoColorParam.ContrastValue = (int)outVideoColors.contrast;
                }
                if (outVideoColors.saturation != null)
                {
                    objVideoColorParam.SaturationValue = (int)outVideoColors.saturation;
                }
                if (outVideoColors.sharpness != null)
                {
                    objVideoColorParam.SharpnessValue = (int)outVideoColors.sharpness;
                }
            }
            catch (Exception e)
            {
                // The exception is handled here and not rethrown, so nResult keeps the value it
                // held when the exception was thrown.
                ExceptionHelper.ExceptionParser(false, ref e, true);
            }
            return nResult;
        }
    }
}
