/*
 * Extends the status-change report list with three menu commands: offline print, PDF preview and
 * material preordering. Each command is visible only when the user holds its grant. Commands have
 * a pre step that picks a value and a background step that gets that value as the EventResult's
 * ResultValue and does the sending or file opening. The preorder and purchase paths first ask
 * whether the machine is blocked when the ENABLE_MACHINE_BLOCKED parameter is "1", and report the
 * answer to the service. When tasks create reports, a stored report of the same type is carried
 * over, except for normal reports.
 */
using System;
using System.Linq;
using System.Text;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.X;
using MOT.ViewModel.Report;
using MOT.Communication.Datatypes.Task;
using MOT.ViewModel;
using EvviRel.AppBase;
using System.Collections.Generic;
using EvviRel.AppBase.Communication;
using EvviRel.AppBase.Log;
using LordaTia.ViewModel.PurchaseOrder;
using MOT;
using MOT.Managers;
using LordaTia.ViewModel.Report.OfflinePrintReport;
using MOT.Communication.Datatypes.Report;
using EvveTra;
using EvveTra.Communication.Datatypes.Task;
using MOT.Bl.TaskFSM;
using EvviRel.AppBase.Utils;
using MOT.Storage;
using MOT.Model;

namespace LordaTia.Bl {
    public class LordaTiaReportListViewModel : ChangeTaskStatusReportListViewModel {

        /// <summary>
        /// These commands are built in the constructor and added to the screen by
        /// AssignMenuCommands.
        /// </summary>
        private MMenuCommand OfflinePrintCmd;
        private MMenuCommand PreviewPDFCmd;
        private MMenuCommand PreorderMaterialCmd;


        /// <summary>
        /// The Visible values in the initializers are overwritten right after by the grant checks,
        /// so only the grants decide whether each command shows.
        /// </summary>
        public LordaTiaReportListViewModel(MTask task, int destinationStatus) : base(task,destinationStatus)
        {
            OfflinePrintCmd = new MMenuCommand(MApplication.GuiTranslate("TaskDetails_OfflinePrint","Offline Print"),null) {
                Visible = false
            };
            OfflinePrintCmd.OnEvent.OnEventPre = OnOffLinePrintPre;
            OfflinePrintCmd.OnEvent.OnEventBackground = OnOffLinePrintBack;

            OfflinePrintCmd.Visible = MOT.Model.MLUserGrants.hasGrant("MonoMOT.WC_OFFLINE_PRINT_REPORT", false);
            PreviewPDFCmd = new MMenuCommand(MApplication.GuiTranslate("TaskDetails_PreviewPDF","Preview PDF"),null) {
                Visible = true
            };
            PreviewPDFCmd.OnEvent.OnEventPre = OnPreviewPDF;
            PreviewPDFCmd.OnEvent.OnEventBackground = OnPreviewPDFBack;
            PreviewPDFCmd.Visible = MOT.Model.MLUserGrants.hasGrant("MonoMOT.PREVIEWPDF_REPORT",false);

            PreorderMaterialCmd = new MMenuCommand(MApplication.GuiTranslate("TaskDetails_PreorderMaterials", "Preorder Materials"), null) {
                Visible = true
            };
            PreorderMaterialCmd.OnEvent.OnEventPre = OnPreorderMaterialPre;
            PreorderMaterialCmd.Visible = MOT.Model.MLUserGrants.hasGrant("MonoMOT.PREORDERING_MATERIAL", false);
            PreorderMaterialCmd.IsEnabled = true;
            // PurchaseMaterialCmd is inherited from the base class and starts disabled here until
            // UpdateMenuVisibilities runs.
            PurchaseMaterialCmd.IsEnabled = false;
        }

