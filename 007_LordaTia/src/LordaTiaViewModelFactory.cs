/*
 * Supplies the app's view model for each factory request, mostly by constructing a LordaTia or
 * EvveTra subclass in place of the base type. Several choices read the working-country preference
 * or the NewLogistics flag at call time, so the same request can yield different types. Some
 * methods finish setup before returning, by setting the task, rebuilding list data, initializing
 * report data or refreshing menu visibilities, so callers receive objects that are ready to use.
 * The report and measurement view models follow the same report-type and country split that
 * LordaTiaViewFactory uses to pick the matching page.
 */
using EvviRel.AppBase.X;
using MOT;
using MOT.Communication.Datatypes.Report;
using MOT.Communication.Datatypes.Task;
using MOT.Communication.Datatypes.Warehousing;
using MOT.Communication.Datatypes.Warehousing.Purchaseorder;
using MOT.Storage.OM;
using MOT.Utils;
using MOT.ViewModel;
using MOT.ViewModel.Delivery;
using MOT.ViewModel.InventoryCounting;
using MOT.ViewModel.MainMenu;
using MOT.ViewModel.PurchaseOrder;
using MOT.ViewModel.Report;
using MOT.ViewModel.ResourceCalendar;
using MOT.ViewModel.ResourceStatus;
using MOT.ViewModel.Task;
using MOT.ViewModel.Task.Materials;
using MOT.ViewModel.TaskAppointment;
using MOT.ViewModel.TaskList;
using MOT.ViewModel.Vanstock.Old;
using System.Collections.Generic;
using EvveTra;
using EvveTra.Communication.Datatypes.Task;
using EvveTra.Communication.Datatypes.Warehousing;
using EvveTra.ViewModel.Task.Materials;
using EvveTra.ViewModel.Vanstock;
using LordaTia.Bl;
using LordaTia.ViewModel.CustomFeatures;
using LordaTia.ViewModel.CustomFeatures.CashBook;
using LordaTia.ViewModel.CustomFeatures.ReturnedMaterial;
using LordaTia.ViewModel.CustomFeatures.Substitutions;
using LordaTia.ViewModel.MainMenu;
using LordaTia.ViewModel.Measurements;
using LordaTia.ViewModel.PurchaseOrder;
using LordaTia.ViewModel.Report;
using LordaTia.ViewModel.ResourceCalendar;
using LordaTia.ViewModel.ResourceStatus;
using LordaTia.ViewModel.Task;
using LordaTia.ViewModel.Task.Materials;
using LordaTia.ViewModel.TaskList;
using LordaTia.ViewModel;
using LordaTia;

namespace LordaTia
{
    /// <summary>
    /// Creates this app's view models, overriding the EvveTra defaults. Several overrides ignore
    /// some of their arguments, so callers cannot rely on those values taking effect.
    /// </summary>
    public class LordaTiaViewModelFactory : EvveTraViewModelFactory
    {
        /// <summary>
        /// The task is handed over through SetTask after construction rather than through the
        /// constructor. The object is returned typed as the base MLTaskDetailsViewModel.
        /// </summary>
        public override MLTaskDetailsViewModel CreateTaskDetailsViewModel(MTask t)
        {
            MLTaskDetailsViewModel vm = new ViewModel.Task.LordaTiaTaskDetailsViewModel();
            vm.SetTask(t);
            return vm;
        }

