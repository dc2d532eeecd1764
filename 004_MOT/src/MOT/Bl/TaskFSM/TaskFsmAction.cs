using MOT.Communication.Datatypes.Task;
using MOT.Storage;
using EvviRel.AppBase;

namespace MOT.Bl.TaskFSM
{
    /// <summary>
    /// A unit of work run when a transition fires; actions of one transition run in list order.
    /// </summary>
    public abstract class TaskFsmAction
    {
        public abstract void Execute(TaskFsmContext context);

        private bool _enabled = true;
        public virtual bool Enabled
        {
            get
            {
                return _enabled;
            }
            set
            {
                _enabled = value;
            }
        }
                
        public TaskFsmTransition Transition { get; set; }

        /// <summary>
        /// Filled at the time of calling Execute with the actual context received by the event dispatcher
        /// </summary>
        public TaskFsmContext Context { get; set; }

        /// <summary>
        /// Returning false for an enabled action aborts and rolls back the whole transition.
        /// </summary>
        public virtual bool SupportsEvent (TaskFsmEvent evt)
        {
            return true;
        }
    }
}
