/*
 * Replaces the browser's context menu with one that offers at most Copy and Paste, each only when
 * the current edit state allows it, with translated labels and English fallbacks.
 */
using CefSharp;
using System.Linq;

using EvviRel.AppBase;

namespace Platform_Win.Controls.WebView
{
    public class CopyPasteContextMenuHandler: IContextMenuHandler
    {
        public void OnBeforeContextMenu(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model)
        {
            // Clearing first removes every default entry, so with neither flag set the model stays
            // empty.
            model.Clear();

            if (parameters.EditStateFlags.HasFlag(ContextMenuEditState.CanCopy))
            {
                model.AddItem(CefMenuCommand.Copy, MApplication.Translate("Browser_Copy", "Copy"));
            }
            if (parameters.EditStateFlags.HasFlag(ContextMenuEditState.CanPaste))
            {
                model.AddItem(CefMenuCommand.Paste, MApplication.Translate("Browser_Paste", "Paste"));
            }

        }
        public bool OnContextMenuCommand(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, CefMenuCommand commandId, CefEventFlags eventFlags)
        {
            // Returning false leaves execution of the chosen command to CEF's built-in handling.
            return false;
        }
        public void OnContextMenuDismissed(IWebBrowser browserControl, IBrowser browser, IFrame frame)
        {
        }
        public bool RunContextMenu(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model, IRunContextMenuCallback callback)
        {
            //Caution: Return true from this method when overriding standard context menu.
            return false;
        }
    }
}
