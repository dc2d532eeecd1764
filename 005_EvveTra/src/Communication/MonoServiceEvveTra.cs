using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Report;
using MOT.Communication.Datatypes.Taskstatus;
using System;
using System.Collections.Generic;
using System.Threading;
using MOT.Communication;
using MOT.Communication.Datatypes.Task;
using EvveTra.Communication;
using EvveTra.Communication.Datatypes;
using EvveTra.Communication.Datatypes.Cashbook;
using EvveTra.Communication.Datatypes.MeasureDevice;
using EvveTra.Communication.Datatypes.Report;
using EvveTra.Communication.Datatypes.Task;
using EvveTra.Communication.Datatypes.Task.OfferP2C;
using EvveTra.Communication.Datatypes.Warehousing;

namespace EvveTra.Communication
{
    /// <summary>
    /// Service facade that maps each remote command of the back-end onto a CommunicationManager
    /// call. Every call here passes 60 as its timeout argument, so a change to one timeout should
    /// be weighed against the rest.
    /// </summary>
    public class MonoServiceEvveTra : MonoService
    {
        /// <summary>
        /// Holds the most recently constructed instance, so creating a second service silently
        /// replaces the one other code reaches through this property.
        /// </summary>
        public static MonoServiceEvveTra EvveTraInstance { get; private set; }
             
        public MonoServiceEvveTra(CommunicationManager commMgr)
            : base(commMgr)
        {
            // Assigned only after the base constructor has run, so the instance is never published
            // before CommMgr is set up by the base class.
            EvveTraInstance = this;
        }

        /// <summary>
        /// Executes the remote command acceptP2COffer().
        /// </summary>

        public virtual MP2COfferDocument AcceptP2COffer(MP2COfferCreationRequest request)
        {
            // Accepting an offer takes the same creation request type as CreateOfferP2C and
            // returns the same document type; the two differ only in the command name sent.
            return CommMgr.ExecRpcSynch<MP2COfferDocument>("acceptP2COffer", 60, false, false, request);
        }

        /// <summary>
        ///  Executes the remote command applianceHistoryRetrieve().
        /// Use THandler.Result to retrieve the result value inside thandler.
        /// </summary>
  
        public virtual void ApplianceHistoryRetrieve<THandler> (
                 THandler handler,
                 MApplianceHistoryInfoReq request
         )
                where THandler : MOT.Communication.IAsyncResultHandler<MApplianceHistoryInfoRes>, new()
         {
            // The boolean right after the command name is false here, while the calls that change
            // server data (appliance change, reports, contacts, attachments) pass true; keep that
            // split when adding commands.
            CommMgr.ExecRpcAsynch<MApplianceHistoryInfoRes>("applianceHistoryRetrieve", false, handler, 60, false, request);
         }

        /// <summary>
        ///  Executes the remote command availabilityCheck().
        /// Use THandler.Result to retrieve the result value inside thandler.
        /// </summary>
  
        public virtual void AvailabilityCheck<THandler> (
                 THandler handler,
                 MAvailabilityMatListRequest request
         )
                where THandler : MOT.Communication.IAsyncResultHandler<MAvailabilityMatListResponse>, new()
         {
            CommMgr.ExecRpcAsynch<MAvailabilityMatListResponse>("availabilityCheck", false, handler, 60, false, request);
         }

        /// <summary>
        ///  Executes the remote command changeApplianceModelAndSerial().
        /// Use THandler.Result to retrieve the result value inside thandler.
        /// </summary>
  
        public virtual void ChangeApplianceModelAndSerial<THandler> (
                 THandler handler,
                 MChangeApplianceInfoRequest appInfo
         )
                where THandler : MOT.Communication.IAsyncResultHandler<MChangeApplianceInfoResponse>, new()
         {
            // Passes true in the second argument, like the other calls that modify task or
            // appliance data.
            CommMgr.ExecRpcAsynch<MChangeApplianceInfoResponse>("changeApplianceModelAndSerial", true, handler, 60, false, appInfo);
         }

