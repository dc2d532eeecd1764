/*
 * Maps each application view model to a platform web view screen by pairing it with an HTML page
 * path and a stack marker, and registers itself as the global screen factory for web view
 * handlers. Most creator methods end in the four-argument CreateWebViewScreen, which supplies a
 * WebViewHandler when none is given and stamps the stack marker on both handler and screen. A few
 * methods first do work on the view model, such as loading data, hiding commands or picking a page
 * from the view model's type, mode or a model flag. The main menu, the agenda calendar and the
 * update dialog call the platform directly instead. Several methods can return null or throw, so
 * callers must check the result.
 */
using System;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Proxy;
using EvviRel.AppBase.WebView;
using EvviRel.AppBase.X;
using MOT.Managers;
using MOT.ViewModel;
using MOT.ViewModel.AbsenceRequest;
using MOT.ViewModel.AppUpdate;
using MOT.ViewModel.Attachment;
using MOT.ViewModel.Delivery;
using MOT.ViewModel.Gantt;
using MOT.ViewModel.InventoryCounting;
using MOT.ViewModel.Logistic;
using MOT.ViewModel.Login;
using MOT.ViewModel.MainMenu;
using MOT.ViewModel.MaterialsDayList;
using MOT.ViewModel.PurchaseOrder;
using MOT.ViewModel.Report;
using MOT.ViewModel.Report.MetaReport;
using MOT.ViewModel.ProjectTaskList;
using MOT.ViewModel.RecallOrder;
using MOT.ViewModel.ResourceCalendar;
using MOT.ViewModel.ResourceStatus;
using MOT.ViewModel.Task;
using MOT.ViewModel.Task.Incident;
using MOT.ViewModel.Task.Services;
using MOT.ViewModel.TaskList;
using MOT.ViewModel.Vanstock.New;
using MOT.ViewModel.Vanstock.Old;
using MOT.ViewModel.Instruments;
using Newtonsoft.Json.Linq;
using MOT.ViewModel.PersonalText;
using MOT.ViewModel.Vanstock.New;
using MOT.ViewModel.Login;
using MOT.ViewModel.ChangePassword;

namespace MOT
{
    /// <summary>
    /// Screen factory for the app: the constructor publishes the instance to WebViewHandler, and
    /// subclasses can override the virtual creators to swap pages or markers.
    /// </summary>
    public class MlViewFactory : IWebViewScreenFactory
    {
        
        /// <summary>
        /// callback to get login image
        /// </summary>
        public Func<byte[]> GetLoginImageByteArrayCallBack { get; set; }
        
        /// <summary>
        /// Assigns a static slot, so the most recently built factory is the one WebViewHandler
        /// uses; building a second instance replaces the first.
        /// </summary>
        public MlViewFactory() {
            WebViewHandler.WebViewScreenFactory = this;
        }
        
        /// <summary>
        /// Returns null when no callback is set, so the login view model can get null instead of
        /// image bytes; otherwise it returns whatever the callback produces.
        /// </summary>
        public byte[] GetLoginImageByteArray()
        {
            if (GetLoginImageByteArrayCallBack == null)
            {
                return null;
            }

            return GetLoginImageByteArrayCallBack.Invoke();
        }
        
        /// <summary>
        /// Uses the application's XViewFatory, not this class's own helper, and passes
        /// CalendarViewModel.WebViewName as both page name and stack marker with no handler, so
        /// that factory decides how the handler is built.
        /// </summary>
        public virtual XScreen CreateWorkHistoryOverviewScreen(TaskHistoryCalendarViewModel vm) {
            
            return MLApplication.MLInstance.XViewFatory.CreateWebViewScreen(
                CalendarViewModel.WebViewName, vm, null, CalendarViewModel.WebViewName);
        }


        /// <summary>
        /// Passes the handler explicitly as null so the call binds to the three-argument overload,
        /// which then creates a fresh handler.
        /// </summary>
        public virtual XScreen CreateReportView(BaseReportViewModel trvm, ReportContext context)
        {
            return CreateReportView(trvm, context, null);
        }

