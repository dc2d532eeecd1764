using System;
using System.Linq;
using System.Collections.Generic;
using MOT.Communication.Datatypes.Task;
using EvviRel.AppBase;
using EvviRel.AppBase.Utils;
using MOT.Storage;
using MOT.Communication.Datatypes.Form;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Gui.Command;
using MOT.Communication.Datatypes.Networks;
using MOT.Communication.Datatypes.Transactionnetwork;
using MOT.ViewModel.Task.Package;
using MOT.Storage.OM;
using EvviRel.AppBase.X;
using EvviRel.AppBase.Utilities;
using MOT.Communication;
using EvviRel.AppBase.WebView;
using System.Threading.Tasks;
using MOT.Communication.Datatypes.Resource;
using MOT.Model;
using MOT.Communication.Datatypes;

namespace MOT.ViewModel.Task
{
    public partial class MLTaskDetailsViewModel : XViewModel, IDebugReport
    {
        [Newtonsoft.Json.JsonIgnore]
        public EvviRel.AppBase.WebView.WebViewHandler WebView { get; set; }

        public virtual string GetTaskDetailsHtml()
        {
            return "/task/TaskDetails.html";
        }

        public virtual string GetTaskOverviewHtml()
        {
            return HTML;
        }

        public const string HTML = "/task/TaskOverview.html";

        public const string STACKMARK_OVERVIEW = "TaskOverview";
        public const string STACKMARK_DETAILS = "TaskDetails";
        public const string STACKMARK_PACKAGE_OVERVIEW = "/task/package/PackageOverview.html";
        public const string TASK_EXECUTION = "TASK_EXECUTION";
        public const string ACTUAL_TASK = "ACTUAL_TASK";

        private const int BackTripToHomeTripStatus = 20;

        protected MMenuCommand MiSetAppointment;
        protected MMenuCommand MiSetAppointmentAndAssign;
        protected MMenuCommand MiAppointmentBooking;
        protected MMenuCommand MiForwardSe;
        protected MMenuCommand MiRemoveFromWb;
        protected MMenuCommand MiPutInWb;
        protected MMenuCommand MiAccept;
        protected MMenuCommand MiReject;
        protected MMenuCommand MiStartWork;
        protected MMenuCommand MiStartRemoteWork;
        protected MMenuCommand MiComplete;
        protected MMenuCommand MiCompleteActualLocation;
        protected MMenuCommand MiRestored;
        protected MMenuCommand MiHold;
        protected MMenuCommand MiInWorkReport;
        protected MMenuCommand MiHoldInWorkbasket;
        protected MMenuCommand MiHoldAndSetAppointment;
        protected MMenuCommand MiHoldAndSetAppointmentSlot;
        protected MMenuCommand MiClose;
        protected MMenuCommand MiSelfDispatchScheduledTask;
        protected MMenuCommand MiSelfDispatchWBTask;
        protected MMenuCommand MiSelfDispatchPullTask;
        protected MMenuCommand MiSelfDispatchSharedTask;
        protected MMenuCommand MiSelfDispatchFirstPlannedTask;

        protected MMenuCommand MiStartTrip;
        protected MMenuCommand MiSetCustomerPending;
        protected MMenuCommand MiPark;
        protected MMenuCommand MiUnpark;
        protected MMenuCommand MiSupportTask;
        protected MMenuCommand MiAcceptProjectTask;
        protected MMenuCommand MiStartProjectTask;
        protected MMenuCommand MiAddOnPosition;
        protected MMenuCommand MiEditPendingReport;
        protected MMenuCommand MiSplitTask;
        protected MMenuCommand MiAddReport;

        protected MMenuCommand StartTripToHomeCommand;
        protected MMenuCommand EndTripToHomeCommand;
        protected MMenuCommand MiExecuteNetwork;
        protected MMenuCommand MiRestartNetwork;
        protected MMenuCommand MiRefuse;
        protected MMenuCommand MiEditDetails;
        bool _CustomerApplianceVisible;
        public bool CustomerApplianceVisible
        {
            get
            {
                return _CustomerApplianceVisible;
            }
            set
            {
                SetProperty(ref _CustomerApplianceVisible, value, nameof(CustomerApplianceVisible));
            }
        }

