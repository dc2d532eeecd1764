/*
 * Turns each received battery broadcast into a BatteryChangedEventArgs and passes it to the static
 * BatteryLevelChanged callback, but only when it differs from the previous one. OnReceive reads
 * the level, scale, status and plug extras from the intent. From them it derives a percentage, a
 * low flag, a power source and a status. It then compares these under a lock with the last event
 * this instance built. The callback is static, so every receiver instance reports to whichever
 * handler was assigned last.
 */
using System;
using Android.Content;
using Android.OS;
using EvviRel.AppBase;

namespace EvviRel.PlatformAndroid
{
    public class BatteryBroadcastReceiver : BroadcastReceiver
    {
        /// <summary>
        /// Shared by all instances; while it is null, OnReceive returns before reading the intent.
        /// </summary>
        public static Action<BatteryChangedEventArgs> BatteryLevelChanged;
        private object         _syncRoot = new object();
        /// <summary>
        /// Last event this instance built, whether or not it was delivered; null until the first
        /// broadcast arrives.
        /// </summary>
        private BatteryChangedEventArgs _lastEvent;

        public override void OnReceive(Context context, Android.Content.Intent intent)
        {
            try
            {
                if (BatteryLevelChanged == null)
                {
                    return;
                }
                BatteryChangedEventArgs batteryChangedEvent = new BatteryChangedEventArgs();

                int level = intent.GetIntExtra(StringLookup.a(22558), -1);
                int scale = intent.GetIntExtra(StringLookup.a(22552), -1);
                // Percentage rounded down: level 3 with scale 4 gives Floor(75.0) = 75.
                batteryChangedEvent.BatteryLevel =
                    (int) Math.Floor(level * 100D / scale);

                // Two specific actions force the flag to true or false; any other action falls
                // back to a 15 percent threshold, so 15 counts as low and 16 does not.
                batteryChangedEvent.IsLow = intent.Action == StringLookup.a(22548)
                    ? true
                    : intent.Action == StringLookup.a(22697) ? false : batteryChangedEvent.BatteryLevel <= 15;

                int status = intent.GetIntExtra(StringLookup.a(22657), -1);

                int chargePlug = intent.GetIntExtra(StringLookup.a(22673), -1);
                bool isCharging_USB = chargePlug == 2; // USB
                bool isCharging_AC = chargePlug == 1; // AC
                bool isWireless = false;
                // The wireless plug value is recognised only from API 17 on; on older versions all
                // three flags stay false and the source becomes Battery.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.JellyBeanMr1)
                {
                    isWireless = chargePlug == 4; // Wireless
                }

                bool isCharging = isCharging_USB || isCharging_AC || isWireless;

                if (!isCharging)
                {
                    batteryChangedEvent.PowerSource = PowerSource.Battery;
                }
                else if (isCharging_USB)
                {
                    batteryChangedEvent.PowerSource = PowerSource.Usb;
                }
                else if (isCharging_AC)
                {
                    batteryChangedEvent.PowerSource = PowerSource.Ac;
                }
                else if (isWireless)
                {
                    batteryChangedEvent.PowerSource = PowerSource.Wireless;
                }
                else
                {
                    batteryChangedEvent.PowerSource = PowerSource.Other;
                }

                // Any recognised plug means Charging, even if the status extra reports Full; the
                // status extra is consulted only when running on battery.
                if (isCharging)
                {
                    batteryChangedEvent.Status = BatteryStatus.Charging;
                }
                else
                {
                    switch (status)
                    {
                        case 2:
                            batteryChangedEvent.Status = BatteryStatus.Charging;
                            break;
                        case 3:
                            batteryChangedEvent.Status = BatteryStatus.Discharging;
                            break;
                        case 5:
                            batteryChangedEvent.Status = BatteryStatus.Full;
                            break;
                        case 4:
                            batteryChangedEvent.Status = BatteryStatus.NotCharging;
                            break;
                        default:
                            batteryChangedEvent.Status = BatteryStatus.Unknown;
                            break;
                    }
                }

                lock (_syncRoot)
                {
                    try
                    {
                        // An event is delivered only if at least one of the four fields changed;
                        // an identical broadcast is dropped.
                        if (_lastEvent != null && batteryChangedEvent.IsLow == _lastEvent.IsLow &&
                            batteryChangedEvent.PowerSource == _lastEvent.PowerSource &&
                            batteryChangedEvent.BatteryLevel == _lastEvent.BatteryLevel &&
                            batteryChangedEvent.Status == _lastEvent.Status)
                        {
                            return;
                        }

                        // Copied to a local and checked again because the static field may have
                        // been cleared since the check at the top.
                        var handler = BatteryLevelChanged;
                        if (handler == null)
                        {
                            return;
                        }

                        handler(batteryChangedEvent);
                    }
                    finally
                    {
                        // Runs on every path, including the duplicate return, the null-handler
                        // return and a throwing handler, so the next comparison is always against
                        // the latest broadcast.
                        _lastEvent = batteryChangedEvent;
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
