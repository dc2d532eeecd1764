/*
 * Exposes one result row of the query named by Queryname as a typed object, and runs that query.
 * Each property getter reads a field from the inherited BaseClass store using a string key spelled
 * like the property. It converts that value, mostly through a MOT.Query.Deserializer helper. Each
 * setter writes back under the same key. The six static methods each build a QueryRequest with the
 * same query ID and SQL version, and copy optional parameters, filter clauses and ordering clauses
 * onto it. They then run it with an event callback, run it synchronously and parse the rows into
 * T, or return it unexecuted.
 */
using ch.evvirel.mlogistics.core;
using EvviRel.AppBase;
using MOT.Query;
using System;
using System.Collections.Generic;
using System.Threading;
using MOT.Sql;

namespace MOT.Sql.task.sync
{
    /// <summary>
    /// This class is both the row type and the query entry point. Instances keep their values
    /// through the inherited GetField/SetField pair. The static helpers create the requests whose
    /// results are parsed back into BaseClass-derived objects. The generic helpers accept any T
    /// deriving from BaseClass with a parameterless constructor, so rows of this query can be
    /// parsed into a type other than QrTaskSync.
    /// </summary>
    public class QrTaskSync : BaseClass
    {
        /// <summary>
        /// All six static methods put this identifier into QueryRequest.QueryID, so changing it
        /// redirects every request path in this class at once.
        /// </summary>
        private const string Queryname = "MOT.Sql.task.sync.QrTaskSync";
        /// <summary>
        /// All six static methods send this as QueryRequest.SqlVersion next to the ID. Because it
        /// is a constant, callers cannot ask for another version through these helpers.
        /// </summary>
        private const int QuerySqlVersion = 15;

        /// <summary>
        /// Every property follows one pattern. The getter passes the raw value from GetField
        /// through a conversion that matches the property type, and the setter hands the value to
        /// SetField. The literal key strings, not the property name, decide which field is used,
        /// and the getter and setter strings must stay identical or reads and writes address
        /// different fields.
        /// </summary>
        public virtual string AccountingInfo
        {
            get { return MOT.Query.Deserializer.String(GetField("AccountingInfo")); }
            set { SetField("AccountingInfo", value); }
        }

        public virtual string ActualPosLocation
        {
            get { return MOT.Query.Deserializer.String(GetField("ActualPosLocation")); }
            set { SetField("ActualPosLocation", value); }
        }

        /// <summary>
        /// Boolean fields go through Deserializer.Boolean and come out as a plain bool, which
        /// cannot express an absent value. Compare Restored, which uses NullableBoolean and can
        /// return null.
        /// </summary>
        public virtual bool AddOnPositionsAllowed
        {
            get { return MOT.Query.Deserializer.Boolean(GetField("AddOnPositionsAllowed")); }
            set { SetField("AddOnPositionsAllowed", value); }
        }

        /// <summary>
        /// Another plain bool flag read through Deserializer.Boolean. Nothing in this class ties it
        /// to the other permission flags such as AddOnPositionsAllowed or SplitAllowed.
        /// </summary>
        public virtual bool AllowSingleClosureOnPacket
        {
            get { return MOT.Query.Deserializer.Boolean(GetField("AllowSingleClosureOnPacket")); }
            set { SetField("AllowSingleClosureOnPacket", value); }
        }

        /// <summary>
        /// AppointmentBooked and AppointmentDone are two independent keys. Setting one does not
        /// change the other, and the class does not enforce any order between them.
        /// </summary>
        public virtual bool AppointmentBooked
        {
            get { return MOT.Query.Deserializer.Boolean(GetField("AppointmentBooked")); }
            set { SetField("AppointmentBooked", value); }
        }

        public virtual bool AppointmentDone
        {
            get { return MOT.Query.Deserializer.Boolean(GetField("AppointmentDone")); }
            set { SetField("AppointmentDone", value); }
        }

        /// <summary>
        /// AutoCloseIfNoReport and AutoCompleteIfNoReport are separate flags under separate keys.
        /// Both can be true or both false at once, since nothing here relates them.
        /// </summary>
        public virtual bool AutoCloseIfNoReport
        {
            get { return MOT.Query.Deserializer.Boolean(GetField("AutoCloseIfNoReport")); }
            set { SetField("AutoCloseIfNoReport", value); }
        }

        public virtual bool AutoCompleteIfNoReport
        {
            get { return MOT.Query.Deserializer.Boolean(GetField("AutoCompleteIfNoReport")); }
            set { SetField("AutoCompleteIfNoReport", value); }
        }

        /// <summary>
        /// Read with Deserializer.Int into a non-nullable int. Unlike the identifiers read with
        /// NullableInt, such as CustLocId, this property never returns null to callers.
        /// </summary>
        public virtual int BoId
        {
            get { return MOT.Query.Deserializer.Int(GetField("BoId")); }
            set { SetField("BoId", value); }
        }

        public virtual string BuName
        {
            get { return MOT.Query.Deserializer.String(GetField("BuName")); }
            set { SetField("BuName", value); }
        }

        /// <summary>
        /// This string key is separate from BusinessUnitId below, which is an int. The class keeps
        /// no link between the external and the internal identifier.
        /// </summary>
        public virtual string BusinessUnitExternalId
        {
            get { return MOT.Query.Deserializer.String(GetField("BusinessUnitExternalId")); }
            set { SetField("BusinessUnitExternalId", value); }
        }

        /// <summary>
        /// A non-nullable int, so a missing business unit cannot show up here as null.
        /// </summary>
        public virtual int BusinessUnitId
        {
            get { return MOT.Query.Deserializer.Int(GetField("BusinessUnitId")); }
            set { SetField("BusinessUnitId", value); }
        }

        /// <summary>
        /// Unlike most properties, the getter skips the Deserializer and casts the stored value
        /// directly to the non-nullable DateTime. The field must therefore hold a DateTime when
        /// read, whereas the other date properties cast to DateTime? and tolerate null.
        /// </summary>
        public virtual DateTime CallDt
        {
            get { return (DateTime)GetField("CallDt"); }
            set { SetField("CallDt", value); }
        }

        public virtual bool CheckedOnMot
        {
            get { return MOT.Query.Deserializer.Boolean(GetField("CheckedOnMot")); }
            set { SetField("CheckedOnMot", value); }
        }

        public virtual int Cid
        {
            get { return MOT.Query.Deserializer.Int(GetField("Cid")); }
            set { SetField("Cid", value); }
        }

        /// <summary>
        /// A plain string field with no derivation; the value read back is exactly what is stored
        /// under the "CommonKey" key.
        /// </summary>
        public virtual string CommonKey
        {
            get { return MOT.Query.Deserializer.String(GetField("CommonKey")); }
            set { SetField("CommonKey", value); }
        }

        public virtual string CompanyCodeId
        {
            get { return MOT.Query.Deserializer.String(GetField("CompanyCodeId")); }
            set { SetField("CompanyCodeId", value); }
        }

        public virtual string ContactAdditionalline
        {
            get { return MOT.Query.Deserializer.String(GetField("ContactAdditionalline")); }
            set { SetField("ContactAdditionalline", value); }
        }

        public virtual string ContactLocation
        {
            get { return MOT.Query.Deserializer.String(GetField("ContactLocation")); }
            set { SetField("ContactLocation", value); }
        }

        /// <summary>
        /// Cast to DateTime? instead of going through a Deserializer helper. A stored null
        /// therefore reads back as null instead of failing the way a null in CallDt would.
        /// </summary>
        public virtual DateTime? CreateDt
        {
            get { return (DateTime?)GetField("CreateDt"); }
            set { SetField("CreateDt", value); }
        }

