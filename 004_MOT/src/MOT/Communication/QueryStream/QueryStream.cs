using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using EvviRel.AppBase;
using EvviRel.AppBase.Communication.Exceptions;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utils;
using MOT.Communication.Datatypes;

namespace MOT.Communication.QueryStream
{
    /// <summary>
    /// Moves attachment bodies between the device and the server's client query streams, beside
    /// the RPC channel: an attachment's body is downloaded by its id, class id and hid, and a
    /// temporary attachment's body is uploaded before the RPC that attaches it is sent. Both ask
    /// the server's pub/queryStream endpoint with the user's session, like the file downloads.
    /// </summary>
    public class QueryStream
    {
        private const string Endpoint = "pub/queryStream";

        public QueryStream()
        {
        }

        private static string BaseUrl(string url)
        {
            if (string.IsNullOrEmpty(url))
                throw new ArgumentException("The server address must not be empty.");
            return url.EndsWith("/", StringComparison.InvariantCulture) ? url : url + "/";
        }

        private static string SessionHeader(string username, string profile, string authtoken)
        {
            return "token " + Convert.ToBase64String(Encoding.UTF8.GetBytes($"{username}::{profile}::{authtoken}"));
        }

        /// <summary>
        /// Writes the body of the attachment into output. maxWidth and maxHeight ask a picture
        /// scaled down; preview asks the preview of the document.
        /// </summary>
        public void Download(Stream output, long id, int cid, string hid, string url, string username, string profile, string authtoken,
            Action<long, long> progress, int? maxWidth = null, int? maxHeight = null, CancellationToken? ct = null, bool? preview = null)
        {
            ct?.ThrowIfCancellationRequested();
            var query = new StringBuilder($"{BaseUrl(url)}{Endpoint}?id={id}&cid={cid}&hid={hid}");
            if (maxWidth.HasValue)
                query.Append("&maxWidth=").Append(maxWidth.Value);
            if (maxHeight.HasValue)
                query.Append("&maxHeight=").Append(maxHeight.Value);
            if (preview.HasValue)
                query.Append("&preview=").Append(preview.Value ? "true" : "false");
            new HttpFileDownloader(output).Download(query.ToString(), username, profile, authtoken, progress);
        }

        /// <summary>
        /// Sends the body of a temporary attachment; the server keeps it under the attachment's
        /// client id until an RPC attaches it. Returns the server's answer. A refused session
        /// throws UnauthorizedAccessException, any other failure a CommunicationException.
        /// </summary>
        public string UploadTempAttachment(MTempAttachment attachment, string url, string username, string profile, string authtoken)
        {
            string uri = $"{BaseUrl(url)}{Endpoint}/tmpAttachment?clientId={attachment.ClientId}" +
                         $"&name={Uri.EscapeDataString(attachment.Name ?? "")}&ext={Uri.EscapeDataString(attachment.FileExtension ?? "")}";
            var handler = MApplication.Instance.Platform.ConnectionBuilder.CreateCustomHttpMessageHandler(true);
            using (var client = new HttpClient(handler, false) { Timeout = TimeSpan.FromSeconds(120) })
            using (var request = new HttpRequestMessage(HttpMethod.Post, new Uri(uri)))
            {
                request.Headers.Add("session_token", SessionHeader(username, profile, authtoken));
                request.Content = new ByteArrayContent(attachment.Body ?? new byte[0]);
                using (var response = client.SendAsync(request).Result)
                {
                    if (response.StatusCode == HttpStatusCode.Unauthorized || response.StatusCode == HttpStatusCode.Forbidden)
                        throw new UnauthorizedAccessException("Temporary attachment refused: " + (int)response.StatusCode);
                    if (!response.IsSuccessStatusCode)
                        throw new CommunicationException((int)response.StatusCode, "Temporary attachment not stored: " + response.ReasonPhrase);
                    string answer = response.Content.ReadAsStringAsync().Result;
                    Logger.info($"QueryStream: temporary attachment {attachment.ClientId} stored ({attachment.Body?.Length ?? 0} bytes)");
                    return answer;
                }
            }
        }
    }
}
