/*
 * Sends human (pedestrian) detection settings to a device and reads motion detection settings back
 * into model objects. The setter builds a JSON body by string concatenation, picks the command
 * number and body based on whether the target is an IPC, an NVR channel with IPC abilities or a
 * newer NVR, sends it, and folds the device response into nResult. The getter fetches the raw
 * motion detection JSON through the overload that outputs szCmdContent. It may also load the zone
 * area and siren linkage, then deserializes the JSON into the model that matches the detection
 * type and SDK type. Both methods report through the shared ref nResult.
 */
using CyvaRia.Defines;
using CynoNia.Defines;
using CynoNia.Defines.DeviceDefines;
using CynoNia.Model;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using Newtonsoft.Json;
using System;
using System.Text;

namespace CyvaRia.SDKHelper.DeviceSetupBusiness
{
    public partial class DevSetDetectionBusiness
    {
        /// <summary>      
        /// 设置人形侦测参数
        /// </summary>       
        public static int HandleSetPedestrianInfos(bool bNVRChanIsNorvenixIPCNHasAbilities, int nModel, bool bIsShowHumanDetect, ref int nResult, ref string sNotification,
            in SetupViewDevParams objDevParams, ref DetectionRelatedParam objDetectionParams, ref DevDetectAreaStyle objDevDetectAreaStyle)
        {
            try
            {
                // If the view module check fails, nothing is sent and the operation-error code is
                // returned.
                if (!SetupWindowHelper.CheckViewModule(objDevParams, objDetectionParams))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_OPT_ERROR;
                    return nResult;
                }

                string szCmdResp = string.Empty;
                uint nCmdNo = 0;
                string szCmdContent = string.Empty;
                byte[] byBytes = null;

                // When human detection is not shown, the method returns before building anything,
                // and nResult stays as the caller passed it.
                if (!bIsShowHumanDetect)
                {
                    return nResult;
                }

                nCmdNo = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SET_PEDESTRIAN_DECTECT_CONFIG;
                szCmdResp = string.Empty;
                // The body is assembled by hand, so each value is written as it stands, with
                // booleans as 1 or 0.
                szCmdContent = '{' + "\"isEnable\":" + (objDevDetectAreaStyle._bIsHumanDetectEnable ? "1" : "0") + ',';
                szCmdContent += "\"channel\":" + objDevParams._nOperateChannel + ',';
                szCmdContent += "\"isDrawBox\":" + (objDetectionParams._bIsDrawBox ? "1" : "0") + ',';
                szCmdContent += "\"isTrackEnable\":" + (objDetectionParams._bIsHumanSmartTrack ? "1" : "0") + ',';
                szCmdContent += "\"sensitivity\":" + objDetectionParams._nSenstivity + ',';
                szCmdContent += "\"linkage\":" + objDetectionParams._nDetectLinkage + ',';
                szCmdContent += "\"snapInterval\":" + objDetectionParams._nSnapInterval + ',';
                // MIN_DELAY_SECONDs is subtracted only when the result stays non-negative. An
                // interval of MIN_DELAY_SECONDs + 5 is sent as 5, while one below the minimum is
                // sent unchanged.
                szCmdContent += "\"triggerInterval\":" + ((objDetectionParams._nTriggerInterval - LightAreaCtrlDefines.MIN_DELAY_SECONDs >= 0) ? (objDetectionParams._nTriggerInterval - LightAreaCtrlDefines.MIN_DELAY_SECONDs) : (objDetectionParams._nTriggerInterval)) + ',';

                // Schedule entries are inserted raw between brackets and separated by commas, so
                // each entry must already be valid JSON text. Entries ["x","y"] give [x,y], and a
                // null array gives [].
                string szSchedule = "[";
                if (objDetectionParams._szDetectScheduleTimeUI != null)
                {
                    for (int nSD = 0; nSD < objDetectionParams._szDetectScheduleTimeUI.Length; nSD++)
                    {
                        szSchedule += objDetectionParams._szDetectScheduleTimeUI[nSD];
                        if (nSD < objDetectionParams._szDetectScheduleTimeUI.Length - 1)
                        {
                            szSchedule += ",";
                        }
                    }
                }
                szSchedule += "]";
                szCmdContent += "\"schedule\":" + szSchedule + ',';

                szCmdContent += "\"reserve\":0" + '}';

                // The bytes come from the platform default encoding, and this encoding is used
                // again if the body is rewritten below.
                byBytes = Encoding.Default.GetBytes(szCmdContent);

                // When an IPC is operated directly, it keeps the pedestrian command and the body
                // built above.
                if (!objDevParams._IsOperatingIPC)
                {
                    if (bNVRChanIsNorvenixIPCNHasAbilities)
                    {
                        JsonNVRChanCGI objJsonNVRChanCGI;
                        DeviceCmdManager.GetJsonNVRChanCGICmd(nModel, IVY_NVR_CGITYPE.IVY_NVR_CGI_HUMANSMART, objDevParams,
                            ref szCmdContent, out nCmdNo, out objJsonNVRChanCGI);
                        byBytes = Encoding.Default.GetBytes(szCmdContent);
                    }
                    else if (objDevParams._objDeviceRootAbilities._bIVYNewHumanDetectFlag)
                    {
                        // Newer NVRs keep the same JSON body but take it under IVY_CTRL_MSG_SET_HUMAN_DECTECT_EX_CONFIG
                        // instead of IVY_CTRL_MSG_SET_PEDESTRIAN_DECTECT_CONFIG; the style flag records which mode was used for later
                        // reads.
                        objDevDetectAreaStyle._bIsNewIVYHumanDetectMode = true;
                        nCmdNo = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SET_HUMAN_DECTECT_EX_CONFIG;
                    }
                }

                // SetDevCommand gives the send result. ParseCmdRespToResult then reads the
                // response text and can update nResult from it.
                nResult = DeviceCmdManager.SetDevCommand(objDevParams, nCmdNo,
                    byBytes, ref szCmdResp);

                object objCmd;
                DeviceCmdManager.ParseCmdRespToResult(ref szCmdResp, ref nResult, out objCmd);
                if (nResult != 0)
                {
                    return nResult;
                }
            }
            catch (Exception ex)
            {
                // The exception is handed to ExceptionParser, and nResult keeps the last value
                // assigned before the throw.
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return nResult;
        }

