/*
 * Lets the user edit a returned-material entry and, on Confirm, validates it and passes it to
 * OnCallBackMaterialEdited. The constructor stores the result of Cloner.Clone(toEdit) as Material,
 * loads the split-value and reason lists, and sets AvailableQuantity to the vanstock quantity
 * minus the count already returned. AssignMenuCommands must run for the Confirm entry to appear.
 * Its post handler runs CheckMaterial and calls the callback only when that returns true. Dispose
 * detaches the handler from the menu command.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using MOT.Communication.Datatypes.Lov;
using MOT.Communication.Datatypes.Warehousing.Materials;
using System.Collections.Generic;
using System.Linq;

namespace MOT.ViewModel.Logistic
{
    public class EditReturnedMaterialViewModel : EvviRel.AppBase.X.XViewModel
    {
        public bool HideInventoryRelevantChoice { get; set; }

        private readonly EvviRel.AppBase.Gui.MMenuCommand _miConfirm =
                new EvviRel.AppBase.Gui.MMenuCommand(EvviRel.AppBase.MApplication.GuiTranslate("EditReturnedMaterialViewModel_Confirm", "Confirm"), null);
        public EditReturnedMaterialViewModel(MReturnedMaterial toEdit, int alreadyReturnedCount)
        {
            // The handler is wired here and cleared in Dispose, so after disposal the menu command
            // no longer calls into this instance.
            this._miConfirm.OnEvent.OnEventPost = this.OnConfirmPost;

            this.Material = EvviRel.AppBase.Utilities.Cloner.Clone(toEdit);

            // The grant check is called with false, and its result is only stored for the view to
            // read.
            this.HideInventoryRelevantChoice = MLApplication.MLInstance.UserGrants.CanHIDE_INVENTORY_RETURNED_MATERIAL_INVENTORY_RELEVANT_CHOICE(false);

            this.BobbinBarcodeManager = MOT.Managers.UserBobbinBarcodeManager.Instance;
            this.SplitValues = MLApplication.MLInstance.LOVManager.GetLov("INVENTORY", "SPLIT_VALUE");
            this.Reasons = MLApplication.MLInstance.LOVManager.GetLov("INVENTORY", "RETURNED_MATERIAL_CODE");

            // Example: 10 in vanstock and 3 already returned give AvailableQuantity 7, so
            // CheckMaterial rejects an inventory-relevant quantity of 8. The value goes negative
            // when the returned count exceeds the vanstock quantity.
            int vanstockQuantity = MOT.Managers.VanstockManager.Instance.GetMaterialQuantity(toEdit.MaterialMasterId);
            int availableQuantity = vanstockQuantity - alreadyReturnedCount;
            this.AvailableQuantity = availableQuantity;
        }

        public System.Action<MReturnedMaterial> OnCallBackMaterialEdited { get; set; }

        public MReturnedMaterial Material { get; }

        public MOT.Managers.UserBobbinBarcodeManager BobbinBarcodeManager { get; }

        public System.Collections.Generic.List<MOT.Communication.Datatypes.Lov.MLOVEntry> SplitValues { get; }

        public System.Collections.Generic.List<MOT.Communication.Datatypes.Lov.MLOVEntry> Reasons { get; }

        /// <summary>
        /// Exposes the nullable int reason code as a string for binding. "12" stores 12, while an
        /// empty or non-numeric value such as "abc" stores null, which CheckMaterial then reports
        /// as a missing reason.
        /// </summary>
        public string ReasonCode
        {
            get => this.Material.ReasonCode?.ToString();

            set => this.Material.ReasonCode = int.TryParse(value, out var code) ? code : null;
        }

        private int _availableQuantity;
        private bool _errorDescriptionEnabled;
        private bool _barcodeEnabled;
        private string _barcode;
        private string _selectedMaterialDestination;
        private string _errorText;

        public bool ErrorDescriptionEnabled
        {
            get => this._errorDescriptionEnabled;
            set => SetProperty(ref this._errorDescriptionEnabled, value);
        }

        public bool BarcodeEnabled
        {
            get => this._barcodeEnabled;
            set => SetProperty(ref this._barcodeEnabled, value);
        }

        public int AvailableQuantity
        {
            get => this._availableQuantity;
            set => SetProperty(ref this._availableQuantity, value);
        }

        public List<MLOVEntry> MaterialDestinationList { get; set; }

        public string SelectedMaterialDestination
        {
            get => this._selectedMaterialDestination;
            set => SetProperty(ref this._selectedMaterialDestination, value);
        }

        public string ErrorText
        {
            get => this._errorText;
            set => SetProperty(ref this._errorText, value);
        }

        public string Barcode
        {
            get => this._barcode;
            set => SetProperty(ref this._barcode, value);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            this._miConfirm.OnEvent.OnEventPost = null;
        }

        public override void AssignMenuCommands(EvviRel.AppBase.X.XScreen xcs)
        {
            xcs.AddMenuElement(this._miConfirm);
        }

        private void OnConfirmPost(MEvent ev, EventResult param)
        {
            if (!this.CheckMaterial())
                return;

            // OnCallBackMaterialEdited has to be set before Confirm is used, because it is invoked
            // without a null check. It receives Material, the object built from
            // Cloner.Clone(toEdit), not toEdit.
            this.OnCallBackMaterialEdited(this.Material);
        }

        /// <summary>
        /// The else-if chain keeps only the first failing rule, in this order: the quantity against
        /// AvailableQuantity for inventory-relevant material, then the serial, batch and split
        /// values the material master requires, then a reason code that matches an entry of Reasons
        /// by string. The vanstock lookup after the chain always runs. If it finds nothing for
        /// inventory-relevant material, its message replaces any earlier one. At most one warning
        /// is shown, and then the method returns false.
        /// </summary>
        protected virtual bool CheckMaterial()
        {
            string error = null;

            if (this.Material.InventoryRelevant && this.AvailableQuantity < this.Material.Quantity)
            {
                error = MApplication.Translate("EditReturnMaterial_WrongQuantity", "There are not enough materials in vanstock");
            }
            else if (this.Material.MaterialMaster.SerialNumberManaged && string.IsNullOrEmpty(this.Material.SerialNr))
            {
                error = MApplication.Translate("EditReturnMaterial_WrongSerialNr", "Material is serial managed: provide a valid value");
            }
            else if (this.Material.MaterialMaster.BatchNrManaged && string.IsNullOrEmpty(this.Material.BatchNumber))
            {
                error = MApplication.Translate("EditReturnMaterial_WrongBatchNr", "Material is batch nr. managed: provide a valid value");
            }
            else if (this.Material.MaterialMaster.SplitValueManaged && string.IsNullOrEmpty(this.Material.SplitValue))
            {
                error = MApplication.Translate("EditReturnMaterial_WrongSplit", "Material is split managed: provide a valid value");
            }
            else if (this.Material.ReasonCode is null || this.Reasons.All(r => r.Code != this.Material.ReasonCode?.ToString()))
            {
                error = MApplication.Translate("EditReturnMaterial_WrongReason", "Select a reason");
            }

            // A split value that does not parse as an int is passed as null. For example, "A1"
            // searches without a split value, while "3" searches with 3.
            var inventory = MOT.Storage.InventoryStorage.Instance.FindInventory(this.Material.MaterialMasterId,
                                                                                this.Material.SerialNr,
                                                                                null,
                                                                                null,
                                                                                int.TryParse(this.Material.SplitValue, out var splitValue) ? splitValue : null,
                                                                                this.Material.BatchNumber);
            if (this.Material.InventoryRelevant && inventory is null)
            {
                error = MApplication.Translate("EditReturnMaterial_MaterialNotPresent", "Material not present in vanstock");
            }

            if (!string.IsNullOrEmpty(error))
            {
                string translation = MApplication.Translate("Error", "Error");
                MLApplication.MLInstance.ShowMessage(translation, error, EvviRel.AppBase.MessageType.Warn);
                return false;
            }

            return true;
        }

        public const string Stackmark = "EditReturnedMaterialViewModel";
    }
}
