/*
 * Stores the presentation settings and content view of one screen behind IBaseScreenProxy. Every
 * property is a plain stored value with no side effects. Title and Identifier are set at
 * construction, and disposing the proxy also disposes its content view.
 */
using System;

using Android.Content;
using Android.Content.Res;
using EvviRel.AppBase.Proxy;
using EvviRel.AppBase.WebView;
using Android.Views;
using EvviRel.AppBase.Gui;

namespace EvviRel.PlatformAndroid.Gui.Proxy
{
    public class AScreenProxy : Java.Lang.Object, IBaseScreenProxy
    {
        private bool footerMenuBarVisible;

        public bool FooterMenuBarVisible
        {
            get { return footerMenuBarVisible; }
            set { footerMenuBarVisible = value; }
        }

        private HorizontalAlignMode horizontalAlign;

        public HorizontalAlignMode HorizontalAlign
        {
            get { return horizontalAlign; }
            set { horizontalAlign = value; }
        }

        private Orientation orientation;

        public Orientation Orientation
        {
            get { return orientation; }
            set { orientation = value; }
        }

        private bool disableKeyboardAdjustResize;

        public bool DisableKeyboardAdjustResize
        {
            get { return disableKeyboardAdjustResize; }
            set { disableKeyboardAdjustResize = value; }
        }

        private string title;

        public string Title
        {
            get { return title; }
            set { title = value; }
        }

        private string identifier;

        public string Identifier
        {
            get { return identifier; }
            set { identifier = value; }
        }

        private string stackMarker;

        public string StackMarker
        {
            get { return stackMarker ; }
            set { stackMarker = value; }
        }

        private View content;

        public View Content
        {
            get { return content; }
            set { content = value; }
        }

        private string page;

        public string Page
        {
            get { return page; }
            set { page = value; }
        }

        /// <summary>
        /// Joins Identifier and Title with a dot: "main" and "Home" give "main.Home". A null part
        /// becomes empty, so a null title yields "main.".
        /// </summary>
        public string MOTScreenTitle() =>
            Identifier + "." + Title;

        /// <summary>
        /// Other properties keep their defaults: false flags, a title bar color of 0, null content,
        /// page and stack marker, and the zero values of the enums.
        /// </summary>
        public AScreenProxy(string title, string identifier)
        {
            Title = title;
            Identifier = identifier;
        }

        private uint titleBarColor;

        public virtual uint TitleBarColor
        {
            get { return titleBarColor; }
            set { titleBarColor = value; }
        }

        private WebViewHandler webViewHandler;

        public WebViewHandler WebViewHandler
        {
            get { return webViewHandler; }
            set { webViewHandler = value; }
        }

        private bool disposed;
        /// <summary>
        /// base.Dispose runs first on every call. The disposed flag then limits content disposal to
        /// a single run, and only on an explicit Dispose where disposing is true, never on the
        /// finalizer path. A null Content is skipped.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if(disposed)
                return;

            if(disposing)
            {
                if(Content != null)
                    Content.Dispose();
            }

            disposed = true;
        }
    }
}
