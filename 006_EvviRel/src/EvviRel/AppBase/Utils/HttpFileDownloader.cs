/*
 * Streams an HTTP GET response body into a stream supplied by the caller and can report progress.
 * The file overload builds a debug file URL from a server address through FixUrl and forwards it
 * to the URL overload. That overload sends an authenticated request, requires status 200 and
 * copies the body in fixed-size chunks. Failures surface as CommunicationException, except task
 * cancellations, which pass through unchanged. The static ForceNoFixUrl flag is shared by all
 * instances and hands URL normalisation to CommunicationTransport.
 */
namespace EvviRel.AppBase.Utils
{
    #region

    using System;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using EvviRel.AppBase.Communication;
    using Log;

    #endregion

    public class HttpFileDownloader
    {
        private static bool forceNoFixUrl = false;
        public static bool ForceNoFixUrl
        {
            get => forceNoFixUrl;
            set => forceNoFixUrl = value;
        }

        private const int BUFFER_SIZE = 1024 * 8 + 2;

        /// <summary>
        /// Destination for the downloaded bytes; it is written to but never flushed or disposed
        /// here, so the caller owns it.
        /// </summary>
        private Stream stream;

        public HttpFileDownloader(Stream stream)
        {
            this.stream = stream;
        }

        /// <summary>
        /// When the flag is off, a null or empty address throws ArgumentException and a missing
        /// trailing slash is added, e.g. "host" becomes "host/".
        /// </summary>
        private static string FixUrl(string url)
        {
            if (ForceNoFixUrl)
                return CommunicationTransport.FixUrl(url);

            if (string.IsNullOrEmpty(url))
            {
                throw new ArgumentException("serverAddress must not be null.");
            }

            if (!url.EndsWith(@"/", StringComparison.InvariantCulture))
            {
                if (url.EndsWith(@"/", StringComparison.InvariantCulture))
                    url = url.Substring(0, url.Length - 1);

                url += @"/";
            }

            return url;
        }

        public void Download(string serverAddress, string userName, string profile, string token, string fileName, string fileType, Action<long, long> progress)
        {
            Logger.info("FileDownloader.DownloadArchivFile " + fileName);

            string requestUri;

            // Appends a Get path, e.g. fileName "Trace" and fileType "zip" end in
            // "Debug/GetTrace?$format=zip"; the whole string is trimmed before it is sent.
            requestUri = FixUrl(serverAddress) + string.Format("fennetia.log.ipad/Debug/Get{0}?$format={1}", fileName, fileType);

            Download(requestUri.Trim(), userName, profile, token, progress);
        }

        public void Download(string url, string userName = null, string profile = null, string token = null, Action<long, long> progress = null)
        {
            var uri = Uri.EscapeUriString(url);

            byte[] buffer = new byte[BUFFER_SIZE];

            long total = 0;
            // The handler is created on each call and passed with disposeHandler false, so
            // disposing the HttpClient leaves it undisposed.
            var httpHandler = MApplication.Instance.Platform.ConnectionBuilder.CreateCustomHttpMessageHandler(true);
            try
            {
                using (var clientHandler = new HttpClient(httpHandler, /*off disposing handler*/ false))
                {
                    clientHandler.Timeout = TimeSpan.FromSeconds(120);

                    using var requestMessage = new HttpRequestMessage(HttpMethod.Get, new Uri(uri));
                    // Credentials are joined as userName::profile::token, with null parts becoming
                    // empty text; SetHttpRequestHeaders Base64-encodes them.
                    var auth = Encoding.UTF8.GetBytes($"{userName}::{profile}::{token}");
                    SetHttpRequestHeaders(requestMessage, auth, userName);

                    // ResponseHeadersRead lets the status and headers be checked before the body
                    // is read; .Result blocks the calling thread until the headers arrive.
                    using var response = clientHandler.SendAsync(requestMessage, HttpCompletionOption.ResponseHeadersRead).Result;
                    if ((int)response.StatusCode != 200)
                        throw new EvviRel.AppBase.Communication.Exceptions.CommunicationException((int)response.StatusCode,
                            MApplication.Translate("The file could not be downloaded.", "Die Datei konnte nicht heruntergeladen werden."));

                    // Length is -1 when unknown; a parsable x_original_length header replaces it,
                    // while a missing or non-numeric header is swallowed and the earlier value
                    // kept.
                    long length = response.Content?.Headers?.ContentLength ?? -1;
                    try
                    {
                        length = long.Parse(response.Headers?.GetValues("x_original_length")?.FirstOrDefault());
                    }
                    catch (Exception)
                    {
                    }

                    var contentStreamAsync = response.Content.ReadAsStreamAsync();
                    var inputStream = contentStreamAsync.Result;
                    if (contentStreamAsync.Exception != null) throw contentStreamAsync.Exception;

                    var start_time = DateTime.Now;
                    int size;
                    while ((size = inputStream.Read(buffer, 0, BUFFER_SIZE)) > 0)
                    {
                        total += size;
                        // Progress fires at most once per 500 ms, so the final total may never be
                        // reported and a short download may report nothing.
                        if ((DateTime.Now - start_time).TotalMilliseconds > 500) // don't update UI to fast
                        {
                            if (progress != null) progress(total, length);
                            start_time = DateTime.Now;
                        }

                        stream.Write(buffer, 0, size);
                    }
                }
            }
            catch (WebException we)
            {
                Logger.error(we);
                throw new EvviRel.AppBase.Communication.Exceptions.CommunicationException(-1, we.Message, we);
            }
            catch (EvviRel.AppBase.Communication.Exceptions.CommunicationException)
            {
                // Errors that are already typed, including the non-200 error thrown above, are
                // rethrown without logging or wrapping.
                throw;
            }
            catch (TaskCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Any other failure, such as an AggregateException from a blocking .Result, is
                // logged and wrapped with code -1 and a translated connection message.
                Logger.error(ex);
                throw new EvviRel.AppBase.Communication.Exceptions.CommunicationException(-1,
                    MApplication.Translate("Unable to create connection to server. This can be caused by an incorrect server name or if the server is not reachable.", 
                    "Fehler bei der Verbindung mit dem gewünschten Server. Das kann durch einen falschen Servername verursacht werden oder wenn der Server nicht erreichbar ist."), ex);
            }
        }

        /// <summary>
        /// Adds the session_token header only when both values are non-null; Download always passes
        /// auth, so a null userName alone suppresses the header.
        /// </summary>
        protected virtual void SetHttpRequestHeaders(HttpRequestMessage requestMessage, byte[] auth = null, string userName = null)
        {
            if (auth != null && userName != null)
            {
                requestMessage.Headers.Add("session_token", $"token {Convert.ToBase64String(auth)}");
            }
        }
    }
}
