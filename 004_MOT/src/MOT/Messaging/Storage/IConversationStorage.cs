/*
 * Generic storage contract for conversations of type T and items of type Y. It covers loading by
 * id or by entity, creating and updating items, unread counts, update timestamps and merging sync
 * results that include closed conversations. The Notification event raises
 * ConversationStorageEventArgs for listeners.
 */
namespace MOT.Messaging.Storage
{
    using ch.evvirel.mlogistics.core;
    using MOT.Sql.sync.conversation;
    using System;
    using System.Collections.Generic;

    public interface IConversationStorage<T, Y>
        where T : IConversation
        where Y : IConversationItem
    {
        DateTime? GetConversationMinUpdateDT();

        event EventHandler<ConversationStorageEventArgs> Notification;

        /// <summary>
        /// Only conversationId is required; skipSyncItem defaults to true, and addWhere and maxRes
        /// default to null.
        /// </summary>
        List<IConversationItem> LoadItems(long conversationId, bool skipSyncItem = true, string addWhere = null, int? maxRes = null);

        IConversationItem LoadLastItem(long conversationId);

        /// <summary>
        /// Returns a single T, while LoadConversationsByEntity returns a list of IConversation for
        /// the same entity id and optional CID.
        /// </summary>
        T LoadConversationByEntity(long entiyId, int? entityCId);

        List<IConversation> LoadConversationsByEntity(long entiyId, int? entityCId);

        T LoadConversationById(long id);

        /// <summary>
        /// itemType defaults to 0 and replyTo to null, so a plain message call needs only the
        /// conversation, text and timestamp.
        /// </summary>
        void CreateAndStoreConversationItem(IConversation conversation, string newMsgTxt, DateTime timestamp, int itemType = 0, int? replyTo = null);

        void SaveSyncResult(IEnumerable<IConversation> conversations, IEnumerable<IConversationItem> items, QueryList<QrClosedConversation> closed);

        void UpdateItem(IConversation conversation, List<IConversationItem> items);

        void Update(IConversation conversation);

        int GetUnreadItemCount();

        List<IConversation> LoadAllConversations();

        void SaveConversationItem(IEnumerable<IConversationItem> conversItems);
        DateTime? GetConversationItemMaxUpdateDT(long iD);
    }
}
