/*
 * Subscribes its own OnEvent method, by event name via reflection, to a publisher's event, while
 * keeping the real handler's target only through a WeakReference. The publisher therefore holds
 * this wrapper strongly but not the target. Each event rebuilds the handler from the stored
 * MethodInfo and the weak target and invokes it. Once the target has been collected, the next
 * event unsubscribes the wrapper.
 */
namespace EvviRel.AppBase.WeakEvents
{
    using System;
    using System.Collections.Concurrent;
    using EvviRel.AppBase.Log;
    using EvviRel.AppBase.Utils;

    /// <summary>
    /// Class for registering to a publisher's event by name while holding the handler's target only weakly.
    /// </summary>
    public class WeakTypedEventHandler<THandler, TSender, TArgs>
    {
        private WeakReference _weakRef;
        
        private object _publisher;
        private string _publisherEventName;

        private Delegate _del;
        private System.Reflection.MethodInfo _method;
        private object _publisherHandler;

        public WeakTypedEventHandler(object publisher, THandler hnd, string publisherEventName)
        {
            // THandler must be a delegate type matching OnEvent(TSender, TArgs). Otherwise this
            // cast or the CreateDelegate in SubscribePublisher throws.
            Delegate del = (Delegate)(object)hnd;
            if (del.Target != null)
                _weakRef = new WeakReference(del.Target);
            _method = del.Method;

            _publisher = publisher;
            _publisherEventName = publisherEventName;

            SubscribePublisher(publisher, publisherEventName);
        }

        void SubscribePublisher(object publisher, string eventName)
        {
            Type type = publisher.GetType();
            var eventInfo = type.GetEvent(eventName);

            if (eventInfo == null)
            {
                throw new Exception(eventName + " event was not found on publisher type: " + type.FullName);
            }

            // OnEvent is looked up by name, so it must stay public. The same _del instance is
            // needed later for removal.
            _del = GetType().GetMethod("OnEvent").CreateDelegate(typeof(THandler), this);
            _publisherHandler = eventInfo.GetAddMethod().Invoke(publisher, new object[] { _del });
        }

        void UnsubscribePublisher(object publisher, string eventName)
        {
            Type type = publisher.GetType();
            var evt = type.GetEvent(eventName);

            if (evt == null)
            {
                throw new Exception(eventName + " event was not found on publisher type: " + type.FullName);
            }

            evt.GetRemoveMethod().Invoke(publisher, new object[] { _del });
        }

        public void Unsubscribe()
        {
            // Clearing _publisher below makes any later call a no-op.
            if (_publisher == null) return;

            UnsubscribePublisher(_publisher, _publisherEventName);
            _publisher = null;
        }

        Delegate GetHandler()
        {
            if (_weakRef != null)
            {
                if (_weakRef.Target != null)
                    return _method.CreateDelegate(typeof(THandler), _weakRef.Target);
            }
            else
            {
                return _method.CreateDelegate(typeof(THandler), null);
            }
            return null;
        }

        public void OnEvent(TSender sender, TArgs e)
        {
            if (_weakRef == null || _weakRef.IsAlive)
            {
                GetHandler()?.DynamicInvoke(sender, e);
            }
            else
            {
                Unsubscribe();
            }

        }
    }
}
