/*
 * Closed-task list view model that adds report status codes and a resend path. For a task in
 * Completed status it dispatches a user-confirmed close event through the task state machine
 * again. Once the transition is done, it shows an error-type message telling the user to contact
 * support if the problem remains.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Gui.Command;
using MOT;
using MOT.Bl.TaskFSM;
using MOT.Communication.Datatypes.Task;
using MOT.Model;
using MOT.Storage;
using MOT.Utils;
using MOT.ViewModel;
using MOT.ViewModel.Task;
using MOT.ViewModel.TaskList;

namespace EvveTra.ViewModel.TaskList
{
    public class EvveTraClosedTaskListViewModel : MLTasksListViewModel
    {
        

        public const string Stackmark = "WCClosedTaskList";
        public const int REPORT_STATUS_COMMITTED= 10;
        public const int REPORT_STATUS_DELIVERED= 20;
      public const int REPORT_STATUS_ERROR = 35;
        public EvveTraClosedTaskListViewModel(MLTaskListType taskListType) : base(taskListType)
        {
        }


        private void SendAgainReport(int taskId)
        {
            var task = MLApplication.MLInstance.MOTModel.TaskModel.FindTaskById(taskId);
            // Tasks in any other status are left unchanged. If FindTaskById returns null, reading
            // .Status throws.
            if (task.Status==TaskStatus.Completed.ToInt())
            {
                MLApplication.MLInstance.MOTModel.TaskModel.TaskFSM.DispatchTaskEvent(new CloseEvent { UserConfirmed = true }, task, OnTransitionDone);
            }
        }

        private void OnTransitionDone(TaskFsmTransition obj)
        {
            MApplication.Instance.ShowMessage(
                MApplication.Translate("Warning",
                    "Warning"),
                MApplication.Translate("Resend report",
                    "Resume sent again. If problem is not solved you need to contact the support"),
                MessageType.Error
            );
        }

      
    }
}
