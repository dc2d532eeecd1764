/*
 * Supplies the default per-report behaviour that report view models consult: editability, menu
 * visibility, the Pending action, network entries and signing texts. Each virtual member returns a
 * neutral default that derived plugins can override. UpdateMenuVisibility reads the view model's
 * summary flags and this plugin's Context, and it may also change the view model's and the
 * report's document language.
 */
using System.Collections.Generic;

using EvviRel.AppBase.Utils;

using MOT.Communication.Datatypes.Report;

namespace MOT.ViewModel.Report
{
    public class ReportBasePlugin
    {
        #region Properties and Indexers
        public ReportContext Context { get; set; }
        #endregion

        #region Constructors
        public ReportBasePlugin(ReportContext ctx)
        {
            Context = ctx;
        }
        #endregion

        #region Methods
        public virtual bool IsEditableReport(BaseReportViewModel vm)
        {
            return true;
        }

        public virtual void UpdateMenuVisibility(BaseReportViewModel vm, bool summaryView, bool internalSummaryView)
        {
            vm.selectLanguage.Visible = false;

            // the following menu commands are hidden if the report is NOT editable
            if (vm.IsEditableReport() == false)
            {
                vm.confirmMI.Visible = false;
                vm.cancelMI.Visible = false;
                vm.summaryConfirmMI.Visible = false;
                vm.summaryEditMI.Visible = false;
                vm.internalSummaryMI.Visible = false;
                vm.sketchMI.Visible = false;
            }

            // Confirm and Cancel show in the edit view or in the internal summary. Example: with
            // summaryView true and internalSummaryView false, both are hidden and Summary Edit
            // shows unless this is a history report.
            vm.confirmMI.Visible = !summaryView | internalSummaryView;
            vm.cancelMI.Visible = vm.confirmMI.Visible;
            // Summary Confirm needs a summary view, a report that is either not Fullfilled or
            // still Pending, and a report that is not a history report.
            vm.summaryConfirmMI.Visible = summaryView && Context?.Report != null && (Context.Report.Status != (int)MReport.ReportStatus.Fullfilled || vm.Report.Pending) &&
                                          !vm.HistoryReport;
            vm.summaryEditMI.Visible = summaryView && !internalSummaryView && !vm.HistoryReport;
            vm.internalSummaryMI.Visible = !summaryView && !vm.InternalSummaryView.IsNullOrEmpty() && internalSummaryView;
            vm.PendingMi.Visible = false;
            vm.PendingMi.IsEnabled = false;

            vm.PartialConfirmMI.Visible = false;
            // The sketch item is hidden when it has no event handler to run.
            if (vm.sketchMI.OnEvent == null || vm.sketchMI.OnEvent.Empty)
                vm.sketchMI.Visible = false;

            // For multilingual templates, the summary view shows the report in its stored document
            // language, while the edit view drops that choice.
            if (Context?.ReportTemplate != null && Context.ReportTemplate.Multilingual)
            {
                vm.selectLanguage.Visible = summaryView && Context.ReportTemplate.Multilingual;
                if (summaryView)
                {
                    if (vm.Language != Context.Report?.DocLang)
                    {
                        vm.Language = Context.Report?.DocLang;
                    }
                }
                else
                {
                    vm.Language = null;

                    // change lang
                    if (Context.Report != null && Context.Report.Status != (int)MReport.ReportStatus.Fullfilled)
                    {
                        // An unfulfilled report loses its document language, and both the shared
                        // LOV language and the view model fall back to the user's preferred
                        // language.
                        Context.Report.DocLang = null;

                        // no report lang
                        MOT.Communication.Datatypes.Lov.MLOVEntry.NLSLanguage = MLApplication.MLInstance.Preferences.Language;
                        vm.Language = MLApplication.MLInstance.Preferences.Language;
                    }
                }
            }
        }

        public virtual bool IsPendingVisible()
        {
            // Needs the pending grant and a context whose report is not already in the report
            // list. A context without a report also passes, because its null server status differs
            // from InReportList.
            return MLApplication.MLInstance.UserGrants.CanPENDING_REPORT() && Context != null && Context.Report?.ServerStatus != MReport.ServerStatuses.InReportList;
        }

        public virtual bool IsPendingEnabled()
        {
            // True only when the template's AllowPendingOnMot flag is set and the template's own
            // destination status is one of the three store actions: supply, unload or load.
            return Context != null && Context.ReportTemplate.AllowPendingOnMot && (Context.ReportTemplate.DestinationStatus == (int?)ResourceTasksRequest.ActionTypes.STORE_SUPPLY || Context.ReportTemplate.DestinationStatus == (int?)ResourceTasksRequest.ActionTypes.STORE_UNLOAD || Context.ReportTemplate.DestinationStatus == (int?)ResourceTasksRequest.ActionTypes.STORE_LOAD);
        }

        internal virtual Dictionary<string, object> GetCurrentNetworkReportEntries(FormReport.FormReportViewModel formReportViewModel)
        {
            // The base plugin supplies no entries and returns null.
            return null;
        }
        #endregion

        #region Plugin Methods
        public void SendAttachmentToServer(Communication.Datatypes.MAttachment att, bool setOwner)
        {
            Helpers.AttachmentHelper.Instance.SaveAttachmentOnServer(new Attachment.SaveReportAttachmentResultHandler(), att, setOwner);
        }

        public virtual string GetBaseSignAdvice(BaseReportViewModel vm)
        {
            return "";
        }

        public virtual string GetSignatorType(BaseReportViewModel vm)
        {
            return "";
        }
        #endregion
    }
}
