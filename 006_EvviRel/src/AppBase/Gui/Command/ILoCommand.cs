/*
 * Declares button style and state enums, and an ICommand extension with settable enabled and
 * visibility flags.
 */
namespace AppBase.Gui.Command;

using System.Windows.Input;

public enum CommandStyle
{
	Primary,
	Secondary,
	Ghost
}

public enum CommandState
{
	Neutral,
	Accent,
	Success,
	Warning,
	Critical
}

public interface ILoCommand : ICommand
{
	bool IsEnabled { get; set; }
	bool IsVisible { get; set; }
}
