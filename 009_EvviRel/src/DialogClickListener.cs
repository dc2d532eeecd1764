/*
 * Turns an Android dialog button click into an app callback after logging the button label. One
 * constructor stores an Action, which is posted through the application for UI execution. The
 * other stores an MEventHandler and argument, which are dispatched as an MEvent through the
 * platform event handler. Each constructor leaves the other path null, so OnClick runs only the
 * one that was set.
 */
using System;
using Android.Content;
using EvviRel.AppBase;
using EvviRel.AppBase.Log;

internal class DialogClickListener : Java.Lang.Object, IDialogInterfaceOnClickListener
{
    private MEventHandler handler;
    private Action action;
    private object argument;
    private string buttonText;

    public DialogClickListener(Action action, string buttonText)
    {
        this.action = action;
        this.buttonText = buttonText;
    }

    public DialogClickListener(MEventHandler handler, object argument, string buttonText)
    {
        this.handler = handler;
        this.argument = argument;
        this.buttonText = buttonText;
    }

    public void OnClick(IDialogInterface dialog, int which)
    {
        Logger.info("Dialog button clicked [" + buttonText + "]");
        if (action != null)
        {
            MApplication.Instance.PostponeExecuteInUI(action, null);
        }
        if (handler != null)
        {
            IEventHandler eventHandler = MApplication.Instance.Platform.EventHandler;
            // If the platform has no event handler, the click is only logged.
            if (eventHandler == null)
            {
                return;
            }
            eventHandler.ExecuteEvent(handler, new MEvent(argument));
        }
    }
}
