/*
 * Central construction point for screens' view models and a few helpers, such as the login
 * builder, scanner configuration, report flow, workflow engine and JavaScript adapters. Every
 * method is virtual, and most only call a constructor with their arguments, so a derived factory
 * changes one screen by overriding one method. Some methods do more: they call an initializer
 * before returning, choose a type from the data (logistics generation, report kind, report
 * entity), or return null or false as the default answer. OpenPlugIn maps plug-in names to
 * MLPlugIns helpers. Each call builds a new object; nothing is cached or shared between calls.
 */
using System;
using System.Collections.Generic;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Report;
using MOT.Communication.Datatypes.Task;
using MOT.Communication.Datatypes.Warehousing;
using MOT.Communication.Datatypes.Warehousing.Delivery;
using MOT.Communication.Datatypes.Warehousing.Materials;
using MOT.Model.Network;
using MOT.Model.Network.Progress;
using MOT.Storage;
using MOT.Storage.OM;
using MOT.ViewModel.AbsenceRequest;
using MOT.ViewModel.AppUpdate;
using MOT.ViewModel.Attachment;
using MOT.ViewModel.AvailabilityCheck;
using MOT.ViewModel.ChangePassword;
using MOT.ViewModel.Delivery;
using MOT.ViewModel.Instruments;
using MOT.ViewModel.InventoryCounting;
using MOT.ViewModel.Login;
using MOT.ViewModel.MainMenu;
using MOT.ViewModel.Messaging;
using MOT.ViewModel.Networks;
using MOT.ViewModel.Networks.Adapter;
using MOT.ViewModel.PackagingMaterial;
using MOT.ViewModel.PersonalText;
using MOT.ViewModel.Picking.New;
using MOT.ViewModel.PurchaseOrder;
using MOT.ViewModel.RecallOrder;
using MOT.ViewModel.Report;
using MOT.ViewModel.Report.FormReport;
using MOT.ViewModel.Report.MetaReport;
using MOT.ViewModel.ResourceCalendar;
using MOT.ViewModel.ResourceStatus;
using MOT.ViewModel.Task;
using MOT.ViewModel.Task.Materials;
using MOT.ViewModel.Task.Package;
using MOT.ViewModel.Task.Services;
using MOT.ViewModel.TaskAppointment;
using MOT.ViewModel.TaskList;
using MOT.ViewModel.Vanstock;
using MOT.ViewModel.Vanstock.New;
using MOT.ViewModel.Vanstock.Old;
using MOT.Communication.Datatypes.Warehousing.Purchaseorder;
using MOT.ContextMap;
using MOT.Messaging;
using MOT.Sql.calendar;
using MOT.Sql.sync;
using MOT.Sql.warehousing;
using MOT.ViewModel;
using static MOT.ViewModel.Report.StocksListViewModel;
using MOT.ViewModel.Forms.Components;
using MOT.ViewModel.Forms;

namespace MOT
{
    /// <summary>
    /// Creates the view models of the screens. The application holds one (MLApplication.
    /// MLViewModelFactory, made by CreateViewModelFactory); the customer and country layers derive
    /// from it and return their own view models where they differ.
    /// </summary>
    public abstract class MLViewModelFactory
    {
        #region Login and main menu

        public virtual LoginViewModel CreateLoginViewModel(bool fromLogout = false)
        {
            // fromLogout defaults to false and is handed on unchanged; an override returning a
            // subclass has to pass it on itself.
            return new LoginViewModel(fromLogout);
        }

        public virtual LoginObjBuilder CreateLoginObjBuilder()
        {
            return new LoginObjBuilder();
        }

        public virtual SettingsViewModel CreateSettingsViewModel()
        {
            return new SettingsViewModel();
        }

        public virtual UserAuthenticationViewModel CreateUserAuthenticationViewModel(int numOfUnsentMsg, string errorMsg = null, Action afterLogin = null)
        {
            // errorMsg and afterLogin default to null and are passed as they come; numOfUnsentMsg
            // is not checked here.
            return new UserAuthenticationViewModel(numOfUnsentMsg, errorMsg, afterLogin);
        }

        public virtual AppUpdateViewModel CreateAppUpdateViewModel(string motVersion, string motDownloadUrl, Action onDeferred = null)
        {
            // onDeferred defaults to null; version and URL strings are passed through unchanged.
            return new AppUpdateViewModel(motVersion, motDownloadUrl, onDeferred);
        }

