/*
 * Serves as the abstract base of the running application and holds the one current instance in a
 * static field. The static constructor builds the shared HTML page renderer once. The instance
 * constructor sets up logging, geolocation, the service container and the interop manager.
 * Assigning Platform registers the platform's plugins, and most later calls are forwarded to that
 * platform. Each dialog method picks one of two routes: a YesNoCancelDialogVM when UIXStyleEnabled
 * is true and UIXStyleForceLegacy is false, otherwise the matching Platform call. Static
 * translation helpers read Nls from Instance, and the WebView helpers build JavaScript strings and
 * run them against a screen's web view.
 */
using System;
using System.Threading.Tasks;
using AppBase.X;
using AppBase.X.UIX;
using EvviRel.AppBase.Communication.CommunicationChannel;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.InteropManager;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Nls;
using EvviRel.AppBase.PluginManager;
using EvviRel.AppBase.ServiceManager;
using EvviRel.AppBase.UIXView.Renderers;
using EvviRel.AppBase.UIXView.Renderers.standard;
using EvviRel.AppBase.UIXView.Renderers.uix;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.Utils.GeoLocalization;
using EvviRel.AppBase.ViewModel;
using EvviRel.AppBase.WebView;
using EvviRel.AppBase.WeakEvents;

namespace EvviRel.AppBase;

/// <summary>
/// Subclasses supply the abstract members, such as StartNavigation, GetLanguage, GetFontSize and
/// IsDarkMode, and can override the virtual hooks. Instance always points to the most recently
/// constructed subclass object.
/// </summary>
public abstract class MApplication : IDisposable {
    /// <summary>
    /// This field is written only by the constructor, so building a second application object
    /// replaces the first as Instance.
    /// </summary>
    private static MApplication _instance;
    private IPlatform _platform;
    private bool _disableHttp;
    private BaseNls _nls;
    private GeoLocation _geoLocation;
    private string _webViewTag;
    private bool _uixStyleEnabled;
    private bool _uixStyleForceLegacy;
    /// <summary>
    /// This flag is static and shared by all instances; while it is true, every translate helper
    /// returns the raw key.
    /// </summary>
    private static bool _nlsDebug;
    /// <summary>
    /// This event is raised only by the UIXStyleForceLegacy setter, and only when the value really
    /// changes.
    /// </summary>
    private readonly SmartWeakEvent<EventArgs> _legacyViewNotification = new();
    /// <summary>Fires when LegacyMode changes (new UIX only)</summary>
    public event EventHandler<EventArgs> LegacyViewNotification {
        add => _legacyViewNotification.Add(value);
        remove => _legacyViewNotification.Remove(value);
    }
    /// <summary>
    /// This event is raised only by the DarkMode setter when the value changes. IsDarkMode is a
    /// separate abstract query and does not raise it.
    /// </summary>
    private readonly SmartWeakEvent<EventArgs> _darkModeNotification = new();
    /// <summary>Fires when darkmode changes</summary>
    public event EventHandler<EventArgs> DarkModeNotification {
        add => _darkModeNotification.Add(value);
        remove => _darkModeNotification.Remove(value);
    }
    private bool _darkMode;

    #region Pluggable HTML Generation
    /// <summary>
    /// The order of steps matters. _instance is set before the service container is configured, so
    /// code running during configuration can reach Instance. ServiceContainer itself stays null
    /// until Configure returns, so RegisterPlugin cannot be used inside ConfigureServiceContainer.
    /// </summary>
    protected MApplication() {
        Log.Logger.warn("Application is created");
        Log.Logger.warn("Creating application instance");
        Log.Logger.warn("Application is created");
        LogUtils.Settings();
        _instance = this;
        GeoLocation = new GeoLocation(GeoLocation.GPSProviderName.GPSGoogle);
        WebViewTag = null;
        // The virtual ConfigureServiceContainer is passed as a method group, so a subclass
        // override runs from inside the base constructor, before the subclass constructor body has
        // run.
        ServiceContainer = ServiceContainer2.Configure(ConfigureServiceContainer);
        // The interop manager receives the container only after it has been fully configured.
        InteropManager.InteropManager.Initialize(ServiceContainer);
    }

