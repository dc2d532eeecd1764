/*
 * Sends the reports of a task during a state transition. Execute reads the destination status from
 * the transition and throws a ReportException when required reports are unfilled. Otherwise it
 * builds a ChangeTaskStatusRequest, fills it with the fulfilled reports and the event position,
 * and hands it to the service. Along the way, each fulfilled report is copied into the matching
 * template's FulfilledReports list, and its form data is turned into store requests. The creation,
 * filling and sending steps are virtual, so derived actions can replace any of them.
 */
using EvviRel.AppBase;
using MOT.Communication.Datatypes;
using MOT.Storage;
using System;
using System.Collections.Generic;
using System.Linq;
using MOT.Communication.Datatypes.Taskstatus;
using MOT.ViewModel;
using MOT.Communication.Datatypes.Report;
using MOT.Communication.Datatypes.Task;
using MOT.ViewModel.Task;
using MOT.Bl;
using MOT.Bl.TaskFSM;
using MOT.ContextMap;
using MOT.Managers;
using Log = EvviRel.AppBase.Log;

namespace MOT.Bl.TaskFSM
{
    public class SendReportAction : TaskFsmAction
    {
        public SendReportAction()
        {
        }

        protected virtual void FillRequestInfos(ChangeTaskStatusRequest request, TaskFsmEvent evt, MTask task, int destinationStatus)
        {
            // Reports are looked up for the move from the task's current status to
            // destinationStatus, within the task's allocation.
            request.Reports = MLApplication.MLInstance.ReportManager.FindAll(task.Id, null, null, null, task.Status, destinationStatus, task.TaskAllocId);
            Log.Logger.info("Reports filled:" + String.Join(", ", request.Reports.Select(x => x.Name)));
            // Only reports in the Fullfilled state are kept; for example, three found with one
            // still open leaves two to send.
            request.Reports = request.Reports.Where(mReport => mReport.Status == (int)MReport.ReportStatus.Fullfilled).ToList();
            Log.Logger.info("Reports fullfilled:" + String.Join(", ", request.Reports.Select(x => x.Name)));

            // only moves reports from the temporarily list in task to the report-list of the task
            if (request.Reports != null && request.Reports.Any())
            {
                foreach (MTaskReport mReport in request.Reports)
                {
                    // A report is added to every template whose EntityTemplReportTemplId matches
                    // it, so two matching templates would both receive it.
                    foreach (MReportTemplate mReportTemplate in task.Reports)
                    {
                        if (mReportTemplate.EntityTemplReportTemplId == mReport.EntityTemplReportTemplId)
                        {
                            if (mReportTemplate.FulfilledReports == null)
                            {
                                mReportTemplate.FulfilledReports = new List<MReport>();
                            }

                            // Hidden entries are dropped before storing. An entry without a field
                            // name is only logged, and the report is still added.
                            mReport.Entries.RemoveAll(e => e.Hidden);

                            if (mReport.Entries.Exists(e => e.Fieldname == null))
                            {
                                Log.Logger.error("Found invalid entry for report " + mReport.Name);
                            }

                            mReport.SavedOnServer = true;
                            mReportTemplate.FulfilledReports.Add(mReport);
                            if(mReport.FormReport != null)
                            {
                                // The live form is turned into a store request kept on the report.
                                mReport.StoreFormDataRequest = mReport.FormReport.GetStoreFormDataRequest();
                                if (mReport.Signature?.SignatureForm != null)
                                {
                                    mReport.Signature.StoreFormDataRequest = mReport.Signature.SignatureForm.GetStoreFormDataRequest();
                                    // Each signature request is tagged with its own name; the form
                                    // reference is then cleared and only the request is kept.
                                    mReport.Signature.StoreFormDataRequest.FormIns.ExtraParam = "Signature";
                                    mReport.Signature.SignatureForm = null;
                                }
                                if (mReport.Signature2?.SignatureForm != null)
                                {
                                    mReport.Signature2.StoreFormDataRequest = mReport.Signature2.SignatureForm.GetStoreFormDataRequest();
                                    mReport.Signature2.StoreFormDataRequest.FormIns.ExtraParam = "Signature2";
                                    mReport.Signature2.SignatureForm = null;
                                }
                                if(mReport.Signature3?.SignatureForm != null)
                                {
                                    mReport.Signature3.StoreFormDataRequest = mReport.Signature3.SignatureForm.GetStoreFormDataRequest();
                                    mReport.Signature3.StoreFormDataRequest.FormIns.ExtraParam = "Signature3";
                                    mReport.Signature3.SignatureForm = null;
                                }
                            }
                        }
                    }
                }
            }

            // The position comes from the triggering event and is set after the reports.
            request.GeoPosition = evt.Position;
        }

        //**********************************************************
        //* State
        //**********************************************************
        #region State
        //* State part
        public override void Execute(TaskFsmContext context)
        {
            MTask task = context.Task;

            // The target status code comes from the transition being taken, not from the event.
            int destinationStatus = context.CurrentTransition.NextState.Code;
            TaskFsmEvent evt = context.CurrentEvent;
            Execute(task, destinationStatus, context, evt);
        }

        protected virtual ChangeTaskStatusRequest CreateRequest(MTask task, int destinationStatus)
        {
            //create report status request
            ChangeTaskStatusRequest request = new ChangeTaskStatusRequest();
            request.TaskId = task.Id;
            request.NewStatus = destinationStatus;
            request.Reports = null; //set later
            request.GeoPosition = null; //set later

            return request;
        }

        protected virtual void SendMessage(MTask task, ChangeTaskStatusRequest request, TaskFsmEvent evt)
        {            
            CallMonoServiceChangeTaskStatus(request);
        }

        protected virtual void CallMonoServiceChangeTaskStatus(ChangeTaskStatusRequest request)
        {
            // This base call forwards only TaskId, Reports and the current time, with a handler
            // that ignores the result; NewStatus and GeoPosition are not passed here.
            MLApplication.MLInstance.MonoService.SendReport(new NullResultHandler(), request.TaskId, request.Reports, DateTime.Now);
        }

        protected virtual void Execute(MTask task, int destinationStatus, TaskFsmContext context, TaskFsmEvent evt)
        {
            // This check runs before any request is built, so an unfilled report throws with a
            // translated message and nothing is sent.
            if (!MLApplication.MLInstance.ReportManager.AreReportFulfilled(task, (TaskStatus)destinationStatus))
            {
                throw new ReportException(MApplication.Translate("NotAllReportsFilled", "Not all reports has been fullfilled"));
            }

            //create report status request
            ChangeTaskStatusRequest request = CreateRequest(task, destinationStatus);
            // Order matters: the request must exist before filling, and filling must finish before
            // sending.
            FillRequestInfos(request, evt, task, destinationStatus);
            SendMessage(task, request, evt);
        }
    #endregion        
    }
}
