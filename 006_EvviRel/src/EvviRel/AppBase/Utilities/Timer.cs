/*
 * Raises the Tick event from a dedicated long-running task, either once or repeatedly, waiting a
 * fixed interval between ticks. Start resets a ManualResetEvent and starts the prepared task. The
 * loop waits on that event for the interval, so Stop, which sets it, ends the wait at once. Stop
 * also swaps in a fresh unstarted task so that Start can be called again, and an old loop whose
 * task id no longer matches exits. Exceptions from handlers are logged and do not end the loop.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.WeakEvents;

namespace EvviRel.AppBase.Utilities
{
    public class TimerEventArgs : EventArgs
    {
        private object _Tag;
        public object Tag { get { return _Tag; } set { _Tag = value; } }
    }
    public class Timer : IDisposable
    {
        protected SmartWeakEvent<EventArgs> _WETick = new SmartWeakEvent<EventArgs>();
        private Task task;
        private ManualResetEvent timerCycle;
        private double milliseconds;
        private object _Tag;
        private bool _Periodic;
        private bool _RaiseAtStartup;
        private static int nextInstance;

        public object Tag { get { return _Tag; } set { _Tag = value; } }
        public bool Periodic { get { return _Periodic; } set { _Periodic = value; } }
        public bool RaiseAtStartup { get { return _RaiseAtStartup; } set { _RaiseAtStartup = value; } }

        public Timer(double milliseconds)
        {
            this.milliseconds = milliseconds;
            // Created unstarted. Calling Start twice without a Stop in between starts the same
            // task twice, which Task.Start rejects with InvalidOperationException.
            task = new Task(restart, TaskCreationOptions.LongRunning);
            Periodic = true;
            RaiseAtStartup = true;

            // Manual reset, so once Stop signals it, the event stays signalled until Start resets
            // it.
            timerCycle = new ManualResetEvent(false);
        }

        public Timer(TimeSpan timeSpan)
            : this(timeSpan.TotalMilliseconds)
        {
        }

        public void Start()
        {
            timerCycle.Reset();
            task.Start();
        }

        public void Stop()
        {
            // If Start runs again before the old loop sees the signal, the reset hides the signal,
            // but the task-id check in the loop still ends that old loop.
            task = new Task(restart, TaskCreationOptions.LongRunning);
            timerCycle.Set();
        }

        private void restart()
        {
            // The thread is named and registered with ThreadContext for the lifetime of the loop,
            // and removed when the loop ends.
            int inst = nextInstance++;

            Thread.CurrentThread.Name = "TimerThreadCtx" + inst;
            ThreadContext.AddCurrentThread(Thread.CurrentThread.Name);

            do
            {
                // With RaiseAtStartup and a 1000 ms interval, ticks come at 0, 1000, 2000 ms;
                // without it they come at 1000, 2000 ms. If Periodic is false and RaiseAtStartup
                // is true, the timer ticks once and then still waits out one interval before it
                // ends.
                if (RaiseAtStartup)
                    tick();

                if (timerCycle.WaitOne(TimeSpan.FromMilliseconds(milliseconds)) || Task.CurrentId != task.Id)
                    break;

                if (!RaiseAtStartup)
                    tick();

            } while (Periodic);

            ThreadContext.RemoveCurrentThread();
        }

        private void tick()
        {
            try
            {
                TimerEventArgs ee = new TimerEventArgs();
                ee.Tag = Tag;
                _WETick.Raise(this, ee, false);
            }
            catch (Exception ex)
            {
                Logger.error(ex);
            }
        }

        #region IDisposable Member

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        bool disposed;
        /// <summary>
        /// The finalizer passes false, so in that case only the disposed flag is set and the event
        /// handle is left to its own finalization.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    if (timerCycle != null)
                    {
                        timerCycle.Dispose();
                        timerCycle = null;
                    }
                }
                disposed = true;
            }
        }

        /// <summary>
        /// Handlers are kept in _WETick and run on the timer thread, not on the thread that
        /// subscribed.
        /// </summary>
        public event EventHandler<EventArgs> Tick
        {
            add { _WETick.Add(value); }
            remove { _WETick.Remove(value); }
        }


        #endregion


        //destructor gets called in case user forgot to call Dispose()
        ~Timer()
        {
            Dispose(false);
        }
    }
}
