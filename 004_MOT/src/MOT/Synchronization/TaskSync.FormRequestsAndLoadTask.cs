/*
 * Builds the form part of a task sync request and loads a task's related data from query results
 * held on the class. AddFormsIdAndHash walks a task, its report templates, positions and child
 * tasks, comparing them with the previously stored task, and appends one request entry per form,
 * report template or signature template. LoadTask fills a new task through a fixed sequence of
 * loaders, ending with the form references that AddFormsIdAndHash later reads. The virtual members
 * give subclasses hooks for task creation, contact mapping and print device selection, and the
 * base versions only supply defaults.
 */
using EvviRel.AppBase.Utils;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Form;
using MOT.Communication.Datatypes.Form.Sync;
using MOT.Communication.Datatypes.Report;
using MOT.Communication.Datatypes.Resource;
using MOT.Communication.Datatypes.Sync.Request;
using MOT.Communication.Datatypes.Task;
using MOT.Sql.task.sync;
using System;
using System.Collections.Generic;
using System.Linq;
using MOT.Sql.task.sync;
using static MOT.Communication.Datatypes.Task.MTaskPosition;

namespace MOT.Synchronization
{
    public partial class TaskSync
    {

        /// <summary>
        /// Appends sync entries for task t and, recursively, its children to formsSyncRequest. oldt
        /// is the earlier stored copy of the same task and may be null; report hashes come from it.
        /// formQuickAccessHelper stops the same MFormIns being requested twice across the whole
        /// task tree and remembers the task that first claimed it. taskAccessHelper collects the
        /// tasks that own report templates, keyed by task id.
        /// </summary>
        private void AddFormsIdAndHash(MTask t, MTask oldt, MSyncRequest formsSyncRequest, Dictionary<MFormIns, MTask> formQuickAccessHelper, Dictionary<int, MTask> taskAccessHelper)
        {
            if (t == null)
                return;

            foreach (var formIns in t.FormIds)
            {
                // A hash of -1 is used when the task holds no stored form for this reference.
                long hash = -1L;
                var frm = t.GetFormById(formIns);
                if (frm != null)
                    hash = frm.Crc;

                var mFormSync = new MFormSyncRequestObj() {FormIns = formIns, Hash = hash};
                // An entry is added only the first time a form reference is seen. A later task
                // referencing the same form gets no second entry and does not replace the first
                // owner.
                if (!formQuickAccessHelper.TryGetValue(formIns, out var task))
                {
                    formQuickAccessHelper.Add(formIns, t);
                    formsSyncRequest.SyncList.Add(mFormSync);
                }
            }

            foreach (var reportTpl in (t.Reports).OrEmptyIfNull())
            {

                // Finds the same template in the old task by EntityTemplReportTemplId. The old
                // task's form template supplies the hash and final version id sent to the server.
                var oldReportTpl = oldt?.Reports?.FirstOrDefault(x=> x.EntityTemplReportTemplId == reportTpl.EntityTemplReportTemplId);

                // Templates flagged FormMotTemplate get no template request here. Other templates
                // always get one, with no duplicate check, and Id falls back to -1 when no
                // FormTemplateId is set.
                if(!reportTpl.FormMotTemplate)
                {
                    var reportFrmTpl = oldReportTpl?.FormReportTemplate;
                    var formTplReq = new MFormTplSyncRequestObj
                    {
                        Id = reportTpl.FormTemplateId ?? -1,
                        EntityTemplReportTemplId = reportTpl.EntityTemplReportTemplId,
                        FormFinalVersionId = reportFrmTpl?.FinalVersionId,
                        TaskId = t.Id,
                        Hash = reportFrmTpl?.Crc ?? -1
                    };

                    formsSyncRequest.SyncList.Add(formTplReq);
                }


                if (reportTpl.FulfilledReports != null)
                {
                    foreach (var ffr in reportTpl.FulfilledReports)
                    {
                        // Fulfilled reports without a form id cannot be requested as filled forms
                        // and are skipped.
                        if (ffr.FormIns?.FormId == null)
                            continue;

                        // The old fulfilled report must match both template id and Sequence. With
                        // no match, or no stored form report, the hash is -1.
                        var oldFulfilledReport = oldReportTpl?.FulfilledReports?.FirstOrDefault(x => x.EntityTemplReportTemplId == ffr.EntityTemplReportTemplId && x.Sequence == ffr.Sequence);
                        
                        // The request key keeps only the task id and form id. The remaining
                        // MFormIns fields are passed as null.
                        var formIns = new MFormIns(t.Id, ffr.FormIns.FormId, null, null, null);
                        var req = new MFilledFormSyncRequestObj
                        {
                            Hash = oldFulfilledReport?.FormReport?.Crc ?? -1,
                            FormIns = formIns
                        };

                        if (!formQuickAccessHelper.TryGetValue(formIns, out var task))
                        {
                            formQuickAccessHelper.Add(formIns, t);
                            formsSyncRequest.SyncList.Add(req);

                        }
                    }
                }

                // Each of the three signature slots is requested only when its template id is set
                // and it is marked as a FormMot instance. The null check keeps the .Value read in
                // createSignatureFormTemplateRequest from throwing.
                if (reportTpl.SignatureFormTemplateId != null && reportTpl.SignatureIsFormMotInstance)
                {
                    formsSyncRequest.SyncList.Add(
                        createSignatureFormTemplateRequest(t.Id, reportTpl, reportTpl.SignatureFormTemplateId, "Signature"));
                }

                if (reportTpl.Signature2FormTemplateId != null && reportTpl.Signature2IsFormMotInstance)
                {
                    formsSyncRequest.SyncList.Add(
                        createSignatureFormTemplateRequest(t.Id, reportTpl, reportTpl.Signature2FormTemplateId, "Signature2"));
                }

                if (reportTpl.Signature3FormTemplateId != null && reportTpl.Signature3IsFormMotInstance)
                {
                    formsSyncRequest.SyncList.Add(
                        createSignatureFormTemplateRequest(t.Id, reportTpl, reportTpl.Signature3FormTemplateId, "Signature3"));
                }


                // Runs on every report iteration, but only the first adds the task. A task whose
                // report loop runs no iterations gets no entry.
                if (!taskAccessHelper.TryGetValue(t.Id, out var task2))
                {
                    taskAccessHelper.Add(t.Id, t);
                }
            }

            if (t.Positions != null)
            {
                foreach (var position in t.Positions)
                {
                    // Positions without form information have nothing to request. Other positions
                    // get the same first-seen deduplication as the task's own forms.
                    if (position.FormInfo == null)
                        continue;

                    long hash = -1L;
                    var frm = t.GetFormById(position.FormInfo);
                    if (frm != null)
                        hash = frm.Crc;

                    var mFormSync = new MFormSyncRequestObj()
                    {
                        Hash = hash,
                        FormIns = position.FormInfo
                    };

                    if (!formQuickAccessHelper.TryGetValue(position.FormInfo, out var task))
                    {
                        formQuickAccessHelper.Add(position.FormInfo, t);
                        formsSyncRequest.SyncList.Add(mFormSync);
                    }

                }
            }

            // Children are visited only when the task is a father. Each child is matched to the
            // old task's child by Id, so a new child is walked with a null old task and its report
            // hashes fall back to -1.
            if (t.IsFather && t.Children != null)
            {
                foreach (var s in t.Children)
                {
                    var oldChild = oldt?.Children?.FirstOrDefault(x => x.Id == s.Id);
                    AddFormsIdAndHash(s, oldChild, formsSyncRequest, formQuickAccessHelper, taskAccessHelper);
                }
            }
        }

