/*
 * Sends requests to a server over HTTP and turns the replies into results or exceptions. The
 * constructor fixes up a base endpoint URL and builds a second, query URL from it. SendRpcRequest
 * serializes an RPC object through the application's request channel, POSTs it to the base URL,
 * picks a decoding channel from the response headers and returns the deserialized IBean.
 * ExecuteQuery POSTs a JSON string to the query URL, and ExecuteHttpRequest GETs any URL; both
 * return the body text. HttpClient instances are shared through a lock-guarded list, one per
 * timeout, and every call blocks on its async work and maps errors to CommunicationException or
 * TaskCanceledException.
 */
namespace EvviRel.AppBase.Communication {
    using System;
    using System.Net;
    using System.Net.Http;
    using System.IO;
    using System.Threading;
    using System.Linq;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using EvviRel.AppBase.Communication.CommunicationChannel;
    using EvviRel.AppBase.Communication.Exceptions;
    using EvviRel.AppBase.Xml;
    using EvviRel.AppBase.Log;
    using global::AppBase.Communication.Datatypes;

    public class CommunicationTransport : ICommunicationTransport, IDisposable {

        /// <summary>
        /// Always ends with "/" because the constructor passes it through FixUrl.
        /// </summary>
        private string m_baseUrl;

        private string m_baseUrlExecuteSQLireResults;

        /// <summary>
        /// Cache holding one client per distinct timeout, and also the lock object for every access
        /// to it; entries are added but never removed.
        /// </summary>
        private List<HttpClient> m_allHttpClients = new List<HttpClient>();

        ///<summary> Time in seconds until the request is cancelled </summary>
        public int? TimeoutOverride { get; set; } = null;

        /// <summary>
        /// Raised with true when ExecuteQuery or ExecuteHttpRequest starts and with false in their
        /// finally blocks, so the false comes even on failure; SendRpcRequest does not raise it.
        /// </summary>
        public delegate void CommunicationChangedHandler(bool busy);
        public event CommunicationChangedHandler CommunicationStatus;


        public CommunicationTransport(string url, IConnectionBuilder connectionBuilder) {
            m_baseUrl = FixUrl(url);
            Logger.info("Communication endpoint " + url);
            m_baseUrlExecuteSQLireResults = m_baseUrl.Substring(0, m_baseUrl.Length - "pub/comm/".Length) + "pub/querySQL";
        }

        /// <summary>
        /// With disposing true, every cached client is disposed under the list lock; with false
        /// nothing is released.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
            if (disposing) {
                lock (m_allHttpClients) {
                    foreach (var httpClient in m_allHttpClients) {
                        httpClient.Dispose();
                    }
                }
            }
        }

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ///<summary> append a trailing slash, if needed </summary>
        public static string FixUrl(string value) {
            // Null and empty are rejected with IllegalUrl; a whitespace-only value passes this
            // check and is trimmed to empty below.
            if (string.IsNullOrEmpty(value)) {
                throw new CommunicationException(CommunicationException.IllegalUrl, "URL missing!");
            }

            // When the application disables this, any URL whose scheme is https, in any letter
            // case, is refused with HttpsNotAllowed.
            if (MApplication.Instance.DisableHttp) {
                if (value.ToLower().StartsWith("https:")) {
                    throw new CommunicationException(CommunicationException.HttpsNotAllowed, "Cannot use https!");
                }
            }
            value = value.Trim();
            if (!value.EndsWith("/")) {
                if (value.EndsWith("/")) {
                    value = value.Substring(0, value.Length - 1);
                }
                value = value + "/";
            }
            return value;
        }

        /// <summary>
        /// Returns the first cached client whose Timeout equals the requested seconds, or creates
        /// and caches one. Example: calls with 30, 60 and 30 leave two clients, and the third call
        /// reuses the first.
        /// </summary>
        private HttpClient GetHttpClient(int timeOutSecs) {
            var timeout = TimeSpan.FromSeconds(timeOutSecs);

            HttpClient httpClient;
            lock (m_allHttpClients) {
                httpClient = m_allHttpClients.FirstOrDefault(a => a.Timeout == timeout);
            }
            if (httpClient == null) {
                // Passing false means disposing the client leaves the platform-built handler
                // undisposed.
                httpClient = new HttpClient(MApplication.Instance.Platform.ConnectionBuilder.CreateCustomHttpMessageHandler(true), false);
                httpClient.Timeout = timeout;

                lock (m_allHttpClients) {
                    m_allHttpClients.Add(httpClient);
                }
            }

            return httpClient;
        }

