/*
 * Fetches the device's full running status for the setup view and copies it into the caller's
 * DevStatusInfos. It checks or connects the view module, builds a get-device-status command for
 * the model and operating channel, sends it, and parses the JSON reply. Each field that appears in
 * the reply overwrites the matching status value. Fields missing from the reply keep their earlier
 * values. The SD-card and recording flags are then mirrored into the DevFlagsFromVMS object that
 * the device params supply.
 */
using CynoNia.Model;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using Newtonsoft.Json;
using CynoNia.Defines;
using CynoNia.Defines.DeviceDefines;
using System;
using System.Windows;
using CyvaRia.Defines;
using CyvaRia.SDKHelper.DeviceSetupBusiness;

namespace CyvaRia.SDKHelper.DeviceSetupBusiness
{
    /// <summary>
    /// 设备本身设置逻辑，包含设备信息、设备状态、设备属性、设备温湿度等
    /// </summary>
    public partial class DevSetBasicBusiness
    {
        /// <summary>
        /// 获取设备的全部状态信息
        /// </summary>
        /// <param name="nResult">操作结果</param>
        /// <param name="sNotification">通知消息</param>
        /// <param name="objDevParams">设备参数对象</param>
        /// <param name="objDevStatusInfos">设备状态信息对象</param>
        /// <returns>操作结果</returns>
        public static int HandleGetDeviceStatus(ref int nResult, ref string sNotification, in SetupViewDevParams objDevParams, ref DevStatusInfos objDevStatusInfos)
        {
            try
            {
                //检测并连接设备模块
                if (!SetupWindowHelper.CheckViewModule(in objDevParams, objDevStatusInfos))
                {
                    // If the module check fails, this fixed error code is returned before any
                    // command is sent, and the status object stays unchanged.
                    nResult = 0x0FF00002;
                    return nResult;
                }
                uint commandID = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_DEVICE_STATUS;

                //组织设置命令
                byte[] cmdSet;
                // SetDevCommand fills respStr by ref. ParseCmdRespToResult then reads it and may
                // overwrite nResult, so a successful send can still end in a failure code taken
                // from the reply.
                string respStr = "";
                DevSetBusinessHelper.GetJsonChanModelCmd(objDevParams._nModel, (uint)objDevParams._nOperateChannel, out cmdSet);
                nResult = DeviceCmdManager.SetDevCommand(in objDevParams, commandID, cmdSet, ref respStr);
                dynamic jResp;
                DeviceCmdManager.ParseCmdRespToResult(ref respStr, ref nResult, out jResp);
                // Any nonzero code returns here, before any status field is written.
                if (nResult != 0x0) return nResult;

                //更新设备运行状态
                if (jResp.motionDetectAlarm != null)
                { 
                    objDevStatusInfos.nIsMotionDetectAlarm = (int)jResp.motionDetectAlarm; 
                }
                // Both spellings, soundAlaram and soundAlarm, are accepted; when both are present,
                // soundAlaram wins.
                if (jResp.soundAlaram != null)
                { 
                    objDevStatusInfos.nIsSoundDetectAlarm = (int)jResp.soundAlaram; 
                }
                else if (jResp.soundAlarm != null)
                { 
                    objDevStatusInfos.nIsSoundDetectAlarm = (int)jResp.soundAlarm; 
                }
                if (jResp.humanDetectAlarmState != null)
                {
                    objDevStatusInfos.nHumanDetectAlarmState = (int)jResp.humanDetectAlarmState;
                }
                if (jResp.carDetectAlarmState != null)
                {
                    objDevStatusInfos.nCarDetectAlarmState = (int)jResp.carDetectAlarmState;
                }
                if (jResp.petDetectAlarmState != null)
                {
                    objDevStatusInfos.nPetDetectAlarmState = (int)jResp.petDetectAlarmState;
                }
                if (jResp.ioAlaram != null)
                {
                    objDevStatusInfos.nIsIODetectAlarm = (int)jResp.ioAlaram;
                }
                if (jResp.record != null)
                {
                    // These flags arrive as integers and any nonzero value counts as true, so
                    // record = 2 sets bIsRecording to true.
                    objDevStatusInfos.bIsRecording = (int)jResp.record != 0;
                }
                if (jResp.sdState != null)
                {
                    objDevStatusInfos.bHasSDCard = (int)jResp.sdState != 0;
                }
                if (jResp.ddnsState != null)
                {
                    objDevStatusInfos.bIsDDNSEnable = (int)jResp.ddnsState != 0;
                }
                if (jResp.ntpState != null)
                {
                    objDevStatusInfos.bIsNtpStatus = (int)jResp.ntpState != 0;
                }
                if (jResp.isWifiConnected != null)
                {
                    objDevStatusInfos.bIsWiFiConnected = (int)jResp.isWifiConnected != 0;
                }
                if (jResp.infraLedState != null)
                {
                    objDevStatusInfos.bIsIrLed = (int)jResp.infraLedState != 0;
                }

                //更新SD卡容量及剩余空间
                if (jResp.sdFreeSpace != null)
                {
                    // The value is converted through its string form, so a JSON number and a
                    // numeric string both parse. A negative value such as "-1" or non-numeric text
                    // throws and is caught below, and fields already copied stay updated.
                    objDevStatusInfos.nSDFreeSpace = (ulong)Convert.ToUInt64(jResp.sdFreeSpace.ToString());
                }
                if (jResp.sdTotalSpace != null)
                {
                    objDevStatusInfos.nSDTotalSpace = (ulong)Convert.ToUInt64(jResp.sdTotalSpace.ToString());
                }
                DevFlagsFromVMS flagForStatus = null;
                // flagForStatus starts as null and is only updated if GetDevFlagsFromVMS hands
                // back an object.
                objDevParams.GetDevFlagsFromVMS(ref flagForStatus);
                if (flagForStatus != null && objDevStatusInfos != null)
                {
                    flagForStatus._bIsSDExisited = objDevStatusInfos.bHasSDCard;
                    flagForStatus._bIsDeviceRecording = objDevStatusInfos.bIsRecording;
                }
            }
            catch(Exception ex)
            {
                // nResult keeps whatever value it held when the exception was thrown, and the
                // method returns that value below.
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return nResult;
        }
    }
}
