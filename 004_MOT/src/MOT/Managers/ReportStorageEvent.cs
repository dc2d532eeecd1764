/*
 * Event data for report-storage notifications: what kind of change happened, the report templates
 * involved, and optional entity and task-allocation ids, where null means the id does not apply.
 */
using System;
using System.Collections.Generic;
using MOT.Communication.Datatypes.Report;

namespace MOT.Managers
{
    public class ReportStorageEvent: EventArgs
    {
        public ReportStorageEventType EventType       { get; private set; }
        public List<MReportTemplate>  Synchronized    = null;
        public int? TaskAllocId;
        public int? EntityId;

        /// <summary>
        /// The constructor takes entityId before taskAllocId, which is the reverse of the field
        /// declaration order, so positional callers must follow this signature.
        /// </summary>
        public ReportStorageEvent(ReportStorageEventType eventType, List<MReportTemplate> synchronized, int? entityId, int? taskAllocId)
        {
            EventType = eventType;
            Synchronized = synchronized;
            TaskAllocId = taskAllocId;
            EntityId = entityId;
        }
    }
}