        /// <summary>
        /// Picks the report page: a form report wins over the template's report type, and otherwise
        /// the type chooses the page. Returns null for an unknown type, for a meta report whose
        /// view model is not a MetareportViewModel, or for a meta report with no root screen, so
        /// callers must handle a null screen.
        /// </summary>
        public virtual XScreen CreateReportView(BaseReportViewModel trvm, ReportContext context, WebViewHandler hnd = null)
        {
            // Checked before the switch, so a report with a FormReport opens the form page
            // whatever its template type is, and uses the view model's own stack mark.
            if (context.Report.FormReport != null)
            {
                return CreateWebViewScreen("/task/report/FormReport.html", trvm, hnd, trvm.GetStackmark());
            }

            switch (context.ReportTemplate.ReportType)
            {
                case ReportType.RT_NORMAL:
                    return CreateWebViewScreen("/task/report/NormalReport.html", trvm, hnd, "NORMALREPORT");
                case ReportType.RT_CHOICE_2010:
                    return CreateWebViewScreen("/task/report/ChoiceReport.html", trvm, hnd, "CHOICE_REPORT_VIEW");
                case ReportType.RT_META_2022:
                    // The meta report page needs MetareportViewModel members such as RootScreen;
                    // with any other view model type the method gives up and returns null.
                    var vm = trvm as MetareportViewModel;
                    if (vm == null)
                    {
                        return null;
                    }
                    // A meta report with no screens for this client shows a translated error that
                    // names the report, then returns null instead of opening an empty page.
                    if (vm.RootScreen == null)
                    {
                        MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("MetareportScreensMisconfiguration", "Metareport {0} has no screens defined for this client", 
                            context.ReportTemplate.ReportName), MessageType.Error);
                        return null;
                    }
                    return CreateWebViewScreen("/task/report/MetareportReport.html", trvm, hnd, vm.GetStackmark());
                default:
                    return null;
            }
        }

        /// <summary>
        /// The login image must be set on the view model before the screen is built so the page has
        /// it from the start.
        /// </summary>
        public virtual XScreen CreateStartupScreen(LoginViewModel lvm)
        {
            lvm.SetLoginImageByteArray(GetLoginImageByteArray());

            // No stack marker is passed, so the handler's StackMark becomes the page path; the
            // screen's StackMarker is then set to the login marker below.
            var screen = CreateWebViewScreen("/settings/LoginView.html", lvm);
            screen.HorizontalAlign = HorizontalAlignMode.Normal;
            screen.StackMarker = LoginViewModel.STACKMARK;

            return screen;
        }

        /// <summary>
        /// Skips CreateWebViewScreen: the platform makes a screen proxy, which is wrapped in an
        /// XMenuScreen. The handler gets no StackMark here, and the proxy Identifier is set to the
        /// page path.
        /// </summary>
        public virtual XMenuScreen CreateMainMenu(MlMainMenuViewModel viewModel)
        {
            var handler = new WebViewHandler(viewModel);
            var proxy = MApplication.Instance.Platform.CreateWebViewScreenProxy("/MainMenu.html", viewModel, handler);
            proxy.Identifier = "/MainMenu.html";
            return new XMenuScreen(proxy, viewModel);
        }


        /// <summary>
        /// After the screen is built, its menu is cleared when the user's grants forbid calendar
        /// actions, so that user sees a resource status screen with no menu.
        /// </summary>
        public virtual XScreen CreateResourceStatusView(ResourceStatusViewModel rsvm)
        {
            var screen = CreateWebViewScreen("/resource/ResourceStatus.html", rsvm, null, "ResourceStatus");

            if (MLApplication.MLInstance.UserGrants.IsCalendarActionNotAllowed())
            {
                Logger.info($"{this}.CreateResourceStatusView: IsCalendarActionNotAllowed => ClearMenu!!");
                screen.ClearMenu();
            }

            return screen;
        }

        public virtual XScreen CreateChangePasswordView(ChangePasswordViewModel cpvm)
        {
            return CreateWebViewScreen("/settings/ChangePassword.html", cpvm);
        }

        public virtual XScreen CreateEndWorkDialog(ResourceEndWorkViewModel endViewModel)
        {
            return CreateWebViewScreen("/resource/ResourceEndWork.html", endViewModel);
        }

        public virtual XScreen CreateSuspendWorkView(ResourceSuspendWorkViewModel suspendViewModel)
        {
            return CreateWebViewScreen("/resource/ResourceSuspendWork.html", suspendViewModel);
        }

        public virtual XScreen CreateRestartWorkDialog(ResourceRestartWorkViewModel restartViewModel)
        {
            return CreateWebViewScreen("/resource/ResourceRestartWork.html", restartViewModel);
        }

        public virtual XScreen CreateAbsenceRequestScreen(AbsenceRequestViewModel vm)
        {
            return CreateWebViewScreen("/resource/AbsenceRequest.html", vm, null, "AbsenceRequest");
        }

