/*
 * A single message record: id, master_id, sender and profile name, text, item type, status,
 * feedback fields, and create and update timestamps.
 */
namespace MOT.Messaging
{
    using System;

    public interface IConversationItem
    {
        long ID { get; set; }
        int FEEDBACK { get; set; }
        long master_id { get; set; }
        DateTime CREATE_DT { get; set; }
        DateTime UPDATE_DT { get; set; }
        long FROM_ID { get; set; }
        int FROM_CID { get; set; }
        string FromName { get; set; }
        string ProfileName { get; set; }
        string MESSAGE_TEXT { get; set; }
        int FEEDBACK_USER { get; set; }
        int ITEM_TYPE { get; set; }
        int STATUS { get; set; }
    }
}