        /// <summary>
        /// Blocking RPC round trip; a set TimeoutOverride replaces timeOutSecs before the client is
        /// chosen, so it also picks the cached client and the timeout text in the error message.
        /// </summary>
        public IBean SendRpcRequest(IRpc request, CancellationToken? cancellationtoken, int timeOutSecs) {
            if (TimeoutOverride != null) {
                timeOutSecs = TimeoutOverride.Value;
            }

            if (request is null) {
                throw new ArgumentNullException("request");
            }

            var httpClient = GetHttpClient(timeOutSecs);
            // Set on the shared client's default headers, so it affects every request sent through
            // that client; without the Expect: 100-continue handshake the body goes out at once.
            httpClient.DefaultRequestHeaders.ExpectContinue = false;

            Logger.info("Doing rpc request: " + request);

            HttpResponseMessage response = null;
            try {
                try {
                    using var requestMessage = new HttpRequestMessage(HttpMethod.Post, new Uri(m_baseUrl));
                    try {
                        // The channel's EncodeStream wraps the memory stream, the request is
                        // serialized into the wrapper, and the bytes sent are whatever the memory
                        // stream holds afterwards.
                        ICommunicationChannel sndCommChannel = MApplication.Instance.GetRequestChannel();
                        using MemoryStream ms = new MemoryStream();
                        var stream = sndCommChannel.EncodeStream(ms);

                        byte[] buff = null;
                        sndCommChannel.Serialize(request, stream);
                        buff = ms.ToArray();
                        requestMessage.Content = new ByteArrayContent(buff);

                        // Hook that runs after the body is built and before headers are set; a
                        // subclass can throw here to stop the send. The base version does nothing.
                        ValidateRequest(request);

                        // Content-Type and Content-Length come from the channel and the body
                        // length; the channel's content encoding is added right after.
                        SetHttpRequestHeaders(requestMessage, sndCommChannel, buff);
                        requestMessage.Content.Headers.ContentEncoding.Add(sndCommChannel.ContentEncoding);

                        Logger.info("[" + request.MsgCounter.ToString() + "] sending: " + buff.Length);

                        // Result blocks the caller; a faulted send surfaces as AggregateException
                        // and is unwrapped by the inner catch.
                        if (cancellationtoken != null) {
                            response = httpClient.SendAsync(requestMessage, cancellationtoken.Value).Result;
                        } else {
                            response = httpClient.SendAsync(requestMessage).Result;
                        }

                        // Only 200 counts as success; any other code, even another 2xx, throws
                        // with the HTTP status as the exception code, and the
                        // CommunicationException catch below rethrows it unchanged.
                        if ((int)response.StatusCode != 200) {
                            throw new CommunicationException((int)response.StatusCode, MApplication.Translate("Communication", "HostUnreachable"));
                        }

                        var responseReceptionTime = DateTime.Now;
                        Stream responseStream;

                        // The decoder is chosen from the response headers before the body is read,
                        // so an unknown content type fails without reading the body.
                        var rcvCommChannel = this.CreateProperChannel(response);

                        responseStream = response.Content.ReadAsStreamAsync().Result;

                        if (responseStream is null) {
                            throw new CommunicationException((int)response.StatusCode, MApplication.Translate("Communication", "HostUnreachable"));
                        }

                        long responseLength = responseStream.Length;

                        var deserializationStartTime = DateTime.Now;

                        IBean bean;

                        // With a token, the async deserialization is awaited by Wait(token);
                        // cancelling ends the wait with OperationCanceledException, handled below,
                        // while a faulted task arrives as AggregateException.
                        if (cancellationtoken != null) {
                            var ret = rcvCommChannel.DeserializeAsync(cancellationtoken.Value, responseStream, null);
                            ret.Wait(cancellationtoken.Value);
                            bean = ret.Result;
                        } else {
                            bean = rcvCommChannel.Deserialize(responseStream, null);
                        }

                        Logger.info("[" + request.MsgCounter.ToString() + "] completed: " + responseLength.ToString());

                        return bean;
                    }
                    finally {
                        if (requestMessage != null) {
                            ((IDisposable)requestMessage).Dispose();
                        }
                    }
                }
                catch (AggregateException ae) {
                    // The innermost exception is rethrown; since this catch sits inside the outer
                    // try, the outer catches then sort it by type.
                    Logger.error("Error: " + ae.Message + " at " + ae.Source);
                    throw ResolveInnerException(ae);
                }
            }
            catch (WebException we) {
                Logger.error("Error: " + we.Message + " at " + we.Source);
                // Transport errors of this type become a CommunicationException with code -1 that
                // keeps the original as inner exception.
                throw new CommunicationException(-1, we.Message, we);
            }
            catch (CommunicationException ce) {
                Logger.error("Error: " + ce.Message + " at " + ce.Source);
                throw;
            }
            catch (OperationCanceledException oce) {
                // The deserialization wait cancels with a plain OperationCanceledException, which
                // goes on as the TaskCanceledException that callers catch.
                if (cancellationtoken != null && cancellationtoken.Value.IsCancellationRequested) {
                    // Only a caller-requested cancellation is passed on as TaskCanceledException;
                    // any other cancellation, such as the client's Timeout firing, is reported as
                    // a timeout, e.g. "30 seconds timeout" when timeOutSecs is 30.
                    if (oce is TaskCanceledException) throw;
                    throw new TaskCanceledException(oce.Message, oce);
                }
                throw new CommunicationException(-1, timeOutSecs.ToString() + " seconds timeout");
            }
            catch (Exception e) {
                // Anything else is logged and wrapped with a translated message, except that a
                // TaskCanceledException inner exception is thrown by itself.
                Logger.error("Error: " + e.Message + " at " + e.Source);
                if (e.InnerException != null) {
                    if ((e.InnerException is TaskCanceledException)) {
                        throw e.InnerException;
                    }
                }

                throw new CommunicationException(-1, MApplication.Translate("Communication", "Device or server not found."), e);
            }
            finally {
                // Runs after the bean has been fully deserialized, so disposing the response here
                // does not affect the returned value.
                if (response != null) {
                    response.Dispose();
                }
            }
        }

