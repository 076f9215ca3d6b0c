/*
 * Downloads upgrade packages, sends HTTP GET and POST requests, and saves URLs to files, with
 * shared HttpClient instances cached per host and client certificate. Request helpers build the
 * URL or body from parameter dictionaries or a JSON string and apply caller headers. They send
 * with a per-request timeout and return the response body, or a JSON error string together with an
 * out exception and message, instead of throwing. Client certificates come from the static
 * HandleGetSSLEncryptInfosFun delegate, which must be set before GetHttpClient runs for them to be
 * used. The upgrade download checks a per-version retry record first, so a file already on disk is
 * handed to the completion handler at most three times.
 */
using CynoNia.Defines;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace CynoNia.Model.Http
{
    /// <summary>
    /// Instance members hold the single asynchronous download client; static members hold the
    /// HttpClient cache, the certificate delegates and the SSL failure counter shared by all
    /// callers.
    /// </summary>
    public class HttpWebSockHelper
    {
        /// <summary>
        /// Form content type with an explicit UTF-8 charset, unlike _sHttpClientReqCommConnType,
        /// which carries no charset.
        /// </summary>
        public const string _sCloudReqCommConnType = "application/" + "x-www-form-urlencoded" + ";charset=utf-8";
        /// <summary>
        /// Content type used for form-encoded POST bodies and as the fallback when a request has
        /// neither a JSON body nor form parameters.
        /// </summary>
        public const string _sHttpClientReqCommConnType = "application/" + "x-www-form-urlencoded";
        /// <summary>
        /// Content type chosen automatically for valid JSON bodies and always passed by
        /// PostHttpRequestByJsonBody.
        /// </summary>
        public const string _sHttpClientReqJsonConnType = "application/" + "json";
        /// <summary>
        /// Serializes DownloadFileAsync so that checking and replacing _objAsyncDownloadClient and
        /// starting a download happen as one step.
        /// </summary>
        private object _objAsyncDownloadLock = new object();
        /// <summary>
        /// Reused across DownloadFileAsync calls and replaced only when idle, so at most one
        /// download per instance runs through it at a time.
        /// </summary>
        private WebClient _objAsyncDownloadClient = null;
        /// <summary>
        /// Timeout used by HttpRequestContentInner; HttpGetRequestNoUsingUrlEncode takes its own
        /// timeoutSec, which defaults to the same 120.
        /// </summary>
        private const int _nDefaultTimeoutSec = 120;
        /// <summary>
        /// Supplies the hex-encoded encrypted certificate content, its import password and its
        /// decryption key; all three must be non-empty for a certificate to be built.
        /// </summary>
        public delegate void HandleGetSSLEncryptInfos(out string sSSLContent, out string sSSLPwd, out string sSSLKey);
        public static HandleGetSSLEncryptInfos HandleGetSSLEncryptInfosFun = null;
        /// <summary>
        /// Receives false once GetHttpClient has failed to build a client certificate three times
        /// in a row.
        /// </summary>
        public delegate void HandleSetSSLEncryptInfos(bool bHasSSLAbility);
        public static HandleSetSSLEncryptInfos HandleSetSSLEncryptInfosFun = null;

        /// <summary>
        /// Returns true only when the package already exists at sDownloadToFullPath, a completion
        /// handler is given and fewer than three earlier attempts are recorded. In that case the
        /// handler runs synchronously instead of starting a download. Example: a record holding 2
        /// is rewritten to 3 and the handler runs; the next call reads 3, deletes both the package
        /// and the record and returns false, so the caller downloads again.
        /// </summary>
        public bool InstallIfVMSUpgradeFileExists(string sDownloadVersion, string sDownloadToFullPath, System.ComponentModel.AsyncCompletedEventHandler funAsyncCompletedEventHandler)
        {
            bool isStart = false;
            bool isNeedDel = false;
            try
            {
                if (!File.Exists(sDownloadToFullPath))
                {
                    return isStart;
                }

                if (funAsyncCompletedEventHandler == null)
                {
                    return isStart;
                }

                if (!Directory.Exists(VMSHelper.VMSPathHelper._sTempPath))
                {
                    Directory.CreateDirectory(VMSHelper.VMSPathHelper._sTempPath);
                }

                int nHasRetryCount = 0;
                // The version is part of the record name, so each version keeps its own attempt
                // count.
                string sRecordFileName = string.Format("NorvenixVMS{0}.upgrade.record", sDownloadVersion);
                string sRecordFile = Path.Combine(VMSHelper.VMSPathHelper._sTempPath, sRecordFileName);
                if (File.Exists(sRecordFile))
                {
                    using (StreamReader file = File.OpenText(sRecordFile))
                    {
                        // An empty record makes ReadLine return null, and Convert.ToInt32(null)
                        // gives 0; a non-numeric line throws and the catch below returns false.
                        nHasRetryCount = Convert.ToInt32(file.ReadLine());
                    }

                    if (nHasRetryCount >= 3)
                    {
                        File.Delete(sDownloadToFullPath);
                        isStart = false;
                        File.Delete(sRecordFile);
                        return isStart;
                    }
                }

                // The incremented count is written before the handler is invoked, so an attempt is
                // counted even if the handler throws.
                using (StreamWriter objStreamWriter = new StreamWriter(sRecordFile, false))
                {
                    objStreamWriter.WriteLine(nHasRetryCount + 1);
                }

                // The handler receives a null sender and null event args, so it must not depend on
                // either.
                funAsyncCompletedEventHandler?.Invoke(null, null);
                isStart = true;
            }
            catch (Exception ex)
            {
                // Any I/O failure is logged and the method reports false, which sends
                // DownloadFileAsync on to a fresh download.
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }
            finally
            {
                try
                {
                    if (isNeedDel)
                    {
                        if (File.Exists(sDownloadToFullPath))
                        {
                            File.Delete(sDownloadToFullPath);
                            isStart = false;
                        }
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, in ex, true);
                }
            }

            return isStart;
        }

        /// <summary>
        /// Returns true either when an existing package was handed to the completion handler or
        /// when an asynchronous WebClient download has been started. The download writes to
        /// sVMSUpgradeDownloadTempFullPath, while the existing-file check looks at
        /// sDownloadToFullPath; nothing in this method copies one to the other. Returns false for
        /// an empty URL or when starting the download throws.
        /// </summary>
        public bool DownloadFileAsync(string sDownloadVersion,
        string sUrlForDownload,
        string sDownloadToFullPath,
        string sVMSUpgradeDownloadTempFullPath,
        System.Net.DownloadProgressChangedEventHandler funDownloadProgressChanged,
        System.ComponentModel.AsyncCompletedEventHandler funAsyncCompletedEventHandler)
        {
            try
            {
                if (StringHelper.IsEmpty(in sUrlForDownload))
                {
                    return false;
                }

                lock (_objAsyncDownloadLock)
                {
                    if (InstallIfVMSUpgradeFileExists(sDownloadVersion, sDownloadToFullPath, funAsyncCompletedEventHandler))
                    {
                        return true;
                    }

                    // A busy client is kept rather than replaced. WebClient refuses a second
                    // concurrent download with an exception, which is caught below and turns into
                    // false.
                    if (_objAsyncDownloadClient == null || !_objAsyncDownloadClient.IsBusy)
                    {
                        _objAsyncDownloadClient?.Dispose();
                        _objAsyncDownloadClient = new WebClient();
                    }

                    if (_objAsyncDownloadClient == null)
                    {
                        return false;
                    }

                    // Handlers are subscribed on every call. The private no-op handlers stand in
                    // when the caller passes none.
                    if (funDownloadProgressChanged != null) { _objAsyncDownloadClient.DownloadProgressChanged += funDownloadProgressChanged; }
                    else { _objAsyncDownloadClient.DownloadProgressChanged += Client_DownloadProgressChanged; }

                    if (funAsyncCompletedEventHandler != null) { _objAsyncDownloadClient.DownloadFileCompleted += funAsyncCompletedEventHandler; }
                    else { _objAsyncDownloadClient.DownloadFileCompleted += Client_DownloadFileCompleted; }

                    // A malformed URL makes the Uri constructor throw, which the outer catch logs
                    // before false is returned.
                    _objAsyncDownloadClient.DownloadFileAsync(new Uri(sUrlForDownload), sVMSUpgradeDownloadTempFullPath);
                    return true;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }

            return false;
        }

        /// <summary>
        /// Does nothing; it only serves as the progress subscriber when the caller supplies none.
        /// </summary>
        private void Client_DownloadProgressChanged(object sender, System.Net.DownloadProgressChangedEventArgs e)
        {
        }

        /// <summary>
        /// Does nothing; it only serves as the completion subscriber when the caller supplies none.
        /// </summary>
        private void Client_DownloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
        }

        /// <summary>
        /// Shared request path for the public helpers. A GET puts the parameters in the query
        /// string. A POST sends sJsonBody when it is valid JSON, otherwise form-encoded parameters,
        /// otherwise no body. The result is the response body on any completed send. Pre-send
        /// failures return a JSON string with errorCode 460, and caught exceptions leave the
        /// default 404 JSON and fill objException and sErrorMsg.
        /// </summary>
        private static string HttpRequestContentInner(bool bIsUseSSLRequest,
            HttpRequestType nHttpRequestType,
            string sServerUrl,
            string sJsonBody,
            Dictionary<string, string> dicReqHeaders,
            Dictionary<string, string> dicReqParameters,
            Encoding objEncoding,
            string sConnectType,
            out Exception objException,
            out string sErrorMsg)
        {
            objException = null;
            // Returned unchanged when an exception is caught before a response body is read, so
            // callers never receive null from this method.
            string sResult = "{ \"errorCode\": \"404\", \"source\": \"torrobex.io tools\" }";
            sErrorMsg = string.Empty;

            try
            {
                EnsureSecurityProtocol();
                if (string.IsNullOrEmpty(sServerUrl) ||
                    objEncoding == null)
                {
                    sResult = "{ \"errorCode\": \"460\", \"source\": \"torrobex.io tool: invalid params\" }"; ;
                    return sResult;
                }

                // Every request type other than GET is sent as POST.
                HttpMethod objHttpMethodType = (nHttpRequestType == HttpRequestType.GET) ? HttpMethod.Get : HttpMethod.Post;
                const bool bKeepAlive = true;
                if (nHttpRequestType == HttpRequestType.GET &&
                    dicReqParameters != null &&
                    dicReqParameters.Count > 0)
                {
                    // The query string is appended before GetHttpClient runs, so the client is
                    // chosen from the final URL.
                    sServerUrl = StringHelper.FormatGetParametersToUrl(bKeepAlive, sServerUrl, dicReqParameters, objEncoding);
                }

                HttpClient objHttpClient = GetHttpClient(bIsUseSSLRequest, sServerUrl);
                if (objHttpClient == null)
                {
                    sResult = "{ \"errorCode\": \"460\", \"source\": \"torrobex.io tool: invalid request instance\" }"; ;
                    return sResult;
                }

                using (HttpRequestMessage objHttpRequestMessage = new HttpRequestMessage(objHttpMethodType, sServerUrl))
                {
                    if (objHttpRequestMessage == null)
                    {
                        sResult = "{ \"errorCode\": \"460\", \"source\": \"torrobex.io tool: invalid msg instance\" }"; ;
                        return sResult;
                    }

                    // A valid JSON body takes precedence: a POST with both JSON and parameters
                    // sends only the JSON and drops the parameters.
                    bool bIsJsonBody = objHttpMethodType == HttpMethod.Post && StringHelper.IsJson(sJsonBody);
                    bool bIsFormUrlEncodedBody = objHttpMethodType == HttpMethod.Post && dicReqParameters != null && dicReqParameters.Count > 0 && !bIsJsonBody;

                    // A content type given by the caller is kept as is; only an empty one is
                    // filled in from the body kind detected above.
                    if (StringHelper.IsEmpty(in sConnectType))
                    {
                        if (bIsJsonBody)
                        {
                            sConnectType = _sHttpClientReqJsonConnType;
                        }
                        else if (bIsFormUrlEncodedBody)
                        {
                            sConnectType = _sHttpClientReqCommConnType;
                        }
                        else
                        {
                            sConnectType = _sHttpClientReqCommConnType;
                        }
                    }

                    if (bIsFormUrlEncodedBody)
                    {
                        // The content type is passed to FormatPostParameters as well as set on the
                        // content header.
                        ByteArrayContent objByteContent = new ByteArrayContent(StringHelper.FormatPostParameters(dicReqParameters, objEncoding, sConnectType));
                        if (!StringHelper.IsEmpty(in sConnectType))
                        {
                            objByteContent.Headers.ContentType = System.Net.Http.Headers.MediaTypeHeaderValue.Parse(sConnectType);
                        }
                        objHttpRequestMessage.Content = objByteContent;
                    }
                    else if (bIsJsonBody)
                    {
                        StringContent objStringContent = new StringContent(sJsonBody, objEncoding, sConnectType);
                        objHttpRequestMessage.Content = objStringContent;
                    }

                    if (objHttpMethodType == HttpMethod.Get)
                    {
                        objHttpRequestMessage.Content = null;
                    }

                    // Content-Type is applied only when a body exists, because a bodiless request
                    // has no content headers to set.
                    bool bIsBodyExpected = objHttpRequestMessage.Content != null;
                    // Headers are applied after the content is attached, so a content-type entry
                    // in dicReqHeaders can replace the type set here.
                    ApplyRequestHeaders(dicReqHeaders, objHttpRequestMessage, sConnectType, bIsBodyExpected);
                    using (HttpResponseMessage objHttpResponseMessage =
                        SendHttpRequestWithTimeout(objHttpClient, objHttpRequestMessage, _nDefaultTimeoutSec))
                    {
                        if (objHttpResponseMessage == null)
                        {
                            sResult = "{ \"errorCode\": \"460\", \"source\": \"torrobex.io tool: recv trigger null\" }"; ;
                            return sResult;
                        }

                        if (!objHttpResponseMessage.IsSuccessStatusCode)
                        {
                            // The error JSON built here is overwritten by the response body on the
                            // next statement, so callers detect an HTTP error through objException
                            // and sErrorMsg, not through the returned string.
                            sResult = "{ \"errorCode\": \"460\", \"source\": \"torrobex.io tool: " + objHttpResponseMessage.ReasonPhrase + "\" }";
                            objException = new HttpRequestException(objHttpResponseMessage.ReasonPhrase);
                            sErrorMsg = objHttpResponseMessage.ReasonPhrase;
                        }

                        // Blocks the calling thread until the whole body is read; this read runs
                        // after the timeout token has been disposed, so the timeout does not cover
                        // it.
                        sResult = objHttpResponseMessage.Content.ReadAsStringAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                    }
                }
            }
            catch (OperationCanceledException)
            {
                sErrorMsg = "Request Timeout";
                objException = new TimeoutException(sErrorMsg);
            }
            catch (Exception ex)
            {
                objException = ex;
                sErrorMsg = ex.Message;
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }

            return sResult;
        }

        /// <summary>
        /// Form or query-string variant of HttpRequestContentInner: it passes no JSON body, so a
        /// POST sends form-encoded dicReqParameters. Its own catch blocks mirror the inner ones,
        /// and the inner method already handles its own exceptions.
        /// </summary>
        public static string HttpRequestContent(bool bIsUseSSLRequest,
            HttpRequestType nHttpRequestType,
            string sServerUrl,
            Dictionary<string, string> dicReqHeaders,
            Dictionary<string, string> dicReqParameters,
            Encoding objEncoding,
            string sConnectType,
            out Exception objException,
            out string sErrorMsg)
        {
            objException = null;
            string sResult = "{ \"errorCode\": \"404\", \"source\": \"torrobex.io tools\" }";
            sErrorMsg = string.Empty;
            try
            {
                return HttpRequestContentInner(bIsUseSSLRequest,
                    nHttpRequestType,
                    sServerUrl,
                    null,
                    dicReqHeaders,
                    dicReqParameters,
                    objEncoding,
                    sConnectType,
                    out objException,
                    out sErrorMsg);
            }
            catch (OperationCanceledException)
            {
                sErrorMsg = "Request Timeout";
                objException = new TimeoutException(sErrorMsg);
            }
            catch (Exception ex)
            {
                objException = ex;
                sErrorMsg = ex.Message;
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }

            return sResult;
        }

        /// <summary>
        /// Sends a GET to sServerUrl exactly as given, with no client certificate, and returns the
        /// body whatever the status code. It returns null for an empty URL or a missing client and
        /// an empty string after a logged exception. The send itself blocks; only the body read is
        /// awaited.
        /// </summary>
        public static async Task<string> HttpGetRequestNoUsingUrlEncode(string sServerUrl,
            Dictionary<string, string> dicReqHeaders,
            Dictionary<string, string> dicReqParameters,
            Encoding objEncoding,
            int timeoutSec = 120,
            CancellationToken cancellationToken = default)
        {
            try
            {
                if (string.IsNullOrEmpty(sServerUrl))
                {
                    return null;
                }

                string sUrl = sServerUrl;

                HttpClient objHttpClient = GetHttpClient(false, sUrl);
                if (objHttpClient == null)
                {
                    return null;
                }

                using (HttpRequestMessage objHttpRequestMessage = new HttpRequestMessage(HttpMethod.Get, sUrl))
                {
                    // No content type is passed, so only the caller's headers are applied.
                    ApplyRequestHeaders(dicReqHeaders, objHttpRequestMessage, null, false);
                    using (HttpResponseMessage response =
                        SendHttpRequestWithTimeout(objHttpClient, objHttpRequestMessage, timeoutSec, cancellationToken))
                    {
                        return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }

            return string.Empty;
        }

        /// <summary>
        /// JSON variant of HttpRequestContentInner: it always passes the JSON content type and no
        /// extra headers. A GET type still sends dicReqParameters in the query string with no body.
        /// </summary>
        public static string PostHttpRequestByJsonBody(bool bIsUseSSLRequest,
            HttpRequestType nHttpRequestType,
            string sServerUrl,
            string sJsonBody,
            Dictionary<string, string> dicReqParameters,
            Encoding objEncoding,
            out Exception objException,
            out string sErrorMsg)
        {
            objException = null;
            string sResult = "{ \"errorCode\": \"404\", \"source\": \"torrobex.io tools\" }";
            sErrorMsg = string.Empty;
            try
            {
                return HttpRequestContentInner(bIsUseSSLRequest,
                    nHttpRequestType,
                    sServerUrl,
                    sJsonBody,
                    null,
                    dicReqParameters,
                    objEncoding,
                    _sHttpClientReqJsonConnType,
                    out objException,
                    out sErrorMsg);
            }
            catch (OperationCanceledException)
            {
                sErrorMsg = "Request Timeout";
                objException = new TimeoutException(sErrorMsg);
            }
            catch (Exception ex)
            {
                objException = ex;
                sErrorMsg = ex.Message;
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }

            return sResult;
        }

        /// <summary>
        /// Empty; every request path calls it before building a client or request.
        /// </summary>
        private static void EnsureSecurityProtocol()
        {
        }

        /// <summary>
        /// Builds a handler for a new cached client. For https URLs it installs
        /// CheckValidationResult as the server certificate check and attaches the client
        /// certificate if one was given. An http or empty URL gets a default handler, and a failure
        /// is logged while the partly set up handler is still returned.
        /// </summary>
        private static HttpClientHandler CreateHttpClientHandler(X509Certificate2 cert, string sServerUrl)
        {
            HttpClientHandler handler = new HttpClientHandler();
            try
            {
                if (string.IsNullOrEmpty(sServerUrl))
                {
                    return handler;
                }

                EnsureSecurityProtocol();
                if (sServerUrl.StartsWith("https", StringComparison.OrdinalIgnoreCase))
                {
                    handler.ServerCertificateCustomValidationCallback = (msg, certChain, chain, errors) =>
                    {
                        return CheckValidationResult(msg, certChain, chain, errors);
                    };
                    if (cert != null)
                    {
                        handler.ClientCertificates.Add(cert);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }

            return handler;
        }

        /// <summary>
        /// Guards both cache dictionaries, which every caller of GetHttpClient shares.
        /// </summary>
        private static readonly object _httpClientLock = new object();

        /// <summary>
        /// Holds the handler for each cached client under the same key as _dicHttpClientCache. Keys
        /// are compared without regard to case, and nothing in this class removes an entry.
        /// </summary>
        private static readonly Dictionary<string, HttpClientHandler> _dicHttpClientHandlerCache =
            new Dictionary<string, HttpClientHandler>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Clients stay cached for the life of the process, so later requests to the same host and
        /// certificate reuse one HttpClient and its connections.
        /// </summary>
        private static readonly Dictionary<string, HttpClient> _dicHttpClientCache =
            new Dictionary<string, HttpClient>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Counts consecutive certificate-building failures; any success resets it to 0.
        /// </summary>
        private static int _nSSLContinueFailCount = 0;
        /// <summary>
        /// Returns a cached client keyed by host and client-certificate thumbprint, creating and
        /// caching one on first use. For a URL with host h and no certificate the key is
        /// "h|nocert". If building the client throws, the method falls back to an uncached new
        /// HttpClient with the default timeout and no custom certificate check.
        /// </summary>
        public static HttpClient GetHttpClient(bool bIsUseSecureUrl,
            string sServerUrl)
        {
            try
            {
                EnsureSecurityProtocol();
                string sHost = null;
                try
                {
                    // An unparsable URL leaves sHost null, so all such URLs share the key prefix
                    // "default".
                    sHost = new Uri(sServerUrl).Host;
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, in ex, true);
                }

                bool bIsHttps =
                    !string.IsNullOrEmpty(sServerUrl) &&
                    sServerUrl.StartsWith("https", StringComparison.OrdinalIgnoreCase);

                X509Certificate2 cert = null;
                string sHashOrId = "nocert";
                // A client certificate is attempted only for https URLs, when the caller asks for
                // a secure request and the delegate is set.
                if (bIsHttps && bIsUseSecureUrl && HandleGetSSLEncryptInfosFun != null)
                {
                    bool bGotCert = false;
                    try
                    {
                        HandleGetSSLEncryptInfosFun.Invoke(out string sSSLContent, out string sSSLPwd, out string sSSLKey);
                        if (!StringHelper.IsEmpty(in sSSLContent) &&
                            !StringHelper.IsEmpty(in sSSLKey) &&
                            !StringHelper.IsEmpty(in sSSLPwd))
                        {
                            // The hex text becomes bytes, is decrypted with sSSLKey, and is
                            // imported with sSSLPwd into the machine key store.
                            byte[] ssl_buf = StringHelper.ParseHexToToByteString(sSSLContent);
                            if (AESHelper.DecryptAsCloudRule(ref ssl_buf, sSSLKey, out byte[] cert_buffer))
                            {
                                X509Certificate2 objCert = new X509Certificate2();
                                objCert.Import(cert_buffer, sSSLPwd, X509KeyStorageFlags.MachineKeySet);
                                cert = objCert;
                                // The thumbprint goes into the cache key, so different
                                // certificates for the same host get separate clients.
                                sHashOrId = objCert.Thumbprint ?? "nocert";
                                bGotCert = true;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionHelper.ExceptionParser(false, in ex, true);
                    }
                    finally
                    {
                        try
                        {
                            // Missing inputs, a failed decryption and an import exception all
                            // count as failures. Once the count reaches 3,
                            // HandleSetSSLEncryptInfosFun(false) fires on that failure and on
                            // every later consecutive one.
                            if (bGotCert) { _nSSLContinueFailCount = 0; }
                            else { _nSSLContinueFailCount++; }

                            if (_nSSLContinueFailCount >= 3)
                            {
                                HandleSetSSLEncryptInfosFun?.Invoke(false);
                            }
                        }
                        catch (Exception ex)
                        {
                            ExceptionHelper.ExceptionParser(false, in ex, true);
                        }
                    }
                }

                // cache key per host and client certificate
                string cacheKey = $"{(sHost ?? "default")}|{sHashOrId}";

                lock (_httpClientLock)
                {
                    try
                    {
                        if (_dicHttpClientCache.TryGetValue(cacheKey, out var cachedClient))
                        {
                            // The cached client already holds its own certificate, so the copy
                            // just imported is disposed.
                            cert?.Dispose();
                            return cachedClient;
                        }

                        HttpClientHandler objHttpClientHandler = CreateHttpClientHandler(cert, sServerUrl);
                        HttpClient objHttpClient = new HttpClient(objHttpClientHandler);
                        // The per-request timeout comes from the CancellationTokenSource in
                        // SendHttpRequestWithTimeout, so the client-wide timeout is disabled to
                        // stop it cutting requests off at its default.
                        objHttpClient.Timeout = System.Threading.Timeout.InfiniteTimeSpan; // supported by HttpClient
                        // Turns off Expect: 100-continue, so POST bodies go out without waiting
                        // for an interim server reply.
                        objHttpClient.DefaultRequestHeaders.ExpectContinue = false;

                        _dicHttpClientHandlerCache[cacheKey] = objHttpClientHandler;
                        _dicHttpClientCache[cacheKey] = objHttpClient;

                        return objHttpClient;
                    }
                    catch (Exception ex)
                    {
                        ExceptionHelper.ExceptionParser(false, in ex, true);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }

            return new HttpClient();
        }


        // 统一超时发送（接收头后返回，减少缓冲）
        private static HttpResponseMessage SendHttpRequestWithTimeout(HttpClient objHttpClient,
            HttpRequestMessage objHttpRequestMessage,
            int timeoutSec,
            CancellationToken externalToken = default)
        {
            // A linked token source cancels on the caller's token or after timeoutSec; zero or a
            // negative value leaves only the caller's token. Because only headers are awaited, the
            // timeout ends once headers arrive. Cancellation and HttpRequestException are rethrown
            // for the callers to map, and other failures are logged and give null.
            try
            {
                if (objHttpClient == null)
                {
                    return null;
                }

                using (CancellationTokenSource cts = CancellationTokenSource.CreateLinkedTokenSource(externalToken))
                {
                    if (timeoutSec > 0)
                    {
                        cts.CancelAfter(TimeSpan.FromSeconds(timeoutSec));
                    }

                    return objHttpClient.SendAsync(objHttpRequestMessage, HttpCompletionOption.ResponseHeadersRead, cts.Token).ConfigureAwait(false).GetAwaiter().GetResult();
                }
            }
            catch (Exception ex) when (ex is OperationCanceledException || ex is HttpRequestException)
            {
                throw;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }

            return null;
        }

        /// <summary>
        /// Applies the content type when a body exists, then copies caller headers. Connection
        /// becomes ConnectionClose, content-type goes to the content headers only when there is a
        /// body, transfer-encoding is parsed, and anything else is added without validation. If a
        /// header throws, the rest are skipped and the error is logged.
        /// </summary>
        private static void ApplyRequestHeaders(Dictionary<string, string> dicReqHeaders,
            HttpRequestMessage objHttpRequestMessage,
            string sConnectType,
            bool isBodyExpected)
        {
            try
            {
                if (!StringHelper.IsEmpty(in sConnectType) && isBodyExpected && objHttpRequestMessage.Content != null)
                {
                    objHttpRequestMessage.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(sConnectType);
                }

                if (dicReqHeaders == null)
                {
                    return;
                }

                foreach (KeyValuePair<string, string> kv in dicReqHeaders)
                {
                    // Keys are lower-cased, so "Content-Type" and "content-type" both reach the
                    // same case.
                    switch (kv.Key.ToLower())
                    {
                        case "connection":
                            // "close" is tested first, so a value such as "keep-alive, close"
                            // closes the connection.
                            if (kv.Value.IndexOf("close", StringComparison.OrdinalIgnoreCase) >= 0)
                            {
                                objHttpRequestMessage.Headers.ConnectionClose = true;
                            }
                            else if (kv.Value.IndexOf("keep-alive", StringComparison.OrdinalIgnoreCase) >= 0)
                            {
                                objHttpRequestMessage.Headers.ConnectionClose = false;
                            }

                            break;

                        case "content-type":
                            if (isBodyExpected && objHttpRequestMessage.Content != null)
                            {
                                objHttpRequestMessage.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(kv.Value);
                            }

                            break;

                        case "transfer-encoding":
                            objHttpRequestMessage.Headers.TransferEncoding.TryParseAdd(kv.Value);
                            break;

                        default:
                            // Content headers such as Content-Length are not accepted in request
                            // headers; TryAddWithoutValidation returns false and the entry is
                            // dropped without an error.
                            objHttpRequestMessage.Headers.TryAddWithoutValidation(kv.Key, kv.Value);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }
        }

        /// <summary>
        /// Accepts a server certificate only when there are no policy errors; a name mismatch, a
        /// chain problem or a missing certificate rejects the connection.
        /// </summary>
        private static bool CheckValidationResult(object sender,
        X509Certificate certificate,
        X509Chain chain,
        SslPolicyErrors errors)
        {
            return errors == SslPolicyErrors.None;
        }

        /// <summary>
        /// Either hands the URL to Process.Start or downloads it synchronously to sExportFile. If
        /// the download fails and switching is allowed, the URL is then passed to Process.Start,
        /// yet the method still returns false. It reports true only when the chosen action finished
        /// without throwing, and neither ref argument is changed.
        /// </summary>
        public static bool RequestToFile(bool bIsUseSysBrowserToOpen,
            ref string sRequestUrl,
            ref string sExportFile,
            bool bIsAllowToSwitchDownloaderAtFail = true)
        {
            bool bIsOk = false;
            try
            {
                if (bIsUseSysBrowserToOpen)
                {
                    Process.Start(sRequestUrl);
                }
                else
                {
                    using (WebClient client = new WebClient())
                    {
                        client.DownloadFile(sRequestUrl, sExportFile);
                    }
                }

                bIsOk = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }
            finally
            {
                try
                {
                    // The fallback applies only after a failed download; a failure of
                    // Process.Start itself is not retried.
                    if (!bIsOk)
                    {
                        if (bIsAllowToSwitchDownloaderAtFail)
                        {
                            if (!bIsUseSysBrowserToOpen)
                            {
                                Process.Start(sRequestUrl);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, in ex, true);
                }
            }

            return bIsOk;
        }
    }
}
