/*
 * Three calls to the cloud API: a usage report queued on a delayed cloud task thread, a
 * synchronous UID migration lookup and a synchronous version check. Each builds a form-encoded
 * body for a host and request type from CloudHostUrlHelper, sends it through HttpWebSockHelper and
 * reads an errorCode field from the JSON reply. nErrorCode starts at 1, so a reply with no
 * errorCode counts as a failure. Exceptions go to ExceptionHelper.ExceptionParser and are not
 * rethrown. The version check cuts the release notes down to one language entry through
 * GetVMSUpgradeDescription.
 */
using CynoNia.Defines;
using CynoNia.Model.Http;
using CynoNia.Model.Log;
using CynoNia.Model.TaskDispatcher;
using CynoNia.Model.WinApi;
using EvraVia.Model.WebJobs;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Text;

namespace EvraVia.ViewsModule.WebModule
{
    class CommWebBusinessModule
    {
        /// <summary>
        /// Returns as soon as the task is queued; the request, the reply parsing and the logging
        /// all run later inside the lambda, so the caller never learns the outcome.
        /// </summary>
        public static void UploadVMSUseInfo(bool bIsVMSFirstUse, String sLanguage, String sComputerId, Int32 nDeviceNum, String sWinSysVersion, String sVMSVersion)
        {
            try
            {
                // Errors raised inside the lambda are caught by its own try block, because they
                // happen on the dispatcher's thread; the outer catch only covers queuing the task.
                ThreadQueueDispatcher.PushCloudDelayBusinessTask((int)VMSTaskType.CloudUploadVMSInfoTask, (out Boolean bIsNeedClearCurrentThreadTasks) =>
                {
                    // The out flag is always set to false here, before any work, so every exit
                    // from the lambda leaves it assigned.
                    bIsNeedClearCurrentThreadTasks = false;
                    try
                    {
                        // Starting at 1 means a reply that has no errorCode field is logged as an
                        // error rather than as success.
                        Int32 nErrorCode = 1;
                        Boolean bIsUseHttps = false;
                        // bIsUseHttps is passed by ref, so the helper may change the scheme chosen
                        // here before it is used in the request.
                        String sCloudApiHost = CloudHostUrlHelper.GetCloudApiHost(ref bIsUseHttps, false, "/fcmall/vmsDataStatistics", out HttpRequestType httpRequestType);
                        Dictionary<String, String> dicHeaders = new Dictionary<String, String>();
                        Dictionary<String, String> dicBodyes = new Dictionary<String, String>
                        {
                            { "language", sLanguage },
                            { "computerId", sComputerId },
                            { "deviceNum", nDeviceNum.ToString() },
                            { "windowsVersion", sWinSysVersion },
                            { "vmsVersion", sVMSVersion }
                        };
                        // Exactly one of install=1 or signIn=1 is added, which tells the
                        // statistics call whether this is a first install or a later start.
                        if (bIsVMSFirstUse)
                        {
                            dicBodyes.Add("install", "1");
                        }
                        else
                        {
                            dicBodyes.Add("signIn", "1");
                        }
                        String sRetString = HttpWebSockHelper.HttpRequestContent(bIsUseHttps,
                            httpRequestType, sCloudApiHost, dicHeaders, dicBodyes, Encoding.UTF8, "application/x-www-form-urlencoded;charset=utf-8",
                            out Exception outHttpException, out String _);
                        if (StringHelper.IsEmpty(ref sRetString))
                        {
                            LogHelper.WriteLog(nErrorCode, $"Cloud-call VMS-UseInfo none response");
                            return;
                        }
                        dynamic dynamicRetMsg = JsonConvert.DeserializeObject<dynamic>(sRetString);
                        // A numeric string is converted, so {"errorCode":"0"} gives 0 and logs the
                        // end message, while "1003" logs an error. An empty string also counts as
                        // 0, and non-numeric text throws into the lambda's catch.
                        if (dynamicRetMsg != null && dynamicRetMsg.errorCode != null)
                        {
                            String sErrorCode = dynamicRetMsg.errorCode;
                            nErrorCode = sErrorCode.Length > 0 ? Convert.ToInt32(sErrorCode) : 0;
                        }
                        if (nErrorCode != 0)
                        {
                            LogHelper.WriteLog(nErrorCode, $"VMS-UseInfo error");
                            return;
                        }
                        LogHelper.WriteLog(nErrorCode, $"VMS-UseInfo end");
                    }
                    catch (Exception e)
                    {
                        CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref e, true);
                    }
                });
            }
            catch (Exception e)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref e, true);
            }
        }
        /// <summary>
        /// Runs synchronously. The outputs are set to false/false/"" first, so every early return
        /// or caught exception leaves them at those defaults.
        /// </summary>
        public static void CheckNewUID(String sOldUID, out Boolean bIsDetectedNewUID, out String sNewUID, out Boolean bIsCloudReturn)
        {
            bIsCloudReturn = false;
            bIsDetectedNewUID = false;
            sNewUID = "";
            try
            {
                Int32 nErrorCode = 1;
                Boolean bIsUseHttps = true;
                // Unlike the usage report, this call starts with HTTPS requested, and the helper
                // may still change it through the ref argument.
                String sCloudApiHost = CloudHostUrlHelper.GetCloudApiHost(ref bIsUseHttps, true, "/gateway?service=tutkMigrate.getMigratedUidForVMS", out HttpRequestType httpRequestType);
                // The same timestamp is sent in the body and hashed with the old UID. For UID
                // "ABC" and timestamp 1700000000, sign is the MD5 of "ABC1700000000", so the
                // server can recompute it from the two fields.
                UInt64 nCurTimes1970Secs = TimeHelper.TransformTimeTo1970Secs(DateTime.UtcNow);
                String sSignKeys = sOldUID + nCurTimes1970Secs.ToString();
                sSignKeys = StringHelper.GenerateMD5(sSignKeys);
                Dictionary<String, String> dicHeaders = new Dictionary<String, String>();
                Dictionary<String, String> dicBodyes = new Dictionary<String, String>
                {
                    { "oldUid", sOldUID },
                    { "sign", sSignKeys },
                    { "timestamp", nCurTimes1970Secs.ToString() }
                };
                String sRetString = HttpWebSockHelper.HttpRequestContent(bIsUseHttps,
                    httpRequestType, sCloudApiHost, dicHeaders, dicBodyes, Encoding.UTF8, "application/x-www-form-urlencoded;charset=utf-8",
                    out Exception outHttpException, out String _);
                if (StringHelper.IsEmpty(ref sRetString))
                {
                    LogHelper.WriteLog(nErrorCode, $"Cloud-call UID Interface error");
                    return;
                }
                // Set before parsing, so a reply that later turns out to be an error or empty of
                // data still reports that the cloud answered.
                bIsCloudReturn = true;
                dynamic dynamicRetMsg = JsonConvert.DeserializeObject<dynamic>(sRetString);
                if (dynamicRetMsg == null)
                {
                    return;
                }
                if (dynamicRetMsg.errorCode != null)
                {
                    String sErrorCode = dynamicRetMsg.errorCode;
                    // failureDetails is optional in the reply; "" keeps the log call from
                    // receiving null.
                    String sTmp = dynamicRetMsg.failureDetails ?? "";
                    nErrorCode = sErrorCode.Length > 0 ? Convert.ToInt32(sErrorCode) : 0;
                    LogHelper.WriteLog(nErrorCode, "Upgrade UID: ", sTmp);
                }
                // A success code with no data object means no migration information, so the
                // outputs keep their defaults.
                if (nErrorCode != 0 || dynamicRetMsg.data == null)
                {
                    return;
                }
                Int32 nStatus = 0;
                JArray arrayRetJson = null;
                if (StringHelper.ParseDynamicToJArray(dynamicRetMsg.data, out arrayRetJson) == false)
                {
                    return;
                }
                // Only the first array element is read. An empty array throws on index 0 and ends
                // in the catch, leaving the outputs at defaults.
                if (arrayRetJson[0]["status"] != null)
                {
                    nStatus = (Int32)arrayRetJson[0]["status"];
                }
                if (arrayRetJson[0]["migratedUid"] != null)
                {
                    // sNewUID can be filled even when status is not 1, so callers should rely on
                    // bIsDetectedNewUID rather than on sNewUID being non-empty.
                    sNewUID = (String)arrayRetJson[0]["migratedUid"];
                }
                if (nStatus == 1 && sNewUID != null && sNewUID.Length > 0)
                {
                    bIsDetectedNewUID = true;
                }
                LogHelper.WriteLog(nErrorCode, "status:", nStatus, "New UID: ", sNewUID);
            }
            catch (Exception e)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref e, true);
            }
        }
        public static Boolean CheckNUpdateVMS(String sAppVersion, out Boolean bIsDetectedNewVersion, out String sCloudVersioin, out String sCloudVMSDescription, out String sDownloadUrl, out Boolean bIsForceToUpgrade)
        {
            bIsForceToUpgrade = false;
            sDownloadUrl = "";
            sCloudVersioin = "";
            sCloudVMSDescription = "";
            bIsDetectedNewVersion = false;
            try
            {
                Int32 nErrorCode = 1;
                String[] sVersion = sAppVersion.Split(new Char[] { '.' });
                String sLatestVersion = "";
                String sVersion_Last = "";
                // Passing an empty array to StringHelper.IsEmpty stops the check before any
                // request is made.
                if (StringHelper.IsEmpty(ref sVersion))
                {
                    return false;
                }
                // Clamps the index so that a one-part version such as "45" uses its only element.
                Int32 nLastVersion = sVersion.Length - 1;
                if (nLastVersion < 0)
                {
                    nLastVersion = 0;
                }
                sVersion_Last = sVersion[nLastVersion];
                // The package name sent as pkName comes from the publish definitions; without one
                // there is nothing to ask the server about.
                if (!IVYPublishDefines.GetVMSUpdateName(out String sVMSUpdateName))
                {
                    return false;
                }
                Boolean bIsUseHttps = false;
                String sCloudApiHost = CloudHostUrlHelper.GetCloudApiHost(ref bIsUseHttps, true, "/gateway?service=software-version.getNewVersion", out HttpRequestType httpRequestType);
                Dictionary<String, String> dicHeaders = new Dictionary<String, String>();
                Dictionary<String, String> dicBodyes = new Dictionary<String, String>
                {
                    { "pkName", sVMSUpdateName },
                    { "platformId", "0" }
                };
                String sRetString = HttpWebSockHelper.HttpRequestContent(bIsUseHttps,
                    httpRequestType, sCloudApiHost, dicHeaders, dicBodyes, Encoding.UTF8, "application/x-www-form-urlencoded;charset=utf-8",
                    out Exception outHttpException, out String _);
                if (StringHelper.IsEmpty(ref sRetString))
                {
                    LogHelper.WriteLog(nErrorCode, $"Cloud-call VMS-Version none response");
                    return false;
                }
                dynamic dynamicRetMsg = JsonConvert.DeserializeObject<dynamic>(sRetString);
                if (dynamicRetMsg == null)
                {
                    return false;
                }
                if (dynamicRetMsg.errorCode != null)
                {
                    String sErrorCode = dynamicRetMsg.errorCode;
                    nErrorCode = sErrorCode.Length > 0 ? Convert.ToInt32(sErrorCode) : 0;
                }
                if (nErrorCode != 0)
                {
                    return false;
                }
                String sDescription = "";
                // With no data object, control leaves the try block and reaches the final return
                // false.
                if (dynamicRetMsg.data != null)
                {
                    dynamic dynamicData = dynamicRetMsg.data;
                    Int32 nForce = 0;
                    if (dynamicData.name != null)
                    {
                        String sCloudName = dynamicData.name;
                    }
                    if (dynamicData.pkName != null)
                    {
                        String sCloudPkName = dynamicData.pkName;
                    }
                    if (dynamicData.version != null)
                    {
                        sCloudVersioin = dynamicData.version;
                    }
                    if (dynamicData.buildCode != null)
                    {
                        sLatestVersion = dynamicData.buildCode;
                    }
                    if (dynamicData.description != null)
                    {
                        sDescription = dynamicData.description;
                    }
                    if (dynamicData.downPath != null)
                    {
                        sDownloadUrl = dynamicData.downPath;
                    }
                    if (dynamicData.forceUpgrade != null)
                    {
                        nForce = dynamicData.forceUpgrade;
                    }
                    bIsForceToUpgrade = (nForce != 0);
                    // A non-numeric buildCode or version part throws into the catch and returns
                    // false. The version, download URL and force flag assigned above stay set on
                    // the out parameters.
                    if (sLatestVersion != null && Convert.ToInt32(sLatestVersion) > Convert.ToInt32(sVersion_Last))
                    {
                        bIsDetectedNewVersion = true;
                    }
                    // Turns the two-character text \n sent by the server into real line breaks.
                    if (sDescription.Contains("\\n"))
                    {
                        sDescription = sDescription.Replace("\\n", "\n");
                    }
                    // A '[' is taken to mean the description is JSON with per-language entries. If
                    // no key matches a supported language, sDescription keeps the whole JSON text.
                    // For [{"en":"Fixes"},{"zh-cn":"..."}] the "en" entry matches first and the
                    // result is "Fixes".
                    if (sDescription.Contains("["))
                    {
                        dynamic dynamicDescriptions = JsonConvert.DeserializeObject<dynamic>(sDescription);
                        if (dynamicDescriptions == null)
                        {
                            return false;
                        }
                        // The entries are the properties of a JSON object, or the properties of
                        // each object inside a JSON array, checked in order.
                        JToken tokenDescriptions = (JToken)dynamicDescriptions;
                        foreach (JProperty kv in tokenDescriptions.Type == JTokenType.Array ? tokenDescriptions.Children<JObject>().Properties() : tokenDescriptions.Children<JProperty>())
                        {
                            if (GetVMSUpgradeDescription(kv.Name, kv.Value.ToString(), ref sDescription))
                            {
                                break;
                            }
                        }
                    }
                    else
                    {
                        // Flattens a single {"key":"text"} pair by removing braces and quotes,
                        // then splits at the first colon: {"en":"Bug fixes"} becomes head "en" and
                        // tail "Bug fixes". Text with no colon makes Substring throw, which
                        // returns false through the catch.
                        sDescription = sDescription.Replace("{", String.Empty);
                        sDescription = sDescription.Replace("}", String.Empty);
                        sDescription = sDescription.Replace("\"", String.Empty);
                        String sHead = sDescription.Substring(0, sDescription.IndexOf(':'));
                        String sTail = sDescription.Substring(sDescription.IndexOf(':') + 1);
                        if (!GetVMSUpgradeDescription(sHead, sTail, ref sDescription))
                        {
                            // An unsupported language key replaces the text with the built-in
                            // localized upgrade message.
                            sDescription = LanguageDefines._objUpgrade.ToString();
                        }
                    }
                    sCloudVMSDescription = sDescription;
                    return true;
                }
            }
            catch (Exception e)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref e, true);
            }
            return false;
        }
        /// <summary>
        /// Lower-cases the key and checks it against the supported language codes. On a match it
        /// copies sTail into sTmpDescription and returns true; otherwise it leaves sTmpDescription
        /// unchanged and returns false.
        /// </summary>
        private static Boolean GetVMSUpgradeDescription(String sHead, String sTail, ref String sTmpDescription)
        {
            Boolean bRet = false;
            try
            {
                sHead = sHead.ToLower();
                if (StringHelper.Compare(sHead, LanguageString.Language_En, true) || StringHelper.Compare(sHead, LanguageString.Language_Nl, true) || StringHelper.Compare(sHead, LanguageString.Language_Pl, true) || StringHelper.Compare(sHead, LanguageString.Language_It, true) || StringHelper.Compare(sHead, LanguageString.Language_De, true) || StringHelper.Compare(sHead, LanguageString.Language_Fr, true) || StringHelper.Compare(sHead, LanguageString.Language_Es, true) || StringHelper.Compare(sHead, LanguageString.Language_Ar, true))
                {
                    sTmpDescription = sTail;
                    bRet = true;
                }
                else if (StringHelper.Compare(sHead, LanguageString.Language_Zh, true) || StringHelper.Compare(sHead, LanguageString.Language_ZhCHS, true) || StringHelper.Contains(sHead, "zh-", StringComparison.OrdinalIgnoreCase))
                {
                    // Besides the two listed Chinese codes, any key containing "zh-", such as
                    // "zh-tw", also matches.
                    sTmpDescription = sTail;
                    bRet = true;
                }
            }
            catch (Exception e)
            {
                // A failure here, for example a null key, is logged and reported as no match.
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref e, true);
            }
            return bRet;
        }
    }
}
