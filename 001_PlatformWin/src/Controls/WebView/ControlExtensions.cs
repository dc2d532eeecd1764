using System;
using System.Windows.Forms;

namespace Platform_Win.Controls.WebView;

public static class ControlExtensions
{
    /// <summary>
    /// Invokes the action on the UI thread, only if the control handle has been created.
    /// </summary>
    public static void InvokeOnUiThreadIfRequired(this Control control, Action action)
    {
        // With no live handle there is nothing to marshal to, so the action is dropped silently.
        if (control.Disposing || control.IsDisposed || !control.IsHandleCreated)
            return;

        if (control.InvokeRequired)
        {
            // BeginInvoke does not wait: the caller continues before the action runs on the UI
            // thread.
            control.BeginInvoke(action);
        }
        else
        {
            action.Invoke();
        }
    }
}
