/*
 * Turns one QrTaskSync row into a populated MTask, then adds detail collections from query result
 * sets held on TaskSync, each matched to the task through master_id == t.Id. Load copies scalar
 * fields, builds nested objects (execution location, task type, schedule, time info, customer
 * location), and links the customer and root appliance by reference. Later calls fill detail data:
 * LoadTaskCustomerAppliance walks the appliance tree, and the other Load* methods add contacts,
 * visits, documents and materials. Every loader keys on t.Id, so Load must set the id before any
 * of them runs. Most steps are virtual so subclasses can change them.
 */
using System;
using System.Linq;
using ch.evvirel.mlogistics.core;
using EvviRel.AppBase.Utils;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Resourcecalendar;
using MOT.Communication.Datatypes.Task;
using MOT.Sql.task.sync;

namespace MOT.Synchronization
{
    public partial class TaskSync
    {
        public virtual void Load(MTask t, QrTaskSync qry)
        {
            // FieldMap is only created when missing, so entries a caller added beforehand stay in
            // place; the Add calls at the end throw on a Dictionary if one of their keys is
            // already present.
            if (t.FieldMap == null)
                t.FieldMap = new System.Collections.Generic.Dictionary<string, object>();

            t.AccountingInfo = qry.AccountingInfo;
            t.SchedGroupingRole = qry.SchedGroupingRole;
            // t.Id must be set before LoadSplittedBrother and the later lookups, because they all
            // filter their result sets by this id.
            t.Id = qry.master_id;
            t.Hid = qry.THID;
            t.MasterId = qry.MasterId;
            t.ClassId = qry.Cid;
            t.RegionId = qry.RegionId;
            // A missing ResAppId becomes int.MaxValue rather than staying null, so consumers
            // always get a number.
            t.ResAppId = qry.ResAppId ?? int.MaxValue;

            // Runs here because it needs t.Id, which was assigned just above.
            LoadSplittedBrother(t);

            t.OrganizationExternalId = qry.ORGANIZATION_EXTERNAL_ID;
            // Dependency is derived from the type code: 0 gives false, any other value (for
            // example 2) gives true, and the raw code is kept alongside it.
            t.Dependency = qry.DepencencyType != 0;
            t.DependencyType = qry.DepencencyType;

            t.SourceSystem = qry.SourceSystem;
            t.ExternalId = qry.ExternalId;

            t.ExternalId1 = qry.ExternalId1;
            t.ExternalId2 = qry.ExternalId2;
            t.ExternalId3 = qry.ExternalId3;

            t.Boid = qry.BoId;
            t.BoLogisticProvider = qry.LogisticsProvider;
            t.OnHoldAllowed = qry.OnHoldAllowed;
            t.Parkable = qry.Parkable;
            t.SplitAllowed = qry.SplitAllowed;
            t.AutoCompleteIfNoReports = qry.AutoCompleteIfNoReport;
            t.AutoCloseIfNoReports = qry.AutoCloseIfNoReport;

            //Task
            t.Status = qry.Status;
            t.SubStateName = qry.SubStateName;
            t.PreviousStatus = qry.PreviousStatus;

            t.PlanDt = qry.PlanDt;

            t.DeadlineDt = qry.DeadlineDt;
            t.AppointmentBooked = qry.AppointmentBooked;
            t.ComputeTravelTime = qry.COMPUTETRAVELTIME;
            t.AppointmentDone = qry.AppointmentDone;

            t.Duration = qry.Duration;
            t.CreateDt = qry.CreateDt;

            // An SLA interval is built when either bound exists, so it can be open-ended, with
            // StartTime or EndTime null; with neither bound, Sla keeps its previous value.
            if (qry.SlaStart.HasValue || qry.SlaEnd.HasValue)
            {
                t.Sla = new MTimeInterval()
                {
                    StartTime = qry.SlaStart,
                    EndTime = qry.SlaEnd
                };
            }

            // FillTaskInfoMot and FillTaskInfoIDC are virtual so subclasses can change how the
            // info text fields are filled.
            FillTaskInfoMot(t, qry);
            t.InfoSeList = qry.InfoMotTaskList;

            t.Description = qry.Description;
            t.ShortDescription = qry.ShortDescription;
            t.Priority = qry.Priority;
            t.PriorityName = qry.PriorityName;
            t.InternalId = qry.InternalId;
            t.RegionExternalId = qry.RegionalExternalId;
            t.CreationUser = qry.CreateUser;

            FillTaskInfoIDC(t, qry);
            t.CallTime = qry.CallDt;

            t.Support = qry.Support;

            t.TaskCheckedOnMot = qry.CheckedOnMot;

            t.PrintableOnDemand = qry.PrintableOnDemand;
            t.PrintingNeeded = qry.PrintingNeeded;
            t.InWorkBasket = qry.InWorkbasket;
            t.InWorkBasketRead = qry.InWorkBasketRead;
            t.WorkBasketEnabled = qry.WorkBasketEnabled;
            t.ActualPositionLocation = qry.ActualPosLocation;

            t.IsProjectTask = qry.IsProjectTask;
            t.ProjectId = qry.ProjectId ?? -1;

            t.EisRequestId = qry.EisRequestId;

            // The location type starts as whatever GetTaskExecutionLocationType returns for 3. The
            // base implementation returns its argument, so that is 3 unless a network location
            // replaces it further down.
            t.ExecutionLocation = new MExecutionLocation()
            {
                LocationName = qry.ExecLocLocName,
                Description = qry.ExecLocDescription,
                LocationType = GetTaskExecutionLocationType(qry, 3),
                ContactLocation = qry.ContactLocation,
                ContactAdditionalline = qry.ContactAdditionalline,
                CustomerInformation = new MContactInformation()
                {
                    Name = qry.ExecLocCustName,
                    Name2 = qry.ExecLocCustName2,
                    Name3 = qry.ExecLocCustName3,
                    Title = qry.ExecLocCustTitle,
                    FirstName = string.IsNullOrEmpty(qry.ExecLocCustFirstName) && !string.IsNullOrEmpty(qry.ExecLocCustName2) ?
                        qry.ExecLocCustName2 :
                        qry.ExecLocCustFirstName,
                    LastName = qry.ExecLocCustLastName,
                    Phone = qry.ExecLocCustPhone,
                    Phone2 = qry.ExecLocCustPhone2,
                    Phone3 = qry.ExecLocCustPhone3,
                    Phone4 = qry.ExecLocCustPhone4,
                    Email = qry.ExecLocCustEmail,
                    Street = qry.ExecLocCustStreet,
                    HouseNr = qry.ExecLocCustHouseNr,
                    HouseNrInternal = qry.ExecLocCustInternalHouseNr,
                    Floor = qry.ExecLocCustFloor,
                    Room = qry.ExecLocCustRoom,
                    City = qry.ExecLocCustCity,
                    Building = qry.ExecLocCustBuilding,
                    Zipcode = qry.ExecLocCustZipCode,
                    CountryCode = qry.ExecLocCustCountryCode,
                    Language = qry.ExecLocCustLanguage,
                    Location = qry.ExecLocCustLocation,
                    Contact = qry.ExecLocCustContact,
                    ContactName = qry.ExecLocCustContactName,
                    ContactPhone = qry.ExecLocCustContactPhone,
                    AdditionalLine = qry.ExecLocCustAddLine,
                    Company = qry.ExecLocCustCompanyName,
                    Organization = qry.ExecLocCustOrganization
                }
            };

            // The network location exists only when its id has a value, and the location type is
            // then recomputed with argument 2, overriding the earlier result.
            if (qry.NetworkLocationId.HasValue)
            {
                t.ExecutionLocation.NetworkLocation = new MNetworkLocation()
                {
                    City = qry.ExecLocNetCity,
                    Street = qry.ExecLocNetStreet,
                    ZipCode = qry.ExecLocNetZip,
                    Id = qry.NetworkLocationId.Value,
                    ExternalId = qry.ExecLocNetExternalId,
                    CompanyCodeId = qry.CompanyCodeId,
                    Building = qry.ExecLocNetBuilding,
                    Floor = qry.ExecLocNetFloor,
                    Room = qry.ExecLocNetRoom,
                    Name = qry.ExecLocNetName
                };

                t.ExecutionLocation.LocationType = GetTaskExecutionLocationType(qry, 2);
            }

            // Coordinates are taken only as a pair, and GeoLocalized is set only in that case;
            // otherwise it keeps its default.
            if (qry.ExecLocGeoLat.HasValue && qry.ExecLocGeoLon.HasValue)
            {
                t.ExecutionLocation.Location = new MLocation()
                {
                    Latitude = qry.ExecLocGeoLat.Value,
                    Longitude = qry.ExecLocGeoLon.Value
                };
                t.ExecutionLocation.GeoLocalized = qry.Geolocalized;
            }

            t.TaskTemplateColor = qry.TemplateColor;

            t.Restored = qry.Restored;
            t.RestoredNotice = qry.RestoredNotice;
            t.RestoredTime = qry.RestoredTime;
            t.CreditForRefuse = qry.CreditForRefuse;

            // A null TaskTypeBoId is stored as -1. TaskType is rebuilt on every call.
            t.TaskType = new MTaskType()
            {
                BoId = qry.TaskTypeBoId ?? -1,
                Id = qry.TaskTypeId,
                ExternalKey = qry.TaskTypeExternalKey,
                Name = qry.TaskTypeName,
                ShortName = qry.TaskTypeShortName,
                GroupName = qry.TaskTypeGroupName,
                ShowPlannedTime = qry.ShowPlannedTime,
                AddOnPositionsAllowed = qry.AddOnPositionsAllowed,
                OrganizationId = qry.TaskTypeOrganizationId,
                TaskTemplateId = qry.TaskTemplateId,
                NameLabel = qry.TaskTypeNameLabel,
                AllowSingleClosureOnPacket = qry.AllowSingleClosureOnPacket,
                ExternalMapping1 = qry.ExternalMapping1,
                ExternalMapping2 = qry.ExternalMapping2,
                ExternalMapping3 = qry.ExternalMapping3
            };

            // Must stay after TaskType is created and before the MIN_* parameter reads on the time
            // info, which use t.TaskType.
            LoadTaskTypeParams(t);

            // Schedule info is created only when both allocation start and end are non-null; a
            // half-filled interval leaves ScheduleInfo unset.
            if (qry.TaskAllocSchedStart != null && qry.TaskAllocSchedEnd != null)
            {
                t.ScheduleInfo = new MScheduleInfo()
                {
                    ScheduledInterval = new MTimeInterval()
                    {
                        StartTime = qry.TaskAllocSchedStart,
                        EndTime = qry.TaskAllocSchedEnd
                    },
                    Distance = qry.TaskAllocDistance,
                    TravelKm = qry.TaskAllocTravelKm == null ? "" : qry.TaskAllocTravelKm.Value.ToString(),
                    SchedPartTravelKm = qry.TaskAllocSchedPartTravelKm,
                    TravelTime = qry.TaskAllocTravelTime,
                    ExactStartTime = qry.TaskAllocExactStartTime
                };

                // The resource calendar is attached only when the allocation has a calendar id,
                // and its partition fields are copied afterwards onto the new object.
                if (qry.TaskAllocCalId != null)
                {
                    t.ScheduleInfo.ResourceCalendar = new MResourceCalendar()
                    {
                        Id = qry.TaskAllocCalId.Value,
                        Period = new MTimeInterval()
                        {
                            StartTime = qry.TaskAllocCalStart,
                            EndTime = qry.TaskAllocCalEnd
                        }
                    };

                    t.ScheduleInfo.ResourceCalendar.PartitionName = qry.TaskAllocCalPartition;
                    t.ScheduleInfo.ResourceCalendar.Region = qry.TaskAllocCalRegion;
                    t.ScheduleInfo.ResourceCalendar.PartitionType = qry.TaskAllocCalPartitionType;
                    t.ScheduleInfo.ResourceCalendar.PartitionId = qry.TaskAllocCalPartitionId;
                }

                // Falls back to the task's own Duration when the allocation has no duration of its
                // own.
                t.ScheduleInfo.ExactDuration = qry.TaskAllocDuration ?? qry.Duration;
            }

            // TASKALLOCID takes precedence, then TWTASKALLOCID. When both are null, TaskAllocId
            // keeps its existing value.
            if (qry.TASKALLOCID != null)
                t.TaskAllocId = qry.TASKALLOCID.Value;
            else
                if (qry.TWTASKALLOCID != null)
                    t.TaskAllocId = qry.TWTASKALLOCID.Value;

            t.TaskAllocCid = qry.TASKALLOCCID;

            t.ProjectHID = qry.PROJECT_HID;

            // A node is created when NodeState is set, carrying both values.
            if (qry.NodeState != null)
                t.TaskNode = new MTaskNode()
                {
                    State = qry.NodeState,
                    StateTranslated = qry.NodeStateTranslated
                };

            // This covers a row with only a translated state: a node is created holding just
            // StateTranslated. When NodeState was also set, this repeats the same assignment.
            if (qry.NodeStateTranslated != null)
            {
                if (t.TaskNode == null)
                    t.TaskNode = new MTaskNode();

                t.TaskNode.StateTranslated = qry.NodeStateTranslated;
            }

            t.TimeInfo = new MTaskTimeInfo()
            {
                EnterField = qry.TaskWorkEnterField,
                LeaveField = qry.TaskWorkLeaveField,
                PreparationStarted = qry.TaskWorkPreparationstarted,
                FirstPreparationStart = qry.TaskWorkFirstPreparationStart,
                FirstWorkStart = qry.TaskWorkFirstWorkStart,
                WorkStarted = qry.TaskWorkWorkStarted,
                SuspendStarted = qry.TaskWorkSuspendStarted,
                TravelTime = qry.TaskWorkTravelTime,
                PreparationTime = qry.TaskWorkPreparationTime,
                FirstTripStart = qry.TaskWorkFirstTripStart,
                TripStarted = qry.TaskWorkTripStarted,
                WorkTime = qry.TaskWorkWorktime,
                RemoteWorkTime = qry.TaskWorkRemoteWorktime,
                OnsiteWorkTime = qry.TaskWorkOnSiteWorktime,
                PostWorkStarted = qry.TaskWorkPostWorkStarted,
                PostWorkTime = qry.TaskWorkPostWorkTime,
                HomeTrip = qry.TaskWorkIsHomeTrip,
                HomeTripStarted = qry.TaskWorkHomeTripStarted,
                EditedHomeTravelTime = qry.TaskWorkEditedHomeTravelTime,
                HomeTravelTime = qry.TaskWorkHomeTravelTime,
                RemoteWork = qry.TaskWorkRemoteWork,
                PkgDuration = qry.TaskWorkPkDuration,
                RestDuration = qry.TaskWorkRestDuration
            };

            // The minimum times come from task type parameters by key. They are assigned after
            // TimeInfo is built so they are not lost when the object is replaced.
            t.TimeInfo.MinimumTravelTime = t.TaskType.ParameterValueAsInt("MIN_TRAVEL_TIME");
            t.TimeInfo.MinimumWorkTime = t.TaskType.ParameterValueAsInt("MIN_WORK_TIME");
            t.TimeInfo.MinimumRemoteWorkTime = t.TaskType.ParameterValueAsInt("MIN_REMOTE_WORK_TIME");
            t.TimeInfo.MinimumOnSiteWorkTime = t.TaskType.ParameterValueAsInt("MIN_ONSITE_WORK_TIME");
            t.TimeInfo.MinimumPreparationTime = t.TaskType.ParameterValueAsInt("MIN_PREPARATION_TIME");

            // The first customer row for this task is used, and Customer becomes null when none
            // matches.
            t.Customer = qrTaskCustomer.FirstOrDefault(x => x.master_id == t.Id);
            if (qry.CustLocId != null)
            {
                // CustLocClassid is read with .Value, so a row that has CustLocId must also carry
                // a class id; otherwise this throws InvalidOperationException.
                t.CustomerLocation = new MCustomerLocation()
                {
                    Id = qry.CustLocId.Value,
                    ClassId = qry.CustLocClassid.Value,
                    Description = qry.Description,
                    LocationName = qry.CustLocLocationName,
                    CustLocNo = qry.CustLocCustLocNo,
                    CallTakerNotice = qry.CustLocCallTakerNotice,
                    ContactName = qry.CustLocContactName,
                    ContactPhone = qry.CustLocContactPhone,
                    AdditionalLine = qry.CustLocAdditionalLine
                };

                // Customer location coordinates, like the execution location ones, are set only
                // when both latitude and longitude are present.
                if (qry.CustLocGeoLatitude.HasValue && qry.CustLocGeoLongitude.HasValue)
                    t.CustomerLocation.Location =
                        new MLocation()
                        {
                            Latitude = qry.CustLocGeoLatitude.Value,
                            Longitude = qry.CustLocGeoLongitude.Value
                        };
            }

            // Appliance lookup takes two steps: first the root row for this task, then the
            // appliance whose Id equals that root's appliance id. Only the reference is set here;
            // contracts, history and children are filled by LoadTaskCustomerAppliance.
            var appRoot = qrTaskSyncCustApplianceRoot.FirstOrDefault(x => x.master_id == t.Id);
            if (appRoot != null)
            {
                if (appRoot.CustRootApplianceId != null)
                {
                    t.CustomerAppliance =
                        qrTaskCustomerAppliances.FirstOrDefault(x => x.Id == appRoot.CustRootApplianceId.Value);
                }
            }

            t.FieldMap.Add("BUSINESS_UNIT_ID", qry.BusinessUnitId);
            t.FieldMap.Add("BUSINESS_UNIT_EXTERNAL_ID", qry.BusinessUnitExternalId);
            t.FieldMap.Add("BUSINESS_UNIT_NAME", qry.BuName);

            // When no rows match, the result is an empty list, never null.
            t.TaskAlloweddServicesIds =
                qrTaskAllowedServicesIds.Where(x => x.master_id == t.Id).ToList();

            t.CommonKey = qry.CommonKey;

            t.ForcedRemoteWork = qry.ForcedRemoteWork;
            t.ExternalState = qry.ExternalState;

            // ProjectId goes into FieldMap as the raw nullable value, while t.ProjectId above
            // holds -1 for null.
            t.FieldMap.Add("ProjectId", qry.ProjectId);
            t.FieldMap.Add("PROJECTNAME", qry.PROJECTNAME);
        }

