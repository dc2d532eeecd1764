/*
 * A base screen that forwards its title, title bar color, identifier, stack marker and horizontal
 * alignment to an injected proxy. It keeps orientation and footer-menu visibility in its own
 * fields, while the menu-bar flag and default title bar color are statics shared by every screen.
 * The constructor stores the proxy first and then writes through it, so it needs a non-null proxy.
 * Dispose releases the proxy once and clears it. After that, every proxy-backed property except
 * WebViewHandler throws a NullReferenceException.
 */
namespace EvviRel.AppBase.Gui
{
    using System;
    using Proxy;
    using WebView;

    public abstract class MAbstractScreen : IDisposable
    {
        private IBaseScreenProxy proxy;
        private LoOrientation orientation;
        /// <summary>
        /// Static, so one setting applies to all screens. The static constructor starts it as true.
        /// </summary>
        private static bool showMenuBar;
        private static uint defaultTitleBarColor;
        private bool fFooterMenuBarVisible;

        public IBaseScreenProxy Proxy
        {
            get { return proxy; }
            set { proxy = value; }
        }

        public WebViewHandler WebViewHandler
        {
            get
            {
                // Unlike the other proxy-backed members, this one is null-guarded, so it returns
                // null after Dispose instead of throwing.
                return Proxy == null? null:Proxy.WebViewHandler;
            }
        }

        public LoOrientation Orientation
        {
            get { return orientation; }
            set { orientation = value; }
        }

        public HorizontalAlignMode HorizontalAlign
        {
            get
            {
                return Proxy.HorizontalAlign;
            }
            set
            {
                Proxy.HorizontalAlign = value;
            }
        }
        
        protected MAbstractScreen(IBaseScreenProxy proxy)
        {
            Proxy = proxy;
            // Must run after Proxy is assigned, because both setters write straight into the
            // proxy.
            HorizontalAlign = HorizontalAlignMode.Normal;
            // Copies the static default at construction time. Changing DefaultTitleBarColor later
            // does not recolor screens that already exist.
            TitleBarColor = DefaultTitleBarColor;
        }

        public string Title
        {
            get
            {
                return Proxy.Title;
            }
            set
            {
                Proxy.Title = value;
            }
        }

        public static bool ShowMenuBar
        {
            get
            {
                return showMenuBar;
            }
            set
            {
                showMenuBar = value;
            }
        }

        /// <summary>
        /// Runs before first use of the type. Only the menu-bar flag is initialised, so
        /// defaultTitleBarColor stays 0 until assigned.
        /// </summary>
        static MAbstractScreen()
        {
            ShowMenuBar = true;
        }

        public static uint DefaultTitleBarColor
        {
            get
            {
                return defaultTitleBarColor;
            }
            set
            {
                defaultTitleBarColor = value;
            }
        }

        public uint TitleBarColor
        {
            get
            {
                return Proxy.TitleBarColor;
            }
            set
            {
                Proxy.TitleBarColor = value;
            }
        }

        public string Identifier
        {
            get
            {
                return Proxy.Identifier;
            }
            set
            {
                Proxy.Identifier = value;
            }
        }

        public string StackMarker
        {
            get
            {
                return Proxy.StackMarker;
            }
            set
            {
                Proxy.StackMarker= value;
            }
        }

        public bool FooterMenuBarVisible
        {
            get
            {
                return fFooterMenuBarVisible;
            }
            set
            {
                fFooterMenuBarVisible = value;
            }
        }

        /// <summary>
        /// No-op hook for subclasses. It does not update Orientation itself.
        /// </summary>
        public virtual void OnRotation()
        {
            
        }

        #region IDisposable members
        private bool m_fDisposed = false;
        /// <summary>
        /// Dispose() calls this with disposing true and the finalizer with false, so the proxy is
        /// disposed only on an explicit call. m_fDisposed makes repeated calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!m_fDisposed)
            {
                if (disposing)
                {
                    if (Proxy != null)
                    {
                        Proxy.Dispose();
                        Proxy = null;
                    }
                }
                m_fDisposed = true;
            }
        }

        ~MAbstractScreen()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            // Stops the finalizer from running once the proxy has already been released.
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
