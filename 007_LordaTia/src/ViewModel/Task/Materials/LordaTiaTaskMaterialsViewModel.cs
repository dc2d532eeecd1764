/*
 * Screen model for a task's materials, backed by LordaTiaTaskMaterialsList and built with
 * IsContext off. Adding a used material creates the add view model through the factory, subscribes
 * to its NewMaterialAdded event, rolls the navigation stack back to this model's StackMark, and
 * only then opens the add-used screen.
 */
using MOT.ViewModel.Task;
using MOT.Communication.Datatypes.Task;
using EvveTra;
using MOT.ViewModel.Task.Materials;
using MOT.ViewModel.Task.Materials.Revisited;
using MOT.Storage.OM;
using MOT;
using EvviRel.AppBase;
using EvviRel.AppBase.X;

namespace LordaTia.ViewModel.Task.Materials
{
    public class LordaTiaTaskMaterialsViewModel : MLTaskMaterialsViewModel<LordaTiaTaskMaterialsList>
    {
        public LordaTiaTaskMaterialsViewModel(MTask task) : base(task)
        {
            IsContext = false;
        }

        protected override void OnAddUsedMaterial(object userdata)
        {
            MLTaskMaterialsAddUsedViewModel viewModel = EvveTraApplication.EvveTraInstance.EvveTraViewModelFactory.CreateTaskMaterialsAddUserViewModel(Task);
            viewModel.NewMaterialAdded += OnNewMaterialAdded;

            XApplication.Instance.BackToPreviousMarker(StackMark, true);

            XScreen screen = MLApplication.MLInstance.XViewFatory.CreateTaskMaterialsAddUsedScreen(viewModel);
            XApplication.Instance.NavigateTo(screen);
        }
    }
}