        public EvviRel.AppBase.Utilities.Timer durationTimer;

        public RelayCommand CompleteActualLocationCommand { get; protected set; }

        public RelayCommand MapCommand { get; protected set; }

        public RelayCommand GoogleMapCommand { get; protected set; }

        public RelayCommand OpenTaskContactsCommand { get; private set; }

        public RelayCommand OpenAttachmentsCommand { get; private set; }

        public RelayCommand OpenTaskMaterialsCommand { get; protected set; }

        public RelayCommand OpenTaskServicesCommand { get; protected set; }

        public RelayCommand OpenMaterialDemandsCommand { get; private set; }

        public RelayCommand OpenTaskDeliveriesCommand { get; private set; }

        public RelayCommand OpenTaskDetailsCommand { get; private set; }

        public RelayCommand OpenTaskRequiredInstrumentsCommand { get; private set; }

        public RelayCommand OpenTaskVisitsCommand { get; private set; }

        public RelayCommand OpenReportHistory { get; private set; }

        public RelayCommand OpenTaskSubState { get; private set; }

        public RelayCommand OpenPrintAttachmentCommand { get; private set; }

        public RelayCommand OpenTaskDurationAdjustmentCommand { get; private set; }

        public RelayCommand OpenChangeTaskDurationCommand { get; private set; }

        private MTask _MTask;
        public MTask MTask
        {
            get { return _MTask; }
            private set
            {
                SetProperty(ref _MTask, value, nameof(MTask));
            }
        }

        protected MOT.Storage.OM.ProjectTaskAlloc _selectedMProjectTaskAlloc;
        public MOT.ViewModel.Task.Package.MLLocationsAndPacketDetailsVM LocationsAndPacketDetailsVM { get; private set; }


        [Newtonsoft.Json.JsonIgnore]
        protected virtual bool _hideTaskConfirmMessages
        {
            get
            {
                return false;
            }
        }

        public Action PostAction { get; set; }


        public ObservableRangeCollection<MOT.ViewModel.Forms.Components.UIForm> UIForms { get; set; }
        public ObservableRangeCollection<WebForm> WebForms { get; set; }
        private Dictionary<int, List<MOT.ViewModel.Forms.Components.UIForm>> _formDict;
        private Dictionary<string, MOT.ViewModel.Forms.Components.UIForm> _formCacheDict;
        private Dictionary<string, List<MOT.ViewModel.Forms.Components.UIForm>> _formListCacheDict;
        private Set<String> FuncCallPropertyNotifications;


        public Forms.Components.UIForm GetFormByType(string type, string subType)
        {
            // The key includes the method name and arguments, so each call shape has its own cache
            // entry; the same key is recorded in FuncCallPropertyNotifications, presumably so
            // property-change notifications can be raised per call.
            var key = String.Format("GetFormByType({0},{1})", type, subType);
            // UIForms doubles as the lock object for both caches and the notification set, so
            // every reader and writer of these must lock on the same instance.
            lock (UIForms)
            {
                FuncCallPropertyNotifications.Add(key);
                // A cached hit returns the same UIForm instance every time, so bindings see a
                // stable object until the cache is cleared.
                if (_formCacheDict.TryGetValue(key, out var result))
                {
                    return result;
                }
                // An already built form with the same type and subtype is reused before a new one
                // is created from the task's stored forms.
                MOT.ViewModel.Forms.Components.UIForm form = UIForms.FirstOrDefault(x => x.Type == type && x.SubType == subType);
                if (form == null)
                {
                    MForm mForm = MTask.Forms.Find(type, subType);
                    if (mForm == null)
                    {
                        // A miss is not cached, so a later call retries the lookup once the task
                        // gains a matching form.
                        return null;
                    }
                    form = new MOT.ViewModel.Forms.Components.UIForm(Forms.FormContext.New(this.MTask), mForm);
                    UIForms.Add(form);
                }
                // Every form handed out here is read-only, including one that was already in
                // UIForms.
                form?.MakeReadOnly();
                // Add throws on a duplicate key; this is reached only after TryGetValue failed
                // under the same lock, so the key is new.
                _formCacheDict.Add(key, form);
                return form;
            }
        }