        public virtual ChangePasswordViewModel CreateChangePasswortViewModel()
        {
            return new ChangePasswordViewModel();
        }

        public virtual MlMainMenuViewModel CreateMainMenuviewModel()
        {
            // Returns the concrete MlMainMenuViewModel type, so an override can only return that
            // class or a subclass of it.
            return new MlMainMenuViewModel();
        }

        public virtual BarcodeScannerConfig CreateBarcodeScannerConfig()
        {
            return new BarcodeScannerConfig();
        }

        public virtual ZipCitySearchVm CreateZipCitySearchVm(Action<ZipCityStorage.ZipCityEntity> onSelected)
        {
            // The selection callback goes straight to the search view model; this factory never
            // invokes it.
            return new ZipCitySearchVm(onSelected);
        }

        #endregion

        #region Resource, calendar and absence

        public virtual ResourceStatusViewModel CreateResourceStatusViewModel()
        {
            return new ResourceStatusViewModel();
        }

        public virtual ResourceAgendaViewModel CreateResourceAgendaViewModel(bool suppressDataLoading = false)
        {
            // suppressDataLoading defaults to false, so callers that pass nothing get the
            // constructor's normal loading.
            return new ResourceAgendaViewModel(suppressDataLoading);
        }

        public virtual CalendarItemDetailsViewModel CreateCalendarItemDetailsViewModel(ICalendarItem ci, bool onlineRequestsDisabled = false)
        {
            var viewModel = new CalendarItemDetailsViewModel(ci, onlineRequestsDisabled);
            // Init runs before the caller receives the view model; an override that builds a
            // subclass has to call it too, since callers use the object as returned.
            viewModel.Init();
            return viewModel;
        }

        public virtual CalendarReportListViewModel CreateCalendarReportListViewModel(IReportableEntity entity, List<MReportTemplate> templates, int sourceStatus, int destinationStatus)
        {
            var viewModel = new CalendarReportListViewModel(entity, templates, sourceStatus, destinationStatus);
            // InitializeData runs here for the same reason: callers get an already filled list and
            // don't call it again.
            viewModel.InitializeData();
            return viewModel;
        }

        public virtual WorkTimeSummaryViewModel CreateWorkTimeSummaryViewModel()
        {
            return new WorkTimeSummaryViewModel();
        }

        public virtual NewAbsenceRequestViewModel CreateNewAbsenceRequestViewModel(QrAbsenceRequest absenceRequest, List<MOT.Communication.Datatypes.Lov.MLOVEntry> filterTypeList = null, bool showTimeZone = false, List<ICalendarItem> calendarItems = null)
        {
            // filterTypeList and calendarItems default to null and showTimeZone to false; all four
            // go to the constructor unchanged.
            return new NewAbsenceRequestViewModel(absenceRequest, filterTypeList, showTimeZone, calendarItems);
        }

        public virtual MlNotificationMessageViewModel CreateNotificationViewModel(bool atLogin)
        {
            // atLogin is the only input and is passed on as is.
            return new MlNotificationMessageViewModel(atLogin);
        }

        public virtual MessagesOverviewVM CreateMessageViewModel()
        {
            return new MessagesOverviewVM();
        }

        public virtual MessagingVM CreateMessagingVm(ConversationWrapper conversation)
        {
            return new MessagingVM(conversation);
        }

        public virtual MLPersonalTextListViewModel CreatePersonalTextListViewModel()
        {
            return new MLPersonalTextListViewModel();
        }

        #endregion

        #region Tasks

        public virtual MLTasksListViewModel CreateTasksListViewModel(MLTaskListType type)
        {
            // The list type picks which tasks the list shows; the factory itself doesn't branch on
            // it.
            return new MLTasksListViewModel(type);
        }

        public virtual MLTaskDetailsViewModel CreateTaskDetailsViewModel(MTask t)
        {
            var vm = new MLTaskDetailsViewModel();
            // The task is set after construction rather than through the constructor, and a null
            // task is passed on unchecked.
            vm.SetTask(t);
            return vm;
        }

