using System;
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes;
using MOT.Sql.QrUserNotifications.sql;
using MOT.Synchronization;

namespace MOT.ViewModel.AbsenceRequest
{
    /// <summary>
    /// Notification list (MLNotificationMessageView) over UserNotifications: a row opens its detail
    /// page (MLNotificationMessageDetailView) and marks it seen, its action opens the entity it names,
    /// and delete marks it deleted. Shown at login (atLogin) it lists the login notifications, and
    /// Continue hands on to OnContinue.
    /// </summary>
    public class MlNotificationMessageViewModel : XViewModel
    {
        public const string DetailHtml = "/notification/NotificationMessageDetail.html";

        private readonly bool _atLogin;
        private List<QrUserNotifications> _messageList = new List<QrUserNotifications>();
        private QrUserNotifications _selectedMessage;

        public Action OnContinue { get; set; }

        public MMenuCommand ContinueCommand { get; }

        public MlNotificationMessageViewModel(bool atLogin)
        {
            _atLogin = atLogin;
            ContinueCommand = new MMenuCommand(MApplication.GuiTranslate("Continue", "Continue"), ev =>
            {
                if (OnContinue != null)
                    OnContinue();
                else
                    XApplication.Instance.BackToPreviousScreen();
                return EventResult.Canceled();
            }, null, null);
            LoadMessages();
        }

        public List<QrUserNotifications> MessageList { get => _messageList; protected set => SetProperty(ref _messageList, value); }

        public QrUserNotifications SelectedMessage { get => _selectedMessage; protected set => SetProperty(ref _selectedMessage, value); }

        protected virtual void LoadMessages()
        {
            var all = UserNotifications.Instance.Notifications?.ToList() ?? new List<QrUserNotifications>();
            MessageList = all.Where(x => x.STATUS != MNotificationMessageConstants.STATUS_DELETED && (!_atLogin || x.SHOWATLOGIN)).ToList();
        }

        protected QrUserNotifications Find(int id) => MessageList.FirstOrDefault(x => x.ID == id);

        /// <summary>Called by the page for a clicked row: opens its details and marks it seen.</summary>
        public void SelectMessage(int id)
        {
            SelectedMessage = Find(id);
            if (SelectedMessage == null)
                return;
            if (SelectedMessage.STATUS == MNotificationMessageConstants.STATUS_NEW)
                UserNotifications.Instance.SetNotificationMsgStatus(new List<int> { id }, MNotificationMessageConstants.STATUS_SEEN, LoadMessages);
            XApplication.Instance.NavigateTo(MLApplication.MLInstance.XViewFatory.CreateWebViewScreen(DetailHtml, this), NavigationType.Back);
        }

        /// <summary>Called by the page's action icon: opens the entity the notification names.</summary>
        public void ClickAction(int id)
        {
            var message = Find(id);
            if (message?.ACTIONTYPE != null)
                UserNotifications.Instance.NavigateByActionType(message.ACTIONTYPE.Value, message.ENTITY ?? 0, message.ENTITYCID ?? 0);
        }

        /// <summary>Called by the page's delete icon.</summary>
        public void DeleteNotification(int id)
        {
            UserNotifications.Instance.SetNotificationMsgStatus(new List<int> { id }, MNotificationMessageConstants.STATUS_DELETED, LoadMessages);
        }

        public override void AssignMenuCommands(XScreen screen)
        {
            screen.AddMenuElement(ContinueCommand);
        }
    }
}
