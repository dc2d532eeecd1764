/*
 * Extends the report check of a task transition with LordaTia rules. Execute runs the base check
 * first and then, in order, the material check for DE/AT, the PEX versus Sirias reclamation rule
 * and the print dialog. The report chooser remembers which reports to print in the _repTempls
 * field. It then dispatches the pending event again with ReportsConfirmed set. That field is
 * shared between the chooser callback and OpenPrintReport, and it stays on the instance between
 * calls.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using MOT.Bl.TaskFSM.Exceptions;
using MOT.Bl.TaskFSM;
using MOT.Communication.Datatypes.Report;
using MOT.ViewModel.Report;
using MOT;
using MOT.Communication.Datatypes.Task;
using MOT.Communication.Datatypes;
using MOT.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using EvveTra.Communication.Datatypes;
using EvveTra.Communication.Datatypes.Task;
using LordaTia.ViewModel.CustomFeatures;
using MOT.ViewModel.Task;
using LordaTia.Storage;
using EvviRel.AppBase.X;
using EvveTra;
using MOT.Storage;
using MOT.Managers;

namespace LordaTia.Bl
{
    class LordaTiaCheckReportsAction : CheckReportsAction
    {
        /// <summary>
        /// Templates picked for printing in the chooser; null or empty means OpenPrintReport shows
        /// nothing.
        /// </summary>
        private IEnumerable<MReportTemplate> _repTempls;

        /// <summary>
        /// Builds the status-change report list for the task, sets whether the appointment controls
        /// are visible and shows it in place of the overview.
        /// </summary>
        protected override void OpenReportChooser(MTask task, int destinationStatus, TaskFsmContext context,
            List<MReportTemplate> taskreports)
        {
            var reportChooserViewModel = MOT.MLApplication.MLInstance.MLViewModelFactory.CreateChangeTaskStatusReportListViewModel(task, destinationStatus);
            reportChooserViewModel.IsSetAppointmentVisible = IsSetAppointment;
            reportChooserViewModel.IsSetAppointmentSlotVisible = IsSetAppointmentSlot;
            var page =   MOT.MLApplication.MLInstance.XViewFatory.CreateChangeTaskStatusReportListView(reportChooserViewModel);

            // Unwinding to the overview first puts the chooser page directly on top of the task
            // overview.
            XApplication.Instance.BackToPreviousMarker("TaskOverview", true);
            XApplication.Instance.NavigateTo(page, NavigationType.Back);
            // A copy of the context is kept for the callback, which can run long after Execute has
            // returned.
            var fsmCtx = new TaskFsmContext(context);
            var fsmEv = fsmCtx.CurrentEvent;

            reportChooserViewModel.OnReportListDone += () =>
            {
                // Only rows of the LordaTia row type with PrintNeeded set are remembered for
                // printing after the transition.
                _repTempls = reportChooserViewModel.ReportRows
                    .Where(row => row is LordaTiaReportInstanceRow wr && wr.PrintNeeded)
                    .Select(row => row.Context.ReportTemplate).ToArray();

                // An appointment interval or slot is copied from the chooser only when the event
                // is a HoldEvent that asked for it; the two checks are independent, so both can
                // apply.
                if (fsmEv is HoldEvent holdEvent && holdEvent.IsSetAppointment) holdEvent.AppointmentInterval = reportChooserViewModel.AppointmentInterval;
                if (fsmEv is HoldEvent holdEvent1 && holdEvent1.IsSetAppointmentSlot) holdEvent1.AppointmentSlot = reportChooserViewModel.AppointmentSlot;

                // The same event goes through the state machine again, now marked as having its
                // reports confirmed.
                fsmEv.ReportsConfirmed = true;
                fsmCtx.FSM.DispatchEvent(fsmEv, task, fsmCtx);

                // Once the event has been handled, the screen goes back to whatever marker
                // BackScreenLogic picks for the copied context.
                XApplication.Instance.BackToPreviousMarker(BackScreenLogic(fsmCtx));
            };
        }

        public override void Execute(TaskFsmContext context)
        {
            base.Execute(context);
            // These checks can throw FSMActionException, and OpenPrintReport runs only when none
            // of them has thrown.
            CheckRequiredMaterials(context);
            CheckSiriasVsPEXRule(context);
            OpenPrintReport(context.Task);
        }

        /// <summary>
        /// Applies the PEX rule only on transitions into Completed when the
        /// ENABLE_PEX_FORCING_ON_SIRIAS_Z parameter is set to anything other than "0". Otherwise it
        /// reads the reclamation code from the filled PEX report. A "Z" code then demands a filled
        /// Sirias report. Any other code, when a Sirias report exists, is rewritten to "Z" and
        /// stored.
        /// </summary>
        private void CheckSiriasVsPEXRule(TaskFsmContext context)
        {
            int destinationStatus = context.CurrentTransition.NextState.Code;

            // Both branches yield Completed, so every country uses the same target status here.
            int statusNeededInterventioTechnique =
            MLApplication.MLInstance.Preferences.WorkingCountry == "CH"
                ? (int)TaskStatus.Completed
                : (int)TaskStatus.Completed;


            if (destinationStatus != statusNeededInterventioTechnique)
            {
                return;
            }
            else
            {
                // A missing parameter counts the same as "0" and switches the rule off.
                string enablePexForcing = ParametersStorage.Instance.Get("ENABLE_PEX_FORCING_ON_SIRIAS_Z");
                if (enablePexForcing == null || enablePexForcing == "0")
                {
                     return;
                }
            }

            int? pexRepTypStatusNeededInterventionTechnique;

            // The PEX report type depends on the working country; for any other country the type
            // is null.
            switch (MLApplication.MLInstance.Preferences.WorkingCountry)
            {
                case "DE": pexRepTypStatusNeededInterventionTechnique = (int)ReportType.SARDE; break;
                case "NL": pexRepTypStatusNeededInterventionTechnique = (int)ReportType.SARNL; break;
                case "BE": pexRepTypStatusNeededInterventionTechnique = (int)ReportType.SARBE; break;
                case "FR": pexRepTypStatusNeededInterventionTechnique = (int)ReportType.SARFR; break;
                case "CH": pexRepTypStatusNeededInterventionTechnique = (int)ReportType.SARCH; break;
                case "AT": pexRepTypStatusNeededInterventionTechnique = (int)ReportType.SARAT; break;
                default:
                    pexRepTypStatusNeededInterventionTechnique = null;
                    break;

            }

            // Only fulfilled reports for this task, allocation and transition are kept, and the
            // first one found is used.
            var reports = MLApplication.MLInstance.ReportManager.FindAll(context.Task.Id
                        ,  pexRepTypStatusNeededInterventionTechnique, null, null
                        , context.Task.Status
                        , destinationStatus, context.Task.TaskAllocId
                        ).Where( (MTaskReport mReport) => mReport.Status == (int)MReport.ReportStatus.Fullfilled).ToList();

            // The Sirias report is looked up the same way; its absence, not its content, drives
            // the rule below.
            var siriasReports = MLApplication.MLInstance.ReportManager.FindAll(context.Task.Id
                        , (int)ReportType.SiriasReport, null, null
                        , context.Task.Status
                        , destinationStatus, context.Task.TaskAllocId
                        ).Where( (MTaskReport mReport) => mReport.Status == (int)MReport.ReportStatus.Fullfilled).ToList();



            MTaskReport repairCodeReport = reports.FirstOrDefault();
            MTaskReport siriasReport = siriasReports.FirstOrDefault();
            if (repairCodeReport == null)
            {
                return;
            }
            // Reads the repair code from the filled PEX report; a report without one is left as it
            // is, as is a task without such a report.
            var siriasReportRepairCode = repairCodeReport.Entries.FirstOrDefault(e => e.Fieldname == "REPAIR_CODE" && e.Category == "-")?.Fieldvalue;
            if (siriasReportRepairCode == null)
            {
                return;
            }

            // The offer is read even when unused, since it only matters for the CH exception to
            // the "Z" rule.
            var siriasReclamationCodeCodeValue = GetSiriasReclamationCodeCodeFromRepairCode(siriasReportRepairCode);
            WcSeOfferP2C offerP2C = LordaTiaApplication.LordaTiaInstance.OfferP2CManager.Read(context.Task.Id);
            // With code "Z" and no filled Sirias report, the transition fails, except in CH when
            // an offer exists for the task.
            if (siriasReclamationCodeCodeValue.Equals("Z") && siriasReport == null)
            {
                if(MLApplication.MLInstance.Preferences.WorkingCountry != "CH" || offerP2C == null)
                throw new FSMActionException(MApplication.Translate("LordaTiaCheckReports_PEXBecomeMandatory", "Because the value selected for SIRIAR Reclamation, you have to fill the PEX report"), true, true);
            }
            // With a code other than "Z" and a filled Sirias report present, the last character of
            // the repair code becomes "Z" and the PEX report is stored again.
            if (siriasReclamationCodeCodeValue.Equals("Z") == false && siriasReport != null)
            {
                var repairCodeEntry = repairCodeReport.Entries
                    .FirstOrDefault(e => e.Fieldname == "REPAIR_CODE" && e.Category == "-");
                var codeToSet = SetSiriasReclamationCodeCodeFromRepairCode(siriasReportRepairCode, "Z");

                repairCodeEntry.Fieldvalue = codeToSet;
                MLApplication.MLInstance.ReportManager.Store(repairCodeReport, 0, context.Task.Status, destinationStatus);

            }

        }
        /// <summary>
        /// Returns the last character of a repair code. A code must either contain a dash and be 9
        /// long or contain none and be 7 long, else ArgumentException is thrown. For example,
        /// "1234-567Z" yields "Z", and "123456Z" yields "Z".
        /// </summary>
        private string GetSiriasReclamationCodeCodeFromRepairCode(string repairCode)
        {
            if (repairCode.Contains("-") &&  repairCode.Length != 9)
            {
                throw new ArgumentException("received wrong RepairCode");
            }
            if (!repairCode.Contains("-") &&  repairCode.Length != 7)
            {
                throw new ArgumentException("received wrong RepairCode");
            }
            // After the checks above, length 9 means the dashed form and anything else the
            // 7-character form.
            if(repairCode.Length != 9)
            {
                return repairCode.Substring(6, 1);
            }
            return repairCode.Substring(8, 1);
        }
        /// <summary>
        /// Applies the same format rules as the getter and replaces the last character with
        /// reclamationCode. For example, "123456A" with "Z" gives "123456Z", and "1234-567A" gives
        /// "1234-567Z".
        /// </summary>
        private string SetSiriasReclamationCodeCodeFromRepairCode(string repairCode, string reclamationCode)
        {
            if (repairCode.Contains("-") && repairCode.Length != 9)
            {
                throw new ArgumentException("received wrong RepairCode");
            }
            if (!repairCode.Contains("-") && repairCode.Length != 7)
            {
                throw new ArgumentException("received wrong RepairCode");
            }
            if (repairCode.Length != 9)
            {
                return repairCode.Substring(0 , 6) + reclamationCode;
            }
            return repairCode.Substring(0, 8) + reclamationCode;
        }

        /// <summary>
        /// For DE and AT only, on a move from InWork to Completed, the transition is refused when
        /// the first fulfilled country PEX report has a BACODE_LOV entry among the listed codes
        /// while the Sirias report is not fulfilled in edit mode.
        /// </summary>
        private void CheckRequiredMaterials(TaskFsmContext context)
        {
            bool countryChecked = MLApplication.MLInstance.Preferences.WorkingCountry == "DE" || MLApplication.MLInstance.Preferences.WorkingCountry == "AT";

            if (countryChecked)
            {
                int newStatus = context.CurrentTransition.NextState.Code;

                if (context.Task.Status == (int)TaskStatus.InWork
                    && newStatus == (int)TaskStatus.Completed)
                {
                    // DE uses its own report type; the only other country reaching here is AT.
                    var paxReportCode = (int)((MLApplication.MLInstance.Preferences.WorkingCountry == "DE") ?
                     ReportType.SARDE : ReportType.SARAT);

                    MTaskReport paxReport = MLApplication.MLInstance.ReportManager.FindAll(context.Task.Id
                    , (paxReportCode)
                                                    , null, null
                                                    , context.Task.Status
                                                    , newStatus, context.Task.TaskAllocId
                                                    ).Where((MTaskReport mReport) => mReport.Status == (int)MReport.ReportStatus.Fullfilled).First();

                    // This checks whether the Sirias report type is filled in edit mode for the
                    // target status.
                    bool heatMeterFulfilled = MOT.Managers.ReportManager.IsTaskReportFulfilled(
                                                context.Task, (int)ReportType.SiriasReport, (int)Mode.EDIT, newStatus
                                                );

                    string[] codes = { "022", "028", "044", "088" };

                    // Only an entry with category "-" and one of the four codes counts; any other
                    // code lets the transition pass.
                    if (paxReport != null && paxReport.Entries.FirstOrDefault(e => e.Fieldname == "BACODE_LOV" && e.Category == "-" && codes.Contains(e.Fieldvalue)) != null
                        && !heatMeterFulfilled)
                        throw new FSMActionException(MApplication.Translate("LordaTiaCheckReports_PleaseFillPAXReportBefore", "Please fill PAX report before"), true, true);
                }
            }
        }

        /// <summary>
        /// Shows the print dialog for the remembered templates on the UI thread, passing the
        /// template ids and this single task.
        /// </summary>
        private void OpenPrintReport(MTask task)
        {
            // Nothing is printed until the chooser callback has stored at least one template.
            if (_repTempls == null || !_repTempls.Any()) return;
            MLApplication.MLInstance.PostponeExecuteInUI(() =>
            {
                var vm = new LordaTiaPrintReportViewModelDialog(new[] { task.Id }, _repTempls.Select(rt => rt.EntityTemplReportTemplId));
                var menu = ((LordaTiaViewFactory)EvveTra.EvveTraApplication.EvveTraInstance.XViewFatory).CreatePrintReportDialog(vm);

                XApplication.Instance.NavigateToDialog(menu, vm);
            });
        }
    }
}
