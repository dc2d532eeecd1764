/*
 * Serves browser requests from WebViewCacheManager through CefSharp's ResourceHandler base class,
 * reading the bytes on a thread-pool thread. ProcessRequestAsync records the path, starts
 * AsyncRead, sets the CORS header, registers the referenced page and returns ContinueAsync.
 * AsyncRead later fills in the stream, status, length and MIME type and calls Continue, or cancels
 * the request when nothing could be loaded.
 */
using System;
using System.Threading.Tasks;

using System.IO;
using CefSharp;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Utilities;
using EvviRel.AppBase;
using System.Threading;
using EvviRel.AppBase.WebView;

namespace Platform_Win.Controls.WebView
{
    public class CustomFrameResourceHandlerNew : ResourceHandler
    {

        protected string _fileName;
        private string _pageId = null;
        private bool _legacy = true;

        /// <summary>
        /// The base starts with a text/html MIME type and no stream; AutoDisposeStream is then set,
        /// so the base class disposes the MemoryStream assigned in AsyncRead after use.
        /// </summary>
        public CustomFrameResourceHandlerNew(string pageId, bool legacy): base("text/html", null, false, null)
        {
            _pageId = pageId;
            _legacy = legacy;

            AutoDisposeStream = true;
        }

        public override CefReturnValue ProcessRequestAsync(IRequest request, ICallback callback)
        {
            Uri _uri = new Uri(request.Url);
            // Only the local path is kept, with a leading slash added when missing; the query
            // string is ignored for the lookup.
            _fileName = _uri.LocalPath;
            if (!_fileName.StartsWith("/"))
                _fileName = "/" + _fileName;
            if (string.IsNullOrEmpty(_fileName))
            {
                callback.Cancel();
                return CefReturnValue.Cancel;
            }

            Task.Run(() => AsyncRead(callback));

            // The header echoes the request's Origin only when it is one of the two accepted
            // origins; any other origin gets no header.
            string origin = request.Headers?["Origin"];
            if (origin == "http://js.binding.mot" || origin == "http://local.mot")
            {
                Headers.Add("Access-Control-Allow-Origin", origin);
            }

            string abs = _uri.ToString();
            // The page is registered under its path and query, for example /pages/a.html?x=1,
            // mapped to the plain path /pages/a.html.
            WebPageSynchronizationRegistry.RegisterReferencedPage(string.IsNullOrEmpty(abs) ? this._fileName : new Uri(abs).PathAndQuery, this._fileName);

            //Will be manually continue in the AsyncRead function
            return CefReturnValue.ContinueAsync;
        }

        /// <summary>
        /// Runs on a thread-pool thread, names it, and only after the stream and response fields
        /// are set does it let CEF continue reading.
        /// </summary>
        private void AsyncRead( ICallback callback)
        {
            System.Threading.Thread.CurrentThread.Name = "AsyncCefBrowser";
            ThreadContext.AddCurrentThread("AsyncCefBrowser");

            // If ReadFromFile returns null, the request is cancelled so it does not wait forever.
            byte[] data = ReadFromFile();
            if (data == null)
            {
                callback.Cancel();
                return;
            }
            MemoryStream stream = new MemoryStream(data);

            this.Stream = stream;

            StatusCode = 200;
            StatusText = "OK";
            ResponseLength = stream.Length; //This is mandatory for the first caching
            MimeType = EvviRel.AppBase.Utilities.MimeType.FromFileName(_fileName);
            callback.Continue();
        }

        /// <summary>
        /// Looks the path up with the language of the view model behind the page id, falls back to
        /// the not-loaded page without language or legacy mode, and returns null when both fail or
        /// when an exception was logged and shown to the user.
        /// </summary>
        private byte[] ReadFromFile()
        {
            try
            {
                string pageId = _pageId;
                WebViewHandler wvHandler = JsBridge.GetWebViewHandlerByPageId(pageId);
                string language = wvHandler?.ViewModel != null ? wvHandler.ViewModel.Language : null;
                byte[] buffer = WebViewCacheManager.Instance.Get(_fileName, _legacy, pageId, language)
                                ?? WebViewCacheManager.Instance.Get("/PageNotLoaded.html", false, pageId, null);

                if (buffer == null)
                {
                    Log.Logger.error("Cannot load PageNotLoaded!!!");
                    return null;
                }
                else
                {
                    return buffer;
                }
            }
            catch (Exception exc)
            {
                Log.Logger.error(exc);
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), exc.Message, EvviRel.AppBase.MessageType.Error);
            }
            return null;
        }
    }
}
