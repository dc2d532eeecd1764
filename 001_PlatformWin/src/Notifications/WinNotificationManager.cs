/*
 * Process-wide list of notifications for the desktop UI, created once by the static constructor.
 * Every change is posted to the main form's thread, so the ObservableCollection is modified only
 * there and a call returns before its change is applied. HasNotifications is computed from the
 * count, and PropertyChanged for it is raised when the list may have switched between empty and
 * non-empty.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Notifications;
using Platform_Win.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Media;
using Notification = EvviRel.AppBase.Notifications.Notification;

namespace Platform_Win.Notifications
{
    public class WinNotificationManager : INotifyPropertyChanged
    {
        public static WinNotificationManager Instance { get; private set; }

        static WinNotificationManager()
        {
            Instance = new WinNotificationManager();
        }

        private WinNotificationManager() { }

        public bool HasNotifications
        {
            get { return _notifications.Count > 0; }
        }

        private readonly ObservableCollection<Notification> _notifications = new ObservableCollection<Notification>();

        /// <summary>
        /// The exclamation sound plays at once, before the queued add has run. The property change
        /// is raised only for the first item, the 0 to 1 transition.
        /// </summary>
        public void AddNotification(EvviRel.AppBase.Notifications.Notification notification)
        {
            MainForm.Instance.BeginInvoke(() =>
            {
                _notifications.Add(notification);
                if (_notifications.Count == 1)
                {
                    OnPropertyChanged(nameof(HasNotifications));
                }
            });
            SystemSounds.Exclamation.Play();
        }

        /// <summary>
        /// Raises the property change only when the list is empty after the removal.
        /// </summary>
        public void RemoveNotification(Notification notification)
        {
            MainForm.Instance.BeginInvoke(() =>
            {
                _notifications.Remove(notification);
                if (_notifications.Count == 0)
                {
                    OnPropertyChanged(nameof(HasNotifications));
                }
            });
        }

        /// <summary>
        /// On the UI thread the clearing runs at once, and it is also posted through
        /// PostponeExecuteInUI in every case. Removing items one by one with RemoveAt(0) raises a
        /// collection change for each item.
        /// </summary>
        public void RemoveNotifications()
        {
            Action action = () =>
            {
                while (_notifications.Any())
                {
                    _notifications.RemoveAt(0);
                }
                OnPropertyChanged(nameof(HasNotifications));
            };

            if (WinPlatform.Instance.IsUIThread())
            {
                action();
            }
            MApplication.Instance.PostponeExecuteInUI(action, null);

        }

        /// <summary>
        /// BeginInvoke needs a window handle, so before the main form has one this call does
        /// nothing. The matches are copied with ToList because removing items while enumerating the
        /// live collection would throw; the property change is raised once per removed item.
        /// </summary>
        public void RemoveNotification(string key, int id)
        {
            if (!MainForm.Instance.IsHandleCreated)
            {
                return;
            }
            MainForm.Instance.BeginInvoke(() =>
            {
                foreach (var notification in _notifications.Where(x => x.Id == id && x.Key == key).ToList())
                {
                    _notifications.Remove(notification);
                    OnPropertyChanged(nameof(HasNotifications));
                }
            });
        }

        /// <summary>
        /// Returns the live collection typed as IEnumerable, not a copy, as Notifications does.
        /// </summary>
        public IEnumerable<Notification> AsEnumerable()
        {
            return _notifications.AsEnumerable();
        }

        public IEnumerable<Notification> Notifications { get { return _notifications; } }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