        /// <summary>
        /// The work is queued to the UI thread through PostponeExecuteInUI and runs after the base
        /// visibilities are applied. The return inside the lambda only skips the final line that
        /// enables purchasing.
        /// </summary>
        protected override void UpdateMenuVisibilities() {
            MApplication.Instance.PostponeExecuteInUI(()=> {
                base.UpdateMenuVisibilities();
                if (this.PreorderMaterialCmd!= null) {
                    // Preordering stays enabled only while the target status is below Completed. A
                    // destination equal to Completed turns it off.
                    PreorderMaterialCmd.IsEnabled = DestinationStatus < MOT.ViewModel.TaskStatus.Completed.ToInt();
                }
                if (this.PurchaseMaterialCmd!=null) {

                    // When the working country is DE or AT, purchasing stays disabled. For any
                    // other country it falls through and is enabled.
                    if ((MOT.MLApplication.MLInstance.Preferences.WorkingCountry == "DE") ||
                    (MOT.MLApplication.MLInstance.Preferences.WorkingCountry == "AT")) {
                        PurchaseMaterialCmd.IsEnabled = false;
                        return;
                    }
                }
                PurchaseMaterialCmd.IsEnabled = true;
                return;
            });
        }

        /// <summary>
        /// Asks the machine-blocked question when the parameter allows it, then opens the preorder
        /// screen whether or not an answer was given. The answer is reported only by the yes and no
        /// background handlers. Returning Canceled means no background step follows this pre step.
        /// </summary>
        private EventResult OnPreorderMaterialPre(MEvent ev) {
            string enable_machine_blocked = ParametersStorage.Instance.Get("MonoMOT", "ENABLE_MACHINE_BLOCKED");
            // Only the exact value "1" turns the question on. A missing or empty parameter leaves
            // it off.
            if ((!(enable_machine_blocked.IsNullOrEmpty())) && (enable_machine_blocked == "1")) {


                MEventHandler yes = new MEventHandler() {
                    OnEventPre = null,
                    OnEventBackground = SignalMachineBlocked
                };
                MEventHandler no = new MEventHandler() {
                    OnEventPre = null,
                    OnEventBackground = SignalMachineNotBlocked
                };
                // Only the yes and no handlers are set, and the other handler arguments are null.
                MLApplication.MLInstance.ShowYesNoCancelMessage(MApplication.Translate("MachineBlocked.Title", "Information needed"),
                   MApplication.Translate("MachineBlocked.RequestMessage", "Is the machine blocked?"),
                   MApplication.Translate("MachineBlocked.Yes", "Yes"), MApplication.Translate("MachineBlocked.No", "No"), null,
                   yes,
                   no,
                   null,
                   null
               );
            }


            EvveTraMaterialPreorderViewModel vm = new EvveTraMaterialPreorderViewModel();
            // The application's view factory is cast to LordaTiaViewFactory to build the preorder
            // screen for a new view model.
            XScreen xcs = (EvveTraApplication.EvveTraInstance.XViewFatory as LordaTiaViewFactory).CreateMaterialPreorderView(vm);
            XApplication.Instance.NavigateTo(xcs, NavigationType.Set);
            return EventResult.Canceled();
        }

        /// <summary>
        /// Receives the report chosen by OnPreviewPDF. A null value, which OnPreviewPDF gives when
        /// no fulfilled report exists, ends with Canceled. Otherwise the single report is wrapped
        /// in a list and sent with SendPreventiveReportWithIds. Unlike the FSM preview action, the
        /// handler here carries the task but no event.
        /// </summary>
        private EventResult OnPreviewPDFBack(MEvent ev, EventResult preResult) {
            if (preResult.ResultValue == null) {
                return EventResult.Canceled();
            }
            MWCTaskSe mwcTask = this.Entity as MWCTaskSe;
            var allTaskReports = new List<MTaskReport>();
            allTaskReports.Add(preResult.ResultValue as MTaskReport);
            WCReportResultHandler resultHandler = new WCReportResultHandler() {
                Task = mwcTask
            };
            EvveTraApplication.EvveTraInstance.MonoServiceEvveTra.SendPreventiveReportWithIds(resultHandler, mwcTask.Id, allTaskReports, DateTime.Now);
            return EventResult.OK();
        }

