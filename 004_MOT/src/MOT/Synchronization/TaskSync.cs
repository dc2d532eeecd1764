/*
 * Builds the combined query that loads tasks for synchronization, and unpacks its results into the
 * protected fields below. CalculateTaskListSyncType turns the sync mode and the user's grants into
 * a set of task-list codes. MasterRequest passes that set to CreateSyncSetQueryRequest, which
 * turns it into 1/0 flags of the sync-set query. AddSubQueries adds the detail sub-requests to a
 * MultipleQueryRequest, adding fewer in partial mode. ParseResult then reads every list back from
 * that same request object. JumpedFromPartialToFullTaskIds picks the already-held full tasks whose
 * list type is in a sync set, along with the children of father tasks.
 */
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.Utilities;

using ch.evvirel.mlogistics.core;

using MOT.Query;
using MOT.Sql.task.sync;
using MOT.Communication.Datatypes.Sync.Request;
using MOT.Sql;
using MOT.Communication;
using MOT.Communication.Datatypes.Task;
using MOT.Sql.task.sync;
using MOT.Query;


namespace MOT.Synchronization
{
    public partial class TaskSync
    {
        // selected tasks loading

        protected QueryList<QrTaskSyncSet> qrTaskSyncSet = null!;
        /// <summary>
        /// Task rows and customer-appliance root rows from the task sub-requests; both are assigned
        /// only in ParseResult, so they stay null until it has run.
        /// </summary>
        protected QueryList<QrTaskSync> qrTaskSync = null!;
        protected QueryList<QrTaskSyncCustApplianceRoot> qrTaskSyncCustApplianceRoot = null!;

        /// <summary>
        /// Filled only from a sub-request that is added in full mode, after the partial-mode return
        /// in AddSubQueries.
        /// </summary>
        protected QueryList<QrSplittedBrotherIds> qrSplittedBrotherIds = null!;
        // new content
        protected QueryList<QrTaskContact> qrContacts = null!;
        protected QueryList<QrTaskPosition> qrPositions = null!;
        /// <summary>
        /// The only list field declared nullable, yet it is also initialised with null!;
        /// ParseResult assigns it like every other list.
        /// </summary>
        protected QueryList<QrTaskRegionalContact>? qrRegionalContacts = null!;
        protected QueryList<QrTaskAttachment> qrTaskAttachment = null!;
        protected QueryList<QrTaskCustomerApplianceAttachment> qrTaskCustApplianceAttachment = null!;
        protected QueryList<QrTaskCustomerLocationAttachment> qrTaskCustLocAttachment = null!;
        protected QueryList<QrTaskCustomerAttachment> qrTaskCustAttachment = null!;
        protected QueryList<QrTaskOnDemandDocs> qrOnDemandDocs = null!;
        protected QueryList<QrTaskVisit> qrVisits = null!;
        protected QueryList<QrUsedMaterial> qrUsedMaterials = null!;
        protected QueryList<QrReturnedMaterial> qrReturnedMaterials = null!;
        protected QueryList<QrTimeConstraint> qrTimeConstraints = null!;
        protected QueryList<QrTaskTypeParam> qrQrTaskTypeParams = null!;
        protected QueryList<QrPastTimeInfo> qrPastTimeInfos = null!;
        protected QueryList<QrTaskPastVisit> qrQrTaskPastVisits = null!;
        protected QueryList<QrTaskReportTemplate> qrTaskReportTemplates = null!;
        protected QueryList<QrTaskReportContact> qrTaskReportContact = null!;
        protected QueryList<QrFulfilledReport> qrFulfilledReports = null!;
        protected QueryList<QrFulfilledEntries> qrFulfilledEntries = null!;
        protected QueryList<QrFulfilledTaskAttachments> qrFulfilledTaskAttachments = null!;
        protected QueryList<QrTaskDeliveryNote> qrTaskDeliveryNotes = null!;
        protected QueryList<QrTaskDeliveryNoteLine> qrTaskDeliveryNoteLines = null!;
        protected QueryList<QrTaskMaterialDemand> qrTaskMaterialDemands = null!;
        protected QueryList<QrTaskMaterialDemandLine> qrTaskMaterialDemandLines = null!;
        protected QueryList<QrTaskRequiredMaterial> qrTaskRequiredMaterials = null!;
        protected QueryList<QrTaskRequiredMaterialAttachment> qrTaskRequiredMaterialsAttachment = null!;
        protected QueryList<QrTaskRequiredService> qrTaskRequiredServices = null!;
        protected QueryList<QrTaskRequiredInstrument> qrTaskRequiredInstruments = null!;

