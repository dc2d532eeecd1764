/*
 * Blocks the sync loop between runs with an auto-reset event. The wait ends when the poll interval
 * runs out or when WakeUp or Stop sets the event. The interval is taken from stored parameters and
 * depends on whether a task is active and whether the last sync failed.
 */
using System;
using System.Threading;
using EvviRel.AppBase;
using EvviRel.AppBase.Utils;
using MOT;
using MOT.Storage;

namespace MOT.Synchronization
{
	public class SynchronizationScheduler
    {
        /// <summary>
        /// AutoResetEvent releases one waiter and resets itself. A Set made while nobody waits lets
        /// the next Schedule call return at once.
        /// </summary>
        protected readonly AutoResetEvent _waitEvent = new AutoResetEvent(false);

        public bool ForceInfiniteWait { get; set; }

        /// <summary>
        /// Seconds; 300 when the parameter is missing or empty, and Convert.ToInt32 throws on a
        /// non-numeric value.
        /// </summary>
        public int LongPollIntervalSecs
        {
            get
            {
                string pollIntervall = ParametersStorage.Instance.Get("LONG_POLLINTERVALL");
                if (pollIntervall.IsNullOrEmpty())
                {
                    return 300; // 300s = 5min
                }
                return Convert.ToInt32(pollIntervall);
            }
        }

        public int ShortPollIntervalSecs
        {
            get
            {
                string pollIntervall = ParametersStorage.Instance.Get("SHORT_POLLINTERVALL");
                if (pollIntervall.IsNullOrEmpty())
                {
                    return 60; // 60s = 1min
                }
                return Convert.ToInt32(pollIntervall);
            }
        }

        /// <summary>
        /// With an active task the long interval applies, otherwise the short one. A failed last
        /// sync overrides both with 10 seconds. Example: active task, no error, no parameter gives
        /// 300.
        /// </summary>
        public virtual int GetPollIntervall()
        {
            var lastSyncError = MLApplication.MLInstance?.MOTModel?.SynchronizationManager?.LastSynchError == true;

            var pollIntervall = MLApplication.MLInstance?.MOTModel?.TaskModel?.ActiveTask != null
                ? LongPollIntervalSecs
                : ShortPollIntervalSecs;

            if (lastSyncError)
            {
                pollIntervall = 10; // 10s for faster recovery in error case
            }

            return pollIntervall;
        }

        public virtual void Schedule()
        {
            if (ForceInfiniteWait == true)
            {
                _waitEvent.WaitOne();
            }
            else
            {
                // Converts seconds to the milliseconds that WaitOne expects.
                _waitEvent.WaitOne(GetPollIntervall() * 1000);
            }
        }

        /// <summary>
        /// Stopping only wakes the waiter; ending the loop is left to the caller.
        /// </summary>
        public virtual void Stop()
        {
            WakeUp();
        }

        public virtual void WakeUp()
        {
            _waitEvent.Set();
        }

  }
}