        /// <summary>
        /// Caller must pass a non-null signatureFormTemplateId. Key carries the signature slot name
        /// so the three signature requests of one report template stay distinct, and no hash is
        /// set.
        /// </summary>
        private MFormTplSyncRequestObj createSignatureFormTemplateRequest(int taskId, MReportTemplate reportTpl, int? signatureFormTemplateId, String signatureName)
        {
            var templateIfMotRequest = new MFormTplSyncRequestObj
            {
                Id = signatureFormTemplateId.Value,
                EntityTemplReportTemplId = reportTpl.EntityTemplReportTemplId,
                TaskId = taskId,
                Key = signatureName
            };
            return templateIfMotRequest;
        }

        /// <summary>
        /// Get a list of the reports of a task.
        /// </summary>
        protected virtual List<MReportTemplate> GetFormTaskReports(MTask t)
        {
            return t.Reports;
        }

        /// <summary>
        /// Runs no code here. Subclasses may override it.
        /// </summary>
        protected virtual void OnTaskSynchronized(MTask t)
        {
            
        }

        public virtual IComparer<MTask> CreateTaskChildrenComparer()
        {
            return new TaskChildrenComparer();
        }

        protected virtual MTask CreateTask(QrTaskSync qry)
        {
            // The query row is ignored here, and an empty task is returned for LoadTask to fill.
            return new MTask();
        }