        /// <summary>
        /// Chooses a stack marker from the view model's ViewMode: "agenda" and
        /// "synchronized_agenda" switch the view model into agenda mode, and any other mode keeps
        /// the calendar marker. A null ViewMode throws NullReferenceException from the Equals call.
        /// </summary>
        public virtual XScreen ResourceAgendaScreen(ResourceAgendaViewModel vm)
        {
            string stackmarker = CalendarViewModel.WebViewName;
            
            if (vm.ViewMode.Equals("agenda"))
            {
                // Agenda mode loads its data and swaps the commands: the open-agenda command is
                // hidden and the back-to-calendar command is shown, so the user can only go back.
                vm.OnResourceAgendaView = true;
                vm.LoadDataInit();
                vm.MOpenAgendaCommand.IsVisible = false;
                vm.MBackToCalendarViewCommand.IsVisible = true;
                
                stackmarker = CalendarViewModel.ViewAgenda;
            }
            else if (vm.ViewMode.Equals("synchronized_agenda"))
            {
                vm.OnResourceAgendaView = true;
                vm.LoadDataInit();
                vm.MOpenAgendaCommand.IsVisible = false;
                vm.MBackToCalendarViewCommand.IsVisible = true;
                
                stackmarker = CalendarViewModel.ViewSynchronizedAgenda;
            }
            
            // The handler is stored on the view model as CalendarHandler and carries the chosen
            // marker as its StackMark.
            vm.CalendarHandler = new WebViewHandler(vm) { StackMark = stackmarker};
            
            // Calls the platform directly with the stack marker as the page name, so the marker
            // chooses which page loads. The screen's StackMarker is not set by this method.
            return MApplication.Instance.Platform.CreateWebViewScreen(
                stackmarker, vm, vm.CalendarHandler);
        }

        /// <summary>
        /// Filter data is loaded before the screen exists, so the page sees the filters when it
        /// binds. GanttViewModel.WebViewName serves as both page name and stack marker.
        /// </summary>
        public virtual XScreen GanttScreen(GanttViewModel vm)
        {
            string stackmarker = GanttViewModel.WebViewName;

            vm.LoadFilterDataInit();
            
            return CreateWebViewScreen(stackmarker, vm, null, stackmarker);
        }

        /// <summary>
        /// The handler is built here with the report list marker and passed in, so the helper does
        /// not create its own; the same marker is also set on the screen.
        /// </summary>
        public virtual XScreen CreateChangeTaskStatusReportListView(ReportListViewModel viewModel)
        {
            var handler = new WebViewHandler(viewModel);
            handler.StackMark = ReportListViewModel.STACKMARK;

            return CreateWebViewScreen("/task/report/ChangeTaskStatusReportList.html", viewModel, handler,
                ReportListViewModel.STACKMARK);
        }
        
        public XScreen CreateChangeResourceStatusReportListView(ReportListViewModel viewModel)
        {
            var handler = new WebViewHandler(viewModel);
            handler.StackMark = ReportListViewModel.STACKMARK;

            return CreateWebViewScreen("/resource/ChangeResourceStatusReportList.html", viewModel, handler,
                ReportListViewModel.STACKMARK);
        }

        /// <summary>
        /// A task that is a father of a package opens the package overview instead. A null MTask
        /// skips that check and falls through to the normal overview page that the view model
        /// chooses.
        /// </summary>
        public virtual XScreen CreateTaskOverviewView(MLTaskDetailsViewModel viewModel)
        {
            if (viewModel.MTask != null && viewModel.MTask.IsFather)
            {
                return CreatePackageOverviewView(viewModel);
            }
            var handler = new WebViewHandler(viewModel);
            handler.StackMark = "TaskOverview";

            return CreateWebViewScreen(viewModel.GetTaskOverviewHtml(), viewModel, handler,
                "TaskOverview");
        }

        /// <summary>
        /// The page path doubles as the stack marker, and the helper creates the handler.
        /// </summary>
        public virtual XScreen CreatePackageOverviewView(MLTaskDetailsViewModel viewModel)
        {
            return CreateWebViewScreen("/task/package/PackageOverview.html", viewModel, null,
                "/task/package/PackageOverview.html");
        }

        /// <summary>
        /// Same as the single task overview but without the father-task check, so a package task
        /// here still gets the task overview page.
        /// </summary>
        public virtual XScreen CreateProjectTaskOverviewView(MLTaskDetailsViewModel viewModel)
        {
            var handler = new WebViewHandler(viewModel);
            handler.StackMark = "TaskOverview";

            return CreateWebViewScreen(viewModel.GetTaskOverviewHtml(), viewModel, handler,
                "TaskOverview");
        }

