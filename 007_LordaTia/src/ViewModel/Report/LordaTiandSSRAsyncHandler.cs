/*
 * Tells the user, through a message box, the outcome of storing a sales service report on the
 * server.
 */
namespace LordaTia.ViewModel.Report
{
    using System;
    using EvviRel.AppBase;
    using MOT.Communication;
    using MOT.Communication.Datatypes;
    using EvveTra.Communication.Datatypes.Report;

    public class LordaTiandSSRAsyncHandler : IAsyncResultHandler<StoreSalesServiceReportResponse>
    {
        public void AsyncResultHandler(MRpcMessage msg, StoreSalesServiceReportResponse result, Exception exception)
        {
            // An exception or a null response shows only the error message. Otherwise the
            // information message fills {0} with the response's task id and {1} with its job
            // number.
            if ((exception != null) || (result == null))
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("LordaTiandSSRAsyncHandler_ErrorCreatingSSR", "Error occurred creating the SalesServiceReport on server side. Probably you entered a not existing address. Please contact your Administrator."));
                return;
            }

            StoreSalesServiceReportResponse response = result;
            MApplication.Instance.ShowMessage(MApplication.Translate("Information", "Information"), MApplication.Translate("LordaTiandSSRAsyncHandler_OkCreatingSSR", "Your SaleServiceReport is created within these references: DispID: {0} JobNumber:{1}", response.TaskId, response.JobNumber));
        }
    }
}