        public virtual MLTaskDetailsViewModel CreateTaskDetailsViewModel(int taskId)
        {
            // Looks the task up in the task model and delegates to the MTask overload, so
            // overriding that overload also covers calls by id. Whatever FindTaskById returns for
            // an unknown id is passed on.
            return CreateTaskDetailsViewModel(MLApplication.MLInstance.MOTModel.TaskModel.FindTaskById(taskId));
        }

        public virtual ForwardTaskViewModel CreateForwardTaskViewModel(MTask task)
        {
            return new ForwardTaskViewModel(task);
        }

        public virtual SplitTaskViewModel CreateSplitTaskViewModel(MTask task)
        {
            return new SplitTaskViewModel(task);
        }

        public virtual WorkbasketTaskStartViewModel CreateWorkbasketTaskStartViewModel(MTask task, MLTaskDetailsViewModel taskDetailsVm)
        {
            // Gets both the task and an existing task details view model; the factory doesn't
            // check that the two belong together.
            return new WorkbasketTaskStartViewModel(task, taskDetailsVm);
        }

        public virtual MLMapViewModel CreateMapViewModel(IEnumerable<MTask> tasks)
        {
            // Any sequence of tasks is accepted and passed to the map view model as is.
            return new MLMapViewModel(tasks);
        }

        public virtual TaskAppointmentConfirmationViewModel CreateTaskAppointmentConfirmationViewModel(MTask task, bool withAssignTask, List<ICalendarItem> calendarItems)
        {
            return new TaskAppointmentConfirmationViewModel(task, withAssignTask, calendarItems);
        }

        public virtual SetTaskAppointmentDateSearchViewModel CreateTaskAppointmentDateSearchViewModel(MTask task, bool withAssignTask)
        {
            // The middle constructor argument is always false here; only withAssignTask comes from
            // the caller.
            return new SetTaskAppointmentDateSearchViewModel(task, false, withAssignTask);
        }

        public virtual AppointmentBookingViewModel CreateAppointmentBookingViewModel(MTask entity)
        {
            return new AppointmentBookingViewModel(entity);
        }

        public virtual MLPackageTaskRowInfoFactory CreatePackageTaskRowInfoFactory()
        {
            return new MLPackageTaskRowInfoFactory();
        }

        public virtual MLPrintAttachmentListViewModel CreatePrintAttachmentListViewModel(MTask task, int code, string value)
        {
            // code and value are passed through unchanged alongside the task.
            return new MLPrintAttachmentListViewModel(task, code, value);
        }

        public virtual MLChangeLocationDialogViewModel CreateChangeLocationDialogViewModel(IEnumerable<LocationInfo> locations, string selectedLocationName)
        {
            // selectedLocationName is passed as given; no check is made that it names one of the
            // locations.
            return new MLChangeLocationDialogViewModel(locations, selectedLocationName);
        }

        public virtual SketchViewModel CreateSketchViewModel(Action<string, long> onSave)
        {
            // The save callback takes a string and a long and is handed to the sketch view model
            // unchanged.
            return new SketchViewModel(onSave);
        }

        public virtual MLAddAttachmentViewModel CreateAddAttachmentViewModel(List<IMAttachmentOwner> attachmentOwners)
        {
            // The list of attachment owners is passed as is, without copying.
            return new MLAddAttachmentViewModel(attachmentOwners);
        }

        #endregion

        #region Task materials and services

        public virtual MLAbstractTaskMaterialsViewModel CreateTaskMaterialsViewModel(MTask mTask, TaskMaterialsList taskMaterialsList)
        {
            // Declared with the abstract return type, so an override may return another subclass
            // of MLAbstractTaskMaterialsViewModel.
            return new MLTaskMaterialsViewModel(mTask, taskMaterialsList);
        }

        public virtual MLAbstractTaskMaterialInfoViewModel CreateMlTaskMaterialInfoViewModel(MTask task, TaskMaterialInfo editMaterialInfo)
        {
            // The full namespace names the type directly instead of resolving it through the using
            // directives; the declared return type is again the abstract base.
            return new MOT.ViewModel.Task.MLTaskMaterialInfoViewModel(task, editMaterialInfo);
        }

        public virtual MLTaskMaterialsAddUsedViewModel CreateTaskMaterialsAddUserViewModel(MTask task, MaterialSearchEntity[] filter = null)
        {
            // filter defaults to null and is passed on as is.
            return new MLTaskMaterialsAddUsedViewModel(task, filter);
        }

