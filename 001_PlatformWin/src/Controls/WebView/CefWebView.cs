/*
 * Hosts a CefSharp Chromium browser inside a WinForms control and connects the page to a
 * WebViewHandler. The constructor turns the page name into a URL, builds the browser, and
 * registers the view with JsBridge under a per-instance GUID and with
 * WebPageSynchronizationRegistry. On each main-frame load it injects startup scripts and, after
 * load, switches off Chromium autofill preferences. Methods marked JsMethod are called from page
 * script and mostly forward to the handler after a thread-name check. Dispose tears the browser
 * down first and then undoes each registration made in the constructor.
 */
using System.Text.Json;
using CefSharp.WinForms;
using EvviRel.AppBase;
using EvviRel.AppBase.HtmlBinding;
using EvviRel.AppBase.WebView;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using CefSharp;
using CefSharp.Event;
using CefSharp.Internals;
using EvviRel.AppBase.X;
using MetroFramework.Forms;
using Container = System.ComponentModel.Container;
using Control = System.Windows.Forms.Control;
using Form = System.Windows.Forms.Form;


namespace Platform_Win.Controls.WebView;

public class CefWebView : BaseCefWebView, IWebPageSynchronized
{
    /// <summary>
    /// Page name exactly as the caller passed it, before the slash and host prefixes are added;
    /// PageName returns it.
    /// </summary>
    private string _unmodifiedname;
    private XViewModel _vm;
    private WebViewHandler _hnd;
    /// <summary>
    /// A new GUID for each instance; it keys the JsBridge handler and pending-browser registrations
    /// and is passed to UnregisterAll on dispose.
    /// </summary>
    private readonly string _pageId;

    /// <summary>
    /// The setter repaints and re-lays out because OnResize offsets the display rectangle by this
    /// width and OnPaint uses it for the pen.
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

    /// <summary>
    /// Only a repaint is needed, since the colour does not affect layout.
    /// </summary>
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

    private Color _borderColor = Color.LightGray;
    private int _borderWidth = 1;

    public CefWebView(string name, XViewModel vm, WebViewHandler handler)
    {
        Dock = DockStyle.Fill;
        Padding = new Padding(5, 0, 5, 0);
        Margin = new Padding(0, 0, 0, 0);
        // Initial size matches the main form's client area; Dock Fill governs size once the
        // control is parented.
        var size = MainForm.Instance.ClientRectangle;
        Size = new Size(size.Width, size.Height);

        // The control name is fixed; the page name is kept in _unmodifiedname instead.
        Name = "CefWebView";
        _unmodifiedname = name;
        // For example "home" becomes "/home" and then gets the fixed host prepended below, while a
        // name starting with "http" passes through both checks unchanged.
        if (!name.StartsWith( "/") && !name.StartsWith("http"))
        {
            name = "/" + name;
        }
        var url = name;
        _vm = vm;
        _hnd = handler;
        _pageId = Guid.NewGuid().ToString();


        if (!url.StartsWith("http"))
        {
            url = "http://this.is.fake" + url;
        }

        // The browser must exist before it is added to Controls and handed to
        // RegisterPendingBrowser.
        CreateBrowser(url);
        Controls.Add(browser);
        // Gives the handler a back-reference so it can reach this view.
        handler.WebView = this;
        JsBridge.RegisterHandler(this, _pageId);
        JsBridge.RegisterPendingBrowser(browser, _pageId);
        WebPageSynchronizationRegistry.Register(this);
    }
    
     


