/*
 * Delivery saving choices: through a menu command, or on back.
 */
namespace MOT.ViewModel.Delivery
{
    public enum SaveDeliveryPolicy
    {
        UseMenuCommand,
        DoOnBack
    }
}
