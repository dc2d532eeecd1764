/*
 * Holds SmartWeakEvent raises that were requested for the UI thread while off it, in one lazily
 * created shared list. AddNotification appends under a lock from any thread; NotifyAll takes and
 * clears a snapshot under the lock and replays each entry outside it, so entries added by handlers
 * meanwhile wait for the next NotifyAll.
 */
using System;
using System.Collections.Generic;
using EvviRel.AppBase.WebView;

namespace EvviRel.AppBase.WeakEvents
{
    public class SmartWeakEventUIHandler
    {
        static SmartWeakEventUIHandler _instance;
        public static SmartWeakEventUIHandler Instance => _instance ?? (_instance = new SmartWeakEventUIHandler());

        readonly List<NotificationDataContainer> _currentNotifications = new List<NotificationDataContainer>();

        private SmartWeakEventUIHandler()
        {
        }

        public void AddNotification(ISmartWeakEvent swe, object snd, EventArgs e)
        {
            lock (_currentNotifications)
            {
                _currentNotifications.Add(new NotificationDataContainer {SWE = swe, Sender = snd, Args = e});
            }
        }

        /// <summary>
        /// With onlyInUI true it must run on the UI thread, where each replayed Raise dispatches
        /// directly; with false, Raise delivers on the calling thread.
        /// </summary>
        public void NotifyAll(bool onlyInUI = true)
        {
            if (onlyInUI && !MApplication.Instance.Platform.IsUIThread())
            {
                throw new InvalidOperationException("Only ui pls!");
            }

            NotificationDataContainer[] notificationsTodo;

            lock (_currentNotifications)
            {
                notificationsTodo = _currentNotifications.ToArray();
                _currentNotifications.Clear();
            }

            foreach (var n in notificationsTodo)
            {
                n.SWE.Raise(n.Sender, n.Args, onlyInUI);
            }
        }
    }

    class NotificationDataContainer
    {
        internal ISmartWeakEvent SWE { get; set; }
        internal object Sender { get; set; }
        internal EventArgs Args { get; set; }
    }
}