        /// <summary>
        /// Executes the remote command createOfferP2C().
        /// </summary>

        public virtual MP2COfferDocument CreateOfferP2C(MP2COfferCreationRequest request)
        {
            return CommMgr.ExecRpcSynch<MP2COfferDocument>("createOfferP2C", 60, false, false, request);
        }

        /// <summary>
        ///  Executes the remote command createPreorderingMaterial().
        /// Use THandler.Result to retrieve the result value inside thandler.
        /// </summary>
  
        public virtual void CreatePreorderingMaterial<THandler> (
                 THandler handler,
                 MPreorderingMaterials request
         )
                where THandler : MOT.Communication.IAsyncResultHandler<object>, new()
         {
            // The result type is object because the handler gets no meaningful payload back, only
            // completion or failure.
            CommMgr.ExecRpcAsynch<object>("createPreorderingMaterial", true, handler, 60, false, request);
         }

        /// <summary>
        /// Executes the remote command earlyAcknowledgeTask().
        /// </summary>
        public virtual AcknowledgeTaskResult EarlyAcknowledgeTask(int taskId, DateTime? motTime)
        {
            // motTime is nullable and is forwarded as is, so a null time is sent to the server
            // rather than replaced locally.
            return CommMgr.ExecRpcSynch<AcknowledgeTaskResult>("earlyAcknowledgeTask", 60, false, false, taskId, motTime);
        }

        /// <summary>
        /// Executes the remote command earlyActivateTask().
        /// </summary>
        public virtual void EarlyActivateTask(int taskId)
        {
            // The untyped ExecRpcSynch overload is used because the command returns nothing; any
            // reply value is discarded.
            CommMgr.ExecRpcSynch("earlyActivateTask", 60, false, false, taskId );
        }

        /// <summary>
        /// Executes the remote command getAllCashBookEntries().
        /// </summary>
        public virtual MGetAllCashBookEntriesResponse GetAllCashBookEntries(CancellationToken? ct, MGetAllCashBookEntriesRequest request)
        {
            // The cancellable variants take a nullable token; passing null means the call cannot
            // be cancelled from the caller's side.
            return CommMgr.ExecCancellableRpcSynch<MGetAllCashBookEntriesResponse>( "getAllCashBookEntries", ct, 60, false, false, request );
        }

        /// <summary>
        /// Executes the remote command getCashBookHistory().
        /// </summary>
        public virtual MGetCashBookHistoryResponse GetCashBookHistory(CancellationToken? ct)
        {
            return CommMgr.ExecCancellableRpcSynch<MGetCashBookHistoryResponse>( "getCashBookHistory", ct, 60, false, false );
        }

        /// <summary>
        /// Executes the remote command getInvetoryOnOtherVan().
        /// </summary>
        public virtual List<MInventoryOtherVansSearchResult> GetInvetoryOnOtherVan(CancellationToken? ct, int materialId)
        {
            // The command name keeps the server's spelling "Invetory"; correcting it here would
            // send a command the server does not know.
            return CommMgr.ExecCancellableRpcSynch<List<MInventoryOtherVansSearchResult>>( "getInvetoryOnOtherVan", ct, 60, false, false, materialId );
        }

        /// <summary>
        /// Executes the remote command getLinkList().
        /// </summary>
        public virtual MWCLinkListResponse GetLinkList()
        {
            return CommMgr.ExecRpcSynch<MWCLinkListResponse>("getLinkList", 60, false, false );
        }

        /// <summary>
        /// Executes the remote command getNewCashBookEntries().
        /// </summary>
        public virtual MNewCashBookEntriesResult GetNewCashBookEntries(CancellationToken? ct)
        {
            return CommMgr.ExecCancellableRpcSynch<MNewCashBookEntriesResult>( "getNewCashBookEntries", ct, 60, false, false );
        }

