/*
 * Builds cloud request URLs by choosing a host and appending one of the path constants declared
 * here. GetCloudWebHost is the single decision point: it reads the static zone flags set by
 * SetLoginMode, the saved UI language, the test-cloud and OEM settings and the SSL state in
 * CloudCertificateBusiness, then picks a domestic or foreign, test or production, API or web-page,
 * plain or security host. The public Get...Host wrappers fix some of those inputs, append a path
 * and map a GET/POST choice to HttpRequestType. A second group of static fields caches push-server
 * URLs, a user tag and server-info objects; SetPushServerInfo fills them, the IsNeedGet... checks
 * tell callers whether to fetch them again, GetCloudMsgHost builds on the stored push URL and
 * ResetCloudUserInfoAtLogout clears them.
 */
using System;
using System.Windows;
using CynoNia.Model;
using CynoNia.Model.Wins;
using CynoNia.Model.WinApi;
using CynoNia.Defines;
using CynoNia.SDK;

using CyvaRia;
using CyvaRia.Defines;

using EvraVia;
using EvraVia.Model;
using EvraVia.Model.ViewDefines;
using EvraVia.Model.ViewDefines.Playback;
using EvraVia.ViewsModule;
using EvraVia.ViewsModule.WebModule.CloudBusiness;
using EvraVia.ViewsModule.CloudMsgModle;
using CloudDefines = CynoNia.Defines.CloudDefines;

namespace EvraVia.Model.WebJobs
{
    public class CloudHostUrlHelper
    {
        /// <summary>
        /// SetPushServerInfo overwrites this on every call, zero included, unlike the string fields
        /// below it.
        /// </summary>
        static int _nCloudDevChanCount = 0;

        /// <summary>
        /// SetPushServerInfo replaces this only with a non-empty value. IsNeedGetPushServerInfo
        /// hands it out only when all three push strings are set.
        /// </summary>
        static string _sCloudUserTag = string.Empty;
       
        /// <summary>
        /// GetCloudMsgHost uses this as its host prefix. Until SetPushServerInfo stores a non-empty
        /// value, that method returns just the path suffix.
        /// </summary>
        static string _sPushServerUrl = string.Empty;
        static string _sPushServerSendMsgUrl = string.Empty;

        /// <summary>
        /// Inputs to GetCloudWebHost. With these defaults (zone not analysed, foreign net true),
        /// API hosts resolve to the foreign set until SetLoginMode changes them.
        /// </summary>
        public static bool _bHasAnalysisCloudZone = false;
        public static bool _bHasAnalysisToUseForeignNet = true;

        #region // base url info for cloud.
        /// <summary>
        /// 443 is the standard HTTPS port, which is why the host strings below carry no explicit
        /// port.
        /// </summary>
        public const int _nCloudUrlPort = 443;
        #endregion

        #region // req sub host url for cloud
        /// <summary>
        /// Most paths end in a "?service=..." query, so anything a caller adds after them must
        /// start with '&amp;'. A few, such as _sQueryDevicesLatest and the rekognition paths, are
        /// bare paths with no query.
        /// </summary>
        public const string _sGetPushSrvInfo = "/gateway?service=push.getPushServerInfo";
        public const string _sQueryDevicesLatest = "/push-msg/queryDevicesLatest";
        public const string _sQueryOneDevLatest = "/gateway?service=push-msg.queryLatest";
       
        public const string _sQueryAllDevs = "/gateway?service=user_ipc_setting_v3_0.get_all_devices";

        public const string _sGetLoginZone = "/gateway?service=user.get_user_zone_info";
        public const string _sCloudLogin = "/gateway?service=oauth.authorize";
        public const string _sCloudLogout = "/gateway?service=oauth.invalid_access_token";
        public const string _sQueryAccountInfo = "/gateway?service=user.get_user_info";
        public const string _sModifyAccountInfo = "/gateway?service=user.modify_user_info";
        public const string _sUserIPLocation = "/gateway?service=location.ip_location_check";
        public const string _sModifyAccountPwd = "/gateway?service=user.modify_password";

