/*
 * Turns a click on an Android menu item into a run of its MMenuCommand, first arming the command
 * when the overflow menu is open and its Armed flag is not null.
 */
using Android.Views;
using EvviRel.AppBase.Gui;
using EvviRel.PlatformAndroid;

internal class MenuItemClickHandler : Java.Lang.Object, IMenuItemOnMenuItemClickListener
{
    private IMenuItem menuItem;

    private MMenuCommand command;

    public MenuItemClickHandler(IMenuItem menuItem, MMenuCommand command)
    {
        this.menuItem = menuItem;
        this.command = command;
    }

    public bool OnMenuItemClick(IMenuItem item)
    {
        if (MainActivity.Instance.OverflowMenuOpened)
        {
            if (this.command.Armed.HasValue)
            {
                this.command.Armed = true;
            }
        }

        this.command.Execute(null);
        // Returning true marks the click as handled.
        return true;
    }
}
