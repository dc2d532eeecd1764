/*
 * Lists the project task allocations held by ProjectTaskAllocManager, leaving out the one for the
 * active task, and offers Accept and Start for the selected one. The list is rebuilt on
 * construction, when the manager's collection changes and when a sorting is chosen. Rebuilds
 * triggered through the change handler keep the selection by id and recompute the menu commands.
 * Selecting an allocation loads its complete task in the background and opens the project task
 * overview. Start checks the resource calendar, then either starts at once with the minutes left
 * in the calendar or opens a dialog to pick the end time.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using EvviRel.AppBase;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using EvviRel.AppBase.Log;

using MOT.Communication.Datatypes.Task;

using MOT.Storage;
using MOT.Storage.OM;


namespace MOT.ViewModel.ProjectTaskList
{
    public class ProjectTaskListViewModel : XViewModel
    {
        public const String Stackmark = "MLProjectTaskList";

        /// <summary>
        /// Both menu commands start hidden; only SetMenuVisibilities shows them.
        /// </summary>
        protected MMenuCommand MiAccept = new MMenuCommand(MApplication.GuiTranslate("ProjectTaskList_Accept", "Accept"), null);
        protected MMenuCommand MiStart = new MMenuCommand(MApplication.GuiTranslate("ProjectTaskList_Start", "Start"), null);

        public ObservableRangeCollection<ProjectTaskAlloc> ProjectTasks { get; private set; }

        /// <summary>
        /// Static, so shared by every instance. Start from the menu passes its current value back
        /// into OnStartProjectTask, which stores it again. It starts false, so unless some caller
        /// passes true, menu Start begins at once without the dialog.
        /// </summary>
        private static Boolean _requiredEndTimeConfirmation;
        public ProjectTaskAlloc SelectedMProjectTaskAlloc { get; set; }

        public ProjectTaskInfoConverter ProjectTaskInfoConverter { get; set; }

        private string _sortingSelected;

        public string SortingSelected
        {
            get => _sortingSelected;

            set
            {
                _sortingSelected = value;

                // A non-empty value rebuilds the list through CallOnItemsSourceChanged, but only
                // once ProjectTasks exists.
                if (ProjectTasks != null && !_sortingSelected.IsNullOrEmpty())
                {
                    CallOnItemsSourceChanged();
                }
            }
        }

        /// <summary>
        /// Sends sorting down the same path as a manager change by calling the collection handler
        /// with null arguments.
        /// </summary>
        protected virtual void CallOnItemsSourceChanged()
        {
            OnProjectTasksChanged(null, null);
        }

        public ProjectTaskListViewModel()
        {
            ProjectTasks = new ObservableRangeCollection<ProjectTaskAlloc>();

            MiAccept.Visible = false;
            MiStart.Visible = false;

            // Each command asks for confirmation first, then calls its Pre handler.
            MiAccept.Set(MApplication.Translate("ProjectTaskListView_ConfirmAccept", "Accept the task?"),
                this.OnAcceptProjectTaskPre, null, null);
            MiStart.Set(MApplication.Translate("ProjectTaskListView_ConfirmStart", "Start the task?"),
                this.OnStartProjectTaskPre, null, null);

            // be informed, if loading of tasks changes
            MLApplication.MLInstance.ProjectTaskAllocManager.ProjectTasks.CollectionChanged += OnProjectTasksChanged;
            // The list shows the allocations held now; without this it stayed empty until the
            // manager's list changed after the screen was opened.
            BuildProjectTasks();
        }

        /**
         * load task in tasks list
         */
        public virtual void BuildProjectTasks()
        {
            // Rebuilds ProjectTasks from the manager's current list; the selection isn't touched
            // here.
            List<ProjectTaskAlloc> list = GetProjectTasks();
            UpdateProjectTask(list);
        }

        /**
         * build list of ProjectTaskAlloc  from MT.Task.MTask
         */
        protected List<ProjectTaskAlloc> GetProjectTasks()
        {
            MTask atask = MLApplication.MLInstance.MOTModel.TaskModel.ActiveTask;
            List<ProjectTaskAlloc> list = new List<ProjectTaskAlloc>();
            foreach (ProjectTaskAlloc mProjectTaskAlloc in MLApplication.MLInstance.ProjectTaskAllocManager.ProjectTasks)
            {
                // An allocation is skipped only when it belongs to the active task; with no active
                // task, all of them are listed.
                if (atask == null || atask.Id != mProjectTaskAlloc.TaskId)
                {
                    ProjectTaskAlloc mPtaCopy = EvviRel.AppBase.Utilities.Cloner.Clone(mProjectTaskAlloc);
                    // Task is attached here so UpdateProjectTask can convert it for display.
                    mPtaCopy.Task = MLApplication.MLInstance.MOTModel.TaskModel.FindTaskById(mProjectTaskAlloc.TaskId);
                    list.Add(mPtaCopy);
                }
            }
            return list;
        }

        /**
         * update project task list
         */
        protected void UpdateProjectTask(List<ProjectTaskAlloc> list)
        {
            // With a converter, each task is turned into TaskInfos and Task is cleared. When the
            // result isn't a ProjectTaskInfo, Task is kept and an error logged. Without a
            // converter, Task stays set.
            if (ProjectTaskInfoConverter != null)
            {
                foreach (ProjectTaskAlloc mPTA in list)
                {
                    // convert the task to ProjectTaskInfo for display
                    mPTA.TaskInfos = ProjectTaskInfoConverter.Convert(mPTA.Task) as ProjectTaskInfo;
                    if (mPTA.TaskInfos == null)
                    {
                        Logger.error("Somethings go wrong in casting...fixme!!");
                    }
                    else
                    {
                        mPTA.Task = null;
                    }
                }
            }

            // Replaces the whole contents of the bound collection at once.
            ProjectTasks.Set(list);
        }

        static public EventResult OnAcceptProjectTask(ProjectTaskAlloc selectedMProjectTaskAlloc)
        {
            // A null allocation returns Canceled; otherwise the manager accepts it by id and OK is
            // returned.
            if (selectedMProjectTaskAlloc == null)
            {
                return EventResult.Canceled();
            }
            // Do it
            MLApplication.MLInstance.ProjectTaskAllocManager.AcceptProjectTask(selectedMProjectTaskAlloc.Id);
            return EventResult.OK(null);
        }

        private EventResult OnAcceptProjectTaskPre(MEvent ev)
        {
            EventResult result = OnAcceptProjectTask(SelectedMProjectTaskAlloc);
            // After accepting, the list is rebuilt and the selection dropped, so
            // SetMenuVisibilities hides both commands.
            BuildProjectTasks();
            SelectedMProjectTaskAlloc = null;
            SetMenuVisibilities();

            return result;
        }

        /// <summary>
        /// Canceled is returned for a null allocation, a missing resource calendar, or a calendar
        /// whose end has passed (with a warning). Without confirmation the task starts for the
        /// minutes left until the calendar end, and the active task is opened. With confirmation,
        /// the ProjectTaskStart dialog lets the user pick the end. Both of these paths return null.
        /// </summary>
        static public EventResult OnStartProjectTask(ProjectTaskAlloc selectedMProjectTaskAlloc,
                                                        Boolean requiredEndTimeConfirmation)
        {
            if (selectedMProjectTaskAlloc == null)
            {
                return EventResult.Canceled();
            }
            if (MLApplication.MLInstance.ResourceModel.CurrentResourceCalendar == null)
            {
                return EventResult.Canceled();
            }
            if (MLApplication.MLInstance.ResourceModel.CurrentResourceCalendar.Period.EndTime < DateTime.Now)
            {
                EvviRel.AppBase.MApplication.Instance
                    .ShowMessage(MApplication.Translate("Warning", "Warning"),
                        MApplication.Translate("CurrentResourseCalendar_ended",
                            "Sorry current resource calendar is ended, task not startable"));
                return EvviRel.AppBase.EventResult.Canceled();
            }

            _requiredEndTimeConfirmation = requiredEndTimeConfirmation;
            // Do it
            if (!_requiredEndTimeConfirmation)
            {
                DateTime? endTime = MLApplication.MLInstance.ResourceModel.CurrentResourceCalendar.Period.EndTime;

                // The cast truncates: with 2 h 30 min 40 s left, TotalMinutes is about 150.67 and
                // 150 minutes are allocated.
                int allocMinutes = (int)(endTime - DateTime.Now).Value.TotalMinutes;
                MLApplication.MLInstance.ProjectTaskAllocManager.StartProjectTask(selectedMProjectTaskAlloc.Id, allocMinutes);
                MLApplication.MLInstance.OpenActiveTask(null);
            }
            else
            {
                ProjectTaskStartViewModel viewModel = new ProjectTaskStartViewModel(selectedMProjectTaskAlloc);
                EvviRel.AppBase.WebView.WebViewHandler mWebViewHandler = new EvviRel.AppBase.WebView.WebViewHandler(viewModel);
                XDialog dialog = new XDialog(MLApplication.MLInstance.XViewFatory.CreateWebViewDialogProxy(
                        "/task/ProjectTaskStart.html", viewModel, mWebViewHandler),
                    viewModel);
                XApplication.Instance.NavigateToDialog(dialog, viewModel);
            }
            return null;
        }

        private EventResult OnStartProjectTaskPre(MEvent ev)
        {
            EventResult result = OnStartProjectTask(SelectedMProjectTaskAlloc, _requiredEndTimeConfirmation);
            return result;
        }

        /// <summary>
        /// Back on the list (from the selected task's overview) Accept and Start follow what holds
        /// now: they were set when the list was last rebuilt, which opening the overview causes
        /// while it reloads the task.
        /// </summary>
        public override void Activated(XScreen screen, ActivationDirection direction)
        {
            base.Activated(screen, direction);
            if (direction == ActivationDirection.Back)
            {
                // Only a return to this screen refreshes the commands; other activations leave
                // them as they are.
                SetMenuVisibilities();
            }
        }

        public override void AssignMenuCommands(XScreen xcs)
        {
            xcs.AddMenuElement(MiAccept);
            xcs.AddMenuElement(MiStart);
        }

        public void SetSelectedProjectTaskById(int id)
        {
            // Matched by Id among the listed allocations. An unknown id leaves the selection null,
            // so no overview opens and both commands are hidden.
            SelectedMProjectTaskAlloc = ProjectTasks.FirstOrDefault(x => x.Id == id);
            UpdateProjectTaskScreen();

            SetMenuVisibilities();
        }

        /// <summary>
        /// Accept also needs the manager to call the allocation acceptable and the resource to be
        /// in work.
        /// </summary>
        static public Boolean IsAcceptVisible(ProjectTaskAlloc selectedMProjectTaskAlloc)
        {
            // Handle enabling/disabling
            return selectedMProjectTaskAlloc != null
                && MLApplication.MLInstance.ProjectTaskAllocManager.IsAcceptable(selectedMProjectTaskAlloc)
                && MLApplication.MLInstance.ResourceModel.IsInWork();
        }

        static public Boolean IsStartVisible(ProjectTaskAlloc selectedMProjectTaskAlloc)
        {
            // Handle enabling/disabling
            return selectedMProjectTaskAlloc != null;
        }

        /// <summary>
        /// Start also needs a resource calendar, a startable allocation and no active task.
        /// </summary>
        static public Boolean IsStartEnabled(ProjectTaskAlloc selectedMProjectTaskAlloc)
        {
            // Handle enabling/disabling
            return (selectedMProjectTaskAlloc != null)
                && (MLApplication.MLInstance.ResourceModel.CurrentResourceCalendar != null)
                && MLApplication.MLInstance.ProjectTaskAllocManager.IsStartable(selectedMProjectTaskAlloc)
                && (MLApplication.MLInstance.MOTModel.TaskModel.ActiveTask == null);
        }

        protected void SetMenuVisibilities()
        {
            // Visible and enabled are tied together, and Start uses the enabled test for both.
            MiAccept.Visible = MiAccept.IsEnabled = IsAcceptVisible(SelectedMProjectTaskAlloc);
            MiStart.Visible = MiStart.IsEnabled = IsStartEnabled(SelectedMProjectTaskAlloc);
        }

        void OnProjectTasksChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Deferred through PostponeExecuteInUI; sorting reaches this same code with null
            // arguments.
            MApplication.Instance.PostponeExecuteInUI(() =>
            {
                BuildProjectTasks();

                // The selected allocation stays selected where it is still listed: opening its
                // overview reloads the list (the task's storage event), which dropped the
                // selection and with it Accept and Start.
                var selectedId = SelectedMProjectTaskAlloc?.Id;
                // The selection is looked up again by Id in the rebuilt list. For example, a
                // selected id of 7 stays selected if 7 is still listed; otherwise the selection
                // becomes null.
                SelectedMProjectTaskAlloc = selectedId == null ? null : ProjectTasks.FirstOrDefault(x => x.Id == selectedId);
                SetMenuVisibilities();
            }, null);
        }

        private void UpdateProjectTaskScreen()
        {
            // Do it
            // The selection is taken now: the list may be rebuilt (and the selection replaced)
            // before the background step runs, which then read a null selection.
            var selected = SelectedMProjectTaskAlloc;
            // A null selection opens nothing.
            if (selected == null)
            {
                return;
            }

            MLApplication.MLInstance.Platform.ExecuteEvent(new MEventHandler()
            {
                OnEventBackground = (ev, result) => EventResult.OK(MLApplication.MLInstance
                    .MOTModel.TaskModel.RetrieveCompleteTask(selected.TaskId,
                        selected.Task?.Hid ?? MLApplication.MLInstance.MOTModel.TaskModel.FindTaskById(selected.TaskId)?.Hid, true, false)),

                OnEventPost = (ev, result) =>
                {
                    var mtask = (result.ResultValue) as MTask;
                    // The stack goes back to Stackmark before the overview is pushed.
                    XApplication.Instance.BackToPreviousMarker(Stackmark, false, null, true);

                    var viewmodel = MLApplication.MLInstance.MLViewModelFactory.CreateTaskDetailsViewModel(mtask);
                    var screen = MLApplication.MLInstance.XViewFatory.CreateProjectTaskOverviewView(viewmodel);
                    XApplication.Instance.NavigateTo(screen, NavigationType.Back);
                }
            }, null);
        }
    }
}
