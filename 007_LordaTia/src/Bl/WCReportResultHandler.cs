/*
 * Handles the answer to sending reports. On an error it shows the message and logs it. On success
 * it opens a PDF preview of the results in a web view dialog on the UI thread. Task and Event must
 * be set before the callback runs, since they are passed to the preview.
 */
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.WebView;
using EvviRel.AppBase.X;
using MOT;
using MOT.Bl.TaskFSM;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Task;
using MOT.ViewModel.Report;
using System;
using System.Threading.Tasks;
using LordaTia.ViewModel.CustomFeatures;
using LordaTia.ViewModel.Task;

namespace LordaTia.Bl
{
    public class WCReportResultHandler: MOT.Communication.IAsyncResultHandler<MOT.Communication.Datatypes.MSendReportResultList>
    {
        /// <summary>
        /// The task and event passed to the preview; both are set by whoever starts the request.
        /// </summary>
        public EvveTra.Communication.Datatypes.Task.MWCTaskSe Task;

        public MOT.Bl.TaskFSM.TaskFsmEvent Event { get; set; }

        public void AsyncResultHandler(MOT.Communication.Datatypes.MRpcMessage msg, MSendReportResultList result, Exception exception)
        {
            // On a failure, result is not used at all; the user sees the exception text.
            if (exception != null)
            {
                MLApplication.MLInstance.ShowMessage(MLApplication.Translate("Error", "Error"), exception.Message, EvviRel.AppBase.MessageType.Error);
                Logger.error(exception);
                return;
            }
            // The view model and handler are built on the calling thread, and only the page and
            // dialog creation is moved to the UI thread.
            var menu = new EvveTraReportPDFPreviewViewModel(Task, Event, result);
            WebViewHandler handler = new WebViewHandler(menu);
            MLApplication.MLInstance.PostponeExecuteInUI(() =>
            {
                var page = MLApplication.MLInstance.XViewFatory.CreateWebViewDialogProxy("/task/ReportPDFPreview.html", menu, handler);
                var dialog = new EvviRel.AppBase.X.XDialog(page, menu);

                XApplication.Instance.NavigateToDialog(dialog, menu);
            });

        }
    }
}
