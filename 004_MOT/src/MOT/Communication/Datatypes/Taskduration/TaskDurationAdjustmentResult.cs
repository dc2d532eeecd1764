/*
 * Holds a Hash and a TaskId as the outcome of a task duration adjustment, the Hash as a long and
 * the TaskId as an int. Both are value types, so a fresh instance reports 0 for each rather than
 * null.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Taskduration
{
    public class TaskDurationAdjustmentResult : BindableBase, IBean
    {
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.taskduration.TaskDurationAdjustmentResult";
        }

        public long Hash
        {
            get
            {
                return _Hash;
            }
            set
            {
                SetProperty(ref _Hash, value, "Hash");
            }
        }
        public int TaskId
        {
            get
            {
                return _TaskId;
            }
            set
            {
                SetProperty(ref _TaskId, value, "TaskId");
            }
        }

        #region
        private long _Hash;
        private int _TaskId;

        #endregion
    }
}
