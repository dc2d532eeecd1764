/*
 * Looks up material master records as the filter changes and turns one clicked result into a
 * missing material of the task given to the constructor. The page sets SearchFilter, which reruns
 * the lookup and replaces Materials, then calls SelectMaterial with a row index into that list.
 * SelectMaterial builds the record, runs the van check, stores it and only then raises
 * NewMaterialAdded. A failed van check shows its message and leaves nothing stored or raised.
 */
using System;
using System.Collections.Generic;
using EvviRel.AppBase;
using EvviRel.AppBase.X;
using MOT.Storage;
using MOT.Storage.OM;

namespace MOT.ViewModel.Task
{
    /// <summary>
    /// Add-missing page (MLTaskMaterialsAddMissingView): searches the material master by SearchFilter,
    /// and the chosen material is stored as missing on the task (quantity 1), after the van check.
    /// </summary>
    public class MLTaskMaterialsAddMissingViewModel : XViewModel
    {
        public const string Html = MLTaskMaterialsAddMissingView.HtmlPage;
        public const int MAX_RESULT = 50;

        protected readonly int _taskId;
        private string _searchFilter;
        private List<MaterialMaster> _materials = new List<MaterialMaster>();

        public event EventHandler<MaterialAddMissingArgs> NewMaterialAdded;

        public MLTaskMaterialsAddMissingViewModel(int taskId)
        {
            _taskId = taskId;
        }

        public string SearchFilter
        {
            get => _searchFilter;
            set
            {
                SetProperty(ref _searchFilter, value);
                // The lookup runs at once on every change, including to null or empty text, caps
                // the hits at MAX_RESULT, and replaces the whole list, so row indexes from an
                // earlier result no longer apply.
                Materials = MLApplication.MLInstance.MaterialMasterManager.GetMaterials(new FieldSearchMaterialMaster() { Filter = value }, MAX_RESULT, true, false);
            }
        }

        /// <summary>
        /// A null result is swapped for an empty list, so SelectMaterial's Count check never meets
        /// null.
        /// </summary>
        public List<MaterialMaster> Materials { get => _materials; set => SetProperty(ref _materials, value ?? new List<MaterialMaster>()); }

        /// <summary>Called by the page with the index of the clicked row.</summary>
        public void SelectMaterial(int index)
        {
            // Clicks outside the current list are ignored silently; for example, index 3 after a
            // search that returned two rows does nothing.
            if (index < 0 || index >= Materials.Count)
                return;

            MaterialMaster material = Materials[index];
            TaskMissingMaterial missingMaterial = new TaskMissingMaterial();
            missingMaterial.MaterialMaster = material;
            missingMaterial.MaterialMasterId = material.Id;
            missingMaterial.TaskId = _taskId;
            missingMaterial.Quantity = 1;

            try
            {
                // Any exception from the van check ends the selection here, with its message shown
                // under a translated Error title.
                VanstockStorage.Instance.CheckMissingMaterialOnVan(missingMaterial);
            }
            catch (Exception ex)
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), ex.Message);
                return;
            }

            // The event follows the storage call, so subscribers get a material that is already
            // saved.
            TaskMaterialsStorage.Instance.SetMissingMaterialForTask(missingMaterial);
            NewMaterialAdded?.Invoke(this, new MaterialAddMissingArgs() { Material = missingMaterial });
        }
    }
}
