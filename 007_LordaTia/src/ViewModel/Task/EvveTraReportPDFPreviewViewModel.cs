/*
 * Shows a waiting dialog while task reports are prepared on the server, and opens the first one as
 * a PDF once the server reports them ready. A timer polls the server every five seconds from
 * construction until the view model is disposed, and the first ready answer queues a single open
 * on the UI thread. Opening downloads the PDF, writes it to a temporary file and opens it. It then
 * closes the dialog and, when a task state machine event was supplied, marks the preview confirmed
 * and dispatches that event. Cancel only closes the dialog.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using MOT;
using MOT.Bl.TaskFSM;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Task;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EvveTra.Communication;
using EvveTra.Communication.Datatypes.Report;
using EvveTra.Communication.Datatypes.Task;

namespace LordaTia.ViewModel.Task
{
    public class EvveTraReportPDFPreviewViewModel : XViewModel, IXDialogMenuCommandProvider
    {
        public EvveTra.Communication.Datatypes.Task.MWCTaskSe MTask { get; }
        public MOT.Bl.TaskFSM.TaskFsmEvent Event {get; }
        private MSendReportResultList listReportsToCheck;
        private PCLTimer _timer; 
        /// <summary>
        /// This is 0 until the open has been queued, then 1. It is changed only through
        /// Interlocked, so overlapping timer callbacks queue OpenPdfReport at most once.
        /// </summary>
        private int _openQueued;

        private MMenuCommand CancelCommand = new MMenuCommand(MApplication.GuiTranslate("Cancel"), null);

        public EvveTraReportPDFPreviewViewModel(EvveTra.Communication.Datatypes.Task.MWCTaskSe task, MOT.Bl.TaskFSM.TaskFsmEvent fsmEvent, MSendReportResultList reports)
        {
            MTask = task;
            Event = fsmEvent;
            listReportsToCheck = reports;
            CancelCommand.OnEvent.OnEventPre = OnCancelPre;
            // A due time of 0 and a period of 5000 ms make the first check run immediately and
            // then every five seconds.
            _timer = new PCLTimer(CheckPDFReportReady, null, 0, 5000);

        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            // Disposing the timer stops further polling, and clearing the field keeps a repeated
            // Dispose from touching it again.
            if (_timer != null)
            {
                _timer.Dispose();
                _timer = null;
            }
        }
        private void CheckPDFReportReady(object userdata)
        {
            // The report ids are copied into a new list of nullable longs for the readiness call.
            List<Nullable<long>> lrlist = new List<Nullable<long>>();
            lrlist.AddRange(listReportsToCheck.ReportIds);
            
            // Blocks the timer callback until the server answers. OpenPdfReport is queued only once,
            // even if the reports stay ready on later ticks before the dialog closes.
            if (EvveTra.EvveTraApplication.EvveTraInstance.MonoServiceEvveTra.GetReportsReady(lrlist).Result
                && System.Threading.Interlocked.CompareExchange(ref _openQueued, 1, 0) == 0)
            {
                MApplication.Instance.PostponeExecuteInUI(OpenPdfReport);
            }
        }

        private async void OpenPdfReport()
        {
            // Only the first report id is opened, narrowed to int for the PDF retrieval.
            var reportId = (int)listReportsToCheck.ReportIds[0];
            try
            {

                var ct = MApplication.Instance.Platform.ShowActivityScreen(true);

                MWCPrintableReport pdfFile = await System.Threading.Tasks.Task.Run
                (
                    () => MonoServiceEvveTra.EvveTraInstance.RetrievePDFforTaskReport(ct, MTask.Id, reportId)
                );

                // A missing PDF just returns; the finally block still closes the dialog and
                // advances the task.
                if (pdfFile == null)
                {
                    return;
                }
                string tempFileName = MApplication.Instance.Platform.FileSystemService.buildtempFilename(-1, -1, reportId, "ReportPDF", pdfFile.FileExtension);
                MApplication.Instance.Platform.FileSystemService.OpenFile(tempFileName, pdfFile.Body);
            }
            catch (System.Threading.Tasks.TaskCanceledException e)
            {
                EvviRel.AppBase.Log.Logger.error(e);
                return;
            }
            catch (Exception)
            {
                return;
            }
            finally
            {
                // This runs on every outcome, including a null PDF, cancellation and errors. So
                // the task state machine event is dispatched whenever this path closes the dialog.
                MApplication.Instance.Platform.HideActivityScreen();

                XApplication.Instance.CloseDialog(this, false);
                if (Event != null)
                {
                    MTask.PreviewConfirmed = true;
                    MLApplication.MLInstance.MOTModel.TaskModel.TaskFSM.DispatchTaskEvent(Event, MTask);
                }
            }
        }

        private EventResult OnCancelPre(MEvent ev) {
            XApplication.Instance.CloseDialog(this);
            return EventResult.Canceled();
        }

        public void AssignMenuCommands(XDialog xcs)
        {
            xcs.AddMenuElement(CancelCommand);
        }
    }
}
