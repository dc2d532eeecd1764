/*
 * Extends the base purchase order view model so that choosing a kit in the material search adds
 * one order line per kit material. When the search raises KitSelected, a background step loads the
 * material masters for all kit ids in one query. It then caches each found material and creates a
 * line with the kit quantity times the multiplier. The post step appends these lines to the order,
 * refreshes the menu and returns to the purchase order view marker.
 */
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase;
using EvviRel.AppBase.X;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Utils;
using MOT.ViewModel;
using MOT.ViewModel.PurchaseOrder;
using EvveTra.Sql.SE;
using ch.evvirel.mlogistics.core;
using MOT.Communication.Datatypes.Warehousing.Materials;
using MOT.Managers;
using MOT.Model;
using MOT.Storage.OM;
using MOT.Sql.materialmaster;
using MOT.Sql.warehousing;

namespace LordaTia.ViewModel.PurchaseOrder
{
    public class EvveTraPurchaseOrderViewModel : MLPurchaseOrderViewModel
    {
        /// <summary>
        /// Create an instance of MLPurchaseOrderViewModel: Setup impl.purchase order and the order line overview
        /// </summary>
        public EvveTraPurchaseOrderViewModel(MOT.Communication.Datatypes.Warehousing.Purchaseorder.MPurchaseOrder po, bool handleWarehouse = true) : base(po, handleWarehouse)
        {
        }

        /// <summary>
        /// Assumes the search view model is a LordaTiaMaterialMasterSearchViewModel; any other type
        /// gives null here and the subscription throws.
        /// </summary>
        protected override void ConfigureMaterialMasterSearchViewModel(IMaterialMasterSearchViewModel vm)
        {
            (vm as LordaTiaMaterialMasterSearchViewModel).KitSelected+= OnKitSelected;
        }

        /// <summary>
        /// Runs through an MEventHandler: the background part does the query and line creation, and
        /// the post part receives the resulting list.
        /// </summary>
        private async void OnKitSelected(object sender, MultiSubstitutionResultEventArgs e)
        {
            MEventHandler loadMaterials = new EvviRel.AppBase.MEventHandler()
            {
                OnEventBackground = (ev, result) =>
                {
                    //Get all materialMasters and create purchase order line in background
                    var materials = QrMaterialMaster.GetListSynchrounous<QrMaterialMaster>(null, true, 0, null, -1, -1,
                    new List<string>() {" and \"Id\" in (" + string.Join(", ", e.Materials.Select(m => m.Id)) + ") " }
                    ).ToDictionary(m =>m.Id);

                    List<MOT.Communication.Datatypes.Warehousing.Purchaseorder.MPurchaseOrderLine> resList = new List<MOT.Communication.Datatypes.Warehousing.Purchaseorder.MPurchaseOrderLine>();
                    // Iterates the kit entries rather than the query result, so lines follow the
                    // kit order, and ids that the query did not return are skipped without notice.
                    foreach (var p in e.Materials)
                    {
                        if (materials.TryGetValue(p.Id,out QrMaterialMaster m))
                        {
                            var mym = new MaterialMaster(m);
                            // Puts the loaded material into the search cache.
                            MOT.MLApplication.MLInstance.MaterialMasterManager.AddMaterialInSearchCache(mym);
                            // The line quantity is the kit quantity times the multiplier; for
                            // example, quantity 2 with Multiplier 3 gives 6.
                            var pol = PurchaseOrderManager.CreatePurchaseOrderLine(PurchaseOrder.Id, m, p.Quantity * e.Multiplier);
                            resList.Add(pol);
                            // Each new line is subscribed to UpdatePurchaseOrder, so later changes
                            // to the line reach the order.
                            pol.PropertyChanged += UpdatePurchaseOrder;
                        }
                    }

                    // The list becomes the result value that the post handler casts back and
                    // appends.
                    return EvviRel.AppBase.EventResult.OK(resList);
                },
                OnEventPost = (ev, result) =>
                 {
                     //Add element when all materials are loaded
                     PurchaseOrder.PurchaseOrderLines.AddRange(result.ResultValue as List<MOT.Communication.Datatypes.Warehousing.Purchaseorder.MPurchaseOrderLine>);
                     // The menu status is refreshed after the lines are appended to the order.
                     UpdateMenuStatus();
                     XApplication.Instance.BackToPreviousMarker("/logistics/purchaseOrders/PurchaseOrderView.html");
                 }
            };
            // Starts the handler without a triggering event.
            MApplication.Instance.ExecuteEvent(loadMaterials,null);

        }
    }
}