        /// <summary>
        /// Executes the remote command getPlanningAppointmentsForSpecialisedSE().
        /// </summary>
        public virtual List<MAppointmentSlot> GetPlanningAppointmentsForSpecialisedSE(int taskId, DateTime? start, DateTime? end, int slotType)
        {
            // slotType is sent as a raw int; its meaning is defined by the server.
            return CommMgr.ExecRpcSynch<List<MAppointmentSlot>>("getPlanningAppointmentsForSpecialisedSE", 60, false, false, taskId, start, end, slotType);
        }

        /// <summary>
        /// Executes the remote command getReportsReady().
        /// </summary>
        public virtual MWCTasksReportReady GetReportsReady(List<Int64?> reportIds)
        {
            // Report ids are nullable longs, so null entries in the list are sent across as they
            // are.
            return CommMgr.ExecRpcSynch<MWCTasksReportReady>("getReportsReady", 60, false, false, reportIds);
        }

        /// <summary>
        ///  Executes the remote command getReturnedMaterialDocument().
        /// Use THandler.Result to retrieve the result value inside thandler.
        /// </summary>
  
        public virtual void GetReturnedMaterialDocument<THandler> (
                 THandler handler,
                 MWCReturnMaterialRequest request
         )
                where THandler : MOT.Communication.IAsyncResultHandler<MWCReturnMaterialResponse>, new()
         {
            CommMgr.ExecRpcAsynch<MWCReturnMaterialResponse>("getReturnedMaterialDocument", false, handler, 60, false, request);
         }

        /// <summary>
        /// Executes the remote command getWorkActivities().
        /// </summary>
        public virtual List<MWCWorkActivity> GetWorkActivities(CancellationToken? ct)
        {
            return CommMgr.ExecCancellableRpcSynch<List<MWCWorkActivity>>("getWorkActivities", ct, 60, false, false );
        }

        /// <summary>
        /// Executes the remote command machineBlockedUpdate().
        /// </summary>
        public virtual void MachineBlockedUpdate(int taskId, bool blocked)
        {
            CommMgr.ExecRpcSynch("machineBlockedUpdate", 60, false, false, taskId, blocked );
        }

        /// <summary>
        ///  Executes the remote command priceSparesCheck().
        /// Use THandler.Result to retrieve the result value inside thandler.
        /// </summary>
  
        public virtual void PriceSparesCheck<THandler> (
                 THandler handler,
                 MAvailabilityMatListRequest request
         )
                where THandler : MOT.Communication.IAsyncResultHandler<MAvailabilityMatListResponse>, new()
         {
            CommMgr.ExecRpcAsynch<MAvailabilityMatListResponse>("priceSparesCheck", false, handler, 60, false, request);
         }

        /// <summary>
        /// Executes the remote command rejectOfferP2C().
        /// </summary>

        public virtual void RejectOfferP2C(MP2CRejectOfferRequest request)
        {
            CommMgr.ExecRpcSynch("rejectOfferP2C", 60, false, false, request );
        }

        /// <summary>
        /// Executes the remote command resetTask().
        /// </summary>

        public virtual void ResetTask(MWCResetTaskRequest request)
        {
            CommMgr.ExecRpcSynch("resetTask", 60, false, false, request );
        }

        /// <summary>
        /// Executes the remote command resumeReportCheck().
        /// </summary>
        public virtual void ResumeReportCheck<THandler >(THandler handler, MResumeReportCheckReq request)
            where THandler : MOT.Communication.IAsyncResultHandler<MResumeReportCheckRes>, new()
        {
            CommMgr.ExecRpcAsynch<MResumeReportCheckRes>("resumeReportCheck", false, handler, 60, false, request);
        }