        /// <summary>
        /// Stored as a string, separate from CreateDt. The class neither fills nor checks either
        /// one when the other is set.
        /// </summary>
        public virtual string CreateUser
        {
            get { return MOT.Query.Deserializer.String(GetField("CreateUser")); }
            set { SetField("CreateUser", value); }
        }

        /// <summary>
        /// Read with NullableInt, so the property can return null as well as a number. Callers need
        /// to test HasValue before doing arithmetic with it.
        /// </summary>
        public virtual int? CreditForRefuse
        {
            get { return MOT.Query.Deserializer.NullableInt(GetField("CreditForRefuse")); }
            set { SetField("CreditForRefuse", value); }
        }

        /// <summary>
        /// First of the CustLoc* fields. They are read independently of the ExecLocCust* group
        /// further down, which uses different keys.
        /// </summary>
        public virtual string CustLocAdditionalLine
        {
            get { return MOT.Query.Deserializer.String(GetField("CustLocAdditionalLine")); }
            set { SetField("CustLocAdditionalLine", value); }
        }

        public virtual string CustLocCallTakerNotice
        {
            get { return MOT.Query.Deserializer.String(GetField("CustLocCallTakerNotice")); }
            set { SetField("CustLocCallTakerNotice", value); }
        }

        /// <summary>
        /// NullableInt lets this identifier be null, for example when no customer-location class is
        /// stored for the row.
        /// </summary>
        public virtual int? CustLocClassid
        {
            get { return MOT.Query.Deserializer.NullableInt(GetField("CustLocClassid")); }
            set { SetField("CustLocClassid", value); }
        }

        public virtual string CustLocContactName
        {
            get { return MOT.Query.Deserializer.String(GetField("CustLocContactName")); }
            set { SetField("CustLocContactName", value); }
        }

        public virtual string CustLocContactPhone
        {
            get { return MOT.Query.Deserializer.String(GetField("CustLocContactPhone")); }
            set { SetField("CustLocContactPhone", value); }
        }

        public virtual string CustLocCustLocNo
        {
            get { return MOT.Query.Deserializer.String(GetField("CustLocCustLocNo")); }
            set { SetField("CustLocCustLocNo", value); }
        }

        public virtual string CustLocDescription
        {
            get { return MOT.Query.Deserializer.String(GetField("CustLocDescription")); }
            set { SetField("CustLocDescription", value); }
        }

        /// <summary>
        /// Latitude and longitude are read separately with NullableDouble, so either one can be
        /// null on its own. Code that combines them into a coordinate must check both.
        /// </summary>
        public virtual double? CustLocGeoLatitude
        {
            get { return MOT.Query.Deserializer.NullableDouble(GetField("CustLocGeoLatitude")); }
            set { SetField("CustLocGeoLatitude", value); }
        }

        public virtual double? CustLocGeoLongitude
        {
            get { return MOT.Query.Deserializer.NullableDouble(GetField("CustLocGeoLongitude")); }
            set { SetField("CustLocGeoLongitude", value); }
        }

        /// <summary>
        /// A nullable id. Because the CustLoc* text fields are read separately, they are not
        /// cleared or checked when this id is null.
        /// </summary>
        public virtual int? CustLocId
        {
            get { return MOT.Query.Deserializer.NullableInt(GetField("CustLocId")); }
            set { SetField("CustLocId", value); }
        }

        public virtual string CustLocLocationName
        {
            get { return MOT.Query.Deserializer.String(GetField("CustLocLocationName")); }
            set { SetField("CustLocLocationName", value); }
        }

        /// <summary>
        /// Cast directly to DateTime?, like the other optional timestamps. A null value is returned
        /// as null.
        /// </summary>
        public virtual DateTime? DeadlineDt
        {
            get { return (DateTime?)GetField("DeadlineDt"); }
            set { SetField("DeadlineDt", value); }
        }

        /// <summary>
        /// The key is spelled exactly like the property. If the property is renamed, the key
        /// strings have to stay as they are for it to keep reading the same field.
        /// </summary>
        public virtual int DepencencyType
        {
            get { return MOT.Query.Deserializer.Int(GetField("DepencencyType")); }
            set { SetField("DepencencyType", value); }
        }

        public virtual string Description
        {
            get { return MOT.Query.Deserializer.String(GetField("Description")); }
            set { SetField("Description", value); }
        }

        /// <summary>
        /// One of several separate duration fields, alongside TaskAllocDuration, TaskWorkPkDuration
        /// and TaskWorkRestDuration. Each has its own key, and none is computed from the others
        /// here.
        /// </summary>
        public virtual int? Duration
        {
            get { return MOT.Query.Deserializer.NullableInt(GetField("Duration")); }
            set { SetField("Duration", value); }
        }

        /// <summary>
        /// A nullable int, so rows without this id return null instead of a number.
        /// </summary>
        public virtual int? EisRequestId
        {
            get { return MOT.Query.Deserializer.NullableInt(GetField("EisRequestId")); }
            set { SetField("EisRequestId", value); }
        }

        /// <summary>
        /// First of the ExecLocCust* string fields. Each is read through Deserializer.String under
        /// its own key, and none falls back to the matching CustLoc* value.
        /// </summary>
        public virtual string ExecLocCustAddLine
        {
            get { return MOT.Query.Deserializer.String(GetField("ExecLocCustAddLine")); }
            set { SetField("ExecLocCustAddLine", value); }
        }

        public virtual string ExecLocCustBuilding
        {
            get { return MOT.Query.Deserializer.String(GetField("ExecLocCustBuilding")); }
            set { SetField("ExecLocCustBuilding", value); }
        }

        public virtual string ExecLocCustCity
        {
            get { return MOT.Query.Deserializer.String(GetField("ExecLocCustCity")); }
            set { SetField("ExecLocCustCity", value); }
        }

        public virtual string ExecLocCustCompanyName
        {
            get { return MOT.Query.Deserializer.String(GetField("ExecLocCustCompanyName")); }
            set { SetField("ExecLocCustCompanyName", value); }
        }

        public virtual string ExecLocCustContact
        {
            get { return MOT.Query.Deserializer.String(GetField("ExecLocCustContact")); }
            set { SetField("ExecLocCustContact", value); }
        }

        public virtual string ExecLocCustContactName
        {
            get { return MOT.Query.Deserializer.String(GetField("ExecLocCustContactName")); }
            set { SetField("ExecLocCustContactName", value); }
        }

        public virtual string ExecLocCustContactPhone
        {
            get { return MOT.Query.Deserializer.String(GetField("ExecLocCustContactPhone")); }
            set { SetField("ExecLocCustContactPhone", value); }
        }

        public virtual string ExecLocCustCountryCode
        {
            get { return MOT.Query.Deserializer.String(GetField("ExecLocCustCountryCode")); }
            set { SetField("ExecLocCustCountryCode", value); }
        }

        public virtual string ExecLocCustEmail
        {
            get { return MOT.Query.Deserializer.String(GetField("ExecLocCustEmail")); }
            set { SetField("ExecLocCustEmail", value); }
        }

        public virtual string ExecLocCustFirstName
        {
            get { return MOT.Query.Deserializer.String(GetField("ExecLocCustFirstName")); }
            set { SetField("ExecLocCustFirstName", value); }
        }

        public virtual string ExecLocCustFloor
        {
            get { return MOT.Query.Deserializer.String(GetField("ExecLocCustFloor")); }
            set { SetField("ExecLocCustFloor", value); }
        }

