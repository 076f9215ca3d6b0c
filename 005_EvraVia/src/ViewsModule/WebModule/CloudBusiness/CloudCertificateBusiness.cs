/*
 * Fetches an updated SSL certificate from a cloud gateway in up to three requests and stores it,
 * re-encrypted with the local key, as the SSL content in VMSConfigDefines. UpdateSSLCertificate
 * calls GetSSLSwitchStatus, then GetSSLCertificateInfos(true) to obtain a key, then
 * GetSSLCertificateInfos(false) to obtain the encrypted certificate. A false result or a nonzero
 * cloud error code at any step ends the chain. The static fields carry state between steps: the
 * key from the second call is needed by the third, and _bHasSSLAbility from the first call decides
 * whether the others run. Exceptions go to ExceptionHelper and are not rethrown.
 */
using System;
using System.Collections.Generic;
using System.Windows;

using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;

using EvraVia.Defines;
using EvraVia.ViewsModule.DataBaseModule;

using CynoNia.Defines;
using CynoNia.Defines.CloudDefines;

using VMSDatabase.Model.Database;

using CynoNia.Model.Http;

using CynoNia.Model.Log;

using EvraVia.Model.WebJobs;
using Newtonsoft.Json;

namespace EvraVia.ViewsModule.WebModule.CloudBusiness
{
    class CloudCertificateBusiness
    {
        #region Fields

        /// <summary>
        /// Cloud error code that both certificate steps treat as already current:
        /// UpdateSSLCertificate returns true and sets _bIsUsingNewestSSL instead of failing.
        /// </summary>
        private const int nErrorCode_SSL = 30093;

        /// <summary>
        /// Public; set by GetSSLSwitchStatus to whether data.doubleSwitch is 2. It starts true and
        /// keeps its last value when the switch request fails.
        /// </summary>
        public static bool _bHasSSLAbility = true;
        /// <summary>
        /// Set true on error code 30093 or after a new certificate is stored; the detail step
        /// clears it before its checks.
        /// </summary>
        public static bool _bIsUsingNewestSSL = false;
        /// <summary>
        /// Key recovered by the key step and used as the AES key of the detail step, which fails
        /// while this is empty; it is not cleared here, so a key from an earlier call stays in
        /// place.
        /// </summary>
        private static string _sUpdateSSLKey = string.Empty;
        private static string _sUpdateSSLDetail = string.Empty;

        #endregion

        #region Methods

