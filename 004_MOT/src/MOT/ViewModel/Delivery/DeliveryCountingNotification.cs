/*
 * Handler signature that receives a source object and a DeliveryCountingEvent.
 */
namespace MOT.ViewModel.Delivery
{
    public delegate void DeliveryCountingNotification(object source, DeliveryCountingEvent e);
}
