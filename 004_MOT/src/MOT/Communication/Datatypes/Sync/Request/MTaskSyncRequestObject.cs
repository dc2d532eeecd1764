/*
 * Per-item sync request object for tasks. It extends MSyncRequestObject with a Partial flag and a
 * TaskListSyncType code, and declares the task list type codes as constants.
 */
using EvviRel.AppBase.Xml;
using MOT.Communication.Datatypes.Sync;

namespace MOT.Communication.Datatypes.Sync.Request
{

    public class MTaskSyncRequestObject : MSyncRequestObject
    {
        /// <summary>
        /// Task list type codes; MTaskListSyncObject declares 70 beside them. TaskListSyncType is a
        /// plain int, so its setter accepts values outside this set.
        /// </summary>
        public const int ACTIVE_TASK = 10;
        public const int WORKBASKET_TASK = 20;
        public const int SCHEDULED_TASK = 30;
        public const int SCHEDULED_NHOURS_TASK = 35;
        public const int CLOSED_TASK = 40;
        public const int PULL_TASK = 60;
        private bool _Partial;
        private int _TaskListSyncType;

        public override System.String getJavaEntityClassName() { return "ch.evvirel.mlogistics.monomot.comm.datatypes.sync.request.MTaskSyncRequestObject"; }

        public bool Partial
        {
            get { return this._Partial; }
            set { SetProperty(ref this._Partial, value); }
        }

        public int TaskListSyncType
        {
            get { return this._TaskListSyncType; }
            set { SetProperty(ref this._TaskListSyncType, value); }
        }

    }
}
