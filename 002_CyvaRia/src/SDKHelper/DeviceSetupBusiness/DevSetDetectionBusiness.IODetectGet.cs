/*
 * Fetches a device channel's IO-input alarm settings and copies them into the caller's detection
 * parameters. The flow is to validate the view parameters, read the PC audio alarm config, build a
 * JSON command for the model and channel, send the get-IO-alarm command, and parse the reply into
 * a dynamic object. Each field in the reply that is present overwrites its counterpart, and fields
 * it leaves out are kept. Exceptions are handed to the exception helper, and the last nResult is
 * returned.
 */
using CyvaRia.Defines;
using CynoNia.Defines;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using Newtonsoft.Json.Linq;
using System;
using StringHelper = CynoNia.Model.WinApi.StringHelper;

namespace CyvaRia.SDKHelper.DeviceSetupBusiness
{
    /// <summary>
    /// 设备设置 入侵检测  业务逻辑类
    /// </summary>
    public partial class DevSetDetectionBusiness
    {
        #region 获取设备IO输入警报信息

        /// <summary>
        /// 获取设备IO输入警报信息
        /// </summary>
        /// <param name="nResult">返回值</param>
        /// <param name="sNotification">提示信息</param>
        /// <param name="objDevParams">设备连接相关参数</param>
        /// <param name="objDetectionParams">入侵检测相关参数类</param>
        /// <param name="objPCAudioAlarmInfos">PC音频报警相关参数</param>
        /// <returns>返回值</returns>
        public static int HandleGetIODetectInfos(ref int nResult, ref string sNotification,
            in SetupViewDevParams objDevParams, ref CynoNia.Defines.DeviceDefines.DetectionRelatedParam objDetectionParams, ref CynoNia.Defines.DeviceDefines.PCAudioAlarmInfos objPCAudioAlarmInfos)
        {

            try
            {
                if (false == SetupWindowHelper.CheckViewModule(in objDevParams, objDetectionParams))
                {
                    // Validation failure returns before any device traffic, so neither the audio
                    // nor the detection parameters are touched.
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }

                // 获取PC音频报警配置
                GetPCAudioAlarmConfig(2, ref nResult, ref sNotification, in objDevParams, ref objPCAudioAlarmInfos);
                string sResponse = @"";

                uint nCmdID = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_IO_ALARM_CONFIG;//入侵检测
                byte[] btSend = null;
                DevSetBusinessHelper.GetJsonChanModelCmd(objDevParams._nModel, (uint)objDevParams._nOperateChannel, out btSend);
                // This assignment replaces the nResult left by GetPCAudioAlarmConfig, so only the
                // IO alarm command's outcome decides what follows.
                nResult = DeviceCmdManager.SetDevCommand(in objDevParams,
               nCmdID, btSend, ref sResponse, (int)SDKLocalSetTuple.TIME_OUT_GENERAL,
               true, false, LoginMode.Final);


                dynamic objValue = null;
                DeviceCmdManager.ParseCmdRespToResult(ref sResponse, ref nResult, out objValue);
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    return nResult;
                }

                //解析JSON数据

                if (objValue.enable != null)
                {
                    // Any nonzero value enables detection, so an enable of 2 gives true.
                    objDetectionParams._bIsEnableIODetect = objValue.enable == 0 ? false : true;
                }
                if (objValue.snapInterval != null)
                {
                    objDetectionParams._nSnapInterval = objValue.snapInterval;
                }
                if (objValue.triggerInterval != null)
                {
                    objDetectionParams._nTriggerInterval = objValue.triggerInterval;
                }
                if (objValue.sensitivity != null)
                {
                    objDetectionParams._nSenstivity = (int)objValue.sensitivity;
                }
                if (objValue.linkage != null)
                {
                    objDetectionParams._nDetectLinkage = objValue.linkage;

                }
                JArray objJArray = null;
                // When the schedule can't be read as an array, the method returns the success code
                // with the fields above already updated and the schedule left as it was.
                if (StringHelper.ParseDynamicToJArray(objValue.schedule, out objJArray) == false)
                {
                    return nResult;
                }
                // Copies only as many entries as both sides hold, so 7 reply entries into 5 slots
                // copies 5.
                for (var i = 0; i < objDetectionParams._szDetectScheduleTime.Length && i < objJArray.Count; i++)
                {
                    objDetectionParams._szDetectScheduleTime[i] = Convert.ToInt64(objJArray[i]);
                }
            }
            catch (Exception ex)
            {
                // nResult keeps whatever value it had when the exception was thrown, and that
                // value is what gets returned.
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return nResult;
        }
        #endregion
    }
}
