/*
 * Calendar item sync request object for resource calendars. It inherits the Start/End window and
 * adds only its own class name.
 */
using System;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using MOT.Communication.Datatypes.Sync;

namespace MOT.Communication.Datatypes.Sync.Request.Calendaritems {
	public class MResourceCalendarsSyncRequestObject : MCalendarItemsSyncRequestObject {

		public override System.String getJavaEntityClassName () { return "ch.evvirel.mlogistics.monomot.comm.datatypes.sync.request.calendaritems.MResourceCalendarsSyncRequestObject"; } 
	}
}
