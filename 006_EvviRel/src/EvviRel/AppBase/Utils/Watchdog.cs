/*
 * Runs a one-shot countdown that calls a callback after a fixed delay, unless it is stopped or
 * reset first. Start schedules a delayed task tied to a cancellation source. Stop cancels that
 * task and clears the source, so the continuation sees a cancelled task and skips the callback.
 * Reset restarts the countdown, and Trigger runs the callback at once and then restarts it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace EvviRel.AppBase.Utils
{
    public class Watchdog : IDisposable
    {
        private readonly int ms;

        private readonly Action act;

        /// <summary>
        /// Non-null only while a countdown is pending; Start treats it as the already-started
        /// guard.
        /// </summary>
        private CancellationTokenSource cts;

        private bool isRunning;

        private bool disposed;

        public Watchdog(int sleepMs, Action act)
        {
            if (act == null)
            {
                throw new ArgumentNullException("act");
            }

            this.act = act;
            this.ms = sleepMs;
        }

        public void Start()
        {
            if (this.cts != null)
            {
                return;
            }

            this.cts = new CancellationTokenSource();

            // ContinueWith also runs when the delay is cancelled, which is why InternalElapsed
            // checks IsCanceled.
            Task.Delay(this.ms, this.cts.Token)
                    .ContinueWith(this.InternalElapsed);
            IsRunning = true;
        }

        public void Stop()
        {
            if (this.cts == null)
            {
                return;
            }

            // Clearing the field before cancelling lets Start arm a fresh countdown right away, as
            // Reset does.
            var cts = this.cts;
            this.cts = null;
            cts.Cancel();

            IsRunning = false;
        }

        public void Reset()
        {
            this.Stop();
            this.Start();
        }

        public bool IsRunning
        {
            get
            {
                return this.isRunning;
            }

            private set
            {
                this.isRunning = value;
            }
        }

        public void Trigger()
        {
            // Stopping first keeps the pending countdown from firing the callback a second time.
            this.Stop();

            this.act();
            this.Start();
        }

        public void Dispose()
        {
            this.Dispose(true);

            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    if (this.cts != null)
                    {
                        this.cts.Cancel();
                        this.cts.Dispose();

                        this.cts = null;
                    }
                }

                this.disposed = true;
            }
        }

        ~Watchdog()
        {
            Dispose(false);
        }

        private void InternalElapsed(Task task)
        {
            if (!task.IsCanceled)
            {
                // Clearing the field before the callback lets the callback call Start to rearm.
                this.cts = null;
                IsRunning = false;
                this.act();
            }
        }
    }
}
