/*
 * Shows task work history as calendar items and opens a selected entry as a task overview page.
 * LoadDataBack fetches task work in the interval passed on from the earlier event step, filtered
 * by the grouping roles. Selecting an item first unwinds the screen stack. A background step then
 * loads the full task, through task synchronization or the remote service depending on the
 * SyncQuery flag, builds the details view model and records the selection on the task model, and
 * the post step opens the page. The constructor's overview type decides whether task status is
 * masked and is passed on to the details view model.
 */
using System;
using System.Threading.Tasks;
using EvviRel.AppBase;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utilities;
using EvviRel.AppBase.X;
using MOT.Communication;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Task;
using MOT.ViewModel.Task;
using MOT.Sql.calendar;
using Log = EvviRel.AppBase.Log;

namespace MOT.ViewModel.ResourceCalendar
{
    public class TaskHistoryCalendarViewModel : CalendarViewModel
    {
        /// <summary>
        /// Starts as Undefined, but the constructor always overwrites it, so with the default
        /// argument it is null; the selection handler then leaves the details view model's own
        /// overview type untouched.
        /// </summary>
        private TaskOverviewType _taskOverviewType = TaskOverviewType.Undefined;
        /// <summary>
        /// Initializes a new instance of the TaskHistoryCalendarViewModel class.
        /// </summary>
        public TaskHistoryCalendarViewModel(TaskOverviewType overviewType = null, bool suppressDataLoading = false) : base(suppressDataLoading)
        {
            _taskOverviewType = overviewType;
        }

        protected override EventResult LoadDataBack(MEvent ev, EventResult eventResult)
        {
            MTimeInterval timeInterval = eventResult.ResultValue as MTimeInterval;
            var groupings = QrTaskWorkNotSchedGroupingRoles();
            // StartTime and EndTime must both have values, because .Value is read directly.
            return EventResult.OK(QrTaskWork.GetListSynchrounous<QrTaskWork>(
                timeInterval.StartTime.Value, 
                timeInterval.EndTime.Value,
                 groupings.toArray(), null, null, null, 3000));
        }

        protected override void OnCalendarItemSelected(ICalendarItem calendarItem)
        {
            // The stack is unwound to the calendar marker before loading, so the task page opens
            // directly above the calendar.
            XApplication.Instance.BackToPreviousMarker(CalendarViewModel.WebViewName, true);
            MLApplication.MLInstance.Platform.ExecuteEvent(new MEventHandler(
                 delegate(MEvent ev, EventResult result)
                 {
                     MTask mTask = null;
                     // In sync mode the item must be an ITaskCalendarItem: its TaskId and THID
                     // find the task, its own Id selects the task work, and report entries and
                     // report meta config are loaded; otherwise the history is fetched by the item
                     // id alone.
                     if(MLApplication.MLInstance.MOTModel.SynchronizationManager.SyncQuery)
                     {
                         var ctask = (MOT.Sql.calendar.ITaskCalendarItem)calendarItem;
                         mTask = MLApplication.MLInstance.MOTModel.TaskModel.TaskSync.GetTask(
                             ctask.TaskId, ctask.THID,  
                             new Synchronization.TaskSyncParameters() { LoadReportEntries = true, LoadMetaReportConfig = true, TaskWorkId = calendarItem.Id },
                             false);
                     }
                     else
                     {
                         mTask = MonoService.Instance.GetTaskHistory(calendarItem.Id);
                     }
                     // A missing task is logged, shown to the user as an error, and the event is
                     // canceled.
                     if (mTask == null)
                     {
                         Logger.error("No task found for task work id {0}", calendarItem.Id);
                         MLApplication.MLInstance.ShowMessage(
                            MApplication.
                            Translate("Error", "Error"),
                            MApplication.
                            Translate("TaskHistoryCalender_TaskNotFound", "Couldn't find selected task"), 
                            EvviRel.AppBase.MessageType.Error);
                         return EventResult.Canceled();
                     }
                     // In read-only mode only OnHold, Closed, Rejected and Waiting keep their
                     // status; any other status value is replaced by Undefined before the view
                     // model is built.
                     if(this._taskOverviewType == TaskOverviewType.Readonly)
                     {
                         if(mTask.Status != TaskStatus.OnHold.ToInt()
                         && mTask.Status != TaskStatus.Closed.ToInt() 
                         && mTask.Status != TaskStatus.Rejected.ToInt()
                         && mTask.Status != TaskStatus.Waiting.ToInt())
                         {
                             mTask.Status = TaskStatus.Undefined.ToInt();
                         }
                     }

                     MLTaskDetailsViewModel viewModel = MLApplication.MLInstance.MLViewModelFactory.CreateTaskDetailsViewModel(mTask);
                     if(viewModel == null)
                     {
                         return EventResult.Canceled();
                     }
                     viewModel.SetIsTaskWorkAndListType(true, ReportListType.Default);
                     if(this._taskOverviewType != null)
                     {
                         viewModel.TaskOverviewType = this._taskOverviewType;
                     }
                     // The selected item is stored on the shared task model before the view model
                     // is handed to the post step.
                     MLApplication.MLInstance.MOTModel.TaskModel.SelectedCalendarItem = calendarItem;
                     return EventResult.OK(viewModel);
                 },
                 delegate(MEvent ev, EventResult result)
                 {
                     // The post step guards against a missing view model, then opens the
                     // TaskOverview web page with Back navigation.
                     MLTaskDetailsViewModel vm = result.ResultValue as MLTaskDetailsViewModel;
                     if (vm == null)
                     { return; }
                     XScreen xcs = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen("/task/TaskOverview.html", vm, "TaskOverview");
                     XApplication.Instance.NavigateTo(xcs, EvviRel.AppBase.Gui.NavigationType.Back);
                 }),
                null);
        }

        public override void OnCalendarSlotSelected(DateTime time)
        {
            // no implementation
        }
    }
}