        /// <summary>
        /// Fill the Task IDC info field. 
        /// </summary>
        /// <param name="t"></param>
        /// <param name="qry"></param>
        protected virtual void FillTaskInfoIDC(MTask t, QrTaskSync qry)
        {
            // Virtual hook; the base implementation copies the value straight from the row.
            t.InfoIdc = qry.InfoIdc;
        }

        protected virtual void FillTaskInfoMot(MTask t, QrTaskSync qry)
        {
            // The MOT info text from the row is stored in InfoSe.
            t.InfoSe = qry.InfoMot;
        }

        /// <summary>
        /// Load the splitted brother ids. Only if it was splitted.
        /// </summary>
        /// <param name="t"></param>
        protected virtual void LoadSplittedBrother(MTask t)
        {
            // Every call assigns a new list, so a task that was never split ends up with an empty
            // list rather than null.
            var asSplitted = qrSplittedBrotherIds.Where(x => x.master_id == t.Id);

            t.SplittedBrotherIds = new System.Collections.Generic.List<int?>();
            foreach (var item in asSplitted)
                t.SplittedBrotherIds.Add(item.id);
        }

        /// <summary>
        /// The base implementation ignores the row and returns locTypeNetwork unchanged; overrides
        /// can choose the type from the row's data.
        /// </summary>
        protected virtual int GetTaskExecutionLocationType(QrTaskSync qrTask, int locTypeNetwork)
        {
            return locTypeNetwork;
        }