        /// <summary>
        /// The view model chooses the details page through GetTaskDetailsHtml, and the handler and
        /// screen both use the "TaskDetails" marker.
        /// </summary>
        public virtual XScreen CreateTaskDetailsView(MLTaskDetailsViewModel viewModel)
        {
            var handler = new WebViewHandler(viewModel);
            handler.StackMark = "TaskDetails";

            return CreateWebViewScreen(viewModel.GetTaskDetailsHtml(), viewModel, handler,
                "TaskDetails");
        }

        /// <summary>
        /// Takes any XViewModel, and the print attachment marker goes on both the handler and the
        /// screen.
        /// </summary>
        public virtual XScreen CreatePrintAttachmentView(XViewModel viewModel)
        {
            var handler = new WebViewHandler(viewModel);
            handler.StackMark = MLPrintAttachmentViewModel.STACKMARK;

            return CreateWebViewScreen("/task/CreatePrintAttachment.html", viewModel, handler,
                MLPrintAttachmentViewModel.STACKMARK);
        }

        public virtual XScreen CreateNetworkLocationSearchView(MNetworkLocationSearchViewViewModel viewModel)
        {
            var handler = new WebViewHandler(viewModel);
            handler.StackMark = MNetworkLocationSearchViewViewModel.STACKMARK;

            return CreateWebViewScreen("/task/MNetworkLocationSearchView.html", viewModel, handler,
                MNetworkLocationSearchViewViewModel.STACKMARK);
        }

        public virtual XScreen CreatePrintDeviceSearchView(MPrintDeviceSearchViewViewModel viewModel)
        {
            var handler = new WebViewHandler(viewModel);
            handler.StackMark = MPrintDeviceSearchViewViewModel.STACKMARK;

            return CreateWebViewScreen("/task/MPrintDeviceSearchView.html", viewModel, handler,
                MPrintDeviceSearchViewViewModel.STACKMARK);
        }

        public virtual XScreen CreatePrintAttachmentListView(MLPrintAttachmentListViewModel viewModel)
        {
            var handler = new WebViewHandler(viewModel);
            handler.StackMark = MPrintDeviceSearchViewViewModel.STACKMARK;


            return CreateWebViewScreen("/task/PrintAttachmentListView.html", viewModel, handler,
                MPrintDeviceSearchViewViewModel.STACKMARK);
        }

        /// <summary>
        /// OnlyPDF selects the PDF-only report list page and marker; every other list type gets the
        /// full report list page.
        /// </summary>
        public virtual XScreen CreateTaskWorkReportsListView(XViewModel vm, ReportListType reportListType)
        {
            if (reportListType == ReportListType.OnlyPDF)
            {
                return CreateWebViewScreen("/resource/TaskWorkPDFOnlyReportsListOverview.html", vm, null,
                    TaskWorkPDFOnlyReportsListOverviewViewModel.STACKMARK);
            }
            
            return CreateWebViewScreen("/resource/TaskWorkReportsListOverview.html", vm, null,
                TaskWorkReportsListOverviewViewModel.STACKMARK);
        }

        /// <summary>
        /// No stack marker: the helper sets the handler's StackMark to "/task/Map.html" and leaves
        /// the screen's StackMarker as the platform set it.
        /// </summary>
        public virtual XScreen CreateMapView(MLMapViewModel viewModel)
        {
            return CreateWebViewScreen("/task/Map.html", viewModel);
        }

        /// <summary>
        /// Opens the same map page as CreateMapView; only the view model passed in can make the two
        /// differ.
        /// </summary>
        public virtual XScreen CreatePlannedMapView(MLMapViewModel viewModel)
        {
            return CreateWebViewScreen("/task/Map.html", viewModel);
        }

        /// <summary>
        /// Handler StackMark and screen StackMarker are both "MLTaskList".
        /// </summary>
        public virtual XScreen CrateTaskListView(MLTasksListViewModel tlvm)
        {
            return CreateWebViewScreen("/task/TaskList.html", tlvm, null, "MLTaskList");
        }

        /// <summary>
        /// The handler is kept on the view model as WebView before the screen is built, and the
        /// view model's GetHtml member gives the page name.
        /// </summary>
        public virtual XScreen CreateSignatureView(SignatureViewModel viewModel)
        {
            viewModel.WebView = new WebViewHandler(viewModel);
            return CreateWebViewScreen(viewModel.GetHtml, viewModel, viewModel.WebView);
        }

        /// <summary>
        /// Builds a dialog, not a screen: the platform dialog proxy is wrapped in an XDialog with
        /// the same view model.
        /// </summary>
        public virtual XDialog CreateAppUpdateDialog(AppUpdateViewModel vm)
        {
            return new XDialog(
                CreateWebViewDialogProxy("/settings/AppUpdateView.html", vm), vm);
        }

