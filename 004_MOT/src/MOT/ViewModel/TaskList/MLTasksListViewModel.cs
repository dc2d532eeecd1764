/*
 * Builds the grouped data behind a task list screen for a single list type. The constructor picks
 * a title and a flat task collection: the model's shared collection for scheduled, closed,
 * pending-report and workbasket lists, and a fresh one for the others. It also subscribes to
 * storage and collection-change events. RebuildData fills the grouped ItemsSource in a way that
 * depends on the type: plannable, pulled, task-work and custom lists load through ExecuteEvent
 * handlers with a background step and a post step, while the other types are grouped by day in
 * place. The rebuild paths all hand their groups to UpdateItemSource, which turns tasks into task
 * infos. Selecting a task opens its details screen, first fetching the complete task when only a
 * partial one is held, and a self-dispatch from the pulled list starts a timer that opens the task
 * once it becomes active.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using ch.evvirel.mlogistics.core;
using EvviRel.AppBase;
using EvviRel.AppBase.Communication;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utilities;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using MOT.Communication;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Lov;
using MOT.Communication.Datatypes.Sync;
using MOT.Communication.Datatypes.Task;
using MOT.Managers;
using MOT.Model;
using MOT.Sql.task;
using MOT.Synchronization;
using MOT.Sql.task.sync;
using MOT.ViewModel.Task;
using MLog = EvviRel.AppBase.Log;
using Timer = EvviRel.AppBase.Utilities.Timer;

namespace MOT.ViewModel.TaskList
{
    /// <summary>
    /// View model for one task list. The list type given to the constructor decides the source
    /// collection, the title, the rebuild path and the overview mode handed to the details screen.
    /// </summary>
    public class MLTasksListViewModel : XViewModel
    {
        /// <summary>
        /// Marker passed to BackToPreviousMarker in TaskListSelectionChanged when the selection is
        /// cleared.
        /// </summary>
        public const string Stackmark = "MLTaskList";
        public const string Html = "/task/TaskList.html";
        protected string _sortingSelected;

        /// <summary>
        /// While set, this task's PropertyChanged is wired to OnTaskUpdated. SetCurrentSelectedTask
        /// moves that subscription whenever the selection changes.
        /// </summary>
        private MTask _currentSelectedTask;
        /// <summary>
        /// Grouped data shown by the view. UpdateItemSource replaces its whole contents through
        /// Set, and OnStorageEventNotification edits it in place for plannable lists.
        /// </summary>
        private ObservableRangeCollection<TaskListGrouping> _itemsSource;
        /// <summary>
        /// Flat task collection behind the groups. For scheduled, closed, pending-report and
        /// workbasket lists it is the model's own collection. The other types own a collection that
        /// their rebuild path clears and refills.
        /// </summary>
        private ObservableRangeCollection<MTask> _viewListItemSource;
        public MLTaskListType TaskListType { get; set; }
        /// <summary>
        /// Only filled for plannable lists: the sort codes from the list of values, with a blank
        /// "-" entry first.
        /// </summary>
        public List<MLOVEntry> SortingList { get; set; }

        public string SortingSelected
        {
            get { return _sortingSelected; }
            // Setting a non-empty code rebuilds the list, but only once ItemsSource exists.
            // Setting null or an empty string just stores the value and leaves the current groups
            // as they are.
            set
            {
                _sortingSelected = value;
                if (ItemsSource != null && !value.IsNullOrEmpty())
                {
                    CallOnItemsSourceChanged();
                }

            }
        }

        /// <summary>
        /// Plannable lists call RebuildData directly. The other types go through the virtual
        /// OnItemsSourceChanged with null arguments, which by default also ends in RebuildData.
        /// </summary>
        protected virtual void CallOnItemsSourceChanged()
        {
            if (this.TaskListType == MLTaskListType.Plannable)
            {
                RebuildData();
            }
            else
            {
                OnItemsSourceChanged(null, null);
            }
        }
        //Property

        public TaskInfoConverter TaskInfoConverter { get; set; }

        //public

        public virtual List<MTask> GetCustomTasks(string ordering)
        {
            // Used only by custom lists, from RebuildData's background step, with SortingSelected
            // as the argument. The base returns no tasks, and a null or empty result leaves the
            // custom list with no groups.
            return new List<MTask>();
        }

        /// <summary>
        /// This first timer is never started. OnSelfDispatchDone replaces it before any polling
        /// begins, and Dispose stops whichever instance is current.
        /// </summary>
        private Timer selfDispatchedActiveTaskTimer = new Timer(1000);

        public MLTasksListViewModel(MLTaskListType taskListType)
        {
            MLog.Logger.info($"{this}: Creating Task List with type: {taskListType.Type} and SubType: {taskListType.SubType}");
            // The order matters here: ItemsSource is only created after the switch. Because of
            // that, the SortingSelected = null assignment for plannable lists cannot start a
            // rebuild while the object is still being built.
            TaskListType = taskListType;

            ViewListTitle = "";
            // Subscribes to the model's storage events. Dispose removes this handler; until then
            // the model keeps a reference to this view model.
            MLApplication.MLInstance.MOTModel.TaskModel.StorageEventNotification += OnStorageEventNotification;
            ViewListItemSource = new ObservableRangeCollection<MTask>();
            switch (taskListType)
            {
                case MLTaskListType.Plannable:
                    ViewListTitle = MApplication.Translate("MLTaskList_Title_Plannable", "Plannable Tasks");
                    SortingList = MLApplication.MLInstance.LOVManager.GetLov("TASKLIST", "SORT_PLANNING", new LovParameters());
                    // The blank code "" at index 0 lets the user pick "no sorting". With that
                    // code, LoadPlannableTaskBack returns a single empty group.
                    SortingList.Insert(0, new MLOVEntry { Code = "", Text = "-" });
                    SortingSelected = null;
                    break;

                case MLTaskListType.WorkBasket:
                    // ManageWorkbasketTasks sets the title and the source itself, and also
                    // attaches OnItemsSourceChanged to WorkBasketTasks directly.
                    ManageWorkbasketTasks();
                    break;
                case MLTaskListType.Scheduled:
                    ViewListTitle = MApplication.Translate("MLTaskList_Title_Scheduled", "Scheduled Tasks");
                    // Scheduled lists show the model's own collection, so a change there reaches
                    // OnItemsSourceChanged through the subscription made below.
                    ViewListItemSource = MLApplication.MLInstance.MOTModel.TaskModel.ScheduledTasks;
                    break;

                case MLTaskListType.Closed:
                    ViewListTitle = MApplication.Translate("MLTaskList_Title_Closed", "Closed Tasks");
                    ViewListItemSource =
                        MLApplication.MLInstance.MOTModel.TaskModel.ClosedTasks;
                    break;

                case MLTaskListType.Pulled:
                    ViewListTitle = MApplication.Translate("MLTaskList_Title_Pulled", "Pulled Tasks");
                    // Pulled and task-work lists start empty. LoadTasks fills them on each
                    // rebuild, and they get no CollectionChanged subscription.
                    ViewListItemSource = new ObservableRangeCollection<MTask>();
                    break;

                case MLTaskListType.TaskWorks:
                    ViewListTitle = MApplication.Translate("MLTaskList_Title_TaskWorks", "Task Works");
                    ViewListItemSource = new ObservableRangeCollection<MTask>();
                    break;
                case MLTaskListType.PendingReportTask:
                    ViewListTitle = MApplication.Translate("MLTaskList_Title_PendingReportTask", "Pending Report Tasks");
                    ViewListItemSource = MLApplication.MLInstance.MOTModel.TaskModel.PendingReportTasks;
                    break;
                // Custom and any other type keep the empty collection created before the switch.
                default:
                    break;
            }
            ItemsSource = new ObservableRangeCollection<TaskListGrouping>();

            RegisterOnViewListItemSourceCollectionChanged(taskListType);
        }

        /// <summary>
        /// Plannable, task-work and pulled lists are excluded because their post steps Clear and
        /// AddRange ViewListItemSource themselves. A subscription here would turn every refill into
        /// a further RebuildData.
        /// </summary>
        protected virtual void RegisterOnViewListItemSourceCollectionChanged(MLTaskListType taskListType)
        {
            if (taskListType != MLTaskListType.Plannable && taskListType != MLTaskListType.TaskWorks
                && taskListType != MLTaskListType.Pulled)
            {
                if(ViewListItemSource!=null)
                    ViewListItemSource.CollectionChanged += OnItemsSourceChanged;
            }
        }

        /// <summary>
        /// Besides the title and source, adds a direct subscription on WorkBasketTasks. Dispose
        /// removes it separately for workbasket lists.
        /// </summary>
        protected virtual void ManageWorkbasketTasks()
        {
            ViewListTitle = MApplication.Translate("MLTaskList_Title_Workbasket", "Workbasket Tasks");;
            ViewListItemSource = MLApplication.MLInstance.MOTModel.TaskModel.WorkBasketTasks;
            MLApplication.MLInstance.MOTModel.TaskModel.WorkBasketTasks.CollectionChanged += OnItemsSourceChanged;
        }

        /// <summary>
        /// For plannable lists, removes from every group the task infos whose FieldMap "Id" value,
        /// parsed as an int, is listed in e.TaskId, then raises a change notification. For example,
        /// TaskId {12, 40} drops the infos with Id "12" and "40". A missing "Id" key or an
        /// unparsable value makes the handler log and stop, which may leave some groups already
        /// trimmed. The other list types only raise the notification.
        /// </summary>
        private void OnStorageEventNotification(object sender, TaskStorageEvent e)
        {
            if (TaskListType == MLTaskListType.Plannable)
            {
                try
                {
                    int[] tid = e.TaskId;
                    foreach (TaskListGrouping group in ItemsSource)
                    {
                        group.TaskInfos.RemoveAll(x => tid.Contains(int.Parse(x.FieldMap["Id"].ToString())));
                    }
                    ItemsSource.NotifyCollectionChanged();
                }
                catch (Exception)
                {
                    MLog.Logger.info("Problem removing updated task form plannable list.");
                }
            }
            else
            {
                ItemsSource.NotifyCollectionChanged();
            }
        }


        /// <summary>
        /// Detaches every handler this class attached: storage events, the source collection, the
        /// extra workbasket subscription, the selected task and the self-dispatch timer. Setting
        /// ViewListItemSource to null makes later background steps, such as the custom and
        /// plannable ones, return early.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            MLApplication.MLInstance.MOTModel.TaskModel.StorageEventNotification -= OnStorageEventNotification;
            if (ViewListItemSource != null)
                ViewListItemSource.CollectionChanged -= OnItemsSourceChanged;
            if (TaskListType == MLTaskListType.WorkBasket)
                MLApplication.MLInstance.MOTModel.TaskModel.WorkBasketTasks.CollectionChanged -= OnItemsSourceChanged;
            ViewListItemSource = null;
            if(CurrentSelectedTask!=null)           
                CurrentSelectedTask.PropertyChanged -= OnTaskUpdated;

            if (selfDispatchedActiveTaskTimer != null) {
                selfDispatchedActiveTaskTimer.Stop();
                selfDispatchedActiveTaskTimer.Tick -= OnSelfDispatchedTaskCheck;
            }
        }

        /// <summary>
        /// Gives the day key used by GroupingAndSortingTasks, through
        /// DateTimeUtils.RoundToBeginOfDay. Scheduled lists use the start of the resource calendar
        /// period, closed lists use TimeInfo.LeaveField, and task-work lists use the first visit's
        /// LeaveField. Workbasket lists delegate to TaskDateTimeOrderingWorkbasket. Any other type,
        /// or any missing value, gives null, and the grouping step turns null into new DateTime(0).
        /// </summary>
        protected virtual DateTime? TaskDateTimeOrdering(MTask task)
        {

            switch (TaskListType)
            {
                case MLTaskListType.Scheduled:
                    if (task.ScheduleInfo != null && task.ScheduleInfo.ResourceCalendar != null &&
                        task.ScheduleInfo.ResourceCalendar.Period != null)
                        return DateTimeUtils.RoundToBeginOfDay(task.ScheduleInfo.ResourceCalendar.Period.StartTime.Value);
                    else
                        return null;
                case MLTaskListType.WorkBasket:
                    return TaskDateTimeOrderingWorkbasket(task);
                case MLTaskListType.Closed:
                    if (task.TimeInfo != null)
                    {
                        if (task.TimeInfo.LeaveField != null)
                            return DateTimeUtils.RoundToBeginOfDay(task.TimeInfo.LeaveField.Value);
                        else
                            return null;
                    }
                    else
                        return null;
                case MLTaskListType.TaskWorks:
                    // Tasks built by fromQueryResultToMTask from work-task rows carry exactly one
                    // visit, so index 0 is that row's visit.
                    if (task.TaskVisits != null && task.TaskVisits.Any())
                    {
                        if (task.TaskVisits[0].LeaveField != null)
                            return DateTimeUtils.RoundToBeginOfDay(task.TaskVisits[0].LeaveField.Value);
                        else
                            return null;
                    }
                    else
                        return null;
            }
            return null;
        }

        /// <summary>
        /// Only a task with AppointmentDone and a PlanDt gets a day key. All other workbasket tasks
        /// fall into the shared DateTime(0) group.
        /// </summary>
        protected virtual DateTime? TaskDateTimeOrderingWorkbasket(MTask task)
        {
            if (task.AppointmentDone)
            {
                if (task.PlanDt != null)
                    return DateTimeUtils.RoundToBeginOfDay(task.PlanDt.Value);
                else
                    return null;
            }
            return null;
        }



        //
        //Property
        //


        public string ViewListTitle { get; protected set; }


        public ObservableRangeCollection<MTask> ViewListItemSource
        {
            get { return _viewListItemSource; }
            protected set { _viewListItemSource = value; }
        }

        public ObservableRangeCollection<TaskListGrouping> ItemsSource
        {
            get { return _itemsSource; }
            protected set { _itemsSource = value; }
        }

        /// <summary>
        /// Only writes a log line; it loads nothing.
        /// </summary>
        public void OnLoadNHoursTasks()
        {
            MLog.Logger.info("Loading NHours tasks...");
        }



        //
        // methods
        //

        protected virtual void OnItemsSourceChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The sender and event args are ignored: any change to the source collection leads to
            // a full rebuild.
            RebuildData();
        }

        /// <summary>
        /// Dispatches the rebuild by list type. The custom, plannable, pulled and task-work paths
        /// finish later, in ExecuteEvent post steps. The workbasket path and the default path group
        /// synchronously and publish before they return.
        /// </summary>
        public virtual void RebuildData()
        {
            var defgrps = new List<TaskListGrouping>();

            switch (TaskListType)
            {
                case MLTaskListType.Custom:
                    // The log text mentions CustomTasks, but the check is on SortingSelected. A
                    // null code leaves ItemsSource unchanged.
                    if (SortingSelected == null)
                    {
                        MLog.Logger.error("MLTaskListType.Custom but CustomTasks is null!! ");
                        return;
                    }
                    // No pre step. The first lambda clears and refills ViewListItemSource and
                    // fills defgrps, and the second one publishes the groups through
                    // UpdateItemSource.
                    MLApplication.MLInstance.Platform.ExecuteEvent(new MEventHandler(null, (ev, param) =>
                    {
                        if (ViewListItemSource == null)
                        {
                            return null;
                        }

                        try
                        {
                            // Change notifications are switched off around Clear and AddRange, and
                            // the finally block switches them back on even if GetCustomTasks
                            // throws.
                            ViewListItemSource.CollectionChangedActive = false;
                            ViewListItemSource.Clear();
                            if (!String.IsNullOrEmpty(SortingSelected))
                            {
                                var tasks = GetCustomTasks(SortingSelected);
                                if (tasks != null && tasks.Any())
                                {
                                    ViewListItemSource.AddRange(tasks);
                                    // All custom tasks go into one group keyed new DateTime(0). An
                                    // empty code, or no tasks, leaves defgrps empty, so the post
                                    // step publishes an empty ItemsSource.
                                    defgrps.Add(new TaskListGrouping(new DateTime(0), GroupingBy.Date));
                                    defgrps[0].Tasks.AddRange(ViewListItemSource);
                                }
                            }
                        }
                        finally
                        {
                            ViewListItemSource.CollectionChangedActive = true;
                        }

                        return EventResult.OK(defgrps);
                    }, (ev, param) =>
                    {
                        var defgrps2 = param.ResultValue as List<TaskListGrouping>;
                        UpdateItemSource(defgrps2);
                    }));
                    return;
                case MLTaskListType.Plannable:
                    RebuildData_Plannable(defgrps);
                    break;
                case MLTaskListType.Pulled:
                case MLTaskListType.TaskWorks:
                    // These types load through LoadTasks, which builds its own group, so defgrps
                    // stays unused.
                    LoadTasks();
                    break;
                case MLTaskListType.WorkBasket:
                    RebuildData_WorkBasket(defgrps);
                    break;
                default:
                    // Scheduled, closed, pending-report and any other type run the hook and then
                    // the synchronous day grouping.
                    HandleCustomTaskListTypeCases(TaskListType);
                    GroupingAndSortingTasks();

                    break;
            }
        }

        /// <summary>
        /// Same work as the default path. The defgrps argument is unused here and exists so an
        /// override can use it.
        /// </summary>
        protected virtual void RebuildData_WorkBasket(List<TaskListGrouping> defgrps)
        {
            HandleCustomTaskListTypeCases(TaskListType);
            GroupingAndSortingTasks();
        }

        /// <summary>
        /// Empty hook that runs right before the synchronous grouping.
        /// </summary>
        protected virtual void HandleCustomTaskListTypeCases(MLTaskListType taskListType)
        {
        }

        protected void RebuildData_Plannable(List<TaskListGrouping> defgrps)
        {
            // The defgrps list passed here is the object LoadPlannableTaskBack reads back from
            // ev.Additional.
            MLApplication.MLInstance.Platform.ExecuteEvent(new MEventHandler(
                LoadPlannableTaskPre,
                LoadPlannableTaskBack,
                LoadPlannableTaskPost), defgrps);
        }

        /// <summary>
        /// The pre step has no work to do for plannable lists.
        /// </summary>
        protected virtual EventResult LoadPlannableTaskPre(MEvent ev)
        {
            return EventResult.OK(null);
        }

        /// <summary>
        /// Background step: loads the plannable tasks for SortingSelected into a single group keyed
        /// new DateTime(0).
        /// </summary>
        protected virtual EventResult LoadPlannableTaskBack(MEvent ev, EventResult preResult)
        {
            var defgrps = ev.Additional as List<TaskListGrouping>;
            if (ViewListItemSource == null)
            {
                return null;
            }

            // The group is created even when no sort code is chosen, so an empty selection yields
            // one empty group.
            defgrps.Add(new TaskListGrouping(new DateTime(0), GroupingBy.Date));
            if (!String.IsNullOrEmpty(SortingSelected))
            {
                var tasks = GetPlannableTask();
                MLog.Logger.info($"{this}.LoadPlannableTaskBack: retrieved #{tasks?.Count} tasks");
                if (tasks != null && tasks.Any())
                {
                    // Every plannable task lands in one group; plannable lists are not split by
                    // day.
                    defgrps[0].Tasks.AddRange(tasks);
                }
            }

            return EventResult.OK(defgrps);
        }

        /// <summary>
        /// Asks MonoService for the planned tasks of the chosen sort code. If there are any, it
        /// fetches them again by id through TaskSync in partial mode. A null or empty answer from
        /// the service is returned as it is, and the caller checks for both.
        /// </summary>
        protected virtual List<MTask> GetPlannableTask()
        {
            var plannableTask = MLApplication.MLInstance.MonoService.PlannedTasks(SortingSelected);
            if (!plannableTask.IsNullOrEmpty())
            {

                var tasksResult = MLApplication.MLInstance.MOTModel.TaskModel.TaskSync.GetTasks(
                    QrGetTasksByIds.GetQueryRequest(plannableTask.Select(x => x.Id).ToArray()),
                    null,
                    TaskSync.SyncMode.partialMode,
                    new TaskSyncParameters(),
                    null);

                if (tasksResult?.SyncList != null)
                    return tasksResult.SyncList.Select(it => (it as MTaskListSyncObject)?.Value as MTask).ToList();
                return new List<MTask>();
            }

            return plannableTask;
        }

        /// <summary>
        /// Post step. It copies group 0's tasks into ViewListItemSource before calling
        /// UpdateItemSource, which empties each group's Tasks. The order matters, since reversing
        /// it would copy nothing. No CollectionChanged handler is attached for plannable lists, so
        /// this refill does not start another rebuild.
        /// </summary>
        protected virtual void LoadPlannableTaskPost(MEvent ev, EventResult backResult)
        {
            var defgrps = backResult.ResultValue as List<TaskListGrouping>;
            if (defgrps != null && defgrps.Any() && ViewListItemSource != null)
            {
                ViewListItemSource.Clear();
                ViewListItemSource.AddRange(defgrps[0].Tasks);
            }
            UpdateItemSource(defgrps);
        }

        /// <summary>
        /// Groups ViewListItemSource by day key. For example, two tasks keyed to day D and one
        /// keyed to null give a D group with two tasks and a DateTime(0) group with one. Groups and
        /// tasks are then sorted and published.
        /// </summary>
        protected virtual void GroupingAndSortingTasks() {
            var defpreDatamap = new Dictionary<DateTime?, TaskListGrouping>();
            if (ViewListItemSource != null) {
                foreach (var task in ViewListItemSource) {
                    TaskListGrouping tg = null;

                    // calculate the appropriate datetime used to group task together
                    DateTime simplifiedDateTime = TaskDateTimeOrdering(task) ?? new DateTime(0);

                    //get current grouping
                    if (!defpreDatamap.TryGetValue(simplifiedDateTime, out tg))
                    {
                        // create a new grouping
                        tg = new TaskListGrouping(simplifiedDateTime, GroupingBy.Date);
                        // The partition name and region come from the first task that creates each
                        // scheduled group; later tasks of that day do not change them.
                        if (TaskListType == MLTaskListType.Scheduled) {
                            var ridx = task.ScheduleInfo?.ResourceCalendar;
                            if (ridx != null) {
                                tg.PartitionName = ridx.PartitionName;
                                tg.Region = ridx.Region;
                            }
                        }
                        defpreDatamap.Add(simplifiedDateTime, tg);
                    }
                    // task filtering before adding them to the current grouping
                    if (!this.FilterOut(task))
                    {
                        // The group was already created above, so a day whose tasks are all
                        // filtered out still appears, as an empty group.
                        tg.Tasks.Add(task);
                    }
                }
            }
            // sorting the outcome of the previous grouping step
            var defgrps = defpreDatamap.Values.ToList();
            // choose sorting depending on the type of grouping
            var sorter = ChooseSorter();
            // The reversal comes before Sort, so it can only affect the order of groups that the
            // comparer ranks as equal.
            if (TaskListType == MLTaskListType.Scheduled) {
                defgrps.Reverse();
            }
            defgrps.Sort(sorter);
            foreach (var tgociref in defgrps) {
                // Each group gets its own comparer instance from createTaskComparer.
                tgociref.Tasks.Sort(createTaskComparer());
            }
            UpdateItemSource(defgrps);
        }

        /// <summary>
        /// Default keeps every task; overrides return true for the tasks to hide.
        /// </summary>
        protected virtual bool FilterOut(MTask t)
        {
            return false;
        }

        protected virtual TaskInfoConverter CreateDefaultTaskInfoConverter()
        {
            return new TaskInfoConverter();
        }

        /// <summary>
        /// Publishes the groups. A null list returns early, leaving ItemsSource and the menu state
        /// untouched. Otherwise each group's tasks are turned into TaskInfos and Tasks is cleared,
        /// so published groups hold only infos. Set then replaces the contents of ItemsSource, and
        /// SetMenuCommandVisibility runs last.
        /// </summary>
        protected virtual void UpdateItemSource(List<TaskListGrouping> defgrps)
        {
            if (defgrps == null)
            {
                return;
            }

            if (this.TaskInfoConverter == null)
            {
                this.TaskInfoConverter = CreateDefaultTaskInfoConverter();
            }

            // After the lazy creation above, this check fails only when
            // CreateDefaultTaskInfoConverter returns null. In that case the groups are published
            // with their Tasks still filled and no infos added.
            if (this.TaskInfoConverter != null)
            {
                foreach (var tg in defgrps)
                {
                    foreach (var t in tg.Tasks)
                    {
                        tg.TaskInfos.Add(this.TaskInfoConverter.Convert(t));
                    }

                    tg.Tasks.Clear();
                }
            }

            ItemsSource.Set(defgrps);
            SetMenuCommandVisibility(); 
        }

        /// <summary>
        /// Pre, background and post steps for pulled and task-work lists. No Additional object is
        /// passed.
        /// </summary>
        protected void LoadTasks()
        {
            MLApplication.MLInstance.Platform.ExecuteEvent(new MEventHandler(
                LoadTaskPre,
                LoadTaskBack,
                LoadTaskPost), null);
        }

        private EventResult LoadTaskPre(MEvent ev)
        {
            return EventResult.OK(null);
        }

        protected virtual EventResult LoadTaskBack(MEvent ev, EventResult param)
        {
            var tasks = new List<MTask>();
            if (TaskListType == null)
            {
                return EventResult.Canceled();
            }
            // Pulled tasks come from TaskSync. Task works come from a QrWorkTasks query and are
            // turned into partial tasks. Every other type goes through LoadTaskBackCustomCases.
            switch (TaskListType)
            {
                case MLTaskListType.Pulled:
                    tasks = GetPulledTasks();
                    break;
                case MLTaskListType.TaskWorks:
                    var qrResult = QrWorkTasks.GetListSynchrounous<QrWorkTasks>();
                    tasks = fromQueryResultToMTask(qrResult);
                    break;
                default:
                    tasks = LoadTaskBackCustomCases(TaskListType);
                    break;
            }

            return EventResult.OK(tasks);
        }

        protected virtual List<MTask> GetPulledTasks()
        {
            return MLApplication.MLInstance.MOTModel.TaskModel.TaskSync.GetPullTask();
        }

        /// <summary>
        /// Base hook returns an empty list, so other types that reach LoadTasks end up with no
        /// tasks.
        /// </summary>
        protected virtual List<MTask> LoadTaskBackCustomCases(MLTaskListType taskListType)
        {
            return Enumerable.Empty<MTask>().ToList();
        }

        /// <summary>
        /// A missing or wrongly typed result counts as no tasks, which clears the list and
        /// publishes a single empty group.
        /// </summary>
        protected virtual void LoadTaskPost(MEvent ev, EventResult param)
        {
            List<MTask> tasks = (param.ResultValue as List<MTask>) ?? new List<MTask>();
            List<TaskListGrouping> defgrps = UpdateViewListItemSource(tasks);
            UpdateItemSource(defgrps);
        }

        /// <summary>
        /// Replaces the flat list with the given tasks and returns one group keyed new DateTime(0)
        /// that holds the same tasks.
        /// </summary>
        protected List<TaskListGrouping> UpdateViewListItemSource(List<MTask> tasks)
        {
            ViewListItemSource.Clear();
            ViewListItemSource.AddRange(tasks);

            var defgrps = new List<TaskListGrouping>
            {
                new TaskListGrouping(new DateTime(0), GroupingBy.Date)
            };
            defgrps[0].Tasks.AddRange(ViewListItemSource);
            return defgrps;
        }

        /// <summary>
        /// Turns list rows into MTasks marked PartialTask, so selecting one later fetches the
        /// complete task. Rows that are QrWorkTasks also get one visit built from their task-work
        /// columns. Each task keeps its source row in FieldMap under the key "OrigialListItem",
        /// spelled exactly as it is in the code.
        /// </summary>
        protected List<MTask> fromQueryResultToMTask(IEnumerable<ITaskListItem> list)
        {
            var result = new List<MTask>();
            foreach (var queryResult in list)
            {
                var mtask = new MTask
                {
                    Id = queryResult.TaskId,
                    Hid = queryResult.THID,
                    Status = queryResult.TaskStatsus,
                    PartialTask = true,
                    InternalId = queryResult.InternalId,
                    ExternalId = queryResult.ExternalId,
                    ExternalId1 = queryResult.ExternalId1,
                    DeadlineDt = queryResult.TaskDeadlineDt,
                    PlanDt = queryResult.TaskPlanDt,
                    Priority = queryResult.TaskPrio,
                    TaskType = new MTaskType { Name = queryResult.TaskTypeName },
                    ExecutionLocation = new MExecutionLocation
                    {
                        LocationName = queryResult.ExecLocName,
                        Description = queryResult.ExecLocDescr,
                        CustomerInformation = new MContactInformation
                        {
                            Street = queryResult.Street,
                            Zipcode = queryResult.ZipCode,
                            City = queryResult.City
                        }
                    },
                    Sla = new MTimeInterval
                    {
                        StartTime = queryResult.TaskSlaStart,
                        EndTime = queryResult.TaskSlaEnd
                    }
                };
                if (queryResult is QrWorkTasks)
                {
                    var different = queryResult as QrWorkTasks;
                    mtask.TaskVisits = new List<MTaskVisit>
                    {
                        new MTaskVisit
                        {
                            EnterField = different.TwEnterField,
                            LeaveField = different.TwLeaveField,
                            TaskWokId = different.TaskWorkId,
                            TaskAllocId = different.TaskAllocId,
                            TaskAllocCId = different.TaskAllocCId
                        }
                    };
                }
                if (mtask.FieldMap == null) mtask.FieldMap = new Dictionary<string, object>();
                mtask.FieldMap.Add("OrigialListItem", queryResult);
                result.Add(mtask);
            }
            return result;
        }

        /// <summary>
        /// Hook that runs after every publish in UpdateItemSource.
        /// </summary>
        protected virtual void SetMenuCommandVisibility()
        {
        }


        /// <summary>
        /// Date gives CalendarGroupingComparer and Location gives StringGroupingComparer. None
        /// keeps Comparer.Default. Any other value is logged and throws NotImplementedException.
        /// Every call that does not throw writes an info log line.
        /// </summary>
        protected virtual Comparer<TaskListGrouping> ChooseSorter(GroupingBy groupingBy = GroupingBy.Date)
        {
            Comparer<TaskListGrouping> retSorter = Comparer<TaskListGrouping>.Default;
            switch (groupingBy)
            {
                case GroupingBy.Date:
                    retSorter = new CalendarGroupingComparer();
                    break;
                case GroupingBy.Location:
                    retSorter = new StringGroupingComparer();
                    break;
                case GroupingBy.None:
                    break;
                default:
                    MLog.Logger.error("MLTaskListViewModel.ChooseSorter >>>>>>>>>>> unexpeced groupingBy: " + groupingBy.ToString());
                    throw new NotImplementedException("MLTaskListViewModel.ChooseSorter: unexpeced groupingBy");
            }
            MLog.Logger.info("MLTaskListViewModel.ChooseSorter >>>  groupingBy: " + groupingBy.ToString());
            return retSorter;
        }

        protected virtual Comparer<MTask> createTaskComparer()
        {
            return new TaskComparer();
        }

        //
        //Events
        //

        public MTask CurrentSelectedTask
        {
            get { return _currentSelectedTask; }
            set { SetCurrentSelectedTask(value); }
        }

        /// <summary>
        /// Detaches OnTaskUpdated from the old task and attaches it to the new one, so only the
        /// current selection is observed. Selecting the same task again leaves a single
        /// subscription, because -= runs before +=.
        /// </summary>
        private void SetCurrentSelectedTask(MTask t)
        {
            if(_currentSelectedTask!=null)
                _currentSelectedTask.PropertyChanged -= OnTaskUpdated;
            _currentSelectedTask = t;
            if(_currentSelectedTask!=null)
                _currentSelectedTask.PropertyChanged += OnTaskUpdated;

            OnPropertyChanged(nameof(CurrentSelectedTask));
        }

        /// <summary>
        /// Changes to TaskCheckedOnMot and ActualPositionLocation are ignored. Any other property
        /// change raises a notification on the flat list. Plannable lists that have at least one
        /// group are also rebuilt, which loads them again from the service.
        /// </summary>
        protected virtual void OnTaskUpdated(object sender, System.ComponentModel.PropertyChangedEventArgs param)
        {
            if (param.PropertyName.Equals("TaskCheckedOnMot") || param.PropertyName.Equals("ActualPositionLocation") )
                return;

            ViewListItemSource.NotifyCollectionChanged();

            if (TaskListType == MLTaskListType.Plannable && this.ItemsSource.Any() && this.ItemsSource[0].Tasks != null)
            {
                this.RebuildData();
            }
        }

        /// <summary>
        /// First looks the id up in ViewListItemSource. If it is not found, it scans the published
        /// TaskInfos and builds a partial task from the matching info's Id and HID. A partial task
        /// is completed in the background before selection. A full one is selected straight away,
        /// and an id found nowhere does nothing.
        /// </summary>
        public virtual void SetSelectedTaskById(int taskId)
        {
            var selected = GetTaskFromSource(taskId);

            if (selected == null)
            {
                MLog.Logger.info(
                    $"{this}.SetSelectedTaskById: GetTaskFromSource returned null -> build a partial from ItemsSource");
                foreach (var tl in ItemsSource)
                {
                    foreach (var ti in tl.TaskInfos)
                    {
                        if (ti.Id == taskId)
                        {
                            selected = new MTask()
                            {
                                PartialTask = true,
                                Id = ti.Id,
                                Hid = ti.HID
                            };
                            MLog.Logger.info($"{this}.selected =>  TaskId:{selected.Id} / Hid:{selected.Hid}");
                            // This break leaves only the inner loop. If the id appears in several
                            // groups, the match from the last of those groups is used.
                            break;
                        }
                    }
                }
            }

            if (selected == null)
                return;
            if (selected.PartialTask)
            {
                var ehandler = new MEventHandler
                {
                    OnEventBackground = (ev, result) =>
                    {
                        // RetrieveCompleteTask runs in the background step. The post step selects
                        // the task it returns, or logs and shows a "not found" message when it
                        // returns null.
                        return EventResult.OK(MLApplication.MLInstance.MOTModel.TaskModel.RetrieveCompleteTask(selected.Id, selected.Hid));
                    },
                    OnEventPost = (ev, result) =>
                    {
                        var task = result.ResultValue as MTask;
                        if (task != null)
                        {
                            this.TaskListSelectionChanged(task);
                        }
                        else
                        {
                            MLog.Logger.error("-- SetSelectedTaskById -- Task #{0} not found calling RetrieveCompleteTask", taskId);
                            MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("MLTaskListViewModel_ErrorTaskNotFound", "Unable to find task '{0}'. Try to synch.", selected.Id), MessageType.Error);
                        }
                    }
                };
                MLApplication.MLInstance.Platform.ExecuteEvent(
                        ehandler
                );
                return;
            }

            this.TaskListSelectionChanged(selected);
        }

        /// <summary>
        /// Looks only in the flat list, not in the published TaskInfos.
        /// </summary>
        protected virtual MTask GetTaskFromSource(int taskId)
        {
            return ViewListItemSource.FirstOrDefault(t => t.Id == taskId);
        }

        /// <summary>
        /// For a partial task, fetches the complete task with forceFullSync and selects it. For a
        /// full task, it marks the task partial and passes it to UpdateTask, without selecting it.
        /// An id that is not in the flat list does nothing.
        /// </summary>
        public void ForceFullSyncTaskById(int taskId)
        {
            var selected = ViewListItemSource.FirstOrDefault(t => t.Id == taskId);
            if (selected == null)
                return;
            if (selected.PartialTask)
            {
                var ehandler = new MEventHandler
                {
                    OnEventBackground = (ev, result) =>
                    {
                        return EventResult.OK(MLApplication.MLInstance.MOTModel.TaskModel.RetrieveCompleteTask(selected.Id, selected.Hid, forceFullSync:true));
                    },
                    OnEventPost = (ev, result) =>
                    {
                        var task = result.ResultValue as MTask;
                        if (task != null)
                        {
                            this.TaskListSelectionChanged(task);
                        }
                        else
                        {
                            MLog.Logger.error("-- (ForceFullSyncTaskById) SetSelectedTaskById -- Task #{0} not found calling RetrieveCompleteTask", taskId);
                            MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("MLTaskListViewModel_ErrorTaskNotFound", "Unable to find task '{0}'. Try to synch.", selected.Id), MessageType.Error);
                        }
                    }
                };
                MLApplication.MLInstance.Platform.ExecuteEvent(
                       ehandler
                );
                return;
            }
            selected.PartialTask = true;
            MLApplication.MLInstance.MOTModel.TaskModel.UpdateTask(selected);
        }

        /// <summary>
        /// Setting null clears the selection; UpdateTaskScreen then returns at once, and the app
        /// goes back to the Stackmark marker.
        /// </summary>
        public virtual void TaskListSelectionChanged(MTask selectedMTask)
        {
            CurrentSelectedTask = selectedMTask;
            UpdateTaskScreen();
            if (selectedMTask == null)
            {
                XApplication.Instance.BackToPreviousMarker(Stackmark, true);
            }
        }

        /// <summary>
        /// Goes back to this list's screen, builds the details view model on a background call,
        /// then navigates on the UI thread. The lambdas read CurrentSelectedTask when they run, not
        /// when they are queued.
        /// </summary>
        protected virtual void UpdateTaskScreen()
        {
            if (CurrentSelectedTask == null)
                return;

            XApplication.Instance.BackToLastScreenModel(this, true);
            MLApplication.MLInstance.PostponeExecuteBack(() =>
            {
                MLTaskDetailsViewModel viewModel = CreateTaskDetailsViewModel(CurrentSelectedTask);
                viewModel.EnableAddReportEditingProcess = true;
                SetTaskDetailVmProperties(viewModel);
                //navigate to task details
                MLApplication.MLInstance.PostponeExecuteInUI(() =>
                {
                    // Tasks with IsFather set open the package overview; all others open the task
                    // overview.
                    if (!this.CurrentSelectedTask.IsFather)
                    {
                        XScreen taskView = MLApplication.MLInstance.XViewFatory.CreateTaskOverviewView(viewModel);
                        XApplication.Instance.NavigateTo(taskView, NavigationType.Back);
                    }
                    else
                    {
                        XScreen packageView =
                            MLApplication.MLInstance.XViewFatory.CreatePackageOverviewView(viewModel);
                        XApplication.Instance.NavigateTo(packageView, NavigationType.Back);
                    }
                });
            });
        }

        /// <summary>
        /// These are separate ifs, not else-ifs, so a later match wins. For example, a
        /// pending-report list first gets Readonly with SetIsTaskWorkAndListType(true), then
        /// TaskOverviewType is set to Pending and IsPendingReportTask to true.
        /// </summary>
        protected virtual void SetTaskDetailVmProperties(MLTaskDetailsViewModel viewModel)
        {
            if (this.TaskListType == MLTaskListType.Scheduled)
            {
                viewModel.TaskOverviewType = TaskOverviewType.Scheduled;
            }
            if (this.TaskListType == MLTaskListType.WorkBasket)
            {
                viewModel.TaskOverviewType = TaskOverviewType.Workbasket;
            }
            if (this.TaskListType == MLTaskListType.Plannable)
            {
                viewModel.TaskOverviewType = TaskOverviewType.Plannable;
            }
            if (this.TaskListType == MLTaskListType.PendingReportTask || this.TaskListType == MLTaskListType.TaskWorks || this.TaskListType == MLTaskListType.Closed) {
                viewModel.TaskOverviewType = TaskOverviewType.Readonly;
                viewModel.SetIsTaskWorkAndListType(true);
            }

            if (this.TaskListType == MLTaskListType.Pulled) {
                viewModel.TaskOverviewType = TaskOverviewType.Pulled;
                // Only pulled lists receive this callback; it starts the wait for the
                // self-dispatched task.
                viewModel.OnSelfDispatchDone = OnSelfDispatchDone;
            }

            if (this.TaskListType == MLTaskListType.PendingReportTask)
            {
                viewModel.TaskOverviewType = TaskOverviewType.Pending;
                viewModel.IsPendingReportTask = true;
            }
            
        }

        /// <summary>
        /// Returns to the first screen for this view model and rebuilds the list. It then replaces
        /// the polling timer, stopping and detaching the old one first so that only one timer polls
        /// at a time.
        /// </summary>
        private void OnSelfDispatchDone(MTask task) {
            XApplication.Instance.BackToFirstScreenModel(this, true);
            RebuildData();  // to update task list after a scheduling

            // ==> makes the timer to check when the active task appears
            if (selfDispatchedActiveTaskTimer != null) {
                selfDispatchedActiveTaskTimer.Stop();
                selfDispatchedActiveTaskTimer.Tick -= OnSelfDispatchedTaskCheck;
            }
            selfDispatchedActiveTaskTimer = new Timer(2 * 1000);
            // The task id travels in Tag and is cast back to int on each tick. The timer is
            // periodic and stops once that task has become active and OpenActiveTask is called.
            selfDispatchedActiveTaskTimer.Tag = task.Id;
            selfDispatchedActiveTaskTimer.Tick += OnSelfDispatchedTaskCheck;
            selfDispatchedActiveTaskTimer.Periodic = true;
            selfDispatchedActiveTaskTimer.Start();
        }

        /// <summary>
        /// Each tick compares the model's ActiveTask with the task id stored in Tag. Ticks that do
        /// not carry TimerEventArgs are ignored, and polling continues until the ids match.
        /// </summary>
        private void OnSelfDispatchedTaskCheck(object sender, EventArgs e) {
            var te = e as TimerEventArgs;
            if (te == null) return;
            
            var selfDispatchedTaskId = (int) te.Tag;    // convert from the param 'tag' initialized above
            var task = MLApplication.MLInstance.MOTModel.TaskModel.ActiveTask; // check if some active task comes along 
            if(task != null && task.Id == selfDispatchedTaskId) {
                // This is the field's current timer, the one OnSelfDispatchDone started. Its Tick
                // handler stays attached until the next OnSelfDispatchDone or Dispose.
                selfDispatchedActiveTaskTimer.Stop();
                MLApplication.MLInstance.OpenActiveTask();
            }
        }

        /// <summary>
        /// A workbasket task not yet read is flagged read on CurrentSelectedTask and reported to
        /// MonoService before the view model is created. UpdateTaskScreen passes
        /// CurrentSelectedTask as t, so both refer to the same task there.
        /// </summary>
        protected virtual MLTaskDetailsViewModel CreateTaskDetailsViewModel(MTask t)
        {
            if (t.InWorkBasket && !t.InWorkBasketRead)
            {
                CurrentSelectedTask.InWorkBasketRead = true;
                MonoService.Instance.MarkTaskRead<AsyncErrorNotificationHandler>(new AsyncErrorNotificationHandler(), t.Id);
            }
            return MLApplication.MLInstance.MLViewModelFactory.CreateTaskDetailsViewModel(t);
        }

        /// <summary>
        /// Writes one info log entry: a header line, then each group's key and each task info's id
        /// plus logTaskData. An empty or null ItemsSource logs "No task in list" instead.
        /// </summary>
        public override void Log(string indent)
        {
            StringBuilder ret = new StringBuilder();
            ret.AppendLine($"/\\\tTask list ({TaskListType}");
            if (ItemsSource.IsNullOrEmpty())
            {
                ret.AppendLine("\tNo task in list");
                MLog.Logger.info(ret.ToString());
                return;
            }

            foreach (var it in ItemsSource)
            {
                ret.AppendLine($"/\\\t\t> {it.KeyStringValue}");
                if (it.TaskInfos.IsNullOrEmpty())
                {
                    ret.AppendLine("/\\\t\t\tNo tasks");
                }
                else
                {
                    foreach (var t in it.TaskInfos)
                    {
                        ret.AppendLine($"/\\\t\t\tTask:\t{t?.Id ?? '-'}\t{logTaskData(t)}");
                    }
                }

            }
            MLog.Logger.info(ret.ToString());
        }

        /// <summary>
        /// Hook for extra per-task text in Log; the base adds nothing.
        /// </summary>
        protected virtual string logTaskData(ITaskInfo ti)
        {
            return "";
        }

        /// <summary>
        /// This list adds no menu commands to the screen.
        /// </summary>
        public override void AssignMenuCommands(XScreen xcs)
        {
        }
    }
}