        public MOT.ViewModel.Forms.Components.UIForm GetFormByTypeAndName(string type, string subType, string name)
        {
            var key = String.Format("GetFormByTypeAndName({0},{1},{2})", type, subType, name);
            lock (UIForms)
            {
                FuncCallPropertyNotifications.Add(key);
                if (_formCacheDict.TryGetValue(key, out var result))
                {
                    return result;
                }
                MOT.ViewModel.Forms.Components.UIForm form = UIForms.FirstOrDefault(x =>
                x.Type == type && x.SubType == subType && x.FormName == name);
                if (form == null)
                {
                    MForm mForm = MTask.Forms.Find(type, subType, name);
                    if (mForm == null)
                    {
                        return null;
                    }
                    // The adapters expose this view model to the form under the STACKMARK_DETAILS
                    // name.
                    Dictionary<string, object> adapters = new Dictionary<string, object>();
                    adapters.Add(STACKMARK_DETAILS, this);
                    form = new Forms.Components.UIForm(Forms.FormContext.New(this.MTask), mForm, adapters);
                    UIForms.Add(form);
                }

                form?.MakeReadOnly();
                _formCacheDict.Add(key, form);
                return form;
            }
        }

        public virtual List<MOT.ViewModel.Forms.Components.UIForm> GetFormsByTypeAndSubType(string type, string subType)
        {
            var key = String.Format("GetFormsByTypeAndSubType({0},{1})", type, subType);
            lock (UIForms)
            {
                FuncCallPropertyNotifications.Add(key);
                // The list cache is separate from the single-form cache because the values differ
                // in type, although the key prefixes already keep them apart.
                if (_formListCacheDict.TryGetValue(key, out var result))
                {
                    return result;
                }
                List<MOT.ViewModel.Forms.Components.UIForm> forms = new List<Forms.Components.UIForm>();
                // The empty list created just above is discarded; the filtered list replaces it.
                forms = UIForms.Where(x => x.Type == type && x.SubType == subType).ToList();
                if (!forms.Any())
                {
                    // MTask may be null here; Where on a null MTask yields null and the method
                    // returns null without caching.
                    IEnumerable<MForm> mForms = MTask?.Forms.Where(type, subType);
                    if (mForms == null || mForms.Count() == 0)
                    {
                        // Null, not an empty list, means the task has no form of this type and
                        // subtype; callers must check for null.
                        return null;
                    }
                    Dictionary<string, object> adapters = new Dictionary<string, object>();
                    adapters.Add(STACKMARK_DETAILS, this);
                    foreach (var mForm in mForms)
                    {
                        Forms.Components.UIForm form = new Forms.Components.UIForm(Forms.FormContext.New(this.MTask), mForm, adapters);
                        form?.MakeReadOnly();
                        forms.Add(form);
                        UIForms.Add(form);
                    }
                }

                // Forms are filtered by CustomizeFormList and ordered by their instance's position
                // in MTask.FormIds. A form whose instance is not in FormIds gets index -1 and
                // sorts first; for example, FormIds [7, 3] with forms 3, 9 and 7 gives 9, 7, 3.
                var result2 = forms.OrEmptyIfNull().Where(x => CustomizeFormList(x)).OrderBy(x => MTask.FormIds.IndexOf(x.FormInstance)).ToList();
                _formListCacheDict.Add(key, result2);
                return result2;
            }
        }

