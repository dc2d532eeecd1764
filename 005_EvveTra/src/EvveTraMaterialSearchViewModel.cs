/*
 * Lists inventory entries that match a text filter, so the user can pick one along with a
 * quantity, and reports the pick through NewMaterialAdded. Changing SearchFilter reruns the search
 * at once: up to 100 inventories are loaded from InventoryStorage, sorted by material key and
 * swapped into the existing list. Confirm needs a selection and a quantity between zero and the
 * selected entry's stock before it raises the event. Confirm and Cancel both return to the
 * previous screen.
 */
using System;
using Appbase = EvviRel.AppBase;
using AppbaseGui = EvviRel.AppBase.Gui;
using AppbaseGuiCommand = EvviRel.AppBase.Gui.Command;
using AppbaseX = EvviRel.AppBase.X;
using XApplication = EvviRel.AppBase.X.XApplication;
using XViewModel = EvviRel.AppBase.X.XViewModel;
using MApplication = EvviRel.AppBase.MApplication;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Utils;
using MOT.Communication.Datatypes.Task;
using System.Linq;
using MOT.Storage;
using MOT.Storage.OM;
using System.Collections.Generic;
using MOT.ViewModel.Task;
using MOT.Communication.Datatypes.Lov;
using static EvviRel.AppBase.MApplication;
using System.Globalization;
using EvveTra.ViewModel;


namespace EvveTra
{
    public class EvveTraMaterialSearchViewModel : XViewModel
    {
        private string _searchFilter;
        private int _quantity;

        private ObservableRangeCollection<Inventory> _listMaterials;

        private Inventory _selectedUnusedMaterial;
        private bool _isBinLocationVisible = true;

        public event EventHandler<MaterialAddUpdateArgs> NewMaterialAdded;

        public bool IsBinlocationVisible
        {
            get => _isBinLocationVisible;
            set => this.SetProperty(ref _isBinLocationVisible, value, nameof(IsBinlocationVisible));
        }

        public string SearchFilter
        {
            get => _searchFilter;
            set
            {
                this.SetProperty(ref _searchFilter, value, nameof(SearchFilter));
                // The search runs on every assignment, including one with an unchanged value, so
                // ListMaterials must already exist.
                SearchAvailableMaterials(_searchFilter);
            }
        }

        public int Quantity
        {
            get => _quantity;
            set => this.SetProperty(ref _quantity, value, nameof(Quantity));
        }

        public ObservableRangeCollection<Inventory> ListMaterials
        {
            get => _listMaterials;
            set => this.SetProperty(ref _listMaterials, value, nameof(ListMaterials));
        }

        public Inventory SelectedUnusedMaterial
        {
            get => _selectedUnusedMaterial;
            set => this.SetProperty(ref _selectedUnusedMaterial, value, nameof(SelectedUnusedMaterial));
        }

        private AppbaseGui.MMenuCommand ConfirmCommand { get; } =
            new AppbaseGui.MMenuCommand(MApplication.GuiTranslate("Confirm", "Confirm"), null);

        private AppbaseGui.MMenuCommand CancelCommand { get; } =
            new AppbaseGui.MMenuCommand(MApplication.GuiTranslate("Cancel", "Cancel"), null);

        /// <summary>
        /// Select the unused material from the materials available or in the bin location.
        /// </summary>
        /// <param name="invId"> Id of the inventory of the unused material. </param>
        public virtual void SetSelectedUnusedMaterialId(int invId)
        {
            // Gives null when no entry has that id; SingleOrDefault throws
            // InvalidOperationException if two entries share it.
            SelectedUnusedMaterial = ListMaterials.SingleOrDefault(inv => inv.Id == invId);
        }

        public EvveTraMaterialSearchViewModel()
        {
            ConfirmCommand.OnEvent.OnEventPre = OnOkPre;
            CancelCommand.OnEvent.OnEventPre = OnCancel;

            // This must come before SearchFilter is set, because that setter searches and refills
            // this collection.
            ListMaterials = new ObservableRangeCollection<Inventory>();
            Quantity = 1;
            SearchFilter = "";
            SearchAvailableMaterials(SearchFilter);
        }

        private Appbase.EventResult OnOkPre(Appbase.MEvent ev)
        {

            // Without a selection nothing is added. A quantity above the stock in the chosen bin is refused.
            if (SelectedUnusedMaterial == null)
            {
                return Appbase.EventResult.Canceled();
            }
            // Example: with stock 3 in the bin, quantity 4 shows the warning, while 0 passes.
            if (Quantity > SelectedUnusedMaterial.Quantity || Quantity < 0)
            {
                MApplication.Instance.ShowMessage(Translate("Warning", "Warning"),
                    Translate("EvveTraMaterialSearch_QuantityWrong",
                        "You cannot choose a negative quantity o a value greater than the amount in the binlocation."));
                return Appbase.EventResult.Canceled();
            }


            if (NewMaterialAdded != null)
            {
                // The discount starts at 0. The final price is the unit price text parsed with the
                // invariant culture, so the device locale does not change it.
                NewMaterialAdded(this,
                    new MaterialAddUpdateArgs
                    {
                        discount = 0,
                        Material = SelectedUnusedMaterial.MaterialMaster,
                        finalPrice = Convert.ToDecimal(SelectedUnusedMaterial.MaterialMaster.Value.Unitprice,
                            CultureInfo.InvariantCulture),
                        quantity = Quantity,
                        binLocationId = SelectedUnusedMaterial.BinLocationId,
                        binLocationName = SelectedUnusedMaterial.BinLocationName
                    });
            }

            XApplication.Instance.BackToPreviousScreen();

            return Appbase.EventResult.Canceled();
        }

        private Appbase.EventResult OnCancel(Appbase.MEvent ev)
        {
            XApplication.Instance.BackToPreviousScreen();
            return Appbase.EventResult.Canceled();
        }

        /// <summary>
        /// Search available materials for the library screen.
        /// </summary>
        public void SearchAvailableMaterials(string filter)
        {
            InventorySearchFilter inventoryFilter = new InventorySearchFilter { Filter = filter };
            // At most 100 results are requested, and the filter text is passed to the storage
            // unchanged.
            List<Inventory> res = InventoryStorage.Instance.GetInventories(inventoryFilter, 100);
            // MaterialKey is compared ordinally, by character code, so uppercase letters sort
            // before lowercase ones.
            res.Sort(new InventoryComparer());
            // ReplaceRange swaps the contents of the existing collection, so bindings to
            // ListMaterials keep the same object.
            ListMaterials.ReplaceRange(res);
        }

        private class InventoryComparer : IComparer<Inventory>
        {
            public int Compare(Inventory x, Inventory y)
            {
                return string.Compare(x.MaterialMaster.MaterialKey, y.MaterialMaster.MaterialKey,
                    StringComparison.Ordinal);
            }
        }


        public override void AssignMenuCommands(AppbaseX.XScreen xcs)
        {
            xcs.AddMenuElement(ConfirmCommand);
            xcs.AddMenuElement(CancelCommand);
        }
    }

}
