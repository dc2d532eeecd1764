/*
 * Returns the outcome of a task duration change as a pair of longs, a Hash and a TaskId.
 * TaskDurationAdjustmentResult declares its TaskId as an int, so copying this TaskId into that one
 * needs an explicit cast.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Taskduration
{
    public class ChangeTaskDurationResult : BindableBase, IBean
    {
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.taskduration.ChangeTaskDurationResult";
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
        public long TaskId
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
        private long _TaskId;

        #endregion
    }
}