        /// <summary>
        /// Override to hide forms from GetFormsByTypeAndSubType; the default keeps all.
        /// </summary>
        protected virtual bool CustomizeFormList(MOT.ViewModel.Forms.Components.UIForm x)
        {
            return true;
        }

        /// <summary>
        /// Override to hide forms from GetWebFormsByType; the default keeps all.
        /// </summary>
        protected virtual bool CustomizeWebFormList(MOT.ViewModel.Forms.Components.UIForm x)
        {
            return true;
        }

        public WebForm GetWebFormByType(string type, string subType)
        {
            var key = String.Format("GetWebFormByType({0},{1})", type, subType);
            // Only the notification key is recorded under the lock; the lookup and the additions
            // to WebForms and UIForms below run outside it.
            lock (UIForms)
            {
                FuncCallPropertyNotifications.Add(key);
            }
            // Web forms are not cached by key; an existing entry with the same type and subtype in
            // WebForms is reused.
            var item = WebForms.FirstOrDefault(x => x.Type == type && x.SubType == subType);
            if (item != null)
            {
                return item;
            }
            MForm mForm = MTask.Forms.Find(type, subType);
            if (mForm == null)
            {
                return null;
            }
            Dictionary<string, object> adapters = new Dictionary<string, object>();
            adapters.Add(STACKMARK_DETAILS, this);
            MOT.ViewModel.Forms.Components.UIForm formTemp = new Forms.Components.UIForm(Forms.FormContext.New(this.MTask), mForm, adapters);
            formTemp?.MakeReadOnly();
            UIForms.Add(formTemp);
            WebForm webForm = new WebForm()
            {
                Type = type,
                SubType = subType,
                FormIndicator = formTemp.Indicator,
                FormName = formTemp.FormName,
                FormLabel = formTemp.FormLabel,
                FormInstance = formTemp.FormInstance
            };
            WebForms.Add(webForm);
            return webForm;
        }

        public List<WebForm> GetWebFormsByType(string type, string subType)
        {
            string key = $"GetWebFormsByType({type},{subType})";
            lock (UIForms)
            {
                FuncCallPropertyNotifications.Add(key);
                // An empty subtype is treated as null so it matches web forms stored with a null
                // SubType, and the stored entries below get null as well.
                if (string.IsNullOrEmpty(subType))
                {
                    subType = null;
                }
                List<WebForm> webFormsList = WebForms?.Where(x => x.Type == type && x.SubType == subType).ToList();
                // Any existing entry for this type and subtype returns the whole cached list;
                // forms are only created when none exist yet.
                if (webFormsList.Any())
                {
                    return webFormsList;
                }
                // Stored forms are ordered by their position in MTask.FormIds, so the web list
                // follows the task's form order.
                var mForms = MTask?.Forms.Where(type, subType).OrderBy(x => MTask.FormIds.IndexOf(x.FormInstance));
                if (mForms == null)
                {
                    return null;
                }
                List<WebForm> webForms = new List<WebForm>();
                Dictionary<string, object> adapters = new Dictionary<string, object>();
                adapters.Add(STACKMARK_DETAILS, this);
                foreach (var mForm in mForms)
                {
                    MOT.ViewModel.Forms.Components.UIForm formTemp = new Forms.Components.UIForm(Forms.FormContext.New(this.MTask), mForm, adapters);
                    formTemp?.MakeReadOnly();
                    UIForms.Add(formTemp);
                    // Every form is added to UIForms, but only those passing CustomizeWebFormList
                    // become web forms; if none pass, the next call builds them all again.
                    if (CustomizeWebFormList(formTemp))
                    {
                        webForms.Add(new WebForm()
                        {
                            Type = type,
                            SubType = subType,
                            FormIndicator = formTemp.Indicator,
                            FormName = formTemp.FormName,
                            FormLabel = formTemp.FormLabel,
                            FormInstance = formTemp.FormInstance
                        });
                    }
                }

                WebForms.AddRange(webForms);
                return webForms;
            }
        }

