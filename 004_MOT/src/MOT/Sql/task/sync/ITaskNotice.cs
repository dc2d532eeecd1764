/*
 * Notice record with id, master_id, type, text, user, contact name, an optional date and duration,
 * and a list of MNoticeAttachment items.
 */
namespace MOT.Sql.task.sync
{
    using MOT.Communication.Datatypes.Task;
    using System;
    using System.Collections.Generic;

    public interface ITaskNotice
    {
        List<MNoticeAttachment> Attachments { get; set; }
        string ContactName { get; set; }
        int? Duration { get; set; }
        int Id { get; set; }
        int master_id { get; set; }
        DateTime? NoticeDate { get; set; }
        int NoticeType { get; set; }
        string Text { get; set; }
        string User { get; set; }
    }
}
