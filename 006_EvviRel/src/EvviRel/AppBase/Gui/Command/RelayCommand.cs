using System;
using System.Windows.Input;
using AppBase.Gui.Command;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Utils;

namespace EvviRel.AppBase.Gui.Command;

/// <summary>
///     RelayCommand binds a <see cref="HandlerDelegate" /> to a command.<br />
///     When Execute(object obj) is called, the handler supplied in the constructor is invoked.<br />
///     When CanExecute(object obj) is called, the <see cref="IsEnabled" /> property value is returned.
/// </summary>
public class RelayCommand : BindableBase, ILoCommand, ICommand
{
    /// <summary>
    /// Backing fields of the properties below. New commands start visible and enabled.
    /// </summary>
    private bool _isActive;
    private object _userData;
    private bool _isVisible = true;
    private bool _isEnabled = true;
    private HandlerDelegate _handler;
    private string _uid;

    protected internal HandlerDelegate Handler
    {
        get { return _handler; }
        set { _handler = value; }
    }

    /// <summary>
    ///     RelayCommand binds handler to a 'Command' that raises the CanExecuteChanged event.
    /// </summary>
    /// <param name="handler"></param>
    public RelayCommand(HandlerDelegate handler)
    {
        Handler = handler;
        _isEnabled = true;
    }

    /// <summary>
    /// Leaves Handler null, so Execute only logs and returns until a handler is assigned.
    /// </summary>
    public RelayCommand()
    {
    }

    public string Uid
    {
        get { return _uid; }
        set { _uid = value; }
    }

    public bool IsActive
    {
        get { return _isActive; }
        set { SetProperty(ref _isActive, value); }
    }

    public bool IsVisible
    {
        get { return _isVisible; }
        set { SetProperty(ref _isVisible, value); }
    }

    /// <summary>
    ///     property indicates if the element, when displayed a button or a menu item etc.. is enabled for gui interaction.
    /// </summary>
    public bool IsEnabled
    {
        get { return _isEnabled; }
        set
        {
            SetProperty(ref _isEnabled, value);
            // Raised on every assignment, even an unchanged value, so bound controls re-query
            // CanExecute.
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    ///     user data to pass to HandlerDelegate delegate function invocation when no parameter is given.
    /// </summary>
    public object UserData
    {
        get { return _userData; }
        set { _userData = value; }
    }

    /// <summary>
    ///     Returns whether the command can currently be executed.
    /// </summary>
    /// <param name="parameter"></param>
    /// <returns></returns>
    public bool CanExecute(object parameter)
    {
        return IsEnabled;
    }

    public event EventHandler CanExecuteChanged;

    /// <summary>
    ///     Implements the Execute method of the ICommand interface.
    /// </summary>
    public void Execute(object parameter)
    {
        // The handler check comes before the enabled check, so a missing handler is logged even
        // while the command is disabled.
        if (Handler != null && Handler.Method() != null && !Handler.Method().Name.IsNullOrEmpty())
        {
            Logger.info($"{nameof(RelayCommand)}::Handler method {Handler.Method().Name}.");
        }
        else
        {
            Logger.info($"{nameof(RelayCommand)}::Handler is not set.");
            return;
        }

        if (!IsEnabled)
            return;

        Logger.info(
            $"{nameof(RelayCommand)}::execute handler. Handler:{Handler?.Method()?.DeclaringType}::.{Handler?.Method()} parameter:{parameter ?? UserData}.");

        // UserData is used only when parameter is null.
        Handler(parameter ?? UserData);
    }
}
