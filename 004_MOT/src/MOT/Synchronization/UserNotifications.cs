/*
 * Loads the user's notifications together with their alert attachments in one multi-query request,
 * keeps both lists, and tells subscribers through the Change event. Sync builds the request, lets
 * subclasses add sub-requests before it runs and read their results afterwards, and then raises
 * Change on the UI thread. SetNotificationMsgStatus reads the Notifications list, so it relies on
 * an earlier Sync. NavigateByActionType stores the target entity in fields, opens the resource
 * agenda, and uses those fields once the agenda's data has loaded. One shared instance comes from
 * the application's factory, so that factory decides which subclass is used.
 */
using ch.evvirel.mlogistics.core;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.WeakEvents;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Resource;
using MOT.Query;
using MOT.ViewModel.ResourceCalendar;
using System;
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase.Log;
using MOT.Sql.QrUserNotifications.sql;
using MOT.Sql.QrMLogisticsAlertAttachment.sql;

namespace MOT.Synchronization
{
    public class UserNotifications : IQuerySyncHandler
    {

        /// <summary>
        /// Handlers are kept in _change. Sync raises them through a UI post, while
        /// SetNotificationMsgStatus raises them directly on the caller's thread.
        /// </summary>
        public event EventHandler<EventArgs> Change
        {
            add
            {
                _change.Add(value);
            }

            remove
            {
                _change.Remove(value);
            }
        }
        
        public ch.evvirel.mlogistics.core.QueryList<QrUserNotifications> Notifications { get; private set; }
        /// <summary>
        /// Counts notifications still new (not seen); returns 0 before the first Sync has
        /// loaded anything.
        /// </summary>
        public int NotificationsCount
        {
            get
            {
                if (Notifications != null)
                    return Notifications.Count(x => x.STATUS == MNotificationMessageConstants.STATUS_NEW);
                else
                    return 0;
            }
        }

        /// <summary>
        /// Counts only new notifications that are flagged to show at login, so it is never more
        /// than NotificationsCount.
        /// </summary>
        public int NotificationsLoginCount
        {
            get
            {
                if (Notifications != null)
                    return Notifications.Count(x => x.SHOWATLOGIN && x.STATUS == MNotificationMessageConstants.STATUS_NEW);
                else
                    return 0;
            }
        }

        public ch.evvirel.mlogistics.core.QueryList<QrMLogisticsAlertAttachment> AllAlertAttachments { get; private set; }

        public string GetDisplayLabel()
        {
            return MApplication.Translate("Synchronization.Info.UserNotifications", "User notifications");
        }

        public string GetKey()
        {
            return "USER_NOTIFICATIONS";
        }

        // singleton instance
        private static UserNotifications _instance;
        /// <summary>
        /// Created lazily on first access by CreateInstanceOf, and the same object is returned
        /// afterwards.
        /// </summary>
        public static UserNotifications Instance => _instance ?? (_instance = CreateInstanceOf());

        /// <summary>
        /// Written by NavigateByActionType and read later in OnLoadDataCompleted, so a second
        /// navigation before the load finishes replaces the target.
        /// </summary>
        protected int _entityId;
        protected int _entityCid;

        private static UserNotifications CreateInstanceOf()
        {
            return MLApplication.MLInstance.CreateUserNotifications();
        }

        protected SmartWeakEvent<EventArgs> _change = new SmartWeakEvent<EventArgs>();

        protected UserNotifications()
        {

        }

        /// <summary>
        /// Runs synchronously on the calling thread. Both lists are replaced wholesale on every
        /// call, and only the Change event is posted to the UI thread.
        /// </summary>
        public void Sync(bool forced, object pars)
        {
            MultipleQueryRequest mqr = new MultipleQueryRequest();
            mqr.MasterRequest = QrUserNotifications.GetQueryRequest(false);
            mqr.AddSubRequest<QrMLogisticsAlertAttachment>(QrMLogisticsAlertAttachment.GetQueryRequest());

            // Subclass hook that must add its sub-requests here, before ExecuteSync.
            // GetCustomQueryList reads their results after it.
            AddCustomSubRequests(mqr);

            mqr.ExecuteSync();
            Notifications = mqr.GetMasterResult<QrUserNotifications>();
            AllAlertAttachments = mqr.GetQueryList<QrMLogisticsAlertAttachment>();

            GetCustomQueryList(mqr);

            MApplication.Instance.PostponeExecuteInUI(() => { _change.Raise(this, EventArgs.Empty); });
        }

