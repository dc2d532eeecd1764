/*
 * A view model for a screen that records one inventory adjustment for a single material. The user
 * filters the material list by search or barcode scan, then picks a material, a quantity
 * difference, a reason and a bin location. RefreshMaterials builds a material search from the
 * Filter and the current van stock and replaces the Materials contents. OnOkPre validates the OK
 * command, OnOkBack sends the adjustment and updates local storage, and OnOkPost leaves the
 * screen. The remove command asks for confirmation, then sends a request built after clearing the
 * difference; all of these read the shared selection, serial number, difference and reason fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase.X;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Utils;
using MOT.Storage;
using MOT.Storage.OM;
using MOT.Managers;
using MOT.Sql.warehousing;
using MOT.Communication;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Warehousing;
using MOT.Communication.Datatypes.Lov;

namespace MOT.ViewModel.Vanstock.Old
{
    public class MLNewInventoryItemViewModel : XViewModel
    {
        /// <summary>
        /// Scan menu command whose handler is OnScanPre, wired in the constructor; it is added to
        /// the menu only when IsShowScanCommand is true.
        /// </summary>
        protected MMenuCommand miScanCommand;

        public string DifferenceLabel { get; set; }

        public string Title { get; private set; }

        public bool IsShowScanCommand { get; protected set; }

        /// <summary>
        /// True only when the SYNC_FILTERED_CACHE parameter is exactly "1"; this class never reads
        /// it itself, so the view decides whether a remote search is offered.
        /// </summary>
        public bool RemoteSearchAllowed { get; private set; }


        private bool _specificMaterial;

        public bool SpecificMaterial
        {
            get { return _specificMaterial; }
            set { SetProperty(ref _specificMaterial, value, nameof(SpecificMaterial)); }
        }


        private ObservableRangeCollection<MaterialMaster> _materials;
        /// <summary>
        /// RefreshMaterials fills this collection through Set rather than assigning a new one, so a
        /// bound list keeps the same instance.
        /// </summary>
        public ObservableRangeCollection<MaterialMaster> Materials
        {
            get { return _materials; }
            private set { SetProperty(ref _materials, value, nameof(Materials)); }
        }


        protected MaterialMaster _selectedMaterial;

        /// <summary>
        /// Picking a non-null material resets the entry state. A serial-managed material starts at
        /// difference 1 with an empty serial number and shows the remove command; any other
        /// material starts at difference 0 with a null serial number and hides it. Assigning null
        /// stores null but skips this reset and the custom action.
        /// </summary>
        public MaterialMaster SelectedMaterial
        {
            get { return _selectedMaterial; }
            set
            {
                SetProperty(ref _selectedMaterial, value, nameof(SelectedMaterial));

                if (_selectedMaterial != null)
                {
                    // An empty serial number does not touch Difference in the SerialNumber setter,
                    // so the 1 set just before survives.
                    if (_selectedMaterial.SerialNumberManaged)
                    {
                        Difference = 1;
                        SerialNumber = "";
                        _removeCmd.Visible = true;
                    }
                    else
                    {
                        SerialNumber = null;
                        Difference = 0;
                        _removeCmd.Visible = false;
                    }

                    SelectedMaterialCustomAction();
                }
            }
        }

        /// <summary>
        /// Hook for derived classes, run after the reset above whenever a non-null material is
        /// selected; it is empty here.
        /// </summary>
        protected virtual void SelectedMaterialCustomAction()
        {

        }

        public void SetSelectedMaterialId(Int32 id)
        {
            SelectedMaterialId = id;
        }

        /// <summary>
        /// Returns -1 when nothing is selected, the same id the constructor's placeholder carries,
        /// so OnOkPre treats both as "no material". Setting looks the id up in Materials, and an id
        /// that is not listed selects null.
        /// </summary>
        public Int32 SelectedMaterialId
        {
            get
            {
                if (SelectedMaterial == null)
                    return -1;
                else
                    return SelectedMaterial.Id;
            }
            set
            {
                SelectedMaterial = Materials.FirstOrDefault(mm => { return mm.Id == value; });
            }
        }


        private Int32 _difference;

        public Int32 Difference
        {
            get { return _difference; }
            set { SetProperty(ref _difference, value, nameof(Difference)); }
        }

        public Int32 OriginalQuantity { get; private set; }


        private String _serialNumber;

        /// <summary>
        /// A non-empty serial number forces Difference to 1; clearing the serial number leaves
        /// Difference unchanged.
        /// </summary>
        public String SerialNumber
        {
            get { return _serialNumber; }
            set
            {
                SetProperty(ref _serialNumber, value, nameof(SerialNumber));
                if (!String.IsNullOrEmpty(value))
                    Difference = 1;
            }
        }
        public List<MOT.Communication.Datatypes.Lov.MLOVEntry> ReasonsList { get; set; }

        private MLOVEntry _selectedReason;
        public MLOVEntry SelectedReason
        {
            get { return _selectedReason; }
            set { SetProperty(ref _selectedReason, value, nameof(SelectedReason)); }
        }

        /// <summary>
        /// Maps a code to the first ReasonsList entry with that code, so an unknown code selects
        /// null; ReasonsList must be set before this setter is used.
        /// </summary>
        public string SelectedReasonCode
        {
            get
            {
                if (_selectedReason != null)
                {
                    return _selectedReason.Code;
                }
                return null;
            }
            set
            {
                this.SelectedReason = ReasonsList.FirstOrDefault(r => r.Code == value);
            }
        }

        public List<IBinLocation> BinLocationsList { get; set; }
        private IBinLocation _selectedBinbLocation;
        public IBinLocation SelectedBinLocation
        {   
            get { return _selectedBinbLocation; }
            set { SetProperty(ref _selectedBinbLocation, value, nameof(SelectedBinLocation)); }
        }

        /// <summary>
        /// Null when no bin location is selected; setting picks the first BinLocationsList entry
        /// with that id, so BinLocationsList must be non-null.
        /// </summary>
        public Int32? SelectedBinLocationId
        {
            get
            {
                if (_selectedBinbLocation != null)
                {
                    return _selectedBinbLocation.Id;
                }
                else return null;
            }
            set
            {
                this.SelectedBinLocation = BinLocationsList.FirstOrDefault(bl => bl.Id == value);
            }
        }

        private String _filter;
        /// <summary>
        /// Filter for material list
        /// </summary>
        public String Filter
        {
            get { return _filter; }
            set { SetProperty(ref _filter, value, nameof(Filter)); }
        }

        private readonly MMenuCommand _okCmd;
        private readonly MMenuCommand _cancelCmd;
        private readonly MMenuCommand _removeCmd;

        /// <summary>
        /// Both searches share RefreshMaterials; this one passes false as the localSearch argument
        /// to GetMaterialsAsync.
        /// </summary>
        public void ExecuteRemoteSearch()
        {
            RefreshMaterials(false);
        }


        public void ExecuteLocalSearch()
        {
            RefreshMaterials();
        }

        /// <summary>
        /// The method is async void, so callers do not wait for it. Errors become a message box
        /// instead of propagating, and the activity screen is hidden in finally whether the search
        /// succeeded or failed.
        /// </summary>
        private async void RefreshMaterials(Boolean localSearch = true)
        {
            try
            {
                MLApplication.Instance.Platform.ShowActivityScreen(true);

                // BoId stays null when there is no current van stock, and the search is then not
                // narrowed by it.
                Int32? BoId = null;
                MOT.Storage.OM.Vanstock mvanstock = VanstockManager.Instance.Vanstock;
                if (mvanstock != null)
                    BoId = mvanstock.BoId;
                Boolean BO_SELECTED = "1".Equals(ParametersStorage.Instance.Get("INV_CREATE_VAN_BO"));

                // Uses the current Filter with like-matching, Managed set and Stockonly cleared,
                // narrowed by BoId when present.
                FieldSearchMaterialMaster fsMaterialMaster = new FieldSearchMaterialMaster()
                {
                    Filter = _filter,
                    Ordering = null,
                    Managed = true,
                    Stockonly = false,
                    BoId = BoId,
                    FilterMatchingType = FieldSearchMaterialMaster.FilterMatchType.fmtLike
                };

                List<MaterialMaster> matlist = await MLApplication.MLInstance.MaterialMasterManager.GetMaterialsAsync(fsMaterialMaster, localSearch);

                Materials.Set(matlist);
            }
            catch (Exception ex)
            {
                MLApplication.MLInstance.ShowMessage(MApplication.Translate("Error", "Error"),
                    ex.Message, MessageType.Error);
            }
            finally
            {
                MLApplication.Instance.Platform.HideActivityScreen();
            }
        }

        /// <summary>
        /// Runs the parameterless constructor first, which selects the placeholder. The given
        /// material then goes straight into the backing field, so the setter's reset does not run
        /// and difference, serial number and remove visibility keep the placeholder's values.
        /// </summary>
        public MLNewInventoryItemViewModel(MaterialMaster masterialMaster) : this()
        {
            _selectedMaterial = masterialMaster;
            SpecificMaterial = true;
        }

        public MLNewInventoryItemViewModel()
        {
            miScanCommand = new MMenuCommand(MApplication.GuiTranslate("TaskContactsView_Scan", "Scan"), null);

            _materials = new ObservableRangeCollection<MaterialMaster>();
            IsShowScanCommand = true;
            RemoteSearchAllowed = "1".Equals(ParametersStorage.Instance.Get("SYNC_FILTERED_CACHE"));
            Title = MApplication.Translate("NewInventoryItem_Title_Creation", "(creation)");
            miScanCommand.OnEvent = new MEventHandler(OnScanPre);
            // OriginalQuantity feeds the negative-stock check in OnOkPre.
            OriginalQuantity = 1;
            _difference = 0;
            DifferenceLabel = MApplication.Translate("NewInventoryItem_QuantityLabel", "Quantity");

            Materials = new ObservableRangeCollection<MOT.Storage.OM.MaterialMaster>();



            // OnOkPre holds the validation, OnOkBack the sending and storing, and OnOkPost the
            // return to the previous screen.
            MEventHandler okCmdEH = new MEventHandler(OnOkPre, OnOkBack, OnOkPost);
            // Cancel returns to the previous screen itself and reports Canceled.
            MEventHandler cancelCmdEH = new MEventHandler((ev) =>
            {
                EvviRel.AppBase.X.XApplication.Instance.BackToPreviousScreen();
                return EventResult.Canceled();
            });


            _okCmd = new MMenuCommand(MApplication.GuiTranslate("Ok", "Ok"), okCmdEH);
            _cancelCmd = new MMenuCommand(MApplication.GuiTranslate("Cancel", "Cancel"), cancelCmdEH);

            _removeCmd = new MMenuCommand(MApplication.GuiTranslate("Remove", "Remove"), new MEventHandler(ev =>
            {
                DoRemoveMaterial();

                return EventResult.Canceled();
            }));

            // Reasons come from the INVENTORY / INVENTORY_ADJUSTMENT list of values and are later
            // checked against the difference in OnOkPre.
            ReasonsList = MLApplication.MLInstance.LOVManager.GetLov("INVENTORY", "INVENTORY_ADJUSTMENT", true);

            MOT.Storage.OM.Vanstock mvanstock = VanstockManager.Instance.Vanstock;
            // With no current van stock both stay null, and BuildMIAReq then sends no bin
            // location; otherwise the first bin location is preselected.
            BinLocationsList = mvanstock?.BinLocations;
            SelectedBinLocation = mvanstock?.BinLocations.FirstOrDefault();

            // This must stay after _removeCmd is created, because the SelectedMaterial setter
            // writes _removeCmd.Visible. The placeholder is non-null, but OnOkPre rejects it by
            // its id, and SelectedMaterialId reports -1 for it.
            SelectedMaterial = new MaterialMaster() { Id = -1 };
        }



        /// <summary>
        /// Opens the platform barcode scanner and writes the scanned text into Filter on the UI
        /// thread through PostponeExecuteInUI. It does not start a search by itself.
        /// </summary>
        protected virtual EventResult OnScanPre(MEvent ev)
        {
            MApplication.Instance.Platform.ScanBarcode((scan) =>
            {
                MApplication.Instance.PostponeExecuteInUI(() =>
                {
                    Filter = scan;
                });
            }, MApplication.Translate("TaskContactsView_DescriptionForScanCountMultipleMaterial", "Scan the barcode of the product"));
            return EventResult.Canceled();
        }



        /// <summary>
        /// Checks in order that a material is chosen, that a serial-managed material with a serial
        /// number has difference 1, and that the difference is non-zero. It then checks that a
        /// reason with a code is chosen, that the reason accepts the difference, and that stock
        /// stays non-negative. Each failure shows a message; the serial case returns Canceled and
        /// the others return null.
        /// </summary>
        protected virtual EventResult OnOkPre(MEvent ev)
        {

            if (SelectedMaterialId == -1)
            {
                MLApplication.MLInstance.ShowMessage(MApplication.Translate("NewInventoryItem_MissingMaterialTitle", "Missing Material"),
                    MApplication.Translate("NewInventoryItem_MissingMaterialMsg", "A material must be selected"), MessageType.Error);

                return null;
            }

            // The SerialNumber setter already forces Difference to 1 for a non-empty serial, so
            // this only triggers if Difference was changed after the serial was entered.
            if (_selectedMaterial.SerialNumberManaged && !string.IsNullOrEmpty(SerialNumber) && _difference != 1)
            {
                MLApplication.MLInstance.ShowMessage(MApplication.Translate("Error", "Error"),
                    MApplication.Translate("NewInventoryItem_QuantityForSerialManagedMustBeOne", "Quantity for serial managed material must be 1."),
                    MessageType.Error);
                return EventResult.Canceled();
            }


            if (_difference == 0)
            {
                MLApplication.MLInstance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("NewInventoryItem_QuantityNotSetMsg", "Invalid value for quantity"), MessageType.Error);
                return null;
            }

            if (_selectedReason == null || _selectedReason.Code == null)
            {
                MLApplication.MLInstance.ShowMessage(MApplication.Translate("NewInventoryItem_MissingReasonTitle", "Missing Reason"),
                    MApplication.Translate("NewInventoryItem_MissingReasonMsg", "A reason must be selected"), MessageType.Error);
                return null;
            }

            if (!_selectedReason.IsRestrictionConformant(_difference))
            {
                MLApplication.MLInstance.ShowMessage(MApplication.Translate("NewInventoryItem_InvalidDifferenceRestrictionTitle", "Invalid Restriction"),
                    MApplication.Translate("NewInventoryItem_InvalidDifferenceRestrictionMsg", "The difference is not conformant with the reason"), MessageType.Error);
                return null;
            }

            // With OriginalQuantity fixed at 1, a difference of -1 gives 1 + -1 = 0 and passes,
            // while -2 gives -1 and is rejected.
            if ((OriginalQuantity + _difference) < 0)
            {
                MLApplication.MLInstance.ShowMessage(MApplication.Translate("NewInventoryItem_InvalidDifferenceFromUserTitle", "Invalid value for quantity"),
                    MApplication.Translate("NewInventoryItem_InvalidDifferenceFromUserMsg", "The entered quantity is causing a negative value in the storage"), MessageType.Error);
                return null;
            }

            return EventResult.OK(null);
        }

        /// <summary>
        /// Sends the request, then saves the selected material to the local database. It then
        /// applies the request's quantity to local inventory at the selected bin location without
        /// waiting for the server; AsyncHandler reports a failure later.
        /// </summary>
        private EventResult OnOkBack(MEvent ev, EventResult param)
        {
            MInventoryAdjustmentRequest invAdjReq = SendInventoryAdjustmentRequest();

            MLApplication.MLInstance.DB.Create(_selectedMaterial, true);

            InventoryStorage.Instance.UpdateQuantity(invAdjReq.MaterialMasterId, invAdjReq.Quantity, invAdjReq.SerialNumber, SelectedBinLocationId, false, null, invAdjReq.BatchNumber);

            if (invAdjReq == null) return EventResult.Canceled();

            return EventResult.OK(invAdjReq);
        }

        /// <summary>
        /// Handles the server reply to an adjustment. On an exception it shows the message and
        /// forces a synchronization at once; a successful reply needs no action.
        /// </summary>
        public class AsyncHandler : IAsyncResultHandler<Object>
        {
            public void AsyncResultHandler(MRpcMessage msg, Object result, Exception exception)
            {
                if (exception != null)
                {
                    MLApplication.MLInstance.ShowMessage(MApplication.Translate("Error", "Error"),
                        exception.Message, MessageType.Error);
                    MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNow();
                }
            }
        }

        private void OnOkPost(MEvent ev, EventResult param)
        {
            EvviRel.AppBase.X.XApplication.Instance.BackToPreviousScreen();
        }

        /// <summary>
        /// A serial-managed material with a serial number always sends quantity 1 regardless of
        /// Difference, and any other material sends Difference as it is. The request is returned
        /// right after being handed to the service, before any reply arrives.
        /// </summary>
        private MInventoryAdjustmentRequest SendInventoryAdjustmentRequest()
        {
            Int32 difQty;

            if (_selectedMaterial.SerialNumberManaged && !String.IsNullOrEmpty(SerialNumber))
                difQty = 1;
            else
                difQty = _difference;

            MInventoryAdjustmentRequest invAdjReq = BuildMIAReq(difQty);

            MLApplication.MLInstance.MonoService.InventoryAdjustment<AsyncHandler>(new AsyncHandler(), invAdjReq);


            return invAdjReq;
        }

        /// <summary>
        /// Derived classes can override this to build a different request. BinLocationId is null
        /// when BinLocationsList is null or empty.
        /// </summary>
        protected virtual MInventoryAdjustmentRequest BuildMIAReq(Int32 diffQty)
        {
            MInventoryAdjustmentRequest invAdjReq = new MInventoryAdjustmentRequest()
            {
                Quantity = diffQty,
                SerialNumber = _serialNumber,
                Reason = _selectedReason.Code,
                MaterialMasterId = _selectedMaterial.Id,
                BinLocationId = BinLocationsList == null || BinLocationsList.Count() == 0 ? null : SelectedBinLocationId
            };
            return invAdjReq;
        }

        /// <summary>
        /// Asks for confirmation and, on OK, clears the difference and sends a request. A
        /// non-serial material therefore sends quantity 0, while a serial-managed one with a serial
        /// number still sends 1. The second callback then applies that quantity to local inventory
        /// with no bin location.
        /// </summary>
        private void DoRemoveMaterial()
        {

            MEventHandler okEvent = new MEventHandler((ev, result) =>
            {
                // Writes the field directly, so no change notification is raised for Difference.
                _difference = 0;
                MInventoryAdjustmentRequest invAdjReq = SendInventoryAdjustmentRequest();

                if (invAdjReq != null)
                {
                    return EventResult.OK(invAdjReq);
                }

                return EventResult.Canceled();
            }, (ev, result) =>
            {
                MInventoryAdjustmentRequest invAdjReq = (MInventoryAdjustmentRequest)result.ResultValue;
                InventoryStorage.Instance.UpdateQuantity(invAdjReq.MaterialMasterId, invAdjReq.Quantity, invAdjReq.SerialNumber, null, false, null, invAdjReq.BatchNumber);

            });

            MLApplication.MLInstance.ShowConfirmMessage(MApplication.Translate("NewInventoryItem_RemoveConfirmTitle", "Confirm"),
                                                        MApplication.Translate("NewInventoryItem_RemoveConfirmMsg", "Are you sure you want to remove the entry?"),
                                                        okEvent);
        }

        /// <summary>
        /// Cancel is added before OK, and the scan command only when IsShowScanCommand is set,
        /// which the constructor sets to true.
        /// </summary>
        public override void AssignMenuCommands(XScreen xcs)
        {
            xcs.AddMenuElement(_cancelCmd);
            xcs.AddMenuElement(_okCmd);

            if (IsShowScanCommand)
                xcs.AddMenuElement(miScanCommand);
        }
    }
}
