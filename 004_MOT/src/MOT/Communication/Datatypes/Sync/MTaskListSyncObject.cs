using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using MOT.Communication.Datatypes.Scheduling;
using System;

namespace MOT.Communication.Datatypes.Sync
{
    /// <summary>
    /// Sync object for a task list, tagged with the list kind it belongs to.
    /// </summary>
    public class MTaskListSyncObject : MSyncObject
    {
        /// <summary>
        /// Task list type codes beside those of MTaskSyncRequestObject.
        /// </summary>
        public static class MTaskListSyncEnum
        {
            /// <summary>
            /// The WMS elements grouped in a task.
            /// </summary>
            public const int WMSElementsGroupedInTask = 70;
        }

        private int _TaskListSyncType;

        public override String getJavaEntityClassName()
        { return "ch.evvirel.mlogistics.monomot.comm.datatypes.sync.MTaskListSyncObject"; }

        /// <summary>
        /// Holds one of the task list type codes, such as those declared on MTaskSyncRequestObject.
        /// </summary>
        public int TaskListSyncType
        {
            get { return this._TaskListSyncType; }
            set { SetProperty(ref this._TaskListSyncType, value); }
        }
    }
}
