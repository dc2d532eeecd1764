using MOT.Communication;
using System;
using System.Net.NetworkInformation;
using System.Threading.Tasks;

namespace MOT.Helpers
{
    /// <summary>
    /// Implement the following interface in the viewmodel to use for delayed server search
    /// </summary>
    public interface IDelayedListUpdate
    {
        string GetFilter();
    }

    /// <summary>
    /// Helps to implement an delayed server search while entering characters in a typeahead search field.
    /// </summary>
    public class DelayedListUpdateHelper
    {
        private string _token;
        const int _waitingIntervalMsecDefault = 600;
        private readonly int _waitingIntervalMsec;
        readonly Action _updateListEvent;
        readonly IDelayedListUpdate _vm;
        readonly object _lockObj = new object();

        /// <summary>
        /// Constructor to create a new one for each search field
        /// </summary>
        /// <param name="updateListEvent">the action to call at the end of the delay if nothing happens in between</param>
        /// <param name="vm">An implementation of the IDelayedListUpdate Interface</param>
        /// <param name="waitingInterval">The length in msec waiting after the last action before to call the updateListEvent</param>
        public DelayedListUpdateHelper(Action updateListEvent, IDelayedListUpdate vm, int? waitingInterval = null)
        {
            _updateListEvent = updateListEvent;
            _vm = vm;
            _waitingIntervalMsec = waitingInterval ?? _waitingIntervalMsecDefault;
        }

        /// <summary>
        /// Call on every keystroke. The first call starts one waiting task; later calls during the
        /// wait only change the filter that task reads.
        /// </summary>
        public void FilterChanged()
        {
            Task.Run(() =>
            {
                // while entering new letters, search new after the waiting interval following the last character entered.
                lock (_lockObj)
                {
                    // A wait is already running and will pick up the new filter, so this call
                    // starts no second update.
                    if (_token != null)
                    {
                        return;
                    }

                    // Loops until the filter has not changed for a whole interval. The wait is
                    // never pulsed, so each pass lasts the full interval: typing "ab" quickly
                    // gives one update about 600 ms after the "b".
                    while (_token != _vm.GetFilter())
                    {
                        _token = _vm.GetFilter();
                        System.Threading.Monitor.Wait(_lockObj, _waitingIntervalMsec);
                    }
                    // Cleared inside the lock so the next keystroke after this point starts a
                    // fresh wait.
                    _token = null;
                }

                // Runs outside the lock and on a pool thread, so the action must marshal to the UI
                // itself if it needs to.
                _updateListEvent();
            });
        }
    }
}
