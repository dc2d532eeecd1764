/*
 * Builds a change-task-status request when the task state machine runs a transition, sends it to
 * the server unless the app is offline, and then updates the local task status. The public Execute
 * stamps start and end times on the task model around the protected Execute. That method first
 * merges pending networks into the context attribute "networks" and, unless the context is
 * forwarded, checks that reports are fulfilled. It then creates the request, adds any stored
 * decision, fills reports, materials, positions and networks, and sends it. The instance flags
 * control what goes into the request, which stored materials are deleted after sending, and what
 * the result handler is told. Most steps are virtual hooks that subclasses can replace.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utilities;
using EvviRel.AppBase.Utils;
using MOT.Bl.TaskFSM.Exceptions;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Decision;
using MOT.Communication.Datatypes.Form;
using MOT.Communication.Datatypes.Networks;
using MOT.Communication.Datatypes.Report;
using MOT.Communication.Datatypes.Resourcecalendar;
using MOT.Communication.Datatypes.Task;
using MOT.Communication.Datatypes.Task.Request;
using MOT.Communication.Datatypes.Taskstatus;
using MOT.Communication.Datatypes.Warehousing.Materials;
using MOT.Helpers;
using MOT.Managers;
using MOT.Model.Network;
using MOT.Storage;
using MOT.Storage.OM;
using MOT.Synchronization;
using MOT.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Log = EvviRel.AppBase.Log;

namespace MOT.Bl.TaskFSM
{
    /// <summary>
    /// Set the public flags before Execute runs. The same flag values fill the request, drive the
    /// cleanup after sending and are copied into the result handler, so all three agree.
    /// </summary>
    public class ExecuteChangeTaskStatusAction : TaskFsmAction
    {
        /// <summary>
        /// Backing field, read only through SendUsedMaterial, whose getter calls the virtual
        /// GetSendUsedMaterial, so a subclass can override the value that was set.
        /// </summary>
        private bool _SendUsedMaterial;
        private bool _SendMissingMaterial;

        /// <summary>
        /// if true the used materials will be sent to the server and deleted from db in case of request to server has been completed
        /// </summary>
        public bool SendUsedMaterial
        {
            // Every use in this class reads the property, not the field, so an override of
            // GetSendUsedMaterial changes the request content, the cleanup and the handler flag
            // together.
            get { return GetSendUsedMaterial(); }
            set { _SendUsedMaterial = value; }
        }
        /// <summary>
        /// if true the missing materials will be sent to the server and deleted from db in case of request to server has been completed
        /// </summary>
        public bool SendMissingdMaterial
        {
            get { return GetSendMissingMaterial(); }
            set { _SendMissingMaterial = value; }
        } 
        /// <summary>
        /// When false, a transition that keeps the same status and carries reports makes
        /// SendMessage move the sent reports through ReportManager.MoveInTransactionSentReport; the
        /// value is also passed to the result handler.
        /// </summary>
        public bool PreserveReports { get; set; }
        /// <summary>
        /// this option works only on allocation type custom; if this option is true inside the ChangeTaskStatusRequest object are loaded
        /// the positions with state Done
        /// </summary>
        public bool SendPositionsToClose { get; set; }
        /// <summary>
        /// When true, OPEN positions of the task and its children go into PositionsNotDone with
        /// their reason code and text, and each is marked read-only.
        /// </summary>
        public bool SendNotClosedPositions { get; set; }

        /// <summary>
        /// When false, Execute sends the request but leaves the local task status as it was.
        /// </summary>
        public bool UpdateTaskIdDB { get; set; } = true;

        public ExecuteChangeTaskStatusAction()
        {
        }

        protected virtual bool GetSendUsedMaterial() => _SendUsedMaterial;

        protected virtual bool GetSendMissingMaterial() => _SendMissingMaterial;

        /// <summary>
        /// if true the active task service templates will be removed
        /// </summary>
        public bool ClearTaskServices { get; set; }

        /// <summary>
        /// For each report, retries any attachment upload that did not finish and clears attachment
        /// bodies. A FormReport is converted to its StoreFormDataRequest before being set to null,
        /// because the conversion needs the form. A null sequence gives no iterations.
        /// </summary>
        protected virtual void FinalizeReports(IEnumerable<MTaskReport> reports)
        {
            foreach (var r in reports.OrEmptyIfNull())
            {
                // Try to send attachments fail to sent before if there are some..
                SendAttachmentBodyIfNeeded(r);

                if (r.FormReport != null)
                {
                    r.StoreFormDataRequest = r.FormReport.GetStoreFormDataRequest();
                    r.FormReport = null;
                }
            }
        }

        /// <summary>
        /// Fetches the task's reports for the transition from its current status to the
        /// destination, matched on its allocation id. The result replaces request.Reports, so this
        /// must run before AddChildrenReports, which appends to that list.
        /// </summary>
        protected virtual void AddTaskReports(ref ChangeTaskStatusRequest request,
            TaskFsmEvent evt,  MTask task, int destinationStatus)
        {
            var reports = MLApplication.MLInstance.ReportManager.FindAll(
                taskId:task.Id, sourceState:task.Status, destinationState: destinationStatus, taskAllocId: task.TaskAllocId);

            FinalizeReports(reports);
            request.Reports = reports;
        }

        /// <summary>
        /// Only parent tasks get child reports. The transition check uses only the parent's status
        /// and the event name, so it passes for every child or for none. Each child's reports are
        /// looked up by the child's id and allocation id but with the parent's current status.
        /// </summary>
        protected virtual void AddChildrenReports(ref ChangeTaskStatusRequest request,
            TaskFsmEvent evt, MTask task, int destinationStatus)
        {
            if (task.IsFather)
            {
                
                foreach (var child in task.Children)
                {
                    // if exists a transition named evt.Name from task.Status to destinationStatus
                    if (MLApplication.MLInstance.MOTModel.TaskModel.TaskFSM.ContainsTransition(task.Status, destinationStatus, evt.Name))
                    {
                        // A mismatch is only logged; the lookup below still uses the parent's
                        // status.
                        if (task.Status != child.PreviousStatus)
                        {
                            Log.Logger.warn($"Unexpected child.PreviousStatus: value {child.PreviousStatus}, expected {task.Status}");
                        }
                        // Explanation :
                        //  - Normal : Final Status that has transiction are
                        //             ACCEPTED or DECLINED 
                        //             Child are also accpted or declined
                        //             parent and child have the same allocId
                        //  - cycle Status has task and parent which have different allocId

                        // the reports are filtered where the current status of the task that is changing their status
                        // is equal to the TaskStatus of the report
                        var childReports = MLApplication.MLInstance.ReportManager.FindAll(
                            taskId:child.Id, sourceState:task.Status, destinationState:destinationStatus, taskAllocId: child.TaskAllocId);

                        FinalizeReports(childReports);
                        request.Reports.AddRange(childReports);
                    }
                }
            }
        }
        /// <summary>
        /// An attachment with no TempAttachClientId but with a Body is uploaded again here.
        /// Afterwards the Body of every attachment is cleared, whether or not it was uploaded, so
        /// the request never carries attachment bodies.
        /// </summary>
        public static void SendAttachmentBodyIfNeeded(MTaskReport report)
        {
            foreach (var att in report.Attachments.OrEmptyIfNull())
            {
                // Se This Attachemnt has no server Id but has Body Associated 
                //   * Means that its upload didnt complete in time
                //   * We send it again So we can save In Certain Transaction Order
                if (!att.TempAttachClientId.HasValue && (att.Body != null))
                {
                    // Id is reset to 0 before the upload and then set to the TempAttachClientId
                    // the upload left behind; if none was set, GetValueOrDefault leaves it at 0.
                    att.Id = 0;
                    Log.Logger.info($"Unespected Attachment on Report {report.Name}, Attachment {att.Name} {att.Description} Id:{att.Id} was not sent!, try to send now...");
                    AttachmentHelper.Instance.SaveAttachmentOnServer(new TmpAttachmentUploadHendler(), att, true, 0, null);
                    att.Id = att.TempAttachClientId.GetValueOrDefault();
                }
                att.Body = null;
            }
        }

        /// <summary>
        /// Stores each sent report on the matching report template so a later status change can
        /// handle it. Example: a parent with children of allocation ids 7 and 9 places a report
        /// with allocation id 9 on child 9's templates, and one with id 3 on the parent's own
        /// templates. A report is added to every template with the same EntityTemplReportTemplId.
        /// </summary>
        protected virtual void AddFulfilledReportToTask(ref ChangeTaskStatusRequest request,
            TaskFsmEvent evt, MTask task, int destinationStatus)
        {
            if (request.Reports != null && request.Reports.Any())
            {

                // Attach the fulfilled reports to the task so this can be handled
                // in futher changeTaskStatus call
                foreach (var report in request.Reports)
                {
                    // Find task to which assing the report
                    MTask taskToAssignReport = task;

                    // For a parent, the report goes to the child with the same allocation id; if
                    // no child matches, it stays with the task itself.
                    if (task.Children != null && task.Children.Any())
                        taskToAssignReport =
                            task.Children.FirstOrDefault(x => x.TaskAllocId == report.TaskAllocId) ?? task;

                    // for instance one Track Template
                    foreach (var reportTemplate in taskToAssignReport.Reports)
                    {
                        if (reportTemplate.EntityTemplReportTemplId == report.EntityTemplReportTemplId)
                        {
                            if (reportTemplate.FulfilledReports == null)
                            {
                                reportTemplate.FulfilledReports = new List<MReport>();
                            }
                            // An entry with a null Fieldname is only logged; the report is still
                            // added.
                            MReportEntry invalidEntry = report.Entries.Find(e => e.Fieldname == null);
                            if (invalidEntry != null) 
                            { 
                                Log.Logger.error("Found invalid entry for report " + report.Name + " : " + invalidEntry.Fieldvalue);
                            }
                            reportTemplate.FulfilledReports.Add(report);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The order matters. Task reports are collected first, then child reports are appended,
        /// and only fulfilled reports are kept. Hidden entries are then removed, the sequence hook
        /// runs, and the reports are stored on the task templates. Because filtering comes before
        /// storing, only fulfilled reports reach FulfilledReports.
        /// </summary>
        private void FillReportForRequest(ref ChangeTaskStatusRequest request,
            TaskFsmEvent evt, MTask task, int destinationStatus)
        {
            AddTaskReports(ref request, evt, task, destinationStatus);
            AddChildrenReports(ref request, evt, task, destinationStatus);

            Log.Logger.info("Reports filled:" + String.Join(", ", request.Reports.Select(x=> x.Name)));

            // Mark as Fullfilled report if Terminate Status
            request.Reports = AddFullFilledReport(ref request);

            // Remove Hidden Entries..
            foreach (var report in request.Reports)
                report.Entries.RemoveAll(e => e.Hidden);

            // --> here we fill the senquence and after that ordering List<MReportEntry> Entries
            _fillTheSeqNrGap(request.Reports);

            Log.Logger.info("Reports fullfilled:" + String.Join(", ", request.Reports.Select(x => x.Name)));


            // Add the fulfilled Report to task to temporarly store it
            AddFulfilledReportToTask(ref request, evt, task, destinationStatus);

            if (request.Reports != null)
            {
                // The builder is created once, outside the loop, so each "Form" log line shows the
                // screen text of every report logged so far, not just the current one.
                var strDesc = new StringBuilder();
                foreach (var report in request.Reports)
                {
                    if (report.FormReport != null)
                    {
                        Log.Logger.info($"Sending taskId {task.Id} report {report.EntityTemplReportTemplId} Form {"\n" + report.FormReport?.ToString()} {report.FormIns?.FormId}");

                        if (report.FormReport.Screens != null)
                        {
                            foreach (var screen in report.FormReport.Screens)
                            {
                                strDesc.Append($"{screen.Title} >>");
                                if (screen.Fields != null)
                                {
                                    foreach (var field in screen.Fields)
                                    {
                                        strDesc.Append($"{field.Label}:{field.SubmitValue};\n");
                                    }
                                }
                            }
                        }
                    }
                    Log.Logger.info("Form \n" + strDesc);
                }
            }
        }

        /// <summary>
        /// Override point for renumbering entry sequences, for example with FillTheSeqNrGapFun on
        /// each report's Entries.
        /// </summary>
        protected virtual void _fillTheSeqNrGap(List<MTaskReport> reports)
        {
            // Does nothing!
        }

        protected virtual List<MTaskReport> AddFullFilledReport(ref ChangeTaskStatusRequest request)
        {
            return request.Reports.Where(mReport => mReport.Status == (int)MTaskReport.ReportStatus.Fullfilled).ToList();
        }

        /// <summary>
        /// The first trip stores the execution location name as the actual position and sends it.
        /// Later trips send the stored value, so each new trip starts from the last destination.
        /// </summary>
        protected virtual void ManageStartTripEvent(ChangeTaskStatusRequest request,
            MTask task)
        {
            //If Task has been started to a new Pos the new Pos location become the destination location to calculate km for the new trip. (No linking to position because of the stand alone process)
            if (string.IsNullOrEmpty(task.ActualPositionLocation))
            {
                var destLocation = task.ExecutionLocation.LocationName;
                request.Location = destLocation;
                task.ActualPositionLocation = destLocation;
            }
            else
            {
                request.Location = task.ActualPositionLocation;
            }
        }

        /// <summary>
        /// Returns the form only when something in it differs from its loaded values, and null
        /// otherwise, so unchanged forms are not sent. Example: a field with DataValue "5" and
        /// SubmitValue "6" marks the form changed; a field with "5" and "5" does not.
        /// </summary>
        private IForm FilterForm(IForm f)
        {
            if (f == null)
            {
                return null;
            }

            var fromChanged = false;
            
            foreach (var s in f.Screens.OrEmptyIfNull())
            {
                foreach (var t in s.Fields.OrEmptyIfNull())
                {
                    var val = t.SubmitValue?.ToString();
                    // Both sides are turned into strings and null becomes "", so a null
                    // SubmitValue against an empty or null DataValue counts as unchanged.
                    fromChanged |= (val ?? "") != (t.DataValue?.ToString() ?? "");
                }

                foreach (var tab in s.Tables.OrEmptyIfNull())
                {
                    foreach (var rowData in tab.RowsData.OrEmptyIfNull())
                    {
                        fromChanged |= rowData.NewRow;
                        // A table row counts as a change when it is new, or when any of its cells
                        // has a SubmitValue that differs from its DefaultValue.
                        fromChanged |= rowData.Data.OrEmptyIfNull().FirstOrDefault(x => x.DefaultValue != x.SubmitValue) != null;
                    }
                }
            }
            
            return fromChanged ? f : null;
        }

        /// <summary>
        /// Fills the request in a fixed order: hold options, child list, reports, used and returned
        /// materials, missing materials, trip location, geo position, positions, then networks. A
        /// material that fails validation throws FSMActionException. That ends Execute before the
        /// request is sent and before the local status is updated.
        /// </summary>
        protected virtual void FillRequestInfos(ChangeTaskStatusRequest request, TaskFsmContext context,
            TaskFsmEvent evt, MTask task, int destinationStatus)
        {
            // if is HoldEvent validate it and set the other informations
            if (evt is HoldEvent holdEvt)
            {
                request.IntoWorkBasket = holdEvt.IntoWorkbasket;
                if ( holdEvt.IsSetAppointment )
                {
                    request.NewAppointment = holdEvt.AppointmentInterval;
                }

                if ( holdEvt.IsSetAppointmentSlot )
                {
                    request.NewAppointmentSlot = holdEvt.AppointmentSlot;
                }
            }

            if (task.IsFather)
            {
                // Each child is sent as its id and allocation id; when Children is null the list
                // stays null.
                request.Children = task.Children?.Select((X) => new TaskVisitInfo(){TaskId = X.Id, TaskAllocId = X.TaskAllocId})?.ToList();
            }

            FillReportForRequest(ref request, evt, task, destinationStatus);

           if (SendUsedMaterial)
            {
                // Used materials are collected for the task and, for a parent, for each child, and
                // all of them are validated before any is converted into the request.
                List<Storage.OM.UsedMaterial> usedMaterials = new List<Storage.OM.UsedMaterial>();
                usedMaterials.AddRange(TaskMaterialsStorage.Instance.GetUsedMaterialsForTask(task.Id));
                if (task.IsFather)
                {
                    foreach (MTask childTask in task.Children)
                    {
                        usedMaterials.AddRange(TaskMaterialsStorage.Instance.GetUsedMaterialsForTask(childTask.Id));
                    }
                }

                foreach (var material in usedMaterials)
                {

                    if (!MLApplication.MLInstance.LogisticsManager.ValidateUsedMaterial(material))
                    {
                        Log.Logger.error($"Used material not valid! {material.MaterialMasterId}");
                        throw new Exceptions.FSMActionException("Used Material not valid", true, true);
                    }
                }

                request.UsedMaterials = usedMaterials.Select(material => material.ToMUsedMaterial()).ToList();

                var returned = TaskMaterialsStorage.Instance.GetReturnedMaterials(task.Id);
                // A null result from storage becomes an empty list, so the child additions and the
                // validation loop below always have a list to work on.
                var returnedMat = returned?.ToList() ?? new List<ReturnedMaterial>();
                if (task.IsFather)
                {
                    foreach (MTask childTask in task.Children)
                    {
                        var ret = TaskMaterialsStorage.Instance.GetReturnedMaterials(childTask.Id);
                        if (ret != null && ret.Any())
                        {
                            returnedMat.AddRange(ret);
                        }
                    }
                }
                foreach (var material in returnedMat)
                {

                    if (!MLApplication.MLInstance.LogisticsManager.ValidateReturnedMaterial(material))
                    {
                        Log.Logger.error($"Used material not valid! {material.MaterialMasterId}");
                        throw new Exceptions.FSMActionException("Returned Material not valid", true, true);
                    }
                }
                request.ReturnedMaterials = returnedMat.Select(material => material.ToMReturnedMaterial()).ToList();

            }

            if (SendMissingdMaterial)
            {

                // Missing materials are gathered the same way for the task and its children, but
                // they are not validated.
                List<Storage.OM.TaskMissingMaterial> missingMaterials = TaskMaterialsStorage.Instance.GetMissingMaterials(task.Id).OrEmptyIfNull().ToList();
                if (task.IsFather)
                {
                    foreach (MTask childTask in task.Children)
                    {
                        var mmat = TaskMaterialsStorage.Instance.GetMissingMaterials(childTask.Id);
                        if (mmat != null && mmat.Any())
                        {
                            missingMaterials.AddRange(mmat);
                        }
                    }
                }
                request.MissingMaterials = missingMaterials.Select(material => material.ToMTaskMissingMateriall()).ToList();
            }

            if (evt is StartTripEvent)
            {
                ManageStartTripEvent(request, task);
            }

            request.GeoPosition = evt.Position;

            //Positions to close management
            if (SendPositionsToClose || SendNotClosedPositions)
            {
                // A list is created only for an enabled flag; a null list makes
                // GatherPositionStatus skip that kind of position. PositionsToCloseRequest is set
                // only when at least one DONE position was found.
                var done = SendPositionsToClose ? new List<CloseTaskPositionRequest>() : null;
                request.PositionsNotDone = SendNotClosedPositions ? new List<PositionNotDone>() : null;
                GatherPositionStatus(done, request.PositionsNotDone, task);
                if (done.OrEmptyIfNull().Count() > 0)
                    request.PositionsToCloseRequest = done.ToList();
            }
            
            // FillContextNetworkInfos has already stored this list. The cast yields null if the
            // attribute holds anything else, and ProcessNetworks accepts null.
            List<INetwork> networkList = context.GetAttribute("networks") as List<INetwork>;

            ProcessNetworks(networkList, destinationStatus);

            request.Networks = networkList;            
        }

        /// <summary>
        /// Ignored networks are logged and skipped. For the rest, each history entry has its Form
        /// and AdditionalForms detached, so the history itself carries no forms. Only for COMPLETED
        /// entries are the filtered forms placed on the node with the same NodeId. Forms of other
        /// entries are dropped.
        /// </summary>
        protected void ProcessNetworks(List<INetwork> reqNetworks, int destinationStatus)
        {

            foreach (INetwork mNetwork in reqNetworks.OrEmptyIfNull())
            {
                MNetwork network = mNetwork as MNetwork;
                if (network != null)
                {
                    network.OptimizeForServer();
                }

                Log.Logger.info("Add Network " + (mNetwork.Ignored ? "Ignored" : "") + mNetwork.NetworkProcessName + " to change task status request : " +
                                ((TaskStatus) destinationStatus).AsString());
                if (mNetwork.Ignored)
                {
                    Log.Logger.info("\t\tNetwork is IGNORED.");
                    continue;
                }

                Log.Logger.info("\t\tHistory Size is: " + mNetwork.History.OrEmptyIfNull().Count().ToString());

                foreach (INodeHistory nodeHistoryInf in mNetwork.History.OrEmptyIfNull())
                {
                    MNodeHistoryStatus nodeHistory = nodeHistoryInf as MNodeHistoryStatus;
                    IForm formWrapper = null;
                    List<IForm> addFormList = null;
                    if (nodeHistory != null)
                    {
                        if (nodeHistory.Form != null)
                        {
                            formWrapper = nodeHistory.Form;
                            nodeHistory.Form = null;
                        }

                        if (nodeHistory.AdditionalForms != null)
                        {
                            addFormList = nodeHistory.AdditionalForms;
                            nodeHistory.AdditionalForms = null;
                        }
                    }


                    if (nodeHistory != null && NodeState.COMPLETED == NodeState.ValueOf(nodeHistory.NewState))
                    {
                        // The node is looked up by the history entry's NodeId; if none matches,
                        // the error is logged and the forms of that entry are lost.
                        var node = mNetwork.NodeList.FirstOrDefault(n => n.NodeId == nodeHistory.NodeId);

                        if (node != null)
                        {
                            node.Form = FilterForm(formWrapper);

                            if (addFormList != null)
                            {
                                node.AdditionalForms = new List<IForm>();

                                foreach (var f in addFormList)
                                {
                                    // FilterForm returns null for an unchanged form, so
                                    // AdditionalForms can hold null items.
                                    node.AdditionalForms.Add(FilterForm(f));
                                }
                            }
                        }
                        else
                        {
                            Log.Logger.error("\t\t\tNode: " + nodeHistory.NodeId + " NOT FOUND!!!!");
                        }
                    }
                }
            }
        }



        
        /// <summary>
        /// Walks the task's positions and then recurses into the children of a parent, adding to
        /// the same two lists. A DONE position produces a close request and an OPEN position a
        /// not-done entry. Each position is marked read-only only when it is added, and positions
        /// in other states are left alone.
        /// </summary>
        protected void GatherPositionStatus(List<CloseTaskPositionRequest> done, List<PositionNotDone> notDone, MTask task)
        {
            if (task.Positions != null)
            {
                foreach (MTaskPosition pos in task.Positions)
                {
                    if (pos.State == TaskPositionStatus.DONE)
                    {
                        if (done != null)
                        {
                            // The form is looked up by the position's FormInfo; a form that is not
                            // validated is dropped, so the position is closed without a form.
                            MForm form = pos.FormInfo == null ? null : task.GetFormById(pos.FormInfo);
                            
                            // Only validated form are sent..
                            if (form != null && !form.Validated)
                                form = null;

                            if (form != null)
                            {
                                Log.Logger.info($"Sending taskId {task.Id} posNr {pos.PosNr} Form {"/n" + form}");
                            }
                            // The form is cloned before FilterForSubmit, so filtering does not
                            // change the form held by the task.
                            done.Add(new CloseTaskPositionRequest()
                            {
                                PositionId = pos.Id,
                                Form = form == null ? null : form.Clone<MForm>().FilterForSubmit()
                            });
                            pos.ReadOnly = true;
                        }
                    }
                    else if (pos.State == TaskPositionStatus.OPEN)
                    {
                        if (notDone != null)
                        {
                            notDone.Add(new PositionNotDone()
                                            {
                                                Id = pos.Id,
                                                ReasonCode = pos.NotClosedReasonCode,
                                                ReasonText = pos.NotClosedReasonText
                                            });
                            pos.ReadOnly = true;
                        }
                    }


                } // end foreach
            }


            if (task.IsFather && task.Children != null)
            {
                foreach (MTask child in task.Children)
                {
                    GatherPositionStatus(done, notDone, child);
                }
                                
            }
            
        } 

        /// <summary>
        /// The finally block always clears the start time and records the end time, even when the
        /// inner Execute throws.
        /// </summary>
        public override void Execute(TaskFsmContext context)
        {
            try
            {
                MLApplication.MLInstance.MOTModel.TaskModel.LastChangeTaskStatusActionStart = DateTime.Now;
                MLApplication.MLInstance.MOTModel.TaskModel.LastChangeTaskStatusActionEnd = null;
                MTask task = context.Task;
                // The destination is the code of the next state of the transition being run.
                int destinationStatus = context.CurrentTransition.NextState.Code;
                Execute(task, destinationStatus, context, context.CurrentEvent);
            }
            finally
            {
                MLApplication.MLInstance.MOTModel.TaskModel.LastChangeTaskStatusActionStart = null;
                MLApplication.MLInstance.MOTModel.TaskModel.LastChangeTaskStatusActionEnd = DateTime.Now;
            }
        }

        /// <summary>
        /// CurrentStatus is taken before the local status is updated at the end of Execute, so the
        /// request carries the old and new status.
        /// </summary>
        protected virtual ChangeTaskStatusRequest CreateRequest(MTask task, int destinationStatus)
        {
            return new ChangeTaskStatusRequest()
            {
                TaskId = task.Id,
                TaskAllocId = task.TaskAllocId,
                CurrentStatus = task.Status,
                NewStatus = destinationStatus,
                TaskHid = task.Hid
            };
        }

        /// <summary>
        /// Reads a decision id stored under "TaskDecisionsNode" and looks for the task decision
        /// whose NextNodeId matches it. A match is sent as the only taken decision; no match is
        /// logged along with all available decisions and then ignored.
        /// </summary>
        protected static void AddDecisionNodeRequest(MTask task,
            ChangeTaskStatusRequest request)
        {
            // Get Decision Node
            int? decisionTakenId = TempEntityStorage.Get<int?>("TaskDecisionsNode");

            if (decisionTakenId.HasValue)
            {
                Log.Logger.info($"AddDecisionNodeRequest - taskId: {task.Id} transaction from {request.CurrentStatus} to {request.NewStatus} decision choosed Id: {decisionTakenId}");

                MDecision decisionChoosed = task.DecisionNode?.Decisions?.FirstOrDefault(d => d.NextNodeId == decisionTakenId);
                
                        
                
                if (decisionChoosed == null)
                {
                    Log.Logger.info($"\tDecision {decisionTakenId} not found!!! - Ignored - Task availabe decisions:");
                    
                    foreach (var dec in (task.DecisionNode?.Decisions).OrEmptyIfNull())
                    {
                        if (dec == null)
                            Log.Logger.info("\t\t\tNull decision find in task decision node!");
                        else
                            Log.Logger.info($"\t\t\tDecision id:{dec.DecisionId} name:{dec.DecisionName} link:{dec.LinkName} node:{dec.NodeName} nodeId:{dec.NodeId} choosenNode:{dec.ChoosenNode} taskId: {dec.TaskId}");
                    }
                }
                else
                {
                    request.TakenDecisions = new List<MDecision>() { decisionChoosed };
                }
            }

            // The stored id is deleted in every case, so a stored decision is used for at most one
            // request.
            new TempEntityStorage().Delete("TaskDecisionsNode");
        }

        /// <summary>
        /// When offline, nothing is sent and nothing is cleaned up, so stored materials stay
        /// available for a later request. Otherwise the service is called, and then stored
        /// materials of the task and its children are deleted according to the flags.
        /// </summary>
        protected virtual void SendMessage(MTask task, ChangeTaskStatusRequest request, TaskFsmEvent evt)
        {
            if (MLApplication.MLInstance.OfflineManager.IsOffline())
                return;

            // Generate Request for Monolayer Server
            CallMonoServiceChangeTaskStatus(request);


            var affectedTask = new List<int>(task.Children?.Count() ?? 0);
            
            if (task.IsFather)
                affectedTask.AddRange(task.Children.OrEmptyIfNull().Select(x=>x.Id));

            affectedTask.Add(task.Id);
            
            _removeMaterialsForTasks(affectedTask);

            // The move applies only to transitions that keep the same status, carry at least one
            // report and do not preserve reports.
            if ( !PreserveReports && request.CurrentStatus==request.NewStatus && !request.Reports.IsNullOrEmpty() )
            {
                ReportManager.MoveInTransactionSentReport(task, request);
            }
        }

        /// <summary>
        /// Clean up the materials saved for current tasks 
        /// * will be send on the next fsm task status...
        /// </summary>
        private void _removeMaterialsForTask(int taskId)
        {
            if (SendUsedMaterial)
            {
                TaskMaterialsStorage.Instance.DeleteTaskMaterials(taskId);
            }
            if (SendMissingdMaterial)
            {
                TaskMaterialsStorage.Instance.RemoveMissingMaterialsFromTask(taskId);
            }
        }

        /// <summary>
        /// Clean up the materials saved for current tasks 
        /// * will be send on the next fsm task status...
        /// </summary>
        private void _removeMaterialsForTasks(IEnumerable<int> taskId)
        {
            if (SendUsedMaterial)
            {
                TaskMaterialsStorage.Instance.DeleteTasksMaterials(taskId);
            }
            if (SendMissingdMaterial)
            {
                TaskMaterialsStorage.Instance.RemoveMissingMaterialsFromTasks(taskId);
            }
        }

        /// <summary>
        /// A new result handler and the current time go with each call.
        /// </summary>
        protected virtual void CallMonoServiceChangeTaskStatus(ChangeTaskStatusRequest request)
        {
            MLApplication.MLInstance.MonoService.ChangeTaskStatus(ResourceHandlerBuilder(),request, DateTime.Now);    
        }

        /// <summary>
        /// The handler gets the flag values at build time, which are the same values used to fill
        /// the request.
        /// </summary>
        protected virtual ChangeTaskStatusResultHandler ResourceHandlerBuilder()
        {
            return new ChangeTaskStatusResultHandler()
            {
                UsedMaterialsSent = SendUsedMaterial,
                ClearTaskServices = ClearTaskServices,
                MissingMaterialsSent = SendMissingdMaterial,
                PreserveReports = PreserveReports
            };
        }


        /// <summary>
        /// Appends the networks that NetworkPersistency holds for the transition from the current
        /// status to the destination. They are added to any list already in the context, and the
        /// result is written back under "networks". Execute calls this before checking whether the
        /// context is forwarded, so a forwarded context still gets the list.
        /// </summary>
        public virtual void FillContextNetworkInfos(TaskFsmContext context)
        {
            
            MTask task = context.Task;
            int destinationStatus = context.CurrentTransition.NextState.Code;
            List<INetwork> networkList = context.GetAttribute("networks") as List<INetwork>;
            if (networkList == null)
            {
                networkList = new List<INetwork>();
            }

            bool hasNetworkToSend = NetworkPersistency.Instance.HasNetworkToSend(task, task.Status, destinationStatus);
            Log.Logger.info($"ExecuteChangeTaskStatusAction : Task {(task.IsFather ? "Package" : "")} Has Networks for state {((TaskStatus)task.Status).AsString()} : {hasNetworkToSend}");
            if (hasNetworkToSend == true)
            {
                List<INetwork> networkToSend = NetworkPersistency.Instance.GetNetworksToSend(task, task.Status, destinationStatus);
                if (networkToSend != null)
                {
                    networkList.AddRange(networkToSend);
                }
            }

            context.SetAttribute("networks", networkList);
        }

        /// <summary>
        /// A forwarded context skips the report check, the request building and the sending. The
        /// status update and the calendar check still run in both cases. An unfulfilled report
        /// throws ReportException with a translated message before any request is built.
        /// </summary>
        protected virtual void Execute(MTask task, int destinationStatus, TaskFsmContext context, TaskFsmEvent evt)
        {
            FillContextNetworkInfos(context);
            if (!ForwardingInfo.IsForwarded(context))
            {
                if (ChekReportFullFilled(task, destinationStatus, context) == false)
                {
                    throw new ReportException(MApplication.Translate("NotAllReportsFilled", "Not all reports has been fullfilled"));
                }

                ChangeTaskStatusRequest request = CreateRequest(task, destinationStatus);

                AddDecisionNodeRequest(task, request);
                FillRequestInfos(request, context, evt, task, destinationStatus);
                AddAdditionalInformation(request, context);
                SendMessage(task, request, evt);
            }

            if (UpdateTaskIdDB) { MLApplication.MLInstance.MOTModel.TaskModel.UpdateTaskStatus(task, destinationStatus, null, context); }

            // When the check passes, the current resource calendar is removed and an immediate
            // sync of the task and resource models is started.
            if (CalendarChecks(task, MLApplication.MLInstance.ResourceModel.CurrentResourceCalendar, destinationStatus))
            {
                MLApplication.MLInstance.ResourceModel.RemoveCurrentResourceCalendar();
                MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNowAsync(null, SynchSetParameter.FromKey(MLApplication.MLInstance.MOTModel.TaskModel.GetKey()),
                    SynchSetParameter.FromKey(MLApplication.MLInstance.ResourceModel.GetKey()));
            }
        }

        /// <summary>
        /// The default asks ReportManager whether the task's reports are fulfilled for the
        /// destination status; subclasses can replace the check.
        /// </summary>
        protected virtual  bool ChekReportFullFilled(MTask task, int destinationStatus, TaskFsmContext context)
        {
           return MLApplication.MLInstance.ReportManager.AreReportFulfilled(task, (TaskStatus) destinationStatus);
        }

        protected virtual bool CalendarChecks(MTask task, MResourceCalendar currentResourceCalendar, int destinationStatus)
        {
            // Ends the shift only for support tasks moving to Completed or Closed while
            // the current calendar has AutoEnd; the parameter is not used and the model's calendar
            // is read directly.
            return task.Support && MLApplication.MLInstance.ResourceModel.CurrentResourceCalendar != null &&
                   MLApplication.MLInstance.ResourceModel.CurrentResourceCalendar.AutoEnd && (destinationStatus == (int)TaskStatus.Completed || destinationStatus == (int)TaskStatus.Closed);
        }

        /// <summary>
        /// Empty hook that runs after FillRequestInfos and before SendMessage, so a subclass can
        /// add to a fully filled request.
        /// </summary>
        protected virtual void AddAdditionalInformation(ChangeTaskStatusRequest request, TaskFsmContext context)
        {
        }

        /// <summary>
        /// Renumbers entry sequences into consecutive values starting at 0, keeping their order;
        /// entries that share a sequence keep sharing it. Example: sequences 2, 2, 5, 9 become 0,
        /// 0, 1, 2. A null list does nothing.
        /// </summary>
        public static void FillTheSeqNrGapFun(List<MReportEntry> entries)
        {



            var seqGroup = entries?.GroupBy(r => r.Sequence).OrderBy(o => o.Key);

            int i = 0;

            foreach (var group in seqGroup.OrEmptyIfNull())
            {
                if (group.Key != i)
                {
                    // OrderBy reads all groups before it yields the first one, so changing
                    // Sequence here does not affect the grouping of later entries.
                    group.ToList().ForEach(x => x.Sequence = i);
                }

                i++;
            }
        }
        

    }
}
