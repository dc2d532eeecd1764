// Stand-in for CefSharp.WinForms (see ../Cef.cs): a plain control in place of the Chromium
// browser. It keeps the address and the page it was given (fetched through the scheme handler
// factory registered at Cef.Initialize, as the engine would), raises the load events, records
// the scripts it is asked to run without running them, and holds the objects bound for the page.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using CefSharp.Internals;

namespace CefSharp.WinForms
{
    public class CefSettings : CefSettingsBase
    {
    }

    public class ChromiumWebBrowser : Control, IWebBrowser
    {
        private static int nextIdentifier;
        private readonly StandInBrowser browser;

        public ChromiumWebBrowser(string address = "")
        {
            Address = address;
            JavascriptObjectRepository = new JavascriptObjectRepository();
            browser = new StandInBrowser(Interlocked.Increment(ref nextIdentifier));
        }

        public string Address { get; private set; }

        /// <summary>The text of the page last loaded; null until one loaded.</summary>
        public string Page { get; private set; }

        public IJavascriptObjectRepository JavascriptObjectRepository { get; }
        public IContextMenuHandler MenuHandler { get; set; }
        public IRequestHandler RequestHandler { get; set; }
        public bool IsBrowserInitialized { get; private set; }
        public IBrowser BrowserCore => IsBrowserInitialized ? browser : null;

        public event EventHandler IsBrowserInitializedChanged;
        public event EventHandler<ConsoleMessageEventArgs> ConsoleMessage;
        public event EventHandler<FrameLoadStartEventArgs> FrameLoadStart;
        public event EventHandler<FrameLoadEndEventArgs> FrameLoadEnd;
        public event EventHandler<LoadErrorEventArgs> LoadError;

        /// <summary>Scripts handed to the main frame, in order; none of them runs.</summary>
        public IList<string> ExecutedScripts => browser.Frame.Scripts;

        /// <summary>The documents of the sub-frames loaded so far (LoadFrame), by address.</summary>
        public IDictionary<string, string> Frames { get; } = new Dictionary<string, string>();

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            CreateBrowser();
        }

        /// <summary>The engine's browser exists once the control has a handle.</summary>
        public void CreateBrowser()
        {
            if (IsBrowserInitialized)
                return;
            IsBrowserInitialized = true;
            IsBrowserInitializedChanged?.Invoke(this, EventArgs.Empty);
            if (!string.IsNullOrEmpty(Address))
                Navigate(Address);
        }

        public void Load(string url)
        {
            Address = url;
            if (IsBrowserInitialized)
                Navigate(url);
        }

        public void Reload()
        {
            if (IsBrowserInitialized && !string.IsNullOrEmpty(Address))
                Navigate(Address);
        }

        public IFrame GetMainFrame() => browser.Frame;
        public IBrowser GetBrowser() => BrowserCore;
        public IBrowserHost GetBrowserHost() => BrowserCore?.GetHost();
        public Task<string> GetSourceAsync() => Task.FromResult(Page);

        private void Navigate(string url)
        {
            var frame = browser.Frame;
            frame.Url = url;
            var request = new StandInRequest(url);
            if (RequestHandler != null && RequestHandler.OnBeforeBrowse(this, browser, frame, request, false, false))
                return;
            FrameLoadStart?.Invoke(this, new FrameLoadStartEventArgs(frame));
            string error = Fetch(frame, request, out string page);
            if (error != null)
            {
                LoadError?.Invoke(this, new LoadErrorEventArgs(frame, CefErrorCode.Failed, error, url));
                return;
            }
            Page = page;
            FrameLoadEnd?.Invoke(this, new FrameLoadEndEventArgs(frame, 200));
        }

        /// <summary>
        /// What the page's frame (an iframe's src) would load: the engine asks the registered
        /// scheme handler for url on a sub-frame of its own. Since no script runs here, whoever
        /// plays the page calls this. Returns the document (also kept in Frames), or null.
        /// </summary>
        public string LoadFrame(string url)
        {
            var frame = new StandInFrame { IsMain = false, Url = url };
            string error = Fetch(frame, new StandInRequest(url), out string page);
            if (error != null)
            {
                LoadError?.Invoke(this, new LoadErrorEventArgs(frame, CefErrorCode.Failed, error, url));
                return null;
            }
            lock (Frames)
                Frames[url] = page;
            FrameLoadEnd?.Invoke(this, new FrameLoadEndEventArgs(frame, 200));
            return page;
        }

        /// <summary>Asks the registered scheme handler factory for the page; no network here.</summary>
        private string Fetch(IFrame frame, IRequest request, out string page)
        {
            page = null;
            Uri uri;
            if (!Uri.TryCreate(request.Url, UriKind.Absolute, out uri))
                return "Invalid address " + request.Url;
            var factory = Cef.GetSchemeHandlerFactory(uri.Scheme);
            var handler = factory?.Create(browser, frame, uri.Scheme, request) as ResourceHandler;
            if (handler == null)
                return "The stand-in browser loads no page from " + uri.Host;
            using (handler)
            {
                var callback = new StandInCallback();
                var result = handler.ProcessRequestAsync(request, callback);
                if (result == CefReturnValue.ContinueAsync)
                    callback.Done.Wait(TimeSpan.FromSeconds(30));
                if (result == CefReturnValue.Cancel || callback.Cancelled || handler.Stream == null)
                    return "Request cancelled: " + request.Url;
                handler.Stream.Position = 0;
                using (var reader = new StreamReader(handler.Stream, Encoding.UTF8, true, 4096, true))
                    page = reader.ReadToEnd();
            }
            return null;
        }

        /// <summary>What the page's console.log would report.</summary>
        public void OnConsoleMessage(string message)
        {
            ConsoleMessage?.Invoke(this, new ConsoleMessageEventArgs(message));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                JavascriptObjectRepository.Dispose();
            base.Dispose(disposing);
        }

        private class StandInRequest : IRequest
        {
            public StandInRequest(string url) { Url = url; }
            public string Url { get; }
            public NameValueCollection Headers { get; } = new NameValueCollection();
        }

        private class StandInCallback : ICallback
        {
            public readonly ManualResetEventSlim Done = new ManualResetEventSlim();
            public bool Cancelled;
            public void Continue() { Done.Set(); }
            public void Cancel() { Cancelled = true; Done.Set(); }
            public void Dispose() { }
        }

        private class StandInFrame : IFrame
        {
            public readonly List<string> Scripts = new List<string>();
            public bool IsMain { get; set; } = true;
            public string Url { get; set; }

            public void ExecuteJavaScriptAsync(string code, string scriptUrl = "about:blank", int startLine = 1)
            {
                lock (Scripts)
                    Scripts.Add(code);
            }
        }

        private class StandInBrowser : IBrowser, IBrowserHost, IRequestContext
        {
            private readonly Dictionary<string, object> preferences = new Dictionary<string, object>();
            public readonly StandInFrame Frame = new StandInFrame();

            public StandInBrowser(int identifier) { Identifier = identifier; }

            public int Identifier { get; }
            public IFrame MainFrame => Frame;
            public IBrowserHost GetHost() => this;
            public IRequestContext RequestContext => this;
            public void NotifyMoveOrResizeStarted() { }
            public void ShowDevTools(object windowInfo = null, int inspectElementAtX = 0, int inspectElementAtY = 0) { }

            public bool SetPreference(string name, object value, out string error)
            {
                lock (preferences)
                    preferences[name] = value;
                error = null;
                return true;
            }
        }
    }
}