        #region Customer Appliance

        /// <summary>
        /// Entry point for appliance details. It depends on Load having set CustomerAppliance and
        /// does nothing when no appliance was linked.
        /// </summary>
        public void LoadTaskCustomerAppliance(MTask t)
        {
            if (t.CustomerAppliance == null)
                return;

            LoadCustomerAppliance(t, t.CustomerAppliance);
        }

        /// <summary>
        /// Only appliances that are QrTaskCustomerAppliance rows are expanded; any other
        /// implementation returns untouched. The method recurses through children, so the whole
        /// tree under the root gets loaded.
        /// </summary>
        protected virtual void LoadCustomerAppliance(MTask t, ICustomerAppliance app)
        {
            if (app == null)
                return;

            QrTaskCustomerAppliance qry = app as QrTaskCustomerAppliance;

            if (qry == null)
                return;

            // ApplianceMaster is rebuilt from the row's master columns on every call.
            app.ApplianceMaster = new MApplianceMaster
            {
                Description = qry.AmDescription,
                MaterialKey = qry.ExternalKey,
                MainGroup = qry.MainGroup,
                ExternalId2 = qry.ExternalId2
            };

            // ServiceContracts is always reset to a new list, so it is empty but non-null when no
            // contracts match. The contract rows themselves are added and then modified in place.
            app.ServiceContracts = new System.Collections.Generic.List<ICustomerApplianceContract>();
            foreach (var qrContr in qrTaskApplianceContracts.Where(x => x.CustApplianceId == app.Id))
            {
                app.ServiceContracts.Add(qrContr);

                //load MaintenanceVariant
                MMaintenanceVariant maintenanceVariant = null;
                // A maintenance variant is built only when the contract references one. Its items
                // are matched by variant id, so contracts sharing a variant each get their own
                // copy of the same items.
                if (qrContr.MaintenanceVariantId != null)
                {
                    maintenanceVariant = new MMaintenanceVariant();
                    maintenanceVariant.Description = qrContr.MaintenanceVariantDescription;
                    maintenanceVariant.Items = new System.Collections.Generic.List<MMaintenanceItem>();

                    foreach (var qrMaintItem in qrTaskApplianceContractMaintItems.Where(x =>
                        x.MaintenanceVariantId == qrContr.MaintenanceVariantId))
                        maintenanceVariant.Items.Add(new MMaintenanceItem()
                        {
                            Included = qrMaintItem.Included,
                            MainGroup = qrMaintItem.MainGroup,
                            Group = qrMaintItem.GroupName,
                            SubGroup = qrMaintItem.SubGroup
                        });

                    qrContr.MaintenanceVariant = maintenanceVariant;
                }
            }

            // History is loaded before attachments. Unlike contracts, history stays null when
            // there are no entries.
            LoadCustomerApplianceHistory(t, app);

            // Attachments always start as a new empty collection, so the attachment loader adds to
            // a clean list.
            app.Attachments = new ObservableRangeCollection<MAttachment>();
            LoadCustomerApplianceAttachments(t, app);

            // Children are found by ParentId and snapshotted with ToList before the recursion, and
            // ChildAppliances is created only when at least one child exists.
            foreach (QrTaskCustomerAppliance child in qrTaskCustomerAppliances.Where(x => x.ParentId == app.Id).ToList())
            {
                if (app.ChildAppliances == null)
                    app.ChildAppliances = new System.Collections.Generic.List<ICustomerAppliance>();

                app.ChildAppliances.Add(child);

                LoadCustomerAppliance(t, child);
            }
        }

