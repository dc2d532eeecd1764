/*
 * Calendar item sync request object for task works. It carries only the inherited Start/End window
 * and the fields of MSyncRequestObject, and overrides the class name string.
 */
using MOT.Communication.Datatypes.Sync.Request;
using System;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using MOT.Communication.Datatypes.Scheduling;
using MOT.Communication.Datatypes.Sync;
using MOT.Communication.Datatypes.Calendar;

namespace MOT.Communication.Datatypes.Sync.Request.Calendaritems
{
    public class MTaskWorksSyncRequestObject : MCalendarItemsSyncRequestObject
    {
        public override System.String getJavaEntityClassName()
        { return "ch.evvirel.mlogistics.monomot.comm.datatypes.sync.request.calendaritems.MTaskWorksSyncRequestObject"; }
    }
}
