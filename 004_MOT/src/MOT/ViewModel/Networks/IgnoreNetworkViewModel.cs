/*
 * Backs a confirmation screen for ignoring a network, built from a NetworkViewModel and the abort
 * reasons looked up under "NETWORKS"/"ABORT_REASON". Its Confirm command runs in three phases. The
 * pre phase refuses an empty abort reason. The background phase asks the network view model to
 * ignore the network with the chosen code and removes the report entry for the active task, if
 * there is one. The post phase navigates back to the first screen it finds, trying a task
 * overview, then a package overview, then the network's return model.
 */
using System.Collections.Generic;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes.Lov;
using MOT.Managers;

namespace MOT.ViewModel.Networks
{
    public class IgnoreNetworkViewModel : XViewModel
    {
        private string _abortReasonCode;

        public List<MLOVEntry> AbortReasons { get; set; }
        
        public string NetworkName { get; set; }

        private NetworkViewModel _networkVM;

        public string AbortReasonCode
        {
            get => _abortReasonCode;
            set => SetProperty(ref _abortReasonCode, value);
        }

        public static readonly string StackMarker = "IgnoreNetwork";

        public IgnoreNetworkViewModel(NetworkViewModel networkVM)
        {
            _networkVM = networkVM;
            NetworkName = networkVM.Network.NetworkDt.NetworkProcessName;
            // MiSend already exists here, because field initializers run before the constructor
            // body.
            MiSend.OnEvent.OnEventPre = SetIgnoreNetwork;
            MiSend.OnEvent.OnEventPost = SetIgnoreNetworkPost;
            MiSend.OnEvent.OnEventBackground = SetIgnoreNetworkBack;

            AbortReasons = MLApplication.MLInstance.LOVManager.GetLov("NETWORKS", "ABORT_REASON", true);
        }

        readonly MMenuCommand MiSend = new MMenuCommand(
            MApplication.GuiTranslate("IgnoreNetworkViewModel_ConfirmIgnore", "Confirm")
        );

        private EventResult SetIgnoreNetworkBack(MEvent ev, EventResult param)
        {
            _networkVM.IgnoreNetwork(AbortReasonCode);
            // The active task is read only after IgnoreNetwork has run; when it is null, no report
            // entry is removed.
            var task = MLApplication.MLInstance.MOTModel.TaskModel.ActiveTask;
            if (task != null)
            {
                //task aborted
                MLApplication.MLInstance.ReportManager.Remove(task.Id, TBReportStorageEntry.EntityType.Task, 500, null, null, null, null, taskAllocId: task.TaskAllocId);
            }
            return EventResult.OK(param);
        }

        private void SetIgnoreNetworkPost(MEvent ev, EventResult param)
        {              
            // nameof yields "Task", so bindings to the network view model's Task property refresh.
            _networkVM?.OnPropertyChanged(nameof(_networkVM.Task));
            // The checks run in a fixed order, so a task overview on the stack wins over a package
            // overview.
            if (MApplication.Instance.Platform.HasScreenByStackMarker("TaskOverview"))
            {
                MApplication.Instance.Platform.BackToPreviousMarker("TaskOverview");
            }
            else if (MApplication.Instance.Platform.HasScreenByStackMarker("/task/package/PackageOverview.html"))
            {
                MApplication.Instance.Platform.BackToPreviousMarker("/task/package/PackageOverview.html");
            }
            else
            {
                MApplication.Instance.Platform.BackToPreviousScreenModel(_networkVM.ReturnModel);
            }
        }

        private EventResult SetIgnoreNetwork(MEvent ev)
        {
            // A null or empty code shows an error and returns Canceled. Only a selected reason
            // reaches OK.
            if (AbortReasonCode.IsNullOrEmpty())
            {
                MApplication.Instance.ShowMessage(
                    MApplication.Translate("Error", "Error"),
                    MApplication.Translate("IgnoreNetworkViewModel.PleaseSelectAbortReason", "Please, select abort reason!")
                );

                return EventResult.Canceled();
            }

            return EventResult.OK(null);
        }

        public override void AssignMenuCommands(XScreen screen)
        {
            screen.AddMenuElement(MiSend);
        }
    }
}
