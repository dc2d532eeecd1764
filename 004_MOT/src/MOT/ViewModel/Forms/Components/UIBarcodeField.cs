namespace MOT.ViewModel.Forms.Components
{
    /// <summary>
    /// Text field filled by typing or by the barcode scanner.
    /// </summary>
    public class UIBarcodeField : UITextField
    {
    }
}