        protected virtual void ValidateRequest(IBean request) {

        }

        /// <summary>
        /// Follows InnerException links down to the last one. Example: an AggregateException
        /// wrapping an HttpRequestException that wraps an IOException yields the IOException. For
        /// an AggregateException only its first inner exception is followed.
        /// </summary>
        private Exception ResolveInnerException(Exception exception) {
            if (exception.InnerException != null) {
                return ResolveInnerException(exception.InnerException);
            }
            return exception;
        }

        /// <summary>
        /// Matching is by case-sensitive substring, checked in order json, gzip+bin, octet-stream,
        /// and a missing content type counts as json. A "gzip" content encoding selects the GZip
        /// variant for json and octet-stream, so "application/octet-stream" with gzip encoding
        /// gives GZipBinaryCommunicationChannel. Any other type throws.
        /// </summary>
        private ICommunicationChannel CreateProperChannel(HttpResponseMessage msgcontent) {
            var respContentType = msgcontent.Content.Headers.ContentType?.MediaType;

            if (respContentType == null) {
                respContentType = "json";
            }

            if (respContentType.Contains("json")) {
                if (msgcontent.Content.Headers.ContentEncoding != null) {
                    if (msgcontent.Content.Headers.ContentEncoding.Contains("gzip")) {
                        return new GZipXMLCommunicationChannel();
                    }
                }
                return new XMLCommunicationchannel();
            }
            if (respContentType.Contains("gzip+bin")) {
                return new GZipBinaryCommunicationChannel();
            }
            if (respContentType.Contains("octet-stream")) {
                if (msgcontent.Content.Headers.ContentEncoding != null) {
                    if (msgcontent.Content.Headers.ContentEncoding.Contains("gzip")) {
                        return new GZipBinaryCommunicationChannel();
                    }
                }
                return new BinaryCommunicationchannel();
            }

            throw new CommunicationException("Unsupported content type in response." + respContentType);
        }