        public virtual MLTaskMaterialsAddMissingViewModel CreateTaskMaterialsAddMissingViewModel(int taskId)
        {
            // Takes only the task id, unlike the neighbouring methods that take the task itself.
            return new MLTaskMaterialsAddMissingViewModel(taskId);
        }

        public virtual MLTaskMaterialsAddReturnedViewModel CreateTaskMaterialsAddReturnedViewModel(MTask task)
        {
            return new MLTaskMaterialsAddReturnedViewModel(task);
        }

        public virtual MLTaskServicesAddPerformedViewModel CreateTaskServicesAddParformedViewModel(MTask task)
        {
            return new MLTaskServicesAddPerformedViewModel(task);
        }

        public virtual MLTaskServiceInfoViewModel CreateMlTaskServiceInfoViewModel(MTask task, MLTaskServiceInfo serviceInfo)
        {
            // Both the task and the service info are passed on unchanged.
            return new MLTaskServiceInfoViewModel(task, serviceInfo);
        }

        public virtual AdditionalMaterialInfosViewModel CreateAdditionalMaterialInfosViewModel(IMaterialMaster materialMaster)
        {
            // One overload starts from a material master, the other below from a stock entry; both
            // build the same view model type.
            return new AdditionalMaterialInfosViewModel(materialMaster);
        }

        public virtual AdditionalMaterialInfosViewModel CreateAdditionalMaterialInfosViewModel(IStock stock)
        {
            return new AdditionalMaterialInfosViewModel(stock);
        }

        public virtual IMaterialMasterSearchViewModel CreateMaterialMasterSearchViewModel(bool? managed = null, bool? stockonly = null, bool? purchasable = null, bool? consumable = null, bool? active = null, bool quantityRequired = false, int? boid = null)
        {
            // Builds the filter from separate flags, with null values left null, while
            // quantityRequired goes to the view model and not to the filter. It doesn't call the
            // overload below, so overriding only that one leaves this path unchanged.
            return new MaterialMasterSearchViewModel(new FieldSearchMaterialMaster
            {
                Managed = managed,
                Stockonly = stockonly,
                Purchasable = purchasable,
                Consumable = consumable,
                Active = active,
                BoId = boid
            }, quantityRequired);
        }

        public virtual IMaterialMasterSearchViewModel CreateMaterialMasterSearchViewModel(FieldSearchMaterialMaster fieldSearchMaterialMaster, bool quantityRequired = false)
        {
            // Takes a prepared filter object; quantityRequired again defaults to false.
            return new MaterialMasterSearchViewModel(fieldSearchMaterialMaster, quantityRequired);
        }

        /// <summary>
        /// The core has no substitutions screen of its own (SubstitutionsResultViewModel is
        /// abstract): without one the callers show nothing.
        /// </summary>
        public virtual SubstitutionsResultViewModel CreateSubstitutionsResultViewModel(MaterialMaster origin, List<MSubstitutionSearchResult> result, bool selectable = false)
        {
            return null;
        }

        public virtual StocksListViewModel CreateStocksListViewModel(NotifyMaterialSelected onMaterialSelected)
        {
            // The second constructor argument is fixed to true; only the selection callback comes
            // from the caller.
            return new StocksListViewModel(onMaterialSelected, true);
        }

        #endregion

        #region Logistics

        public virtual XViewModel CreateVanstockViewModel()
        {
            // The model's NewLogistics flag is read at every call and picks between the two
            // vanstock classes, so the return type is their common XViewModel.
            return MLApplication.MLInstance.MOTModel.NewLogistics ? new MlVanstockViewModelNew() : new MlVanstockViewModelOld();
        }

        public virtual MLChangeVanstockViewModel CreateChangeVanstockViewModel()
        {
            return new MLChangeVanstockViewModel();
        }

        public virtual XViewModel CreateDeliveriesViewModel(Func<Delivery, bool> deliverySelector = null, Action onGoodsReceived = null)
        {
            // The first constructor argument is fixed to true; both callbacks default to null.
            return new DeliveriesViewModel(true, deliverySelector, onGoodsReceived);
        }