        public const string _sUploadIPCToCloud = "/gateway?service=user_ipc_setting_v2_0.add";
        public const string _sUpdateIPCAccount = "/gateway?service=user_ipc_setting_v2_0.update";
        public const string _sUpdateNVRAccount = "/gateway?service=user_nvr.update";
        public const string _sDeleteShareDevFromCloud = "/gateway?service=share-device.delete-sharedCamera";
        public const string _sDeleteIPCFromCloud = "/gateway?service=user_ipc_setting_v2_0.del";
        public const string _sDeleteIOTFromCloud = "/gateway?service=iot_app.delete";

        public const string _sUploadNVRToCloud = "/gateway?service=user_nvr.add";
        public const string _sDeleteNVRFromCloud = "/gateway?service=user_nvr.del";

        public const string _sUpdateIPCName = "/gateway?service=user_ipc_setting_v2_0.update_name";
        public const string _sUpdateNVRName = "/gateway?service=user_nvr.update";

        public const string _sQueryIfIOTDev = "/gateway?service=iot_app.device_config";
        public const string _sQueryIfIOTDevIsAdded = "/gateway?service=iot_app.query_add_iot_device_info";

        // pedestrian
        public const string _sQueryDevPedestrianStatus = "/gateway?service=pedestrian_detect.getLicenseStatus";
        public const string _sQueryDevPedestrianLicense = "/gateway?service=pedestrian_detect.license";
        public const string _sUpdateDevPedestrianLicense = "/gateway?service=pedestrian_detect.updateLicenseStatus";

        // upgrade
        public const string _sQueryIfDevHasNewUpgradeVersion = "/gateway?service=firmware.latest";
        public const string _sQueryIfNVRHasNewUpgradeVersion = "/gateway?service=firmware.nvr-upgrade";

        // service
        public const string _sQueryAllDevSrvs = "/gateway?service=query_user_all_services";
        public const string _sQueryOneDevSrvs = "/gateway?service=fcmall.get_current_service";
        public const string _sQueryOneDevMultiSrvs = "/gateway?service=fcmall.get_multi_current_service";
        public const string _sQueryAllUserStorageInfo = "/gateway?service=permission.query_user_storage_info";
        public const string _sQueryOneDevStorageInfo = "/gateway?service=permission.query_storage_info";
        public const string _sQueryStorageExpireTime = "/gateway?service=permission.query_store_expire_time";
        public const string _sActivateFree = "/gateway?service=permission.active_free";
        public const string _sQueryAllAuthedSrvItems = "/gateway?service=permission.query_user_ipcs_valid";
        public const string _sActivateSrv = "/gateway?service=permission.active";

        // pushupn
        public const string _sGetSecureSrvInfo = "/gateway?service=center.get_secure_serverInfo";
        public const string _sGetSecureSrvSign = "/gateway?service=center.getSign";
        public const string _sGetRichMediaDomain = "/gateway?service=push.getRichMediaServerDomain";
        public const string _sGetAIFaceMedia = "/rekognition/searchFaces/getImageByMediaId";
        public const string _sGetAIFacePosition = "/rekognition/searchFaces/getFacePositionListByMediaId";

        // upload file record.
        public const string _sGetWhichDateHasRecord = "/gateway?service=record.date.query";
        public const string _sGetDateRecordList = "/gateway?service=record.query";
        public const string _sGetOneRecordPlayUrl = "/gateway?service=record.play";
        public const string _sGetIfSupportDownloadRecord = "/gateway?service=record.download";

        // certificate SSL key url.
        public const string _sGetSSLCertificateKeyUrl = "/gateway?service=file_download.get_secret_key";
        public const string _sGetSSLCertificateDetailUrl = "/gateway?service=file_download.get_client_secret";
        public const string _sGetSSLSwitchStatusUrl = "/gateway?service=function_switch.get_function_switch_status";

        // smart AI switch.
        public const string _sGetSmartAIIniteStatusUrl = "/gateway?service=function_switch.get_all_smart_switch";
        public const string _sGetSmartAISwitchStatusUrl = "/rekognition/smart_service/query_switch_status";
        public const string _sSetSmartAISwitchStatusUrl = "/rekognition/smart_service/update_switch_status";

        /// <summary>
        /// Contains a {0} composite-format placeholder in the device segment, which must be filled
        /// with string.Format before the path is appended to a host.
        /// </summary>
        public const string _sWakeupLowPowerDeviceUrl = "/ilks/device/{0}/invokeDevice";

        // repeat UID warning.
        public const string _sGetRepeatUidUrl = "/repeatUID/records";
        #endregion

