/*
 * Sends the IO alarm detection settings of one channel to a device, then sets up the PC audio
 * alarm for the IO alarm type. The settings are checked first, then written as a JSON object with
 * the keys channel, enable, snapInterval, triggerInterval, sensitivity, linkage and schedule, sent
 * as UTF-8 bytes, and the device reply is turned into a result code. The PC audio step runs only
 * when that code is zero.
 */
using FFmpeg.AutoGen;
using CyvaRia.Defines;
using CyvaRia.SDKHelper;
using CynoNia.Defines;
using CynoNia.Defines.DeviceDefines;
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using CyvaRia.SDKHelper.DeviceSetupBusiness;
using CynoNia.Model.Wins;
using System.Windows.Media.Media3D;
using System.Security.Cryptography;
using DeviceDefines = CynoNia.Defines.DeviceDefines;
using CynoNia.SDK;

namespace CyvaRia.SDKHelper.DeviceSetupBusiness
{
    public partial class DevSetDetectionBusiness
    {
        public static int HandleSetIODetectInfos(ref int nResult, ref string sNotification, in SetupViewDevParams objDevParams, ref DeviceDefines.DetectionRelatedParam objDetectionParams
            , ref DeviceDefines.PCAudioAlarmInfos objPCAudioAlarmInfos)
        {
            try
            {
                // A failed check returns BAD_PARAMS before anything is sent.
                if (!SetupWindowHelper.CheckViewModule(in objDevParams, objDetectionParams))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }

                // Because the parameter is passed by ref, the caller's value keeps this
                // seven-element zero array.
                if (null == objDetectionParams._szDetectScheduleTimeUI)
                {
                    objDetectionParams._szDetectScheduleTimeUI = new long[7];
                }

                uint cmdID = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SET_IO_ALARM_CONFIG;
                string sResultBody = "";

                string jsonstr = "{\"channel\":" + objDevParams._nOperateChannel.ToString() + ",";
                jsonstr += "\"enable\":" + (objDetectionParams._bIsEnableIODetect ? "1" : "0") + ",";
                jsonstr += "\"snapInterval\":" + objDetectionParams._nSnapInterval.ToString() + ",";
                // MIN_DELAY_SECONDs is subtracted only when the result stays zero or above; a
                // smaller interval is sent as it is.
                jsonstr += "\"triggerInterval\":" + (objDetectionParams._nTriggerInterval - LightAreaCtrlDefines.MIN_DELAY_SECONDs >= 0 ? objDetectionParams._nTriggerInterval - LightAreaCtrlDefines.MIN_DELAY_SECONDs : objDetectionParams._nTriggerInterval).ToString() + ",";
                jsonstr += "\"sensitivity\":" + objDetectionParams._nSenstivity.ToString() + ",";
                jsonstr += "\"linkage\":" + objDetectionParams._nDetectLinkage.ToString() + ",";
                string scheduleStr = "[";
                if (null != objDetectionParams._szDetectScheduleTimeUI)
                {
                    // The values are joined with commas, so {0,5,0} becomes [0,5,0] and an empty
                    // array becomes [].
                    for (int i = 0; i < objDetectionParams._szDetectScheduleTimeUI.Length; i++)
                    {
                        scheduleStr += objDetectionParams._szDetectScheduleTimeUI[i].ToString();
                        if (i < objDetectionParams._szDetectScheduleTimeUI.Length - 1)
                        {
                            scheduleStr += ",";
                        }
                    }
                }

                scheduleStr += "]";
                jsonstr += "\"schedule\":" + scheduleStr + "}";

                byte[] byStream = System.Text.UTF8Encoding.UTF8.GetBytes(jsonstr);

                nResult = DeviceCmdManager.SetDevCommand(in objDevParams, cmdID, byStream, ref sResultBody);

                // The reply body can overwrite the code returned by the send.
                DeviceCmdManager.ParseCmdRespToResult(ref sResultBody, ref nResult, out _);

                if (nResult != 0)
                {
                    return nResult;
                }

                // This call can change nResult and sNotification again, and the method returns
                // them as this call leaves them.
                SetPCAudioAlarmConfig((int)VIDEO_TRIGGER_ALARM_TYPE.VIDEO_TRIGGER_ALARM_TYPE_IO, ref nResult, ref sNotification, 
                    in objDevParams, ref objPCAudioAlarmInfos);
            }
            catch (Exception ex)
            {
                // After an exception, nResult keeps its last value, which may still be the
                // caller's input.
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return nResult;
        }
    }
}