        /// <summary>
        /// A plain list of the notice interface instead of a QueryList, because it is filled
        /// through the virtual GetTaskNoticeQryList and materialised with ToList.
        /// </summary>
        protected List<ITaskNotice> qrTaskNotices = null!;
        protected QueryList<QrTaskNoticeAttachs> qrTaskNoticeAttachs = null!;
        protected QueryList<QrTaskCustomer> qrTaskCustomer = null!;
        protected QueryList<QrTaskCustomerAppliance> qrTaskCustomerAppliances = null!;

        protected QueryList<QrTaskSubStatusFsm> qrTaskSubStatusFsm = null!;

        protected QueryList<QrTaskCustomerApplianceContract> qrTaskApplianceContracts = null!;
        protected QueryList<QrTaskCustomerApplianceContractMaintItem> qrTaskApplianceContractMaintItems = null!;
        protected QueryList<QrTaskApplianceHistory> qrTaskApplianceHistory = null!;

        protected QueryList<QrTaskMaterialMaster> qrTaskMaterialMaster = null!;

        protected QueryList<QrTaskTypeQueryList> qrTaskTypeQueryList = null!;
        protected QueryList<QrTaskInvoicePositions> qrTaskInvoicePositions = null!;

        protected QueryList<QrTaskForms> qrTaskForms = null!;
        /// <summary>
        /// Project forms grouped by MASTER_ID, so all forms of one master id come from a single key
        /// lookup.
        /// </summary>
        protected ILookup<int, QrProjectForms> qrProjectFormsLkp = null!;

        protected QueryList<QrTaskAlloweddService> qrTaskAllowedServicesIds = null!;
        /// <summary>
        /// Booking time-slot types grouped by master_id; a key with no rows gives an empty
        /// sequence, not an exception.
        /// </summary>
        protected ILookup<int, QrAppBookingTimeSlotTypes> qrAppBookingTimeSlotTypes = null!;

