using System.Collections.Generic;
using MOT.Communication.Datatypes.Task;

namespace MOT.Bl.TaskFSM
{
    /// <summary>
    /// Context attribute recording which event started a propagation and which tasks it has already
    /// reached, so forwarding between parent and children does not loop.
    /// </summary>
    public class ForwardingInfo
    {
        private bool fatherWillBeStoredInDB { get; set; }

        private TaskFsmEvent rootEvent;

        private HashSet<MTask> propagated = new HashSet<MTask>();

        public ForwardingInfo(TaskFsmEvent rootEvent, MTask task, bool fatherWillBeStoredInDB)
        {
            this.rootEvent = rootEvent;
            this.fatherWillBeStoredInDB = fatherWillBeStoredInDB;
            propagated.Add(task);
        }

        /// <summary>
        /// The first call in a context records the root event and the storage flag; later calls
        /// only add the current task, keeping the first flag.
        /// </summary>
        public static void Forward(TaskFsmContext context, bool fatherWillBeStoredInDB)
        {
            var info = context.GetAttribute<ForwardingInfo>(typeof(ForwardingInfo));
            if (info == null)
            {
                info = new ForwardingInfo(context.CurrentEvent, context.Task, fatherWillBeStoredInDB);
                context.SetAttribute<ForwardingInfo>(info);
            }
            else
            {
                info.propagated.Add(context.Task);
            }
        }

        /// <summary>
        /// Is forwarded to the current task (event)
        /// </summary>
        /// <param name="context"></param>
        /// <returns>without event, false - else compares event!</returns>
        public static bool IsForwarded(TaskFsmContext context)
        {
            var info = context.GetAttribute<ForwardingInfo>(typeof(ForwardingInfo));
            // Without forwarding info the context is never treated as forwarded.
            if (info == null) return false;
            else return info.rootEvent != context.CurrentEvent; // needs comparing, beause a new context with new event is given when parent sull continue with children
        }

        /// <summary>
        /// Answers if Father will be sotred in DB
        /// </summary>
        /// <param name="context"></param>
        /// <returns>true if will be stored, false elsewhere</returns>
        public static bool FatherWillBeStoredInDB(TaskFsmContext context)
        {
            var info = context.GetAttribute<ForwardingInfo>(typeof(ForwardingInfo));
            if (info == null) return false;
            else return info.fatherWillBeStoredInDB;
        }

        /// <summary>
        /// Lets a propagation skip tasks it has already dispatched to in this context.
        /// </summary>
        public static bool HasBeenForwarded(TaskFsmContext context, MTask task)
        {
            var info = context.GetAttribute<ForwardingInfo>(typeof(ForwardingInfo));
            if (info == null) return false;
            return info.propagated.Contains(task);
        }
    }
}
