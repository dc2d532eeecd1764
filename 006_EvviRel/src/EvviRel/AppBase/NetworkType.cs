/*
 * Connection kinds reported by IPlatform.ActiveNetworkType, with None as zero.
 */
namespace EvviRel.AppBase
{
    public enum NetworkType
    {
        None,
        Cellular,
        Wifi,
        Ethernet,
        Vpn,
        Unknown
    }
}
