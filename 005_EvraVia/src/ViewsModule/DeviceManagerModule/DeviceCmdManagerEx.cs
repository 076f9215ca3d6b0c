/*
 * Brings a device's push-notification and cloud-storage settings in line with the current cloud
 * hosts, and takes snapshots from a device. ActivatePushNStorageInfos drives the first part: it
 * checks the device and its cloud flags, calls GetDevPushNStorageInfos to read the device's
 * current push and storage configs, compares them with the expected hosts, and only when they
 * differ calls ActivateDevPushInfos or ActivateDevStorageInfos to write new ones. The shared state
 * is the _bHasActivatePush and _bHasActivateStorageInCloudNDev flags on the device's cloud flags,
 * which let later calls skip work already done. Every device exchange serializes an object to
 * JSON, encodes it with Encoding.Default and sends it through DeviceCmdManager.SetDevCommand.
 * SnapShot is separate: it logs in to the device, builds file paths and asks the SDK to save a
 * picture.
 */
using System;
using System.IO;
using System.Text;
using CyvaRia.Defines;
using CyvaRia.SDKHelper;
using CynoNia.Defines;
using CynoNia.Model.Log;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using EvraVia.ViewsModule.WebModule;
using Newtonsoft.Json;
using VMSDatabase.Model.Database;
using CyvaRia.ChildProc;
using CyvaRia.Model.FileRelated;
using EvraVia.Model.WebJobs;
using CloudDefines = CynoNia.Defines.CloudDefines;

