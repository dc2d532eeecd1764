/*
 * Opens the refuse-task dialog for the context's task. A RefuseTaskWM is built in the callback
 * given to PostponeExecuteBack. That callback posts a second one through PostponeExecuteInUI,
 * which wraps the view model in a web-view dialog and navigates to it.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.X;
using MOT.Bl.TaskFSM;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Taskstatus;
using MOT.Model.Network;
using MOT.ViewModel;
using MOT.ViewModel.Task;
using System.Threading.Tasks;
using MOT.Managers;
using MOT.Storage;
using MOT.ContextMap;
using MOT.Communication.Datatypes.Task;
using MOT.Communication.Datatypes.Resourcecalendar;
using MOT.Model;

namespace MOT.Bl.TaskFSM
{
    public class RefuseAction : TaskFsmAction
    {
        /// <summary>
        /// Passed to RefuseTaskWM together with the task.
        /// </summary>
        public bool ShowNotice;

        public override void Execute(TaskFsmContext context)
        {
            MApplication.Instance.PostponeExecuteBack(() =>
            {
                RefuseTaskWM wm = new RefuseTaskWM(context.Task, this.ShowNotice);
                MApplication.Instance.PostponeExecuteInUI(() =>
                {
                    XDialog dialog = new XDialog(MLApplication.MLInstance.XViewFatory.CreateWebViewDialogProxy(RefuseTaskWM.StackMark, wm), wm);
                    XApplication.Instance.NavigateToDialog(dialog, wm);
                });
            }, true);
        }
    }
}
