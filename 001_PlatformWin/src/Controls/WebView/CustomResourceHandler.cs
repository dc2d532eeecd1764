/*
 * Serves page content for the embedded browser from the web-view cache. A request URL is reduced
 * to its local path, and the bytes for that path are looked up using the page id and language tied
 * to the requesting browser. A fallback page is served when the path is not cached. The page is
 * also registered with WebPageSynchronizationRegistry under its path and query.
 * CustomResourceHandler does this synchronously through the older handler callbacks and cannot be
 * referenced at all, while CustomResourceHandlerNew starts a background task from
 * ProcessRequestAsync and signals CEF through the callback once the stream and status are set.
 */
using System;
using System.IO;
using System.Threading;
using CefSharp;
using EvviRel.AppBase;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utilities;
using EvviRel.AppBase.WebView;
using ThreadContext = EvviRel.AppBase.Db.ThreadContext;

namespace Platform_Win.Controls.WebView {
    /// <summary>
    /// The true argument turns any use of this type into a compile error, so it exists only for
    /// reference.
    /// </summary>
    [Obsolete("Substituted with CustomResourceHandlerHandlerNew. Here only for reference.", true)]
    public class CustomResourceHandler : IResourceHandler {
        public void Dispose() {
        }
        
        Uri _uri;
        protected string _fileName;
        protected byte[] _content;
        int _browserId;
        /// <summary>
        /// Offset into _content already copied out. It persists across ReadResponse calls so each
        /// chunk continues where the last one stopped.
        /// </summary>
        private int bytesReaded;

        public CustomResourceHandler(int browserId) {
            _browserId = browserId;
        }

        public bool ProcessRequest(IRequest request, ICallback callback) {
            _uri = new Uri(request.Url);
            _fileName = _uri.LocalPath;

            if(!_fileName.StartsWith("/")) {
                _fileName = "/" + _fileName;
            }

            if (String.IsNullOrEmpty(_fileName)) {
                callback.Cancel();
                return false;
            }
            
            callback.Continue();
            return true;
        }

        /// <summary>
        /// Reads the whole file here and reports its length. The status is set to 200 even when no
        /// content was found, in which case the length is 0.
        /// </summary>
        public void GetResponseHeaders(IResponse response, out long responseLength, out string redirectUrl) {
            // Names this CEF thread and registers it with ThreadContext before any file lookup
            // runs on it.
            Thread.CurrentThread.Name = "CefBrowser";
            ThreadContext.AddCurrentThread("CefBrowser");
            response.StatusCode = 200;
            response.MimeType = MimeType.FromFileName(_fileName);
            response.StatusText = "OK";
            _content = ReadFromFile();
            responseLength = _content == null ? 0 : _content.Length;
            redirectUrl = null;
            
            string url = _uri.ToString();
            WebPageSynchronizationRegistry.RegisterReferencedPage(String.IsNullOrEmpty(url) ? _fileName : new Uri(url).PathAndQuery, _fileName);

            response.Headers.Add("Access-Control-Allow-Origin", "http://js.binding.mot");
            response.Headers.Add("Access-Control-Allow-Origin", "http://local.mot");
        }

        public bool ReadResponse(Stream dataOut, out int bytesRead, ICallback callback) {

                // Copies at most the output stream's length per call, capped to the int range.
                // With 100 bytes and a 64-byte buffer, the first call writes 64, the second writes
                // 36, and the third returns false to end the response.
                if (_content != null && bytesReaded < _content.Length) {
                    long len = Math.Min(Int32.MaxValue, dataOut.Length);
                    var writeCount = Math.Min(_content.Length - bytesReaded, Convert.ToInt32(len));
                    dataOut.Write(_content, bytesReaded, writeCount);
                    bytesRead = writeCount;
                    bytesReaded += writeCount;

                    return true;
                }

                bytesRead = 0;
                return false;
        }

        public bool CanGetCookie(Cookie cookie) {
            return true;
        }

        public bool CanSetCookie(Cookie cookie) {
            return true;
        }

        public void Cancel() {
        }

