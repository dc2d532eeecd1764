namespace MOT.Messaging.Storage
{
    using System;
    using EvviRel.AppBase.Db;

    /// <summary>
    /// A message of a conversation as the device keeps it, one row of tbconversationitem; master_id
    /// is the id of its conversation. REPLY_TO is the message it answers.
    /// </summary>
    [TableName(TableName)]
    [AutoIncrementalId(false)]
    public class OmConversationItem : IConversationItem
    {
        public const string TableName = "tbconversationitem";

        public long ID { get; set; }
        public int FEEDBACK { get; set; }
        public long master_id { get; set; }
        public DateTime CREATE_DT { get; set; }
        public DateTime UPDATE_DT { get; set; }
        public long FROM_ID { get; set; }
        public int FROM_CID { get; set; }
        public string FromName { get; set; }
        public string ProfileName { get; set; }
        public string MESSAGE_TEXT { get; set; }
        public int FEEDBACK_USER { get; set; }
        public int ITEM_TYPE { get; set; }
        public int STATUS { get; set; }
        public long? REPLY_TO { get; set; }
    }
}
