namespace MOT.ViewModel.Attachment
{
    /// <summary>
    /// Reply to deleting an attachment on the server: a failure is logged and shown.
    /// </summary>
    public class DeleteAttachmentResultHandler : NullResultHandler
    {
    }
}
