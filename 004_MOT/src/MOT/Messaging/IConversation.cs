/*
 * Conversation header record. Sender and recipient are each given by a numeric id plus a CID, and
 * the record also holds an optional linked entity, status, timestamps and an unread message
 * counter.
 */
namespace MOT.Messaging
{
    using System;

    public interface IConversation
    {
        string FromName { get; set; }
        string ToName { get; set; }
        int CONVERSATION_TYPE { get; set; }
        DateTime CREATE_DT { get; set; }
        /// <summary>
        /// ENTITY_CID and ENTITY_ID are both nullable, so a conversation need not point to an
        /// entity.
        /// </summary>
        int? ENTITY_CID { get; set; }
        long? ENTITY_ID { get; set; }
        int FROM_CID { get; set; }
        long FROM_ID { get; set; }
        long ID { get; set; }
        int STATUS { get; set; }
        int TO_CID { get; set; }
        long TO_ID { get; set; }
        DateTime UPDATE_DT { get; set; }
        DateTime? MAX_ITEM_UPDATE_DT { get; set; }
        int UNREAD_MSG_COUNTER { get; set; }
    }
}
