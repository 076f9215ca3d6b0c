/*
 * Parses a device's motion-detection area JSON into a DevDetectAreaStyle and pushes
 * motion-detection settings to the device. AnalysisMDAreaToMDStyle stores the raw area string and
 * picks the detection type from the array's shape: row/column grid, free blocks, or new-style
 * row/column. HandleSetMotionDetect then switches on that type to choose one of three senders.
 * Each sender serializes its model to JSON, lets an NVR channel with abilities rewrite the payload
 * and command through DeviceCmdManager, sends it, and folds the device reply into nResult. For DVS
 * kits, HandleSetMotionDetect afterwards forwards a linkage bit to the siren-linkage setting.
 */
using CyvaRia.Defines;
using CynoNia.Defines;
using CynoNia.Defines.DeviceDefines;
using CynoNia.Model.Wins;
using CynoNia.Model.WinApi;
using CynoNia.SDK;
using Newtonsoft.Json.Linq;
using System;
using System.Dynamic;
using System.Linq;
using System.Text;

namespace CyvaRia.SDKHelper.DeviceSetupBusiness
{
    public partial class DevSetDetectionBusiness{
        #region 像素移动侦测 
        /// <summary>
        /// Exceptions go to ExceptionHelper.ExceptionParser and the method returns, so it never
        /// throws to the caller and keeps whatever fields were already set. When
        /// bIsMotionDetectArea is false, the area is a blue/red light area, which is only stored as
        /// a string and not classified.
        /// </summary>
        private static void AnalysisMDAreaToMDStyle(bool bIsMotionDetectArea, ref dynamic objArea, ref DevDetectAreaStyle objDevDetectAreaStyle)
        {
            JArray objAreaJArray;
            try
            {
                // The style is created before any parsing, so the ref parameter is non-null on
                // every return path, including an unparseable or empty area.
                if (null == objDevDetectAreaStyle)
                {
                    objDevDetectAreaStyle = new DevDetectAreaStyle();
                }
                if (!StringHelper.ParseDynamicToJArray(objArea, out objAreaJArray))
                {
                    return;
                }
                // An empty array leaves the style's stored strings and detection type untouched.
                if (null == objAreaJArray.First)
                {
                    return;
                }
                if (bIsMotionDetectArea)
                {
                    objDevDetectAreaStyle._sMotionDetectArea = objArea.ToString();
                }
                else
                {
                    objDevDetectAreaStyle._sBlueRedLightArea = objArea.ToString();
                    return;
                }
 
                // Integer elements mean a row/column grid whose element count is the row count,
                // and only 10 and 18 rows are known sizes. For example, 18 integers give 18 rows
                // by 22 columns, while 12 integers give 0 by 0 but still mark the type RowColumn.
                if (objAreaJArray.First.Type == JTokenType.Integer) //没有零坐标
                {
                    int count = objAreaJArray.Count;
                    objDevDetectAreaStyle._nDevDetectionType = DevDetectionType.RowColumn;
                    switch (count)
                    {
                        case 10: //共10行(10x10)
                            objDevDetectAreaStyle._nMotionDetectRowNum = 10;
                            objDevDetectAreaStyle._nMotionDetectColumnNum = 10;
                            break;
                        case 18: //共18行(18x22)
                            objDevDetectAreaStyle._nMotionDetectRowNum = 18;
                            objDevDetectAreaStyle._nMotionDetectColumnNum = 22;
                            break;
                        default:
                            objDevDetectAreaStyle._nMotionDetectRowNum = 0;
                            objDevDetectAreaStyle._nMotionDetectColumnNum = 0;
                            break;
                    }
                }
                else if (null != objAreaJArray.First)
                {
                    // The first element must be an object whose first child is a property;
                    // otherwise the detection type is left as it was.
                    if (objAreaJArray.First.First.Type != JTokenType.Property)
                    {
                        return;
                    }
                    // Lowercase x keys mark free blocks, one per array element; for example, three
                    // objects with x give _nFreeBlockNum 3.
                    if (null != objAreaJArray.First[@"x"] && objAreaJArray.First[@"x"].Type == JTokenType.Integer) //如果有坐标且首个零坐标类型是整型，是旧版移动侦测区域
                    {
                        objDevDetectAreaStyle._nDevDetectionType = DevDetectionType.FreeBlock;
                        objDevDetectAreaStyle._nFreeBlockNum = objAreaJArray.Count > 0 ? objAreaJArray.Count : 1;
                    }
                    else if (null != objAreaJArray.First[@"X0"] && objAreaJArray.First[@"X0"].Type == JTokenType.Integer) //如果有坐标且首个零坐标类型是整型，是新版移动侦测区域
                    {
                        // The X0 key marks the new row/column format; no row or column counts are
                        // set for it here.
                        objDevDetectAreaStyle._nDevDetectionType = DevDetectionType.RowColumnNewMDetect;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
                return;
            }
        }

        /// <summary>
        /// Sends the IVY-format motion-detection settings and returns the same value it leaves in
        /// nResult. That value is 267386882 when CheckViewModule fails, and otherwise the send
        /// result after ParseCmdRespToResult. After an exception it returns nResult as it stood,
        /// which may still be the caller's value.
        /// </summary>
        public static int HandleSetIvyNVRMotionDetect(bool bNVRChanIsNorvenixIPCNHasAbilities, int nModel, ref int nResult, ref string sNotification, in SetupViewDevParams objDevParams, ref IVYNVRMDetectInfos objEvriRelMDetectionInfos)
        {
            try
            {
                if (!SetupWindowHelper.CheckViewModule(objDevParams))
                {
                    nResult = 267386882;
                    return nResult;
                }
                uint nCmd = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SET_MOTION_DETECT_CONFIG;
                string sCmdResult = "";
                var sendStr = Newtonsoft.Json.JsonConvert.SerializeObject(objEvriRelMDetectionInfos);
				// Only when talking to an NVR rather than directly to an IPC, and only for a
				// channel with abilities, does GetJsonNVRChanCGICmd rewrite both sendStr and nCmd,
				// replacing the default command id on that path.
				if (!objDevParams._IsOperatingIPC)
				{
					if (bNVRChanIsNorvenixIPCNHasAbilities)
					{
						DeviceCmdManager.GetJsonNVRChanCGICmd(nModel, IVY_NVR_CGITYPE.CGITYPE_SAE_APP_SET, objDevParams, ref sendStr, out nCmd, out JsonNVRChanCGI _);
					}
				}
				// Encoding.Default follows the runtime's default encoding, so how non-ASCII text
				// in the JSON is sent depends on the platform.
				var sendBuf = Encoding.Default.GetBytes(sendStr);
                nResult = DeviceCmdManager.SetDevCommand(objDevParams, nCmd, sendBuf, ref sCmdResult);
                // The response text can override the code from SetDevCommand, so nResult reflects
                // the device's reply and not just whether the send went through.
                DeviceCmdManager.ParseCmdRespToResult(ref sCmdResult, ref nResult, out var objRthType);
                if (nResult != 0)
                {
                    return nResult;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
                return nResult;
            }
            return nResult;
        }

        /// <summary>
        /// Follows the same send sequence as HandleSetIvyNVRMotionDetect, but for the row/column
        /// model used by Jalvirex devices and by NVR channels with abilities.
        /// </summary>
        public static int HandleSetOtherMotionDetect(bool bNVRChanIsNorvenixIPCNHasAbilities, int nModel, ref int nResult, ref string sNotification, in SetupViewDevParams objDevParams, ref JalvirexRowColumnMDetectInfos objOtherMDetection)
        {
            try
            {
                if (!SetupWindowHelper.CheckViewModule(objDevParams))
                {
                    nResult = 267386882;
                    return nResult;
                }
                uint nCmd = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SET_MOTION_DETECT_CONFIG;
                string sCmdResult = "";
                var sendStr = Newtonsoft.Json.JsonConvert.SerializeObject(objOtherMDetection);
				if (!objDevParams._IsOperatingIPC)
				{
					if (bNVRChanIsNorvenixIPCNHasAbilities)
					{
						DeviceCmdManager.GetJsonNVRChanCGICmd(nModel, IVY_NVR_CGITYPE.CGITYPE_SAE_APP_SET, objDevParams, ref sendStr, out nCmd, out JsonNVRChanCGI _);
					}
				}
				var sendBuf = Encoding.Default.GetBytes(sendStr);
                nResult = DeviceCmdManager.SetDevCommand(objDevParams, nCmd, sendBuf, ref sCmdResult);
                DeviceCmdManager.ParseCmdRespToResult(ref sCmdResult, ref nResult, out var objRthType);
                if (nResult != 0)
                {
                    return nResult;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
                return nResult;
            }
            return nResult;
        }

        /// <summary>
        /// 像素移动侦测 通道IVYNVR（IPC）独立请求
        /// </summary>
        public static int HandleSetMotionDetect(bool bNVRChanIsNorvenixIPCNHasAbilities, int nModel, ref int nResult, ref string sNotification, in SetupViewDevParams objDevParams, ref DevDetectAreaStyle objDevDetectAreaStyle, ref JalvirexFreeBlockMDetectInfos objJalvirexFreeBlockMDInfos, ref JalvirexRowColumnMDetectInfos objJalvirexRowColumnMDInfos, ref IVYNVRMDetectInfos objIvyRowColumnMDInfos)
        {
            try
            {
                if (!SetupWindowHelper.CheckViewModule(objDevParams))
                {
                    nResult = 267386882;
                    return nResult;
                }
                DevFlagsFromVMS objDevTypeFlagSpecialForVMSHead = null;
                // Without the VMS device flags there is no SDK or kit type to branch on, so
                // nothing is sent and nResult is returned unchanged.
                if ((objDevParams.GetDevFlagsFromVMS(ref objDevTypeFlagSpecialForVMSHead) == null))
                {
                    return nResult;
                }
                // This stays false unless a Jalvirex free-block or row/column model was sent. The
                // IVY path never sets it, so a DVS then gets false for the siren linkage.
                bool bLinkageByte = false;
                DevSDKType nDevSDKType = objDevTypeFlagSpecialForVMSHead._nDevSDKType;
                // The detection type comes from AnalysisMDAreaToMDStyle. Any other value sends no
                // motion settings but still reaches the DVS siren step.
                switch (objDevDetectAreaStyle._nDevDetectionType)
                {
                    case DevDetectionType.FreeBlock:
                        HandleSetAnbaMotionDetect(bNVRChanIsNorvenixIPCNHasAbilities, nModel, ref nResult, ref sNotification, objDevParams, ref objJalvirexFreeBlockMDInfos);
                        // Bit 0 of linkage, as read by NumberHelper.GetBitValue, is carried to the
                        // siren-linkage setting below.
                        bLinkageByte = NumberHelper.GetBitValue(objJalvirexFreeBlockMDInfos.linkage, 0);
                        break;
                    case DevDetectionType.RowColumn:
                    case DevDetectionType.RowColumnNewMDetect:
                        // Jalvirex devices, or NVR channels with abilities, take the row/column
                        // settings; IVY devices get the IVY-format settings (the models the get fills).
                        if (nDevSDKType == DevSDKType.JalvirexDev || bNVRChanIsNorvenixIPCNHasAbilities) //确定ipc和nvr的相机都支持IVY协议 || 或者如果nvr通道1 是标准IPC但支持此特性也可设置
                        {
                            HandleSetOtherMotionDetect(bNVRChanIsNorvenixIPCNHasAbilities, nModel, ref nResult, ref sNotification, objDevParams, ref objJalvirexRowColumnMDInfos);
                            bLinkageByte = NumberHelper.GetBitValue(objJalvirexRowColumnMDInfos.linkage, 0);
                        }
                        else //如果是nvr协议
                        {
                            HandleSetIvyNVRMotionDetect(bNVRChanIsNorvenixIPCNHasAbilities, nModel, ref nResult, ref sNotification, objDevParams, ref objIvyRowColumnMDInfos);
                        }
                        break;
                    default:
                        break;
                }

                // Siren linkage runs after the motion settings whatever their result. Its own
                // result and notification stay in locals, so the returned value reflects only the
                // motion-detection send.
                if ((int)objDevTypeFlagSpecialForVMSHead._nDevKitType == (int)DevKitTypeMain.DVS)
                {
                    int nResultForSirenLinkageInfos = 0;
                    string sNotificationForSirenLinkageInfos = String.Empty;
                    HandleSetSirenLinkageInfos(bLinkageByte, ref nResultForSirenLinkageInfos, ref sNotificationForSirenLinkageInfos, objDevParams);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
                return nResult;
            }
            return nResult;
        }

        /// <summary>
        /// Sends the free-block settings with the same steps as the other two senders, but does no
        /// CheckViewModule check itself. When it is reached through HandleSetMotionDetect, that
        /// check has already passed. After an exception it falls through to return nResult.
        /// </summary>
        public static int HandleSetAnbaMotionDetect(bool bNVRChanIsNorvenixIPCNHasAbilities, int nModel, ref int nResult, ref string sNotification, in SetupViewDevParams objDevParams, ref JalvirexFreeBlockMDetectInfos objMDetection)
        {
            try
            {
                uint nCmd = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SET_MOTION_DETECT_CONFIG;
                string sCmdResult = "";
                var sendStr = Newtonsoft.Json.JsonConvert.SerializeObject(objMDetection);
				if (!objDevParams._IsOperatingIPC)
				{
					if (bNVRChanIsNorvenixIPCNHasAbilities)
					{
						DeviceCmdManager.GetJsonNVRChanCGICmd(nModel, IVY_NVR_CGITYPE.CGITYPE_SAE_APP_SET, objDevParams, ref sendStr, out nCmd, out JsonNVRChanCGI _);
					}
				}
				var sendBuf = Encoding.Default.GetBytes(sendStr);
                nResult = DeviceCmdManager.SetDevCommand(objDevParams, nCmd, sendBuf, ref sCmdResult);
                DeviceCmdManager.ParseCmdRespToResult(ref sCmdResult, ref nResult, out var objRthType);
                if (nResult != 0)
                {
                    return nResult;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return nResult;
        }
        #endregion
    }
}