        public virtual XViewModel CreateDeliveryViewModel(MDelivery delivery, Action cleanDataOnSaveToServer, bool onlyVanstock = true)
        {
            // onlyVanstock defaults to true; the clean-up callback is passed as given.
            return new DeliveryViewModelNew(delivery, cleanDataOnSaveToServer, onlyVanstock);
        }

        public virtual MLNewInventoryItemViewModel CreateNewInventoryItemViewModel()
        {
            return new MLNewInventoryItemViewModel();
        }

        public virtual MLInventoryItemAdjustmentViewModel CreateInventoryItemAdjustmentViewModel(Inventory selectedInventory)
        {
            // The selected inventory is passed as is; the movement and adjustment screens below
            // take the same argument.
            return new MLInventoryItemAdjustmentViewModel(selectedInventory);
        }

        public virtual MLInventoryItemMovementViewModel CreateInventoryItemMovementViewModel(Inventory selectedInventory)
        {
            return new MLInventoryItemMovementViewModel(selectedInventory);
        }

        public virtual InventoryCountingViewModel CreateInventoryCountingViewModel()
        {
            return new InventoryCountingViewModel();
        }

        public virtual CreateInventoryTaskViewModel CreateInventoryTaskViewModel()
        {
            return new CreateInventoryTaskViewModel();
        }

        public virtual StockCountingViewModel CreateStockCountingViewModel(IInventoryTask task)
        {
            // Counting gets the inventory task alone; the edit screen below also takes the count
            // item.
            return new StockCountingViewModel(task);
        }

        public virtual StockCountingEditViewModel CreateStockCountingEditViewModel(IInventoryTask task, InventoryCountItem item)
        {
            return new StockCountingEditViewModel(task, item);
        }

        public virtual ConfirmInventoryCorrectionViewModel CreateConfirmInventoryCorrectionViewModel(List<MInventoryCountDifference> stockDifferences)
        {
            // The list of stock differences is passed without copying.
            return new ConfirmInventoryCorrectionViewModel(stockDifferences);
        }

        public virtual MLPackagingMaterialViewModel CreateMLPackagingMaterialViewModel()
        {
            return new MLPackagingMaterialViewModel();
        }

        public virtual MInstrumentReturnViewModel CreateInstrumentsReturnViewModel(List<MInstrument> instruments)
        {
            return new MInstrumentReturnViewModel(instruments);
        }

        public virtual MLPurchaseOrderViewModel CreatePurchaseOrderViewModel(MPurchaseOrder po, bool handleWarehouse = true)
        {
            // handleWarehouse defaults to true.
            return new MLPurchaseOrderViewModel(po, handleWarehouse);
        }

        public virtual RecallOrderViewModel CreateRecallOrderViewModel(RecallOrder ro)
        {
            return new RecallOrderViewModel(ro);
        }

        public virtual RecallOrderLineEditViewModel CreateRecallOrderLineEditViewModel(RecallOrder ro, RecallOrderLine line, Action<RecallOrderLine> lineValidationCallback)
        {
            // The validation callback is handed to the line editor; this factory never calls it.
            return new RecallOrderLineEditViewModel(ro, line, lineValidationCallback);
        }

        public virtual PickingListViewModel CreatePickingListViewModel(IMaterialDemand demand, PickingViewModel master)
        {
            // The picking view model passed as master goes to the list view model alongside the
            // demand.
            return new PickingListViewModel(demand, master);
        }

        public virtual XViewModel CreatePickingEditViewModel(PickingLine line)
        {
            // Returns XViewModel, so an override isn't tied to PickingEditViewModel.
            return new PickingEditViewModel(line);
        }

        public virtual MlAvailabilityCheckResultViewModel CreateAvailabilityCheckResultViewModel(IMaterialMaster mm)
        {
            return new MlAvailabilityCheckResultViewModel(mm);
        }

        public virtual MlAvailabilityCheckResultViewModelDeprecated CreateAvailabilityCheckResultViewModelDeprecated(MLAvailabilityCheckViewModelDeprecated vm, IEnumerable<MAvailableMaterial> result)
        {
            return new MlAvailabilityCheckResultViewModelDeprecated(vm, result);
        }

