/*
 * Provides static string and byte helpers: parsing '#', '=' and '|' delimited device requests,
 * building GET query strings and POST bodies (form or JSON), reading result codes out of JSON or
 * XML responses, Base64, hex and URL conversion, version comparison, and readable size and bitrate
 * text. Nearly every method wraps its body in try/catch, passes any exception to
 * ExceptionHelper.ExceptionParser(false, ex) and then returns a fallback such as false, an empty
 * string, null or a default, so callers get a value rather than an exception. The only shared
 * state is a one-time initialisation flag guarded by a lock, which GetFVString triggers through
 * CheckFVString before its first native read. The helpers build on each other: IsEmpty underlies
 * most blank checks, FromBase64String relies on IsBase64String, and the request parser relies on
 * SplitCharFromFirstFoundIIndexToTwoStrings.
 */
namespace CynoNia.Model.WinApi
{
    #region Usings
    using CynoNia.Defines;
    using CynoNia.Model.Wins;
    using CynoNia.SDK;
    using System;
    using System.Data;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Net.NetworkInformation;
    using System.Runtime.InteropServices;
    using System.Security.Cryptography;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Text.Json;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System.Xml;
    #endregion

    public static class StringHelper
    {
        #region Variables
        /// <summary>
        /// Prefix that ToUTF8String writes in front of the value of a "title" or "description" key
        /// when it has to rebuild JSON text that failed to parse.
        /// </summary>
        public const string _sCloudErrorUTF8ContentHead = "#@# ";
        /// <summary>
        /// Serialises CheckFVString so that concurrent first calls to GetFVString do not run the
        /// native setup side by side.
        /// </summary>
        private static readonly object _objCheckFVStringLock = new object();
        /// <summary>
        /// Becomes true only after CheckFVStatus returns without throwing; if the setup throws, it
        /// stays false and the next GetFVString call tries the setup again.
        /// </summary>
        private static bool _bHasInited = false;
        #endregion

        #region Methods
        /// <summary>
        /// Parses a task command shaped as "id#key=mac|imei|iccid|uid". Example:
        /// "7#imei=AA|123|456|U1" gives sResponseId "7", sRequestContent "imei=AA|123|456|U1",
        /// arrayRequestCmd ["imei", "AA|123|456|U1"], then mac "AA", IMEI "123", ICCID "456" and
        /// uid "U1". Returns true only when mac, IMEI and ICCID are all non-blank; the uid may be
        /// missing. The ref outputs keep whatever was filled in before an early return.
        /// </summary>
        public static bool AnalysisFromHttpClientIMEIRequest(string sRemoteServerTaskCmds, ref string sResponseId, ref string sRequestContent, ref string sResponseDatas, ref string[] arrayRequestIdToContent, ref string[] arrayRequestCmd, out string sDevMac, out string sIMEIValue, out string sICCIDValue, out string sDevUid)
        {
            bool bRetExit = false;

            sDevMac = string.Empty;
            sIMEIValue = string.Empty;
            sICCIDValue = string.Empty;
            sDevUid = string.Empty;
            try
            {
                // The response text is preset to an invalid-request message so that every early
                // return leaves a message naming the rejected input; it is cleared only on
                // success.
                sResponseDatas = "IMEI卡设备无效请求：" + sRemoteServerTaskCmds;
                // Only parts 0 and 1 of the '#' split are read; anything after a second '#' is
                // ignored but stays in arrayRequestIdToContent. Input without '#' gives a single
                // part and returns false.
                arrayRequestIdToContent = sRemoteServerTaskCmds.Split('#');
                if (arrayRequestIdToContent == null || arrayRequestIdToContent.Length <= 1)
                {
                    return bRetExit;
                }
                sResponseId = arrayRequestIdToContent[0];
                sRequestContent = arrayRequestIdToContent[1];

                sResponseDatas = "IMEI卡设备无效请求：" + sRequestContent;

                // Splits at the first '=' only, so any '=' inside the value part stays in
                // arrayRequestCmd[1].
                if (!StringHelper.SplitCharFromFirstFoundIIndexToTwoStrings(arrayRequestIdToContent[1], '=', out arrayRequestCmd))
                {
                    return bRetExit;
                }

                if (arrayRequestCmd == null || arrayRequestCmd.Length <= 1)
                {
                    return bRetExit;
                }

                string[] arrayValueRet = arrayRequestCmd[1].Split('|');
                if (arrayValueRet == null)
                {
                    return bRetExit;
                }

                // Fields are taken by position and missing trailing fields stay empty; "AA|123"
                // leaves ICCID and uid empty and then fails the check below.
                if (arrayValueRet.Length > 0)
                {
                    sDevMac = arrayValueRet[0];
                }

                if (arrayValueRet.Length > 1)
                {
                    sIMEIValue = arrayValueRet[1];
                }

                if (arrayValueRet.Length > 2)
                {
                    sICCIDValue = arrayValueRet[2];
                }

                if (arrayValueRet.Length > 3)
                {
                    sDevUid = arrayValueRet[3];
                }

                // IsEmpty treats whitespace as empty, so an IMEI of " " is rejected too; the
                // message then includes the IMEI text.
                if (StringHelper.IsEmpty(sDevMac) || StringHelper.IsEmpty(sIMEIValue) || StringHelper.IsEmpty(sICCIDValue))
                {
                    sResponseDatas = "IMEI卡设备" + sIMEIValue + "无效请求：" + sRequestContent;
                    return bRetExit;
                }
                
                sResponseDatas = string.Empty;
                bRetExit = true;
            }
            catch (Exception ex)
            {
                // A null command string throws on Split and ends here, returning false with the
                // preset message still in sResponseDatas.
                ExceptionHelper.ExceptionParser(false, ex);
            }

            return bRetExit;
        }

        /// <summary>
        /// Builds nLength characters, each picked from the 62 letters and digits by taking one
        /// cryptographic random byte modulo 62; byte 200 gives 200 % 62 = 14, which selects 'O'.
        /// Zero gives an empty string, and a negative length throws when the byte array is created,
        /// so the catch returns an empty string.
        /// </summary>
        public static string GenerateRandomId(int nLength)
        {
            try
            {
                const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
                // 使用密码学安全的随机数生成器
                byte[] randomBytes = new byte[nLength];
                using (var rng = new System.Security.Cryptography.RNGCryptoServiceProvider())
                {
                    rng.GetBytes(randomBytes);
                }
                var stringBuilder = new System.Text.StringBuilder(nLength);
                foreach (byte b in randomBytes)
                {
                    stringBuilder.Append(chars[b % chars.Length]);
                }
                return stringBuilder.ToString();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }

            return string.Empty;
        }

        public static string TranslateUnicodeBufferToString(string sUnicodeBuffer)
        {
            try
            {
                if (!System.Text.RegularExpressions.Regex.IsMatch(sUnicodeBuffer, @"\\u[a-fA-F0-9]{4}"))
                {
                    return sUnicodeBuffer;
                }
                return System.Text.RegularExpressions.Regex.Replace(sUnicodeBuffer, @"\\u([a-fA-F0-9]{4})", m => ((char)Convert.ToInt32(m.Groups[1].Value, 16)).ToString());
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }

            return string.Empty;
        }

        /// <summary>
        /// Keeps the text before the first '@', or all of it when there is none, so "ABC123@xyz"
        /// becomes "ABC123". A null input is copied to the out value and then throws on Contains,
        /// so the result is false with a null out value.
        /// </summary>
        public static bool CutTheUidTail(string sUseUIDAsSN, out string sUidWithoutTail)
        {
            bool bRetExit = false;
            sUidWithoutTail = string.Empty;

            try
            {
                sUidWithoutTail = sUseUIDAsSN;
                //把@以后的都cut掉
                if (sUidWithoutTail.Contains("@"))
                {
                    int nStart = sUidWithoutTail.IndexOf("@");
                    sUidWithoutTail = sUidWithoutTail.Substring(0, nStart);
                }
                bRetExit = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }

            return bRetExit;
        }

