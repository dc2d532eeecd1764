/*
 * Holds static debug actions that act on the running application through MApplication.Instance and
 * its platform's navigation ScreenStack. The NLS toggles flip the debug flags and then raise a web
 * page synchronization notification. The work-state actions walk the ScreenStack in a postponed
 * callback and call the matching method on each model that implements IDebugReport. ReloadPage
 * runs app.reload() in every web view on a background Task. ShowLogs and DumpViewModel fill the
 * nested LM or VM holders and open them on a new web view screen using NavigationType.Back.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.WebView;
using EvviRel.AppBase.X;

namespace AppBase.Utils;

public partial class DebugUtil
{
    /// <summary>
    /// NLS is forced enabled before NLSDebug is flipped, so NLS ends up enabled whatever its
    /// earlier state. The null-argument synchronization call then tells web pages to resync.
    /// </summary>
    public static void ToggleNLSKey()
    {
        MApplication.Instance.Nls.SetDisabled(false);

        MApplication.NLSDebug = !MApplication.NLSDebug;

        WebPageSynchronizationRegistry.OnWebPageSynchronized(null, null);
    }

    /// <summary>
    /// This flips the NLS disabled state and always clears NLSDebug, so key display is off after
    /// either language toggle.
    /// </summary>
    public static void ToggleSELanguage()
    {
        MApplication.Instance.Nls.ToggleDisabled();

        MApplication.NLSDebug = false;

        WebPageSynchronizationRegistry.OnWebPageSynchronized(null, null);
        WebPageSynchronizationRegistry.OnWebPageSynchronized(null, null);
    }

    public static void DebugInWorkCompleteReport()
    {
        MApplication.Instance.PostponeExecuteBack(() =>
        {
            // Go through all ScreenStack and force model to DebugInWorkCompleteReport
            for (var i = 0; i < MApplication.Instance.Platform.NavigationHandler.ScreenStack.Count; i++)
            {
                // Count and the indexer are read on every pass, so the loop visits the stack as it
                // is when the postponed callback runs.
                XScreen? screen = MApplication.Instance.Platform.NavigationHandler.ScreenStack[i];
                // This is true when the screen is null, its model is null, or the model does not
                // implement IDebugReport, so the cast on the next line cannot fail.
                if (screen?.Model as IDebugReport is null) continue;

                ((IDebugReport)screen.Model).DebugInWorkCompleteReport();
            }
        }, true);
    }

    public static void DebugInWorkInWork()
    {
        MApplication.Instance.PostponeExecuteBack(() =>
        {
            // Go through all ScreenStack and force model to DebugInWork
            for (var i = 0; i < MApplication.Instance.Platform.NavigationHandler.ScreenStack.Count; i++)
            {
                XScreen? screen = MApplication.Instance.Platform.NavigationHandler.ScreenStack[i];
                // Screens are filtered the same way as in DebugInWorkCompleteReport.
                if (screen?.Model as IDebugReport is null) continue;

                ((IDebugReport)screen.Model).DebugInWorkInWork();
            }
        }, true);
    }

    public static void DebugInWorkOnHoldReport()
    {
        MApplication.Instance.PostponeExecuteBack(() =>
        {
            // Go through all ScreenStack and force model to DebugInWorkOnHoldReport
            for (var i = 0; i < MApplication.Instance.Platform.NavigationHandler.ScreenStack.Count; i++)
            {
                XScreen? screen = MApplication.Instance.Platform.NavigationHandler.ScreenStack[i];
                // Screens are filtered the same way as in DebugInWorkCompleteReport.
                if (screen?.Model as IDebugReport is null) continue;

                ((IDebugReport)screen.Model).DebugInWorkOnHoldReport();
            }
        }, true);
    }

    public static void DebugCompleteToClose()
    {
        MApplication.Instance.PostponeExecuteBack(() =>
        {
            // Go through all ScreenStack and force model to DebugCompleteToClose
            for (var i = 0; i < MApplication.Instance.Platform.NavigationHandler.ScreenStack.Count; i++)
            {
                XScreen? screen = MApplication.Instance.Platform.NavigationHandler.ScreenStack[i];
                // Screens are filtered the same way as in DebugInWorkCompleteReport.
                if (screen?.Model as IDebugReport is null) continue;

                ((IDebugReport)screen.Model).DebugCompleteToClose();
            }
        }, true);
    }

    public static void ReloadPage()
    {
        // The reloads run on a thread-pool Task that is started at the end, so the caller does not
        // wait for them. MainMenu is reloaded first, then each stacked screen.
        Task t = new Task(() =>
        {

            // Reload MainMenu
            var menu = MApplication.Instance.Platform.NavigationHandler.ScreenStack?.MainMenu;
            if (menu is not null)
            {
                menu.Proxy?.WebViewHandler.ExecuteScript("app.reload()");
            }

            // Go through all ScreenStack and execute app.reload()
            for (var i = 0; i < MApplication.Instance.Platform.NavigationHandler.ScreenStack.Count; i++)
            {
                XScreen? screen = MApplication.Instance.Platform.NavigationHandler.ScreenStack[i];
                if (screen is null) continue;

                // Screens without a proxy or web view handler are skipped silently.
                screen.Proxy?.WebViewHandler?.ExecuteScript("app.reload()");
            }
        });

        t.Start();
    }

    public static void ShowLogs()
    {
        List<string>? list = null;
        IPlatform? platform = null;

        platform = MApplication.Instance.Platform;
        // File names are gathered on the calling thread, while the file contents are read later
        // inside the UI callback.
        list = platform.FileSystemService.GetTraceFileNames();

        MApplication.Instance.PostponeExecuteInUI(() =>
        {
            LM lm = new LM()
            {
                Filename = "Trace/log.txt"
            };

            // Text starts as null, and += treats it as empty. With two files a and b, Text becomes
            // "File: a\n<a>\nFile: b\n<b>\n".
            foreach (string filename in list)
            {
                // Raw bytes are decoded as UTF-8 on the next line.
                byte[] bytes = platform.FileSystemService.ReadFile(filename);
                lm.Text += $"File: {filename}\n{System.Text.Encoding.UTF8.GetString(bytes)}\n";
            }

            // No handler is passed here, unlike DumpViewModel, which builds its own.
            XScreen screen = MApplication.Instance.Platform.CreateWebViewScreen("Trace/log.txt", lm, null);
            screen.HorizontalAlign = HorizontalAlignMode.Full;

            XApplication.Instance.NavigateTo(screen, NavigationType.Back);
        }, null);
    }

    public static void DumpViewModel()
    {
        MApplication.Instance.PostponeExecuteInUI(() =>
        {
            // With no current screen, All, ModelName and StackMarker all stay null.
            XScreen? _currentScreen = MApplication.Instance.Platform.NavigationHandler.CurrentScreen;

            var All = _currentScreen is not null ? _currentScreen.Model : null;
            VM viewModel = new VM()
            {
                All = All,
                ModelName = All is not null ? All.GetType().Name : null,
                StackMarker = _currentScreen is not null ? _currentScreen.StackMarker : null
            };

            // The handler's StackMark matches the screen name passed on the next call.
            WebViewHandler webViewHandler = new WebViewHandler(viewModel)
            {
                StackMark = "Trace/view_model.txt"
            };
            XScreen screen = MApplication.Instance.Platform.CreateWebViewScreen("Trace/view_model.txt", viewModel, webViewHandler);

            XApplication.Instance.NavigateTo(screen, NavigationType.Back);
        },null);
    }

    /// <summary>
    /// This holds the current screen's model, its runtime type name and its stack marker for
    /// display. The setters only assign fields and raise no change notification.
    /// </summary>
    public class VM : XViewModel
    {
        private BindableBase _all;
        private string? _modelName;
        private string? _stackMarker;

        public BindableBase All
        {
            get { return _all; }
            set
            {
                _all = value;
            }
        }

        public string? ModelName
        {
            get
            {
                return _modelName;
            }
            set
            {
                _modelName = value;
            }
        }

        public string? StackMarker
        {
            get { return _stackMarker; }
            set { _stackMarker = value; }
        }

    }

    /// <summary>
    /// This holds the trace file name and the concatenated log text shown by ShowLogs. Its setters
    /// only assign fields.
    /// </summary>
    public class LM : XViewModel
    {
        private string? _filename;
        private string? _text;

        public string? Filename
        {
            get { return _filename; }
            set { _filename = value; }
        }

        public string? Text
        {
            get { return _text; }
            set { _text = value; }
        }
    }
}