        /// <summary>
        /// Executes the remote command retrieveMaterialListRelatedToTaskInVanStock().
        /// </summary>
        public virtual List<MWCSNASpareEntry> RetrieveMaterialListRelatedToTaskInVanStock(CancellationToken? ct, long vanId)
        {
            // vanId is a long, unlike the int task ids used elsewhere, and must match the server's
            // parameter type.
            return CommMgr.ExecCancellableRpcSynch<List<MWCSNASpareEntry>>( "retrieveMaterialListRelatedToTaskInVanStock", ct, 60, false, false, vanId );
        }

        /// <summary>
        /// Executes the remote command retrieveMatrixInformation().
        /// </summary>
        public virtual MWCMeasureMatrixInfo RetrieveMatrixInformation(String appliance12NC)
        {
            return CommMgr.ExecRpcSynch<MWCMeasureMatrixInfo>("retrieveMatrixInformation", 60, false, false, appliance12NC );
        }

        /// <summary>
        /// Executes the remote command retrieveOfferP2CDocument().
        /// </summary>

        public virtual MP2COfferDocument RetrieveOfferP2CDocument(int taskId)
        {
            return CommMgr.ExecRpcSynch<MP2COfferDocument>("retrieveOfferP2CDocument", 60, false, false, taskId );
        }

        /// <summary>
        /// Executes the remote command retrievePDFforReport().
        /// </summary>
        public virtual MAttachment RetrievePDFforReport(int taskId, int reportType)
        {
            return CommMgr.ExecRpcSynch<MAttachment>("retrievePDFforReport", 60, false, false, taskId, reportType);
        }

        /// <summary>
        /// Executes the remote command retrievePDFforTaskReport().
        /// </summary>
        public virtual MWCPrintableReport RetrievePDFforTaskReport(CancellationToken? ct, int taskId, int reportId)
        {
            return CommMgr.ExecCancellableRpcSynch<MWCPrintableReport>( "retrievePDFforTaskReport", ct, 60, false, false, taskId, reportId );
        }

        /// <summary>
        /// Executes the remote command retrieveReturnedMaterialList().
        /// </summary>

        public virtual MWCReturnMaterialResponse RetrieveReturnedMaterialList(MWCReturnMaterialRequest request)
        {
            return CommMgr.ExecRpcSynch<MWCReturnMaterialResponse>("retrieveReturnedMaterialList", 60, false, false, request );
        }

        /// <summary>
        /// Executes the remote command retrieveSERegionTaskList().
        /// </summary>
        public virtual MTaskListDocResponse RetrieveSERegionTaskList(CancellationToken? ct, MTaskListDocRequest request)
        {
            return CommMgr.ExecCancellableRpcSynch<MTaskListDocResponse>( "retrieveSERegionTaskList", ct, 60, false, false, request );
        }

        /// <summary>
        /// Executes the remote command retrieveSETaskList().
        /// </summary>
        public virtual MTaskListDocResponse RetrieveSETaskList(CancellationToken? ct, MTaskListDocRequest request)
        {
            return CommMgr.ExecCancellableRpcSynch<MTaskListDocResponse>( "retrieveSETaskList", ct, 60, false, false, request );
        }

        /// <summary>
        /// Executes the remote command retrieveSNAListDocument().
        /// </summary>

        public virtual MGetSNAListDocumentResponse RetrieveSNAListDocument(CancellationToken? ct, MGetSNAListDocumentRequest request)
        {
            return CommMgr.ExecCancellableRpcSynch<MGetSNAListDocumentResponse>( "retrieveSNAListDocument", ct, 60, false, false, request );
        }

        /// <summary>
        /// Executes the remote command retriveAccountContact().
        /// </summary>
        public virtual List<MWCTaskContact> RetriveAccountContact(CancellationToken? cancellationToken = null, DateTime? motTime = null)
        {
            // "retrive" is the server's command spelling and has to stay exactly as written.
            return CommMgr.ExecCancellableRpcSynch<List<MWCTaskContact>>( "retriveAccountContact", cancellationToken, 60, false, false, motTime );
        }