        /// <summary>
        /// Scans every row and keeps the last fulfilled report whose type is SARBE or SARNL. For
        /// example, with a fulfilled SARBE at row 0 and a fulfilled SARNL at row 2, the SARNL is
        /// chosen.
        /// </summary>
        private EventResult OnPreviewPDF(MEvent ev) {
            MReport reportToPreview = null;
            foreach (ReportListViewModel.ReportInstanceRow row in this.ReportRows) {
                MReport report = row.Context.Report;
                if (report.Status == (int)MReport.ReportStatus.Fullfilled) {
                    if ((report.Type == (int)ReportType.SARBE)|| (report.Type == (int)ReportType.SARNL)) {
                        reportToPreview = report;
                    }
                }
            }
            if (reportToPreview == null) {
                MApplication.Instance.ShowMessage(MApplication.Translate("Warning", "Warning"),MApplication.Translate("WCReportList_NoReportFullfilled", "There is no fullfilled report to print"));
                // This returns OK with no value, so the background step sees null and stops.
                return EventResult.OK();
            }
            return EventResult.OK(reportToPreview);
        }

        /// <summary>
        /// Adds the same machine-blocked prompt as the preorder path, then leaves the purchase flow
        /// to the base class.
        /// </summary>
        protected override EventResult OnPurchaseMaterialPre(MEvent ev) {

            string enable_machine_blocked = ParametersStorage.Instance.Get("MonoMOT", "ENABLE_MACHINE_BLOCKED");
            if ((!(enable_machine_blocked.IsNullOrEmpty())) && (enable_machine_blocked == "1")) {


                MEventHandler yes = new MEventHandler() {
                    OnEventPre = null,
                    OnEventBackground = SignalMachineBlocked
                };
                MEventHandler no = new MEventHandler() {
                    OnEventPre = null,
                    OnEventBackground = SignalMachineNotBlocked
                };
                MLApplication.MLInstance.ShowYesNoCancelMessage(MApplication.Translate("MachineBlocked.Title", "Information needed"),
                   MApplication.Translate("MachineBlocked.RequestMessage", "Is the machine blocked?"),
                   MApplication.Translate("MachineBlocked.Yes", "Yes"), MApplication.Translate("MachineBlocked.No", "No"), null,
                   yes,
                   no,
                   null,
                   null
               );
            }
            return base.OnPurchaseMaterialPre(ev);
        }

        /// <summary>
        /// This is the background handler for the "No" button. It reports that the current task's
        /// machine is not blocked and returns Canceled.
        /// </summary>
        private EventResult SignalMachineNotBlocked(MEvent ev, EventResult preResult) {
            MWCTaskSe mwcTask = this.Entity as MWCTaskSe;
            LordaTiaApplication.LordaTiaInstance.MonoServiceEvveTra.MachineBlockedUpdate(mwcTask.Id, false);
            return EventResult.Canceled();
        }

        /// <summary>
        /// This is the background handler for the "Yes" button. It reports that the current task's
        /// machine is blocked and returns Canceled.
        /// </summary>
        private EventResult SignalMachineBlocked(MEvent ev, EventResult preResult) {
            MWCTaskSe mwcTask = this.Entity as MWCTaskSe;
            LordaTiaApplication.LordaTiaInstance.MonoServiceEvveTra.MachineBlockedUpdate(mwcTask.Id,true);
            return EventResult.Canceled();
        }

