using EvviRel.AppBase.Gui;
using EvviRel.AppBase.X;
using EvviRel.AppBase.X.WatchFaceManagement;
using MOT.Communication.Datatypes.ConfiguringEquipment;
using MOT.Communication.Datatypes.ESignature;
using MOT.Communication.Datatypes.Equipment;
using MOT.Communication.Datatypes.Event;
using MOT.Communication.Datatypes.GeneralForm;
using MOT.Communication.Datatypes.Manager;
using MOT.Communication.Datatypes.Message;
using MOT.Communication.Datatypes.Profile;
using MOT.Communication.Datatypes.Report;
using MOT.Communication.Datatypes.Resource;
using MOT.Communication.Datatypes.Task;
using MOT.Communication.Datatypes.TaskTime;
using MOT.Extras.ViewModel.Input;
using MOT.Utils;
using MOT.ViewModel.ConfiguringEquipment;
using MOT.ViewModel.ESignature;
using MOT.ViewModel.Equipment;
using MOT.ViewModel.GeneralForm;
using MOT.ViewModel.Manager;
using MOT.ViewModel.ManualTask;
using MOT.ViewModel.Message;
using MOT.ViewModel.Profile;
using MOT.ViewModel.Report;
using MOT.ViewModel.Resource;
using MOT.ViewModel.ResourceStatus;
using MOT.ViewModel.RFID;
using MOT.ViewModel.Setting;
using MOT.ViewModel.SyncLogs;
using MOT.ViewModel.Task;
using MOT.ViewModel.Task.Done;
using MOT.ViewModel.TaskList;
using MOT.ViewModel.TaskMove;
using MOT.ViewModel.TaskStep;
using System.Runtime.CompilerServices;

namespace MOT.Utils
{
	public class NavigateViewModelUtils
	{
		public static void NavigateToSomeWhere()
		{
			// An active task always wins; otherwise the pushed task list is shown if scheduled
			// tasks exist, else the resource status screen.
			if (MLApplication.MLInstance.MOTModel.TaskModel.ActiveTask != null)
			{
				MLApplication.MLInstance.OpenActiveTask();
			}
			else if (MLApplication.MLInstance.MOTModel.TaskModel.ScheduledTasks != null && MLApplication.MLInstance.MOTModel.TaskModel.ScheduledTasks.Count > 0)
			{
				MLTasksListViewModel mTasksListViewModel = MLApplication.MLInstance.MLViewModelFactory.CreateTasksListViewModel(MLTaskListType.PushedTask);
				XScreen screen = MLApplication.MLInstance.XViewFatory.CrateTaskListView(mTasksListViewModel);
				// PushAndRemoveScreens clears the back stack, so this is used as a start screen.
				XApplication.Instance.NavigateTo(screen, NavigationType.PushAndRemoveScreens);
			}
			else
			{
				ResourceStatusViewModel viewModel = MLApplication.MLInstance.MLViewModelFactory.CreateResourceStatusViewModel();
				XScreen screen2 = MLApplication.MLInstance.XViewFatory.CreateResourceStatusView(viewModel);
				XApplication.Instance.NavigateTo(screen2, NavigationType.PushAndRemoveScreens);
			}
		}
	}
}