        public virtual string ExecLocCustHouseNr
        {
            get { return MOT.Query.Deserializer.String(GetField("ExecLocCustHouseNr")); }
            set { SetField("ExecLocCustHouseNr", value); }
        }

        public virtual string ExecLocCustInternalHouseNr
        {
            get { return MOT.Query.Deserializer.String(GetField("ExecLocCustInternalHouseNr")); }
            set { SetField("ExecLocCustInternalHouseNr", value); }
        }

        public virtual string ExecLocCustLanguage
        {
            get { return MOT.Query.Deserializer.String(GetField("ExecLocCustLanguage")); }
            set { SetField("ExecLocCustLanguage", value); }
        }

        public virtual string ExecLocCustLastName
        {
            get { return MOT.Query.Deserializer.String(GetField("ExecLocCustLastName")); }
            set { SetField("ExecLocCustLastName", value); }
        }

        public virtual string ExecLocCustLocation
        {
            get { return MOT.Query.Deserializer.String(GetField("ExecLocCustLocation")); }
            set { SetField("ExecLocCustLocation", value); }
        }

        public virtual string ExecLocCustName
        {
            get { return MOT.Query.Deserializer.String(GetField("ExecLocCustName")); }
            set { SetField("ExecLocCustName", value); }
        }

        /// <summary>
        /// ExecLocCustName, ExecLocCustName2 and ExecLocCustName3 are three separate keys. Nothing
        /// in this class joins them, so any combined name has to be built by the caller.
        /// </summary>
        public virtual string ExecLocCustName2
        {
            get { return MOT.Query.Deserializer.String(GetField("ExecLocCustName2")); }
            set { SetField("ExecLocCustName2", value); }
        }

        public virtual string ExecLocCustName3
        {
            get { return MOT.Query.Deserializer.String(GetField("ExecLocCustName3")); }
            set { SetField("ExecLocCustName3", value); }
        }

        public virtual string ExecLocCustOrganization
        {
            get { return MOT.Query.Deserializer.String(GetField("ExecLocCustOrganization")); }
            set { SetField("ExecLocCustOrganization", value); }
        }

        public virtual string ExecLocCustPhone
        {
            get { return MOT.Query.Deserializer.String(GetField("ExecLocCustPhone")); }
            set { SetField("ExecLocCustPhone", value); }
        }

        /// <summary>
        /// ExecLocCustPhone2, 3 and 4 sit next to ExecLocCustPhone and ExecLocCustContactPhone. All
        /// are independent strings, with no ordering or fallback between them.
        /// </summary>
        public virtual string ExecLocCustPhone2
        {
            get { return MOT.Query.Deserializer.String(GetField("ExecLocCustPhone2")); }
            set { SetField("ExecLocCustPhone2", value); }
        }

        public virtual string ExecLocCustPhone3
        {
            get { return MOT.Query.Deserializer.String(GetField("ExecLocCustPhone3")); }
            set { SetField("ExecLocCustPhone3", value); }
        }

        public virtual string ExecLocCustPhone4
        {
            get { return MOT.Query.Deserializer.String(GetField("ExecLocCustPhone4")); }
            set { SetField("ExecLocCustPhone4", value); }
        }

        public virtual string ExecLocCustRoom
        {
            get { return MOT.Query.Deserializer.String(GetField("ExecLocCustRoom")); }
            set { SetField("ExecLocCustRoom", value); }
        }

        public virtual string ExecLocCustStreet
        {
            get { return MOT.Query.Deserializer.String(GetField("ExecLocCustStreet")); }
            set { SetField("ExecLocCustStreet", value); }
        }

        public virtual string ExecLocCustTitle
        {
            get { return MOT.Query.Deserializer.String(GetField("ExecLocCustTitle")); }
            set { SetField("ExecLocCustTitle", value); }
        }

        public virtual string ExecLocCustZipCode
        {
            get { return MOT.Query.Deserializer.String(GetField("ExecLocCustZipCode")); }
            set { SetField("ExecLocCustZipCode", value); }
        }

        public virtual string ExecLocDescription
        {
            get { return MOT.Query.Deserializer.String(GetField("ExecLocDescription")); }
            set { SetField("ExecLocDescription", value); }
        }

        /// <summary>
        /// Execution-location coordinates, separate from the CustLoc latitude and longitude pair.
        /// Both pairs are nullable doubles, and neither falls back to the other here.
        /// </summary>
        public virtual double? ExecLocGeoLat
        {
            get { return MOT.Query.Deserializer.NullableDouble(GetField("ExecLocGeoLat")); }
            set { SetField("ExecLocGeoLat", value); }
        }

        public virtual double? ExecLocGeoLon
        {
            get { return MOT.Query.Deserializer.NullableDouble(GetField("ExecLocGeoLon")); }
            set { SetField("ExecLocGeoLon", value); }
        }

        public virtual string ExecLocLocName
        {
            get { return MOT.Query.Deserializer.String(GetField("ExecLocLocName")); }
            set { SetField("ExecLocLocName", value); }
        }

        /// <summary>
        /// ExecLocNet* fields form a second address group next to ExecLocCust*. Both groups are
        /// always read, regardless of the ExecLocType value.
        /// </summary>
        public virtual string ExecLocNetBuilding
        {
            get { return MOT.Query.Deserializer.String(GetField("ExecLocNetBuilding")); }
            set { SetField("ExecLocNetBuilding", value); }
        }

        public virtual string ExecLocNetCity
        {
            get { return MOT.Query.Deserializer.String(GetField("ExecLocNetCity")); }
            set { SetField("ExecLocNetCity", value); }
        }

        public virtual string ExecLocNetExternalId
        {
            get { return MOT.Query.Deserializer.String(GetField("ExecLocNetExternalId")); }
            set { SetField("ExecLocNetExternalId", value); }
        }

        public virtual string ExecLocNetFloor
        {
            get { return MOT.Query.Deserializer.String(GetField("ExecLocNetFloor")); }
            set { SetField("ExecLocNetFloor", value); }
        }

        public virtual string ExecLocNetName
        {
            get { return MOT.Query.Deserializer.String(GetField("ExecLocNetName")); }
            set { SetField("ExecLocNetName", value); }
        }

        public virtual string ExecLocNetRoom
        {
            get { return MOT.Query.Deserializer.String(GetField("ExecLocNetRoom")); }
            set { SetField("ExecLocNetRoom", value); }
        }

        public virtual string ExecLocNetStreet
        {
            get { return MOT.Query.Deserializer.String(GetField("ExecLocNetStreet")); }
            set { SetField("ExecLocNetStreet", value); }
        }

        public virtual string ExecLocNetZip
        {
            get { return MOT.Query.Deserializer.String(GetField("ExecLocNetZip")); }
            set { SetField("ExecLocNetZip", value); }
        }

        /// <summary>
        /// A non-nullable int. This class does not map its values to either address group; it only
        /// stores and returns the number.
        /// </summary>
        public virtual int ExecLocType
        {
            get { return MOT.Query.Deserializer.Int(GetField("ExecLocType")); }
            set { SetField("ExecLocType", value); }
        }

        /// <summary>
        /// ExternalId and ExternalId1 to ExternalId3 are four distinct keys, and ExternalMapping1
        /// to 3 are three more. None of them is computed from another.
        /// </summary>
        public virtual string ExternalId
        {
            get { return MOT.Query.Deserializer.String(GetField("ExternalId")); }
            set { SetField("ExternalId", value); }
        }

