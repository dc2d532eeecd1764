using ch.evvirel.mlogistics.core;
using EvviRel.AppBase;
using Log = EvviRel.AppBase.Log;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.WeakEvents;
using MOT.Communication;
using MOT.Communication.Datatypes.Lov;
using MOT.Communication.Datatypes.Messaging;
using MOT.Managers;
using MOT.Messaging.Storage;
using MOT.Sql.sync.conversation;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace MOT.Messaging
{
    public class ConversationManager
    {
        public event EventHandler<ConversationManagerEvnArg> Notification
        {
            add { _Notification.Add(value); }
            remove { _Notification.Remove(value); }
        }

        private SmartWeakEvent<ConversationManagerEvnArg> _Notification = new SmartWeakEvent<ConversationManagerEvnArg>();

        private static ConversationManager _instance;

        public static ConversationManager Instance
        {
            get
            {
                // Lazily created and not thread-safe: two threads reaching this check together can
                // each create an instance. Init is postponed through the application, so the
                // unread counter stays 0 until the postponed work has run.
                if (_instance == null)
                {
                    _instance = CreateInstanceOf();
                    // The instance is stored before Init is queued, so callers receive it at once,
                    // without waiting for the first counter load.
                    MLApplication.MLInstance.PostponeExecuteBack(() =>
                    {
                        _instance.Init();
                    });
                }

                return _instance;
            }
        }

        public static ConversationManager GetInstanceWithoutCreation()
        { return _instance; }

        private static ConversationManager CreateInstanceOf()
        {
            return MLApplication.MLInstance.CreateConversationManager();
        }

        public ConversationSyncHandler SyncHandler { get; private set; }
        protected IConversationStorage<OmConversation, OmConversationItem> Storage { get; set; }

        protected ConversationManager()
        {
            this.Storage = MLApplication.MLInstance.CreateConversationStorage();
            Storage.Notification += On_Storage_Notification;


            SyncHandler = ConversationSyncHandler.Instance;
        }

        /// <summary>
        /// Unsubscribes from storage, resets the closed-conversation sync time and clears the
        /// singleton, so the next Instance access builds a fresh manager.
        /// </summary>
        public virtual void DisposeMe()
        {
            Storage.Notification -= On_Storage_Notification;
            ConversationSyncHandler.ResetClosedConversationSyncDt();

            SyncHandler = null;
            Storage = null;
            _cleanInstance();
        }

        private static void _cleanInstance()
        { _instance = null; }

        private void Init()
        {
            Task.Run(() =>
            {
                UpdateUnreadConversationItemCounter();
            });
        }

        private void UpdateUnreadConversationItemCounter()
        {
            try
            {
                this.UnreadCounter = Storage.GetUnreadItemCount();
            }
            catch (Exception ex)
            {
                Log.Logger.error(ex);
            }
        }

        private void On_Storage_Notification(object sender, ConversationStorageEventArgs e)
        {
            // Only notifications that carry data recount unread items, notify listeners and call
            // HandleConversation, in that order, so listeners already see the updated
            // UnreadCounter.
            if (e.AnyData)
            {
                UpdateUnreadConversationItemCounter();

                var arg = new ConversationManagerEvnArg();
                arg.ConversationEvArgs.AddRange(e.ConversationsEvArg);
                _Notification.Raise(this, arg);

                HandleConversation();
            }
        }

        protected virtual void HandleConversation()
        {

        }

        internal void ManuallySync(bool forceAll = false)
        {
            MLApplication.MLInstance.PostponeExecuteBack(() =>
            {
                ConversationSyncHandler.Instance.Sync(forceAll);
            });
        }

        public void CreateConversation()
        {
            DateTime timestamp = DateTime.Now;
            // Status 10 and type 0 are sent unchanged with every created conversation.
            int status = 10;
            int convType = 0;

            MLApplication.MLInstance.ExecuteEvent(
                new MEventHandler(
                    (e, r) =>
                    {
                        var conversationResponse = MonoService.Instance.CreateConversation(new MCreateEntityConversationRequest()
                        {
                            Status = status,
                            ConversationType = convType,
                            Timestamp = timestamp
                        });

                        // Syncs right after the server creates the conversation, so the new
                        // conversation reaches local storage through the sync.
                        SyncHandler.Sync(false);

                        return EventResult.OK(conversationResponse);
                    },
                    (e, r) =>
                    {
                        var conversationResponse = r.ResultValue as MManageEntityConversationResponse;
                        Log.Logger.info($"ConversationManager.CreateConversation: Id: '{conversationResponse.EntityConversationId}'");
                    }),
                null);
        }

        public int UnreadCounter { get; private set; }

        public static bool IsUnread(IConversationItem ci)
        {
            // An item counts as unread when it has no feedback yet (0) and was not sent by the
            // current user; own messages never count.
            return ci.FEEDBACK == 0 && ci.FROM_ID != ConversationHelper.MySelfUId;
        }

        public static void ReadConversationItems(IConversation conversation, IEnumerable<IConversationItem> items)
        {
            if (items.IsNullOrEmpty())
                return;

            DateTime now = DateTime.Now;

            List<IConversationItem> updateds = new List<IConversationItem>();
            var requests = new List<MHandleEntityConversationItemRequest>();

            IEnumerable<IConversationItem> updatedItems = items
                .Where(i => IsUnread(i));


            // Lazy query: IsUnread is evaluated while iterating. Since FEEDBACK is set to 10
            // inside the loop, each item is checked once, before it is changed.
            foreach (var item in updatedItems)
            {
                // Feedback 10 marks the item as read; it is sent to the server in the request
                // below with the same timestamp as UPDATE_DT.
                item.FEEDBACK = 10;
                item.FEEDBACK_USER = 1;
                item.UPDATE_DT = now;

                updateds.Add(item);

                requests.Add(new MHandleEntityConversationItemRequest()
                {
                    EntityConversationItemId = item.ID,
                    Feedback = item.FEEDBACK,
                    Timestamp = now,
                });
            }

            if (requests.Any())
            {
                MonoService.Instance.HandleEntityConversationItem(new ConversationAsyncResultHandler(), requests);

                Log.Logger.info($"ReadConversationItems: SET FEEDBACK AS READ\n Conversation: {conversation.ID}, " +
                    $"Items Ids: [{string.Join(",", requests.Select(i => i.EntityConversationItemId))}]");

                // Goes through Instance, not a captured manager, so it always writes to the
                // current singleton's storage. If DisposeMe has run meanwhile, this re-creates a
                // manager. The server request above is sent before the local update and without
                // waiting for it.
                Task.Run(() => { Instance.Storage.UpdateItem(conversation, updateds); });
            }
        }

        public void SetItemsAsRead(List<IConversation> conversation,
            List<IConversationItem> items)
        {
            if (items.IsNullOrEmpty())
                return;

            // Groups items by their master_id so each conversation receives only its own items; a
            // conversation with no items gets an empty group and ReadConversationItems returns
            // early.
            var lookup = items.ToLookup(k => k.master_id);

            foreach (var conv in conversation)
            {
                // A failure for one conversation is logged and the loop continues with the rest.
                try
                {
                    var convItems = lookup[conv.ID].ToList();
                    ReadConversationItems(conv, convItems);
                }
                catch (Exception ex)
                {
                    Log.Logger.error(ex);
                    Log.Logger.error($"ConversationId: '{conv.ID}'");
                }
            }
        }

        public virtual int GetClosedConversationHourPeriod()
        {
            return 6;
        }

        internal void SendItem(long conversationId, string newMsgTxt, DateTime timestamp, long? replyTo)
        {
            Log.Logger.info($"{this}.SendMSg: Send message: '{newMsgTxt}' in Conversation: '{conversationId}'");
            MonoService.Instance.CreateEntityConversationItem(new ConversationAsyncResultHandler(), new MCreateEntityConversationItemRequest()
            {
                EntityConversationId = conversationId,
                MessageText = newMsgTxt,
                Timestamp = timestamp,
                ReplyTo = replyTo
            }
            );
        }

        public virtual IEnumerable<long> GetPreferredConversationIds(ConversationSyncHandler.ConversationQueriesResult res)
        {
            return res.Conversations.Select(c => c.ID)
              .OrEmptyIfNull();
        }

        protected virtual bool IsFavouriteConversation(IConversation conversation)
        {
            return true;
        }

        public List<IConversationItem> GetConversationItems(IConversation c, bool forceDownload = false)
        {
            // Downloads from the server when forced, or when loop querying is enabled and the
            // conversation is not a favourite. The base class treats every conversation as a
            // favourite, so only forceDownload triggers a download here.
            if (forceDownload ||
                (SyncHandler.IsEnableLoopSolutionForQuery && !IsFavouriteConversation(c)))
            {
                var newLoadedItems = _getConversationItemOnDemand(c)?.ToList();
                // Listeners are notified only when new items arrived; the result returned below
                // always comes from local storage.
                if (!newLoadedItems.IsNullOrEmpty())
                {
                    var arg = new ConversationManagerEvnArg();
                    arg.ConversationEvArgs.Add(new ConversationEvArg(c));

                    _Notification.Raise(this, arg);
                }
            }

            // Items are read from storage after the optional download, so newly saved items are
            // included.
            return Storage.LoadItems(c.ID);
        }

        private IEnumerable<IConversationItem> _getConversationItemOnDemand(IConversation c)
        {
            IEnumerable<IConversationItem> newItems = null;
            bool loadFromLocalCache = false;
            try
            {
                var sw = Stopwatch.StartNew();

                var sourceData = Storage.GetConversationItemMaxUpdateDT(c.ID);

                // Asks the server only for items newer than the latest stored UPDATE_DT; with none
                // stored, it starts at DateTime.MinValue and fetches everything.
                var lastSyncInfo = new ConversationSyncHandler.LastSyncInfo()
                {
                    ItemDT = sourceData ?? DateTime.MinValue,
                };

                newItems = SyncHandler.ExecConversationItemQueryLoopF(lastSyncInfo, new List<long> { c.ID },
                    sw, ref loadFromLocalCache);


                // Runs even when newItems is empty or null; if an exception is thrown, the message
                // is shown as a warning and null is returned.
                Storage.SaveConversationItem(newItems);
            }
            catch (Exception ex)
            {
                Log.Logger.error(ex.Message);
                MLApplication.MLInstance.ShowMessage(MApplication.Translate("Error", "Error"), ex.Message, MessageType.Warn);
            }

            return newItems;
        }

        public virtual List<MLOVEntry> GetConversationStatusLov()
        {
            return MLApplication.MLInstance.LOVManager.GetLov("ENTITYCONVERSATION_STATUS", "STATUS",
                         new LovParameters()) ?? new List<MLOVEntry>();
        }

        internal void SaveSyncResult(List<IConversation> conversations, List<IConversationItem> items, QueryList<QrClosedConversation> closed)
        {
            // Duplicates are removed only when loop querying is on, since the results of several
            // query rounds can overlap.
            if (SyncHandler.IsEnableLoopSolutionForQuery)
            {
                conversations = ConversationHelper.RemoveDuplicates(conversations);
                items = ConversationHelper.RemoveDuplicates(items);
            }

            Storage.SaveSyncResult(conversations, items, closed);
        }

        internal IConversation LoadConversationByEntity(long entityId, int? cid)
        {
            return Storage.LoadConversationByEntity(entityId, cid);
        }

        internal List<IConversation> LoadConversationsByEntity(long entityId, int? cid)
        {
            return Storage.LoadConversationsByEntity(entityId, cid);
        }

        internal IConversationItem LoadLastItem(long iD)
        {
            return Storage.LoadLastItem(iD);
        }

        internal List<IConversation> LoadAllConversations()
        {
            return Storage.LoadAllConversations();
        }

        internal DateTime? GetConversationMinUpdateDT()
        {
            return Storage.GetConversationMinUpdateDT();
        }

        public List<IConversationItem> LoadItems(long iD)
        {
            var items = this.Storage.LoadItems(iD);
            // Returns an empty list, not null, when storage yields nothing.
            return items?.OrEmptyIfNull().Cast<IConversationItem>().ToList();
        }

        internal IConversation LoadConversationById(long id)
        {
            return Storage.LoadConversationById(id);
        }

        internal void CreateAndStoreConversationItem(IConversation conversation, string newMsgTxt, DateTime timestamp, int itemType, int? replyTo)
        {
            this.Storage.CreateAndStoreConversationItem(conversation, newMsgTxt, timestamp, itemType, replyTo);
        }

        public void CreateAndStoreConversationItem(IConversation conversation, string conversationStatusStr, DateTime now)
        {
            this.Storage.CreateAndStoreConversationItem(conversation, conversationStatusStr, now);
        }

        internal void Update(IConversation conversation)
        {
            Instance.Storage.Update(conversation);
        }
    }

    public class ConversationManagerEvnArg : EventArgs
    {
        public List<ConversationEvArg> ConversationEvArgs { get; set; }

        public ConversationManagerEvnArg()
        {
            ConversationEvArgs = new List<ConversationEvArg>();
        }

        internal IConversation GetConversation(long id)
        {
            // Returns the first matching conversation, or null when none matches.
            return ConversationEvArgs?.FirstOrDefault(c => c.C.ID == id)?.C;
        }
    }
}
