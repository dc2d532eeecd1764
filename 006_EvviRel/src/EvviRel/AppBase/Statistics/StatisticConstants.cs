/*
 * Holds the string keys for statistics: voice call time, time spent offline and on each connection
 * type, and battery consumption and charge.
 */
namespace EvviRel.AppBase.Statistics
{
    public class StatisticConstants
    {
        public const string VoiceCallTime = "VOICE_CALL";
        public const string CONNECTION_OFFLINETime = "OFFLINE";
        public const string CONNECTION_WIFITime = "WIFI";
        public const string CONNECTION_MobileDataTime = "MobileDataEnabled";
        public const string CONNECTION_3GTime = "3G";
        public const string CONNECTION_4GTime = "4G";
        public const string BATTERY_CONSUMPTION = "BATTERY_CONSUMPTION";
        public const string BATTERY_CHARGE = "BATTERY_CHARGE";
    }
}
