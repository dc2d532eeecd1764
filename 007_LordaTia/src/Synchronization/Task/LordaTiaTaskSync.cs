/*
 * Extends the generic task synchronization with model-specific data. Extra sub-queries are added
 * to the multiple query request, their results are kept in fields after parsing, and each task
 * built from the sync is enriched from them. Every task is created as MWCTaskSe. LoadTask first
 * runs the base loading and then a fixed series of loaders, each of which picks this task's rows
 * by master_id. The cached lists are set only in ParseResult, so task loading depends on that call
 * having run first on the same instance.
 */
using ch.evvirel.mlogistics.core;
using EvviRel.AppBase.Log;
using MOT.Query;
using MOT.Sql.task.sync;
using MOT.Synchronization;
using System;
using System.Collections.Generic;
using System.Linq;
using EvveTra.Communication.Datatypes.Task;
using EvveTra.Sql.SE.task.sync;
using QrTaskContact = EvveTra.Sql.SE.task.sync.QrTaskContact;
using static MOT.MLApplication;

namespace LordaTia.Synchronization.Task
{
    public class LordaTiaTaskSync : TaskSync
    {
        /// <summary>
        /// These fields hold the results of the extra sub-queries. They stay null until ParseResult
        /// fills them, and the Load helpers read them for every task.
        /// </summary>
        private QueryList<QrTHI_SAPCRM> qrThiSapcrm = null;
        private QueryList<QrBOM_List> qrBomList = null;
        private QueryList<QrP2CInformation> qrP2CInfo = null;
        private QueryList<QrClosedTaskReportInfo> qrClosedTaskReportInfo = null;
        private QueryList<QrTaskContact> qrWcContacts = null;
        private QueryList<QrSuggestedMaterials> qrTaskSuggestedMaterials = null;
        private QueryList<QrDHL_ReturnURL> qrDhlReturnUrl = null;

        protected override void AddSubQueries(MultipleQueryRequest mqr, bool partial, TaskSyncParameters parameters)
        {
            base.AddSubQueries(mqr, partial, parameters);

            // Chek if SubRequest for QrTaskRequiredMaterial is added (would occure, if Option TaskSyncRequiredMaterial is set)
            // Add with custom limit for query, because default max count limit of 1000 is not enough
            if (!mqr.ContainsSubRequest(QrTaskRequiredMaterial.GetQueryRequest(null, null, null, null, false))) {
                // The request with a null limit serves only as the probe for ContainsSubRequest.
                // The request actually added carries the 100000 limit, which is the same limit the
                // task contact query below uses.
                mqr.AddSubRequest<QrTaskRequiredMaterial>(QrTaskRequiredMaterial.GetQueryRequest(null, null, null, 100000, false));
            }

            //Model Specific Tables
            mqr.AddSubRequest<QrTHI_SAPCRM>(QrTHI_SAPCRM.GetQueryRequest(null, null, null, null, false));
            mqr.AddSubRequest<QrBOM_List>(QrBOM_List.GetQueryRequest(null, null, null, null, false));
            mqr.AddSubRequest<QrP2CInformation>(QrP2CInformation.GetQueryRequest(null, null, null, null, false));
            mqr.AddSubRequest<QrClosedTaskReportInfo>(QrClosedTaskReportInfo.GetQueryRequest(null, null, null, null, false));
            mqr.AddSubRequest<QrSuggestedMaterials>(QrSuggestedMaterials.GetQueryRequest(null, null, null, null, false));
            mqr.AddSubRequest<QrTaskContact>(QrTaskContact.GetQueryRequest(null, null, null, 100000, false));
            // Unlike the other sub-queries, the DHL return URL query is scoped to the logged-in
            // user's organization.
            mqr.AddSubRequest<QrDHL_ReturnURL>(QrDHL_ReturnURL.GetQueryRequest(MLInstance.ResourceModel.User.OrganizationId, null, null, null, null, false));
        }

        protected override void ParseResult(MultipleQueryRequest mqr)
        {
            base.ParseResult(mqr);

            qrThiSapcrm = mqr.GetQueryList<QrTHI_SAPCRM>();
            qrBomList = mqr.GetQueryList<QrBOM_List>();
            qrP2CInfo = mqr.GetQueryList<QrP2CInformation>();
            qrClosedTaskReportInfo = mqr.GetQueryList<QrClosedTaskReportInfo>();
            qrTaskSuggestedMaterials = mqr.GetQueryList<QrSuggestedMaterials>();
            qrWcContacts = mqr.GetQueryList<QrTaskContact>();
            qrDhlReturnUrl = mqr.GetQueryList<QrDHL_ReturnURL>();
        }

