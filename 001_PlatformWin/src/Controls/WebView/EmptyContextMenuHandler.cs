/*
 * Replaces the browser's context menu with an empty one unless the D, E and V keys are all held
 * when it opens, in which case debug commands are listed. Key state comes from the Win32
 * GetKeyState call. OnContextMenuCommand maps each custom command id back to a DebugUtil or
 * application action. Ids are offsets from CefMenuCommand.CustomFirst, so the numbers used when
 * building the menu and when handling a command must stay in step.
 */
using System.Runtime.InteropServices;
using CefSharp;
using EvviRel.AppBase;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utils.GPS;

namespace Platform_Win.Controls.WebView {
    public class EmptyContextMenuHandler : IContextMenuHandler {
        /// <summary>
        /// High bit of GetKeyState's result, which is set while the key is down; the constants
        /// below are virtual-key codes for letters.
        /// </summary>
        private const int KEY_PRESSED = 0x8000;
        private const int VK_D = 0x44;
        private const int VK_E = 0x45;
        private const int VK_V = 0x56;
        private const int VK_F = 0x46;

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        static extern short GetKeyState(int key);

        private bool IsPressed(int key) {
            return (GetKeyState(key) & KEY_PRESSED) != 0;
        }

        public void OnBeforeContextMenu(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters,
            IMenuModel model) {
            // Clearing the model removes Chromium's default entries, so with no debug keys held
            // the menu has no items and nothing is shown.
            if (model == null) return;
            model.Clear();
            
            if (IsPressed(VK_D) && IsPressed(VK_E) && IsPressed(VK_V)) {
                model.AddItem(CefMenuCommand.CustomFirst + 1, "Show DevTools");
                // Both toggle labels name the action a click will take from the current state; for
                // example, when Nls.Disabled is true the item reads 'Set SE language'.
                model.AddItem(CefMenuCommand.CustomFirst + 2, (MApplication.Instance.Nls.Disabled ? "Set SE language" : "Set default language"));
                model.AddItem(CefMenuCommand.CustomFirst + 3, (MApplication.NLSDebug ? "Set SE language" : "Set nls keys"));
                model.AddItem(CefMenuCommand.CustomFirst + 4, "Reload WebView (debug missed bind)");
                // The four report items are added once if any screen on the navigation stack has a
                // model implementing IDebugReport; the break prevents duplicates when several
                // screens do.
                for (int i = 0; i < MApplication.Instance.Platform.NavigationHandler.ScreenStack.Count; i++) {
                    if (MApplication.Instance.Platform.NavigationHandler.ScreenStack[i]?.Model is IDebugReport) {
                        model.AddItem(CefMenuCommand.CustomFirst + 5, "Debug Report InWork->Complete");
                        model.AddItem(CefMenuCommand.CustomFirst + 6, "Debug Report InWork->OnHold");
                        model.AddItem(CefMenuCommand.CustomFirst + 7, "Debug Report InWork->InWork");
                        model.AddItem(CefMenuCommand.CustomFirst + 8, "Debug Report Complete->Close");
                        break;
                    }
                }
                model.AddItem(CefMenuCommand.CustomFirst + 9, "Dump View Model");
                model.AddItem(CefMenuCommand.CustomFirst + 11, "Show logs");
            }
        }

        /// <summary>
        /// Returns true for each id it handles so that CEF takes no further action, and false for
        /// any other id.
        /// </summary>
        public bool OnContextMenuCommand(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters,
            CefMenuCommand commandId, CefEventFlags eventFlags) {
                if (commandId == CefMenuCommand.CustomFirst + 1) {
                    browser.GetHost().ShowDevTools(null);
                    return true;
                }

                if (commandId == CefMenuCommand.CustomFirst + 2) {
                    AppBase.Utils.DebugUtil.ToggleSELanguage();
                    return true;
                }

                if (commandId == CefMenuCommand.CustomFirst + 3) {
                    AppBase.Utils.DebugUtil.ToggleNLSKey();
                    return true;
                }

                if (commandId == CefMenuCommand.CustomFirst + 4) {
                    AppBase.Utils.DebugUtil.ReloadPage();
                    return true;
                }

                if (commandId == CefMenuCommand.CustomFirst + 5) {
                    AppBase.Utils.DebugUtil.DebugInWorkCompleteReport();
                    return true;
                }
                if (commandId == CefMenuCommand.CustomFirst + 6) {
                    AppBase.Utils.DebugUtil.DebugInWorkOnHoldReport();
                    return true;
                }
                   if (commandId == CefMenuCommand.CustomFirst + 7) {
                    AppBase.Utils.DebugUtil.DebugInWorkInWork();
                    return true;
                }
                if (commandId == CefMenuCommand.CustomFirst + 8) {
                    AppBase.Utils.DebugUtil.DebugCompleteToClose();
                    return true;
                }
            if (commandId == CefMenuCommand.CustomFirst + 10) {
                    MApplication.Instance.LoadTask();
                    return true;
                }
                if (commandId == CefMenuCommand.CustomFirst + 9) {
                    AppBase.Utils.DebugUtil.DumpViewModel();
                    return true;
                }
                if (commandId == CefMenuCommand.CustomFirst + 11) {
                    AppBase.Utils.DebugUtil.ShowLogs();
                    return true;
                }
            return false;
        }

        public void OnContextMenuDismissed(IWebBrowser browserControl, IBrowser browser, IFrame frame) {
        }

        /// <summary>
        /// False lets CEF show the model built in OnBeforeContextMenu with its own menu.
        /// </summary>
        public bool RunContextMenu(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters,
            IMenuModel model, IRunContextMenuCallback callback) {
            return false; //default
        }
    }
}
