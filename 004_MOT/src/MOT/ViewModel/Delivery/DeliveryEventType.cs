/*
 * Delivery event kinds: information or error.
 */
namespace MOT.ViewModel.Delivery
{
    public enum DeliveryEventType
    {
        Info,
        Error
    }
}
