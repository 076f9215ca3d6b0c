/*
 * Reads a channel's alarm linkage URLs from a device and turns them into readable form for the
 * setup UI, and sends a channel-only alarm output signal command. The first device command only
 * decides whether the device uses a single shared alarm URL, by checking whether any per-type URL
 * is present in its reply. The second command supplies the URLs themselves, which are copied to
 * every type in shared mode and then decoded one by one through TransFromLinkageUrl. Both public
 * handlers report through nResult and log exceptions through ExceptionHelper instead of throwing.
 */
using CynoNia;
using CynoNia.Defines;
using CynoNia.Model;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using Newtonsoft.Json;
using System;
using System.Text;
using CynoNia.Defines.DeviceDefines;
using DeviceDefines = CynoNia.Defines.DeviceDefines;
using CyvaRia.Defines;

namespace CyvaRia.SDKHelper.DeviceSetupBusiness
{
    public partial class DevSetDetectionBusiness
    {
        /// <summary>
        /// Returns the result code and also leaves it in nResult. objAlarmLinkageUrlsForUI is
        /// replaced only after both commands succeed, and sNotification is never written. If an
        /// exception is caught, the value returned is whatever nResult held when the throw
        /// happened.
        /// </summary>
        public static int HandleGetAlarmLinkageInfos(ref int nResult, ref string sNotification, in CyvaRia.Defines.SetupViewDevParams objDevParams, ref DeviceDefines.AlarmLinkageUrls objAlarmLinkageUrlsForUI)
        {
            try
            {
                // Bad parameters stop the call with IVY_RESULT_BAD_PARAMS before any device
                // traffic.
                if (!SetupWindowHelper.CheckViewModule(in objDevParams, objAlarmLinkageUrlsForUI))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }

                // Shared-URL mode is the default and is turned off only by the check below.
                bool isOneUrlMode = true;
                {
                    JsonChanModel item = new JsonChanModel();
                    item.channel = objDevParams._nOperateChannel;
                    uint nCmdID = (uint)SDKInterfaceDefine.HI_NET_DEV_COMMAND.HI_NET_DEV_GET_GET_ALL_LINK_REQ;
                    string sResponse = "";
                    // The request body is the channel model serialized to JSON, turned into bytes
                    // with Encoding.Default.
                    var senddata = System.Text.Encoding.Default.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(item));
                    nResult = DeviceCmdManager.SetDevCommand(in objDevParams, nCmdID, senddata, ref sResponse, (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS);
                    object objResponse;
                    // ParseCmdRespToResult can change nResult based on the response, so success is
                    // checked only after parsing.
                    DeviceCmdManager.ParseCmdRespToResult(ref sResponse, ref nResult, out objResponse);
                    if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                    {
                        return nResult;
                    }

                    // Only these five per-type fields are tested, so car and pet URLs play no part
                    // in choosing the mode. For example, a reply where only faceLinkUrl is
                    // non-null switches to separate URLs.
                    if (((dynamic)objResponse).mdLinkUrl != null
                        || ((dynamic)objResponse).sdLinkUrl != null
                        || ((dynamic)objResponse).humanLinkUrl != null
                        || ((dynamic)objResponse).bkLinkUrl != null
                        || ((dynamic)objResponse).faceLinkUrl != null)
                    {
                        isOneUrlMode = false;
                    }
                }

                // 传感器高级联动
                var objAlarmLinkageUrlsFromSDK = new DeviceDefines.AlarmLinkageUrls();
                // 获取传感器的高级联动
                {
                    // This command sends no body (a null buffer), so the channel is not part of
                    // this request.
                    uint nCmdID = (uint)SDKInterfaceDefine.HI_NET_DEV_COMMAND.HI_NET_DEV_GET_ADVANCE_LINK_INFOS;
                    string sResponse = "";
                    nResult = DeviceCmdManager.SetDevCommand(in objDevParams, nCmdID, null, ref sResponse, (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS);
                    object objResponse;
                    DeviceCmdManager.ParseCmdRespToResult(ref sResponse, ref nResult, out objResponse);
                    if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                    {
                        return nResult;
                    }

                    // The raw response string is deserialized, not the parsed objResponse. Fields
                    // missing from the JSON keep their default values.
                    objAlarmLinkageUrlsFromSDK = JsonConvert.DeserializeObject<DeviceDefines.AlarmLinkageUrls>(sResponse);
                    // Stored as 1 or 0 in the UI model.
                    objAlarmLinkageUrlsFromSDK.isOneUrlMode = isOneUrlMode ? 1 : 0;
                    // In shared mode a non-empty alarmUrl is copied to all seven per-type fields,
                    // so alarmUrl "X" makes mdLinkUrl through petLinkUrl all "X". A null or empty
                    // alarmUrl leaves those fields as received.
                    if (isOneUrlMode && objAlarmLinkageUrlsFromSDK.alarmUrl != null && objAlarmLinkageUrlsFromSDK.alarmUrl.Length > 0)
                    {
                        objAlarmLinkageUrlsFromSDK.mdLinkUrl = objAlarmLinkageUrlsFromSDK.alarmUrl;
                        objAlarmLinkageUrlsFromSDK.sdLinkUrl = objAlarmLinkageUrlsFromSDK.alarmUrl;
                        objAlarmLinkageUrlsFromSDK.humanLinkUrl = objAlarmLinkageUrlsFromSDK.alarmUrl;
                        objAlarmLinkageUrlsFromSDK.bkLinkUrl = objAlarmLinkageUrlsFromSDK.alarmUrl;
                        objAlarmLinkageUrlsFromSDK.faceLinkUrl = objAlarmLinkageUrlsFromSDK.alarmUrl;
                        objAlarmLinkageUrlsFromSDK.carLinkUrl = objAlarmLinkageUrlsFromSDK.alarmUrl;
                        objAlarmLinkageUrlsFromSDK.petLinkUrl = objAlarmLinkageUrlsFromSDK.alarmUrl;
                    }
                }
                // The UI reference now points to the same object, so the decoded values below
                // overwrite the received ones in place.
                objAlarmLinkageUrlsForUI = objAlarmLinkageUrlsFromSDK;
                // Null or empty fields become "", and a field that fails to decode also becomes ""
                // once the exception is logged.
                objAlarmLinkageUrlsForUI.alarmUrl = TransFromLinkageUrl(objAlarmLinkageUrlsFromSDK.alarmUrl);
                objAlarmLinkageUrlsForUI.mdLinkUrl = TransFromLinkageUrl(objAlarmLinkageUrlsFromSDK.mdLinkUrl);
                objAlarmLinkageUrlsForUI.sdLinkUrl = TransFromLinkageUrl(objAlarmLinkageUrlsFromSDK.sdLinkUrl);
                objAlarmLinkageUrlsForUI.humanLinkUrl = TransFromLinkageUrl(objAlarmLinkageUrlsFromSDK.humanLinkUrl);
                objAlarmLinkageUrlsForUI.bkLinkUrl = TransFromLinkageUrl(objAlarmLinkageUrlsFromSDK.bkLinkUrl);
                objAlarmLinkageUrlsForUI.faceLinkUrl = TransFromLinkageUrl(objAlarmLinkageUrlsFromSDK.faceLinkUrl);
                objAlarmLinkageUrlsForUI.carLinkUrl = TransFromLinkageUrl(objAlarmLinkageUrlsFromSDK.carLinkUrl);
                objAlarmLinkageUrlsForUI.petLinkUrl = TransFromLinkageUrl(objAlarmLinkageUrlsFromSDK.petLinkUrl);
            }
            catch (Exception ex)
            {
                // The exception is logged and the method returns nResult as last assigned.
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return nResult;
        }

        /// <summary>
        /// Undoes two layers in turn. Each layer goes through StringHelper.FromBase64String, is
        /// read as UTF-8 text, then goes through DecodeUrlToString. Returns "" for empty input or
        /// on any exception.
        /// </summary>
        private static string TransFromLinkageUrl(string sUrl)
        {
            string sResult = "";
            try
            {
                if (StringHelper.IsEmpty(ref sUrl))
                {
                    return sResult;
                }
                {
                    byte[] byUrllish = StringHelper.FromBase64String(sUrl);

                    byUrllish = StringHelper.FromBase64String(StringHelper.DecodeUrlToString(System.Text.Encoding.UTF8.GetString(byUrllish)));
                    sResult = StringHelper.DecodeUrlToString(System.Text.Encoding.UTF8.GetString(byUrllish));
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return sResult;
        }

        private static string TransToLinkageUrl(string sUrl)
        {
            string sResult = "";
            try
            {
                // Empty input returns "" without encoding anything.
                if (StringHelper.IsEmpty(ref sUrl))
                {
                    return sResult;
                }

                // Backslashes become forward slashes before encoding, so "C:\a" is encoded as
                // "C:/a".
                sUrl = sUrl.Replace('\\', '/');
                string sEnUrl = StringHelper.EncodeUrlToString(sUrl);
                // The URL-encoded text is turned into bytes with Encoding.Default and then passed
                // to ToBase64String.
                sResult = StringHelper.ToBase64String(System.Text.Encoding.Default.GetBytes(sEnUrl));
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return sResult;
        }

        /// <summary>
        /// Sends the set-alarm-output-signal command for the operating channel. objDetectionParams
        /// is only validated and is never changed.
        /// </summary>
        public static int HandleClearIOOutputInfos(ref int nResult, ref string sNotification, in CyvaRia.Defines.SetupViewDevParams objDevParams, ref DeviceDefines.DetectionRelatedParam objDetectionParams)
        {
            try
            {
                if (!SetupWindowHelper.CheckViewModule(in objDevParams, objDetectionParams))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }

                uint nCmdID = (uint)SDKInterfaceDefine.HI_NET_DEV_COMMAND.HI_NET_DEV_SET_ALARM_OUT_SINGNAL_REQ;
                string strCmdResp = "";
                // The request body is built from the device model and the operating channel.
                DevSetBusinessHelper.GetJsonChanModelCmd(objDevParams._nModel, (uint)objDevParams._nOperateChannel, out byte[] byInBuffer);
                nResult = DeviceCmdManager.SetDevCommand(in objDevParams, nCmdID, byInBuffer, ref strCmdResp, (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS);
                // The parsed response object is not used; only the result code that comes out of
                // parsing matters.
                DeviceCmdManager.ParseCmdRespToResult(ref strCmdResp, ref nResult, out object objFromJson);
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    return nResult;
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