        protected virtual MTaskPosition CreatePosition(QrTaskPosition pos, MTask task)
        {
            return new MTaskPosition();
        }
        
        /// <summary>
        /// Reads each property from the column of the same name, except HouseNrInternal from
        /// InternalHouseNumber and Zipcode from ZipCode. Each value is cast to string, so the
        /// column must hold a string or null.
        /// </summary>
        protected virtual MContactInformation LoadContactInformation(MOT.Sql.BaseClass row)
        {
            var contactInformation = new MContactInformation();
            contactInformation.Name = (string)row.GetField("Name");
            contactInformation.Title = (string)row.GetField("Title");
            contactInformation.FirstName = (string)row.GetField("FirstName");
            contactInformation.Name2 = (string)row.GetField("Name2");
            contactInformation.Name3 = (string)row.GetField("Name3");
            contactInformation.LastName = (string)row.GetField("LastName");

            contactInformation.Phone = (string)row.GetField("Phone");
            contactInformation.Phone2 = (string)row.GetField("Phone2");
            contactInformation.Phone3 = (string)row.GetField("Phone3");
            contactInformation.Phone4 = (string)row.GetField("Phone4");

            contactInformation.Email = (string)row.GetField("Email");

            contactInformation.Street = (string)row.GetField("Street");
            contactInformation.HouseNr = (string)row.GetField("HouseNr");
            contactInformation.HouseNrInternal = (string)row.GetField("InternalHouseNumber");
            contactInformation.Floor = (string)row.GetField("Floor");
            contactInformation.City = (string)row.GetField("City");
            contactInformation.Zipcode = (string)row.GetField("ZipCode");
            contactInformation.CountryCode = (string)row.GetField("CountryCode");
            contactInformation.Language = (string)row.GetField("Language");
            contactInformation.Location = (string)row.GetField("Location");
            contactInformation.Contact = (string)row.GetField("Contact");
            contactInformation.AdditionalLine = (string)row.GetField("AdditionalLine");
            contactInformation.Company = (string)row.GetField("Company");
            contactInformation.Organization = (string)row.GetField("Organization");
            contactInformation.MediaType = (string)row.GetField("MediaType");
            contactInformation.Company = (string)row.GetField("Company");
            contactInformation.Building = (string)row.GetField("Building");
            contactInformation.NationalIdNr = (string)row.GetField("NationalIdNr");

            return contactInformation;
        }

        protected MContactInformation LoadTaskRegionalContactInformation(QrTaskRegionalContact row)
        {
            // Maps only a subset of the regional contact's columns, with Zip going to Zipcode. All
            // other contact properties keep their defaults.
            return new MContactInformation()
            {
                Name = row.FirstName,
                FirstName = row.FirstName,
                LastName = row.LastName,
                Phone = row.Phone,
                Phone3 = row.Phone3,
                Email = row.Email,
                Street = row.Street,
                City = row.City,
                Zipcode = row.Zip,
                CountryCode = row.CountryCode,
                Language = row.Language
            };
        }

