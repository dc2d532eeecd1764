/*
 * Lets the user pick a stock entry of a storage location and hands it to a callback instead of
 * storing a selection. The constructor sets the location id on the UI side and clears Stock in the
 * background. The SelectedStock setter forwards each non-null value to the callback.
 */
using System;
using MOT.Storage.OM;
using MOT.ViewModel.Vanstock.New;
using EvviRel.AppBase;
using MOT.Sql.warehousing;

namespace MOT.ViewModel.Logistic
{
    /// <summary>
    /// Search for materials of a storage location
    /// </summary>
    public class MlSearchSlMaterial : MlVanstockViewModelNew
    {
        private Action<IStock> onMaterialSelected;

        public StorageLocation SelectedLocation { get; set; }

        public MlSearchSlMaterial(StorageLocation selectedLocation, Action<IStock> onMaterialSelected)
        {
            this.onMaterialSelected = onMaterialSelected;

            MLApplication.MLInstance.PostponeExecuteInUI(() =>
            {
                _selectedLocationId = selectedLocation.Id;
            });


            MLApplication.MLInstance.PostponeExecuteBack(() => { Stock.Clear(); },true);
        }

        /// <summary>
        /// Left empty, so this search screen adds no menu entries.
        /// </summary>
        public override void AssignMenuCommands(EvviRel.AppBase.X.XScreen xcs)
        {
        }

        public override IStock SelectedStock
        {
            get { return this._selectedStock; }

            set
            {
                if (value != null)
                {
                    onMaterialSelected.Invoke(value);
                }
            }
        }
    }


}