        public override BaseReportViewModel CreateReportViewModel(ReportContext context, bool historyReport = false)
        {
            // A calendar's report has no task (its entity is the resource calendar).
            var task = MLApplication.MLInstance.MOTModel.TaskModel.FindTaskById((context.Entity as MWCTaskSe)?.Id ?? 0);
            // The integer template type is cast to ReportType. The cases follow
            // LordaTiaViewFactory.CreateReportView, so each view model here meets the page chosen
            // there for the same type.
            switch ((ReportType)context.ReportTemplate.ReportType)
            {
                // NORMALREPORT splits three ways, by exact match on "DE", "AT" or anything else.
                // The view factory, by contrast, gives DE and AT the same page.
                case ReportType.NORMALREPORT:
                    if (MLApplication.MLInstance.Preferences.WorkingCountry == "DE")
                    {
                        return new EvveTraNormalReportDEViewModel(context);
                    }
                    else if (MLApplication.MLInstance.Preferences.WorkingCountry == "AT")
                    {
                        return new EvveTraNormalReportATViewModel(context);
                    }
                    else
                    {
                        return new EvveTraNormalReportViewModel(context);
                    }

                // OCRDE and OCRAT build the same view model type. Only the page chosen by the view
                // factory differs between them.
                case ReportType.OCRDE:
                    return new LordaTiaOCRViewModel(context);
                case ReportType.OCRAT:
                    return new LordaTiaOCRViewModel(context);
                case ReportType.SARDE:
                    return new LordaTiaSAR_DEViewModel(context);                    
                // SARAT gets its own AT2022 view model, while SARDE gets the DE one.
                case ReportType.SARAT:
                    return new LordaTiaSAR_AT2022ViewModel(context);
                case ReportType.SARFR:
                    return new LordaTiaSAR_FRViewModel(context);
                case ReportType.SARCH:
                    return new LordaTiaSAR_CHViewModel(context);
                case ReportType.SARBE:
                case ReportType.SARNL:
                    return new LordaTiaSAR_BeneluxViewModel(context);
                // For a working country of "FR" the FR exchange variant is built, and otherwise
                // the general one. In the view factory both variants open PEX_ExchangeReport.html.
                case ReportType.PEXEXCHANGE:
                    if (MLApplication.MLInstance.Preferences.WorkingCountry == "FR")
                    {
                        return new LordaTiaPEX_FR_EXCHANGEViewModel(context);
                    } else
                    {
                        return new LordaTiaPEX_EXCHANGEViewModel(context);
                    }                    
                case ReportType.PEXCH:
                    return new LordaTiaPEX_CHViewModel(context);               
                // Only context is passed on, so the base call receives its own default for
                // historyReport whatever the caller gave.
                default:
                    return base.CreateReportViewModel(context);
            }

        }

        /// <summary>
        /// The nullable flags and boid are copied into the FieldSearchMaterialMaster filter exactly
        /// as given, and a null stays null. quantityRequired is passed to the constructor
        /// separately, outside the filter.
        /// </summary>
        public override IMaterialMasterSearchViewModel CreateMaterialMasterSearchViewModel(bool? managed = null, bool? stockonly = null, bool? purchasable = null, bool? consumable = null, bool? active = null, bool quantityRequired = false, int? boid = null)
        {
            return new LordaTiaMaterialMasterSearchViewModel(new FieldSearchMaterialMaster
            {
                Managed = managed,
                Stockonly = stockonly,
                Purchasable = purchasable,
                Consumable = consumable,
                Active = active,
                BoId = boid
            }, quantityRequired);
        }

        /// <summary>
        /// RebuildData runs before the list view model is returned, so the caller receives it with
        /// its data already built.
        /// </summary>
        public override MLTasksListViewModel CreateTasksListViewModel(MLTaskListType type)
        {
            var returnViewModel = new LordaTiaTaskListViewModel(type);
            returnViewModel.RebuildData();
            return returnViewModel;
        }

        /// <summary>
        /// editMaterialInfo is cast with "as". Any TaskMaterialInfo that is not a
        /// LordaTiaTaskMaterialInfo, or a null, reaches the constructor as null.
        /// </summary>
        public override MLAbstractTaskMaterialInfoViewModel CreateMlTaskMaterialInfoViewModel(MTask task, TaskMaterialInfo editMaterialInfo)
        {
            return new LordaTiaTaskMaterialInfoViewModel(task, editMaterialInfo as LordaTia.ViewModel.Task.Materials.LordaTiaTaskMaterialInfo);
        }