        /// <summary>
        /// Returns true if the task is already checked on MOT, false otherwise
        /// </summary>
        protected virtual bool CheckIfTaskCheckedOnMot(MTask t)
        {
            // The base version marks every task as not checked and returns false. Overrides supply
            // a real check.
            t.TaskCheckedOnMot = false;
            return false;
        }

        protected virtual void LoadTask(MTask t, QrTaskSync qrTask)
        {
            // Runs first, before the remaining loaders fill in related lists for the same task.
            this.Load(t, qrTask);

            this.LoadTaskCustomerAppliance(t);
            this.LoadPositions(t);

            this.LoadContacts(t);
            this.LoadRegionContacts(t);

            this.LoadAttachments(t);
            this.LoadCustomerAttachments(t);
            this.LoadCustomerLocationAttachments(t);
            this.LoadOnDemandDocs(t);

            this.LoadVisits(t);

            this.LoadUsedMaterials(t);

            this.LoadReturnedMaterials(t);

            this.LoadTimeConstraints(t);

            this.LoadPastTimeInfos(t);
            this.LoadPastVisits(t);

            this.LoadReportTemplates(t);
            this.LoadFulfilledReports(t);

            this.LoadDeliveryNotes(t);

            this.LoadMaterialDemands(t);
            this.LoadRequiredMaterials(t);
            this.LoadRequiredMaterialsAttachments(t);

            this.LoadRequiredServices(t);

            this.LoadRequiredInstruments(t);

            this.LoadTaskNotices(t);

            this.LoadTaskSubStatusFsm(t);

            this.LoadTaskTypeQueryList(t);

            this.LoadDefaultPrintDevice(t);

            this.LoadTaskInvoicePosition(t);

            // Clears any earlier form references so that task and project forms are not appended
            // twice. Task forms go first, then project forms.
            t.FormIds?.Clear();

            this.LoadTaskForms(t);
            this.LoadProjectForms(t);

            LoadAppBookingSlotTypes(t);
        }

        private void LoadAppBookingSlotTypes(MTask mTask)
        {
            // Takes the slot-type entries stored under the task id and keeps only their SlotType
            // values.
            mTask.AllowedSlotTypes = qrAppBookingTimeSlotTypes[mTask.Id]
                .Select(t => t.SlotType).ToList();
        }

        private void LoadProjectForms(MTask t)
        {


            //lade die forms von Projekt
            if (t.FieldMap.TryGetValue("ProjectId", out object projobj) && projobj is int projId)
            {
                // Project forms are added only when FieldMap holds ProjectId as a boxed int. Each
                // entry, ordered by SEQUENCE, becomes a Project form owned by that project id,
                // with a config id but no form id.
                t.FormIds ??= new List<MFormIns>();
                t.FormIds.AddRange(qrProjectFormsLkp[t.Id]?.OrderBy(x => x.SEQUENCE)
                               .Select(
                                   x => new MFormIns()
                                   {
                                       ConfigId = x.FORMCONFIGID,
                                       FormType = "Project",
                                       OwnerId = projId
                                   }));
               
            }

        }
            
        private void LoadTaskForms(MTask t)
        {
            t.FormIds ??= new List<MFormIns>();
            // Keeps query rows whose MASTER_ID is this task, ordered by SEQUENCE. Each becomes a
            // Task form whose owner and task id are both the task id.
            t.FormIds.AddRange(qrTaskForms.Where(x => x.MASTER_ID == t.Id).OrderBy(x => x.SEQUENCE).Select(x => new MFormIns()
            {
                FormId = x.FORMID,
                ConfigId = x.CONFIGID,
                FormType = "Task",
                OwnerId = t.Id,
                TaskId = t.Id
            }).ToList());
        }

        private void LoadTaskInvoicePosition(MTask mTask)
        {
            // Stores the task's invoice position rows under the TaskInvoicePosition key. The list
            // is stored even when it is empty.
            List<QrTaskInvoicePositions> q = qrTaskInvoicePositions.Where(q => q.master_id == mTask.Id).ToList();
            mTask.FieldMap.Add("TaskInvoicePosition", q);
        }