        /// <summary>
        /// Every task gets the same MWCTaskSe type whatever its group, and the group name is only
        /// logged. The loaders rely on this, because they cast to MWCTaskSe and throw
        /// ArgumentException for any other type.
        /// </summary>
        protected override MOT.Communication.Datatypes.Task.MTask CreateTask(QrTaskSync qry)
        {
            Logger.info("LordaTiaTaskBuilder : Creating Task.");
            string taskGroupName = qry.TaskTypeGroupName;
            Logger.info("LordaTiaTaskBuilder : Task Group: " + taskGroupName);

            return new MWCTaskSe();
        }

        protected override void LoadTask(MOT.Communication.Datatypes.Task.MTask t, QrTaskSync qrTask)
        {
            // The base load runs first, so any contacts it sets are discarded afterwards by
            // LoadWcTaskContacts.
            base.LoadTask(t, qrTask);
            LoadThiSapCrm(t);
            LoadBOM(t);
            LoadP2CInfo(t);
            LoadClosedTaskReportInfo(t);
            LoadWcTaskContacts(t);
            LoadSuggestedMaterial(t);
            LoadDhlReturnUrl(t);
        }

        private void LoadSuggestedMaterial(MOT.Communication.Datatypes.Task.MTask t)
        {
            var wcTask = t as MWCTaskSe;

            // The list is rebuilt for every load, so earlier entries are not kept. A task with no
            // matching rows ends up with an empty list.
            wcTask.SuggestedMaterials = new List<MWCTaskSuggestedMaterial>();
            foreach (var record in qrTaskSuggestedMaterials.Where(n => n.master_id == t.Id))
            {
                var suggestedMaterial = new MWCTaskSuggestedMaterial()
                {
                    Id = record.Id,
                    TaskId = record.master_id,
                    MaterialMasterId = record.MaterialId,
                    Quantity = record.Quantity,
                };

                suggestedMaterial.MaterialMaster = getMaterialMaster(record.MaterialId);

                if (suggestedMaterial is not null)
                {
                    wcTask.SuggestedMaterials.Add(suggestedMaterial);
                }
            }
        }

        private void LoadWcTaskContacts(MOT.Communication.Datatypes.Task.MTask t)
        {
            // Any contacts already on the task, including those set by the base load, are
            // discarded. Afterwards the list holds only WC contact rows whose master_id equals the
            // task id, or is empty.
            if (t.Contacts is null)
            {
                t.Contacts = new List<MOT.Communication.Datatypes.Task.MTaskContact>();
            }
            else {
                t.Contacts.Clear();
            }

            // Each matching row becomes an MWCTaskContact whose address comes from the overridden
            // LoadContactInformation, which adds the WC-specific fields.
            if (qrWcContacts != null && qrWcContacts.Any())
            {
                //Add WC specific Task Contacts
                t.Contacts.AddRange(qrWcContacts.Where(p => p.master_id == t.Id).Select(qr => new MWCTaskContact()
                {
                    Id = qr.Id,
                    ContactType = qr.Type,
                    Reference = qr.Reference,
                    JobTitle = qr.JobTitle,
                    ContactInformation = LoadContactInformation(qr),
                }));
            }
        }
        private void LoadClosedTaskReportInfo(MOT.Communication.Datatypes.Task.MTask mTask)
        {
            var wcSeTask = mTask as MWCTaskSe;
            if (wcSeTask is null)
            {
                throw new ArgumentException("Unexpected task type received.");
            }

            // A new list is always created, and ReportsCount then mirrors its size. A task without
            // report rows therefore ends with an empty list and a count of 0.
            wcSeTask.ClosedTaskReportInfo = new List<MWCClosedTaskReportInfo>();
            foreach (var record in qrClosedTaskReportInfo.Where(r => r.master_id == wcSeTask.Id))
            {
                var closedTaskReport = new MWCClosedTaskReportInfo();
                closedTaskReport.ReportId = record.ReportId;
                closedTaskReport.PrintedOnce = record.PrintedOnce;
                closedTaskReport.CreationDate = record.CreationTimeStamp;
                closedTaskReport.DestinationStatus = record.DestinationStatus;
                closedTaskReport.PrintReady = record.PrintReady;
                closedTaskReport.Printable = record.Printable;
                closedTaskReport.ReportTemplateId = record.ReportTemplateId;
                closedTaskReport.ReportTemplateName = record.ReportTemplateName;
                wcSeTask.ClosedTaskReportInfo.Add(closedTaskReport);
            }
            wcSeTask.ReportsCount = wcSeTask.ClosedTaskReportInfo.Count;
        }
        private void LoadP2CInfo(MOT.Communication.Datatypes.Task.MTask mTask)
        {
            var wcSeTask = mTask as MWCTaskSe;
            if (wcSeTask is null)
            {
                throw new ArgumentException("Unexpected task type received.");
            }

            // Only the first row for the task is used. Without one, ExistsOfferP2CInFinalState and
            // VatPerc keep whatever values the task already had.
            var p2cInfoSql = qrP2CInfo.FirstOrDefault(x => x.master_id == wcSeTask.Id);
            if (p2cInfoSql is null)
            {
                return;
            }

            wcSeTask.ExistsOfferP2CInFinalState = p2cInfoSql.ExistsOfferP2CInFinalState;
            wcSeTask.VatPerc = p2cInfoSql.PriceGroupTax;
        }