        public virtual string ExternalId1
        {
            get { return MOT.Query.Deserializer.String(GetField("ExternalId1")); }
            set { SetField("ExternalId1", value); }
        }

        public virtual string ExternalId2
        {
            get { return MOT.Query.Deserializer.String(GetField("ExternalId2")); }
            set { SetField("ExternalId2", value); }
        }

        public virtual string ExternalId3
        {
            get { return MOT.Query.Deserializer.String(GetField("ExternalId3")); }
            set { SetField("ExternalId3", value); }
        }

        public virtual string ExternalMapping1
        {
            get { return MOT.Query.Deserializer.String(GetField("ExternalMapping1")); }
            set { SetField("ExternalMapping1", value); }
        }

        public virtual string ExternalMapping2
        {
            get { return MOT.Query.Deserializer.String(GetField("ExternalMapping2")); }
            set { SetField("ExternalMapping2", value); }
        }

        public virtual string ExternalMapping3
        {
            get { return MOT.Query.Deserializer.String(GetField("ExternalMapping3")); }
            set { SetField("ExternalMapping3", value); }
        }

        /// <summary>
        /// Stored as a string, separately from the integer Status and PreviousStatus fields.
        /// Setting one does not change the others.
        /// </summary>
        public virtual string ExternalState
        {
            get { return MOT.Query.Deserializer.String(GetField("ExternalState")); }
            set { SetField("ExternalState", value); }
        }

        /// <summary>
        /// This flag is independent of TaskWorkRemoteWork further down. Both are separate bool keys
        /// and can disagree.
        /// </summary>
        public virtual bool ForcedRemoteWork
        {
            get { return MOT.Query.Deserializer.Boolean(GetField("ForcedRemoteWork")); }
            set { SetField("ForcedRemoteWork", value); }
        }

        /// <summary>
        /// A bool flag read separately from the coordinate fields. It is not derived from whether
        /// latitude or longitude are null.
        /// </summary>
        public virtual bool Geolocalized
        {
            get { return MOT.Query.Deserializer.Boolean(GetField("Geolocalized")); }
            set { SetField("Geolocalized", value); }
        }

        public virtual string InfoIdc
        {
            get { return MOT.Query.Deserializer.String(GetField("InfoIdc")); }
            set { SetField("InfoIdc", value); }
        }

        public virtual string InfoMot
        {
            get { return MOT.Query.Deserializer.String(GetField("InfoMot")); }
            set { SetField("InfoMot", value); }
        }

        /// <summary>
        /// A separate key from InfoMot. The two strings are read independently and nothing here
        /// merges them.
        /// </summary>
        public virtual string InfoMotTaskList
        {
            get { return MOT.Query.Deserializer.String(GetField("InfoMotTaskList")); }
            set { SetField("InfoMotTaskList", value); }
        }

        public virtual string InternalId
        {
            get { return MOT.Query.Deserializer.String(GetField("InternalId")); }
            set { SetField("InternalId", value); }
        }

        /// <summary>
        /// InWorkbasket and InWorkBasketRead differ in the case of "B", and they are two separate
        /// keys. Using the wrong spelling reads the other flag.
        /// </summary>
        public virtual bool InWorkbasket
        {
            get { return MOT.Query.Deserializer.Boolean(GetField("InWorkbasket")); }
            set { SetField("InWorkbasket", value); }
        }

        public virtual bool InWorkBasketRead
        {
            get { return MOT.Query.Deserializer.Boolean(GetField("InWorkBasketRead")); }
            set { SetField("InWorkBasketRead", value); }
        }

        public virtual bool IsProjectTask
        {
            get { return MOT.Query.Deserializer.Boolean(GetField("IsProjectTask")); }
            set { SetField("IsProjectTask", value); }
        }

        /// <summary>
        /// A plain string field, read back as stored.
        /// </summary>
        public virtual string LogisticsProvider
        {
            get { return MOT.Query.Deserializer.String(GetField("LogisticsProvider")); }
            set { SetField("LogisticsProvider", value); }
        }

        /// <summary>
        /// master_id and MasterId are separate keys, each read with Deserializer.Int. Setting one
        /// leaves the other unchanged.
        /// </summary>
        public virtual int master_id
        {
            get { return MOT.Query.Deserializer.Int(GetField("master_id")); }
            set { SetField("master_id", value); }
        }

        public virtual int MasterId
        {
            get { return MOT.Query.Deserializer.Int(GetField("MasterId")); }
            set { SetField("MasterId", value); }
        }

        /// <summary>
        /// A nullable id, so a row without a network location returns null here while the
        /// ExecLocNet* strings are read as usual.
        /// </summary>
        public virtual int? NetworkLocationId
        {
            get { return MOT.Query.Deserializer.NullableInt(GetField("NetworkLocationId")); }
            set { SetField("NetworkLocationId", value); }
        }

        /// <summary>
        /// The raw state string. NodeStateTranslated is a field of its own, and this class does not
        /// translate one into the other.
        /// </summary>
        public virtual string NodeState
        {
            get { return MOT.Query.Deserializer.String(GetField("NodeState")); }
            set { SetField("NodeState", value); }
        }

        public virtual string NodeStateTranslated
        {
            get { return MOT.Query.Deserializer.String(GetField("NodeStateTranslated")); }
            set { SetField("NodeStateTranslated", value); }
        }

        /// <summary>
        /// OnHoldAllowed and Parkable are independent bool keys. Neither one implies the other in
        /// this class.
        /// </summary>
        public virtual bool OnHoldAllowed
        {
            get { return MOT.Query.Deserializer.Boolean(GetField("OnHoldAllowed")); }
            set { SetField("OnHoldAllowed", value); }
        }

        public virtual bool Parkable
        {
            get { return MOT.Query.Deserializer.Boolean(GetField("Parkable")); }
            set { SetField("Parkable", value); }
        }

        public virtual DateTime? PlanDt
        {
            get { return (DateTime?)GetField("PlanDt"); }
            set { SetField("PlanDt", value); }
        }

        /// <summary>
        /// An int like Status, stored under its own key. Assigning Status does not copy the old
        /// value into PreviousStatus; only SetField runs.
        /// </summary>
        public virtual int PreviousStatus
        {
            get { return MOT.Query.Deserializer.Int(GetField("PreviousStatus")); }
            set { SetField("PreviousStatus", value); }
        }

        /// <summary>
        /// PrintableOnDemand and PrintingNeeded are two separate flags, with nothing here keeping
        /// them consistent.
        /// </summary>
        public virtual bool PrintableOnDemand
        {
            get { return MOT.Query.Deserializer.Boolean(GetField("PrintableOnDemand")); }
            set { SetField("PrintableOnDemand", value); }
        }

        public virtual bool PrintingNeeded
        {
            get { return MOT.Query.Deserializer.Boolean(GetField("PrintingNeeded")); }
            set { SetField("PrintingNeeded", value); }
        }

        /// <summary>
        /// A numeric priority. PriorityName is a separate string field and is not looked up from
        /// this number here.
        /// </summary>
        public virtual int Priority
        {
            get { return MOT.Query.Deserializer.Int(GetField("Priority")); }
            set { SetField("Priority", value); }
        }

        public virtual string PriorityName
        {
            get { return MOT.Query.Deserializer.String(GetField("PriorityName")); }
            set { SetField("PriorityName", value); }
        }

        public virtual string ProjectExtId1
        {
            get { return MOT.Query.Deserializer.String(GetField("ProjectExtId1")); }
            set { SetField("ProjectExtId1", value); }
        }