        protected virtual void LoadCustomerApplianceHistory(MTask t, ICustomerAppliance app)
        {
            // The history rows are added as they are, and the list is created lazily on the first
            // match.
            foreach (QrTaskApplianceHistory qrHist in qrTaskApplianceHistory.Where(x => x.ApplianceId == app.Id))
            {
                if (app.ApplianceHistory == null)
                    app.ApplianceHistory = new System.Collections.Generic.List<ICustomerApplianceHistory>();

                app.ApplianceHistory.Add(qrHist);
            }
        }

        protected virtual bool FilterAttachment(MAttachment att)
        {
            // The base implementation returns false for every attachment; subclasses can override
            // it with their own rule.
            return false;
        }

        #endregion

        #region Contact

        public virtual void LoadContacts(MTask t)
        {
            // Contacts stays null when no contact rows match, because the list is created only for
            // the first match.
            foreach (var p in qrContacts.Where(p => p.master_id == t.Id))
            {
                var contact = new MTaskContact();
                if (t.Contacts == null) t.Contacts = new System.Collections.Generic.List<MTaskContact>();
                t.Contacts.Add(contact);
                contact.Id = p.Id;
                contact.ContactType = p.Type;
                contact.Reference = p.Reference;
                contact.JobTitle = p.JobTitle;

                contact.ContactInformation = LoadContactInformation(p);
            }
        }

