namespace MOT.ViewModel.InventoryCounting
{
    /// <summary>
    /// Specify the event type released by scan methods.
    /// </summary>
    public enum BarcodeEventType
    {
        /// <summary>
        /// Scan marks a decoded barcode; Info and Error carry messages.
        /// </summary>
        Info,
        Error,
        Scan
    }
}
