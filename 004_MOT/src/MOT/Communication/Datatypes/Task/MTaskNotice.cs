/*
 * Describes a notice on a task: a type code, text, author, contact name, optional date and
 * duration, and attachments. It implements ITaskNotice. The HQL constants list the known notice
 * type codes. TextFormatted splits the text into display lines on each read. master_id is a plain
 * auto property that does not go through SetProperty.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using MOT.Sql.task.sync;

namespace MOT.Communication.Datatypes.Task
{
    public class MTaskNotice : BindableBase, IBean, ITaskNotice
    {
        /// <summary>
        /// Builds a new list on every read, so changes to the returned list never reach Text.
        /// </summary>
        [Transient]
        public List<string> TextFormatted
        {
            get
            {
                // A null Text yields null, not an empty list, so callers need a null check.
                if (Text == null) return null;
                // Splits on '\r' and '\n' separately, so a CRLF break produces an empty entry. For
                // example, "a\r\nb" gives "a", "" and "b".
                var _tx = Text.Split('\r', '\n');
                if (_tx.Length == 0) return null;
                return new List<string>(_tx);
            }
        }
        public int master_id { get; set; }

        public virtual string getJavaEntityClassName()
        {
            return
                "ch.evvirel.mlogistics.monomot.comm.datatypes.task.MTaskNotice";
        }

        /// <summary>
        /// NoticeType is checked against these codes, which are spaced in steps of 10 from 0 to 70.
        /// The NoticeType setter accepts any integer.
        /// </summary>
        public const int NONE_HQL = 0;
        public const int INTERNAL_HQL = 10;
        public const int PROBDESC_HQL = 20;
        public const int EXTERNAL_HQL = 30;
        public const int DISPACHER_HQL = 40;
        public const int CUSTOMERCALL_HQL = 50;
        public const int WORKLOG_HQL = 60;
        public const int REMOTE_HQL = 70;
        private List<MNoticeAttachment> _Attachments;
        private string _ContactName;
        private int? _Duration;
        private int _Id;
        private DateTime? _NoticeDate;
        private int _NoticeType;
        private string _Text;
        private string _User;
        
        
        public List<MNoticeAttachment> Attachments { get { return _Attachments; } set { SetProperty(ref _Attachments, value); } }
        public string ContactName { get { return _ContactName; } set { SetProperty(ref _ContactName, value); } }
        public int? Duration { get { return _Duration; } set { SetProperty(ref _Duration, value); } }
        public int Id { get { return _Id; } set { SetProperty(ref _Id, value); } }
        public DateTime? NoticeDate { get { return _NoticeDate; } set { SetProperty(ref _NoticeDate, value); } }
        public int NoticeType { get { return _NoticeType; } set { SetProperty(ref _NoticeType, value); } }
        public string Text { get { return _Text; } set { SetProperty(ref _Text, value); } }
        public string User { get { return _User; } set { SetProperty(ref _User, value); } }
    }
}
