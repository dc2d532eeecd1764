using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using EvviRel.AppBase.WebView;
using MOT;
using Platform_Win;
using Platform_Win.Controls;
using Platform_Win.Controls.WebView;

namespace MOT_Win.Winform
{
    /// <summary>
    /// The Windows Forms host of the shared application: creates the platform, hands it to the
    /// application with its view factory and web view cache, opens the main window and starts
    /// navigation, then runs the message loop until the window is closed.
    /// </summary>
    public abstract class MlWinApplication
    {
        protected abstract Dictionary<string, IWebViewCacheEntry> CreateWebViewStaticCache();
        protected abstract MLApplication CreateMLApplication();
        protected abstract MlViewFactory CreateMlViewFactory();
        protected abstract byte[] GetLoginLogo();
        protected abstract Icon GetApplicationIcon();
        protected abstract string GetApplicationTitle();

        protected virtual WinPlatform CreatePlatform()
        {
            return new WelveVik.EvveTraWinPlatform();
        }

        /// <summary>
        /// The main window: DesktopForm, the one desktop browser of the UIX style, or else the
        /// classic MainForm.
        /// </summary>
        public Form MainForm { get; private set; }

        /// <summary>
        /// Builds everything the first screen needs, in the order the platform expects, and
        /// returns once the main window has been closed.
        /// </summary>
        public void Startup()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Start();
            Application.Run(MainForm);
        }

        /// <summary>
        /// Creates the platform, the application and the main window and starts navigation,
        /// which opens the login screen.
        /// </summary>
        public void Start()
        {
            CefInitialization.Initialize();
            WinPlatform platform = CreatePlatform();
            MLApplication app = CreateMLApplication();
            app.Platform = platform;

            MlViewFactory viewFactory = CreateMlViewFactory();
            viewFactory.GetLoginImageByteArrayCallBack = GetLoginLogo;
            app.SetViewFactory(viewFactory);

            WebViewCacheManager.Instance.Install(CreateWebViewStaticCache());
            app.CreateContext();

            if (app.UIXStyleEnabled)
                MainForm = new DesktopForm(app.CreateNewUIXAppViewModel(), GetApplicationIcon(), GetApplicationTitle());
            else
                MainForm = new MainForm(GetApplicationIcon(), true, GetApplicationTitle(), null, null) { Text = GetApplicationTitle() };
            app.StartNavigation();
        }
    }
}
