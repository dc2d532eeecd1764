/*
 * Picks the start screen: the active task if there is one, otherwise the scheduled task list when
 * it has entries, otherwise the resource status screen. Both screen routes build a view model from
 * the factory, wrap it in a view and navigate with NavigationType.Set.
 */
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes.Report;
using MOT.Communication.Datatypes.Resource;
using MOT.Communication.Datatypes.Task;
using MOT.Utils;
using MOT.ViewModel.Report;
using MOT.ViewModel.ResourceStatus;
using MOT.ViewModel.Task;
using MOT.ViewModel.TaskList;
using System.Runtime.CompilerServices;

namespace MOT.Utils
{
	public class NavigateViewModelUtils
	{
		public static void NavigateToSomeWhere()
		{
			if (MLApplication.MLInstance.MOTModel.TaskModel.ActiveTask != null)
			{
				// The active task takes priority and is opened by the application itself rather
				// than through the screens below.
				MLApplication.MLInstance.OpenActiveTask();
			}
			else if (MLApplication.MLInstance.MOTModel.TaskModel.ScheduledTasks != null && MLApplication.MLInstance.MOTModel.TaskModel.ScheduledTasks.Count > 0)
			{
				MLTasksListViewModel mTasksListViewModel = MLApplication.MLInstance.MLViewModelFactory.CreateTasksListViewModel(new MLTaskListType(MLTaskListType.Scheduled));
				XScreen screen = MLApplication.MLInstance.XViewFatory.CrateTaskListView(mTasksListViewModel);
				// Set clears the back stack, so this is used as a start screen.
				XApplication.Instance.NavigateTo(screen, NavigationType.Set);
			}
			else
			{
				// Reached when there is no active task and the scheduled list is null or empty.
				ResourceStatusViewModel viewModel = MLApplication.MLInstance.MLViewModelFactory.CreateResourceStatusViewModel();
				XScreen screen2 = MLApplication.MLInstance.XViewFatory.CreateResourceStatusView(viewModel);
				XApplication.Instance.NavigateTo(screen2, NavigationType.Set);
			}
		}
	}
}
