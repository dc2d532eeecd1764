/*
 * Plays short sounds and alarms on Android through MediaPlayer, using three bundled raw sound
 * resources. Each play method first checks the muted state from the base class and returns without
 * sound when it is muted. The two alarm methods also switch the ringer to normal mode and raise
 * the music stream to at least MinVolume before playback. Each started player releases itself
 * through the shared completion handler.
 */
using System;

using Android.Content;

using Android.Media;

using EvviRel.AppBase;
using EvviRel.AppBase.Log;

using _Microsoft.Android.Resource.Designer;

namespace EvviRel.PlatformAndroid
{
    public class AAudioManager : EvviRel.AppBase.AudioManager
    {
		/// <summary>
		/// Set Minimum device volume.
		/// </summary>
	    public static int MinVolume;

        /// <summary>Recordings of the system sound recorder are 3GPP files.</summary>
        public override string RecordingFileExtension => "3gp";
        #region Properties

        /// <summary>
        /// Raw resource IDs passed to MediaPlayer.Create: the low-tone one for PlayLowToneAlarm,
        /// the alarm one for PlayAlarm, the plain sound for PlaySingle.
        /// </summary>
        int lowToneAlarmResource = Resource.Raw.lowtonealarm;
        int defaultAlarmResource = Resource.Raw.defaultalarm;
        int defaultSoundResource = Resource.Raw.defaultsound;
        /// <summary>
        /// In this class these values are only stored and read back for log messages.
        /// </summary>
        int count, interval;
        private const int AlarmRequestCode = 12345678;
        protected DateTime? snoozeUntilTime = null;

        public int Count
        {
            get { return this.count; }
            set { this.count = value; }
        }

        public int Interval
        {
            get { return this.interval; }
            set { this.interval = value; }
        }

        #endregion

        #region Void Methods
        /// <summary>
        /// Play Alarm
        /// </summary>
        public override void PlaySingle()
        {
            Logger.info($"{nameof(PlaySingle)}() IsMuted = {IsMuted()}");

            if (IsMuted())
            {
                return;
            }
            var mediaPlayer = MediaPlayer.Create(MainActivity.Instance, this.defaultSoundResource);
            // Set only after Start and the Completion subscription both succeed. If either throws,
            // the finally block disposes the player, because Handle_Prepared would never run to
            // release it.
            var started = false;
            try
            {
                mediaPlayer.Start();
                mediaPlayer.Completion += Handle_Prepared;
                started = true;
            }
            finally
            {
                if (mediaPlayer != null && !started)
                {
                    mediaPlayer.Dispose();
                }
            }
        }

        public override void PlayAlarm()
        {
            Logger.info($"{nameof(PlayAlarm)}() IsMuted = {IsMuted()} Count={Count}");

            if (IsMuted())
            {
                return;
            }
            var mediaPlayer = MediaPlayer.Create(MainActivity.Instance, this.defaultAlarmResource);
            var started = false;
            try
            {
				// Fetched on every call, so each alarm reapplies the ringer mode and volume, even
				// if the user changed them since the last alarm.
				var audioManager = (Android.Media.AudioManager)MainActivity.Instance.GetSystemService(Context.AudioService);

				// Any exception from changing the ringer mode is swallowed, so the volume check
				// and playback still go ahead.
				try
				{
					audioManager.RingerMode = RingerMode.Normal;
				}
				catch 
				{
				    // ignored
				}

				// Only raises the volume, never lowers it. With MinVolume 5 and a current volume
				// of 3, it is set to 5 and the system volume UI is shown. A volume of 7 is left
				// alone. With MinVolume at its default of 0, nothing changes.
				if (audioManager.GetStreamVolume(Stream.Music) < MinVolume)
				{
					audioManager.SetStreamVolume(Stream.Music, MinVolume, VolumeNotificationFlags.ShowUi);
				}

				mediaPlayer.Start();
                mediaPlayer.Completion += Handle_Prepared;
                started = true;
            }
            finally
            {
                if (mediaPlayer != null && !started)
                {
                    mediaPlayer.Dispose();
                }
            }
        }

        public override void PlayLowToneAlarm()
        {
            Logger.info($"{nameof(PlayLowToneAlarm)}() IsMuted = {IsMuted()} Count={Count}");
            if (IsMuted())
            {
                return;
            }

           // Same steps as PlayAlarm, with the low-tone resource.
           var mediaPlayer = MediaPlayer.Create(MainActivity.Instance, this.lowToneAlarmResource);
            var started = false;
            try
            {
                var audioManager = (Android.Media.AudioManager)MainActivity.Instance.GetSystemService(Context.AudioService);

                try
                {
					audioManager.RingerMode = RingerMode.Normal;
                }
                catch 
                {
                    // ignored
                }
                
                if (audioManager.GetStreamVolume(Stream.Music) < MinVolume)
                {
                    audioManager.SetStreamVolume(Stream.Music, MinVolume, VolumeNotificationFlags.ShowUi);
                }

                mediaPlayer.Start();
                mediaPlayer.Completion += Handle_Prepared;
                started = true;
            }
            finally
            {
                if (mediaPlayer != null && !started)
                {
                    mediaPlayer.Dispose();
                }
            }
        }

        /// <summary>
        /// Runs when playback completes. It releases the finished player, so each play call creates
        /// its own MediaPlayer. A sender that is not a MediaPlayer is ignored.
        /// </summary>
        private void Handle_Prepared(object sender, EventArgs eventArgs)
        {
            Logger.info("Count=" + Count.ToString());
            var mediaPlayer = sender as MediaPlayer;
            if (mediaPlayer == null)
            {
                return;
            }
            mediaPlayer.Release();
        }

        #endregion

        #region Extended Methods

        /// <summary>
        /// Timer expiry triggers no audio action on this platform.
        /// </summary>
        protected override void OnTimerEllapsed()
        {
        }

        #endregion
    }
}
