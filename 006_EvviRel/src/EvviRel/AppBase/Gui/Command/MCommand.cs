/*
 * Wraps a command for a UIX button that can demand a second tap as confirmation. When Armed is
 * null, a tap runs the handler at once. When it is false, the first tap only arms the command, and
 * when it is true the next tap runs it. Execute blocks re-entry with a 200 ms timer, disables the
 * command while it runs and posts the re-enable to the UI thread, while a disarm timer drops an
 * unconfirmed arm back to false. Visibility and enablement feed CanExecute and raise
 * CanExecuteChanged, moved to the UI thread when set from another thread.
 */
using System;
using System.Windows.Input;
using AppBase.Gui.Command;
using AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Utilities;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.WeakEvents;
using Newtonsoft.Json;
using Timer = EvviRel.AppBase.Utilities.Timer;

namespace EvviRel.AppBase.Gui.Command;

/// <summary>
/// Command that supports confirmation (Armed state) used for presenting UIX button
/// </summary>
public class MCommand : BindableBase, ILoCommand, ICommand {
    /// <summary>
    /// Disarm timer: its tick sets Armed back to false and clears this field, so Execute builds a
    /// new timer the next time it arms.
    /// </summary>
    Timer? VoidOperation;
    /// <summary>
    /// Re-entry lockout timer created by each accepted Execute; its tick clears isExecuting.
    /// </summary>
    Timer? TimerKOState;

    /// <summary>
    /// Three states: null turns confirmation off, false waits for a first tap, and true lets the
    /// next tap run the handler.
    /// </summary>
    private bool? armed;
    public bool? Armed {
        get { return armed; }
        set {
            // Only the first move away from null creates a 5000 ms disarm timer here; it is hooked
            // but not started, and Execute starts whichever timer exists when it arms.
            if (armed == null) {
                if (value != null) {
                    VoidOperation = new Timer(5000) { RaiseAtStartup = false };
                    VoidOperation.Tick += VoidOperation_Tick;
                }
            }
            armed = value;
            // Listeners and the Armed property change are raised only when OnArmedChanged is set.
            // Off the UI thread they are posted and run after the field has already changed.
            if (OnArmedChanged != null) {
                if (!MApplication.Instance.Platform.IsUIThread()) {
                    MApplication.Instance.PostponeExecuteInUI(() => {
                        OnArmedChanged.Raise(this, EventArgs.Empty);
                        OnPropertyChanged("Armed");
                    });
                }
                else {
                    OnArmedChanged.Raise(this, EventArgs.Empty);
                    OnPropertyChanged("Armed");
                }
            }
        }
    }

    private void VoidOperation_Tick(object? sender, EventArgs e) {
        // Stopping first keeps the timer from firing again; Armed is set through the setter so
        // listeners see the disarm.
        VoidOperation!.Stop();
        Armed = false;
        VoidOperation = null;
    }

    private void TimerState_Tick(object? sender, EventArgs e) {
        TimerKOState!.Stop();
        TimerKOState = null;
        // Until this runs, 200 ms after an accepted Execute, further Execute calls return at once.
        // For example, a double tap 100 ms apart runs only once.
        isExecuting = false;
    }
    /// <summary>
    /// Unhooks and stops the disarm timer, then sets Armed to true, so every tap executes;
    /// Execute then no longer disarms the command.
    /// </summary>
    public void SetToSingleTap() {
        singleTap = true;
        if (VoidOperation != null) {
            // Unhooking keeps an already started timer from setting Armed back to false later.
            VoidOperation.Tick-=VoidOperation_Tick;
            VoidOperation.Stop();
        }
        Armed = true;
    }

    [JsonIgnore]
    public SmartWeakEvent<EventArgs> Pressed = new();
    [JsonIgnore]
    public SmartWeakEvent<EventArgs> OnArmedChanged = new();
    [JsonIgnore]
    public SmartWeakEvent<EventArgs> IsVisibleChanged = new();

    bool isVisible = true;
    [JsonIgnore]
    public SmartWeakEvent<EventArgs> IsEnabledChanged = new();
    bool isEnabled = true;

    CommandStyle style = CommandStyle.Secondary;
    string text = null!;
    string iconName = null!;
    object? param;
    MEventHandler eventHandler = null!;
    bool isExecuting = false;
    bool singleTap = false;
    bool defaultHided = false;
    ElementStatesEnum elementState;

    public MCommand() { }
    public MCommand(string text) {
        Text = text;
    }
    public MCommand(string text, object param) { 
        Text = text;
        Param = param;
    }
    public string IconName {
        get { return iconName; }
        set {
            iconName = value;
            OnPropertyChanged("IconName");
        }
    }
    uint backgroundColor;
    public uint BackgroundColor {
        get { return backgroundColor; }
        set {
            backgroundColor = value;
            OnPropertyChanged("BackgroundColor");
        }
    }
    [JsonIgnore, Transient]
    public ElementStatesEnum ElementState {
        get { return elementState; }
        set {
            elementState = value;
            OnPropertyChanged("ElementState");
        }
    }
    public string ElementStateStr { get { return ElementState.ToString(); } }
    [JsonIgnore, Transient]
    public CommandStyle Style {
        get { return style; }
        set {
            style = value;
            OnPropertyChanged("Style");
        }
    }
    public string StyleStr { get { return Style.ToString(); } }
    public string Text {
        get { return text; }
        set {
            text = value;
            OnPropertyChanged("Text");
        }
    }

