/*
 * Base view model for screens and dialogs. It holds property-change notifications until
 * NotifyKnockoutReady runs, then replays them. It counts the XScreen views attached through
 * RegisterView and disposes itself when UnRegisterView removes the last one. It keeps the back
 * command's visibility in step with the navigation screen stack, which the constructor subscribes
 * to and Dispose unsubscribes from. It also opens picker and date dialogs that write the chosen
 * value back through a binding resolved from a property path on this model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase.Communication;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.HtmlBinding;
using EvviRel.AppBase.HtmlBinding.Converters;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.UIXView.Elements.Composed;
using EvviRel.AppBase.UIXView.KOBinding.KOItems;
using EvviRel.AppBase.UIXView.Renderers.standard;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.ViewModel;
using EvviRel.AppBase.WebView;
using Newtonsoft.Json;
using AppBase.Gui.Command;
using AppBase.Utils;
using Newtonsoft.Json.Linq;

namespace EvviRel.AppBase.X
{
    public abstract class XViewModel : BindableBase, IDisposable
    {
        /// <summary>
        /// Backing list for Menus; AddMenuElement, RemoveMenuElement, ClearMenu and SetMenuStyle
        /// all work on this same instance.
        /// </summary>
        readonly  List<MMenuCommand> _Menus = [];

        RelayCommand _ToggleMenu;

        RelayCommand _BackCommand;

        RelayCommand _ShowMore;

        string _Language;

        bool? _IsContext;

        bool _Disposed;

        bool _dummy;
        List<XScreen> _RegisteredViews = [];
        /// <summary>
        /// Set when the field is initialised, before the constructor body runs: 2 when a platform
        /// exists and reports a phone, otherwise 3, including when Platform is null.
        /// </summary>
        int _MaxMenusElement = MApplication.Instance.Platform != null && MApplication.Instance.Platform.IsPhone() ? 2 : 3;
        Action _OnKnockoutReady;
        protected bool _KnockoutReady;
        /// <summary>
        /// Property names raised before the ready flag is set, kept in call order and possibly
        /// repeated or null; the list also serves as the lock that guards _KnockoutReady.
        /// </summary>
        List<string> _queuedNotifications = [];

        public string Language
        {
            get => _Language;
            set
            {
                // The value is stored first, so LanguageChanged sees it. A null language skips
                // LanguageChanged but still raises the notification.
                _Language = value;
                
                if (_Language != null ) LanguageChanged(_Language);
                
                OnPropertyChanged(nameof(Language));
            }
        }
        
        public bool? IsContext
        {
            get => _IsContext;
            set => _IsContext = value;
        }

        public bool dummy
        {
            get => _dummy;
            set => _dummy = value;
        }

        public RelayCommand ToggleMenu
        {
            get => _ToggleMenu;
            protected set => _ToggleMenu = value;
        }

        public RelayCommand BackCommand
        {
            get => _BackCommand;
            protected set => _BackCommand = value;
        }

        public RelayCommand ShowMore
        {
            get => _ShowMore;
            protected set => _ShowMore = value;
        }

        [Newtonsoft.Json.JsonIgnore]
        public Action OnKnockoutReady
        {
            get => _OnKnockoutReady;
            set => _OnKnockoutReady = value;
        }
        
        /// <summary>
        /// Sets the flag and replays each queued name once, in first-queued order. For example,
        /// ["Language", "Menus", "Language"] replays Language then Menus. The nested
        /// OnPropertyChanged calls take the same lock again, which Monitor allows on one thread,
        /// and now reach the base because the flag is already true. The OnKnockoutReady callback
        /// also runs while the lock is held.
        /// </summary>
        public virtual void NotifyKnockoutReady()
        {
            lock (_queuedNotifications)
            {
                _KnockoutReady = true;
                
                foreach (var n in _queuedNotifications.Distinct())
                {
                    OnPropertyChanged(n);
                }

                if(OnKnockoutReady != null) OnKnockoutReady();
            }
        }

        /// <summary>
        /// Before ready, the name is only queued and nothing is raised. After ready, the base
        /// notification is raised outside the lock.
        /// </summary>
        public override void OnPropertyChanged(string propertyName=null)
        {
            lock (_queuedNotifications)
            {
                if (!_KnockoutReady)
                {
                    _queuedNotifications.Add(propertyName);
                    return;
                }
            }
            base.OnPropertyChanged(propertyName);
        }

        public List<MMenuCommand> Menus => _Menus;

        public int MaxMenusElement
        {
            get => _MaxMenusElement;
            set => _MaxMenusElement = value;
        }

        public XViewModel()
        {
            ToggleMenu = new RelayCommand(OnToggleMainMenuVisibility);

            BackCommand = new RelayCommand(OnBack);

            ShowMore = new RelayCommand(OnShowMore);

            // Without a platform there is no subscription; Dispose repeats the same null check
            // before unsubscribing.
            if (MApplication.Instance.Platform != null)
            {
                MApplication.Instance.Platform.NavigationHandler.ScreenStack.Changed += OnScreenStackChanged;
            }
        }

        public void OpenLoMobiscrollDialog(string propertyPath, string parameters)
        {
            // A path that resolves to nothing, or to a binding that is not a PropertyBind, is
            // logged and opens no dialog.
            PropertyBind propertyBind = SyntaxResolver.ResolveBindings(propertyPath, this) as PropertyBind;

            if (propertyBind == null)
            {
                Logger.error("Error during click event in OpenLoMobiscrollDialog. (Property `"+propertyPath+"` not found)");
                return;
            }

            ModelDialogWrapper modelDialogWrapper = null;

            // On Windows, a model that provides dialog menu commands is itself shown in a dialog.
            // That wrapper is captured here, before this dialog is hidden and the picker shown, so
            // the dismiss callback can navigate back to it.
            if (MApplication.Instance.Platform.ApplicationType == ApplicationType.AppTypeWin && this is IXDialogMenuCommandProvider)
            {
                modelDialogWrapper = XApplication.Instance.GetLastDialogWrapper();
            }

            LoMobiscrollDialog model = new LoMobiscrollDialog(propertyBind, parameters)
            {
                OnEventCallBack = a => propertyBind.SetValue(a != null ? a.ToString() : null), 
                OnDismissDialogCallBack = () =>
                {
                    if (MApplication.Instance.Platform.ApplicationType == ApplicationType.AppTypeWin && modelDialogWrapper != null)
                    {
                        MApplication.Instance.PostponeExecuteInUI(() => XApplication.Instance.NavigateToDialog(modelDialogWrapper.GetDialog(), modelDialogWrapper.GetModel()), null);
                    }
                }
            };

            var XDialog = new XDialog(MApplication.Instance.Platform.CreateWebViewDialogProxy("DialogHost.html", model, new WebViewHandler(model)), model)
            {
                Type = DialogType.Mobiscroll
            };

            if (MApplication.Instance.Platform.ApplicationType == ApplicationType.AppTypeWin && this is IXDialogMenuCommandProvider)
            {
                XApplication.Instance.HideDialogWithoutDispose(this);
            }

            XApplication.Instance.NavigateToDialog(XDialog, model);
        }

        public void LaunchDateTimeEditor(string propertyPath, string parameters)
        {
            // Unlike the Mobiscroll dialog, empty parameters or an unresolved binding return
            // silently without a log entry.
            if (parameters.IsNullOrEmpty()) return;

            var propertyBind = SyntaxResolver.ResolveBindings(propertyPath, this) as PropertyBind;
            if (propertyBind == null) return;

            var editDateDialog = new EditDateDialog(propertyBind, parameters);
            editDateDialog.OnCallBackEntrySelected = a => propertyBind.SetValue(a.ToString());

            // The native picker is tried first when enabled. A successful call returns early; an
            // exception is logged and execution falls through to the web view DateEditor.html
            // dialog.
            if (MApplication.Instance.Platform.EnableNativeCodeDatePickerIfImplemented)
            {
                try
                {
                    MApplication.Instance.Platform.ShowPicker(editDateDialog);
                    return;
                }
                catch (Exception e)
                {
                    Logger.error(e);
                    Logger.info("Falling back to system editor because of exception on picker: " + e.Message);
                }
            }

            XDialog dc = new XDialog(MApplication.Instance.Platform.CreateWebViewDialogProxy("DateEditor.html", editDateDialog, new WebViewHandler(editDateDialog)), editDateDialog);
            XApplication.Instance.NavigateToDialog(dc, editDateDialog);
        }

        public void OpenVirtualKeyboard(object o)
        {
            // The argument is ignored; the platform call is queued to run on the UI thread.
            MApplication.Instance.PostponeExecuteInUI(MApplication.Instance.Platform.OpenVirtualKeyboard, null);
        }

        public void CloseVirtualKeyboard(object o)
        {
            MApplication.Instance.PostponeExecuteInUI(MApplication.Instance.Platform.CloseVirtualKeyboard, null);
        }

        public void OpenExternalUrl(string url)
        {
            if (url != null)
            {
                MApplication.Instance.Platform.OpenUrlInBrowser(url);
            }
        }

        protected virtual void OnScreenStackChanged(object sender, EventArgs e)
        {
            // All four conditions must hold. For example, with UIXStyleEnabled false and two
            // registered views the button stays hidden. With one registered view that is the
            // current screen, a stack of 2 and BackVisibility true, it is shown.
            BackCommand.IsVisible =
                (MApplication.Instance.UIXStyleEnabled || RegisteredViews.Count == 1) &&
                MApplication.Instance.Platform.CurrentScreen == RegisteredViews.LastOrDefault() &&
                MApplication.Instance.Platform.NavigationHandler.ScreenStack.Count > 1 &&
                MApplication.Instance.Platform.NavigationHandler.ScreenStack.BackVisibility;
        }

        // Clicked Back Button and is not overwritten by ViewModel
        protected virtual void OnBack(object userData)
        {
            // Navigation is queued on the UI thread rather than run inside the command handler.
            MApplication.Instance.PostponeExecuteInUI(() => XApplication.Instance.BackToPreviousScreen(), null);
        }

        /// <summary>
        /// The back step of a screen of this model. A model that overrides it is a context screen
        /// (XScreen.IsContext looks for the override).
        /// </summary>
        public virtual void DoBack(XScreen screen)
        {
            // Passes the screen through as the command's userData, so an OnBack override receives
            // it.
            OnBack(screen);
        }

        protected virtual void OnShowMore(object userData)
        {

        }

        protected virtual void OnToggleMainMenuVisibility(object userData)
        {
            XApplication.Instance.ToggleMainMenuVisibility();
        }

        // ReSharper disable once UnusedParameter.Global
        public virtual void WillActivate(XScreen screen, ActivationDirection direction)
        {

        }

        public virtual void Activated(XScreen screen, ActivationDirection direction)
        {

        }

        public virtual bool Deactivating(XScreen screen)
        {
            // The base model always answers true.
            return true;
        }

        public virtual void Deactivated(XScreen screen)
        {

        }

        /// <summary>
        /// Screens this model is attached to, in registration order; LastOrDefault is compared with
        /// the current screen in OnScreenStackChanged.
        /// </summary>
        protected List<XScreen> RegisteredViews => _RegisteredViews;

        public virtual void Log(string indent)
        {
            
        }

        public int RegisteredViewCount => _RegisteredViews?.Count ?? 0;
        
        /// <summary>
        /// Used to find out on if a view is still open or was navigated away
        /// Example XScreenB should know if it is null because the view was closed or an 
        /// other view model was connected to it.
        /// </summary>
        public void RegisterView(XScreen view)
        {
            // ignore 
            if (_RegisteredViews.IndexOf(view) >= 0)
                return;

            _RegisteredViews.Add(view);
        }

        /// <summary>
        /// When the list becomes empty the model disposes itself. That also happens if the view was
        /// never registered and the list was already empty, so callers must not use the model after
        /// the last view leaves.
        /// </summary>
        public void UnRegisterView(XScreen view)
        {
            _RegisteredViews.Remove(view);
            if (_RegisteredViews.Count == 0)
            {
                Logger.info($"Model: {ToString()} ({GetType()}) view was unregistered");
                Dispose();
                return;
            }

            // The remaining views are only logged; any exception while listing them is swallowed
            // so that unregistering still completes.
            try
            {
                Logger.info($"Model: {ToString()} ({GetType()}) view {view.GetType()} was unregistered, but these are still alive:");

                foreach (var XScreen in _RegisteredViews)
                {
                    Logger.info($"  View: {XScreen.GetType()} {XScreen?.StackMarker ?? "<unknown>"}  Model: {XScreen?.Model.ToString()}");
                }
            }
            catch
            {
                // Enumerator object could be changed while processing
            }

         }

        public virtual void AssignMenuCommands(XScreen xcs)
        {

        }

        public virtual void SetMenuStyle()
        {
            // The base style marks every current menu command as Secondary; later additions are
            // not restyled.
            foreach (var menuCommand in this.Menus)
            {
                menuCommand.Style = CommandStyle.Secondary;
            }
        }

        public void AddMenuElement(MMenuCommand item)
        {
            Menus.Add(item);
        }

        public void RemoveMenuElement(MMenuCommand item)
        {
            Menus.Remove(item);
        }

        public void ClearMenu()
        {
            Menus.Clear();
        }

        public virtual void LanguageChanged(string language)
        {
            Logger.info("LanguageChanged to "+language);
        }

        /// <summary>
        /// The finalizer path passes false, so ClearRegistrations is skipped there.
        /// </summary>
        ~XViewModel()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        
        /// <summary>
        /// The unsubscribe runs on every call, outside the _Disposed guard, so repeated disposes or
        /// the finalizer detach the handler again. ClearRegistrations runs only once, and only from
        /// an explicit Dispose.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (MApplication.Instance.Platform != null)
            {
                MApplication.Instance.Platform.NavigationHandler.ScreenStack.Changed -= OnScreenStackChanged;
            }
            if (!_Disposed)
            {
                if (disposing)
                {
                    this.ClearRegistrations();
                }
            
                _Disposed = true;
            }
        }
    }

    /// <summary>
    /// Exception type that carries only a message.
    /// </summary>
    public class XViewModelException : Exception
    {
        public XViewModelException(string message) : base(message)
        {

        }
    }
}
