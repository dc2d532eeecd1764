/*
 * Hosts one Chromium browser that shows a desktop HTML shell page and places the screens, main
 * menu and dialogs of the screen stack inside it, each addressed by a GUID page id. Each piece of
 * content gets its own WebViewHandler and JsInteropBridge, registered in JsBridge under a fresh
 * page id, and is then shown by calling a shell function such as addScreen, setMenu or showDialog
 * on the main frame. Start must run after construction: it waits for browser initialization and
 * loads the shell, and the first main-frame load end sets the static browseLoaded flag that Load,
 * ShowDialog, LoadMenu and the wait methods poll for. Screen stack callbacks queue their work on
 * the UI thread. Every later main-frame load, such as the one OnSynchronization causes, triggers
 * Reload to rebuild the whole layout.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Text;
using System.ComponentModel;
using EvviRel.AppBase.WebView;
using EvviRel.AppBase;
using EvviRel.AppBase.Utilities;
using EvviRel.AppBase.Gui;
using CefSharp;
using CefSharp.Internals;
using EvviRel.AppBase.Db;
using CefSharp.WinForms;
using Platform_Win;
using Platform_Win.X;
using EvviRel.AppBase.X;
using EvviRel.AppBase.HtmlBinding;
using System.Timers;
using System.Threading;
using System.Threading.Tasks;
using System.Text.Json;
using System.Xml.Linq;
using System.Text.Json.Nodes;

namespace Platform_Win.Controls.WebView
{
    public class CefWebViewDesktop : BaseCefWebView, IWebPageSynchronized, IScreenStackListener
    {
        /// <summary>
        /// View model shared by the shell handler and by the shell screen created in Start.
        /// </summary>
        AppBase.X.XAppViewModel _vm;
        private Color _borderColor = Color.LightGray;
        private int _borderWidth = 1;
        /// <summary>
        /// Holds the bridges of the shell page and of each screen, menu or dialog added later;
        /// entries are removed by matching WvHandler when that content goes away.
        /// </summary>
        private List<JsInteropBridge> jsInterOpBridges = new List<JsInteropBridge>();
        /// <summary>
        /// Handler of the desktop shell page itself, returned by the WebViewHandler property.
        /// </summary>
        EvviRel.AppBase.WebView.WebViewHandler _hnd;

        /// <summary>
        /// Both flags are static, so every instance shares them: browserInitialized is set once the
        /// Chromium control has a browser, and browseLoaded after the first main-frame load ends;
        /// nothing here resets either one.
        /// </summary>
        static bool browserInitialized = false;
        static bool browseLoaded = false;

        /// <summary>
        /// Setting the width repaints and relays out the control; the width also decides
        /// BorderStyle and the display rectangle offset applied in OnResize.
        /// </summary>
        public int BorderWidth
        {
            get
            {
                return _borderWidth;
            }
            set
            {
                _borderWidth = value;
                Invalidate();
                PerformLayout();
            }
        }
        public Color BorderColor
        {
            get
            {
                return _borderColor;
            }
            set
            {
                _borderColor = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Tells the shell which layout to use: the argument is 0 on a phone and 1 otherwise; it
        /// runs on every main-frame load end.
        /// </summary>
        private void InitializeTabletLayout()
        {
            string isTablet = WinPlatform.Instance.IsPhone()?"0":"1";
            browser.GetMainFrame().ExecuteJavaScriptAsync($"initializePlatform({isTablet});");
        }

        /// <summary>
        /// Builds the browser child control and the shell page's own handler and bridge, wires the
        /// browser events, and registers with JsBridge, the screen stack and
        /// WebPageSynchronizationRegistry; nothing is loaded until Start is called.
        /// </summary>
        public CefWebViewDesktop(AppBase.X.XAppViewModel vm)
        {
            this.Dock = DockStyle.Fill;

            // This padding is replaced by zero padding at the end of the constructor.
            this.Padding = new Padding(5, 0, 5, 0);
            this.Margin = new Padding(0, 0, 0, 0);
            this.Size = new System.Drawing.Size(500, 500);
            this.Name = "CefWebView";

            browser = new CChromiumWebBrowser()
            {
                Dock = DockStyle.Fill,
            };
            ((System.Windows.Forms.Control)this.browser).Dock = System.Windows.Forms.DockStyle.Fill;
            this.browser.JavascriptObjectRepository.ResolveObject += this.OnResolveJavascriptObject;
            this.Controls.Add((System.Windows.Forms.Control)this.browser);
            ((System.Windows.Forms.Control)this.browser).Name = "CefWebViewBrowser";

            this._vm = vm;
            _hnd = new WebViewHandler(_vm);
            // The shell page gets a GUID page id like every other frame, so JsBridge can route its
            // calls to _hnd.
            string pageId = Guid.NewGuid().ToString();
            _hnd.PageId = pageId;
            JsInteropBridge bridge = new JsInteropBridge()
            {
                WvHandler = _hnd,
            };
            jsInterOpBridges.Add(bridge);
            _hnd.WebView = this;
            JsBridge.RegisterHandler(bridge, pageId);
            JsBridge.RegisterWebViewHandler(_hnd, pageId);

            this.browser.MenuHandler = new EmptyContextMenuHandler();
            this.browser.ConsoleMessage += OnConsoleMessage;
            this.browser.RequestHandler = new CustomRequestHandler();

            // The JsInterop object is exposed to page scripts under the name CsJsInterop, with
            // legacy binding turned on and the default binder.
            var jsInterop = new JsInterop();
            // Forza la registrazione legacy anche per istanze future.
            this.browser.JavascriptObjectRepository.Settings.LegacyBindingEnabled = true;
            //versione nuova
            browser.JavascriptObjectRepository.Register("CsJsInterop", jsInterop, BindingOptions.DefaultBinder);
            
            this.browser.FrameLoadStart += OnFrameLoadStart;
            // Only the listener registration depends on this null check; the two event handlers
            // below are attached in every case.
            if (WinPlatform.Instance != null)
                WinPlatform.Instance.NavigationHandler.ScreenStack.AddScreenStackListener(this);

                // Sets the static flag that Start polls before loading the shell page.
                this.browser.IsBrowserInitializedChanged += (sender, args) =>
                {
                    if (this.browser.IsBrowserInitialized)
                    {
                        browserInitialized = true;
                       
                    }
                };

              
                // Each main-frame load end initializes the layout; from the second load on
                // browseLoaded is already true, so Reload is queued on the UI thread to put the
                // menu, screens and dialogs back into the freshly loaded shell.
                this.browser.FrameLoadEnd += (sender, args) =>
                    {
                        if (args.Frame.IsMain)
                        {
                            InitializeTabletLayout();
                            if (browseLoaded)
                                MApplication.Instance.PostponeExecuteInUI(new System.Action(Reload), null);
                            browseLoaded= true;
                        }
                    };


          
            
            JsBridge.RegisterPendingBrowser(this.browser, pageId);

            WebPageSynchronizationRegistry.Register(this);

            // Final margin and padding are zero, overriding the padding set at the top.
            this.Margin = new Padding(0);
            this.Padding = new Padding(0);
        }

        /// <summary>
        /// Acts on the main frame only: it stores the browser's user agent string in
        /// window.fakeUserAgent, creates an empty window.Capacitor.Plugins object, and then calls
        /// InjectRegisteredPlugins, in that order.
        /// </summary>
        private void OnFrameLoadStart(object sender, CefSharp.FrameLoadStartEventArgs e)
        {
            if (!e.Frame.IsMain)
            {
                return;
            }
            e.Frame.ExecuteJavaScriptAsync($"window.fakeUserAgent = navigator.userAgent;", "about:blank", 1);

            e.Frame.ExecuteJavaScriptAsync("window.Capacitor = { Plugins: { } }", "about:blank", 1);
            InjectRegisteredPlugins(browser);
        }

        /// <summary>
        /// Rebuilds the layout after the shell reloaded: the main menu is removed and added again,
        /// each screen is removed and then loaded again in stack order under a new page id, and
        /// each dialog is closed and then shown again. Being async void, it returns to its caller
        /// at the Task.Delay.
        /// </summary>
        private async void Reload()
        {
            var ss = WinPlatform.Instance.NavigationHandler.ScreenStack;
            if (ss.MainMenu != null)
            {
                // RemoveMenu drops the old menu bridge before MenuAdded registers a new one.
                RemoveMenu(ss.MainMenu);
                MenuAdded(ss.MainMenu);
            }
            // All removals run before any load, so each removeScreen call names an old page id and
            // never one that Load has just created.
            for (int i = 0; i < ss.Count; i++)
                Remove(ss[i]);
            for (int j = 0; j < ss.Count; j++)
                Load(ss[j]);
            // Dialogs are closed, then after 500 ms shown again through the same queue, so the
            // queued closeDialog calls run first.
            for (int k = 0; k < ss.Dialogs.Count; k++)
                CloseDialog(ss, ss.Dialogs[k]);
            await System.Threading.Tasks.Task.Delay(500);
            for (int l = 0; l < ss.Dialogs.Count; l++)
                DialogAddedFunc(ss.Dialogs[l]);
        }

        /// <summary>
        /// Polls every 100 ms on a thread-pool thread until browserInitialized is set, then creates
        /// the shell screen with the shared view model and handler and loads the shell URL; the
        /// main-frame load end that follows is what sets browseLoaded.
        /// </summary>
        public void Start()
        {
            Task.Run(() =>
            {
                while (!browserInitialized)
                {
                    Task.Delay(100).Wait();
                }
                string theUri = "http://this.is.fake/stylesUIX/desktopLayout/desktop.html";
                Log.Logger.info("------------------ " + _hnd.PageId+" /stylesUIX/desktopLayout/desktop.html");

                MApplication.Instance.Platform.CreateWebViewScreen(theUri, _vm, _hnd);

                this.browser.Load(theUri);
            });
        }

        /// <summary>
        /// Shows a screen inside the shell. A null proxy is skipped; otherwise the call blocks,
        /// polling once per second, until the shell has loaded. The screen then gets a new page id,
        /// a bridge and JsBridge registrations before addScreen receives the id, the full URL and
        /// the horizontal alignment as a number.
        /// </summary>
        public void Load(XScreen screen)
        {
            // The cast yields null for a null proxy and throws for a proxy of any other type.
            var wvP = (WinFrmXDesktopScreen)screen.Proxy;
            if (wvP == null)
                return;
            string page = wvP.Page;
            var wvH = screen.WebViewHandler;

            while (!browseLoaded)
            {
                Task.Delay(1000).Wait();
            }

            // A new GUID per call means a screen loaded again, as in Reload, is registered under a
            // different id than before.
            string pageId = System.Guid.NewGuid().ToString();
            wvH.PageId = pageId;
            JsInteropBridge bridge = new JsInteropBridge()
            {
                WvHandler = wvH,
            };
            jsInterOpBridges.Add(bridge);
            wvH.WebView = this;
            Log.Logger.info("------------------ " + pageId + " " + page);
            JsBridge.RegisterHandler(bridge, pageId);
            JsBridge.RegisterWebViewHandler(wvH, pageId);
            
            // Relative pages become absolute on the fixed host prefix: screens/list.html becomes
            // /screens/list.html and then gets the prefix, while a page starting with http is kept
            // as it is.
            if (!page.StartsWith("/") && !page.StartsWith("http"))
                page = "/" + page;
            if (!page.StartsWith("http"))
                page = "http://this.is.fake" + page;

            browser.GetMainFrame().ExecuteJavaScriptAsync($"addScreen('{pageId}','{page}','{(int)wvP.HorizontalAlign}')");

        }

        /// <summary>
        /// Follows the same steps as Load for a dialog, except that the proxy is not checked for
        /// null, the handler comes from the proxy, and showDialog receives the dialog type as a
        /// number.
        /// </summary>
        public void ShowDialog(XDialog dlg)
        {
            var wvP = (WinFrmXDesktopDialog)dlg.Proxy;
            string page = wvP.Page; 
            var wvH = wvP.WebViewHandler;

            while (!browseLoaded)
            {
                Task.Delay(1000).Wait();
            }

            string pageId = System.Guid.NewGuid().ToString();
            wvH.PageId = pageId;
            JsInteropBridge bridge = new JsInteropBridge()
            {
                WvHandler = wvH,
            };
            jsInterOpBridges.Add(bridge);
            wvH.WebView = this;
            Log.Logger.info("------------------ " + pageId + " " + page);
            JsBridge.RegisterHandler(bridge, pageId);
            JsBridge.RegisterWebViewHandler(wvH, pageId);

            if (!page.StartsWith("/") && !page.StartsWith("http"))
                page = "/" + page;
            if (!page.StartsWith("http"))
                page = "http://this.is.fake" + page;

            browser.GetMainFrame().ExecuteJavaScriptAsync($"showDialog('{pageId}','{page}',{(int)dlg.Type})");
        }

        /// <summary>
        /// Uses the same registration and URL rules as Load but polls every 100 ms and passes the
        /// id and URL to setMenu; the handler's PageId is overwritten with the new id.
        /// </summary>
        public void LoadMenu(string name, WebViewHandler handler )
        {
            while (!browseLoaded)
            {
                Task.Delay(100).Wait();
            }

            string pageId = Guid.NewGuid().ToString();
            handler.PageId = pageId;
            JsInteropBridge bridge = new JsInteropBridge()
            {
                WvHandler = handler,
            };
            jsInterOpBridges.Add(bridge);
            handler.WebView = this;
            Log.Logger.info("------------------ " + pageId + " " + name);
            JsBridge.RegisterHandler(bridge, pageId);
            JsBridge.RegisterWebViewHandler(handler, pageId);
            if (!name.StartsWith("/") && !name.StartsWith("http"))
                name = "/" + name;
            if (!name.StartsWith("http"))
                name = "http://this.is.fake" + name;

            
            browser.GetMainFrame().ExecuteJavaScriptAsync($"setMenu('{pageId}','{name}')");

        }


        #region Implement IWebView interface
        /// <summary>
        /// The style comes only from BorderWidth: any nonzero width gives FixedSingle and zero
        /// gives None; assigned values are not stored.
        /// </summary>
        public BorderStyle BorderStyle
        {
            get
            {
                return _borderWidth != 0 ? BorderStyle.FixedSingle : BorderStyle.None;
            }
            set
            {
            }
        }

        public override WebViewHandler WebViewHandler
        {
            get { return _hnd; }
        }

        public string PageName
        {
            get
            {
                return "/desktop.html";
            }
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Paints the background and, when BorderStyle is FixedSingle, only a left and a right
        /// vertical line in BorderColor.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
            // Dopo aver disegnato lo sfondo, disegniamo il bordo
            if (this.BorderStyle == BorderStyle.FixedSingle)
            {
                using (System.Drawing.Pen p = new System.Drawing.Pen(_borderColor, _borderWidth))
                {
                    Rectangle rect = this.ClientRectangle;
                    // Each line is placed about half a pen width inside its edge: with width 1,
                    // left is 0 and right is ClientRectangle.Right minus 1; with width 3, left is
                    // 1 and right is Right minus 2.
                    int left = Convert.ToInt32(_borderWidth / 2.0 + 0.5) - 1;
                    int right = rect.Right - Convert.ToInt32(_borderWidth / 2.0 + 0.5);
                    e.Graphics.DrawLine(p, new System.Drawing.Point(left, rect.Top), new System.Drawing.Point(left, rect.Bottom));
                    e.Graphics.DrawLine(p, new System.Drawing.Point(right, rect.Top), new System.Drawing.Point(right, rect.Bottom));
                }
            }
        }
        protected override void OnResize(System.EventArgs e)
        {
            base.OnResize(e);
            // Offsets the display rectangle by the border width on both axes after every resize.
            SetDisplayRectLocation(_borderWidth, _borderWidth);
        }
        #endregion
        private void OnConsoleMessage(object? sender, ConsoleMessageEventArgs e)
        {
            // CheckThreadName is given the expected thread name before each browser console
            // message is written to the log.
            WinPlatform.Instance.CheckThreadName("WebThread");

            Log.Logger.info("[Browser Console]: {0}", e.Message);
        }


        /// <summary>
        /// The browser is taken out of the controls, its JavaScript objects are unregistered, and
        /// it is disposed and set to null, so any later ExecuteScript call returns at once; errors
        /// from destroying the handle and from base disposal are logged, not thrown.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (this.browser != null)
            {
                Controls.Remove(this.browser);
                this.browser.JavascriptObjectRepository?.UnRegisterAll();
                ((System.ComponentModel.Component)this.browser).Dispose();
                this.browser = null;
            }
            try
            {
                this.DestroyHandle();
                base.Dispose(disposing);
            }
            catch (Exception ex)
            {
                Log.Logger.error(ex);
            }
        }

        /// <summary>
        /// With no page id the script runs in the shell's main frame; with one, the shell's
        /// executeScriptInFrame receives the id and the encoded script.
        /// </summary>
        public override void ExecuteScript(string scriptSrc, string? pageId)
        {
            if (this.browser == null || this.browser.IsDisposed)
                return;
            if (pageId == null)
            {
                this.browser.GetMainFrame().ExecuteJavaScriptAsync(scriptSrc);
                return;
            }
            // Base64 of the UTF-8 bytes holds only letters, digits, plus, slash and equals, so
            // quotes or newlines in the script cannot end the double-quoted literal built below.
            scriptSrc = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(scriptSrc));
            string jsScript = $"executeScriptInFrame(\"{pageId}\",\"{scriptSrc}\")";
            this.browser.GetMainFrame().ExecuteJavaScriptAsync(jsScript);
        }

        public void OnSynchronization(IEnumerable<string> pageSynched)
        {
            // Reloads the shell page; the next main-frame load end finds browseLoaded already true
            // and queues Reload.
            ExecuteScript("location.reload()", null);
        }

        void IScreenStackListener.Detach(ScreenStack stack)
        {
        }

        void IScreenStackListener.Attach(ScreenStack stack)
        {
        }

        void IScreenStackListener.MenuAdded(ScreenStack stack, IXMenuScreen menu)
        {
            // Stack callbacks may arrive off the UI thread; in that case the menu is loaded
            // through BeginInvoke on the main form.
            if (WinEventHandler.IsUiThread())
                _MenuAdded(stack, menu);
            else
                MainForm.Instance.BeginInvoke(new System.Action(() =>
                {
                    _MenuAdded(stack, menu);
                }));
        }

        void _MenuAdded(ScreenStack stack, IXMenuScreen menu)
        {
            Log.Logger.info("Menu added");
            MenuAdded(menu);
        }

        public void MenuAdded(IXMenuScreen menu)
        {
            // The menu proxy must be a WinFrmXDesktopScreen; its page and handler go to LoadMenu.
            var wvP = (WinFrmXDesktopScreen)menu.Proxy;
            this.LoadMenu(wvP.Page, menu.Proxy.WebViewHandler);
        }

        /// <summary>
        /// Clears the menu in the shell and drops its bridges; with a null menu only the script
        /// runs.
        /// </summary>
        private void RemoveMenu(XMenuScreen mm)
        {
                ExecuteScript("removeMenu()", null);
                if (mm?.WebViewHandler != null)
                    jsInterOpBridges.RemoveAll(x => x.WvHandler == mm.WebViewHandler);
        }

        void IScreenStackListener.MenuRemoved(ScreenStack stack)
        {
            Log.Logger.info("Remove menu");
            RemoveMenu(stack.MainMenu);
        }

        void IScreenStackListener.ScreenAdded(ScreenStack stack, List<EvviRel.AppBase.X.XScreen> screens)
        {
            // While the browser core does not exist yet, the work is postponed through
            // PostponeExecuteBack; otherwise it starts at once.
            if (this.browser.BrowserCore != null)
                ScreenAddedFunc(screens);
            else
                MApplication.Instance.PostponeExecuteBack(() =>
                {
                    ScreenAddedFunc(screens);
                }, true);
        }

        private void ScreenAddedFunc(List<EvviRel.AppBase.X.XScreen> screens)
        {
            // Each screen is loaded in its own UI-thread callback, in list order.
            foreach (EvviRel.AppBase.X.XScreen current in screens)
            {
                Log.Logger.info("Added screen " + current.Identifier);
                    EvviRel.AppBase.X.XScreen proxyScreen = current;
                    MApplication.Instance.PostponeExecuteInUI(new System.Action(delegate{
                        Load(proxyScreen); }), null);
            }
        }

        /// <summary>
        /// Undoes Load: when the handler has a page id, its JsBridge entries are dropped and
        /// removeScreen is called in the shell; the matching bridge entries are removed in both
        /// cases.
        /// </summary>
        private void Remove(XScreen screen)
        {
            Log.Logger.info("Remove screen " + screen.Identifier);
            WinFrmXDesktopScreen wvP = (WinFrmXDesktopScreen)screen.Proxy;
                if (screen.WebViewHandler.PageId != null)
                {
                    JsBridge.UnregisterAllX(screen.WebViewHandler.PageId);
                    ExecuteScript("removeScreen('" + screen.WebViewHandler.PageId + "')", null);
                }
                this.jsInterOpBridges.RemoveAll(x => x.WvHandler == screen.WebViewHandler);
        }

        void IScreenStackListener.ScreenRemoved(ScreenStack stack, List<EvviRel.AppBase.X.XScreen> screens)
        {
            foreach (XScreen current in screens)
                Remove(current);
        }

        void IScreenStackListener.ContentChanged(ScreenStack stack)
        {
        }

        void IScreenStackListener.Invalidated(ScreenStack stack)
        {
        }

        private void DialogAddedFunc(XDialog dlg)
        {
            MApplication.Instance.PostponeExecuteInUI(new System.Action(delegate { ShowDialog(dlg);}),null);
        }

        /// <summary>
        /// Uses the same deferral rule as ScreenAdded, and the dialog is then shown from a
        /// UI-thread callback.
        /// </summary>
        public void ShowDialog(ScreenStack stack, XDialog dlg)
        {
            if (this.browser.BrowserCore != null)
                DialogAddedFunc(dlg);
            else
                MApplication.Instance.PostponeExecuteBack(() =>
                {
                    DialogAddedFunc(dlg);
                }, true);
        }

        /// <summary>
        /// Queues on the UI thread the steps that undo ShowDialog, following the same rules as
        /// Remove.
        /// </summary>
        public void CloseDialog(ScreenStack stack, XDialog dlg)
        {
            MApplication.Instance.PostponeExecuteInUI(new System.Action(() => {
                Log.Logger.info("Close dialog ");
                WinFrmXDesktopDialog wvP = (WinFrmXDesktopDialog)dlg.Proxy;
                if (wvP.WebViewHandler.PageId != null)
                {
                    JsBridge.UnregisterAllX(wvP.WebViewHandler.PageId);
                    ExecuteScript("closeDialog('" + wvP.WebViewHandler.PageId + "')", null);
                }
                this.jsInterOpBridges.RemoveAll(x => x.WvHandler == wvP.WebViewHandler);
            }),null);
        }
        /// <summary>
        /// Guards the lazy creation of CancellationTokenSource, which is made on first need and
        /// then reused for every later token; nothing here replaces or cancels it.
        /// </summary>
        private readonly object _lock = new object();

        public CancellationTokenSource CancellationTokenSource { get; private set; }


        private CancellationToken GetCancellationToken()
        {
            lock (_lock)
            {
                if (CancellationTokenSource == null)
                    CancellationTokenSource = new CancellationTokenSource();
                return CancellationTokenSource.Token;
            }
        }

        /// <summary>
        /// Blocks, polling each second, until the shell has loaded, then shows or hides the wait
        /// indicator. A token is returned only for a cancellable wait, and it is also stored in
        /// ActivityScreenCancellationTokenCtx.CurrentCancellationToken; otherwise the result is
        /// null.
        /// </summary>
        public CancellationToken? SetWaitVisible(bool visible, bool cancellable)
        {
            while (!browseLoaded)
            {
                Task.Delay(1000).Wait();
            }

                ExecuteScript("setWaitVisible(" + (visible ? "true" : "false") + ")", null);

                if (cancellable)
                {
                    var cts = GetCancellationToken();
                    ActivityScreenCancellationTokenCtx.CurrentCancellationToken = cts;
                    return cts;
                }

            return null;
        }

        public void SetWaitMessage(string message)
        {
            while (!browseLoaded)
            {
                Task.Delay(1000).Wait();
            }

                // JSON serialization turns the message into a quoted, escaped string literal, and
                // a null message is sent as an empty string.
                ExecuteScript($"setWaitMessage({JsonSerializer.Serialize(message ?? string.Empty)})", null);
    }
    }
}