        /// <summary>
        /// Adds one sub-request per detail list to mqr, and ParseResult reads them back later by
        /// the same types. partial cuts the set down to the first six requests.
        /// parameters.TaskWorkId filters the fulfilled-report requests, and
        /// parameters.LoadReportEntries decides whether report entries are requested. Two grant
        /// checks and two stored sync dates shape the rest.
        /// </summary>
        protected virtual void AddSubQueries(MultipleQueryRequest mqr, bool partial, TaskSyncParameters parameters)
        {
            // The task rows themselves come first and are added in both modes, as are the five
            // requests up to the partial check.
            mqr.AddSubRequest<QrTaskSync>(QrTaskSync.GetQueryRequest());

            mqr.AddSubRequest<QrTimeConstraint>(QrTimeConstraint.GetQueryRequest());
            mqr.AddSubRequest<QrTaskTypeParam>(QrTaskTypeParam.GetQueryRequest());

            mqr.AddSubRequest<QrTaskContact>(QrTaskContact.GetQueryRequest());
            mqr.AddSubRequest<QrTaskRequiredInstrument>(QrTaskRequiredInstrument.GetQueryRequest());

            // The returned materials of every task held, partial ones too: a task's returned
            // materials are sent when it leaves work, and they wait for a packaging box
            // (PackageboxManager) from the task's returned-material history.
            mqr.AddSubRequest<QrReturnedMaterial>(QrReturnedMaterial.GetQueryRequest());

            // Partial (without bundle), project task sync not used so return.
            if (partial)
            {
                // In partial mode only task rows, time constraints, type parameters, contacts,
                // required instruments and returned materials are requested; every later
                // sub-request is skipped, so the fields filled from them in ParseResult hold
                // whatever GetQueryList returns for a request that was never added.
                return;
            }

            // From here on, requests are added only in full mode.
            mqr.AddSubRequest<QrTaskSyncCustApplianceRoot>(QrTaskSyncCustApplianceRoot.GetQueryRequest());

            mqr.AddSubRequest<QrSplittedBrotherIds>(QrSplittedBrotherIds.GetQueryRequest());

            mqr.AddSubRequest<QrTaskPosition>(QrTaskPosition.GetQueryRequest());
            mqr.AddSubRequest<QrTaskRegionalContact>(QrTaskRegionalContact.GetQueryRequest());

            mqr.AddSubRequest<QrTaskAttachment>(QrTaskAttachment.GetQueryRequest());
            mqr.AddSubRequest<QrTaskCustomer>(QrTaskCustomer.GetQueryRequest());
            mqr.AddSubRequest<QrTaskCustomerAttachment>(QrTaskCustomerAttachment.GetQueryRequest());

            mqr.AddSubRequest<QrTaskCustomerApplianceAttachment>(QrTaskCustomerApplianceAttachment.GetQueryRequest());
            mqr.AddSubRequest<QrTaskCustomerLocationAttachment>(QrTaskCustomerLocationAttachment.GetQueryRequest());

            mqr.AddSubRequest<QrTaskOnDemandDocs>(QrTaskOnDemandDocs.GetQueryRequest());

            mqr.AddSubRequest<QrTaskVisit>(QrTaskVisit.GetQueryRequest());

            mqr.AddSubRequest<QrUsedMaterial>(QrUsedMaterial.GetQueryRequest());

            mqr.AddSubRequest<QrPastTimeInfo>(QrPastTimeInfo.GetQueryRequest());
            mqr.AddSubRequest<QrTaskPastVisit>(QrTaskPastVisit.GetQueryRequest());

            var taskReportTemplateQueryRequest = QrTaskReportTemplate.GetQueryRequest();
            // The flag is switched on for this request and for the customer-appliance request
            // only; every other sub-request keeps the default from its GetQueryRequest.
            taskReportTemplateQueryRequest.GenerateIDParameter = true;
            mqr.AddSubRequest<QrTaskReportTemplate>(taskReportTemplateQueryRequest);
            mqr.AddSubRequest<QrTaskReportContact>(QrTaskReportContact.GetQueryRequest());
            // This request, the optional entries request and the fulfilled-attachments request are
            // the three that take parameters.TaskWorkId.
            mqr.AddSubRequest<QrFulfilledReport>(QrFulfilledReport.GetQueryRequest(parameters.TaskWorkId));

            // When LoadReportEntries is false no entries request is added, so qrFulfilledEntries
            // gets whatever GetQueryList returns for an absent request.
            if (parameters.LoadReportEntries)
            {
                mqr.AddSubRequest<QrFulfilledEntries>(QrFulfilledEntries.GetQueryRequest(parameters.TaskWorkId));
            }

            mqr.AddSubRequest<QrFulfilledTaskAttachments>(QrFulfilledTaskAttachments.GetQueryRequest(parameters.TaskWorkId));

            mqr.AddSubRequest<QrTaskDeliveryNote>(QrTaskDeliveryNote.GetQueryRequest());
            mqr.AddSubRequest<QrTaskDeliveryNoteLine>(QrTaskDeliveryNoteLine.GetQueryRequest());

            mqr.AddSubRequest<QrTaskMaterialDemand>(QrTaskMaterialDemand.GetQueryRequest());
            mqr.AddSubRequest<QrTaskMaterialDemandLine>(QrTaskMaterialDemandLine.GetQueryRequest());

            mqr.AddSubRequest<QrTaskRequiredMaterial>(QrTaskRequiredMaterial.GetQueryRequest());
            mqr.AddSubRequest<QrTaskRequiredMaterialAttachment>(QrTaskRequiredMaterialAttachment.GetQueryRequest());
            mqr.AddSubRequest<QrTaskRequiredService>(QrTaskRequiredService.GetQueryRequest());

            // Goes through a virtual hook that must stay paired with GetTaskNoticeQryList: the
            // type added here is the type read back there.
            AddTaskNoticeSubReq(mqr);

            mqr.AddSubRequest<QrTaskNoticeAttachs>(QrTaskNoticeAttachs.GetQueryRequest());

            var caRequest = QrTaskCustomerAppliance.GetQueryRequest();
            caRequest.GenerateIDParameter = true;
            mqr.AddSubRequest<QrTaskCustomerAppliance>(caRequest);

            mqr.AddSubRequest<QrTaskSubStatusFsm>(QrTaskSubStatusFsm.GetQueryRequest());

            mqr.AddSubRequest<QrTaskCustomerApplianceContract>(QrTaskCustomerApplianceContract.GetQueryRequest());
            mqr.AddSubRequest<QrTaskCustomerApplianceContractMaintItem>(QrTaskCustomerApplianceContractMaintItem.GetQueryRequest());
            mqr.AddSubRequest<QrTaskApplianceHistory>(QrTaskApplianceHistory.GetQueryRequest());

            // The material-master request is built with a fixed argument of 0.
            mqr.AddSubRequest<QrTaskMaterialMaster>(QrTaskMaterialMaster.GetQueryRequest(0));
            // Status propagation and father transitions are requested with the date the
            // SynchronizationManager holds for each string key; each key is read afresh on every
            // call.
            var statuspropagationdate = MLApplication.MLInstance.MOTModel.SynchronizationManager.GetSynchronizationDate("TBTaskStatusPropagation");
            mqr.AddSubRequest<QrTaskStatusPropagation>(QrTaskStatusPropagation.GetQueryRequest(statuspropagationdate));
            var fatherTransDate = MLApplication.MLInstance.MOTModel.SynchronizationManager.GetSynchronizationDate("TBTASKFATHERTRANS");
            mqr.AddSubRequest<QrTaskFatherTrans>(QrTaskFatherTrans.GetQueryRequest(fatherTransDate));

            mqr.AddSubRequest<QrTaskTypeQueryList>(QrTaskTypeQueryList.GetQueryRequest());
            // Invoice positions are requested only with the SHOW_TASK_INVOICE_POSITIONS grant;
            // without it, qrTaskInvoicePositions gets the result for an absent request.
            if (MLApplication.MLInstance.UserGrants.CanSHOW_TASK_INVOICE_POSITIONS())
            {
                mqr.AddSubRequest<QrTaskInvoicePositions>(QrTaskInvoicePositions.GetQueryRequest());
            }

            mqr.AddSubRequest<QrTaskForms>(QrTaskForms.GetQueryRequest());
            mqr.AddSubRequest<QrTaskAlloweddService>(QrTaskAlloweddService.GetQueryRequest());
            mqr.AddSubRequest<QrAppBookingTimeSlotTypes>(QrAppBookingTimeSlotTypes.GetQueryRequest());
            mqr.AddSubRequest<QrProjectForms>(QrProjectForms.GetQueryRequest());
        }