        /// <summary>
        /// Returns true when the switch reports no SSL ability, when either certificate step
        /// returns 30093, or when the new certificate was stored; nResult holds the error code of
        /// the last step run and sErrorMsg the message from the HTTP call.
        /// </summary>
        public static bool UpdateSSLCertificate(out int nResult, out string sErrorMsg)
        {
            bool bResult = false;
            nResult = 0;
            sErrorMsg = string.Empty;
            try
            {
                //0.GET VMS HAVE SSL API //
                if (!(bResult = GetSSLSwitchStatus(out nResult, out sErrorMsg)) || 0 != nResult)
                    return bResult;

                // Here the switch request succeeded, so bResult is true: with doubleSwitch not 2
                // the caller sees success and no certificate request is made.
                if (!_bHasSSLAbility)
                    return bResult;

                //1.GET VMS SSL SECRET KEY [Attention : Secret Key != SSL Secret in Local]//
                bResult = GetSSLCertificateInfos(true, out nResult, out sErrorMsg);
                // Code 30093 from the key step ends the chain with success and the detail step is
                // never called.
                if (nErrorCode_SSL == nResult)
                {
                    _bIsUsingNewestSSL = true;
                    return true;
                }
                else if (0 != nResult || !bResult)
                    return bResult;

                //2.GET SSL SECRET INFOS //
                bResult = GetSSLCertificateInfos(false, out nResult, out sErrorMsg);
                // Same handling for the detail step; any other nonzero code comes with a false
                // result, since the step sets bResult true only at its end.
                if (nErrorCode_SSL == nResult)
                {
                    _bIsUsingNewestSSL = true;
                    return true;
                }
                else if (0 != nResult || !bResult)
                    return bResult;

                // bResult holds the secret step's result here.
                return bResult;
            }
            catch (Exception ex)
            {
                // Each step catches its own exceptions, so this mainly guards the calls
                // themselves; bResult keeps the last value assigned.
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return bResult;
        }
    
        //******** Step 1: Get VMS Server CA Switch GET from Norvenix Cloud Server **********//
        private static bool GetSSLSwitchStatus(out int nResult, out string sErrorMsg)
        {
            // Returns true only when the cloud answers without an error code, and only then
            // updates _bHasSSLAbility; false with nResult 0 means no request was made, or the
            // response was empty or could not be parsed.
            bool bResult = false;
            nResult = 0;
            sErrorMsg = string.Empty;
            try
            {
                // Without VMSCommService access or a logged-in account nothing is sent and the
                // result is false with nResult 0.
                if (!CloudBusinessModule.IsCanAccess(CloudUsageType.VMSCommService))
                    return bResult;

                AccountInfoInDb cAcountInfo = null;
                bool bHasAccountFromDb = false;
                if (!UserAccessUniqueModule.GetAlreadyLoginedAccount(ref cAcountInfo, out bHasAccountFromDb))
                    return bResult;

                bool bIsUseHttps = false;
                bool bIsUseGetApiNotPostApi = true;
                string sPostContenxt = "/gateway?service=function_switch.get_function_switch_status";
                HttpRequestType eRequestType;
                // GetCloudApiHost builds the full URL from the gateway path, can change
                // bIsUseHttps through ref and chooses eRequestType; both are passed unchanged to
                // the request.
                string sHttpPostFullUrl = CloudHostUrlHelper.GetCloudApiHost(ref bIsUseHttps, bIsUseGetApiNotPostApi, sPostContenxt, out eRequestType);

                Dictionary<string, string> cUrlPathArgs = new Dictionary<string, string>();

                // Form fields identify the logged-in account by its UniqueKey and AccessToken.
                Dictionary<string, string> cPostArgs = new Dictionary<string, string>()
                {
                    {"clientId","YOUR_CLIENT_ID"},
                    {"openId",cAcountInfo.UniqueKey},
                    {"accessToken",cAcountInfo.AccessToken}
                };

                Exception ex = null;
                string sGlobalThirdInfoJson = HttpWebSockHelper.HttpRequestContent(bIsUseHttps, eRequestType, sHttpPostFullUrl,
                                                                                          cUrlPathArgs, cPostArgs, System.Text.Encoding.UTF8,
                                                                                          @"application/x-www-form-urlencoded;charset=utf-8",
                                                                                          out ex, out sErrorMsg);

                if (StringHelper.IsEmpty(ref sGlobalThirdInfoJson))
                {
                    // nResult is still 0 here, so the log entry records code 0.
                    LogHelper.WriteDebugLog(nResult, LogWriteFilter._nWebDebugLog, "Cloud-call VMS-GetSSLSwitchStatus none response");
                    return bResult;
                }
                //2.DESERIALIZE THIRD INFOS//
                CloudSSLStatus cCloudSSLStatus = JsonConvert.DeserializeObject<CloudSSLStatus>(sGlobalThirdInfoJson);
                if (null == cCloudSSLStatus)
                    return bResult;
                
                // errorCode arrives as a string: null or empty counts as 0, otherwise it is
                // parsed, e.g. "30093" gives 30093; a non-numeric string makes Convert.ToInt32
                // throw and the catch returns false.
                nResult = (null != cCloudSSLStatus.errorCode && cCloudSSLStatus.errorCode.Length > 0)? Convert.ToInt32(cCloudSSLStatus.errorCode) : 0;
                if (0 != nResult)
                    return bResult;

                bResult = true;
                _bHasSSLAbility = (2 == cCloudSSLStatus.data.doubleSwitch);
                return bResult;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return bResult;
        }

        //******** Step 2: Get VMS Server CA SECRET PART I : SECRET GET//
        //******** Step 3: Get VMS Server CA SECRET PART II: SECRET DETAIL//
        private static bool GetSSLCertificateInfos(bool bIsGetSSLKeyNotDetail, out int nResult, out string sErrorMsg)
        {
            // With true, requests a secret key and stores it in _sUpdateSSLKey; with false,
            // requests the encrypted certificate, decrypts and checks it with that key, and stores
            // it re-encrypted with the local key. Returns true only when the chosen branch
            // completes.
            bool bResult = false;
            nResult = 0;
            sErrorMsg = string.Empty;
            try
            {
                if (!CloudBusinessModule.IsCanAccess(CloudUsageType.VMSCommService))
                    return bResult;

                AccountInfoInDb cAcountInfo = null;
                bool bHasAccountFromDb = false;
                if (!UserAccessUniqueModule.GetAlreadyLoginedAccount(ref cAcountInfo, out bHasAccountFromDb))
                    return false;

                //1.Generate Content//
                string sPostContenxt = string.Empty;
                // The flag only selects the gateway service; the form fields are the same for both
                // calls.
                sPostContenxt = bIsGetSSLKeyNotDetail ? "/gateway?service=file_download.get_secret_key" : "/gateway?service=file_download.get_client_secret";

                //2.Access Global Server//
                bool bIsUseHttps = false;
                bool bIsUseGetApiNotPostApi = true;
                //Access the same with SSL Server !//
                HttpRequestType eRequestType;
                string sHttpPostFullUrl = CloudHostUrlHelper.GetCloudApiHost(ref bIsUseHttps, bIsUseGetApiNotPostApi, sPostContenxt, out eRequestType);

                // The current SSL content is hex text encrypted with the local key from GetSSLKey;
                // it is decrypted and its SHA-256 is sent as the sha field, and if decryption
                // fails no request is made.
                byte[] pCloudCrc32SecretEncryptByte = StringHelper.ParseHexToToByteString(VMSConfigDefines.GetSSLContent());
                byte[] pCloudCrc32SecretTextByte;
                if (!AESHelper.DecryptAsCloudRule(ref pCloudCrc32SecretEncryptByte, VMSConfigDefines.GetSSLKey(), out pCloudCrc32SecretTextByte))
                    return bResult;

                string sSha256 = SHAHelper.SHA256EncryptString(ref pCloudCrc32SecretTextByte);
                string sIsUsingNewestSSL = "1";
                string sCertType = "5";
                // sign is the MD5 of the concatenation "1" + AccessToken + sha + "5" + "1" in that
                // order; the AccessToken itself is not sent as a separate field.
                string sMd5 = StringHelper.GenerateMD5(sIsUsingNewestSSL + cAcountInfo.AccessToken + sSha256 + sCertType + "1");

                //5.Create Post Content//
                Dictionary<string, string> cUrlPathArgs = new Dictionary<string, string>();
                Dictionary<string, string> cPostArgs = new Dictionary<string, string>()
                {
                    {"openId",cAcountInfo.UniqueKey},
                    {"clientType","1"},
                    {"certType",sCertType},
                    {"sysType","1"},
                    {"sha",sSha256},
                    {"sign",sMd5},
                };

                //6.Start Requesting//
                Exception ex = null;
                string pResponseResult = HttpWebSockHelper.HttpRequestContent(bIsUseHttps, eRequestType, sHttpPostFullUrl,
                                                                              cUrlPathArgs, cPostArgs,
                                                                              System.Text.Encoding.UTF8,@"application/x-www-form-urlencoded;charset=utf-8",
                                                                              out ex, out sErrorMsg);

                if (StringHelper.IsEmpty(ref pResponseResult))
                {
                    // nResult is still 0 here, so the log entry records code 0.
                    LogHelper.WriteDebugLog(nResult, LogWriteFilter._nWebDebugLog, "Cloud-call VMS-GetSSLCertificateInfos none response");
                    return bResult;
                }

                if (bIsGetSSLKeyNotDetail)
                {
                    CloudSSLKey pCloudSslKey = JsonConvert.DeserializeObject<CloudSSLKey>(pResponseResult);
                    if (null == pCloudSslKey)
                        return bResult;
                    
                    // Same string-to-int parsing as in the switch step.
                    nResult = (null != pCloudSslKey.errorCode && pCloudSslKey.errorCode.Length > 0) ? Convert.ToInt32(pCloudSslKey.errorCode) : 0;
                    if (0 != nResult)
                        return bResult;

                    string sSecretKeyBase64 = pCloudSslKey.data.secretKey;
                    string sPublicKeyBase64 = pCloudSslKey.data.pubKey;

                    // The returned secretKey is decrypted with the returned pubKey and kept for
                    // the detail call; this branch does not change _bIsUsingNewestSSL.
                    _sUpdateSSLKey = RSAHelper.DecryptByPublicKey(sSecretKeyBase64, sPublicKeyBase64);
                }
                else
                {
                    // Cleared before any check, so every failed detail step leaves it false.
                    _bIsUsingNewestSSL = false;
                    //2.DESERIALIZE THIRD INFOS//
                    CloudSSLSecret pCloudSSLDetailInfo = JsonConvert.DeserializeObject<CloudSSLSecret>(pResponseResult);
                    // Fails before reading the response when the key step has not stored a key.
                    if (null == pCloudSSLDetailInfo || StringHelper.IsEmpty(ref _sUpdateSSLKey))
                        return bResult;
                    
                    nResult = (null != pCloudSSLDetailInfo.errorCode && pCloudSSLDetailInfo.errorCode.Length > 0) ? Convert.ToInt32(pCloudSSLDetailInfo.errorCode) : 0;
                    if (0 != nResult)
                        return bResult;

                    _sUpdateSSLDetail = pCloudSSLDetailInfo.data.certSecret;
                    string sUpdateSSLContentSha256 = pCloudSSLDetailInfo.data.sha256;
                    // certSecret is hex; it is decrypted with _sUpdateSSLKey, and the SHA-256 of
                    // the plaintext must equal the returned sha256 string, otherwise nothing is
                    // stored.
                    byte[] pSSLDetailEncryptByte = StringHelper.ParseHexToToByteString(_sUpdateSSLDetail);
                    byte[] pSSLDetailTextByte;
                    if (!AESHelper.DecryptAsCloudRule(ref pSSLDetailEncryptByte, _sUpdateSSLKey, out pSSLDetailTextByte))
                        return bResult;
                    if (SHAHelper.SHA256EncryptString(ref pSSLDetailTextByte) != sUpdateSSLContentSha256)
                        return bResult;

                    // The verified plaintext is re-encrypted with the local key and saved as hex,
                    // the same form this method decrypts before its next request; writing it to a
                    // file is done by CloudCertificateFile.UpdateSSLFile, which is not called
                    // here.
                    byte[] pSSLContentAES256Byte = AESHelper.EncryptAsCloudRule(ref pSSLDetailTextByte, VMSConfigDefines.GetSSLKey());
                    VMSConfigDefines.SetSSLContent(StringHelper.ParseByteToHexStr(ref pSSLContentAES256Byte));

                    _bIsUsingNewestSSL = true;
                }
                bResult = true;
                return bResult;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return bResult;
        }
        #endregion

}
}
