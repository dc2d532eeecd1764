using System;
using System.Collections.Generic;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes.Task;
using MOT.Storage;
using MOT.Storage.OM;
using MOT.ViewModel.Task.Materials;

namespace MOT.ViewModel.Task
{
    /// <summary>
    /// Add-returned page (MLTaskMaterialsAddReturnedView): searches the material master by SearchFilter
    /// (or offers only OtherTaskMaterialInfo's material, for "return other"), and the chosen material is
    /// stored as returned from the task with quantity 1.
    /// </summary>
    public class MLTaskMaterialsAddReturnedViewModel : XViewModel
    {
        public const int MAX_RESULT = 50;

        protected readonly MTask _task;
        private string _searchFilter;
        private List<MaterialMaster> _materials = new List<MaterialMaster>();
        private TaskMaterialInfo _otherTaskMaterialInfo;

        public event EventHandler<MaterialAddReturnedArgs> NewMaterialAdded;

        public MLTaskMaterialsAddReturnedViewModel(MTask task)
        {
            _task = task;
        }

        public virtual string Html => "/task/logistics/TaskMaterialsAddReturned.html";

        /// <summary>The material of another task line to return; the list then holds just it.</summary>
        public TaskMaterialInfo OtherTaskMaterialInfo
        {
            get => _otherTaskMaterialInfo;
            set
            {
                _otherTaskMaterialInfo = value;
                if (value?.MaterialMaster != null)
                    Materials = new List<MaterialMaster>() { value.MaterialMaster };
            }
        }

        public string SearchFilter
        {
            get => _searchFilter;
            set
            {
                SetProperty(ref _searchFilter, value);
                Materials = MLApplication.MLInstance.MaterialMasterManager.GetMaterials(new FieldSearchMaterialMaster() { Filter = value }, MAX_RESULT, true, false);
            }
        }

        public List<MaterialMaster> Materials { get => _materials; set => SetProperty(ref _materials, value ?? new List<MaterialMaster>()); }

        /// <summary>Called by the page with the index of the clicked row.</summary>
        public void SelectMaterial(int index)
        {
            if (index < 0 || index >= Materials.Count)
                return;

            MaterialMaster material = Materials[index];
            ReturnedMaterial returned = new ReturnedMaterial();
            returned.MaterialMaster = material;
            returned.MaterialMasterId = material.Id;
            returned.TaskId = _task.Id;
            returned.Quantity = 1;

            TaskMaterialsStorage.Instance.ReturnMaterialForTask(returned);
            NewMaterialAdded?.Invoke(this, new MaterialAddReturnedArgs());
        }
    }
}