        /// <summary>
        /// Default notice request; an override must add the type its matching GetTaskNoticeQryList
        /// reads.
        /// </summary>
        protected virtual void AddTaskNoticeSubReq(MultipleQueryRequest mqr)
        {
            mqr.AddSubRequest<QrTaskNotice>(QrTaskNotice.GetQueryRequest());
        }
        /// <summary>
        /// Empty hook with the same no-op shape as DestroyTaskBuilder.
        /// </summary>
        protected virtual void InitTaskBuilder() { }


        protected virtual void DestroyTaskBuilder() { }

        /// <summary>
        /// Copies each sub-request result of mqr into its field. It reads every type AddSubQueries
        /// can add, including those skipped in partial mode or by a grant check. Two results are
        /// regrouped into lookups, and the notices go through a virtual hook.
        /// </summary>
        protected virtual void ParseResult(MultipleQueryRequest mqr)
        {
            qrContacts = mqr.GetQueryList<QrTaskContact>();
            qrPositions = mqr.GetQueryList<QrTaskPosition>();
            qrRegionalContacts = mqr.GetQueryList<QrTaskRegionalContact>();
            qrTaskAttachment = mqr.GetQueryList<QrTaskAttachment>();
            qrTaskCustomer = mqr.GetQueryList<QrTaskCustomer>();
            qrTaskCustAttachment = mqr.GetQueryList<QrTaskCustomerAttachment>();
            qrTaskCustApplianceAttachment = mqr.GetQueryList<QrTaskCustomerApplianceAttachment>();
            qrTaskCustLocAttachment = mqr.GetQueryList<QrTaskCustomerLocationAttachment>();
            qrOnDemandDocs = mqr.GetQueryList<QrTaskOnDemandDocs>();
            qrVisits = mqr.GetQueryList<QrTaskVisit>();
            qrUsedMaterials = mqr.GetQueryList<QrUsedMaterial>();
            qrReturnedMaterials = mqr.GetQueryList<QrReturnedMaterial>();


            qrTimeConstraints = mqr.GetQueryList<QrTimeConstraint>();
            qrQrTaskTypeParams = mqr.GetQueryList<QrTaskTypeParam>();
            qrPastTimeInfos = mqr.GetQueryList<QrPastTimeInfo>();
            qrQrTaskPastVisits = mqr.GetQueryList<QrTaskPastVisit>();

            qrTaskReportTemplates = mqr.GetQueryList<QrTaskReportTemplate>();
            qrTaskReportContact = mqr.GetQueryList<QrTaskReportContact>();

            qrFulfilledReports = mqr.GetQueryList<QrFulfilledReport>();
            qrFulfilledEntries = mqr.GetQueryList<QrFulfilledEntries>();

            qrFulfilledTaskAttachments = mqr.GetQueryList<QrFulfilledTaskAttachments>();

            qrTaskDeliveryNotes = mqr.GetQueryList<QrTaskDeliveryNote>();
            qrTaskDeliveryNoteLines = mqr.GetQueryList<QrTaskDeliveryNoteLine>();

            qrTaskMaterialDemands = mqr.GetQueryList<QrTaskMaterialDemand>();
            qrTaskMaterialDemandLines = mqr.GetQueryList<QrTaskMaterialDemandLine>();
            qrTaskRequiredMaterials = mqr.GetQueryList<QrTaskRequiredMaterial>();
            qrTaskRequiredMaterialsAttachment = mqr.GetQueryList<QrTaskRequiredMaterialAttachment>();
            qrTaskRequiredServices = mqr.GetQueryList<QrTaskRequiredService>();
            qrTaskRequiredInstruments = mqr.GetQueryList<QrTaskRequiredInstrument>();

            // ToList materialises the notice sequence once, so later uses of the field don't
            // re-enumerate the hook's result.
            qrTaskNotices = GetTaskNoticeQryList(mqr).ToList();
            qrTaskNoticeAttachs = mqr.GetQueryList<QrTaskNoticeAttachs>();

            qrTaskCustomerAppliances = mqr.GetQueryList<QrTaskCustomerAppliance>();
            qrTaskSubStatusFsm = mqr.GetQueryList<QrTaskSubStatusFsm>();

            qrTaskApplianceContracts = mqr.GetQueryList<QrTaskCustomerApplianceContract>();
            qrTaskApplianceContractMaintItems = mqr.GetQueryList<QrTaskCustomerApplianceContractMaintItem>();
            qrTaskApplianceHistory = mqr.GetQueryList<QrTaskApplianceHistory>();

            qrTaskMaterialMaster = mqr.GetQueryList<QrTaskMaterialMaster>();
            qrTaskSync = mqr.GetQueryList<QrTaskSync>();
            qrTaskSyncCustApplianceRoot = mqr.GetQueryList<QrTaskSyncCustApplianceRoot>();

            qrTaskTypeQueryList = mqr.GetQueryList<QrTaskTypeQueryList>();
            qrSplittedBrotherIds = mqr.GetQueryList<QrSplittedBrotherIds>();

            qrTaskInvoicePositions = mqr.GetQueryList<QrTaskInvoicePositions>();

            qrTaskForms = mqr.GetQueryList<QrTaskForms>();
            qrTaskAllowedServicesIds = mqr.GetQueryList<QrTaskAlloweddService>();
            // ToLookup groups by master_id: if two slot-type rows carry master_id 7, both are
            // found under key 7, and a key without rows yields an empty sequence.
            qrAppBookingTimeSlotTypes = mqr.GetQueryList<QrAppBookingTimeSlotTypes>().ToLookup(t => t.master_id);
            qrProjectFormsLkp = mqr.GetQueryList<QrProjectForms>().ToLookup(t => t.MASTER_ID);

        }

