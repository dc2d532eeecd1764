/*
 * Lists up to 100 service masters not yet performed for a task, reloaded on construction and on
 * every filter change, and turns the user's choice into performed services on Ok. In single mode
 * one tapped master is wrapped in a PerformedService; in multiple mode each tap toggles an id in a
 * checked set. The Ok background step creates a service for each chosen master and also stores it
 * against the task unless preventive mode is on or there is no task, returning the list as the
 * result. The post step raises NewServiceAdded with that list or, with no subscriber, goes back a
 * screen. Cancel goes back and cancels.
 */
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes.Task;
using MOT.Storage;
using MOT.Storage.OM;
using System;
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase;
using EvviRel.AppBase.Utils;

namespace MOT.ViewModel.Task.Services
{
    public class MLTaskServicesAddPerformedViewModel : XViewModel
    {
        public static readonly string Stackmark = "AddTaskServiceMaster";

        /// <summary>
        /// Checked ids for multiple mode; CheckedServicesIds exposes this same field, so replacing
        /// it through the setter changes what OnOkCommandBack iterates.
        /// </summary>
        private ObservableRangeCollection<int> multipleSelectionNotPerformedServiceIds = new ObservableRangeCollection<int>();

        public ObservableRangeCollection<int> CheckedServicesIds
        {
            get { return multipleSelectionNotPerformedServiceIds; }
            set { multipleSelectionNotPerformedServiceIds = value; }
        }
        protected MTask _task;

        /// <summary>
        /// Starts at 1 and is applied to every service created on Ok, in single and multiple mode
        /// alike.
        /// </summary>
        private int _quantity = 1;

        private PerformedService _selectedNotPerformedService = null;

        protected MMenuCommand _okCommand;
        private MMenuCommand _cancelCommand;

        private ObservableRangeCollection<ServiceMaster> _notPerformedServices =
            new ObservableRangeCollection<ServiceMaster>();


        private string _searchFilter;

        private bool _isPreventiveMode = false;

        public bool IsPreventiveMode
        {
            get { return _isPreventiveMode; }
            set { SetProperty(ref _isPreventiveMode, value); }
        }


        public event EventHandler<ServiceAddArgs> NewServiceAdded;

        public bool RemoteSearchAllowed { get; private set; }
        public bool MultipleSelectionAllowed { get; set; }

        public Action<PerformedService> OnPerformedServiceCreated { get; set; }

        public MLTaskServicesAddPerformedViewModel(MTask task)
        {
            // True only when the parameter is exactly the string "1"; any other value, or none,
            // gives false.
            RemoteSearchAllowed = "1".Equals(ParametersStorage.Instance.Get("SYNC_FILTERED_CACHE"));

            // The three handlers run as pre-check, background work and post step.
            _okCommand = new MMenuCommand(MApplication.GuiTranslate("Ok"),OnOkCommandPre, OnOkCommandBack, OnOkCommandPost);
            _cancelCommand = new MMenuCommand(MApplication.GuiTranslate("Cancel"), ev =>
            {
                XApplication.Instance.BackToPreviousScreen();
                return EventResult.Canceled();
            }, null, null);

            _task = task;
            // Runs with SearchFilter still null and reads _task.Id, which is why _task is assigned
            // just before; a null task fails here.
            UpdateFilteredResult();
        }

        protected virtual EventResult OnOkCommandPre(MEvent ev)
        {
            return EventResult.OK(null);
        }

        public string SearchFilter
        {
            get { return _searchFilter; }
            set
            {
                // The list is reloaded after every assignment, even when the value did not change.
                SetProperty(ref _searchFilter, value);
                UpdateFilteredResult();
            }
        }

        public ObservableRangeCollection<ServiceMaster> NotPerformedServices
        {
            get { return _notPerformedServices; }
            private set { SetProperty(ref _notPerformedServices, value); }
        }

        public PerformedService SelectedNotPerformedService
        {
            get { return _selectedNotPerformedService; }
            set
            {
                SetProperty(ref _selectedNotPerformedService, value);
            }
        }

        public int Quantity
        {
            get { return _quantity; }
            set { SetProperty(ref _quantity, value);}
        }

        public override void AssignMenuCommands(XScreen xcs)
        {
            xcs.AddMenuElement(_okCommand);
            xcs.AddMenuElement(_cancelCommand);
        }