        private void LoadTaskTypeQueryList(MTask mTask)
        {
            List<Dictionary<String, String>> queryList = new List<Dictionary<string, string>>();
            List<QrTaskTypeQueryList> q = qrTaskTypeQueryList.Where(q => q.master_id == mTask.Id).ToList();
            if(q != null) {

                foreach(var i in q) {
                    // Each query row becomes a dictionary with ID, NAME and DESCRIPTION keys. The
                    // resulting list is stored under TASK_TEMPLATE_QUERIES even when there are no
                    // rows.
                    var dictionary = new Dictionary<string, string>();

                    dictionary.Add("ID", i.Id.ToString() ?? "");
                    dictionary.Add("NAME", i.Name);
                    dictionary.Add("DESCRIPTION", i.Description);
                    queryList.Add(dictionary);
                }
            }            
            mTask.FieldMap.Add("TASK_TEMPLATE_QUERIES", queryList);
        }

        private void LoadDefaultPrintDevice(MTask t)
        {
            // Starts from a new device. When there is no current user resource, it returns here
            // with that device unfilled, without the placeholder values.
            t.DefaultPrintDevice = new MPrintDevice();

            MResource resourceModel = MLApplication.MLInstance.ResourceModel.User?.Resource;
            if (resourceModel == null)
            {
                return;
            }
            
            // Check for a non null printerDevice.
            if(resourceModel.ResourceDefPrintDevice == null 
               || resourceModel.DispatchDestination != MResource.DISPATCH_DESTINATION_RESOURCE)
            {
                // Both a missing resource printer and a dispatch destination other than the
                // resource send selection to the overridable fallback.
                ManagePrintDeviceResult(t);
                return;
            }

            // Reached only when the resource has a print device and dispatches to itself.
            ManagePrintDeviceFromResource(resourceModel, t);

        }
        
        /// <summary>
        /// Manages the print device from a resource model
        /// </summary>
        /// <param name="resource"></param>
        /// <param name="t"></param>
        public static void ManagePrintDeviceFromResource(MResource resource, MTask t)
        {
            // There is no printer from the Resource
            if (resource.ResourceDefPrintDevice.Id < 0)
            {
                // Null email address
                if (resource.Email == null)
                {
                    // With no email either, the placeholder device is used instead.
                    DefaultPrintDevice(t);
                    return;
                }

                // Use the resource's email address as print device
                t.DefaultPrintDevice.Id = resource.ResourceDefPrintDevice.Id;
                t.DefaultPrintDevice.Name = resource.Email;
                // The email branch sets no DefaultPrintLocationName.
                t.DefaultPrintDevice.Desc = "Created by ResourcePrintFinderStrategy";
                
                return;
            }

            // With a real printer, its id, name, description and default print location are copied
            // onto the task's device.
            t.DefaultPrintDevice.Id = resource.ResourceDefPrintDevice.Id;
            t.DefaultPrintDevice.Name = resource.ResourceDefPrintDevice.Name;
            t.DefaultPrintDevice.Desc = resource.ResourceDefPrintDevice.Description;
            t.DefaultPrintDevice.DefaultPrintLocationName = resource.ResourceDefPrintDevice.DefaultPrintLocationName;
        }

        /// <summary>
        /// In case there is nothing else to do.
        /// </summary>
        /// <param name="t"></param>
        protected virtual void ManagePrintDeviceResult(MTask t)
        {
            // The base version always falls back to the placeholder device.
            DefaultPrintDevice(t);
        }

        /// <summary>
        /// Create a default print device from the task
        /// </summary>
        /// <param name="t"></param>
        protected static void DefaultPrintDevice(MTask t)
        {
            // Id -1 marks the device as no real printer, in line with the negative-id check in
            // ManagePrintDeviceFromResource.
            t.DefaultPrintDevice.Id = -1;
            t.DefaultPrintDevice.Name = "No default printer";
            t.DefaultPrintDevice.Desc = "--";
            t.DefaultPrintDevice.DefaultPrintLocationName = "No def print loc";
        }
        
    }
}