        /// <summary>
        /// Same as a plain web view screen, but with normal horizontal alignment set after
        /// creation.
        /// </summary>
        public virtual XScreen CreateSettingsScreen(SettingsViewModel vm)
        {
            var screen = CreateWebViewScreen("/settings/SettingsView.html", vm);
            screen.HorizontalAlign = HorizontalAlignMode.Normal;

            return screen;
        }

        /// <summary>
        /// Shorthand with no handler and no marker: the handler's StackMark becomes the page name,
        /// and the screen's StackMarker is left untouched.
        /// </summary>
        public XScreen CreateWebViewScreen(string name, XViewModel viewModel)
        {
            return CreateWebViewScreen(name, viewModel, null, null);
        }

        /// <summary>
        /// Shorthand with no handler; the marker goes on both the new handler and the screen.
        /// </summary>
        public XScreen CreateWebViewScreen(string name, XViewModel viewModel, string stackMarker)
        {
            return CreateWebViewScreen(name, viewModel, null, stackMarker);
        }

        /// <summary>
        /// Shorthand with no marker: the handler passed in is used unchanged and the screen's
        /// StackMarker is left as the platform set it.
        /// </summary>
        public XScreen CreateWebViewScreen(string name, XViewModel viewModel, WebViewHandler handler)
        {
            return CreateWebViewScreen(name, viewModel, handler, null);
        }
        
        /// <summary>
        /// Central builder that most creators reach. When no handler is given, a new one takes the
        /// marker or, when the marker is null, the page name. For example, ("/task/TaskList.html",
        /// vm, null, "MLTaskList") gives handler and screen the marker "MLTaskList", while
        /// ("/task/Map.html", vm) gives the handler "/task/Map.html" and does not set the screen's
        /// marker.
        /// </summary>
        public XScreen CreateWebViewScreen(string name, XViewModel viewModel, WebViewHandler handler = null, string stackmark = null)
        {
            // A handler passed in by the caller keeps its own StackMark; the stackmark argument
            // never changes it.
            if (handler == null)
            {
                handler = new WebViewHandler(viewModel);
                handler.StackMark = stackmark ?? name;
            }

            var screen = MApplication.Instance.Platform.CreateWebViewScreen(name, viewModel, handler);
            // The screen marker is set only for a non-null stackmark, so the helper never sets it
            // from the page name.
            if (stackmark != null)
            {
                screen.StackMarker = stackmark;
            }

            return screen;
        }
        
        /// <summary>
        /// Dialog handlers get no StackMark, unlike screens built by CreateWebViewScreen.
        /// </summary>
        public virtual IXDialogProxy CreateWebViewDialogProxy(string name, XViewModel vm,
            WebViewHandler handler = null)
        {
            if (handler == null)
            {
                handler = new WebViewHandler(vm);
            }
            return MApplication.Instance.Platform.CreateWebViewDialogProxy(name, vm, handler);
        }

        public virtual XScreen CreateTaskAttachmentsScreen(MLAttachmentsViewModel viewModel)
        {
            return CreateWebViewScreen("/task/Attachments.html", viewModel, null, MLAttachmentsViewModel.STACKMARK);
        }

        /// <summary>
        /// The model's NewLogistics flag picks the page: the new vanstock page uses its path as
        /// marker, and the old one uses "VanstockOverview".
        /// </summary>
        public virtual XScreen CreateVanstockView(XViewModel viewModel)
        {
            var vanstock = VanstockManager.Instance.Vanstock;

            if (MLApplication.MLInstance.MOTModel.NewLogistics)
            {
                return CreateWebViewScreen("/logistics/new/VanStock.html", viewModel, null, "/logistics/new/VanStock.html");
            }
            else
            {
                return CreateWebViewScreen("/logistics/old/VanStock.html", viewModel, null, "VanstockOverview");
            }
        }

        public virtual XScreen CreateNewInventoryItemView(MLNewInventoryItemViewModel viewModel)
        {
            return CreateWebViewScreen("/logistics/old/NewInventoryItem.html", viewModel);
        }

        public XScreen CreateInventoryItemAdjustmentView(MLInventoryItemAdjustmentViewModel viewModel)
        {
            return CreateWebViewScreen("/logistics/old/InventoryItemAdjustment.html", viewModel);
        }

        public XScreen CreateInventoryItemMovementView(MLInventoryItemMovementViewModel viewModel)
        {
            return CreateWebViewScreen("/logistics/old/InventoryItemMovement.html", viewModel);
        }