        public virtual string ProjectExtId2
        {
            get { return MOT.Query.Deserializer.String(GetField("ProjectExtId2")); }
            set { SetField("ProjectExtId2", value); }
        }

        /// <summary>
        /// Nullable, and independent of the IsProjectTask flag. The class enforces no agreement
        /// between them, and the same holds for ProjectExtId1, ProjectExtId2 and PROJECTNAME.
        /// </summary>
        public virtual int? ProjectId
        {
            get { return MOT.Query.Deserializer.NullableInt(GetField("ProjectId")); }
            set { SetField("ProjectId", value); }
        }

        /// <summary>
        /// RegionalExternalId and RegionId are both strings under separate keys. RegionId is not
        /// numeric here, unlike most Id properties.
        /// </summary>
        public virtual string RegionalExternalId
        {
            get { return MOT.Query.Deserializer.String(GetField("RegionalExternalId")); }
            set { SetField("RegionalExternalId", value); }
        }

        public virtual string RegionId
        {
            get { return MOT.Query.Deserializer.String(GetField("RegionId")); }
            set { SetField("RegionId", value); }
        }

        /// <summary>
        /// A nullable int, so a row with no stored value returns null.
        /// </summary>
        public virtual int? ResAppId
        {
            get { return MOT.Query.Deserializer.NullableInt(GetField("ResAppId")); }
            set { SetField("ResAppId", value); }
        }

        /// <summary>
        /// The only property read through NullableBoolean, so it can be true, false or null.
        /// RestoredNotice and RestoredTime are separate fields and are not cleared when this is
        /// set.
        /// </summary>
        public virtual bool? Restored
        {
            get { return MOT.Query.Deserializer.NullableBoolean(GetField("Restored")); }
            set { SetField("Restored", value); }
        }

        public virtual string RestoredNotice
        {
            get { return MOT.Query.Deserializer.String(GetField("RestoredNotice")); }
            set { SetField("RestoredNotice", value); }
        }

        public virtual DateTime? RestoredTime
        {
            get { return (DateTime?)GetField("RestoredTime"); }
            set { SetField("RestoredTime", value); }
        }

        /// <summary>
        /// A non-nullable int read with Deserializer.Int. Its values are not interpreted in this
        /// class.
        /// </summary>
        public virtual int SchedGroupingRole
        {
            get { return MOT.Query.Deserializer.Int(GetField("SchedGroupingRole")); }
            set { SetField("SchedGroupingRole", value); }
        }

        public virtual string ShortDescription
        {
            get { return MOT.Query.Deserializer.String(GetField("ShortDescription")); }
            set { SetField("ShortDescription", value); }
        }

        public virtual bool ShowPlannedTime
        {
            get { return MOT.Query.Deserializer.Boolean(GetField("ShowPlannedTime")); }
            set { SetField("ShowPlannedTime", value); }
        }

        /// <summary>
        /// SlaEnd and SlaStart are each nullable and cast directly. Nothing here checks that
        /// SlaStart comes before SlaEnd.
        /// </summary>
        public virtual DateTime? SlaEnd
        {
            get { return (DateTime?)GetField("SlaEnd"); }
            set { SetField("SlaEnd", value); }
        }

        public virtual DateTime? SlaStart
        {
            get { return (DateTime?)GetField("SlaStart"); }
            set { SetField("SlaStart", value); }
        }

        /// <summary>
        /// A plain string; the class attaches no meaning to its value.
        /// </summary>
        public virtual string SourceSystem
        {
            get { return MOT.Query.Deserializer.String(GetField("SourceSystem")); }
            set { SetField("SourceSystem", value); }
        }

        public virtual bool SplitAllowed
        {
            get { return MOT.Query.Deserializer.Boolean(GetField("SplitAllowed")); }
            set { SetField("SplitAllowed", value); }
        }

        /// <summary>
        /// An int, and separate from SubStateName and NodeState. Assigning one does not update the
        /// others.
        /// </summary>
        public virtual int Status
        {
            get { return MOT.Query.Deserializer.Int(GetField("Status")); }
            set { SetField("Status", value); }
        }

        public virtual string SubStateName
        {
            get { return MOT.Query.Deserializer.String(GetField("SubStateName")); }
            set { SetField("SubStateName", value); }
        }

        public virtual bool Support
        {
            get { return MOT.Query.Deserializer.Boolean(GetField("Support")); }
            set { SetField("Support", value); }
        }

        /// <summary>
        /// First of the TaskAllocCal* fields. The calendar start and end are nullable dates that
        /// are cast directly, with no ordering check.
        /// </summary>
        public virtual DateTime? TaskAllocCalEnd
        {
            get { return (DateTime?)GetField("TaskAllocCalEnd"); }
            set { SetField("TaskAllocCalEnd", value); }
        }

        /// <summary>
        /// A nullable int, while TaskAllocCalPartitionId and TaskAllocCalPartitionType below are
        /// plain ints. Only this id can report absence as null.
        /// </summary>
        public virtual int? TaskAllocCalId
        {
            get { return MOT.Query.Deserializer.NullableInt(GetField("TaskAllocCalId")); }
            set { SetField("TaskAllocCalId", value); }
        }

        public virtual string TaskAllocCalPartition
        {
            get { return MOT.Query.Deserializer.String(GetField("TaskAllocCalPartition")); }
            set { SetField("TaskAllocCalPartition", value); }
        }

        public virtual int TaskAllocCalPartitionId
        {
            get { return MOT.Query.Deserializer.Int(GetField("TaskAllocCalPartitionId")); }
            set { SetField("TaskAllocCalPartitionId", value); }
        }

        public virtual int TaskAllocCalPartitionType
        {
            get { return MOT.Query.Deserializer.Int(GetField("TaskAllocCalPartitionType")); }
            set { SetField("TaskAllocCalPartitionType", value); }
        }

        public virtual string TaskAllocCalRegion
        {
            get { return MOT.Query.Deserializer.String(GetField("TaskAllocCalRegion")); }
            set { SetField("TaskAllocCalRegion", value); }
        }

        public virtual DateTime? TaskAllocCalStart
        {
            get { return (DateTime?)GetField("TaskAllocCalStart"); }
            set { SetField("TaskAllocCalStart", value); }
        }

        /// <summary>
        /// Exposed as a string, while TaskAllocTravelKm is an int?. Distance-like fields here do
        /// not share a type, so arithmetic on this one needs parsing first.
        /// </summary>
        public virtual string TaskAllocDistance
        {
            get { return MOT.Query.Deserializer.String(GetField("TaskAllocDistance")); }
            set { SetField("TaskAllocDistance", value); }
        }

        /// <summary>
        /// A nullable int, separate from Duration and from the TaskWork durations.
        /// </summary>
        public virtual int? TaskAllocDuration
        {
            get { return MOT.Query.Deserializer.NullableInt(GetField("TaskAllocDuration")); }
            set { SetField("TaskAllocDuration", value); }
        }

        public virtual DateTime? TaskAllocExactStartTime
        {
            get { return (DateTime?)GetField("TaskAllocExactStartTime"); }
            set { SetField("TaskAllocExactStartTime", value); }
        }

        public virtual DateTime? TaskAllocSchedEnd
        {
            get { return (DateTime?)GetField("TaskAllocSchedEnd"); }
            set { SetField("TaskAllocSchedEnd", value); }
        }