        public Dictionary<int, List<MOT.ViewModel.Forms.Components.UIForm>> GetChildrenFormsByTypeAndSubType(string type, string subType)
        {
            var key = String.Format("GetChildrenFormsByTypeAndSubType({0},{1})", type, subType);
            lock (UIForms)
            {
                FuncCallPropertyNotifications.Add(key);
            }
            // Only a father task with children has child forms; otherwise null is returned.
            if (MTask == null || !MTask.IsFather || MTask.Children.IsNullOrEmpty<MTask>())
            {
                return null;
            }
            // Once filled, _formDict is returned for any type and subtype, so it holds the result
            // of the first call only.
            if (_formDict.Any())
            {
                return _formDict;
            }
            // Child forms get this view model under the "PackageOverview" adapter name, and unlike
            // the other getters they are not made read-only.
            Dictionary<string, object> customAdapters = new Dictionary<string, object> { { "PackageOverview", this } };
            foreach (MTask task in MTask.Children)
            {
                // Forms are read from FormStorage per child id, but each form context is built
                // from the father task.
                List<MForm> formsTemp = FormStorage.Instance.FindByTaskTypeSubType(task.Id, type, subType);
                _formDict.Add(task.Id, formsTemp.Select(f => new Forms.Components.UIForm(Forms.FormContext.New(this.MTask), f, customAdapters)).ToList());
            }

            return _formDict;
        }

        public bool IsTaskInvoicePositionVisible
        {
            get { return MLApplication.MLInstance.UserGrants.CanSHOW_TASK_INVOICE_POSITIONS(false); }
        }

        public bool IsActiveInWorkTask
        {
            get { return GetIsActiveInWorkTask(); }
        }

        private bool _isTaskNoticeinternal;
        public bool IsTaskNoticeInternal
        {
            get
            {
                return _isTaskNoticeinternal;
            }
            set
            {
                SetProperty(ref _isTaskNoticeinternal, value, nameof(IsTaskNoticeInternal));
            }
        }

        public MOT.ViewModel.RequiredInstruments.MLRequiredInstrumentsViewModel RequiredInstrumentsViewModel { get; private set; }

        protected MOT.Model.ResourceTripStatusHepler _ResourceTripStatusHepler;
        public string StatusAndTime
        {
            get
            {
                return GetStatusAndTime();
            }
        }

        public string RemainingScheduledTime
        {
            get
            {
                return GetRemainingScheduledTime();
            }
        }

        public string RemainingWorkTime
        {
            get
            {
                return GetRemainingWorkTime();
            }
        }

        public string ResourceTripStatus
        {
            get
            {
                if (!MLApplication.MLInstance.UserGrants.CanTRIP_TO_HOME_ENABLED(false))
                {
                    return null;
                }
                return GetTripStatus();
            }
        }

        protected string _lastValidStatusAndTime;
        protected MOT.ViewModel.ResourceCalendar.ReportListType ReportListType;

        protected virtual bool GetIsActiveInWorkTask()
        {
            // When the active task is a father, this task counts as active if it is one of its
            // children and in work.
            if (MLApplication.MLInstance.MOTModel.TaskModel.ActiveTask != null &&
                MLApplication.MLInstance.MOTModel.TaskModel.ActiveTask.IsFather)
            {
                MTask mInWorkTask = MLApplication.MLInstance.MOTModel.TaskModel.ActiveTask.Children.FirstOrDefault(x => x.Id == MTask.Id);
                return (MLApplication.MLInstance.MOTModel.TaskModel.ActiveTask != null && MTask != null
                    && mInWorkTask != null && MTask.Status == TaskStatus.InWork.ToInt());
            }
            return (MLApplication.MLInstance.MOTModel.TaskModel.ActiveTask != null && MTask != null
                && MTask.Id == MLApplication.MLInstance.MOTModel.TaskModel.ActiveTask.Id && MTask.Status == TaskStatus.InWork.ToInt());
        }

