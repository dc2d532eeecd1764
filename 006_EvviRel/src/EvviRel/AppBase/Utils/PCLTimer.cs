using System;
using System.Threading;
using EvviRel.AppBase.Utils;

namespace EvviRel.AppBase.Utils
{
	#if TIZEN
	[Tizen.Applications.Preserve (AllMembers = true)]
	#endif
    public class PCLTimer : IDisposable
    {


        private Action<object> callBackTickTask;
        private object state;
        private CallbackTimer timer;
        private bool disposed = false;


        public PCLTimer(Action<object> callback, object state, int dueTimeMS, int periodMS)
        {
            this.callBackTickTask = callback;
            this.state = state;
            InitTimer(dueTimeMS, periodMS);
        }

        private void InitTimer(int dueTime, int period)
        {
            if (dueTime == Timeout.Infinite) return;
            timer = new CallbackTimer(this.callBackTickTask, this.state, dueTime, period);
        }

        public void Change(int dueTime, int period)
        {
            if (timer != null)
            {
                timer.Dispose();
                timer = null;
            }
            InitTimer(dueTime, period);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposed) return;
            if (disposing)
            {
                if (timer != null)
                {
                    timer.Dispose();
                    timer = null;
                }
            }
            disposed = true;
        }

        ~PCLTimer()
        {
            Dispose(false);
        }

    }
}
