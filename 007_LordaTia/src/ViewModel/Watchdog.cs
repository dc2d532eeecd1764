/*
 * Runs an action once after a delay unless it is stopped first. Start arms a cancellable
 * Task.Delay, whose continuation clears the token source and IsRunning and then runs the action.
 * Stop cancels that delay so the continuation skips the action. Reset re-arms the full delay, and
 * Trigger runs the action at once on the caller's thread before re-arming.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace LordaTia.ViewModel
{
    public class Watchdog
    {
        readonly int _sleepMs;
        readonly Action _act;

        CancellationTokenSource _tokenSource;

        public Watchdog(int sleepMs, Action act)
        {
            if (act == null) throw new ArgumentNullException(nameof(act));

            _act = act;
            _sleepMs = sleepMs;
        }

        public void Start()
        {
            // Calling Start while the timer is already armed does nothing and does not restart the
            // countdown; Reset does that.
            if (_tokenSource != null)
            {
                return;
            }
            
            _tokenSource = new CancellationTokenSource();
            System.Threading.Tasks.Task.Delay(_sleepMs, _tokenSource.Token)
                .ContinueWith(t =>
                {
                    if (!t.IsCanceled)
                    {
                        _tokenSource = null;
                        IsRunning = false;
                        _act();
                    }
                });
            IsRunning = true;
        }
       

        public void Stop()
        {
            if (_tokenSource == null)
            {
                return;
            }
            
            // The field is cleared before Cancel, so a Start that follows can arm a new source
            // straight away.
            var copy = _tokenSource;
            _tokenSource = null;
            copy.Cancel();
            IsRunning = false;
        }
        

        public void Reset()
        {
            Stop();
            Start();
        }

        public bool IsRunning { get; private set; }

        public void Trigger()
        {
            Stop();
            _act();
            Start();
        }
    }
}
