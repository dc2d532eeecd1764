/*
 * Plays an alarm tone repeatedly on a background task that the constructor starts. Each pass logs
 * the call and mute state, plays the low or normal tone unless the manager reports muted,
 * decrements Count, then either ends or waits Interval milliseconds. Stop sets a flag that the
 * loop checks before its next pass.
 */
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using EvviRel.AppBase.Log;

namespace EvviRel.AppBase
{
    public class RepeatingAlarmContext
    {

        private int _Count;
        /// <summary>
        /// How many times the alarm should repeate.
        /// </summary>
        public int Count
        {
            get
            {
                return _Count;
            }
            set
            {
                _Count = value;
            }
        }
        private int _Interval;
        /// <summary>
        /// mSec period.
        /// </summary>

        public int Interval
        {
            get
            {
                return _Interval;
            }
            set
            {
                _Interval = value;
            }
        }

        private AudioManager Manager;

        public RepeatingAlarmContext(AudioManager mgr, int interval, int count, bool isLowTone)
        {
            Manager = mgr;
            IsLowTone = isLowTone;
            Count = count;
            Interval = interval;
            // Start runs immediately, so the tone choice, count and interval are assigned before
            // it.
            Start();
        }

        private bool _interrupted;
        private bool IsLowTone;

        protected virtual void Execute()
        {
            // An interval of zero or less plays nothing at all.
            if (Interval <= 0)
            {
                return;
            }

            _interrupted = false;
            while (!_interrupted)
            {
                Logger.info($"⭐o.Count: {Count}. Is muted {MApplication.Instance.IsMuteOnPhoneCall()}. ⭐⭐activeCalls: {MApplication.Instance.IsPhoneCallActive()}");
                if (!Manager.IsMuted())
                {
                    if (IsLowTone == false)
                    { 
                        Manager.PlayAlarm();  
                    }
                    else
                    {
                        Manager.PlayLowToneAlarm();
                    }
                    
                } 
                // The check comes after playing, so Count + 1 tones sound: with Count 2, tones
                // play at 2, 1 and 0, and the loop returns when Count reaches -1.
                Count = Count - 1;
                if (Count < 0)
                    return;
                else
                    System.Threading.Tasks.Task.Delay(Interval).Wait();
            }
        }
        public virtual void Start()
        {
            // The task runs Execute on the thread pool, so the constructor returns without waiting
            // for any tone.
            var t = new Task(Execute);
            t.Start();
        }

        public virtual void Stop()
        {
            Count = 0;
            // A pending delay still finishes; the loop then sees the flag and exits.
            _interrupted = true;
        }
    }
}
