/*
 * Calendar item sync request object for absence requests. It adds no fields to
 * MCalendarItemsSyncRequestObject, only its own Java-style class name.
 */
using System;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using MOT.Communication.Datatypes.Sync;

namespace MOT.Communication.Datatypes.Sync.Request.Calendaritems {
	public class MAbsenceRequestsSyncRequestObject : MCalendarItemsSyncRequestObject {

		public override System.String getJavaEntityClassName () { return "ch.evvirel.mlogistics.monomot.comm.datatypes.sync.request.calendaritems.MAbsenceRequestsSyncRequestObject"; } 
	}
}
