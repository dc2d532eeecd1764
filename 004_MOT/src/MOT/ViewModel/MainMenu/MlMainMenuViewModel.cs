/*
 * Runs the main menu: each entry binds a RelayCommand that builds a view model, either directly or
 * through MLViewModelFactory, wraps it in a screen from XViewFatory and navigates to it through
 * Navigate. RefreshMenuVisibilities shows or hides entries from the user's grants and the offline
 * state. UpdateActiveCommand reads the MainMenuCommand attributes by reflection to mark the entry
 * that matches the screen on top. The counters beside entries are kept current by handlers that
 * the constructor subscribes to the task storage, deliveries, small data storage, purchase orders
 * and notifications. Bound flags such as DarkMode and LegacyView read and write state on the
 * shared MLApplication instance, so the menu keeps no copy of model state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.WebView;
using EvviRel.AppBase.X;
using MOT.Managers;
using MOT.Model;
using MOT.Storage;
using MOT.Synchronization;
using MOT.Sql.reportactivities;
using MOT.ViewModel.AbsenceRequest;
using MOT.ViewModel.ActivityReport;
using MOT.ViewModel.AvailabilityCheck;
using MOT.ViewModel.Gantt;
using MOT.ViewModel.Instruments;
using MOT.ViewModel.Login;
using MOT.ViewModel.MaterialsDayList;
using MOT.ViewModel.Messaging;
using MOT.ViewModel.MlogisticsAlerts;
using MOT.ViewModel.PackagingMaterial;
using MOT.ViewModel.PersonalText;
using MOT.ViewModel.ProjectTaskList;
using MOT.ViewModel.PurchaseOrder;
using MOT.ViewModel.RequiredInstruments;
using MOT.ViewModel.ResourceCalendar;
using MOT.ViewModel.ResourceStatus;
using MOT.ViewModel.TaskList;

namespace MOT.ViewModel.MainMenu
{
    /// <summary>
    /// View model of the main menu (MlMainMenuView, "/MainMenu.html"). Every entry of the menu binds
    /// one of the commands below by name; each command opens its job. The MainMenuCommand attribute
    /// names the view model a command opens, so the entry of the screen on top is marked active.
    /// </summary>
    public class MlMainMenuViewModel : XViewModel
    {
        /// <summary>
        /// Every member reads the one shared application instance through this property, so each
        /// count or flag is read fresh from it whenever it is bound or evaluated.
        /// </summary>
        protected static MLApplication MLInstance => MLApplication.MLInstance;
        /// <summary>
        /// Path of the required instruments web screen, used when OpenRequiredInstruments builds
        /// that screen.
        /// </summary>
        public const string RequiredInstrumentsStackMark = "/task/RequiredInstruments.html";

        #region Commands

        /// <summary>
        /// UpdateActiveCommand reads this attribute by reflection to pair the command with the view
        /// model type it opens; a command without the attribute is never touched by that method.
        /// </summary>
        [MainMenuCommand(Type = typeof(ResourceStatusViewModel))]
        public RelayCommand OpenTimeClockCommand { get; private set; }
        /// <summary>
        /// This entry and the agenda entry below both open ResourceAgendaViewModel, and SubType
        /// tells them apart by ViewMode: with the week view on top only this one is active, with
        /// the agenda view only the next one.
        /// </summary>
        [MainMenuCommand(Type = typeof(ResourceAgendaViewModel), SubType = CalendarViewModel.VIEWMODE_WEEK)]
        public RelayCommand OpenResourceCalendarCommand { get; private set; }
        [MainMenuCommand(Type = typeof(ResourceAgendaViewModel), SubType = CalendarViewModel.VIEWMODE_AGENDA)]
        public RelayCommand OpenResourceAgendaCommand { get; private set; }
        [MainMenuCommand(Type = typeof(TaskHistoryCalendarViewModel))]
        public RelayCommand OpenResourceWorkHistoryOverviewCommand { get; private set; }
        [MainMenuCommand(Type = typeof(GanttViewModel))]
        public RelayCommand OpenGanttCommand { get; private set; }
        [MainMenuCommand(Type = typeof(SynchronizedResourceAgendaViewModel))]
        public RelayCommand OpenSynchronizedResourceAgendaCommand { get; private set; }

        /// <summary>
        /// No attribute, so this entry is never marked active; RefreshMenuVisibilities and
        /// OnTaskModelActiveTaskChanged drive its IsEnabled from whether an active task exists.
        /// </summary>
        public RelayCommand OpenActiveTaskCommand { get; private set; }
        /// <summary>
        /// IsSubType compares SubType with (int)TaskListType, so each of these constants must hold
        /// the integer value of the list type the command opens.
        /// </summary>
        [MainMenuCommand(Type = typeof(MLTasksListViewModel), SubType = MLTaskListType.Scheduled)]
        public RelayCommand OpenScheduledTaskListCommand { get; private set; }
        [MainMenuCommand(Type = typeof(MLTasksListViewModel), SubType = MLTaskListType.WorkBasket)]
        public RelayCommand OpenWorkbasketTaskListCommand { get; private set; }
        [MainMenuCommand(Type = typeof(MLTasksListViewModel), SubType = MLTaskListType.Plannable)]
        public RelayCommand OpenPlannableTaskListCommand { get; private set; }
        [MainMenuCommand(Type = typeof(MLTasksListViewModel), SubType = MLTaskListType.Pulled)]
        public RelayCommand OpenPulledTaskListCommand { get; private set; }
        [MainMenuCommand(Type = typeof(MLTasksListViewModel), SubType = MLTaskListType.Closed)]
        public RelayCommand OpenClosedTaskListCommand { get; private set; }
        [MainMenuCommand(Type = typeof(MLTasksListViewModel), SubType = MLTaskListType.Works)]
        public RelayCommand OpenTaskWorkListCommand { get; private set; }
        [MainMenuCommand(Type = typeof(ProjectTaskListViewModel))]
        public RelayCommand OpenProjectTaskListCommand { get; private set; }
        [MainMenuCommand(Type = typeof(MLRequiredInstrumentsViewModel))]
        public RelayCommand OpenRequiredInstrumentsCommand { get; private set; }

        /// <summary>
        /// The vanstock, change vanstock and deliveries entries carry no attribute and are never
        /// marked active.
        /// </summary>
        public RelayCommand OpenVanstockCommand { get; private set; }
        public RelayCommand ChangeVanstockCommand { get; private set; }
        public RelayCommand OpenDeliveriesCommand { get; private set; }
        [MainMenuCommand(Type = typeof(MLAvailabilityCheckViewModel))]
        public RelayCommand OpenAvailabilityCheckCommand { get; private set; }
        /// <summary>
        /// Two attributes, so the entry is active when either the packaging material screen or its
        /// summary is on top; the Any in UpdateActiveCommand accepts a match on either.
        /// </summary>
        [MainMenuCommand(Type = typeof(MLPackagingMaterialViewModel))]
        [MainMenuCommand(Type = typeof(MLPackagingMaterialSummaryViewModel))]
        public RelayCommand OpenPackagingMaterialCommand { get; private set; }
        public RelayCommand OpenInventoryCountCommand { get; private set; }
        [MainMenuCommand(Type = typeof(MLMaterialsDayListViewModel))]
        public RelayCommand OpenMaterialsDayListCommand { get; private set; }
        [MainMenuCommand(Type = typeof(MLPurchaseOrderListViewModel))]
        public RelayCommand OpenPurchaseOrderListCommand { get; private set; }

        public RelayCommand ExpensesCommand { get; private set; }
        [MainMenuCommand(Type = typeof(AbsenceRequestViewModel))]
        public RelayCommand OpenAbsenceRequestCommand { get; private set; }
        [MainMenuCommand(Type = typeof(SwitchUserViewModel))]
        public RelayCommand SwitchUserCommand { get; private set; }
        [MainMenuCommand(Type = typeof(SwitchProfileViewModel))]
        public RelayCommand SwitchProfileCommand { get; private set; }
        [MainMenuCommand(Type = typeof(MLogisticsAlertViewModel))]
        public RelayCommand OpenMlogisticsAlertsCommand { get; private set; }
        /// <summary>
        /// The constructor binds this straight to MLInstance.ForceSynchronizeActiveTask, without a
        /// menu method in between.
        /// </summary>
        public RelayCommand ForceSynchronizeActiveTaskCommand { get; private set; }
        [MainMenuCommand(Type = typeof(MLPersonalTextListViewModel))]
        public RelayCommand OpenPersonalTextCommand { get; private set; }
        public RelayCommand MessagesCommand { get; private set; }
        [MainMenuCommand(Type = typeof(MlConfigViewModel))]
        public RelayCommand ConfigurationCommand { get; private set; }
        /// <summary>
        /// Only one of this pair is visible at a time, chosen from the offline state in
        /// RefreshMenuVisibilities.
        /// </summary>
        public RelayCommand EnableOfflineModeCommand { get; private set; }
        public RelayCommand DisableOfflineModeCommand { get; private set; }
        public RelayCommand LogoutCommand { get; private set; }

        #endregion

        #region Bound values

        /// <summary>
        /// Evaluated on each read; RefreshMenuVisibilities raises its change so the view reads it
        /// again after grants change.
        /// </summary>
        public bool LogisticsEnabled => MLInstance.UserGrants.CanLOGISTICS_ENABLED();

        /// <summary>
        /// Each task count falls back to 0 when its list is null; OnTaskStorageEvent raises their
        /// change notifications, because nothing is cached here.
        /// </summary>
        public int ScheduledTasksCount => MLInstance.MOTModel.TaskModel.ScheduledTasks?.Count ?? 0;
        public int WorkbasketOrdersCount => MLInstance.MOTModel.TaskModel.WorkBasketTasks?.Count ?? 0;
        public int ClosedOrdersCount => MLInstance.MOTModel.TaskModel.ClosedTasks?.Count ?? 0;
        /// <summary>
        /// Counts only scheduled tasks with IsFather set, so a father task that is only in another
        /// list is left out of this number.
        /// </summary>
        public int ProjectOrdersCount => MLInstance.MOTModel.TaskModel.ScheduledTasks?.Count(t => t.IsFather) ?? 0;
        /// <summary>
        /// 0 when RequiredInstruments is null, which is the case when the
        /// REQUIRED_INSTRUMENTS_ENABLED grant was not given at construction.
        /// </summary>
        public int NumRequiredInstruments => RequiredInstruments?.NumRequiredInstruments ?? 0;
        /// <summary>Instruments that the scheduled tasks need; its count is shown beside the entry.</summary>
        public MLRequiredInstrumentsViewModel RequiredInstruments { get; private set; }
        /// <summary>
        /// These four counters are set only by UpdateCounters, which also raises their change
        /// notifications.
        /// </summary>
        public int DeliveriesCount { get; protected set; }
        public int InventoryTaskCount { get; protected set; }
        public int PurchaseOrdersCount { get; protected set; }
        public int NotificationMessageCount { get; protected set; }

        /// <summary>
        /// The legacy toggle is offered only when the UIX style is on and the user holds the toggle
        /// grant.
        /// </summary>
        public bool LegacyViewEnabled => MLInstance.UIXStyleEnabled && MLInstance.UserGrants.CanTOGGLE_UIX_VIEW(false);
        public bool LegacyView
        {
            get => MLInstance.UIXStyleForceLegacy;
            // Writes only the live flag on the application; unlike DarkMode, nothing is written to
            // Preferences here.
            set { MLInstance.UIXStyleForceLegacy = value; OnPropertyChanged(); }
        }

        public bool DarkModeEnabled => MLInstance.UserGrants.CanDARK_MODE(false);
        public bool DarkMode
        {
            get => MLInstance.DarkMode;
            set
            {
                // Written to Preferences as well as to the live flag, so the choice outlives the
                // session.
                MLInstance.Preferences.DarkMode = value;
                MLInstance.DarkMode = value;
                OnPropertyChanged();
            }
        }

        #endregion

        /// <summary>
        /// Builds every command, subscribes the counter handlers and, with the grant, creates the
        /// required instruments view model; visibilities are set later by RefreshMenuVisibilities,
        /// not here.
        /// </summary>
        public MlMainMenuViewModel() : base()
        {
            OpenTimeClockCommand = new RelayCommand(OpenTimeClock);
            OpenResourceCalendarCommand = new RelayCommand(OpenResourceCalendar);
            OpenResourceAgendaCommand = new RelayCommand(OpenResourceAgenda);
            OpenResourceWorkHistoryOverviewCommand = new RelayCommand(OpenResourceWorkHistoryOverview);
            OpenGanttCommand = new RelayCommand(OpenGantt);
            OpenSynchronizedResourceAgendaCommand = new RelayCommand(OpenSynchronizedResourceAgenda);

            // These lambdas ignore the command parameter and call straight into the application.
            OpenActiveTaskCommand = new RelayCommand(_ => MLInstance.OpenActiveTask());
            // Each task list command builds its MLTaskListType from the same constant as its
            // attribute's SubType, so the list that opens is the one whose entry gets marked
            // active.
            OpenScheduledTaskListCommand = new RelayCommand(_ => OpenTaskList(new MLTaskListType(MLTaskListType.Scheduled)));
            OpenWorkbasketTaskListCommand = new RelayCommand(_ => OpenTaskList(new MLTaskListType(MLTaskListType.WorkBasket)));
            OpenPlannableTaskListCommand = new RelayCommand(_ => OpenTaskList(new MLTaskListType(MLTaskListType.Plannable)));
            OpenPulledTaskListCommand = new RelayCommand(_ => OpenTaskList(new MLTaskListType(MLTaskListType.Pulled)));
            OpenClosedTaskListCommand = new RelayCommand(_ => OpenTaskList(new MLTaskListType(MLTaskListType.Closed)));
            OpenTaskWorkListCommand = new RelayCommand(_ => OpenTaskList(new MLTaskListType(MLTaskListType.Works)));
            OpenProjectTaskListCommand = new RelayCommand(OpenProjectTaskList);
            OpenRequiredInstrumentsCommand = new RelayCommand(OpenRequiredInstruments);

            OpenVanstockCommand = new RelayCommand(OpenVanstock);
            ChangeVanstockCommand = new RelayCommand(ChangeVanstock);
            OpenDeliveriesCommand = new RelayCommand(OpenDeliveries);
            OpenAvailabilityCheckCommand = new RelayCommand(OpenAvailabilityCheck);
            OpenPackagingMaterialCommand = new RelayCommand(OpenPackagingMaterial);
            OpenInventoryCountCommand = new RelayCommand(OpenInventoryCount);
            OpenMaterialsDayListCommand = new RelayCommand(OpenMaterialsDayList);
            OpenPurchaseOrderListCommand = new RelayCommand(OpenPurchaseOrderList);

            ExpensesCommand = new RelayCommand(OpenExpenses);
            OpenAbsenceRequestCommand = new RelayCommand(OpenAbsenceRequest);
            SwitchUserCommand = new RelayCommand(SwitchUser);
            SwitchProfileCommand = new RelayCommand(SwitchProfile);
            OpenMlogisticsAlertsCommand = new RelayCommand(OpenMlogisticsAlerts);
            ForceSynchronizeActiveTaskCommand = new RelayCommand(MLInstance.ForceSynchronizeActiveTask);
            OpenPersonalTextCommand = new RelayCommand(OpenPersonalText);
            MessagesCommand = new RelayCommand(OpenMessages);
            ConfigurationCommand = new RelayCommand(OpenConfiguration);
            // Going offline or online is left to OfflineManager; the menu shows the new pair of
            // entries on its next RefreshMenuVisibilities.
            EnableOfflineModeCommand = new RelayCommand(_ => MLInstance.OfflineManager.GoOffline());
            DisableOfflineModeCommand = new RelayCommand(_ => MLInstance.OfflineManager.GoOnline());
            LogoutCommand = new RelayCommand(_ => MLInstance.Logout());

            // Task storage events refresh the task counts and the active task entry; the handlers
            // subscribed here are not removed anywhere in this class.
            MLInstance.MOTModel.TaskModel.StorageEventNotification += OnTaskStorageEvent;
            // The counters beside deliveries, inventory, purchase orders and notifications follow the
            // storages that hold what they count (the active inventory task is kept among the small data).
            if (MLInstance.DeliveryManager != null)
                MLInstance.DeliveryManager.Deliveries.CollectionChanged += (s, e) => UpdateCounters();
            // Any small data storage event recomputes all four counters, not just the inventory
            // one.
            SmallStuffStorage.Instance.StorageEventNotification += (s, e) => UpdateCounters();
            PurchaseOrderManager.StorageChanged += (s, e) => UpdateCounters();
            UserNotifications.Instance.Change += (s, e) => UpdateCounters();
            // Computes the counters once, so they are right before the first event arrives.
            UpdateCounters();
            // RequiredInstruments exists only with this grant; its PropertyChanged is forwarded as
            // NumRequiredInstruments so the number beside the entry follows it.
            if (MLInstance.UserGrants.CanREQUIRED_INSTRUMENTS_ENABLED(false))
            {
                RequiredInstruments = new MLRequiredInstrumentsViewModel();
                RequiredInstruments.PropertyChanged += (s, e) => OnPropertyChanged(nameof(NumRequiredInstruments));
            }
        }

        #region Visibilities

        /// <summary>
        /// Shows each entry only when the user's grants allow its job. Called before the menu is
        /// shown and whenever grants or the offline state change.
        /// </summary>
        public virtual void RefreshMenuVisibilities()
        {
            var g = MLInstance.UserGrants;
            // The offline state is read once, so both offline entries below are decided from the
            // same value.
            bool offline = MLInstance.OfflineManager.IsOffline();

            // The time clock is the only entry driven by a negative check: it is hidden when
            // calendar actions are not allowed.
            OpenTimeClockCommand.IsVisible = !g.IsCalendarActionNotAllowed();
            // The week calendar shows with either the task allocation or the task work agenda
            // grant.
            OpenResourceCalendarCommand.IsVisible = g.CanTASKALLOCS_AGENDA_ALLOWED(false) || g.CanTASKWORKS_AGENDA_ALLOWED(false);
            OpenResourceAgendaCommand.IsVisible = g.CanRESOURCE_AGENDA(false);
            OpenResourceWorkHistoryOverviewCommand.IsVisible = g.CanWORKHISTORY_ALLOWED(false);
            OpenGanttCommand.IsVisible = g.CanRESOURCE_PLANNING(false);
            OpenSynchronizedResourceAgendaCommand.IsVisible = g.CanSYNCHRONIZE_CALENDARS(false);

            // IsEnabled, not IsVisible: the active task entry is always shown, and is disabled
            // while no task is active.
            OpenActiveTaskCommand.IsEnabled = MLInstance.MOTModel.TaskModel.ActiveTask != null;
            OpenScheduledTaskListCommand.IsVisible = g.CanTASKLIST_ENABLED(false);
            OpenWorkbasketTaskListCommand.IsVisible = g.CanWORKBASKET_ENABLED(false);
            OpenPlannableTaskListCommand.IsVisible = g.CanTASKLIST_PLANNING_ENABLED(false);
            OpenPulledTaskListCommand.IsVisible = g.CanTASKLIST_PULLED_ENABLED(false);
            OpenClosedTaskListCommand.IsVisible = g.CanMANAGE_CLOSE_TASK_LIST_ENABLED(false);
            OpenTaskWorkListCommand.IsVisible = g.CanTASKWORK_LIST_ENABLED(false);
            OpenProjectTaskListCommand.IsVisible = g.CanPROJECT_TASK_LIST(false);
            OpenRequiredInstrumentsCommand.IsVisible = g.CanREQUIRED_INSTRUMENTS_ENABLED(false);

            OpenVanstockCommand.IsVisible = g.CanVANSTOCK(false);
            ChangeVanstockCommand.IsVisible = g.CanCHANGE_VANSTOCK_ENABLED(false);
            OpenDeliveriesCommand.IsVisible = g.CanMATERIAL_RECEIVING_ENABLED(false);
            OpenAvailabilityCheckCommand.IsVisible = g.CanAVAILABILITYCHECK_ALLOWED(false);
            OpenPackagingMaterialCommand.IsVisible = g.CanMATERIAL_RETURN_ENABLED(false);
            OpenInventoryCountCommand.IsVisible = g.CanINVENTORY_COUNT(false);
            OpenMaterialsDayListCommand.IsVisible = g.CanMATERIALS_LIST_OF_DAY(false);
            OpenPurchaseOrderListCommand.IsVisible = g.CanPURCHASE_ORDER_ALLOWED(false);

            ExpensesCommand.IsVisible = g.CanEXPENSES(false);
            OpenAbsenceRequestCommand.IsVisible = g.CanABSENCEREQUEST_ALLOWED(false);
            SwitchUserCommand.IsVisible = g.CanADM_SWITCHUSER(false);
            SwitchProfileCommand.IsVisible = g.CanSWITCH_PROFILE(false);
            OpenMlogisticsAlertsCommand.IsVisible = g.CanMLOGISTICS_ALERT(false);
            ForceSynchronizeActiveTaskCommand.IsVisible = g.CanACTIVE_TASK_SYNC(false);
            OpenPersonalTextCommand.IsVisible = g.CanPERSONAL_TEXT(false);
            MessagesCommand.IsVisible = g.CanUSER_NOTIFICATIONS(false);
            // Example: with the grant and online, Enable is shown and Disable hidden; after going
            // offline and calling this again they swap; without the grant both are hidden.
            EnableOfflineModeCommand.IsVisible = g.CanOFFLINE_MODE_AVAILABLE(false) && !offline;
            DisableOfflineModeCommand.IsVisible = g.CanOFFLINE_MODE_AVAILABLE(false) && offline;

            // These flags are computed from grants, so raising their change lets the view read
            // them again.
            OnPropertyChanged(nameof(LogisticsEnabled));
            OnPropertyChanged(nameof(LegacyViewEnabled));
            OnPropertyChanged(nameof(DarkModeEnabled));
        }

        /// <summary>
        /// Marks active the command whose MainMenuCommand attribute names the view model of the
        /// screen on top (and, for task lists, its list type).
        /// </summary>
        protected override void OnScreenStackChanged(object sender, EventArgs e)
        {
            // The base handler runs first, then the active entry is recomputed from the screen now
            // on top.
            base.OnScreenStackChanged(sender, e);
            // When Platform or CurrentScreen is null, current is null and every attributed command
            // is marked inactive.
            UpdateActiveCommand(MApplication.Instance.Platform?.CurrentScreen?.Model);
        }

        public void UpdateActiveCommand(XViewModel current)
        {
            // Reflects over the runtime type, so attributed commands added by a subclass are
            // included too.
            foreach (var property in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                // Skips properties that are not RelayCommands, including commands still null.
                if (!(property.GetValue(this) is RelayCommand command))
                    continue;
                // Read with inherit set to true, so attributes on a base declaration of the
                // property count too.
                var attributes = property.GetCustomAttributes<MainMenuCommandAttribute>(true).ToList();
                // Commands without an attribute keep whatever IsActive they have.
                if (attributes.Count == 0)
                    continue;
                // Active when some attribute's Type is the view model's class or a base of it and
                // its SubType matches. Example: a task list of type Closed matches all six task
                // list attributes by type, but IsSubType passes only for SubType Closed.
                command.IsActive = current != null && attributes.Any(a => a.Type != null && a.Type.IsInstanceOfType(current) && IsSubType(a.SubType, current));
            }
        }

        /// <summary>The list type of a task list, the view mode of a calendar.</summary>
        private static bool IsSubType(object subType, XViewModel current)
        {
            // With no SubType, the type match alone decides.
            if (subType == null)
                return true;
            if (current is MLTasksListViewModel list)
                return Equals(subType, (int)list.TaskListType);
            // Equals compares the boxed values, so the SubType constant must have the same type as
            // ViewMode to match.
            if (current is CalendarViewModel calendar)
                return Equals(subType, calendar.ViewMode);
            // For any other view model the SubType is not checked.
            return true;
        }

        #endregion

        #region Open the jobs

        protected virtual void OnTaskModelActiveTaskChanged()
        {
            OpenActiveTaskCommand.IsEnabled = MLInstance.MOTModel.TaskModel.ActiveTask != null;
        }

        private void OnTaskStorageEvent(object sender, TaskStorageEvent e)
        {
            // An InstanceChanged event on ST_NONE is taken as a change of the active task; the
            // update of the entry is deferred through PostponeExecuteInUI rather than run inside
            // the event.
            if (e.EventType == TaskStorageEventType.InstanceChanged && e.StorageType == TaskStorageType.ST_NONE)
                MLInstance.PostponeExecuteInUI(OnTaskModelActiveTaskChanged);
            // Every storage event, of any type, re-notifies all four task counts.
            OnPropertyChanged(nameof(ScheduledTasksCount));
            OnPropertyChanged(nameof(WorkbasketOrdersCount));
            OnPropertyChanged(nameof(ClosedOrdersCount));
            OnPropertyChanged(nameof(ProjectOrdersCount));
        }

        private void UpdateCounters()
        {
            // 0 when there is no DeliveryManager, the same case in which the constructor
            // subscribes no delivery handler.
            DeliveriesCount = MLInstance.DeliveryManager?.Deliveries.Count ?? 0;
            // Only 0 or 1: it shows whether an active inventory task exists, not how many items
            // are counted.
            InventoryTaskCount = InventoryCountStorage.Instance.ActiveInventoryTask == null ? 0 : 1;
            // Both a missing manager and a null result from GetAll give 0.
            PurchaseOrdersCount = MLInstance.PurchaseOrderManager?.GetAll()?.Count() ?? 0;
            NotificationMessageCount = UserNotifications.Instance.NotificationsCount;
            // The values are all set first and notified after, so each handler sees the new
            // counters.
            OnPropertyChanged(nameof(DeliveriesCount));
            OnPropertyChanged(nameof(InventoryTaskCount));
            OnPropertyChanged(nameof(PurchaseOrdersCount));
            OnPropertyChanged(nameof(NotificationMessageCount));
        }

        /// <summary>
        /// Every job is opened with NavigationType.Set, the same mode OpenActivityReportView uses.
        /// </summary>
        protected void Navigate(XScreen screen)
        {
            XApplication.Instance.NavigateTo(screen, NavigationType.Set);
        }

        public virtual void OpenTimeClock(object userData)
        {
            MLInstance.OpenResourceStatusView();
        }

        /// <summary>The resource's calendar, a week at a time.</summary>
        public virtual void OpenResourceCalendar(object userData)
        {
            // ViewMode is set before the screen is built, so the WEEK SubType of this entry's
            // attribute matches once the screen is on top.
            var vm = MLInstance.MLViewModelFactory.CreateResourceAgendaViewModel();
            vm.ViewMode = CalendarViewModel.VIEWMODE_WEEK;
            Navigate(MLInstance.XViewFatory.ResourceAgendaScreen(vm));
        }

        /// <summary>The resource's calendar as an agenda (a list by day).</summary>
        public virtual void OpenResourceAgenda(object userData)
        {
            var vm = MLInstance.MLViewModelFactory.CreateResourceAgendaViewModel();
            vm.ViewMode = CalendarViewModel.VIEWMODE_AGENDA;
            Navigate(MLInstance.XViewFatory.ResourceAgendaScreen(vm));
        }

        /// <summary>The planned calendars synchronised from the server, as an agenda.</summary>
        public virtual void OpenSynchronizedResourceAgenda(object userData)
        {
            // Built directly, not through the factory; its attribute has no SubType, so the type
            // alone marks its entry active.
            var vm = new SynchronizedResourceAgendaViewModel { ViewMode = CalendarViewModel.VIEWMODE_SYNCHRONIZED_AGENDA };
            Navigate(MLInstance.XViewFatory.ResourceAgendaScreen(vm));
        }

        public virtual void OpenResourceWorkHistoryOverview(object userData)
        {
            // The history calendar is opened with TaskOverviewType.Readonly.
            Navigate(MLInstance.XViewFatory.CreateWorkHistoryOverviewScreen(new TaskHistoryCalendarViewModel(MOT.ViewModel.Task.TaskOverviewType.Readonly)));
        }

        public virtual void OpenGantt(object userData)
        {
            Navigate(MLInstance.XViewFatory.GanttScreen(new GanttViewModel()));
        }

        public virtual void OpenTaskList(MLTaskListType listType)
        {
            // The list type passed in is handed to the factory, which builds the matching list
            // view model.
            var model = MLInstance.MLViewModelFactory.CreateTasksListViewModel(listType);
            Navigate(MLInstance.XViewFatory.CrateTaskListView(model));
        }

        public virtual void OpenProjectTaskList(object userData)
        {
            Navigate(MLInstance.XViewFatory.CreateProjectTaskListView(new ProjectTaskListViewModel()));
        }

        public virtual void OpenRequiredInstruments(object userData)
        {
            // Reuses the menu's RequiredInstruments when it exists, so the screen and the count
            // beside the entry share one view model; without the grant a new one is made.
            Navigate(MLInstance.XViewFatory.CreateWebViewScreen(RequiredInstrumentsStackMark, RequiredInstruments ?? new MLRequiredInstrumentsViewModel()));
        }

        public virtual void OpenVanstock(object userData)
        {
            Navigate(MLInstance.XViewFatory.CreateVanstockView(MLInstance.MLViewModelFactory.CreateVanstockViewModel()));
        }

        public virtual void ChangeVanstock(object userData)
        {
            var vm = MLInstance.MLViewModelFactory.CreateChangeVanstockViewModel();
            // The same view model is both the screen's model and the WebViewHandler's.
            Navigate(MLInstance.XViewFatory.CreateWebViewScreen("/logistics/VanstockSelection.html", vm, new WebViewHandler(vm)));
        }

        public virtual void OpenDeliveries(object userData)
        {
            Navigate(MLInstance.XViewFatory.CreateDeliveriesView(MLInstance.MLViewModelFactory.CreateDeliveriesViewModel()));
        }

        public virtual void OpenAvailabilityCheck(object userData)
        {
            var vm = new MLAvailabilityCheckViewModel();
            Navigate(MLInstance.XViewFatory.CreateMaterialMasterSearch(vm));
        }

        public virtual void OpenPackagingMaterial(object userData)
        {
            // The box's summary is the job's screen (its Add opens the returned materials); the
            // returned materials are those of the tasks the program holds.
            PackageboxManager.Instance.InitializeFromReturnedMaterials(MLInstance.MOTModel.TaskModel.Where(t => t.ReturnedMaterialHistory != null).SelectMany(t => t.ReturnedMaterialHistory).ToList());
            // The summary is opened with its own STACKMARK; the two attributes on
            // OpenPackagingMaterialCommand keep the entry active on the summary and on the screen
            // it opens.
            Navigate(MLInstance.XViewFatory.CreateWebViewScreen("/logistics/PackageMaterialsSummary.html", new MLPackagingMaterialSummaryViewModel(), MLPackagingMaterialSummaryViewModel.STACKMARK));
        }

        public virtual void OpenInventoryCount(object userData)
        {
            Navigate(MLInstance.XViewFatory.CreateInventoryCountingView(MLInstance.MLViewModelFactory.CreateInventoryCountingViewModel()));
        }

        public virtual void OpenMaterialsDayList(object userData)
        {
            Navigate(MLInstance.XViewFatory.CreateMaterialsDayListView(new MLMaterialsDayListViewModel()));
        }

        public virtual void OpenPurchaseOrderList(object userData)
        {
            Navigate(MLInstance.XViewFatory.CreatePurchaseOrdersView(new MLPurchaseOrderListViewModel()));
        }

        public virtual void OpenExpenses(object userData)
        {
            Navigate(MLInstance.XViewFatory.CreateWebViewScreen("/resource/ExpensesOverview.html", new MOT.ViewModel.Expenses.ExpenseViewModel()));
        }

        public virtual void OpenAbsenceRequest(object userData)
        {
            var vm = new AbsenceRequestViewModel();
            // Init runs before navigating, so the screen starts from an initialized view model.
            vm.Init();
            Navigate(MLInstance.XViewFatory.CreateAbsenceRequestScreen(vm));
        }

        public virtual void SwitchUser(object userData)
        {
            Navigate(MLInstance.XViewFatory.CreateSwitchUserView(new SwitchUserViewModel()));
        }

        public virtual void SwitchProfile(object userData)
        {
            Navigate(MLInstance.XViewFatory.CreateSwitchProfileView(new SwitchProfileViewModel()));
        }

        public virtual void OpenMlogisticsAlerts(object userData)
        {
            Navigate(MLInstance.XViewFatory.CreateWebViewScreen("/resource/MlogisticsAlert.html", new MLogisticsAlertViewModel()));
        }

        public virtual void OpenPersonalText(object userData)
        {
            Navigate(MLInstance.XViewFatory.CreatePersonaleTextListView(MLInstance.MLViewModelFactory.CreatePersonalTextListViewModel()));
        }

        public virtual void OpenMessages(object userData)
        {
            // The view model comes from the factory, called with false, and is shown on the
            // notification web page.
            var vm = MLInstance.MLViewModelFactory.CreateNotificationViewModel(false);
            Navigate(MLInstance.XViewFatory.CreateWebViewScreen("/notification/NotificationMessage.html", vm));
        }

        public virtual void OpenConfiguration(object userData)
        {
            // The page path is MlConfigViewModel.StackMark.
            Navigate(MLInstance.XViewFatory.CreateWebViewScreen(MlConfigViewModel.StackMark, new MlConfigViewModel()));
        }

        /// <summary>
        /// Opens the list of activity reports (after a decision node screen is closed).
        /// </summary>
        public static void OpenActivityReportView()
        {
            // Static, so it can run without a menu instance; loading and navigation are both
            // deferred through PostponeExecuteInUI.
            MLApplication.MLInstance.PostponeExecuteInUI(() =>
            {
                // All activity reports are loaded synchronously into an observable collection that
                // the list view model receives.
                var list = new ObservableRangeCollection<QrReportActivities>(QrReportActivities.GetListSynchrounous<QrReportActivities>());
                var vm = new ActivityReportListViewModel(list);
                // StackMark is passed both as the page path and as the last argument, with no
                // handler.
                var screen = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen(ActivityReportListViewModel.StackMark, vm, null, ActivityReportListViewModel.StackMark);
                // Calls XApplication directly because the static method cannot use the instance
                // Navigate, with the same NavigationType.Set.
                XApplication.Instance.NavigateTo(screen, NavigationType.Set);
            });
        }

        #endregion
    }
}
