/*
 * Holds one row of the conversations table, written by ConversationStorage from sync data, with
 * property names that match its columns ignoring case; ENTITY_ID and ENTITY_CID are nullable, so a
 * conversation need not belong to an entity.
 */
namespace MOT.Messaging.Storage
{
    using System;
    using EvviRel.AppBase.Db;

    /// <summary>
    /// A conversation as the device keeps it, one row of tbconversation.
    /// </summary>
    [TableName(TableName)]
    [AutoIncrementalId(false)]
    public class OmConversation : IConversation
    {
        /// <summary>
        /// Also names the table in ConversationStorage's create statement and queries.
        /// </summary>
        public const string TableName = "tbconversation";

        public string FromName { get; set; }
        public string ToName { get; set; }
        public int CONVERSATION_TYPE { get; set; }
        public DateTime CREATE_DT { get; set; }
        public int? ENTITY_CID { get; set; }
        public long? ENTITY_ID { get; set; }
        public int FROM_CID { get; set; }
        public long FROM_ID { get; set; }
        public long ID { get; set; }
        public int STATUS { get; set; }
        public int TO_CID { get; set; }
        public long TO_ID { get; set; }
        public DateTime UPDATE_DT { get; set; }
        public DateTime? MAX_ITEM_UPDATE_DT { get; set; }
        public int UNREAD_MSG_COUNTER { get; set; }
    }
}
