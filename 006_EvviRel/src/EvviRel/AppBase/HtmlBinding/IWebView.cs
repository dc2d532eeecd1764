/*
 * Web view that exposes its handler and runs scripts by page id.
 */
using EvviRel.AppBase.WebView;

namespace EvviRel.AppBase.HtmlBinding
{
    public interface IWebView
    {
        WebViewHandler WebViewHandler { get; }

        void ExecuteScript(string scriptSrc, string pageId);
    }
}
