/*
 * Android implementation of BaseBattery. It answers level, status and power-source queries by
 * reading the current sticky battery broadcast, and it pushes changes through a
 * BatteryBroadcastReceiver registered in Start. Each change goes to the base handler first, then
 * updates a charging statistic and a level-drop statistic in a private StatisticsPool. The drop is
 * measured against LastValue, which Init captures at construction and again on each
 * ResetStatistics, so the statistics describe the span since the last reset. Dispose unregisters
 * the receiver that Start registered.
 */
#region

using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using AndroidApp = Android.App.Application;
using EvviRel.AppBase;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Statistics;

#endregion

namespace EvviRel.PlatformAndroid
{
    public class DroidBattery : BaseBattery, IStatisticsProducer
    {
        private bool                 _disposed;
        /// <summary>
        /// Battery percentage captured by Init; the baseline for the drop statistic set in
        /// OnBatteryChanged.
        /// </summary>
        private int                  LastValue;
        private BatteryBroadcastReceiver _batteryReceiver;

        private readonly StatisticsPool stats = new StatisticsPool();

        public DroidBattery()
        {
            // Added before Init runs its battery queries; the entry on the line after Init is
            // added only once those queries have succeeded.
            stats.Add(StringLookup.a(16901));
            Init();
            stats.Add(StringLookup.a(17150));
        }

        private void Init()
        {
            stats.Initialize(StringLookup.a(17114), true);
            // Each Init re-reads the level, so ResetStatistics moves the baseline to the current
            // percentage.
            LastValue = BatteryLevel;
            // Queries the Status property, which reads the sticky broadcast again rather than
            // reusing any received event.
            stats.Initialize(StringLookup.a(17070), Status == BatteryStatus.Charging);
        }

        #region IStatisticsProducer impl

        public void CollectStatistics(List<Statistic> stats)
        {
            this.stats.CollectStatistics(stats);
        }

        public void CloseStatistics()
        {
            // Closes just this one named entry; the other entries in the pool are not touched
            // here.
            stats.Get(StringLookup.a(17085)).Close();
        }

        public void ResetStatistics()
        {
            Init();
        }

        #endregion

        #region Battery impl

        public override int BatteryLevel
        {
            get
            {
                try
                {
                    // Calling RegisterReceiver with a null receiver registers nothing and returns
                    // the current sticky battery intent, or null if there is none; each property
                    // read builds a fresh filter and intent and disposes both.
                    using (IntentFilter batFilter = new IntentFilter(StringLookup.a(23919)))
                    using (Intent batteryStatus = AndroidApp.Context.RegisterReceiver(null,
                        batFilter))
                    {
                        // A null intent makes both level and scale -1.
                        int level = batteryStatus?.GetIntExtra(StringLookup.a(23897), -1) ?? -1;
                        int scale = batteryStatus?.GetIntExtra(StringLookup.a(23852), -1) ?? -1;

                        // Same rounding as the receiver: level 57 with scale 100 gives 57.
                        return (int) Math.Floor(level * 100D / scale);
                    }
                }
                catch
                {
                    // Logs and rethrows, so callers, including the constructor through Init, see
                    // the failure.
                    Logger.error(StringLookup.a(23856));
                    throw;
                }
            }
        }

