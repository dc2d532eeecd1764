/*
 * Static helpers for conversations and conversation items. Predicates classify an item by sender,
 * FEEDBACK and ITEM_TYPE codes, two value lists are cached, one helper opens the messages overview
 * screen, and lists are de-duplicated by ID. Both value lists live in static fields and are
 * reloaded whenever the cached value is null or empty, so an empty answer causes a new fetch on
 * every access.
 */
using System.Collections.Generic;
using EvviRel.AppBase;
using EvviRel.AppBase.X;
using Gui = EvviRel.AppBase.Gui;
using MOT.Managers;
using MOT.Communication.Datatypes.Lov;
using EvviRel.AppBase.Utils;

namespace MOT.Messaging
{
	public static class ConversationHelper
	{
		public const int ComplexOrderCID = 10274;
		public const int TaskEntityCId = 10007;
        public const int IncidentCId = 10768;
        public const int UserCId = 10007;

		/// <summary>
		/// Read from the resource model on every access, so it always reflects the currently loaded
		/// user.
		/// </summary>
		public static int MySelfUId => MLApplication.MLInstance.ResourceModel.User.UserId;

        private static List<MLOVEntry> _conversationStatusLov;

        private static List<MLOVEntry> _conversationTypeLov;

		public static bool IsMyConvItem(IConversationItem ci) => ci.FROM_ID == ConversationHelper.MySelfUId;





        /// <summary>
        /// An item counts as read only when FEEDBACK equals 10; any other value, including 0, is
        /// treated as unread.
        /// </summary>
        public static bool IsNotRead(IConversationItem item) => item.FEEDBACK != 10;

        public static bool IsText(IConversationItem item) => item.ITEM_TYPE == 0;
        
        public static bool IsMotSync(IConversationItem item) => item.ITEM_TYPE == 100;

        /// <summary>
        /// True for unread text items sent by someone else; the current user's own messages never
        /// count as unread.
        /// </summary>
        public static bool UnreadItemPredicate(IConversationItem item)
            => IsNotRead(item) && IsText(item) && item.FROM_ID != ConversationHelper.MySelfUId;

        public static List<MLOVEntry> ConversationStatusLov
        {
            get
            {
                // If the manager returns null, the field stays null and the getter hands back a
                // fresh empty list on each call.
                if (_conversationStatusLov.IsNullOrEmpty())
                {
                    _conversationStatusLov = ConversationManager.Instance.GetConversationStatusLov();
                }
                return _conversationStatusLov ?? new List<MLOVEntry>();
            }
        }

        public static List<MLOVEntry> ConversationTypeLov
        {
            get
            {
                if(_conversationTypeLov.IsNullOrEmpty())
                {
                    // The null fallback keeps the field non-null, but an empty list still fails
                    // the check above and is fetched again on the next access.
                    _conversationTypeLov = MLApplication.MLInstance.LOVManager.GetLov("ENTITYCONVERSATION_TYPE", "TYPE",
                        new LovParameters(false, null, null, int.MaxValue, true, null, false, true, true, false, null)) ?? new List<MLOVEntry>();
                }
                return _conversationTypeLov ?? new List<MLOVEntry>();
            }
        }

        public static void OpenMessagesOV()
        {
            var vm = MLApplication.MLInstance.MLViewModelFactory.CreateMessageViewModel();
            // The screen is built from the view model's own HTML with that view model bound to it,
            // then shown through NavigationType.Back.
            var screen = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen(vm.Html, vm, null, "MOT.ViewModel.Messaging.MessagesOverviewVM");
            XApplication.Instance.NavigateTo(screen, Gui.NavigationType.Back);
        }

        public static List<IConversation> RemoveDuplicates(List<IConversation> conversations)
        {
            // Null or empty input is returned as is, so callers can get null back.
            if (conversations.IsNullOrEmpty()) { return conversations; }
            var result = new List<IConversation>();
            // HashSet.Add returns false for an ID already seen, so the first occurrence of each ID
            // is kept in the original order; for example, IDs 5, 7, 5 yield 5, 7.
            var convDol = new HashSet<long>();
            foreach (var con in conversations)
            {
                if (convDol.Add(con.ID))
                {
                    result.Add(con);
                }
            }
            return result;
        }

        public static List<IConversationItem> RemoveDuplicates(List<IConversationItem> items)
        {
            // Same first-occurrence rule as the conversation overload, keyed on the item ID.
            if (items.IsNullOrEmpty()) { return items; }
            var result = new List<IConversationItem>();
            var conItemDol = new HashSet<long>();
            foreach (var item in items)
            {
                if (conItemDol.Add(item.ID))
                {
                    result.Add(item);
                }
            }
            return result;
        }

    }
}