        public virtual void LoadRegionContacts(MTask t)
        {
            // Like Contacts, RegionContacts is created lazily and stays null when there are no
            // rows.
            foreach (var p in qrRegionalContacts.Where(p => p.master_id == t.Id))
            {
                var regionContactInfo = new MRegionContactInfo();
                if (t.RegionContacts == null) t.RegionContacts = new System.Collections.Generic.List<MRegionContactInfo>();
                t.RegionContacts.Add(regionContactInfo);

                regionContactInfo.ContactInformation = LoadTaskRegionalContactInformation(p);

                // Overwrites any Name set by LoadTaskRegionalContactInformation. string.Join
                // treats null as empty, so FirstName null and LastName "Meier" give " Meier",
                // which Trim turns into "Meier".
                regionContactInfo.ContactInformation.Name = string.Join(" ", new string[] { p.FirstName, p.LastName }).Trim();
                regionContactInfo.ContactInformation.FirstName = p.FirstName;
                regionContactInfo.ContactInformation.LastName = p.LastName;
                regionContactInfo.ContactType = p.ContactType;
            }
        }
        #endregion

        #region OnDemand

        /// <summary>
        /// Load OnDemand FormDoc and Doc Data
        /// </summary>
        /// <param name="t"></param>
        public virtual void LoadOnDemandDocs(MTask t)
        {
            // OnDemandDocs stays null when the task has no on-demand documents.
            foreach (var p in qrOnDemandDocs.Where(p => p.master_id == t.Id))
            {
                var tempDoc = new MTaskTemplateAllowedDoc();
                tempDoc.Id = p.Id;
                tempDoc.Cid = p.Cid;
                tempDoc.Hid = p.DOCHID;
                tempDoc.Name = p.Name;
                tempDoc.Description = p.Description;

                if (t.OnDemandDocs == null) t.OnDemandDocs = new System.Collections.Generic.List<MTaskTemplateAllowedDoc>();
                t.OnDemandDocs.Add(tempDoc);
            }
        }

