using System;
using System.Collections.Generic;
using EvviRel.AppBase.Model;
using MOT.Sql.task.sync.incident;

namespace MOT.Om.Incident
{
    /// <summary>
    /// Incident message kept on the device (MessageStorage) until it is sent with its attachments.
    /// </summary>
    public class MOTIncidentMessage : BindableBase, IIncidentMessage
    {
        public int Id { get; set; }
        public int incidentActionResId { get; set; }
        public int master_id { get; set; }
        public string Message { get; set; }
        public DateTime MessageTimestamp { get; set; }
        public int RES_FEEDBACK { get; set; }
        public List<IIncidentMessageAttach> Attachments { get; set; }
    }

    /// <summary>
    /// Photo or audio attachment of an incident message; Type holds an IIncidentMessageAttachmentType.
    /// </summary>
    public class MOTIncidentMessageAttach : BindableBase, IIncidentMessageAttach
    {
        private bool _IsPlaying;

        public byte[] Body { get; set; }
        public string BodyBase64 => Body == null ? null : Convert.ToBase64String(Body);
        public int Cid { get; set; }
        public long Id { get; set; }
        public long? TempAttachClientId { get; set; }
        public string Name { get; set; }
        public bool IsImage => Type == (int)IIncidentMessageAttachmentType.PHOTO;
        public int Type { get; set; }

        public bool IsPlaying
        {
            get => _IsPlaying;
            set => SetProperty(ref _IsPlaying, value);
        }
    }
}
