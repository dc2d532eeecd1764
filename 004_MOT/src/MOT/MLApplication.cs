/*
 * The application object of the mobile client, reached through the static MLInstance.
 * CreateContext builds the database, preferences, device id and the managers through overridable
 * factory methods, reads AppConfig.json and maps the web pages. After a login, OnLoginSuccessfull
 * runs Initialize and InitializeAfterLogin, which set up storages and register synchronization
 * handlers according to the user's grants, then synchronizes inside a platform event and opens the
 * main menu and start screen. InitializeCommunicationManager creates the transport,
 * CommunicationManager and MonoService used for server calls; logout and session expiry stop them
 * or re-authenticate. Push XML is turned into forced synchronizations, task status changes or
 * tracking changes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using System.Text;
using System.Xml.Linq;
using EvviRel.AppBase;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.WeakEvents;
using EvviRel.AppBase.WebView;
using EvviRel.AppBase.X;
using MOT.Communication;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Form;
using MOT.Communication.Datatypes.Resource;
using MOT.Communication.Datatypes.Task;
using MOT.DB;
using MOT.Messaging;
using MOT.Synchronization;
using MOT.Model;
using MOT.Push;
using MOT.Utils;
using MOT.Managers;
using MOT.Managers.Form;
using MOT.Managers.Form.Factory;
using MOT.Storage;
using MOT.ViewModel;
using MOT.ViewModel.Forms;
using MOT.ViewModel.Login;
using MOT.ViewModel.Task;
using MOT.ViewModel.TaskList;
using MOT.ViewModel.AppUpdate;
using Log = EvviRel.AppBase.Log;

namespace MOT
{
    public abstract partial class MLApplication : MApplication
    {
        public static readonly string VanstockCacheSynchronizationKey = "VANSTOCK_CACHE";

        /// <summary>
        /// Created lazily by StartPositionTracking and disposed and set to null by
        /// StopPositionTracking, so null means no tracker exists; the next start then builds a
        /// fresh one from the current parameters.
        /// </summary>
        protected GeoPositionTracking PositionTracking;

        /// <summary>
        /// Called from CreateContext after the grants, expense, logistics and resource managers
        /// exist, and expected to assign MOTModel. Initialize and InitializeAfterLogin skip their
        /// work when MOTModel is null, but push handling, logout and the synchronization methods
        /// dereference it directly.
        /// </summary>
        protected abstract void InitializeMOTModel();

        /// <summary>
        /// Called near the end of CreateContext; the result becomes MLViewModelFactory, which the
        /// login screen, main menu, task screens and dialogs use to create their view models.
        /// </summary>
        protected abstract MLViewModelFactory CreateViewModelFactory();

        /// <summary>
        /// Assigned at the start of CreateContext and null before that; members that go through
        /// MLInstance, such as AddTableToExclude, need this assignment to have happened.
        /// </summary>
        public static MLApplication MLInstance { get; private set; }
        /// <summary>
        /// A random integer made on first start and kept in preferences under DEVICEGUID, so later
        /// starts read back the same value.
        /// </summary>
        public int DeviceGuid { get; private set; }
        public MOTModel MOTModel { get; protected set; }
        public ExpenseManager ExpenseManager { get; protected set; }
        public LogisticsManager LogisticsManager { get; protected set; }
        public ResourceModel ResourceModel { get; private set; }
        public MLDatabase DB { get; private set; }
        public Preferences Preferences { get; private set; }

        public MLUserGrants UserGrants { get; protected set; }
        public MonoService MonoService { get; private set; }
        /// <summary>
        /// Passing true to Activator.CreateInstance also accepts a non-public parameterless
        /// constructor, so this works even when UserNotifications has no public one; override it to
        /// supply a subclass.
        /// </summary>
        public virtual UserNotifications CreateUserNotifications()
        {
            return Activator.CreateInstance(typeof(UserNotifications), true) as UserNotifications;
        }
        public ReportManager ReportManager { get; private set; }
        public LOVManager LOVManager { get; protected set; }

        public MLViewModelFactory MLViewModelFactory { get; protected set; }
        public MlViewFactory XViewFatory { get; private set; }
        public MlFormFactory FormFactory { get; private set; }
        public FormManager FormManager { get; private set; }
        /// <summary>
        /// A factory delegate rather than an instance: CreateContext sets it to return a new FormJS
        /// on each call.
        /// </summary>
        public Func<MOT.ViewModel.Forms.Script.FormJS
        > FormJS { get; protected set; }
        public MaterialMasterManager MaterialMasterManager { get; private set; }
        public VanstockManager VanstockManager { get; private set; }
        public DeliveryManager DeliveryManager { get; private set; }

        public ApplicationVersionSynchronizationHandler AppUpdateSynchHndl { get; protected set; }

        public PwChangeSynchronizationHandler PwChangeSynchronizationHndl { get; protected set; }

        public VanstockCacheManager VanstockCacheManager { get; private set; }

        public PurchaseOrderManager PurchaseOrderManager { get; private set; }

        public bool MLogAppVersionManaged { get; set; } = true;

        public ApplicationVersionManager ApplicationVersionManager { get; private set; }

        public MOT.Mangers.CalendarActivityManager CalendarActivityManager { get; private set; }

        public OfflineManager OfflineManager { get; private set; }

        public ProjectTaskAllocManager ProjectTaskAllocManager { get; private set; }
        /// <summary>
        /// Set in CreateContext; InitializeAfterLogin registers it as a query handler only when the
        /// user may synchronize calendars.
        /// </summary>
        public PlannedCalendarManager CalendarManager { get; set; }

        /// <summary>
        /// Created in CreateContext after ReadAppConfig; RegisterRefreshSessionHandler adds it to
        /// the synchronization manager after each login and RemoveRefreshSessionHandler takes it
        /// out again.
        /// </summary>
        protected RefreshSession RefreshSession { get; set; }

        public CodeMapManager CodeMapManager { get; protected set; }

        /// <summary>
        /// Sent to the server with the push endpoint and in GetApplicationInfo; the setter lets a
        /// subclass or caller replace the default.
        /// </summary>
        public int ApplicationSubType { get; set; } = 10;

        public ReportFormFactory ReportFormFacory { get; protected set; }

        /// <summary>
        /// The last queue size reported by the communication manager's QueueSizeChanged event, set
        /// in OnMessageQueueSizeChanged.
        /// </summary>
        public int UnsentMessages { get; protected set; }

        public bool SaveLastPassword { get; set; }
        public bool SaveLastUsername { get; set; } = true;
        public bool CorporateLoginAllowed { get; set; }
        public bool CorporateLoginAsDefault { get; set; }
        public bool AutomaticLoginAllowed { get; set; } = true;
        public virtual bool NoForms { get { return false; } }

        public AppConfig AppConfig { get; set; }

        private bool _enableClearCertificateOnSettingView = false;
        public bool EnableClearCertificateOnSettingView { get => _enableClearCertificateOnSettingView; set => _enableClearCertificateOnSettingView = value; }

        private bool _ShowForgotPassword = false;
        public bool ShowForgotPassword { get => _ShowForgotPassword; set => _ShowForgotPassword = value; }

        /// <summary>
        /// Reads the grants directly, so UserGrants must already have been created by
        /// CreateContext; before that the getter throws a NullReferenceException.
        /// </summary>
        public override bool DisableAutocorrection { get => UserGrants.CanDISABLE_AUTOCORRECTION();
        }
        /// <summary>
        /// Null when the screen stack, its main menu or the menu's model is missing, or when the
        /// model is of another type. The IsOpen... checks further down dereference it without a
        /// null check, so they need a main menu set by ShowMainMenu.
        /// </summary>
        public MOT.ViewModel.MainMenu.MlMainMenuViewModel MainMenuModel {
            get
            {
                return (MLInstance.Platform.ScreenStack?.MainMenu?.Model) as MOT.ViewModel.MainMenu.MlMainMenuViewModel;
            }
        }

        protected MLApplication() : base()
        {
        }

        public override AppBase.X.XAppViewModel CreateNewUIXAppViewModel()
        {
            return new ViewModel.XApp.MLXAppViewModel();
        }

        /// <summary>
        /// Runs the base mappings first, then registers each page path with the view that renders
        /// it. CreateContext calls this only when UIX style is enabled. Some keys come from
        /// view-model constants such as STACKMARK, WebViewName or ViewSynchronizedAgenda, so a page
        /// that is opened through such a constant is registered under the very same value.
        /// </summary>
        protected override void InitNewUIXMapping()
        {
            base.InitNewUIXMapping();
            WebViewCacheManager.Instance.AddPage("/resource/MlogisticsAlert.html", new MOT.ViewModel.MlogisticsAlerts.MLogisticsAlertView());
            WebViewCacheManager.Instance.AddPage("/notification/NotificationMessage.html", new MOT.ViewModel.AbsenceRequest.MLNotificationMessageView());
            WebViewCacheManager.Instance.AddPage("/notification/NotificationMessageDetail.html", new MOT.ViewModel.AbsenceRequest.MLNotificationMessageDetailView());
            WebViewCacheManager.Instance.AddPage("/resource/AbsenceRequest.html", new MOT.ViewModel.AbsenceRequest.AbsenceRequestView());
            WebViewCacheManager.Instance.AddPage("/resource/NewAbsenceRequest.html", new MOT.ViewModel.AbsenceRequest.NewAbsenceRequestView());
            WebViewCacheManager.Instance.AddPage("/settings/AppUpdateView.html", new MOT.ViewModel.AppUpdate.AppUpdateView());
            WebViewCacheManager.Instance.AddPage("/task/Attachments.html", new MOT.ViewModel.Task.MLAttachmentsView());
            WebViewCacheManager.Instance.AddPage("/task/AddAttachmentDetails.html", new MOT.ViewModel.Delivery.MLAddAttachmentView());
            WebViewCacheManager.Instance.AddPage("/logistics/AvailabilityCheckResponseView.html", new MOT.ViewModel.AvailabilityCheck.MlAvailabilityCheckResultViewDeprecated());
            WebViewCacheManager.Instance.AddPage("/logistics/new/StockReservation.html", new MOT.ViewModel.AvailabilityCheck.MLReserveMaterialView());
            WebViewCacheManager.Instance.AddPage("/logistics/new/StockOrder.html", new MOT.ViewModel.AvailabilityCheck.MLOrderMissingMaterialView());
            WebViewCacheManager.Instance.AddPage("/logistics/AvailabilityCheckQueryResponseView.html", new MOT.ViewModel.AvailabilityCheck.MlAvailabilityCheckResultView());
            WebViewCacheManager.Instance.AddPage("/logistics/DeliveriesView.html", new MOT.ViewModel.Task.DeliveriesView());
            WebViewCacheManager.Instance.AddPage("/logistics/VanstockSelection.html", new MOT.ViewModel.Vanstock.MLChangeVanstockView());
            WebViewCacheManager.Instance.AddPage("/logistics/new/DeliveryView.html", new MOT.ViewModel.Delivery.DeliveryViewNew());
            WebViewCacheManager.Instance.AddPage("/task/logistics/MaterialDemands.html", new MOT.ViewModel.MaterialsDayList.MLMaterialDemandsView());
            WebViewCacheManager.Instance.AddPage("/resource/ExpensesOverview.html", new MOT.ViewModel.Expenses.ExpenseView());
            WebViewCacheManager.Instance.AddPage("/resource/ExpenseEdit.html", new MOT.ViewModel.Expenses.EditExpenseView());
            WebViewCacheManager.Instance.AddPage("/settings/LoginView.html", new MOT.ViewModel.Login.LoginView());
            WebViewCacheManager.Instance.AddPage("/settings/ChangeServerAddressDialogView.html", new MOT.ViewModel.Login.MLChangeServerDialogView());
            WebViewCacheManager.Instance.AddPage("/settings/SettingsView.html", new MOT.ViewModel.Login.SettingsView());
            WebViewCacheManager.Instance.AddPage(MOT.ViewModel.Login.UserAuthenticationViewModel.STACKMARK, new MOT.ViewModel.Login.UserAuthenticationView());
            WebViewCacheManager.Instance.AddPage("/settings/SwitchUser.html", new MOT.ViewModel.Login.SwitchUserView());
            WebViewCacheManager.Instance.AddPage("/settings/SwitchProfile.html", new MOT.ViewModel.Login.SwitchProfileView());
            WebViewCacheManager.Instance.AddPage("/settings/ChangePassword.html", new MOT.ViewModel.ChangePassword.ChangePasswordView());
            WebViewCacheManager.Instance.AddPage("/logistics/new/VanStock.html", new MOT.ViewModel.Vanstock.New.MlVanstockViewNew());
            WebViewCacheManager.Instance.AddPage("/logistics/new/StockAdjustment.html", new MOT.ViewModel.Vanstock.New.StockAdjustmentView());
            WebViewCacheManager.Instance.AddPage("/logistics/new/StockMovement.html", new MOT.ViewModel.Vanstock.New.MLVanstockMovementViewNew());
            WebViewCacheManager.Instance.AddPage("/logistics/MaterialMasterSearchView.html", new MOT.ViewModel.MaterialMasterSearchView());
            WebViewCacheManager.Instance.AddPage("/task/logistics/ServiceMasterSearch.html", new MOT.ViewModel.Services.ServiceMasterSearchView());
            WebViewCacheManager.Instance.AddPage("/logistics/new/AdditionalMaterialInfo.html", new MOT.ViewModel.Vanstock.New.AdditionalMaterialInfosView());
            WebViewCacheManager.Instance.AddPage("/task/logistics/TaskMaterial.html", new MOT.ViewModel.Task.Materials.Revisited.MLTaskMaterialsView());
            WebViewCacheManager.Instance.AddPage("/task/logistics/TaskMaterialsAddMissing.html", new MOT.ViewModel.Task.MLTaskMaterialsAddMissingView());
            WebViewCacheManager.Instance.AddPage("/task/logistics/TaskMaterialsAddReturned.html", new MOT.ViewModel.Task.MLTaskMaterialsAddReturnedView());
            WebViewCacheManager.Instance.AddPage("/task/logistics/TaskMaterialInfo.html", new MOT.ViewModel.Task.MLTaskMaterialInfoView());
            WebViewCacheManager.Instance.AddPage("/networklocation/NetworkLocationSearch.html", new MOT.ViewModel.Services.NetworkLocationSearchView());
            WebViewCacheManager.Instance.AddPage("/MainMenu.html", new MOT.ViewModel.MainMenu.MlMainMenuView());
            WebViewCacheManager.Instance.AddPage("/Configuration.html", new MOT.ViewModel.MainMenu.MLConfigView());
            WebViewCacheManager.Instance.AddPage("/logistics/MaterialsDayList.html", new MOT.ViewModel.MaterialsDayList.MLMaterialsDayListView());
            WebViewCacheManager.Instance.AddPage("/task/report/ChangeTaskStatusReportList.html", new MOT.ViewModel.Report.ChangeTaskStatusReportListView());
            WebViewCacheManager.Instance.AddPage("/resource/ChangeResourceStatusReportList.html", new MOT.View.Report.CalendarReportListView());
            WebViewCacheManager.Instance.AddPage("/task/report/ReportSkipReason.html", new MOT.ViewModel.Report.ReportSkipReasonView());
            WebViewCacheManager.Instance.AddPage("/task/report/Signature.html", new MOT.ViewModel.Report.SignatureView());
            WebViewCacheManager.Instance.AddPage("/logistics/StocksList.html", new MOT.ViewModel.Report.StocksListView.StocksListView());
            WebViewCacheManager.Instance.AddPage("/resource/ResourceStatus.html", new MOT.ViewModel.ResourceStatus.ResourceStatusView());
            WebViewCacheManager.Instance.AddPage(MOT.ViewModel.ResourceCalendar.CalendarViewModel.WebViewName, new MOT.ViewModel.ResourceCalendar.CalendarView());
            WebViewCacheManager.Instance.AddPage(MOT.ViewModel.ResourceCalendar.CalendarItemDetailsViewModel.WebViewName, new MOT.ViewModel.ResourceCalendar.CalendarItemDetailsView());
            WebViewCacheManager.Instance.AddPage(MOT.ViewModel.ResourceCalendar.WorkTimeSummaryViewModel.WebViewName, new MOT.ViewModel.ResourceCalendar.WorkTimeSummaryView());
            WebViewCacheManager.Instance.AddPage("/resource/ResourceSuspendWork.html", new MOT.ViewModel.ResourceStatus.ResourceSuspendWorkView());
            WebViewCacheManager.Instance.AddPage("/resource/TaskWorkReportsListOverview.html", new MOT.ViewModel.ResourceCalendar.TaskWorkReportsListOverviewView());
            WebViewCacheManager.Instance.AddPage(MOT.ViewModel.ResourceCalendar.CalendarViewModel.ViewSynchronizedAgenda, new Rallavan.ViewModel.ResourceCalendar.SynchronizedResourceAgendaView());
            WebViewCacheManager.Instance.AddPage(MOT.ViewModel.Gantt.GanttViewModel.WebViewName, new MOT.ViewModel.Gantt.GanttView());
            WebViewCacheManager.Instance.AddPage(MOT.ViewModel.Gantt.GanttViewModel.WebViewSearchListName, new MOT.ViewModel.Gantt.GanttSearchListView());
            WebViewCacheManager.Instance.AddPage("/task/logistics/TaskDeliveries.html", new MOT.ViewModel.Task.MLTaskDeliveriesView());
            WebViewCacheManager.Instance.AddPage("/task/TaskOverview.html", new MOT.ViewModel.Task.MLTaskDetailsView());
            WebViewCacheManager.Instance.AddPage("/task/TaskDetails.html", new MOT.ViewModel.Task.MLTaskDetailsDetailsView());
            WebViewCacheManager.Instance.AddPage("/task/TaskContacts.html", new MOT.ViewModel.Task.MLTaskContactsView());
            WebViewCacheManager.Instance.AddPage("/task/ServiceContract.html", new MOT.ViewModel.Task.MLServiceContractView());
            WebViewCacheManager.Instance.AddPage("/task/ForwardSplitTask.html", new MOT.ViewModel.Task.ForwardSplitTaskView());
            WebViewCacheManager.Instance.AddPage("/task/TaskList.html", new MOT.ViewModel.TaskList.MLTasksListView());
            WebViewCacheManager.Instance.AddPage("/task/Map.html", new MOT.ViewModel.Task.MLMapView());
            WebViewCacheManager.Instance.AddPage("/task/TaskAppointment.html", new MOT.ViewModel.TaskAppointment.TaskAppointmentConfirmationView());
            WebViewCacheManager.Instance.AddPage("/test/UIXStyleTest.html", new MOT.ViewModel.Test.UIXStyleTestView());
            WebViewCacheManager.Instance.AddPage("/test/UIXStyleTestReadOnly.html", new MOT.ViewModel.Test.UIXStyleTestViewReadOnly());
            WebViewCacheManager.Instance.AddPage("/forms/Form.html", new MOT.ViewModel.Forms.FormView());

        }

        /// <summary>
        /// The base returns null; subclasses override it to supply the logo bytes for the login
        /// screen.
        /// </summary>
        public virtual byte[] GetLoginLogo()
        {
            return null;
        }

        /// <summary>
        /// Factory hook; the base pairs a new manager with a new SynchronizationScheduler.
        /// </summary>
        public virtual SynchronizationManager CreateSynchronizationManager()
        {
            return new SynchronizationManager(new SynchronizationScheduler());
        }

        /// <summary>
        /// The base returns null; subclasses override it to provide a quick-sync handler for task
        /// status changes.
        /// </summary>
        public virtual TaskStatusChangeQuickSynchHalder CreateTaskStatusChangeQuickSynchHandler()
        {
            return null;
        }

        public virtual void SetViewFactory(MlViewFactory factory)
        {
            XViewFatory = factory;
        }

        /// <summary>
        /// An AppConfig assigned earlier (by a subclass or a caller) takes precedence;
        /// AppConfig.json is loaded only when none is set. InitFromAppConfig runs in both cases.
        /// </summary>
        protected virtual void ReadAppConfig()
        {
            if (AppConfig == null)
            {

                AppConfig = MOT.AppConfig.FromFile<AppConfig>("AppConfig.json");
            }

            InitFromAppConfig();
        }

        /// <summary>
        /// Applies the configuration: the corporate login flag, the SSO implementation, the OIDC
        /// password page and the server address list. With a null AppConfig every step is skipped,
        /// except that SetApplicationAddresses falls through to SetCustomApplicationAddresses.
        /// </summary>
        public void InitFromAppConfig()
        {
            // CorporateLogin is checked for null first: when the configuration omits it, the
            // current CorporateLoginAllowed value is kept rather than reset.
            if (AppConfig?.CorporateLogin != null)
            {
                CorporateLoginAllowed = AppConfig?.CorporateLogin ?? false;
            }

            // Matching ignores case through ToUpper, so "oidc" selects SSOOidc; any other value,
            // or none, leaves the current SSO context as it is.
            switch (AppConfig?.CorporateSSOType?.ToUpper())
            {
                case "OIDC":
                    sso.SSOContext.Instance.SetSSO(new sso.SSOOidc());
                    break;
                case "KERBEROS":
                    sso.SSOContext.Instance.SetSSO(new sso.SSOKerberos());
                    break;
                default:
                    break;
            }

            // The corporate login's "Change Password" opens this page of the identity provider.
            if (AppConfig?.ChangePasswordOIDCUrl != null)
            {
                MOT.ViewModel.Login.LoginViewModel.ChangePasswordOIDCUrl = AppConfig.ChangePasswordOIDCUrl;
            }

            this.SetApplicationAddresses();
        }

        /// <summary>
        /// When the configuration lists servers, the preference list is rebuilt: a translated
        /// placeholder entry first, then each configured address that is not already present,
        /// compared with Equals. Without configured servers a subclass fills the list through
        /// SetCustomApplicationAddresses.
        /// </summary>
        protected virtual void SetApplicationAddresses()
        {

            if (AppConfig != null && AppConfig.ServerAddresses != null && AppConfig.ServerAddresses.Any())
            {
                // Clearing also removes the placeholder that CreateContext added just before
                // ReadAppConfig, which is why the placeholder is added again right after.
                Preferences.ServerAddresses.Clear();
                var serverAddressSelect = MApplication.Translate("SelectServerAddress", "Select a server address");
                Preferences.ServerAddresses.Add(new ServerAddress() { Name = serverAddressSelect, Address = serverAddressSelect });

                var mandatorySelected = false;
                foreach (var sa in AppConfig.ServerAddresses)
                {
                    // The list holds only the placeholder and the entries added in this loop, so
                    // this lookup finds only a duplicate from the same configuration or an entry
                    // equal to the placeholder; such entries are skipped, and so is their
                    // MandatorySelected flag.
                    var srv = Preferences.ServerAddresses.FirstOrDefault(s => s.Equals(sa));
                    if (srv == null)
                    {
                        Preferences.ServerAddresses.Add(sa);

                        // Mandatory Selection can just be set once. If there are multiple entries with MandatorySelected=true then choose the first one
                        if (!mandatorySelected && sa.MandatorySelected is true)
                        {
                            // This overwrites any previously stored selection each time the
                            // addresses are set from the configuration.
                            Preferences.SelectedServerAddress = sa.Address;
                            mandatorySelected = true;
                        }
                    }
                }

                //set server address to default value in case of non-editable when previously non-editable server address was removed from app config
                if (AppConfig.ServerAddressEditable is false)
                {
                    // Example: the stored selection was taken out of the configuration, so no
                    // entry has that address; the last entry is selected instead, which is the
                    // last configured address added, because the placeholder is always first.
                    if (!Preferences.ServerAddresses.Select(x => x.Address).Contains(Preferences.SelectedServerAddress))
                    {
                        Preferences.SelectedServerAddress = Preferences.ServerAddresses.LastOrDefault()?.Address;
                    }
                }
            }
            else
            {
                SetCustomApplicationAddresses();
            }
        }

        /// <summary>
        /// Empty in the base; called only when the configuration provides no server addresses.
        /// </summary>
        protected virtual void SetCustomApplicationAddresses()
        {
        }

        /// <summary>
        /// The startup sequence, whose order matters: MLInstance and the database come before the
        /// preferences; the preferences come before the device id, the version check and the
        /// grants; the managers come before the view-model factory; and the language is set before
        /// translated texts such as the server placeholder are built.
        /// </summary>
        public virtual void CreateContext()
        {
            Log.Logger.info("MLApplication: CreateContext");

            this.Platform.Battery.Start(); // has to be initialized early so trace output also contains initial batterie loading level.
            // Push callbacks are hooked before anything else is built. OnPushNotificationReceived
            // returns early while ResourceModel or the communication manager is missing, and
            // OnPushEndpiointObtained re-posts itself while MonoService.Instance is null.
            this.Platform.OnPushEndpiointObtained = OnPushEndpiointObtained;
            this.Platform.OnPushNotificationReceived = OnPushNotificationReceived;

            // Assigned before the database is created, so AddTableToExclude, which reaches the
            // database through MLInstance.DB, can run right after.
            MLInstance = this;
            this.DB = new MLDatabase("AppDB.database");
            this.AddTableToExclude();
            this.DB.RebuildTables();
            this.Preferences = CreatePreferences();
            this.UIXStyleEnabled = this.Preferences.UIXStyleEnabled;
            // DEVICEGUID is stored as a decimal string; a stored value that is not a valid Int32
            // makes Convert.ToInt32 throw here and stops CreateContext.
            var deviceGuid = this.Preferences.GetStoredValue("DEVICEGUID");
            if (deviceGuid != null)
            {
                DeviceGuid = Convert.ToInt32(deviceGuid);
            }
            else
            {
                DeviceGuid = AppBase.Utils.RandomGenerator.RandomInt();
                Preferences.StoreValue("DEVICEGUID", Convert.ToString(DeviceGuid));
            }
            this.Preferences.StoreValue("DEVICEGUID", Convert.ToString(DeviceGuid));

            // An unreadable stored TOTP URI is only logged, so startup continues without TOTP
            // data.
            try
            {
                var totpuri = this.Preferences.GetStoredValue("totpuri");
                if (!string.IsNullOrEmpty(totpuri))
                {
                    EvviRel.AppBase.otp.TOTPHandler.Instance.SetTOTPData(totpuri, true);
                }
            }
            catch (Exception totpex)
            {
                Log.Logger.error(totpex);
            }

            // The barcode scanner suffix is set to "#" only when none, or an empty one, is stored,
            // so a suffix the user chose is kept across restarts.
            if (MLInstance.Preferences.GetStoredValue("BARCODESCANNER_SUFFIX", "").IsNullOrEmpty())
                this.Preferences.StoreValue("BARCODESCANNER_SUFFIX", "#");

            // CheckMainVersionChanged can call ClearAll, which empties the database and the
            // communication queue; because it runs before the managers are created here, they
            // start from the cleared state.
            this.CheckMainVersionChanged(); // must be done before appversion downlaod checking

            var ws = WebPageStorage.Instance;

            this.UserGrants = this.CreateUserGrants();
            this.ExpenseManager = this.CreateExpenseManager();
            this.LogisticsManager = this.CreateLogisticsManager();
            this.ResourceModel = this.CreateResourceModel();
            // The helper singleton is replaced through the overridable factory before DefaultInit
            // runs on it.
            CreateResourceTripStatusHepler();
            ResourceTripStatusHepler.Instance.DefaultInit();
            // Runs only after the grants, expense and logistics managers and the resource model
            // exist.
            this.InitializeMOTModel();
            var fs = FormStorage.Instance;
            this.ReportFormFacory = this.CreateReportFormFacory();

            ReportManager = CreateReportManager();
            LOVManager = CreateLOVManager();
            CodeMapManager = CreateCodeMapManager();
            MaterialMasterManager = CreateMaterialMasterManager();
            DeliveryManager = CreateDeliveryManager();
            // Null-conditional because an override of CreateDeliveryManager may return null.
            DeliveryManager?.InitDeliveryStorage();

            AppUpdateSynchHndl = new ApplicationVersionSynchronizationHandler();
            PwChangeSynchronizationHndl = CreatePwChangeSynchronizationHandler();
            VanstockCacheManager = CreateVanstockCacheManager();

            ApplicationVersionManager = CreateApplicationVersionManager();
            ProjectTaskAllocManager = CreateProjectTaskAllocManager();

            PurchaseOrderManager = CreatePurchaseOrderManager();
            CalendarActivityManager = CreateCalendarActivityManager();
            OfflineManager = CreateOfflineManager();
            CalendarManager = CreateCalendarManager();
            this.MLViewModelFactory = this.CreateViewModelFactory();

            FormFactory = this.CreateFormFactory();
            FormManager = this.CreateFormManager();
            FormJS = () => new MOT.ViewModel.Forms.Script.FormJS();

            // Gives the registry a way to subscribe to WebPageStorage's SyncEventNotification:
            // each notifier it passes in is added as a handler of that event.
            WebPageSynchronizationRegistry.SetSynchronizationNotifier(a => WebPageStorage.Instance.SyncEventNotification += a);

            WebViewCacheManager.Instance.UpdateDynamicStyle();


            this.Nls = new MOT.NLS.MlNls();
            var lang = this.Preferences.Language;
            // The locale is applied only when a language is stored; otherwise Nls keeps its
            // defaults.
            if (lang != null)
            {
                this.Nls.SetLocale(this.Preferences.Language, this.Preferences.Country);
            }

            // When the configuration has no addresses, this placeholder stays as the first server
            // entry; when it has addresses, SetApplicationAddresses clears the list and adds the
            // placeholder again.
            var serverAddressSelect = MApplication.Translate("SelectServerAddress", "Select a server address");
            this.Preferences.ServerAddresses.Add(new ServerAddress() { Name = serverAddressSelect, Address = serverAddressSelect });
            this.ReadAppConfig();
            // Created after ReadAppConfig, so an override of CreateRefreshSession can already read
            // AppConfig.
            RefreshSession = CreateRefreshSession();

            this.SetAllowedBarcodeFormats();

            // Uses the flag copied from the preferences near the top of this method; the page
            // mappings are registered only for UIX style.
            if(MApplication.Instance.UIXStyleEnabled)
                InitNewUIXMapping();
            
        }

        protected virtual PwChangeSynchronizationHandler CreatePwChangeSynchronizationHandler()
        {
            return new PwChangeSynchronizationHandler();
        }

        /// <summary>
        /// Adds the preferences, sequence, table-definition and long-session-token tables to the
        /// database's exclusion list before RebuildTables runs. An override that still wants these
        /// four must call the base, and it needs MLInstance to be set already.
        /// </summary>
        protected virtual void AddTableToExclude()
        {
            MLInstance.DB.ExludeTableNames.Add("tbpreferences");
            MLInstance.DB.ExludeTableNames.Add("tbsequences");
            MLInstance.DB.ExludeTableNames.Add("tbtabledefinitions");
            MLInstance.DB.ExludeTableNames.Add("tblongsessiontoken");
        }

        public virtual EvviRel.AppBase.Utils.HttpFileDownloader CreateHttpFileDownloader(Stream stream)
        {
            return new EvviRel.AppBase.Utils.HttpFileDownloader(stream);
        }

        protected virtual RefreshSession CreateRefreshSession()
        {
            return new RefreshSession();
        }


        /// <summary>
        /// An identity hook: the base returns the given session info unchanged.
        /// </summary>
        public virtual MSessionInfo CreateSessionInfo(MSessionInfo si)
        {
            return si;
        }

        /// <summary>
        /// Empty in the base; runs near the end of CreateContext, after the configuration has been
        /// read.
        /// </summary>
        protected virtual void SetAllowedBarcodeFormats()
        {
        }
        /// <summary>
        /// Runs right after the database tables are rebuilt; everything later in CreateContext
        /// reads these preferences.
        /// </summary>
        protected virtual Preferences CreatePreferences()
        {
            return Preferences.Initialize();
        }

        /// <summary>
        /// As with CreateUserNotifications, this factory and the Activator-based ones below also
        /// accept non-public parameterless constructors; each can be overridden to supply a
        /// subclass.
        /// </summary>
        public virtual ConversationManager CreateConversationManager()
        {
            return Activator.CreateInstance(typeof(ConversationManager), true) as ConversationManager;
        }

        public virtual ConversationWrapperManager CreateConversationWrapperManager()
        {
            return Activator.CreateInstance(typeof(ConversationWrapperManager), true) as ConversationWrapperManager;
        }


        public virtual MOT.Messaging.Storage.IConversationStorage<MOT.Messaging.Storage.OmConversation, MOT.Messaging.Storage.OmConversationItem> CreateConversationStorage()
        {
            return Activator.CreateInstance(typeof(MOT.Messaging.Storage.ConversationStorage<MOT.Messaging.Storage.OmConversation, MOT.Messaging.Storage.OmConversationItem>), true) as MOT.Messaging.Storage.ConversationStorage<MOT.Messaging.Storage.OmConversation, MOT.Messaging.Storage.OmConversationItem>;
        }

        public virtual MOT.Messaging.ConversationSyncHandler CreateConversationSyncHandler()
        {
            return Activator.CreateInstance(typeof(MOT.Messaging.ConversationSyncHandler), true) as MOT.Messaging.ConversationSyncHandler;
        }

        public virtual StockStorage CreateStockStorage()
        {
            return Activator.CreateInstance(typeof(StockStorage), true) as StockStorage;
        }

        /// <summary>
        /// Compares the stored version with the platform's using Major, the text before the last
        /// dot. For example, stored "3.2.5" and current "3.2.7" both give "3.2", so nothing is
        /// cleared, while "3.3.0" gives "3.3" and triggers ClearAll. An empty stored value, as on
        /// the first start, also triggers ClearAll, and LAST_VERSION is then written.
        /// </summary>
        protected virtual void CheckMainVersionChanged()
        {
            string lastVersion = this.Preferences.GetStoredValue("LAST_VERSION", "");
            if (string.IsNullOrEmpty(lastVersion) || !Major(lastVersion).Equals(Major(this.Platform.ApplicationVersion)))
            {
                Log.Logger.info("*** PREV VERSION: " + lastVersion + " CURR VER: " + this.Platform.ApplicationVersion);
                this.ClearAll();
                // Within the same major part LAST_VERSION is not rewritten here, so the comparison
                // below keeps using the version stored at the last major change.
                this.Preferences.StoreValue("LAST_VERSION", this.Platform.ApplicationVersion);
            }

            // separat if to detect neding cleanup also immediately after update
            if (!string.Equals(lastVersion, this.Platform.ApplicationVersion))
            {
                Platform.CleanupAfterAppUpdate();
            }
        }

        /// <summary>
        /// Builds the session from the login reply's refresh token, session token and expiry,
        /// stamped with the local time DateTime.Now.
        /// </summary>
        public virtual MSessionInfo CreateSessionInfo(MLoginInfo li)
        {
            return new MSessionInfo(li.RefreshToken, li.SessionToken, li.SessionExpires, DateTime.Now);
        }

        /// <summary>
        /// Returns the shared singleton rather than creating a new manager.
        /// </summary>
        protected virtual ApplicationVersionManager CreateApplicationVersionManager()
        {
            return ApplicationVersionManager.Instance;
        }

        protected virtual MLUserGrants CreateUserGrants()
        {
            var res = new MLUserGrants();
            return res;
        }
        protected virtual ExpenseManager CreateExpenseManager()
        {
            return new ExpenseManager();
        }

        protected virtual LogisticsManager CreateLogisticsManager()
        {
            return new LogisticsManager();
        }

        protected virtual ReportManager CreateReportManager()
        {
            return new ReportManager();
        }

        protected virtual LOVManager CreateLOVManager()
        {
            return new LOVManager();
        }

        protected virtual MaterialMasterManager CreateMaterialMasterManager()
        {
            return new MaterialMasterManager();
        }

        protected virtual CodeMapManager CreateCodeMapManager()
        {
            return new CodeMapManager();
        }

        protected virtual DeliveryManager CreateDeliveryManager()
        {
            return new DeliveryManager();
        }

        public virtual InventoryStorage CreateInventoryStorage()
        {
            return new InventoryStorage();
        }

        public virtual VanstockStorage CreateVanstockStorage()
        {
            return new VanstockStorage();
        }

        public virtual InventoryCountStorage CreateInventoryCountStorage()
        {
            return new InventoryCountStorage();
        }

        protected virtual VanstockCacheManager CreateVanstockCacheManager()
        {
            return new VanstockCacheManager();
        }

        protected virtual ProjectTaskAllocManager CreateProjectTaskAllocManager()
        {
            return new ProjectTaskAllocManager();
        }

        protected virtual PurchaseOrderManager CreatePurchaseOrderManager()
        {
            return new PurchaseOrderManager();
        }

        protected virtual MOT.Mangers.CalendarActivityManager CreateCalendarActivityManager()
        {
            return new MOT.Mangers.CalendarActivityManager();
        }

        protected virtual OfflineManager CreateOfflineManager()
        {
            return new OfflineManager();
        }

        protected virtual PlannedCalendarManager CreateCalendarManager()
        {
            return new PlannedCalendarManager();
        }

        public virtual ChangeVanstockManager CreateChangeVanstockManager()
        {
            return new ChangeVanstockManager();
        }

        /// <summary>
        /// Returns the text before the last dot, or null for null or dot-free input. For example,
        /// "4.1.12" gives "4.1" and "4" gives null.
        /// </summary>
        protected static string Major(string all)
        {
            if (all == null)
            {
                return null;
            }

            var lastDot = all.LastIndexOf('.');
            if (lastDot < 0)
            {
                return null;
            }

            return all.Substring(0, lastDot);
        }

        /// <summary>
        /// Parses the text after the last dot as an int and returns -1 for null, for no dot or for
        /// non-numeric text. For example, "4.1.12" gives 12 and "4.1.beta" gives -1.
        /// </summary>
        protected static int Minor(string all)
        {
            if (all == null)
            {
                return -1;
            }

            var lastDot = all.LastIndexOf('.');
            if (lastDot < 0)
            {
                return -1;
            }

            int val = 0;
            if (!int.TryParse(all.Substring(lastDot + 1), out val))
            {
                return -1;
            }

            return val;
        }

        /// <summary>
        /// Called in CreateContext before InitializeMOTModel; override it to supply a subclass of
        /// the resource model.
        /// </summary>
        protected virtual ResourceModel CreateResourceModel()
        {
            return new ResourceModel();
        }

        /// <summary>
        /// Replaces the helper singleton; override it to install a subclass before CreateContext
        /// calls DefaultInit on it.
        /// </summary>
        protected virtual void CreateResourceTripStatusHepler()
        {
            ResourceTripStatusHepler.Instance = new ResourceTripStatusHepler();
        }

        /// <summary>
        /// Tracking stops and the database closes before the base shutdown runs.
        /// </summary>
        public override void OnShutDown(bool update)
        {
            this.StopPositionTracking();
            this.DB.Close();
            base.OnShutDown(update);
        }

        protected virtual MlFormFactory CreateFormFactory()
        {
            return new MlFormFactory();
        }

        protected virtual FormManager CreateFormManager()
        {
            return new FormManager();
        }

        protected virtual ReportFormFactory CreateReportFormFacory()
        {
            return new ReportFormFactory();
        }

        public virtual Synchronization.SmallStuffSync CreateSmallStuffSync()
        {
            return new Synchronization.SmallStuffSync();
        }

        /// <summary>
        /// Expects an XML string whose root element is raw, holding item elements, each with a
        /// data.type and optional data.main and data.sub integers. For example, an item of type
        /// TaskStatusChange with data.main 42 and data.sub 3 calls TaskStatusChangeByPush(42, 3). A
        /// main or sub value that is missing stays -1.
        /// </summary>
        protected virtual void OnPushNotificationReceived(object parameters)
        {
            // Die Struktur der Push Messages erkennen im MobilebrowserHandler
            var raw = XDocument.Parse((string)parameters).Element("raw");
            // Element("raw") on the document only matches the root element, so raw has to be the
            // root.
            if (raw == null)
                return;
            
            // Descendants finds item elements at any depth below raw, and they are handled in
            // document order.
            foreach (var item in raw.Descendants("item"))
            {
                if (item == null)
                    return;

                XElement dataType = item.Element("data.type");
                // An item without a numeric data.type ends the whole method, so any items after it
                // are not processed either.
                if (dataType == null || !int.TryParse(dataType.Value.Trim(), out var pushType)) return;

                XElement dataMain = item.Element("data.main");
                int data_main = -1;
                // int.TryParse sets its out value to 0 on failure, so a data.main or data.sub that
                // is present but not numeric becomes 0, not -1.
                if (dataMain != null) int.TryParse(dataMain.Value.Trim(), out data_main);

                XElement dataSub = item.Element("data.sub");
                int data_sub = -1;
                if (dataSub != null) int.TryParse(dataSub.Value.Trim(), out data_sub);

                // These checks run for each item but depend only on application state: without a
                // user who has a username plus a password or session token, and without an active
                // communication manager, the push is dropped.
                if (ResourceModel == null || ResourceModel.UserInfo == null) return;

                if (string.IsNullOrEmpty(ResourceModel.UserInfo.Username)) return;

                if (string.IsNullOrEmpty(ResourceModel.UserInfo.Password) && string.IsNullOrEmpty(ResourceModel.UserInfo.SessionToken))
                    return;

                if (this.MainCommunicationManager == null || !this.MainCommunicationManager.Active)
                    return;

                Log.Logger.info("MLApplication.OnPushNotificationReceived >>>> Recv PUSH! type: '{0}'", pushType);

                // Workbasket, calendar and generic-poll pushes all lead to the same full
                // asynchronous synchronization; only GenericPoll adds a log line of its own.
                if (pushType == (int)PushType.WorkbasketChanged)
                {
                    MLInstance.MOTModel.SynchronizationManager.ForceNowAsyncAll();
                }
                else if (pushType == (int)PushType.ResourceCalendarsChanged)
                {
                    MLInstance.MOTModel.SynchronizationManager.ForceNowAsyncAll();
                }
                else if (pushType == (int)PushType.GenericPoll)
                {
                    Log.Logger.info("Received GenericPoll Push request");
                    MLInstance.MOTModel.SynchronizationManager.ForceNowAsyncAll();
                }
                else if (pushType == (int)PushType.TaskStatusChange)
                {
                    TaskStatusChangeByPush(data_main, data_sub);
                }
                else if (pushType == (int)PushType.ResourcePositionAsked)
                {
                    this.ResourcePositionAskedByPush();
                }
                else if (pushType == (int)PushType.ResSubStatusChanged)
                {
                    this.ResSubStatusChangedByPush(data_main);
                }
                else if (pushType == (int)PushType.ResGroupAssignChanged)
                {
                    this.ResGroupAssignChangedByPush(data_main, data_sub);
                }
                else if (pushType == (int)PushType.TrackingStatusChanged)
                {
                    // Only a main value of 1 starts tracking; any other value, including -1 for a
                    // missing one, stops it.
                    this.TrackingStatusChangedByPush(Convert.ToInt32(data_main));
                }
            }
        }

        /// <summary>
        /// Empty in the base; the push's main and sub values arrive here as clientId and
        /// isCheckout.
        /// </summary>
        protected virtual void ResGroupAssignChangedByPush(int? clientId, int isCheckout)
        {
        }

        protected virtual void TrackingStatusChangedByPush(int status)
        {
            if (status == 1)
            {
                this.StartPositionTracking();
            }
            else
            {
                this.StopPositionTracking();
            }
        }

        /// <summary>
        /// Empty in the base; subclasses respond to a position request pushed by the server.
        /// </summary>
        protected virtual void ResourcePositionAskedByPush()
        {
        }

        /// <summary>
        /// Passes the pushed main value straight to the resource model, so a missing value arrives
        /// as -1.
        /// </summary>
        protected virtual void ResSubStatusChangedByPush(int resSubStatus)
        {
            Log.Logger.info("ResSubStatusChangedByPush");
            MLApplication.MLInstance.ResourceModel.ChangeResSubStatus(resSubStatus);
        }

        /// <summary>
        /// Negative values, including the -1 used for missing fields, are logged and rejected. A
        /// task id of 0 removes the active task on the UI thread and is followed by an asynchronous
        /// sync. For any other id the local status is updated only when it differs and a full
        /// synchronization is then forced; an unknown id is logged and still triggers the sync.
        /// </summary>
        protected virtual void TaskStatusChangeByPush(int taskId, int taskStatus)
        {
            if (taskId <= -1)
            {
                Log.Logger.error("Task id not rightly sent in push message");
                return;
            }

            if (taskStatus <= -1)
            {
                Log.Logger.error("Task status not rightly sent in push message");
                return;
            }

            if (taskId == 0)
            {
                if (MLApplication.MLInstance.MOTModel.TaskModel.ActiveTask != null)
                {
                    // Posted to the UI thread because RemoveActiveTask navigates; RemoveActiveTask
                    // checks ActiveTask again, since it may have changed by the time the post
                    // runs.
                    MLApplication.MLInstance.PostponeExecuteInUI(() =>
                    {
                        RemoveActiveTask();
                    }, null);
                }

                MLApplication.MLInstance.MOTModel.SynchronizationManager?.ForceNowAsync();
            }
            else
            {
                var activeTask = MLApplication.MLInstance.MOTModel.TaskModel.FindTaskById(taskId);
                // Example: local status 3 and pushed status 3 means nothing happens; pushed status
                // 5 sets the local copy to 5 first and then forces the synchronization.
                if (activeTask == null || activeTask.Status != taskStatus)
                {
                    if (activeTask == null)
                    {
                        Log.Logger.error("Task not found during process of Push task status change");
                    }
                    else
                    {
                        activeTask.Status = taskStatus;
                    }

                    MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNowAsyncAll();
                }
            }
        }

        public virtual void OpenNavigatorToDestination(double latitude, double longitude)
        {
            this.Platform.OpenNavigatorToDestination(latitude, longitude);
        }

        /// <summary>
        /// While MonoService.Instance is null, for example before the communication manager exists,
        /// the call re-posts itself to the background queue; it keeps doing so, with no limit,
        /// until an instance appears.
        /// </summary>
        public void OnPushEndpiointObtained(string endpointvalue, DateTime expirationtime)
        {
            if (MonoService.Instance == null)
            {
                EvviRel.AppBase.MApplication.Instance.PostponeExecuteBack(() =>
                {
                    OnPushEndpiointObtained(endpointvalue, expirationtime);
                });
            }
            else
            {
                this.SendEndpointToServer(endpointvalue, expirationtime);
            }
        }

        /// <summary>
        /// Sends only when a session token exists; the server-side call is asynchronous, and
        /// UpdateEndpointResultHandler reports only failures.
        /// </summary>
        private void SendEndpointToServer(string endpointvalue, DateTime expirationtime)
        {
            if (MonoService.Instance == null)
            {
                return;
            }

            if (this.ResourceModel != null && this.ResourceModel.UserInfo != null && !string.IsNullOrEmpty(ResourceModel.UserInfo.SessionToken))
            {
                Log.Logger.info("Send pushtoken to server: " + endpointvalue + " expirationDate: " + expirationtime.ToString());

                MonoService.Instance.UpdateEndpoint(new UpdateEndpointResultHandler(), endpointvalue, expirationtime, this.Platform.ApplicationType, this.ApplicationSubType);
            }
        }

        /// <summary>
        /// Turns push messages received while the app was suspended into flags. Unlike
        /// OnPushNotificationReceived, it reads the first data.type directly under raw rather than
        /// from item elements, and only workbasket and calendar pushes count. For example, two
        /// workbasket pushes and one calendar push give WorkbasketChanged |
        /// ResourceCalendarsChanged, so each model is synchronized once.
        /// </summary>
        public void ResynchOnAppResume(IEnumerable<string> pushes)
        {
            var pushTypes = PushTypeFlag.None;

            foreach (XElement pushType in from raw in from doc in pushes.Select(XDocument.Parse) select doc.Element("raw") where raw != null select raw.Element("data.type"))
            {
                // A message without a numeric data.type is skipped, and the remaining messages are
                // still read.
                if (pushType == null || !int.TryParse(pushType.Value.Trim(), out var val)) continue;

                switch (val)
                {
                    case (int)PushType.WorkbasketChanged:
                        pushTypes |= PushTypeFlag.WorkbasketChanged;
                        break;

                    case (int)PushType.ResourceCalendarsChanged:
                        pushTypes |= PushTypeFlag.ResourceCalendarsChanged;
                        break;
                }
            }

            ResynchOnAppResume(pushTypes);
        }

        /// <summary>
        /// Each invalidated area maps to the handler that owns it, and their keys go into one
        /// ForceNow call. With no flags set, nothing is synchronized.
        /// </summary>
        public void ResynchOnAppResume(PushTypeFlag invalidatedWhileSuspended)
        {
            var toUpdate = new List<ISynchronizationHandler>();
            if (invalidatedWhileSuspended.HasFlag(PushTypeFlag.WorkbasketChanged))
            {
                toUpdate.Add(MOTModel.TaskModel);
            }

            if (invalidatedWhileSuspended.HasFlag(PushTypeFlag.ResourceCalendarsChanged))
            {
                toUpdate.Add(ResourceModel);
            }

            if (toUpdate.Any())
            {
                MLInstance.MOTModel.SynchronizationManager.ForceNow(toUpdate.Select(x => x.GetKey()).ToArray());
            }
        }

        /// <summary>
        /// Runs on every successful login through OnLoginSuccessfull, before InitializeAfterLogin
        /// registers the synchronization handlers. Each manager is initialised only if its factory
        /// produced one; the two storage singletons at the end are always initialised.
        /// </summary>
        public virtual void Initialize()
        {
            EvviRel.AppBase.Notifications.LoNotificationManager.Instance.ClearNotificationManagers();
            EvviRel.AppBase.Notifications.LoNotificationManager.Instance.RegisterNotificationHandler(new NewTaskNotificationHandler());

            if (MOTModel != null)
            {
                this.MOTModel.Initialize();
            }

            if (ResourceModel != null)
            {
                this.ResourceModel.Initialize();

            }

            if (this.LOVManager != null)
            {
                this.LOVManager.Initialize();
            }

            if (this.ExpenseManager != null)
            {
                this.ExpenseManager.Initialize();
            }

            if (this.ReportManager != null)
            {
                // Unlike the other managers, ReportManager only has its database table prepared
                // here.
                this.ReportManager.InitializeDBTable();
            }

            if (ProjectTaskAllocManager != null)
            {
                this.ProjectTaskAllocManager.Initialize();
            }


            if (this.CodeMapManager != null)
            {
                CodeMapManager.Initialize();
            }

            SchedulerPartitionsStorage.Instance.Initialize();
            MlogisticsAlertsStorage.Instance.Initialize();
        }

        /// <summary>
        /// Registers this user's synchronization handlers, several of them only with a matching
        /// grant, then initialises the storages they sync into, starts tracking if allowed,
        /// re-sends the push endpoint and sets up zip-city sync. Returns at once when
        /// InitializeMOTModel left MOTModel null.
        /// </summary>
        public virtual void InitializeAfterLogin()
        {
            if (this.MOTModel == null)
                return;

            this.MOTModel.SynchronizationManager.RegisterQueryHandler(SmallStuffStorage.Instance);
            this.MOTModel.SynchronizationManager.RegisterQueryHandler(ServiceMasterManager.Instance.Storage);
            this.MOTModel.SynchronizationManager.RegisterHandler(MOT.Managers.FormTemplateManager.GetInstance());
            this.MOTModel.SynchronizationManager.RegisterHandler(new NlsSynchronizationHandler());

            this.MOTModel.SynchronizationManager.RegisterHandler(ResourceModel);
            this.MOTModel.SynchronizationManager.RegisterHandler(this.LOVManager);
            this.MOTModel.SynchronizationManager.RegisterHandler(MOT.Managers.EnvCodeManager.Instance);
            this.MOTModel.SynchronizationManager.RegisterHandler(ExpenseManager);
            this.MOTModel.SynchronizationManager.RegisterHandler(MOT.Storage.WebPageStorage.Instance);
            this.MOTModel.SynchronizationManager.SyncQuery = true;
            this.MOTModel.SynchronizationManager.RegisterHandler(this.AppUpdateSynchHndl);
            this.MOTModel.SynchronizationManager.RegisterHandler(this.PwChangeSynchronizationHndl);
            if (this.MaterialMasterManager != null) {
                this.MOTModel.SynchronizationManager.RegisterHandler(this.MaterialMasterManager.Storage);
            }

            RegisterVanstockHnd();

            // The warehouse cache is registered here and initialised below only with the logistics
            // grant; OnLoginSuccessfull later removes this handler during the first full sync and
            // puts it back afterwards.
            if (MLInstance.UserGrants.CanLOGISTICS_ENABLED())
            {
                this.MOTModel.SynchronizationManager.RegisterQueryHandler(WarehouseCacheStorage.Instance);
            }

            if(VanstockCacheManager != null)
            {
                this.MOTModel.SynchronizationManager.RegisterQueryHandler(VanstockCacheManager);
            }

            if (MLInstance.UserGrants.CanSYNCHRONIZE_NETWORK_LOCATIONS())
            {
                MOTModel.SynchronizationManager.RegisterQueryHandler(NetworkLocationManager.Instance.Storage);
            }
            // Scheduler partitions are synchronized for every user; the calendar storage is
            // initialised and its manager registered only with the calendar grant.
            MOTModel.SynchronizationManager.RegisterHandler(SchedulerPartitionsStorage.Instance);            
            if (MLInstance.UserGrants.CanSYNCHRONIZE_CALENDARS())
            {
                PlannedCalendarStorage.Instance.Initialize();
                MOTModel.SynchronizationManager.RegisterQueryHandler(CalendarManager);
            }

            MOTModel.SynchronizationManager.RegisterHandler(CodeMapManager.Storage);

            this.MaterialMasterManager.Storage.Initialize();
            InitializeVanstock();
            TaskMaterialsStorage.Instance.Initialize();

            if (MLInstance.UserGrants.CanLOGISTICS_ENABLED())
            {
                WarehouseCacheStorage.Instance.Initialize();
            }

            if (MLInstance.UserGrants.CanSYNCHRONIZE_NETWORK_LOCATIONS())
            {
                NetworkLocationManager.Instance.Storage.Initialize();
            }

            ServiceMasterManager.Instance.Storage.Initialize();
            UserSettingsStorage.Instance.Initialize();
            MOT.Synchronization.SmallStuffStorage.Instance.InitializeDBTable();

            TaskServiceStorage.Instance.Initialize();
            CodeMapManager.Storage.Initialize();
            InventoryStorage.Instance.Initialize();
            CustomLovStorage.Instance.Initialize();

            // Notifications are queried when either absence requests or user notifications are
            // granted.
            if (MLInstance.UserGrants.CanABSENCEREQUEST_ALLOWED() || MLInstance.UserGrants.CanUSER_NOTIFICATIONS())
            {
                MOTModel.SynchronizationManager.RegisterQueryHandler(UserNotifications.Instance);
            }

            if (MLInstance.UserGrants.CanMATERIAL_RETURN_ENABLED())
            {
                PackageboxManager.Instance.InitializeDB();
            }

            // With the matching grant, the delivery and purchase-order managers are each
            // initialised just before they are registered.
            if (MLInstance.UserGrants.CanMATERIAL_RECEIVING_ENABLED())
            {
                DeliveryManager.Initialize();
                this.MOTModel.SynchronizationManager.RegisterHandler(DeliveryManager);
            }

            if (MLInstance.UserGrants.CanPROJECT_TASK_LIST())
            {
                this.MOTModel.SynchronizationManager.RegisterHandler(ProjectTaskAllocManager);
            }

            if (MLInstance.UserGrants.CanPURCHASE_ORDER_ALLOWED())
            {
                PurchaseOrderManager.Initialize();
                this.MOTModel.SynchronizationManager.RegisterHandler(PurchaseOrderManager);
            }

            // CompleteProcessesAfterLogin and SynchronizationDone may start tracking again;
            // StartPositionTracking reuses an existing tracker rather than creating a second one.
            if (this.IsTrackingEnabled())
            {
                this.StartPositionTracking();
            }

            // cleaning of Materials is dependent from sync filter / work center
            if("1".Equals(ParametersStorage.Instance.Get("SYNC_FILTERED_CACHE")))
            {
                MLInstance.MaterialMasterManager.Clean();
            }

            this.ResourceModel.PrintUser();
            if(!string.IsNullOrEmpty(this.Platform.ApplicationEndpoint))
            {
                OnPushEndpiointObtained(this.Platform.ApplicationEndpoint, DateTime.MaxValue); //for refreshing backend endpoint info
            }
            _initZipCityManager();
        }

        /// <summary>
        /// The base hands the synchronization manager to ZipCityManager only when the user may
        /// synchronize zip and city data.
        /// </summary>
        protected virtual void  _initZipCityManager()
        {
            if (MLInstance.UserGrants.CanSYNCHRONIZE_ZIPCITY())
            {
                ZipCityManager.Instance.Initialize(this.MOTModel.SynchronizationManager);
            }
        }

        /// <summary>
        /// Registers the vanstock query handler only with the VANSTOCK grant; InitializeVanstock
        /// creates the matching storages under the same grant.
        /// </summary>
        protected virtual void RegisterVanstockHnd()
        {
            if (MLInstance.UserGrants.CanVANSTOCK())
            {
                this.MOTModel.SynchronizationManager.RegisterQueryHandler(VanstockManager.Instance);
            }
        }

        protected virtual void InitializeVanstock()
        {
            if (MLInstance.UserGrants.CanVANSTOCK())
            {
                VanstockStorage.Instance.Initialize();

                VanstockCacheStorage.Initialize();
            }
        }

        /// <summary>
        /// Called after each login from CompleteProcessesAfterLogin. The handler is the one
        /// CreateContext created, and MOTModel must already have its synchronization manager.
        /// </summary>
        public void RegisterRefreshSessionHandler()
        {
            this.MOTModel.SynchronizationManager.RegisterHandler(RefreshSession);
        }

        public void RemoveRefreshSessionHandler()
        {
            this.MOTModel.SynchronizationManager.RemoveHandler(RefreshSession);
        }

        public virtual bool InfiniteSession()
        {
            return false;
        }

        /// <summary>
        /// GPS values in form location fields follow the same rule as tracking.
        /// </summary>
        public virtual bool AllowGPSPositionInFormLocationField()
        {
            return IsTrackingEnabled();
        }

        /// <summary>
        /// Tracking needs the TRACKING_ENABLED grant; after that it is on unless the user property
        /// MOT_GPS_TRACKING_DISABLED is exactly "1". Null or empty user properties mean enabled,
        /// and any exception while checking also yields true. Example: with the grant present, a
        /// property value of "0" gives true and "1" gives false.
        /// </summary>
        public virtual bool IsTrackingEnabled()
        {
            try
            {
                if (MLInstance?.UserGrants == null || !MLInstance.UserGrants.CanTRACKING_ENABLED())
                {
                    Log.Logger.info("IsTrackingEnabled - Tracking GPS disabled for current user (missed grant MonoMOT.TRACKING_ENABLED)");
                    return false;
                }

                var motUserProperties = MLInstance?.ResourceModel?.User?.UserProperty;
                if (motUserProperties.IsNullOrEmpty()) return true;

                if (motUserProperties.TryGetValue("MOT_GPS_TRACKING_DISABLED", out var userProperty) && userProperty != null && userProperty.Value == "1")
                {
                    Log.Logger.info($"{this} - Tracking GPS disabled for current user (found parameter MOT_GPS_TRACKING_DISABLED == 1)");
                    return false;
                }
                return true;
            }
            catch (Exception)
            {
                Log.Logger.info("Error in IsTrackingEnabled: Assume TrackingEnabled to true");
                return true;
            }
        }

        /// <summary>
        /// With stored credentials (a password or session token), a known user and automatic login
        /// allowed, the login screen is skipped: the post-login work runs, the communication
        /// manager starts and the server is told of the restart. fromLogout always leads to the
        /// login screen. A CommunicationException with the HTTPS code shows a message and logs out,
        /// other codes are caught with no further action, and any other exception clears local data
        /// and shows the login page.
        /// </summary>
        public override void StartNavigation(bool fromLogout = false)
        {
            Log.Logger.info("MLApplication.StartNavigation");
            try
            {
                if (!fromLogout && this.AutomaticLoginAllowed && this.ResourceModel.UserInfo != null && this.ResourceModel.User != null)
                {
                    if (!string.IsNullOrEmpty(this.ResourceModel.UserInfo.Password) || !string.IsNullOrEmpty(this.ResourceModel.UserInfo.SessionToken))
                    {
                        // justLoggedIn false selects the restart path in OnLoginSuccessfull,
                        // unless the material master storage needs a full resync.
                        this.OnLoginSuccessfull(false);

                        this.InitializeCommunicationManager();

                        var appInfo = MLInstance.GetApplicationInfo();
                        var platinfo = MLInstance.GetPlatformInfos();

                        this.MonoService.MotRestarted(new NullResultHandler(), appInfo, platinfo);
                        return;
                    }
                }

                NavigateToLogin(fromLogout);
            }
            catch (EvviRel.AppBase.Communication.Exceptions.CommunicationException ce)
            {
                if (ce.Code == EvviRel.AppBase.Communication.Exceptions.CommunicationException.HttpsNotAllowed)
                {
                    EvviRel.AppBase.MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("HttpErrorMessage", "Http not more supported!"), MessageType.Info);
                    MLInstance.Logout();
                }
            }
            catch (Exception ex)
            {
                MLInstance.ReInitAfterStartupException(ex.Message);
            }
        }

        /// <summary>
        /// Clears the deferred-update flag, shows the login view model as the startup screen and
        /// ends the startup telemetry timer.
        /// </summary>
        private void NavigateToLogin(bool fromLogout=false)
        {
            AppUpdateDeferred = false;
            var loginViewModel = this.MLViewModelFactory.CreateLoginViewModel(fromLogout);
            var screen = MLInstance.XViewFatory.CreateStartupScreen(loginViewModel);
            XApplication.Instance.NavigateTo(screen, EvviRel.AppBase.Gui.NavigationType.Back);
            TelemetryManager.Instance.FinishMetricTime(TelemetryManager.StartupTime);
        }

        /// <summary>
        /// Used when startup fails: ClearAll wipes the database, the communication queue and the
        /// sync state before the login screen is shown.
        /// </summary>
        public void ReInitAfterStartupException(string message)
        {
            Log.Logger.error("An exception catched during startup: {0}", message);
            MLInstance.ClearAll();
            NavigateToLogin(false);
        }


        /// <summary>
        /// On the UI thread, the current user object is saved before ClearAll and put back
        /// afterwards, so the post-login sequence runs for the same user; justLoggedIn true selects
        /// the first-login synchronization path.
        /// </summary>
        public virtual void ReloadCache()
        {
            PostponeExecuteInUI(() => {
                var res = MOT.MLApplication.MLInstance.ResourceModel.User;
                MOT.MLApplication.MLInstance.ClearAll();
                MOT.MLApplication.MLInstance.ResourceModel.User = res;
                MOT.MLApplication.MLInstance.OnLoginSuccessfull(true);
            });
        }

        /// <summary>
        /// Initialise and InitializeAfterLogin run synchronously first. The platform event's first
        /// callback then synchronizes, and its second callback shows the UI through
        /// CompleteProcessesAfterLogin and PostLoginCheck. On both synchronization paths the
        /// periodic thread is started with ActiveSkipFirst inside finally, so it starts even when
        /// the sync throws; such exceptions are only logged.
        /// </summary>
        public virtual void OnLoginSuccessfull(bool justLoggedIn)
        {
            Log.Logger.info($"OnLoginSuccessfull {justLoggedIn}");
            this.Initialize();
            this.InitializeAfterLogin();

            MOT.MLApplication.MLInstance.Platform.ExecuteEvent(new MEventHandler(
                (MEvent ev, EventResult result) =>
                {
                    // A fresh login, or a material master that needs a full resync, takes the long
                    // path: the app-update and material master handlers are forced first, then
                    // custom first-login data, then a full sync. Otherwise the restart path forces
                    // the app-update handler and the full sync set.
                    if (justLoggedIn || (this.MaterialMasterManager != null && this.MaterialMasterManager.Storage.NeedFullResync))
                    {
                        try
                        {
                            this.SendStartupLogToServer("MonoMOT new login", null);
                            this.MOTModel.SynchronizationManager.ForceNow(this.AppUpdateSynchHndl.GetKey());
                            if (MaterialMasterManager != null)
                            {
                                this.MOTModel.SynchronizationManager.ForceNow(this.MaterialMasterManager.Storage.GetKey());
                            }

                            SynchronizeCustomStuffAtFirstLogin();
                            // RemoveQueryHandler reports whether the warehouse cache was
                            // registered. It is left out of the full ForceNow below, and in
                            // finally it is registered again and synchronized on its own, but only
                            // if it had been registered before.
                            var sWareHouseCache = MOTModel.SynchronizationManager.RemoveQueryHandler(WarehouseCacheStorage.Instance);

                            try
                            {
                                this.MOTModel.SynchronizationManager.ForceNow();
                            }
                            finally
                            {
                                if (MaterialMasterManager != null)
                                {
                                    this.MOTModel.SynchronizationManager.RegisterHandler(this.MaterialMasterManager.Storage);
                                }

                                if (sWareHouseCache)
                                {
                                    MOTModel.SynchronizationManager.RegisterQueryHandler(WarehouseCacheStorage.Instance);
                                    MOTModel.SynchronizationManager.ForceNow(WarehouseCacheStorage.Instance.GetKey());
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            EvviRel.AppBase.Log.Logger.error(ex);
                        }
                        finally
                        {
                            MOTModel.SynchronizationManager.Start(SynchronizationManager.ThreadStatus.ActiveSkipFirst);
                        }
                    }
                    else
                    {
                        try
                        {
                            SendStartupLogToServer("MonoMOT just restarted", null);
                            this.MOTModel.SynchronizationManager.ForceNow(this.AppUpdateSynchHndl.GetKey());
                            this.MOTModel.SynchronizationManager.ForceNow(SyncSet.GetFullSyncSet(false));
                        }
                        catch (Exception ex)
                        {
                            EvviRel.AppBase.Log.Logger.error(ex);
                        }
                        finally
                        {
                            MOTModel.SynchronizationManager.Start(SynchronizationManager.ThreadStatus.ActiveSkipFirst);
                        }
                    }

                    return EventResult.OK(null);
                },
                (MEvent ev, EventResult result) =>
                {
                    this.CompleteProcessesAfterLogin();
                    this.PostLoginCheck();
                }));
        }

        /// <summary>
        /// Empty in the base; on the first-login path it runs after the material master has been
        /// forced and before the full sync.
        /// </summary>
        protected virtual void SynchronizeCustomStuffAtFirstLogin()
        {
        }

        /// <summary>
        /// Starts or stops tracking to match IsTrackingEnabled at the time of the call; stopping
        /// also disposes the tracker.
        /// </summary>
        public virtual void SynchronizationDone()
        {
            if (IsTrackingEnabled())
            {
                this.StartPositionTracking();
            }
            else
            {
                this.StopPositionTracking();
            }
        }

        /// <summary>
        /// Runs after the login synchronization. The main menu comes first because the start-screen
        /// decision reads MainMenuModel's commands; then push and the session-refresh handler are
        /// set up, and the start screen is opened.
        /// </summary>
        protected virtual void CompleteProcessesAfterLogin()
        {
            this.ShowMainMenu();
            this.Platform.InitializePush();
            this.RegisterRefreshSessionHandler();

            this.NavigateToInitialScreenAfterLogin();

            if (this.IsTrackingEnabled())
            {
                this.StartPositionTracking();
            }
        }

        /// <summary>
        /// Neither returned task is awaited, so both checks start one after the other without
        /// waiting for the user; each may replace the start screen that was just shown.
        /// </summary>
        protected virtual void PostLoginCheck()
        {
            this.CheckStartupUserNotifications();
            this.CheckForceSelectVanstock();
        }    

        /// <summary>
        /// Completes at once when there are no login notifications. Otherwise it clears the
        /// navigation and the main menu and shows the notification page; the task completes only
        /// when the user continues, which also rebuilds the main menu, starts push and opens the
        /// start screen.
        /// </summary>
        public Task CheckStartupUserNotifications()
        {
            var tcs = new TaskCompletionSource<object>();
            if (UserNotifications.Instance == null || UserNotifications.Instance.NotificationsLoginCount == 0)
            {
                tcs.SetResult(null);
                return tcs.Task;
            }

            var viewModel = MLInstance.MLViewModelFactory.CreateNotificationViewModel(true);
            viewModel.OnContinue = delegate 
            {
                this.ShowMainMenu();
                this.Platform.InitializePush();
                this.NavigateToInitialScreenAfterLogin();
                tcs.SetResult(null);
            };

            MApplication.Instance.PostponeExecuteInUI(delegate 
            {
                XApplication.Instance.ClearNavigation();
                Log.Logger.info($"{this}.CheckStartupUserNotifications SetMainMenu(null, null)");
                XApplication.Instance.SetMainMenu(null, null);
                XApplication.Instance.NavigateTo(MLInstance.XViewFatory.CreateWebViewScreen("/notification/NotificationMessage.html", viewModel), EvviRel.AppBase.Gui.NavigationType.Back);
            });

            return tcs.Task;
        }

        /// <summary>
        /// Follows the same pattern for a required vanstock choice: when one is needed, the
        /// vanstock selection replaces the navigation and the task completes once a vanstock has
        /// been chosen; otherwise it completes at once.
        /// </summary>
        protected Task CheckForceSelectVanstock()
        {
            var tcs = new TaskCompletionSource<object>();

            if (ForceSelectVanstock)
            {
                MApplication.Instance.PostponeExecuteInUI(() =>
                {
                    var viewModel = MLInstance.MLViewModelFactory.CreateChangeVanstockViewModel();
                    viewModel.OnVanstochChanged = delegate 
                    {
                        this.ShowMainMenu();
                        this.Platform.InitializePush();
                        this.NavigateToInitialScreenAfterLogin();
                        tcs.SetResult(null);
                    };

                    var prx = new WebViewHandler(viewModel);
                    var screen = MLInstance.XViewFatory.CreateWebViewScreen("/logistics/VanstockSelection.html", viewModel, prx);
                    XApplication.Instance.ClearNavigation();
                    Log.Logger.info($"{this}.CheckForceSelectVanstock SetMainMenu(null, null)");
                    XApplication.Instance.SetMainMenu(null, null);
                    screen.HorizontalAlign = EvviRel.AppBase.Gui.HorizontalAlignMode.Normal;
                    XApplication.Instance.NavigateTo(screen, EvviRel.AppBase.Gui.NavigationType.Back);
                });
            }
            else
            {
                tcs.SetResult(null);
            }

            return tcs.Task;
        }

        public virtual VanstockManager CreateVanstockManager()
        {
            return new VanstockManager();
        }

        /// <summary>
        /// Required only for users with both the logistics and the vanstock grant who have no
        /// vanstock yet.
        /// </summary>
        protected virtual bool ForceSelectVanstock => MLInstance.UserGrants.CanLOGISTICS_ENABLED() && MLInstance.UserGrants.CanVANSTOCK() && VanstockManager.Instance.Vanstock == null;

        /// <summary>
        /// Starts or stops telemetry according to the grant, then opens the active task when the
        /// conditions hold, falling back to OpenIfNoActiveTask if opening throws. The startup and
        /// login timers are finished on every path.
        /// </summary>
        public virtual void NavigateToInitialScreenAfterLogin()
        {
            if (UserGrants.IsTelemetryActive())
            {
                TelemetryManager.Instance.Start();
            }
            else
            {
                TelemetryManager.Instance.Stop();
            }

            if (NavigateToActiveTaskConditions())
            {
                try
                {
                    MLInstance.OpenActiveTask();
                    TelemetryManager.Instance.FinishMetricTime(TelemetryManager.StartupTime);
                    TelemetryManager.Instance.FinishMetricTime(TelemetryManager.LoginTime);
                }
                catch (Exception exp)
                {
                    Log.Logger.error(exp);
                    OpenIfNoActiveTask();
                    TelemetryManager.Instance.FinishMetricTime(TelemetryManager.StartupTime);
                    TelemetryManager.Instance.FinishMetricTime(TelemetryManager.LoginTime);
                }
            }
            else
            {
                OpenIfNoActiveTask();
                TelemetryManager.Instance.FinishMetricTime(TelemetryManager.StartupTime);
                TelemetryManager.Instance.FinishMetricTime(TelemetryManager.LoginTime);
            }
        }

        /// <summary>
        /// All four must hold: active-task navigation is allowed, the resource is in work or busy,
        /// there is an active task, and the main menu's open-active-task command is visible and
        /// enabled. The last check needs MainMenuModel, which ShowMainMenu provides.
        /// </summary>
        protected virtual bool NavigateToActiveTaskConditions()
        {
            return this.AllowActiveTaskNavigation() && (this.ResourceModel.IsInWork() || this.ResourceModel.IsBusy()) && MLInstance.MOTModel.TaskModel.ActiveTask != null && IsOpenActiveTaskCommand();
        }

        /// <summary>
        /// Picks the first available menu entry in this order: time clock, synchronized agenda,
        /// calendar. If none is available, the current screen is left as it is.
        /// </summary>
        protected virtual void OpenIfNoActiveTask()
        {
            if (IsOpenResourceStatus())
            {
                OpenResourceStatusView();
            }
            else if (IsOpenSynchronizedResourceAgenda())
            {
                MainMenuModel.OpenSynchronizedResourceAgenda(null);
            }
            else if(IsOpenResourceCalendar())
            {
                MainMenuModel.OpenResourceCalendar(null);
            }
        }

        /// <summary>
        /// An entry counts as available only when its command is both visible and enabled.
        /// </summary>
        private bool IsOpenActiveTaskCommand()
        {
            return MainMenuModel.OpenActiveTaskCommand.IsVisible && MainMenuModel.OpenActiveTaskCommand.IsEnabled;
        }

        protected virtual bool IsOpenResourceCalendar()
        {
            return MainMenuModel.OpenResourceCalendarCommand.IsVisible && MainMenuModel.OpenResourceCalendarCommand.IsEnabled;
        }

        protected virtual bool IsOpenSynchronizedResourceAgenda()
        {
            return MainMenuModel.OpenSynchronizedResourceAgendaCommand.IsVisible && MainMenuModel.OpenSynchronizedResourceAgendaCommand.IsEnabled;
        }

        protected virtual bool IsOpenResourceStatus()
        {
            return MainMenuModel.OpenTimeClockCommand.IsVisible && MainMenuModel.OpenTimeClockCommand.IsEnabled;
        }

        /// <summary>
        /// The time clock, a screen of its own as the main menu's other entries (and the first
        /// screens after the login beside it) are: a screen left below it, such as the calendar that
        /// goes back to itself on each synchronisation, would take its place after an action.
        /// </summary>
        public virtual void OpenResourceStatusView()
        {
            var viewModel = MLInstance.MLViewModelFactory.CreateResourceStatusViewModel();
            var screen = this.XViewFatory.CreateResourceStatusView(viewModel);
            XApplication.Instance.NavigateTo(screen, EvviRel.AppBase.Gui.NavigationType.Set);
        }

        /// <summary>
        /// Each call builds a new main menu view model and refreshes its visibilities before the
        /// screen is created from it.
        /// </summary>
        public virtual void ShowMainMenu()
        {
            var mvm = this.MLViewModelFactory.CreateMainMenuviewModel();
            mvm.RefreshMenuVisibilities();
            var menuScreen = this.XViewFatory.CreateMainMenu(mvm);
            XApplication.Instance.SetMainMenu(menuScreen, mvm);
        }

        /// <summary>
        /// A null response is only logged; a failure to store the token is logged and rethrown to
        /// the caller.
        /// </summary>
        public void StoreLongSessionTokenInfo(MLongSessionResponse response)
        {
            if (response == null)
            {
                Log.Logger.error("No Session token to store");
                return;
            }
            LongSessionToken token = new LongSessionToken(response);
            if (token == null)
            {
                Log.Logger.error("No Session token to store");
                return;
            }
            try
            {
                LongSessionTokenStorage.Instance.StoreLongToken(token);
            }
            catch (Exception ex)
            {
                Log.Logger.error(ex);
                throw;
            }
        }

        /// <summary>
        /// Any stored value other than "true", ignoring case, and no stored value at all both mean
        /// no long-token login; Logout removes the flag.
        /// </summary>
        public bool IsResLoggedWithLongToken()
        {
            string tokenFlag = MLInstance.Preferences.GetStoredValue("LONG_TOKEN_RESOURCE", "false");
            return tokenFlag.ToLower() == "true"; 
        }

        /// <summary>
        /// The logout work is posted to the background, while the long-token flag is removed right
        /// away, before internalLogout has run.
        /// </summary>
        public virtual void Logout()
        {
            MLInstance.PostponeExecuteBack(internalLogout, true);
            MLInstance.Preferences.RemoveValue("LONG_TOKEN_RESOURCE");
        }

        public virtual bool AllowActiveTaskNavigation()
        {
            return true;
        }

        /// <summary>
        /// Order: notify the server while the session token is still present, invalidate tasks,
        /// stop tracking and the sync manager and drop it, suspend push and alarms, stop
        /// communication, clear the user and caches, then on the UI thread clear the navigation and
        /// main menu and call StartNavigation(true), which shows the login screen.
        /// </summary>
        protected virtual void internalLogout()
        {
            if (ResourceModel.UserInfo != null && !string.IsNullOrEmpty(ResourceModel.UserInfo.SessionToken))
            {
                NotifyLogout();
            }

            InvalidateTasks();

            this.StopPositionTracking();
            if (this.MOTModel.SynchronizationManager != null)
            {
                this.MOTModel.SynchronizationManager.Stop();

                // 10 secs max wait for shutdown of syncmanager thread. Otherwise logout not possible.
                for (int i = 0; this.MOTModel.SynchronizationManager.Alive && i < 10; i++)
                {
                    // Blocks this background thread in one-second steps for up to about ten
                    // seconds; if the sync thread is still alive after that, logout continues
                    // anyway.
                    Task.Delay(TimeSpan.FromSeconds(1)).Wait();
                }
            }

            MLInstance.MOTModel.DropSyncManager();

            this.Platform.SuspendPush();
            this.Platform.AudioManager.StopAlarmRepeat();

            this.StopCommunicationManager();
            if (this.UserGrants.CanCONVERSATIONS())
            {
                ConversationManager.Instance.DisposeMe();
            }

            this.ResourceModel.SetUserInfo(null, true);

            Model.Network.NetworkPersistency.Instance.InvalidateCache();
            AppUpdateViewModel.ResetStaticProperties();

            MLInstance.PostponeExecuteInUI(() =>
            {
                XApplication.Instance.ClearNavigation();
                this.Platform.ResetMainMenuVisibility();
                Log.Logger.info($"{this}.internalLogout SetMainMenu(null, null)");
                XApplication.Instance.SetMainMenu(null, null);
                this.StartNavigation(true);
            });
        }

        /// <summary>
        /// Sends an empty MResourceInfo together with the application and device info. Nothing is
        /// sent when MonoService is null, and any exception from the call is swallowed so that
        /// logout proceeds.
        /// </summary>
        protected virtual void NotifyLogout()
        {
            var appInfo = GetApplicationInfo();
            MDeviceInfo platinfo = GetPlatformInfos();

            var resInfo = new MResourceInfo();

            try
            {
                this.MonoService?.NotifyLogout(new LogoutHandler(), resInfo, appInfo, platinfo);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Called on logout and on session expiry; the hashes of all tasks in the task model are
        /// invalidated.
        /// </summary>
        protected virtual void InvalidateTasks()
        {
            this.MOTModel.TaskModel.InvalidateAllTaskHash();
        }

        public CommunicationManager MainCommunicationManager { get; set; }
        public EvviRel.AppBase.Communication.CommunicationTransport CommunicationTransport { get; protected set; }

        /// <summary>
        /// Requires a communication manager; before InitializeCommunicationManager has run, this
        /// getter throws.
        /// </summary>
        public int CommunicationGuid => this.MainCommunicationManager.CommunicationGuid;

        /// <summary>
        /// Reset to false whenever NavigateToLogin shows the login screen.
        /// </summary>
        public bool AppUpdateDeferred { get; internal set; }

        private SmartWeakEvent<EventArgs> _notifyNewMainCommunicationManager = new SmartWeakEvent<EventArgs>();
        /// <summary>
        /// Raised at the end of each InitializeCommunicationManager call, after the new manager and
        /// MonoService are in place.
        /// </summary>
        public event EventHandler<EventArgs> NotifyNewMainCommunicationManager
        {
            add
            { _notifyNewMainCommunicationManager.Add(value); }
            remove
            { _notifyNewMainCommunicationManager.Remove(value); }
        }

        /// <summary>
        /// Any running manager is replaced: the old one is force-stopped, its events unhooked and
        /// MonoService dropped. Then a new transport is built for the selected server address, a
        /// manager is created on it, hooked up and started (suspended if startSuspended is set),
        /// and a MonoService is created when none is set.
        /// </summary>
        public virtual void InitializeCommunicationManager(bool startSuspended=false)
        {
            Log.Logger.info("MLApplication.InitializeCommunicationManager");

            if (MainCommunicationManager != null)
            {
                Log.Logger.info("An instance of CommunicationManager is alreeady running. Just stop it!");
                MainCommunicationManager.StopCommunicationThread(CommunicationManager.ShutdownType.Forced);
                MainCommunicationManager.QueueSizeChanged -= this.OnMessageQueueSizeChanged;
                CommunicationTransport.CommunicationStatus -= OnQueryComminicationStatus;
                MainCommunicationManager = null;
                this.SetMonoService(null);
                Log.Logger.info("Stopped");
            }

            if (MainCommunicationManager == null)
            {
                Log.Logger.info("Initializing CommunicationManager...");
                CommunicationTransport = CreateCommunicationTransport();
                MainCommunicationManager = CreateCommunicationManager();
                MainCommunicationManager.QueueSizeChanged += this.OnMessageQueueSizeChanged;
                CommunicationTransport.CommunicationStatus += OnQueryComminicationStatus;
                MainCommunicationManager.Start(startSuspended);
                Log.Logger.info("CommunicationManager initialized");
            }

            if (this.MonoService == null)
            {
                SetMonoService(CreateMonoService(MainCommunicationManager));
            }

            _notifyNewMainCommunicationManager.Raise(null, EventArgs.Empty, false);

            NetworkChange.NetworkAddressChanged += AddressChangedCallback;
        }

        protected virtual EvviRel.AppBase.Communication.CommunicationTransport CreateCommunicationTransport()
        {
            return new EvviRel.AppBase.Communication.CommunicationTransport(this.Preferences.SelectedServerAddress, MLInstance.Platform.ConnectionBuilder);
        }

        /// <summary>
        /// Keeps the last known IPv4 addresses of all interfaces and replaces them when the list
        /// differs. Example: a previous list of A and a current list of A and B differ in length,
        /// so the stored list becomes A and B; nothing is checked while no network is available.
        /// </summary>
        private void AddressChangedCallback(object sender, EventArgs e)
        {
            var avb = NetworkInterface.GetIsNetworkAvailable();

            if (avb)
            {
                var ips = NetworkInterface.GetAllNetworkInterfaces().SelectMany(nif => nif.GetIPProperties().UnicastAddresses.Select(addrInfo => addrInfo.Address).Where(addr => addr.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)).ToArray();
                // The lists are compared position by position, so the same addresses in another
                // order also count as a change.
                var ipHasChanged = ips.Length != _lastKnownIps.Length || ips.Zip(_lastKnownIps, (c, k) => !c.Equals(k)).Any();
                if (ipHasChanged)
                {
                    var sb = ips.Aggregate(new StringBuilder(), (b, i) => b.AppendFormat("\n\t\t {0}", i)).Insert(0, "\n\t\tIp changed");
                    _lastKnownIps = ips;
                }
            }
        }

        #region NetworkListening
        IPAddress[] _lastKnownIps = new IPAddress[] { };

        #endregion NetworkListening

        /// <summary>
        /// While the transport is busy the indicator shows 1; when it is idle it shows the queue
        /// size, or 0 when there is no manager.
        /// </summary>
        private void OnQueryComminicationStatus(bool busy)
        {
            if (busy)
            {
                Platform.SetQueueStatus(null, 1);
            }
            else
            {
                Platform.SetQueueStatus(null, MainCommunicationManager?.QueueSize ?? 0);
            }
        }

        /// <summary>
        /// Records the size in UnsentMessages and passes it on to the platform together with the
        /// original sender.
        /// </summary>
        protected void OnMessageQueueSizeChanged(object sender, int messageSize)
        {
            UnsentMessages = messageSize;
            Platform.SetQueueStatus(sender, messageSize);
        }

        protected virtual CommunicationManager CreateCommunicationManager()
        {
            return new CommunicationManager(this.CommunicationTransport);
        }

        public virtual void StopCommunicationManager(bool processQueueBeforeStopping=false)
        {
            this.StopCommunicationManagerInternal(false);
        }

        /// <summary>
        /// A soft shutdown that works through the queue is used only when asked for; otherwise the
        /// queue is destroyed. MonoService is cleared, but MainCommunicationManager stays set, so
        /// ClearComm and InitializeCommunicationManager still see it.
        /// </summary>
        protected virtual void StopCommunicationManagerInternal(bool processQueueBeforeStopping = false)
        {
            if (MainCommunicationManager != null)
            {
                MainCommunicationManager.StopCommunicationThread(processQueueBeforeStopping ? CommunicationManager.ShutdownType.SoftDestroyQueue : CommunicationManager.ShutdownType.ForcedDestroyQueue);
                this.SetMonoService(null);
            }
        }

        protected virtual void SetMonoService(MonoService ms)
        {
            this.MonoService = ms;
        }

        protected virtual MonoService CreateMonoService(CommunicationManager cm)
        {
            return new MonoService(cm);
        }


        /// <summary>
        /// The base disposal runs first, then the communication manager is disposed and the network
        /// handler detached.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            this.MainCommunicationManager?.Dispose();
            NetworkChange.NetworkAddressChanged -= AddressChangedCallback;
        }

        /// <summary>
        /// Each step tolerates missing parts, so this can run early in startup, where
        /// CheckMainVersionChanged calls it before the managers and MOTModel exist, as well as
        /// after a failed start.
        /// </summary>
        public void ClearAll()
        {
            DB?.ClearAll();
            this.ClearComm();
            EvviRel.AppBase.MApplication.Instance.Platform?.FileSystemService?.RemoveAllAttachmentTempFiles();
            Nls?.Clear();
            MOTModel?.SynchronizationManager?.Reset();
            Log.Logger.info("all cleared");
        }

        /// <summary>
        /// Without a manager the static ClearAllStatic is called instead of the instance method.
        /// </summary>
        public virtual void ClearComm()
        {
            if (this.MainCommunicationManager != null)
            {
                this.MainCommunicationManager.ClearAll();
            }
            else
            {
                MOT.Communication.CommunicationManager.ClearAllStatic();
            }
        }

        public virtual TaskMaterialsStorage NewTaskMaterialsStorage()
        {
            return new TaskMaterialsStorage();
        }

        /// <summary>
        /// The active task is read once. Its view model is built in the event's background
        /// callback, and the navigation plus postAction run in the post callback. With no active
        /// task the method returns without calling postAction.
        /// </summary>
        public virtual void OpenActiveTask(Action postAction = null)
        {
            var activeTask = MLInstance.MOTModel.TaskModel.ActiveTask;

            if (activeTask == null)
                return;

            MEventHandler eh = new MEventHandler();
            eh.OnEventBackground = (MEvent e, EventResult r) =>
            {
                var activeTaskId = activeTask.Id;
                return EventResult.OK(MLInstance.MLViewModelFactory.CreateTaskDetailsViewModel(activeTask));
            };
            eh.OnEventPost = (MEvent e, EventResult r) =>
            {
                OpenActiveTaskNavigation(activeTask, r.ResultValue as MLTaskDetailsViewModel);
                postAction?.Invoke();
            };

            MApplication.Instance.ExecuteEvent(eh);
        }

        /// <summary>
        /// Removes the active task from the local model and shows the resource status screen,
        /// navigating directly when already on the UI thread and posting the navigation otherwise.
        /// </summary>
        protected virtual void RemoveActiveTask()
        {
            if (MLInstance.MOTModel.TaskModel.ActiveTask == null)
                return;

            MLInstance.MOTModel.TaskModel.RemoveTaskById(MLInstance.MOTModel.TaskModel.ActiveTask.Id);

            var viewModel = MLInstance.MLViewModelFactory.CreateResourceStatusViewModel();
            var tds = MLInstance.XViewFatory.CreateResourceStatusView(viewModel);
            if (MApplication.Instance.Platform.IsUIThread())
            {
                XApplication.Instance.NavigateTo(tds, EvviRel.AppBase.Gui.NavigationType.Back);
            }
            else
            {
                MApplication.Instance.PostponeExecuteInUI(() => { XApplication.Instance.NavigateTo(tds, EvviRel.AppBase.Gui.NavigationType.Back); });
            }
        }

        /// <summary>
        /// Parent tasks (IsFather) get the package overview and other tasks the task overview, both
        /// built from the same view model.
        /// </summary>
        private void OpenActiveTaskNavigation(MTask activeTask, MLTaskDetailsViewModel viewModel)
        {
            if (!activeTask.IsFather)
            {
                XScreen ts = MLInstance.XViewFatory.CreateTaskOverviewView(viewModel);
                XApplication.Instance.NavigateTo(ts, EvviRel.AppBase.Gui.NavigationType.Back);
            }
            else
            {
                XScreen ts = MLInstance.XViewFatory.CreatePackageOverviewView(viewModel);
                XApplication.Instance.NavigateTo(ts, EvviRel.AppBase.Gui.NavigationType.Back);
            }
        }

        public void OpenScheduledTaskList()
        {
            this.OpenTaskList(new MLTaskListType(2));
        }

        /// <summary>
        /// The view model is built in the background callback; the screen is created and navigated
        /// to in the post callback.
        /// </summary>
        public void OpenTaskList(MLTaskListType type)
        {
            MLInstance.Platform.ExecuteEvent(new MEventHandler(null, (MEvent ev, EventResult param) =>
            {
                return EventResult.OK(MLInstance.MLViewModelFactory.CreateTasksListViewModel(type));
            }, (MEvent ev, EventResult param) =>
            {
                MLTasksListViewModel tplvm = (MLTasksListViewModel)param.ResultValue;
                XScreen ts = MLInstance.XViewFatory.CrateTaskListView(tplvm);
                XApplication.Instance.NavigateTo(ts, EvviRel.AppBase.Gui.NavigationType.Back);
            }));
        }

        /// <summary>
        /// Uploads every non-empty trace file with the given credentials. If they differ from the
        /// current user's, they are installed temporarily, and finally restores the previous user
        /// info as well as the log level, which is raised to TRACE for the duration. A missing or
        /// stopped communication manager is started first, and the success message is shown
        /// whenever no exception escapes.
        /// </summary>
        public void SendLogToServer(string username, string password, bool showSuccess = true)
        {
            var logLevel = EvviRel.AppBase.Log.Logger.LogLevel;
            // Example: the current user "a" with password "x", called with "a" and "y": the
            // password differs, so the temporary user info is set and restored afterwards.
            var reinit = ResourceModel.UserInfo == null || ResourceModel.UserInfo.Username != username || ResourceModel.UserInfo.Password != password;
            MUserInfo temp = ResourceModel.UserInfo;
            try
            {
                EvviRel.AppBase.Log.Logger.LogLevel = EvviRel.AppBase.Log.LogLevel.TRACE;

                if (reinit)
                {
                    var ui = new MUserInfo { Username = username, Password = password };
                    ResourceModel.SetUserInfo(ui, false);
                }

                CommunicationManager cm = MainCommunicationManager;
                if (cm == null || cm.Status == CommunicationManager.ConnectionStatus.Stopped)
                {
                    this.InitializeCommunicationManager();
                }

                var traceFiles = EvviRel.AppBase.MApplication.Instance.Platform.FileSystemService.GetTraceFileNames();
                foreach (var file in traceFiles)
                {
                    var data = EvviRel.AppBase.MApplication.Instance.Platform.FileSystemService.ReadFile(file);
                    if (data != null && data.Length > 0)
                    {
                        MonoService.Instance.StoreResourceLogFile(data);
                    }
                }
            }
            finally
            {
                EvviRel.AppBase.Log.Logger.LogLevel = logLevel;
                if (reinit) ResourceModel.SetUserInfo(temp, false);
            }

            if (showSuccess)
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Information", "Information"), MApplication.Translate("LogSentSuccessfully", "Log files successfully sent"), MessageType.Info);
            }
        }

        /// <summary>
        /// Joins language and country with an underscore, so "de" and "AT" give "de_AT"; a null
        /// country gives "de_".
        /// </summary>
        public override string GetLanguage()
        {
            return Preferences.Language + "_" + Preferences.Country;
        }

        /// <summary>
        /// Overwrites par only when val parses as an int, so a null or non-numeric parameter keeps
        /// the default.
        /// </summary>
        protected void _update(string val, ref int par)
        {
            if (int.TryParse(val, out var res))
            {
                par = res;
            }
        }

        /// <summary>
        /// The tracker is created once, with a maximum age of 300 and an accuracy of 100, unless
        /// GPS_LOCATION_MAX_AGE or GPS_ACCURACY parse as integers. Example: GPS_ACCURACY "50" gives
        /// 50, while "fifty" keeps 100. Parameter changes take effect only after
        /// StopPositionTracking has dropped the tracker.
        /// </summary>
        protected virtual void StartPositionTracking()
        {
            Log.Logger.info($"{this}.StartPositionTracking...");
            if (this.PositionTracking == null)
            {
                var age = 300;
                var acc = 100;
                _update(MOT.Storage.ParametersStorage.Instance.Get("GPS_LOCATION_MAX_AGE"), ref age);
                _update(MOT.Storage.ParametersStorage.Instance.Get("GPS_ACCURACY"), ref acc);

                this.PositionTracking = new GeoPositionTracking(age, acc, false);
            }
            this.PositionTracking.StartContinuousTracking();
        }

        /// <summary>
        /// Stops, disposes and clears the tracker, so the next start builds a fresh one with the
        /// current parameters.
        /// </summary>
        protected virtual void StopPositionTracking()
        {
            if (this.PositionTracking != null)
            {
                this.PositionTracking.StopTracking();
                this.PositionTracking.Dispose();
                this.PositionTracking = null;
            }
        }

        /// <summary>
        /// Returns 0 until the preferences have been created in CreateContext.
        /// </summary>
        public override int GetFontSize()
        {
            if (this.Preferences != null)
            {
                return this.Preferences.FontSize;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Returns false until the preferences have been created in CreateContext.
        /// </summary>
        public override bool IsDarkMode()
        {
            return this.Preferences != null ? this.Preferences.DarkMode : false;
        }

        public virtual int DefaultPhotoMediumSize { get { return 1024; } }

        /// <summary>
        /// Runs only when the StartupLogRequest preference is exactly "true". It sends the message
        /// with a short platform summary and the whole text of the first trace file, decoded as
        /// UTF-8. Errors are only logged, so the login that called it continues.
        /// </summary>
        public void SendStartupLogToServer(string strmsg, string strStkTrc)
        {
            var startupLogRequest = MLInstance.Preferences.GetStoredValue("StartupLogRequest", "false");
            if (!"true".Equals(startupLogRequest))
            {
                return;
            }

            try
            {
                var pfi = this.Platform.GetPlatformInfos();
                if (pfi != null)
                {
                    strmsg = strmsg + " " + pfi.ToShortString();
                }

                var lg = "";
                var lgfls = Platform.FileSystemService.GetTraceFileNames();
                // Only the first name returned by GetTraceFileNames is sent.
                if (lgfls.Count > 0)
                {
                    var lgfl = lgfls[0];
                    var lgdt = Platform.FileSystemService.ReadFile(lgfl);
                    lg = System.Text.Encoding.UTF8.GetString(lgdt, 0, lgdt.Length);
                }

                var mtl = new MMonoMOTError()
                {
                    MessageTime = DateTime.Now,
                    Message = strmsg,
                    Log = lg,
                    StackTrace = strStkTrc
                };

                MonoService.Instance.StoreStartupLog(new NullResultHandler(), mtl);
            }
            catch (Exception ex)
            {
                Log.Logger.error(ex);
            }
        }

        /// <summary>
        /// Long-token sessions re-authenticate silently. OIDC sessions log out. Otherwise the login
        /// dialog is shown, unless it is already open, another login has replaced the user whose
        /// session expired, or a second factor is set, which logs out instead.
        /// </summary>
        public virtual void AuthenticateUserOnSessionExpired(int numOfUnsentMsg, string errorMsg = null)
        {
            // The user whose session expired.
            var userInfo = MLInstance.ResourceModel.UserInfo;
            // A long-token session re-authenticates synchronously through the communication
            // manager; that path invalidates the tasks itself.
            if (IsResLoggedWithLongToken())
            {
                this.AuthenticateAutoLoginUserOnSessionExpired(0, errorMsg);
                return;
            }

            InvalidateTasks();

            if (MLApplication.MLInstance.Preferences.GetStoredValue("OIDC_LOGGED_IN", "0") == "1")
            {
                OidcSessionExpired();
                return;
            }

            MLInstance.PostponeExecuteInUI(() =>
            {
                // The captured userInfo is compared by reference when the UI callback runs. The
                // stack mark checked here is the one ShowAuthenticationVM sets on its dialog
                // proxy.
                if (XApplication.Instance.HasDialogByStackMarker(MOT.ViewModel.Login.UserAuthenticationViewModel.STACKMARK) == false && MLInstance.ResourceModel.UserInfo != null && MLInstance.ResourceModel.UserInfo == userInfo)
                {
                    if (MLInstance.ResourceModel.UserInfo.SecondFactor != null)
                    {
                        MLInstance.Logout();
                    }
                    else
                    {
                        this.ShowAuthenticationVM(numOfUnsentMsg, errorMsg);
                    }
                }
            });
        }

        /// <summary>
        /// The proxy's StackMark is what AuthenticateUserOnSessionExpired looks for before opening
        /// a second dialog; after a successful login, OnAfterLogin forces a sync in the background.
        /// </summary>
        protected virtual void ShowAuthenticationVM(int numOfUnsentMsg, string errorMsg)
        {

            Action action = new Action(this.OnAfterLogin);
            var viewModel = MLInstance.MLViewModelFactory.CreateUserAuthenticationViewModel(numOfUnsentMsg, errorMsg, action);

            var prx = new WebViewHandler(viewModel);
            prx.StackMark = MOT.ViewModel.Login.UserAuthenticationViewModel.STACKMARK;
            var dlg = new XDialog(MLInstance.XViewFatory.CreateWebViewDialogProxy(MOT.ViewModel.Login.UserAuthenticationViewModel.STACKMARK, viewModel, prx), viewModel);
            XApplication.Instance.NavigateToDialog(dlg, viewModel);
        }

        /// <summary>
        /// The base logs out; this is called when the OIDC_LOGGED_IN preference is "1".
        /// </summary>
        protected virtual void OidcSessionExpired()
        {
            MLInstance.Logout();
        }

        /// <summary>
        /// Re-authenticates through the communication manager. A null result counts as failure: the
        /// user info is cleared unless the long-token flag is set. On success the user info is
        /// replaced by one holding only the username and the new session token, so the password is
        /// not carried over.
        /// </summary>
        public void AuthenticateAutoLoginUserOnSessionExpired(int numOfUnsentMsg, string errorMsg = null)
        {
            InvalidateTasks();

            if (MainCommunicationManager == null)
            {
                Log.Logger.info("Unexpected status: ***************** MainCommunicationManager is NULL!! ************************ ");
                return;
            }

            if (this.ResourceModel == null)
            {
                Log.Logger.info("Unexpected status: ***************** MLInstance.ResourceModel is NULL!! ************************ ");
                return;
            }

            string res = MainCommunicationManager.ReAuthenticate();
            if (res == null)
            {
                Log.Logger.error("Authentication error");
                if (!IsResLoggedWithLongToken())
                {
                    this.ResourceModel.SetUserInfo(null, false);
                }

                return;
            }

            if (this.ResourceModel == null)
            {
                Log.Logger.info("Unexpected status: ***************** MLInstance.ResourceModel 2 is NULL!! ************************ ");
                return;
            }

            if (this.ResourceModel.UserInfo == null)
            {
                Log.Logger.info("Unexpected status: ***************** MLInstance.ResourceModel.UserInfo is NULL!! ************************ ");
                return;
            }

            this.ResourceModel.SetUserInfo(new MUserInfo
            {
                Username = this.ResourceModel.UserInfo.Username,
                SessionToken = res
            }, true);

            Log.Logger.info("Authentication successful");
        }

        /// <summary>
        /// Forces a full synchronization in the background; it is passed to the authentication
        /// dialog as its after-login callback.
        /// </summary>
        protected virtual void OnAfterLogin()
        {
            MLInstance.PostponeExecuteBack(() =>
            {
                MLInstance.MOTModel.SynchronizationManager.ForceNow();
            }, true);
        }

        public virtual MOT.Communication.Datatypes.MApplicationInfo GetApplicationInfo()
        {
            var appInfo = new MOT.Communication.Datatypes.MApplicationInfo()
            {
                ApplicationType = EvviRel.AppBase.MApplication.Instance.Platform.ApplicationType,
                ApplicationSubType = MLInstance.ApplicationSubType,
                ApplicationVersion = EvviRel.AppBase.MApplication.Instance.Platform.ApplicationVersion,
                Endpoint = EvviRel.AppBase.MApplication.Instance.Platform.ApplicationEndpoint
            };
            return appInfo;
        }

        /// <summary>
        /// Returns null when the platform has no infos; NotifyLogout and StartNavigation pass the
        /// value on as it is.
        /// </summary>
        public MOT.Communication.Datatypes.MDeviceInfo GetPlatformInfos()
        {
            MOT.Communication.Datatypes.MDeviceInfo pfinfo = null;
            var infos = EvviRel.AppBase.MApplication.Instance.Platform.GetPlatformInfos();
            if (infos != null)
            {
                pfinfo = new MOT.Communication.Datatypes.MDeviceInfo(infos);
            }

            return pfinfo;
        }

        /// <summary>
        /// Synchronizes only the active task. EventType and IsEqual make any two SyncActiveTask
        /// events compare as equal.
        /// </summary>
        public virtual void ForceSynchronizeActiveTask(object userData = null)
        {
            var eh = new MEventHandler(null, (MEvent ev, EventResult result) =>
            {
                // The task model's own key: a customer layer's task model syncs under another one.
                MOT.MLApplication.MLInstance.MOTModel.SynchronizationManager?.ForceNow(SynchSetParameter.FromKeyAndParam(MOTModel.TaskModel.GetKey(), TaskSyncType.ActiveTask));
                return EventResult.OK(null);
            }, null);
            eh.EventType = "SyncActiveTask";
            eh.IsEqual = delegate (MEventHandler other)
            {
                return other.EventType == eh.EventType;
            };
            EvviRel.AppBase.MApplication.Instance.Platform.ExecuteEvent(eh, null);
        }

        /// <summary>
        /// After a full sync, and only when the report table exists, deletes the local material
        /// rows and report rows that do not belong to the active task or its children. With no
        /// active task, the material tables are emptied and every report row with Entity = 1 is
        /// removed.
        /// </summary>
        public virtual void ForceSynchronize(object userData = null)
        {
            EvviRel.AppBase.MApplication.Instance.Platform.ExecuteEvent(new MEventHandler(null, (MEvent ev, EventResult result) =>
            {
                MOT.MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNow();

                if (MOT.MLApplication.MLInstance.DB.TableExists("tbreportstorage"))
                {
                    MTask at = MLInstance.MOTModel.TaskModel.ActiveTask;
                    if (MOT.MLApplication.MLInstance.DB.TableExists("tbusedmaterial"))
                    {
                        this.Delete("tbusedmaterial", at);
                    }
                    if (MOT.MLApplication.MLInstance.DB.TableExists("tbtaskmissingmaterial"))
                    {
                        this.Delete("tbtaskmissingmaterial", at);
                    }
                    if (MOT.MLApplication.MLInstance.DB.TableExists("tbreturnedmaterial"))
                    {
                        this.Delete("tbreturnedmaterial", at);
                    }

                    this.DeleteReport(at, "tbreportstorage");
                    this.DeleteReport(at, "tbsentreportstorage");
                }

                return EventResult.OK(null);
            }, null), null);
        }

        /// <summary>
        /// Builds a delete of Entity = 1 rows that keeps the rows matching the task's id and
        /// allocation id, and the same for each child. Example: task 7 with TaskAllocId 9 and child
        /// 8 with TaskAllocId 10 give: delete from T where Entity = 1 and not (entityId = 7 and
        /// taskAllocId = 9) and not (entityId = 8 and taskAllocId = 10).
        /// </summary>
        protected virtual void DeleteReport(MTask at, string tableName)
        {
            if (!MOT.MLApplication.MLInstance.DB.TableExists(tableName))
            {
                return;
            }

            string del = "delete from " + tableName + " where Entity = 1";
            if (at != null)
            {
                del = del + " and not (entityId = " + at.Id.ToString() + " and taskAllocId = " + at.TaskAllocId.ToString() + ")";
                if (at.Children != null)
                {
                    foreach (var tk in at.Children)
                    {
                        del = del + " and not (entityId = " + tk.Id.ToString() + " and taskAllocId = " + tk.TaskAllocId.ToString() + ")";
                    }
                }
            }

            MOT.MLApplication.MLInstance.DB.ExecSql(del);
        }

        /// <summary>
        /// Example: task 7 with children 8 and 9 gives: delete from T where taskid not in (7, 8,
        /// 9). With a null task, the whole table is emptied.
        /// </summary>
        protected virtual void Delete(string tableName, MTask at)
        {
            if (!MOT.MLApplication.MLInstance.DB.TableExists(tableName))
            {
                return;
            }

            string del = "delete from " + tableName;
            if (at != null)
            {
                string vals = at.Id.ToString();
                if (at.Children != null)
                {
                    foreach (var tk in at.Children)
                    {
                        vals = vals + ", " + tk.Id.ToString();
                    }
                }

                del = del + " where taskid not in (" + vals + ")";
            }

            MOT.MLApplication.MLInstance.DB.ExecSql(del);
        }

        /// <summary>
        /// The base returns null, which PayWithCcv reports to the user as an unsupported platform.
        /// </summary>
        protected virtual MOT.Model.CardPayment.CcvPayment CreateCcvPayment()
        {
            return null;
        }

        /// <summary>
        /// Payment runs off the UI thread: from a background thread it pays directly, and from the
        /// UI thread it is posted to the background.
        /// </summary>
        public void PayWithCcv(decimal total, int taskId, MOT.Model.CardPayment.AsyncReceiptHandler receiptHandler)
        {
            var payment = this.CreateCcvPayment();

            if (payment == null)
            {
                this.ShowMessage(MApplication.Translate("CcvPayment.Error", "Error"), MApplication.Translate("CcvPayment.PlatformNotSupported", "Payment with this platform not possible."), MessageType.Info);
                return;
            }

            if (!this.Platform.IsUIThread())
            {
                payment.Pay(taskId, total, receiptHandler);
            }
            else
            {
                PostponeExecuteBack(() => { payment.Pay(taskId, total, receiptHandler); });
            }
        }

        public virtual MOT.ViewModel.InventoryCounting.BarcodeService CreateBarcodeService()
        {
            return new MOT.ViewModel.InventoryCounting.BarcodeService();
        }

        /// <summary>
        /// True only when a sync manager exists, its thread is alive and it is active.
        /// </summary>
        public virtual bool IsActiveInDozeMode()
        {
            if (this.MOTModel?.SynchronizationManager == null) return false;
            if (!this.MOTModel.SynchronizationManager.Alive) return false;
            return this.MOTModel.SynchronizationManager.Active;
        }

        public virtual void DropTempEntityStorageDataOnLogout()
        {
        }

        public virtual bool HideAllTaskConfirmMsg { get => false; }

        /// <summary>
        /// Loads one task through the query, sets its status to in-work on the loaded copy, and
        /// opens it as the active task with report editing enabled and marked as pending.
        /// </summary>
        public override void LoadTask()
        {
            var qtask = Sql.task.QrTaskHid.GetSingleSynchronous<Sql.task.QrTaskHid>(3990834);

            MLInstance.Platform.ExecuteEvent(new MEventHandler()
            {
                OnEventBackground = (ev, result) =>
                {
                    MTask tid = MLInstance.MOTModel.TaskModel.RetrieveCompleteTask(qtask.TID, qtask.THID, false, false);

                    tid.Status = MOT.ViewModel.TaskStatus.InWork.ToInt();
                    return EventResult.OK(tid);
                },
                OnEventPost = (ev, result) =>
                {
                    var tid = result.ResultValue as MTask;

                    if (tid != null)
                    {
                        MLTaskDetailsViewModel viewModel = MLInstance.MLViewModelFactory.CreateTaskDetailsViewModel(tid);


                        viewModel.EnableAddReportEditingProcess = true;
                        viewModel.TaskOverviewType = TaskOverviewType.ActiveTask;
                        viewModel.IsPendingReportTask = true;

                        if (!tid.IsFather)
                        {
                            XScreen ts = MLInstance.XViewFatory.CreateTaskOverviewView(viewModel);
                            // Set replaces the whole navigation stack.
                            XApplication.Instance.NavigateTo(ts, EvviRel.AppBase.Gui.NavigationType.Set);
                        }
                        else
                        {
                            XScreen ts = MLInstance.XViewFatory.CreatePackageOverviewView(viewModel);
                            XApplication.Instance.NavigateTo(ts, EvviRel.AppBase.Gui.NavigationType.Set);
                        }
                    }
                }
            }, null);


        }

        /// <summary>
        /// The fields are ordered by SortSeq and turned into UI fields by FormFieldFactory, and the
        /// tables get the form handler; a screen without fields or tables passes null for them. The
        /// sequences are lazy, so fields and tables are built only when enumerated.
        /// </summary>
        public MOT.ViewModel.Forms.Components.UIScreen CreateUiFormScreenFrom(MOT.ViewModel.Forms.Components.UIForm uiForm, int? formId, long versionId, IFormScreen screen, FormHandler fh = null)
        {
            return CreateUiFormScreenFrom(uiForm, formId, versionId, screen, screen.Fields?.OrderBy(x => x.SortSeq).Select(MOT.ViewModel.Forms.FormFieldFactory.Create),
                screen.Tables?.Select(x => new MOT.ViewModel.Forms.Components.UITable(x, fh)));
        }

        /// <summary>
        /// The virtual overload that the convenience overload forwards to; override this one to
        /// build another screen type.
        /// </summary>
        public virtual MOT.ViewModel.Forms.Components.UIScreen CreateUiFormScreenFrom(MOT.ViewModel.Forms.Components.UIForm uiForm, int? formId, long versionId, IFormScreen screen, System.Collections.Generic.IEnumerable<MOT.ViewModel.Forms.Components.UIFieldBase> fields = null, System.Collections.Generic.IEnumerable<MOT.ViewModel.Forms.Components.UITable> tables = null)
        {
            return new MOT.ViewModel.Forms.Components.UIScreen(uiForm, formId, versionId, screen, fields, tables);
        }

        public virtual string GetStoreTestServrAddress(string username)
        {
            return null;
        }

        /// <summary>
        /// Builds and shows the dialog on the UI thread; null or empty button texts keep the view
        /// model's defaults.
        /// </summary>
        public void ShowHtmlMessage(string title, string message, Action onOk = null, Action onCancel = null, string okText = null, string cancelText = null)
        {
            MApplication.Instance.PostponeExecuteInUI(() =>
            {
                var viewModel = new MOT.ViewModel.Utility.HtmlMessageViewModel(title, message, onOk, onCancel);
                if (!string.IsNullOrEmpty(okText))
                    viewModel.OkCmd.Text = okText;
                if (!string.IsNullOrEmpty(cancelText))
                    viewModel.CancelCmd.Text = cancelText;
                XDialog dlg = new XDialog(MLInstance.XViewFatory.CreateWebViewDialogProxy("/HtmlMessage.html", viewModel, null), viewModel);
                XApplication.Instance.NavigateToDialog(dlg, viewModel);
            });
        }

        public virtual bool isBinLocationManaged() => false;
        
    }
}