        /// <summary>
        /// Uses the cached 60-second client whatever TimeoutOverride holds, and returns the whole
        /// response body as a string.
        /// </summary>
        public string ExecuteQuery(string serialize, CancellationToken? cancellationtoken = null) {
            HttpResponseMessage resp = null;
            var httpClient = GetHttpClient(60);

            httpClient.DefaultRequestHeaders.ExpectContinue = false;

            try {
                // Raised inside the try so the finally block always answers it with false.
                CommunicationStatus?.Invoke(true);
                try {
                    using var requestMessage = new HttpRequestMessage(HttpMethod.Post, new Uri(m_baseUrlExecuteSQLireResults));
                    try {
                        requestMessage.Content = new StringContent(serialize, System.Text.Encoding.UTF8, "application/json");

                        // Called without channel or body, so the base implementation adds nothing;
                        // StringContent already carries the JSON content type.
                        SetHttpRequestHeaders(requestMessage);

                        var executionStartTime = DateTime.Now;

                        if (cancellationtoken != null) {
                            resp = httpClient.SendAsync(requestMessage, cancellationtoken.Value).Result;
                        } else {
                            resp = httpClient.SendAsync(requestMessage).Result;
                        }

                        // For a non-200 status the response body is logged first, then the error
                        // is thrown.
                        if ((int)resp.StatusCode != 200) {
                            if (resp.Content != null) {
                                Logger.error(new StreamReader(resp.Content.ReadAsStreamAsync().Result).ReadToEnd());
                            }
                            throw new CommunicationException((int)resp.StatusCode, MApplication.Translate("Communication", "HostUnreachable"));
                        }

                        var receptionSerializationTime = DateTime.Now;
                        Stream responseStream = resp.Content.ReadAsStreamAsync().Result;
                        if (responseStream is null) {
                            throw new CommunicationException((int)resp.StatusCode, "Response stream is null.");
                        }

                        string res = null;
                        if (cancellationtoken != null) {
                            using (var rdr = new System.IO.StreamReader(responseStream)) {
                                res = rdr.ReadToEnd();
                            }
                        } else {
                            using (var rdr = new System.IO.StreamReader(responseStream)) {
                                res = rdr.ReadToEnd();
                            }
                        }
                        return res;
                    }
                    finally {
                        if (requestMessage != null) {
                            ((IDisposable)requestMessage).Dispose();
                        }
                    }
                }
                catch (AggregateException ae) {
                    Logger.error("Error: " + ae.Message + " at " + ae.Source);
                    // The innermost exception is rethrown and then sorted by the outer catches
                    // below.
                    throw ResolveInnerException(ae);
                }
            }
            catch (WebException we) {
                Logger.error("Error: " + we.Message + " at " + we.Source);
                throw new CommunicationException(-1, we.Message, we);
            }
            catch (CommunicationException ce) {
                Logger.error("Error: " + ce.Message + " at " + ce.Source);
                if (ce.InnerException != null) {
                    if ((ce.InnerException is TaskCanceledException)) {
                        throw ce.InnerException;
                    }
                }

                // Unlike SendRpcRequest, a CommunicationException is not passed on as is: it is
                // wrapped again with code -1 and a translated message, so the HTTP status code
                // survives only in the inner exception. A TaskCanceledException inner exception is
                // thrown instead.
                throw new CommunicationException(-1, MApplication.Translate("Communication", "Device or server not found."), ce);
            }
            catch (TaskCanceledException) {
                throw;
            }
            catch (Exception e) {
                Logger.error("Error: " + e.Message + " at " + e.Source);
                if (e.InnerException != null) {
                    if ((e.InnerException is TaskCanceledException)) {
                        throw e.InnerException;
                    }
                }

                // Other failures, including a cancellation that is not a TaskCanceledException,
                // become code -1 with the original message.
                throw new CommunicationException(-1, e.Message, e);
            }
            finally {
                if (resp != null) {
                    resp.Dispose();
                }
                CommunicationStatus?.Invoke(false);
            }
        }

