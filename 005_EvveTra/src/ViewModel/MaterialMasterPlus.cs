/*
 * Wraps a material master record, and optionally one inventory entry, as a bindable view model
 * whose settable properties all go through SetProperty of BindableBase. The two-argument
 * constructor copies id, key, description, substitution and availability flags from the material,
 * and id, quantity and bin location from the inventory, straight into the backing fields, so
 * construction makes no SetProperty calls. The parameterless constructor leaves every field at its
 * default and MaterialMaster null.
 */
using EvviRel.AppBase.Model;

namespace EvveTra.ViewModel {
    public class MaterialMasterPlus : BindableBase {
        private int      _materialMasterId;
        private int?     _inventoryId;

        // ReSharper disable once InconsistentNaming
        private string   _materialKey;
        private string   _materialDescription;
        private int?     _quantity;
        private string   _binLocName;
        private bool     _substituted;
        private bool     _availableCentralWarehouse;
        private bool     _availableLocalWareHouse;
        private bool     _availableVanStock;

        public int MaterialMasterId {
            get => _materialMasterId;
            set => SetProperty(ref _materialMasterId, value);
        }

        /// <summary>
        /// Get-only and assigned only by the two-argument constructor; the property setters change
        /// only the copied fields, never this record.
        /// </summary>
        public MOT.Storage.OM.MaterialMaster MaterialMaster { get; }

        public int? InventoryId {
            get => _inventoryId;
            set => SetProperty(ref _inventoryId, value);
        }

        public string MaterialKey {
            get => _materialKey;
            set => SetProperty(ref _materialKey, value);
        }

        public string MaterialDescription {
            get => _materialDescription;
            set => SetProperty(ref _materialDescription, value);
        }

        public int? Quantity {
            get => _quantity;
            set => SetProperty(ref _quantity, value);
        }

        public string BinLocName {
            get => _binLocName;
            set => SetProperty(ref _binLocName, value);
        }

        public bool Substituted {
            get => _substituted;
            set => SetProperty(ref _substituted, value);
        }

        public bool AvailableCentralWarehouse {
            get => _availableCentralWarehouse;
            set => SetProperty(ref _availableCentralWarehouse, value);
        }

        public bool AvailableLocalWareHouse {
            get => _availableLocalWareHouse;
            set => SetProperty(ref _availableLocalWareHouse, value);
        }
        
        public bool AvailableVanStock {
            get => _availableVanStock;
            set => SetProperty(ref _availableVanStock, value);
        }

        public MaterialMasterPlus() { }

        /// <summary>
        /// mat and mat.Value are dereferenced, so both must be non-null. With inv null, InventoryId
        /// and Quantity stay null while BinLocName becomes an empty string rather than null.
        /// </summary>
        public MaterialMasterPlus(MOT.Storage.OM.MaterialMaster mat, MOT.Storage.OM.Inventory inv = null) {
            MaterialMaster = mat;
            _materialMasterId = mat.Id;
            _materialKey = mat.MaterialKey;
            _materialDescription = mat.Description;
            _inventoryId = inv?.Id;
            _quantity = inv?.Quantity;
            _binLocName = inv != null ? inv.BinLocationName : "";
            _substituted = mat.Value.Substituted;
            // A null availability counts as not available, e.g. CentralWhAvailable null gives
            // false.
            _availableCentralWarehouse = mat.Value.CentralWhAvailable ?? false;
            _availableLocalWareHouse = mat.Value.LocalWhAvailable ?? false;
            _availableVanStock = mat.VanstockAvailable;
        }
    }
}