        /// <summary>
        /// Executes the remote command retriveMeasurements().
        /// </summary>
        public virtual List<MWCMeasurementInfo> RetriveMeasurements(int taskId)
        {
            return CommMgr.ExecRpcSynch<List<MWCMeasurementInfo>>("retriveMeasurements", 60, false, false, taskId );
        }

        /// <summary>
        ///  Executes the remote command saveMeasurementTaskAttachment().
        /// Use THandler.Result to retrieve the result value inside thandler.
        /// </summary>
  
        public virtual void SaveMeasurementTaskAttachment<THandler> (
                 THandler handler,
                 int taskId,
                 string measurementPayload
         )
                where THandler : MOT.Communication.IAsyncResultHandler<long>, new()
         {
            CommMgr.ExecRpcAsynch<long>("saveMeasurementTaskAttachment", false, handler, 60, false, taskId, measurementPayload);
         }

  
        /// <summary>
        /// Overload that additionally sends the save timestamp; both overloads use the same
        /// command, so the server tells them apart by argument count.
        /// </summary>
        public virtual void SaveMeasurementTaskAttachment<THandler> (
                 THandler handler,
                 int taskId,
                 string measurementPayload,
                 DateTime? timestampMeasurementSaved
         )
                where THandler : MOT.Communication.IAsyncResultHandler<long>, new()
         {
            CommMgr.ExecRpcAsynch<long>("saveMeasurementTaskAttachment", false, handler, 60, false, taskId, measurementPayload, timestampMeasurementSaved);
         }

        /// <summary>
        ///  Executes the remote command sendEISNotificationAgain().
        /// Use THandler.Result to retrieve the result value inside thandler.
        /// </summary>
  
        public virtual void SendEISNotificationAgain<THandler> (
                 THandler handler,
                 int taskId
         )
                where THandler : MOT.Communication.IAsyncResultHandler<object>, new()
         {
            CommMgr.ExecRpcAsynch<object>("sendEISNotificationAgain", false, handler, 60, false, taskId);
         }

        /// <summary>
        /// Executes the remote command sendPDFforReportByEmail().
        /// </summary>
        public virtual void SendPDFforReportByEmail(int taskId, int reportType)
        {
            CommMgr.ExecRpcSynch("sendPDFforReportByEmail", 60, false, false, taskId, reportType);
        }

        /// <summary>
        ///  Executes the remote command sendPreventiveReportWithIds().
        /// Use THandler.Result to retrieve the result value inside thandler.
        /// </summary>
  
        public virtual void SendPreventiveReportWithIds<THandler> (
                 THandler handler,
                 int taskId,
                 List<MTaskReport> reports,
                 DateTime? motTime
         )
                where THandler : MOT.Communication.IAsyncResultHandler<MSendReportResultList>, new()
         {
            // Preventive and normal reports share the signature and result type and differ only in
            // the command name.
            CommMgr.ExecRpcAsynch<MSendReportResultList>("sendPreventiveReportWithIds", true, handler, 60, false, taskId, reports, motTime);
         }

        /// <summary>
        ///  Executes the remote command sendReportWithIds().
        /// Use THandler.Result to retrieve the result value inside thandler.
        /// </summary>
  
        public virtual void SendReportWithIds<THandler> (
                 THandler handler,
                 int taskId,
                 List<MTaskReport> reports,
                 DateTime? motTime
         )
                where THandler : MOT.Communication.IAsyncResultHandler<MSendReportResultList>, new()
         {
            CommMgr.ExecRpcAsynch<MSendReportResultList>("sendReportWithIds", true, handler, 60, false, taskId, reports, motTime);
         }

        /// <summary>
        ///  Executes the remote command sendSalesReport().
        /// Use THandler.Result to retrieve the result value inside thandler.
        /// </summary>
  
