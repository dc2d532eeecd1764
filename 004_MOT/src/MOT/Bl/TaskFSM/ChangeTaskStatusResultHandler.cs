/*
 * Handles the reply to a change-task-status RPC: it moves the work onto the platform event loop,
 * then brings local state in line with the outcome. On failure it shows the error, resets task
 * hashes, re-applies the materials and reports carried by each request, and queues a forced task
 * synchronization. On success it walks each task object the server returned, marks matching
 * fulfilled reports as saved, clears form data for final statuses, stores the server hash, and
 * drops stored report entries and, optionally, task services. Four public flags choose which of
 * these steps run, so they must be set before the reply arrives.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Log;
using MOT.Storage;
using System;
using System.Collections.Generic;
using System.Linq;
using MOT.Communication;
using MOT.Communication.Datatypes;
using EvviRel.AppBase.Db;
using MOT.Communication.Datatypes.Taskstatus;
using MOT.Communication.Datatypes.Report;
using MOT.Synchronization;
using MOT.Storage.OM;
using MOT.Communication.Datatypes.Task;
using EvviRel.AppBase.Utils;
using MOT.Communication.Datatypes.Warehousing.Materials;
using MOT.Sql.warehousing;
using MOT.Managers;
using EvviRel.AppBase.Utilities;
using MOT.Bl.TaskFSM;
using MOT.ViewModel;
using static MOT.Managers.TBReportStorageEntry;
using Log = EvviRel.AppBase.Log;

namespace MOT.Bl.TaskFSM
{
    /// <summary>
    /// Holds no state besides the four flags, so one instance can serve any number of replies as
    /// long as the flags suit all of them.
    /// </summary>
    public class ChangeTaskStatusResultHandler : IAsyncResultHandler<ChangeTaskStatusResult>
    {
        /// <summary>
        /// When true, the success path deletes every stored task service for each task id the
        /// server returned.
        /// </summary>
        public bool ClearTaskServices { get; set; }

        /// <summary>
        /// When true, the failure path re-records the used and returned materials listed in each
        /// request against local storage.
        /// </summary>
        public bool UsedMaterialsSent { get; set; }

        /// <summary>
        /// When true, the failure path writes the missing materials of each request back into local
        /// storage.
        /// </summary>
        public bool MissingMaterialsSent { get; set; }

        /// <summary>
        /// When true, report handling is skipped: the failure path does not restore in-transaction
        /// reports, and the success path does not remove any stored report entries.
        /// </summary>
        public bool PreserveReports { get; set; }

        /// <summary>
        /// Handler to be executed when status updates from other thread
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="result"></param>
        /// <param name="exception"></param>
        public virtual void AsyncResultHandler(MRpcMessage msg, ChangeTaskStatusResult result, System.Exception exception) 
        {
            // Wraps the handling in a platform event so that all model and UI updates run through
            // the platform dispatcher rather than on the thread that delivered the reply.
            MApplication.Instance.Platform.ExecuteEvent(new MEventHandler((MEvent ev) =>
            {
                HandleResultInUI(msg, result, exception);
                return EventResult.Canceled();
            }, null, null), null);
        }

        public virtual void HandleResultInUI(MRpcMessage msg, ChangeTaskStatusResult changeStatusResult, System.Exception exception)
        {
            // The first parameter must be a ChangeTaskStatusRequest; this cast runs before either
            // branch, so a different first parameter fails here even on the error path.
            var request = (ChangeTaskStatusRequest)msg.ParamList[0];

            //Get active Task
            MTask activeTask = MLApplication.MLInstance.MOTModel.TaskModel.ActiveTask;

            // The operation was not successful
            MOT.Communication.Datatypes.Taskstatus.ChangeTaskStatusRequest changeStatusRequest;
            if (exception != null)
            {
                Log.Logger.error($"********************** TASKFSM EXC (SERVER) : msg: {msg} *************************** ");
                Log.Logger.error(exception);

                // Overridable through ShowAlertMsg; by default it shows the exception text in an
                // error dialog.
                ShowAlertMsg(exception);
                
                // Try to unblock the tasks signal
                if(activeTask != null)
                    MLApplication.MLInstance.MOTModel.TaskModel.UpdateTaskHash(activeTask.Id, -1);

                // Every request in the parameter list is rolled back, not only the first. If the
                // active task is also one of the requests, its hash ends at 0, because this loop
                // runs after the -1 above.
                foreach(var param in msg.ParamList)
                {
                    var mReq = param as ChangeTaskStatusRequest;
                    if (mReq != null)
                    {
                        MLApplication.MLInstance.MOTModel.TaskModel.UpdateTaskHash(mReq.TaskId, 0);

                        // Last Used Materials
                        if (UsedMaterialsSent && mReq.UsedMaterials != null && mReq.UsedMaterials.Any())
                        {
                            // Ensure that we fetch up-to-date original data from server
                            MLApplication.MLInstance.ExecuteEvent(new MEventHandler((e, r) =>
                            {
                                // Runs in the background delegate; the second delegate below
                                // re-records each used material and returns each returned material
                                // in local storage.
                                MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNow(SynchSetParameter.FromKey("VANSTOCK"));
                                return EventResult.OK();
                            },
                            (e, r) =>
                            {
                                foreach (var um in mReq.UsedMaterials)
                                {
                                    var m = new UsedMaterial(um);
                                    TaskMaterialsStorage.Instance.UseMaterialInTask(m, null, false);
                                }

                                foreach (var um in mReq.ReturnedMaterials)
                                {
                                    TaskMaterialsStorage.Instance.ReturnMaterialForTask(new ReturnedMaterial(um));
                                }
                            }), null);
                        }

                        // Missing material lifeupdate
                        if (MissingMaterialsSent && mReq.MissingMaterials != null && mReq.MissingMaterials.Any())
                        {
                            // Each missing material from the request is stored again for its task,
                            // so the list shown to the user matches what was sent.
                            foreach (var mm in mReq.MissingMaterials)
                            {
                                TaskMaterialsStorage.Instance.SetMissingMaterialForTask(new TaskMissingMaterial(mm));
                            }
                        }

                        // Restore the reports sent in the transaction
                        if (!PreserveReports && mReq.CurrentStatus == mReq.NewStatus && !mReq.Reports.IsNullOrEmpty())
                        {
                            // Runs only when the request kept the status unchanged (CurrentStatus
                            // equals NewStatus) and carried reports, which is the report-only
                            // case.
                            ReportManager.RestoreInTransactionSentReport(mReq);
                        }
                    }
                }

                var eh = new MEventHandler();
                eh.EventType = "TASK_SYNC";
                // Any handler whose event type is TASK_SYNC compares equal to this one, whatever
                // else it holds.
                eh.IsEqual = (other) => { return other.EventType == eh.EventType; };
                eh.OnEventBackground = (x, y) => 
                {
                    // Forces a synchronization of the task set keyed by the task model, so local
                    // tasks are reloaded after the failed change.
                    MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNow(MLApplication.MLInstance.MOTModel.TaskModel.GetKey());
                    return EventResult.OK();
                };
                eh.OnEventPost = (x, y) =>
                {
                    // Empty by default; subclasses override it to act after the forced task sync
                    // has finished.
                    OnSyncAfterChangeTaskStatusExc_Post();
                };
                MApplication.Instance.Platform.ExecuteEvent(eh, null);
            }
            else
            {
                // Get the first one to use taskId and tasAllocId
                changeStatusRequest = null;
                // Only set when at least one parameter exists; otherwise changeStatusRequest
                // stays null and the IsFinal check below throws, which the catch reports to the
                // user.
                if (msg.ParamList.Count() > 0)
                {
                    changeStatusRequest = msg.ParamList[0] as ChangeTaskStatusRequest;
                }

                try
                {
                    // We should have a result from the server with updated information
                    if (changeStatusResult == null)
                        throw new System.Exception("Change task status result cannot be null!");

                    // A result with no Result list ends handling silently, so no report, form or
                    // service cleanup happens.
                    if (changeStatusResult.Result == null)
                        return;

                    // Update the state for each one of the reported task
                    foreach (ChangeTaskStatusResultSyncObject syncTask in changeStatusResult.Result)
                    {
                        if (syncTask != null)
                        {
                            bool updateTask = false;

                            // Searches top-level tasks and their children, so a returned child
                            // task id is also matched.
                            MTask t = MLApplication.MLInstance.MOTModel.TaskModel.FindTaskOrChildById(syncTask.Id);

                            if (t != null && msg.ParamList != null)
                            {
                                foreach(var o in msg.ParamList)
                                {
                                    var mReq = o as ChangeTaskStatusRequest;
                                    if (mReq != null)
                                    {
                                        // For every request that sent reports, templates of the
                                        // task and all its children are compared by
                                        // EntityTemplReportTemplId. For example, a sent report
                                        // with template id 7 and a local template 7 holding two
                                        // fulfilled reports flags both as saved and sets
                                        // updateTask.
                                        if (t.Reports != null && mReq.Reports != null && mReq.Reports.Any())
                                        {
                                            List<MReportTemplate> reportTemplates = new List<MReportTemplate>();
                                            reportTemplates.AddRange(t.Reports);
                                            foreach (var item in t.Children.OrEmptyIfNull())
                                            {
                                                reportTemplates.AddRange(item.Reports);
                                            }

                                            foreach (var rpt in mReq.Reports)
                                            {
                                                foreach (var r in reportTemplates)
                                                {
                                                    if (r != null && r.EntityTemplReportTemplId == rpt.EntityTemplReportTemplId && r.FulfilledReports != null)
                                                    {
                                                        foreach (var freport in r.FulfilledReports)
                                                        {
                                                            freport.SavedOnServer = true;
                                                            updateTask = true;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // Clean
                            if (((MOT.ViewModel.TaskStatus)changeStatusRequest.NewStatus).IsFinal())
                            {                        
                                // Form data is removed for the task and allocation of the first
                                // request and, if that request was invoked on the parent, for each
                                // child visit too; this runs once per returned sync object.
                                var visits = new List<TaskVisitInfo>()
                                {
                                    new TaskVisitInfo(){ TaskId = changeStatusRequest.TaskId, TaskAllocId = changeStatusRequest.TaskAllocId },
                                };

                                if (changeStatusRequest.HasBeenInvokeOnFather())
                                {
                                    visits.AddRange(changeStatusRequest.Children);
                                }

                                visits.ForEach(x => { MLApplication.MLInstance.FormManager.RemoveAllFormData(x.TaskId, x.TaskAllocId); });
                            }

                            if (t != null && updateTask)
                            {
                                // The server hash is stored only when at least one fulfilled
                                // report was flagged above; otherwise the local task is left as it
                                // is.
                                MLApplication.MLInstance.MOTModel.TaskModel.UpdateTask(t, syncTask.Hash, true);
                            }

                            // First removes stored entries keyed by the returned task id, its new
                            // status and allocation, then entries keyed by each sent report's own
                            // entity id and allocation.
                            if (!PreserveReports)
                            {
                                // The reports have already been sent in the first response, we can safely remove them here
                                RemoveReportEntries(
                                    syncTask.Id,
                                    TBReportStorageEntry.EntityType.Task,
                                    null,
                                    null,
                                    null,
                                    syncTask.NewStatus,
                                    null, 
                                    syncTask.TaskAllocId);

                                // The break at the end means only the first
                                // ChangeTaskStatusRequest in the parameter list is cleaned here,
                                // unlike the marking loop above, which visits every request.
                                foreach (var o in msg.ParamList)
                                {
                                    var mReq = o as ChangeTaskStatusRequest;
                                    if (mReq != null)
                                    {
                                        if (mReq.Reports != null)
                                        {
                                            foreach (var rpt in mReq.Reports)
                                            {
                                                RemoveReportEntries(
                                                rpt.EntityID,
                                                TBReportStorageEntry.EntityType.Task,
                                                null,
                                                null,
                                                null,
                                                syncTask.NewStatus,
                                                null,
                                                rpt.TaskAllocId);

                                                if (rpt?.FormReport != null)
                                                {
                                                    if (rpt.FormReport.FormInstance != null)
                                                    {
                                                        MLApplication.MLInstance.FormManager.RemoveAllReportFormData(rpt.EntityID, rpt.FormReport.FormInstance);
                                                    }
                                                }
                                            }
                                        }

                                        if (mReq.CurrentStatus == mReq.NewStatus && !mReq.Reports.IsNullOrEmpty())
                                        {
                                            ReportManager.RemoveInTransactionSentReport(request);
                                        }

                                        break;
                                    }
                                }
                            }

                            // Remove services too
                            if (ClearTaskServices)
                            {
                                // Done for each returned task id, children included, whenever
                                // ClearTaskServices is set.
                                TaskServiceStorage.Instance.RemoveAllByTaskId(syncTask.Id);
                            }
                        }
                    } // foreach -> result object that we received from server
                }
                catch(System.Exception e)
                {
                    // Any exception stops the loop, so sync objects after the failing one are not
                    // processed.
                    Log.Logger.error(e);
                    MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), e.Message, MessageType.Error);
                }
            }
        }

        /// <summary>
        /// Virtual so a subclass can change or suppress the error shown when the RPC fails.
        /// </summary>
        protected virtual void ShowAlertMsg(System.Exception exception)
        {
            MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"),
                        exception.Message, EvviRel.AppBase.MessageType.Error);
        }

        protected virtual void OnSyncAfterChangeTaskStatusExc_Post() 
        { 
        }

        /// <summary>
        /// Passes null for report type, sequence and source state, so removal is keyed by entity
        /// id, type, destination state, template id and allocation id.
        /// </summary>
        protected virtual void RemoveReportEntries(int entityId, TBReportStorageEntry.EntityType type,
            int? reportType, int? sequence, int? sourceState, int? destinationState, int? templateId, int taskAllocId)
        {
            MLApplication.MLInstance.ReportManager.Remove(
                entityId, type, null, null, null, destinationState, templateId, taskAllocId);
        }

        /// <summary>
        /// Adds a used material's quantity back to local stock. With new logistics it looks up
        /// stock by material master, serial number and stock type, creates a zero-quantity stock if
        /// none exists, then adds the quantity; for example, stock 3 plus used 2 is saved as 5.
        /// </summary>
        protected void RecoverStockQuantity(UsedMaterial um)
        {
            if (MLApplication.MLInstance.MOTModel.NewLogistics)
            {
                var stk = StockStorage.Instance.FindStock(um.MaterialMasterId, um.SerialNumber, um.StockType, null);
                if (stk == null)
                {
                    stk = MOT.Sql.BaseClass.GetInstance<QrStock>();
                    stk.MaterialMaster = um.MaterialMaster.Value;
                    stk.Quantity = 0;
                    stk.SerialNumber = um.SerialNumber;
                    stk.Position = um.Position;
                    stk.StockType = um.StockType;
                }

                stk.Quantity = stk.Quantity + um.Quantity;
                StockStorage.Instance.UpdateStock(stk);
            }
            else
            {
                // Without new logistics, the inventory quantity is adjusted by bin location, split
                // value and batch number instead.
                InventoryStorage.Instance.UpdateQuantity(
                    um.MaterialMasterId, um.Quantity, um.SerialNumber, um.BinLocationId, false, um.SplitValue, um.BatchNumber);
            }
        }
    }
}
