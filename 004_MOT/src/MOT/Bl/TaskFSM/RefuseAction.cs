using EvviRel.AppBase;
using EvviRel.AppBase.X;
using Syreza.Plattform;
using MOT.Bl.TaskFSM;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Taskstatus;
using MOT.Model.Network;
using MOT.Util;
using MOT.ViewModel;
using MOT.ViewModel.Task;
using System.Threading.Tasks;
using Syreza.MonoLith.Service;
using MOT.Managers;
using EvviRel.AppBase.Forms;
using MOT.Storage;
using MOT.Communication.Datatypes.ResourceComponent;
using MOT.Model.Resourcecalendar;
using MOT.Communication.Datatypes.Emergency;
using Syreza.MonoLith.Proxy;
using MOT.ContextMap;
using MOT.Communication.Datatypes.Task;
using MOT.Communication.Datatypes.Conditions;
using MOT.Communication.Datatypes.Task.ForkTask;
using MOT.Communication.Datatypes.Resourcecalendar;
using MOT.Communication.Datatypes.Storage;
using MOT.Util.Searching;
using MOT.ViewModel.Conditions;
using MOT.ViewModel.Employee;
using MOT.ViewModel.Office;
using MOT.ViewModel.TaskTypeList;
using MOT.ViewModel.Table;
using MOT.ViewModel.Resourcecalendar;
using MOT.Model;
using MOT.ViewModel.Dispatch;
using MOT.ViewModel.Employee.CompleteRose;
using MOT.ViewModel.Admin;
using MOT.Communication.Security;
using MOT.ViewModel.Verwerken;
using MOT.Communication.Worksnapshot;

namespace MOT.Bl.TaskFSM
{
    /// <summary>
    /// Opens the refuse dialog for the context's task; the ShowNotice flag is handed to the
    /// dialog's view model.
    /// </summary>
    public class RefuseAction : TaskFsmAction
    {
        public bool ShowNotice;

        public override void Execute(TaskFsmContext context)
        {
            // The view model is built off the UI thread, and only the dialog creation and
            // navigation are posted back to the UI thread.
            MApplication.Instance.PostponeExecuteBack(() =>
            {
                RefuseTaskWM wm = new RefuseTaskWM(context.Task, this.ShowNotice);
                MApplication.Instance.PostponeExecuteInUI(() =>
                {
                    // The dialog is a web view proxy keyed by RefuseTaskWM.StackMark and shares
                    // the same view model instance it navigates with.
                    XDialog dialog = new XDialog(MLApplication.MLInstance.XViewFatory.CreateWebViewDialogProxy(RefuseTaskWM.StackMark, wm), wm);
                    XApplication.Instance.NavigateToDialog(dialog, wm);
                });
            }, true);
        }
    }
}