        /// <summary>
        /// Also a string despite the km in its name, unlike TaskAllocTravelKm below.
        /// </summary>
        public virtual string TaskAllocSchedPartTravelKm
        {
            get { return MOT.Query.Deserializer.String(GetField("TaskAllocSchedPartTravelKm")); }
            set { SetField("TaskAllocSchedPartTravelKm", value); }
        }

        public virtual DateTime? TaskAllocSchedStart
        {
            get { return (DateTime?)GetField("TaskAllocSchedStart"); }
            set { SetField("TaskAllocSchedStart", value); }
        }

        /// <summary>
        /// The only travel-distance field typed as a nullable int. Compare TaskAllocDistance and
        /// TaskAllocSchedPartTravelKm, which are strings.
        /// </summary>
        public virtual int? TaskAllocTravelKm
        {
            get { return MOT.Query.Deserializer.NullableInt(GetField("TaskAllocTravelKm")); }
            set { SetField("TaskAllocTravelKm", value); }
        }

        /// <summary>
        /// A string, while the TaskWork travel-time fields further down are ints. The two groups
        /// are not interchangeable without conversion.
        /// </summary>
        public virtual string TaskAllocTravelTime
        {
            get { return MOT.Query.Deserializer.String(GetField("TaskAllocTravelTime")); }
            set { SetField("TaskAllocTravelTime", value); }
        }

        /// <summary>
        /// A nullable int, so a task with no parent id stored returns null.
        /// </summary>
        public virtual int? TaskFatherId
        {
            get { return MOT.Query.Deserializer.NullableInt(GetField("TaskFatherId")); }
            set { SetField("TaskFatherId", value); }
        }

        /// <summary>
        /// TaskTemplateId and TemplateId are distinct keys, and both are non-nullable ints. Neither
        /// is copied from the other.
        /// </summary>
        public virtual int TaskTemplateId
        {
            get { return MOT.Query.Deserializer.Int(GetField("TaskTemplateId")); }
            set { SetField("TaskTemplateId", value); }
        }

        /// <summary>
        /// A nullable int, while TaskTypeId below is a plain int. The two ids are separate keys.
        /// </summary>
        public virtual int? TaskTypeBoId
        {
            get { return MOT.Query.Deserializer.NullableInt(GetField("TaskTypeBoId")); }
            set { SetField("TaskTypeBoId", value); }
        }

        /// <summary>
        /// TaskTypeExternalKey and TaskTypeExtKey are distinct keys with no shared storage. Writing
        /// one leaves the other as it was.
        /// </summary>
        public virtual string TaskTypeExternalKey
        {
            get { return MOT.Query.Deserializer.String(GetField("TaskTypeExternalKey")); }
            set { SetField("TaskTypeExternalKey", value); }
        }

        public virtual string TaskTypeExtKey
        {
            get { return MOT.Query.Deserializer.String(GetField("TaskTypeExtKey")); }
            set { SetField("TaskTypeExtKey", value); }
        }

        public virtual string TaskTypeGroupName
        {
            get { return MOT.Query.Deserializer.String(GetField("TaskTypeGroupName")); }
            set { SetField("TaskTypeGroupName", value); }
        }

        public virtual int TaskTypeId
        {
            get { return MOT.Query.Deserializer.Int(GetField("TaskTypeId")); }
            set { SetField("TaskTypeId", value); }
        }

        public virtual string TaskTypeName
        {
            get { return MOT.Query.Deserializer.String(GetField("TaskTypeName")); }
            set { SetField("TaskTypeName", value); }
        }

        /// <summary>
        /// A string field separate from TaskTypeName and TaskTypeShortName. All three are read
        /// independently.
        /// </summary>
        public virtual string TaskTypeNameLabel
        {
            get { return MOT.Query.Deserializer.String(GetField("TaskTypeNameLabel")); }
            set { SetField("TaskTypeNameLabel", value); }
        }

        public virtual int TaskTypeOrganizationId
        {
            get { return MOT.Query.Deserializer.Int(GetField("TaskTypeOrganizationId")); }
            set { SetField("TaskTypeOrganizationId", value); }
        }

        public virtual string TaskTypeShortName
        {
            get { return MOT.Query.Deserializer.String(GetField("TaskTypeShortName")); }
            set { SetField("TaskTypeShortName", value); }
        }

        /// <summary>
        /// This edited value is kept next to TaskWorkHomeTravelTime under its own key. Neither one
        /// overwrites the other here.
        /// </summary>
        public virtual int TaskWorkEditedHomeTravelTime
        {
            get { return MOT.Query.Deserializer.Int(GetField("TaskWorkEditedHomeTravelTime")); }
            set { SetField("TaskWorkEditedHomeTravelTime", value); }
        }

        /// <summary>
        /// The TaskWork* timestamps (enter and leave field, trips, work, preparation, post-work and
        /// suspend) are each a nullable DateTime cast directly from the stored value. Their order
        /// is not checked in this class.
        /// </summary>
        public virtual DateTime? TaskWorkEnterField
        {
            get { return (DateTime?)GetField("TaskWorkEnterField"); }
            set { SetField("TaskWorkEnterField", value); }
        }

        public virtual DateTime? TaskWorkFirstPreparationStart
        {
            get { return (DateTime?)GetField("TaskWorkFirstPreparationStart"); }
            set { SetField("TaskWorkFirstPreparationStart", value); }
        }

        public virtual DateTime? TaskWorkFirstTripStart
        {
            get { return (DateTime?)GetField("TaskWorkFirstTripStart"); }
            set { SetField("TaskWorkFirstTripStart", value); }
        }

        public virtual DateTime? TaskWorkFirstWorkStart
        {
            get { return (DateTime?)GetField("TaskWorkFirstWorkStart"); }
            set { SetField("TaskWorkFirstWorkStart", value); }
        }

        public virtual int TaskWorkHomeTravelTime
        {
            get { return MOT.Query.Deserializer.Int(GetField("TaskWorkHomeTravelTime")); }
            set { SetField("TaskWorkHomeTravelTime", value); }
        }

        public virtual DateTime? TaskWorkHomeTripStarted
        {
            get { return (DateTime?)GetField("TaskWorkHomeTripStarted"); }
            set { SetField("TaskWorkHomeTripStarted", value); }
        }

        /// <summary>
        /// A bool flag, separate from TaskWorkHomeTripStarted. That timestamp can be null or set
        /// regardless of this flag.
        /// </summary>
        public virtual bool TaskWorkIsHomeTrip
        {
            get { return MOT.Query.Deserializer.Boolean(GetField("TaskWorkIsHomeTrip")); }
            set { SetField("TaskWorkIsHomeTrip", value); }
        }

        public virtual DateTime? TaskWorkLeaveField
        {
            get { return (DateTime?)GetField("TaskWorkLeaveField"); }
            set { SetField("TaskWorkLeaveField", value); }
        }

        /// <summary>
        /// TaskWorkOnSiteWorktime, TaskWorkRemoteWorktime and TaskWorkWorktime are three
        /// non-nullable ints under separate keys. The class does not compute any one of them from
        /// the others.
        /// </summary>
        public virtual int TaskWorkOnSiteWorktime
        {
            get { return MOT.Query.Deserializer.Int(GetField("TaskWorkOnSiteWorktime")); }
            set { SetField("TaskWorkOnSiteWorktime", value); }
        }

        /// <summary>
        /// TaskWorkPkDuration and TaskWorkRestDuration are nullable, unlike the TaskWork time
        /// counters, which are plain ints.
        /// </summary>
        public virtual int? TaskWorkPkDuration
        {
            get { return MOT.Query.Deserializer.NullableInt(GetField("TaskWorkPkDuration")); }
            set { SetField("TaskWorkPkDuration", value); }
        }

