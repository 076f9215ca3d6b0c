/*
 * Registers a device with the signed-in cloud account and later updates that cloud record, posting
 * form-encoded requests to a gateway service chosen by the device type (IPC or NVR). Both methods
 * follow the same path: check cloud access to get the account token and key, resolve the host and
 * request type through CloudHostUrlHelper, fill a body dictionary, send it with HttpWebSockHelper,
 * then parse the JSON reply and pass it to CloudBusinessModule.AnalysisErrorCode. The upload
 * stores the cloud id from the reply in DevIDInCloud. ModifyDevAccount sends DevIDInCloud as its
 * "id" field, so it refers to that id only after an upload has filled it.
 */
using System;
using System.Collections.Generic;

using CynoNia.Defines;
using CynoNia.Model.Http;
using CynoNia.Model.Log;
using CynoNia.Model.Others;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;

using EvraVia.Model.WebJobs;

using VMSDatabase.Model.Database;

using Newtonsoft.Json;

using CynoNia.SDK;

namespace EvraVia.ViewsModule.WebModule.CloudBusiness
{
    internal partial class CloudDevBusiness
    {
        /// <summary>
        /// Returns true only when the request succeeds, nResult is 0 and the reply has a data
        /// object. nResult and sErrorMsg carry the cloud error code and message; objDevMInfo is
        /// read, never reassigned.
        /// </summary>
        private static bool UploadNewBoundedDevToAccount(ref CynoNia.SDK.DeviceInfo objDevMInfo, out int nResult, out string sErrorMsg)
        {
            // Outputs start as false, 0 and empty, so every early return below reports failure
            // with no error code unless a later step has set one.
            bool bRes = false;
            nResult = 0;
            sErrorMsg = string.Empty;
            try
            {
                AccountInfoInDb accountInfoInDb;
                // Without cloud access nothing is sent. The out accountInfoInDb supplies the
                // AccessToken and UniqueKey placed in the body.
                if (!CloudBusinessModule.IsCanAccess(CloudUsageType.Device, out accountInfoInDb))
                {
                    return bRes;
                }
                DevFlagsFromVMS objDevFlagsFromVMS = null;
                DevInfoInDb objDevInfoInDb = null;
                // Both getters fill the ref locals, and a null return from either aborts, because
                // every later step dereferences both objects.
                if((
                    (objDevMInfo.GetDevFlagsFromVMS(ref objDevFlagsFromVMS)) == null)
                    || ((objDevMInfo.GetDevInfoInDb(ref objDevInfoInDb)) == null))
                {
                    return bRes;
                }

                //
                string sService = string.Empty;
                // Only IPC and NVR have an add service here; any other device type returns false
                // before any request is built.
                switch (objDevFlagsFromVMS._nVMSDevType)
                {
                    case VMSDevType.VMS_DEV_IPC:
                        {
                            sService = "/gateway?service=user_ipc_setting_v2_0.add";
                        }
                        break;
                    case VMSDevType.VMS_DEV_NVR:
                        {
                            sService = "/gateway?service=user_nvr.add";
                        }
                        break;
                    default:
                        {
                            return bRes;
                        }
                }

                //
                bool bHttps = true;
                string sRelativeURL = sService;
                HttpRequestType eHttpRequestType;
                // GetCloudApiHost may change bHttps through the ref argument and also returns the
                // request type; both are passed unchanged to the HTTP call.
                string sUploadNewBoundedHost = CloudHostUrlHelper.GetCloudApiHost(ref bHttps, false, sRelativeURL, out eHttpRequestType);

                //
                Dictionary<string, string> dicKeyValue4Headers = new Dictionary<string, string>();
                // Keys shared by both device types. Dictionary.Add throws on a duplicate key,
                // which lands in the catch and returns false, so each key may be added only once
                // on any path.
                Dictionary<string, string> dicKeyValue4Bodys = new Dictionary<string, string>() 
                { 
                    {"clientId","CLIENT_ID_PLACEHOLDER"},
                    {"accessToken",accountInfoInDb.AccessToken},
                    {"openId",accountInfoInDb.UniqueKey}
                };
                // A build whose OEM code is JalvirexPublic sends an empty oemCode; any other build
                // sends the device's own OEM code as text.
                if (IVYPublishDefines._nVMSOemCode == VMSOemCode.JalvirexPublic)
                {
                    dicKeyValue4Bodys.Add("oemCode", "");
                }
                else
                {
                    dicKeyValue4Bodys.Add("oemCode", objDevInfoInDb.OemCode.ToString());
                }

                // The IPC and NVR services name the same data differently (macAddr/mac,
                // ipcUid/uid, username/user, deviceName/devName). No default case is needed
                // because other types already returned.
                switch (objDevFlagsFromVMS._nVMSDevType)
                {
                    case VMSDevType.VMS_DEV_IPC:
                        {
                            dicKeyValue4Bodys.Add("macAddr", objDevInfoInDb.Mac);
                            dicKeyValue4Bodys.Add("ipcUid", objDevInfoInDb.Uid);
                            dicKeyValue4Bodys.Add("productName", objDevInfoInDb.ProductName);
                            dicKeyValue4Bodys.Add("username", objDevInfoInDb.User);
                            dicKeyValue4Bodys.Add("deviceName", objDevInfoInDb.Name);
                            dicKeyValue4Bodys.Add("ipMediaPort", "88");
                            dicKeyValue4Bodys.Add("appVersion", objDevInfoInDb.FirmwareVersion);
                            dicKeyValue4Bodys.Add("sysVersion", objDevInfoInDb.HardwareVersion);
                            dicKeyValue4Bodys.Add("productType", "0");
                            dicKeyValue4Bodys.Add("deviceType", "0");
                            dicKeyValue4Bodys.Add("supportP2p", "1");
                            dicKeyValue4Bodys.Add("additionInfo", "");
                            dicKeyValue4Bodys.Add("hasusertag", "2");
                            // Ability flags become "1" or "0", taken from the device's ability
                            // object rather than the database record.
                            dicKeyValue4Bodys.Add("supportStore", objDevMInfo._objAbilities._bCloudStorageFlag ? "1" : "0");
                            dicKeyValue4Bodys.Add("supportRichMedia", objDevMInfo._objAbilities._bCloudRichMediaFlag ? "1" : "0");
                            dicKeyValue4Bodys.Add("appClientVersion", "iOS_3.9.3_10916");
                            dicKeyValue4Bodys.Add("ekv", "");
                            dicKeyValue4Bodys.Add("appOemCode", IVYPublishDefines._sVMSOEMCodeForCloud);
                        }
                        break;
                    case VMSDevType.VMS_DEV_NVR:
                        {
                            dicKeyValue4Bodys.Add("mac", objDevInfoInDb.Mac);
                            dicKeyValue4Bodys.Add("uid", objDevInfoInDb.Uid);
                            dicKeyValue4Bodys.Add("user", objDevInfoInDb.User);
                            dicKeyValue4Bodys.Add("devName", objDevInfoInDb.Name);
                            dicKeyValue4Bodys.Add("conType", "0");
                            dicKeyValue4Bodys.Add("devDesc", "");
                            // For NVRs, mediaType carries the channel count from the base infos as
                            // text.
                            dicKeyValue4Bodys.Add("mediaType", objDevMInfo._objBaseInfos.GetDevChannels().ToString());
                            dicKeyValue4Bodys.Add("version", "1.0.0.150109-PRD");
                            dicKeyValue4Bodys.Add("appOemCode", IVYPublishDefines._sVMSOEMCodeForCloud);
                        }
                        break;
                }
                
                // The password is added after the type-specific fields and is sent for both device
                // types in its encoded form.
                string sEncodedPwd = objDevMInfo._objBaseInfos.GetJalvirexEncodedPwd();
                dicKeyValue4Bodys.Add("password", sEncodedPwd);              

                //
                if (NetworkSetValidationRule.CheckNetURLRegex(objDevInfoInDb.IP, LanguageDefines._objDDNS.ToString(), false))
                {
                    dicKeyValue4Bodys.Add("ddns", objDevInfoInDb.IP);
                    switch (objDevFlagsFromVMS._nVMSDevType)
                    {
                        case VMSDevType.VMS_DEV_IPC:
                            {
                                dicKeyValue4Bodys.Add("ddnsPort", objDevInfoInDb.Port.ToString());
                            }
                            break;
                        case VMSDevType.VMS_DEV_NVR:
                            {
                                dicKeyValue4Bodys.Add("port", objDevInfoInDb.Port.ToString());
                            }
                            break;
                    }
                }
                else
                {
                    dicKeyValue4Bodys.Add("ip", objDevInfoInDb.IP);
                    switch (objDevFlagsFromVMS._nVMSDevType)
                    {
                        case VMSDevType.VMS_DEV_IPC:
                            {
                                dicKeyValue4Bodys.Add("ipPort", objDevInfoInDb.Port.ToString());
                            }
                            break;
                        case VMSDevType.VMS_DEV_NVR:
                            {
                                dicKeyValue4Bodys.Add("port", objDevInfoInDb.Port.ToString());
                            }
                            break;
                    }
                }

                //
                if (objDevFlagsFromVMS._bIsUploadCloudAtReset)
                {
                    dicKeyValue4Bodys.Add("jkacsqir", "21845");
                    dicKeyValue4Bodys.Add("sbvzggsw", StringHelper.GenerateMD5(objDevInfoInDb.Mac + "SIGN_SALT_PLACEHOLDER" + "21845"));
                    // The flag is cleared on the object from GetDevFlagsFromVMS before the request
                    // is sent, so it stays cleared even if the upload later fails.
                    objDevFlagsFromVMS._bIsUploadCloudAtReset = false;
                }
                else
                {
                    dicKeyValue4Bodys.Add("jkacsqir", "0");
                    dicKeyValue4Bodys.Add("sbvzggsw", StringHelper.GenerateMD5(objDevInfoInDb.Mac + "SIGN_SALT_PLACEHOLDER" + "0"));
                }

                //
                Exception ex;
                // Returns the response body as text. Failures are reported through ex and
                // sErrorMsg, and ex is not read afterwards.
                string sRequstResult = HttpWebSockHelper.HttpRequestContent(
                    bHttps, 
                    eHttpRequestType, 
                    sUploadNewBoundedHost,
                    dicKeyValue4Headers, 
                    dicKeyValue4Bodys, 
                    System.Text.Encoding.UTF8,
                    "application/x-www-form-urlencoded;charset=utf-8", 
                    out ex, 
                    out sErrorMsg);
                // An empty response is logged and returns false with nResult still 0, while
                // sErrorMsg keeps whatever the HTTP helper set.
                if (StringHelper.IsEmpty(ref sRequstResult))
                {
                    LogHelper.WriteDebugLog(nResult, LogWriteFilter._nWebDebugLog, objDevInfoInDb.DevMapUniqueKey, objDevFlagsFromVMS._nVMSDevType, "Cloud-call VMS-UploadNewBoundedDevToAccount none response");
                    return bRes;
                }

                dynamic objReturnResult = JsonConvert.DeserializeObject(sRequstResult);
                // AnalysisErrorCode fills nResult and sErrorMsg from the parsed reply. Either a
                // nonzero code or a missing data object counts as failure.
                CloudBusinessModule.AnalysisErrorCode(sService, ref objReturnResult, ref nResult, ref sErrorMsg);
                if (nResult != 0 || !(objReturnResult.data != null))
                {
                    LogHelper.WriteDebugLog(nResult, LogWriteFilter._nWebDebugLog, objDevInfoInDb.DevMapUniqueKey, objDevFlagsFromVMS._nVMSDevType, "VMS-UploadNewBound error");
                    return bRes;
                }

                //
                if((objReturnResult.data.id)!=null) 
                {
                    objDevInfoInDb.DevIDInCloud = (int)(objReturnResult.data.id);
                }
                
                bRes = true;
                LogHelper.WriteDebugLog(nResult, LogWriteFilter._nWebDebugLog, objDevInfoInDb.DevMapUniqueKey, objDevFlagsFromVMS._nVMSDevType, "VMS-UploadNewBound end");
            }
            catch (Exception ex)
            {
                // Malformed JSON, a duplicate body key or a failed cast all end here. The method
                // then returns false, and nResult and sErrorMsg keep the values they had at that
                // point.
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return bRes;
        }

        /// <summary>
        /// Updates the cloud record of an already registered device. Unlike the upload, any type
        /// other than IPC is handled as an NVR instead of being rejected, and success depends only
        /// on nResult being 0, not on a data object in the reply.
        /// </summary>
        public static bool ModifyDevAccount(ref DevBaseInfos objDevBaseInfo, out int nResult, out string sErrorMsg)
        {
            bool bRes = false;
            nResult = 0;
            sErrorMsg = string.Empty;
            try
            {
                AccountInfoInDb accountInfoInDb;
                if (!CloudBusinessModule.IsCanAccess(CloudUsageType.Device, out accountInfoInDb))
                {
                    return bRes;
                }
                string sService = string.Empty;

                // The default case sends every non-IPC type to the NVR update service, and the
                // later switches use the same split.
                switch (objDevBaseInfo._objDevFlagsFromVMS._nVMSDevType)
                {
                    case VMSDevType.VMS_DEV_IPC:
                        {
                            sService = "/gateway?service=user_ipc_setting_v2_0.update";
                        }
                        break;
                    default:
                        {
                            sService = "/gateway?service=user_nvr.update";
                        }
                        break;
                }

                //
                bool bHttps = true;
                string sRelativeURL = sService;
                HttpRequestType eHttpRequestType;
                string sModifyDevAccountHost = CloudHostUrlHelper.GetCloudApiHost(ref bHttps, false, sRelativeURL, out eHttpRequestType);

                //
                Dictionary<string, string> dicKeyValue4Headers = new Dictionary<string, string>();
                // The "id" field is DevIDInCloud as text, the value the upload stores from the
                // cloud reply; if it was never set, whatever the record holds is sent.
                Dictionary<string, string> dicKeyValue4Bodys = new Dictionary<string, string>() 
                { 
                    {"clientId","CLIENT_ID_PLACEHOLDER"},
                    {"accessToken", accountInfoInDb.AccessToken},
                    {"openId", accountInfoInDb.UniqueKey},
                    {"id",objDevBaseInfo._objInfoInDb.DevIDInCloud.ToString()}
                };

                // The update sends a smaller field set than the upload, covering only identity and
                // name fields, with no abilities, versions or OEM code.
                switch (objDevBaseInfo._objDevFlagsFromVMS._nVMSDevType)
                {
                    case VMSDevType.VMS_DEV_IPC:
                        {
                            dicKeyValue4Bodys.Add("macAddr", objDevBaseInfo._objInfoInDb.Mac);
                            dicKeyValue4Bodys.Add("ipcUid", objDevBaseInfo._objInfoInDb.Uid);
                            dicKeyValue4Bodys.Add("username", objDevBaseInfo._objInfoInDb.User);
                            dicKeyValue4Bodys.Add("deviceName", objDevBaseInfo._objInfoInDb.Name);
                        }
                        break;
                    default:
                        {
                            dicKeyValue4Bodys.Add("mac", objDevBaseInfo._objInfoInDb.Mac);
                            dicKeyValue4Bodys.Add("user", objDevBaseInfo._objInfoInDb.User);
                            dicKeyValue4Bodys.Add("devName", objDevBaseInfo._objInfoInDb.Name);
                        }
                        break;
                }

                //
                if (NetworkSetValidationRule.CheckNetURLRegex(objDevBaseInfo._objInfoInDb.IP, LanguageDefines._objDDNS.ToString(), false))
                {
                    dicKeyValue4Bodys.Add("ddns", objDevBaseInfo._objInfoInDb.IP);
                    switch (objDevBaseInfo._objDevFlagsFromVMS._nVMSDevType)
                    {
                        case VMSDevType.VMS_DEV_IPC:
                            {
                                dicKeyValue4Bodys.Add("ddnsPort", objDevBaseInfo._objInfoInDb.Port.ToString());
                            }
                            break;
                        default:
                            {
                                dicKeyValue4Bodys.Add("port", objDevBaseInfo._objInfoInDb.Port.ToString());
                            }
                            break;
                    }
                }
                else
                {
                    dicKeyValue4Bodys.Add("ip", objDevBaseInfo._objInfoInDb.IP);
                    switch (objDevBaseInfo._objDevFlagsFromVMS._nVMSDevType)
                    {
                        case VMSDevType.VMS_DEV_IPC:
                            {
                                dicKeyValue4Bodys.Add("ipPort", objDevBaseInfo._objInfoInDb.Port.ToString());
                            }
                            break;
                        default:
                            {
                                dicKeyValue4Bodys.Add("port", objDevBaseInfo._objInfoInDb.Port.ToString());
                            }
                            break;
                    }
                }

                //
                dicKeyValue4Bodys.Add("password", objDevBaseInfo.GetJalvirexEncodedPwd());

                //
                Exception ex;
                string sRequstResult = HttpWebSockHelper.HttpRequestContent(bHttps, eHttpRequestType, sModifyDevAccountHost,
                    dicKeyValue4Headers, dicKeyValue4Bodys, System.Text.Encoding.UTF8,
                    "application/x-www-form-urlencoded;charset=utf-8", out ex, out sErrorMsg);
                // Unlike the upload, these log calls pass no device key or type, only the code and
                // a message.
                if (StringHelper.IsEmpty(ref sRequstResult))
                {
                    LogHelper.WriteDebugLog(nResult, LogWriteFilter._nWebDebugLog, "Cloud-call VMS-ModifyDevAccount none response");
                    return bRes;
                }

                dynamic objReturnResult = JsonConvert.DeserializeObject(sRequstResult);
                CloudBusinessModule.AnalysisErrorCode(sService, ref objReturnResult, ref nResult, ref sErrorMsg);
                // Only the error code is checked; a success reply without a data object still
                // returns true.
                if (nResult != 0)
                {
                    LogHelper.WriteDebugLog(nResult, LogWriteFilter._nWebDebugLog, "VMS-ModifyDevAccount error");
                    return bRes;
                }

                bRes = true;
                LogHelper.WriteDebugLog(nResult, LogWriteFilter._nWebDebugLog, "VMS-ModifyDevAccount end");
            }
            catch (Exception ex)
            {
                // Any exception is handled here and leads to false, as in the upload.
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return bRes;
        }
    }
}
