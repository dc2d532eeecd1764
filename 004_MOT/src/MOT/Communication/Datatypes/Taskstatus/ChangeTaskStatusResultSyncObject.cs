/*
 * Extends MSyncObject, keeping its Id, Key, Hash and other fields, and adds a TaskAllocId and a
 * NewStatus int. The override gives this subclass its own Java-style class name, so it reports
 * that name even when handled as an MSyncObject.
 */
using MOT.Communication.Datatypes.Sync;

namespace MOT.Communication.Datatypes.Taskstatus
{
    public class ChangeTaskStatusResultSyncObject : MSyncObject
    {
        public override string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.taskstatus.ChangeTaskStatusResultSyncObject";
        }

        public int NewStatus
        {
            get
            {
                return _NewStatus;
            }
            set
            {
                SetProperty(ref _NewStatus, value, "NewStatus");
            }
        }
        public int TaskAllocId
        {
            get
            {
                return _TaskAllocId;
            }
            set
            {
                SetProperty(ref _TaskAllocId, value, "TaskAllocId");
            }
        }

        #region
        private int _NewStatus;
        private int _TaskAllocId;

        #endregion
    }
}
