/*
 * Keeps the list of conversations shown on the messaging overview. Init loads every stored
 * conversation and wraps each on a background thread, then rebuilds the visible List on the UI
 * thread. ConversationManager notifications then update the unread counter and status of known
 * wrappers, or add wrappers for new ones, and rebuild the list. _conversationWrappers is the full
 * set, and List is its filtered, sorted view. The handler added in the constructor is removed in
 * Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.X;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Utils;
using MOT.Messaging;
using MOT.Messaging.Storage;
using MOT.Managers;
using EvviRel.AppBase.WebView;
using EvviRel.AppBase.Log;

namespace MOT.ViewModel.Messaging
{
	public class MessagesOverviewVM : XViewModel
	{
		public const string Stackmark = "MOT.ViewModel.Messaging.MessagesOverviewVM";

		public string Html => "/messaging/MessagesOverview.html";
		// Prepared commands
		public RelayCommand CreateConversationCmd { get; }
		public RelayCommand ManuallySychCmd { get; }
		public RelayCommand ForceResyncAllCmd { get; }


		/// <summary>
		/// When true, CollectConversations leaves out conversations whose STATUS is 20.
		/// </summary>
		public bool FilterOnlyOpen { get; protected set; } = true;
		public ObservableRangeCollection<ConversationWrapper> List { get; } = new ObservableRangeCollection<ConversationWrapper>();
		protected readonly List<ConversationWrapper> _conversationWrappers = new List<ConversationWrapper>();

		/// <summary>
		/// Passed to BuildConversationWrapper only in InitImpl; nothing here sets it, so it stays
		/// false unless a derived class changes it.
		/// </summary>
		protected bool _preloadLastItem;


		public MessagesOverviewVM()
		{
			CreateConversationCmd = new RelayCommand(OnCreateConversation);
			ManuallySychCmd = new RelayCommand(OnManuallySynch);
			// Starts hidden; nothing in this class makes it visible.
			ForceResyncAllCmd = new RelayCommand(OnForceResyncAll) { IsVisible = false };

			ConversationManager.Instance.Notification += ConversationM_Notification;
		}

		public void Init()
		{
			MLApplication.MLInstance.PostponeExecuteBack(() => InitImpl(), true);
		}

		protected virtual void InitImpl()
		{
			List<IConversation> convs = ConversationManager.Instance.LoadAllConversations();
			_conversationWrappers.AddRange(convs.Select(c => ConversationWrapperManager.Instance.BuildConversationWrapper(c, false, _preloadLastItem)));

			MLApplication.MLInstance.PostponeExecuteInUI(() => CollectConversations(), null);
		}

		protected override void Dispose(bool disposing)
		{
			// The null check covers the case where no manager instance exists when the view model
			// is disposed.
			var conversationManager = ConversationManager.GetInstanceWithoutCreation();
			if (conversationManager != null)
			{
				conversationManager.Notification -= ConversationM_Notification;
			}

			base.Dispose(disposing);
		}


		protected virtual void OnCreateConversation(object userData)
		{
			XApplication.Instance.BackToLastScreenModel(this);

			MLApplication.MLInstance.ShowConfirmMessage(
				MApplication.Translate("Info", "Info"),
				MApplication.Translate("MessagingOverview.AreYouSureToCreateANewConversation?", "Are You Sure To Create A New Conversation?"),
				new MEventHandler(
					(p)=>
					{
						ConversationManager.Instance.CreateConversation();
						return EventResult.Canceled();
					}));
		}

		private void OnManuallySynch(object userData)
		{
			ConversationManager.Instance.ManuallySync(false);
		}

		private void OnForceResyncAll(object userData)
		{
			MLApplication.MLInstance.MOTModel.SynchronizationManager.RefreshSynchronizationDate("ClosedConversation", DateTime.MinValue);
			ConversationManager.Instance.ManuallySync(true);
		}



		// Notification from others
		private void ConversationM_Notification(object sender, ConversationManagerEvnArg e)
		{
			// The work runs in a task, off the calling thread. A dictionary keyed by Id matches
			// each event's conversation, and ToDictionary throws if two wrappers share an Id.
			// Known wrappers only get their unread counter and status copied, while unknown
			// conversations get a new wrapper built without preloading.
			System.Threading.Tasks.Task.Run(() =>
			{
				List<ConversationWrapper> newWrs = new List<ConversationWrapper>();
				var dict = _conversationWrappers.ToDictionary(k => k.Id);

				e.ConversationEvArgs.ForEach(cea =>
				{
					if (dict.TryGetValue(cea.C.ID, out ConversationWrapper conWrap))
					{
						conWrap.Conversation.UNREAD_MSG_COUNTER = cea.C.UNREAD_MSG_COUNTER;
						conWrap.Conversation.STATUS = cea.C.STATUS;
					}
					else
					{
						newWrs.Add(ConversationWrapperManager.Instance.BuildConversationWrapper(cea.C, false, false));
					}
				});

				// Add the new ones
				_conversationWrappers.AddRange(newWrs);
				// Here the list is rebuilt directly from the task, not through PostponeExecuteInUI
				// as in InitImpl.
				CollectConversations();
			});
		}

		protected virtual void CollectConversations()
		{
			// Example: with FilterOnlyOpen true, a wrapper with STATUS 20 is dropped, and the rest
			// replace List's contents ordered by newest CREATE_DT first.
			this.List.Set(
						_conversationWrappers
						.Where(x => !(FilterOnlyOpen && x.Conversation.STATUS == 20))
						.OrderByDescending(o => o.Conversation.CREATE_DT)
					);
		}

		// Commands
		public void OnSelected(long id)
		{
			XApplication.Instance.BackToLastScreenModel(this);

			// Only the filtered List is searched, so an id hidden by the filter is logged as not
			// found and nothing opens.
			var con = List.FirstOrDefault(it => it.Id == id);
			if (con == null)
			{
				Logger.error($"{this}.OnSelected: conversation Id: {id} not found!");
				return;
			}

			// This view's Stackmark is passed so MessagingVM can return here if the conversation
			// disappears.
			MessagingVM.Open(con, Stackmark);
		}
	}
}
