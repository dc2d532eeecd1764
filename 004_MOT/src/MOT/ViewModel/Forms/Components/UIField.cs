namespace MOT.ViewModel.Forms.Components
{
    /// <summary>
    /// Types shared by the form fields.
    /// </summary>
    public static class UIField
    {
        /// <summary>
        /// Listener told when a field of the form changes (UIForm.ChangedListener, by field name).
        /// </summary>
        public interface IFieldChanged
        {
        }
    }
}
