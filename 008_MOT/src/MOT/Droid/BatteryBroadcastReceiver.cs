/*
 * Logs battery and power events: a banner when the charger is connected or disconnected, and the
 * battery percentage, temperature and voltage figure whenever the percentage changes. Because it
 * may run before logging is set up, it first installs a logcat appender and, if one can be
 * created, an NLog appender.
 */
using System;
using System.Linq;
using System.Text;

using Android.App;
using Android.Content;
using Android.Content.PM;

using EvviRel.AppBase.Log;
using EvviRel.PlatformAndroid.Log;
using EvviRel.PlatformAndroid.Utilities;

using MOT.Droid.Droid;

using Log = EvviRel.AppBase.Log;

namespace MOT.Droid
{
    [BroadcastReceiver(Exported = false)]
    [IntentFilter(new[] {
        Intent.ActionBatteryChanged,
        Intent.ActionPowerConnected,
        Intent.ActionPowerDisconnected
    })]
    public class BatteryBroadcastReceiver : BroadcastReceiver
    {
        // Last logged percentage for this receiver instance. Starting at -1 makes the first valid
        // reading log.
        int lastLevel = -1;

        public override void OnReceive(Context context, Intent intent)
        {
            if( !Log.Logger.Loggers.Any() )
            {
                Log.Logger.installAppender(new LogCatAppender());

                var at = NLogAppender.CrateNew(context);
                if( at != null )
                    Log.Logger.installAppender(at);
            }

            if( intent.Action == Intent.ActionPowerConnected )
            {
                Log.Logger.info("*****************************");
                Log.Logger.info("****** Power Connected ******");
                Log.Logger.info("*****************************");
            }
            if( intent.Action == Intent.ActionPowerDisconnected )
            {
                Log.Logger.info("****************************");
                Log.Logger.info("**** Power Disconnected ****");
                Log.Logger.info("****************************");
            }

            int level = intent.GetIntExtra("level", -1);
            int scale = intent.GetIntExtra("scale", -1);
            int temp = intent.GetIntExtra("temperature", -1);
            int voltage = intent.GetIntExtra("voltage", -1);

            // The raw level is scaled by the reported scale, so level 90 with scale 200 gives 45.
            // The same scale is applied to the voltage figure.
            int levelPct = level * 100 / scale;
            int voltagePct = voltage * 100 / scale;

            // Missing extras default to -1, and the level and scale checks keep such intents from
            // being logged.
            if( levelPct != lastLevel && level >= 0 && scale > 0 )
            {
                lastLevel = levelPct;

                var s = new StringBuilder();
                s.Append("\n");
                s.Append("**");
                s.Append($"\n** Battery Lvl: {levelPct}");
                s.Append($"\n** Battery Tmp: {temp}");
                s.Append($"\n** Battery Vlt: {voltagePct}");
                Log.Logger.info(s.ToString());
            }
        }
    }
}