        protected virtual string GetStatusAndTime()
        {
            if (MTask == null)
            {
                return "-";
            }
            string statusAndTime = String.Join(" ", ((TaskStatus)MTask.Status).AsString(), GetTaskStatusTime());
            // The last computed text is kept so the screen can still show it after the task is
            // completed.
            _lastValidStatusAndTime = statusAndTime; // Necessary for GUI when tasks are completed.
            return statusAndTime;
        }

        protected virtual string GetRemainingScheduledTime()
        {
            // Without a scheduled end time, now minus now gives zero remaining.
            TimeSpan timeSpan = (MTask.ScheduleInfo?.ScheduledInterval.EndTime.Value ?? DateTime.Now) - DateTime.Now;
            int totalMinutes = (int)timeSpan.TotalMinutes;
            // Overdue times are clamped to zero, so a negative span shows as 0 rather than a
            // negative interval.
            return (Math.Max(0, totalMinutes).ToTimeIntervall());
        }

        protected virtual string GetRemainingWorkTime()
        {
            int? duration = MTask.Duration;
            if (!duration.HasValue)
            {
                // A task without a duration shows a placeholder instead of times.
                return "--/--";
            }
            // Only in-work tasks subtract the worked minutes; for example, duration 90 and 30
            // minutes worked give 60/90. The remainder is not clamped and can go negative once
            // work overruns the duration.
            if ((MTask.Status == (int)TaskStatus.InWork || MTask.Status == (int)TaskStatus.InWorkRemote) && MTask.TimeInfo.CurrentWorkTimeMin(MTaskTimeInfo.TimeRoundingType.Nearest) is int currentWorkTime)
            {
                return ((duration.Value - currentWorkTime).ToTimeIntervall() + "/" + duration.Value.ToTimeIntervall());
            }
            // Tasks not in work show the full duration on both sides, e.g. 90/90.
            return (duration.Value.ToTimeIntervall() + "/" + duration.Value.ToTimeIntervall());
        }

        protected virtual string GetTripStatus()
        {
            ResourceModel rm = MLApplication.MLInstance.ResourceModel;
            if (rm == null)
            {
                return "-";
            }
            return GetResourceTripStatus(rm).Trim();
        }

        protected virtual string GetTaskStatusTime()
        {
            switch ((TaskStatus)MTask.Status)
            {
                case TaskStatus.TripStarted:
                    {
                        // Without a recorded trip start no elapsed time is shown, only the status.
                        if (!MTask.TimeInfo.TripStarted.HasValue)
                        {
                            return "";
                        }
                        return MTask.TimeInfo.CurrentTravelTimeMin(MTaskTimeInfo.TimeRoundingType.Nearest).ToTimeIntervall();
                    }
                case TaskStatus.InWork:
                case TaskStatus.Completed:
                    {
                        // Completed tasks show the work time the same way as tasks in work,
                        // measured from the recorded work start.
                        if (!MTask.TimeInfo.WorkStarted.HasValue)
                        {
                            return "";
                        }
                        return MTask.TimeInfo.CurrentWorkTimeMin(MTaskTimeInfo.TimeRoundingType.Nearest).ToTimeIntervall();
                    }
                default:
                    break;
            }
            return "";
        }

        protected virtual string GetResourceTripStatus(ResourceModel rm)
        {
            // Only the back-trip status has a label; every other trip status gives an empty
            // string.
            if (rm.TripStatus == BackTripToHomeTripStatus)
            {
                return MApplication.Translate("ResourceTripStatus_BackTripToHome", "Back trip");
            }
            return "";
        }

        public virtual string TaskContactsIndicator
        {
            get
            {
                var temp = MTask == null || MTask.Contacts == null ? 0 : MTask.Contacts.Count;
                return "(" + temp.ToString() + ")";
            }
        }

