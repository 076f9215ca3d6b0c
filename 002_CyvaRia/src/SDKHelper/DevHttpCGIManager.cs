/*
 * Sends CGI commands to devices over HTTP GET and turns each reply into a status code and a parsed
 * object. GenDeviceHttpQueryInfos turns a device key into a CGIProxy URL prefix plus the stored
 * account. HandleSendCmdToDevice uses that lookup for key-based calls, while HandleSetCmdToDevice
 * works from a prefix the caller already holds. Both pass the request to
 * HttpGetRequestNoUsingUrlEncode, which waits a bounded time for the reply and hands it to
 * DeviceCmdManager.ParseCGIRespToResult. The public Get and Set wrappers only choose the command
 * name and fill the parameter dictionary. Every method catches its own exceptions, reports them
 * through ExceptionHelper, and starts from a false return (and, where it has one, a result of 1),
 * so any early exit reports failure.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using CyvaRia.Model.Device.Child;
using CynoNia.Defines;
using CynoNia.Model.Http;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using VMSDatabase.Model.Database;
using System.Text;
using CyvaRia.Defines;

namespace CyvaRia.SDKHelper
{
    /// <summary>
    /// Holds only static members, so calls share no state; each request builds its own header and
    /// parameter dictionaries.
    /// </summary>
    public class DevHttpCGIManager
    {
        #region Structs:

        public class DevSupperAccountInfo
        {
            public string UserName { get; set; }
            public string Password { get; set; }
        }
        #endregion Structs.

        #region Static Methods:


        /// <summary>
        /// 根据设备查询出HTTP请求的关键信息，返回HTTP前缀、设备的超级账号及索引
        /// </summary>
        /// <param name="sDevUniqueKey"></param>
        /// <returns></returns>
        public static bool GenDeviceHttpQueryInfos(string sDevUniqueKey, out string sHttpRequestUrl, out string sUserName, out string sPassword, out int nSupperAccountIndex)
        {
            bool bRet = false;
            sHttpRequestUrl = string.Empty;
            sUserName = string.Empty;
            sPassword = string.Empty;
            // The index output is set to 1 here and nothing below changes it.
            nSupperAccountIndex = 1;    //默认设备的超级账号是第一位

            #region 设备查询。
            try
            {
                #region  查找设备。
                // If the device cannot be found or fails the non-null check, the method returns
                // false with every string output still empty.
                DeviceInfo deviceInfo = DeviceInfosModule.FindDevice(sDevUniqueKey);
                if (!DeviceInfo.CheckDevInfoNotNull(ref deviceInfo))
                    return bRet;


                DevInfoInDb devInfoInDb = null;
                // devInfoInDb is filled by reference; if it stays null, the property access below
                // throws and the catch turns that into a false return.
                deviceInfo.GetDevInfoInDb(ref devInfoInDb);

                #endregion  查找设备.

                #region 超级账号检查。
                // When the stored user compares equal to "admin" (third argument true),
                // CheckUserNameNPwd is called with that user and an empty password. The
                // credentials are copied out only after this call.
                if (StringHelper.Compare(devInfoInDb.User, "admin", true))
                {
                    DeviceInfosModule.CheckUserNameNPwd(ref deviceInfo, devInfoInDb.User, string.Empty);
                }

                sUserName = devInfoInDb.User;
                sPassword = devInfoInDb.Password;
                #endregion 超级账号检查。

                #region IP及端口检查。
                string sDeviceIp = devInfoInDb.IP;
                string sDevicePort = devInfoInDb.Port.ToString();
                // Both IP and port text must be non-empty, otherwise the method returns false;
                // note that sUserName and sPassword have already been filled by then.
                if (StringHelper.IsEmpty(ref sDeviceIp) || StringHelper.IsEmpty(ref sDevicePort))
                    return bRet;

                // Joins the scheme, IP and port, then appends the CGI proxy path ending in a
                // question mark, so callers can append "cmd=..." directly to form the query
                // string.
                sHttpRequestUrl = "http://" + $"{sDeviceIp.ToString()}:{sDevicePort}";
                sHttpRequestUrl += "/cgi-bin/CGIProxy.fcgi?";
                #endregion  IP及端口检查。

                // Reached only when the device was found, the account was read and the prefix was
                // built.
                bRet = true;
            }
            catch (System.Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            #endregion  设备查询。

            return bRet;
        }

        /// <summary>
        /// 以Http请求的方式想设备发送CGI指令并且读取返回的结果
        /// 参数：csHttpRequsetUrl：HTTP请求完整的查询字符串.
        ///           dicReqHeaders：HTTP请求的Header字典.
        ///           dicReqParameters： HTTP请求的参数字典.    
        ///           nResult:           设备返回的状态码.
        ///           objCGIRespToJson: 设备返回的json格式
        /// </summary> 
        private static bool RequestHttpCGIToDevice(ref string sHttpRequestUrl, ref Dictionary<string, string> dicReqHeaders, ref Dictionary<string, string> dicReqParameters, out int nResult, out object objCGIRespToJson)
        {
            bool bRet = false;
            // nResult starts at 1, so any exit before parsing reports a non-zero status.
            nResult = 1;
            objCGIRespToJson = null;

            try
            {
                // Issues a synchronous GET with UTF-8 encoding. The exception and error-text
                // outputs are discarded, so only a null or empty reply shows that the transport
                // failed.
                string sCGIResp = HttpWebSockHelper.HttpRequestContent(false, HttpRequestType.GET, sHttpRequestUrl, dicReqHeaders, dicReqParameters, System.Text.Encoding.UTF8, "", out Exception exRequest, out string sRequestError);
                if (sCGIResp == null)
                {
                    return bRet;
                }

                string sChangeReply = sCGIResp.ToString();
                if (StringHelper.IsEmpty(ref sChangeReply))
                {
                    return bRet;
                }

                // ParseCGIRespToResult sets nResult by reference and produces the parsed object.
                // Success below depends only on nResult being 0, so a reply with a non-zero code
                // returns false while objCGIRespToJson still carries the parsed reply.
                DeviceCmdManager.ParseCGIRespToResult(ref sChangeReply, ref nResult, out objCGIRespToJson);

                #region 状态码检查。
                if (nResult == 0)
                {
                    bRet = true;
                }
                #endregion 状态码检查。
            }
            catch (System.Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return bRet;
        }




        /// <summary>
        /// 以Http请求的方式想设备发送CGI指令并且读取返回的结果
        /// 参数：url：HTTP请求的URL.
        ///           dicReqHeaders：HTTP请求的Header字典.
        ///           dicReqParameters： HTTP请求的参数字典.    
        ///           nResult:           设备返回的状态码.
        ///           objCGIRespToJson: 设备返回的json格式
        /// </summary> 
        private static bool HttpGetRequestNoUsingUrlEncode(ref string sHttpRequestUrl, ref Dictionary<string, string> dicReqHeaders, ref Dictionary<string, string> dicReqParameters, out int nResult, out object objCGIRespToJson, int nWaitMillionSeconds = 15000)
        {
            bool bRet = false;
            nResult = 1;
            objCGIRespToJson = null;

            try
            {
                // With parameters present, they are formatted into the URL with escaping turned
                // off (bIsEscape is false); with none, the URL is used unchanged.
                string sHttpRequestUrlContainsGetParameters = sHttpRequestUrl;
                const bool bIsEscape = false;
                if (dicReqParameters != null && dicReqParameters.Count > 0)
                {
                    sHttpRequestUrlContainsGetParameters = StringHelper.FormatGetParametersToUrl(bIsEscape, sHttpRequestUrl, dicReqParameters, Encoding.UTF8);
                }


                // The expanded URL and the dictionary are both handed to the helper, which returns
                // a task that is waited on synchronously here.
                Task<string> sCGIResp = HttpWebSockHelper.HttpGetRequestNoUsingUrlEncode(sHttpRequestUrlContainsGetParameters, dicReqHeaders, dicReqParameters, Encoding.UTF8);
                // Wait returns false once nWaitMillionSeconds pass without completion (15000 by
                // default, i.e. 15 seconds), and the method then returns false. A faulted task
                // makes Wait throw, and the catch handles that.
                bool bCompleted = sCGIResp.Wait(nWaitMillionSeconds);
                if (sCGIResp == null || !bCompleted)
                {
                    return bRet;
                }

                // Result is read only after Wait has reported completion, so reading it does not
                // block again.
                string sChangeReply = sCGIResp.Result;
                if (StringHelper.IsEmpty(ref sChangeReply))
                {
                    return bRet;
                }

                // Only status 0 counts as success; any other parsed code leaves bRet false while
                // nResult and objCGIRespToJson still describe the reply.
                DeviceCmdManager.ParseCGIRespToResult(ref sChangeReply, ref nResult, out objCGIRespToJson);

                #region 状态码检查。
                if (nResult == 0)
                {
                    bRet = true;
                }
                #endregion 状态码检查。
            }
            catch (System.Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return bRet;
        }


        /// <summary>
        /// 以Http的Get方式向设备发送设置操作。
        /// </summary>
        private static bool HandleSetCmdToDevice(bool bIsUseFactoryBurnMode, string sHttpRequestUrl, string sFullCgiCmdOrCmdType, ref Dictionary<string, string> dicReqParameters, out int nResult, out object objCGIRespToJson, out string sHttpRequestUrlForLog)
        {
            bool bRet = false;
            nResult = 1;
            objCGIRespToJson = null;
            sHttpRequestUrlForLog = string.Empty;
            try
            {
                // An empty prefix stops the call before anything is built, returning false with
                // nResult still 1.
                if (StringHelper.IsEmpty(ref sHttpRequestUrl))
                    return false;

                string sRequestUrl = string.Empty;
                Dictionary<string, string> dicReqHeaders = new Dictionary<string, string>();
                Dictionary<string, string> dicRequestParamDict = null;

                // Prefixes the command text with "cmd=" unless it already contains "cmd=" anywhere
                // (case-insensitive). "setMacAddr" becomes "cmd=setMacAddr", while
                // "cmd=getDeviceList&index=0" is used unchanged.
                if (!sFullCgiCmdOrCmdType.Contains("cmd=", StringComparison.OrdinalIgnoreCase))
                {
                    sHttpRequestUrlForLog = "cmd=" + sFullCgiCmdOrCmdType;
                }
                else
                {
                    sHttpRequestUrlForLog = sFullCgiCmdOrCmdType;
                }

                // The log string holds only this command segment; the host prefix and the
                // parameter dictionary, including any usr and pwd values, are not part of it.
                sRequestUrl = sHttpRequestUrl + sHttpRequestUrlForLog;

                #region 设置设备前的准备工作。
                ////////////////////////////////////////////////////////////////////////
                //////////////////////////工厂烧录模式.
                ////////////////////////////////////////////////////////////////////////
                if (bIsUseFactoryBurnMode)
                {

                    // In factory burn mode the usr and pwd come from DevAdapterDefines rather than
                    // from the device record. SetOEMFlag, SetLicenese, SetOemDesignInfos, SetMac,
                    // SetRandomPassword and SetP2PInfos all pass true here. SetFullCGICmd passes
                    // false and supplies the stored account itself.
                    dicRequestParamDict = new Dictionary<string, string>
                    {
                        { "usr",    DevAdapterDefines.GetUser() },
                        { "pwd",    DevAdapterDefines.GetPassword() },

                    };
                }
                else
                {
                    dicRequestParamDict = new Dictionary<string, string>();
                }

                // Caller parameters are appended with Add. A key that is already present, such as
                // "usr" or "pwd" in factory mode, throws ArgumentException, and the catch returns
                // false.
                if (dicReqParameters != null && dicReqParameters.Count > 0)
                {
                    foreach (var item in dicReqParameters)
                    {
                        dicRequestParamDict.Add(item.Key, item.Value);
                    }
                }

                #endregion 设置设备前的准备工作。
                // Uses the default 15000 ms wait; the parsed reply goes straight to the out
                // parameter.
                bRet = HttpGetRequestNoUsingUrlEncode(ref sRequestUrl, ref dicReqHeaders, ref dicRequestParamDict, out nResult, out objCGIRespToJson);
            }
            catch (System.Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return bRet;
        }


        /// <summary>
        /// 以Http的Get方式向设备发送特定指令操作。
        /// </summary>
        private static bool HandleSendCmdToDevice(bool bIsPublishSetCmd, string sDevUniqueKey, string sCmd, ref Dictionary<string, string> dicReqParameters, out int nResult, out object objCGIRespToJson, out string sHttpRequestUrlForLog)
        {
            bool bRet = false;
            nResult = 1;
            objCGIRespToJson = null;
            sHttpRequestUrlForLog = string.Empty;

            try
            {
                #region 查找设备。
                string sHttpRequestUrl;
                string sUserName;
                string sPassword;
                int nSupperAccountIndex;
                // Resolves the URL prefix and the stored account from the device key. An unknown
                // device or a missing IP or port ends the call with false before anything is sent.
                bRet = GenDeviceHttpQueryInfos(sDevUniqueKey, out sHttpRequestUrl, out sUserName, out sPassword, out nSupperAccountIndex);
                if (!bRet)
                {
                    return false;
                }
                #endregion 查找设备。

                // Unlike HandleSetCmdToDevice, this always prepends "cmd=", so sCmd must be a bare
                // command name such as "getDevInfo".
                sHttpRequestUrlForLog += "cmd=" + sCmd;
                string sRequestUrl = sHttpRequestUrl + sHttpRequestUrlForLog;
                ///Http头
                Dictionary<string, string> dicReqHeaders = new Dictionary<string, string>();
                ///HTTP请求参数
                Dictionary<string, string> dicRequestParamDict = new Dictionary<string, string>();

                #region 发布设置的时候由于没有超级账户
                // The fixed DevAdapterDefines account is used when the caller asks for it
                // (SetDeviceNameGBK does) or when the device has no stored user name. Otherwise
                // the stored user and password are sent.
                if (bIsPublishSetCmd || StringHelper.IsEmpty(ref sUserName))
                {
                    dicRequestParamDict.Add("usr", DevAdapterDefines.GetUser());
                    dicRequestParamDict.Add("pwd", DevAdapterDefines.GetPassword());
                }
                else 
                {
                    dicRequestParamDict.Add("usr", sUserName);
                    dicRequestParamDict.Add("pwd", sPassword);
                }
                #endregion

                #region 附带的参数
                // Extra parameters are added after usr and pwd with Add. dicReqParameters must
                // therefore be non-null and must not contain those two keys; otherwise the
                // exception is caught and false is returned.
                foreach (var item in dicReqParameters)
                {
                    dicRequestParamDict.Add(item.Key, item.Value);
                }
                #endregion 附带的参数。

                // Sends with the default wait and passes the parsed reply to the caller for field
                // extraction.
                bRet = HttpGetRequestNoUsingUrlEncode(ref sRequestUrl, ref dicReqHeaders, ref dicRequestParamDict, out nResult, out objCGIRespToJson);

            }
            catch (System.Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return bRet;
        }


        /// <summary>
        /// 设置原生的全车CGI指令cmd=getDeviceList&index=0.
        /// </summary>
        public static bool SetFullCGICmd(string sDevUniqueKey, string sFullCgiCommand, out int nResult, out string sHttpRequestUrlForLog)
        {
            bool bRet = false;
            nResult = 1;
            sHttpRequestUrlForLog = string.Empty;

            try
            {
                #region 查找设备。
                string sHttpRequestUrl;
                string sUserName;
                string sPassword;
                int nSupperAccountIndex;
                // Looks up the device first to get both the URL prefix and the stored account.
                bRet = GenDeviceHttpQueryInfos(sDevUniqueKey, out sHttpRequestUrl, out sUserName, out sPassword, out nSupperAccountIndex);
                if (!bRet)
                {
                    return false;
                }
                #endregion 查找设备。

                #region 附带的参数。
                // The stored credentials go in as parameters. Factory mode is off in the call
                // below, so HandleSetCmdToDevice adds no second account and no duplicate key
                // arises.
                Dictionary<string, string> dicRequestParamDict = new Dictionary<string, string>
                {
                    { "usr",    sUserName },
                    { "pwd",    sPassword },

                };
                #endregion 附带的参数。

                // sFullCgiCommand may already carry "cmd=" and extra query pairs, which are kept
                // verbatim in the URL. The parsed reply is discarded and only the status code is
                // returned.
                bRet = HandleSetCmdToDevice(false, sHttpRequestUrl, sFullCgiCommand, ref dicRequestParamDict, out nResult, out var _, out sHttpRequestUrlForLog);
            }
            catch (System.Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return bRet;
        }

        #region 将设备的AOI认证方式设置为OEFM方式。
        /// <summary>
        /// 将设备的AOI认证方式设置为OEFM方式
        /// </summary>
        /// <returns></returns>
        public static bool SetOEMFlag(string sHttpRequestUrl, out int nResult, out string sHttpRequestUrlForLog)
        {
            bool bRet = false;
            nResult = 1;
            sHttpRequestUrlForLog = string.Empty;
            try
            {
                #region 附带的参数。
                // Sends OEMFlag=1 under setProductOEMFlag. sHttpRequestUrl must be a prefix ending
                // in the query marker, like the one GenDeviceHttpQueryInfos builds, because the
                // command is appended to it directly.
                Dictionary<string, string> dicRequestParamDict = new Dictionary<string, string>
                {
                    { "OEMFlag",  "1"},

                };
                #endregion 附带的参数。

                bRet = HandleSetCmdToDevice(true, sHttpRequestUrl, "setProductOEMFlag", ref dicRequestParamDict, out nResult, out var _, out sHttpRequestUrlForLog);
            }
            catch (System.Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return bRet;
        }
        #endregion  将设备的AOI认证方式设置为OEFM方式。


        #region 修改设备名GBK方式

        /// <summary>
        /// 修改设备名GBK方式：设备名按GBK编码后每2个字节转换为4位十六进制串，末尾单个字节转换为2位十六进制串。
        /// </summary>
        public static bool SetDeviceNameGBK(string sDevUniqueKey, string sDevName, out int nResult, out string sHttpRequestUrlForLog)
        {
            bool bRet = false;
            nResult = 1;
            sHttpRequestUrlForLog = string.Empty;
            try
            {
                bool bIsPublishSetCmd = true;

                Dictionary<string, string> dicParametersDict = new Dictionary<string, string>();
                #region 按4个字节转换。
                // Code page 936 is GBK. On runtimes that need a registered code-pages provider,
                // GetEncoding throws without one and the method returns false. A null sDevName
                // also throws in GetBytes and ends the same way.
                var gbkCode = System.Text.Encoding.GetEncoding(936).GetBytes(sDevName);
                string sGbkHexName = "";
                var len = gbkCode.Length;

                // Each pair of bytes is combined with the first byte as the high byte and written
                // as four upper-case hex digits. For example, "AB" encodes to 0x41 and 0x42,
                // giving 0x4142 and the text "4142".
                for (int i = 0; i < (len / 2); i++)
                {
                    #region 2个字节合并转换。
                    int val = gbkCode[i * 2] << 8;
                    val = val + (gbkCode[i * 2 + 1]);
                    sGbkHexName += string.Format("{0,4:X4}", val);
                    #endregion  2个字节合并转换。
                }
                // A trailing odd byte is written as two hex digits, so "ABC" yields "4142" then
                // "43", i.e. "414243". The result equals every byte written as two hex digits in
                // order, twice the byte count in length.
                if (len % 2 == 1)
                {
                    sGbkHexName += string.Format("{0,2:X2}", gbkCode[len - 1]);
                }
                #endregion 按4个字节转换。
                dicParametersDict.Add("devNameGbk", sGbkHexName);

                // Publish mode is on, so the fixed DevAdapterDefines account is sent instead of
                // the stored one. The name travels only as hex digits, so the unescaped URL never
                // carries its raw characters.
                bRet = HandleSendCmdToDevice(bIsPublishSetCmd, sDevUniqueKey, "setDevName", ref dicParametersDict, out nResult, out _, out sHttpRequestUrlForLog);
            }
            catch (System.Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return bRet;
        }
        #endregion

        #region License
        /// <summary>
        /// Sends the licence text as IvEngineLicense under setIvEngineLicense in factory mode. The
        /// URL formatting runs with escaping turned off, so the text is placed in the query as
        /// given.
        /// </summary>
        public static bool SetLicenese(string sHttpRequestUrl, string sLicenese, out int nResult, out string sHttpRequestUrlForLog)
        {
            bool bRet = false;
            nResult = 1;
            sHttpRequestUrlForLog = string.Empty;
            try
            {
                #region 附带的参数。
                Dictionary<string, string> dicRequestParamDict = new Dictionary<string, string>
                {
                    { "IvEngineLicense",  sLicenese},

                };
                #endregion 附带的参数。


                bRet = HandleSetCmdToDevice(true, sHttpRequestUrl, "setIvEngineLicense", ref dicRequestParamDict, out nResult, out var _, out sHttpRequestUrlForLog);
            }
            catch (System.Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return bRet;
        }
        #endregion

        #region GetUUid
        /// <summary>
        /// 获取设备注册码
        /// </summary>
        public static bool GetLDSUUid(string sDevUniqueKey, out string sLDSUUid, out int nResult, out string sHttpRequestUrlForLog)
        {
            bool bRet = false;
            nResult = 1;
            sLDSUUid = string.Empty;
            sHttpRequestUrlForLog = string.Empty;
            try
            {
                bool bIsPublishSetCmd = false;
                Dictionary<string, string> dicParametersDict = new Dictionary<string, string>();

                // Uses the stored account (publish flag false) and sends no extra parameters.
                bRet = HandleSendCmdToDevice(bIsPublishSetCmd, sDevUniqueKey, "getUuidConfig", ref dicParametersDict, out nResult, out var jsonObject, out sHttpRequestUrlForLog);
                if (bRet && jsonObject != null && nResult == 0)
                {
                    {
                        #region 是否是产品标识模式。

                        dynamic jsonTarget = jsonObject as dynamic;
                        // A prod_flag containing the text "%0D" (case-insensitive) marks a bad
                        // template. sLDSUUid then receives an error message instead of an ID, and
                        // false is returned even though the device replied with status 0.
                        string sProductFlag = jsonTarget.prod_flag;
                        if (sProductFlag != null && sProductFlag.Length > 0)
                        {
                            if (sProductFlag.Contains("%0D", StringComparison.OrdinalIgnoreCase))  ///发现是错误模板，修复
                            {
                                {
                                    sLDSUUid = "错误模板，请修正软件配置";
                                    return false;

                                }
                            }
                        }


                        #endregion //是否是产品标识模式。
                    }
                    {
                        #region 直接播32位性Uuid串。
                        dynamic jsonTarget = jsonObject as dynamic;
                        // A non-empty deviceid is returned with true. If it is missing or empty,
                        // execution falls through and returns bRet, which is already true, with
                        // sLDSUUid empty, so callers must also check the string.
                        string  sTempRealUuid = jsonTarget.deviceid;
                        if (sTempRealUuid != null && sTempRealUuid.Length > 0)
                        {
                            sLDSUUid = sTempRealUuid;
                            return true;
                        }
                        #endregion //直接播32位性Uuid串。
                    }
                }
            }
            catch (System.Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return bRet;
        }
        #endregion

        #region OEM Info.
        /// <summary>
        /// 获取设备的OEM信息：productName产品名字, devName设备名, oemCode为OEM代码, productId为产品的识别码
        /// </summary>
        public static bool GetOemDesignInfos(string sDevUniqueKey, out string sProductName, out string sDevName, out string sOemCode, out string sProductIOTId, out int nResult, out string sHttpRequestUrlForLog)
        {
            bool bRet = false;
            nResult = 1;
            sProductName = string.Empty;
            sDevName = string.Empty;
            sOemCode = string.Empty;
            sProductIOTId = string.Empty;
            sHttpRequestUrlForLog = string.Empty;

            try
            {
                bool bIsPublishSetCmd = false;
                Dictionary<string, string> dicParametersDict = new Dictionary<string, string>();
                // Reads the OEM fields from the getOemConfigInfo reply using the stored account.
                bRet = HandleSendCmdToDevice(bIsPublishSetCmd, sDevUniqueKey, "getOemConfigInfo", ref dicParametersDict, out nResult, out var jsonObject, out sHttpRequestUrlForLog);
                if (bRet && jsonObject != null && nResult == 0)
                {
                    #region 赋值解析。
                    dynamic jsonTarget = jsonObject as dynamic;
                    // Each of the four fields is copied only when non-empty, so a missing field
                    // leaves its output as string.Empty. The return value reflects only the
                    // request status, not whether any field was present.
                    string sTempProductName = jsonTarget.productName;
                    if (sTempProductName != null && sTempProductName.Length > 0)
                    {
                        sProductName = sTempProductName;
                    }
                    string sTempDevName = jsonTarget.devName;
                    if (sTempDevName != null && sTempDevName.Length > 0)
                    {
                        sDevName = sTempDevName;
                    }

                    string sTempOemCode = jsonTarget.oemCode;
                    if (sTempOemCode != null && sTempOemCode.Length > 0)
                    {
                        sOemCode = sTempOemCode;
                    }

                    string sTempProductIOTId = jsonTarget.productId;
                    if (sTempProductIOTId != null && sTempProductIOTId.Length > 0)
                    {
                        sProductIOTId = sTempProductIOTId;
                    }
                    #endregion 赋值解析。
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return bRet;
        }

        /// <summary>
        /// 设置OEM 信息
        /// </summary>
        public static bool SetOemDesignInfos(string sHttpRequestUrl, string sProductName, string sDevName, string sOemCode, string sProductIOTId, out int nResult, out string sHttpRequestUrlForLog)
        {
            bool bRet = false;
            nResult = 1;
            sHttpRequestUrlForLog = string.Empty;
            try
            {
                #region 附带的参数。
                // All four values are added as given, with no filtering of empty ones, and are
                // sent in factory mode under setOemConfigInfo.
                Dictionary<string, string> dicRequestParamDict = new Dictionary<string, string>
                {
                    { "productName",  sProductName},
                    { "devName",  sDevName},
                    { "oemCode",  sOemCode},
                    { "productId",  sProductIOTId},

                };
                #endregion 附带的参数。


                bRet = HandleSetCmdToDevice(true, sHttpRequestUrl, "setOemConfigInfo", ref dicRequestParamDict, out nResult, out var _, out sHttpRequestUrlForLog);
            }
            catch (System.Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return bRet;
        }
        #endregion

        #region Mac.
        /// <summary>
        /// 获取设备的Mac. 
        /// </summary>
        public static bool GetMac(string sDevUniqueKey, out string sMac, out int nResult, out string sHttpRequestUrlForLog)
        {
            bool bRet = false;
            nResult = 1;
            sMac = string.Empty;
            sHttpRequestUrlForLog = string.Empty;
            try
            {
                bool bIsPublishSetCmd = false;
                Dictionary<string, string> dicParametersDict = new Dictionary<string, string>();
                // Uses the getDevInfo reply and reads only its mac field; a missing mac still
                // returns true with sMac empty.
                bRet = HandleSendCmdToDevice(bIsPublishSetCmd, sDevUniqueKey, "getDevInfo", ref dicParametersDict, out nResult, out var jsonObject, out sHttpRequestUrlForLog);
                if (bRet && jsonObject != null && nResult == 0)
                {
                    #region 赋值解析。
                    dynamic jsonTarget = jsonObject as dynamic;
                    string sTempMac = jsonTarget.mac;
                    if (sTempMac != null && sTempMac.Length > 0)
                    {
                        sMac = sTempMac;
                    }
                    #endregion 赋值解析。
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return bRet;
        }

        /// <summary>
        /// 设置设备的mac地址
        /// </summary>
        public static bool SetMac(string sHttpRequestUrl, string sMac, out int nResult, out string sHttpRequestUrlForLog)
        {
            bool bRet = false;
            nResult = 1;
            sHttpRequestUrlForLog = string.Empty;
            try
            {
                #region 附带的参数。
                // Sends the MAC text as given under setMacAddr in factory mode; no format check is
                // done here.
                Dictionary<string, string> dicRequestParamDict = new Dictionary<string, string>
                {
                    { "mac",  sMac},

                };
                #endregion 附带的参数。


                bRet = HandleSetCmdToDevice(true, sHttpRequestUrl, "setMacAddr", ref dicRequestParamDict, out nResult, out var _, out sHttpRequestUrlForLog);
            }
            catch (System.Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return bRet;

        }

        /// <summary>
        /// 设置用户随机密码
        /// </summary>
        public static bool SetRandomPassword(string sHttpRequestUrl, string sAccount, string sRandomPassword, out int nResult, out string sHttpRequestUrlForLog)
        {
            bool bRet = false;
            nResult = 1;
            sHttpRequestUrlForLog = string.Empty;
            try
            {
                #region 附带的参数。
                // The account goes in as usrName and the new password as randompwd. Both are sent
                // in the query, but sHttpRequestUrlForLog returns only the command segment.
                Dictionary<string, string> dicRequestParamDict = new Dictionary<string, string>
                {
                    { "usrName",  sAccount},
                    { "randompwd",  sRandomPassword},

                };
                #endregion 附带的参数。


                bRet = HandleSetCmdToDevice(true, sHttpRequestUrl, "setUserRandomPwd", ref dicRequestParamDict, out nResult, out var _, out sHttpRequestUrlForLog);
            }
            catch (System.Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return bRet;

        }
        #endregion  Mac.

        #region 更改UID为特定格式UID.


        /// <summary>
        /// 获取设备的P2P UID（cmd=getP2PInfo 返回结果中的 uid）。
        /// </summary>
        public static bool GetP2PInfos(string sDevUniqueKey, out string sUid, out int nResult, out string sHttpRequestUrlForLog)
        {
            bool bRet = false;
            nResult = 1;
            sUid = string.Empty;
            sHttpRequestUrlForLog = string.Empty;
            try
            {
                bool bIsPublishSetCmd = false;
                Dictionary<string, string> dicParametersDict = new Dictionary<string, string>();
                // Uses the getP2PInfo reply with the stored account. A missing uid still returns
                // true with sUid empty.
                bRet = HandleSendCmdToDevice(bIsPublishSetCmd, sDevUniqueKey, "getP2PInfo", ref dicParametersDict, out nResult, out var jsonObject, out sHttpRequestUrlForLog);
                if (bRet && jsonObject != null && nResult == 0)
                {
                    #region 赋值解析。
                    dynamic jsonTarget = jsonObject as dynamic;
                    string sTempUid = jsonTarget.uid;
                    if (sTempUid != null && sTempUid.Length > 0)
                    {
                        sUid = sTempUid;
                    }
                    #endregion 赋值解析。
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return bRet;
        }

        /// <summary>
        /// 设置设备的UID
        /// </summary>
        public static bool SetP2PInfos(string sHttpRequestUrl, string sNewUID, out int nResult, out string sHttpRequestUrlForLog)
        {
            bool bRet = false;
            nResult = 1;
            sHttpRequestUrlForLog = string.Empty;
            try
            {
                #region 附带的参数。
                // 24位UID按type=1设置；16位UID按type=2设置；33位UID附加p2pServer=2并按type=1设置。

                Dictionary<string, string> dicRequestParamDict = new Dictionary<string, string>
                {
                    { "uid",  sNewUID ?? ""},
                };

                #region 增加type参数传入。
                if (sNewUID != null)
                {
                    // nType stays -1 for any length other than 24, 16 or 33, and then no type key
                    // is added, so only uid (and nothing else) is sent.
                    int nType = -1;
                    if (sNewUID.Length == 24)
                    {
                        nType = 1;
                    }
                    else if (sNewUID.Length == 16)
                    {
                        nType = 2;
                    }
                    else if (sNewUID.Length == 33)
                    {
                        dicRequestParamDict.Add("p2pServer", "2");
                        nType = 1;
                    }

                    if (nType != -1)
                    {
                        dicRequestParamDict.Add("type", nType.ToString());
                    }
                }
                #endregion 增加type参数传入。
                #endregion 附带的参数。

                // Sends in factory mode, so usr and pwd come from DevAdapterDefines alongside uid,
                // type and possibly p2pServer.
                bRet = HandleSetCmdToDevice(true, sHttpRequestUrl, "setP2PInfo", ref dicRequestParamDict, out nResult, out var _, out sHttpRequestUrlForLog);
            }

            catch (System.Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return bRet;
        }
        #endregion  更改UID为特定格式UID.
        #endregion Static Methods.
    }
}