    /// <summary>
    /// The default does nothing. Overrides must not depend on fields that the subclass constructor
    /// body assigns, because those are still unset at this point.
    /// </summary>
    protected virtual void ConfigureServiceContainer(IServiceRegistry registry) {

    }

    /// <summary>
    /// C# runs this once, before the first static member access or the first instance is built.
    /// Builder is called before RegisterElements.
    /// </summary>
    static MApplication() {
        PageRenderer = new UIXHtmlPageRenderer();
        PageRenderer.Builder();
        PageRenderer.RegisterElements();
    }

    /// <summary>
    /// Registers the three dialog views under their LabelContants names and then lets the platform
    /// add its own mappings. Platform must already be assigned, or the last line throws.
    /// </summary>
    protected virtual void InitNewUIXMapping() {
        WebViewCacheManager.Instance.AddPage(LabelContants.MessageDialogViewName, new global::AppBase.X.UIX.LegacyScreenWrapperView());
        WebViewCacheManager.Instance.AddPage(LabelContants.YesNoCancelDialogViewName, new global::AppBase.X.UIX.YesNoCancelDialogView());
        WebViewCacheManager.Instance.AddPage(LabelContants.MobiscrollDialogViewName, new LoMobiscrollDialogView());
        Platform.InitNewUIXMapping();
    }
    #endregion

    /// <summary>
    /// Name of the running application: the assembly of the application class.
    /// </summary>
    public static string AppName => Instance?.GetType().Assembly.GetName().Name;

    public static MApplication Instance {
        get { return _instance; }
    }
    /// <summary>
    /// The setter reads value.ApplicationVersion before storing it, so assigning null throws. Every
    /// assignment re-runs plugin registration, including reassigning the same platform.
    /// </summary>
    public IPlatform Platform {
        get { return _platform; }
        set {
            Log.Logger.warn("Platform.ApplicationVersion = " + value.ApplicationVersion);
            _platform = value;
            RegisterPlugins();
        }
    }
    private void RegisterPlugins() {
        _platform.RegisterPlugins();
    }
    public bool DisableHttp {
        get { return _disableHttp; }
        set { _disableHttp = value; }    }

    public BaseNls Nls {
        get { return _nls; }
        set { _nls = value; }
    }
    public GeoLocation GeoLocation {
        get => _geoLocation;
        private set => _geoLocation = value;
    }
    public string WebViewTag {
        get { return _webViewTag; }
        set { _webViewTag = value; }
    }

    public bool UIXStyleEnabled {
        get { return _uixStyleEnabled; }
        set { _uixStyleEnabled = value; }
    }