        /// <summary>
        /// GETs an absolute URL with the shared 60-second client and returns the body as text; when
        /// log is true, progress lines are written to the log at each step.
        /// </summary>
        public string ExecuteHttpRequest(string url, CancellationToken? cancellationtoken = null, bool log = false) {
            HttpResponseMessage resp = null;
            if (log) {
                Logger.info("Doing request");
            }

            var httpClient = GetHttpClient(60);

            if (log) {
                Logger.info("Clients");
            }
            try {
                CommunicationStatus?.Invoke(true);
                try {
                    if (log) {
                        Logger.info("Building request");
                    }
                    using var requestMessage = new HttpRequestMessage(HttpMethod.Get, new Uri(url));
                    try {
                        SetHttpRequestHeaders(requestMessage);

                        var executionStartTime = DateTime.Now;

                        if (log) {
                            Logger.info("Execute");
                        }

                        if (cancellationtoken != null) {
                            resp = httpClient.SendAsync(requestMessage, cancellationtoken.Value).Result;
                        } else {
                            resp = httpClient.SendAsync(requestMessage).Result;
                        }

                        if ((int)resp.StatusCode != 200) {
                            if (log) {
                                Logger.info("Status: ");
                            }
                            if (resp.Content != null) {
                                Logger.error(new StreamReader(resp.Content.ReadAsStreamAsync().Result).ReadToEnd());
                            }
                            // Non-200 replies log the body and throw with the status code, using
                            // the "Update Server" translation category.
                            throw new CommunicationException((int)resp.StatusCode, MApplication.Translate("Update Server", "HostUnreachable"));
                        }

                        if (log) {
                            Logger.info("200 Ok");
                        }

                        var receptionSerializationTime = DateTime.Now;
                        Stream responseStream = resp.Content.ReadAsStreamAsync().Result;
                        if (responseStream is null) {
                            throw new CommunicationException((int)resp.StatusCode, "Response stream is null.");
                        }

                        string strResponse = null;
                        if (cancellationtoken != null) {
                            using (var rdr = new System.IO.StreamReader(responseStream)) {
                                strResponse = rdr.ReadToEnd();
                            }
                        } else {
                            using (var rdr = new System.IO.StreamReader(responseStream)) {
                                strResponse = rdr.ReadToEnd();
                            }
                        }
                        return strResponse;
                    }
                    finally {
                        if (requestMessage != null) {
                            ((IDisposable)requestMessage).Dispose();
                        }
                    }
                }
                catch (AggregateException ae) {
                    // Only the direct inner exception is rethrown, not the innermost one as in the
                    // other two methods.
                    throw ae.InnerException;
                }
            }
            catch (WebException we) {
                Logger.error("Error: " + we.Message + " at " + we.Source);
                throw new CommunicationException(-1, we.Message, we);
            }
            catch (CommunicationException) {
                // A CommunicationException from the status check passes through unchanged, keeping
                // its HTTP status code.
                throw;
            }
            catch (TaskCanceledException) {
                throw;
            }
            catch (Exception e) {
                Logger.error("Error: " + e.Message + " at " + e.Source);
                if (e.InnerException != null) {
                    if ((e.InnerException is TaskCanceledException)) {
                        throw e.InnerException;
                    }
                }

                throw new CommunicationException(-1, e.Message, e);
            }
            finally {
                if (resp != null) {
                    resp.Dispose();
                }
                CommunicationStatus?.Invoke(false);
            }
        }

        /// <summary>
        /// Adds Content-Type and Content-Length to the content headers only when a channel and a
        /// body are given. Since the two string methods pass neither, the base version touches only
        /// RPC requests, and subclasses can override it to add headers to all three.
        /// </summary>
        protected virtual void SetHttpRequestHeaders(HttpRequestMessage requestMessage, ICommunicationChannel sndCommChannel = null, byte[] buff = null) {
            if (sndCommChannel != null) {
                requestMessage.Content.Headers.Add("Content-Type", sndCommChannel.ContentType);
            }
            if (buff != null) {
                requestMessage.Content.Headers.Add("Content-Length", "" + buff.Length);
            }
        }
    }
}
