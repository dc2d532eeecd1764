using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using AppBase.X;
using Platform_Win.Controls.WebView;

namespace Platform_Win.Controls
{
    /// <summary>
    /// The main window of the UIX style: one desktop browser (CefWebViewDesktop) fills it and
    /// shows the menu, the screens and the dialogs. The desktop page is loaded once the window is
    /// first shown.
    /// </summary>
    public class DesktopForm : Form
    {
        public static DesktopForm MainInstance { get; private set; }

        public CefWebViewDesktop WebView { get; }

        public DesktopForm(XAppViewModel vm, Icon icon = null, string title = null)
        {
            MainInstance = this;
            Icon = icon;
            ShowIcon = icon != null;
            Text = title ?? "";
            WindowState = FormWindowState.Maximized;

            WebView = new CefWebViewDesktop(vm);
            Controls.Add(WebView);
            Shown += (s, e) => WebView.Start();
            FormClosed += OnFormClosed;
        }

        public CancellationToken? SetWaitVisible(bool visible, bool cancellable)
        {
            return WebView.SetWaitVisible(visible, cancellable);
        }

        public void SetWaitMessage(string message)
        {
            WebView.SetWaitMessage(message);
        }

        /// <summary>
        /// Same order as the classic main window: browser bindings dropped, application shut
        /// down, then the engine, then the process. The desktop browser is disposed here, on the
        /// UI thread, so that no finalizer tears it down while the process exits.
        /// </summary>
        private void OnFormClosed(object sender, FormClosedEventArgs e)
        {
            CefInitialization.PreShutDown();
            EvviRel.AppBase.MApplication.Instance.OnShutDown(false);
            CefInitialization.ShutDown();
            WebView.Dispose();
            Application.Exit();
            Environment.Exit(0);
        }
    }
}
