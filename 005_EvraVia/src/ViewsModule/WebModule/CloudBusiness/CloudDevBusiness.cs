/*
 * Calls the cloud gateway and the smart-AI service for devices on the signed-in cloud account: it
 * reads and toggles smart-AI switches, manages RTMP push configurations, wakes low-power devices
 * and activates grants. Each request method checks that the account may use the service, resolves
 * host and request type from a relative path, sends a UTF-8 form body, and returns false on an
 * empty reply or any exception. GetDevSmartAIIniteStatus fills the static MAC-to-status map that
 * CheckSmartAICloudService and CheckInitSmartAISwitches read, so it must run first for them to
 * act. Wake-ups go through a shared uid queue and per-device task queues and are sent later by a
 * worker callback.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using Newtonsoft.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Text;
using VMSDatabase.Model.Database;

using CynoNia.Defines;
using CynoNia.SDK;
using CynoNia.Model.Log;
using CynoNia.Model.Wins;
using CynoNia.Model.Http;
using CynoNia.Model.WinApi;
using CynoNia.Model.TaskDispatcher;


using EvraVia.Views.MainWindowSplitDesign;

using EvraVia.Model.WebJobs;
using CloudDefines = CynoNia.Defines.CloudDefines;

namespace EvraVia.ViewsModule.WebModule.CloudBusiness
{
    internal partial class CloudDevBusiness
    {
        #region Member Variables

        /// <summary>
        /// Device uids waiting for a wake-up request. WakeupLowPowerDeviceBusiness enqueues one uid
        /// per scheduled task and WakeupLowPowerDeviceBusinessSync dequeues one per run, so the
        /// order is first-in first-out across all devices. It is created on the first wake-up.
        /// </summary>
        private static ConcurrentQueue<string> _queueAboutToWakeupDevMacs;
        /// <summary>
        /// One task queue per device uid. It is created on that uid's first wake-up and reused
        /// afterwards, since nothing in this file removes an entry.
        /// </summary>
        private static ConcurrentDictionary<string, ThreadQueueCommonLazyInstance> _dicDevWakeupTasks;
        /// <summary>
        /// The latest smart-AI switch status per device MAC as returned by the cloud.
        /// GetDevSmartAIIniteStatus fills it and CheckInitSmartAISwitches reads it; that method
        /// returns false while the map is null or empty.
        /// </summary>
        private static ConcurrentDictionary<string, CloudDefines.SmartAIInitStatusDataItem> _dicDevMacToSmartAIInitStatus;
        #endregion

        #region Member Functions
        /// <summary>
        /// Downloads the smart-AI switch state of every device on the account and merges it into
        /// _dicDevMacToSmartAIInitStatus, keyed by MAC. It returns true once a parsed reply has
        /// been merged, even if no entry was usable. It returns false when the account lacks
        /// smart-AI access, the reply is empty, the JSON is invalid (the parse throws and is
        /// caught), or the parsed object has no data list.
        /// </summary>
        internal static bool GetDevSmartAIIniteStatus()
        {
            bool isSucceeded = false;
            try
            {
                AccountInfoInDb objIVYCloudAccount;
                if (!CloudBusinessModule.IsCanAccess(CloudUsageType.VMSSmartAIService, out objIVYCloudAccount))
                    return isSucceeded;

                // GetCloudApiHost takes the HTTPS flag by ref and returns the full host together
                // with the request type, so the request below uses whatever it hands back rather
                // than these starting values.
                bool bIsUseHttps = true;
                bool bIsUseGetApiNotPostApi = true;

                // The service name travels in the query string, so the format call yields
                // /gateway?service=function_switch.get_all_smart_switch.
                string sCloudApiTmpUrl = string.Format("/gateway?service={0}","function_switch.get_all_smart_switch");

                HttpRequestType eHttpRequestType;

                string sCloudApiHost = CloudHostUrlHelper.GetCloudApiHost(ref bIsUseHttps,
                                                                          bIsUseGetApiNotPostApi,
                                                                          sCloudApiTmpUrl,
                                                                          out eHttpRequestType);

                Dictionary<string, string> dicHttpHeader = new Dictionary<string, string>();
                // These fields identify the caller: the account's access token, its unique key
                // sent as openId, and the client version. exceptionInfo is sent as an empty value.
                Dictionary<string, string> dicHttpContent = new Dictionary<string, string>()
                                            {
                                                {"clientId",        "YOUR_CLIENT_ID"                             },
                                                {"accessToken",     objIVYCloudAccount.AccessToken        },
                                                {"openId",          objIVYCloudAccount.UniqueKey              },
                                                {"exceptionInfo",   ""                                           },
                                                {"appClientVersion",LocalConfigHelper._VMSVersion                }
                                            };

                // The call gets a UTF-8 body with a form-urlencoded content type. Only the
                // returned body string is examined below.
                string sHttpReturn = HttpWebSockHelper.HttpRequestContent(bIsUseHttps,
                                                                          eHttpRequestType,
                                                                          sCloudApiHost,
                                                                          dicHttpHeader,
                                                                          dicHttpContent,
                                                                          Encoding.UTF8,
                                                                          "application/x-www-form-urlencoded;charset=utf-8",
                                                                          out Exception eException,
                                                                          out string sErrorMessage);
                // An empty reply, as judged by StringHelper.IsEmpty, is logged at info level under
                // the web debug filter and reported as false without touching the cached map.
                if (StringHelper.IsEmpty(ref sHttpReturn))
                {
                    LogHelper.WriteDebugLog(LogLevel.IVY_INFO,
                                               LogWriteFilter._nWebDebugLog, "Cloud-call VMS-GetDevSmartAIIniteStatus none response");
                    return isSucceeded;
                }

                CloudDefines.SmartAIInitStatus objSmartAIInitStatus = JsonConvert.DeserializeObject<CloudDefines.SmartAIInitStatus>(sHttpReturn);
                // A reply that parses but has no data list leaves the cached map unchanged and
                // yields false.
                if (objSmartAIInitStatus == null || objSmartAIInitStatus.data == null)
                    return isSucceeded;

                // The shared map is created on the first reply that gets this far. Later calls
                // merge into the same instance.
                if (_dicDevMacToSmartAIInitStatus == null)
                {
                    _dicDevMacToSmartAIInitStatus = new ConcurrentDictionary<string, CloudDefines.SmartAIInitStatusDataItem>();
                }
                if (_dicDevMacToSmartAIInitStatus == null)
                    return isSucceeded;
                // In the merge loop an empty MAC is skipped, a new MAC is added and a known MAC is
                // overwritten, so when a reply holds two entries for one MAC the later one wins.
                // This method never removes entries, so a device missing from a newer reply keeps
                // its older status.
                foreach (var item in objSmartAIInitStatus.data)
                {
                    try
                    {
                        string sDevMac = item.mac;
                        if (StringHelper.IsEmpty(ref sDevMac))
                            continue;

                        if (!_dicDevMacToSmartAIInitStatus.ContainsKey(item.mac))
                        {
                            _dicDevMacToSmartAIInitStatus.TryAdd(item.mac, item);
                        }
                        else
                        {
                            _dicDevMacToSmartAIInitStatus[item.mac] = item;
                        }
                    }
                    catch (Exception exception)
                    {
                        // A failing entry, for example a null item whose mac read throws, is
                        // reported here and the loop goes on with the next entry.
                        ExceptionHelper.ExceptionParser(false, ref exception);
                    }
                }

                // Success means the data list was walked, whatever number of entries it accepted.
                isSucceeded = true;
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception);
            }

            return isSucceeded;
        }

        /// <summary>
        /// Walks the devices related to the account and handles the first one whose VMS device type
        /// is NONE, that is not flagged as shared, and that has the smart-AI plan order flag. For
        /// that device CheckInitSmartAISwitches enables any switch the cache reports as
        /// uninitialized. At most one device is handled per call.
        /// </summary>
        public static void CheckSmartAICloudService()
        {
            try
            {
                // The expand bar view supplies this map of account-related keys to device
                // operation infos. A null or empty map means there is nothing to check.
                ConcurrentDictionary<string, DevSimpleOperateInfos> dicDevInfos = VMSExpandBarView.GetAccountRelatedCommKeyToUniqueKeys();
                if (dicDevInfos == null || dicDevInfos.Count <= 0)
                {
                    return;
                }
                // Both locals are reused across iterations. Each iteration overwrites them before
                // use.
                string sDevUniqueKey = string.Empty;
                DeviceInfo objDevInfo = null;

                // Each filter below moves on to the next entry when it fails: no value, no mapped
                // unique key, no device found for that key, a VMS device type other than NONE, a
                // shared device, or no smart-AI plan order.
                foreach (KeyValuePair<string, DevSimpleOperateInfos> item in dicDevInfos)
                {
                    try
                    {
                        if (item.Value == null)
                            continue;

                        sDevUniqueKey = item.Value.DevMapUniqueKey;
                        if (StringHelper.IsEmpty(ref sDevUniqueKey))
                            continue;

                        // The device is looked up by its mapped unique key, and
                        // CheckDevInfoNotNull must accept the result before its base infos are
                        // read.
                        objDevInfo = CyvaRia.SDKHelper.DeviceInfosModule.FindDevice(sDevUniqueKey);
                        if (!DeviceInfo.CheckDevInfoNotNull(ref objDevInfo))
                            continue;

                        if (objDevInfo._objBaseInfos._objDevFlagsFromVMS._nVMSDevType != VMSDevType.NONE)
                            continue;

                        if (objDevInfo._objBaseInfos._objDevFlagsFromCloud._bIsSharedDev)
                            continue;

                        if (!objDevInfo._objBaseInfos._objDevFlagsFromCloud._bHasSmartAIPlanOrder)
                            continue;

                        // The out status item is discarded. CheckInitSmartAISwitches catches its
                        // own exceptions, so the break is reached after the call whatever it
                        // returns, and later devices wait for the next call.
                        CheckInitSmartAISwitches(ref objDevInfo._objBaseInfos,out _);
                        break;
                    }
                    catch (Exception exception)
                    {
                        ExceptionHelper.ExceptionParser(false, ref exception);
                    }
                }
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception);
            }
        }
        /// <summary>
        /// Finds the device's MAC in the cached switch map. If any of its switches has initialized
        /// other than 1, it sends one enable request that names every switch of that device. It
        /// returns true when nothing needs initializing, including when the MAC is absent, and once
        /// SetDevSmartAIStatus has been called. It returns false when device info or the cache is
        /// missing, or on exception. The out item is the matched cache entry, or null.
        /// </summary>
        public static bool CheckInitSmartAISwitches(ref DevBaseInfos objDevBaseInfos,out CloudDefines.SmartAIInitStatusDataItem objSmartAIInitStatusDataItem)
        {
            bool isSucceeded = false;
            objSmartAIInitStatusDataItem = null;
            try
            {
                // The cache must already hold data from GetDevSmartAIIniteStatus. Otherwise the
                // method returns false before any scan.
                if (objDevBaseInfos == null || !DevBaseInfos.CheckDevInfoNotNull(ref objDevBaseInfos)
                    || _dicDevMacToSmartAIInitStatus == null || _dicDevMacToSmartAIInitStatus.Count <= 0)
                    return isSucceeded;

                bool bSwitchesNeedInit = false;

                // The device MAC from its database record is compared against each cache key.
                string sDevMac = objDevBaseInfos._objInfoInDb.Mac;
                string sFuncMac = string.Empty;

                List<string> listToInitSwitches = null;
                string sAllSwitchesName = string.Empty;
                // The scan runs over the cached entries, comparing each non-empty key with the
                // device MAC through StringHelper.Compare. The break below ends the scan at the
                // first match.
                foreach (var item in _dicDevMacToSmartAIInitStatus)
                {
                    string sTmpDevMac = item.Key;
                    if (!StringHelper.IsEmpty(ref sTmpDevMac))
                    {
                        sFuncMac = item.Key;
                        if (StringHelper.Compare(sDevMac, sFuncMac))
                        {
                            objSmartAIInitStatusDataItem = item.Value;
                            // This loop throws if the matched entry has a null switches list. The
                            // outer catch reports that and the method returns false.
                            foreach (var itemSwitch in item.Value.switches)
                            {
                                try
                                {
                                    // The name list collects every switch, initialized or not. For
                                    // switches A (initialized 1) and B (initialized 0) it becomes
                                    // "A,B", and only B marks the device as needing
                                    // initialization.
                                    if (sAllSwitchesName.Length > 0)
                                        sAllSwitchesName += ",";
                                    sAllSwitchesName += itemSwitch.switchName;

                                    // A value of exactly 1 counts as initialized. Any other value,
                                    // such as 0, counts as needing initialization.
                                    if (itemSwitch.initialized == 1)
                                        continue;

                                    if (listToInitSwitches == null)
                                    {
                                        listToInitSwitches = new List<string>();
                                    }
                                    listToInitSwitches.Add(itemSwitch.switchName);

                                    bSwitchesNeedInit = true;
                                }
                                catch (Exception exception)
                                {
                                    ExceptionHelper.ExceptionParser(false, ref exception);
                                }
                            }
                            // Only one cache entry can match, so scanning stops after its switches
                            // are processed.
                            break;
                        }
                    }
                }
                // With every switch initialized, or no matching MAC, nothing is sent and the check
                // counts as successful.
                if (!bSwitchesNeedInit)
                    return true;

                // One request carries the whole comma-joined name list. fromUser goes out as 0
                // because bIsCallByUser is false.
                SetDevSmartAIStatus(bIsEnableSwitch: true, bIsCallByUser:false, sAllSwitchesName, ref objDevBaseInfos);

                isSucceeded = true;
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception);
            }
            return isSucceeded;
        }


        /// <summary>
        /// Asks the smart-AI service for the switch state of one device MAC and returns the parsed
        /// reply through the out parameter. It returns true whenever a non-empty reply arrives,
        /// even if the parse yields null. It returns false when smart-AI access is denied, the user
        /// tag is still needed after a refresh, the reply is empty, or on exception, which covers
        /// invalid JSON.
        /// </summary>
        public static bool GetDevSmartAIStatus(string sDevMac, out CloudDefines.SmartAISwitchStatus objSmartAISwitchStatus)
        {
            bool isSucceeded = false;
            objSmartAISwitchStatus = null;
            try
            {
                AccountInfoInDb objIVYCloudAccount;
                if (!CloudBusinessModule.IsCanAccess(CloudUsageType.VMSSmartAIService, out objIVYCloudAccount))
                    return isSucceeded;

                string sIVYUserTag = string.Empty;
                // When IsNeedGetPushServerInfo returns true, GetPushSrvInfo runs once and the
                // check repeats. A second true aborts with false. The tag sent below is the value
                // the last check wrote to sIVYUserTag.
                if (CloudHostUrlHelper.IsNeedGetPushServerInfo(out sIVYUserTag))
                {
                    int nPushSrvFlag;
                    string sPushLocalTag;
                    CloudCommBusiness.GetPushSrvInfo(out nPushSrvFlag, out sPushLocalTag);

                    if (CloudHostUrlHelper.IsNeedGetPushServerInfo(out sIVYUserTag))
                        return isSucceeded;
                }

                bool bIsUseHttps = true;
                bool bIsUseGetApiNotPostApi = true;

                // Smart-AI paths are resolved with GetSmartAIApiHost, not GetCloudApiHost, which
                // the gateway calls in this file use.
                string sCloudApiTmpUrl = "/rekognition/smart_service/query_switch_status";

                HttpRequestType eHttpRequestType;

                string sCloudApiHost = CloudHostUrlHelper.GetSmartAIApiHost(ref bIsUseHttps,
                                                                            bIsUseGetApiNotPostApi,
                                                                            sCloudApiTmpUrl,
                                                                            out eHttpRequestType);

                Dictionary<string, string> dicHttpHeader = new Dictionary<string, string>();
                // Only the user tag and the MAC are sent. This request carries no account token.
                Dictionary<string, string> dicHttpContent = new Dictionary<string, string>()
                                            {
                                                {"userTag",     sIVYUserTag           },
                                                {"mac",         sDevMac               }
                                            };

                // The same form-encoded UTF-8 request helper is used as for the gateway calls.
                string sHttpReturn = HttpWebSockHelper.HttpRequestContent(bIsUseHttps,
                                                                          eHttpRequestType,
                                                                          sCloudApiHost,
                                                                          dicHttpHeader,
                                                                          dicHttpContent,
                                                                          Encoding.UTF8,
                                                                          "application/x-www-form-urlencoded;charset=utf-8",
                                                                          out Exception eException,
                                                                          out string sErrorMessage);
                if (StringHelper.IsEmpty(ref sHttpReturn))
                {
                    LogHelper.WriteDebugLog(LogLevel.IVY_INFO,
                                               LogWriteFilter._nWebDebugLog, "Cloud-call VMS-GetDevSmartAIStatus none response");
                    return isSucceeded;
                }

                // The body is parsed without reading any error code in it, so a reply that reports
                // an error still returns true. The caller must inspect the returned object.
                objSmartAISwitchStatus = JsonConvert.DeserializeObject<CloudDefines.SmartAISwitchStatus>(sHttpReturn);

                isSucceeded = true;
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception);
            }

            return isSucceeded;
        }
        /// <summary>
        /// Sends one update to the smart-AI service that enables or disables the named switch, or a
        /// comma-separated list of switches, for the device's MAC. It uses the same user-tag
        /// refresh as GetDevSmartAIStatus. It returns true for any non-empty reply without
        /// inspecting its content.
        /// </summary>
        public static bool SetDevSmartAIStatus(bool bIsEnableSwitch,bool bIsCallByUser, string sSwitchName, ref DevBaseInfos objDevBaseInfos)
        {
            bool isSucceeded = false;
            try
            {
                AccountInfoInDb objIVYCloudAccount;
                if (!CloudBusinessModule.IsCanAccess(CloudUsageType.VMSSmartAIService, out objIVYCloudAccount))
                    return isSucceeded;

                string sIVYUserTag = string.Empty;
                if (CloudHostUrlHelper.IsNeedGetPushServerInfo(out sIVYUserTag))
                {
                    int nPushSrvFlag;
                    string sPushLocalTag;
                    CloudCommBusiness.GetPushSrvInfo(out nPushSrvFlag, out sPushLocalTag);

                    if (CloudHostUrlHelper.IsNeedGetPushServerInfo(out sIVYUserTag))
                        return isSucceeded;
                }

                bool bIsUseHttps = true;
                // False asks GetSmartAIApiHost for the non-GET variant of the API, unlike the
                // query call above.
                bool bIsUseGetApiNotPostApi = false;

                string sCloudApiTmpUrl = "/rekognition/smart_service/update_switch_status";

                HttpRequestType eHttpRequestType;

                string sCloudApiHost = CloudHostUrlHelper.GetSmartAIApiHost(ref bIsUseHttps,
                                                                            bIsUseGetApiNotPostApi,
                                                                            sCloudApiTmpUrl,
                                                                            out eHttpRequestType);

                Dictionary<string, string> dicHttpHeader = new Dictionary<string, string>();
                // Booleans go out as "1" or "0". An automatic enable from CheckInitSmartAISwitches
                // therefore sends enable=1 and fromUser=0. oemCode comes from
                // IVYPublishDefines._sVMSOEMCodeForCloud.
                Dictionary<string, string> dicHttpContent = new Dictionary<string, string>()
                                            {
                                                {"userTag",     sIVYUserTag                            },
                                                {"mac",         objDevBaseInfos._objInfoInDb.Mac       },
                                                {"oemCode",     IVYPublishDefines._sVMSOEMCodeForCloud },
                                                {"switchName",  sSwitchName                            },
                                                {"enable",      bIsEnableSwitch?"1":"0"                },
                                                {"fromUser",    bIsCallByUser ?"1":"0"                 }
                                            };

                string sHttpReturn = HttpWebSockHelper.HttpRequestContent(bIsUseHttps,
                                                                          eHttpRequestType,
                                                                          sCloudApiHost,
                                                                          dicHttpHeader,
                                                                          dicHttpContent,
                                                                          Encoding.UTF8,
                                                                          "application/x-www-form-urlencoded;charset=utf-8",
                                                                          out Exception eException,
                                                                          out string sErrorMessage);
                if (StringHelper.IsEmpty(ref sHttpReturn))
                {
                    LogHelper.WriteDebugLog(LogLevel.IVY_INFO,
                                               LogWriteFilter._nWebDebugLog, "Cloud-call VMS-GetDevSmartAIStatus none response");
                    return isSucceeded;
                }

                // Any non-empty reply counts as success.
                isSucceeded = true;
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception);
            }

            return isSucceeded;
        }
        /// <summary>
        /// Saves an RTMP push configuration for the device on the cloud gateway, including an id
        /// only when a usable one is given. nResult starts at 1 and
        /// CloudBusinessModule.AnalysisErrorCode sets it from the reply, and sErrorMsg receives any
        /// message it extracts. The method returns true only when that code is 0. A denied access
        /// check or an empty reply leaves nResult at 1 and returns false.
        /// </summary>
        public static bool SetDevRTMPConfig(string sRTMPConfigId, string sRTMPConfigName,
                                            string sRTMPUrl, string sRTMPAuthKey,
                                            string sRTMPResolution, bool bIsAudioOn,
                                            in DevBaseInfos objDevBaseInfos,
                                            out int nResult, out string sErrorMsg)
        {
            bool isSucceeded = false;
            nResult = 1;
            sErrorMsg = string.Empty;
            try
            {
                AccountInfoInDb objIVYCloudAccount;
                // The RTMP calls are gated by the VMSSmartAIService usage type as well. Only the
                // account's token and unique key are taken from it.
                if (!CloudBusinessModule.IsCanAccess(CloudUsageType.VMSSmartAIService, out objIVYCloudAccount))
                    return isSucceeded;

                bool bIsUseHttps = true;
                bool bIsUseGetApiNotPostApi = false;

                string sCloudApiTmpUrl = "/gateway?service=user_ipc_setting_v2_0.RTMPSetting";

                HttpRequestType eHttpRequestType;
                // The gateway host is resolved from the service path, starting from HTTPS and the
                // non-GET variant.
                string sCloudApiHost = CloudHostUrlHelper.GetCloudApiHost(ref bIsUseHttps,
                                                                          bIsUseGetApiNotPostApi,
                                                                          sCloudApiTmpUrl,
                                                                          out eHttpRequestType);

                Dictionary<string, string> dicHttpHeader = new Dictionary<string, string>();
                // The stream key is sent as rtmpPWD, the resolution as given, and audio as
                // audioSwitch "1" or "0".
                Dictionary<string, string> dicHttpContent = new Dictionary<string, string>()
                                            {
                                                {"clientId",        "YOUR_CLIENT_ID"                       },
                                                {"accessToken",     objIVYCloudAccount.AccessToken         },
                                                {"openId",          objIVYCloudAccount.UniqueKey           },
                                                {"macAddr",         objDevBaseInfos._objInfoInDb.Mac       },
                                                {"configName",      sRTMPConfigName                        },
                                                {"rtmpUrl",         sRTMPUrl                               },
                                                {"rtmpPWD",         sRTMPAuthKey                           },
                                                {"resolution",      sRTMPResolution                        },
                                                {"audioSwitch",     bIsAudioOn ?"1":"0"                    }
                                            };

                // The id field is added only for a real id. An empty id or "-1" leaves it out,
                // while "42" adds id=42, so these two cases differ in the body by this field
                // alone.
                if (!StringHelper.IsEmpty(ref sRTMPConfigId) && sRTMPConfigId != "-1")
                {
                    dicHttpContent.Add("id", sRTMPConfigId);
                }
                string sHttpReturn = HttpWebSockHelper.HttpRequestContent(bIsUseHttps,
                                                                          eHttpRequestType,
                                                                          sCloudApiHost,
                                                                          dicHttpHeader,
                                                                          dicHttpContent,
                                                                          Encoding.UTF8,
                                                                          "application/x-www-form-urlencoded;charset=utf-8",
                                                                          out Exception eException,
                                                                          out string sErrorMessage);
                if (StringHelper.IsEmpty(ref sHttpReturn))
                {
                    LogHelper.WriteDebugLog(LogLevel.IVY_INFO,
                                               LogWriteFilter._nWebDebugLog, "Cloud-call VMS-SetDevRTMPConfig none response");
                    return isSucceeded;
                }

                // The reply is parsed as dynamic so AnalysisErrorCode can read its error fields,
                // with the request path as context. It writes nResult and sErrorMsg through ref.
                dynamic dyHandle = JsonConvert.DeserializeObject(sHttpReturn);
                CloudBusinessModule.AnalysisErrorCode(sCloudApiTmpUrl, ref dyHandle, ref nResult, ref sErrorMsg);

                // Success is defined only by the code: 0 gives true, and any other value gives
                // false with the message in sErrorMsg.
                isSucceeded = (nResult == 0);
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception);
            }

            return isSucceeded;
        }
        /// <summary>
        /// Fetches the device's RTMP configurations. The typed list is parsed from the same reply
        /// only after AnalysisErrorCode reports 0, so on any error the out list stays null and
        /// nResult holds the gateway code or 1. Success is fixed before the typed parse, so if that
        /// parse throws the exception is reported and true still comes back with a null list.
        /// </summary>
        public static bool GetDevRTMPConfigList(in DevBaseInfos objDevBaseInfos,
                                                out CloudDefines.RTMPConfigListInfos objRTMPConfigListInfos,
                                                out int nResult, out string sErrorMsg)
        {
            bool isSucceeded = false;
            objRTMPConfigListInfos = null;
            nResult = 1;
            sErrorMsg = string.Empty;
            try
            {
                AccountInfoInDb objIVYCloudAccount;
                if (!CloudBusinessModule.IsCanAccess(CloudUsageType.VMSSmartAIService, out objIVYCloudAccount))
                    return isSucceeded;

                // The starting flags differ from the save call: HTTPS false and the GET variant
                // true. GetCloudApiHost may still change the HTTPS flag.
                bool bIsUseHttps = false;
                bool bIsUseGetApiNotPostApi = true;

                string sCloudApiTmpUrl = "/gateway?service=user_ipc_setting_v2_0.RTMPSettingList";

                HttpRequestType eHttpRequestType;
                string sCloudApiHost = CloudHostUrlHelper.GetCloudApiHost(ref bIsUseHttps,
                                                                          bIsUseGetApiNotPostApi,
                                                                          sCloudApiTmpUrl,
                                                                          out eHttpRequestType);

                Dictionary<string, string> dicHttpHeader = new Dictionary<string, string>();
                Dictionary<string, string> dicHttpContent = new Dictionary<string, string>()
                                            {
                                                {"clientId",        "YOUR_CLIENT_ID"                       },
                                                {"accessToken",     objIVYCloudAccount.AccessToken         },
                                                {"openId",          objIVYCloudAccount.UniqueKey           },
                                                {"macAddr",         objDevBaseInfos._objInfoInDb.Mac       }
                                            };

                string sHttpReturn = HttpWebSockHelper.HttpRequestContent(bIsUseHttps,
                                                                          eHttpRequestType,
                                                                          sCloudApiHost,
                                                                          dicHttpHeader,
                                                                          dicHttpContent,
                                                                          Encoding.UTF8,
                                                                          "application/x-www-form-urlencoded;charset=utf-8",
                                                                          out Exception eException,
                                                                          out string sErrorMessage);
                // An empty reply leaves nResult at 1 and the list null.
                if (StringHelper.IsEmpty(ref sHttpReturn))
                {
                    LogHelper.WriteDebugLog(LogLevel.IVY_INFO,
                                               LogWriteFilter._nWebDebugLog, "Cloud-call VMS-SetDevRTMPConfig none response");
                    return isSucceeded;
                }

                dynamic dyHandle = JsonConvert.DeserializeObject(sHttpReturn);
                CloudBusinessModule.AnalysisErrorCode(sCloudApiTmpUrl, ref dyHandle, ref nResult, ref sErrorMsg);

                // A non-zero code returns at once, skipping the typed parse.
                isSucceeded = (nResult == 0);
                if (!isSucceeded)
                    return isSucceeded;

                // The raw reply is parsed a second time, now into the typed list structure.
                objRTMPConfigListInfos = JsonConvert.DeserializeObject<CloudDefines.RTMPConfigListInfos>(sHttpReturn);
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception);
            }

            return isSucceeded;
        }
        /// <summary>
        /// Deletes one RTMP configuration by its id. The body carries only the account credentials
        /// and the id, with no device MAC. The result follows the gateway code as in
        /// SetDevRTMPConfig.
        /// </summary>
        public static bool DeleteDevRTMPConfig(string sRTMPConfigId,out int nResult, out string sErrorMsg)
        {
            bool isSucceeded = false;
            nResult = 1;
            sErrorMsg = string.Empty;
            try
            {
                // An empty id returns false before any access check or request, leaving nResult at
                // 1 and sErrorMsg empty.
                if (StringHelper.IsEmpty(ref sRTMPConfigId))
                    return isSucceeded;

                AccountInfoInDb objIVYCloudAccount;
                if (!CloudBusinessModule.IsCanAccess(CloudUsageType.VMSSmartAIService, out objIVYCloudAccount))
                    return isSucceeded;

                bool bIsUseHttps = false;
                bool bIsUseGetApiNotPostApi = false;

                string sCloudApiTmpUrl = "/gateway?service=user_ipc_setting_v2_0.delRTMPSetting";

                HttpRequestType eHttpRequestType;
                string sCloudApiHost = CloudHostUrlHelper.GetCloudApiHost(ref bIsUseHttps,
                                                                          bIsUseGetApiNotPostApi,
                                                                          sCloudApiTmpUrl,
                                                                          out eHttpRequestType);

                Dictionary<string, string> dicHttpHeader = new Dictionary<string, string>();
                // The id is sent exactly as given, including a value such as "-1", which
                // SetDevRTMPConfig would drop.
                Dictionary<string, string> dicHttpContent = new Dictionary<string, string>()
                                            {
                                                {"clientId",        "YOUR_CLIENT_ID"                       },
                                                {"accessToken",     objIVYCloudAccount.AccessToken         },
                                                {"openId",          objIVYCloudAccount.UniqueKey           },
                                                {"id",              sRTMPConfigId                          }
                                            };

                string sHttpReturn = HttpWebSockHelper.HttpRequestContent(bIsUseHttps,
                                                                          eHttpRequestType,
                                                                          sCloudApiHost,
                                                                          dicHttpHeader,
                                                                          dicHttpContent,
                                                                          Encoding.UTF8,
                                                                          "application/x-www-form-urlencoded;charset=utf-8",
                                                                          out Exception eException,
                                                                          out string sErrorMessage);
                if (StringHelper.IsEmpty(ref sHttpReturn))
                {
                    LogHelper.WriteDebugLog(LogLevel.IVY_INFO,
                                               LogWriteFilter._nWebDebugLog, "Cloud-call VMS-SetDevRTMPConfig none response");
                    return isSucceeded;
                }

                dynamic dyHandle = JsonConvert.DeserializeObject(sHttpReturn);
                CloudBusinessModule.AnalysisErrorCode(sCloudApiTmpUrl, ref dyHandle, ref nResult, ref sErrorMsg);

                // As with saving, true only when the code from AnalysisErrorCode is 0.
                isSucceeded = (nResult == 0);
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception);
            }

            return isSucceeded;
        }

        /// <summary>
        /// Entry point for waking a low-power device. It returns false for a device without base
        /// info or flags, or one that is not DevKitType.LowPower. It returns true with no request
        /// when the wake-up is not for live view and the flags report no need. Otherwise it
        /// schedules the cloud call on the device's task queue and returns true once that task
        /// starts. The call runs later, so true does not mean the device answered.
        /// </summary>
        public static bool WakeupLowPowerDeviceBusiness(bool bIsWakeupForLive, ref DevBaseInfos objDevBaseInfos, out bool bIsLowPowerDeviceNLocalAccountLimit)
        {
            bool isSucceeded = false;
            bIsLowPowerDeviceNLocalAccountLimit = false;
            try
            {
                if (objDevBaseInfos == null || !DevBaseInfos.CheckDevInfoNotNull(ref objDevBaseInfos))
                    return isSucceeded;

                DevFlagsFromVMS objDevFlagsFromVMS = null;
                // GetDevFlagsFromVMS fills the local by ref, and a null return stops the wake-up
                // with false.
                if (objDevBaseInfos.GetDevFlagsFromVMS(ref objDevFlagsFromVMS) == null)
                    return isSucceeded;

                if (objDevFlagsFromVMS._nDevKitType != CynoNia.SDK.DevKitType.LowPower)
                    return isSucceeded;

                // For live view the IsNeedToWakeup check is skipped, so a live request always goes
                // on to the access check and scheduling.
                if (!bIsWakeupForLive && !objDevFlagsFromVMS.IsNeedToWakeup())
                    return true;

                // Without access to the common cloud service the device cannot be woken. The out
                // flag separates this case from every other failure, which all leave it false.
                if (!CloudBusinessModule.IsCanAccess(CloudUsageType.VMSCommService))
                {
                    bIsLowPowerDeviceNLocalAccountLimit = true;
                    return isSucceeded;
                }

                string sDevUid = objDevBaseInfos._objInfoInDb.Uid;
                if (StringHelper.IsEmpty(ref sDevUid))
                    return isSucceeded;
                // The shared map and queue are created lazily. A uid gets its task queue on its
                // first wake-up and reuses it afterwards.
                if (_dicDevWakeupTasks == null)
                {
                    _dicDevWakeupTasks = new ConcurrentDictionary<string, ThreadQueueCommonLazyInstance>();
                }
                if (!_dicDevWakeupTasks.ContainsKey(sDevUid))
                {
                    _dicDevWakeupTasks.TryAdd(sDevUid, new ThreadQueueCommonLazyInstance(1, true, false, true, false));
                }
                if (_queueAboutToWakeupDevMacs == null)
                {
                    _queueAboutToWakeupDevMacs = new ConcurrentQueue<string>();
                }
                // The map is read again after the add, and a missing or null queue for this uid
                // ends the call with false before anything is queued.
                if (!_dicDevWakeupTasks.ContainsKey(sDevUid))
                    return isSucceeded;
                ThreadQueueCommonLazyInstance objTmpThreadQueueInstance = _dicDevWakeupTasks[sDevUid];
                if (objTmpThreadQueueInstance == null)
                    return isSucceeded;

                // The uid is queued before the task starts. The worker is not handed a uid; it
                // takes the oldest queued one. So each started task sends one wake-up for
                // whichever device was queued first, and a uid left behind by a failed StartTask
                // is sent by the next task that runs, for any device.
                _queueAboutToWakeupDevMacs.Enqueue(sDevUid);

                // Both interval setters run before scheduling, so the device's dormant and wake-up
                // intervals are updated even if the task fails to start or the cloud call fails.
                // The dormant interval depends on whether this wake-up is for live view.
                objDevFlagsFromVMS.SetNextDormantInterval(bIsWakeupForLive);
                objDevFlagsFromVMS.SetNextWakeupInterval();

                // WakeupLowPowerDeviceBusinessSync is handed to this device's task queue. A false
                // return makes the whole call false even though the uid is already queued and the
                // intervals are already set.
                if (!ThreadQueueCommonLazyInstance.StartTask(5, WakeupLowPowerDeviceBusinessSync, ref objTmpThreadQueueInstance,
                                                             ThreadCallBackType.CallBackFun1, null, false))
                    return isSucceeded;

                isSucceeded = true;
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception);
            }
            return isSucceeded;
        }
        /// <summary>
        /// Worker callback run by a device's task queue. It takes one uid from the shared queue and
        /// sends the wake-up request for it. It always leaves bIsNeedClearCurrentThreadTasks false,
        /// and it does nothing when the queue is missing or empty.
        /// </summary>
        public static void WakeupLowPowerDeviceBusinessSync(out bool bIsNeedClearCurrentThreadTasks)
        {
            bIsNeedClearCurrentThreadTasks = false;
            try
            {
                if (_queueAboutToWakeupDevMacs == null)
                    return;
                if (!_queueAboutToWakeupDevMacs.TryDequeue(out string sDev))
                    return;

                // The request's boolean result is not passed back to the task queue or the
                // original caller.
                WakeupLowPowerDeviceBusiness(sDev);
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception);
            }
            return;
        }
        /// <summary>
        /// Sends the wake-up command for one device uid. The uid is embedded in the path, so uid X1
        /// gives /ilks/device/X1/invokeDevice. The body carries only account credentials. Any
        /// non-empty reply counts as success, and its content is not parsed.
        /// </summary>
        public static bool WakeupLowPowerDeviceBusiness(string sDevUid)
        {
            bool isSucceeded = false;
            try
            {
                if (StringHelper.IsEmpty(ref sDevUid))
                    return isSucceeded;

                AccountInfoInDb objIVYCloudAccount;
                // This path checks access again when the task runs, so access lost after
                // scheduling makes the worker's call return false.
                if (!CloudBusinessModule.IsCanAccess(CloudUsageType.VMSCommService, out objIVYCloudAccount))
                    return isSucceeded;

                bool bIsUseHttps = true;
                bool bIsUseGetApiNotPostApi = false;

                string sCloudApiTmpUrl = string.Format("/ilks/device/{0}/invokeDevice", sDevUid);

                HttpRequestType eHttpRequestType;
                string sCloudApiHost = CloudHostUrlHelper.GetCloudApiHost(ref bIsUseHttps,
                                                                          bIsUseGetApiNotPostApi,
                                                                          sCloudApiTmpUrl,
                                                                          out eHttpRequestType);

                Dictionary<string, string> dicHttpHeader = new Dictionary<string, string>();
                Dictionary<string, string> dicHttpContent = new Dictionary<string, string>()
                                            {
                                                {"clientId",        "YOUR_CLIENT_ID"                             },
                                                {"accessToken",     objIVYCloudAccount.AccessToken        },
                                                {"openId",          objIVYCloudAccount.UniqueKey              }
                                            };

                string sHttpReturn = HttpWebSockHelper.HttpRequestContent(bIsUseHttps,
                                                                          eHttpRequestType,
                                                                          sCloudApiHost,
                                                                          dicHttpHeader,
                                                                          dicHttpContent,
                                                                          Encoding.UTF8,
                                                                          "application/x-www-form-urlencoded;charset=utf-8",
                                                                          out Exception eException,
                                                                          out string sErrorMessage);
                // An empty reply is logged and returns false. The worker ignores that result.
                if (StringHelper.IsEmpty(ref sHttpReturn))
                {
                    LogHelper.WriteDebugLog(LogLevel.IVY_INFO,
                                               LogWriteFilter._nWebDebugLog, "Cloud-call VMS-WakeupLowPowerDeviceBusiness none response");
                    return isSucceeded;
                }

                isSucceeded = true;
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception);
            }

            return isSucceeded;
        }

        /// <summary>
        /// 云服务绑定操作
        /// </summary>
        public static bool ActivateDevCloudBusiness(long nGrandId, ref DevBaseInfos objDevBaseInfo)
        {
            // Activates a grant for the device by posting nGrandId as grantId and the device MAC
            // as ipcMac to the permission gateway service. It uses the common cloud service
            // access, not the smart-AI one.
            bool isSucceeded = false;
            try
            {
                AccountInfoInDb objIVYCloudAccount;
                if (!CloudBusinessModule.IsCanAccess(CloudUsageType.VMSCommService, out objIVYCloudAccount))
                    return isSucceeded;

                bool bIsUseHttps = true;
                bool bIsUseGetApiNotPostApi = false;

                string sCloudApiTmpUrl = "/gateway?service=permission.active";

                HttpRequestType eHttpRequestType;
                string sCloudApiHost = CloudHostUrlHelper.GetCloudApiHost(ref bIsUseHttps,
                                                                          bIsUseGetApiNotPostApi,
                                                                          sCloudApiTmpUrl,
                                                                          out eHttpRequestType);

                Dictionary<string, string> dicHttpHeader = new Dictionary<string, string>();
                Dictionary<string, string> dicHttpContent = new Dictionary<string, string>()
                                            {
                                                {"clientId",        "YOUR_CLIENT_ID"                             },
                                                {"accessToken",     objIVYCloudAccount.AccessToken        },
                                                {"openId",          objIVYCloudAccount.UniqueKey              },
                                                {"grantId",         nGrandId.ToString()                          },
                                                {"ipcMac",          objDevBaseInfo._objInfoInDb.Mac           },
                                                {"exceptionInfo",   ""                                           },
                                                {"appClientVersion",LocalConfigHelper._VMSVersion                }
                                            };

                string sHttpReturn = HttpWebSockHelper.HttpRequestContent(bIsUseHttps,
                                                                          eHttpRequestType,
                                                                          sCloudApiHost,
                                                                          dicHttpHeader,
                                                                          dicHttpContent,
                                                                          Encoding.UTF8,
                                                                          "application/x-www-form-urlencoded;charset=utf-8",
                                                                          out Exception eException,
                                                                          out string sErrorMessage);
                if (StringHelper.IsEmpty(ref sHttpReturn))
                {
                    LogHelper.WriteDebugLog(LogLevel.IVY_INFO,
                                               LogWriteFilter._nWebDebugLog, "Cloud-call VMS-ActivateDevCloudBusiness none response");
                    return isSucceeded;
                }

                // A non-empty reply is parsed as RichMediaSrvInfo and stored in the static
                // CloudHostUrlHelper._objRichMediaSrvInfo, replacing any earlier value for every
                // later user of that helper. A reply that parses to null stores null. Invalid JSON
                // throws before the assignment, so the earlier value stays and the method returns
                // false.
                CloudHostUrlHelper._objRichMediaSrvInfo = JsonConvert.DeserializeObject<CloudDefines.RichMediaSrvInfo>(sHttpReturn);

                isSucceeded = true;
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception);
            }

            return isSucceeded;
        }

        #endregion
    }
}
