/*
 * Drives the screen for one conversation: it shows the items newest first, offers standard texts
 * to append to the draft, and sends the draft with an optional reply target. Open builds the view
 * model through the factory, records the caller's stack mark and navigates to the web view.
 * InitMessages then fills the standard-text list on the UI thread, and on a background thread it
 * loads the items, marks them read and rebuilds Items. Later ConversationManager notifications for
 * the same conversation reload its items, and if the items are gone the screen returns to the
 * recorded stack mark.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.WebView;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes.Lov;
using MOT.Managers;
using MOT.Messaging;
using EvviRel.AppBase.Log;

namespace MOT.ViewModel.Messaging
{
	public class MessagingVM : XViewModel
	{
		public const string Stackmark = "MOT.ViewModel.Messaging.MessagingVM";
		public string Html => "/messaging/Messaging.html";

		public string PreviousStackmark { get; set; }
		public string ConversationType => Conversation.ConversationTypeStr;

		/// <summary>
		/// Its Items hold the loaded data, while this class's Items hold the ordered copy the view
		/// binds to.
		/// </summary>
		protected ConversationWrapper Conversation;
		public List<IConversationItem> Items { get; } = new List<IConversationItem>();
		public List<MLOVEntry> MessageTextList { get; } = new List<MLOVEntry>();

		public RelayCommand SendMsgCmd { get; }

		public int MySelfUId => ConversationHelper.MySelfUId;

		private MLOVEntry _selectedMessageText;
		public string SelectedMessageText
		{
			get { return _selectedMessageText?.Code; }
			set
			{
				// Looks the entry up by Code. A real entry appends its text on a new line after
				// any existing draft, so draft "Hi" plus text "On my way" gives "Hi\nOn my way".
				// The placeholder DefaultMLOVEntry, or an unknown code, appends nothing.
				_selectedMessageText = MessageTextList.FirstOrDefault(r => r.Code == value);
				if (_selectedMessageText != null && !(_selectedMessageText is DefaultMLOVEntry))
				{
					if (!NewMsgTxt.IsNullOrEmpty()) NewMsgTxt += "\n";
					NewMsgTxt += _selectedMessageText.Text;
					OnPropertyChanged(nameof(NewMsgTxt));
				}
			}
		}

		private string _msgTxt = string.Empty;
		public string NewMsgTxt
		{
			get { return _msgTxt; }
			set
			{
				_msgTxt = value;
				// Sending is enabled only when the conversation has a positive Id and the draft is
				// not blank.
				SendMsgCmd.IsEnabled = IsSendMsgEnabled();
			}
		}

		private bool IsSendMsgEnabled()
		{
			return Conversation != null && Conversation.Id > 0 && !string.IsNullOrWhiteSpace(_msgTxt);
		}

		public int? MessageIdToReply { get; set; }

		public MessagingVM(ConversationWrapper conversation)
		{
			Conversation = conversation;
			SendMsgCmd = new RelayCommand(OnSendMsg);

			ConversationManager.Instance.Notification += ConversationM_Notification;
		}

		/// <summary>
		/// Load messages to list
		/// </summary>
		private void _initMessageList()
		{
			MessageTextList.AddRange(LoadDefaultMessages());
			if (MessageTextList.Any())
			{
				// A placeholder is put first and selected so that nothing is appended at start;
				// when there are no standard texts, no placeholder is added.
				MessageTextList.Insert(0, new DefaultMLOVEntry());
				SelectedMessageText = MessageTextList[0].Code;
			}
		}

		protected virtual List<MLOVEntry> LoadDefaultMessages()
		{
			return MLApplication.MLInstance.LOVManager.GetLov(
				"MESSAGE_STD_MOT",
				"MESSAGE_STD_MOT"
			);
		}


		protected override void Dispose(bool disposing)
		{
			var conversationManager = ConversationManager.GetInstanceWithoutCreation();
			if (conversationManager != null)
			{
				conversationManager.Notification -= ConversationM_Notification;
			}

			base.Dispose(disposing);
		}


		public void InitMessages()
		{
			MLApplication.MLInstance.PostponeExecuteInUI(() =>
			{
				_initMessageList();
			});

			MLApplication.MLInstance.PostponeExecuteBack(() =>
			{
				var items = ConversationManager.Instance.GetConversationItems(Conversation.Conversation, false);
				Conversation.Items.Clear();
				Conversation.Items.AddRange(items);

				ConversationWrapperManager.SetConversationAsRead(Conversation);
				CollectMessages(Conversation);
			}, true);
		}


		public void OnEraserClick()
		{
			NewMsgTxt = "";
			OnPropertyChanged(nameof(NewMsgTxt));
		}

		private void OnSendMsg(object userData)
		{
			// The timestamp and reply target are captured when the command fires, before the
			// handler stages run.
			var timestamp = DateTime.Now;

			int? msgIdToReplay = MessageIdToReply;

			// The first delegate cancels with an error if the draft is blank. The second pushes
			// the item to the backend, sets MAX_ITEM_UPDATE_DT and stores the item locally, all
			// using the same timestamp. The final delegate clears the draft and the reply target.
			MLApplication.MLInstance.ExecuteEvent(new MEventHandler(
				(e)=>
				{
					if ( string.IsNullOrWhiteSpace(NewMsgTxt) )
					{
						MApplication.Instance.ShowMessage(
							MApplication.Translate("Error", "Error"),
							MApplication.Translate("MessagingVM.EmptyMessage", "Empty Message"),
							MessageType.Error);

						return EventResult.Canceled();
					}
					else
					{
						return EventResult.OK(null);
					}
				},
				(e, r) =>
				{
					// Push to backend
					ConversationManager.Instance.SendItem(Conversation.Id, NewMsgTxt, timestamp, msgIdToReplay);

					// Rewrite Conversation.MAX_ITEM_UPDATE_DT
					Conversation.Conversation.MAX_ITEM_UPDATE_DT = timestamp;

					// Store item locally
					ConversationWrapperManager.Instance.CreateAndStoreConversationItem(Conversation, NewMsgTxt, timestamp, 0, msgIdToReplay);

					return EventResult.OK(null);

				},
				(e, r) =>
				{
					MessageIdToReply = null;
					NewMsgTxt = "";

					OnPropertyChanged(nameof(NewMsgTxt));
					OnPropertyChanged(nameof(MessageIdToReply));
				}



			));
		}

		/// <summary>
		/// Set MessageIdToReply values, used for direct reply and undo direct reply
		/// </summary>
		public void SetMessageIdToReply(int? val)
		{
			// Zero is treated like null, so the view can pass 0 to undo a direct reply.
			MessageIdToReply = (val == 0) ? null : val;

			OnPropertyChanged(nameof(MessageIdToReply));
		}

		public void OnSelected(int id)
		{
			Logger.info($"{this}OnSelected: Id: {id}");
			// Only an item already in Items that belongs to someone else and still has UNREAD
			// feedback is marked read; any other id is ignored.
			if (Items.Exists(it => (it.ID == id && !ConversationHelper.IsMyConvItem(it) && it.FEEDBACK == (int)FeedbackCodeEnum.UNREAD)))
			{
				ConversationWrapperManager.Instance.SetItemsAsRead(Conversation, new long[] {id});
			}
		}


		public static void Open(ConversationWrapper conversation, string previousStackmark)
		{
			var vm = MLApplication.MLInstance.MLViewModelFactory.CreateMessagingVm(conversation);
			vm.PreviousStackmark = previousStackmark;

			var screen = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen(vm.Html, vm, null, Stackmark);
			XApplication.Instance.NavigateTo(screen, NavigationType.Back);
		}



		// Notification from others
		private void ConversationM_Notification(object sender, ConversationManagerEvnArg e)
		{
			// Returns when there is no conversation, and also when the event carries nothing for
			// this conversation's Id.
			if (Conversation?.Id is null)
			{
				return;
			}

			var conv = e.GetConversation(Conversation?.Id ?? -1);
			if (conv == null)
			{
				return;
			}
			
			// Load items
			MLApplication.MLInstance.PostponeExecuteBack(() =>
			{
				// The wrapper takes the conversation from the event, and its items are reloaded
				// from storage by ID before the list is rebuilt.
				Conversation.Conversation = conv;
				Conversation.Items.Clear();
				Conversation.Items.AddRange(ConversationManager.Instance.LoadItems(conv.ID));

				CollectMessages(Conversation);
			}, true);
		}

		protected virtual void CollectMessages(ConversationWrapper conversation)
		{
			this.Items.Clear();

			// Null items mean the conversation is gone. Items is left empty, and the screen goes
			// back to PreviousStackmark if one was set.
			if ( conversation?.Items == null )
			{
				// conversation are gone (deleted)
				if (!PreviousStackmark.IsNullOrEmpty())
				{
					MLApplication.MLInstance.PostponeExecuteInUI(() => XApplication.Instance.BackToPreviousMarker(PreviousStackmark));
				}
				return;
			}

			Items.AddRange(OrderItems(conversation?.Items.OrEmptyIfNull()));

			// This method also runs from background work, so the property change and the button
			// state are raised on the UI thread.
			MLApplication.MLInstance.PostponeExecuteInUI(() =>
			{
				OnPropertyChanged("Items");
				SendMsgCmd.IsEnabled = IsSendMsgEnabled();
			});
		}

		protected virtual IEnumerable<IConversationItem> OrderItems(IEnumerable<IConversationItem> items)
			=> items.OrderByDescending(o => o.CREATE_DT);
	}
}
