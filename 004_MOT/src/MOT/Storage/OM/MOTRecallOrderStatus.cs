/*
 * Recall order status codes: New is 0, Pending is 10 and Fulfilled is 20.
 */
namespace MOT.Storage.OM
{
    public enum MOTRecallOrderStatus
    {
        New         = 0,
        Pending     = 10,
        Fulfilled   = 20
    }
}