        /// <summary>
        /// Neither deliverySelector nor onGoodsReceived reaches the view model. Every call builds a
        /// DeliveriesViewModel with the constant argument true.
        /// </summary>
        public override XViewModel CreateDeliveriesViewModel(System.Func<MOT.Storage.OM.Delivery, bool> deliverySelector = null, System.Action onGoodsReceived = null)
        {
            return new MOT.ViewModel.Delivery.DeliveriesViewModel(true);
        }

        public override MlMainMenuViewModel CreateMainMenuviewModel()
        {
            return new LordaTiaMainMenuViewModel();
        }


        public override MLTaskMaterialsAddUsedViewModel CreateTaskMaterialsAddUserViewModel(MTask task, MOT.ViewModel.Task.MaterialSearchEntity[] filter)
        {
            return new LordaTiaTaskMaterialsAddUsedViewModel(task, filter);
        }

        /// <summary>
        /// This is not an override, so it is only reached through a LordaTiaViewModelFactory
        /// reference. Its defaults are selectable false and kitEnabled true, and all arguments are
        /// forwarded in order.
        /// </summary>
        public SubstitutionsResultViewModel CreateSubstitutionsResultViewModel(MaterialMaster origin, List<MOT.Communication.Datatypes.Warehousing.MSubstitutionSearchResult> singleResult, List<EvveTra.Sql.SE.QrMultiSubstitution> multiResult, bool selectable = false, bool kitEnabled = true)
        {
            return new LordaTiaSubstitutionsResultViewModel(origin, singleResult, multiResult, selectable, kitEnabled);
        }


        /// <summary>
        /// The base method always receives true for handleWarehouse, whatever the caller passes.
        /// </summary>
        public override MLPurchaseOrderViewModel CreatePurchaseOrderViewModel(MPurchaseOrder po, bool handleWarehouse = true)
        {
            return base.CreatePurchaseOrderViewModel(po, true);
        }

        public override MLInventoryItemAdjustmentViewModel CreateInventoryItemAdjustmentViewModel(Inventory selectedInventory)
        {
            return new EvveTra.ViewModel.Vanstock.LordaTiaInventoryItemAdjustmentViewModel(selectedInventory);
        }

        /// <summary>
        /// The nested initializer sets Visible on the command object the constructor already
        /// created; it does not assign a new command. The order is constructor, then visibility,
        /// then InitializeData. Visible is true only when task.Status equals the ToInt value of
        /// TaskStatus 150.
        /// </summary>
        public override ChangeTaskStatusReportListViewModel CreateChangeTaskStatusReportListViewModel(MTask task, int destinationStatus)
        {
            var vm = new LordaTiaReportListViewModel(task, destinationStatus)
            {
                PurchaseMaterialCmd = { Visible = task.Status == ((TaskStatus)150).ToInt() }
            };
            vm.InitializeData();
            return vm;
        }
        /// <summary>
        /// Only the task is used, and taskMaterialsList does not reach the created view model.
        /// </summary>
        public override MLAbstractTaskMaterialsViewModel CreateTaskMaterialsViewModel(MTask mTask, TaskMaterialsList taskMaterialsList)
        {
            return new LordaTiaTaskMaterialsViewModel(mTask);
        }

        public override MLInventoryItemMovementViewModel CreateInventoryItemMovementViewModel(Inventory selectedInventory)
        {
            return new EvveTra.ViewModel.Vanstock.LordaTiaInventoryItemMovementViewModel(selectedInventory);
        }

        public override BarcodeScannerConfig CreateBarcodeScannerConfig()
        {
            return new EvveTraBarcodeScannerConfig();
        }

        /// <summary>
        /// The view model is always built with null and false, so the counting setup does not vary
        /// between calls.
        /// </summary>
        public override InventoryCountingViewModel CreateInventoryCountingViewModel()
        {
            return new ViewModel.InventoryCounting.EvveTraInventoryCountingViewModel(null, false);
        }

        public override AppointmentBookingViewModel CreateAppointmentBookingViewModel(MTask entity)
        {
            return new EvveTra.ViewModel.TaskAppointment.WCAppointmentBookingViewModel(entity);
        }

