/*
 * Keeps event handlers so that instance subscribers are held only by weak reference and can be
 * collected, while handlers without a target are held strongly. Adds go through CorrectedAdd,
 * which purges collected entries when the list is full and skips duplicate instance handlers.
 * Raise either dispatches at once through _raise or, for UI-only delivery requested off the UI
 * thread, queues the call in SmartWeakEventUIHandler until its NotifyAll runs. The list is
 * modified only under a lock on _delegates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Utils;

namespace EvviRel.AppBase.WeakEvents
{
    public sealed class SmartWeakEvent<T> : ISmartWeakEvent
        where T : EventArgs
    {
        /// <summary>
        /// A target-less handler keeps StrongDelegate; a handler with a target keeps only its
        /// method and a weak reference to the target, and StrongDelegate stays null so the delegate
        /// does not root the target.
        /// </summary>
        private class WeakEventEntry
        {
            public readonly MethodInfo MethodInfo;
            public readonly WeakReference InstanceReference;
            public readonly Delegate StrongDelegate;

            public WeakEventEntry(MethodInfo methodInfo, WeakReference instanceReference, Delegate strongDelegate)
            {
                MethodInfo = methodInfo;
                InstanceReference = instanceReference;
                StrongDelegate = instanceReference == null ? strongDelegate : null;
            }
        }

        /// <summary>
        /// Capacity 16 drives purging: when Count reaches Capacity, CorrectedAdd removes collected
        /// entries first, so with 16 entries of which 5 are dead, the next add shrinks the list to
        /// 11 and then adds the 12th.
        /// </summary>
        readonly List<WeakEventEntry> _delegates = new List<WeakEventEntry>(16);


        public void Add(EventHandler<T> eh)
        {
            CorrectedAdd(eh);
        }

        /// <summary>
        /// Reflection checks that the delegate's Invoke takes (object, EventArgs-derived) and
        /// returns void before it is registered like Add.
        /// </summary>
        public void ForceAdd(Delegate d)
        {
            var methodInfo = d.GetType().GetMethod("Invoke");
            if (methodInfo == null || methodInfo.GetParameters().Length != 2)
                throw new ArgumentException("Type of delegate not valid");
            if (methodInfo.GetParameters()[0].ParameterType != typeof(object))
                throw new ArgumentException("Type of first parameter must be sender");
            var paramInfo = methodInfo.GetParameters()[1];
            if (!(typeof(EventArgs).IsAssignableFrom(paramInfo.ParameterType)))
                throw new ArgumentException("Type of second parameter must be derived from EventArgs");
            if (methodInfo.ReturnType != typeof(void))
                throw new ArgumentException("Return type must be void");
            CorrectedAdd(d);
        }

        void CorrectedAdd(Delegate handler)
        {
            if (handler == null)
                return;
            lock (_delegates)
            {
                if (_delegates.Count == _delegates.Capacity)
                    RemoveDeadReferences();

                // Duplicates are found only among instance handlers with a live target and the
                // same method, so a static handler added twice gets two entries.
                var newEntry = _delegates.FirstOrDefault(
                    wea => wea.InstanceReference != null && wea.InstanceReference.IsAlive &&
                           wea.InstanceReference.Target == handler.Target &&
                           wea.MethodInfo == handler.Method
                );
                if (newEntry != null)
                    return;

                WeakReference reference = handler.Target != null ? new WeakReference(handler.Target) : null;
                _delegates.Add(new WeakEventEntry(handler.Method, reference, handler));
            }
        }

        void RemoveDeadReferences()
        {
            lock (_delegates)
            {
                _delegates.RemoveAll(wea => wea.InstanceReference != null && !wea.InstanceReference.IsAlive);
            }
        }

        public void Remove(EventHandler<T> eh)
        {
            Delegate d = eh;
            Remove(d);
        }

        /// <summary>
        /// Removes any entry whose target has been collected, any with the same target and method
        /// as d, and, when d has no target, any entry whose method equals d's, whatever its target.
        /// </summary>
        public void Remove(Delegate d)
        {
            if (d == null)
                return;
            lock (_delegates)
            {
                _delegates.RemoveAll(
                    wea => wea.InstanceReference != null && (wea.InstanceReference.Target == null ||
                           wea.InstanceReference.Target == d.Target && Equals(wea.MethodInfo, d.Method)) ||
                           d.Target == null && Equals(wea.MethodInfo, d.Method)
                );
            }
        }

        /// <summary>
        /// Nothing is raised with no entries or while BindNotificationManager suspends
        /// notifications for this thread. If MApplication or its Platform is missing, the call is
        /// raised directly even with onlyInUi.
        /// </summary>
        public void Raise(object sender, EventArgs e, bool onlyInUi = false)
        {
            if (_delegates.Count == 0)
                return;

            if (BindNotificationManager.Instance.NotificationSuspendedForThread())
                return;
            if (onlyInUi && MApplication.Instance != null
                         && MApplication.Instance.Platform != null
                         && !MApplication.Instance.Platform.IsUIThread())
            {
                SmartWeakEventUIHandler.Instance.AddNotification(this, sender, e);
            }
            else
            {
                _raise(sender, e, onlyInUi);
            }
        }

        void _raise(object sender, EventArgs e, bool onlyInUi)
        {
            if (onlyInUi)
            {
                if (MApplication.Instance != null
                    && MApplication.Instance.Platform != null
                    && MApplication.Instance != null)
                {
                    if (!MApplication.Instance.Platform.IsUIThread())
                    {
                        throw new InvalidOperationException("Using background raise in UI thread??");
                    }
                }
            }

            bool deadFound = false;
            var param = new object[] {sender, e};
            WeakEventEntry[] delsArr;
            // Handlers run on a snapshot taken under the lock, so they can subscribe or
            // unsubscribe during the raise, and no lock is held while handler code runs.
            lock (_delegates)
            {
                delsArr = _delegates.ToArray();
            }

            foreach (var del in delsArr)
            {
                object key = null;
                try
                {
                    if (del.InstanceReference != null)
                    {
                        key = del.InstanceReference.Target;
                        if (key != null)
                        {
                            // Instance handlers are invoked by reflection on the recovered target;
                            // a collected target is only flagged here and purged after the loop.
                            del.MethodInfo.Invoke(key, param);
                        }
                        else
                        {
                            deadFound = true;
                        }
                        continue;
                    }

                    del.StrongDelegate.DynamicInvoke(param);
                }
                catch (TargetInvocationException ex)
                {
                    // Reflection wraps a handler's own exception in TargetInvocationException, so
                    // it is logged and the remaining handlers still run; key is null for static
                    // handlers.
                    Logger.info("CustomTargetInvocationException: " +
                                (key != null ? key.ToString() : null));
                    Logger.error(ex);
                }
                catch (Exception ex)
                {
                    // Any other exception is rethrown, which stops the remaining handlers and
                    // skips the purge.
                    Logger.info("CustomException: " +
                                (key != null ? key.ToString() : null));
                    Logger.error(ex);
                    throw;
                }
            }

            if (deadFound)
            {
                RemoveDeadReferences();
            }
        }

        public bool HasEventEntries()
        {
            return _delegates.Count > 0;
        }
    }
}