        /// <summary>
        /// Default reader for notices, matching AddTaskNoticeSubReq; the result is returned as
        /// ITaskNotice items.
        /// </summary>
        protected virtual IEnumerable<ITaskNotice> GetTaskNoticeQryList(MultipleQueryRequest mqr)
        {
            return mqr.GetQueryList<QrTaskNotice>();
        }

        /// <summary>
        /// Returns null instead of a request when IsNullOrEmpty reports the id array empty, so
        /// callers must handle a null request.
        /// </summary>
        protected QueryRequest? MasterRequestFull(int[] taskIds)
        {
            if (taskIds.IsNullOrEmpty())
                return null;

            return QrGetTasksByIds.GetQueryRequest(taskIds);
        }

        /// <summary>
        /// Each of the five mode predicates here returns true only for partialMode; they are
        /// virtual, so each task-list type can be switched to other modes on its own.
        /// </summary>
        protected virtual bool _workbasketSyncMode(SyncMode syncMode)
        {
            return syncMode == SyncMode.partialMode;
        }

        protected virtual bool _scheduledSyncMode(SyncMode syncMode)
        {
            return syncMode == SyncMode.partialMode;
        }

        protected virtual bool _projectSyncMode(SyncMode syncMode)
        {
            return syncMode == SyncMode.partialMode;
        }

