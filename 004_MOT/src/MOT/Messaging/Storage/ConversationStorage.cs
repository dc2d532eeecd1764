/*
 * Stores conversations of type T and their messages of type Y in two local tables. Reads go
 * through ExecuteQuery and are then filtered and sorted in memory with LINQ. Every write takes
 * _lock around its database calls and raises Notification only after releasing it. Messages
 * composed on the device are saved with negative ids, and SaveItems removes those of a
 * conversation as soon as server messages for it arrive. GetConversationItemMaxUpdateDT looks only
 * at positive ids, so device-only messages never count as received, and closed conversations are
 * deleted together with their messages.
 */
namespace MOT.Messaging.Storage
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using EvviRel.AppBase.Db;
    using EvviRel.AppBase.Utils;
    using ch.evvirel.mlogistics.core;
    using MOT.Sql.sync.conversation;

    /// <summary>
    /// Keeps the conversations (T) and their messages (Y) of the resource in the local database,
    /// in tbconversation and tbconversationitem. Every write raises Notification with the
    /// conversations it touched. Messages written on the device get a negative id until the
    /// server's copy of them arrives with the next sync.
    /// </summary>
    public class ConversationStorage<T, Y> : IConversationStorage<T, Y>
        where T : class, IConversation, new()
        where Y : class, IConversationItem, new()
    {
        private const int TableVersion = 1;

        /// <summary>
        /// Serialises writes from this instance only; reads take no lock, so a read can run between
        /// the steps of SaveSyncResult.
        /// </summary>
        private readonly object _lock = new object();

        /// <summary>
        /// Read anew on every access, so the storage always uses the application's current
        /// database.
        /// </summary>
        private static Database Db => MLApplication.MLInstance.DB;

        /// <summary>
        /// Raised after each write, outside _lock, with the conversations that write touched, so
        /// handlers can query the storage again.
        /// </summary>
        public event EventHandler<ConversationStorageEventArgs> Notification;

        protected ConversationStorage()
        {
            // The column names match, ignoring case, the properties of OmConversation that
            // ExecuteQuery fills; both tables are created with TableVersion.
            Db.CreateTable(OmConversation.TableName,
                $"create table {OmConversation.TableName} (id bigint primary key, fromname text, toname text, conversation_type int(11), " +
                "create_dt int(11), entity_cid int(11), entity_id bigint, from_cid int(11), from_id bigint, status int(11), to_cid int(11), " +
                "to_id bigint, update_dt int(11), max_item_update_dt int(11), unread_msg_counter int(11))", TableVersion);
            Db.CreateTable(OmConversationItem.TableName,
                $"create table {OmConversationItem.TableName} (id bigint primary key, feedback int(11), master_id bigint, create_dt int(11), " +
                "update_dt int(11), from_id bigint, from_cid int(11), fromname text, profilename text, message_text text, feedback_user int(11), " +
                "item_type int(11), status int(11), reply_to bigint)", TableVersion);
        }

        private static List<T> AllConversations()
        {
            // int.MaxValue as the limit loads every row, and all filtering below happens in
            // memory.
            return Db.ExecuteQuery<T>($"select * from {OmConversation.TableName}", int.MaxValue);
        }

        private static List<Y> AllItems()
        {
            return Db.ExecuteQuery<Y>($"select * from {OmConversationItem.TableName}", int.MaxValue);
        }

        /// <summary>
        /// Copies the values of a conversation or message of another kind (e.g. a query row) into
        /// a new storage object.
        /// </summary>
        private static TTarget Copy<TTarget, TIface>(TIface source) where TTarget : TIface, new()
        {
            // An object that already is a TTarget is returned as it is and no copy is made.
            if (source is TTarget same)
                return same;
            var target = new TTarget();
            // Only the properties declared on TIface are copied, and properties the target adds
            // keep their defaults.
            foreach (var p in typeof(TIface).GetProperties())
                p.SetValue(target, p.GetValue(source));
            return target;
        }

        private void Notify(IEnumerable<IConversation> conversations)
        {
            Notification?.Invoke(this, new ConversationStorageEventArgs(conversations));
        }

        public DateTime? GetConversationMinUpdateDT()
        {
            var conversations = AllConversations();
            // With no conversation stored the result is null rather than a default date.
            return conversations.Count == 0 ? null : conversations.Min(c => c.UPDATE_DT);
        }

        public DateTime? GetConversationItemMaxUpdateDT(long iD)
        {
            // Positive ids only: the device's own copies are left out, so the result is the newest
            // server message of conversation iD.
            var items = AllItems().Where(i => i.master_id == iD && i.ID > 0).ToList();
            return items.Count == 0 ? null : items.Max(i => i.UPDATE_DT);
        }

        public List<IConversationItem> LoadItems(long conversationId, bool skipSyncItem = true, string addWhere = null, int? maxRes = null)
        {
            // addWhere is appended to the SQL as it is; the conversation filter, the sync-item
            // filter and the sort all run in memory after the query.
            var sql = $"select * from {OmConversationItem.TableName}" + (string.IsNullOrEmpty(addWhere) ? "" : " where " + addWhere);
            // With skipSyncItem true, the default, items that ConversationHelper.IsMotSync accepts
            // are left out.
            IEnumerable<Y> items = Db.ExecuteQuery<Y>(sql, int.MaxValue)
                .Where(i => i.master_id == conversationId && !(skipSyncItem && ConversationHelper.IsMotSync(i)))
                .OrderBy(i => i.CREATE_DT);
            // Take runs after the sort, so maxRes 3 returns the three oldest messages.
            if (maxRes.HasValue)
                items = items.Take(maxRes.Value);
            return items.Cast<IConversationItem>().ToList();
        }

        public IConversationItem LoadLastItem(long conversationId)
        {
            // The newest message by CREATE_DT with sync items excluded, or null when the
            // conversation has none.
            return LoadItems(conversationId).LastOrDefault();
        }

        public T LoadConversationByEntity(long entiyId, int? entityCId)
        {
            return ByEntity(entiyId, entityCId).FirstOrDefault();
        }

        public List<IConversation> LoadConversationsByEntity(long entiyId, int? entityCId)
        {
            return ByEntity(entiyId, entityCId).Cast<IConversation>().ToList();
        }

        /// <summary>
        /// The conversations of an entity, the newest first.
        /// </summary>
        private static IEnumerable<T> ByEntity(long entityId, int? entityCId)
        {
            // A null entityCId matches every class, and a conversation whose ENTITY_ID is null
            // never matches.
            return AllConversations()
                .Where(c => c.ENTITY_ID == entityId && (entityCId == null || c.ENTITY_CID == entityCId))
                .OrderByDescending(c => c.CREATE_DT);
        }

        public T LoadConversationById(long id)
        {
            return AllConversations().FirstOrDefault(c => c.ID == id);
        }

        public List<IConversation> LoadAllConversations()
        {
            // Most recently updated first.
            return AllConversations().OrderByDescending(c => c.UPDATE_DT).Cast<IConversation>().ToList();
        }

        public void CreateAndStoreConversationItem(IConversation conversation, string newMsgTxt, DateTime timestamp, int itemType = 0, int? replyTo = null)
        {
            // ID is the negated tick count of timestamp, e.g. ticks 637000000000000000 give id
            // -637000000000000000, so two messages with the same timestamp get the same id.
            var item = new Y
            {
                ID = -Math.Abs(timestamp.Ticks),
                master_id = conversation.ID,
                CREATE_DT = timestamp,
                UPDATE_DT = timestamp,
                FROM_ID = ConversationHelper.MySelfUId,
                FROM_CID = ConversationHelper.UserCId,
                FromName = MLApplication.MLInstance.ResourceModel.User?.FullName,
                ProfileName = MLApplication.MLInstance.ResourceModel.UserInfo?.Profile,
                MESSAGE_TEXT = newMsgTxt,
                ITEM_TYPE = itemType,
            };
            // REPLY_TO is set only when Y is OmConversationItem; for other item types replyTo is
            // dropped.
            if (item is OmConversationItem om)
                om.REPLY_TO = replyTo;
            lock (_lock)
            {
                Db.CreateOrUpdate(item);
            }
            // Only the given conversation is reported, and its own row is not written here.
            Notify(new[] { conversation });
        }

        public void SaveSyncResult(IEnumerable<IConversation> conversations, IEnumerable<IConversationItem> items, QueryList<QrClosedConversation> closed)
        {
            // Collects the stored copies of the incoming conversations for the notification;
            // closed conversations are not added.
            var touched = new List<IConversation>();
            lock (_lock)
            {
                foreach (var c in conversations.OrEmptyIfNull())
                {
                    var row = Copy<T, IConversation>(c);
                    Db.CreateOrUpdate(row);
                    touched.Add(row);
                }

                // Messages are written after their conversations and before the closed list is
                // applied, so messages that arrive for a closed conversation are removed again in
                // the same call.
                SaveItems(items);

                // A closed conversation leaves the device with its messages.
                var closedIds = new HashSet<long>(closed.OrEmptyIfNull().Select(c => c.ID));
                if (closedIds.Count > 0)
                {
                    // The messages are deleted first, then the conversation rows.
                    foreach (var i in AllItems().Where(i => closedIds.Contains(i.master_id)))
                        Db.Delete(typeof(Y), i.ID);
                    foreach (var id in closedIds)
                        Db.Delete(typeof(T), id);
                }
            }
            // Raised after the lock is released, even when touched is empty.
            Notify(touched);
        }

        public void SaveConversationItem(IEnumerable<IConversationItem> conversItems)
        {
            List<long> conversationIds;
            lock (_lock)
            {
                conversationIds = SaveItems(conversItems);
            }
            // Only conversations stored locally are reported, so ids of messages whose
            // conversation is missing drop out.
            Notify(AllConversations().Where(c => conversationIds.Contains(c.ID)).ToList());
        }

        /// <summary>
        /// Writes the server's messages; the device's own copies (negative ids) of the
        /// conversations that got messages are dropped, since the server's copies replace them.
        /// </summary>
        private List<long> SaveItems(IEnumerable<IConversationItem> items)
        {
            // A null sequence counts as empty, and then nothing is deleted or written.
            var list = items.OrEmptyIfNull().ToList();
            var conversationIds = list.Select(i => i.master_id).Distinct().ToList();
            // Every negative-id message of an affected conversation goes, even when the server
            // sent back only some of them; callers hold _lock, so no local message is added
            // between the delete and the writes.
            foreach (var local in AllItems().Where(i => i.ID < 0 && conversationIds.Contains(i.master_id)))
                Db.Delete(typeof(Y), local.ID);
            foreach (var i in list)
                Db.CreateOrUpdate(Copy<Y, IConversationItem>(i));
            return conversationIds;
        }

        public void UpdateItem(IConversation conversation, List<IConversationItem> items)
        {
            lock (_lock)
            {
                // Unlike SaveItems, this keeps the device's negative-id messages and does not
                // write the conversation itself.
                foreach (var i in items.OrEmptyIfNull())
                    Db.CreateOrUpdate(Copy<Y, IConversationItem>(i));
            }
            Notify(new[] { conversation });
        }

        public void Update(IConversation conversation)
        {
            lock (_lock)
            {
                // The conversation is copied to T unless it already is one, and the caller's
                // object goes into the notification.
                Db.CreateOrUpdate(Copy<T, IConversation>(conversation));
            }
            Notify(new[] { conversation });
        }

        public int GetUnreadItemCount()
        {
            // Counts over the messages of all conversations, negative-id ones included.
            return AllItems().Count(ConversationHelper.UnreadItemPredicate);
        }
    }
}