        #endregion

        #region TaskVisits

        public virtual void LoadVisits(MTask t)
        {
            // TaskVisits is always non-null after this method, so the count logged below is 0 when
            // nothing matches.
            if (t.TaskVisits == null)
                t.TaskVisits = new System.Collections.Generic.List<MTaskVisit>();
            foreach (var p in qrVisits.Where(p => p.master_id == t.Id))
            {
                MTaskVisit mTv;
                t.TaskVisits.Add(mTv = new MTaskVisit
                {
                    TaskWorkId = p.Id,
                    User = string.Join(" ", new string[] { p.FirstName, p.LastName }),
                    EnterField = p.EnterField,
                    LeaveField = p.LeaveField,
                    StartWork = p.StartWork,
                    EndWork = p.EndWork,
                    WorkTime = p.WorkTime,
                    TaskAllocId = p.TAID,
                    TaskAllocCId = p.TACID
                });
            }

            // Records the visit count in the shared loadStringBuilder, which collects progress
            // text across loaders.
            loadStringBuilder.AppendLine("LoadVisits: " + t.TaskVisits.Count.ToString());
        }
        #endregion

        #region UsedMaterials

        public virtual void LoadUsedMaterials(MTask t)
        {
            // Each material is created by the overridable factory and then filled from its row by
            // InitUsedMat, so subclasses can supply a derived type.
            foreach (var p in qrUsedMaterials.Where(p => p.master_id == t.Id))
            {
                var tum = _buildUsedMat();
                InitUsedMat(tum, p);
                if (t.UsedMaterials == null) t.UsedMaterials = new System.Collections.Generic.List<MTaskUsedMaterial>();
                t.UsedMaterials.Add(tum);
            }
            // Guarantees UsedMaterials is non-null, as an empty list, even when no rows match.
            if (t.UsedMaterials == null)
                t.UsedMaterials = new System.Collections.Generic.List<MTaskUsedMaterial>();
        }

        /// <summary>
        /// Factory hook for LoadUsedMaterials; the base implementation returns a plain
        /// MTaskUsedMaterial.
        /// </summary>
        protected virtual MTaskUsedMaterial _buildUsedMat()
        {
            return new MTaskUsedMaterial();
        }
        #endregion
    }
}