        public virtual XScreen CreateDeliveriesView(XViewModel vm)
        {
            return CreateWebViewScreen("/logistics/DeliveriesView.html", vm, null, "DELIVERIES");
        }

        public virtual XScreen CreateRecallOrdersView(RecallOrdersViewModel vm)
        {
            return CreateWebViewScreen("/logistics/recallOrders/RecallOrdersView.html", vm);
        }

        public virtual XScreen CreateRecallOrderView(RecallOrderViewModel vm)
        {
            return CreateWebViewScreen("/logistics/recallOrders/RecallOrderView.html", vm);
        }

        public virtual XScreen CreateAvailabilityCheckViewDeprecated(XViewModel vm)
        {
            return CreateWebViewScreen("/logistics/AvailabilityCheckView.html", vm, null,
                "/logistics/AvailabilityCheckView.html");
        }

        public virtual XScreen CreateMaterialSearchView(MaterialSearchViewModel vm)
        {
            return CreateWebViewScreen("/logistics/MaterialSearch.html", vm);
        }

        /// <summary>
        /// Chosen at compile time by view model type: the old movement view model opens the old
        /// page with no marker.
        /// </summary>
        public virtual XScreen CreateVanstockMovementView(MLVanstockMovementViewModelOld vm)
        {
            return CreateWebViewScreen("/logistics/old/VanstockMovement.html", vm);
        }

        /// <summary>
        /// The new movement view model opens the new stock movement page; its marker has no leading
        /// slash, so it does not match the page path.
        /// </summary>
        public virtual XScreen CreateVanstockMovementView(MLVanstockMovementViewModelNew vm)
        {
            return CreateWebViewScreen("/logistics/new/StockMovement.html", vm, null,
                "logistics/new/StockMovement.html");
        }

        /// <summary>
        /// Chooses the page by the view model's runtime type, old before new; any other type throws
        /// an Exception, so callers must pass one of the two delivery view models.
        /// </summary>
        public virtual XScreen CreateDeliveryView(XViewModel vm)
        {
            if (vm is DeliveryViewModelOld)
            {
                return CreateWebViewScreen("/logistics/old/DeliveryView.html", vm, null,
                    "logistics/old/DeliveryView.html");
            }
            else if (vm is DeliveryViewModelNew)
            {
                return CreateWebViewScreen("/logistics/new/DeliveryView.html", vm, null,
                    "logistics/new/DeliveryView.html");
            }
            else
            {
                throw new Exception("Not a DeliveryViewModel");
            }
        }
        
        /// <summary>
        /// The interface is cast with "as", so a view model that is not an XViewModel is passed on
        /// as null rather than throwing at the cast.
        /// </summary>
        public virtual XScreen CreateMaterialMasterSearch(IMaterialMasterSearchViewModel vm)
        {
            
            return CreateWebViewScreen(
                "/logistics/MaterialMasterSearchView.html", vm as XViewModel, null,
                "/logistics/MaterialMasterSearchView.html");
        }

        /// <summary>
        /// Uses the shared task materials marker, which the add-missing and add-returned screens
        /// reuse too.
        /// </summary>
        public virtual XScreen CreateTaskMaterialsScreen(MLAbstractTaskMaterialsViewModel vm)
        {
            return CreateWebViewScreen("/task/logistics/TaskMaterial.html", vm, null,
                MLAbstractTaskMaterialsViewModel.StackMark);
        }

        public virtual XScreen CreateTaskServicesScreen(MLTaskServicesViewModel vm)
        {
            return CreateWebViewScreen("/task/logistics/TaskService.html", vm, null,
                MLTaskServicesViewModel.StackMark);
        }

        public virtual XScreen CreateTaskServicesAddPerformedScreen(MLTaskServicesAddPerformedViewModel vm)
        {
            return CreateWebViewScreen("/task/logistics/TaskServicesAddPerformed.html", vm, null,
                MLTaskServicesAddPerformedViewModel.Stackmark);
        }


        public virtual XScreen CreateMaterialDemandsScreen(MLMaterialDemandsViewModel vm)
        {
            return CreateWebViewScreen("/task/logistics/MaterialDemands.html", vm, null,
                "/task/logistics/MaterialDemands.html");
        }

        public virtual XScreen CreateTaskDeliveriesScreen(MLTaskDeliveriesViewModel vm)
        {
            return CreateWebViewScreen("/task/logistics/TaskDeliveries.html", vm, null, "TaskDeliveries.html");
        }

