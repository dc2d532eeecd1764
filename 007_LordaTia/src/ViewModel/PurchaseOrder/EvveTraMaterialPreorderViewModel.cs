/*
 * Builds a preorder of materials for the active task. At construction, a query for the active task
 * fills PreorderMaterialList from the server. Separately, the Add menu opens a material master
 * search whose selections are appended to the local PreorderMaterials list; RemoveLine takes
 * entries out of that list. Confirm sends only PreorderMaterials, together with the active task
 * id, to the service and then goes back to the previous screen. CheckQuantity is given to the
 * search view model so that zero and negative quantities are rejected before a material is added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase.Gui;
using MOT.Communication.Datatypes.Warehousing.Materials;
using EvveTra.Sql.SE.logistics.purchaseOrders;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase;
using EvveTra;
using EvveTra.Communication.Datatypes.Task;
using MOT.ViewModel;
using EvviRel.AppBase.X;
using Newtonsoft.Json;
using System.Web;
using EvveTra.Sql.SE;
using MOT.Model;
using MOT.Sql;
using MOT.Sql.materialmaster;
using MOT.Managers;
using ch.evvirel.mlogistics.core;
using MOT.Storage.OM;
using LordaTia.Storage;
using MOT.ViewModel.Utility;
using EvviRel.AppBase.Utils;

namespace LordaTia.ViewModel.PurchaseOrder
{
    /// <summary>
    /// Pairs a material chosen in the search with the quantity entered for it; it is the item type
    /// of the local PreorderMaterials list.
    /// </summary>
    public class MaterialInfo
    {
        private IMaterialMaster _mat;
        public int Quantity { get; set; }
        public IMaterialMaster Material { get { return _mat; } set { _mat = value; } }
    }

    public class EvveTraMaterialPreorderViewModel : XViewModel
    {
        /// <summary>
        /// Preordering material page stackmark
        /// </summary>
        public const string StackMark = "/logistics/purchaseOrders/PreorderingMaterial.html";
        /// <summary>
        /// Starts as an empty list so the query callback can clear and refill it without a null
        /// check.
        /// </summary>
        private List<QrWcPreorderingMaterials> _preorderMaterialList = new List<QrWcPreorderingMaterials>();
        public List<QrWcPreorderingMaterials> PreorderMaterialList { get { return _preorderMaterialList; } set { _preorderMaterialList = value; SetProperty(ref _preorderMaterialList, value); } }

        private List<MaterialInfo> _preorderingMaterials = new List<MaterialInfo>();
        public List<MaterialInfo> PreorderMaterials { get { return _preorderingMaterials; } set { SetProperty(ref _preorderingMaterials, value); } }

        MMenuCommand addMaterial;
        MMenuCommand confirmPurchaseOrder;

        public EvveTraMaterialPreorderViewModel()
        {
            addMaterial = new MMenuCommand(MApplication.GuiTranslate("MaterialPreordering_Add", "Add", new object[0]), null);
            // Add only needs a pre handler, which opens the search screen.
            addMaterial.OnEvent = new MEventHandler(OnAddMaterialPre);
            addMaterial.Visible = true;

            confirmPurchaseOrder = new MMenuCommand(MApplication.GuiTranslate("MaterialPreordering_Confirm", "Confirm", new object[0]), null);
            // Confirm gets no pre handler; it is given OnConfirmPurchaseOrderBack and
            // OnConfirmPurchaseOrderPost, and the post handler receives an EventResult named
            // backResult.
            confirmPurchaseOrder.OnEvent = new MEventHandler(null, OnConfirmPurchaseOrderBack, OnConfirmPurchaseOrderPost);
            confirmPurchaseOrder.Visible = true;

            // The query result arrives later through OnListSparePartCartRetrieved, so
            // PreorderMaterialList may still be empty right after construction.
            LoadData();
        }

        public void LoadData()
        {
            // Reads the active task's id, so an active task must exist when the view model is
            // created or reloaded.
            QrWcPreorderingMaterials.Execute(MOT.MLApplication.MLInstance.MOTModel.TaskModel.ActiveTask.Id,
                new MOT.Query.QueryExecutionCompletedEventHandler(OnListSparePartCartRetrieved), null, null, null, false);
        }

        /// <summary>
        ///Response from server call to fetch the preordering material list 
        /// </summary>
        void OnListSparePartCartRetrieved(MOT.Query.QueryResult qrResult)
        {
            // A null result leaves the current list unchanged.
            if (qrResult == null) return;

            QueryList<QrWcPreorderingMaterials> queryList = BaseClass.ParseResultList<QrWcPreorderingMaterials>(qrResult);
            // An empty result also returns early, so entries already in the list are kept rather
            // than cleared.
            if (queryList == null || queryList.Count <= 0)
            {
                return;
            }
            // The list is cleared and refilled in place, so the change for PreorderMaterialList
            // is announced by hand.
            PreorderMaterialList.Clear();
            PreorderMaterialList.AddRange(queryList);
            OnPropertyChanged("PreorderMaterialList");
        }

        void OnConfirmPurchaseOrderPost(MEvent ev, EventResult backResult)
        {
            XApplication.Instance.BackToPreviousScreen();
        }

        EventResult OnConfirmPurchaseOrderBack(MEvent ev, EventResult preResult)
        {
            // The request is built only from the locally added PreorderMaterials; the
            // server-loaded PreorderMaterialList is not included.
            MPreorderingMaterials materials = new MPreorderingMaterials()
            {
                Materials = new List<MPreorderingMaterialElement>(),
                TaskId = MOT.MLApplication.MLInstance.MOTModel.TaskModel.ActiveTask.Id
            };
            // Entries are not merged: a material added twice yields two elements with their own
            // quantities.
            foreach (var m in PreorderMaterials)
            {
                materials.Materials.Add(new MPreorderingMaterialElement()
                {
                    MaterialId = m.Material.Id,
                    Quantity = m.Quantity,
                });
            }
            // The service response is passed to a NullResultHandler, and the handler returns OK
            // without checking it.
            EvveTraApplication.EvveTraInstance.MonoServiceEvveTra.CreatePreorderingMaterial<MOT.NullResultHandler>(new MOT.NullResultHandler(), materials);
            return EventResult.OK(null);
        }

        EventResult OnAddMaterialPre(MEvent ev)
        {
            IMaterialMasterSearchViewModel msvm = createMaterialMasterSearchVM();
            // A new search view model is created on each Add, so this lambda is subscribed once
            // per opened search.
            msvm.OnMaterialMasterWithQuantitySelected += (mm, qty) =>
            {
                PreorderMaterials.Add(new MaterialInfo() { Material = mm, Quantity = qty});
                this.OnPropertyChanged("PreorderMaterials");
                // Returns from the search screen once a material has been chosen.
                XApplication.Instance.BackToPreviousScreen();
                return;
            };

            XScreen ms = MOT.MLApplication.MLInstance.XViewFatory.CreateMaterialMasterSearch(msvm);
            XApplication.Instance.NavigateTo(ms, NavigationType.Back);
            return EventResult.Canceled();
        }

        public void RemoveLine(int materialId)
        {
            // Removes every line with this id; for example, two separately added lines for
            // material 7 are both removed.
            PreorderMaterials.RemoveAll(mi => mi.Material.Id == materialId);
            OnPropertyChanged("PreorderMaterials");
        }

        /// <summary>
        /// Virtual, so a subclass can supply a different search view model.
        /// </summary>
        protected virtual IMaterialMasterSearchViewModel createMaterialMasterSearchVM()
        {
            IMaterialMasterSearchViewModel msvm = MOT.MLApplication.MLInstance.MLViewModelFactory.CreateMaterialMasterSearchViewModel(null, false, true, null, true, true, null);
            // The search view model calls this check on the entered quantity.
            msvm.CheckQuantity = CheckQuantity;
            return msvm;
        }

        public static bool CheckQuantity(int quantity)
        {
            String errorMessage = null;
            // For example, 0 or -3 logs an error, shows a message and returns false; 1 returns
            // true.
            if (quantity <= 0)
            {
                EvviRel.AppBase.Log.Logger.error("Invalid Quantity: {0}", quantity);
                errorMessage = MApplication.Translate("EvveTraMaterialPreorderViewModel_InvalidQuantity", "The selected quantity is not valid");
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), errorMessage, MessageType.Error);
                return false;
            }
            return true;
        }

        public override void AssignMenuCommands(XScreen xcs)
        {
            xcs.AddMenuElement(addMaterial);
            xcs.AddMenuElement(confirmPurchaseOrder);
        }
    }
}