    /// <summary>
    /// The new bool value is passed as the sender when the event is raised. Assigning the current
    /// value is a no-op and raises nothing.
    /// </summary>
    public bool UIXStyleForceLegacy {
        get { return _uixStyleForceLegacy; }
        set {
            if (_uixStyleForceLegacy == value)
                return;

            _uixStyleForceLegacy = value;
            _legacyViewNotification.Raise(value, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Subclasses override this factory to supply their own top-level view model.
    /// </summary>
    public virtual XAppViewModel CreateNewUIXAppViewModel() {
        return new XAppViewModel();
    }

    public abstract void StartNavigation(
        bool fromLogout = false);
    public abstract string GetLanguage();
    public abstract int GetFontSize();
    public abstract bool IsDarkMode();
    /// <summary>
    /// Works like UIXStyleForceLegacy: the event is raised only on a real change, with the new
    /// value as the sender.
    /// </summary>
    public bool DarkMode {
        get => _darkMode;
        set {
            if (_darkMode == value)
                return;

            _darkMode = value;
            _darkModeNotification.Raise(value, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Assigned only in the static constructor, so it is already set before any instance exists.
    /// </summary>
    public static HtmlPageRenderer PageRenderer { get; private set; }

    public static bool NLSDebug { 
        get { return _nlsDebug; } 
        set { _nlsDebug = value; } 
    }
    /// <summary>
    /// Unlike Translate, this overload reads Instance without a null check, so it needs an existing
    /// application object. With NLSDebug on, the key is returned even if backup differs.
    /// </summary>
    public static string TranslateToLanguage(
        string key,
        string backup,
        string language) {
        if (MApplication.NLSDebug) return key;
        if (MApplication.Instance.Nls == null) { Log.Logger.warn("no Nls during Translate(" + key); return backup; }
        return MApplication.Instance.Nls.TranslateToLanguage(key, backup, language);
    }
    /// <summary>
    /// Translates a key that is its own backup text (e.g. TextID.OK).
    /// </summary>
    public static string Translate(string key) {
        // For example, Translate("lo.ok") becomes Translate("lo.ok", "lo.ok"), so a missing
        // translation shows the key itself.
        return Translate(key, key);
    }
    public static string Translate(
        string key,
        string backup,
        params object[] args) {
        if (MApplication.NLSDebug) return key;
        // Both a missing instance and a missing Nls fall back to backup. In that case args are not
        // applied, so any placeholders stay unformatted.
        if (MApplication.Instance?.Nls == null) { Log.Logger.warn("no Nls during Translate(" + key); return backup; }
        return MApplication.Instance.Nls.Translate(key, backup, args);
    }

    /// <summary>
    /// GuiTranslate of a key that is its own backup text (e.g. "OK").
    /// </summary>
    public static Tuple<string, string> GuiTranslate(string key) {
        return GuiTranslate(key, key);
    }

    /// <summary>
    /// Translates key via current Nls
    /// </summary>
    /// <param name="key"></param>
    /// <param name="backup"></param>
    /// <param name="args"></param>
    /// <returns></returns>
    public static Tuple<string, string> GuiTranslate(
        string key,
        string backup,
        params object[] args) {
        // Item1 is always the key. Item2 is the displayed text, which is the key itself in debug
        // mode.
        if (MApplication.NLSDebug) return new Tuple<string, string>(key, key);
        if (MApplication.Instance.Nls == null) {
            Log.Logger.warn("no Nls during Translate(" + key);
            // Without Nls, the backup is returned as given and args are ignored.
            return new Tuple<string, string>(key, backup);
        }
        return new Tuple<string, string>(key, MApplication.Instance.Nls.Translate(key, backup, args));
    }

    public void ExecuteEvent(MEventHandler hnd, object additional = null) {
        // Events are dropped silently while no platform is assigned.
        if (Platform != null)
            Platform.ExecuteEvent(hnd, additional);
    }
    public void ShowMessage(
        string title,
        string message,
        MEventHandler okHnd,
        MessageType msgType = MessageType.Info) {
        // This same two-flag test picks the route in every dialog method below. Forcing legacy
        // overrides the UIX style.
        if(this.UIXStyleEnabled&&!this.UIXStyleForceLegacy) {
            new YesNoCancelDialogVM(new MessageDialogInfos {
                Title = title,
                Message = message,
                PositiveHnd = okHnd,
                PositiveButtonText = MApplication.Translate("lo.ok", "lo.ok"),
                PositiveButtonVisible = true,
                CancelButtonVisible = false,
                Type = msgType
            }) {
                // PositiveButtonVisible is set here a second time, on the view model itself, after
                // it has been built from the infos.
                PositiveButtonVisible = true
            }.ShowAsDialog();
        } else {
            Platform.ShowMessage(title, message, okHnd, msgType);
        }
    }
        

    /// <summary>
    /// Returns a task that completes when one of the configured dialog buttons calls back. In the
    /// UIX route, nothing in this method completes the task if buttons is empty.
    /// </summary>
    public async Task<MessageResult> ShowMessageAsync(
        MessageButton[] buttons,
        string title,
        string message) {

        if(this.UIXStyleEnabled&&!this.UIXStyleForceLegacy) {
            var tcs = new TaskCompletionSource<MessageResult>();
            var dlg = new YesNoCancelDialogVM(new MessageDialogInfos {
                Title = title,
                Message = message,
                PositiveButtonVisible = false,
                NegativeButtonVisible = false,
                CancelButtonVisible = false
            });

            // mbOk and mbYes both fill the positive slot, so the later one in the array sets the
            // caption. For {mbYes, mbNo}, the dialog shows the translated "lo.yes" and "lo.no"
            // captions, and tapping the second one yields cmrNegative.
            foreach(var btn in buttons) {
                switch(btn) {
                    case MessageButton.mbOk: {
                        dlg.PositiveButtonText = MApplication.Translate("lo.ok", "lo.ok");
                        dlg.PositiveButtonVisible = true;
                        dlg.YesCallback = () => tcs.SetResult(MessageResult.cmrPositive);
                        break;
                    }
                    case MessageButton.mbYes:
                        dlg.PositiveButtonText = MApplication.Translate("lo.yes", "lo.yes");
                        dlg.PositiveButtonVisible = true;
                        dlg.YesCallback = () => tcs.SetResult(MessageResult.cmrPositive);
                        break;
                    case MessageButton.mbNo:
                        dlg.NegativeButtonText = MApplication.Translate("lo.no", "lo.no");
                        dlg.NegativeButtonVisible = true;
                        dlg.NoCallback = () => tcs.SetResult(MessageResult.cmrNegative);
                        break;
                    case MessageButton.mbCancel:
                        dlg.CancelButtonText = MApplication.Translate("lo.cancel", "lo.cancel");
                        dlg.CancelButtonVisible = true;
                        dlg.CancelCallback = () => tcs.SetResult(MessageResult.cmrCanceled);
                        break;
                }
            }
            dlg.ShowAsDialog();
            return await tcs.Task;
        } else {
            return await Platform.ShowMessageAsync(buttons, title, message);
        }
    }

    /// <summary>
    /// Unlike the handler-taking overload, the UIX route is marshalled onto the UI thread through
    /// ExecuteInUI. The legacy route passes title and message through StringUtils.repalaceSlashN
    /// first.
    /// </summary>
    public virtual void ShowMessage(
        string title,
        string message,
        MessageType msgType = MessageType.Info) {
        Log.Logger.info("Showing message titled: " + title + " with message: " + message + " type: " + msgType.ToString());
        var vm = new MessageDialogInfos {
            Title = title,
            Message = message,
            CancelButtonVisible = false,
            Type = msgType
        };
        if(this.UIXStyleEnabled&&!this.UIXStyleForceLegacy) {
            var dlg = new YesNoCancelDialogVM(vm);
            ExecuteInUI(() => dlg.ShowAsDialog());
            return;
        } else {
            Platform.ShowMessage(
                StringUtils.repalaceSlashN(title), 
                StringUtils.repalaceSlashN(message), msgType);
        }
    }


    public void ShowDialog(X.XDialog dialog) {
        // Calling dialog.ToString() for the log throws on a null dialog. This method has no UIX
        // route and always goes to the platform.
        Log.Logger.info("ShowDialog with dialog: " + dialog.ToString());
        Platform.ShowDialog(dialog);
    }

    /// <summary>
    /// The caller's infos object is passed through unchanged to either route.
    /// </summary>
    public void ShowMessageDialog(MessageDialogInfos infos) {
        if(this.UIXStyleEnabled&&!this.UIXStyleForceLegacy) {
            new YesNoCancelDialogVM(infos).ShowAsDialog();
        } else {
            Platform.ShowMessageDialog(infos);
        }
    }

    public void ShowYesNoCancelMessage(
        string title,
        string message,
        MEventHandler yesHnd,
        MEventHandler noHnd = null,
        MEventHandler cancelHnd = null,
        object additional = null) {
        Log.Logger.info("ShowYesNoCancelMessage with title: " + title + " message: " + message);
        // The yes handler is always non-null after this, so the positive button is always visible
        // in the UIX route. A cancel handler is supplied only when noHnd is also null. For
        // example, (yes, null, null) shows Yes and Cancel, while (yes, no, null) shows Yes and No.
        if (yesHnd == null)
            yesHnd = new MEventHandler(null, null, null);
        if (noHnd == null) {
            if (cancelHnd == null)
                cancelHnd = new MEventHandler(null, null, null);
        }
        if(this.UIXStyleEnabled&&!this.UIXStyleForceLegacy) {
            new YesNoCancelDialogVM(new MessageDialogInfos {
                Title = title,
                Message = message,
                PositiveHnd = yesHnd,
                NegativeHnd = noHnd,
                CancelHnd = cancelHnd,
                Additional = additional,
                PositiveButtonText = MApplication.Translate("lo.yes", "lo.yes"),
                NegativeButtonText = MApplication.Translate("lo.no", "lo.no"),
                CancelButtonText = MApplication.Translate("lo.cancel", "lo.cancel"),
                PositiveButtonVisible = yesHnd != null,
                NegativeButtonVisible = noHnd != null,
                CancelButtonVisible = cancelHnd != null
            }).ShowAsDialog();
        } else {
            Platform.ShowYesNoCancelMessage(title, message, yesHnd, noHnd, cancelHnd, additional);
        }
    }

    public virtual void ShowConfirmMessage(
        string title,
        string message,
        MEventHandler okHnd,
        MEventHandler cancelHnd,
        object additional) {
        Log.Logger.info("ShowConfirmMessage with title: " + title + " message: " + message);
        // Both handlers are defaulted, so the platform route never receives null handlers. The UIX
        // infos set no visibility flags and leave them at MessageDialogInfos defaults.
        if (okHnd == null)
            okHnd = new MEventHandler(null, null, null);
        if (cancelHnd == null)
            cancelHnd = new MEventHandler(null, null, null);
        
        if(this.UIXStyleEnabled&&!this.UIXStyleForceLegacy) {
            new YesNoCancelDialogVM(new MessageDialogInfos {
                Title = title,
                Message = message,
                PositiveHnd = okHnd, CancelHnd = cancelHnd,
                Additional = additional,
                PositiveButtonText = MApplication.Translate("lo.ok", "lo.ok"),
                CancelButtonText = MApplication.Translate("lo.cancel", "lo.cancel")
            }).ShowAsDialog();
        } else {
            Platform.ShowConfirmMessage(title, message, okHnd, cancelHnd, additional);
        }
    }
    /// <summary>
    /// Activated from OK Button, with Cancel available, with callback, no additional data
    /// </summary>
    /// <param name="title"></param>
    /// <param name="message"></param>
    /// <param name="okHnd"></param>
    /// <param name="cancelHnd"></param>
    public void ShowConfirmMessage(
        string title,
        string message,
        MEventHandler okHnd,
        MEventHandler cancelHnd) {
        // Behaves like the five-argument overload but sends null for additional data on both
        // routes.
        Log.Logger.info("ShowConfirmMessage with title: " + title + " message: " + message);
        if (okHnd == null)
            okHnd = new MEventHandler(null, null, null);
        if (cancelHnd == null)
            cancelHnd = new MEventHandler(null, null, null);

        if(this.UIXStyleEnabled&&!this.UIXStyleForceLegacy) {
            new YesNoCancelDialogVM(new MessageDialogInfos {
                Title = title,
                Message = message,
                PositiveHnd = okHnd, CancelHnd = cancelHnd,
                PositiveButtonText = MApplication.Translate("lo.ok", "lo.ok"),
                CancelButtonText = MApplication.Translate("lo.cancel", "lo.cancel")
            }).ShowAsDialog();
        } else {
            Platform.ShowConfirmMessage(title, message, okHnd, cancelHnd, null);
        }
    }
    /// <summary>
    /// Activated from Yes Button, with No and Cancel available, with callback
    /// </summary>
    /// <param name="title"></param>
    /// <param name="message"></param>
    /// <param name="positiveCaption"></param>
    /// <param name="negativeCaption"></param>
    /// <param name="cancelCaption"></param>
    /// <param name="yesHnd"></param>
    /// <param name="noHnd"></param>
    /// <param name="cancelHnd"></param>
    /// <param name="additional"></param>
    public void ShowYesNoCancelMessage(
        string title,
        string message,
        string positiveCaption,
        string negativeCaption,
        string cancelCaption,
        MEventHandler yesHnd,
        MEventHandler noHnd,
        MEventHandler cancelHnd = null,
        object additional = null) {
        // In this overload a caption alone also makes a button visible. For example, a null noHnd
        // with negativeCaption "Later" shows that button with no handler behind it.
        Log.Logger.info("ShowYesNoCancelMessage with title: " + title + " message: " + message);
        if (yesHnd == null)
            yesHnd = new MEventHandler(null, null, null);
        if (noHnd == null) {
            if (cancelHnd == null)
                cancelHnd = new MEventHandler(null, null, null);
        }
        if(this.UIXStyleEnabled&&!this.UIXStyleForceLegacy) {
            new YesNoCancelDialogVM(new MessageDialogInfos {
                Title = title,
                Message = message,
                PositiveHnd = yesHnd,
                NegativeHnd = noHnd,
                CancelHnd = cancelHnd,
                Additional = additional,
                PositiveButtonText = positiveCaption,
                NegativeButtonText = negativeCaption,
                CancelButtonText = cancelCaption,
                PositiveButtonVisible = yesHnd != null,
                NegativeButtonVisible = negativeCaption != null || noHnd != null,
                CancelButtonVisible = cancelCaption != null||cancelHnd!=null
            }).ShowAsDialog();
        } else {
            Platform.ShowYesNoCancelMessage(title, message, positiveCaption, negativeCaption, cancelCaption, yesHnd, noHnd, cancelHnd, additional);
        }
    }

    public enum WorkProgressStatus {
        Idle = 0,
        Progress = 1,
        Done = 2
    }

    public virtual void LoadTask() { }

    public void ShowConfirmMessage(string title, string message, MEventHandler okHnd) {
        Log.Logger.info("ShowConfirmMessage with title: " + title + " message: " + message);
        // A cancel handler is created only when the caller gives an OK handler. A call with okHnd
        // null ends up with an empty OK handler and a null cancel handler.
        MEventHandler cancelHnd = null;
        if (okHnd != null)
            cancelHnd = new MEventHandler(null, null, null);
        if (null == okHnd)
            okHnd = new MEventHandler(null, null, null);
        if(this.UIXStyleEnabled&&!this.UIXStyleForceLegacy) {
            new YesNoCancelDialogVM(new MessageDialogInfos {
                Title = title,
                Message = message,
                PositiveHnd = okHnd, CancelHnd = cancelHnd,
                PositiveButtonText = MApplication.Translate("lo.ok", "lo.ok"),
                CancelButtonText = MApplication.Translate("lo.cancel", "lo.cancel")
            }).ShowAsDialog();
        } else {
            Platform.ShowConfirmMessage(title, message, okHnd, cancelHnd, null);
        }
    }

    /// <summary>
    /// The base version stops repeating audio alarms, so overrides should call it to keep that
    /// behavior.
    /// </summary>
    public virtual void OnShutDown(bool update) {
        Log.Logger.warn("Application is going to shutdown.");
        Log.Logger.warn("Stopping audio alarms.");
        Log.Logger.warn("Application is going to shutdown.");
        Platform.AudioManager.StopAlarmRepeat();

    }

    public void SetProgressMessage(string message, bool log = true) {
        // Null or empty messages are not logged, but they are still forwarded to the platform.
        if (!message.IsNullOrEmpty() && log) {
            Log.Logger.info("SetProgressMessage with message: " + message);
        }
        Platform.SetProgressMessage(message);
    }

    public void AddProgressMessage(string id, string message) {
        Platform.AddProgressMessage(id, message);
    }

    #region IDisposable
    /// <summary>
    /// Standard dispose pattern. Subclasses release resources by overriding Dispose(bool), and
    /// finalization is suppressed after Dispose runs.
    /// </summary>
    public void Dispose() {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
    protected virtual void Dispose(bool disposing) {
    }
    #endregion    

    /// <summary>
    /// On the UI thread the action runs at once. Otherwise it is wrapped in an event handler and
    /// queued through ExecuteEvent, returning EventResult.Canceled after the action runs.
    /// </summary>
    public void ExecuteInUI(Action a) {
        if(Platform.IsUIThread()) a(); else
            ExecuteEvent(new MEventHandler(eventArg => { a(); return EventResult.Canceled(); }));
    }

    /// <summary>
    /// this will execute the action after the current event processing
    /// is finished. This can be used to postpone the effect of async event processing.
    /// </summary>
    /// <param name="a"></param>
    /// <param name="eventKey"></param>
    public void PostponeExecuteInUI(Action a, string eventKey = null) {
        // Always queues the action, even when already on the UI thread, and tags the event with
        // eventKey as its EventType. A null action is tolerated.
        Platform.ExecuteEvent(new MEventHandler((e) => {
            if (a != null) a();
            return EventResult.Canceled();
        }, null, null) { EventType = eventKey });
    }

    public void PostponeExecuteBack(Action a, bool showActivityScreen = true) {
        MEventHandler hnd = null;
        // The action goes into the second handler delegate, unlike PostponeExecuteInUI, which uses
        // the first. By default the activity screen is shown while it runs.
        hnd = new MEventHandler(null, (e, abevent) => {
            a();
            return EventResult.Canceled();
        });
        hnd.ShowActivityScreen = showActivityScreen;
        Platform.ExecuteEvent(hnd);
    }


    public virtual void OnPhoneRinging() {
    }

    public virtual void OnCallEnd() {
    }

    /// <summary>
    /// Subclasses override this to use a different request channel; the default is gzip binary.
    /// </summary>
    public virtual ICommunicationChannel GetRequestChannel() {
        return new GZipBinaryCommunicationChannel();
    }

    /// <summary>
    /// Backslashes are escaped first so that the backslashes added for quotes are not doubled. For
    /// example, it's becomes it\'s. A null input gives null, which then concatenates as an empty
    /// string.
    /// </summary>
    private static string EscapeJsString(string value) {
        return value?.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\"", "\\\"");
    }

    // show android like alert.
    public void WebViewShowAlert(string title, string message, int durationMs) {
        // Only the current screen's web view is used here. The script runs in a started Task that
        // is not awaited, so exceptions from ExecuteScript are not observed by the caller.
        var browserHandler = MApplication.Instance.Platform.CurrentScreen.Proxy.WebViewHandler;
        // For example, title "Hi", message "Saved" and 3000 produce
        // javascript:activityIndicator.toast('Hi', 'Saved', 3000).
        var toastMessage = "javascript:activityIndicator.toast('" + EscapeJsString(title) + "', '" + EscapeJsString(message) + "', " + durationMs.ToString() + ")";
        var executor = new Task(() => browserHandler.ExecuteScript(toastMessage));
        executor.Start();
    }

    /// <summary>
    /// play a simple beep over the WebView
    /// </summary>
    /// <param name="frequency"></param>
    /// <param name="duration"></param>
    /// <param name="volume"></param>
    /// <param name="type"></param>
    public void WebViewPlayBeep(int frequency = 1000, int duration = 150, int volume = 90, string type = "sine") {
        // The main menu screen's web view is preferred, with the current screen as the fallback.
        var browserHandler = (MApplication.Instance.Platform.NavigationHandler.ScreenStack.MainMenu ?? MApplication.Instance.Platform.CurrentScreen).Proxy.WebViewHandler;
        // The script's argument order differs from the parameter order. The defaults produce
        // javascript:activityIndicator.playBeep(1000,90,"sine",150), that is frequency, volume,
        // type, duration.
        var toastMessage = "javascript:activityIndicator.playBeep(" + frequency + ',' + volume + ",\"" + EscapeJsString(type) + "\"," + duration + ')';
        var executor = new Task(() => browserHandler.ExecuteScript(toastMessage));
        executor.Start();
    }

    public void WebViewPlayAudio(string fileUrlpath) {
            // Uses the same screen choice as WebViewPlayBeep. The path is escaped and
            // single-quoted in the script.
            var browserHandler = (MApplication.Instance.Platform.NavigationHandler.ScreenStack.MainMenu ?? MApplication.Instance.Platform.CurrentScreen).Proxy.WebViewHandler;

            var toastMessage = "javascript:activityIndicator.startAudio('" + EscapeJsString(fileUrlpath) + "')";

            var executor = new Task(() => browserHandler.ExecuteScript(toastMessage));
            executor.Start();
    }

    public virtual bool DisableAutocorrection {
        get { return _disableAutocorrection; }
        set { _disableAutocorrection = value; }
    }
    /// <summary>
    /// Its private setter means this can only change through SetCustomBGColor.
    /// </summary>
    public bool UseCustomBGColor {
        get { return _useCustomBGColor; }
        private set { _useCustomBGColor = value; }
    }
    /// <summary>
    /// Setting the color alone does not refresh the background; SetCustomBGColor triggers the
    /// refresh.
    /// </summary>
    public (int R, int G, int B) CustomColor {
        get { return _customColor; }
        set { _customColor = value; }
    }

    /// <summary>
    /// The platform background is refreshed on every call, even when the flag does not change.
    /// </summary>
    public void SetCustomBGColor(         
        bool enable) {
        UseCustomBGColor = enable;
        Instance.Platform.UpdateBackgroundComponent();
	}
    private bool _disableAutocorrection;
    private bool _useCustomBGColor;
    private (int R, int G, int B) _customColor;

    public bool IsPhoneCallActive() {
        return Platform.IsPhoneCallActive();
    }

    public virtual bool IsMuteOnPhoneCall() { return false; }

    public virtual bool StorePhotoAlsoToGallery() { return false; }

    /// <summary>
    /// Init-only property, assigned once in the constructor from ServiceContainer2.Configure.
    /// </summary>
    public IServiceContainer ServiceContainer { get; init; }

    /// <summary>
    /// A plugin type without a plugin attribute is skipped silently. Otherwise it is registered
    /// under the attribute's Name, resolved at once, and initialized if it implements
    /// IPluginInitilization. This needs Instance and its ServiceContainer to exist already.
    /// </summary>
    public static void RegisterPlugin<TPlugin>() where TPlugin : IPlugin {
        var attr = PluginUtility.FindPluginAttribute<TPlugin>();
        if (attr == null)
            return;
        var serviceName = attr.Name;
        Instance.ServiceContainer.Register<IPlugin, TPlugin>(serviceName);
        IPluginInitilization initialization = Instance.ServiceContainer.Get<IPlugin>(serviceName) as IPluginInitilization;

        if(initialization != null)
            initialization.Initialize();
    }
}
