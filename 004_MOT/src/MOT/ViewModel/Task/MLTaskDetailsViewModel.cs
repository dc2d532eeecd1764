/*
 * Backs the task overview and details pages with one task (MTask): it builds form view models for
 * that task on demand and caches them, exposes bindable status, time and count strings, and
 * decides which menu commands are shown. SetTask is the entry point: it clears every form cache
 * under the UIForms lock, rebuilds the material and service lists, recomputes menu visibility and
 * raises change notifications. The form getters record their call strings in
 * FuncCallPropertyNotifications, and NotifyPropertiesChanged raises those strings as property
 * names after dropping the caches, so bound pages run the calls again. Menu visibility combines
 * the overview type, the workflow transitions from the task's status, whether a mandatory status
 * network is finished, and the user's grants; setting TaskOverviewType to anything but Undefined
 * recomputes it. The Open handlers build child view models around the same task and navigate to
 * their screens.
 */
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
        /// <summary>
        /// Kept out of JSON serialization of the view model; the handler is a live view object, not
        /// task data.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public EvviRel.AppBase.WebView.WebViewHandler WebView { get; set; }

        /// <summary>
        /// Page path for the details view; virtual so a derived view model can return another page.
        /// </summary>
        public virtual string GetTaskDetailsHtml()
        {
            return "/task/TaskDetails.html";
        }

        /// <summary>
        /// Returns the HTML constant unless overridden, so callers that need the overview page
        /// should go through this method rather than the constant.
        /// </summary>
        public virtual string GetTaskOverviewHtml()
        {
            return HTML;
        }

        public const string HTML = "/task/TaskOverview.html";

        public const string STACKMARK_OVERVIEW = "TaskOverview";
        /// <summary>
        /// Besides naming the details stack mark, this string is the adapter key under which the
        /// form getters pass this view model to every UIForm they build.
        /// </summary>
        public const string STACKMARK_DETAILS = "TaskDetails";
        public const string STACKMARK_PACKAGE_OVERVIEW = "/task/package/PackageOverview.html";
        /// <summary>
        /// TASK_EXECUTION and ACTUAL_TASK are the TempEntityStorage group and key that SetTaskId
        /// writes the executing task id under.
        /// </summary>
        public const string TASK_EXECUTION = "TASK_EXECUTION";
        public const string ACTUAL_TASK = "ACTUAL_TASK";

        /// <summary>
        /// The ResourceModel.TripStatus value that GetResourceTripStatus labels as a back trip and
        /// that makes End trip to home visible in SetMenusVisibilities.
        /// </summary>
        private const int BackTripToHomeTripStatus = 20;

        /// <summary>
        /// Each command is built in the constructor with its label and handlers;
        /// SetMenusVisibilities first hides and enables every one of them, then shows the ones that
        /// apply.
        /// </summary>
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
        /// <summary>
        /// Goes through SetProperty so bound views hear of the change; nothing in this class reads
        /// or sets it.
        /// </summary>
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

        /// <summary>
        /// SetMenusVisibilities sets this command's visibility only when it is not null; the
        /// constructor does not create it.
        /// </summary>
        public RelayCommand OpenChangeTaskDurationCommand { get; private set; }

        /// <summary>
        /// Only SetTask assigns the task, through the private setter, so caches and menus are reset
        /// whenever it changes.
        /// </summary>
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
        /// <summary>
        /// Created on the first SetTask with a father (package) task and updated on later ones; a
        /// later task that is not a father leaves the previous instance in place.
        /// </summary>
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


        /// <summary>
        /// Every form view model built for the current task; it is also the lock object that guards
        /// the caches and FuncCallPropertyNotifications.
        /// </summary>
        public ObservableRangeCollection<MOT.ViewModel.Forms.Components.UIForm> UIForms { get; set; }
        /// <summary>
        /// Light descriptions (type, subtype, indicator, name, label, instance) of forms built for
        /// the web view; each entry comes from a UIForm also added to UIForms.
        /// </summary>
        public ObservableRangeCollection<WebForm> WebForms { get; set; }
        /// <summary>
        /// Per-child-task form lists for one type and subtype pair; _formDictKey holds the call
        /// string of the pair it was built for.
        /// </summary>
        private Dictionary<int, List<MOT.ViewModel.Forms.Components.UIForm>> _formDict;
        private string _formDictKey;
        /// <summary>
        /// Results of GetFormByType and GetFormByTypeAndName keyed by their call strings; SetTask
        /// and NotifyPropertiesChanged clear it.
        /// </summary>
        private Dictionary<string, MOT.ViewModel.Forms.Components.UIForm> _formCacheDict;
        /// <summary>
        /// Results of GetFormsByTypeAndSubType keyed by call string, already filtered and ordered.
        /// </summary>
        private Dictionary<string, List<MOT.ViewModel.Forms.Components.UIForm>> _formListCacheDict;
        /// <summary>
        /// Call strings of every form getter used so far, raised as property names by
        /// NotifyPropertiesChanged; SetTask does not clear them, so they accumulate across tasks.
        /// </summary>
        private Set<String> FuncCallPropertyNotifications;


        /// <summary>
        /// Finds one form of the type and subtype: cache first, then an existing UIForm, then the
        /// task's MForm, which is wrapped in a new UIForm and added to UIForms; null when the task
        /// has none.
        /// </summary>
        public Forms.Components.UIForm GetFormByType(string type, string subType)
        {
            // String.Format renders a null argument as empty, so type "A" with subtype null or ""
            // both give the key "GetFormByType(A,)" and share a cache entry.
            var key = String.Format("GetFormByType({0},{1})", type, subType);
            lock (UIForms)
            {
                // Recorded before the cache check, so even a call answered from the cache or
                // returning null is raised again by NotifyPropertiesChanged.
                FuncCallPropertyNotifications.Add(key);
                if (_formCacheDict.TryGetValue(key, out var result))
                {
                    return result;
                }
                // Reuses the first form already built by any getter for this type and subtype, so
                // one MForm is not wrapped twice.
                MOT.ViewModel.Forms.Components.UIForm form = UIForms.FirstOrDefault(x => x.Type == type && x.SubType == subType);
                if (form == null)
                {
                    MForm mForm = MTask.Forms.Find(type, subType);
                    if (mForm == null)
                    {
                        // A missing form is not cached, so the next call looks it up in the task
                        // again.
                        return null;
                    }
                    form = new MOT.ViewModel.Forms.Components.UIForm(Forms.FormContext.New(this.MTask), mForm);
                    UIForms.Add(form);
                }
                // Every form returned here is made read-only, including one reused from UIForms.
                form?.MakeReadOnly();
                // The key was just missed by TryGetValue inside the same lock, so Add does not
                // meet a duplicate.
                _formCacheDict.Add(key, form);
                return form;
            }
        }

        /// <summary>
        /// Same steps as GetFormByType, but the match also needs the form name, and a new form gets
        /// this view model as adapter under STACKMARK_DETAILS.
        /// </summary>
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
                    Dictionary<string, object> adapters = new Dictionary<string, object>();
                    adapters.Add(STACKMARK_DETAILS, this);
                    form = new Forms.Components.UIForm(Forms.FormContext.New(this.MTask), mForm, null, adapters);
                    UIForms.Add(form);
                }

                form?.MakeReadOnly();
                _formCacheDict.Add(key, form);
                return form;
            }
        }

        /// <summary>
        /// Returns all forms of the type and subtype, filtered by CustomizeFormList and ordered as
        /// the task's FormIds; null when none exist in UIForms or the task.
        /// </summary>
        public virtual List<MOT.ViewModel.Forms.Components.UIForm> GetFormsByTypeAndSubType(string type, string subType)
        {
            var key = String.Format("GetFormsByTypeAndSubType({0},{1})", type, subType);
            lock (UIForms)
            {
                FuncCallPropertyNotifications.Add(key);
                if (_formListCacheDict.TryGetValue(key, out var result))
                {
                    return result;
                }
                List<MOT.ViewModel.Forms.Components.UIForm> forms = new List<Forms.Components.UIForm>();
                // New forms are built only when UIForms holds no match at all; any existing match
                // is returned without building the rest.
                forms = UIForms.Where(x => x.Type == type && x.SubType == subType).ToList();
                if (!forms.Any())
                {
                    // A null task gives a null sequence here, which ends in the null return below.
                    IEnumerable<MForm> mForms = MTask?.Forms.Where(type, subType);
                    if (mForms == null || mForms.Count() == 0)
                    {
                        return null;
                    }
                    Dictionary<string, object> adapters = new Dictionary<string, object>();
                    adapters.Add(STACKMARK_DETAILS, this);
                    // All new forms share one adapters dictionary holding this view model.
                    foreach (var mForm in mForms)
                    {
                        Forms.Components.UIForm form = new Forms.Components.UIForm(Forms.FormContext.New(this.MTask), mForm, null, adapters);
                        form?.MakeReadOnly();
                        forms.Add(form);
                        UIForms.Add(form);
                    }
                }

                // Orders by each form's position in FormIds: with FormIds [7, 3, 9] and forms of
                // instances 9 and 3, the result is 3 then 9. An instance missing from FormIds has
                // index -1 and sorts first.
                var result2 = forms.OrEmptyIfNull().Where(x => CustomizeFormList(x)).OrderBy(x => MTask.FormIds.IndexOf(x.FormInstance)).ToList();
                _formListCacheDict.Add(key, result2);
                return result2;
            }
        }

        /// <summary>
        /// Filter hook for GetFormsByTypeAndSubType; this implementation keeps every form, and an
        /// override returning false drops one from the cached result.
        /// </summary>
        protected virtual bool CustomizeFormList(MOT.ViewModel.Forms.Components.UIForm x)
        {
            return true;
        }

        /// <summary>
        /// Filter hook for GetWebFormsByType; this implementation keeps every form.
        /// </summary>
        protected virtual bool CustomizeWebFormList(MOT.ViewModel.Forms.Components.UIForm x)
        {
            return true;
        }

        /// <summary>
        /// Looks up a web form by type and subtype in WebForms, which serves as its cache; when
        /// none exists, the task's MForm is wrapped in a read-only UIForm and a WebForm copying its
        /// details is added.
        /// </summary>
        public WebForm GetWebFormByType(string type, string subType)
        {
            var key = String.Format("GetWebFormByType({0},{1})", type, subType);
            lock (UIForms)
            {
                FuncCallPropertyNotifications.Add(key);
            }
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
            MOT.ViewModel.Forms.Components.UIForm formTemp = new Forms.Components.UIForm(Forms.FormContext.New(this.MTask), mForm, null, adapters);
            formTemp?.MakeReadOnly();
            UIForms.Add(formTemp);
            // The WebForm carries only the form's identifying and display values; the full UIForm
            // stays in UIForms.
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

        /// <summary>
        /// Returns the web forms of the type and subtype, building them from the task's MForms in
        /// FormIds order when WebForms holds no match.
        /// </summary>
        public List<WebForm> GetWebFormsByType(string type, string subType)
        {
            string key = $"GetWebFormsByType({type},{subType})";
            lock (UIForms)
            {
                FuncCallPropertyNotifications.Add(key);
                // An empty subtype is turned into null before matching and building, so "" and
                // null find and create the same WebForms entries.
                if (string.IsNullOrEmpty(subType))
                {
                    subType = null;
                }
                // Any existing match returns the stored list without checking the task for more
                // forms.
                List<WebForm> webFormsList = WebForms?.Where(x => x.Type == type && x.SubType == subType).ToList();
                if (webFormsList.Any())
                {
                    return webFormsList;
                }
                // Same ordering rule as GetFormsByTypeAndSubType: position in FormIds, with
                // unknown instances first.
                var mForms = MTask?.Forms.Where(type, subType).OrderBy(x => MTask.FormIds.IndexOf(x.FormInstance));
                // Null only when there is no task; a task without matching forms yields an empty
                // list.
                if (mForms == null)
                {
                    return null;
                }
                List<WebForm> webForms = new List<WebForm>();
                Dictionary<string, object> adapters = new Dictionary<string, object>();
                adapters.Add(STACKMARK_DETAILS, this);
                foreach (var mForm in mForms)
                {
                    MOT.ViewModel.Forms.Components.UIForm formTemp = new Forms.Components.UIForm(Forms.FormContext.New(this.MTask), mForm, null, adapters);
                    formTemp?.MakeReadOnly();
                    UIForms.Add(formTemp);
                    // A form rejected by CustomizeWebFormList stays in UIForms but gets no WebForm
                    // entry.
                    if (CustomizeWebFormList(formTemp))
                    {
                        // SubType here is the value after normalisation, so later lookups with ""
                        // or null match this entry.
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

        /// <summary>
        /// For a father (package) task, maps each child task id to UIForms for that child's forms
        /// of the type and subtype; null when there is no task, it is not a father, or it has no
        /// children.
        /// </summary>
        public Dictionary<int, List<MOT.ViewModel.Forms.Components.UIForm>> GetChildrenFormsByTypeAndSubType(string type, string subType)
        {
            var key = String.Format("GetChildrenFormsByTypeAndSubType({0},{1})", type, subType);
            lock (UIForms)
            {
                FuncCallPropertyNotifications.Add(key);
            }
            if (MTask == null || !MTask.IsFather || MTask.Children.IsNullOrEmpty<MTask>())
            {
                return null;
            }
            // Once filled, _formDict is returned only for the same type and subtype; another pair
            // builds a new dictionary.
            if (_formDictKey == key && _formDict.Any())
            {
                return _formDict;
            }
            // A different type and subtype pair replaces the whole dictionary, so only the last
            // pair's forms are kept.
            _formDict = new Dictionary<int, List<MOT.ViewModel.Forms.Components.UIForm>>();
            _formDictKey = key;
            // These forms get this view model under the "PackageOverview" adapter key rather than
            // STACKMARK_DETAILS.
            Dictionary<string, object> customAdapters = new Dictionary<string, object> { { "PackageOverview", this } };
            foreach (MTask task in MTask.Children)
            {
                // Each child's forms are read from FormStorage by the child's id, not from the
                // child MTask.
                List<MForm> formsTemp = FormStorage.Instance.FindByTaskTypeSubType(task.Id, type, subType);
                // The form contexts are built from the parent task; these forms are not made
                // read-only or added to UIForms. Dictionary.Add throws if two children share an
                // id.
                _formDict.Add(task.Id, formsTemp.Select(f => new Forms.Components.UIForm(Forms.FormContext.New(this.MTask), f, null, customAdapters)).ToList());
            }

            return _formDict;
        }

        /// <summary>
        /// Read from the user's grants on each access, so it follows grant changes once the
        /// property is raised.
        /// </summary>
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

        /// <summary>
        /// Created anew for each task only when the required-instruments grant is on; otherwise the
        /// earlier instance is kept.
        /// </summary>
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

        /// <summary>
        /// Null when the trip-to-home grant is off, so bound views can hide the trip status.
        /// </summary>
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

        /// <summary>
        /// Holds the last status text built from a real task; GetStatusAndTime returns "-" without
        /// one and does not overwrite it.
        /// </summary>
        protected string _lastValidStatusAndTime;
        protected MOT.ViewModel.ResourceCalendar.ReportListType ReportListType;

        /// <summary>
        /// When the model's active task is a package, this task counts when it is one of its
        /// children and is InWork; otherwise it must be the active task itself and InWork.
        /// </summary>
        protected virtual bool GetIsActiveInWorkTask()
        {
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

        /// <summary>
        /// Joins the status text with the status time by a space; when GetTaskStatusTime gives "",
        /// the result ends in that space.
        /// </summary>
        protected virtual string GetStatusAndTime()
        {
            if (MTask == null)
            {
                return "-";
            }
            string statusAndTime = String.Join(" ", ((TaskStatus)MTask.Status).AsString(), GetTaskStatusTime());
            _lastValidStatusAndTime = statusAndTime; // Necessary for GUI when tasks are completed.
            return statusAndTime;
        }

        /// <summary>
        /// Minutes from now until the scheduled end, truncated toward zero and never below 0: end
        /// 10:30 with now 10:12:40 gives 17.33, shown as 17 minutes. A past end or no schedule
        /// gives 0.
        /// </summary>
        protected virtual string GetRemainingScheduledTime()
        {
            // Without schedule info the end is taken as now, so the difference is about zero and
            // the clamp below makes it 0.
            TimeSpan timeSpan = (MTask.ScheduleInfo?.ScheduledInterval.EndTime ?? DateTime.Now) - DateTime.Now;
            int totalMinutes = (int)timeSpan.TotalMinutes;
            return (Math.Max(0, totalMinutes).ToTimeIntervall());
        }

        /// <summary>
        /// Gives remaining and planned work time as "remaining/planned"; "--/--" when the task has
        /// no duration.
        /// </summary>
        protected virtual string GetRemainingWorkTime()
        {
            int? duration = MTask.Duration;
            if (!duration.HasValue)
            {
                return "--/--";
            }
            // In work with a current work time: duration 90 and 30 minutes worked give 60/90 in
            // ToTimeIntervall form. The difference is not clamped, so overrunning the duration
            // gives a negative remainder.
            if ((MTask.Status == (int)TaskStatus.InWork || MTask.Status == (int)TaskStatus.InWork) && MTask.TimeInfo.CurrentWorkTimeMin(MTaskTimeInfo.TimeRoundingType.Nearest) is int currentWorkTime)
            {
                return ((duration.Value - currentWorkTime).ToTimeIntervall() + "/" + duration.Value.ToTimeIntervall());
            }
            // Any other status, or no current work time, shows the full duration on both sides.
            return (duration.Value.ToTimeIntervall() + "/" + duration.Value.ToTimeIntervall());
        }

        /// <summary>
        /// Returns "-" without a resource model; otherwise the trip label with surrounding
        /// whitespace trimmed.
        /// </summary>
        protected virtual string GetTripStatus()
        {
            ResourceModel rm = MLApplication.MLInstance.ResourceModel;
            if (rm == null)
            {
                return "-";
            }
            return GetResourceTripStatus(rm).Trim();
        }

        /// <summary>
        /// Picks the elapsed time to show for the status: travel time while the trip is started,
        /// work time while in work or completed, and "" for other statuses or when the start stamp
        /// is missing.
        /// </summary>
        protected virtual string GetTaskStatusTime()
        {
            switch ((TaskStatus)MTask.Status)
            {
                case TaskStatus.TripStarted:
                    {
                        if (!MTask.TimeInfo.TripStarted.HasValue)
                        {
                            return "";
                        }
                        return MTask.TimeInfo.CurrentTravelTimeMin(MTaskTimeInfo.TimeRoundingType.Nearest).ToTimeIntervall();
                    }
                case TaskStatus.InWork:
                case TaskStatus.Completed:
                    {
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

        /// <summary>
        /// Only the back-trip status gets a label, translated with "Back trip" as fallback; every
        /// other trip status gives "".
        /// </summary>
        protected virtual string GetResourceTripStatus(ResourceModel rm)
        {
            if (rm.TripStatus == BackTripToHomeTripStatus)
            {
                return MApplication.Translate("ResourceTripStatus_BackTripToHome", "Back trip");
            }
            return "";
        }

        /// <summary>
        /// The indicator properties show a count in parentheses, such as "(3)", and "(0)" when the
        /// task or its list is null.
        /// </summary>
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
                var temp = MTask == null || MTask.CustomerAppliance.ApplianceHistory == null ? 0 : MTask.CustomerAppliance.ApplianceHistory.Count;
                return "(" + temp.ToString() + ")";
            }
        }

        /// <summary>
        /// Sums the attachments of every attachment owner of the task: owners holding 2, null and 3
        /// attachments give "(5)".
        /// </summary>
        public virtual string AttachmentsIndicator
        {
            get
            {
                int numFiles = 0;
                if (MTask != null)
                {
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

        /// <summary>
        /// Counts entries of TaskMaterialsList, which SetTask updates from each new task.
        /// </summary>
        public virtual string TaskMaterialsIndicator
        {
            get
            {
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

        /// <summary>
        /// Counting is left to MLMaterialDemandsViewModel.NumberOfDemandLines, which receives the
        /// task as it is, null included.
        /// </summary>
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

        /// <summary>
        /// Sets both values without raising property changes; ReportListType is what
        /// OnOpenReportHistory passes to the report list screen.
        /// </summary>
        public void SetIsTaskWorkAndListType(bool taskWork, MOT.ViewModel.ResourceCalendar.ReportListType reportListType = MOT.ViewModel.ResourceCalendar.ReportListType.Default)
        {
            IsTaskWork = taskWork;
            ReportListType = reportListType;
        }

        public bool IsPendingReportTask { get; set; }
        public MOT.ViewModel.Task.Materials.TaskMaterialsList TaskMaterialsList { get; set; }

        public MOT.ViewModel.Task.Services.MLTaskServicesList TaskServicesList { get; set; }

        /// <summary>
        /// The setter recomputes menu visibility for any type but Undefined and raises no property
        /// change itself; setting Undefined leaves the menus as they were.
        /// </summary>
        public TaskOverviewType TaskOverviewType
        {
            get
            {
                return taskOverviewType;
            }
            set
            {
                taskOverviewType = value;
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
        
        /// <summary>
        /// Network info (with Mandatory) and network (with NetworkStateId) of the task's current
        /// status; IsNetworkProcessed fills it and SetTask clears it.
        /// </summary>
        protected Tuple<MSatusTransactionNetworkInfo, INetwork> TaskStatusNetwork = null;

        /// <summary>
        /// Id of the package task last opened while this is the active task; kept in
        /// TempEntityStorage under TASK_EXECUTION/ACTUAL_TASK as well.
        /// </summary>
        public int ActualTask { get; set; }

        /// <summary>
        /// Builds the menu commands and wires each to its Pre/Back/Post handlers; which of them
        /// show is decided by SetMenusVisibilities once a task is set.
        /// </summary>
        public MLTaskDetailsViewModel()
        {
            // The collections and caches are created first: every form getter and SetTask lock on
            // UIForms and use these dictionaries.
            UIForms = new ObservableRangeCollection<MOT.ViewModel.Forms.Components.UIForm>();
            WebForms = new ObservableRangeCollection<WebForm>();
            _formDict = new Dictionary<int, List<MOT.ViewModel.Forms.Components.UIForm>>();
            _formCacheDict = new Dictionary<string, MOT.ViewModel.Forms.Components.UIForm>();
            _formListCacheDict = new Dictionary<string, List<MOT.ViewModel.Forms.Components.UIForm>>();
            FuncCallPropertyNotifications = new Set<String>();
            // Set on the field, so the property setter and its menu update do not run during
            // construction.
            taskOverviewType = TaskOverviewType.Undefined;
            TaskMaterialsList = new MOT.ViewModel.Task.Materials.TaskMaterialsList();
            TaskServicesList = new MOT.ViewModel.Task.Services.MLTaskServicesList();

            // Commands take a label followed by Pre, Back and Post handlers, any of which may be
            // null; Execute network has only a Back handler.
            MiExecuteNetwork = new MMenuCommand(MApplication.GuiTranslate("TaskDetails_ExecuteNetwork", "Execute network"), null, OnExecuteNetwork, null);
            MiRestartNetwork = new MMenuCommand(MApplication.GuiTranslate("TaskDetails_RestartNetwork", "Restart network"));
            // Restart network gets its handlers through Set, with the "Are you sure?" text first,
            // as Put in workbasket does below.
            MiRestartNetwork.Set(MApplication.Translate("Sure", "Are you sure?"), null, OnNetworkResetBackground, OnNetworkReset);
            MiAccept = new MMenuCommand(MApplication.GuiTranslate("TaskDetails_Accept", "Accept"), OnTaskAcceptPre, null, null);
            MiReject = new MMenuCommand(MApplication.GuiTranslate("TaskDetails_Reject", "Reject"), OnTaskRejectPre, null, null);
            MiStartTrip = new MMenuCommand(MApplication.GuiTranslate("TaskDetails_StartTrip", "Start trip"), OnTaskStartTripPre, null, null);
            MiStartWork = new MMenuCommand(MApplication.GuiTranslate("TaskDetails_StartWork", "Start work"), OnTaskStartWorkPre, null, null);
            MiStartRemoteWork = new MMenuCommand(MApplication.GuiTranslate("TaskDetails_StartRemoteWork", "Start remote work"), OnTaskStartRemoteWorkPre, null, null);
            MiInWorkReport = new MMenuCommand(MApplication.GuiTranslate("TaskDetails_InWorkReport", "In work report"), OnInWorkPre, null, null);
            MiComplete = new MMenuCommand(MApplication.GuiTranslate("TaskDetails_Complete", "Complete"), OnTaskCompletePre, OnTaskCompleteBack, null);
            MiCompleteActualLocation = new MMenuCommand(MApplication.GuiTranslate("TaskDetails_CompleteActualLocation", "Complete location"), OnTaskCompleteActialLocationPre, null, null);
            MiClose = new MMenuCommand(MApplication.GuiTranslate("TaskDetails_Close", "Close"), OnTaskClosePre, null, OnTaskClosePost);
            MiAddReport = new MMenuCommand(MApplication.GuiTranslate("TaskDetails_AddReport", "Add report"), OnAddReportPre, null, null);
            StartTripToHomeCommand = new MMenuCommand(MApplication.GuiTranslate("TaskDetails_StartTripToHome", "Start trip to home"), OnStartTripToHomePre, null, null);
            EndTripToHomeCommand = new MMenuCommand(MApplication.GuiTranslate("TaskDetails_EndTripToHome", "End trip to home"), OnEndTripToHomePre, null, null);
            // The four self-dispatch commands share one label but differ in handler;
            // SetMenusVisibilities shows each for its own overview type or rule.
            MiSelfDispatchScheduledTask = new MMenuCommand(MApplication.GuiTranslate("TaskDetails_SelfDispatch", "Start task"), OnSelfDispatchScheduledTaskPre, null, null);
            MiSelfDispatchWBTask = new MMenuCommand(MApplication.GuiTranslate("TaskDetails_SelfDispatch", "Start task"), OnSelfDispatchWorkBasketTaskPre, null, null);
            MiSelfDispatchPullTask = new MMenuCommand(MApplication.GuiTranslate("TaskDetails_SelfDispatch", "Start task"), OnSelfDispatchPullTaskPre, null, null);
            MiSelfDispatchSharedTask = new MMenuCommand(MApplication.GuiTranslate("TaskDetails_SelfDispatch", "Start task"), OnSelfDispatchSharedTaskPre, null, null);
            MiSelfDispatchFirstPlannedTask = new MMenuCommand(MApplication.GuiTranslate("TaskDetails_SelfDispatchFirstPlanned", "Start first planned task"), OnSelfDispatchFirstPlannedTaskPre, null, null);
            MiSetAppointment = new MMenuCommand(MApplication.GuiTranslate("TaskDetails_SetAppointment", "Set appointment"), OnSetTaskAppointmentPre, null, null);
            MiSetAppointmentAndAssign = new MMenuCommand(MApplication.GuiTranslate("TaskDetails_SetAppointmentAndAssign", "Set appointment and assign"), OnSetTaskAppointmentAndAssignPre, null, null);
            MiAppointmentBooking = new MMenuCommand(MApplication.GuiTranslate("TaskDetails_AppointmentBooking", "Appointment booking"), OnAppointmentBooking, null, null);
            MiForwardSe = new MMenuCommand(MApplication.GuiTranslate("TaskDetails_Forward", "Forward"), null, OnForwardSeBack, OnForwardSePost);
            MiSplitTask = new MMenuCommand(MApplication.GuiTranslate("TaskDetails_Split", "Split"), null, OnSplitTaskBack, OnSplitTaskPost);
            MiPutInWb = new MMenuCommand(MApplication.GuiTranslate("TaskDetails_PutInWb", "Put in workbasket"));
            MiPutInWb.Set(MApplication.Translate("Sure", "Are you sure?"), null, OnPutInWbBack, OnPutInWbPost);
            MiRestored = new MMenuCommand(MApplication.GuiTranslate("TaskDetails_Restored", "Restored"), OnTaskRestored, null, null);
            MiHold = new MMenuCommand(MApplication.GuiTranslate("TaskDetails_OnHold", "On hold"), OnTaskHoldPre, null, null);
            MiHoldInWorkbasket = new MMenuCommand(MApplication.GuiTranslate("TaskDetails_OnHoldInWorkbasket", "On hold in workbasket"), OnTaskHoldInWorkbasketPre, null, null);
            MiHoldAndSetAppointment = new MMenuCommand(MApplication.GuiTranslate("TaskDetails_OnHoldAndSetAppointment", "On hold and set appointment"), OnTaskHoldAndSetAppointmentPre, null, null);
            MiHoldAndSetAppointmentSlot = new MMenuCommand(MApplication.GuiTranslate("TaskDetails_OnHoldAndSetAppointmentSlot", "On hold and set appointment slot"), OnTaskHoldAndSetAppointmentSlotPre, null, null);
            MiSetCustomerPending = new MMenuCommand(MApplication.GuiTranslate("TaskDetails_CustomerPending", "Customer pending"), OnSetCustomerPendingPre, null, null);
            MiPark = new MMenuCommand(MApplication.GuiTranslate("TaskDetails_Park", "Park"), OnParkPre, null, null);
            MiUnpark = new MMenuCommand(MApplication.GuiTranslate("TaskDetails_Unpark", "Unpark"), OnUnparkPre, OnUnparkBack, null);
            MiRemoveFromWb = new MMenuCommand(MApplication.GuiTranslate("RemoveFromWb", "Return Task"), OnRemoveFromWb, null, null);
            // These commands get a label only and no handlers here; the base SetMenusVisibilities
            // only hides them.
            MiAcceptProjectTask = new MMenuCommand(MApplication.GuiTranslate("TaskDetails_AcceptProjectTask", "Accept project task"));
            MiStartProjectTask = new MMenuCommand(MApplication.GuiTranslate("TaskDetails_StartProjectTask", "Start project task"));
            MiSupportTask = new MMenuCommand(MApplication.GuiTranslate("TaskDetails_SupportTask", "Support task"));
            MiAddOnPosition = new MMenuCommand(MApplication.GuiTranslate("TaskDetails_AddOnPosition", "Add position"));
            MiEditPendingReport = new MMenuCommand(MApplication.GuiTranslate("TaskDetails_EditPendingReport", "Edit pending report"), OnEditPendingReportPre, null, null);
            MiRefuse = new MMenuCommand(MApplication.GuiTranslate("TaskDetails_Refuse", "Refuse"));
            MiEditDetails = new MMenuCommand(MApplication.GuiTranslate("TaskDetails_EditDetails", "Edit details"));

            // Only these RelayCommands are created here; the other command properties stay null
            // unless assigned elsewhere.
            CompleteActualLocationCommand = new RelayCommand(OnLocationCompletedPressed);
            OpenTaskDetailsCommand = new RelayCommand(OnOpenTaskDetails);
            OpenAttachmentsCommand = new RelayCommand(OnOpenAttachments);
            OpenTaskMaterialsCommand = new RelayCommand(OnOpenTaskMaterials);
            OpenTaskServicesCommand = new RelayCommand(OnOpenTaskServices);
            OpenTaskVisitsCommand = new RelayCommand(OnOpenTaskVisits);
            OpenTaskDeliveriesCommand = new RelayCommand(OnOpenTaskDeliveries);
            OpenReportHistory = new RelayCommand(OnOpenReportHistory);
            OpenTaskSubState = new RelayCommand(OnOpenTaskSubState);
        }

        /// <summary>
        /// Shows the given task: the form caches are dropped, the material and service lists are
        /// rebuilt from it, and menus and bound properties are refreshed. A null task (a view model
        /// whose task is given later) leaves the menus as they are.
        /// </summary>
        public virtual void SetTask(MTask t)
        {
            // Cleared under the same lock the form getters take, so no getter can add a form of
            // the old task while the caches are emptied.
            lock (UIForms)
            {
                UIForms.Clear();
                WebForms.Clear();
                _formDict.Clear();
                _formCacheDict.Clear();
                _formListCacheDict.Clear();
            }
            // Drops the previous task's network so IsNetworkProcessed looks up the new task's
            // network.
            TaskStatusNetwork = null;
            MTask = t;
            if (t != null)
            {
                // The material and service lists are updated in place, so view models already
                // holding them see the new task.
                TaskMaterialsList?.Update(t);
                TaskServicesList?.Update(t);
                if (MLApplication.MLInstance.UserGrants.CanREQUIRED_INSTRUMENTS_ENABLED(false))
                {
                    RequiredInstrumentsViewModel = new MOT.ViewModel.RequiredInstruments.MLRequiredInstrumentsViewModel(t);
                }
                // Only father (package) tasks get the locations and packet view model.
                if (t.IsFather)
                {
                    if (LocationsAndPacketDetailsVM == null)
                    {
                        LocationsAndPacketDetailsVM = new MLLocationsAndPacketDetailsVM(t, this);
                    }
                    else
                    {
                        LocationsAndPacketDetailsVM.Update(t);
                    }
                }
                // Runs after the lists and child view models are set, since the visibility checks
                // may read them.
                SetMenusVisibilities();
            }
            // Raised for a null task too, so bound pages clear their values.
            NotifyPropertiesChanged();
        }

        /// <summary>
        /// Marks the task with this id as the one being executed, as opening a package task does.
        /// </summary>
        public virtual void SetTaskId(int taskId)
        {
            // Written to TempEntityStorage before the property changes, so anything reacting to
            // the change can read the stored id.
            TempEntityStorage.Set(TASK_EXECUTION, ACTUAL_TASK, taskId);
            ActualTask = taskId;
            OnPropertyChanged(nameof(ActualTask));
        }

        /// <summary>
        /// Raises the change of every property the page shows, and of each form getter it has
        /// called (the keys recorded in FuncCallPropertyNotifications), whose caches are dropped
        /// first so the page reads them anew.
        /// </summary>
        protected virtual void NotifyPropertiesChanged()
        {
            List<string> calls;
            // The call strings are copied under the lock and raised after it is released, so
            // handlers that call the form getters on another thread are not blocked while
            // notifications run.
            lock (UIForms)
            {
                // Only the caches are dropped; UIForms is kept, so the next getter calls refill
                // the caches with the form objects already built.
                _formCacheDict.Clear();
                _formListCacheDict.Clear();
                calls = FuncCallPropertyNotifications.ToList();
            }
            OnPropertyChanged(nameof(MTask));
            OnPropertyChanged(nameof(StatusAndTime));
            OnPropertyChanged(nameof(RemainingScheduledTime));
            OnPropertyChanged(nameof(RemainingWorkTime));
            OnPropertyChanged(nameof(ResourceTripStatus));
            OnPropertyChanged(nameof(IsActiveInWorkTask));
            OnPropertyChanged(nameof(TaskContactsIndicator));
            OnPropertyChanged(nameof(CustomerApplianceIndicator));
            OnPropertyChanged(nameof(AttachmentsIndicator));
            OnPropertyChanged(nameof(OnDemandDocumentsIndicator));
            OnPropertyChanged(nameof(TaskMaterialsIndicator));
            OnPropertyChanged(nameof(TaskServicesIndicator));
            OnPropertyChanged(nameof(TaskNoticesIndicator));
            OnPropertyChanged(nameof(TaskVisitsIndicator));
            OnPropertyChanged(nameof(MaterialDemandsIndicator));
            OnPropertyChanged(nameof(MaterialDeliveriesIndicator));
            OnPropertyChanged(nameof(RequiredInstrumentsViewModel));
            OnPropertyChanged(nameof(LocationsAndPacketDetailsVM));
            // Each recorded call string, such as "GetFormByType(Report,End)", is raised as a
            // property name so the page evaluates that call again.
            foreach (string call in calls)
            {
                OnPropertyChanged(call);
            }
        }

        /// <summary>
        /// True when the task's network for its current status no longer holds the task: there is
        /// none, it is ignored or not mandatory, or it is completed.
        /// </summary>
        protected virtual bool IsNetworkProcessed()
        {
            // Read once: a storage event sets the task (and clears its network) from another thread.
            MTask task = MTask;
            // Without a task there is nothing to wait for, so it counts as processed.
            if (task == null)
            {
                return true;
            }
            // The network of the task's current status is looked up first: finding it is what
            // makes it the task's active network.
            var network = TaskStatusNetwork = MOT.Model.Network.NetworkPersistency.Instance.GetCurrentNetwork(task);
            if (!task.HasActiveNetwork)
            {
                return true;
            }
            // A missing network or one that is not mandatory never holds back status changes.
            if (network == null || !network.Item1.Mandatory)
            {
                return true;
            }
            // A mandatory network counts as processed only when it exists and its state is a
            // completed one; a missing network object gives false.
            return network.Item2 != null && MOT.Model.Network.NetworkPersistency.Instance.IsCompletedNetwork(network.Item2.NetworkStateId);
        }

        /// <summary>
        /// Asks the task workflow whether the task's current status has a transition to the
        /// destination status, such as InWork to Completed.
        /// </summary>
        protected bool ContainsTransition(int destination)
        {
            return MLApplication.MLInstance.MOTModel.TaskModel.TaskFSM.ContainsTransition(MTask.Status, destination);
        }

        /// <summary>
        /// On hold is offered where the workflow allows the task to go on hold and its network is
        /// processed.
        /// </summary>
        protected virtual bool IsOnHoldVisible()
        {
            return ContainsTransition(TaskStatus.OnHold.ToInt()) && IsNetworkProcessed();
        }

        /// <summary>
        /// Shows each menu command by the task's status (the workflow's transitions from it), the
        /// overview it was opened from and the user's grants; a read-only overview or no task
        /// shows none.
        /// </summary>
        protected virtual void SetMenusVisibilities()
        {
            MMenuCommand[] all = { MiExecuteNetwork, MiRestartNetwork, MiAccept, MiReject, MiStartTrip, MiStartWork, MiStartRemoteWork,
                MiInWorkReport, MiComplete, MiCompleteActualLocation, MiClose, MiAddReport, StartTripToHomeCommand, EndTripToHomeCommand,
                MiSelfDispatchScheduledTask, MiSelfDispatchWBTask, MiSelfDispatchPullTask, MiSelfDispatchSharedTask, MiSelfDispatchFirstPlannedTask,
                MiSetAppointment, MiSetAppointmentAndAssign, MiAppointmentBooking, MiForwardSe, MiSplitTask, MiPutInWb, MiRestored, MiHold,
                MiHoldInWorkbasket, MiHoldAndSetAppointment, MiHoldAndSetAppointmentSlot, MiSetCustomerPending, MiPark, MiUnpark, MiRemoveFromWb,
                MiAcceptProjectTask, MiStartProjectTask, MiSupportTask, MiAddOnPosition, MiEditPendingReport, MiRefuse, MiEditDetails };
            // Every command starts hidden and enabled, so nothing shown for an earlier task or
            // overview type remains.
            foreach (MMenuCommand mi in all)
            {
                mi.Visible = false;
                mi.IsEnabled = true;
            }
            // A read-only overview or no task leaves every command hidden.
            if (MTask == null || TaskOverviewType == TaskOverviewType.Readonly)
            {
                return;
            }

            MLUserGrants grants = MLApplication.MLInstance.UserGrants;
            // Looked up once here; the call also fills TaskStatusNetwork for the network handlers.
            bool networkProcessed = IsNetworkProcessed();
            // Set before the Pending check, so a pending overview shows only Edit pending report.
            MiEditPendingReport.Visible = IsEditPendingReportVisiblity();
            if (TaskOverviewType == TaskOverviewType.Pending)
            {
                return;
            }

            // Status changes are offered on the active task's overview; one opened without an
            // overview type (as after acknowledging) counts when it is the model's active task or
            // one of its children.
            MTask active = MLApplication.MLInstance.MOTModel.TaskModel.ActiveTask;
            bool isActiveTask = TaskOverviewType == TaskOverviewType.ActiveTask
                || (TaskOverviewType == TaskOverviewType.Undefined && active != null
                    && (active.Id == MTask.Id || (active.IsFather && active.Children.OrEmptyIfNull().Any(x => x.Id == MTask.Id))));
            // Execute network is offered while a mandatory network is unfinished; Restart network
            // is offered whenever the active task has a network.
            if (isActiveTask && MTask.HasActiveNetwork)
            {
                MiExecuteNetwork.Visible = !networkProcessed;
                MiRestartNetwork.Visible = true;
            }

            if (isActiveTask)
            {
                // Status changes wait for a mandatory network of the current status to be done.
                MiAccept.Visible = networkProcessed && ContainsTransition(TaskStatus.Accepted.ToInt());
                MiReject.Visible = networkProcessed && ContainsTransition(TaskStatus.Rejected.ToInt());
                MiStartTrip.Visible = networkProcessed && IsStartTripVisible();
                MiStartWork.Visible = networkProcessed && IsStartWorkVisible();
                // Start work can be shown but disabled: its visibility and its enabled state are
                // decided separately.
                MiStartWork.IsEnabled = IsResourceInWork();
                MiStartRemoteWork.Visible = networkProcessed && IsStartRemoteWorkVisible();
                MiStartRemoteWork.IsEnabled = IsResourceInWork();
                MiInWorkReport.Visible = networkProcessed && MTask.Status == TaskStatus.InWork.ToInt() && ContainsTransition(TaskStatus.InWork.ToInt());
                MiComplete.Visible = networkProcessed && ContainsTransition(TaskStatus.Completed.ToInt());
                MiComplete.IsEnabled = IsCompleteEnabled();
                MiCompleteActualLocation.Visible = networkProcessed && IsCompleteActualLocationVisible();
                MiClose.Visible = networkProcessed && IsCloseVisible();
                MiRestored.Visible = networkProcessed && ContainsTransition(TaskStatus.Restored.ToInt());
                bool onHold = IsOnHoldVisible();
                MiHold.Visible = onHold;
                MiHoldInWorkbasket.Visible = onHold && grants.CanWORKBASKET_ENABLED(false);
                MiHoldAndSetAppointment.Visible = onHold && grants.CanTASKAPPOINTMENT_AND_ONHOLD(false);
                MiHoldAndSetAppointmentSlot.Visible = onHold && grants.CanAPPOINTMENT_BOOKING(false);
                MiSetCustomerPending.Visible = networkProcessed && ContainsTransition(TaskStatus.CustomerPending.ToInt());
                // Park, Unpark and Add report do not wait for the network; their own checks
                // decide.
                MiPark.Visible = IsParkTaskAllowed(MTask);
                MiUnpark.Visible = IsUnparkTaskAllowed(MTask);
                MiAddReport.Visible = IsAddReportAllowed(MTask);
                MiSplitTask.Visible = grants.CanWB_FORWARD(false) && MTask.Status == TaskStatus.InWork.ToInt();
                MiPutInWb.Visible = grants.CanWB_RETURN_DISPO(false) && ContainsTransition(TaskStatus.OnHold.ToInt());
                bool tripToHome = grants.CanTRIP_TO_HOME_ENABLED(false);
                // Start trip to home needs the resource trip status None and End trip to home
                // needs the back-trip value; any other trip status shows neither.
                int tripStatus = MLApplication.MLInstance.ResourceModel.TripStatus;
                StartTripToHomeCommand.Visible = tripToHome && tripStatus == (int)ResourceTripStatusEnum.None;
                EndTripToHomeCommand.Visible = tripToHome && tripStatus == BackTripToHomeTripStatus;
            }

            // Starting a scheduled task needs its grant, the scheduled overview, and no active
            // task in the model.
            MiSelfDispatchScheduledTask.Visible = TaskOverviewType == TaskOverviewType.Scheduled && grants.CanENABLE_START_FUTURE_TASK(false)
                && MLApplication.MLInstance.MOTModel.TaskModel.ActiveTask == null;
            MiSelfDispatchFirstPlannedTask.Visible = TaskOverviewType == TaskOverviewType.Scheduled && grants.CanSTART_FIRST_PLANNED_TASK(false)
                && MLApplication.MLInstance.MOTModel.TaskModel.ActiveTask == null;
            MiSelfDispatchWBTask.Visible = TaskOverviewType == TaskOverviewType.Workbasket && IsSelfDispatchWorkaBasketAllowed();
            MiRemoveFromWb.Visible = TaskOverviewType == TaskOverviewType.Workbasket && grants.CanWB_RETURN_DISPO(false);
            MiForwardSe.Visible = TaskOverviewType == TaskOverviewType.Workbasket && grants.CanWB_FORWARD(false);
            MiSelfDispatchPullTask.Visible = TaskOverviewType == TaskOverviewType.Pulled && IsSelfDispatchForPullTaskAllowed();
            // Shared-task self-dispatch is not tied to an overview type; its own checks decide
            // visibility and enabled state.
            MiSelfDispatchSharedTask.Visible = IsSelfDispatchForSharedTaskAllowed();
            MiSelfDispatchSharedTask.IsEnabled = IsSelfDispatchForSharedTaskEnable();
            // The appointment commands follow grants and the task's own checks for every overview
            // type except Readonly and Pending.
            MiSetAppointment.Visible = grants.CanCAN_SET_TASKAPPOINTMENT(false) && IsSetTaskAppointmentAllowed(MTask);
            MiSetAppointmentAndAssign.Visible = grants.CanCAN_SET_TASKAPPOINTMENT_ASSIGN(false) && IsSetTaskAppointmentAssignAllowed(MTask);
            MiAppointmentBooking.Visible = grants.CanAPPOINTMENT_BOOKING(false) && IsSetTaskAppointmentAllowed(MTask);
            if (OpenChangeTaskDurationCommand != null)
            {
                OpenChangeTaskDurationCommand.IsVisible = IsChangeTaskDurationVisible();
            }
            // Applied last, after every visibility and enabled state is set.
            SetMenuStyle();
        }

        /// <summary>
        /// Opens the list of the optional reports of the task's current status (from and to the
        /// same status), as IsAddReportAllowed finds them.
        /// </summary>
        protected virtual EventResult OnAddReportPre(MEvent ev)
        {
            // The template list is found for the task's current status; the status is passed as
            // both source and target, so the reports change no status.
            List<MOT.Communication.Datatypes.Report.MReportTemplate> reports = MOT.Managers.ReportManager.GetReportsFromToCurrentStatus(MTask);
            var model = MLApplication.MLInstance.MLViewModelFactory.CreateChangeTaskStatusReportListViewModel(MTask, reports, MTask.Status, MTask.Status);
            XScreen screen = MLApplication.MLInstance.XViewFatory.CreateChangeTaskStatusReportListView(model);
            // Add report has no Back or Post handler, so opening this list is all the command
            // does.
            XApplication.Instance.NavigateTo(screen, NavigationType.Back);
            return EventResult.Canceled();
        }

        /// <summary>
        /// The details page gets this view model itself, so it shares the form caches and menus
        /// built here.
        /// </summary>
        protected virtual void OnOpenTaskDetails(object userData)
        {
            XScreen screen = MLApplication.MLInstance.XViewFatory.CreateTaskDetailsView(this);
            XApplication.Instance.NavigateTo(screen, NavigationType.Back);
        }

        protected virtual void OnOpenAttachments(object userData)
        {
            var model = new MOT.ViewModel.Attachment.MLAttachmentsViewModel(MTask);
            XScreen screen = MLApplication.MLInstance.XViewFatory.CreateTaskAttachmentsScreen(model);
            XApplication.Instance.NavigateTo(screen, NavigationType.Back);
        }

        /// <summary>
        /// The materials view model gets the same TaskMaterialsList, so TaskMaterialsIndicator
        /// counts what that screen shows.
        /// </summary>
        protected virtual void OnOpenTaskMaterials(object userData)
        {
            var model = MLApplication.MLInstance.MLViewModelFactory.CreateTaskMaterialsViewModel(MTask, TaskMaterialsList);
            XScreen screen = MLApplication.MLInstance.XViewFatory.CreateTaskMaterialsScreen(model);
            XApplication.Instance.NavigateTo(screen, NavigationType.Back);
        }

        /// <summary>
        /// The services view model gets the same TaskServicesList, matching TaskServicesIndicator.
        /// </summary>
        protected virtual void OnOpenTaskServices(object userData)
        {
            var model = new MOT.ViewModel.Task.Services.MLTaskServicesViewModel(MTask, TaskServicesList);
            XScreen screen = MLApplication.MLInstance.XViewFatory.CreateTaskServicesScreen(model);
            XApplication.Instance.NavigateTo(screen, NavigationType.Back);
        }

        protected virtual void OnOpenTaskVisits(object userData)
        {
            XScreen screen = MLApplication.MLInstance.XViewFatory.CreateTaskVisitsScreen(new MLTaskVisitsViewModel(MTask));
            XApplication.Instance.NavigateTo(screen, NavigationType.Back);
        }

        protected virtual void OnOpenTaskDeliveries(object userData)
        {
            XScreen screen = MLApplication.MLInstance.XViewFatory.CreateTaskDeliveriesScreen(new MLTaskDeliveriesViewModel(MTask));
            XApplication.Instance.NavigateTo(screen, NavigationType.Back);
        }

        /// <summary>
        /// The list type is the one set by SetIsTaskWorkAndListType, whose default is
        /// ReportListType.Default.
        /// </summary>
        protected virtual void OnOpenReportHistory(object userData)
        {
            var model = new MOT.ViewModel.ResourceCalendar.TaskWorkReportsListOverviewViewModel(MTask);
            XScreen screen = MLApplication.MLInstance.XViewFatory.CreateTaskWorkReportsListView(model, ReportListType);
            XApplication.Instance.NavigateTo(screen, NavigationType.Back);
        }
    }
}