        public virtual XScreen CreateTaskMaterialsAddUsedScreen(MLTaskMaterialsAddUsedViewModel vm)
        {
            return CreateWebViewScreen("/task/logistics/TaskMaterialsAddUsed.html", vm, null,
                MLTaskMaterialsAddUsedViewModel.Stackmark);
        }

        /// <summary>
        /// The page name is a static Html member of the view model class, while the marker is the
        /// shared task materials one.
        /// </summary>
        public virtual XScreen CreateTaskMaterialsAddMissingScreen(MLTaskMaterialsAddMissingViewModel vm)
        {
            return CreateWebViewScreen(MLTaskMaterialsAddMissingViewModel.Html, vm, null,
                MLAbstractTaskMaterialsViewModel.StackMark);
        }
        
        /// <summary>
        /// Here the page name comes from the instance's Html, so each view model can choose its own
        /// page under the shared materials marker.
        /// </summary>
        public virtual XScreen CreateTaskMaterialsAddReturnedScreen(MLTaskMaterialsAddReturnedViewModel vm)
        {
            return CreateWebViewScreen(vm.Html, vm, null, MLAbstractTaskMaterialsViewModel.StackMark);
        }

        /// <summary>
        /// The instance supplies the page and the marker is fixed at
        /// "/logistics/TaskMaterialInfo.html", which need not match the page opened.
        /// </summary>
        public virtual XScreen CreateTaskMaterialInfoView(MLAbstractTaskMaterialInfoViewModel vm)
        {
            return CreateWebViewScreen(vm.Html, vm, null, "/logistics/TaskMaterialInfo.html");
        }

        /// <summary>
        /// The marker "/logistics/TaskServiceInfo.html" differs from the page path under
        /// "/task/logistics".
        /// </summary>
        public virtual XScreen CreateTaskServiceInfoView(MLTaskServiceInfoViewModel vm)
        {
            return CreateWebViewScreen("/task/logistics/TaskServiceInfo.html", vm, null,
                "/logistics/TaskServiceInfo.html");
        }





        /// <summary>
        /// The core has no substitutions page; the layer that creates SubstitutionsResultViewModel
        /// registers "/SubstitutionResult.html" (and may override this).
        /// </summary>
        public virtual XScreen CreateSubstitutionsResultView(SubstitutionsResultViewModel vm)
        {
            return CreateWebViewScreen("/SubstitutionResult.html", vm);
        }

        public virtual XScreen CreateTaskAttachmentView(MLAddAttachmentViewModel vm)
        {
            return CreateWebViewScreen("/task/AddAttachmentDetails.html", vm);
        }

        /// <summary>
        /// Old-style counting: the InventoryCountingViewModel overload opens the old page with no
        /// marker.
        /// </summary>
        public virtual XScreen CreateInventoryCountingView(InventoryCountingViewModel vm)
        {
            return CreateWebViewScreen("/logistics/old/InventoryCountingView.html", vm);
        }

        /// <summary>
        /// Opens the new inventory task list page for any view model, with no marker.
        /// </summary>
        public virtual XScreen CreateInventoryCountingOverviewView(XViewModel vm)
        {
            return CreateWebViewScreen("/logistics/new/InventoryTasks.html", vm);
        }

        /// <summary>
        /// New-style counting: the StockCountingViewModel overload opens the new page, with its
        /// path as marker.
        /// </summary>
        public virtual XScreen CreateInventoryCountingView(StockCountingViewModel vm)
        {
            return CreateWebViewScreen("/logistics/new/InventoryCountingView.html", vm, null,
                "/logistics/new/InventoryCountingView.html");
        }

        public virtual XScreen CreateProjectTaskListView(ProjectTaskListViewModel ptlvm)
        {
            return CreateWebViewScreen("/task/ProjectTaskList.html", ptlvm, null, "MLProjectTaskList");
        }

        /// <summary>
        /// Uses the page path as marker for both the handler and the screen.
        /// </summary>
        public virtual XScreen CreateMaterialsDayListView(MLMaterialsDayListViewModel vm)
        {
            return CreateWebViewScreen("/logistics/MaterialsDayList.html", vm, null, "/logistics/MaterialsDayList.html");
        }

        public virtual XScreen CreateResourceCalendarView(ResourceCalendarViewModel vm)
        {
            return CreateWebViewScreen("/resource/ResourceCalendar.html", vm);
        }

        /// <summary>
        /// The marker is the view model's class name as a string, not the page path.
        /// </summary>
        public virtual XScreen CreateInstrumentView(MInstrumentsViewModel vm)
        {
            return CreateWebViewScreen("/logistics/Instruments.html", vm, null, "MInstrumentsViewModel");
        }