        /// <summary>      
        /// 获取移动侦测报警及其录像联动信息
        /// </summary>        
        public static int HandleGetMotionDetectInfos(bool bNVRChanIsNorvenixIPCNHasAbilities, int nModel, ref int nResult, ref string sNotification,
            in SetupViewDevParams objDevParams, ref DevDetectAreaStyle objDevDetectAreaStyle, ref JalvirexFreeBlockMDetectInfos objJalvirexFreeBlockMDetectInfos, ref JalvirexRowColumnMDetectInfos objJalvirexRowColumnMDetectInfos, ref IVYNVRMDetectInfos objIVYNVRMDetectInfos, out X0ToX15ZoneArea objX0ToX15ZoneAreaParams)
        {
            // The out parameter is set first, so it is assigned on every early return and on the
            // exception path.
            objX0ToX15ZoneAreaParams = null;
            try
            {
                if (!SetupWindowHelper.CheckViewModule(objDevParams, ""))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_OPT_ERROR;
                    return nResult;
                }

                DeviceAbilities objDevAbilities = null;
                DevFlagsFromVMS objDevFlagsFromVMS = null;
                // If either abilities or VMS flags cannot be obtained, the method returns with
                // nResult unchanged and no model filled.
                if (objDevParams.GetDeviceAbilities(ref objDevAbilities) == null ||
                    objDevParams.GetDevFlagsFromVMS(ref objDevFlagsFromVMS) == null)
                {
                    return nResult;
                }

                // The overload fills szCmdContent with the raw motion detection JSON that the
                // switch below deserializes. Any non-success result stops here.
                HandleGetMotionDetectInfos(bNVRChanIsNorvenixIPCNHasAbilities, nModel, ref nResult, ref sNotification,
                    objDevParams, ref objDevDetectAreaStyle, out string szCmdContent);
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    return nResult;
                }

