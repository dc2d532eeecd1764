/*
 * In-memory cache of output containers keyed by their object id. Adding a container also
 * subscribes to database notifications, so a ConfigReceived event empties the cache; lookups
 * return null for unknown ids, and the Remove overloads drop every key matching the given parts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using MOT.Model;
using MOT.DB;

namespace MOT.Managers.Form
{
    public class ObjectTypeOutputContainer
    {
        public Dictionary<OutputContainerObjectId, BaseFieldsOutputContainer> OutputContainers { get; private set; } = new Dictionary<OutputContainerObjectId, BaseFieldsOutputContainer>();

        public void AddOutputContainer(BaseFieldsOutputContainer oc)
        {
            // Dictionary.Add throws if the key is already cached, so callers remove the old entry
            // first, as Store does.
            OutputContainers.Add(oc.ObjectId, oc);
            MLApplication.MLInstance.DB.DatabaseEventNotification += this.OnDBEvent;
        }

        private void OnDBEvent(object sender, DatabaseEvent e)
        {
            switch (e.EventType)
            {
                case DatabaseEventType.ConfigReceived:
                    {
                        OutputContainers.Clear();
                        break;
                    }
            }
        }

        public T GetOutputContainer<T>(OutputContainerObjectId objectId) where T : BaseFieldsOutputContainer
        {
            BaseFieldsOutputContainer container = null;
            if (!OutputContainers.TryGetValue(objectId, out container))
            {
                return null;
            }

            // A container cached under a different subtype makes this cast throw.
            return (T)container;
        }

        public void Remove(int id, string identifier)
        {
            // Keys are copied to a list first, since removing from the dictionary while
            // enumerating its Keys would throw.
            foreach (var key in OutputContainers.Keys.ToList())
            {
                if (key.Id == id && key.Identifier == identifier)
                {
                    OutputContainers.Remove(key);
                }
            }
        }

        public void Remove(string identifier)
        {
            foreach (var key in OutputContainers.Keys.ToList())
            {
                if (key.Identifier == identifier)
                {
                    OutputContainers.Remove(key);
                }
            }
        }

        public void Remove(int taskId)
        {
            // Drops every container of the task, whatever its id or identifier.
            foreach (var key in OutputContainers.Keys.ToList())
            {
                if (key.TaskId == taskId)
                {
                    OutputContainers.Remove(key);
                }
            }
        }
    }
}
