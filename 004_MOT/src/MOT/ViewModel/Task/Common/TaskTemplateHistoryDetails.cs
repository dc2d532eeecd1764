/*
 * Shows one task-template history row as key/value items and offers a "Get Task" menu command. The
 * first item holds the history id and the second the task id. The command fetches the task with
 * report data, then opens it in a read-only overview. If no task comes back, it shows an error
 * instead.
 */
using System;
using System.Collections.Generic;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes;
using MOT.Synchronization;

namespace MOT.ViewModel.Task.Common
{
    public class TaskTemplateHistoryDetails : XViewModel
    {
        public const string STACKMARK = "/task/common/TaskTemplateHistory_Details.html";
        public string ViewHtml => STACKMARK;
        public int TaskId { get; set; }
        public string HId { get; set; }
        public ObservableRangeCollection<MKeyValueObj> Items { get; private set; }

        /// <summary>
        /// The command is created with no handlers. The constructor attaches them later.
        /// </summary>
        public MMenuCommand MiGetTask = new MMenuCommand(MApplication.GuiTranslate("TaskTemplateHistoryDetails_GetTask", "Get Task"), null);

        public TaskTemplateHistoryDetails(IEnumerable<MKeyValueObj> row)
        {
            // The row needs at least two items, because items 0 and 1 are read by index.
            Items = new ObservableRangeCollection<MKeyValueObj>(row);
            HId = Items[0]?.Value?.ToString();
            // Convert.ToInt32 of a null value gives 0, which hides the command on the next line.
            TaskId = Convert.ToInt32(Items[1]?.Value);
            MiGetTask.Set(null, GetTaskBack, GetTaskPost);
            MiGetTask.IsVisible = TaskId > 0;
        }

        private EventResult GetTaskBack(MEvent ev, EventResult param)
        {
            // A negative id cancels the fetch.
            if (TaskId < 0)
            {
                return EventResult.Canceled();
            }
            // Asks the sync to load the meta report config and report entries with the task.
            var sp = new TaskSyncParameters()
            {
                LoadMetaReportConfig = true,
                LoadReportEntries = true
            };
            return EventResult.OK(MLApplication.MLInstance.MOTModel.TaskModel.TaskSync.GetTask(TaskId, HId, sp, false));
        }

        private void GetTaskPost(MEvent ev, EventResult param)
        {
            // Any result that is not an MTask, including null, ends in an error message and no
            // navigation.
            if (!(param.ResultValue is Communication.Datatypes.Task.MTask task))
            {
                MApplication.Instance.ShowMessage(
                    MApplication.Translate("Error", "Error"),
                    MApplication.Translate("FXTaskTemplateHistoryDetails _TaskNotRetrieved", "The details for the task selected can not be open! Please contact EvviRel."));
                return;
            }

            var vm = MLApplication.MLInstance.MLViewModelFactory.CreateTaskDetailsViewModel(null);
            // The mode is set before SetTask, so the task is loaded into a read-only overview.
            vm.TaskOverviewType = TaskOverviewType.Readonly;
            vm.SetTask(task);
            var screen = MLApplication.MLInstance.XViewFatory.CreateTaskOverviewView(vm);
            XApplication.Instance.NavigateTo(screen, NavigationType.Back);
        }

        public override void AssignMenuCommands(XScreen xcs)
        {
            base.AssignMenuCommands(xcs);
            // The base commands are added first, then Get Task is appended after them.
            xcs.AddMenuElement(MiGetTask);

        }
    }

}
