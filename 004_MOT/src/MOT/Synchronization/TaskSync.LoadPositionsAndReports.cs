/*
 * Fills one MTask's sub-collections (positions, time constraints, returned materials, task type
 * parameters, time history, report templates with their fulfilled reports, and delivery notes)
 * from the query-result collections held in the qr fields of the partial class. Most loaders
 * select rows whose master_id equals the task id; the task type parameters are keyed by task type
 * id instead. Most loaders append to an existing list or create one, so calling a loader twice for
 * the same task duplicates entries. LoadFulfilledReports attaches reports to the templates that
 * LoadReportTemplates put into task.Reports, so it must run after it. Material masters for
 * returned materials and delivery lines are resolved through getMaterialMaster.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utils;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Form;
using MOT.Communication.Datatypes.Report;
using MOT.Communication.Datatypes.Task;
using MOT.Communication.Datatypes.Warehousing;
using MOT.Communication.Datatypes.Warehousing.Delivery;
using MOT.Communication.Datatypes.Warehousing.Materials;
using MOT.Sql.task.sync;
using MOT.Storage.OM;
using ch.evvirel.mlogistics.core;
using MOT.Communication.Datatypes.Metareport.Configuration;
using System.IO;
using MOT.Sql.task.sync;

namespace MOT.Synchronization
{
    public partial class TaskSync
    {
        // Methoden
        private static void InitUsedMat(MTaskUsedMaterial mat, QrUsedMaterial qr)
        {
            // Copies one used-material row onto a caller-supplied MTaskUsedMaterial without
            // allocating anything; the row's master_id becomes the TaskId, and SerialNr maps to
            // SerialNumber.
            mat.Id = qr.Id;
            mat.Quantity = qr.Quantity;
            mat.TaskId = qr.master_id;
            mat.MaterialId = qr.MaterialId;
            mat.MaterialKey = qr.MaterialKey;
            mat.SerialNumber = qr.SerialNr;
            mat.BatchNr = qr.BatchNr;
            mat.SplitValue = qr.SplitValue;
            mat.Ownership = qr.Ownership;
            mat.Cat1 = qr.Cat1;
            mat.Cat2 = qr.Cat2;
            mat.Cat3 = qr.Cat3;
            mat.Cat6 = qr.Cat6;
            mat.Cat7 = qr.Cat7;
            mat.ConsumptionText = qr.ConsumptionText;
        }

        public virtual void LoadReturnedMaterials(MTask t)
        {
            // The history list is created before filtering, so after this method it is non-null
            // even when the task has no returned materials; an existing list is appended to, not
            // replaced.
            if (t.ReturnedMaterialHistory == null)
            {
                t.ReturnedMaterialHistory = new List<MReturnedMaterial>();
            }

            foreach (var d in qrReturnedMaterials.Where(p => p.master_id == t.Id))
            {
                // SplitValue is turned into text and a missing value becomes an empty string
                // instead of null; the row's MaterialId is stored as MaterialMasterId, which is
                // the key used for the lookup below.
                var mat = new MReturnedMaterial
                {
                    Id = d.Id,
                    ErrorDescription = d.ErrorDescription,
                    Quantity = d.Quantity,
                    ReasonCode = d.ReasonCode,
                    TaskId = d.master_id,
                    MaterialMasterId = d.MaterialId,
                    EquipmentState = d.EquipmentState,
                    SerialNr = d.SerialNr,
                    Cat1 = d.Cat1,
                    Cat2 = d.Cat2,
                    Cat4 = d.Cat4,
                    SplitValue = d.SplitValue?.ToString() ?? ""
                };

                // Resolved once per row; the result is null when the id is not found, so the
                // returned material is added with a null MaterialMaster.
                mat.MaterialMaster = getMaterialMaster(mat.MaterialMasterId);

                t.ReturnedMaterialHistory.Add(mat);
            }
        }

        /// <summary>
        /// Looks up a material master by id in the application's MaterialMasterManager and returns
        /// the Value of the found entry, or null after logging when nothing is found. The first
        /// error message is written on every call, before the lookup. Being virtual, it lets
        /// subclasses supply another lookup.
        /// </summary>
        protected virtual IMaterialMaster getMaterialMaster(int materialMasterId)
        {
            Logger.error("Material master " + materialMasterId + " not found in qrTaskMaterialMaster. Searching in cache.");
            MaterialMaster res = MLApplication.MLInstance.MaterialMasterManager.FindByMaterialId(materialMasterId);
            if (res != null) return res.Value;
            else
            {
                Logger.error("Material master " + materialMasterId + " not found in cache.");
            }

            return null;
        }

        public virtual void LoadTimeConstraints(MTask t)
        {
            foreach (var d in qrTimeConstraints.Where(p => p.master_id == t.Id))
            {
                var tTimeConstraint = new MTaskTimeConstraint
                {
                    Type = d.Type,
                    TimeLimit = d.TimeLimit
                };

                // Unlike the returned-material history, this list is created only when at least
                // one constraint row matches, so a task without constraints keeps whatever
                // TaskTimeConstraints held before.
                if (t.TaskTimeConstraints == null)
                {
                    t.TaskTimeConstraints = new List<MTaskTimeConstraint>();
                }

                t.TaskTimeConstraints.Add(tTimeConstraint);
            }
        }

        /// <summary>
        /// Overwrites the scalar fields of a position from its query row, then builds the optional
        /// execution location and form instance from the row's nullable columns.
        /// </summary>
        protected virtual void LoadPos(MTaskPosition pos, QrTaskPosition qrpos)
        {
            pos.Id = qrpos.Id;
            pos.PosNr = qrpos.PosNr;
            pos.TypeName = qrpos.TypeName;
            pos.TypeExternalKey = qrpos.TypeExternalKey;
            pos.PosText = qrpos.Text;
            pos.AccountingInfo = qrpos.AccountingInfo;
            pos.State = qrpos.State;
            pos.AutoMarkable = qrpos.AutoMarkable;
            pos.UndoPosition = qrpos.UndoPosition;
            pos.ReadOnly = qrpos.ReadOnly;
            pos.AddOnPosition = qrpos.ADDONPOSITION;
            pos.Description = qrpos.Description;
            pos.Location = qrpos.Location;
            pos.Duration = qrpos.Duration;

            // The execution block is only built when the row carries an execution id; otherwise
            // TaskPosExecution is not assigned here.
            if (qrpos.PosexEcutionId.HasValue)
            {
                // The location key is computed from name, street, both location numbers, zip code
                // and city, while LocationLabel keeps the raw name alone.
                String locationName = MLApplication.MLInstance.MOTModel.TaskModel.CalculateLocationKey(
                 qrpos.PosexEcutionLocName, qrpos.PosexEcutionStreet, qrpos.PosexEcutionLocNr,
                 qrpos.PosexEcutionLocNr2, qrpos.PosexEcutionZipCode, qrpos.PosexEcutionCity);

                pos.TaskPosExecution = new MTaskPosExecution
                {
                    Id = qrpos.PosexEcutionId.Value,
                    LocationName = locationName,
                    LocationLabel = qrpos.PosexEcutionLocName,
                    Street = qrpos.PosexEcutionStreet,
                    ZipCode = qrpos.PosexEcutionZipCode,
                    City = qrpos.PosexEcutionCity,
                    LocNr = qrpos.PosexEcutionLocNr,
                    LocNr2 = qrpos.PosexEcutionLocNr2,
                    AdditionalInfo = qrpos.AdditionalInfo
                };

                // Coordinates are set only when both latitude and longitude are present; for
                // example a row with a latitude but no longitude leaves TaskPosExecution.Location
                // unassigned.
                if (qrpos.LATITUDE.HasValue)
                {
                    if (qrpos.LONGITUDE.HasValue)
                    {
                        pos.TaskPosExecution.Location = new MLocation
                        {
                            Latitude = (double)qrpos.LATITUDE,
                            Longitude = (double)qrpos.LONGITUDE
                        };
                    }
                }
            }

            // Cleared first because the position object is passed in, so a FormInfo set earlier
            // does not survive for a row without a form configuration.
            pos.FormInfo = null;

            if (qrpos.FORMINS_CONFIG_ID.HasValue)
            {
                // The form instance is keyed by the row's master_id together with the form,
                // config, owner and type columns.
                pos.FormInfo = new MFormIns(qrpos.master_id, qrpos.FORMINS_FORM_ID, qrpos.FORMINS_CONFIG_ID, qrpos.FORMINS_OWNER_ID, qrpos.FORMINS_TYPE);
            }
        }

        protected virtual void LoadPositions(MTask t)
        {
            // Each matching row is first turned into a position object by CreatePosition and then
            // filled by LoadPos, which overwrites the listed fields regardless of what
            // CreatePosition set.
            foreach (var d in qrPositions.Where(p => p.master_id == t.Id))
            {
                var pos = CreatePosition(d, t);
                LoadPos(pos, d);

                // Created lazily, so Positions stays as before when no row matches.
                if (t.Positions == null)
                {
                    t.Positions = new List<MTaskPosition>();
                }

                t.Positions.Add(pos);
            }
        }

        public virtual void LoadTaskTypeParams(MTask t)
        {
            // Requires t.TaskType to be set; every access below dereferences it.
            if (t.TaskType.TaskTypeParameters == null)
            {
                t.TaskType.TaskTypeParameters = new List<MTaskTypeParameter>();
            }

            // Parameters are matched by task type id, not by task id, so all tasks of the same
            // type receive the same rows.
            foreach (var d in qrQrTaskTypeParams.Where(p => p.TaskTypeId == t.TaskType.Id))
            {
                var taskTypeParam = new MTaskTypeParameter
                {
                    ParamName = d.Name,
                    ParamValue = d.Value
                };

                t.TaskType.TaskTypeParameters.Add(taskTypeParam);
            }

            // Evaluated after the parameters are appended. If the overwrite flag is missing or
            // false nothing changes; if it is true the override is switched on and the tracking
            // value comes from the second parameter, e.g. overwrite true with no value parameter
            // gives BackflowTracking false.
            if (t.TaskType.IsParameterTrue("MOT_MATERIAL_BACKFLOW_OVERWRITE", false))
            {
                t.BackflowTrackingOverride = true;
                t.BackflowTracking = t.TaskType.IsParameterTrue("MOT_MATERIAL_BACKFLOW_VALUE", false);
            }
        }

        public virtual void LoadPastTimeInfos(MTask t)
        {
            // TimeInfo is created even when no past-time row exists, so callers can rely on it
            // being non-null afterwards.
            if (t.TimeInfo == null)
            {
                t.TimeInfo = new MTaskTimeInfo();
            }

            // Only the first matching row is used; further rows for the same task are ignored.
            var pti = qrPastTimeInfos.FirstOrDefault(p => p.master_id == t.Id);
            if (pti == null)
            {
                return;
            }

            t.TimeInfo.PastWorkTime = pti.PastWorkTime;
            // The row's travel time is stored as the trip time.
            t.TimeInfo.PastTripTime = pti.PastTravelTime;
        }

        public virtual void LoadPastVisits(MTask t)
        {
            if (t.TimeInfo == null)
            {
                t.TimeInfo = new MTaskTimeInfo();
            }

            // History is created only when a visit row exists; each visit's PreparationTime is
            // stored as OverheadTime.
            foreach (var d in qrQrTaskPastVisits.Where(p => p.master_id == t.Id))
            {
                if (t.TimeInfo.History == null)
                {
                    t.TimeInfo.History = new List<MTaskHistory>();
                }

                var h = new MTaskHistory
                {
                    StartWorkTime = d.Start,
                    EndWorkTime = d.End,
                    Username = d.ResourceName,
                    WorkTime = d.WorkTime,
                    TravelTime = d.TravelTime,
                    OverheadTime = d.PreparationTime
                };

                t.TimeInfo.History.Add(h);
            }
        }

        public virtual void LoadReportTemplates(MTask t)
        {
            if (t.Reports == null)
            {
                t.Reports = new List<MReportTemplate>();
            }

            // Contactreports
            var reportcontacts = qrTaskReportContact.Where(a => a.master_id == t.Id).ToLookup(a => a.TaskReportTemplate, a => a);

            // ToList takes a snapshot of the matching rows before the loop body runs.
            foreach (var d in qrTaskReportTemplates.Where(c => c.master_id == t.Id).ToList())
            {
                MReportTemplate rtpl = null;

                // The assignment inside Add keeps a reference to the new template for the
                // configuration and contacts set below. Id and ReportTemplateId both hold the
                // template id, while EntityTemplReportTemplId holds the link row id, which is the
                // key used for contacts here and for fulfilled reports in LoadFulfilledReports.
                t.Reports.Add(rtpl = new MReportTemplate
                {
                    Id = d.REPORTTEMPLATEID,
                    ReportTemplateId = d.REPORTTEMPLATEID,
                    EntityTemplReportTemplId = d.Id,

                    SourceStatus = d.SourceStatus,
                    DestinationStatus = d.DestinationStatus,
                    Mandatory = d.Mandatory,
                    Signature = d.Signature,
                    SignatureMandatory = d.SignatureMandatory,
                    SignatureSE = d.SignatureSE,
                    SignatureSEMandatory = d.SignatureSEMandatory,
                    MultiCopies = d.MultiCopies,
                    AllowPendingOnMot = d.AllowPending,
                    AllowPartialFill = d.AllowPartial,
                    AllowCommonReport = d.AllowCommonReport,
                    ShowSequence = d.ShowSequence,

                    ReportType = d.Type,

                    ReportName = d.Name,
                    ReportTitle = d.Description,
                    Printable = d.Printable,
                    Multilingual = d.Multilingual,

                    FormTemplateId = d.FORM_TEMPLATE_ID,
                    FormMotTemplate = d.MotTemplate,
                    FormMotInstance = d.MotInstance,

                    SignatureFormTemplateId = d.SignatureFormTemplateId,
                    Signature2FormTemplateId = d.Signature2FormTemplateId,
                    Signature3FormTemplateId = d.Signature3FormTemplateId,

                    SignatureIsFormMotTemplate = d.SignatureMotTemplate,
                    SignatureIsFormMotInstance = d.SignatureMotInstance,
                    Signature2IsFormMotTemplate = d.Signature2MotTemplate,
                    Signature2IsFormMotInstance = d.Signature2MotInstance,
                    Signature3IsFormMotTemplate = d.Signature3MotTemplate,
                    Signature3IsFormMotInstance = d.Signature3MotInstance
                });

                // A meta-report configuration is requested only when the row has an id; with the
                // base implementation it is null either way.
                rtpl.MetareportConfiguration = !d.MetaReportId.HasValue ? null : LoadMMetaReportConfiguration(t, rtpl, d.MetaReportId.Value);

                rtpl.ContactReports = new List<MContactInformation>();
                // An ILookup returns an empty sequence for a key it does not contain, so a
                // template without contacts ends up with an empty ContactReports list rather than
                // null.
                rtpl.ContactReports.AddRange(reportcontacts[d.Id]?.Select(c => new MContactInformation
                {
                    FirstName = c.FirstName,
                    LastName = c.LastName,
                    Name = c.JuristicName1,
                    Name2 = c.JuristicName2,
                    Street = c.Street,
                    HouseNr = c.StreetNr,
                    Zipcode = c.Zipcode,
                    City = c.City,
                    CountryCode = c.Country,
                    Phone = c.Phone1,
                    Phone2 = c.Phone2,
                    Email = c.Email,
                    Phone3 = c.Mobile,
                    Phone4 = c.Mobile2,
                    Title = c.Salutatory
                }));
            }
        }

        /// <summary>
        /// Returns null in this class; subclasses override it to build a meta-report configuration
        /// for a template.
        /// </summary>
        public virtual MMetaReportConfiguration LoadMMetaReportConfiguration(MTask t, MReportTemplate rtpl, int mreport_id)
        {
            return null;
        }

        public virtual void LoadFulfilledReports(MTask task)
        {
            //remote the fullfilled reports that do not assign to any report templates.
            foreach (var qr in qrFulfilledReports.Where(r => r.master_id == task.Id))
            {
                // Without templates on the task every fulfilled report is skipped, which is why
                // LoadReportTemplates has to run first.
                if (task.Reports != null)
                {
                    // Only the first template with the matching link id receives the report.
                    var rtpl = task.Reports.FirstOrDefault(r => r.EntityTemplReportTemplId == qr.EntityTemplReportTemplId);

                    if (rtpl != null)
                    {
                        if (rtpl.FulfilledReports == null)
                        {
                            rtpl.FulfilledReports = new List<MReport>();
                        }


                        // Pending is derived from the server status, e.g. a row whose Status
                        // equals the Pending enum value gives Pending true; a form instance is
                        // created only when the row has a FormId.
                        rtpl.FulfilledReports.Add(new MTaskReport
                        {
                            Type = qr.ReportType,
                            Name = qr.ReportName,
                            // this is the taskid so we set it in the report to always have the correct taskid.
                            EntityID = task.Id,
                            TaskAllocId = qr.TaskAllocId,
                            SavedOnServer = true,
                            CreationTimeStamp = qr.CreationDt,
                            CreatedUser = qr.CreateUser,
                            Report_Status = qr.Report_Status,
                            ServerStatus = qr.Status,
                            Id = qr.ReportId,
                            FormIns = qr.FormId.HasValue ? new MFormIns(qr.FormId.Value) : null,
                            Hid = qr.HID,
                            DocumentAvailable = qr.DocumentAvailable,
                            Pending = qr.Status == (int)MReport.ReportStatus.Pending
                        });
                    }
                }
            }

            // Entries
            if (task.Reports != null && qrFulfilledEntries.Any())
            {
                // Skipped entirely when there are no entry rows at all, in which case Entries is
                // not assigned on any report.
                foreach (var rtpl in task.Reports)
                {
                    if (rtpl.FulfilledReports != null && rtpl.FulfilledReports.Any())
                    {
                        foreach (var fulfilledReport in rtpl.FulfilledReports)
                        {
                            // Each fulfilled report gets a fresh Entries list, replacing any
                            // earlier one; entry rows are matched to the report by its Id.
                            fulfilledReport.Entries = new List<MReportEntry>();
                            foreach (var d in qrFulfilledEntries.Where(c => c.master_id == fulfilledReport.Id).ToList())
                            {
                                fulfilledReport.Entries.Add(new MReportEntry
                                {
                                    Category = d.Category,
                                    Fieldname = d.FieldName,
                                    Fieldvalue = d.FieldValue,
                                    Sequence = d.Sequence,
                                    Subsequence = d.SubSequence
                                });
                            }
                        }
                    }
                }
            }

            // Attachments
            if (task.Reports != null && qrFulfilledTaskAttachments.Any())
            {
                // Same pattern as the entries: skipped when there are no attachment rows,
                // otherwise each report's Attachments list is replaced and filled from rows whose
                // master_id is the report Id.
                foreach (var rtpl in task.Reports)
                {
                    if (rtpl.FulfilledReports != null && rtpl.FulfilledReports.Any())
                    {
                        foreach (var fulfilledReport in rtpl.FulfilledReports)
                        {
                            fulfilledReport.Attachments = new List<MAttachment>();
                            foreach (var tpos in qrFulfilledTaskAttachments.Where(c => c.master_id == fulfilledReport.Id).ToList())
                            {
                                var att = new MAttachment
                                {
                                    Id = tpos.Id,
                                    OwnerId = tpos.OwnerId,
                                    OwnerCid = tpos.OwnerCid,
                                    CreateUser = tpos.CreatedBy,
                                    AttachmentType = tpos.Type,
                                    AttachmentTypeName = tpos.TypeName,
                                    PathURL = tpos.PathURL,
                                    Printable = tpos.Printable,
                                    Comments = tpos.Comments,
                                    Name = tpos.Name,
                                    Size = tpos.Size,
                                    CLIENTQUERYSTREAMHID = tpos.HID,
                                    ClientQueryStreamCid = tpos.ClientQueryStreamCid
                                };

                                // The extension is taken from PathURL, falling back to Name when
                                // the path is empty; e.g. an empty path and name Photo.JPG give
                                // .jpg. Voice attachments get no extension.
                                var s = tpos.PathURL;
                                if (string.IsNullOrEmpty(s))
                                {
                                    s = att.Name;
                                }

                                if (!string.IsNullOrEmpty(s) && att.AttachmentType != AttachmentType.Voice)
                                {
                                    att.FileExtension = Path.GetExtension(s).ToLowerInvariant();
                                }

                                fulfilledReport.Attachments.Add(att);

                            }
                        }
                    }
                }
            }
        }

        public virtual void LoadDeliveryNotes(MTask t)
        {
            // The task's lines are filtered once here and then split per delivery note by
            // DeliveryNoteId inside the loop.
            var deliveryNoteLines = qrTaskDeliveryNoteLines.Where(l => l.master_id == t.Id).ToList();
            foreach (var qr in qrTaskDeliveryNotes.Where(c => c.master_id == t.Id))
            {
                if (t.MaterialDeliveries == null)
                {
                    t.MaterialDeliveries = new List<MDelivery>();
                }

                MDelivery dn = null;

                // A missing source storage location becomes SourceId -1 with a null name.
                // DestinationSLId is read with .Value, so a row without a destination throws
                // InvalidOperationException.
                t.MaterialDeliveries.Add(dn = new MDelivery
                {
                    SourceId = qr.SourceSLId.HasValue ? qr.SourceSLId.Value : -1,
                    SourceStoragaLocName = qr.SourceSLId.HasValue ? qr.SourceSLName : null,
                    DestinationId = qr.DestinationSLId.Value,
                    DestStorageLocName = qr.DestinationSLName,
                    Id = qr.Id,
                    Barcode = qr.Barcode,
                    ExternalId = qr.ExternalId,
                    ExternalId2 = qr.ExternalId2,
                    ExpectedDeliveryDate = qr.ExpectedDeliveryDate
                });

                // Lines are gathered in a plain list and wrapped once in the observable collection
                // after the loop.
                var DelLines = new List<MDeliveryLine>();
                // TaskDeliveryLines
                foreach (var d in deliveryNoteLines.Where(p => p.DeliveryNoteId == qr.Id).ToList())
                {
                    MDeliveryLine dl = null;

                    // TaskInfo copies task data into each line; t.TaskType must be set, and a
                    // missing ScheduleInfo or ScheduledInterval leaves the scheduled start and end
                    // null.
                    DelLines.Add(dl = new MDeliveryLine
                    {
                        Id = d.Id,
                        MaterialMasterId = d.MaterialId,
                        ExpectedQuantity = d.Quantity,
                        /// COMPLETED QUANTITY
                        ReceivedQuantity = d.ReceivedQuantity,
                        OrderedQuantity = d.OrderedQuantity,
                        ExpectedSN = d.ExpectedSerialNumber,
                        StockType = new MStockType
                        {
                            Defective = d.StockTypeDefective,
                            Discriminator = d.StockTypeDiscriminator,
                            Qualifier = d.StockTypeQualifier,
                            Returned = d.StockTypeReturned,
                            Used = d.StockTypeUsed
                        },
                        LineNumber = d.LineNumber,
                        Comment = d.Comments,
                        DemandLineId = d.DemandLineId,
                        TaskInfo = new MDeliveryLineTaskInfo
                        {
                            TaskId = t.Id,
                            TaskTypeName = t.TaskType.Name,
                            TaskExtId1 = t.ExternalId1,
                            TaskExtId2 = t.ExternalId2,
                            PlanDt = t.PlanDt,
                            DeadlineDt = t.DeadlineDt,

                            SchedStartDt = t.ScheduleInfo?.ScheduledInterval?.StartTime,
                            SchedEndDt = t.ScheduleInfo?.ScheduledInterval?.EndTime
                        }
                    });

                    dl.MaterialMaster = getMaterialMaster(d.MaterialId);

                    // Customer fields come from the main contact when there is one; if that
                    // contact has no ContactInformation they stay unset.
                    var contact = t.MainContact;

                    if (contact != null)
                    {
                        if (contact.ContactInformation != null)
                        {
                            dl.TaskInfo.CustomerName = contact.ContactInformation.FullName;
                            dl.TaskInfo.Street = contact.ContactInformation.StreetNumber;
                            dl.TaskInfo.ZipCode = contact.ContactInformation.Zipcode;
                            dl.TaskInfo.City = contact.ContactInformation.City;
                        }
                    }
                    else
                    {
                        // Used only when the task has no main contact; this branch requires
                        // ExecutionLocation and its CustomerInformation to be non-null.
                        dl.TaskInfo.CustomerName = t.ExecutionLocation.LocationName;
                        dl.TaskInfo.Street = t.ExecutionLocation.CustomerInformation.StreetNumber;
                        dl.TaskInfo.ZipCode = t.ExecutionLocation.CustomerInformation.Zipcode;
                        dl.TaskInfo.City = t.ExecutionLocation.CustomerInformation.City;
                    }
                }
                // Assigned for every delivery note, so a note without lines gets an empty
                // collection.
                dn.DeliveryLines = new ObservableRangeCollection<MDeliveryLine>(DelLines);
            }
        }
    }
}
