namespace MOT.ViewModel.Forms.Components
{
    /// <summary>
    /// Location field: the value is the position text (e.g. "latitude,longitude").
    /// </summary>
    public class UILocation : UITextField
    {
    }
}