        #region // req sub host url for device local -> cloud.
        // device live rmtp setting.
        public const string _sDeviceLiveRTMPConfigUrl = "/gateway?service=user_ipc_setting_v2_0.RTMPSetting";
        public const string _sDeviceLiveRTMPConfigListUrl = "/gateway?service=user_ipc_setting_v2_0.RTMPSettingList";
        public const string _sDeviceLiveRTMPDeleteConfigUrl = "/gateway?service=user_ipc_setting_v2_0.delRTMPSetting";

        #region // upgrade vms to ipc event url.
        public const string _sUpgradeVMSUseInfo = "/fcmall/vmsDataStatistics";
        public const string _sUpgradeUID = "/gateway?service=tutkMigrate.getMigratedUidForVMS";
        public const string _sUpgradeVMS = "/gateway?service=software-version.getNewVersion";
        #endregion

        #region // vms event url.
        /// <summary>
        /// These already carry "?from=vms", so GetCloudUrlHostForWebBrowser can append its
        /// "&amp;oemCode=" parameter to them directly.
        /// </summary>
        public const string _sRegisterCloudAccount = "/user/register?from=vms";
        public const string _sCloudAccountFindPwd = "/user/findpass1?from=vms";
        #endregion
        #endregion

        #region // push url api.
        /// <summary>
        /// A command name used by the push channel, not a URL path; nothing in this class appends
        /// it to a host.
        /// </summary>
        public const string _sForceUpgradeCmd = "ForceUpgrade";
        #endregion

        #region // request content type.
        /// <summary>
        /// The two form content types differ only in the explicit UTF-8 charset suffix.
        /// </summary>
        public const string _sCloudReqCommConnType = "application/x-www-form-urlencoded;charset=utf-8";
        public const string _sHttpClientReqCommConnType = "application/x-www-form-urlencoded";
        #endregion


