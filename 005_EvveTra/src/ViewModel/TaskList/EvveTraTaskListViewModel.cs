/*
 * Task list view model that only forwards the list type to its base and offers
 * SetComputedLOVValuesInTask as an empty virtual hook for subclasses.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Gui.Command;
using MOT.Bl.TaskFSM;
using MOT.Communication.Datatypes.Task;
using MOT.Model;
using MOT.Storage;
using MOT.ViewModel;
using MOT.ViewModel.Task;
using MOT.ViewModel.TaskList;

namespace EvveTra.ViewModel.TaskList
{
    public class EvveTraTaskListViewModel : MLTasksListViewModel
    {
        public EvveTraTaskListViewModel(MLTaskListType taskListType)
            : base(taskListType)
        {

        }

        protected virtual void SetComputedLOVValuesInTask()
        {
        }
    }
}
