/*
 * Reads the human (pedestrian) detection settings of one device channel and copies them into the
 * detection and area-style objects the setup view passes by reference. It builds a
 * channel-specific JSON command, sends it through DeviceCmdManager.SetDevCommand, parses the reply
 * and reads fields from it through dynamic access. When the channel is on an NVR, the command may
 * be swapped for an NVR CGI request or an extended human-detect command. In the extended case a
 * mode flag is set, and that flag later decides whether the area grid fields are read.
 */
using CyvaRia.Defines;
using CynoNia.Defines;
using CynoNia.Defines.DeviceDefines;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using System;
using System.Text;

namespace CyvaRia.SDKHelper.DeviceSetupBusiness
{
    /// <summary>
    /// 人形侦测界面业务处理
    /// </summary>
    public partial class DevSetDetectionBusiness
    {
        #region 获取人形侦测数据
        /// <summary>
        /// 获取人形侦测数据
        /// </summary>
        /// <param name="bNVRChanIsNorvenixIPCNHasAbilities">NVR中的IPC是否是FoscamIPC并且有智体能力</param>
        /// <param name="nModel">机型</param>
        /// <param name="nResult">执行命令结果</param>
        /// <param name="sNotification">执行命令后的消息通知</param>
        /// <param name="objDevParams">设备参数结构</param>
        /// <param name="objDetectionParams">人形侦测状态</param>
        /// <param name="objDevDetectAreaStyle">商汤人形侦测状态</param>
        /// <returns></returns>
        public static int HandleGetPedestrianInfos(bool bNVRChanIsNorvenixIPCNHasAbilities, int nModel,
          ref int nResult, ref string sNotification, in SetupViewDevParams objDevParams, ref DetectionRelatedParam objDetectionParams, ref DevDetectAreaStyle objDevDetectAreaStyle)
        {
            try
            {
                //检查界面信息
                if (!SetupWindowHelper.CheckViewModule(in objDevParams, objDetectionParams))
                {
                    // Stores the bad-params code in nResult and returns that same value, so the
                    // caller sees it both ways.
                    return (nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS);
                }

                string sRootResult = "";
                // Default command ID; only the NVR branches below replace it.
                uint uiCommand = (uint)CynoNia.SDK.ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SET_PEDESTRIAN_DECTECT_CONFIG;
                byte[] CommandBytes;
                DevSetBusinessHelper.GetJsonChanModelCmd(nModel, (uint)objDevParams._nOperateChannel, out CommandBytes);
                // The bytes are decoded to a string so that GetJsonNVRChanCGICmd can rewrite the
                // command text by reference.
                string sCommandData = Encoding.Default.GetString(CommandBytes);
                JsonNVRChanCGI jsonNVRChanCGI;
                if (!objDevParams._IsOperatingIPC)
                {
                    //NVR中的IPC是否是FoscamIPC并且有智体能力
                    if (bNVRChanIsNorvenixIPCNHasAbilities)
                    {
                        //Norvenix IPC赋值HumanNewIVYDetecArea
                        DeviceCmdManager.GetJsonNVRChanCGICmd(nModel, IVY_NVR_CGITYPE.IVY_NVR_CGI_GETHUMANDETECTCFG, in objDevParams, ref sCommandData, out uiCommand, out jsonNVRChanCGI);
                        // Re-encodes the rewritten text; without this the original channel command
                        // bytes would be sent.
                        CommandBytes = Encoding.Default.GetBytes(sCommandData);
                    }
                    else if (objDevParams._objDeviceRootAbilities._bIVYNewHumanDetectFlag)
                    {
                        // The style object may arrive null, so it is created before the mode flag
                        // is set on it.
                        if (objDevDetectAreaStyle == null)
                        {
                            objDevDetectAreaStyle = new DevDetectAreaStyle();
                        }
                        objDevDetectAreaStyle._bIsNewIVYHumanDetectMode = true;
                        uiCommand = (uint)CynoNia.SDK.ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SET_HUMAN_DECTECT_EX_CONFIG;
                    }
                }
                // The device reply text comes back in sRootResult.
                nResult = DeviceCmdManager.SetDevCommand(in objDevParams, uiCommand, CommandBytes, ref sRootResult);

                //Json指令下载 赋值
                DeviceCmdManager.ParseCmdRespToResult(ref sRootResult, ref nResult, out object JsonRoot);

                // On failure the output objects are left as they were.
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                    return nResult;
                //侦测状态
                objDetectionParams._bIsHumanDetectActive = false;
                // A null field gives false; only the value 1 gives true, so 0 or 2 both read as
                // inactive.
                objDetectionParams._bIsHumanDetectActive = ((dynamic)JsonRoot).activeState != null && (int)((dynamic)JsonRoot).activeState == 1;
                //智能跟踪状态
                objDetectionParams._bIsHumanSmartTrack = false;
                objDetectionParams._bIsHumanSmartTrack = ((dynamic)JsonRoot).isTrackEnable != null && (int)((dynamic)JsonRoot).isTrackEnable == 1;
                //人形框选状态
                objDetectionParams._bIsDrawBox = false;
                objDetectionParams._bIsDrawBox = ((dynamic)JsonRoot).isDrawBox != null && (int)((dynamic)JsonRoot).isDrawBox == 1;
                //商汤人形侦测
                if (objDevDetectAreaStyle == null)
                {
                    // Needed when the extended-command branch did not run and the caller passed
                    // null.
                    objDevDetectAreaStyle = new DevDetectAreaStyle();
                }
                objDevDetectAreaStyle._bIsHumanDetectEnable = false;
                objDevDetectAreaStyle._bIsHumanDetectEnable = ((dynamic)JsonRoot).isEnable != null && (int)((dynamic)JsonRoot).isEnable == 1;

                #region 新型IVY智能识别 START
                if (objDevDetectAreaStyle._bIsNewIVYHumanDetectMode)
                {
                    // Each null field keeps the value the object already held.
                    if (((dynamic)JsonRoot).area != null)
                    {
                        objDevDetectAreaStyle._sIVYNewHumanDetectArea = ((dynamic)JsonRoot).area;
                    }
                    if (((dynamic)JsonRoot).rowNumber != null)
                    {
                        objDevDetectAreaStyle._nNewIVYHumanDetectRowNum = ((dynamic)JsonRoot).rowNumber;
                    }
                    if (((dynamic)JsonRoot).colNumber != null)
                    {
                        objDevDetectAreaStyle._nNewIVYHumanDetectColumnNum = ((dynamic)JsonRoot).colNumber;
                    }
                }
                #endregion

            }
            catch (Exception ex)
            {
                // The exception is handled here and not rethrown, so the method still returns
                // normally.
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            // If an exception occurred, this is the value nResult held when it was thrown, for
            // example the code from SetDevCommand.
            return nResult;
        }
        #endregion

    }
}
