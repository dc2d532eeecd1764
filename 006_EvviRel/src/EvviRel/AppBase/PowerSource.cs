/*
 * Power source kinds, with Battery first and therefore equal to zero.
 */
namespace EvviRel.AppBase
{
    public enum PowerSource
    {
        Battery,
        Ac,
        Usb,
        Wireless,
        Other,
        Unknown
    }
}
