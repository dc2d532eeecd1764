using System;
using System.Collections.Generic;
using MOT.Om.Incident;

namespace MOT.Sql.task.sync.incident
{
    /// <summary>
    /// Message on an incident action; master_id links it to its parent.
    /// </summary>
    public interface IIncidentMessage
    {
        int Id { get; set; }
        int incidentActionResId { get; set; }
        int master_id { get; set; }
        string Message { get; set; }

        DateTime MessageTimestamp { get; set; }
        int RES_FEEDBACK { get; set; }

        /// <summary>
        /// Message attachment is relevant and have to be synch along with a message.
        /// </summary>
        List<IIncidentMessageAttach> Attachments { get; set; }
    }
}
