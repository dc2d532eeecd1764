namespace MOT.ViewModel
{
    /// <summary>
    /// Reply to a call whose result is not needed (e.g. marking a task read): only a failure is
    /// reported, logged and shown.
    /// </summary>
    public class AsyncErrorNotificationHandler : NullResultHandler
    {
    }
}
