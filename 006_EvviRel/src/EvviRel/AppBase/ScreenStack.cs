/*
 * Keeps the app's screens as an ordered stack (root first, visible screen last), together with the
 * open dialogs and an optional main menu, and reports every change to registered listeners and to
 * weak-event subscribers. Every navigation method first lets the top screen's deactivation
 * validator decide, through ConfirmBack2 or the awaitable Confirm2Back, and only then runs a
 * callback that does the work. That callback pops screens from the top one at a time: each must
 * accept Deactivating, is remembered weakly for later disposal, and then gets Deactivated, and
 * popping stops at the first refusal. Removed and added screens are reported through
 * NotifyScreenRemoved and NotifyScreenAdded. Removed screens are disposed only when
 * DisposePendingScreens is called, and most navigations schedule a delayed background dump of the
 * stack through DoGC.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Proxy;
using EvviRel.AppBase.WeakEvents;
using EvviRel.AppBase.X;
using System.Threading.Tasks;
using EvviRel.AppBase.Communication.Exceptions;

namespace EvviRel.AppBase {
    /// <summary>
    /// Stack of screens and dialogs.
    /// </summary>
    public class ScreenStack : BindableBase {
#region Overrides

        /// <summary>
        /// Backing field for MainMenu. The setter goes through SetMenuScreen, so listeners hear of
        /// every swap and the old menu gets disposed.
        /// </summary>
        private XMenuScreen _MainMenu;
        public XMenuScreen MainMenu {
            get { return _MainMenu; }
            set { SetMenuScreen(value); }
        }

        /// <summary>
        /// Navigation order: index 0 is the root and the last entry is the visible screen. Every
        /// path pushes to and pops from the end.
        /// </summary>
        private readonly List<XScreen> _backStack = new List<XScreen>();
        /// <summary>
        /// Open dialogs in the order they were shown. ResumePendingDialog re-shows the last one.
        /// </summary>
        private readonly List<XDialog> _dialogs = new List<XDialog>();
        /// <summary>
        /// Screens taken off the stack, held only weakly so they can still be collected.
        /// DisposePendingScreens disposes the ones still alive and then empties this list.
        /// </summary>
        private readonly List<WeakReference> _disposalVector = new List<WeakReference>();
        /// <summary>
        /// Notified synchronously, in registration order, before the weak events are raised.
        /// </summary>
        private List<IScreenStackListener> _listeners = new List<IScreenStackListener>();
        /// <summary>
        /// Raised after screens are added or removed. Subscribers are held through SmartWeakEvent
        /// and reached via the Changed event.
        /// </summary>
        protected SmartWeakEvent<EventArgs> _WEChanged = new SmartWeakEvent<EventArgs>();
        /// <summary>
        /// Raised after a dialog is shown or closed, and also when ResumePendingDialog re-shows
        /// one.
        /// </summary>
        protected SmartWeakEvent<EventArgs> _DialogChanged = new SmartWeakEvent<EventArgs>();

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Removing the listener first keeps each instance in the list once and moves it to the end
        /// of the notify order. Attach is still called again for a listener that was already
        /// registered.
        /// </summary>
        public void AddScreenStackListener(IScreenStackListener value) {
            _listeners.RemoveAll(a => a == value);
            _listeners.Add(value);
            value.Attach(this);
        }

        /// <summary>
        /// Detach is called only for a listener that was registered. Unknown listeners are ignored.
        /// </summary>
        public void RemoveScreenStackListener(IScreenStackListener value) {
            var obj = _listeners.FirstOrDefault(a => a == value);
            if (obj != null) {
                _listeners.Remove(obj);
                obj.Detach(this);
            }
        }

        public event EventHandler<EventArgs> Changed {
            add { _WEChanged.Add(value); }
            remove { _WEChanged.Remove(value); }
        }

        public event EventHandler<EventArgs> DialogChanged {
            add { _DialogChanged.Add(value); }
            remove { _DialogChanged.Remove(value); }
        }

        /// <summary>
        /// Derived from Count, so Count 2 gives true and Count 1 gives false. The setter ignores
        /// any value, so bindings can only read it meaningfully.
        /// </summary>
        public virtual bool BackVisibility {
            get { return Count > 1; }
            set { }
        }

        public int Count => _backStack.Count;

        public XScreen this[int index] => _backStack[index];

        /// <summary>
        /// Returns null on an empty stack instead of throwing. The navigation methods rely on this
        /// to skip validation.
        /// </summary>
        public XScreen Last => _backStack.Count == 0 ? null : _backStack[_backStack.Count - 1];

        /// <summary>
        /// Pops from the top down, asking each screen's Deactivating first. If one refuses, only
        /// the screens removed so far are reported, and that screen and those below it stay. Only
        /// when all accept is the full list reported and the stack dump scheduled.
        /// </summary>
        public void ClearScreenList() {
            // A copy is needed because _backStack is changed inside the loop.
            var list = new List<XScreen>(_backStack);
            list.Reverse(); //in Stackreihenfolge würde eine Überreferenz auf dem letzten Controller liegenbleiben
            var removed = new List<XScreen>();
            foreach (var s in list)
                if (s.Deactivating()) {
                    _disposalVector.Add(new WeakReference(s));
                    _backStack.Remove(s);
                    removed.Add(s);
                    s.Deactivated();
                }
                else {
                    NotifyScreenRemoved(removed);
                    return;
                }
            _backStack.Clear();
            NotifyScreenRemoved(list);
            DoGC();
        }

        /// <summary>
        /// Show a screen on this stack.
        /// Unless navigating back, the current screen is validated first.
        /// </summary>
        public virtual void SetScreen(XScreen screen, NavigationType type) {
            // The navigation itself. It runs at once for an empty stack or NavigationType.Back,
            // otherwise only after the current screen's validator allows it.
            ConfirmBack confirmBack = () => {
                Log.Logger.info("SetScreen: " + screen.GetHashCode() + " " + screen.StackMarker);
                switch (type) {
                    // Set replaces the whole stack. If any screen refuses Deactivating, the lambda
                    // returns before the new screen is pushed, and the finally block still reports
                    // the screens already popped.
                    case NavigationType.Set:
                        var notUsed = new List<XScreen>();
                        try {
                            var list = new List<XScreen>(_backStack);
                            list.Reverse();
                            foreach (var s in list) {
                                // cancel navigation when screen does not accept
                                if (!s.Deactivating())
                                    return;
                                _disposalVector.Add(new WeakReference(s));
                                notUsed.Add(s);
                                _backStack.Remove(s);
                                s.Deactivated();
                            }
                        }
                        finally {
                            NotifyScreenRemoved(notUsed);
                        }
                        // The new screen gets WillActivate, is pushed, listeners are told, and
                        // only then does it get Activated. This way listeners already see it on
                        // the stack when Activated runs.
                        screen.WillActivate(ActivationDirection.Forward);
                        _backStack.Add(screen);
                        NotifyScreenAdded(new List<XScreen>() { screen });
                        DoGC();
                        screen.Activated(ActivationDirection.Forward);
                        break;
                    // Substitute swaps only the top: stack [A,B] with new screen C becomes [A,C].
                    // If B refuses Deactivating nothing changes, and on an empty stack C is simply
                    // pushed.
                    case NavigationType.Substitute:
                        if (_backStack.Count >= 1) {
                            var last = _backStack[_backStack.Count - 1];
                            // cancel navigation when screen does not accept
                            if (!last.Deactivating())
                                return;
                            _disposalVector.Add(new WeakReference(last));
                            _backStack.RemoveAt(_backStack.Count - 1);
                            NotifyScreenRemoved(new List<XScreen>() { last });
                            last.Deactivated();
                        }
                        screen.WillActivate(ActivationDirection.Forward);
                        _backStack.Add(screen);
                        NotifyScreenAdded(new List<XScreen>() { screen });
                        DoGC();
                        screen.Activated(ActivationDirection.Forward);
                        break;
                    // Back only pushes the given screen on top and removes nothing. It is also the
                    // one type that bypasses validation in the check below.
                    case NavigationType.Back:
                        screen.WillActivate(ActivationDirection.Forward);
                        _backStack.Add(screen);
                        NotifyScreenAdded(new List<XScreen>() { screen });
                        DoGC();
                        screen.Activated(ActivationDirection.Forward);
                        break;
                    default:
                        // Thrown when the callback runs, which may be only after a confirmation
                        // message has been answered.
                        throw new ArgumentOutOfRangeException("type");

                }
            };
            // When there is no top screen, there is nothing to validate.
            if (Last == null || type == NavigationType.Back) {
                confirmBack();
                return;
            }
            ConfirmBack2(Last, confirmBack);
        }

        /// <summary>
        /// Screens already collected are skipped. The list is cleared afterwards, so each entry is
        /// disposed at most once.
        /// </summary>
        public void DisposePendingScreens() {
            foreach (var reference in _disposalVector) {
                if (reference.IsAlive) {
                    ((MAbstractScreen)reference.Target).Dispose();
                }
            }
            _disposalVector.Clear();
        }

        /// <summary>
        /// Validates the top screen and then pops exactly one screen through _Back.
        /// </summary>
        public virtual void Back() {
            ConfirmBack2(Last, _Back);
        }

        /// <summary>
        /// Pops every screen above the lowest one whose Identifier equals screenID. For example,
        /// [A,B,C,D] with B's id pops D, then C, leaving [A,B], and B then gets WillActivate and
        /// Activated with Back unless notifyActivation is false. With no match, nothing is popped.
        /// </summary>
        public void Back(string screenID, bool notifyActivation = true) {
            ConfirmBack2(Last, () => {
                Log.Logger.info("Back: " + screenID);
                try {
                    var hasLast = true;
                    for (var i = 0; i < _backStack.Count; i++) {
                        // hasLast turns false only when the match is the top screen. Then nothing
                        // is popped and the top is not reactivated.
                        if (i == _backStack.Count - 1)
                            hasLast = false;
                        // we found our screen
                        if (_backStack[i].Identifier == screenID) {
                            var backList = new List<XScreen>();
                            try {
                                // remove all other screens
                                while (_backStack.Count > i + 1) {
                                    var backStackLast = _backStack[_backStack.Count - 1];
                                    // cancel navigation when screen does not accept
                                    if (!backStackLast.Deactivating())
                                        return;
                                    _disposalVector.Add(new WeakReference(backStackLast));
                                    _backStack.RemoveAt(_backStack.Count - 1);
                                    backStackLast.Deactivated();
                                    backList.Add(backStackLast);
                                }
                            }
                            finally {
                                NotifyScreenRemoved(backList);
                            }
                            // reactivate backstack.Last if not hasLast
                            if (!hasLast || !notifyActivation)
                                return;
                            var backStackLast2 = _backStack[_backStack.Count - 1];
                            backStackLast2.WillActivate(ActivationDirection.Back);
                            backStackLast2.Activated(ActivationDirection.Back);
                            return;
                        }
                    }
                }
                finally {
                    // Runs on every exit path, including no match and refusal, so a stack dump is
                    // always scheduled.
                    DoGC();
                }
            });
        }

        /// <summary>
        /// Goes back to the nearest screen carrying marker, optionally skipping the current screen
        /// or falling back to the root. doValidation is handed on to BackToIndexAsync.
        /// </summary>
        public void BackToMarker(string marker, bool notifyActivation = true, Action onBackCompleted = null, bool doValidation = true,
            bool skipCurrent = false, bool backRootIfNotFound = false) {
            int i;
            // The search runs from the top (below the current screen with skipCurrent), so the
            // nearest screen with this marker wins. If there is no match, i ends at -1 and nothing
            // happens, or the stack goes back to its root with backRootIfNotFound.
            for (i = _backStack.Count - (skipCurrent ? 2 : 1); i >= 0; i--) {
                if (_backStack[i].StackMarker == marker) {
                    break;
                }
            }
            if (i < 0 && backRootIfNotFound) {
                i = 0;
            }
            if (i >= 0) {
                // Blocks until the async navigation finishes. The AggregateException from Wait is
                // unwrapped so callers get the inner exception, such as the SilentException thrown
                // when the user cancels a confirmation.
                try {
                    BackToIndexAsync(i, notifyActivation, onBackCompleted, doValidation).Wait();
                }
                catch (AggregateException e) {
                    throw e.InnerException;
                }
            }
        }


        /// <summary>
        /// Looks for the screen whose Model is the same reference as model. By default it takes the
        /// lowest match scanning upward; with lastInstack it takes the highest match scanning
        /// downward.
        /// </summary>
        public void BackToScreenModel(XViewModel model, bool notifyActivation = true, Action onBackCompleted = null,
            bool doValidation = true, bool lastInstack = false, bool skipCurrent = false) {
            int i = 0;
            // With skipCurrent the current (top) screen is left out of the search.
            int count = _backStack.Count - (skipCurrent ? 1 : 0);
            if (!lastInstack) {
                // Without a match, i ends at count, and no screen is removed by the call below.
                while (i < count && _backStack[i].Model != model) {
                    i++;
                }

            }
            else {
                // Downward search. Without a match, i ends at -1 and the method does nothing.
                i = count - 1;
                while (i >= 0) {
                    if (_backStack[i].Model == model) {
                        break;
                    }

                    i--;
                }
            }
            if (i >= 0) {
                try {
                    BackToIndexAsync(i, notifyActivation, onBackCompleted, doValidation).Wait();
                }
                catch (AggregateException e) {
                    throw e.InnerException;
                }
            }
        }

        /// <summary>
        /// Go back until the given index.
        /// So Index==0 keeps only the root screen on the stack.
        /// (_backStack.Count==1)
        /// </summary>
        protected async Task BackToIndexAsync(int index, bool notifyActivation = true, Action onBackCompleted = null, bool doValidation = true) {
                // Pops down to index and reactivates the new top. Example: Count 5 with index 1
                // pops the screens at 4, 3 and 2, leaving two screens, and the screen at index 1
                // then gets WillActivate and Activated with Back.
                ConfirmBack confirmBack = () => {
                    Log.Logger.info("BackToIndex: " + index);
                    try {
                        // nothing to back on
                        if (index >= _backStack.Count)
                            return;

                        // hasLast is false when index is already the top. Then nothing is popped
                        // and nothing is reactivated, but onBackCompleted still runs.
                        var hasLast = true;
                        if (index == _backStack.Count - 1)
                            hasLast = false;

                        var list = new List<XScreen>();
                        try {
                            // wir behalten mindestens ein Screen auf dem Stack
                            while (_backStack.Count > index + 1) {
                                // Each screen is removed only after it accepts Deactivating, so a
                                // refusal leaves it and everything below it in place.
                                var last = _backStack[_backStack.Count - 1];
                                // cancel navigation when screen does not accept
                                if (!last.Deactivating())
                                    return;
                                _disposalVector.Add(new WeakReference(last));
                                list.Add(last);
                                _backStack.RemoveAt(_backStack.Count - 1);
                                last.Deactivated();
                            }
                        }
                        finally {
                            NotifyScreenRemoved(list);
                        }

                        // reactivate backstack.Last if not hasLast
                        if (hasLast && notifyActivation) {
                            var backStackLast2 = _backStack[_backStack.Count - 1];
                            backStackLast2.WillActivate(ActivationDirection.Back);
                            backStackLast2.Activated(ActivationDirection.Back);
                        }
                        // Reached only if no screen refused Deactivating, because a refusal
                        // returns earlier and skips this callback.
                        if (onBackCompleted != null)
                            onBackCompleted();
                    }
                    finally {
                        DoGC();
                    }
                };
                // Validation runs only when something would be popped and doValidation is set. A
                // cancel inside Confirm2Back throws SilentException, which surfaces through the
                // awaited task.
                if (_backStack.Count > 0 && _backStack.Count - 1 != index && doValidation)
                    await Confirm2Back(Last, confirmBack);
                else
                    confirmBack();
        }

        /// <summary>
        /// Returns null for an empty stack and for a top screen without a model.
        /// </summary>
        public XViewModel LastViewModel {
            get {
                var backStack = _backStack;
                if (backStack == null) return null;
                var screen = backStack.LastOrDefault();
                return screen == null ? null : screen.Model;
            }
        }

        /// <summary>
        /// Linear scan with string equality, so null matches a screen whose Identifier is null.
        /// </summary>
        public bool ContainsScreenId(string screenID) {
            return _backStack.Any(a => a.Identifier == screenID);
        }

        public bool ContainsScreenMarker(string marker) {
            return _backStack.Any(a => a.StackMarker == marker);
        }

        /// <summary>
        /// Setting the same instance does nothing. The old menu is cleared from the field before
        /// listeners get MenuRemoved, and it is disposed afterwards. MenuAdded is sent only for a
        /// non-null new menu.
        /// </summary>
        private void SetMenuScreen(XMenuScreen value) {
            if (_MainMenu == value) return;
            if (_MainMenu != null) {
                var menu = _MainMenu;
                _MainMenu = null;
                DetachMenu();
                menu.Dispose();
            }
            _MainMenu = value;
            if (_MainMenu != null)
                AttachMenu(value);
        }

        /// <summary>
        /// Tells every listener, in registration order, that this menu is now attached.
        /// </summary>
        private void AttachMenu(IXMenuScreen a) {
            foreach (var s in _listeners)
                s.MenuAdded(this, a);
        }

        /// <summary>
        /// Listeners get no menu argument, only the stack whose menu went away.
        /// </summary>
        private void DetachMenu() {
            foreach (var s in _listeners)
                s.MenuRemoved(this);
        }

        #region Notify

        // ScreenAdded
        protected virtual void NotifyScreenAdded(List<XScreen> screen) {
            OnPropertyChanged("BackVisibility");

                foreach (var s in _listeners)
                    s.ScreenAdded(this, screen);
                _WEChanged.Raise(this, EventArgs.Empty, false);
        }

        // ScreenRemoved
        protected virtual void NotifyScreenRemoved(List<XScreen> screen) {
            // An empty list raises nothing. A navigation refused at its first screen therefore
            // produces no events.
            if (!screen.Any())
                return;
            OnPropertyChanged("BackVisibility");

            foreach (var s in _listeners)
                s.ScreenRemoved(this, screen);
            _WEChanged.Raise(this, EventArgs.Empty, false);
        }

        #endregion

        #region 3_Dialog References

        /// <summary>
        /// Holds a Reference to all Dialogs which have been opened at least once, so they wont be Garbage collected.
        /// </summary>
        public List<XDialog> Dialogs => _dialogs;

        /// <summary>
        /// The dialog stays referenced in _dialogs until CloseDialog removes it, and all listeners
        /// are told to show it.
        /// </summary>
        public void ShowDialog(XDialog dlg) {
            _dialogs.Add(dlg);
            NotifyShowDialog(dlg);
        }

        #endregion

        #region Notify Dialog

        /// <summary>
        /// Listeners are told before DialogChanged fires, as with screen changes.
        /// </summary>
        protected virtual void NotifyShowDialog(XDialog dlg) {
            foreach (var s in _listeners)
                s.ShowDialog(this, dlg);
            _DialogChanged.Raise(this, EventArgs.Empty, false);
        }

        protected virtual void NotifyCloseDialog(XDialog dlg) {
            foreach (var s in _listeners)
                s.CloseDialog(this, dlg);
            _DialogChanged.Raise(this, EventArgs.Empty, false);
        }

        /// <summary>
        /// List.Remove drops only the first matching entry. Listeners and DialogChanged are
        /// notified even when the dialog was not in the list.
        /// </summary>
        public void CloseDialog(XDialog dlg) {
            _dialogs.Remove(dlg);
            NotifyCloseDialog(dlg);
        }

        /// <summary>
        /// Hack für Orientierungswechsel (iPhone)
        /// </summary>
        public void ResumePendingDialog() {
            // Re-sends the show notification for the most recently shown dialog still open,
            // without adding it again. If no dialog is open, nothing happens.
            XDialog dialog = _dialogs.LastOrDefault();
            if (dialog != null) {
                NotifyShowDialog(dialog);
            }
        }

        #endregion

        #region Notify Invalidate

        /// <summary>
        /// Only listeners are told. Neither Changed nor DialogChanged is raised.
        /// </summary>
        public void Invalidate() {
            foreach (var s in _listeners) s.Invalidated(this);
        }

        #endregion

        #endregion

        /// <summary>
        /// Set by DoGC and reset in LogStack's finally block. While a run is pending, further DoGC
        /// calls schedule nothing, so navigations within that second end up in a single dump.
        /// </summary>
        private bool _inGarbageCollect = false;
        /// <summary>
        /// Logs the current stack in the background after a short delay.
        /// Only one such run is pending at a time.
        /// </summary>
        private void DoGC()
        {
            if (!_inGarbageCollect) {
                _inGarbageCollect = true;

                // Runs on a thread-pool thread, waits one second, then dumps whatever the stack
                // holds at that moment.
                Task.Run(() => {
                    Task.Delay(1000).Wait();
                    LogStack();
                });
            }
        }

        /// <summary>
        /// Builds one text block: one line per screen from the root upward, then that screen's
        /// visible menus, and then lets the screen log itself with the same prefix. Any exception
        /// is replaced by a single error line.
        /// </summary>
        private void LogStack() {
            try{
                if (_backStack == null || _backStack.Count == 0) {
                    Log.Logger.info("BackStack leer");
                    return;
                }
                var sb = new StringBuilder();
                sb.AppendLine(" - Stackding:");
                var logPrefix = " - ### ";
                var modelName = "";
                foreach (var s in _backStack) {
                    // The indentation grows by two spaces per stack level, so deeper screens
                    // appear further to the right.
                    logPrefix += "  ";
                    modelName = "";
                    if (s.Model != null) {
                        modelName = s.Model.GetType().FullName;
                    }
                    sb.AppendLine(logPrefix + modelName + " --> " + s.StackMarker);
                    var model = s.Model;
                    var lstMenus = model?.Menus;
                    if (lstMenus != null) {
                        foreach (var menu in s.Model.Menus) {
                            if (menu.Visible) {
                                // A menu line shows a space for an enabled item or '^' for a
                                // disabled one, then the text, then the method names of the pre,
                                // background and post handlers, each empty when missing.
                                sb.AppendLine(logPrefix + "- " + (menu.IsEnabled ? ' ' : '^') + menu.Text + " " + (menu.OnEvent?.OnEventPre?.Method.Name ?? "") + " " + (menu.OnEvent?.OnEventBackground?.Method.Name ?? "") + " " + (menu.OnEvent?.OnEventPost?.Method.Name ?? ""));
                            }
                        }
                    }
                    s.Log(logPrefix);
                }
                sb.AppendLine(" -----------");
                Log.Logger.info(sb.ToString() ?? "");
            }
            catch {
                Log.Logger.info(" - ### Stack error");
            }
            finally {
                // Clearing the flag here, even after an error, lets the next DoGC schedule a new
                // dump.
                _inGarbageCollect = false;
            }
        }

        /// <summary>
        /// Removes the last and deactivates it.
        /// Activates the last item in the stack subsequently.
        /// </summary>
        private void _Back() {
            Log.Logger.info("_Back: " + (Last == null ? "-" : Last.StackMarker));
            try
            {
                // On an empty stack this returns at once, and the finally block still schedules a
                // dump.
                var deactivatedScreen = Last;
                if (deactivatedScreen == null) return;
                // cancel navigation when screen does not accept
                if (!deactivatedScreen.Deactivating()) return;
                _disposalVector.Add(new WeakReference(deactivatedScreen));
                var deactivationList = new List<XScreen>() { deactivatedScreen };
                this._backStack.RemoveAt(this._backStack.Count - 1);
                deactivatedScreen.Deactivated();
                NotifyScreenRemoved(deactivationList);
                // If a screen remains, the new top is told it is being shown again, with Back
                // direction.
                if (_backStack.Any()) {
                    var activatedScreen = _backStack[_backStack.Count - 1];
                    activatedScreen.WillActivate(ActivationDirection.Back);
                    activatedScreen.Activated(ActivationDirection.Back);
                }
            }
            finally {
                DoGC();
            }
        }

        /// <summary>
        /// Callback-based validation used by the synchronous paths. Without a validator, or when
        /// its ValidationTrigger lacks the Deactivating flag, confirmBack runs at once.
        /// </summary>
        private static void ConfirmBack2(XScreen screen, ConfirmBack confirmBack) {
            var val = screen == null ? null : screen.Validator;
            if(val != null && val.ValidationTrigger.HasFlag(ValidationTriggerType.Deactivating)) {
                var validationResult = val.Validate(ValidationTriggerType.Deactivating);
                // Valid navigates now. ShowMessage only shows feedback and never runs confirmBack,
                // so the stack stays unchanged.
                switch(validationResult.ValidationAction) {
                    case ValidationActionType.Valid:
                        confirmBack();
                        return;
                    case ValidationActionType.AskConfirm:
                        // AskConfirm returns right after showing the message. confirmBack, or
                        // YesAction in its place when set, runs later from the handler, after this
                        // method has returned.
                        var handler = new MEventHandler {
                            OnEventPre = e => {
                                if (validationResult.YesAction != null)
                                    validationResult.YesAction();
                                else
                                    confirmBack();
                                return EventResult.Canceled();
                            }
                        };
                        MApplication.Instance.ShowConfirmMessage(validationResult.FeedbackTitle, validationResult.FeedbackMessage, handler);
                        return;
                    case ValidationActionType.AskYesNoCancelConfirm:
                        // Blocks on .Result until the user answers. Yes runs YesAction instead of
                        // confirmBack when one is set; No runs NoAction and then confirmBack. Any
                        // other answer, such as Cancel, leaves the stack unchanged.
                        switch (MApplication.Instance.ShowMessageAsync(new[] { MessageButton.mbYes, MessageButton.mbNo, MessageButton.mbCancel }, validationResult.FeedbackTitle,
        validationResult.FeedbackMessage).Result)
                        {
                            case MessageResult.cmrPositive:
                                if (validationResult.YesAction != null)
                                    validationResult.YesAction();
                                else
                                    confirmBack();
                                return;
                            case MessageResult.cmrNegative:
                                if (validationResult.NoAction != null)
                                    validationResult.NoAction();
                                confirmBack();
                                return;
                        }
                        return;
                    case ValidationActionType.ShowMessage:
                        MApplication.Instance.ShowMessage(validationResult.FeedbackTitle, validationResult.FeedbackMessage, validationResult.FeedbackType);
                        return;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            confirmBack();
        }

        /// <summary>
        /// Awaitable counterpart used by BackToIndexAsync. Unlike ConfirmBack2, it signals a cancel
        /// by throwing SilentException, so the awaiting caller stops; BackToMarker and
        /// BackToScreenModel rethrow it unwrapped.
        /// </summary>
        private async static Task Confirm2Back(XScreen a, ConfirmBack confirmBack) {
            var val = a == null ? null : a.Validator;
            if(val != null && val.ValidationTrigger.HasFlag(ValidationTriggerType.Deactivating)) {
                var validationResult = val.Validate(ValidationTriggerType.Deactivating);
                switch(validationResult.ValidationAction) {
                    case ValidationActionType.Valid:
                        confirmBack();
                        break;
                    case ValidationActionType.AskConfirm:
                        // Offers Ok and Cancel. Cancel throws; otherwise YesAction runs in place
                        // of confirmBack when set.
                        if (await MApplication.Instance.ShowMessageAsync(new[] { MessageButton.mbOk, MessageButton.mbCancel }, validationResult.FeedbackTitle, validationResult.FeedbackMessage) == MessageResult.cmrCanceled)
                            throw new SilentException("ConfirmBack2 aborted check of AskConfirm");
                        if (validationResult.YesAction != null)
                            validationResult.YesAction();
                        else
                            confirmBack();
                        break;
                    case ValidationActionType.AskYesNoCancelConfirm:
                        switch (await MApplication.Instance.ShowMessageAsync(new[] { MessageButton.mbYes, MessageButton.mbNo, MessageButton.mbCancel }, validationResult.FeedbackTitle, validationResult.FeedbackMessage)) {
                            // Here Yes runs YesAction and then confirmBack as well, whereas
                            // ConfirmBack2 runs only YesAction.
                            case MessageResult.cmrPositive:
                                if (validationResult.YesAction != null)
                                    validationResult.YesAction();
                                confirmBack();
                                break;
                            case MessageResult.cmrNegative:
                                if (validationResult.NoAction != null)
                                    validationResult.NoAction();
                                confirmBack();
                                break;
                            case MessageResult.cmrCanceled:
                                // NOTES:
                                // Es macht für uns keinen Sinn einen optionalen ConfirmBack in der neuen asynchronen Logik einzusetzen 
                                // und im Falle eines Cancels die Funktion aber weiterlaufen zu lassen. Wir müssen als Faustregel annehmen,
                                // dass die vorherige Logik erwartet, dass ohne ValidationActionType.Valid die Methode abgebrochen wird.
                                // Da wir das alte soll-Verhalten nicht kennen, gehen wir hier von einer sicheren Seite aus.
                                throw new SilentException("ConfirmBack2");
                        }
                        // Any answer not matched above ends here without navigating and without
                        // throwing.
                        break;
                    case ValidationActionType.ShowMessage:
                        //Kein ConfirmBack? Ist aber so auch in der alten Logik.
                        MApplication.Instance.ShowMessage(validationResult.FeedbackTitle, validationResult.FeedbackMessage, validationResult.FeedbackType);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            } else
                confirmBack();
        }
    }
}