        #region // private method.
        /// <summary>
        /// Starts at true and turns false only when StringHelper.Compare matches the saved language
        /// with LanguageString.Language_ZhCHS. If the comparison throws, the method still returns
        /// true, so the fallback is "foreign".
        /// </summary>
        private static bool IsForeignLanguage()
        {
            bool bIsForeign = true;

            try
            {              
                if (StringHelper.Compare(LocalConfigHelper._SavedLanguage, LanguageString.Language_ZhCHS, true))
                {
                    bIsForeign = false;
                }                
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return bIsForeign;
        }
        #endregion

        #region // public method.
        // set current login in enum type(is login or has analysis the type).
        public static void SetLoginMode(bool bIsLoginedCloud, bool bIsLoginedAtForeignNet)
        {
            try
            {                
                // Only stores the two flags. They take effect on the next host lookup, because
                // GetCloudWebHost reads them on every call rather than caching a host.
                _bHasAnalysisCloudZone = bIsLoginedCloud;
                _bHasAnalysisToUseForeignNet = bIsLoginedAtForeignNet;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Chooses between the test and production rekognition hosts using only the test-cloud
        /// setting; zone, language and SSL state play no part.
        /// </summary>
        public static string GetRichMediaWebHost()
        {
            string sHostUrl = string.Empty;

            try
            {   
                sHostUrl = LocalConfigHelper._UseTestCloud ? "https://test-rekognition.vendorcloud.example" : "https://rekognition.vendorcloud.example";
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return sHostUrl;
        }
        #endregion

        #region // cloud & oem cloud public method.
        /// <summary>
        /// Returns a base host with no path. bIsUseSecurity is in/out and may be turned off;
        /// bIsUseForeignUrl reports the zone that was chosen. Example: test cloud, foreign zone,
        /// API host requested, security requested and the SSL checks passing gives the security
        /// test API host. With a failed SSL check, the same call gives the plain test API host and
        /// sets the caller's flag to false.
        /// </summary>
        private static string GetCloudWebHost(bool bIsUseForWebBrowser, ref bool bIsUseSecurity, bool bIsNeedApiHostNotIEHost, 
                                              out bool bIsUseForeignUrl, bool bCallAtSwitchLoginCloudZone = false, CloudDefines.LoginCloudType nSwitchLoginCloudType = CloudDefines.LoginCloudType.ForeignNet)
        {   
            string sHostUrl = string.Empty;
            bIsUseForeignUrl = true;
            
            try
            {
                // The security host is only used when CloudCertificateBusiness reports both SSL
                // ability and the newest SSL. Otherwise the flag is cleared here, and the change
                // reaches callers that passed their own variable by ref.
                if (bIsUseSecurity)
                {
                    if (!CloudCertificateBusiness._bHasSSLAbility || !CloudCertificateBusiness._bIsUsingNewestSSL)
                    {
                        bIsUseSecurity = false;
                    }
                }

                bool bIsOEMServer = IVYPublishDefines._bIsOEMVersion;
                // Read as: if the zone is not yet analysed and this is for a web browser and the
                // language is Language_ZhCHS, use domestic. Otherwise, when switching zones, use
                // foreign only when the requested type is ForeignNet. When not switching, use
                // foreign if the zone is unanalysed, and follow _bHasAnalysisToUseForeignNet if it
                // is analysed. Example: analysed zone, foreign net false, no switch gives false,
                // so a domestic host is used.
                bIsUseForeignUrl = !_bHasAnalysisCloudZone && bIsUseForWebBrowser && !IsForeignLanguage() ? false : 
                                                                                    (bCallAtSwitchLoginCloudZone || !_bHasAnalysisCloudZone 
                                                                                                                 || _bHasAnalysisToUseForeignNet) 
                                                                                                                ? (bCallAtSwitchLoginCloudZone ? nSwitchLoginCloudType==CloudDefines.LoginCloudType.ForeignNet : true) : false;
                // The domestic branch ignores bIsUseSecurity and the OEM flag: it only picks test
                // or production, and API or web host.
                if (!bIsUseForeignUrl)
                {
                    if (LocalConfigHelper._UseTestCloud)
                    {
                        sHostUrl = bIsNeedApiHostNotIEHost ? "https://test-api.vendorcloud-cn.example" : "https://test.vendorcloud-cn.example";
                    }
                    else
                    {                           
                        sHostUrl = bIsNeedApiHostNotIEHost ? "https://api.vendorcloud-cn.example" : "https://www.vendorcloud-cn.example";
                    }
                }
                else
                {
                    // On the foreign test cloud, a security variant exists only for the API host;
                    // the web host is the same either way.
                    if (LocalConfigHelper._UseTestCloud)
                    {
                        if (bIsNeedApiHostNotIEHost)
                        {
                            sHostUrl = bIsUseSecurity ? "https://security-test-api.vendorcloud.example" : "https://test-api.vendorcloud.example";
                        }
                        else
                        {
                            sHostUrl = "https://test.vendorcloud.example";
                        }
                    }
                    else
                    {
                        // For OEM builds, browser pages on the foreign production cloud go to the
                        // OEM notice host whatever bIsNeedApiHostNotIEHost says. API callers pass
                        // false for bIsUseForWebBrowser and never reach this host.
                        if (bIsUseForWebBrowser && bIsOEMServer)
                        {
                            sHostUrl = "https://notice.oemcloud.example";                               
                        }
                        else
                        {
                            if (bIsNeedApiHostNotIEHost)
                            {                                   
                                sHostUrl = bIsUseSecurity ? "https://security-api.vendorcloud.example" : "https://api.vendorcloud.example";
                            }
                            else
                            {
                                sHostUrl = "https://www.vendorcloud.example";
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return sHostUrl;
        }

        /// <summary>
        /// Starts from POST so the out value is defined even if the assignment fails; true selects
        /// GET.
        /// </summary>
        private static void GetApiRequestType(bool bIsUseGetApiNotPostApi, out HttpRequestType nHttpRequestType)
        {
            nHttpRequestType = HttpRequestType.POST;

            try
            {
                nHttpRequestType = bIsUseGetApiNotPostApi ? HttpRequestType.GET : HttpRequestType.POST;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Passes bCallAtSwitchLoginCloudZone as true with the web-browser flag false, so the first
        /// test in GetCloudWebHost is false. The zone then comes only from nSwitchLoginCloudType,
        /// ignoring the cached zone flags. bIsUseSSLRequest is a value parameter here, so any SSL
        /// downgrade stays inside this method.
        /// </summary>
        public static string GetCloudApiHostAtSwitchCloudZone(bool bIsUseSSLRequest, bool bIsUseGetApiNotPostApi, CloudDefines.LoginCloudType nSwitchLoginCloudType, string sHostApiEx, out HttpRequestType nHttpRequestType)
        {
            string sApiUrlHost = string.Empty;
            nHttpRequestType = HttpRequestType.POST;

            try
            {
                bool bIsNeedApiHostNotIEHost = true;
                bool bCallAtSwitchLoginCloudZone = true;
                bool bIsUseForeignUrl;
                sApiUrlHost = GetCloudWebHost(false, ref bIsUseSSLRequest, bIsNeedApiHostNotIEHost, out bIsUseForeignUrl, bCallAtSwitchLoginCloudZone, nSwitchLoginCloudType);               
                sApiUrlHost = sApiUrlHost + sHostApiEx;
                 
                GetApiRequestType(bIsUseGetApiNotPostApi, out nHttpRequestType);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return sApiUrlHost;
        }

        /// <summary>
        /// Applies the same SSL checks as GetCloudWebHost and reports the result back through the
        /// ref flag. The host itself depends only on the test-cloud setting.
        /// </summary>
        public static string GetSmartAIApiHost(ref bool bIsUseSSLRequest, bool bIsUseGetApiNotPostApi, string sHostApiEx, out HttpRequestType nHttpRequestType)
        {
            string sApiUrlHost = string.Empty;
            nHttpRequestType = HttpRequestType.POST;

            try
            {
                if (bIsUseSSLRequest)
                {
                    if (!CloudCertificateBusiness._bHasSSLAbility || !CloudCertificateBusiness._bIsUsingNewestSSL)
                    {
                        bIsUseSSLRequest = false;
                    }
                }

                sApiUrlHost = LocalConfigHelper._UseTestCloud ? "https://test-rekognition.vendorcloud.example" : "https://rekognition.vendorcloud.example";
                sApiUrlHost = sApiUrlHost + sHostApiEx;

                GetApiRequestType(bIsUseGetApiNotPostApi, out nHttpRequestType);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return sApiUrlHost;
        }

        /// <summary>
        /// Always requests an API host, not a browser one. The cached zone flags and language
        /// decide domestic or foreign, and the caller's SSL flag may come back cleared.
        /// </summary>
        public static string GetCloudApiHost(ref bool bIsUseSSLRequest, bool bIsUseGetApiNotPostApi, string sHostApiEx, out HttpRequestType nHttpRequestType)
        {
            string sApiUrlHost = string.Empty;
            nHttpRequestType = HttpRequestType.POST;

            try
            {
                bool bIsNeedApiHostNotIEHost = true;                
                bool bIsUseForeignUrl;
                sApiUrlHost = GetCloudWebHost(false, ref bIsUseSSLRequest, bIsNeedApiHostNotIEHost, out bIsUseForeignUrl);
                sApiUrlHost = sApiUrlHost + sHostApiEx;

                GetApiRequestType(bIsUseGetApiNotPostApi, out nHttpRequestType);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return sApiUrlHost;
        }


        /// <summary>
        /// Fills sUrl with the plain host first. sSecurityUrl stays empty unless SSL is usable; the
        /// caller can tell from that empty value that no security host applies.
        /// </summary>
        public static void GetCloudBaseUrlHost(out string sUrl, out string sSecurityUrl, bool bIsNeedApiHostNotIEHost = true)
        {
            sUrl = string.Empty;
            sSecurityUrl = string.Empty;

            try
            {                
                bool bIsUseSecurity = false;
                bool bIsUseForeignUrl;
                sUrl = GetCloudWebHost(false, ref bIsUseSecurity, bIsNeedApiHostNotIEHost, out bIsUseForeignUrl);

                // Repeats the SSL test from GetCloudWebHost so the second lookup is skipped when
                // it would downgrade to the plain host anyway. In the domestic zone, or when a web
                // host is requested, the second lookup returns the same host as sUrl.
                if (!CloudCertificateBusiness._bHasSSLAbility || !CloudCertificateBusiness._bIsUsingNewestSSL)
                {                     
                    return;
                }
                
                bIsUseSecurity = true;
                sSecurityUrl = GetCloudWebHost(false, ref bIsUseSecurity, bIsNeedApiHostNotIEHost, out bIsUseForeignUrl);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Takes the security preference from the saved local setting. Because the flag is a local
        /// copy, any SSL downgrade is not reported to the caller.
        /// </summary>
        public static string GetCloudBaseUrlHost(bool bIsNeedApiHostNotIEHost = true)
        {
            string sHostUrl = string.Empty;
           
            try
            {                
                bool bIsUseSecurity = LocalConfigHelper._UseSecurityCloud;
                bool bIsUseForeignUrl;
                sHostUrl = GetCloudWebHost(false, ref bIsUseSecurity, bIsNeedApiHostNotIEHost, out bIsUseForeignUrl);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return sHostUrl;
        }

        /// <summary>
        /// Unlike GetCloudBaseUrlHost, this passes the web-browser flag as true, so the language
        /// rule and the OEM notice host can apply. It also returns the chosen zone through
        /// bIsUseForeignUrl.
        /// </summary>
        public static string GetCloudBaseUrlHostForWebBrowser(out bool bIsUseForeignUrl, bool bIsNeedApiHostNotIEHost = true)
        {
            string sHostUrl = string.Empty;
            bIsUseForeignUrl = true;
            
            try
            {               
                bool bIsUseSecurity = LocalConfigHelper._UseSecurityCloud;
                sHostUrl = GetCloudWebHost(true, ref bIsUseSecurity, bIsNeedApiHostNotIEHost, out bIsUseForeignUrl);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return sHostUrl;
        }

        /// <summary>
        /// Always asks for the web-page host, not the API host, with the browser rules applied,
        /// then appends sHostUrlEx directly with no separator.
        /// </summary>
        public static string GetCloudUrlHostForWebBrowser(string sHostUrlEx)
        {
            string sHostUrl = string.Empty;
            
            try
            {
                bool bIsUseForeignUrl;
                bool bIsNeedApiHostNotIEHost = false;               
                bool bIsUseSecurity = LocalConfigHelper._UseSecurityCloud;
                sHostUrl = GetCloudWebHost(true, ref bIsUseSecurity, bIsNeedApiHostNotIEHost, out bIsUseForeignUrl);
                sHostUrl = sHostUrl + sHostUrlEx;

                // The "&" assumes sHostUrlEx already has a query string, as _sRegisterCloudAccount
                // and _sCloudAccountFindPwd do. The OEM code is appended as stored, with no URL
                // encoding here.
                if (IVYPublishDefines._bIsOEMVersion)
                {
                    sHostUrl = sHostUrl + "&oemCode="  + IVYPublishDefines._sVMSOEMCodeForCloud;
                }
            
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return sHostUrl;
        }

        #endregion

        #region // pushupn server info.
        /// <summary>
        /// Server-info objects cached after they are fetched. IsNeedGetRichMediaSrvInfo inspects
        /// them, and ResetCloudUserInfoAtLogout sets them back to null.
        /// </summary>
        public static CloudDefines.CloudSrvSignInfo _objCloudSrvSignInfo = null;
        public static CloudDefines.CloudSecureSrvInfo _objCloudSecureSrvInfo = null;
        public static CloudDefines.RichMediaSrvInfo _objRichMediaSrvInfo = null;
        
        /// <summary>
        /// Clears the push URLs, the user tag and the three cached objects, so that after logout
        /// both IsNeedGet... checks return true. The zone flags and the channel count are left as
        /// they are.
        /// </summary>
        public static void ResetCloudUserInfoAtLogout()
        {
             try
             {
                _sPushServerUrl = string.Empty;
                _sPushServerSendMsgUrl = string.Empty;
                 _sCloudUserTag = string.Empty;

                _objCloudSrvSignInfo = null;
                _objCloudSecureSrvInfo = null;
                 _objRichMediaSrvInfo = null;
             }
             catch (Exception ex)
             {
                 ExceptionHelper.ExceptionParser(false, ref ex, true);
             }
        }

        // set push server url.
        public static void SetPushServerInfo(int nChannelCount, string sPushServerUrl, string sPushServerSendMsgUrl, string sCloudUserTag)
        {
            try
            {
                // The count is stored on every call, while each string is kept unless a non-empty
                // replacement is passed. CloudMsgPushModule.InitPushServer then runs after these
                // stores on every call, even when no string changed.
                _nCloudDevChanCount = nChannelCount;

                // The null-and-length test means passing null or "" keeps the previously stored
                // value instead of clearing it.
                if (sPushServerSendMsgUrl != null && sPushServerSendMsgUrl.Length > 0)
                {
                    _sPushServerSendMsgUrl = sPushServerSendMsgUrl;
                }

                if (sPushServerUrl != null && sPushServerUrl.Length > 0)
                {
                    _sPushServerUrl = sPushServerUrl;
                }

                if (sCloudUserTag != null && sCloudUserTag.Length > 0)
                {
                    _sCloudUserTag = sCloudUserTag;
                }

                // init push server.
                CloudMsgPushModule.InitPushServer();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Returns true as soon as any of the three push strings is empty, checked in the order
        /// send URL, server URL, tag. sCloudUserTag is filled only on the false path and is left
        /// empty whenever a fetch is needed.
        /// </summary>
        public static bool IsNeedGetPushServerInfo(out string sCloudUserTag)
        {
            bool bIsNeedGetPushInfo = true;
            sCloudUserTag = string.Empty;

            try
            {
                if (StringHelper.IsEmpty(ref _sPushServerSendMsgUrl))
                {
                    return bIsNeedGetPushInfo;
                }

                if (StringHelper.IsEmpty(ref _sPushServerUrl))
                {
                    return bIsNeedGetPushInfo;
                }

                if (StringHelper.IsEmpty(ref _sCloudUserTag))
                {
                    return bIsNeedGetPushInfo;
                }

                bIsNeedGetPushInfo = false;
                sCloudUserTag = _sCloudUserTag;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return bIsNeedGetPushInfo;
        }
        /// <summary>
        /// Returns false only when all three cached objects exist and their nested fields pass the
        /// checks below; any gap means the info must be fetched again.
        /// </summary>
        public static bool IsNeedGetRichMediaSrvInfo()
        {
            bool bIsNeedGetRichMediaInfo = true;

            try
            {
                // The objects are tested for null before their members are read, so the later
                // member checks cannot dereference a missing object.
                if (_objCloudSrvSignInfo == null || _objCloudSecureSrvInfo == null || _objRichMediaSrvInfo == null)
                {
                    return bIsNeedGetRichMediaInfo;
                }

                // The sign fields and the security and send URLs are only tested for null, so an
                // empty string there counts as present. storeUrl and the rich-media url below go
                // through StringHelper.IsEmpty instead.
                if (_objCloudSrvSignInfo.subsign == null || _objCloudSrvSignInfo.data == null ||
                    _objCloudSrvSignInfo.data.sign == null || _objCloudSrvSignInfo.data.pushSign == null)
                {
                    return bIsNeedGetRichMediaInfo;
                }

                if (_objCloudSecureSrvInfo.data == null || _objCloudSecureSrvInfo.data.securityUrl == null ||
                    _objCloudSecureSrvInfo.data.sendMsgUrl == null)
                {
                    return bIsNeedGetRichMediaInfo;
                }

                // Copied into a local because StringHelper.IsEmpty takes its argument by ref.
                string sCheckUrl = _objCloudSecureSrvInfo.data.storeUrl;
                if (StringHelper.IsEmpty(ref sCheckUrl))
                {
                    return bIsNeedGetRichMediaInfo;
                }

                sCheckUrl = _objRichMediaSrvInfo.url;
                if (StringHelper.IsEmpty(ref sCheckUrl))
                {
                    return bIsNeedGetRichMediaInfo;
                }

                bIsNeedGetRichMediaInfo = false;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return bIsNeedGetRichMediaInfo;
        }

        /// <summary>
        /// Joins the stored push server URL with the given path. It doesn't consult the zone, test
        /// or SSL settings, so the result depends entirely on the last non-empty value stored by
        /// SetPushServerInfo.
        /// </summary>
        public static string GetCloudMsgHost(bool bIsUseGetApiNotPostApi, string sHostApiEx, out HttpRequestType nHttpRequestType)
        {
            string sApiUrlHost = string.Empty;
            nHttpRequestType = HttpRequestType.POST;

            try
            {
                sApiUrlHost = _sPushServerUrl;
       
                sApiUrlHost = sApiUrlHost + sHostApiEx;

                GetApiRequestType(bIsUseGetApiNotPostApi, out nHttpRequestType);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return sApiUrlHost;
        }


        #endregion
    }
}
