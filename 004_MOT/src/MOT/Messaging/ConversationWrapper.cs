/*
 * Wraps one conversation and its items for display, deriving preview, sender and label text from
 * them. Type and status names come from the helper's lists of values and fall back to the raw
 * code. The last message is the last item the helper counts as text. Items keep the constructor's
 * order and are sorted by creation date only when replaced through UpdateConversation.
 */
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase;
using EvviRel.AppBase.Model;
using MOT.Communication.Datatypes.Lov;
using Newtonsoft.Json;

namespace MOT.Messaging
{
	public class ConversationWrapper : BindableBase
    {
        public IConversation Conversation { get; set; }
        /// <summary>
        /// -1 stands for a wrapper without a conversation.
        /// </summary>
        public long Id => Conversation?.ID ?? -1;
        public bool IsTaskConversation => Conversation?.ENTITY_CID == 10007;
		public int UnreadMsgCounter => Conversation.UNREAD_MSG_COUNTER;
		public string LastMsgPreview => GetLastMsgPrev();
		public string LastSender => GetLastMsg()?.FromName ?? "---";
		public string LastMsg => GetLastMsg()?.MESSAGE_TEXT ?? "---";
		public string ConversationTypeStr =>	ConversationHelper.ConversationTypeLov?.FirstOrDefault(l => l.Code == Conversation.CONVERSATION_TYPE.ToString())?.Text ?? Conversation.CONVERSATION_TYPE.ToString();
		public string ConversationStatusStr =>	ConversationHelper.ConversationStatusLov?.FirstOrDefault(l => l.Code == Conversation.STATUS.ToString())?.Text ?? Conversation.STATUS.ToString();
		/// <summary>
		/// Shows the other party: the recipient when the current user sent the conversation,
		/// otherwise the sender.
		/// </summary>
		public string TalkingToName => Conversation.FROM_ID == ConversationHelper.MySelfUId ? Conversation.ToName : Conversation.FromName;
		private int previewMsgLen = 20;
		/// <summary>
		/// Items are left out of JSON output; the list instance never changes, only its contents.
		/// </summary>
		[JsonIgnore]
		public List<IConversationItem> Items { get; } = new List<IConversationItem>();

		public ConversationWrapper(IConversation conversation, List<IConversationItem> items = null)
        {
            Conversation = conversation;
            if (items != null)
            {
				Items.AddRange(items);
			}
        }

		internal void UpdateConversation(IConversation conversation, List<IConversationItem> items)
        {
            Conversation = conversation;
            Items.Clear();
			Items.AddRange(items.OrderBy(o => o.CREATE_DT));
		}

		public IConversationItem GetLastMsg()
		{
			return Items?.LastOrDefault(i => ConversationHelper.IsText(i));
		}
		
		private string GetLastMsgPrev()
        {
			string msgTxt = GetLastMsg()?.MESSAGE_TEXT;
			if (string.IsNullOrEmpty(msgTxt))
			{
				return MApplication.Translate("Conversation.NoMessageToShow", "No Message To Show");
			}

			// A 25-character text becomes its first 20 characters plus "..."; text of 20
			// characters or fewer is shown unchanged.
			return msgTxt.Length > previewMsgLen ? (msgTxt.Substring(0, previewMsgLen) + "...") : msgTxt;
        }
	}
}