        public virtual void SetSelectedNotPerformedServiceId(int svcId)
        {
            if (!MultipleSelectionAllowed)
            {
                // SingleOrDefault throws if two masters share the id; an id not in the list still
                // yields a PerformedService, built from a null master, rather than a null
                // selection.
                SelectedNotPerformedService = new PerformedService(NotPerformedServices.SingleOrDefault(inv => inv.Id == svcId));
            }
            else
            {
                // Toggle: tapping id 7 once adds it, tapping it again removes it, and RemoveAll
                // also clears any duplicates.
                if (CheckedServicesIds.IndexOf(svcId) >= 0)
                {
                    CheckedServicesIds.RemoveAll(x => x == svcId);
                }
                else
                {
                    CheckedServicesIds.Add(svcId);
                }
            }
        }

        protected virtual EventResult OnOkCommandBack(MEvent ev, EventResult param)
        {
            List<PerformedService> result = new List<PerformedService>();

            if (!MultipleSelectionAllowed)
            {
                if (_selectedNotPerformedService == null)
                {
                    string titel = MApplication.Translate("TaskServicesAdd_SelectMatTitle", "Invalid Selection");
                    var text = MApplication.Translate("TaskServicesAdd_SelectMatMessage", "Confirm a service after selected it");
                    MApplication.Instance.ShowMessage(titel, text, MessageType.Info);
                    return null;
                }

                // a preventive task service has no taskid because there is no task
                PerformedService taskSvc;
                // With a task and preventive mode off, the service is created and stored under the
                // task; otherwise it is only created.
                if (_task != null && IsPreventiveMode == false)
                    taskSvc = RegisterTaskServiceMasterInTask(SelectedNotPerformedService.ServiceMaster);
                else
                    taskSvc = CreateTaskServiceMaster(SelectedNotPerformedService.ServiceMaster);

                result.Add(taskSvc);
            }
            else
            {
                if (!multipleSelectionNotPerformedServiceIds.Any())
                {
                    string titel = MApplication.Translate("TaskServicesAdd_SelectMatTitle", "Invalid Selection");
                    var text = MApplication.Translate("TaskServicesAdd_SelectMatMessage", "Confirm a service after selected it");
                    MApplication.Instance.ShowMessage(titel, text, MessageType.Info);
                    return null;
                }

                foreach (var invId in multipleSelectionNotPerformedServiceIds)
                {
                    PerformedService taskSvc = null;

                    // Checked ids no longer in the current filtered list are skipped silently, so
                    // an id hidden by a later search produces no service.
                    ServiceMaster serviceMaster = NotPerformedServices.SingleOrDefault(inv => inv.Id == invId);
                    if (serviceMaster != null)
                    {
                        // a preventive task service has no taskid because there is no task
                        if (_task != null && IsPreventiveMode == false)
                            taskSvc = RegisterTaskServiceMasterInTask(serviceMaster);
                        else
                            taskSvc = CreateTaskServiceMaster(serviceMaster);

                        result.Add(taskSvc);
                    }
                }
            }
            // The result holds one service per matched id, in the order the ids were checked.
            return EventResult.OK(result);
        }


        protected virtual PerformedService CreateTaskServiceMaster(ServiceMaster serviceMaster)
        {
            // _task.Id is read without a null check, so this path needs a task even in preventive
            // mode. The quantity passed is the Quantity property.
            var taskSvc = TaskServiceStorage.Instance.CreatePerformedService(_task.Id, serviceMaster, Quantity);
          
            // Fires once per created service, including the ones RegisterTaskServiceMasterInTask
            // later stores.
            OnPerformedServiceCreated?.Invoke(taskSvc);

            return taskSvc;
        }

        protected virtual PerformedService RegisterTaskServiceMasterInTask(ServiceMaster serviceMaster)
        {
            // The creation callback has already fired before Quantity and TaskId are set again
            // here and Store persists the service.
            var taskSvc = CreateTaskServiceMaster(serviceMaster);

            taskSvc.Quantity = Quantity;
            taskSvc.TaskId = _task.Id;
            TaskServiceStorage.Instance.Store(taskSvc);

            return taskSvc;
        }

        protected virtual void OnOkCommandPost(MEvent ev, EventResult param)
        {
            if (NewServiceAdded != null)
            {
                // With a subscriber, this step does not navigate; the handler decides, and
                // MLTaskServicesViewModel's handler goes back itself.
                NewServiceAdded(this, new ServiceAddArgs() { Services = param.ResultValue as List<PerformedService> });
            }
            else
            {
                XApplication.Instance.BackToPreviousScreen();
            }
        }


        protected virtual void UpdateFilteredResult()
        {
            // Takes at most 100 matches, then sorts them by Key with string.Compare, which puts
            // null keys first. ReplaceRange refills the existing collection, so bindings keep the
            // same instance.
            List<ServiceMaster> items = TaskServiceStorage.Instance.GetNotPerformedServices(_task.Id, SearchFilter, 100).ToList();
            items.Sort((x, y) => string.Compare(x.Key, y.Key));
            NotPerformedServices.ReplaceRange(items);
        }
    }
}
