/*
 * Handles device setup actions that refresh a device's stored information and query or format its
 * storage card, reporting through the result code the caller passes by reference. Each handler
 * validates its input, issues one lookup or SDK command, and returns early on the first
 * non-success code. Exceptions go to ExceptionParser and are not rethrown, so the method returns
 * whatever nResult last held. The card query fills an SDCardInfos object whose bIsExist flag the
 * format handler reads, so formatting is skipped unless that flag is set, for example by an
 * earlier query.
 */
using Newtonsoft.Json;
using System;
using System.Speech.Synthesis;
using System.Text;
using DevPwdRestHelper = System.Collections.Generic.Dictionary<string, string>;
using CynoNia.Defines.DeviceDefines;
using static CynoNia.Model.Wins.ExceptionHelper;
using static CyvaRia.SDKHelper.DeviceCmdManager;
using static CyvaRia.SDKHelper.DeviceInfoManager;
using static CyvaRia.SDKHelper.DeviceSetupBusiness.DevSetBusinessHelper;
using static CyvaRia.SDKHelper.DeviceSetupBusiness.SetupWindowHelper;
using CyvaRia.Defines;
using CynoNia.Defines;
using CynoNia.Model.WinApi;
using CyvaRia.SDKHelper.DeviceSetupBusiness;
using CynoNia.SDK;

namespace CyvaRia.SDKHelper.DeviceSetupBusiness
{
    //
    // 注意：写这个类的时候，入参 nResult/sNotification 均为 ref 型数据，尽量不要初始化内部值，
    // 让其保持原有的入参状态，仅内部值的变化会引起入参状态变化
    //
    public partial class DevSetBasicBusiness
    {
        public static int HandleGetDeviceInfomation(ref int nResult, ref string sNotification, ref SetupViewDevParams objDevParams)
        {
            try
            {
                VMSDatabase.Model.Database.DevInfoInDb objDevInfo = null;
                // A null return from GetDevInfoInDb maps to bad params and stops here; on any
                // other return the method goes on to read objDevInfo.
                nResult = objDevParams.GetDevInfoInDb(ref objDevInfo) == null ? (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS : (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS;
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    return nResult;
                }

                string sUniqueKey = objDevInfo.DevMapUniqueKey;
                // 要强制走 SDK，同时获得数据的更新
                nResult = DeviceInfoManager.GetDeviceInfos(sUniqueKey, true, false, false);
            }
            catch (Exception ex)
            {
                // If the throw happens before nResult is assigned, the caller's original value is
                // what gets returned.
                ExceptionParser(false, ref ex, true);
            }
            return nResult;
        }

        // 设备卡格式化
        public static int HandleFormatSDCardInfos(ref int nResult, ref string sNotification, in SetupViewDevParams objDevParams, ref SDCardInfos objSDInfos)
        {
            try
            {
                // nResult is set explicitly here so the caller's ref value shows the failure as
                // well as the return value.
                if(!CheckViewModule(in objDevParams, objSDInfos))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }

                // With no info object or no card present there is nothing to format: success is
                // returned without sending a command, and nResult keeps the caller's value.
                if(objSDInfos == null || !objSDInfos.bIsExist)
                {
                    return (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS;
                }

                
                uint uCmdType = (uint)CynoNia.SDK.ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_DISK_FORMAT;
                string sJsonCmdResponse = "";
                string sJsonCmdRequest = "";
                // The format command carries no payload, because an empty request string encodes
                // to a zero-length byte array.
                byte[] bytes = Encoding.Default.GetBytes(sJsonCmdRequest);

                // No timeout is passed here, unlike the disk info query, so SetDevCommand's
                // default applies; only the returned code is used and the response text is not
                // parsed.
                nResult = DeviceCmdManager.SetDevCommand(in objDevParams, uCmdType, bytes, ref sJsonCmdResponse);

                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    return nResult;
                }


            }
            catch (Exception ex)
            {
                ExceptionParser(false, ref ex, true);
            }
            return nResult;
        }

        // 设备服务量信息
        public static int HandleGetSDCardInfos(ref int nResult, ref string sNotification, in SetupViewDevParams objDevParams, ref SDCardInfos objSDInfos)
        {
            try
            {
                if (!CheckViewModule(in objDevParams, objSDInfos))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }

                uint uCmdType = (uint)CynoNia.SDK.ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_DISK_INFO;
                string sJsonCmdResponse = "";
                // The request body is JSON built from the device model and the operating channel.
                GetJsonChanModelCmd(objDevParams._nModel, (uint)objDevParams._nOperateChannel, out byte[] byteJsonCmdRequest);
                nResult = DeviceCmdManager.SetDevCommand(in objDevParams, uCmdType, byteJsonCmdRequest, ref sJsonCmdResponse, (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS);
                // nResult is passed by ref, so the check below sees the code as it stands after
                // the response is parsed.
                DeviceCmdManager.ParseCmdRespToResult(ref sJsonCmdResponse, ref nResult, out dynamic objResult);
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    return nResult;
                }

                // Each field is copied only when the response contains it, so any field the device
                // leaves out keeps its previous value in objSDInfos.
                if (objResult.isExist != null)
                {
                    objSDInfos.bIsExist = (bool)objResult.isExist;
                }
                if (objResult.freeSpace != null)
                {
                    // freeSpace and totalSpace arrive as byte counts and are stored as formatted
                    // text, not as numbers.
                    objSDInfos.sFreeSpace = StringHelper.CaculateMemorySpaceFromByte((ulong)objResult.freeSpace);
                }
                if (objResult.totalSpace != null)
                {
                    objSDInfos.sTotalSpace = StringHelper.CaculateMemorySpaceFromByte((ulong)objResult.totalSpace);
                }
            }
            catch (Exception ex)
            {
                ExceptionParser(false, ref ex, true);
            }
            return nResult;
        }

    }
}