        /// <summary>
        /// Delegates to CutTheUidTail, so the serial number is the uid up to its first '@' and the
        /// return value is that method's.
        /// </summary>
        public static bool GenSNFromUid(string sUseUIDAsSN, out string sUidWithoutTail)
        {
            bool bRet = false;
            sUidWithoutTail = string.Empty;

            try
            {
                bRet = CutTheUidTail(sUseUIDAsSN, out sUidWithoutTail);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }

            return bRet;
        }

        /// <summary>
        /// The second test of _bHasInited inside the lock lets a thread that waited on the lock
        /// return without repeating work another thread finished.
        /// </summary>
        private static void CheckFVString()
        {
            try
            {
                lock (_objCheckFVStringLock)
                {
                    if (_bHasInited)
                    {
                        return;
                    }

                    // The current local time, as a 14-digit yyyyMMddHHmmss string, is passed
                    // through JalvirexCrypt_DesEn. The NUL-trimmed output is then handed to
                    // CheckFVStatus.
                    DateTime tCurrentTime = DateTime.Now;
                    string sDatetTime = tCurrentTime.ToString("yyyyMMddHHmmss");
                    // The timestamp holds only ASCII digits, so its bytes are the same under
                    // whichever code page Encoding.Default resolves to.
                    byte[] byteDataTime = System.Text.Encoding.Default.GetBytes(sDatetTime);
                    // The buffer length is passed as the output size; unused trailing bytes stay
                    // zero and are removed by Trim('\0') on the next line.
                    byte[] szOutputString = new byte[1024];

                    CynoNia.SDK.RennoRexHandler.JalvirexCrypt_DesEn(byteDataTime, szOutputString, (ushort)szOutputString.Length);
                    string sOutputString = System.Text.Encoding.Default.GetString(szOutputString).Trim('\0');
                    byte[] szDecodeString = System.Text.Encoding.Default.GetBytes(sOutputString);
                    // Passing ref szDecodeString[0] hands the native call the address of the first
                    // element, with the length given separately; an empty trimmed result makes
                    // index 0 throw, which the catch reports while _bHasInited stays false.
                    RennoRexHandler.CheckFVStatus(ref szDecodeString[0], szDecodeString.Length);
                    _bHasInited = true;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
        }

        /// <summary>
        /// Returns sFVString at once when it already holds text; otherwise it reads the selected
        /// value from the native layer into a 64 KB buffer, treats the NUL-trimmed result as hex,
        /// decodes it to bytes and then text, and stores that back into sFVString so later calls
        /// hit the cache. An unlisted FVStringType or an exception returns "", and an empty decoded
        /// value returns sFVString as it was.
        /// </summary>
        public static string GetFVString(ref string sFVString, FVStringType nFVStringType)
        {
            byte[] bufSnSource;
            try
            {
                // Initialisation is attempted before the cache check, so even a call with a cached
                // value triggers the native setup once.
                if (_bHasInited == false)
                {
                    CheckFVString();
                }
                if (!IsEmpty(sFVString))
                {
                    return sFVString;
                }
                bufSnSource = new byte[65536];
                switch (nFVStringType)
                {
                    case FVStringType.FVStringA:
                        RennoRexHandler.GetFVStringA(ref bufSnSource[0], bufSnSource.Length);
                        break;
                    case FVStringType.FVStringB:
                        RennoRexHandler.GetFVStringB(ref bufSnSource[0], bufSnSource.Length);
                        break;
                    case FVStringType.FVStringC:
                        RennoRexHandler.GetFVStringC(ref bufSnSource[0], bufSnSource.Length);
                        break;
                    case FVStringType.FVStringD:
                        RennoRexHandler.GetFVStringD(ref bufSnSource[0], bufSnSource.Length);
                        break;
                    case FVStringType.FVStringE:
                        RennoRexHandler.GetFVStringE(ref bufSnSource[0], bufSnSource.Length);
                        break;
                    case FVStringType.FVStringF:
                        RennoRexHandler.GetFVStringF(ref bufSnSource[0], bufSnSource.Length);
                        break;
                    case FVStringType.FVStringG:
                        RennoRexHandler.GetFVStringG(ref bufSnSource[0], bufSnSource.Length);
                        break;
                    case FVStringType.FVStringH:
                        RennoRexHandler.GetFVStringH(ref bufSnSource[0], bufSnSource.Length);
                        break;
                    case FVStringType.FVStringI:
                        RennoRexHandler.GetFVStringI(ref bufSnSource[0], bufSnSource.Length);
                        break;
                    case FVStringType.FVStringJ:
                        RennoRexHandler.GetFVStringJ(ref bufSnSource[0], bufSnSource.Length);
                        break;
                    case FVStringType.FVStringK:
                        RennoRexHandler.GetFVStringK(ref bufSnSource[0], bufSnSource.Length);
                        break;
                    case FVStringType.FVStringL:
                        RennoRexHandler.GetFVStringL(ref bufSnSource[0], bufSnSource.Length);
                        break;
                    case FVStringType.FVStringM:
                        RennoRexHandler.GetFVStringM(ref bufSnSource[0], bufSnSource.Length);
                        break;
                    case FVStringType.FVStringN:
                        RennoRexHandler.GetFVStringN(ref bufSnSource[0], bufSnSource.Length);
                        break;
                    case FVStringType.FVStringO:
                        RennoRexHandler.GetFVStringO(ref bufSnSource[0], bufSnSource.Length);
                        break;
                    case FVStringType.FVStringP:
                        RennoRexHandler.GetFVStringP(ref bufSnSource[0], bufSnSource.Length);
                        break;
                    case FVStringType.FVStringQ:
                        RennoRexHandler.GetFVStringQ(ref bufSnSource[0], bufSnSource.Length);
                        break;
                    case FVStringType.FVStringR:
                        RennoRexHandler.GetFVStringR(ref bufSnSource[0], bufSnSource.Length);
                        break;
                    case FVStringType.FVStringS:
                        RennoRexHandler.GetFVStringS(ref bufSnSource[0], bufSnSource.Length);
                        break;
                    case FVStringType.FVStringT:
                        RennoRexHandler.GetFVStringT(ref bufSnSource[0], bufSnSource.Length);
                        break;
                    default:
                        return "";
                }
                // Example: if the native call writes "414243", ParseHexToToByteString gives {0x41,
                // 0x42, 0x43} and Encoding.Default turns these into "ABC".
                string outputString = System.Text.Encoding.Default.GetString(bufSnSource).Trim('\0');
                byte[] byteFVString = ParseHexToToByteString(outputString);
                string sTempString = System.Text.Encoding.Default.GetString(byteFVString);
                // ParseHexToToByteString returns null for text that is not hex; GetString(null)
                // then throws, and the catch returns "".
                if (IsEmpty(sTempString))
                {
                    return sFVString;
                }
                sFVString = sTempString;
                return sFVString;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }

            return "";
        }

        public static string FormatGetParametersToUrl(bool bIsUseUrlEncode, string sServerUrl, Dictionary<string, string> dicReqParameters, Encoding objEncoding)
        {
            try
            {
                if (sServerUrl.IndexOf("?") < 0)
                {
                    sServerUrl += "?";
                }
                string sTemp = "";
                foreach (KeyValuePair<string, string> item in dicReqParameters)
                {
                    sTemp += "&";
                    if (bIsUseUrlEncode)
                    {
                        sTemp += (EncodeUrlToString(item.Key, objEncoding) + "=" + EncodeUrlToString(item.Value, objEncoding)); ;
                    }
                    else
                    {
                        sTemp += (item.Key + "=" + item.Value);
                    }
                }
                sServerUrl += sTemp;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }

            return sServerUrl;
        }

        /// <summary>
        /// Builds a request body and converts it to bytes with objEncoding. For the content type
        /// "application/json", compared ignoring case and outer spaces, it writes a flat JSON
        /// object; for any other type, including null, it writes a form string with URL-encoded
        /// values. Keys are never escaped. Returns null when an exception occurs, such as a null
        /// dictionary or a null value.
        /// </summary>
        public static byte[] FormatPostParameters(Dictionary<string, string> dicReqParameters, Encoding objEncoding, string sConnectType)
        {
            string sTemp = "";
            byte[] postData = null;
            try
            {
                int nIndex = 0;
                if (!string.IsNullOrEmpty(sConnectType)
                    && sConnectType.ToLower().Trim() == "application/json")
                {
                    sTemp = "{";
                }
                foreach (KeyValuePair<string, string> item in dicReqParameters)
                {
                    if (!string.IsNullOrEmpty(sConnectType)
                        && sConnectType.ToLower().Trim() == "application/json")
                    {
                        // The comma goes before every pair except the first; {a:"1",
                        // b:"{\"c\":2}"} gives {"a":"1","b":{"c":2}}. An empty dictionary gives
                        // "{}".
                        if (nIndex > 0)
                        {
                            // A value starting with "{" is inserted as raw JSON, not quoted. All
                            // other values are written as JSON strings, with quotes, backslashes
                            // and control characters escaped.
                            if (item.Value.StartsWith("{"))
                            {
                                sTemp += string.Format(",\"{0}\":{1}", item.Key, item.Value);
                            }
                            else
                            {
                                sTemp += string.Format(",\"{0}\":{1}", item.Key, JsonConvert.ToString(item.Value));
                            }
                        }
                        else
                        {
                            if (item.Value.StartsWith("{"))
                            {
                                sTemp += string.Format("\"{0}\":{1}", item.Key, item.Value);
                            }
                            else
                            {
                                sTemp += string.Format("\"{0}\":{1}", item.Key, JsonConvert.ToString(item.Value));
                            }
                        }
                    }
                    else
                    {
                        // Form mode example: {a:"x y", b:"1"} gives "a=x+y&b=1", because
                        // WebUtility.UrlEncode writes a space as '+'. An empty dictionary gives an
                        // empty body.
                        if (nIndex > 0)
                        {
                            sTemp += string.Format("&{0}={1}", item.Key, EncodeUrlToString(item.Value, objEncoding));
                        }
                        else
                        {
                            // The first form pair assigns rather than appends, which is harmless
                            // because sTemp is still empty in form mode at that point.
                            sTemp = string.Format("{0}={1}", item.Key, EncodeUrlToString(item.Value, objEncoding));
                        }
                    }
                    nIndex++;
                }
                if (!string.IsNullOrEmpty(sConnectType)
                    && sConnectType.ToLower().Trim() == "application/json")
                {
                    sTemp += "}";
                }
                postData = objEncoding.GetBytes(sTemp);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }

            return postData;
        }

        /// <summary>
        /// Parses the response through the overload below, which fills nResult from ret, Ret,
        /// result or Result, then reports Open, and bIsOK true, only when the parsed object has
        /// DatabaseStatus equal to "0". Blank or non-JSON text leaves the object null, so the state
        /// stays Closed and bIsOK false.
        /// </summary>
        public static void ParseCmdRespToResult(ref string sResponse, out bool bIsOK, out int nResult, out ConnectionState nOleDbStatus, out object objDynamicResponse)
        {
            bIsOK = false;
            nResult = 1;
            nOleDbStatus = ConnectionState.Closed;
            objDynamicResponse = string.Empty;

            try
            {
                // Passes 0 as the execute result so the response is always parsed.
                ParseCmdRespToResult(ref sResponse, 0, out nResult, out objDynamicResponse);

                dynamic obj = objDynamicResponse;
                if (obj != null && obj.DatabaseStatus == "0")
                {
                    nOleDbStatus = ConnectionState.Open;
                }
                bIsOK = (nOleDbStatus == ConnectionState.Open);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
        }

        /// <summary>
        /// Leaves nResponseResult at 1 when nExcuteResult is non-zero, the response is blank, or
        /// none of the keys is present; otherwise it reads the first key found in the order ret,
        /// Ret, result, Result. Example: {"Result":0,"ret":5} yields 5 because "ret" is checked
        /// first. A value that cannot become an int throws before the assignment, so 1 remains.
        /// </summary>
        public static void ParseCmdRespToResult(ref string sResponse, int nExcuteResult, out int nResponseResult, out object objDynamicResponse)
        {
            objDynamicResponse = null;
            nResponseResult = 1;

            try
            {
                if (nExcuteResult != 0)
                {
                    return;
                }
                if (string.IsNullOrWhiteSpace(sResponse))
                {
                    return;
                }

                // Invalid JSON throws here and reaches the catch, leaving objDynamicResponse null
                // and the result at 1.
                objDynamicResponse = JsonConvert.DeserializeObject<dynamic>(sResponse);
                dynamic objResponse = objDynamicResponse;
                if (objResponse == null)
                {
                    return;
                }

                dynamic objRetCommon = objResponse.ret;
                if (objRetCommon != null)
                {
                    nResponseResult = objResponse.ret;
                    return;
                }

                dynamic objRetOld = objResponse.Ret;
                if (objRetOld != null)
                {
                    nResponseResult = objResponse.Ret;
                    return;
                }

                dynamic objRetCMS = objResponse.result;
                if (objRetCMS != null)
                {
                    nResponseResult = objResponse.result;
                    return;
                }

                dynamic objRetYST = objResponse.Result;
                if (objRetYST != null)
                {
                    nResponseResult = objResponse.Result;
                    return;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
        }

        /// <summary>
        /// True when the text loads as XML with a root element; malformed or null text throws in
        /// LoadXml and returns false after the exception is reported.
        /// </summary>
        public static bool IsValidXml(string sStringValue)
        {
            XmlDocument xmldoc = new XmlDocument();

            try
            {
                xmldoc.LoadXml(sStringValue);

                if (xmldoc != null && xmldoc.DocumentElement != null)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }

            return false;
        }

        /// <summary>
        /// Converts an XML response to JSON, exposes its CGI_Result element through
        /// objCGIRespToJson and, when that has a result child, stores it as an int in nResult;
        /// otherwise nResult keeps its incoming value. Example:
        /// &lt;CGI_Result&gt;&lt;result&gt;0&lt;/result&gt;&lt;/CGI_Result&gt; becomes
        /// {"CGI_Result":{"result":"0"}}, and the cast turns the text "0" into 0.
        /// </summary>
        public static void ParseCGIRespToResult(ref string sResponse, ref int nResult, out object objCGIRespToJson)
        {
            objCGIRespToJson = null;
            XmlDocument xml = new XmlDocument();

            try
            {
                xml.LoadXml(sResponse);

                if (xml == null || xml.DocumentElement == null)
                {
                    return;
                }

                string sJsonText = JsonConvert.SerializeXmlNode(xml);
                dynamic o = JsonConvert.DeserializeObject<dynamic>(sJsonText);

                // A document without a CGI_Result element returns here with objCGIRespToJson still
                // null.
                if (o != null && o.CGI_Result == null)
                {
                    return;
                }
                objCGIRespToJson = o.CGI_Result;
                dynamic objDeviceResponse = objCGIRespToJson;
                if (objDeviceResponse == null || objDeviceResponse.result == null)
                {
                    return;
                }
                nResult = (int)objDeviceResponse.result;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
        }

        /// <summary>
        /// True when Encoding.Default needs no more bytes than the string has characters. With a
        /// UTF-8 default, "abc" is true, while "é" is false because one character takes two bytes.
        /// A null input throws on Length and still returns true, the initial value.
        /// </summary>
        public static bool IsSingleByteString(string sString)
        {
            bool bRetExit = true;
            try
            {
                int nTemp = sString.Length;
                int nCharCount = Encoding.Default.GetByteCount(sString);
                if (nTemp < nCharCount)
                {
                    bRetExit = false;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }

            return bRetExit;
        }

        /// <summary>
        /// True for "True" or "1" in any letter case; a null input makes both Compare calls return
        /// false.
        /// </summary>
        public static bool IsTrueOrNumber1(string sPropertyValue)
        {
            try
            {
                return Compare(sPropertyValue, "True", true) || Compare(sPropertyValue, "1", true);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }

            return false;
        }

        /// <summary>
        /// "true" is matched ignoring case but "1" by exact Equals; a null input passes Compare,
        /// then throws on Equals and returns false through the catch.
        /// </summary>
        public static bool IsValueTrue(string sValue)
        {
            try
            {
                if ((Compare(sValue, "true", true)) || (sValue.Equals("1")))
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }

            return false;
        }

        /// <summary>
        /// Two nulls are equal and one null is not; otherwise the test is ordinal ignoring case
        /// when bIsIgnoreCase is set, or String.Compare's default culture-sensitive comparison when
        /// it is not.
        /// </summary>
        public static bool Compare(string sSource, string sCompareSource, bool bIsIgnoreCase = false)
        {
            bool bResult = false;
            try
            {
                if (sSource == null || sCompareSource == null)
                {
                    bResult = sSource == sCompareSource;
                    return bResult;
                }
                bResult = bIsIgnoreCase ? System.String.Compare(sSource, sCompareSource, System.StringComparison.OrdinalIgnoreCase) == 0 : System.String.Compare(sSource, sCompareSource) == 0;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }

            return bResult;
        }

        /// <summary>
        /// Writes each byte as two uppercase hex digits, so {0x0A, 0xFF} becomes "0AFF"; a null
        /// array gives "".
        /// </summary>
        public static string ParseByteToHexStr(ref byte[] bytes)
        {
            string sReturnStr = "";
            try
            {
                if (bytes == null)
                {
                    return sReturnStr;
                }
                for (int nPos = 0; nPos < bytes.Length; nPos++)
                {
                    sReturnStr += bytes[nPos].ToString("X2");
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }

            return sReturnStr;
        }

        /// <summary>
        /// Removes spaces, then reads the text two characters at a time as hex, so "0A FF" becomes
        /// "0AFF" and then {0x0A, 0xFF}. Any pair that is not valid hex throws, and the method then
        /// returns null. Being an extension method, it can be called as
        /// text.ParseHexToToByteString().
        /// </summary>
        public static byte[] ParseHexToToByteString(this string sHexContent)
        {
            byte[] bytesResult = null;
            try
            {
                sHexContent = sHexContent.Replace(" ", "");
                if ((sHexContent.Length % 2) != 0)
                    sHexContent += " ";
                bytesResult = new byte[sHexContent.Length / 2];
                for (int nOneByte = 0; nOneByte < bytesResult.Length; nOneByte++)
                    bytesResult[nOneByte] = System.Convert.ToByte(sHexContent.Substring(nOneByte * 2, 2), 16);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
            return bytesResult;
        }

        /// <summary>
        /// Succeeds only when the input's text form parses as a non-empty JSON array.
        /// </summary>
        /// <summary>
        /// The JObject twin of ParseDynamicToJArray: true when objInput holds a non-empty JSON
        /// object.
        /// </summary>
        public static bool ParseDynamicToJObject(dynamic objInput, out JObject objJObject)
        {
            // Turns the input into text with ToString and parses that as a JObject. Returns false
            // for null or blank input, for JSON that is not an object (the parse throws into the
            // catch), and for an object with no properties; "{}" parses but fails the Count check.
            bool bRet = false;
            objJObject = null;
            try
            {
                if (objInput == null)
                {
                    return bRet;
                }

                string sObject = objInput.ToString();
                if (IsEmpty(sObject))
                {
                    return bRet;
                }
                objJObject = JsonConvert.DeserializeObject<JObject>(sObject);
                if (objJObject == null || objJObject.Count <= 0)
                {
                    return bRet;
                }

                bRet = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }

            return bRet;
        }

        /// <summary>
        /// Same pattern for arrays: the parsed dynamic value is assigned to JArray, so text that
        /// parses as an object fails that runtime conversion and returns false with objJArray null.
        /// "[]" parses but fails the Count check.
        /// </summary>
        public static bool ParseDynamicToJArray(dynamic objInput, out JArray objJArray)
        {
            bool bRet = false;
            objJArray = null;
            try
            {
                if (objInput == null)
                {
                    return bRet;
                }

                string sDevices = objInput.ToString();
                if (IsEmpty(sDevices))
                {
                    return bRet;
                }
                objJArray = JsonConvert.DeserializeObject<dynamic>(sDevices);
                if (objJArray == null || objJArray.Count <= 0)
                {
                    return bRet;
                }

                bRet = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }

            return bRet;
        }

        /// <summary>
        /// Round-trips the text through UTF-8 and, when bIsJson is set, checks it parses; passing
        /// text, or any text when bIsJson is false, is returned as is. Otherwise the text is
        /// rebuilt: each value after a "key":" is cut at its nearest end marker, and kept only when
        /// its segment contains a name from szNeedNotEmptyList. Example with list ["title"]:
        /// {"title":"ab?,"x":"cd"} becomes {"title":"#@# ab","x":""}, because title values get
        /// _sCloudErrorUTF8ContentHead and x is not listed.
        /// </summary>
        public static string ToUTF8String(bool bIsJson, string sDefaultString, string[] szNeedNotEmptyList)
        {
            bool bSetToEmpty = true;
            string sNewString = string.Empty;
            try
            {
                byte[] byteArray = System.Text.Encoding.UTF8.GetBytes(sDefaultString);
                sNewString = System.Text.Encoding.UTF8.GetString(byteArray);
                if (bIsJson)
                {
                    // The parse only validates; its result is discarded, and a failure jumps to
                    // the catch with bSetToEmpty still true.
                    JsonConvert.DeserializeObject<dynamic>(sNewString);
                }
                bSetToEmpty = false;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
            try 
            {
                if (!bSetToEmpty || !bIsJson)
                {
                    return sNewString;
                }
                int nStart = 0;
                int nEndOne = 0;
                int nEndTwo = 0;
                int nEndThree = 0;
                string sSegment = string.Empty;
                string sNewStr = sDefaultString;
                // A '?' right before ',', '}' or ']' is turned into a closing quote, so a value
                // whose final quote was replaced by '?' ends where the value markers below expect
                // it.
                sNewStr = sNewStr.Replace("?,", "\",");
                sNewStr = sNewStr.Replace("?}", "\"}");
                sNewStr = sNewStr.Replace("?]", "\"]");

                string sCut = string.Empty;
                string sResult = string.Empty;
                string sCutEnd = "\":\"";
                string sEndWith = "\"}";
                string sEndWithTwo = "\",";
                string sEndWithThree = "?,";

                while (!string.IsNullOrEmpty(sNewStr))
                {
                    try
                    {
                        // A match at index 0 counts as not found, which ends the loop; the text
                        // left over is appended unchanged after the loop.
                        nStart = sNewStr.IndexOf(sCutEnd);
                        if (nStart <= 0)
                        {
                            break;
                        }
                        sSegment = sNewStr.Substring(0, nStart + sCutEnd.Length);
                        sNewStr = sNewStr.Substring(nStart + sCutEnd.Length);

                        nEndOne = sNewStr.IndexOf(sEndWith);
                        nEndTwo = sNewStr.IndexOf(sEndWithTwo);
                        nEndThree = sNewStr.IndexOf(sEndWithThree);
                        // The value runs to the nearest of "}, ", or ?, in the remaining text;
                        // when none is present the loop stops.
                        if ((nEndOne <= 0) && (nEndTwo <= 0) && (nEndThree <= 0))
                        {
                            break;
                        }

                        int nMinEnd = nEndOne;
                        if (nEndOne > 0 && nEndTwo > 0)
                        {
                            nMinEnd = Math.Min(nEndOne, nEndTwo);
                        }
                        else if (nEndTwo > 0 && nEndThree > 0)
                        {
                            nMinEnd = Math.Min(nEndTwo, nEndThree);
                        }
                        else if (nEndOne > 0 && nEndThree > 0)
                        {
                            nMinEnd = Math.Min(nEndOne, nEndThree);
                        }
                        else if (nEndTwo > 0)
                        {
                            nMinEnd = nEndTwo;
                        }
                        else if (nEndThree > 0)
                        {
                            nMinEnd = nEndThree;
                        }

                        // The cut value is removed from the text and only conditionally written
                        // back, so values of unlisted keys vanish while their quotes remain.
                        sCut = sNewStr.Substring(0, nMinEnd);
                        sNewStr = sNewStr.Substring(nMinEnd);
                        sResult += sSegment;

                        // With a null list no cut value is written back, so every string value in
                        // the rebuilt text becomes empty.
                        if (szNeedNotEmptyList != null)
                        {
                            foreach (string sOne in szNeedNotEmptyList)
                            {
                                if (Contains(sSegment, sOne, StringComparison.OrdinalIgnoreCase))
                                {
                                    if (Compare(sOne, "title", true) || Compare(sOne, "description", true))
                                    {
                                        sResult += (_sCloudErrorUTF8ContentHead + sCut);
                                    }
                                    else
                                    {
                                        sResult += sCut;
                                    }
                                    break;
                                }
                            }
                        }
                    }
                    catch(Exception ex)
                    {
                        ExceptionHelper.ExceptionParser(false, ex);
                    }
                }

                // Whatever follows the last processed value, such as the closing brace, is
                // appended unchanged.
                sResult += sNewStr;
                sNewString = sResult;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }

            return sNewString;
        }

        /// <summary>
        /// Encodes nLen bytes starting at nIndex; a null array or an out-of-range slice throws
        /// inside Convert and gives null.
        /// </summary>
        public static string ToBase64String(this byte[] byteString, int nIndex, int nLen)
        {
            string sBase64String = null;
            try
            {
                sBase64String = System.Convert.ToBase64String(byteString, nIndex, nLen);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
            return sBase64String;
        }


        /// <summary>
        /// Encodes the whole array; a null array gives null.
        /// </summary>
        public static string ToBase64String(this byte[] byteString)
        {
            string sBase64String = null;
            try
            {
                sBase64String = System.Convert.ToBase64String(byteString);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
            return sBase64String;
        }

        /// <summary>
        /// Encodes the string's Encoding.Default bytes, so the output depends on the platform code
        /// page; ToUtf8Base64String always uses UTF-8.
        /// </summary>
        public static string ToBase64String(string sString)
        {
            string sBase64String = null;
            try
            {
                sBase64String = System.Convert.ToBase64String(Encoding.Default.GetBytes(sString));
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
            return sBase64String;
        }

        /// <summary>
        /// The 8 tick bytes give 12 Base64 characters ending in one '=', which is trimmed, and '+'
        /// and '/' become '-' and '_', leaving 11 URL-friendly characters. Byte order follows
        /// BitConverter and so the platform's endianness.
        /// </summary>
        public static string ToShortTimeTickBase64String(DateTime objTime)
        {
            string sBase64String = null;
            try
            {
                sBase64String = System.Convert.ToBase64String(BitConverter.GetBytes(objTime.Ticks)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
            return sBase64String;
        }

        /// <summary>
        /// Digit symbols for base 36, indexed by remainder: 0 to 9, then A for 10 through Z for 35.
        /// </summary>
        private const string Alphabet = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";
        /// <summary>
        /// Writes the tick count in base 36, most significant digit first; the stack reverses the
        /// remainders, which come out least significant first. Example: 1000 = 27 × 36 + 28, so the
        /// digits are R then S and the result is "RS". A tick count of zero (DateTime.MinValue)
        /// throws, and the method falls back to the Base64 form.
        /// </summary>
        public static string ToShortTimeTickBase36String(DateTime objTime)
        {
            try
            {
                long nTicks = objTime.Ticks;
                if (nTicks <= 0) { throw new ArgumentOutOfRangeException("nTicks", "Value cannot be negative."); }

                var acc = new Stack<char>();

                for (; nTicks > 0; nTicks /= 36)
                {
                    long nDivLeft = (nTicks % 36);
                    acc.Push(Alphabet[(int)nDivLeft]);
                }

                return new string(acc.ToArray());
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }

            return ToShortTimeTickBase64String(objTime);
        }

        /// <summary>
        /// Always encodes UTF-8 bytes, so the output does not depend on the platform code page; a
        /// null input gives null.
        /// </summary>
        public static string ToUtf8Base64String(string sString)
        {
            string sBase64String = null;
            try
            {
                sBase64String = System.Convert.ToBase64String(Encoding.UTF8.GetBytes(sString));
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
            return sBase64String;
        }

        /// <summary>
        /// True for a null or zero-length array of any element type.
        /// </summary>
        public static bool IsEmpty<T>(in T[] szContent)
        {
            try
            {
                if (szContent == null || szContent.Length == 0)
                {
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }

            return true;
        }

        /// <summary>
        /// For non-blank input, the out value always gets the percent-escaped form, such as "a%2Fb"
        /// for "a/b", whatever the return value; the method returns true only when the text holds
        /// '/', '@', ':', '%', '?', '#', ',' or '\'. Blank input returns false with the out value
        /// equal to the input.
        /// </summary>
        public static bool HasFtpUnsupportCharacter(in string sContent, out string sEncodedContentIfUnsupport)
        {
            sEncodedContentIfUnsupport = sContent;
            try
            {
                if (string.IsNullOrWhiteSpace(sContent))
                {
                    return false;
                }

                sEncodedContentIfUnsupport =  Uri.EscapeDataString(sContent);  // "/", "@", ":" 

                if (sContent.Contains("/") ||
                    sContent.Contains("@") ||
                    sContent.Contains(":") ||
                    sContent.Contains("%") ||
                    sContent.Contains("?") ||
                    sContent.Contains("#") ||
                    sContent.Contains(",") ||
                    sContent.Contains("\\"))
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }

            return false;
        }
        /// <summary>
        /// Counts bytes up to the first zero byte, copies them and decodes them as UTF-8, so the
        /// pointer must address a NUL-terminated buffer; IntPtr.Zero gives null.
        /// </summary>
        public static string IntPtrToStringUTF8(IntPtr ptrBuffer)
        {
            try
            {
                if (ptrBuffer == IntPtr.Zero) return null;
                int len = 0;
                while (Marshal.ReadByte(ptrBuffer, len) != 0) len++;
                byte[] bytes = new byte[len];
                Marshal.Copy(ptrBuffer, bytes, 0, len);
                return System.Text.Encoding.UTF8.GetString(bytes);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }

            return null;
        }

        /// <summary>
        /// True for null, empty or whitespace-only text.
        /// </summary>
        public static bool IsEmpty(in string sContent)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(sContent))
                {
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }

            return true;
        }

        /// <summary>
        /// A cheap shape test runs first: after trimming, the text must start and end with braces
        /// or brackets, so valid JSON scalars such as 5 or "x" return false. Text under 204800
        /// characters is parsed with Newtonsoft's JToken.Parse; longer text is scanned token by
        /// token with System.Text.Json's Utf8JsonReader, without building a tree. Any parse error
        /// reaches the catch and returns false.
        /// </summary>
        public static bool IsJson(string sContent)
        {
            try
            {
                // 先排除明显空或非法情况
                if (string.IsNullOrWhiteSpace(sContent))
                {
                    return false;
                }
                sContent = sContent.Trim(); 

                if (!((sContent.StartsWith("{") && sContent.EndsWith("}")) ||
                      (sContent.StartsWith("[") && sContent.EndsWith("]"))))
                {
                    return false;
                }

                if (sContent.Length < 204800)
                {
                    JToken.Parse(sContent);
                }
                else
                {
                    byte[] jsonBytes = Encoding.UTF8.GetBytes(sContent);
                    var reader = new Utf8JsonReader(jsonBytes, isFinalBlock: true, state: default);

                    // 遍历所有 Token（逐个读取，不构建 DOM）
                    while (reader.Read())
                    {
                    }
                }

                return true; // 解析成功，是合法 JSON
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }

            return false; 
        }

        /// <summary>
        /// The Trim runs before the whitespace test, so the result is true for null, empty or
        /// whitespace-only text.
        /// </summary>
        public static bool IsEmptyOrSpace(in string sContent)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(sContent?.Trim()))
                {
                    return true;
                }


                return false;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }

            return true;
        }

        /// <summary>
        /// Any uid of 8 characters or fewer counts as empty, so "12345678" is empty and "123456789"
        /// is not.
        /// </summary>
        public static bool IsEmptyUid(in string sUid)
        {
            try
            {
                //sUid is very small, nothing to identify it correctly
                if (sUid == null || sUid.Length <= 8)
                {
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }

            return true;
        }

        /// <summary>
        /// Returns false for null or empty text and for text holding a tab, newline or space. Text
        /// passes only when its length is a multiple of 4 and it holds just letters, digits, '+'
        /// and '/', followed by up to three '='. Text that also parses as an Int32 is rejected,
        /// since digit strings such as "1234" fit the pattern. Example: "abcd" is true, "1234" and
        /// "abc" are false.
        /// </summary>
        public static bool IsBase64String(string sInputString)
        {
            bool bresult = false;
            try
            {
                if (string.IsNullOrEmpty(sInputString) ||
                    sInputString.Contains("\t") ||
                    sInputString.Contains("\n") ||
                    sInputString.Contains(" "))
                {
                    //  无效的参数
                    return bresult;
                }

                //  如果该字符串的长度是4 的倍数( %4==0)并且全部都是由大小写，数字和+,/,= 的字符组成则返回 True，否则为False
                bresult = (sInputString.Length % 4 == 0) && Regex.IsMatch(sInputString, "^[a-zA-Z0-9\\+/]*={0,3}$", RegexOptions.None);
                if (!bresult)
                {
                    return bresult;
                }

                try
                {
                    // TryParse reports failure through its return value instead of throwing, so
                    // the empty catch is not reached in normal use.
                    if (Int32.TryParse(sInputString, out int nTest))
                    {
                        bresult = false;
                    }
                }
                catch (Exception)
                {
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }

            return bresult;
        }

        /// <summary>
        /// Decodes through FromBase64String, then reads the bytes as UTF-8. Input that fails
        /// IsBase64String comes back as its own re-encoded bytes, while short words that fit the
        /// pattern, such as "abcd", are decoded as Base64. A null input gives "".
        /// </summary>
        public static string FromUtf8Base64StringEx(string sBase64String)
        {
            string sReturn = string.Empty;
            byte[] buff = null;
            try
            {
                buff = StringHelper.FromBase64String(sBase64String);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
            finally
            {
                try
                {
                    if (buff != null)
                    {
                        sReturn = Encoding.UTF8.GetString(buff);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex);
                }
            }

            return sReturn;
        }

        /// <summary>
        /// Same as FromUtf8Base64StringEx but reads the bytes with Encoding.Default, so non-UTF-8
        /// decoded bytes follow the platform code page.
        /// </summary>
        public static string FromBase64StringEx(string sBase64String)
        {
            string sReturn = string.Empty;
            byte[] buff = null;
            try
            {
                buff = StringHelper.FromBase64String(sBase64String);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
            finally
            {
                try
                {
                    if (buff != null)
                    {
                       sReturn = Encoding.Default.GetString(buff);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex);
                }
            }

            return sReturn;
        }

        /// <summary>
        /// Decodes the text when IsBase64String accepts it; otherwise it returns the text's
        /// Encoding.Default bytes. The flag is cleared only after a successful decode, so the
        /// finally block covers both non-Base64 input and a decode that throws. A null input fails
        /// the check, throws in GetBytes and returns null.
        /// </summary>
        public static byte[] FromBase64String(this string sBase64String)
        {
            bool bChangeFromUTF8 = true;
            byte[] buff = null;
            try
            {
                if (IsBase64String(sBase64String))
                {
                    buff = System.Convert.FromBase64String(sBase64String);
                    bChangeFromUTF8 = false;
                }

            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
            finally
            {
                try 
                {
                    if (bChangeFromUTF8)
                    {
                        buff = Encoding.Default.GetBytes(sBase64String);
                    }
                } 
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex);
                }
            }
            return buff;
        }

        /// <summary>
        /// Returns the text between the first sCutStart and the next sCutEnd after it, or "" when
        /// either is missing; ("a[b]c", "[", "]") gives "b". The end search starts after the start
        /// marker, so identical markers work: ("x'y'z", "'", "'") gives "y".
        /// </summary>
        public static string GetMidString(string sSource, string sCutStart, string sCutEnd)
        {
            string sValue = string.Empty;
            try
            {
                int nStart = sSource.IndexOf(sCutStart);
                if (nStart < 0)
                {
                    return sValue;
                }

                int nEnd;
                string sCommand = sSource.Substring(nStart + sCutStart.Length);
                nEnd = sCommand.IndexOf(sCutEnd);
                if (nEnd == -1)
                {
                    return sValue;
                }
                sValue = sCommand.Remove(nEnd);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }

            return sValue;
        }

        /// <summary>
        /// Splits at the first occurrence only: "k=v=w" with '=' gives ["k", "v=w"]. Without the
        /// character it returns false and szKeyValue stays null; a null input also returns false.
        /// </summary>
        public static bool SplitCharFromFirstFoundIIndexToTwoStrings(string sValue, char cCharForSplit, out string[] szKeyValue)
        {
            szKeyValue = null;

            try
            {
                string sResultCopy = sValue;

                int nIndex = sResultCopy.IndexOf(cCharForSplit);
                if (nIndex < 0)
                {
                    return false;
                }

                szKeyValue = new string[2];
                szKeyValue[0] = sResultCopy.Substring(0, nIndex);
                szKeyValue[1] = sResultCopy.Substring(nIndex + 1);

                return true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }

            return false;
        }

        /// <summary>
        /// Blank input gives ""; otherwise '+' and percent escapes are decoded by
        /// WebUtility.UrlDecode, which reads escapes as UTF-8, so "a+b%2Fc" becomes "a b/c".
        /// </summary>
        public static string DecodeUrlToString(string sUrlEncodedStr, Encoding objEncoding)
        {
            string sString = "";

            try
            {
                if (!IsEmpty(sUrlEncodedStr))
                {
                    sString = WebUtility.UrlDecode(sUrlEncodedStr);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }

            return sString;
        }

        /// <summary>
        /// Calls the two-argument overload with UTF-8, so blank input also gives "".
        /// </summary>
        public static string DecodeUrlToString(string sUrlEncodedStr)
        {
            string sString = "";

            try
            {
                sString = DecodeUrlToString(sUrlEncodedStr, Encoding.UTF8);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }

            return sString;
        }

        /// <summary>
        /// Blank input gives ""; otherwise WebUtility.UrlEncode writes spaces as '+' and other
        /// reserved characters as uppercase escapes, so "a b/c" becomes "a+b%2Fc".
        /// </summary>
        public static string EncodeUrlToString(string sUrlEncodedStr, Encoding objEncoding)
        {
            string sString = "";

            try
            {
                if (!IsEmpty(sUrlEncodedStr))
                {
                    sString = WebUtility.UrlEncode(sUrlEncodedStr);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }

            return sString;
        }

        /// <summary>
        /// Calls the two-argument overload with UTF-8.
        /// </summary>
        public static string EncodeUrlToString(string sUrlEncodedStr)
        {
            string sString = "";

            try
            {
                sString = EncodeUrlToString(sUrlEncodedStr, Encoding.UTF8);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }

            return sString;
        }

        /// <summary>
        /// Blank input gives ""; otherwise the bytes come from FromBase64String, so text that is
        /// not Base64 is URL-decoded as it stands.
        /// </summary>
        public static string DecodeBase64NUrlToString(string sUrlEncodedStr)
        {
            string sString = "";

            try
            {
                if (!IsEmpty(sUrlEncodedStr))
                {
                    byte[] byNewContent = FromBase64String(sUrlEncodedStr);
                    //  先转unicode，再解码
                    string sOutput = Encoding.UTF8.GetString(byNewContent);
                    sString = WebUtility.UrlDecode(sOutput);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }

            return sString;
        }

        /// <summary>
        /// Returns -1, 0 or 1. A blank sFromVersion gives -1 even when sToVersion is blank too, and
        /// a blank sToVersion gives 1. Parts are compared as integers, and the first differing part
        /// decides: "1.10" vs "1.9" gives 1. An "x" on either side skips that part, so "1.x.3" vs
        /// "1.5.3" gives 0. When every shared part matches, the part count decides: "1.2" vs
        /// "1.2.0" gives -1. A non-numeric part throws and the method returns 0.
        /// </summary>
        public static int CompareVersion(string sFromVersion, string sToVersion, char cSplitContent)
        {
            int nValue = 0;

            try
            {
                if (IsEmpty(sFromVersion))
                {
                    return nValue = -1;
                }

                if (IsEmpty(sToVersion))
                {
                    return nValue = 1;
                }

                string[] szFromVersion = sFromVersion.Split(cSplitContent);
                string[] szToVersion = sToVersion.Split(cSplitContent);
                //  区块数少于目标版本则返回-1
                int nPartCountResult = szFromVersion.Length < szToVersion.Length ? -1 : (szFromVersion.Length > szToVersion.Length ? 1 : 0);

                int nLoopIndex = 0, nToValue = 0, nFromValue = 0;
                foreach (string sValue in szFromVersion)
                {
                    if (nLoopIndex >= szToVersion.Length)
                    {
                        break;
                    }

                    if (Compare(szToVersion[nLoopIndex], "x", true) || Compare(sValue, "x", true))
                    {
                        nLoopIndex++;
                        continue;
                    }

                    nToValue = Convert.ToInt32(szToVersion[nLoopIndex]);
                    nFromValue = Convert.ToInt32(sValue);
                    if (nToValue > nFromValue)
                    {
                        return -1;
                    }
                    else if (nFromValue > nToValue)
                    {
                        return 1;
                    }

                    nLoopIndex++;
                }
                nValue = nPartCountResult;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }

            return nValue;
        }

        /// <summary>
        /// 删除 http:// 以及 https:\\
        /// </summary>
        /// <param name="sNewUrl"></param>
        /// <returns></returns>
        public static string CutNetUrlHttpHead(string sNewUrl)
        {
            string sString = "";

            try
            {
                if (IsEmpty(sNewUrl))
                {
                    return sString;
                }

                sString = sNewUrl.ToLower();
                if (Contains(sString, "http://"))
                {
                    sString = sString.Replace("http://", string.Empty);
                }
                else if (Contains(sString, "https:\\\\"))
                {
                    sString = sString.Replace("https:\\\\", string.Empty);
                }
                else if (Contains(sString, "https://"))
                {
                    sString = sString.Replace("https://", string.Empty);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }

            return sString;
        }

        /// <summary>
        /// Maps the six preset names, compared ignoring case, to their LanguageDefines text; any
        /// other name is returned unchanged and blank input gives "".
        /// </summary>
        public static string GetPTZPresetPointName(string sPTZPointNameFromSDK)
        {
            string sReturnString = "";

            try
            {
                if (IsEmpty(sPTZPointNameFromSDK))
                {
                    return sReturnString;
                }

                string sTempFromSDK = sPTZPointNameFromSDK;
                string sTopmost = "TopMost";
                string sBottomMost = "BottomMost";
                string sLeftMost = "LeftMost";
                string sRightMost = "RightMost";
                string sHorizontal = "Horizontal";
                string sVertical = "Vertical";
                if (Compare(sTempFromSDK, sTopmost, true))
                {
                    sReturnString = LanguageDefines._objTopMost.ToString();
                }
                else if (Compare(sTempFromSDK, sBottomMost, true))
                {
                    sReturnString = LanguageDefines._objBottomMost.ToString();
                }
                else if (Compare(sTempFromSDK, sLeftMost, true))
                {
                    sReturnString = LanguageDefines._objLeftMost.ToString();
                }
                else if (Compare(sTempFromSDK, sRightMost, true))
                {
                    sReturnString = LanguageDefines._objRightMost.ToString();
                }
                else if (Compare(sTempFromSDK, sHorizontal, true))
                {
                    sReturnString = LanguageDefines._objHorizontal.ToString();
                }
                else if (Compare(sTempFromSDK, sVertical, true))
                {
                    sReturnString = LanguageDefines._objVertical.ToString();
                }
                else
                {
                    sReturnString = sPTZPointNameFromSDK;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }

            return sReturnString;
        }

        /// <summary>
        /// Picks the unit by dividing the KB count: 1024³ KB or more is labelled TB, more than
        /// 1024² KB is GB, more than 1024 KB is MB, otherwise KB, rounded to two decimals. Example:
        /// 1,572,864 KB / 1,048,576 = 1.5, giving "1.5 GB". Only the TB test uses ≥, so exactly
        /// 1024 KB gives "1024 KB". The decimal separator follows the current culture.
        /// </summary>
        public static string GenSpaceStringFromKB(UInt64 spaceKB)
        {
            string strResult = "";
            try
            {
                double nDSpace = spaceKB;
                double nDSpaceGB = (1024.0 * 1024.0 * 1024.0) * 2.0 / 2.0;
                double nDSpaceMB = 1024.0 * 1024.0;
                double nDSpaceKB = 1024.0;
                if ((nDSpace / nDSpaceGB) >= 1.0)
                {
                    strResult = Math.Round((nDSpace / nDSpaceGB), 2).ToString() + " TB";
                }
                else if ((nDSpace / nDSpaceMB) > 1.0)
                {
                    strResult = Math.Round((nDSpace / nDSpaceMB), 2).ToString() + " GB";
                }
                else if ((nDSpace / nDSpaceKB) > 1.0)
                {
                    strResult = Math.Round((nDSpace / nDSpaceKB), 2).ToString() + " MB";
                }
                else
                {
                    strResult = nDSpace.ToString() + " KB";
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }

            return strResult;
        }

        /// <summary>
        /// 1024² MB or more is labelled TB, more than 1024 MB is GB, otherwise MB, rounded to two
        /// decimals; 2560 MB gives "2.5 GB", and exactly 1024 MB gives "1024 MB".
        /// </summary>
        public static string GenSpaceStringFromMB(UInt64 spaceMB)
        {
            string strResult = "";

            try
            {
                double nDSpace = spaceMB;
                double nDSpaceGB = 1024.0 * 1024.0 * 2.0 / 2.0;
                double nDSpaceMB = 1024.0 * 2.0 / 2.0;
                if ((nDSpace / nDSpaceGB) >= 1.0)
                {
                    strResult = Math.Round((nDSpace / nDSpaceGB), 2).ToString() + " TB";
                }
                else if ((nDSpace / nDSpaceMB) > 1.0)
                {
                    strResult = Math.Round((nDSpace / nDSpaceMB), 2).ToString() + " GB";
                }
                else
                {
                    strResult = nDSpace.ToString() + " MB";
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }

            return strResult;
        }

        /// <summary>
        /// Formats the value through GenSpaceStringFromKB and returns its text.
        /// </summary>
        public static string CaculateMemorySpaceFromKB(UInt64 nMemorySpace)
        {
            string strResult = "";

            try
            {
                strResult = GenSpaceStringFromKB(nMemorySpace);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }

            return strResult;
        }
        /// <summary>
        /// Uses integer division, so results are truncated: 1,500,000 / 1024 = 1464, and 1464 /
        /// 1024 = 1, giving "1M"; 2048 gives "2K". Values under 1024 give "".
        /// </summary>
        public static string ParseBitrateToString(UInt64 bitrateByte)
        {
            try
            {
                 
                if (bitrateByte / 1024 / 1024 > 0)
                {
                   return (bitrateByte / 1024 / 1024).ToString() + "M";
                }
                else if (bitrateByte / 1024 > 0)
                {
                    return (bitrateByte / 1024).ToString() + "K";
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }

            return "";
        }
        /// <summary>
        /// Prints the whole units plus one truncated decimal digit, leaving out the digit when it
        /// is 0. Example: 1,610,612,736 bytes gives 1 GB whole; (bytes / 1024²) % 1024 = 512 and
        /// floor(512 × 10 / 1024) = 5, so "1.5 GB". The thresholds are strict, so exactly 1024
        /// bytes gives "1024 Byte".
        /// </summary>
        public static string CaculateMemorySpaceFromByte(UInt64 nMemorySpace)
        {
            string strResult = "";

            try
            {
                Double cValue = 0;
                if (nMemorySpace > 1024 * 1024 * 1024)
                {
                    strResult = (nMemorySpace / 1024 / 1024 / 1024).ToString();
                    cValue = (nMemorySpace / 1024 / 1024) % 1024;
                    cValue = Math.Floor(cValue * 10 / 1024);
                    if (cValue > 0)
                    {
                        strResult = strResult + "." + cValue.ToString().Substring(0, 1);
                    }
                    strResult += " GB";
                }
                else if (nMemorySpace > 1024 * 1024)
                {
                    strResult = (nMemorySpace / 1024 / 1024).ToString();
                    cValue = (nMemorySpace / 1024) % 1024;
                    cValue = Math.Floor(cValue * 10 / 1024);
                    if (cValue > 0)
                    {
                        strResult = strResult + "." + cValue.ToString().Substring(0, 1);
                    }
                    strResult += " MB";
                }
                else if (nMemorySpace > 1024)
                {
                    strResult = (nMemorySpace / 1024).ToString();
                    cValue = nMemorySpace % 1024;
                    cValue = Math.Floor(cValue * 10 / 1024);
                    if (cValue > 0)
                    {
                        strResult = strResult + "." + cValue.ToString().Substring(0, 1);
                    }
                    strResult += " KB";
                }
                else
                {
                    strResult = nMemorySpace.ToString() + " Byte";
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }

            return strResult;
        }

        /// <summary>
        /// Joins the values with '|': {5, 10} gives "5|10" and an empty array gives "". A null
        /// array gives one "0" for each entry of GlobalDefines._szRecordScheduleTime, so three
        /// entries give "0|0|0".
        /// </summary>
        public static string TranslateRecordSchedulesToStr(Int64[] szScheduleTimes)
        {
            string sRetString = "";

            try
            {
                if (szScheduleTimes == null)
                {
                    for (int i = 0; i < GlobalDefines._szRecordScheduleTime.Length; i++)
                    {
                        if (sRetString.Length > 0)
                        {
                            sRetString += "|";
                        }
                        sRetString += "0";
                    }
                    return sRetString;
                }

                for (int i = 0; i < szScheduleTimes.Length; i++)
                {
                    if (sRetString.Length > 0)
                    {
                        sRetString += "|";
                    }
                    sRetString += szScheduleTimes[i].ToString();
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }

            return sRetString;
        }

        /// <summary>
        /// Copies nBufferLen bytes from the native pointer into a new managed array; the caller
        /// must make sure that many bytes are readable. A negative length throws when the array is
        /// created, and the method returns null.
        /// </summary>
        public unsafe static byte[] GetCSharpByteArrayFromBytePtr(byte* szBytePtr, int nBufferLen)
        {
            byte[] szReturn = null;

            try
            {
                szReturn = new byte[nBufferLen];
                if (szReturn == null)
                {
                    return null;
                }
                using (UnmanagedMemoryStream uums = new UnmanagedMemoryStream(szBytePtr, nBufferLen))
                {
                    uums.Read(szReturn, 0, szReturn.Length);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }

            return szReturn;
        }

        /// <summary>
        /// Hashes the string's Encoding.Default bytes with MD5 and returns the 16-byte digest as 32
        /// hex characters; a null input throws in GetBytes and the method returns "".
        /// </summary>
        public static string GenerateMD5(string txt)
        {
            using (MD5 mi = MD5.Create())
            {
                StringBuilder sb = new StringBuilder();
                try
                {
                    byte[] input = Encoding.Default.GetBytes(txt);
                    //开始加密
                    byte[] output = mi.ComputeHash(input);
                    for (int i = 0; i < output.Length; i++)
                    {
                        sb.Append(output[i].ToString("x2"));//将得到的字符串使用十六进制类型格式。格式后的字符是小写的字母，如果使用大写（X）则格式后的字符是大写字符 
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex);
                }

                return sb.ToString();
            }
        }

        /// <summary>
        /// 判断是否是双字节字符串
        /// </summary>
        /// <param name="sInputString">输入字符串</param>
        /// <returns></returns>
        public static bool IsDoubleByteString(string sInputString)
        {
            // The pattern matches any character above U+00FF, so CJK text is true while Latin-1
            // letters such as "é" (U+00E9) are false; a null input throws in the regex and gives
            // false.
            bool result = false;/// 输入Ascii返回false
            try
            {
                var myReg = new Regex(@"[^\x00-\xff]");
                result = myReg.IsMatch(sInputString);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
            return result;
        }

        /// <summary>
        /// 判断是否包含字符串
        /// </summary>
        /// <param name="sSource">原字符串</param>
        /// <param name="sCompareTo">将要匹配的目标值</param>
        /// <param name="objComparison">对比模式</param>
        /// <returns></returns>
        public static bool Contains(string sSource, string sCompareTo, StringComparison objComparison = StringComparison.OrdinalIgnoreCase)
        {
            // Blank text on either side, including a whitespace-only target, gives false.
            // StartsWith and EndsWith run first with their default case-sensitive rules, then
            // IndexOf with objComparison, which defaults to ordinal ignoring case.
            bool bRetExit = false;

            try
            {
                if (IsEmpty(sSource) || IsEmpty(sCompareTo))
                {
                    return false;
                }

                if (sSource.StartsWith(sCompareTo))
                {
                    bRetExit = true;
                }
                else if (sSource.EndsWith(sCompareTo))
                {
                    bRetExit = true;
                }
                else
                {
                    bRetExit = (sSource.IndexOf(sCompareTo, objComparison) >= 0);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }

            return bRetExit;
        }

        /// <summary>
        /// Blank source text gives false; the character is turned into a one-character string so
        /// the StringComparison rules of IndexOf apply to it.
        /// </summary>
        public static bool Contains(string sSource, char cCompareTo, StringComparison objComparison = StringComparison.OrdinalIgnoreCase)
        {
            bool bRetExit = false;

            try
            {
                if (IsEmpty(sSource))
                {
                    return false;
                }

                string sCharCompare = cCompareTo.ToString();
                bRetExit = (sSource.IndexOf(sCharCompare, objComparison) >= 0);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }

            return bRetExit;
        }
        #endregion
    }
}
