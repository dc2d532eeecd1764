/*
 * Maps each of the app's view models to a web-view screen or dialog by choosing an HTML page path
 * and handing it, with the view model, to the inherited CreateWebViewScreen or
 * CreateWebViewDialogProxy. Report and measurement screens pick their page from the report
 * template's type or from the working-country preference, both read at the moment of each call, so
 * a changed preference affects the next screen created. Some calls also pass a fourth argument,
 * which is a view model type name, a constant or a caller-supplied stack mark. The page choices
 * mirror the view model choices in LordaTiaViewModelFactory, which builds the matching view
 * models.
 */
using EvviRel.AppBase.WebView;
using EvviRel.AppBase.X;
using MOT;
using MOT.Communication.Datatypes.Report;
using MOT.Communication.Datatypes.Task;
using MOT.ViewModel;
using MOT.ViewModel.Delivery;
using MOT.ViewModel.InventoryCounting;
using MOT.ViewModel.Messaging;
using MOT.ViewModel.PurchaseOrder;
using MOT.ViewModel.Report;
using MOT.ViewModel.Task;
using MOT.ViewModel.Task.Materials;
using EvveTra;
using LordaTia.Bl;
using LordaTia.ViewModel.CustomFeatures;
using LordaTia.ViewModel.CustomFeatures.CashBook;
using LordaTia.ViewModel.CustomFeatures.DailyNeederMaterials;
using LordaTia.ViewModel.CustomFeatures.ReturnedMaterial;
using LordaTia.ViewModel.CustomFeatures.Substitutions;
using LordaTia.ViewModel.Measurements;
using LordaTia.ViewModel.PurchaseOrder;
using LordaTia.ViewModel.Report;
using LordaTia.ViewModel.TaskList;

namespace LordaTia
{
    /// <summary>
    /// Builds the web-view screens for this app's own features and overrides report and
    /// substitution-result screens; anything not matched falls back to EvveTraViewFactory.
    /// </summary>
    public class LordaTiaViewFactory : EvveTraViewFactory
    {
        /// <summary>
        /// Opens the links list page with only a path and the view model, like most of the feature
        /// screens below.
        /// </summary>
        public XScreen CreateLinksListView(LordaTiaLinkListViewModel vm)
        {
            return CreateWebViewScreen("/LinksList.html", vm);
        }

