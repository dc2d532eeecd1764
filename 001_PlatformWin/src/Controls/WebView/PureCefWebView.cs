/*
 * Hosts a CefSharp browser in a WinForms panel and reports each loaded page to a callback. When
 * the main frame finishes loading, the page source is fetched asynchronously and passed as
 * (source, null); a load error is passed as (null, error text). Moves of the main form or of the
 * panel are forwarded to the browser host. The panel paints vertical borders on its left and right
 * edges. Dispose unhooks the main form's Move event and disposes the browser before the panel
 * itself.
 */
using CefSharp;
using EvviRel.AppBase;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using CefSharp.WinForms;

namespace Platform_Win.Controls.WebView
{
    public class PureCefWebView : Panel
    {
        private string _name;
        private string _unmodifiedname;
        private CChromiumWebBrowser browser;

        /// <summary>
        /// Receives the page source as its first argument and error text as its second; either may
        /// be null.
        /// </summary>
        private Action<string, string> OnPageReceived;

        public CChromiumWebBrowser Browser
        {
            get { return browser; }
        }

        public PureCefWebView(string name, Action<string, string> pageReceived)
        {
            OnPageReceived = pageReceived;

            Dock = DockStyle.Fill;
            this.Padding = new Padding(5, 0, 5, 0);
            this.Margin = new Padding(0, 0, 0, 0);
            Location = new Point(0, 0);
            this.Name = "CefWebView";

            _unmodifiedname = name;
            // Both names hold the constructor argument, which PageName returns.
            _name = name;

            browser = new CChromiumWebBrowser(_name);
            browser.Dock = DockStyle.Fill;
            browser.Layout += OnLayoutLoad;

            browser.Dock = DockStyle.Fill;
            this.Controls.Add(browser);
            browser.Name = "BrowserCefWebViewWPF";
            browser.MenuHandler = new EmptyContextMenuHandler();
            browser.ConsoleMessage += OnConsoleMessage;
            browser.FrameLoadEnd += WebBrowserFrameLoadEnded;
            browser.LoadError += WebBrowserLoadError;

            // MainForm.Instance must exist when the panel is created; Dispose removes this
            // subscription.
            MainForm.Instance.Move += OnMainFormMove;
            this.Move += OnMainFormMove;
        }

        private void WebBrowserLoadError(object sender, LoadErrorEventArgs e)
        {
            if (OnPageReceived != null)
                this.OnPageReceived(null, e.ErrorText);
        }

        private void WebBrowserFrameLoadEnded(object sender, FrameLoadEndEventArgs e)
        {
            // Loads of subframes are ignored, so the callback reports only the top-level document.
            if (e.Frame.IsMain)
            {
                // The continuation runs on a thread-pool thread, so the callback must marshal any
                // UI work itself. Result rethrows if fetching the source failed.
                browser.GetSourceAsync().ContinueWith((taskHtml) =>
                {
                    if (OnPageReceived != null)
                        this.OnPageReceived(taskHtml.Result, null);
                });
            }
        }

        private void OnLayoutLoad(object sender, LayoutEventArgs e)
        {
            try
            {
                var browser = sender as ChromiumWebBrowser;
                // Focus is queued to the UI thread instead of being set during layout. Each layout
                // pass queues another focus call.
                MApplication.Instance.PostponeExecuteInUI(() =>
                {
                    if (browser != null)
                        browser.Focus();
                }
                );
            }
            catch (Exception ex)
            {
                Log.Logger.warn("[Browser Console]: Error try to force browser layout -> {0}", ex.Message);
            }
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            // Forwards focus from the panel to the embedded browser.
            browser.Focus();
        }

        private void OnMainFormMove(object sender, EventArgs e)
        {
            // Before the browser is created there is no host to notify, so the call is skipped.
            if (!browser.IsBrowserInitialized)
                return;

            if (browser.GetBrowser() == null || browser.GetBrowser().GetHost() == null)
                return;

            browser.GetBrowser().GetHost().NotifyMoveOrResizeStarted();
        }

        #region Border methods

        private Color _borderColor = Color.LightGray;
        private int _borderWidth = 1;

        public int BorderWidth
        {
            get { return _borderWidth; }
            set
            {
                _borderWidth = value;
                this.Invalidate();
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
        /// Derived only from the border width; assigning a value has no effect.
        /// </summary>
        public BorderStyle BorderStyle
        {
            get
            {
                if (_borderWidth != 0)
                    return BorderStyle.FixedSingle;
                return BorderStyle.None;

            }
            set
            {
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaintBackground(e);

            if (BorderStyle == BorderStyle.FixedSingle)
            {
                using (Pen borderPen = new Pen(_borderColor, _borderWidth))
                {
                    Rectangle bounds = ClientRectangle;

                    // Pen strokes are centred on the line, so each edge is inset by about half the
                    // width. Width 1 on a 200-pixel-wide panel gives left 0 and right 199. Width 3
                    // gives left 1 and right Right minus 2. Only the left and right edges are
                    // drawn.
                    int left = Convert.ToInt32((_borderWidth / 2.0) + 0.5) - 1;
                    int right = bounds.Right - Convert.ToInt32((_borderWidth / 2.0) + 0.5);

                    e.Graphics.DrawLine(borderPen, new Point(left, bounds.Top), new Point(left, bounds.Bottom));
                    e.Graphics.DrawLine(borderPen, new Point(right, bounds.Top), new Point(right, bounds.Bottom));
                }
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Offsets the display rectangle by the border width on every resize.
            SetDisplayRectLocation(_borderWidth, _borderWidth);


        }

        #endregion

        private void OnConsoleMessage(object sender, ConsoleMessageEventArgs e)
        {
            // The platform check is given "WebThread" as the expected thread name before the
            // browser console line is logged.
            WinPlatform.Instance.CheckThreadName("WebThread");
            Log.Logger.info("[Browser Console]: {0}", e.Message);
        }

        protected override void Dispose(bool disposing)
        {
            // Without this, the main form would keep a reference to the disposed panel and keep
            // calling OnMainFormMove.
            if (MainForm.Instance != null)
                MainForm.Instance.Move -= OnMainFormMove;

            if (browser != null)
            {
                // The browser is removed and nulled, so a second Dispose skips this step.
                // ExecuteScript or OnGotFocus after disposal would fail on the null field.
                this.Controls.Remove(browser);
                browser.Dispose();
                browser = null;
            }

            // Errors from destroying the handle or from base disposal are logged and not rethrown.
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

        public void ExecuteScript(String scriptSrc)
        {
            // The script is queued on the main frame and its result is not returned.
            browser.GetMainFrame().ExecuteJavaScriptAsync(scriptSrc);
        }

        public string PageName
        {
            get
            {
                return _unmodifiedname;
            }
        }
    }
}
