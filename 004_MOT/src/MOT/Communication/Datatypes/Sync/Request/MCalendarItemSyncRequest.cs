/*
 * Sync request for calendar items, derived from MSyncRequest, so it also carries the key,
 * last-sync markers and sync list. It adds an optional Start/End window and one id string per kind
 * of item: absence requests, project allocs, resource calendars, additional resource calendars,
 * task allocs and task works. It also holds a nested CalendarItemsRequest.
 */
using MOT.Communication.Datatypes.Calendar;
using System;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using MOT.Communication.Datatypes.Sync;

namespace MOT.Communication.Datatypes.Sync.Request
{
    public class MCalendarItemSyncRequest : MSyncRequest
    {
        /// <summary>
        /// Each Ids field is a single string rather than a list. This class never splits, parses or
        /// validates it, so its format is set by the code that fills and reads it.
        /// </summary>
        string _AbsenceRequestIds;
        DateTime? _End;
        string _ProjectAllocIds;
        /// <summary>
        /// Held next to the flat fields. Nothing here keeps it in agreement with them.
        /// </summary>
        private CalendarItemsRequest _Request;
        string _ResourceAddtionalCalendarIds;
        string _ResourceCalendarIds;
        DateTime? _Start;
        string _TaskAllocIds;
        string _TaskWorkIds;

        public override String getJavaEntityClassName()
        { return "ch.evvirel.mlogistics.monomot.comm.datatypes.sync.request.MCalendarItemSyncRequest"; }

        public string AbsenceRequestIds
        {
            get { return _AbsenceRequestIds; }
            set { SetProperty(ref _AbsenceRequestIds, value); }
        }

        public DateTime? End
        {
            get { return _End; }
            set { SetProperty(ref _End, value); }
        }

        public string ProjectAllocIds
        {
            get { return _ProjectAllocIds; }
            set { SetProperty(ref _ProjectAllocIds, value); }
        }

        public CalendarItemsRequest Request {
            get { return this._Request; }
            set { SetProperty(ref this._Request, value); }
        }

        public string ResourceAddtionalCalendarIds
        {
            get { return _ResourceAddtionalCalendarIds; }
            set { SetProperty(ref _ResourceAddtionalCalendarIds, value); }
        }

        public string ResourceCalendarIds
        {
            get { return _ResourceCalendarIds; }
            set { SetProperty(ref _ResourceCalendarIds, value); }
        }

        public DateTime? Start
        {
            get { return _Start; }
            set { SetProperty(ref _Start, value); }
        }

        public string TaskAllocIds
        {
            get { return _TaskAllocIds; }
            set { SetProperty(ref _TaskAllocIds, value); }
        }

        public string TaskWorkIds
        {
            get { return _TaskWorkIds; }
            set { SetProperty(ref _TaskWorkIds, value); }
        }
    }
}