        public string CustomerApplianceIndicator
        {
            get
            {
                // CustomerAppliance is assumed non-null whenever MTask is set; only its history
                // list is checked for null.
                var temp = MTask == null || MTask.CustomerAppliance.ApplianceHistory == null ? 0 : MTask.CustomerAppliance.ApplianceHistory.Count;
                return "(" + temp.ToString() + ")";
            }
        }

        public virtual string AttachmentsIndicator
        {
            get
            {
                int numFiles = 0;
                if (MTask != null)
                {
                    // Attachments are summed over every owner of the task, not only the task
                    // itself; owners with a null list add nothing.
                    foreach (IMAttachmentOwner ao in MTask.AllTaskAttachmentOwners())
                    {
                        if (ao.Attachments != null)
                        {
                            numFiles += ao.Attachments.Count;
                        }
                    }
                }
                return "(" + numFiles.ToString() + ")";
            }
        }

        public string OnDemandDocumentsIndicator
        {
            get
            {
                var temp = 0;
                if (MTask != null && MTask.OnDemandDocs != null)
                {
                    temp = MTask.OnDemandDocs.Count;
                }
                return "(" + temp.ToString() + ")";
            }
        }

        public virtual string TaskMaterialsIndicator
        {
            get
            {
                // The count is zero while the materials list has not been assigned.
                var temp = TaskMaterialsList != null ? TaskMaterialsList.TaskMaterialInfoList.Count : 0;
                return "(" + temp.ToString() + ")";
            }
        }

        public virtual string TaskServicesIndicator
        {
            get
            {
                var temp = TaskServicesList != null ? TaskServicesList.TaskServiceInfoList.Count : 0;
                return "(" + temp.ToString() + ")";
            }
        }

        public virtual string TaskNoticesIndicator
        {
            get
            {
                var temp = MTask == null || MTask.TaskNotices == null ? 0 : MTask.TaskNotices.Count;
                return "(" + temp.ToString() + ")";
            }
        }

        public virtual string TaskVisitsIndicator
        {
            get
            {
                var temp = MTask == null || MTask.TaskVisits == null ? 0 : MTask.TaskVisits.Count;
                return "(" + temp.ToString() + ")";
            }
        }

        public virtual string MaterialDemandsIndicator
        {
            get
            {
                var temp = MOT.ViewModel.Delivery.MLMaterialDemandsViewModel.NumberOfDemandLines(MTask);
                return "(" + temp.ToString() + ")";
            }
        }

        public string MaterialDeliveriesIndicator
        {
            get
            {
                var temp = MTask == null || MTask.MaterialDeliveries == null ? 0 : MTask.MaterialDeliveries.Count;
                return "(" + temp.ToString() + ")";
            }
        }

        public bool IsTaskWork { get; set; }

        public void SetIsTaskWorkAndListType(bool taskWork, MOT.ViewModel.ResourceCalendar.ReportListType reportListType = MOT.ViewModel.ResourceCalendar.ReportListType.Default)
        {
            IsTaskWork = taskWork;
            ReportListType = reportListType;
        }

        public bool IsPendingReportTask { get; set; }
        public MOT.ViewModel.Task.Materials.TaskMaterialsList TaskMaterialsList { get; set; }

        public MOT.ViewModel.Task.Services.MLTaskServicesList TaskServicesList { get; set; }

        public TaskOverviewType TaskOverviewType
        {
            get
            {
                return taskOverviewType;
            }
            set
            {
                taskOverviewType = value;
                // Menu visibilities are refreshed for every set value except Undefined, even when
                // the value has not changed.
                if (value != ViewModel.Task.TaskOverviewType.Undefined)
                {
                    SetMenusVisibilities();
                }
            }
        }
        private TaskOverviewType taskOverviewType;
        private bool _noticeEditable;

        public bool EnableAddReportEditingProcess { get; set; }

        public Action<MTask> OnSelfDispatchDone { get; set; }

        protected bool NetworkInProgress;
        
        protected Tuple<MSatusTransactionNetworkInfo, INetwork> TaskStatusNetwork = null;
    }
}
