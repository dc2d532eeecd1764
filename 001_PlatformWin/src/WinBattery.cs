using EvviRel.AppBase;
using System;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Platform_Win
{
    public class WinBattery : BaseBattery
    {
        // We'll check the battery every 60 secs, even though it's probably
        // unnecessary, just to be sure we've got up-to-date details.
        static readonly System.Windows.Forms.Timer batteryCheckTimer = new System.Windows.Forms.Timer();

        private int _RemainingChargePercent = 0;
        private BatteryStatus _Status;
        private PowerSource _PowerSource;


        public WinBattery() : base()
        {
            // A Forms timer raises Tick on the thread that owns the message loop. The tick then
            // moves the query to the thread pool.
            batteryCheckTimer.Tick += new EventHandler(timer1_Tick);

            // Check every 60 seconds
            batteryCheckTimer.Interval = 60000;
            // The first reading is taken at construction, so values are set before the timer ever
            // fires.
            GetBatteryDetails();
        }

        public override int BatteryLevel
        {
            get
            {
                return _RemainingChargePercent;
            }
        }


        public override BatteryStatus Status
        {
            get
            {
                return _Status;
            }
        }


        public override PowerSource PowerSource
        {
            get
            {
                return _PowerSource;
            }
        }

        public delegate void DoAsync();

        // Our timer activates the updating of battery details
        private void timer1_Tick(object sender, EventArgs e)
        {
            Task.Run(GetBatteryDetails);
        }

        // Gets the battery status details from the system
        public void GetBatteryDetails()
        {
            PowerStatus status;
            try
            {
                status = SystemInformation.PowerStatus;
            }
            catch (NotImplementedException)
            {
                // Mono's X11 driver reads no power status: battery and power source stay unknown.
                _Status = BatteryStatus.Unknown;
                _PowerSource = PowerSource.Unknown;
                return;
            }

            // Update "BatteryLevel"
            _RemainingChargePercent =
                Convert.ToInt32(status.BatteryLifePercent * 100.0f);

            // The status is a set of flags: any state with the Charging flag is Charging, Unknown
            // stays Unknown, and any other state is Discharging on battery power, else NotCharging.
            switch (status.BatteryChargeStatus == BatteryChargeStatus.Unknown
                ? BatteryChargeStatus.Unknown
                : status.BatteryChargeStatus & BatteryChargeStatus.Charging)
            {
                case BatteryChargeStatus.Charging:
                    _Status = BatteryStatus.Charging;
                    break;

                case BatteryChargeStatus.Unknown:
                    _Status = BatteryStatus.Unknown;
                    break;

                default:
                    _Status = status.PowerLineStatus == PowerLineStatus.Offline ? BatteryStatus.Discharging : BatteryStatus.NotCharging;
                    break;
            }

            // Any other line status keeps the previously stored power source.
            switch (status.PowerLineStatus)
            {
                case PowerLineStatus.Offline:
                    _PowerSource = PowerSource.Battery;
                    break;
                case PowerLineStatus.Online:
                    _PowerSource = PowerSource.Ac;
                    break;
                case PowerLineStatus.Unknown:
                    _PowerSource = PowerSource.Unknown;
                    break;
                default:
                    break;
            }
        }

        public override void Start()
        {
            batteryCheckTimer.Start();
        }
    }
}
