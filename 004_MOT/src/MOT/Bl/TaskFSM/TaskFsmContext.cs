using MOT.Communication.Datatypes.Task;
using MOT.Storage;
using EvviRel.AppBase.Db;
using EvviRel.AppBase;
using EvviRel.AppBase.Log;
using System;
using System.Collections.Generic;
using EvviRel.AppBase.Utilities;
using Log = EvviRel.AppBase.Log;

namespace MOT.Bl.TaskFSM
{
    /// <summary>
    /// Carries the FSM, target task, current event and transition, and named attributes through one
    /// dispatch.
    /// </summary>
    public class TaskFsmContext
    {
        public TaskFsm FSM { get; private set; }

        public MTask Task { get; set; }

        /// <summary>
        /// Always read again from the task model by id, unlike Task, which may be a stale copy.
        /// </summary>
        public MTask UpdatedTask 
        {
            get
            {
                return MLApplication.MLInstance.MOTModel.TaskModel.FindTaskOrChildById(taskId);
            }
        }

        public TaskFsmEvent CurrentEvent { get; set; }

        public TaskFsmTransition CurrentTransition { get; set; }

        public Action<TaskFsmTransition> OnTransitionDone { get; set; }

        public bool Forwarded { get; set; }

        private Dictionary<object, object> attributes;

        private int taskId;

        private bool taskUpdatedInThisContext; // dirty

        public TaskFsmContext(TaskFsm fsm, MTask t)
        {
            FSM = fsm;
            taskId = t.Id;
            Task = t;
        }

        public TaskFsmContext(TaskFsmContext ctx)
        {
            taskUpdatedInThisContext = false;
            FSM = ctx.FSM;
            taskId = ctx.taskId;
            Task = ctx.Task;
            CurrentEvent = ctx.CurrentEvent;
            CurrentTransition = ctx.CurrentTransition;
            OnTransitionDone = ctx.OnTransitionDone;
            Forwarded = ctx.Forwarded;
            // The attribute dictionary is shared, not copied, so attributes set on a copy are
            // visible in the source context.
            attributes = ctx.attributes;
        }

        /// <summary>
        /// Clone this context
        /// NOTE: most of the time we don't need a clone because it is not asynchronously executed
        /// and is ok to share it among transitions. Only used when the task is executed in bg.
        /// </summary>
        /// <returns></returns>
        public TaskFsmContext Clone()
        {
            var clonedCtx = new TaskFsmContext(this);
            // Only the event is cloned; Task and attributes stay shared with the original context.
            clonedCtx.CurrentEvent = Cloner.Clone(clonedCtx.CurrentEvent);
            return clonedCtx;
        }

        /// <summary>
        /// Update the task variable with the latest (supposedly, unless it has been previously set in this context) version stored
        /// in the DB.
        /// </summary>
        public void UpdateTask ()
        {

            // Reloads at most once per context; later calls keep the first reloaded task even if
            // the store changes again.
            if (taskUpdatedInThisContext)
                return;

            if (Task == null)
                return;

            // Task becomes null if the task is no longer found.
            Task = MLApplication.MLInstance.MOTModel.TaskModel.FindTaskOrChildById(Task.Id);
            taskUpdatedInThisContext = true;
        }

        /// <summary>
        /// Use only if you're implementing a behavior, such, as force events, in which you don't directly handle the event
        /// to be processed but send it to either the master or the secondary FSM
        /// </summary>
        /// <param name="currentEvent"></param>
        public TaskFsmEvent SetCurrentEvent (TaskFsmEvent currentEvent)
        {
            var old = CurrentEvent;
            CurrentEvent = currentEvent;
            return old;
        }

        public TaskFsmTransition SetCurrentTransition (TaskFsmTransition currentTransition)
        {
            var old = CurrentTransition;
            CurrentTransition = currentTransition;
            return old;
        }

        public MTask SetTask(MTask task)
        {
            var previousTask = Task;
            taskId = task.Id;
            Task = task;
            return previousTask;
        }

        public void SetAttribute (string name, Object obj)
        {
            if (obj == null)
            {
                throw new ArgumentException("object was null");
            }

            if (attributes == null)
            {
                attributes = new Dictionary<Object, Object>();
            }

            // The named form replaces an existing value and logs a warning.
            if (attributes.Remove(name))
            {
                Log.Logger.warn("Replace attribute with key {0}", name);
            }

            attributes.Add(name, obj);
        }

        public Object GetAttribute (string name)
        {
            if (attributes == null)
            {
                return null;
            }

            Object obj;

            if (attributes.TryGetValue(name, out obj))
            {
                return obj;
            }

            return null;
        }

        public void SetAttribute<T> (T obj)
        {
            if (obj == null)
            {
                throw new ArgumentException("object was null");
            }

            if (attributes == null)
            {
                attributes = new Dictionary<Object, Object>();
            }

            // The typed form uses the runtime type's full name as the key and throws on a
            // duplicate; GetAttribute<T> must be given that same runtime type.
            attributes.Add(obj.GetType().FullName, obj);
        }

        public T GetAttribute<T>(Type typ) where T:class
        {
            if (attributes == null)
            {
                return default(T);
            }

            Object obj;

            if (attributes.TryGetValue(typ.FullName, out obj))
            {
                return (T)obj;
            }

            return default(T);
        }
    }
}