    [JsonIgnore]
    public object? Param {
        get { return param; }
        set { param = value; }
    }
    [JsonIgnore]
    public MEventHandler OnEvent {
        // Created on first read, and again after null is assigned, so the getter never returns
        // null.
        get { return eventHandler ?? (eventHandler = new MEventHandler()); }
        set { eventHandler = value; }
    }
    [JsonIgnore]
    public bool DefaultHided {
        get { return defaultHided; }
        set {
            defaultHided = value;
            // Sets visibility directly and raises no visibility, CanExecute or property-change
            // events, so listeners are not told.
            isVisible = !value;
        }
    }
    public bool IsVisible {
        get { return isVisible; }
        set {
            // Nothing is raised when the value is unchanged.
            if (value != isVisible) {
                isVisible = value;
                if (IsVisibleChanged != null)
                    IsVisibleChanged.Raise(this, EventArgs.Empty);
                NotifyCanExecuteChanged(this, EventArgs.Empty);
                OnPropertyChanged("IsVisible");
            }
        }
    }
    public virtual bool IsEnabled {
        get { return isEnabled; }
        set {
            if (value != isEnabled) {
                isEnabled = value;
                if (IsEnabledChanged != null)
                    IsEnabledChanged.Raise(this, EventArgs.Empty);
                NotifyCanExecuteChanged(this, EventArgs.Empty);
                OnPropertyChanged("IsEnabled");
            }
        }
    }


    public bool CanExecute(object? parameter) {
        // The parameter is ignored; a hidden or disabled command cannot run.
        return IsEnabled && IsVisible;
    }

    public event EventHandler? CanExecuteChanged {
        add {
            _CanExecuteChanged.ForceAdd(value);
        }
        remove {
            _CanExecuteChanged.Remove(value);
        }
    }
    [JsonIgnore]
    public SmartWeakEvent<EventArgs> _CanExecuteChanged = new();


    protected void NotifyCanExecuteChanged(object? sender, EventArgs e) {
        // Off the UI thread the raise is posted to the UI thread, so subscribers run there.
        if (!MApplication.Instance.Platform.IsUIThread()) {
            MApplication.Instance.PostponeExecuteInUI(() => {
                _CanExecuteChanged.Raise(this, EventArgs.Empty);
            });
        }
        else {
            _CanExecuteChanged.Raise(this, EventArgs.Empty);
        }
    }

    public virtual void Execute(object? parameter) {
        // Captured before the command disables itself, so the finally block can restore it.
        var wasEnabled=IsEnabled;
        bool? retopenArmed=null;
        try {
            // A call during the 200 ms lockout returns here, but the finally block still posts the
            // re-enable.
            if (isExecuting) {
                return;
            }
            isExecuting = true;
            // Disabling raises CanExecuteChanged, so a bound button turns inactive while the
            // command runs.
            IsEnabled = false;
            TimerKOState = new Timer(200) { RaiseAtStartup = false };
            TimerKOState.Tick += TimerState_Tick;
            TimerKOState.Start();

            retopenArmed=Armed;
            if (retopenArmed!=null) {
                // First tap of a confirmable command: it arms the command, starts the disarm timer
                // and returns without running the handler. For example, a tap at 0 ms arms the
                // command and a tap at 1 s runs it. With no second tap before the timer ticks
                // (5000 ms if the setter made the timer, 3000 ms if it is made below), Armed goes
                // back to false.
                if (Armed==false) {
                    Log.Logger.info("CommandExec '" + Text + "', to require confirmation");
                    Armed=true;
                    if (VoidOperation == null) {
                        VoidOperation = new Timer(3000) { RaiseAtStartup = false };
                        VoidOperation.Tick += VoidOperation_Tick;
                    }
                    VoidOperation.Start();
                    return;
                }
            }

            if (OnEvent != null) {
                OnEvent.GUISource = this;
            }
            Log.Logger.info("CommandExec '" + Text + "', because of Armed==true");

            if (Pressed != null)
                Pressed.Raise(this, EventArgs.Empty);            
            if (OnEvent?.OnEventPre != null)
                Log.Logger.info($"CommandExecPreEvent '{OnEvent.OnEventPre.Method()?.DeclaringType}.{OnEvent.OnEventPre.Method()?.Name}({parameter??Param})'");
            if (OnEvent?.OnEventBackground != null)
                Log.Logger.info($"CommandExecBackEvent '{OnEvent.OnEventBackground.Method()?.DeclaringType}.{OnEvent.OnEventBackground.Method()?.Name}({parameter??Param})'");
            if (OnEvent?.OnEventPost != null)
                Log.Logger.info($"CommandExecPostEvent '{OnEvent.OnEventPost.Method()?.DeclaringType}.{OnEvent.OnEventPost.Method()?.Name}({parameter??Param})'");

            // Reached when Armed is null or true. The call's parameter is used when it is not
            // null, otherwise Param.
            MApplication.Instance.Platform.ExecuteEvent(OnEvent, parameter ?? Param);
            
            // After running, a confirmable command not set to single tap goes back to needing a
            // fresh confirmation, and the pending disarm timer is stopped.
            if (Armed!=null && !singleTap) {
                Armed=false;
                if (VoidOperation != null) {
                    VoidOperation.Stop();
                }
            }
        }
        finally {
            // The re-enable is posted to the UI thread and restores the enabled state read on
            // entry.
            MApplication.Instance.PostponeExecuteInUI(() => {
                IsEnabled = wasEnabled;
            });
        }
    }
}