        public virtual XScreen CreateInstrumentReturnView(MInstrumentReturnViewModel vm)
        {
            return CreateWebViewScreen("/logistics/InstrumentReturn.html", vm, null,
                "MInstrumentReturnViewModel");
        }

        /// <summary>
        /// Shares MLTaskDetailsViewModel with the task overview screens but opens the notices page
        /// with no marker.
        /// </summary>
        public XScreen CreateTaskJournalView(MLTaskDetailsViewModel vm)
        {
            return CreateWebViewScreen("/task/TaskNotices.html", vm);
        }

        public XScreen CreateAdditionalMaterialInfoView(AdditionalMaterialInfosViewModel vm)
        {
            return CreateWebViewScreen("/logistics/new/AdditionalMaterialInfo.html", vm);
        }

        /// <summary>
        /// The marker is the file name without a folder, unlike the full page path.
        /// </summary>
        public XScreen CreateTaskVisitsScreen(MLTaskVisitsViewModel vm)
        {
            return CreateWebViewScreen("/task/TaskVisits.html", vm, null, "TaskVisits.html");
        }

        public virtual XScreen CreateSwitchUserView(SwitchUserViewModel vm)
        {
            return CreateWebViewScreen("/settings/SwitchUser.html", vm);
        }

        /// <summary>
        /// Switch profile uses the view model's STACKMARK, while switch user above sets none.
        /// </summary>
        public virtual XScreen CreateSwitchProfileView(SwitchProfileViewModel vm)
        {
            return CreateWebViewScreen("/settings/SwitchProfile.html", vm, null, SwitchProfileViewModel.STACKMARK);
        }
        
        /// <summary>
        /// Handler and screen both use "PurchaseOrderList".
        /// </summary>
        public XScreen CreatePurchaseOrdersView(MLPurchaseOrderListViewModel vm)
        {
            return CreateWebViewScreen("/logistics/purchaseOrders/PurchaseOrdersView.html", vm, null, "PurchaseOrderList");
        }
        
        public XScreen CreatePurchaseOrderView(MLPurchaseOrderViewModel vm)
        {
            return CreateWebViewScreen("/logistics/purchaseOrders/PurchaseOrderView.html", vm);
        }

        /// <summary>
        /// Handler and screen both use "Replenishment".
        /// </summary>
        public XScreen CreateReplenishmentView(MLReplenishmentViewModel vm)
        {
            return CreateWebViewScreen("/logistics/old/ReplenishmentList.html", vm, null, "Replenishment");
        }

        public XScreen CreateEditReplenishmentView(MLEditReplenishmentViewModel vm)
        {
            return CreateWebViewScreen("/logistics/old/EditReplenishment.html", vm);
        }

        public XScreen CreateBinLocationManagementView(MLBinLocationManagementViewModel vm)
        {
            return CreateWebViewScreen("/logistics/old/BinLocationManagement.html", vm);
        }

        /// <summary>
        /// Handler and screen both use "MLPERSONALTEXTLIST".
        /// </summary>
        public virtual XScreen CreatePersonaleTextListView(MLPersonalTextListViewModel vm) {
            return CreateWebViewScreen("/personaltext/PersonalTextList.html", vm, null, "MLPERSONALTEXTLIST");
        }

        /// <summary>
        /// Handler and screen both use "MLPERSONALTEXT".
        /// </summary>
        public virtual XScreen CreatePersonaleTextView(MLPersonalTextViewModel vm) {
            return CreateWebViewScreen("/personaltext/PersonalText.html", vm, null, "MLPERSONALTEXT");
        }
        
        /// <summary>
        /// Unlike the other creators, this one also navigates. The screen is built first, the stack
        /// is then unwound to previousMarker, and the new screen is pushed, so it sits just above
        /// that marker. The returned screen is already shown.
        /// </summary>
        public virtual XScreen CreateEditTripToHomeView(MLTaskEditTripToHomeVm vm, string previousMarker) {
            var screen = CreateWebViewScreen(vm.ViewHtmlName, vm, null, vm.Stackmark);
            XApplication.Instance.BackToPreviousMarker(previousMarker, true, null, true);
            XApplication.Instance.NavigateTo(screen);
            return screen;
        }

        /// <summary>
        /// The handler is made here with no StackMark, and because it is not null the helper leaves
        /// it unchanged. The null marker also leaves the screen's StackMarker unset.
        /// </summary>
        public virtual XScreen CreateIncidentMsgListView(MLIncidentMessagesListViewModel vm) {
            var handler = new WebViewHandler(vm);
            return CreateWebViewScreen("/task/incident/IncidentMessages.html", vm, handler, null);
        }
    }
}