        protected virtual bool _closeSyncMode(SyncMode syncMode)
        {
            return syncMode == SyncMode.partialMode;
        }

        protected virtual bool _scheduleNHPSyncMode(SyncMode syncMode)
        {
            return syncMode == SyncMode.partialMode;
        }

        /// <summary>
        /// Builds the set of task-list codes to sync. A code is added only when both its grant and
        /// its mode predicate hold. With partialMode plus the workbasket and task-list grants, the
        /// set is {20, 30}. With any other mode, every predicate in this class returns false and
        /// the set is empty.
        /// </summary>
        public virtual Set<int> CalculateTaskListSyncType(SyncMode syncMode) //calculate the synctype of tasklist based on user grants
        {
            Set<int> ret = new Set<int>();

            if (MLApplication.MLInstance.UserGrants.CanWORKBASKET_ENABLED() && _workbasketSyncMode(syncMode)) // FOR PARTIAL ONLY!!
                ret.Add(20);

            if (MLApplication.MLInstance.UserGrants.CanPROJECT_TASK_LIST() && _projectSyncMode(syncMode)) //----> TASK ISN'T a workbasket!!!!
                ret.Add(50);

            if (MLApplication.MLInstance.UserGrants.CanMANAGE_CLOSE_TASK_LIST_ENABLED() && _closeSyncMode(syncMode))
                ret.Add(40);

            if (MLApplication.MLInstance.UserGrants.CanTASKLIST_ENABLED() && _scheduledSyncMode(syncMode))
                ret.Add(30);

            if (MLApplication.MLInstance.UserGrants.CanNHOURSTASKLIST_ENABLED() && _scheduleNHPSyncMode(syncMode))
                ret.Add(35);

            return ret;
        }