        protected virtual void GetCustomQueryList(MultipleQueryRequest mqr)
        {
            
        }
        protected virtual void AddCustomSubRequests(MultipleQueryRequest mqr)
        {
           
        }

        /// <summary>
        /// A null or empty id list only logs and shows an info message. Otherwise the new status is
        /// sent to the server together with the current local time, through a NullResultHandler.
        /// Local copies are updated at once without waiting for a reply. For example, ids [4, 9]
        /// set STATUS on notifications 4 and 9, and then the callback and Change run.
        /// </summary>
        public void SetNotificationMsgStatus(List<int> ids, int status, Action updateNotifications = null)
        {
            if (ids is null || !ids.Any())
            {
                Logger.info("USerNotifications.MarkAsSeen: ids is empty!");
                MLApplication.MLInstance.ShowMessage(MApplication.Translate("Info", "Info"), MApplication.Translate("AllNotificationsHaveBeenAlreadyMarkedAsSigned", "All Notifications Have Been Already Marked As Signed"));
                return;
            }

            // The service takes nullable ints, so the ids are copied into a new list.
            List<int?> nullableIds = new List<int?>();
            foreach (int id in ids)
            {
                nullableIds.Add(id);
            }
            MLApplication.MLInstance.MonoService.SetNotificationMessagesStatus(new NullResultHandler(), nullableIds, status, DateTime.Now);

            foreach (var n in Notifications.Where(n => ids.Contains(n.ID)))
            {
                n.STATUS = status;
            }

            if(updateNotifications != null)
            {
                updateNotifications();
            }

            _change.Raise(this, EventArgs.Empty, false);
        }

        /// <summary>
        /// Stores the entity first so that the later load callback can find it. Absence, Remind,
        /// Ressource and Task all open the agenda, while Message and any unlisted type do nothing.
        /// </summary>
        public virtual void NavigateByActionType(int actionType, int entityId, int entityCid)
        {
            _entityId = entityId;
            _entityCid = entityCid;

            switch (actionType)
            {
                case (int)MNotificationActionType.Absence:
                    OpenCalendarAndNavigateToDetails();
                    break;
                case (int)MNotificationActionType.Message:
                    break;
                case (int)MNotificationActionType.Remind:
                    OpenCalendarAndNavigateToDetails();
                    break;
                case (int)MNotificationActionType.Ressource:
                    OpenCalendarAndNavigateToDetails();
                    break;
                case (int)MNotificationActionType.Task:
                    OpenCalendarAndNavigateToDetails();
                    break;

            }
        }

        /// <summary>
        /// The handler is attached after navigation has been started, and it fires when the view
        /// model finishes loading its data.
        /// </summary>
        private void OpenCalendarAndNavigateToDetails()
        {

            var calendarViewModel = MLApplication.MLInstance.MLViewModelFactory.CreateResourceAgendaViewModel(false);

            XScreen screen = MLApplication.MLInstance.XViewFatory.ResourceAgendaScreen(calendarViewModel);

            XApplication.Instance.NavigateTo(screen, NavigationType.Back);


            // subscribe once for LoadData
            calendarViewModel.LoadDataCompleted += OnLoadDataCompleted;
        }

        /// <summary>
        /// Casts the sender to CalendarViewModel and posts to the UI thread a click on the stored
        /// cid and id, which opens that item's details.
        /// </summary>
        protected void OnLoadDataCompleted(object sender, EventArgs e)
        {
            var vm = sender as CalendarViewModel;
            MApplication.Instance.PostponeExecuteInUI(() => { vm.OnCalendarItemClick(_entityCid, _entityId); });
        }
    }

}
