/*
 * Delivery status codes: New is 0, Started is 100 and WaitingConfirm is 300.
 */
namespace MOT.Storage.OM
{
    public enum MOTDeliveryStatus
    {
        New         = 0,
        Started     = 100,
        WaitingConfirm = 300
    }
}