        /// <summary>
        /// Same lookup and fallback as CustomResourceHandlerNew.ReadFromFile.
        /// </summary>
        byte[] ReadFromFile() {
            try {
                string pageId = JsBridge.GetHandlerPageIdByBrowserId(_browserId);
                var webViewHandler = JsBridge.GetWebViewHandlerByPageId(pageId);
                string language = webViewHandler?.ViewModel?.Language;
                byte[] bytes = WebViewCacheManager.Instance.Get(_fileName, false,
                                       pageId, language) ??
                               WebViewCacheManager.Instance.Get("/PageNotLoaded.html", false, JsBridge.GetHandlerPageIdByBrowserId(_browserId), null);
                if (bytes == null) {
                    Logger.error("Cannot load PageNotLoaded!!!");
                    return null;
                }
                return bytes;
            } catch (Exception ex) {
                Logger.error(ex);
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), ex.Message, MessageType.Error);
            }
            return null;
        }

        public bool Open(IRequest request, out bool handleRequest, ICallback callback) {
            handleRequest = false;
            return false;
        }

        public bool Skip(long bytesToSkip, out long bytesSkipped, CefSharp.Callback.IResourceSkipCallback callback) {
            bytesSkipped = 0;
            return false;
        }

        public bool Read(Stream dataOut, out int bytesRead, CefSharp.Callback.IResourceReadCallback callback) {
            bytesRead = -1;
            return false;
        }
    }


    public class CustomResourceHandlerNew : ResourceHandler {
        Uri _uri;
        int _browserId;
        protected string _fileName;

        /// <summary>
        /// The base starts as text/html with no stream. AutoDisposeStream is then set so that the
        /// base class, not this code, disposes the MemoryStream assigned in AsyncRead.
        /// </summary>
        public CustomResourceHandlerNew(int browserId) :base("text/html", null, false, null) {
            _browserId = browserId;
            this.AutoDisposeStream = true;
        }

        /// <summary>
        /// Returns ContinueAsync right after starting the read task, so CEF waits until AsyncRead
        /// calls Continue or Cancel on the callback. The page registration and the origin header
        /// are done on this thread while the read runs.
        /// </summary>
        public override CefReturnValue ProcessRequestAsync(IRequest request, ICallback callback) {
            var uri = new Uri(request.Url);
            _fileName = uri.LocalPath;

            if (!_fileName.StartsWith("/")) {
                _fileName = "/" + _fileName;
            }

            if (String.IsNullOrEmpty(_fileName)) {
                callback.Cancel();
                return CefReturnValue.Cancel;
            }

            var t = new System.Threading.Tasks.Task(() => { AsyncRead(callback); });
            t.Start();

            string urlString = uri.ToString();
            // The registry key is the path and query, such as '/app/index.html?page_id=3', and it
            // is mapped to the file path '/app/index.html'.
            WebPageSynchronizationRegistry.RegisterReferencedPage(String.IsNullOrEmpty(urlString) ? _fileName : new Uri(urlString).PathAndQuery, _fileName);

            // The CORS header echoes the request's Origin only when it is one of the two
            // application origins; any other origin gets no such header.
            string origin = request.Headers?["Origin"];
            if (origin == "http://js.binding.mot" || origin == "http://local.mot") {
                Headers.Add("Access-Control-Allow-Origin", origin);
            }
            return CefReturnValue.ContinueAsync;
        }

        /// <summary>
        /// Runs on a thread-pool thread. If no bytes are found, even for the fallback page, it
        /// reports 404 with no stream and cancels. Otherwise it wraps the bytes in a MemoryStream
        /// and sets status 200, the length, and a MIME type derived from the file name, which
        /// replaces the text/html default, and then continues.
        /// </summary>
        void AsyncRead(ICallback callback) {
            Thread.CurrentThread.Name = "AsyncCefBrowser";
            ThreadContext.AddCurrentThread("AsyncCefBrowser");
            byte[] bytes = ReadFromFile();

            if (bytes == null) {
                Stream = null;
                StatusCode = (int) System.Net.HttpStatusCode.NotFound;
                StatusText = System.Net.HttpStatusCode.NotFound.ToString();
                ResponseLength = 0;
                callback.Cancel();
                return;
            }

            var stream = new MemoryStream(bytes);
            this.Stream = stream;

            StatusCode = (int) System.Net.HttpStatusCode.OK;
            StatusText = System.Net.HttpStatusCode.OK.ToString();
            ResponseLength = stream.Length;
            MimeType = EvviRel.AppBase.Utilities.MimeType.FromFileName(_fileName);
            callback.Continue();
        }

        /// <summary>
        /// Looks up the requesting browser's page id and the language of its view model; the
        /// language is null if either is missing. It then asks the cache for the file, and a null
        /// result falls back to '/PageNotLoaded.html' with no language. Any exception is logged and
        /// shown to the user as an error, and null is returned, which AsyncRead turns into a 404.
        /// </summary>
        byte[] ReadFromFile() {
            try {

                string pageId = JsBridge.GetHandlerPageIdByBrowserId(_browserId);
                var webViewHandler = JsBridge.GetWebViewHandlerByPageId(pageId);
                string language = webViewHandler?.ViewModel?.Language;
                byte[] bytes = WebViewCacheManager.Instance.Get(_fileName, false,
                                       pageId, language) ??
                               WebViewCacheManager.Instance.Get("/PageNotLoaded.html", false,
                                       JsBridge.GetHandlerPageIdByBrowserId(_browserId), null);
                if (bytes == null) {
                    Logger.error("Cannot load PageNotLoaded!!!");
                    return null;
                }
                return bytes;
            } catch (Exception ex) {
                Logger.error(ex);
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), ex.Message, MessageType.Error);
            }
            return null;
        }
    }
}