                // For devices with two motion areas, the zone area is read into a new object. This
                // call writes the same nResult, so its outcome becomes the returned result, and
                // parsing continues even if it fails.
                if (objDevAbilities._bTwoMDetectionAreaFlag)
                {
                    if (objX0ToX15ZoneAreaParams == null)
                    {
                        objX0ToX15ZoneAreaParams = new X0ToX15ZoneArea();
                    }
                    HandleGetX0ToX15ZoneArea(ref nResult, ref sNotification,
                            objDevParams, ref objX0ToX15ZoneAreaParams, ref objDevDetectAreaStyle, false);
                }

                if (objDevDetectAreaStyle == null)
                {
                    return nResult;
                }

                //是否开启蜂鸣器输出
                bool bIsEnableSirenOutput = false;
                // On EE3000 kits the siren linkage is queried with its own result and
                // notification. A failed siren query therefore leaves nResult alone, and only
                // bIsEnableSirenOutput is used afterwards.
                if (objDevFlagsFromVMS != null && (int)objDevFlagsFromVMS._nDevKitType == IVY_KIT_TYPE.IVY_DEV_TYPE_EE3000)
                {
                    int nSirenResult = 0;
                    string sSirenNotification = string.Empty;
                    HandleGetSirenLinkageInfos(ref nSirenResult,
                             ref sSirenNotification, objDevParams, ref bIsEnableSirenOutput);
                }

                DevSDKType nDevSDKType = objDevFlagsFromVMS._nDevSDKType;
                // The parsing model depends on the detection type and SDK type; for row/column and
                // three-block types a Jalvirex device or an NVR channel with IPC abilities uses the
                // Jalvirex model, while an IVY device without those abilities uses the IVY model,
                // as VMSDeviceUIHelper reads and writes them. Other combinations leave all models
                // untouched.
                switch (objDevDetectAreaStyle?._nDevDetectionType)
                {
                    // The free-block type always uses the Jalvirex free-block model, whatever the
                    // SDK type.
                    case DevDetectionType.FreeBlock:
                        //反序列化Json
                        objJalvirexFreeBlockMDetectInfos = JsonConvert.DeserializeObject<JalvirexFreeBlockMDetectInfos>(szCmdContent);
                        //显示是否开启蜂鸣器输出
                        if (objDevFlagsFromVMS != null && (int)objDevFlagsFromVMS._nDevKitType == IVY_KIT_TYPE.IVY_DEV_TYPE_EE3000)
                        {
                            // The siren state read above is written into bit 0 of linkage,
                            // overriding what the device JSON held there.
                            objJalvirexFreeBlockMDetectInfos.linkage = NumberHelper.SetBitValue(objJalvirexFreeBlockMDetectInfos.linkage, 0, bIsEnableSirenOutput);
                        }
                        break;
                    case DevDetectionType.RowColumn:
                    case DevDetectionType.ThreeBlockMDetect:
                        if (nDevSDKType == DevSDKType.JalvirexDev || bNVRChanIsNorvenixIPCNHasAbilities)
                        {
                            objJalvirexRowColumnMDetectInfos = JsonConvert.DeserializeObject<JalvirexRowColumnMDetectInfos>(szCmdContent);
                            if (objDevFlagsFromVMS != null && (int)objDevFlagsFromVMS._nDevKitType == IVY_KIT_TYPE.IVY_DEV_TYPE_EE3000)
                            {
                                objJalvirexRowColumnMDetectInfos.linkage = NumberHelper.SetBitValue(objJalvirexRowColumnMDetectInfos.linkage, 0, bIsEnableSirenOutput);
                            }
                        }

                        // This test is separate from the one above, so an IVY device without IPC
                        // abilities fills only the IVY model.
                        if (nDevSDKType == DevSDKType.IVYDev && !bNVRChanIsNorvenixIPCNHasAbilities)
                        {
                            objIVYNVRMDetectInfos = JsonConvert.DeserializeObject<IVYNVRMDetectInfos>(szCmdContent);
                        }

                        break;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return nResult;
        }
    }
}