        public virtual MLReserveMaterialViewModel CreateReserveMaterialViewModel(MTask task, IMaterialMaster matMaster, MAvailableMaterial availableMaterial, int initialQuantity = 1)
        {
            // initialQuantity defaults to 1 and is not range-checked here.
            return new MLReserveMaterialViewModel(task, matMaster, availableMaterial, initialQuantity);
        }

        public virtual MLOrderMissingMaterialViewModel CreateOrderMissingMaterialViewModel(TaskMissingMaterial missingMaterial, bool allowDeliveryTiming)
        {
            // allowDeliveryTiming is passed on without a default.
            return new MLOrderMissingMaterialViewModel(missingMaterial, allowDeliveryTiming);
        }

        #endregion

        #region Reports

        /// <summary>
        /// A form report (the report's own form, or the template's form that the form screen copies
        /// for a new report) is filled in the form screen; else the report template's type picks
        /// the screen (as MlViewFactory.CreateReportView shows them).
        /// </summary>
        public virtual BaseReportViewModel CreateReportViewModel(ReportContext context, bool historyReport = false)
        {
            // A report of a template with a form is a form report; a new one gets its form from the
            // template (FormReportViewModel).
            if (context.Report?.FormReport != null || context.ReportTemplate?.FormReportTemplate != null)
            {
                return new FormReportViewModel(context);
            }
            // Reached only when neither report nor template has a form. ReportTemplate is
            // dereferenced here without the null-conditional used above, so at this point the
            // context needs a template.
            if (context.ReportTemplate.ReportType == ReportType.RT_META_2022)
            {
                return new MetareportViewModel(context);
            }
            // Every other report type, including ones this code doesn't name, gets the normal
            // report view model.
            return new NormalReportViewModel(context);
        }

        public virtual ChangeTaskStatusReportListViewModel CreateChangeTaskStatusReportListViewModel(MTask task, int destinationStatus)
        {
            return new ChangeTaskStatusReportListViewModel(task, destinationStatus);
        }

        public virtual ChangeTaskStatusReportListViewModel CreateChangeTaskStatusReportListViewModel(MTask task, List<MReportTemplate> reports, int srcStatus, int dstStatus)
        {
            // This overload also passes the report templates and the source status; the one above
            // passes only the destination status.
            return new ChangeTaskStatusReportListViewModel(task, reports, srcStatus, dstStatus);
        }

        public virtual ChangePacketStatusReportListViewModel CreateChangePacketStatusReportListViewModel(MTask father, int destinationStatus, string triggerEvent)
        {
            return new ChangePacketStatusReportListViewModel(father, destinationStatus, triggerEvent);
        }

        public virtual PendingReportListViewModel CreatePendingReportListViewModel(MTask task)
        {
            return new PendingReportListViewModel(task);
        }

        public virtual ReportSignatureViewModel CreateReportSignatureViewModel(int signatureSubject, ReportContext ctx, MSignature signature, MReportTemplate reportTemplate, int? signatureFormTemplateId, bool? signatureMandatory = null, bool canSkipWithReason = true)
        {
            // signatureMandatory stays null unless given, which differs from false;
            // canSkipWithReason defaults to true.
            return new ReportSignatureViewModel(signatureSubject, ctx, signature, reportTemplate, signatureFormTemplateId, signatureMandatory, canSkipWithReason);
        }

        public virtual ReportSkipReasonViewModel CreateReportSkipReasonViewModel(SignatureViewModel signatureViewModel)
        {
            return new ReportSkipReasonViewModel(signatureViewModel);
        }

        public virtual ChangePacketStatusCommonReportListViewModel CreateChangePacketStatusCommonReportListVm(MTask father, int destinationStatus, string triggerEvent)
        {
            // Same arguments as CreateChangePacketStatusReportListViewModel, but a different view
            // model type.
            return new ChangePacketStatusCommonReportListViewModel(father, destinationStatus, triggerEvent);
        }

        /// <summary>
        /// The form of a report's signature: the second signature (subject 10) has its own form
        /// template, the main one (20) the first; without a form instance there is no form.
        /// </summary>
        public virtual UIForm CreateSignatureForm(int signatureSubject, ReportContext ctx, MSignature signature)
        {
            var template = ctx.ReportTemplate;
            // Any subject other than ReportSignatureViewModel.SIGNATURE_SE takes
            // SignatureFormInstance; a null template gives no instance.
            var instance = signatureSubject == ReportSignatureViewModel.SIGNATURE_SE ? template?.Signature2FormInstance : template?.SignatureFormInstance;
            // Only a task entity can supply the form; for any other entity task is null and the
            // method returns null.
            var task = ctx.Entity as MTask;
            var form = instance == null ? null : task?.GetFormById(instance);
            // The form context is created for the task with FormContext.New.
            return form == null ? null : new UIForm(FormContext.New(task), form);
        }