        public override BatteryStatus Status
        {
            get
            {
                try
                {
                    using (IntentFilter batFilter = new IntentFilter(StringLookup.a(23977)))
                    using (Intent batteryStatus = AndroidApp.Context.RegisterReceiver(null,
                        batFilter))
                    {
                        // Are we charging / charged?
                        int status = batteryStatus?.GetIntExtra(StringLookup.a(23951), -1) ?? -1;

                        // How are we charging?
                        int chargePlug = batteryStatus?.GetIntExtra(StringLookup.a(23942), -1) ?? -1;
                        bool isCharging_USB = chargePlug == 2; // USB
                        bool isCharging_AC = chargePlug == 1; // AC
                        bool isWireless = false;

                        if (Build.VERSION.SdkInt >= BuildVersionCodes.JellyBeanMr1)
                        {
                            isWireless = chargePlug == 4; // Wireless
                        }

                        // Same rule as the receiver: any recognised plug means Charging, whatever
                        // the status extra says.
                        if (isCharging_USB || isCharging_AC || isWireless)
                        {
                            return BatteryStatus.Charging;
                        }

                        switch (status)
                        {
                            case 2:
                                return BatteryStatus.Charging;
                            case 3:
                                return BatteryStatus.Discharging;
                            case 5:
                                return BatteryStatus.Full;
                            case 4:
                                return BatteryStatus.NotCharging;
                            default:
                                return BatteryStatus.Unknown;
                        }
                    }
                }
                catch
                {
                    Logger.error(StringLookup.a(23966));
                    throw;
                }
            }
        }


        public override PowerSource PowerSource
        {
            get
            {
                try
                {
                    using (IntentFilter batFilter = new IntentFilter(StringLookup.a(23765)))
                    using (Intent batteryStatus = AndroidApp.Context.RegisterReceiver(null,
                        batFilter))
                    {
                        //powersource:
                        int chargePlug = batteryStatus?.GetIntExtra(StringLookup.a(24392), -1) ?? -1;
                        // Charging:
                        bool isCharging_USB = chargePlug == 2; // USB;
                        bool isCharging_AC = chargePlug == 1; // AC;
                        bool isWireless = false;
                        if (Build.VERSION.SdkInt >= BuildVersionCodes.JellyBeanMr1)
                        {
                            isWireless = chargePlug == 4; //Wireless
                        }

                        // No recognised plug, including the -1 returned when the intent is
                        // missing, means Battery.
                        if (!isCharging_USB && !isCharging_AC && !isWireless)
                        {
                            return PowerSource.Battery;
                        }
                        if (isCharging_USB)
                        {
                            return PowerSource.Usb;
                        }
                        if (isCharging_AC)
                        {
                            return PowerSource.Ac;
                        }
                        return isWireless ? PowerSource.Wireless : PowerSource.Other;
                    }
                }
                catch
                {
                    Logger.error(StringLookup.a(24341));
                    throw;
                }
            }
        }


        protected override void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    // Only a receiver registered by Start is unregistered; before Start, or after
                    // a previous dispose, _batteryReceiver is null and this is skipped.
                    if (_batteryReceiver != null)
                    {
                        AndroidApp.Context.UnregisterReceiver(_batteryReceiver);
                        _batteryReceiver = null;
                    }
                }
                _disposed = true;
            }

            // Pass up
            base.Dispose(disposing);
        }

        public override void Start()
        {
            try
            {
                // Each call creates and registers a new receiver and replaces _batteryReceiver; only
                // the last one is unregistered in Dispose.
                _batteryReceiver = new BatteryBroadcastReceiver();
                // Assigns the static callback, replacing any handler set by another DroidBattery
                // instance, since every receiver reports through this one field.
                BatteryBroadcastReceiver.BatteryLevelChanged = OnBatteryChanged;
                // From here on, broadcasts arrive in BatteryBroadcastReceiver.OnReceive, which
                // forwards only changed events to OnBatteryChanged.
                AndroidApp.Context.RegisterReceiver(_batteryReceiver, new IntentFilter(StringLookup.a(22909)));
            }
            catch
            {
                Logger.error(StringLookup.a(22867));
                throw;
            }
        }

        protected override void OnBatteryChanged(BatteryChangedEventArgs e)
        {
            // Raise up
            base.OnBatteryChanged(e);

            // The charging state is re-read from the sticky broadcast rather than taken from
            // e.Status.
            stats.Update(StringLookup.a(23004), Status == BatteryStatus.Charging);

            // Drop since the last Init: a baseline of 80 and an event level of 72 set 8; a rise in
            // level gives a negative number.
            stats.Set(StringLookup.a(22948), LastValue - e.BatteryLevel);
        }

        #endregion
    }
}
