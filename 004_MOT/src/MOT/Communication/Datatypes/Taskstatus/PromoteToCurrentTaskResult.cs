/*
 * Holds the single result of promoting a task to current: a nullable long NewTaskId, where null
 * stays distinct from an id of 0. Its long type matches NewTaskId in AcknowledgeTaskResult.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Taskstatus
{
    public class PromoteToCurrentTaskResult : BindableBase, IBean
    {
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.taskstatus.PromoteToCurrentTaskResult";
        }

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

        #region
        private long? _NewTaskId;

        #endregion
    }
}
