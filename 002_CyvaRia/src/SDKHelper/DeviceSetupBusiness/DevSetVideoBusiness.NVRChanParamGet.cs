/*
 * Reads one channel's image color settings from an NVR device into the caller's VideoColorParam.
 * It builds a channel request, sends the get-image-param command through DeviceCmdManager, parses
 * the JSON reply into a dynamic object and copies only the fields the reply contains.
 */
using CyvaRia.Defines;
using CynoNia.Defines.DeviceDefines;
using CynoNia.SDK;
using Newtonsoft.Json;
using System;

namespace CyvaRia.SDKHelper.DeviceSetupBusiness
{
    public partial class DevSetVideoBusiness
    {
        /// <summary>
        /// The same code is written to nResult and returned. Zero means every field present in the
        /// reply was copied.
        /// </summary>
        public static int HandleGetNVRChanVideoParam(ref int nResult, ref string sNotification, in SetupViewDevParams objDevParams, ref VideoColorParam objVideoColorParam)
        {
            try
            {
                //检查模块
                if (!SetupWindowHelper.CheckViewModule(in objDevParams, objVideoColorParam))
                {
                    // If the module check fails, no command is sent and objVideoColorParam is left
                    // untouched.
                    nResult = 267386882;
                    return nResult;
                }

                uint nCmd = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_IMAGE_PARAM;
                string jsonResult = "";
                byte[] pInbuf;
                // The payload is built from the model and the operating channel, so the reply
                // covers only that channel.
                DevSetBusinessHelper.GetJsonChanModelCmd(objDevParams._nModel, (uint)objDevParams._nOperateChannel, out pInbuf);
                nResult = DeviceCmdManager.SetDevCommand(in objDevParams, nCmd, pInbuf, ref jsonResult, (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS, true, false, LoginMode.Final);

                // 业务逻辑, 从设备获取的数据组织到config, 设置界面使用
                DeviceCmdManager.ParseCmdRespToResult(ref jsonResult, ref nResult, out dynamic deserializedResult);
                // A nonzero code, whether from sending or from parsing, stops the method before
                // any field is read.
                if (nResult != 0)
                {
                    return nResult;
                }
                // A missing key leaves its value unchanged. A value that cannot be cast to int
                // throws, and any fields set before it stay set.
                if (deserializedResult.hue != null)
                {
                    objVideoColorParam.HueValue = (int)deserializedResult.hue;
                }
                if (deserializedResult.brightness != null)
                {
                    objVideoColorParam.BrightnessValue = (int)deserializedResult.brightness;
                }
                if (deserializedResult.contrast != null)
                {
                    objVideoColorParam.ContrastValue = (int)deserializedResult.contrast;
                }
                if (deserializedResult.saturation != null)
                {
                    objVideoColorParam.SaturationValue = (int)deserializedResult.saturation;
                }
                if (deserializedResult.sharpness != null)
                {
                    objVideoColorParam.SharpnessValue = (int)deserializedResult.sharpness;
                }
                if (deserializedResult.denoiseLevel != null)
                {
                    objVideoColorParam.DenoiseLevelValue = (int)deserializedResult.denoiseLevel;
                }
            }
            catch (Exception ex)
            {
                // After the exception is handled here, nResult is returned as it stood. It may
                // still be zero if the failure came after a successful reply.
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return nResult;
        }
    }
}