namespace EvraVia.ViewsModule.DeviceManagerModule
{
    /// <summary>
    /// Static helpers with no instance state, so the cloud flags on the objects passed in are the
    /// only state carried from one call to the next.
    /// </summary>
    class DeviceCmdManagerEx
    {
        /// <summary>
        /// Syncs one device's push and storage settings with the current cloud hosts; it returns
        /// nothing and hands every exception to ExceptionHelper, so callers learn the outcome only
        /// from the two activation flags in the device's cloud flags.
        /// </summary>
        public static void ActivatePushNStorageInfos(in SetupViewDevParams objDevParams)
        {
            try
            {
                // Stops unless the device passes the availability check; the three flags are
                // passed as that helper expects.
                if (!SetupViewDevParams.IsDevAvailablePsFirstParamFalseIsSendCmd(in objDevParams, true, true, false))
                {
                    return;
                }

                DevFlagsFromVMS BBSdvrFlags = null;
                // Both info sets are read through ref; a null return means the lookup failed and
                // there is nothing to work on.
                if (objDevParams.GetDevFlagsFromVMS(ref BBSdvrFlags) == null)
                {
                    return;
                }

                DevBaseInfos oDevBaseInfos = null;
                if (objDevParams.GetDevBaseInfos(ref oDevBaseInfos) == null)
                {
                    return;
                }

                var tmpDevType = BBSdvrFlags._nSDKDefinedDevType;
                // Push handling applies to the two NVR types, the two IPC types and
                // DEV_TYPE_WALLMONT; storage handling (bIsIPC below) applies to the same four
                // types but not the wall mount, so a wall mount only ever reaches the push branch.
                var bIsNVR = tmpDevType == SDKDefinedDevType.ALVOVIA_DEV_NVR ||
                             tmpDevType == SDKDefinedDevType.ALVOVIA_DEV_JALVIREX_NVR ||
                             tmpDevType == SDKDefinedDevType.ALVOVIA_DEV_IPC ||
                             tmpDevType == SDKDefinedDevType.ALVOVIA_DEV_JALVIREX_IPC ||
                             tmpDevType == SDKDefinedDevType.DEV_TYPE_WALLMONT;
                var bIsIPC = tmpDevType == SDKDefinedDevType.ALVOVIA_DEV_NVR ||
                             tmpDevType == SDKDefinedDevType.ALVOVIA_DEV_JALVIREX_NVR ||
                             tmpDevType == SDKDefinedDevType.ALVOVIA_DEV_IPC ||
                             tmpDevType == SDKDefinedDevType.ALVOVIA_DEV_JALVIREX_IPC;
                // Any other device type leaves here before any cloud or device call is made.
                if (!bIsNVR && !bIsIPC)
                {
                    return;
                }
                string sPushTag;
                // sPushTag is the tag later compared with, and written into, the device's
                // jalvirexTag.
                var bNeedGetPushServerInfo = CloudHostUrlHelper.IsNeedGetPushServerInfo(out sPushTag);

                var bGetStorageMap = CloudBusinessModule.QueryDevStorageServices(
                    ref oDevBaseInfos, out var sMapInfo);
                // Push is handled only when IsNeedGetPushServerInfo returned false and push is not
                // yet flagged as activated; storage needs a successful storage-map query,
                // non-empty map text and the storage flag still unset.
                var bDealWithPush = !bNeedGetPushServerInfo &&
                                    !oDevBaseInfos._objDevFlagsFromCloud._bHasActivatePush;
                var bDealWithStorage = bGetStorageMap &&
                                       !string.IsNullOrEmpty(sMapInfo) &&
                                       !oDevBaseInfos._objDevFlagsFromCloud._bHasActivateStorageInCloudNDev;

                // Both sides are either already flagged or not applicable, so no device command is
                // sent.
                if (!bDealWithPush && !bDealWithStorage)
                {
                    return;
                }

                string sApiHostUrl, sCdnHostUrl;
                // An empty API host aborts both push and storage.
                CloudHostUrlHelper.GetCloudBaseUrlHost(out sApiHostUrl, out sCdnHostUrl, true);
                if (StringHelper.IsEmpty(ref sApiHostUrl))
                {
                    return;
                }

                // Server URLs carry the cloud port: host h and port p give "h:p". The storage
                // check below compares portals against these host:port strings, while the push
                // check compares host and port separately. An empty CDN host leaves sCdnServerUrl
                // empty, which the storage check treats as a match.
                var sApiServerUrl = string.Empty;
                if (!string.IsNullOrEmpty(sApiHostUrl))
                {
                    sApiServerUrl = $@"{sApiHostUrl}:{CloudHostUrlHelper._nCloudUrlPort}";
                }

                var sCdnServerUrl = string.Empty;
                if (!string.IsNullOrEmpty(sCdnHostUrl))
                {
                    sCdnServerUrl = $@"{sCdnHostUrl}:{CloudHostUrlHelper._nCloudUrlPort}";
                }

                CloudDefines.DevPushConfig objDevPushConfig = null;
                CloudDefines.DevStorageConfig objDevStorageConfig = null;

                // Arguments map by position onto bHasPushAbility and bHasStorageAbility. The
                // callee's finally replaces null configs with new empty ones, so both configs are
                // non-null afterwards even when the device gave no answer; the field writes below
                // rely on that.
                DeviceCmdManagerEx.GetDevPushNStorageInfos(bIsNVR, bIsIPC, bDealWithPush, bDealWithStorage,
                    oDevBaseInfos.GetDevChannels(),
                    in objDevParams, ref objDevPushConfig, ref objDevStorageConfig);

                if (bIsNVR)
                {
                    // Push counts as already active only if the device reports it enabled, carries
                    // our tag, uses push server type 255 (the value ActivateDevPushInfos writes)
                    // and has a server name; after that, both hosts must match.
                    if (bDealWithPush) //push
                    {
                        var bPushAlreadyActive = false;
                        if (objDevPushConfig != null && objDevPushConfig.isEnable == 1 && 
                            objDevPushConfig.jalvirexTag == sPushTag &&
                            objDevPushConfig.pushServer == 255 &&objDevPushConfig.server != null)
                        {
                            var sNowPushServer = objDevPushConfig.server;
                            var sNowPushSecurityServer = objDevPushConfig.securityServer;
                            var bIsApiHostMatched = false;
                            var bIsCdnHostMatched = false;

                            // An empty API host counts as matched. Otherwise the device's port
                            // must equal the cloud port, and its server must equal the host either
                            // URL-encoded or as is.
                            if (StringHelper.IsEmpty(ref sApiHostUrl))
                            {
                                bIsApiHostMatched = true;
                            }
                            else
                            {
                                if (objDevPushConfig.port == CloudHostUrlHelper._nCloudUrlPort)
                                {
                                    if (StringHelper.Compare(sNowPushServer,
                                            StringHelper.EncodeUrlToString(sApiHostUrl), true) ||
                                        StringHelper.Compare(sNowPushServer,sApiHostUrl, true))
                                    {
                                        bIsApiHostMatched = true;
                                    }
                                }
                            }

                            // Same rule for the security server, checked against the CDN host and
                            // the security port.
                            if (StringHelper.IsEmpty(ref sCdnHostUrl))
                            {
                                bIsCdnHostMatched = true;
                            }
                            else
                            {
                                if (objDevPushConfig.securityPort == CloudHostUrlHelper._nCloudUrlPort)
                                {
                                    if (StringHelper.Compare(sNowPushSecurityServer,
                                            StringHelper.EncodeUrlToString(sCdnHostUrl), true)||
                                            StringHelper.Compare(sNowPushSecurityServer,sCdnHostUrl,true))
                                    {
                                        bIsCdnHostMatched = true;
                                    }
                                }
                            }

                            // Both hosts matched, so activation is recorded without sending
                            // anything to the device.
                            if (bIsApiHostMatched && bIsCdnHostMatched)
                            {
                                oDevBaseInfos._objDevFlagsFromCloud._bHasActivatePush = true;
                                bPushAlreadyActive = true;
                            }
                        }

                        // Reached when any condition above failed, including a default config left
                        // by an unanswered read. Channel and tag are refreshed here, the remaining
                        // fields are set inside ActivateDevPushInfos, and the flag is set only
                        // when the device reports success.
                        if (!bPushAlreadyActive)
                        {
                            objDevPushConfig.channel = oDevBaseInfos.GetDevChannels();
                            objDevPushConfig.jalvirexTag = sPushTag;
                            if (DeviceCmdManagerEx.ActivateDevPushInfos(in objDevParams,
                                    sApiHostUrl, sCdnHostUrl, ref objDevPushConfig))
                            {
                                oDevBaseInfos._objDevFlagsFromCloud._bHasActivatePush = true;
                            }
                        }
                    }
                }

                if (bIsIPC)
                {
                    if (bDealWithStorage)
                    {
                        // When the storage map resolves to auth records, the device's stream
                        // settings are compared with them. If the lookup fails, the config is
                        // still sent below without its device id, stream id and access token being
                        // replaced.
                        CloudDefines.DevCloudAuthRecords objRecords;
                        if (!oDevBaseInfos._objDevFlagsFromCloud._bHasActivateStorageInCloudNDev &&
                            !string.IsNullOrEmpty(sMapInfo) &&
                            CloudBusinessModule.IsCloudAuthKeyToRecordsContainsKey(sMapInfo,
                                out objRecords))
                        {
                            var sStreamId = objRecords.streamId;
                            // Already configured means enabled, audio and main stream on, publish
                            // token "1" (as ActivateDevStorageInfos writes), and stream id, access
                            // token and device id equal to the record's streamId, userTag and
                            // ipcMac.
                            if (objDevStorageConfig != null && objDevStorageConfig.isEnable == 1 &&
                                objDevStorageConfig.isEnableAudio == 1 && objDevStorageConfig.isMainStream == 1 &&
                                objDevStorageConfig.szPublishToken == "1" && objDevStorageConfig.szStreamId != null &&
                                StringHelper.Compare(objDevStorageConfig.szStreamId,
                                    sStreamId, true) && objDevStorageConfig.szAccessToken ==
                                objRecords.userTag && objDevStorageConfig.szDevId == objRecords.ipcMac)
                            {
                                var sNowPortal = objDevStorageConfig.szPortal;
                                var sNowSecurityPortal = objDevStorageConfig.szSecurityPortal;
                                var bIsApiHostMatched = false;
                                var bIsCdnHostMatched = false;

                                // Portals are compared with the host:port strings, both
                                // URL-encoded and raw; an empty server URL counts as matched.
                                if (StringHelper.IsEmpty(ref sApiServerUrl) ||
                                    StringHelper.Compare(sNowPortal, 
                                        StringHelper.EncodeUrlToString(sApiServerUrl), true) ||
                                    StringHelper.Compare(sNowPortal, sApiServerUrl, true))
                                {
                                    bIsApiHostMatched = true;
                                }

                                if (StringHelper.IsEmpty(ref sCdnServerUrl) ||
                                    StringHelper.Compare(sNowSecurityPortal, 
                                        StringHelper.EncodeUrlToString(sCdnServerUrl), true) ||
                                    StringHelper.Compare(sNowSecurityPortal, sCdnServerUrl, true))
                                {
                                    bIsCdnHostMatched = true;
                                }

                                if (bIsApiHostMatched && bIsCdnHostMatched)
                                {
                                    // Flags storage as done and leaves the whole method; storage
                                    // is the last step, so nothing else is skipped.
                                    oDevBaseInfos._objDevFlagsFromCloud._bHasActivateStorageInCloudNDev = true;
                                    return;
                                }
                            }

                            // On a mismatch, the record's identity is copied into the config
                            // before it is sent, so the device ends up holding the values the
                            // match check looks for next time.
                            objDevStorageConfig.szDevId = objRecords.ipcMac;
                            objDevStorageConfig.szStreamId = objRecords.streamId;
                            objDevStorageConfig.szAccessToken = objRecords.userTag;
                        }

                        // A failed write leaves the storage flag unset, so a later call tries
                        // again.
                        if (!DeviceCmdManagerEx.ActivateDevStorageInfos(in objDevParams,
                                sApiServerUrl, sCdnServerUrl, ref objDevStorageConfig))
                        {
                            return;
                        }

                        oDevBaseInfos._objDevFlagsFromCloud._bHasActivateStorageInCloudNDev = true;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Reads the device's current push config and storage config, each only when both its
        /// ability flag and its check flag are true. Each read has its own try, so a failure in the
        /// push read does not stop the storage read. A config is replaced only when the command
        /// returns 0 with non-empty text; otherwise the caller's value stays, and the finally turns
        /// a null into a new default object.
        /// </summary>
        public static void GetDevPushNStorageInfos(
            bool bHasPushAbility, bool bHasStorageAbility,
            bool bNeedCheckDevPushSrvInfo,
            bool bNeedCheckDevStorageSrvInfo,
            int nChannel,
            in SetupViewDevParams objDevParams,
            ref CloudDefines.DevPushConfig objDevPushConfig, ref CloudDefines.DevStorageConfig objDevStorageConfig)
        {
            try
            {
                byte[] aAbyInput = null;
                // The push query payload carries only the channel value passed in by the caller.
                var objForDevPushConfig = new JsonChanModel()
                {
                    channel = nChannel
                };
                var sValueOutput = string.Empty;

                try
                {
                    if (bHasPushAbility)
                    {
                        if (bNeedCheckDevPushSrvInfo)
                        {
                            var sTmp = JsonConvert.SerializeObject(objForDevPushConfig);
                            aAbyInput = Encoding.Default.GetBytes(sTmp);
                            // 15000 and the last three arguments are the same values used by every
                            // device command in this class.
                            var nRet = DeviceCmdManager.SetDevCommand(in objDevParams, 
                                (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_PUSH_CONFIG,
                                aAbyInput,
                                ref sValueOutput, 15000, true, false, default(LoginMode));
                            if (nRet == 0 && sValueOutput != null && sValueOutput.Length > 0)
                            {
                                objDevPushConfig = JsonConvert.DeserializeObject<CloudDefines.DevPushConfig>(sValueOutput);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }

                try
                {
                    if (bHasStorageAbility)
                    {
                        if (bNeedCheckDevStorageSrvInfo)
                        {
                            // Output is reset so leftover push text cannot be parsed as a storage
                            // config; the storage query sends an empty payload with command
                            // 34029u.
                            sValueOutput = string.Empty;
                            aAbyInput = Encoding.Default.GetBytes("");
                            var nRet = DeviceCmdManager.SetDevCommand(in objDevParams, 
                                34029u,
                                aAbyInput,
                                ref sValueOutput, 15000, true, false, default(LoginMode));
                            if (nRet == 0 && sValueOutput != null && sValueOutput.Length > 0)
                            {
                                objDevStorageConfig = JsonConvert.DeserializeObject<CloudDefines.DevStorageConfig>(sValueOutput);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }

                // The return still runs the finally below.
                return;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            finally
            {
                // Guarantees non-null configs for the caller, which then sets their fields without
                // checking.
                try
                {
                    if (objDevPushConfig == null)
                    {
                        objDevPushConfig = new CloudDefines.DevPushConfig();
                    }

                    if (objDevStorageConfig == null)
                    {
                        objDevStorageConfig = new CloudDefines.DevStorageConfig();
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }
        }

        /// <summary>
        /// Sets push to enabled with server type 255, turns rich media on, and puts both servers on
        /// the cloud port. It then sends the whole config, so fields read earlier from the device
        /// go back unchanged. Returns true only when the command returns 0 with a non-empty reply
        /// whose JSON is non-null and whose ret, if present, is 0.
        /// </summary>
        public static bool ActivateDevPushInfos(
            in SetupViewDevParams objDevParams,
            string sUrl, string sSecurityUrl,
            ref CloudDefines.DevPushConfig objDevPushConfig)
        {
            var bRet = false;
            try
            {
                objDevPushConfig.isEnable = 1;
                objDevPushConfig.pushServer = 255;
                objDevPushConfig.richMediaEnable = 1;
                objDevPushConfig.richMediaType = 1;
                objDevPushConfig.server = sUrl;
                objDevPushConfig.port = CloudHostUrlHelper._nCloudUrlPort;
                objDevPushConfig.securityServer = sSecurityUrl;
                objDevPushConfig.securityPort = CloudHostUrlHelper._nCloudUrlPort;
                objDevPushConfig.supportRichMedia = 1;
                var sTmp = JsonConvert.SerializeObject(objDevPushConfig);
                var aAbyInput = Encoding.Default.GetBytes(sTmp);
                var sValueOutput = string.Empty;
                var nRet = DeviceCmdManager.SetDevCommand(in objDevParams,
                    (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SET_PUSH_CONFIG,
                    aAbyInput,
                    ref sValueOutput, 15000, true, false, default(LoginMode));
                if (nRet != 0 || StringHelper.IsEmpty(ref sValueOutput))
                {
                    return bRet;
                }

                // A ret in the reply overrides the command result: a reply {"ret":1} gives false,
                // while a reply with no ret keeps nRet at 0 and gives true.
                dynamic objResult =
                    JsonConvert.DeserializeObject<dynamic>(sValueOutput);
                if (objResult == null)
                {
                    return bRet;
                }

                if (objResult.ret != null)
                {
                    nRet = objResult.ret;
                }
                if (nRet == 0)
                {
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return bRet;
        }

        /// <summary>
        /// Writes the storage config with channel 0 and the values the check in
        /// ActivatePushNStorageInfos expects, then sends it with command 34027u. Unlike the push
        /// write, this method does not check the command result before parsing the reply.
        /// </summary>
        public static bool ActivateDevStorageInfos(
            in SetupViewDevParams objDevParams,
            string sNowPortal, string sNowSecurityPortal,
            ref CloudDefines.DevStorageConfig objDevStorageConfig)
        {
            var bRet = false;
            try
            {
                objDevStorageConfig.isEnable = 1;
                objDevStorageConfig.channel = 0;
                objDevStorageConfig.iProperty = 1;
                objDevStorageConfig.isEnableAudio = 1;
                objDevStorageConfig.isMainStream = 1;
                objDevStorageConfig.szPublishToken = "1";
                objDevStorageConfig.szGuid = "1";
                objDevStorageConfig.szPortal = sNowPortal;
                objDevStorageConfig.szSecurityPortal = sNowSecurityPortal;
                
                var sTmp = JsonConvert.SerializeObject(objDevStorageConfig);
                var aAbyInput = Encoding.Default.GetBytes(sTmp);
                var sValueOutput = string.Empty;
                var nRet = DeviceCmdManager.SetDevCommand(in objDevParams,
                    34027u,
                    aAbyInput,
                    ref sValueOutput, 15000, true, false, default(LoginMode));
                // An empty reply deserializes to null, leaving the command result to decide. A
                // reply that is not JSON throws, is caught, and gives false. A ret in the reply
                // overrides the command result.
                dynamic objResult =
                    JsonConvert.DeserializeObject<dynamic>(sValueOutput);
                if (objResult != null && objResult.ret != null)
                {
                    nRet = objResult.ret;
                }
                if (nRet == 0)
                {
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return bRet;
        }

        /// <summary>
        /// Takes one picture from a device channel into a file and returns 0 on success or an error
        /// code. sPictureName, sThumbnailName and sPicPath are filled from VMSFileHelper; with
        /// bIsThumbNailOnly the picture is written straight to the thumbnail path and no copy is
        /// made.
        /// </summary>
        public static int SnapShot(bool bIsUserManualCapture, string sDevUniqueKey,
            ref string sPictureName, ref string sThumbnailName, int nChannel,
            out string sPicPath, bool bIsThumbNailOnly=false)
        {
            sPicPath = string.Empty;
            // Starts at 1; the login call sets it by ref and decides whether to continue. 1 is
            // also the result when the device record is missing.
            var nRet = 1;
            try
            {
                var objDp = DeviceInfoManager.GuardDeviceLogin(sDevUniqueKey, ref nRet, default(LoginMode), false, false);
                if (nRet != 0)
                {
                    return nRet;
                }

                DevInfoInDb tmpDevConfig = null;
                if (objDp.GetDevInfoInDb(ref tmpDevConfig) == null)
                {
                    return 1;
                }

                // The advanced VMS case is chosen when the VMS device type is its default value.
                var bIsAdvVms = objDp._objBaseInfos._objDevFlagsFromVMS._nVMSDevType == default(VMSDevType);
                // Computing the thumbnail path sets sPicPath; the snapshot path call below
                // overwrites it unless only a thumbnail is wanted.
                sThumbnailName = VMSFileHelper.GetThumbnailFileFullPath(bIsUserManualCapture,
                    tmpDevConfig.DevOperateUniqueKey, tmpDevConfig.ProductName,
                    nChannel, bIsAdvVms, out sPicPath);

                sPictureName = bIsThumbNailOnly?sThumbnailName:VMSFileHelper.GetSnapFileFullName(
                    bIsUserManualCapture, tmpDevConfig.DevOperateUniqueKey,
                    nChannel, bIsAdvVms, out sPicPath);
                // A null name ends the call with this error code before any SDK call is made.
                if (sPictureName == null)
                {
                    return 267386882;
                }

                // The SDK receives the file name as Encoding.Default bytes, along with the map
                // key, device type, login handle, channel and 15000.
                var aAbzyPicName = Encoding.Default.GetBytes(sPictureName);
                nRet = SdkProtocolCaller.ALVOVIA_NetSnapPicture(tmpDevConfig.DevMapUniqueKey,
                    tmpDevConfig.DevType, objDp._objBaseInfos._objDevFlagsFromVMS.LoginHandle,
                    aAbzyPicName, nChannel, 15000);
                if (nRet == 0)
                {
                    // After a successful snap with a product name, the picture is copied over the
                    // thumbnail, replacing any older file.
                    if (tmpDevConfig.ProductName!=null && !bIsThumbNailOnly)
                    {
                        File.Copy(sPictureName, sThumbnailName, true);
                    }
                }

                // Logged whatever the SDK result was.
                LogHelper.WriteDebugLog(0,
                    LogWriteFilter._nDevInfoDebugLog,"NetSnapPicture:",tmpDevConfig.DevOperateUniqueKey);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            // If an exception comes after the SDK call, such as a failed copy, it is caught and
            // the SDK result is still returned; an exception before that call returns the last
            // code set.
            return nRet;
        }
    }
}
