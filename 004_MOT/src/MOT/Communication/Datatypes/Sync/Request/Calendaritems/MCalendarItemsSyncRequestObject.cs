/*
 * Base sync request object for calendar items. It extends MSyncRequestObject with an optional
 * Start and End time window, which the absence, resource calendar, task alloc and task work
 * subclasses inherit.
 */
using System;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using MOT.Communication.Datatypes.Sync;

namespace MOT.Communication.Datatypes.Sync.Request.Calendaritems {
    public class MCalendarItemsSyncRequestObject : MSyncRequestObject {
        /// <summary>
        /// Both bounds are nullable, and their order is not checked here.
        /// </summary>
        private System.Nullable<System.DateTime> _End;
        private System.Nullable<System.DateTime> _Start;

        public override System.String getJavaEntityClassName() { return "ch.evvirel.mlogistics.monomot.comm.datatypes.sync.request.calendaritems.MCalendarItemsSyncRequestObject"; }

        public System.Nullable<System.DateTime> End {
            get { return this._End; }
            set { SetProperty(ref this._End, value); }
        }

        public System.Nullable<System.DateTime> Start {
            get { return this._Start; }
            set { SetProperty(ref this._Start, value); }
        }

    }
}
