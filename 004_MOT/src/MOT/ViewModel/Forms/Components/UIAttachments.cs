namespace MOT.ViewModel.Forms.Components
{
    /// <summary>
    /// Attachments field: a list of attached files, kept like the pictures of a pictures field.
    /// </summary>
    public class UIAttachments : UIPictures
    {
    }
}