    protected void CreateBrowser(string _name)
    {
        browser = new CChromiumWebBrowser(_name)
        {
            Dock = DockStyle.Fill
        };
        browser.Dock = DockStyle.Fill;
        browser.Name = "BrowserCefWebViewWPF";
        // Called when page script asks for a JavaScript object that is not already registered.
        browser.JavascriptObjectRepository.ResolveObject += OnResolveJavascriptObject;
        browser.MenuHandler = new EmptyContextMenuHandler();
        browser.ConsoleMessage += OnConsoleMessage;
        
        browser.RequestHandler = new CustomRequestHandler();
        // With legacy binding enabled, the CsJsInterop object registered next is available to the
        // page without an explicit bind call from script.
        browser.JavascriptObjectRepository.Settings.LegacyBindingEnabled = true;
        browser.JavascriptObjectRepository.Register("CsJsInterop", new JsInterop(),
            options: BindingOptions.DefaultBinder);
        
        browser.FrameLoadStart += OnFrameLoadStart;

        // FrameLoadEnd is not raised on the CEF UI thread, and RequestContext.SetPreference must
        // run there, so the work is posted through Cef.UIThreadTaskFactory.
        browser.FrameLoadEnd += (sender, args) =>
        {
            lock (this)
            {
                if (args.Frame.IsMain)
                {
                    Cef.UIThreadTaskFactory
                        .StartNew(() =>
                        {
                            browser.GetBrowserHost().RequestContext.SetPreference("autofill.credit_card_enabled",
                                false, out string error);
                            browser.GetBrowserHost().RequestContext.SetPreference("autofill.profile_enabled", false,
                                out string error2);
                            browser.GetBrowserHost().RequestContext.SetPreference("autofill.save_data", false,
                                out string error3);
                        });
                }
            }
        };
    }
     /// <summary>
     /// Runs on every main-frame load, including reloads, so the globals are redefined for each new
     /// page; child frames are skipped.
     /// </summary>
     private void OnFrameLoadStart(object sender, FrameLoadStartEventArgs e)
    {
        if (!e.Frame.IsMain)
        {
            return;
        }

        e.Frame.ExecuteJavaScriptAsync("window.fakeUserAgent = navigator.userAgent;", "about:blank", 1);
        e.Frame.ExecuteJavaScriptAsync("window.Capacitor = { Plugins: { } }", "about:blank", 1);
        // Called after the two scripts above, so those are queued first.
        InjectRegisteredPlugins(browser);
        

    }


    /// <summary>
    /// Derived only from BorderWidth: any non-zero width gives FixedSingle, and the setter ignores
    /// the value.
    /// </summary>
    public BorderStyle BorderStyle
    {
        get
        {
            if (_borderWidth != 0)
            {
                return BorderStyle.FixedSingle;
            }

            return BorderStyle.None;
        }
        set
        {
        }
    }

    /// <summary>
    /// Draws only the left and right edges. Convert.ToInt32 rounds halves to even: width 1 gives
    /// leftX 0 and rightX Right-1; widths 2 and 3 both give leftX 1 and rightX Right-2.
    /// </summary>
    protected override void OnPaint(PaintEventArgs e)
    {
        OnPaintBackground(e);
        if (BorderStyle == BorderStyle.FixedSingle)
        {
            using Pen pen = new Pen(_borderColor, _borderWidth);
            Rectangle clientRectangle = ClientRectangle;
            int leftX = Convert.ToInt32(_borderWidth / 2.0 + 0.5) - 1;
            int rightX = clientRectangle.Right - Convert.ToInt32(_borderWidth / 2.0 + 0.5);
            e.Graphics.DrawLine(pen, new Point(leftX, clientRectangle.Top), new Point(leftX, clientRectangle.Bottom));
            e.Graphics.DrawLine(pen, new Point(rightX, clientRectangle.Top), new Point(rightX, clientRectangle.Bottom));
        }
    }

    protected override void OnResize(EventArgs e)
    {
        base.OnResize(e);
        // Shifts the display rectangle by the border width on both axes, so docked children start
        // inside the border.
        SetDisplayRectLocation(_borderWidth, _borderWidth);
    }
    
    private void OnConsoleMessage(object sender, ConsoleMessageEventArgs e)
    {
        // Checks that the event arrives on the thread named WebThread before the browser console
        // text is written to the app log.
        WinPlatform.Instance.CheckThreadName("WebThread");
        EvviRel.AppBase.Log.Logger.info("[Browser Console]: {0}", new object[1] { e.Message });
    }

