/*
 * Carries the answer to acknowledging a task: the current MResourceCalendar, an optional new task
 * id, a resource status code, and a hash and an MTask held in the two properties suffixed Local.
 * All members start at their defaults, so the references are null and the numbers 0 until set.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using MOT.Communication.Datatypes.Resourcecalendar;
using MOT.Communication.Datatypes.Task;

namespace MOT.Communication.Datatypes.Taskstatus
{
    public class AcknowledgeTaskResult : BindableBase, IBean
    {
        /// <summary>
        /// NewHashLocal and NewTaskLocal come before the Java class name method and read and write
        /// the private _NewHash and _NewTask fields.
        /// </summary>
        public long NewHashLocal
        {
            get
            {
                return _NewHash;
            }
            set
            {
                SetProperty(ref _NewHash, value, "NewHash");
            }
        }
        public MTask NewTaskLocal
        {
            get
            {
                return _NewTask;
            }
            set
            {
                SetProperty(ref _NewTask, value, "NewTask");
            }
        }
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.taskstatus.AcknowledgeTaskResult";
        }

        public MResourceCalendar CurrentCalendar
        {
            get
            {
                return _CurrentCalendar;
            }
            set
            {
                SetProperty(ref _CurrentCalendar, value, "CurrentCalendar");
            }
        }
        /// <summary>
        /// Nullable, so null stays distinct from an id of 0.
        /// </summary>
        public long? NewTaskId
        {
            get
            {
                return _NewTaskId;
            }
            set
            {
                SetProperty(ref _NewTaskId, value, "NewTaskId");
            }
        }
        public int ResourceStatus
        {
            get
            {
                return _ResourceStatus;
            }
            set
            {
                SetProperty(ref _ResourceStatus, value, "ResourceStatus");
            }
        }

        #region
        private long _NewHash;
        private MTask _NewTask;
        private MResourceCalendar _CurrentCalendar;
        private long? _NewTaskId;
        private int _ResourceStatus;

        #endregion
    }
}