        private void LoadBOM(MOT.Communication.Datatypes.Task.MTask mTask)
        {
            var wcSeTask = mTask as MWCTaskSe;
            if (wcSeTask is null)
            {
                throw new ArgumentException("Unexpected task type received.");
            }

            // FirstOrDefault serves only as an existence check. With no BOM rows for the task,
            // BomListID is left as it was, possibly null.
            var bom = qrBomList.FirstOrDefault(x => x.master_id == wcSeTask.Id);
            if (bom is null)
            {
                return;
            }

            // An existing list is appended to rather than replaced, so ids already on the task
            // stay. Each added MaterialId may be null.
            wcSeTask.BomListID ??= new List<int?>();
            foreach (var element in qrBomList.Where(x => x.master_id == wcSeTask.Id))
            {
                wcSeTask.BomListID.Add(element.MaterialId);
            }
        }

        private void LoadThiSapCrm(MOT.Communication.Datatypes.Task.MTask mTask)
        {
            var wcSeTask = mTask as MWCTaskSe;
            if (wcSeTask is null)
            {
                throw new ArgumentException("Unexpected task type received.");
            }
            // Only the first matching row is used. With no row, none of the appliance, prepaid,
            // measurement or contract fields below are touched.
            var THI_SUCC = qrThiSapcrm.FirstOrDefault(x => x.master_id == wcSeTask.Id);

            if (THI_SUCC is null) {
                return;
            }

            wcSeTask.ApplianceBrand = THI_SUCC.ApplianceBrand;
            wcSeTask.ApplianceBackdeskInfo = THI_SUCC.ApplianceBackdeskInfo;
            wcSeTask.ApplianceBackdeskInfoCrmPlanner = THI_SUCC.ApplianceBackdeskInfoCrmPlanner;
            wcSeTask.ApplianceBrandCode = THI_SUCC.ApplianceBrandCode;
            wcSeTask.ApplianceCommercialCode = THI_SUCC.ApplianceCommercialCode;
            wcSeTask.ApplianceDescription = THI_SUCC.ApplianceDescription;
            wcSeTask.ApplianceModelNumber = THI_SUCC.ApplianceModelNumber;
            wcSeTask.ApplianceProductFamily = THI_SUCC.ApplianceProductFamily;
            wcSeTask.ApplianceProductFamilyCode = THI_SUCC.ApplianceProductFamilyCode;
            wcSeTask.AppliancePurchaseDate = THI_SUCC.AppliancePurchaseDate;
            wcSeTask.ApplianceSerialNumber = THI_SUCC.ApplianceSerialNumber;
            wcSeTask.ApplianceIndustrialCode = THI_SUCC.ApplianceIndustrialCode;
            wcSeTask.ApplianceSubArtGroup = THI_SUCC.ApplianceSubartGroup;
            wcSeTask.ApplianceSubArtGroupCode = THI_SUCC.ApplianceSubartGroupCode;
            wcSeTask.OrderingParty = THI_SUCC.OrderingParty;
            wcSeTask.PoNumberSold = THI_SUCC.PONumberSold;
            wcSeTask.JobNotes = THI_SUCC.JobNotes;
            wcSeTask.HistoryUrl = THI_SUCC.HistoryUrl;
            wcSeTask.PsiUrl = THI_SUCC.PsiUrl;
            wcSeTask.Prepaid = THI_SUCC.IsPrepaid;
            wcSeTask.LabourOnly = THI_SUCC.LabourOnlyPerc;
            wcSeTask.PrepaidAmount = THI_SUCC.PrepaidAmount;
            wcSeTask.NoteSecondVisit = THI_SUCC.NoteSecondVisit;
            wcSeTask.NoteSecondVisitOnHold = THI_SUCC.NoteSecondVisitOnHold;
            wcSeTask.MeasurementNeeded = THI_SUCC.MeasurementNeeded;
            // A measurement that is not needed counts as already existing. For example,
            // MeasurementNeeded false gives true whatever the row says, while MeasurementNeeded
            // true with MeasurementAlreadyExists false gives false.
            wcSeTask.MeasurementAlreadyExists = !THI_SUCC.MeasurementNeeded || THI_SUCC.MeasurementAlreadyExists;
            wcSeTask.ChargeMeasurementCost = THI_SUCC.ChargeMeasurement;
            wcSeTask.ContractData ??= new MWCContractData();
            wcSeTask.ContractData.Balance = Convert.ToDouble(THI_SUCC.Balance);
            wcSeTask.ContractData.ContractNumber = THI_SUCC.ContractNumber;
            wcSeTask.ContractData.ContractType = THI_SUCC.ContractType;
            wcSeTask.ContractData.CustomerNumber = THI_SUCC.CustomerNumber;
            wcSeTask.ContractData.ContractStartDate = THI_SUCC.ContractStartDate;
            wcSeTask.ContractData.ContractEndDate = THI_SUCC.ContractEndDate;
        }