        /// <summary>
        /// Virtual entry point for the master query; by default it delegates straight to
        /// CreateSyncSetQueryRequest.
        /// </summary>
        protected virtual QueryRequest MasterRequest(SyncSetQryParams syncParams)
        {
            return CreateSyncSetQueryRequest(syncParams);
        }

        /// <summary>
        /// Maps the code set onto five 1/0 flags in the order 30, 35, 20, 50, 40, and adds a 1/0
        /// flag from the INCLUDE_PREASSIGNED_TASKS grant. For the set {20, 30}, the flags are 1, 0,
        /// 1, 0, 0. The leading 0 is passed unchanged.
        /// </summary>
        protected virtual QueryRequest CreateSyncSetQueryRequest(SyncSetQryParams qrSyncParams)
        {
            int includePreassignedTasks = MLApplication.MLInstance.UserGrants.CanINCLUDE_PREASSIGNED_TASKS() ? 1 : 0;

            return QrTaskSyncSet.GetQueryRequest(0,
                qrSyncParams.SyncSet.Contains(30) ? 1 : 0, // task lists
                qrSyncParams.SyncSet.Contains(35) ? 1 : 0, // nhours task lists
                qrSyncParams.SyncSet.Contains(20) ? 1 : 0, // workbasket
                qrSyncParams.SyncSet.Contains(50) ? 1 : 0, // project
                qrSyncParams.SyncSet.Contains(40) ? 1 : 0, // close
                qrSyncParams.IsTaskIdsPolicyEnabled, // max tasks for nbac
                qrSyncParams.IsExcludingMode, // exclude mode
                qrSyncParams.GetTaskIDs(), // work basket or forced sync tasks..
                includePreassignedTasks
                );
        }

        /// <summary>
        /// Walks only the non-partial entries of currentStatus, with a null list treated as empty.
        /// It collects the id of each entry whose TaskListSyncType is in syncSet. For a father task
        /// found in the task model, it also adds the ids of its children. No deduplication is done:
        /// a child that is itself a matching entry appears twice.
        /// </summary>
        public List<int> JumpedFromPartialToFullTaskIds(List<MTaskSyncRequestObject> currentStatus, Set<int> syncSet)
        {
            List<int> jumpedTaskIds = new List<int>();

            foreach (var existingTask in currentStatus.OrEmptyIfNull().Where(sr => !sr.Partial))
            {
                if (syncSet.Contains(existingTask.TaskListSyncType))
                {
                    jumpedTaskIds.Add(existingTask.Id);

                    MTask? task = MLApplication.MLInstance.MOTModel.TaskModel.FindTaskById(existingTask.Id);
                    // A task missing from the model, a non-father or a null child list adds
                    // nothing beyond the entry's own id.
                    if (task != null && task.IsFather && task.Children != null)
                    {
                        jumpedTaskIds.AddRange(task.Children.Select(x => x.Id));
                    }
                }
            }

            return jumpedTaskIds;
        }
    }
}
