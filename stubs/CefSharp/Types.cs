// Stand-in for CefSharp (see Cef.cs): the engine's interfaces, enums and event arguments that the
// program's handlers name. Interfaces hold only the members this stand-in calls.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Threading.Tasks;

namespace CefSharp
{
    /// <summary>
    /// Declares the engine's browser, frame, request, response, callback, handler and menu
    /// interfaces and the enums and event arguments that the handlers name. The frame-load event
    /// arguments copy the frame's Url when they are built, so they need a frame that is not null.
    /// </summary>
    public interface IWebBrowser
    {
        string Address { get; }
        IJavascriptObjectRepository JavascriptObjectRepository { get; }
    }

    public interface IBrowser
    {
        int Identifier { get; }
        IFrame MainFrame { get; }
        IBrowserHost GetHost();
    }

    public interface IBrowserHost
    {
        IRequestContext RequestContext { get; }
        void NotifyMoveOrResizeStarted();
        void ShowDevTools(object windowInfo = null, int inspectElementAtX = 0, int inspectElementAtY = 0);
    }

    public interface IRequestContext
    {
        bool SetPreference(string name, object value, out string error);
    }

    public interface IFrame
    {
        bool IsMain { get; }
        string Url { get; }
        void ExecuteJavaScriptAsync(string code, string scriptUrl = "about:blank", int startLine = 1);
    }

    public interface IRequest
    {
        string Url { get; }
        NameValueCollection Headers { get; }
    }

    public interface IResponse
    {
        int StatusCode { get; set; }
        string StatusText { get; set; }
        string MimeType { get; set; }
        NameValueCollection Headers { get; }
    }

    public interface ICallback : IDisposable
    {
        void Continue();
        void Cancel();
    }

    public interface IResourceHandler : IDisposable
    {
    }

    public interface ISchemeHandlerFactory
    {
        IResourceHandler Create(IBrowser browser, IFrame frame, string schemeName, IRequest request);
    }

    public interface IRequestHandler
    {
        bool OnBeforeBrowse(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool userGesture, bool isRedirect);
    }

    public interface IContextMenuHandler { }
    public interface IContextMenuParams { ContextMenuEditState EditStateFlags { get; } }
    public interface IMenuModel
    {
        bool Clear();
        bool AddItem(CefMenuCommand commandId, string label);
    }
    public interface IRunContextMenuCallback : IDisposable { }
    public interface IRequestCallback : IDisposable { }
    public interface IAuthCallback : IDisposable { }
    public interface ISelectClientCertificateCallback : IDisposable { }
    public interface ISslInfo { }
    public interface IResourceRequestHandler { }
    public interface IResponseFilter { }

    public class Cookie
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    [Flags]
    public enum ContextMenuEditState { None = 0, CanUndo = 1, CanRedo = 2, CanCut = 4, CanCopy = 8, CanPaste = 16, CanDelete = 32, CanSelectAll = 64 }
    public enum CefMenuCommand { NotFound = -1, Copy = 111, Paste = 112, CustomFirst = 26500, CustomLast = 28500 }
    /// <summary>
    /// The enums carry only some of the engine's values: CefEventFlags has only None here, while
    /// CefSharp's has flags for modifier keys and mouse buttons.
    /// </summary>
    [Flags]
    public enum CefEventFlags { None = 0 }
    public enum CefReturnValue { Cancel = 0, Continue = 1, ContinueAsync = 2 }
    public enum CefErrorCode { None = 0, Failed = -2, Aborted = -3 }
    public enum CefTerminationStatus { AbnormalTermination, ProcessWasKilled, ProcessCrashed, OutOfMemory }
    public enum UrlRequestStatus { Unknown, Success, IoPending, Canceled, Failed }
    public enum WindowOpenDisposition { Unknown, CurrentTab, SingletonTab, NewForegroundTab, NewBackgroundTab, NewPopup, NewWindow }

    public class ConsoleMessageEventArgs : EventArgs
    {
        public ConsoleMessageEventArgs(string message) { Message = message; }
        public string Message { get; }
    }

    public class FrameLoadStartEventArgs : EventArgs
    {
        public FrameLoadStartEventArgs(IFrame frame) { Frame = frame; Url = frame.Url; }
        public IFrame Frame { get; }
        public string Url { get; }
    }

    public class FrameLoadEndEventArgs : EventArgs
    {
        public FrameLoadEndEventArgs(IFrame frame, int httpStatusCode) { Frame = frame; Url = frame.Url; HttpStatusCode = httpStatusCode; }
        public IFrame Frame { get; }
        public string Url { get; }
        public int HttpStatusCode { get; }
    }

    public class LoadErrorEventArgs : EventArgs
    {
        public LoadErrorEventArgs(IFrame frame, CefErrorCode errorCode, string errorText, string failedUrl)
        {
            Frame = frame; ErrorCode = errorCode; ErrorText = errorText; FailedUrl = failedUrl;
        }
        public IFrame Frame { get; }
        public CefErrorCode ErrorCode { get; }
        public string ErrorText { get; }
        public string FailedUrl { get; }
    }
}

namespace CefSharp.Callback
{
    public interface IResourceSkipCallback : IDisposable { }
    public interface IResourceReadCallback : IDisposable { }
}
