/*
 * Supplies EvveTra view models in place of the base ones. It builds a material search view model,
 * a new-inventory-item view model with the scan command hidden, and a used-materials view model
 * for a task and its material search filters.
 */
using MOT;
using MOT.ViewModel.Attachment;
using MOT.ViewModel.Task;
using MOT.ViewModel.Vanstock.Old;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Task;
using MOT.Storage.OM;
using MOT.ViewModel.TaskList;
using EvviRel.AppBase;
using AppbaseX = EvviRel.AppBase.X;
using XApplication = EvviRel.AppBase.X.XApplication;
using Task = MOT.Communication.Datatypes.Task.MTask;
using MOT.ViewModel.Utility;
using EvveTra.ViewModel.Vanstock;
using EvveTra.ViewModel.Task;
using EvveTra.ViewModel;
using EvveTra.ViewModel.Utility;

namespace EvveTra
{
    /// <summary>
    /// Creates the EvveTra screen view models, including the material search and the used material
    /// screens.
    /// </summary>
    public abstract class EvveTraViewModelFactory : MLViewModelFactory
    {
        /// <summary>
        /// Each call builds a fresh view model, which runs its first search immediately with an
        /// empty filter.
        /// </summary>
        public EvveTraMaterialSearchViewModel CreateMaterialSearchViewModel()
        {
            return new EvveTraMaterialSearchViewModel();
        }

        public override MLNewInventoryItemViewModel CreateNewInventoryItemViewModel()
        {
            return new EvveTraNewInventoryItemViewModel();
        }

        public virtual MLTaskMaterialsAddUsedViewModel CreateTaskMaterialsAddUserViewModel(Task task, MaterialSearchEntity[] filter)
        {
            return new EvveTraTaskMaterialsAddUsedViewModel(task, filter);
        }
    }
}