        public virtual DateTime? TaskWorkPostWorkStarted
        {
            get { return (DateTime?)GetField("TaskWorkPostWorkStarted"); }
            set { SetField("TaskWorkPostWorkStarted", value); }
        }

        public virtual int TaskWorkPostWorkTime
        {
            get { return MOT.Query.Deserializer.Int(GetField("TaskWorkPostWorkTime")); }
            set { SetField("TaskWorkPostWorkTime", value); }
        }

        /// <summary>
        /// The key has a lower-case "started", unlike TaskWorkFirstPreparationStart, and is read
        /// exactly as written here.
        /// </summary>
        public virtual DateTime? TaskWorkPreparationstarted
        {
            get { return (DateTime?)GetField("TaskWorkPreparationstarted"); }
            set { SetField("TaskWorkPreparationstarted", value); }
        }

        public virtual int TaskWorkPreparationTime
        {
            get { return MOT.Query.Deserializer.Int(GetField("TaskWorkPreparationTime")); }
            set { SetField("TaskWorkPreparationTime", value); }
        }

        /// <summary>
        /// Independent of ForcedRemoteWork. Both flags are stored and read separately.
        /// </summary>
        public virtual bool TaskWorkRemoteWork
        {
            get { return MOT.Query.Deserializer.Boolean(GetField("TaskWorkRemoteWork")); }
            set { SetField("TaskWorkRemoteWork", value); }
        }

        public virtual int TaskWorkRemoteWorktime
        {
            get { return MOT.Query.Deserializer.Int(GetField("TaskWorkRemoteWorktime")); }
            set { SetField("TaskWorkRemoteWorktime", value); }
        }

        public virtual int? TaskWorkRestDuration
        {
            get { return MOT.Query.Deserializer.NullableInt(GetField("TaskWorkRestDuration")); }
            set { SetField("TaskWorkRestDuration", value); }
        }

        public virtual DateTime? TaskWorkSuspendStarted
        {
            get { return (DateTime?)GetField("TaskWorkSuspendStarted"); }
            set { SetField("TaskWorkSuspendStarted", value); }
        }

        public virtual int TaskWorkTravelTime
        {
            get { return MOT.Query.Deserializer.Int(GetField("TaskWorkTravelTime")); }
            set { SetField("TaskWorkTravelTime", value); }
        }

        public virtual DateTime? TaskWorkTripStarted
        {
            get { return (DateTime?)GetField("TaskWorkTripStarted"); }
            set { SetField("TaskWorkTripStarted", value); }
        }

        public virtual DateTime? TaskWorkWorkStarted
        {
            get { return (DateTime?)GetField("TaskWorkWorkStarted"); }
            set { SetField("TaskWorkWorkStarted", value); }
        }

        public virtual int TaskWorkWorktime
        {
            get { return MOT.Query.Deserializer.Int(GetField("TaskWorkWorktime")); }
            set { SetField("TaskWorkWorktime", value); }
        }

        /// <summary>
        /// A plain string read back as stored. The class does not validate its format.
        /// </summary>
        public virtual string TemplateColor
        {
            get { return MOT.Query.Deserializer.String(GetField("TemplateColor")); }
            set { SetField("TemplateColor", value); }
        }

        public virtual int TemplateId
        {
            get { return MOT.Query.Deserializer.Int(GetField("TemplateId")); }
            set { SetField("TemplateId", value); }
        }

        /// <summary>
        /// Another independent bool flag; nothing here links it to InWorkbasket.
        /// </summary>
        public virtual bool WorkBasketEnabled
        {
            get { return MOT.Query.Deserializer.Boolean(GetField("WorkBasketEnabled")); }
            set { SetField("WorkBasketEnabled", value); }
        }

        /// <summary>
        /// Upper-case properties from here on use upper-case keys identical to their names. These
        /// are different strings from every mixed-case key above.
        /// </summary>
        public virtual bool COMPUTETRAVELTIME
        {
            get { return MOT.Query.Deserializer.Boolean(GetField("COMPUTETRAVELTIME")); }
            set { SetField("COMPUTETRAVELTIME", value); }
        }

        /// <summary>
        /// A string key, unrelated in this class to TaskTypeOrganizationId, which is an int.
        /// </summary>
        public virtual string ORGANIZATION_EXTERNAL_ID
        {
            get { return MOT.Query.Deserializer.String(GetField("ORGANIZATION_EXTERNAL_ID")); }
            set { SetField("ORGANIZATION_EXTERNAL_ID", value); }
        }

        public virtual string PROJECT_HID
        {
            get { return MOT.Query.Deserializer.String(GetField("PROJECT_HID")); }
            set { SetField("PROJECT_HID", value); }
        }

        public virtual string PROJECTNAME
        {
            get { return MOT.Query.Deserializer.String(GetField("PROJECTNAME")); }
            set { SetField("PROJECTNAME", value); }
        }

        /// <summary>
        /// TASKALLOCCID, TASKALLOCID and TWTASKALLOCID are three separate nullable int keys. Each
        /// can be null independently of the others.
        /// </summary>
        public virtual int? TASKALLOCCID
        {
            get { return MOT.Query.Deserializer.NullableInt(GetField("TASKALLOCCID")); }
            set { SetField("TASKALLOCCID", value); }
        }

        public virtual int? TASKALLOCID
        {
            get { return MOT.Query.Deserializer.NullableInt(GetField("TASKALLOCID")); }
            set { SetField("TASKALLOCID", value); }
        }

        public virtual string THID
        {
            get { return MOT.Query.Deserializer.String(GetField("THID")); }
            set { SetField("THID", value); }
        }

        public virtual int? TWTASKALLOCID
        {
            get { return MOT.Query.Deserializer.NullableInt(GetField("TWTASKALLOCID")); }
            set { SetField("TWTASKALLOCID", value); }
        }

        /// <summary>
        /// Runs the query and delivers results only to the supplied handler through onResult, and
        /// returns nothing. MaxRecord is not set here, so the request keeps the row limit
        /// QueryRequest starts with, unlike the list methods, which set it explicitly.
        /// </summary>
        public static void Execute(QueryExecutionCompletedEventHandler handler = null,
                             List<String> whereClause = null,
                             List<String> orderByClause = null,
                             Dictionary<string, object> additionalParameter = null,
                             bool retrieveCount = false)
        {
            // A new request is built on every call, so separate calls share no parameters or
            // clauses.
            QueryRequest qr = new QueryRequest();

            qr.QueryID = Queryname;
            qr.SqlVersion = QuerySqlVersion;
            qr.RetrieveCount = retrieveCount;
            // Each dictionary entry becomes one AddParameter call, in the dictionary's enumeration
            // order, and a null dictionary adds none. For example, two entries give two
            // AddParameter calls before the request runs.
            if (additionalParameter != null)
                foreach (KeyValuePair<string, object> pair in additionalParameter)
                    qr.AddParameter(pair.Key, pair.Value);

            // whereClause and orderByClause are handed over as given. This method neither checks
            // them nor joins their strings.
            qr.AdditionalClause = whereClause;
            qr.AdditionalOrder = orderByClause;
            // The handler is attached before execute() is called, so a result raised by that call
            // already has the subscriber.
            qr.onResult += handler;
            qr.execute();
        }