        /// <summary>
        /// Gets the HTML built by OnOffLinePrintPre. Null means nothing was built. The text is
        /// encoded as UTF-8 and passed to the platform file service, always under the same file
        /// name.
        /// </summary>
        private EventResult OnOffLinePrintBack(MEvent ev, EventResult param) {
            string content = param.ResultValue as string;
            if (content == null) {
                return EventResult.Canceled();
            }
            MApplication.Instance.Platform.FileSystemService.OpenFile("offlinePrintoutReport.html",Encoding.UTF8.GetBytes(content), null);
            return EventResult.OK();
        }
        /// <summary>
        /// Uses the same selection rule as OnPreviewPDF: the last fulfilled SARBE or SARNL report
        /// wins. The HTML is built in this pre step and passed on as the result value.
        /// </summary>
        private EventResult OnOffLinePrintPre(MEvent ev) {
            MReport reportToPrint = null;
            foreach (ReportListViewModel.ReportInstanceRow row in this.ReportRows) {
                MReport report = row.Context.Report;
                if (report.Status == (int)MReport.ReportStatus.Fullfilled) {
                    if ((report.Type == (int)ReportType.SARBE)||(report.Type == (int)ReportType.SARNL)) {
                        reportToPrint = report;
                    }
                }
            }
            if (reportToPrint == null) {
                MApplication.Instance.ShowMessage(MApplication.Translate("Warning", "Warning"), MApplication.Translate("WCReportList_NoReportFullfilled", "There is no fullfilled report to print"));
                return EventResult.OK();
            }
            EvveTraSAR_BX_offlinePrinter wcOfflinePrinter = new EvveTraSAR_BX_offlinePrinter();
            MWCTaskSe mwcTask = this.Entity as MWCTaskSe;
            return EventResult.OK(wcOfflinePrinter.BuildHtml(reportToPrint, mwcTask));
        }

        /// <summary>
        /// Rows are created as LordaTiaReportInstanceRow so that TogglePrint's cast succeeds.
        /// </summary>
        protected override ReportListViewModel.ReportInstanceRow CreateReportInstanceRow(ReportContext context) {
            return new LordaTiaReportInstanceRow(context);
        }

        /// <summary>
        /// For task reports that are not NORMALREPORT, looks up a stored report that matches the
        /// template's type and id. If one is found, it takes the template's id, every stored report
        /// of that type for the entity and allocation is removed, and the found report is stored
        /// again under the template's source and destination states. Normal reports, other entity
        /// types and failed lookups fall through to a new MTaskReport.
        /// </summary>
        protected override MReport CreateReport(ReportContext context, TBReportStorageEntry.EntityType type) {
            if (type == TBReportStorageEntry.EntityType.Task) {
                if (context.ReportTemplate.ReportType == (int)ReportType.NORMALREPORT) {
                    Logger.info("Found NormalReport for Task: " + context.Entity.Id + " from sourcestate: " + context.SourceStatus + " to deststate: " + context.DestinationStatus);
                    Logger.info("Ignoring it so it is not copied o next transation");
                }else {
                    // SingleOrDefault returns null when nothing matches and throws when more than
                    // one report matches.
                    MReport report = MLApplication.MLInstance.ReportManager.FindAllEntityReports(context.Entity.Id, type, context.ReportTemplate.ReportType, context.ReportTemplate.EntityTemplReportTemplId, null, null, null, context.TaskAllocId).SingleOrDefault();
                    if (report != null) {
                        report.EntityTemplReportTemplId = context.ReportTemplate.EntityTemplReportTemplId;
                        MLApplication.MLInstance.ReportManager.Remove(context.Entity.Id, type, context.ReportTemplate.ReportType, null, null, null, null, context.TaskAllocId);  // remove all equal reports
                        MLApplication.MLInstance.ReportManager.Store(report, 0, context.ReportTemplate.SourceStatus, context.ReportTemplate.DestinationStatus);
                        return report;
                    }
                }
            }
            return new MTaskReport(context.ReportTemplate, context.Entity.Id, context.TaskAllocId);
        }

        /// <summary>
        /// The three commands are added after the base menu elements.
        /// </summary>
        public override void AssignMenuCommands(XScreen xcs) {
            base.AssignMenuCommands(xcs);
            xcs.AddMenuElement(OfflinePrintCmd);
            xcs.AddMenuElement(PreviewPDFCmd);
            xcs.AddMenuElement(PreorderMaterialCmd);
        }
        public void TogglePrint(int index) {
            // The index must be in range and the row must be a LordaTiaReportInstanceRow,
            // otherwise row is null and the toggle throws.
            LordaTiaReportInstanceRow row = this.ReportRows[index] as LordaTiaReportInstanceRow;
            row.PrintNeeded = !row.PrintNeeded;

        }
    }
}
