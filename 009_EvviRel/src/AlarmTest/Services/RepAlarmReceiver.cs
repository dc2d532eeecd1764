/*
 * Handles the app's own non-exported repeating-alarm broadcast. It reads the heartbeat interval,
 * the remaining count and a first-run flag from the intent extras. It then hands the interval and
 * the decremented count back to the platform audio manager's RepeatingAlarm.
 */
using Android.App;
using Android.Content;
using System;
using EvviRel.AppBase;
using EvviRel.PlatformAndroid;

namespace AlarmTest.Services
{
    [BroadcastReceiver(Enabled = true, Exported = false)]
    [IntentFilter(new[] { "AlarmTest.Services.RepAlarmReceiver" }, Priority = 1000)]
    public class RepAlarmReceiver : BroadcastReceiver
    {
        private const string TAG = "Alarm Reveiver";
        public override void OnReceive(Context context, Intent intent)
        {

            try
            {
                global::Android.Util.Log.Debug("RepAlarmReceiver", "OnReceive");

                int time = intent.GetIntExtra(IAudioManager.PostHeartBeatTimeInterval, 0);
                int count = intent.GetIntExtra(IAudioManager.RemainHeartBeatTime, 0);
                // Each delivery uses up one repetition. An extra of 5 passes 4 on, and a missing
                // extra passes -1.
                count--;
                bool isStart = intent.GetBooleanExtra(IAudioManager.isFirst, false);

                // If the application or its platform is not created yet, the chain yields null and
                // the broadcast is ignored.
                var audioManager = (MApplication.Instance?.Platform)?.AudioManager;
                if (audioManager == null)
                    return;

                // A missing isFirst extra defaults to false, so Awake runs on every delivery
                // except one explicitly marked as first.
                if (!isStart)
                    audioManager.Awake();

                audioManager.RepeatingAlarm(time, count);
            }
            catch(Exception e)
            {
                
            }
        }
    }
}
