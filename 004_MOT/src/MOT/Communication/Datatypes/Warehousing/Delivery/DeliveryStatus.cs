namespace MOT.Communication.Datatypes.Warehousing.Delivery
{
    /// <summary>
    /// Local state of a delivery (Delivery.StatusOnMOT): 0 as it came from the server, untouched on
    /// the device; UpdatedByPDA once the device saved it. Any state but 0 tells the sync that the
    /// delivery was started on the device.
    /// </summary>
    public enum DeliveryStatus
    {
        PDA = 0,
        UpdatedByPDA = 100
    }
}
