/*
 * Serves browser requests from WebViewCacheManager through the older IResourceHandler callbacks.
 * ProcessRequest records the request path, GetResponseHeaders loads the bytes and fills in status,
 * MIME type and headers, and ReadResponse then copies those bytes out in pieces. The page id and
 * legacy flag given to the constructor select the view-model language and cache variant for every
 * lookup. The class is marked Obsolete with the error flag set, so any reference to it fails to
 * compile.
 */
using System;
using System.IO;
using CefSharp;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Utilities;
using EvviRel.AppBase;
using System.Threading;

using EvviRel.AppBase.WebView;
using CefSharp.Callback;

namespace Platform_Win.Controls.WebView
{
    [Obsolete("Substituted with CustomFrameResourceHandlerNew. Here only for reference.", true)]

    public class CustomFrameResourceHandler : IResourceHandler
    {

        private Uri _uri;
        protected string _fileName;
        protected byte[] _content;
        private string _pageId = null;
        private bool _legacy = true;
        /// <summary>
        /// Offset of the next unsent byte of _content, advanced by each ReadResponse call.
        /// </summary>
        private int bytesReaded;

        public void Dispose()
        {
        }
        public CustomFrameResourceHandler(string pageId, bool legacy)
        {
            _pageId = pageId;
            _legacy = legacy;
        }

        /// <summary>
        /// Only the local path of the URL is kept, with a leading slash added when missing; the
        /// query string plays no part in the lookup.
        /// </summary>
        public bool ProcessRequest(IRequest request, ICallback callback)
        {
            _uri = new Uri(request.Url);
            _fileName = _uri.LocalPath;
            if (!_fileName.StartsWith("/"))
                _fileName = "/" + _fileName;
            if (string.IsNullOrEmpty(_fileName))
            {
                callback.Cancel();
                return false;
            }
            
            callback.Continue();
            return true;
        }

        /// <summary>
        /// Content is loaded here rather than in ProcessRequest, and its length, zero when nothing
        /// was found, is reported as the response length.
        /// </summary>
        public void GetResponseHeaders(IResponse response, out long responseLength, out string redirectUrl)
        {
            System.Threading.Thread.CurrentThread.Name = "CefBrowser";
            ThreadContext.AddCurrentThread("CefBrowser");
            
            response.StatusCode = 200;
            response.MimeType = MimeType.FromFileName(_fileName);
            response.StatusText = "OK";

            _content = ReadFromFile();

            responseLength = _content == null ? 0 : _content.Length;
            redirectUrl = null;

            // The page is registered under its path and query, so a request for /pages/a.html?x=1
            // maps that key to /pages/a.html.
            string abs = _uri.ToString();
            WebPageSynchronizationRegistry.RegisterReferencedPage(string.IsNullOrEmpty(abs) ? this._fileName : new Uri(abs).PathAndQuery, this._fileName);

            response.Headers.Add("Access-Control-Allow-Origin", "http://js.binding.mot");
            response.Headers.Add("Access-Control-Allow-Origin", "http://local.mot");
        }

        /// <summary>
        /// Each call writes at most dataOut.Length bytes from the current offset: a 10000-byte body
        /// with a 4096-byte stream goes out as 4096, 4096 and 1808 bytes, and the next call returns
        /// false with zero bytes.
        /// </summary>
        public  bool ReadResponse(Stream dataOut, out int bytesRead, ICallback callback)
        {
            callback.Dispose();

            if (_content != null && bytesReaded<_content.Length)
            {
                long l = System.Math.Min(int.MaxValue, dataOut.Length);
                int DataLeng = System.Math.Min(_content.Length - bytesReaded, System.Convert.ToInt32(l));

                dataOut.Write(_content, bytesReaded, DataLeng);

                bytesRead = DataLeng;
                bytesReaded = bytesReaded + DataLeng;
                return true;
            }
            else
            {
                bytesRead = 0;
                return false;
            }

           
        }

        public bool CanGetCookie(Cookie cookie)
        {
            return true;
        }
        public bool CanSetCookie(Cookie cookie)
        {
            return true;
        }
        public void Cancel()
        {
        }

        /// <summary>
        /// Looks the path up with the language of the view model behind the page id, falls back to
        /// the not-loaded page without language or legacy mode, and returns null when both lookups
        /// fail or when an exception was logged and shown to the user.
        /// </summary>
        private byte[] ReadFromFile()
        {
            try
            {
                string pageId = _pageId;
                WebViewHandler wvHandler = JsBridge.GetWebViewHandlerByPageId(pageId);
                string language = wvHandler?.ViewModel != null ? wvHandler.ViewModel.Language : null;
                byte[] buffer =  WebViewCacheManager.Instance.Get(_fileName, _legacy, pageId, language) 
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


        //The following copy of Cef functions where necessary to maintain backward compatibility; with respect earlier versions
        public bool Open(IRequest request, out bool handleRequest, ICallback callback)
        {
            handleRequest = false;
            return false;
        }

        public bool Skip(long bytesToSkip, out long bytesSkipped, IResourceSkipCallback callback)
        {
            bytesSkipped = -2;
            return false;
        }

        public bool Read(Stream dataOut, out int bytesRead, IResourceReadCallback callback)
        {
            bytesRead = -1;
            return false;
        }

    }
}