        /// <summary>
        /// The template's integer ReportType is cast to the ReportType enum to choose the page. The
        /// fourth argument is fixed for each case and does not depend on the runtime type of vm.
        /// For example, SARBE and SARNL both open SorBeneluxReport.html with
        /// LordaTiaSAR_BeneluxViewModel.Stackmark.
        /// </summary>
        public override XScreen CreateReportView(BaseReportViewModel vm, ReportContext context)
        {
            WebViewHandler webViewHandler = new WebViewHandler(vm);
            // A value with no matching enum case reaches the default branch and is handed to the
            // base factory.
            switch ((ReportType)context.ReportTemplate.ReportType)
            {
                case ReportType.NORMALREPORT:
                    // The comparison is exact and case-sensitive, so only "DE" and "AT" get
                    // NormalReportDE.html with the label "NORMALREPORT". Any other value, such as
                    // "de" or "CH", goes to the base implementation. The view model factory still
                    // builds different view models for DE and AT, even though both share this
                    // page.
                    if (MLApplication.MLInstance.Preferences.WorkingCountry == "DE")
                    {
                        return CreateWebViewScreen("/task/report/NormalReportDE.html", vm, null, "NORMALREPORT");
                    }
                    else if (MLApplication.MLInstance.Preferences.WorkingCountry == "AT")
                    {
                        return CreateWebViewScreen("/task/report/NormalReportDE.html", vm, null, "NORMALREPORT");
                    }
                    else
                    {
                        return base.CreateReportView(vm, context);
                    }
                // OCRDE and OCRAT open different pages but pass the same LordaTiaOCRViewModel type
                // name, matching the single view model type that the view model factory creates
                // for both.
                case ReportType.OCRDE:
                    return CreateWebViewScreen("/task/report/OcrDEReport.html", vm, null, typeof(LordaTiaOCRViewModel).Name);
                case ReportType.OCRAT:
                    return CreateWebViewScreen("/task/report/OcrATReport.html", vm, null, typeof(LordaTiaOCRViewModel).Name);
                case ReportType.SARDE:
                    return CreateWebViewScreen("/task/report/SorDE_2022Report.html", vm, null, typeof(LordaTiaSAR_DEViewModel).Name);
                case ReportType.SARAT:
                    return CreateWebViewScreen("/task/report/SorAT_2022Report.html", vm, null, typeof(LordaTiaSAR_DEViewModel).Name);
                case ReportType.SARCH:
                    return CreateWebViewScreen("/task/report/SorCHReport.html", vm, null, typeof(LordaTiaSAR_CHViewModel).Name);
                case ReportType.SARFR:
                    return CreateWebViewScreen("/task/report/SorFRReport.html", vm, null, typeof(LordaTiaSAR_FRViewModel).Name);
                // SARBE falls through to SARNL, so both report types share one page and one stack
                // mark.
                case ReportType.SARBE:
                case ReportType.SARNL:
                    return CreateWebViewScreen("/task/report/SorBeneluxReport.html", vm, null, LordaTiaSAR_BeneluxViewModel.Stackmark);
                case ReportType.PEXEXCHANGE:
                    return CreateWebViewScreen("/task/report/PEX_ExchangeReport.html", vm, null, typeof(LordaTiaPEX_EXCHANGEViewModel).Name);
                case ReportType.PEXCH:
                    return CreateWebViewScreen("/task/report/PEX_CHReport.html", vm, null, typeof(LordaTiaPEX_CHViewModel).Name);
                default:
                    return base.CreateReportView(vm, context);
            }
        }

        public XScreen CreateMaterialToReturnAdjustmentView(LordaTiaMaterialToReturnAdjustmentViewModel vm)
        {
            return CreateWebViewScreen("/MaterialToReturnAdjustment.html", vm);
        }
        /// <summary>
        /// This is the same page that CreatePrintReportDialog loads, but it is shown here as a full
        /// screen rather than a dialog.
        /// </summary>
        public XScreen CreatePrintReportView(LordaTiaPrintReportViewModel vm)
        {
            return CreateWebViewScreen("/PrintReport.html", vm);
        }

        /// <summary>
        /// nameof yields the same string as typeof(LordaTiaCashBookViewModel).Name, which is the
        /// form that the report cases use.
        /// </summary>
        public XScreen CreateCashbookView(LordaTiaCashBookViewModel vm)
        {
            return CreateWebViewScreen("/Cashbook.html", vm, null, nameof(LordaTiaCashBookViewModel));
        }

        public XScreen CreateCashbookBankTransferView(LordaTiaCashBookBankTransferViewModel vm)
        {
            return CreateWebViewScreen("/CashbookBankTransfer.html", vm);
        }

        public XScreen CreateCashbookOverviewView(LordaTiaCashBookOverviewViewModel vm)
        {
            return CreateWebViewScreen("/CashbookOverview.html", vm);
        }

        public XScreen CreateCashbookArchiveView(LordaTiaCashBookArchiveViewModel vm)
        {
            return CreateWebViewScreen("/CashbookHistory.html", vm);
        }
        public XScreen CreateReturnMaterialListView(LordaTiaReturnedMaterialListViewModel vm)
        {
            return CreateWebViewScreen("/ReturnedMaterialList.html", vm);
        }


        /// <summary>
        /// Like the cashbook screen, this passes its view model's class name as the fourth
        /// argument.
        /// </summary>
        public XScreen CreateSubstitutionsView(LordaTiaSubstitutionsViewModel vm)
        {
            return CreateWebViewScreen("/Substitutions.html", vm, null, nameof(LordaTiaSubstitutionsViewModel));
        }

