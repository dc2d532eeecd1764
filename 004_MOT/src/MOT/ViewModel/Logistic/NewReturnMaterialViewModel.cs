/*
 * Lets the user collect materials and return them to a warehouse. Add opens a material master
 * search limited to managed, active, van-stock materials. Chosen materials come back through
 * OnAddMaterial and become rows with quantity 1 and a local Id. Done validates the rows and moves
 * each inventory-relevant one to its destination storage location, lowering local inventory. It
 * then sends backflow tracking for the moves that succeeded and clears the list. Any failed call
 * is shown as a message, either by OnDonePre or by BackflowTrackingHandler.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.UIXView.Elements;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Elements.Composed;
using EvviRel.AppBase.UIXView.Elements.Styles;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.KOBinding.KOItems;
using EvviRel.AppBase.UIXView.Renderers.standard;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using MOT.Communication;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Warehousing.Materials;
using MOT.Storage;
using System;
using System.Collections.Generic;
using System.Linq;

#pragma warning disable IDE1006 // Naming rule violation: These words must begin with upper case characters

namespace MOT.ViewModel.Logistic
{
    public class NewReturnMaterialViewModel : XViewModel
    {
        /// <summary>
        /// This is the navigation marker that OnAddMaterial returns to after the search screen.
        /// </summary>
        public const string Stackmark = nameof(NewReturnMaterialViewModel);

        public const string HtmlView = "/logistics/NewReturnMaterial.html";

        public ObservableRangeCollection<MCustomReturnedMaterial> ReturnedMaterials { get; set; }

        /// <summary>
        /// This counter numbers the rows starting at 0, and DeleteById relies on those numbers.
        /// Clear does not reset it, so Ids stay unique for the life of the instance.
        /// </summary>
        protected int idx;

        public int? BoIdSearch { get; set; }
        private readonly MMenuCommand MiAdd = new(MApplication.GuiTranslate("NewReturnMaterial.Add", "Add"), null);

        private readonly MMenuCommand MiDone = new(MApplication.GuiTranslate("NewReturnMaterial.Done", "Done"), null);

        public NewReturnMaterialViewModel()
        {
            MiAdd.Set(OnSearchPre);
            // Done is registered with a confirmation question along with its handler.
            MiDone.Set(MApplication.Translate("NewReturnMateria.Confirm", "Confirm creation of return materials?"),
                OnDonePre);
            ReturnedMaterials = new ObservableRangeCollection<MCustomReturnedMaterial>();
        }

        #region Events

        protected virtual EventResult OnSearchPre(MEvent ev)
        {
            // Navigation is first reset to this screen's first model, so the search screen opens
            // on top of it.
            XApplication.Instance.BackToFirstScreenModel(this, true);

            // show search screen
            var vm = MLApplication.MLInstance.MLViewModelFactory.CreateMaterialMasterSearchViewModel(
                new FieldSearchMaterialMaster()
                {
                    BoId = BoIdSearch,
                    Managed = true,
                    Active = true
                }, false);
            vm.ShowStockFilter = true;
            vm.ShowPurchaseFilter = false;
            vm.AllowAdding = true;
            vm.OnlyVanStock = true;
            // The search screen calls OnAddMaterial with the materials the user picked.
            vm.OnMaterialMasterSelected += OnAddMaterial;
            var screen = MLApplication.MLInstance.XViewFatory.CreateMaterialMasterSearch(vm);
            XApplication.Instance.NavigateTo(screen, NavigationType.Back);
            return null;
        }

        
        private EventResult OnDonePre(MEvent ev)
        {
            // An empty list cancels the event, and no service call is made.
            if (ReturnedMaterials.IsNullOrEmpty())
            {
                return EventResult.Canceled();
            }

            // A single invalid row blocks the whole submit. The method returns before Clear, so
            // the rows stay for correction.
            if (ReturnedMaterials.Count(x => !x.IsValid) > 0)
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"),
                    MApplication.Translate("NewReturnMateria.Error", "There are invalid materials!"));
                return null;
            }


            List<MCustomReturnedMaterial> success = new List<MCustomReturnedMaterial>();
            List<string> errors = new List<string>();
            try
            {
                foreach (var rm in ReturnedMaterials.Where(rm => rm.InventoryRelevant))
                {
                    int? splitValue = null;
                    // SplitValue is parsed as text: "3" gives 3, while empty, null or non-numeric
                    // text gives null.
                    if (int.TryParse(rm.SplitValue, out var splitValueInt))
                        splitValue = splitValueInt;

                    try
                    {
                        // The local quantity is lowered only after the service move returns. If
                        // either call throws, the row's message goes to errors and the row is left
                        // out of success, while the loop continues with the next row.
                        MonoService.Instance.MoveMaterialReturnToWarehouse(rm.MaterialMaster.Id,
                                rm.Quantity, rm.DestStorageLocationId,
                                rm.SerialNr, null, rm.BatchNumber, splitValue);
                        InventoryStorage.Instance.UpdateQuantity(rm.MaterialMaster.Id, -rm.Quantity, rm.SerialNr,
                            null, false, splitValue, rm.BatchNumber);
                        success.Add(rm);
                    }
                    catch (Exception e)
                    {
                        Logger.error(
                            $"{this}.OnDonePre: FAILED MaterialId:'{rm.MaterialMaster.Id}' - SerialNr:'{rm.SerialNr}' " +
                            $"- BatchNumber:'{rm.BatchNumber}' - SplitValue:'{splitValue}'");
                        Logger.error(e);
                        errors.Add(e.Message);
                    }
                }
                
                if (!success.IsNullOrEmpty())
                {
                    // Only successful rows are reported, cast to MReturnedMaterial. Errors from
                    // this asynchronous call surface through BackflowTrackingHandler.
                    MonoService.Instance.SetBackFlowTracking<BackflowTrackingHandler>(new BackflowTrackingHandler(), null, null, success.Cast<MReturnedMaterial>().ToList());
                }
            }
            catch (Exception e)
            {
                Logger.error(e);
                MLApplication.MLInstance.ShowMessage(MApplication.Translate("Error", "Error"),
                    e.Message);
            }
            finally
            {
                // This runs even after an outer exception. Per-row errors are joined one per line,
                // and a synchronization is forced right away.
                if (!errors.IsNullOrEmpty())
                {
                    MLApplication.MLInstance.ShowMessage(MApplication.Translate("Error", "Error"),
                        String.Join("\n", errors));
                    MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNowAsync();
                }
               
            }

            // The list is cleared after any submit that passed validation, including one with
            // failed rows.
            ReturnedMaterials.Clear();
            return null;
        }

        protected void OnAddMaterial(List<IMaterialMaster> list)
        {
            // The pre step cancels on a null list and otherwise passes the list on. The background
            // step adds the rows. The post step navigates back to this screen's marker.
            var ev = new MEventHandler
            {
                OnEventPre = ev => list == null ? EventResult.Canceled() : EventResult.OK(list),
                OnEventBackground = OnAddBackground,
                OnEventPost = ((ev, result) =>
                {
                    XApplication.Instance.BackToPreviousMarker(Stackmark, true);
                })
            };
            MApplication.Instance.Platform.ExecuteEvent(ev, null);
        }

        protected virtual EventResult OnAddBackground(MEvent ev, EventResult preResult)
        {
            var list = preResult.ResultValue as List<IMaterialMaster>;
            ReturnedMaterials.AddRange(list.Select(mm => new MCustomReturnedMaterial()
            {
                MaterialMasterId = mm.Id,
                MaterialMaster = new MMaterialMaster(mm),
                Quantity = 1,
                Id = idx++,
                InventoryRelevant = true,
                SerialNr = mm.SerialNumberManaged ? "" : null
            }));
            return EventResult.OK(null);
        }

        #endregion

        #region Actions

        public virtual void SelectById(int id)
        {
        }

        public virtual void DeleteById(int id)
        {
            // The row with the matching local Id is removed, then navigation returns to this
            // screen.
            ReturnedMaterials.RemoveAll(x => x.Id == id);
            XApplication.Instance.BackToFirstScreenModel(this, true);
        }

        #endregion

        public override void AssignMenuCommands(XScreen xcs)
        {
            xcs.AddMenuElement(MiDone);
            xcs.AddMenuElement(MiAdd);
        }
    }
    
    
    
        
public class BackflowTrackingHandler : MOT.Communication.IAsyncResultHandler<object>
    {
        /// <summary>
        /// The result is ignored. Only an exception is shown to the user and logged.
        /// </summary>
        public void AsyncResultHandler(MRpcMessage msg, object result, Exception exception)
        {
            if (exception != null)
            {
                MApplication.Instance.ShowMessage(
                    MApplication.Translate("Error", "Error"),
                    exception.Message);
                Logger.error(exception);
            }
        }
    }

}
