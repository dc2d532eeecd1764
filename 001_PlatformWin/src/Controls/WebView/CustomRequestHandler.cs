/*
 * Handles browser-level request events for the embedded Chromium view. Navigations to tel:,
 * callto:, mailto: and sip: links go to the operating system's shell instead of loading, and
 * resource loads with those prefixes are cancelled. Cookie access, authentication prompts,
 * certificate errors, quota requests and client-certificate selection are declined or left to
 * default handling, and the other callbacks do nothing. The class keeps no state between calls.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using CefSharp;
using EvviRel.AppBase.Log;

namespace Platform_Win.Controls.WebView {
    public class CustomRequestHandler : IRequestHandler {
        /// <summary>
        /// Returning false from both cookie callbacks stops the page from reading or writing
        /// cookies through this handler.
        /// </summary>
        public bool CanGetCookies(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request) {
            return false;
        }

        public bool CanSetCookie(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request, Cookie cookie) {
            return false;
        }

        /// <summary>
        /// The callback is disposed without being continued and false is returned, so no
        /// credentials are ever supplied here for server or proxy authentication.
        /// </summary>
        public bool GetAuthCredentials(IWebBrowser browserControl, IBrowser browser, string originUrl, bool isProxy, string host, int port, string realm,
            string scheme, IAuthCallback callback) {
            callback.Dispose();
            return false;
        }

        /// <summary>
        /// Null means no per-request resource handler is supplied, which leaves resource requests
        /// to CefSharp's default handling.
        /// </summary>
        public IResourceRequestHandler GetResourceRequestHandler(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool isNavigation,
            bool isDownload, string requestInitiator, ref bool disableDefaultHandling) {
            return null;
        }

        public IResponseFilter GetResourceResponseFilter(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request,
            IResponse response) {
            return null;
        }

        /// <summary>
        /// Each prefix test lowercases the URL first, so 'MAILTO:x' matches as well as 'mailto:x'.
        /// A match is opened with UseShellExecute, which hands the URL to whatever program Windows
        /// has registered for that scheme, and true keeps the browser from navigating to it itself.
        /// </summary>
        public bool OnBeforeBrowse(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool userGesture, bool isRedirect) {
            if (request.Url.ToLowerInvariant().StartsWith("tel:") || request.Url.ToLowerInvariant().StartsWith("callto:") ||
                request.Url.ToLowerInvariant().StartsWith("mailto:") || request.Url.ToLowerInvariant().StartsWith("sip:")) {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(request.Url) {
                    UseShellExecute = true
                });
                Logger.info("Request to open: {0}", request.Url);
                return true;//handled
            }

            return false; //not handled
        }

        public void OnDocumentAvailableInMainFrame(IWebBrowser chromiumWebBrowser, IBrowser browser) {
        }

        /// <summary>
        /// Cancels loads whose URL starts with tel:, callto:, or the bare letters mailto or sip
        /// with no colon required, so the page never fetches these as resources; every other URL
        /// continues.
        /// </summary>
        public CefReturnValue OnBeforeResourceLoad(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request,
            IRequestCallback callback) {
            if (request.Url.ToLowerInvariant().StartsWith("tel:") || request.Url.ToLowerInvariant().StartsWith("callto:") ||
                request.Url.ToLowerInvariant().StartsWith("mailto") || request.Url.ToLowerInvariant().StartsWith("sip")) {
                return CefReturnValue.Cancel;
            }

            return CefReturnValue.Continue;
        }

        /// <summary>
        /// The callback is disposed without continuing and false is returned, so a certificate
        /// error is never overridden here.
        /// </summary>
        public bool OnCertificateError(IWebBrowser browserControl, IBrowser browser, CefErrorCode errorCode, string requestUrl, ISslInfo sslInfo,
            IRequestCallback callback) {
            callback.Dispose();
            return false;
        }

        public bool OnOpenUrlFromTab(IWebBrowser browserControl, IBrowser browser, IFrame frame, string targetUrl, WindowOpenDisposition targetDisposition,
            bool userGesture) {
            return false;
        }

        public void OnPluginCrashed(IWebBrowser browserControl, IBrowser browser, string pluginPath) {
        }

        /// <summary>
        /// Only URLs that begin with 'tel' after lowercasing return false, and this includes any
        /// scheme that merely starts with those letters, such as 'telnet:'. Every other protocol
        /// returns true.
        /// </summary>
        public bool OnProtocolExecution(IWebBrowser browserControl, IBrowser browser, string url) {
            if (url.ToLowerInvariant().StartsWith("tel")) {
                return false;//run protocol
            }

            return true;//don't run protocol
        }

        /// <summary>
        /// Storage quota requests are refused with the same dispose-and-return-false pattern.
        /// </summary>
        public bool OnQuotaRequest(IWebBrowser browserControl, IBrowser browser, string originUrl, long newSize, IRequestCallback callback) {
            callback.Dispose();
            return false;
        }

        public void OnRenderProcessTerminated(IWebBrowser browserControl, IBrowser browser, CefTerminationStatus status) {
        }

        public void OnRenderViewReady(IWebBrowser browserControl, IBrowser browser) {
        }

        public void OnResourceLoadComplete(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request, IResponse response,
            UrlRequestStatus status, long receivedContentLength) {
        }

        public void OnResourceRedirect(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request, IResponse response,
            ref string newUrl) {
        }

        public bool OnResourceResponse(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request, IResponse response) {
            return false;
        }

        /// <summary>
        /// The client-certificate callback is disposed without a selection, so no certificate is
        /// chosen here.
        /// </summary>
        public bool OnSelectClientCertificate(IWebBrowser browserControl, IBrowser browser, bool isProxy, string host, int port,
            X509Certificate2Collection certificates, ISelectClientCertificateCallback callback) {
            callback.Dispose();
            return false;
        }
    }
}