        public virtual void SendSalesReport<THandler> (
                 THandler handler,
                 StoreSalesServiceReportRequest request
         )
                where THandler : MOT.Communication.IAsyncResultHandler<StoreSalesServiceReportResponse>, new()
         {
            CommMgr.ExecRpcAsynch<StoreSalesServiceReportResponse>("sendSalesReport", true, handler, 60, false, request);
         }

        /// <summary>
        /// Executes the remote command sendSelectedCashBookEntries().
        /// </summary>
        public virtual MSendSelectedCashbookRentriesResult SendSelectedCashBookEntries(MSendSelectedCashbookRentriesRequest request)
        {
            return CommMgr.ExecRpcSynch<MSendSelectedCashbookRentriesResult>("sendSelectedCashBookEntries", 60, false, false, request);
        }

        /// <summary>
        /// Executes the remote command serviceDocsUrlInquire().
        /// </summary>

        public virtual MWCServiceDocsInfoResponse ServiceDocsUrlInquire(long taskId, string countryCode, string language)
        {
            return CommMgr.ExecRpcSynch<MWCServiceDocsInfoResponse>("serviceDocsUrlInquire", 60, false, false, taskId, countryCode, language );
        }

        /// <summary>
        /// Executes the remote command storeAttachment().
        /// </summary>
        public override void StoreAttachment<THandler>(THandler handler , int taskId, MAttachment attachment, bool? syncWithEis = null)
        {
            // Overrides the base implementation, so this command name and argument order take
            // effect wherever the base class stores attachments.
            CommMgr.ExecRpcAsynch<MAttachment>("storeAttachment", true, handler, 60, false, taskId, attachment);
        }

        /// <summary>
        /// Executes the remote command updateAppliance().
        /// </summary>
  
        public virtual void UpdateAppliance<THandler> (
                 THandler handler,
                 int taskId,
                 MWCTaskSp task
         )
                where THandler : MOT.Communication.IAsyncResultHandler<object>, new()
         {
            CommMgr.ExecRpcAsynch<object>("updateAppliance", true, handler, 60, false, taskId, task);
         }

        /// <summary>
        /// Executes the remote command updateNoteSecondVisit().
        /// </summary>

        public virtual void UpdateNoteSecondVisit<THandler>(THandler handler, MUpdateNoTeSecondVisitRequest request )  
            where THandler : MOT.Communication.IAsyncResultHandler<MUpdateNoTeSecondVisitResponse>, new()
        {
            // Passes false in the second argument even though it updates a note, unlike the other
            // update calls.
            CommMgr.ExecRpcAsynch<MUpdateNoTeSecondVisitResponse >("updateNoteSecondVisit", false, handler, 60, false, request);
        }

        /// <summary>
        /// Executes the remote command updateTaskContact().
        /// </summary>
  
        public virtual void UpdateTaskContact<THandler> (
                 THandler handler,
                 int taskId,
                 int typeContact,
                 MWCTaskContact contact
         )
                where THandler : MOT.Communication.IAsyncResultHandler<object>, new()
         {
            CommMgr.ExecRpcAsynch<object>("updateTaskContact", true, handler, 60, false, taskId, typeContact, contact);
         }

        /// <summary>
        /// Executes the remote command updateTaskCoords().
        /// </summary>
        public virtual void UpdateTaskCoords(int taskId, double latitude, double longitude)
        {
            // Coordinates go as doubles in latitude, longitude order; swapping them would still be
            // accepted by the server.
            CommMgr.ExecRpcSynch("updateTaskCoords", 60, false, false, taskId, latitude, longitude );
        }

        /// <summary>
        /// Executes the remote command updateWorkActivity().
        /// </summary>
        public virtual void UpdateWorkActivity(int id, DateTime? time)
        {
            CommMgr.ExecRpcSynch("updateWorkActivity", 60, false, false, id, time);
        }
    }
}
