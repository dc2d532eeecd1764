/*
 * Builds ConversationWrapper objects from conversations loaded through ConversationManager and
 * marks their items as read. A single instance is created lazily through the application factory,
 * and GetInstanceWithoutCreation lets callers check for it without creating one. Wrappers carry
 * all items, only the last item or none, depending on the call. Reading state and new messages go
 * back through ConversationManager.
 */
using System;
using System.Linq;
using EvviRel.AppBase;
using Log = EvviRel.AppBase.Log;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utils;
using MOT.Sql;
using MOT.Sql.sync.conversation;

namespace MOT.Messaging
{
	public class ConversationWrapperManager
    {
		private static ConversationWrapperManager _instance;

		public static ConversationWrapperManager Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = CreateInstanceOf();
				}
				return _instance;
			}
		}

		public static ConversationWrapperManager GetInstanceWithoutCreation()
		{
			return _instance;
		}

		private static ConversationWrapperManager CreateInstanceOf()
		{
			return MLApplication.MLInstance.CreateConversationWrapperManager();
		}
		
		public ConversationWrapper GetByEntityId(long entityId, int? cid)
		{
			// When the manager returns null, the default flags skip item loading, so the wrapper
			// holds a null conversation and reports Id -1.
			IConversation conversation = ConversationManager.Instance.LoadConversationByEntity(entityId, cid);
			return BuildConversationWrapper(conversation);
		}
		
		public ConversationWrapper BuildConversationWrapper(IConversation c, bool withItem = false, bool lastItemOnly = false)
		{
			// withItem takes priority; lastItemOnly is used only when withItem is false, and if
			// there is no last item the wrapper gets no items.
			var listItems = withItem ? ConversationManager.Instance.LoadItems(c.ID) : null;
			if (!withItem && lastItemOnly)
			{
				var lastItem = ConversationManager.Instance.LoadLastItem(c.ID);
				if (lastItem != null)
				{
					listItems = new System.Collections.Generic.List<IConversationItem> { lastItem };
				}
			}

			// Cast and ToList copy the loaded items into a new list before they go into the
			// wrapper.
			return _buildConversationWrapper(c, listItems?.Cast<IConversationItem>().ToList());
		}

		/// <summary>
		/// Subclasses can override this to build a different wrapper type from the same
		/// conversation and items.
		/// </summary>
		protected virtual ConversationWrapper _buildConversationWrapper(IConversation c, System.Collections.Generic.List<IConversationItem> convItemsList)
		{
			return new ConversationWrapper(c, convItemsList);
		}

		public static void SetConversationAsRead(ConversationWrapper conversation)
		{
			// A null wrapper skips the counter update and returns at the null check below.
			if (conversation != null && conversation.UnreadMsgCounter > 0)
			{
				conversation.Conversation.UNREAD_MSG_COUNTER = 0;
				ConversationManager.Instance.Update(conversation.Conversation);
			}

			if (conversation?.Items == null)
			{
				return;
			}

			// Only items that are unread and not MotSync items are passed to be marked read.
			var idItems = conversation.Items.Where(x => !ConversationHelper.IsMotSync(x) && ConversationManager.IsUnread(x));
			ConversationManager.ReadConversationItems(conversation.Conversation, idItems);
		}

		public void SetItemsAsRead(ConversationWrapper conversation, params long[] itemIds)
		{
			Log.Logger.info($"ConversationManager.SetItemAsRead: called for conversation Id:'{conversation.Id}'; Items: {itemIds.ToList()}");
			if (itemIds.IsNullOrEmpty())
			{
				Log.Logger.warn($"ConversationManager.SetItemAsRead: empty itemId list");
				return;
			}

			// Ids not found among the wrapper's loaded items are ignored.
			var items = conversation.Items.Where(i => itemIds.Contains(i.ID));
			ConversationManager.ReadConversationItems(conversation.Conversation, items);
		}

		public ConversationWrapper GetLastConversation(long entityId, int entityCId)
		{
			var conversationList = ConversationManager.Instance.LoadConversationsByEntity(entityId, entityCId);
			if (conversationList.IsNullOrEmpty())
			{
				return null;
			}

			// Picks the most recently created conversation for the entity; the wrapper is built
			// without items.
			var lastConversation = conversationList.OrderByDescending(x => x.CREATE_DT).First();
			return new ConversationWrapper(lastConversation);
		}

		public ConversationWrapper GetConversation(long entityId, int entityCId)
		{
			// Unlike GetLastConversation, the choice among the entity's conversations is left to
			// the manager; null gives null.
			var lastConversation = ConversationManager.Instance.LoadConversationByEntity(entityId, entityCId);
			if (lastConversation == null)
			{
				return null;
			}

			return new ConversationWrapper(lastConversation);
		}

		public ConversationWrapper GetConversationById(long id)
		{
			var lastConversation = ConversationManager.Instance.LoadConversationById(id);
			if (lastConversation == null)
			{
				return null;
			}

			return new ConversationWrapper(lastConversation);
		}

		/// <summary>
		/// Storage goes through ConversationManager; the wrapper's Items list is not updated here.
		/// </summary>
		public void CreateAndStoreConversationItem(ConversationWrapper conversation, string newMsgTxt, DateTime timestamp, int itemType = 0, int? replyTo = null)
		{
			ConversationManager.Instance.CreateAndStoreConversationItem(conversation.Conversation, newMsgTxt, timestamp, itemType, replyTo);
		}
	}
}