        /// <summary>
        /// Blocks on executeSync and passes the QueryResult to ParseSingleResult&lt;T&gt;, which
        /// decides what T is returned. This method does no row handling itself, so empty and
        /// multi-row outcomes depend on that parser.
        /// </summary>
        public static T GetSingleSynchronous<T>(List<String> whereClause = null,
                                List<String> orderByClause = null,
                                Dictionary<string, object> additionalParameter = null,
                                bool retrieveCount = false) where T : BaseClass, new()
        {
            QueryRequest qr = new QueryRequest();

            qr.QueryID = Queryname;
            qr.SqlVersion = QuerySqlVersion;
            if (additionalParameter != null)
                foreach (KeyValuePair<string, object> pair in additionalParameter)
                    qr.AddParameter(pair.Key, pair.Value);

            // MaxRecord is fixed at 2 whatever the arguments; this method has no maxRec parameter.
            // ParseSingleResult therefore works on a request limited to two records.
            qr.MaxRecord = 2;
            qr.RetrieveCount = retrieveCount;
            qr.AdditionalClause = whereClause;
            qr.AdditionalOrder = orderByClause;

            // The calling thread waits here until executeSync returns; no callback is involved.
            QueryResult qres = qr.executeSync();

            return BaseClass.ParseSingleResult<T>(qres);
        }

        /// <summary>
        /// Synchronous list fetch with the same setup as the other builders. The row limit comes
        /// from maxRec, or NumRecordFetch when maxRec is null, and ParseResultList&lt;T&gt; turns
        /// the result into a QueryList&lt;T&gt;.
        /// </summary>
        public static ch.evvirel.mlogistics.core.QueryList<T> GetListSynchrounous<T>(List<String> whereClause = null,
                                    List<String> orderByClause = null,
                                    Dictionary<string, object> additionalParameter = null,
                                    int? maxRec = null,
                                    bool retrieveCount = false) where T : BaseClass, new()

        {
            QueryRequest qr = new QueryRequest();
            qr.QueryID = Queryname;
            qr.SqlVersion = QuerySqlVersion;
            if (additionalParameter != null)
                foreach (KeyValuePair<string, object> pair in additionalParameter)
                    qr.AddParameter(pair.Key, pair.Value);
            // ?? replaces only null. A null maxRec gives NumRecordFetch, maxRec 50 gives 50, and
            // maxRec 0 is passed on as 0 instead of falling back.
            qr.MaxRecord = maxRec ?? NumRecordFetch;
            qr.AdditionalClause = whereClause;
            qr.AdditionalOrder = orderByClause;
            qr.RetrieveCount = retrieveCount;
            QueryResult qres = qr.executeSync();
            return BaseClass.ParseResultList<T>(qres);
        }

        /// <summary>
        /// Same as the overload above, except that the token is forwarded to executeSync. A literal
        /// null converts to both CancellationToken? and List&lt;String&gt;, so a bare null as the
        /// first argument is ambiguous between the two overloads and does not compile. A call with
        /// no arguments binds to the first overload, because ct has no default.
        /// </summary>
        public static ch.evvirel.mlogistics.core.QueryList<T> GetListSynchrounous<T>(CancellationToken? ct,
                                    List<String> whereClause = null,
                                    List<String> orderByClause = null,
                                    Dictionary<string, object> additionalParameter = null,
                                    int? maxRec = null,
                                    bool retrieveCount = false) where T : BaseClass, new()

        {
            QueryRequest qr = new QueryRequest();
            qr.QueryID = Queryname;
            qr.SqlVersion = QuerySqlVersion;
            if (additionalParameter != null)
                foreach (KeyValuePair<string, object> pair in additionalParameter)
                    qr.AddParameter(pair.Key, pair.Value);
            qr.MaxRecord = maxRec ?? NumRecordFetch;
            qr.AdditionalClause = whereClause;
            qr.AdditionalOrder = orderByClause;
            qr.RetrieveCount = retrieveCount;
            // This call receiving ct is the only difference from the overload above.
            QueryResult qres = qr.executeSync(ct);
            return BaseClass.ParseResultList<T>(qres);
        }

        /// <summary>
        /// Fills a caller-owned QueryObservableCollection&lt;T&gt;. Rows are added only inside the
        /// onResult callback, whenever the request raises it, not as part of this method's own code
        /// path.
        /// </summary>
        public static void GetListAsychrounous<T>(ch.evvirel.mlogistics.core.QueryObservableCollection<T> result,
                                    List<String> whereClause = null,
                                    List<String> orderByClause = null,
                                    Dictionary<string, object> additionalParameter = null,
                                    int? maxRec = null,
                                    bool retrieveCount = false) where T : BaseClass, new()
        {
            // Checked before any request is built, so a null collection throws at once and no
            // query is started. The message text goes through MApplication.Translate.
            if (result == null)
                throw new Exception(MApplication.Translate("DefineResultList", "Please define list to store result to."));
            QueryRequest qr = new QueryRequest();
            qr.QueryID = Queryname;
            qr.SqlVersion = QuerySqlVersion;
            if (additionalParameter != null)
                foreach (KeyValuePair<string, object> pair in additionalParameter)
                    qr.AddParameter(pair.Key, pair.Value);
            // Same limit rule as the synchronous lists: a null maxRec falls back to
            // NumRecordFetch, and any other value, including 0, is used as is.
            qr.MaxRecord = maxRec ?? NumRecordFetch;
            qr.RetrieveCount = retrieveCount;
            qr.AdditionalClause = whereClause;
            qr.AdditionalOrder = orderByClause;
            // The callback closes over result, so rows land in the collection passed to this call.
            // If Init returns false, nothing below runs: no rows are added and LoadingComplete is
            // not called.
            qr.onResult += (qRes) =>
            {
                if (result.Init(qRes))
                {
                    // The flag is cleared for the whole loop and set again before the single
                    // NotifyCollectionChanged call. For example, three rows give three Add calls
                    // followed by one NotifyCollectionChanged call.
                    result.CollectionChangedActive = false;
                    // getNext is called before each ParseResult<T>, and the loop stops the first
                    // time it returns false. With zero rows nothing is added, but the flag reset,
                    // the notification and LoadingComplete still run.
                    while (qRes.getNext())
                        result.Add(BaseClass.ParseResult<T>(qRes));
                    result.CollectionChangedActive = true;
                    result.NotifyCollectionChanged();
                    // Called last, once per successful Init, with qRes.RowCount passed on
                    // unchanged.
                    result.LoadingComplete(qRes.RowCount);
                }
            };
            qr.execute();
        }

        /// <summary>
        /// Builds the same request as the list methods but neither attaches a handler nor executes
        /// it. The caller must subscribe to onResult or call executeSync, and can change the
        /// request before running it.
        /// </summary>
        public static QueryRequest GetQueryRequest(List<String> whereClause = null,
                                  List<String> orderByClause = null,
                                  Dictionary<string, object> additionalParameter = null,
                                  int? maxRec = null,
                                  bool retrieveCount = false)
        {
            QueryRequest qr = new QueryRequest();
            qr.QueryID = Queryname;
            qr.SqlVersion = QuerySqlVersion;
            if (additionalParameter != null)
                foreach (KeyValuePair<string, object> pair in additionalParameter)
                    qr.AddParameter(pair.Key, pair.Value);
            // The same maxRec fallback as the list methods: null becomes NumRecordFetch, and other
            // values pass through.
            qr.MaxRecord = maxRec ?? NumRecordFetch;
            qr.AdditionalClause = whereClause;
            qr.AdditionalOrder = orderByClause;
            qr.RetrieveCount = retrieveCount;
            // The request is returned unexecuted, and each call yields a fresh one with no handler
            // attached.
            return qr;
        }
    }
}
