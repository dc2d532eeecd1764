/*
 * Sync request for task lists. It extends MSyncRequest with a partial-task flag and a list of
 * nullable int codes.
 */
using System;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using MOT.Communication.Datatypes.Sync;
using System.Collections.Generic;

namespace MOT.Communication.Datatypes.Sync.Request
{

    public class MTaskListSyncRequest : MSyncRequest
    {
        private bool _EnablePartialTask;
        /// <summary>
        /// Starts null. Entries are nullable ints, and this class does not check them against any
        /// code set.
        /// </summary>
        private List<int?> _RequestSet;

        public override System.String getJavaEntityClassName() { return "ch.evvirel.mlogistics.monomot.comm.datatypes.sync.request.MTaskListSyncRequest"; }

        public bool EnablePartialTask
        {
            get { return this._EnablePartialTask; }
            set { SetProperty(ref this._EnablePartialTask, value); }
        }

        public List<int?> RequestSet
        {
            get { return this._RequestSet; }
            set { SetProperty(ref this._RequestSet, value); }
        }

    }
}
