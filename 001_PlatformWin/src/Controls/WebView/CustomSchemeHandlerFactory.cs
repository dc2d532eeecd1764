/*
 * Chooses the resource handler for an http request from the embedded browser, based on the URL
 * host and the page_id and legacy query parameters. A request to this.is.fake that carries a
 * page_id registers its frame with JsBridge and gets a frame handler. One without a page_id is
 * served from the web-view cache by browser id. local.mot requests get a local-file handler, and
 * any other host gets null.
 */
using System;
using System.Web;
using CefSharp;
using EvviRel.AppBase.Utils.GPS;
using EvviRel.AppBase.WebView;
using EvviRel.AppBase.WebView.ResourceHandler;
using EvviRel.AppBase;

namespace Platform_Win.Controls.WebView {
    public sealed class CustomSchemeHandlerFactory : ISchemeHandlerFactory {
        public const string SchemeName = "http";

        /// <summary>
        /// Returns its argument unchanged; every handler created below passes through it.
        /// </summary>
        private IResourceHandler addResourceHandler(IResourceHandler rh) {
            return rh;
        }
        
        public IResourceHandler Create(IBrowser browser, IFrame frame, string schemeName, IRequest request) {
            Uri uri = new Uri(request.Url);
            string pageId = null;
            bool legacyAppObject = false;
            // The query is parsed only when a '?' appears after the first character. Any parsing
            // error is swallowed, which leaves pageId null and legacyAppObject false and so routes
            // the request to the browser-id handler.
            try {
                int index = request.Url.IndexOf('?');
                if (index > 0) {
                    pageId = HttpUtility.ParseQueryString(request.Url.Substring(index))["page_id"];
                    // True whenever a legacy pair is present, whatever its value, so 'legacy=0'
                    // still sets it.
                    legacyAppObject = HttpUtility.ParseQueryString(request.Url.Substring(index))["legacy"] != null;
                }
            } catch (Exception) {
            }

            if (schemeName != SchemeName) return null;
            if (uri.Host.Equals("this.is.fake", StringComparison.OrdinalIgnoreCase)) {
                if (pageId != null) {
                    JsBridge.RegisterFrame(frame, pageId);
                    return addResourceHandler(new CustomFrameResourceHandlerNew(pageId, legacyAppObject));
                }

                return addResourceHandler(new CustomResourceHandlerNew(browser.Identifier));
            }

                if (uri.Host.Equals("local.mot", StringComparison.OrdinalIgnoreCase)) {
                    return addResourceHandler(new LocalFileSchemeHandlerNew());
                }

            return null;
        }
    }
}
