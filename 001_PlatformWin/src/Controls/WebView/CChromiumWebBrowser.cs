using CefSharp.WinForms;

namespace Platform_Win.Controls.WebView
{
    /// <summary>
    /// The browser control every web view of this platform creates; without an address it starts
    /// blank and is pointed at a page later through Load.
    /// </summary>
    public class CChromiumWebBrowser : ChromiumWebBrowser
    {
        public CChromiumWebBrowser() : base("")
        {
        }

        public CChromiumWebBrowser(string address) : base(address)
        {
        }
    }
}