        /// <summary>
        /// Replaces the base page for substitution results.
        /// LordaTiaViewModelFactory.CreateSubstitutionsResultViewModel supplies the view model as a
        /// LordaTiaSubstitutionsResultViewModel.
        /// </summary>
        public override XScreen CreateSubstitutionsResultView(SubstitutionsResultViewModel vm)
        {
            return CreateWebViewScreen("/SubstitutionResult.html", vm);
        }

        public XScreen CreateDailyRequiredMaterialsView(LordaTiaDailyNeededMaterialsViewModel vm)
        {
            return CreateWebViewScreen("/DailyRequiredMaterials.html", vm);
        }
        public XScreen CreateSNAMaterialsView(LordaTiaSNAMaterialsViewModel vm)
        {
            return CreateWebViewScreen("/DailySNAMaterials.html", vm);
        }

        /// <summary>
        /// Builds a handler for vm, passes it into the dialog proxy together with the
        /// PrintReport.html page, and then wraps the proxy and the same vm in an XDialog. The
        /// result is a dialog rather than a screen.
        /// </summary>
        public XDialog CreatePrintReportDialog(LordaTiaPrintReportViewModelDialog vm)
        {
            var webViewHandler = new WebViewHandler(vm);
            var xwebDialog = this.CreateWebViewDialogProxy("/PrintReport.html", vm, webViewHandler);
            var returnDialog = new XDialog(xwebDialog, vm);
            return returnDialog;
        }
        public XScreen CreateWorkActivitiesView(ViewModel.WorkActivityViewModel vm)
        {
            var webViewHandler = new WebViewHandler(vm);
            return CreateWebViewScreen("/WorkActivities.html", vm);
        }

        public XScreen CreateInventoryOnOtherVansResultView(LordaTiaarchInventoryOnOtherVansResultViewModel vm)
        {
            return CreateWebViewScreen("/logistics/InventorySearchInOtherVans.html", vm);
        }

        public XScreen CreateMaterialToReturnView(LordaTiaMaterialToReturnViewModel vm)
        {
            var webViewHandler = new WebViewHandler(vm);
            return CreateWebViewScreen("/MaterialToReturn.html", vm, null, nameof(LordaTiaMaterialToReturnViewModel));
        }

        /// <summary>
        /// The page follows the working country, and the caller's stackMark is passed through
        /// unchanged. "DE" and "AT" share MeasurementDE.html and "CH" gets MeasurementCH.html. Any
        /// other value, for example "FR", gets Measurement.html. This matches the DE/AT, CH and
        /// default split in CreateMeasurementViewModel.
        /// </summary>
        public XScreen CreateMeasurementView(MeasurementViewModel vm, string stackMark)
        {
            var webViewHandler = new WebViewHandler(vm);
            switch (MLApplication.MLInstance.Preferences.WorkingCountry)
            {
                case "DE":
                    return CreateWebViewScreen("/task/Measurement/MeasurementDE.html", vm, null, stackMark);
                case "AT":
                    return CreateWebViewScreen("/task/Measurement/MeasurementDE.html", vm, null, stackMark);
                case "CH":
                    return CreateWebViewScreen("/task/Measurement/MeasurementCH.html", vm, null, stackMark);
                default:
                    return CreateWebViewScreen("/task/Measurement/Measurement.html", vm, null, stackMark);
            }
        }
        /// <summary>
        /// Borrows ReportListViewModel.STACKMARK as the fourth argument instead of a name tied to
        /// the preorder view model.
        /// </summary>
        public XScreen CreateMaterialPreorderView(EvveTraMaterialPreorderViewModel vm)
        {
            return CreateWebViewScreen("/logistics/purchaseOrders/PreorderingMaterial.html", vm, null, ReportListViewModel.STACKMARK);
        }

    }
}
