/*
 * Declares one factory contract that builds an XScreen from a string value, a view model, a
 * WebViewHandler and a stack mark.
 */
using System.Buffers;
using System.Collections.Concurrent;
using System.IO.Compression;
using System.Net.Http;
using System.Net.Sockets;
using EvviRel.AppBase.X;

namespace EvviRel.AppBase.WebView;

public interface IWebViewScreenFactory
{
    XScreen CreateWebViewScreen(string value, XViewModel vm, WebViewHandler handler, string stackmark);
}