        private void LoadDhlReturnUrl(MOT.Communication.Datatypes.Task.MTask mTask)
        {
            var wcSeTask = mTask as MWCTaskSe;
            if (wcSeTask is null)
            {
                throw new ArgumentException("Unexpected task type received.");
            }

            // With no row for the task, dhl is null and the first access to it throws. The catch
            // then sets DhlReturnUrl to null, and the same happens when Street is null.
            var dhl = qrDhlReturnUrl.FirstOrDefault(x => x.master_id == wcSeTask.Id);

            try
            {
                // Splits a street line into a name and a trailing number: the lazy first group
                // stops before optional whitespace followed by final digits. For example,
                // Hauptstrasse 12 gives Hauptstrasse and 12, while Ringweg gives Ringweg and an
                // unmatched second group.
                var match = System.Text.RegularExpressions.Regex.Match(dhl.Street, @"^(.*?)(?:\s*(\d+))?$");
                // A separate HouseNumber from the row takes precedence. Only when it is null is
                // the number parsed from the street used, and that is an empty string if the
                // street ends without digits.
                string houseNumber = dhl.HouseNumber != null ? dhl.HouseNumber : match?.Groups[2]?.ToString();

                // The sender values are URL encoded before they are appended.
                wcSeTask.DhlReturnUrl = dhl.StaticUrl + "&CustomerReference=Reparaturkunde-" + dhl.ExternalId2 + "&ShipmentReference=Verwerter-" + dhl.ExternalId2 
                    + "&senderName1=" + EncodeQueryValue(dhl.CustomerName) 
                    + "&senderStreet=" + EncodeQueryValue(match?.Groups[1]) + "&senderStreetNumber=" + EncodeQueryValue(houseNumber) 
                    + "&senderCity=" + EncodeQueryValue(dhl.City) + "&senderZip=" + EncodeQueryValue(dhl.CustomerZip) 
                    + "&ADDR_SEND_EMAIL=" + EncodeQueryValue(dhl.Email);
            }
            catch (Exception)
            {
                wcSeTask.DhlReturnUrl = null;
            }
        }

        /// <summary>
        /// Turns null into an empty string and percent-encodes anything else by its ToString. For
        /// example, a space becomes %20 and an ampersand becomes %26, so a value cannot split the
        /// query string into extra parameters.
        /// </summary>
        private static string EncodeQueryValue(object value)
        {
            return value == null ? string.Empty : Uri.EscapeDataString(value.ToString());
        }

        protected override MOT.Communication.Datatypes.Task.MContactInformation LoadContactInformation(MOT.Sql.BaseClass row)
        {
            // Starts from the base contact information and adds the extra address, phone,
            // language, tax and Peppol fields. Each field is read with an as-string cast, so a
            // value that is not a string ends up null.
            return new MWCContactInformation(base.LoadContactInformation(row)) {
                District = row.GetField("District") as string,
                StrSuppl1 = row.GetField("StrSuppl1") as string,
                StrSuppl2 = row.GetField("StrSuppl2") as string,
                StrSuppl3 = row.GetField("StrSuppl3") as string,
                AddressNote = row.GetField("AddressNote") as string,
                Phone4 = row.GetField("Phone4") as string,
                Language = row.GetField("Language") as string,
                TaxNumber = row.GetField("TaxNumber") as string,
                PeppolId = row.GetField("PeppolId") as string,
            };
        }
    }
}