    /// <summary>
    /// The browser is removed and disposed first. Exceptions from DestroyHandle or base disposal
    /// are logged and swallowed, so handler bindings and registry and bridge entries are still
    /// released afterwards.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (browser != null)
        {
            Controls.Remove(browser);
            browser.Dispose();
            browser = null;
        }
        try 
        {
            this.DestroyHandle();
            base.Dispose(disposing);
        }
        catch (Exception ex)
        {
            EvviRel.AppBase.Log.Logger.error(ex);
        }
        _hnd?.DisposeBindings();
        WebPageSynchronizationRegistry.Unregister(this);
        JsBridge.UnregisterAll(_pageId);
    }

    public override WebViewHandler WebViewHandler
    {
        get { return _hnd; }
    }

    public override void ExecuteScript(string scriptSrc, string pageId)
    {
        // Does nothing once the browser is gone. The script always runs in the main frame and no
        // result is returned.
        if (browser == null || browser.IsDisposed)
        {
            return;
        }
        browser.GetMainFrame().ExecuteJavaScriptAsync(scriptSrc, null, 0);
    }

    //MARK: Javascript bindings

    [JsMethod("bindKoObservable")]
    public string BindKoObservable(string obsPath, string propPath)
    {
        // The two-argument overload shares its script name with the four-argument one and passes
        // null for bindStructure and enabledebug.
        WinPlatform.Instance.CheckThreadName("WebThread");
        return _hnd.bindKoObservable(obsPath, propPath, null, null);
    }

    [JsMethod("bindKoObservable")]
    public string BindKoObservable(string obsPath, string propPath, string bindStructure, string enabledebug)
    {
        WinPlatform.Instance.CheckThreadName("WebThread");
        return _hnd.bindKoObservable(obsPath, propPath, bindStructure, enabledebug);
    }

    [JsMethod("bindKoObservableArray")]
    public string BindKoObservableArray(string obsPath, string propPath)
    {
        WinPlatform.Instance.CheckThreadName("WebThread");
        return _hnd.bindKoObservableArray(obsPath, propPath, null, null);
    }

    [JsMethod("bindKoObservableArray")]
    public string BindKoObservableArray(string obsPath, string propPath, string bindStructure, string enabledebug)
    {
        WinPlatform.Instance.CheckThreadName("WebThread");
        return _hnd.bindKoObservableArray(obsPath, propPath, bindStructure, enabledebug);
    }

    [JsMethod("lateBindKoObservable")]
    public void LateBindKoObservable(string obsPath, string propPath)
    {
        WinPlatform.Instance.CheckThreadName("WebThread");
        _hnd.lateBindKoObservable(obsPath, propPath);
    }

    [JsMethod("lateBindKoObservable")]
    public void LateBindKoObservable(string jsonArgs)
    {
        WinPlatform.Instance.CheckThreadName("WebThread");
        _hnd.lateBindKoObservable(jsonArgs);
    }

    [JsMethod("unregisterObservable")]
    public void UnregisterObservable(string observableKey)
    {
        WinPlatform.Instance.CheckThreadName("WebThread");
        _hnd.unregisterObservable(observableKey);
    }

    [JsMethod("unregisterObservables")]
    public void UnregisterObservables(string observableKey)
    {
        WinPlatform.Instance.CheckThreadName("WebThread");
        // Takes a comma-separated key list, so "a,b" unregisters "a" and "b".
        _hnd.unregisterObservables(observableKey.Split(','));
    }

    [JsMethod("updateProperty")]
    public void UpdateProperty(string obsPath, string newValue)
    {
        WinPlatform.Instance.CheckThreadName("WebThread");
        _hnd.updateProperty(obsPath, newValue);
    }

    [JsMethod("execute")]
    public void Execute(string jsonSerializedParams)
    {
        // Not run on the calling thread: the handler call is queued as a platform event and its
        // return value is discarded. The delegate returns Canceled after the work is done.
        // ExecuteImmediate returns the result directly instead.
        MApplication.Instance.Platform.ExecuteEvent(new MEventHandler(new MEventHandler.EventDelegatePre(ev =>
        {
            _hnd.execute(null, jsonSerializedParams);
            return EventResult.Canceled();
        })), null);
    }

    [JsMethod("executeImmediate")]
    public string ExecuteImmediate(string obsKey, string jsonSerializedParams)
    {
        WinPlatform.Instance.CheckThreadName("WebThread");
        return _hnd.execute(obsKey, jsonSerializedParams);
    }

    [JsMethod("Open")]
    public void Open(string jsonSerializdParams)
    {
        MApplication.Instance.Platform.ExecuteEvent(new MEventHandler(new MEventHandler.EventDelegatePre(ev =>
        {
            // Follows the same queued-event pattern as Execute.
            _hnd.Open(jsonSerializdParams);
            return EventResult.Canceled();
        })), null);
    }

    [JsMethod("Log")]
    public void Log(string text)
    {
        
    }

    [JsMethod("NotifyKnockoutReady")]
    public void NotifyKnockoutReady()
    {
        WinPlatform.Instance.CheckThreadName("WebThread");
        EvviRel.AppBase.Log.Logger.info("Knockout ready");
        // Passes the application's DisableAutocorrection flag to the handler once the page reports
        // that Knockout is ready.
        _hnd.NotifyKnockoutReady(MApplication.Instance.DisableAutocorrection);
    }

    public string PageName
    {
        get { return _unmodifiedname; }
    }

    public void OnSynchronization(IEnumerable<string> pageSynched)
    {
        //Reload the page to resync with the synchronized data
        browser.Invoke(new MethodInvoker(() =>
        {
            // Runs synchronously on the browser control's thread. Bindings are disposed before the
            // reload so the reloaded page binds again from scratch.
            _hnd.DisposeBindings();
            browser.Reload();
        }));
    }
    
    [JsMethod("GetLanguage")]
    public string GetLanguage()
    {
        // Runs without the WebThread check used by the other script entry points.
        return MApplication.Instance.GetLanguage();
    }
}