        /// <summary>
        /// RefreshMenuVisibilities runs before returning, so menu visibility is already set when
        /// the caller receives the view model.
        /// </summary>
        public override ResourceStatusViewModel CreateResourceStatusViewModel()
        {
            var defaultVm = new EvveTraResourceStatusViewModel();
            defaultVm.RefreshMenuVisibilities();
            return defaultVm;
        }

        public override XViewModel CreateVanstockViewModel()
        {
            return new EvveTraVanStockViewModelOld();
        }

        /// <summary>
        /// The new-logistics setting chooses the implementation. The old one ignores onlyVanstock
        /// and always passes true. Its save sends the lines to the server and books no stock: the
        /// van's stock takes the whole delivery when it is finished (into one bin location, the bin
        /// locations being managed), as the server's does.
        /// </summary>
        public override XViewModel CreateDeliveryViewModel(MOT.Communication.Datatypes.Warehousing.Delivery.MDelivery delivery, System.Action cleanDataOnSaveToServer, bool onlyVanstock = true)
        {
            // The NewLogistics flag is read on every call, so a change to it affects the next
            // delivery view model created.
            if (MLApplication.MLInstance.MOTModel.NewLogistics)
            {
                // The new implementation receives the caller's onlyVanstock, but it is not given
                // cleanDataOnSaveToServer.
                return new DeliveryViewModelNew(delivery, onlyVanstock);
            }
            // Of the caller's arguments, only delivery and cleanDataOnSaveToServer are forwarded.
            // The remaining constructor arguments are the fixed values true, false,
            // default(SaveDeliveryPolicy) and false.
            return new DeliveryViewModelOld(delivery, true, false, default(SaveDeliveryPolicy), false, cleanDataOnSaveToServer);
        }

        /// <summary>
        /// This is not an override, and it forwards the material key and search results unchanged
        /// to the result view model.
        /// </summary>
        public ViewModel.CustomFeatures.LordaTiaarchInventoryOnOtherVansResultViewModel CreateInventoryOnOtherVansViewModel(string materialKey, List<MInventoryOtherVansSearchResult> inventoryResult)
        {
            return new LordaTiaarchInventoryOnOtherVansResultViewModel(materialKey, inventoryResult);
        }

        /// <summary>
        /// Exact match on the working country: "DE" and "AT" both give MeasurementViewModelDE and
        /// "CH" gives MeasurementViewModelCH. Any other value, for example "FR", gives the plain
        /// MeasurementViewModel.
        /// </summary>
        public ViewModel.Measurements.MeasurementViewModel CreateMeasurementViewModel(MWCTaskSe task)
        {
            switch (MLApplication.MLInstance.Preferences.WorkingCountry)
            {
                case "DE":
                case "AT":
                    return new MeasurementViewModelDE(task);
                case "CH":
                    return new MeasurementViewModelCH(task);
                default:
                    return new ViewModel.Measurements.MeasurementViewModel(task);
            }
        }

        /// <summary>
        /// signatureFormTemplateId is not passed on. The other arguments are forwarded in order,
        /// including the nullable signatureMandatory.
        /// </summary>
        public override ReportSignatureViewModel CreateReportSignatureViewModel(int signatureSubject, ReportContext ctx, MOT.Communication.Datatypes.Report.MSignature signature, MReportTemplate reportTemplate, int? signatureFormTemplateId, bool? signatureMandatory = null, bool canSkipWithReason = true)
        {
            return new EvveTraSignatureReportViewModel(signatureSubject, ctx, signature, reportTemplate, signatureMandatory, canSkipWithReason);
        }

        /// <summary>
        /// suppressDataLoading is forwarded unchanged to the EvveTra agenda view model.
        /// </summary>
        public override ResourceAgendaViewModel CreateResourceAgendaViewModel(bool suppressDataLoading = false)
        {
            return new EvveTraResourceAgendaViewModel(suppressDataLoading);
        }

    }
}
