/*
 * Sends camera-management commands to a network recorder through DeviceCmdManager: listing its
 * cameras, adding one, starting pairing and deleting one. Each handler checks the view parameters
 * with SetupWindowHelper.CheckViewModule first, then serializes its request body to JSON and
 * encodes it with Encoding.Default, then sends it with SetDevCommand under a command tag and
 * timeout. The result goes out both through ref nResult and as the return value. On an exception,
 * ExceptionParser reports it and the method returns whatever nResult held at that moment. Only the
 * list handler fills caller-supplied lists, passing each response entry to AnalyzeIPCInfosInNVR.
 */
using Newtonsoft.Json;
using System;
using System.Text;
using CynoNia.Defines.DeviceDefines;
using CynoNia.SDK;
using CyvaRia.Defines;
using static CynoNia.Model.Wins.ExceptionHelper;

namespace CyvaRia.SDKHelper.DeviceSetupBusiness
{
    public partial class DevSetBasicBusiness
    {
        /// <summary>
        /// Returns the transport result, while nSDKCmdResult carries the result parsed from the
        /// response, so a caller needs both to know the list is valid.
        /// </summary>
        public static int HandleGetAddedIPCList(ref int nResult, ref int nSDKCmdResult, ref string sNotification, in SetupViewDevParams objDevParams, ref NVRSearchedIPCList objSearchedOnlineList, ref NVRSearchedIPCList objSearchedAddedList)
        {
            try
            {
                // A failed check returns IVY_RESULT_BAD_PARAMS before the added list is touched,
                // so the caller's earlier entries survive.
                if (false == SetupWindowHelper.CheckViewModule(in objDevParams, objSearchedAddedList))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }
                if (objSearchedAddedList != null)
                {
                    if (objSearchedAddedList.list != null)
                    {
                        // Cleared before the request so entries from an earlier call don't mix
                        // with this response; it stays empty if the send or parse fails.
                        objSearchedAddedList.list.Clear();
                    }
                }
                string sRespValueEntityToParse = "";
                string sDataForTransfer = "";
                // An empty string yields a zero-length body, so the list request carries no
                // parameters.
                byte[] arrSendData = System.Text.Encoding.Default.GetBytes(sDataForTransfer);
                UInt32 nCmdTag = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_IPC_LIST_INFO;
                // Uses an explicit 120000 ms timeout, twice the 60000 ms given to pairing.
                nResult = DeviceCmdManager.SetDevCommand(in objDevParams, nCmdTag, arrSendData, ref sRespValueEntityToParse, 120000);
                dynamic objRespVal;
                Int32 nSdkCmdRet = 0;

                // The parse runs even when the send failed; its code lands only in nSDKCmdResult,
                // leaving nResult as SetDevCommand set it.
                DeviceCmdManager.ParseCmdRespToResult(ref sRespValueEntityToParse, ref nSdkCmdRet, out objRespVal);
                nSDKCmdResult = nSdkCmdRet;
                if (nResult == (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS && nSDKCmdResult == (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    //分析綁定類型
                    DevFlagsFromVMS objDevFlagsFromVMS = null;
                    // If no flags object is obtained, the method returns success without analyzing
                    // any entry, so the lists keep only what the clear above left.
                    if (null == objDevParams.GetDevFlagsFromVMS(ref objDevFlagsFromVMS))
                    {
                        return nResult;
                    }
                    // Brand falls back to Norvenix when the lookup succeeds but hands back a null
                    // flags object.
                    DevBrandType nDevBrandType = DevBrandType.Norvenix;
                    if (null != objDevFlagsFromVMS)
                    {
                        nDevBrandType = objDevFlagsFromVMS._nDevBrandType;
                    }
                    SearchIPCInNVRType nSearchIpcType = SearchIPCInNVRType.JalvirexSearchIPC;
                    //NVR
                    if (null != objRespVal.raws)
                    {
                        // A raws member marks one response format; each entry is analyzed with the
                        // JalvirexSearchIPC type.
                        foreach (var item in objRespVal.raws)
                        {
                            AnalyzeIPCInfosInNVR(nSearchIpcType, nDevBrandType, item, ref objSearchedOnlineList, ref objSearchedAddedList);
                        }
                    }
                    //XVR
                    else if (null != objRespVal.IpcListInfo)
                    {
                        // The IpcListInfo format switches to IVYSearchIPC, and only this branch
                        // clears the online list before filling it.
                        nSearchIpcType = SearchIPCInNVRType.IVYSearchIPC;
                        objSearchedOnlineList.list.Clear();
                        foreach (var item in objRespVal.IpcListInfo)
                        {
                            AnalyzeIPCInfosInNVR(nSearchIpcType, nDevBrandType, item, ref objSearchedOnlineList, ref objSearchedAddedList);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is reported and not rethrown; the method then returns nResult as
                // it stood when the exception occurred.
                ExceptionParser(false, ref ex);
            }
            return nResult;
        }

        /// <summary>
        /// The body format depends on the recorder family. A Norvenix NVR takes the node serialized
        /// as is, while other types take it converted to IVYNVRChildNode first.
        /// </summary>
        public static int HandleAddIPCameraToNVR(SDKDefinedDevType nDevType, ref int nResult, ref string sNotification, in SetupViewDevParams objDevParams, ref NorvenixNVRChildNode objIPCNode)
        {
            try
            {
                if (false == SetupWindowHelper.CheckViewModule(in objDevParams, objIPCNode))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }
                string sRespValueEntityToParse = "";
                string sDataForTransfer = string.Empty;

                byte[] arrSendData = null;
                if (SDKDefinedDevType.VCA_DEV_TYPE_NORVENIX_NVR == nDevType)
                {
                    sDataForTransfer = JsonConvert.SerializeObject(objIPCNode);
                    arrSendData = System.Text.Encoding.Default.GetBytes(sDataForTransfer);
                }
                else
                {
                    sDataForTransfer = JsonConvert.SerializeObject(new IVYNVRChildNode(ref objIPCNode));
                    arrSendData = System.Text.Encoding.Default.GetBytes(sDataForTransfer);
                }
                UInt32 nCmdTag = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_ADD_IPC;
                // Only the transport result is checked here; the response text is not parsed, so a
                // refusal reported inside the body does not reach the return value.
                nResult = DeviceCmdManager.SetDevCommand(in objDevParams, nCmdTag, arrSendData, ref sRespValueEntityToParse, (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS);
                // The early return and the fall-through both return the same nResult; code added
                // after this block would run only on transport success.
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    return nResult;
                }

            }
            catch (Exception ex)
            {
                ExceptionParser(false, ref ex);
            }
            return nResult;
        }

        public static int HandleMakeIPCameraPairToNVR(SDKDefinedDevType nDevType, ref int nResult, ref string sNotification, in SetupViewDevParams objDevParams, ref JsonChanIsEnable objChanAboutToAdd)
        {
            try
            {
                if (false == SetupWindowHelper.CheckViewModule(in objDevParams, objChanAboutToAdd))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }
                string sRespValueEntityToParse = "";
                string sDataForTransfer = JsonConvert.SerializeObject(objChanAboutToAdd);
                byte[] arrSendData = System.Text.Encoding.Default.GetBytes(sDataForTransfer);
                UInt32 nCmdTag = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_BEGIN_NVR_IPC_PAIRING;
                // Pairing waits up to 60000 ms for the recorder to answer.
                nResult = DeviceCmdManager.SetDevCommand(in objDevParams, nCmdTag, arrSendData, ref sRespValueEntityToParse, 60000);
                Object objRespVal;

                // nResult is passed by ref, so the parse can replace the transport code with the
                // code from the response, and the return then reflects the device's answer.
                DeviceCmdManager.ParseCmdRespToResult(ref sRespValueEntityToParse, ref nResult, out objRespVal);
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    return nResult;
                }
            }
            catch (Exception ex)
            {
                ExceptionParser(false, ref ex);
            }
            return nResult;
        }

        public static int HandleDeleteIPCFromNVR(ref int nResult, ref string sNotification, in SetupViewDevParams objDevParams, ref JsonChanIsEnable objChanAboutToDelete)
        {
            try
            {
                // Unlike the other handlers, the check receives an empty string rather than the
                // request object, so objChanAboutToDelete is serialized as handed in.
                if (false == SetupWindowHelper.CheckViewModule(in objDevParams, ""))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }
                string sRespValueEntityToParse = "";
                string sDataForTransfer = JsonConvert.SerializeObject(objChanAboutToDelete);
                byte[] arrSendData = System.Text.Encoding.Default.GetBytes(sDataForTransfer);
                UInt32 nCmdTag = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_DEL_IPC;
                // As with adding a camera, only the transport result decides the return value; the
                // response is not parsed.
                nResult = DeviceCmdManager.SetDevCommand(in objDevParams, nCmdTag, arrSendData, ref sRespValueEntityToParse, (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS);
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    return nResult;
                }
            }
            catch (Exception ex)
            {
                ExceptionParser(false, ref ex);
            }
            return nResult;
        }
    }
}