        /// <summary>
        /// The dialogs of meta report fields come from the customer layers; the core has none,
        /// and the meta report then opens no dialog.
        /// </summary>
        public virtual BaseMetaReportDialog CreateDialogViewModel(ReportContext context, MetaReportFieldBase field, string dialogName, string dialogParameter)
        {
            return null;
        }

        public virtual ReportFlow CreateReportFlow()
        {
            // A new flow object on every call; nothing is kept between reports.
            return new ReportFlow();
        }

        /// <summary>A task's report takes the task plug-in; a report of another entity (a calendar's) the base one.</summary>
        public virtual ReportBasePlugin CreateReportPlugIn(ReportContext context)
        {
            // A null context also gets the base plug-in, constructed with that null.
            return context?.Entity is MTask ? new ReportTaskPlugin(context) : new ReportBasePlugin(context);
        }

        #endregion

        #region Networks and plug-ins

        public virtual INetworkProgressEngine CreateWorkFlogEngine()
        {
            // Returns the engine interface, so a derived factory can supply another engine.
            return new WorkflowEngine();
        }

        public virtual NodeViewModel CreateNetworkNodeViewModel(Node node, NetworkViewModel networkViewModel)
        {
            // The owning network view model is passed along with the node.
            return new NodeViewModel(node, networkViewModel);
        }

        public virtual object CreatePlugInAdapter(IContext context)
        {
            // Returned as object, so callers get no compile-time type for the adapter.
            return new MLPlugInsAdapterJS(context);
        }

        public virtual object CreateOrderAdapter(MTask task)
        {
            // Likewise returned as object, built around the given task.
            return new MLOrderAdapterJS(task);
        }

        public virtual object GetInternalPlugInModel(Node node)
        {
            // Delegates to the static MLPlugIns lookup; overriding this method is the only way to
            // change it per factory.
            return MLPlugIns.GetInternalPlugInModel(node);
        }

        /// <summary>
        /// The plug-ins of this application confirm no node themselves.
        /// </summary>
        public virtual bool IsConfirmInvokedFromPlugIn(string plugInName, Node node)
        {
            return false;
        }

        /// <summary>
        /// Opens the plug-in of a network node by its name.
        /// </summary>
        public virtual void OpenPlugIn(string plugInName, Node node, int networkId, int? taskId, Action<PluginResult> confirm)
        {
            // Names are compared with the MLPlugIns constants by exact string match; each known
            // name opens its helper with the node and network id.
            switch (plugInName)
            {
                case MLPlugIns.PLUGIN_PHOTO:
                    MLPlugIns.OpenAddPhotoPlugIn(node, networkId);
                    break;
                case MLPlugIns.PLUGIN_PHOTO_AUTOSEND:
                    MLPlugIns.OpenAddPhotoAutoSendPlugIn(node, networkId);
                    break;
                case MLPlugIns.PLUGIN_ADD_FILE:
                    MLPlugIns.OpenAddFilePlugIn(node, networkId);
                    break;
                case MLPlugIns.PLUGIN_ADD_FILE_AUTOSEND:
                    MLPlugIns.OpenAddFileAutoSendPlugIn(node, networkId);
                    break;
                default:
                    // An unknown name only logs a warning; nothing opens and no exception reaches
                    // the caller.
                    EvviRel.AppBase.Log.Logger.warn($"{this}.OpenPlugIn: unknown plug-in '{plugInName}'");
                    break;
            }
        }

        public virtual void OpenPlugIn(string plugInName, Node node, int networkId, int? taskId, Action<PluginResult> confirm, Network network, ContextData lastData)
        {
            // Drops network and lastData and forwards to the shorter overload, so an override of
            // that overload also serves calls made through this one.
            OpenPlugIn(plugInName, node, networkId, taskId, confirm);
        }

        #endregion
    }
}
