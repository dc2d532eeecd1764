/*
 * Fills an MTask's requirement, notice, state-machine and attachment collections from the
 * query-result lists held in TaskSync fields (qrTaskMaterialDemands, qrTaskAttachment and so on).
 * Rows are matched to the task by master_id, and attachments also by OwnerId and OwnerCid, so each
 * loader picks only rows belonging to one task and one owner. Each Load method fills one
 * collection on the task or on an object it references, such as the customer, the customer
 * location or an appliance. Attachment loaders derive a lowercase FileExtension from PathURL, or
 * from Name when PathURL is empty, except for URL-type attachments.
 * LoadRequiredMaterialsAttachments walks t.RequiredMaterials, so LoadRequiredMaterials must run
 * before it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ch.evvirel.mlogistics.core;
using EvviRel.AppBase.Utils;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Lov;
using MOT.Communication.Datatypes.Report;
using MOT.Communication.Datatypes.Sync;
using MOT.Communication.Datatypes.Sync.Request;
using MOT.Communication.Datatypes.Task;
using MOT.Communication.Datatypes.Task.Substate;
using MOT.Communication.Datatypes.Warehousing;
using MOT.Communication.Datatypes.Warehousing.Delivery;
using MOT.Helpers;
using MOT.Sql.task.sync;
using Newtonsoft.Json;
using MOT.Sql.task.sync;

namespace MOT.Synchronization
{
    public partial class TaskSync
    {

        /// <summary>
        /// Appends matching demands to t.MaterialDemands without clearing it, so calling this twice
        /// for the same task adds each demand twice. The demand objects come from the cached result
        /// list itself, so their DemandLines and TaskInfo are overwritten in place on every call.
        /// </summary>
        public virtual void LoadMaterialDemands(MTask t)
        {
            foreach (QrTaskMaterialDemand qr in qrTaskMaterialDemands.Where(n => n.master_id == t.Id))
            {
                // Lines are joined to their demand by DemandId, not by task id; a demand with no
                // lines ends up with an empty DemandLines list.
                List <QrTaskMaterialDemandLine> lines =
                    qrTaskMaterialDemandLines.Where(l => l.DemandId == qr.Id).ToList();
                // A new list replaces any lines from an earlier call on the same cached demand
                // object, so its lines do not pile up across reloads.
                qr.DemandLines = new List <IMaterialDemandLine>();

                foreach (QrTaskMaterialDemandLine l in lines)
                {
                    // Each line gets its material master resolved by id before it is exposed
                    // through the IMaterialDemandLine list.
                    l.MaterialMaster = getMaterialMaster(l.MaterialMasterId);
                    qr.DemandLines.Add(l);
                }

                // Takes a snapshot of the task header for the demand; t.TaskType must be set or
                // this throws. The schedule times are null when ScheduleInfo or its
                // ScheduledInterval is missing.
                qr.TaskInfo = new MDeliveryLineTaskInfo
                              {
                                  TaskId         = t.Id,
                                  TaskTypeName   = t.TaskType.Name,
                                  TaskExtId1     = t.ExternalId1,
                                  TaskExtId2     = t.ExternalId2,
                                  PlanDt         = t.PlanDt,
                                  DeadlineDt     = t.DeadlineDt,
                                  SchedStartDt   = t.ScheduleInfo?.ScheduledInterval?.StartTime,
                                  SchedEndDt     = t.ScheduleInfo?.ScheduledInterval?.EndTime
                              };

                // The list is created only when absent; an existing list keeps its entries and is
                // appended to.
                if (t.MaterialDemands == null)
                    t.MaterialDemands = new List <IMaterialDemand>();
                t.MaterialDemands.Add(qr);
            }
        }

        /// <summary>
        /// Unlike LoadMaterialDemands, this always starts from a fresh list, so repeated calls
        /// replace rather than duplicate the required materials.
        /// </summary>
        public virtual void LoadRequiredMaterials(MTask t)
        {
            t.RequiredMaterials = new List <MTaskRequiredMaterial>();
            foreach (QrTaskRequiredMaterial qr in qrTaskRequiredMaterials.Where(n => n.master_id == t.Id))
            {
                // Copies the row into a new MTaskRequiredMaterial; a missing PickupLocId is stored
                // as 0 rather than null.
                var rm = new MTaskRequiredMaterial
                         {
                             Id               = qr.Id,
                             TaskId           = qr.master_id,
                             MaterialMasterId = qr.MaterialId,
                             Quantity         = qr.Quantity,
                             SerialNumber     = qr.SerialNumber,
                             DeliveryMode     = qr.DeliveryMode,
                             Description      = qr.Description,
                             Container        = qr.Container,
                             PickupLocationId = qr.PickupLocId.HasValue ? qr.PickupLocId.Value : 0,
                             PickupLocationName = qr.PickupLocName,
                             Ownership          = qr.Ownership,
                             Comments           = qr.Comments,
                             Cat1               = qr.Cat1,
                             Cat2               = qr.Cat2,
                             Cat3               = qr.Cat3,
                             Cat4               = qr.Cat4,
                             Cat6               = qr.Cat6,
                             Cat8               = qr.Cat8,
                             Tag                = qr.Tag
                         };
                // The material master is looked up by the row's MaterialId after the object is
                // built.
                rm.MaterialMaster = getMaterialMaster(qr.MaterialId);
                t.RequiredMaterials.Add(rm);
            }
        }

        /// <summary>
        /// Adds attachments to the materials created by LoadRequiredMaterials; if that has not run,
        /// RequiredMaterials is null and nothing happens.
        /// </summary>
        public void LoadRequiredMaterialsAttachments(MTask t)
        {
            if (t.RequiredMaterials == null)
                return;

            // Rows must match the task, the material's Id as owner, and the fixed owner class id
            // 10151. The filter runs once per material over the whole attachment list. No
            // FilterAttachment check is applied here.
            foreach (MTaskRequiredMaterial rm in t.RequiredMaterials)
                foreach (var rma in qrTaskRequiredMaterialsAttachment.Where(p => p.master_id == t.Id && p.OwnerId == rm.Id && p.OwnerCid == 10151))
                {
                    var a = rma.ToMAttachment<MAttachment>();
                    // First guess at the extension, from the row's PathURL, or an empty string
                    // when it is null. For non-URL attachments with a path or name the value is
                    // recomputed below; URL attachments keep this first value.
                    a.FileExtension = rma.PathURL!=null?Path.GetExtension(rma.PathURL).ToLowerInvariant():"";

                    // Example: PathURL empty and Name "Report.PDF" gives filename "Report.PDF" and
                    // extension ".pdf". If both are empty, the extension from the step above is
                    // kept.
                    string filename = a.PathURL;
                    if (string.IsNullOrEmpty(filename))
                        filename = a.Name;

                    if (!string.IsNullOrEmpty(filename))
                        if (a.AttachmentType != AttachmentType.URL)
                        {
                            a.FileExtension = Path.GetExtension(filename).ToLowerInvariant();
                    }
                    // rm.Attachments is not created in this method and must already exist on the
                    // material.
                    rm.Attachments.Add(a);
                }
        }

        /// <summary>
        /// Rebuilds t.RequiredServices from scratch on each call, computing a total duration per
        /// service from its quantity.
        /// </summary>
        public void LoadRequiredServices(MTask t)
        {
            t.RequiredServices = new List <MTaskRequiredService>();

            foreach (QrTaskRequiredService qr in qrTaskRequiredServices.Where(rs => rs.master_id == t.Id))
            {
                // Duration rule: quantity 1 takes BaseTimeQuantity. A larger quantity adds
                // BaseTimeQuantityN for each unit after the first when it is set, and otherwise
                // multiplies the base time. Example: Quantity 3, base 30, N 10 gives 30 + 2*10 =
                // 50; without N it gives 3*30 = 90. Zero or negative quantities give 0.
                int calcDuration = 0;
                if (qr.Quantity == 1)
                    calcDuration = qr.BaseTimeQuantity;
                else if (qr.Quantity > 1)
                {
                    if(qr.BaseTimeQuantityN.HasValue)
                        calcDuration = qr.BaseTimeQuantity + ((qr.Quantity - 1)*qr.BaseTimeQuantityN.Value);
                    else
                        calcDuration = qr.Quantity* qr.BaseTimeQuantity;
                }
                    
               // The service master is built inline from columns carried on the same row rather
               // than looked up. Its Duration is the single-unit base time, while the service's
               // own Duration is the computed total.
               var rs = new MTaskRequiredService
                         {
                             Id                   = qr.Id,
                             TaskId               = qr.master_id,
                             ServiceMasterId      = qr.ServiceMasterId,
                             Quantity             = qr.Quantity,
                             Description          = qr.Description,
                              Duration            = calcDuration,
                             ExternalRef          = qr.ExternalRef,
                             ServiceMaster = new MServiceMaster
                            {
                                Id              = qr.ServiceMasterId,
                                Description     = qr.ServiceMasterDescription,
                                Key             = qr.Key,
                                UnitPrice       = qr.UnitPrice,
                                UnitPrice2      = qr.UnitPrice2,
                                PriceCurrency   = qr.PriceCurrency,
                                UnitOfMeasure   = qr.UnitOfMeasure,
                                Duration        = qr.BaseTimeQuantity,
                                Active          = qr.Active,
                                CustomerMaingroup = qr.CustomerMainGroup,
                                CustomerGroup   = qr.CustomerGroup,
                                CustomerSubgroup = qr.CustomerSubGroup,
                                Type            = qr.Type
                            }
                         };
                t.RequiredServices.Add(rs);
            }
        }

        /// <summary>
        /// Rebuilds the instrument list on each call; only article number, description and quantity
        /// are carried over from each row.
        /// </summary>
        public void LoadRequiredInstruments(MTask t)
        {
            t.TaskRequiredInstruments = new List <MTaskRequiredInstrument>();

            foreach (QrTaskRequiredInstrument qr in qrTaskRequiredInstruments.Where(rs => rs.master_id == t.Id))
                t.TaskRequiredInstruments.Add(new MTaskRequiredInstrument
                                              {
                                                  ArticleNumber = qr.ArticleNumber,
                                                  ArticleDesc   = qr.ArticleDescription,
                                                  Qty           = qr.Quantity
                                              });
        }

        /// <summary>
        /// The notice objects are taken straight from the cached list, so attachments added here
        /// stay on those shared objects. A notice's Attachments list is created only when null and
        /// otherwise appended to, so a second call adds the same attachments again.
        /// </summary>
        public void LoadTaskNotices(MTask t)
        {
            t.TaskNotices = qrTaskNotices.Where(l => l.master_id == t.Id).ToList();

            foreach (ITaskNotice qr in t.TaskNotices)
            {
                // When no notice attachment rows are loaded, notices are still assigned, just
                // without attachments.
                if (qrTaskNoticeAttachs != null)
                {
                    foreach (QrTaskNoticeAttachs att in qrTaskNoticeAttachs.Where(it => it.TaskNoticeId == qr.Id))
                    {
                        // Notice attachments take Filename from Name, not from PathURL as task
                        // attachments do, and they bypass FilterAttachment.
                        var aTMP = new MNoticeAttachment
                                   {
                                       Id = att.Id,
                                       AttachmentType = att.Type,
                                       AttachmentTypeName = att.TypeName,
                                       PathURL = att.PathURL,
                                       Comments = att.Comments,
                                       Name = att.Name,
                                       Filename = att.Name,
                                       Size = att.Size,
                                       ClientQueryStreamCid = att.AttachCid,
                                       CLIENTQUERYSTREAMHID = att.AHID
                                   };
                        // Same extension rule as the other loaders: use PathURL, fall back to
                        // Name, and skip URL types. Example: PathURL "c:\\docs\\Plan.DWG" gives
                        // ".dwg".
                        string filename = aTMP.PathURL;
                        if (string.IsNullOrEmpty(filename))
                            filename = aTMP.Name;

                        if (!string.IsNullOrEmpty(filename))
                        {
                            if (aTMP.AttachmentType != AttachmentType.URL)
                            {
                                aTMP.FileExtension = Path.GetExtension(filename).ToLowerInvariant();
                            }
                        }

                        if (qr.Attachments == null)
                            qr.Attachments = new List <MNoticeAttachment>();
                        qr.Attachments.Add(aTMP);
                    }
                }
            }
        }

        /// <summary>
        /// Transitions are selected by the task's type rather than its id, so every task of one
        /// type gets the same set. When no rows match, an empty transition list is still assigned.
        /// t.TaskType must be set.
        /// </summary>
        public void LoadTaskSubStatusFsm(MTask t)
        {
            t.SubStateFsmConfig =
                new MTaskSubStateFsmConfig {
                                               Transitions = new List <MTaskSubStateTransition>
                                                             {
                                                             }
                                           };
            foreach (QrTaskSubStatusFsm qr in qrTaskSubStatusFsm.Where(p => p.TaskTypeId == t.TaskType.Id))
            {
                t.SubStateFsmConfig.Transitions.Add(new MTaskSubStateTransition
                                                    {
                                                        Id                       = qr.Id,
                                                        TaskStatus               = qr.TaskStatus,
                                                        Name                     = qr.Name,
                                                        SourceSubStateName       = qr.SourceSubStateName,
                                                        DestinationSubStateName  = qr.DestinationSubStateName
                                                    });
                
            }
        }

        protected StringBuilder loadStringBuilder = new StringBuilder();
        /// <summary>
        /// Keeps an existing Attachments collection and appends to it. Only rows owned by the task
        /// itself are taken: OwnerId equal to the task id and OwnerCid equal to the task's ClassId.
        /// </summary>
        public virtual void LoadAttachments(MTask t)
        {
            if (t.Attachments == null)
            {
                t.Attachments = new ObservableRangeCollection <MAttachment>();
            }
            foreach (QrTaskAttachment qr in qrTaskAttachment.Where(p => p.master_id == t.Id && p.OwnerId == t.Id && p.OwnerCid == t.ClassId))
            {
                var aTMP = new MAttachment
                           {
                               Id           = qr.Id,
                               OwnerId      = qr.OwnerId,
                               OwnerCid     = qr.OwnerCid,
                               CreateUser   = qr.CreatedBy,
                               AttachmentType = qr.Type,
                               AttachmentTypeName = qr.TypeName,
                               PathURL      = qr.PathURL,
                               Filename     = qr.PathURL,
                               Printable    = qr.Printable,
                               Reference    = qr.Reference,
                               Comments     = qr.Comments,
                               Name         = qr.Name,
                               Size         = qr.Size,
                               VersionNr    = qr.VersionNr,
                               ExternalId   = qr.ExternalId,
                               ClientQueryStreamCid = qr.ClientQueryStreamCid,
                               CLIENTQUERYSTREAMHID = qr.TAHID,
                               CreateDate = qr.CreateDate
                           };
                // A true result from FilterAttachment drops the attachment before its extension is
                // computed or it is added.
                if (FilterAttachment(aTMP))
                    continue;

                // Example: PathURL "scan.JPG" gives FileExtension ".jpg". For an attachment of
                // type URL the extension is left unset even when a path is present.
                string filename = aTMP.PathURL;
                if (string.IsNullOrEmpty(filename))
                    filename = aTMP.Name;

                if (!string.IsNullOrEmpty(filename))
                {
                    if (aTMP.AttachmentType != AttachmentType.URL)
                    {
                        aTMP.FileExtension = Path.GetExtension(filename).ToLowerInvariant();
                    }
                }

                t.Attachments.Add(aTMP);
            }
        }

        /// <summary>
        /// Does nothing when the task has no customer. Rows must still carry this task's id in
        /// master_id, so the same customer's attachments are loaded separately for each task that
        /// references it.
        /// </summary>
        public void LoadCustomerAttachments(MTask t)
        {
            if (t.Customer == null)
                return;
            if (t.Customer.Attachments == null)
                t.Customer.Attachments = new ObservableRangeCollection <MAttachment>();
            // Matches on the customer's Id and ClassId as owner, so attachments of other owners
            // loaded for the same task are excluded.
            foreach (QrTaskCustomerAttachment qr in
                qrTaskCustAttachment.Where(
                                           p => p.master_id == t.Id && p.OwnerId == t.Customer.Id && p.OwnerCid == t.Customer.ClassId))
            {
                var aTMP = new MAttachment
                           {
                               Id             = qr.Id,
                               OwnerId        = qr.OwnerId,
                               OwnerCid       = qr.OwnerCid,
                               CreateUser     = qr.CreatedBy,
                               AttachmentType = qr.Type,
                               AttachmentTypeName = qr.TypeName,
                               PathURL      = qr.PathURL,
                               Printable    = qr.Printable,
                               Comments     = qr.Comments,
                               Name         = qr.Name,
                               Size         = qr.Size,
                               ClientQueryStreamCid = qr.ClientQueryStreamCid,
                               CLIENTQUERYSTREAMHID = qr.HID
                           };
                // Filtered-out attachments are skipped before the extension step, as in
                // LoadAttachments.
                if (FilterAttachment(aTMP))
                    continue;

                string filename = aTMP.PathURL;
                if (string.IsNullOrEmpty(filename))
                    filename = aTMP.Name;

                if (!string.IsNullOrEmpty(filename))
                {
                    if (aTMP.AttachmentType != AttachmentType.URL)
                    {
                        aTMP.FileExtension = Path.GetExtension(filename).ToLowerInvariant();
                    }
                }

                t.Customer.Attachments.Add(aTMP);
            }
        }

        /// <summary>
        /// Same flow as the customer loader, but for the task's customer location; it returns early
        /// when there is none.
        /// </summary>
        public void LoadCustomerLocationAttachments(MTask t)
        {
            if (t.CustomerLocation == null)
                return;
            if (t.CustomerLocation.Attachments == null)
                t.CustomerLocation.Attachments = new ObservableRangeCollection <MAttachment>();
            foreach (QrTaskCustomerLocationAttachment qr in
                qrTaskCustLocAttachment.Where(
                                              p =>
                                              p.master_id == t.Id && p.OwnerId == t.CustomerLocation.Id &&
                                              p.OwnerCid == t.CustomerLocation.ClassId))
            {
                var aTMP = new MAttachment
                           {
                               Id           = qr.Id,
                               OwnerId      = qr.OwnerId,
                               OwnerCid     = qr.OwnerCid,
                               CreateUser   = qr.CreatedBy,
                               AttachmentType     = qr.Type,
                               AttachmentTypeName = qr.TypeName,
                               PathURL      = qr.PathURL,
                               Printable    = qr.Printable,
                               Comments     = qr.Comments,
                               Name         = qr.Name,
                               Size         = qr.Size,
                               CLIENTQUERYSTREAMHID = qr.HID,
                               ClientQueryStreamCid = qr.ClientQueryStreamCid
                           };
                // Skipped attachments never reach the location's collection.
                if (FilterAttachment(aTMP))
                    continue;

                string filename = aTMP.PathURL;
                if (string.IsNullOrEmpty(filename))
                    filename = aTMP.Name;

                if (!string.IsNullOrEmpty(filename))
                {
                    if (aTMP.AttachmentType != AttachmentType.URL)
                    {
                        aTMP.FileExtension = Path.GetExtension(filename).ToLowerInvariant();
                    }
                }


                t.CustomerLocation.Attachments.Add(aTMP);
            }
        }

        /// <summary>
        /// The appliance is passed in and not checked for null; the task supplies only the
        /// master_id that rows must match. The appliance's existing Attachments collection is
        /// reused and appended to.
        /// </summary>
        public void LoadCustomerApplianceAttachments(MTask t, ICustomerAppliance app)
        {
            if (app.Attachments == null)
                app.Attachments = new ObservableRangeCollection <MAttachment>();
            foreach (QrTaskCustomerApplianceAttachment qr in
                qrTaskCustApplianceAttachment.Where(
                                                    p => p.master_id == t.Id && p.OwnerId == app.Id && p.OwnerCid == app.ClassId))
            {
                var aTMP = new MAttachment
                           {
                               Id           = qr.Id,
                               OwnerId      = qr.OwnerId,
                               OwnerCid     = qr.OwnerCid,
                               CreateUser   = qr.CreatedBy,
                               AttachmentType     = qr.Type,
                               AttachmentTypeName = qr.TypeName,
                               PathURL      = qr.PathURL,
                               Printable    = qr.Printable,
                               Comments     = qr.Comments,
                               Name         = qr.Name,
                               Size         = qr.Size,
                               ClientQueryStreamCid = qr.ClientQueryStreamCid,
                               CLIENTQUERYSTREAMHID = qr.HID
                           };
                // Filtered attachments are dropped before the extension is computed.
                if (FilterAttachment(aTMP))
                    continue;

                string filename = aTMP.PathURL;
                if (string.IsNullOrEmpty(filename))
                    filename = aTMP.Name;

                if (!string.IsNullOrEmpty(filename))
                {
                    if (aTMP.AttachmentType != AttachmentType.URL)
                    {
                        aTMP.FileExtension = Path.GetExtension(filename).ToLowerInvariant();
                    }
                }

                // Attachments land on the appliance object the caller passed in, not on the task.
                app.Attachments.Add(aTMP);
            }
        }
    }
}
