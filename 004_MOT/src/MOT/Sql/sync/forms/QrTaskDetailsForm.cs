/*
 * Gives typed access to one row of the query whose id is "MOT.Sql.sync.forms.QrTaskDetailsForm", a
 * query run for a single task id. Each property reads its value from the inherited field store
 * with GetField under a fixed string key and converts it, mostly through a MOT.Query.Deserializer
 * helper and for dates through a direct cast. Each setter writes back with SetField under the same
 * key. The static methods each build a fresh QueryRequest with the same query id, SQL version and
 * "taskId" parameter, then add optional extra parameters and where and order clauses. From there
 * they run it asynchronously through a callback, run it synchronously and parse one row or a list,
 * or hand back the unrun request. Rows are parsed into any BaseClass type with a parameterless
 * constructor, so the shape this class describes and the type a caller asks for are chosen
 * separately.
 */
namespace MOT.Sql.sync.forms
{
    using System;
    using System.Collections.Generic;
    using EvviRel.AppBase;
    using ch.evvirel.mlogistics.core;
    using MOT.Query;
    
    
    /// <summary>
    /// Main entry QrTaskDetailsForm
    /// </summary>
    public class QrTaskDetailsForm : BaseClass
    {
        
        /// <summary>
        /// Query name
        /// </summary>
        private const string Queryname = "MOT.Sql.sync.forms.QrTaskDetailsForm";
        
        /// <summary>
        /// SQL version
        /// </summary>
        private const int QuerySqlVersion = 0;
        
        /// <summary>
        /// Property AccountingInfo
        /// </summary>
        public virtual string AccountingInfo
        {
            get
            {
                // The raw value stored under "AccountingInfo" is fetched with GetField and passed
                // to Deserializer.String. How a missing or null field becomes a string is decided
                // by that helper, and every string property in this class follows the same
                // two-step path.
                return MOT.Query.Deserializer.String(this.GetField("AccountingInfo"));
            }
            set
            {
                // Writes under the same key the getter reads. The key string, not the property
                // name, links getter, setter and stored field, so renaming the property is
                // harmless, but editing only one of the two strings would make the getter read a
                // field the setter never writes.
                this.SetField("AccountingInfo", value);
            }
        }

        /// <summary>
        /// Property ActualPosLocation
        /// </summary>
        public virtual string ActualPosLocation
        {
            get
            {
                // Read from its own key, independent of the execution-location properties further
                // down. Nothing in this class keeps this value consistent with ExecLocLocName or
                // either pair of coordinates.
                return MOT.Query.Deserializer.String(this.GetField("ActualPosLocation"));
            }
            set
            {
                this.SetField("ActualPosLocation", value);
            }
        }

        /// <summary>
        /// Property AddOnPositionsAllowed
        /// </summary>
        public virtual bool AddOnPositionsAllowed
        {
            get
            {
                // Deserializer.Boolean returns a plain bool, so this and the other flag properties
                // offer no third state for an unset field. Only Restored is declared nullable.
                return MOT.Query.Deserializer.Boolean(this.GetField("AddOnPositionsAllowed"));
            }
            set
            {
                // Every property is virtual, so a subclass can replace either accessor. The base
                // getter and setter still meet only through the "AddOnPositionsAllowed" key.
                this.SetField("AddOnPositionsAllowed", value);
            }
        }

        /// <summary>
        /// Property AllowSingleClosureOnPacket
        /// </summary>
        public virtual bool AllowSingleClosureOnPacket
        {
            get
            {
                // Each flag has its own key and its own GetField call, so reading several flags
                // costs one lookup each. No flag is derived from another one here.
                return MOT.Query.Deserializer.Boolean(this.GetField("AllowSingleClosureOnPacket"));
            }
            set
            {
                this.SetField("AllowSingleClosureOnPacket", value);
            }
        }

        /// <summary>
        /// Property AppointmentBooked
        /// </summary>
        public virtual bool AppointmentBooked
        {
            get
            {
                // AppointmentBooked and AppointmentDone are stored and read separately. The class
                // enforces no relation between them, so the pair reports whatever combination the
                // row holds.
                return MOT.Query.Deserializer.Boolean(this.GetField("AppointmentBooked"));
            }
            set
            {
                this.SetField("AppointmentBooked", value);
            }
        }

        /// <summary>
        /// Property AppointmentDone
        /// </summary>
        public virtual bool AppointmentDone
        {
            get
            {
                return MOT.Query.Deserializer.Boolean(this.GetField("AppointmentDone"));
            }
            set
            {
                this.SetField("AppointmentDone", value);
            }
        }

        /// <summary>
        /// Property AutoCloseIfNoReport
        /// </summary>
        public virtual bool AutoCloseIfNoReport
        {
            get
            {
                // AutoCloseIfNoReport and AutoCompleteIfNoReport are separate keys with separate
                // reads. Setting one leaves the other as it was in the row.
                return MOT.Query.Deserializer.Boolean(this.GetField("AutoCloseIfNoReport"));
            }
            set
            {
                this.SetField("AutoCloseIfNoReport", value);
            }
        }

        /// <summary>
        /// Property AutoCompleteIfNoReport
        /// </summary>
        public virtual bool AutoCompleteIfNoReport
        {
            get
            {
                return MOT.Query.Deserializer.Boolean(this.GetField("AutoCompleteIfNoReport"));
            }
            set
            {
                this.SetField("AutoCompleteIfNoReport", value);
            }
        }

        /// <summary>
        /// Property BoId
        /// </summary>
        public virtual int BoId
        {
            get
            {
                // Deserializer.Int yields a plain int. TaskTypeBoId, by contrast, is nullable and
                // read with NullableInt, so the two identifiers differ in whether an absent value
                // can surface as null.
                return MOT.Query.Deserializer.Int(this.GetField("BoId"));
            }
            set
            {
                this.SetField("BoId", value);
            }
        }

        /// <summary>
        /// Property BusinessUnitId
        /// </summary>
        public virtual int BusinessUnitId
        {
            get
            {
                // Plain int read. Callers that need to tell an absent business unit from a real
                // one get no null here, only whatever Deserializer.Int produces.
                return MOT.Query.Deserializer.Int(this.GetField("BusinessUnitId"));
            }
            set
            {
                this.SetField("BusinessUnitId", value);
            }
        }

        /// <summary>
        /// Property CallDt
        /// </summary>
        public virtual System.DateTime CallDt
        {
            get
            {
                // CallDt is the only non-nullable DateTime in this class, and it is read with a
                // bare cast rather than a Deserializer helper. If the stored value is null, the
                // unboxing cast throws instead of giving a default, and any value that is not a
                // DateTime fails the cast as well.
                return ((System.DateTime)(this.GetField("CallDt")));
            }
            set
            {
                // The setter takes a non-nullable DateTime, so there is no way to clear CallDt
                // through this property. Only a concrete date can be stored.
                this.SetField("CallDt", value);
            }
        }

        /// <summary>
        /// Property CheckedOnMot
        /// </summary>
        public virtual bool CheckedOnMot
        {
            get
            {
                // Another plain bool flag, read through Deserializer.Boolean under its own key.
                return MOT.Query.Deserializer.Boolean(this.GetField("CheckedOnMot"));
            }
            set
            {
                this.SetField("CheckedOnMot", value);
            }
        }

        /// <summary>
        /// Property Cid
        /// </summary>
        public virtual int Cid
        {
            get
            {
                // Read with Deserializer.Int, so the property always returns an int.
                return MOT.Query.Deserializer.Int(this.GetField("Cid"));
            }
            set
            {
                this.SetField("Cid", value);
            }
        }

        /// <summary>
        /// Property CommonKey
        /// </summary>
        public virtual string CommonKey
        {
            get
            {
                // A string read. The key must match the stored field name letter for letter, as
                // with every accessor here.
                return MOT.Query.Deserializer.String(this.GetField("CommonKey"));
            }
            set
            {
                this.SetField("CommonKey", value);
            }
        }

        /// <summary>
        /// Property CreateDt
        /// </summary>
        public virtual System.Nullable<System.DateTime> CreateDt
        {
            get
            {
                // Nullable DateTime read by direct cast. A null stored value yields null, and a
                // boxed DateTime yields that date. Any other stored type fails the cast, since no
                // Deserializer helper runs for dates.
                return ((System.Nullable<System.DateTime>)(this.GetField("CreateDt")));
            }
            set
            {
                // Assigning null stores null under "CreateDt", which the nullable cast in the
                // getter then reads back as null.
                this.SetField("CreateDt", value);
            }
        }

        /// <summary>
        /// Property CreateUser
        /// </summary>
        public virtual string CreateUser
        {
            get
            {
                // String read through Deserializer.String. The setter stores the given string as
                // is, with no trimming or checks in this class.
                return MOT.Query.Deserializer.String(this.GetField("CreateUser"));
            }
            set
            {
                this.SetField("CreateUser", value);
            }
        }

        /// <summary>
        /// Property CustLocCallTakerNotice
        /// </summary>
        public virtual string CustLocCallTakerNotice
        {
            get
            {
                // String read. Like every CustLoc property, it comes from its own key and not from
                // any nested object.
                return MOT.Query.Deserializer.String(this.GetField("CustLocCallTakerNotice"));
            }
            set
            {
                this.SetField("CustLocCallTakerNotice", value);
            }
        }

        /// <summary>
        /// Property CustLocClassid
        /// </summary>
        public virtual System.Nullable<int> CustLocClassid
        {
            get
            {
                // Read with Deserializer.NullableInt, so the property can report null, unlike the
                // int properties read with Deserializer.Int.
                return MOT.Query.Deserializer.NullableInt(this.GetField("CustLocClassid"));
            }
            set
            {
                // Accepts null as well as a number; the value is stored under the same key the
                // getter reads.
                this.SetField("CustLocClassid", value);
            }
        }

        /// <summary>
        /// Property CustLocCustLocNo
        /// </summary>
        public virtual string CustLocCustLocNo
        {
            get
            {
                // String read. No conversion or validation happens in this class.
                return MOT.Query.Deserializer.String(this.GetField("CustLocCustLocNo"));
            }
            set
            {
                this.SetField("CustLocCustLocNo", value);
            }
        }

        /// <summary>
        /// Property CustLocDescription
        /// </summary>
        public virtual string CustLocDescription
        {
            get
            {
                // Separate from Description and ExecLocDescription. Each of the three has its own
                // key.
                return MOT.Query.Deserializer.String(this.GetField("CustLocDescription"));
            }
            set
            {
                this.SetField("CustLocDescription", value);
            }
        }

        /// <summary>
        /// Property CustLocGeoLatitude
        /// </summary>
        public virtual System.Nullable<double> CustLocGeoLatitude
        {
            get
            {
                // One of four double properties, all declared nullable and read with
                // Deserializer.NullableDouble. Latitude and longitude are read independently, so
                // one may be null while the other holds a number.
                return MOT.Query.Deserializer.NullableDouble(this.GetField("CustLocGeoLatitude"));
            }
            set
            {
                this.SetField("CustLocGeoLatitude", value);
            }
        }

        /// <summary>
        /// Property CustLocGeoLongitude
        /// </summary>
        public virtual System.Nullable<double> CustLocGeoLongitude
        {
            get
            {
                // Read separately from CustLocGeoLatitude. Code that needs a full coordinate must
                // check both values for null itself.
                return MOT.Query.Deserializer.NullableDouble(this.GetField("CustLocGeoLongitude"));
            }
            set
            {
                this.SetField("CustLocGeoLongitude", value);
            }
        }

        /// <summary>
        /// Property CustLocId
        /// </summary>
        public virtual System.Nullable<int> CustLocId
        {
            get
            {
                // Each CustLoc property reads its own key, so a null CustLocId does not by itself
                // empty the description, name or coordinates. They report whatever the row holds.
                return MOT.Query.Deserializer.NullableInt(this.GetField("CustLocId"));
            }
            set
            {
                this.SetField("CustLocId", value);
            }
        }

        /// <summary>
        /// Property CustLocLocationName
        /// </summary>
        public virtual string CustLocLocationName
        {
            get
            {
                // String read under its own key, independent of ExecLocLocName.
                return MOT.Query.Deserializer.String(this.GetField("CustLocLocationName"));
            }
            set
            {
                this.SetField("CustLocLocationName", value);
            }
        }

        /// <summary>
        /// Property CustRootApplianceId
        /// </summary>
        public virtual System.Nullable<int> CustRootApplianceId
        {
            get
            {
                // Nullable int read through Deserializer.NullableInt.
                return MOT.Query.Deserializer.NullableInt(this.GetField("CustRootApplianceId"));
            }
            set
            {
                this.SetField("CustRootApplianceId", value);
            }
        }

        /// <summary>
        /// Property DeadlineDt
        /// </summary>
        public virtual System.Nullable<System.DateTime> DeadlineDt
        {
            get
            {
                // Nullable DateTime via direct cast. The class makes no comparison between this
                // deadline and PlanDt or the SLA window.
                return ((System.Nullable<System.DateTime>)(this.GetField("DeadlineDt")));
            }
            set
            {
                this.SetField("DeadlineDt", value);
            }
        }

        /// <summary>
        /// Property DepencencyType
        /// </summary>
        public virtual int DepencencyType
        {
            get
            {
                // The key is spelled exactly like the property. The getter and setter strings must
                // stay identical, and must match the stored field name letter for letter, for
                // reads to find written values.
                return MOT.Query.Deserializer.Int(this.GetField("DepencencyType"));
            }
            set
            {
                this.SetField("DepencencyType", value);
            }
        }

        /// <summary>
        /// Property Description
        /// </summary>
        public virtual string Description
        {
            get
            {
                // Independent of ShortDescription. Setting one leaves the other unchanged.
                return MOT.Query.Deserializer.String(this.GetField("Description"));
            }
            set
            {
                this.SetField("Description", value);
            }
        }

        /// <summary>
        /// Property Duration
        /// </summary>
        public virtual System.Nullable<int> Duration
        {
            get
            {
                // Nullable int. It is a separate key from TaskAllocDuration, TaskWorkPkDuration
                // and TaskWorkRestDuration, and none of them is computed from another here.
                return MOT.Query.Deserializer.NullableInt(this.GetField("Duration"));
            }
            set
            {
                this.SetField("Duration", value);
            }
        }

        /// <summary>
        /// Property ExecLocCustAddLine
        /// </summary>
        public virtual string ExecLocCustAddLine
        {
            get
            {
                // Start of the ExecLocCust string properties. Each one reads and writes a single
                // key through Deserializer.String, and none is assembled from the others in this
                // class.
                return MOT.Query.Deserializer.String(this.GetField("ExecLocCustAddLine"));
            }
            set
            {
                this.SetField("ExecLocCustAddLine", value);
            }
        }

        /// <summary>
        /// Property ExecLocCustBuilding
        /// </summary>
        public virtual string ExecLocCustBuilding
        {
            get
            {
                // Building, floor, room and house numbers are separate strings. Combining them
                // into an address is left to callers.
                return MOT.Query.Deserializer.String(this.GetField("ExecLocCustBuilding"));
            }
            set
            {
                this.SetField("ExecLocCustBuilding", value);
            }
        }

        /// <summary>
        /// Property ExecLocCustCity
        /// </summary>
        public virtual string ExecLocCustCity
        {
            get
            {
                // City string. ZIPCITY further down is a separate key and is not built from this
                // value here.
                return MOT.Query.Deserializer.String(this.GetField("ExecLocCustCity"));
            }
            set
            {
                this.SetField("ExecLocCustCity", value);
            }
        }

        /// <summary>
        /// Property ExecLocCustCompanyName
        /// </summary>
        public virtual string ExecLocCustCompanyName
        {
            get
            {
                return MOT.Query.Deserializer.String(this.GetField("ExecLocCustCompanyName"));
            }
            set
            {
                this.SetField("ExecLocCustCompanyName", value);
            }
        }

        /// <summary>
        /// Property ExecLocCustContact
        /// </summary>
        public virtual string ExecLocCustContact
        {
            get
            {
                return MOT.Query.Deserializer.String(this.GetField("ExecLocCustContact"));
            }
            set
            {
                this.SetField("ExecLocCustContact", value);
            }
        }

        /// <summary>
        /// Property ExecLocCustCountryCode
        /// </summary>
        public virtual string ExecLocCustCountryCode
        {
            get
            {
                // Kept as a string, so any format check on the country code is left to callers.
                return MOT.Query.Deserializer.String(this.GetField("ExecLocCustCountryCode"));
            }
            set
            {
                this.SetField("ExecLocCustCountryCode", value);
            }
        }

        /// <summary>
        /// Property ExecLocCustEmail
        /// </summary>
        public virtual string ExecLocCustEmail
        {
            get
            {
                // String read. The class does not check the address format.
                return MOT.Query.Deserializer.String(this.GetField("ExecLocCustEmail"));
            }
            set
            {
                this.SetField("ExecLocCustEmail", value);
            }
        }

        /// <summary>
        /// Property ExecLocCustFirstName
        /// </summary>
        public virtual string ExecLocCustFirstName
        {
            get
            {
                // First and last name are separate keys, read independently.
                return MOT.Query.Deserializer.String(this.GetField("ExecLocCustFirstName"));
            }
            set
            {
                this.SetField("ExecLocCustFirstName", value);
            }
        }

        /// <summary>
        /// Property ExecLocCustFloor
        /// </summary>
        public virtual string ExecLocCustFloor
        {
            get
            {
                return MOT.Query.Deserializer.String(this.GetField("ExecLocCustFloor"));
            }
            set
            {
                this.SetField("ExecLocCustFloor", value);
            }
        }

        /// <summary>
        /// Property ExecLocCustHouseNr
        /// </summary>
        public virtual string ExecLocCustHouseNr
        {
            get
            {
                // House number is held as a string, not an int, so values with letters can be
                // stored unchanged.
                return MOT.Query.Deserializer.String(this.GetField("ExecLocCustHouseNr"));
            }
            set
            {
                this.SetField("ExecLocCustHouseNr", value);
            }
        }

        /// <summary>
        /// Property ExecLocCustInternalHouseNr
        /// </summary>
        public virtual string ExecLocCustInternalHouseNr
        {
            get
            {
                return MOT.Query.Deserializer.String(this.GetField("ExecLocCustInternalHouseNr"));
            }
            set
            {
                this.SetField("ExecLocCustInternalHouseNr", value);
            }
        }

        /// <summary>
        /// Property ExecLocCustLanguage
        /// </summary>
        public virtual string ExecLocCustLanguage
        {
            get
            {
                return MOT.Query.Deserializer.String(this.GetField("ExecLocCustLanguage"));
            }
            set
            {
                this.SetField("ExecLocCustLanguage", value);
            }
        }

        /// <summary>
        /// Property ExecLocCustLastName
        /// </summary>
        public virtual string ExecLocCustLastName
        {
            get
            {
                return MOT.Query.Deserializer.String(this.GetField("ExecLocCustLastName"));
            }
            set
            {
                this.SetField("ExecLocCustLastName", value);
            }
        }

        /// <summary>
        /// Property ExecLocCustLocation
        /// </summary>
        public virtual string ExecLocCustLocation
        {
            get
            {
                return MOT.Query.Deserializer.String(this.GetField("ExecLocCustLocation"));
            }
            set
            {
                this.SetField("ExecLocCustLocation", value);
            }
        }

        /// <summary>
        /// Property ExecLocCustName
        /// </summary>
        public virtual string ExecLocCustName
        {
            get
            {
                return MOT.Query.Deserializer.String(this.GetField("ExecLocCustName"));
            }
            set
            {
                this.SetField("ExecLocCustName", value);
            }
        }

        /// <summary>
        /// Property ExecLocCustName2
        /// </summary>
        public virtual string ExecLocCustName2
        {
            get
            {
                // ExecLocCustName, ExecLocCustName2 and ExecLocCustName3 are three unrelated keys.
                // None of them falls back to another when empty.
                return MOT.Query.Deserializer.String(this.GetField("ExecLocCustName2"));
            }
            set
            {
                this.SetField("ExecLocCustName2", value);
            }
        }

        /// <summary>
        /// Property ExecLocCustName3
        /// </summary>
        public virtual string ExecLocCustName3
        {
            get
            {
                return MOT.Query.Deserializer.String(this.GetField("ExecLocCustName3"));
            }
            set
            {
                this.SetField("ExecLocCustName3", value);
            }
        }

        /// <summary>
        /// Property ExecLocCustOrganization
        /// </summary>
        public virtual string ExecLocCustOrganization
        {
            get
            {
                return MOT.Query.Deserializer.String(this.GetField("ExecLocCustOrganization"));
            }
            set
            {
                this.SetField("ExecLocCustOrganization", value);
            }
        }

        /// <summary>
        /// Property ExecLocCustPhone
        /// </summary>
        public virtual string ExecLocCustPhone
        {
            get
            {
                // ExecLocCustPhone, ExecLocCustPhone2 and ExecLocCustPhone3 are read
                // independently, with no fallback between them.
                return MOT.Query.Deserializer.String(this.GetField("ExecLocCustPhone"));
            }
            set
            {
                this.SetField("ExecLocCustPhone", value);
            }
        }

        /// <summary>
        /// Property ExecLocCustPhone2
        /// </summary>
        public virtual string ExecLocCustPhone2
        {
            get
            {
                return MOT.Query.Deserializer.String(this.GetField("ExecLocCustPhone2"));
            }
            set
            {
                this.SetField("ExecLocCustPhone2", value);
            }
        }

        /// <summary>
        /// Property ExecLocCustPhone3
        /// </summary>
        public virtual string ExecLocCustPhone3
        {
            get
            {
                return MOT.Query.Deserializer.String(this.GetField("ExecLocCustPhone3"));
            }
            set
            {
                this.SetField("ExecLocCustPhone3", value);
            }
        }

        /// <summary>
        /// Property ExecLocCustRoom
        /// </summary>
        public virtual string ExecLocCustRoom
        {
            get
            {
                return MOT.Query.Deserializer.String(this.GetField("ExecLocCustRoom"));
            }
            set
            {
                this.SetField("ExecLocCustRoom", value);
            }
        }

        /// <summary>
        /// Property ExecLocCustStreet
        /// </summary>
        public virtual string ExecLocCustStreet
        {
            get
            {
                // Street string. FULLADDRESS is read from its own key, so changing this value does
                // not change FULLADDRESS.
                return MOT.Query.Deserializer.String(this.GetField("ExecLocCustStreet"));
            }
            set
            {
                this.SetField("ExecLocCustStreet", value);
            }
        }

        /// <summary>
        /// Property ExecLocCustTitle
        /// </summary>
        public virtual string ExecLocCustTitle
        {
            get
            {
                return MOT.Query.Deserializer.String(this.GetField("ExecLocCustTitle"));
            }
            set
            {
                this.SetField("ExecLocCustTitle", value);
            }
        }

        /// <summary>
        /// Property ExecLocCustZipCode
        /// </summary>
        public virtual string ExecLocCustZipCode
        {
            get
            {
                // Zip code string, separate from ExecLocNetZip and ZIPCITY.
                return MOT.Query.Deserializer.String(this.GetField("ExecLocCustZipCode"));
            }
            set
            {
                this.SetField("ExecLocCustZipCode", value);
            }
        }

        /// <summary>
        /// Property ExecLocDescription
        /// </summary>
        public virtual string ExecLocDescription
        {
            get
            {
                // String read. Distinct from Description and CustLocDescription.
                return MOT.Query.Deserializer.String(this.GetField("ExecLocDescription"));
            }
            set
            {
                this.SetField("ExecLocDescription", value);
            }
        }

        /// <summary>
        /// Property ExecLocGeoLat
        /// </summary>
        public virtual System.Nullable<double> ExecLocGeoLat
        {
            get
            {
                // Nullable double via Deserializer.NullableDouble. This Lat/Lon pair is a
                // different pair of keys from the CustLocGeoLatitude/CustLocGeoLongitude pair.
                return MOT.Query.Deserializer.NullableDouble(this.GetField("ExecLocGeoLat"));
            }
            set
            {
                this.SetField("ExecLocGeoLat", value);
            }
        }

        /// <summary>
        /// Property ExecLocGeoLon
        /// </summary>
        public virtual System.Nullable<double> ExecLocGeoLon
        {
            get
            {
                // Read independently of ExecLocGeoLat, so either coordinate may be null on its
                // own.
                return MOT.Query.Deserializer.NullableDouble(this.GetField("ExecLocGeoLon"));
            }
            set
            {
                this.SetField("ExecLocGeoLon", value);
            }
        }

        /// <summary>
        /// Property ExecLocLocName
        /// </summary>
        public virtual string ExecLocLocName
        {
            get
            {
                // String read under its own key.
                return MOT.Query.Deserializer.String(this.GetField("ExecLocLocName"));
            }
            set
            {
                this.SetField("ExecLocLocName", value);
            }
        }

        /// <summary>
        /// Property ExecLocNetCity
        /// </summary>
        public virtual string ExecLocNetCity
        {
            get
            {
                // The ExecLocNet strings form a second address set alongside the ExecLocCust one.
                // Both sets are read side by side, and this class does not choose between them.
                return MOT.Query.Deserializer.String(this.GetField("ExecLocNetCity"));
            }
            set
            {
                this.SetField("ExecLocNetCity", value);
            }
        }

        /// <summary>
        /// Property ExecLocNetExternalId
        /// </summary>
        public virtual string ExecLocNetExternalId
        {
            get
            {
                // String read, separate from ExternalId and RegionalExternalId.
                return MOT.Query.Deserializer.String(this.GetField("ExecLocNetExternalId"));
            }
            set
            {
                this.SetField("ExecLocNetExternalId", value);
            }
        }

        /// <summary>
        /// Property ExecLocNetStreet
        /// </summary>
        public virtual string ExecLocNetStreet
        {
            get
            {
                return MOT.Query.Deserializer.String(this.GetField("ExecLocNetStreet"));
            }
            set
            {
                this.SetField("ExecLocNetStreet", value);
            }
        }

        /// <summary>
        /// Property ExecLocNetZip
        /// </summary>
        public virtual string ExecLocNetZip
        {
            get
            {
                return MOT.Query.Deserializer.String(this.GetField("ExecLocNetZip"));
            }
            set
            {
                this.SetField("ExecLocNetZip", value);
            }
        }

        /// <summary>
        /// Property ExecLocType
        /// </summary>
        public virtual int ExecLocType
        {
            get
            {
                // Plain int read with Deserializer.Int, so it gives no null.
                return MOT.Query.Deserializer.Int(this.GetField("ExecLocType"));
            }
            set
            {
                this.SetField("ExecLocType", value);
            }
        }

        /// <summary>
        /// Property ExternalId
        /// </summary>
        public virtual string ExternalId
        {
            get
            {
                // ExternalId, ExternalId1, ExternalId2 and ExternalId3 are four distinct keys.
                // ExternalId is not an alias for ExternalId1.
                return MOT.Query.Deserializer.String(this.GetField("ExternalId"));
            }
            set
            {
                this.SetField("ExternalId", value);
            }
        }

        /// <summary>
        /// Property ExternalId1
        /// </summary>
        public virtual string ExternalId1
        {
            get
            {
                return MOT.Query.Deserializer.String(this.GetField("ExternalId1"));
            }
            set
            {
                this.SetField("ExternalId1", value);
            }
        }

        /// <summary>
        /// Property ExternalId2
        /// </summary>
        public virtual string ExternalId2
        {
            get
            {
                return MOT.Query.Deserializer.String(this.GetField("ExternalId2"));
            }
            set
            {
                this.SetField("ExternalId2", value);
            }
        }

        /// <summary>
        /// Property ExternalId3
        /// </summary>
        public virtual string ExternalId3
        {
            get
            {
                return MOT.Query.Deserializer.String(this.GetField("ExternalId3"));
            }
            set
            {
                this.SetField("ExternalId3", value);
            }
        }

        /// <summary>
        /// Property ExternalMapping2
        /// </summary>
        public virtual string ExternalMapping2
        {
            get
            {
                // String read under its own key.
                return MOT.Query.Deserializer.String(this.GetField("ExternalMapping2"));
            }
            set
            {
                this.SetField("ExternalMapping2", value);
            }
        }

        /// <summary>
        /// Property InfoIdc
        /// </summary>
        public virtual string InfoIdc
        {
            get
            {
                // String read through Deserializer.String.
                return MOT.Query.Deserializer.String(this.GetField("InfoIdc"));
            }
            set
            {
                this.SetField("InfoIdc", value);
            }
        }

        /// <summary>
        /// Property InfoMot
        /// </summary>
        public virtual string InfoMot
        {
            get
            {
                // InfoMot and InfoMotTaskList are separate keys, read independently.
                return MOT.Query.Deserializer.String(this.GetField("InfoMot"));
            }
            set
            {
                this.SetField("InfoMot", value);
            }
        }

        /// <summary>
        /// Property InfoMotTaskList
        /// </summary>
        public virtual string InfoMotTaskList
        {
            get
            {
                return MOT.Query.Deserializer.String(this.GetField("InfoMotTaskList"));
            }
            set
            {
                this.SetField("InfoMotTaskList", value);
            }
        }

        /// <summary>
        /// Property InternalId
        /// </summary>
        public virtual string InternalId
        {
            get
            {
                // InternalId is a string, while ID further down is an int. They are different
                // keys, and this class does not convert one into the other.
                return MOT.Query.Deserializer.String(this.GetField("InternalId"));
            }
            set
            {
                this.SetField("InternalId", value);
            }
        }

        /// <summary>
        /// Property InWorkbasket
        /// </summary>
        public virtual bool InWorkbasket
        {
            get
            {
                // Separate from WorkBasketEnabled, which is spelled with a capital B. The class
                // reads both without combining them.
                return MOT.Query.Deserializer.Boolean(this.GetField("InWorkbasket"));
            }
            set
            {
                this.SetField("InWorkbasket", value);
            }
        }

        /// <summary>
        /// Property IsProjectTask
        /// </summary>
        public virtual bool IsProjectTask
        {
            get
            {
                // Plain bool flag under its own key.
                return MOT.Query.Deserializer.Boolean(this.GetField("IsProjectTask"));
            }
            set
            {
                this.SetField("IsProjectTask", value);
            }
        }

        /// <summary>
        /// Property LogisticsProvider
        /// </summary>
        public virtual string LogisticsProvider
        {
            get
            {
                // String read under its own key.
                return MOT.Query.Deserializer.String(this.GetField("LogisticsProvider"));
            }
            set
            {
                this.SetField("LogisticsProvider", value);
            }
        }

        /// <summary>
        /// Property MasterId
        /// </summary>
        public virtual int MasterId
        {
            get
            {
                // Plain int read with Deserializer.Int.
                return MOT.Query.Deserializer.Int(this.GetField("MasterId"));
            }
            set
            {
                this.SetField("MasterId", value);
            }
        }

        /// <summary>
        /// Property NetworkLocationId
        /// </summary>
        public virtual System.Nullable<int> NetworkLocationId
        {
            get
            {
                // Nullable int, so a row without a network location can report null here.
                return MOT.Query.Deserializer.NullableInt(this.GetField("NetworkLocationId"));
            }
            set
            {
                this.SetField("NetworkLocationId", value);
            }
        }

        /// <summary>
        /// Property NodeState
        /// </summary>
        public virtual string NodeState
        {
            get
            {
                // NodeState is a string, while Status and PreviousStatus are ints. The class does
                // not map between them.
                return MOT.Query.Deserializer.String(this.GetField("NodeState"));
            }
            set
            {
                this.SetField("NodeState", value);
            }
        }

        /// <summary>
        /// Property OnHoldAllowed
        /// </summary>
        public virtual bool OnHoldAllowed
        {
            get
            {
                // Plain bool flag, read independently of Parkable and SplitAllowed.
                return MOT.Query.Deserializer.Boolean(this.GetField("OnHoldAllowed"));
            }
            set
            {
                this.SetField("OnHoldAllowed", value);
            }
        }

        /// <summary>
        /// Property Parkable
        /// </summary>
        public virtual bool Parkable
        {
            get
            {
                // Plain bool flag under its own key.
                return MOT.Query.Deserializer.Boolean(this.GetField("Parkable"));
            }
            set
            {
                this.SetField("Parkable", value);
            }
        }

        /// <summary>
        /// Property PlanDt
        /// </summary>
        public virtual System.Nullable<System.DateTime> PlanDt
        {
            get
            {
                // Nullable DateTime via direct cast. Null is stored and returned as null.
                return ((System.Nullable<System.DateTime>)(this.GetField("PlanDt")));
            }
            set
            {
                this.SetField("PlanDt", value);
            }
        }

        /// <summary>
        /// Property PreviousStatus
        /// </summary>
        public virtual int PreviousStatus
        {
            get
            {
                // Separate key from Status. Setting Status through this class does not write
                // PreviousStatus.
                return MOT.Query.Deserializer.Int(this.GetField("PreviousStatus"));
            }
            set
            {
                this.SetField("PreviousStatus", value);
            }
        }

        /// <summary>
        /// Property PrintableOnDemand
        /// </summary>
        public virtual bool PrintableOnDemand
        {
            get
            {
                // PrintableOnDemand and PrintingNeeded are distinct flags, read separately.
                return MOT.Query.Deserializer.Boolean(this.GetField("PrintableOnDemand"));
            }
            set
            {
                this.SetField("PrintableOnDemand", value);
            }
        }

        /// <summary>
        /// Property PrintingNeeded
        /// </summary>
        public virtual bool PrintingNeeded
        {
            get
            {
                return MOT.Query.Deserializer.Boolean(this.GetField("PrintingNeeded"));
            }
            set
            {
                this.SetField("PrintingNeeded", value);
            }
        }

        /// <summary>
        /// Property Priority
        /// </summary>
        public virtual int Priority
        {
            get
            {
                // Priority is an int, and PriorityName is read from its own key. The name is not
                // looked up from the number here.
                return MOT.Query.Deserializer.Int(this.GetField("Priority"));
            }
            set
            {
                this.SetField("Priority", value);
            }
        }

        /// <summary>
        /// Property PriorityName
        /// </summary>
        public virtual string PriorityName
        {
            get
            {
                return MOT.Query.Deserializer.String(this.GetField("PriorityName"));
            }
            set
            {
                this.SetField("PriorityName", value);
            }
        }

        /// <summary>
        /// Property RegionalExternalId
        /// </summary>
        public virtual string RegionalExternalId
        {
            get
            {
                // RegionalExternalId, RegionId and TaskAllocCalRegion are three separate string
                // keys.
                return MOT.Query.Deserializer.String(this.GetField("RegionalExternalId"));
            }
            set
            {
                this.SetField("RegionalExternalId", value);
            }
        }

        /// <summary>
        /// Property RegionId
        /// </summary>
        public virtual string RegionId
        {
            get
            {
                return MOT.Query.Deserializer.String(this.GetField("RegionId"));
            }
            set
            {
                this.SetField("RegionId", value);
            }
        }

        /// <summary>
        /// Property ResAppId
        /// </summary>
        public virtual System.Nullable<int> ResAppId
        {
            get
            {
                // Nullable int through Deserializer.NullableInt.
                return MOT.Query.Deserializer.NullableInt(this.GetField("ResAppId"));
            }
            set
            {
                this.SetField("ResAppId", value);
            }
        }

        /// <summary>
        /// Property Restored
        /// </summary>
        public virtual System.Nullable<bool> Restored
        {
            get
            {
                // Restored is the only nullable bool in this class, read through
                // Deserializer.NullableBoolean. Unlike the other flags, it can report null besides
                // true and false.
                return MOT.Query.Deserializer.NullableBoolean(this.GetField("Restored"));
            }
            set
            {
                // Accepts null, so the flag can be cleared rather than only set to false.
                this.SetField("Restored", value);
            }
        }

        /// <summary>
        /// Property RestoredNotice
        /// </summary>
        public virtual string RestoredNotice
        {
            get
            {
                // String read. The class does not link it to Restored or RestoredTime.
                return MOT.Query.Deserializer.String(this.GetField("RestoredNotice"));
            }
            set
            {
                this.SetField("RestoredNotice", value);
            }
        }

        /// <summary>
        /// Property RestoredTime
        /// </summary>
        public virtual System.Nullable<System.DateTime> RestoredTime
        {
            get
            {
                // Nullable DateTime via direct cast, independent of the Restored flag.
                return ((System.Nullable<System.DateTime>)(this.GetField("RestoredTime")));
            }
            set
            {
                this.SetField("RestoredTime", value);
            }
        }

        /// <summary>
        /// Property SchedGroupingRole
        /// </summary>
        public virtual int SchedGroupingRole
        {
            get
            {
                // Plain int read with Deserializer.Int.
                return MOT.Query.Deserializer.Int(this.GetField("SchedGroupingRole"));
            }
            set
            {
                this.SetField("SchedGroupingRole", value);
            }
        }

        /// <summary>
        /// Property ShortDescription
        /// </summary>
        public virtual string ShortDescription
        {
            get
            {
                // String read, independent of Description.
                return MOT.Query.Deserializer.String(this.GetField("ShortDescription"));
            }
            set
            {
                this.SetField("ShortDescription", value);
            }
        }

        /// <summary>
        /// Property ShowPlannedTime
        /// </summary>
        public virtual bool ShowPlannedTime
        {
            get
            {
                // Plain bool flag.
                return MOT.Query.Deserializer.Boolean(this.GetField("ShowPlannedTime"));
            }
            set
            {
                this.SetField("ShowPlannedTime", value);
            }
        }

        /// <summary>
        /// Property SlaEnd
        /// </summary>
        public virtual System.Nullable<System.DateTime> SlaEnd
        {
            get
            {
                // SlaEnd and SlaStart are read separately with nullable casts. The class does not
                // check that the end falls after the start.
                return ((System.Nullable<System.DateTime>)(this.GetField("SlaEnd")));
            }
            set
            {
                this.SetField("SlaEnd", value);
            }
        }

        /// <summary>
        /// Property SlaStart
        /// </summary>
        public virtual System.Nullable<System.DateTime> SlaStart
        {
            get
            {
                // Nullable DateTime. A null start yields null with no fallback to another date.
                return ((System.Nullable<System.DateTime>)(this.GetField("SlaStart")));
            }
            set
            {
                this.SetField("SlaStart", value);
            }
        }

        /// <summary>
        /// Property SplitAllowed
        /// </summary>
        public virtual bool SplitAllowed
        {
            get
            {
                // Plain bool flag under its own key.
                return MOT.Query.Deserializer.Boolean(this.GetField("SplitAllowed"));
            }
            set
            {
                this.SetField("SplitAllowed", value);
            }
        }

        /// <summary>
        /// Property Status
        /// </summary>
        public virtual int Status
        {
            get
            {
                // Plain int read, separate from PreviousStatus, NodeState and SubStateName.
                return MOT.Query.Deserializer.Int(this.GetField("Status"));
            }
            set
            {
                this.SetField("Status", value);
            }
        }

        /// <summary>
        /// Property SubStateName
        /// </summary>
        public virtual string SubStateName
        {
            get
            {
                // String read under its own key.
                return MOT.Query.Deserializer.String(this.GetField("SubStateName"));
            }
            set
            {
                this.SetField("SubStateName", value);
            }
        }

        /// <summary>
        /// Property Support
        /// </summary>
        public virtual bool Support
        {
            get
            {
                // Plain bool flag.
                return MOT.Query.Deserializer.Boolean(this.GetField("Support"));
            }
            set
            {
                this.SetField("Support", value);
            }
        }

        /// <summary>
        /// Property TaskAllocCalEnd
        /// </summary>
        public virtual System.Nullable<System.DateTime> TaskAllocCalEnd
        {
            get
            {
                // The TaskAllocCal start and end are read separately with nullable casts, with no
                // ordering check.
                return ((System.Nullable<System.DateTime>)(this.GetField("TaskAllocCalEnd")));
            }
            set
            {
                this.SetField("TaskAllocCalEnd", value);
            }
        }

        /// <summary>
        /// Property TaskAllocCalId
        /// </summary>
        public virtual System.Nullable<int> TaskAllocCalId
        {
            get
            {
                // Nullable int. It is a different key from TASKALLOCID and TWTASKALLOCID.
                return MOT.Query.Deserializer.NullableInt(this.GetField("TaskAllocCalId"));
            }
            set
            {
                this.SetField("TaskAllocCalId", value);
            }
        }

        /// <summary>
        /// Property TaskAllocCalPartition
        /// </summary>
        public virtual string TaskAllocCalPartition
        {
            get
            {
                // The partition is a string, while TaskAllocCalPartitionType is an int. Both are
                // read under their own keys.
                return MOT.Query.Deserializer.String(this.GetField("TaskAllocCalPartition"));
            }
            set
            {
                this.SetField("TaskAllocCalPartition", value);
            }
        }

        /// <summary>
        /// Property TaskAllocCalPartitionType
        /// </summary>
        public virtual int TaskAllocCalPartitionType
        {
            get
            {
                // Plain int with no null, read with Deserializer.Int.
                return MOT.Query.Deserializer.Int(this.GetField("TaskAllocCalPartitionType"));
            }
            set
            {
                this.SetField("TaskAllocCalPartitionType", value);
            }
        }

        /// <summary>
        /// Property TaskAllocCalRegion
        /// </summary>
        public virtual string TaskAllocCalRegion
        {
            get
            {
                // String read under its own key.
                return MOT.Query.Deserializer.String(this.GetField("TaskAllocCalRegion"));
            }
            set
            {
                this.SetField("TaskAllocCalRegion", value);
            }
        }

        /// <summary>
        /// Property TaskAllocCalStart
        /// </summary>
        public virtual System.Nullable<System.DateTime> TaskAllocCalStart
        {
            get
            {
                // Nullable DateTime via direct cast.
                return ((System.Nullable<System.DateTime>)(this.GetField("TaskAllocCalStart")));
            }
            set
            {
                this.SetField("TaskAllocCalStart", value);
            }
        }

        /// <summary>
        /// Property TaskAllocDistance
        /// </summary>
        public virtual string TaskAllocDistance
        {
            get
            {
                // Distance is held as a string, as are TaskAllocSchedPartTravelKm and
                // TaskAllocTravelTime. TaskAllocTravelKm is a nullable int, so arithmetic on the
                // string ones needs parsing by the caller.
                return MOT.Query.Deserializer.String(this.GetField("TaskAllocDistance"));
            }
            set
            {
                this.SetField("TaskAllocDistance", value);
            }
        }

        /// <summary>
        /// Property TaskAllocDuration
        /// </summary>
        public virtual System.Nullable<int> TaskAllocDuration
        {
            get
            {
                // Nullable int. It is a separate key from Duration.
                return MOT.Query.Deserializer.NullableInt(this.GetField("TaskAllocDuration"));
            }
            set
            {
                this.SetField("TaskAllocDuration", value);
            }
        }

        /// <summary>
        /// Property TaskAllocExactStartTime
        /// </summary>
        public virtual System.Nullable<System.DateTime> TaskAllocExactStartTime
        {
            get
            {
                // Nullable DateTime, separate from TaskAllocSchedStart and TaskAllocCalStart.
                return ((System.Nullable<System.DateTime>)(this.GetField("TaskAllocExactStartTime")));
            }
            set
            {
                this.SetField("TaskAllocExactStartTime", value);
            }
        }

        /// <summary>
        /// Property TaskAllocSchedEnd
        /// </summary>
        public virtual System.Nullable<System.DateTime> TaskAllocSchedEnd
        {
            get
            {
                // The scheduled end and start are separate nullable casts, with no ordering check.
                return ((System.Nullable<System.DateTime>)(this.GetField("TaskAllocSchedEnd")));
            }
            set
            {
                this.SetField("TaskAllocSchedEnd", value);
            }
        }

        /// <summary>
        /// Property TaskAllocSchedPartTravelKm
        /// </summary>
        public virtual string TaskAllocSchedPartTravelKm
        {
            get
            {
                // String, not a number, even though TaskAllocTravelKm is an int. The two are
                // separate keys.
                return MOT.Query.Deserializer.String(this.GetField("TaskAllocSchedPartTravelKm"));
            }
            set
            {
                this.SetField("TaskAllocSchedPartTravelKm", value);
            }
        }

        /// <summary>
        /// Property TaskAllocSchedStart
        /// </summary>
        public virtual System.Nullable<System.DateTime> TaskAllocSchedStart
        {
            get
            {
                // Nullable DateTime via direct cast.
                return ((System.Nullable<System.DateTime>)(this.GetField("TaskAllocSchedStart")));
            }
            set
            {
                this.SetField("TaskAllocSchedStart", value);
            }
        }

        /// <summary>
        /// Property TaskAllocTravelKm
        /// </summary>
        public virtual System.Nullable<int> TaskAllocTravelKm
        {
            get
            {
                // Nullable int through Deserializer.NullableInt.
                return MOT.Query.Deserializer.NullableInt(this.GetField("TaskAllocTravelKm"));
            }
            set
            {
                this.SetField("TaskAllocTravelKm", value);
            }
        }

        /// <summary>
        /// Property TaskAllocTravelTime
        /// </summary>
        public virtual string TaskAllocTravelTime
        {
            get
            {
                // A string, whereas TaskWorkTravelTime is a plain int. They are separate keys with
                // different types.
                return MOT.Query.Deserializer.String(this.GetField("TaskAllocTravelTime"));
            }
            set
            {
                this.SetField("TaskAllocTravelTime", value);
            }
        }

        /// <summary>
        /// Property TaskFatherId
        /// </summary>
        public virtual System.Nullable<int> TaskFatherId
        {
            get
            {
                // Nullable int, so a task without a parent can report null.
                return MOT.Query.Deserializer.NullableInt(this.GetField("TaskFatherId"));
            }
            set
            {
                this.SetField("TaskFatherId", value);
            }
        }

        /// <summary>
        /// Property TaskTemplateId
        /// </summary>
        public virtual int TaskTemplateId
        {
            get
            {
                // TaskTemplateId and TemplateId are distinct int keys, read independently.
                return MOT.Query.Deserializer.Int(this.GetField("TaskTemplateId"));
            }
            set
            {
                this.SetField("TaskTemplateId", value);
            }
        }

        /// <summary>
        /// Property TaskTypeBoId
        /// </summary>
        public virtual System.Nullable<int> TaskTypeBoId
        {
            get
            {
                // Nullable int, unlike BoId and TaskTypeId, which are plain ints.
                return MOT.Query.Deserializer.NullableInt(this.GetField("TaskTypeBoId"));
            }
            set
            {
                this.SetField("TaskTypeBoId", value);
            }
        }

        /// <summary>
        /// Property TaskTypeExternalKey
        /// </summary>
        public virtual string TaskTypeExternalKey
        {
            get
            {
                // String read under its own key.
                return MOT.Query.Deserializer.String(this.GetField("TaskTypeExternalKey"));
            }
            set
            {
                this.SetField("TaskTypeExternalKey", value);
            }
        }

        /// <summary>
        /// Property TaskTypeGroupName
        /// </summary>
        public virtual string TaskTypeGroupName
        {
            get
            {
                // String read. It is not derived from TaskTypeName.
                return MOT.Query.Deserializer.String(this.GetField("TaskTypeGroupName"));
            }
            set
            {
                this.SetField("TaskTypeGroupName", value);
            }
        }

        /// <summary>
        /// Property TaskTypeId
        /// </summary>
        public virtual int TaskTypeId
        {
            get
            {
                // Plain int read with Deserializer.Int.
                return MOT.Query.Deserializer.Int(this.GetField("TaskTypeId"));
            }
            set
            {
                this.SetField("TaskTypeId", value);
            }
        }

        /// <summary>
        /// Property TaskTypeName
        /// </summary>
        public virtual string TaskTypeName
        {
            get
            {
                // String read, independent of TaskTypeId.
                return MOT.Query.Deserializer.String(this.GetField("TaskTypeName"));
            }
            set
            {
                this.SetField("TaskTypeName", value);
            }
        }

        /// <summary>
        /// Property TaskTypeOrganizationId
        /// </summary>
        public virtual int TaskTypeOrganizationId
        {
            get
            {
                // Plain int read.
                return MOT.Query.Deserializer.Int(this.GetField("TaskTypeOrganizationId"));
            }
            set
            {
                this.SetField("TaskTypeOrganizationId", value);
            }
        }

        /// <summary>
        /// Property TaskWorkEditedHomeTravelTime
        /// </summary>
        public virtual int TaskWorkEditedHomeTravelTime
        {
            get
            {
                // TaskWorkEditedHomeTravelTime and TaskWorkHomeTravelTime are both plain ints
                // under separate keys. Editing one through its setter leaves the other unchanged.
                return MOT.Query.Deserializer.Int(this.GetField("TaskWorkEditedHomeTravelTime"));
            }
            set
            {
                this.SetField("TaskWorkEditedHomeTravelTime", value);
            }
        }

        /// <summary>
        /// Property TaskWorkEnterField
        /// </summary>
        public virtual System.Nullable<System.DateTime> TaskWorkEnterField
        {
            get
            {
                // TaskWorkEnterField and TaskWorkLeaveField are separate nullable casts, with no
                // ordering check.
                return ((System.Nullable<System.DateTime>)(this.GetField("TaskWorkEnterField")));
            }
            set
            {
                this.SetField("TaskWorkEnterField", value);
            }
        }

        /// <summary>
        /// Property TaskWorkFirstPreparationStart
        /// </summary>
        public virtual System.Nullable<System.DateTime> TaskWorkFirstPreparationStart
        {
            get
            {
                // The three TaskWorkFirst timestamps are each read from their own key. They are
                // independent of the TaskWork...started values.
                return ((System.Nullable<System.DateTime>)(this.GetField("TaskWorkFirstPreparationStart")));
            }
            set
            {
                this.SetField("TaskWorkFirstPreparationStart", value);
            }
        }

        /// <summary>
        /// Property TaskWorkFirstTripStart
        /// </summary>
        public virtual System.Nullable<System.DateTime> TaskWorkFirstTripStart
        {
            get
            {
                // Nullable DateTime via direct cast.
                return ((System.Nullable<System.DateTime>)(this.GetField("TaskWorkFirstTripStart")));
            }
            set
            {
                this.SetField("TaskWorkFirstTripStart", value);
            }
        }

        /// <summary>
        /// Property TaskWorkFirstWorkStart
        /// </summary>
        public virtual System.Nullable<System.DateTime> TaskWorkFirstWorkStart
        {
            get
            {
                // Nullable DateTime, separate from TaskWorkWorkStarted.
                return ((System.Nullable<System.DateTime>)(this.GetField("TaskWorkFirstWorkStart")));
            }
            set
            {
                this.SetField("TaskWorkFirstWorkStart", value);
            }
        }

        /// <summary>
        /// Property TaskWorkHomeTravelTime
        /// </summary>
        public virtual int TaskWorkHomeTravelTime
        {
            get
            {
                // Plain int. It has no null state, unlike the nullable duration properties.
                return MOT.Query.Deserializer.Int(this.GetField("TaskWorkHomeTravelTime"));
            }
            set
            {
                this.SetField("TaskWorkHomeTravelTime", value);
            }
        }

        /// <summary>
        /// Property TaskWorkHomeTripStarted
        /// </summary>
        public virtual System.Nullable<System.DateTime> TaskWorkHomeTripStarted
        {
            get
            {
                // Nullable DateTime via direct cast.
                return ((System.Nullable<System.DateTime>)(this.GetField("TaskWorkHomeTripStarted")));
            }
            set
            {
                this.SetField("TaskWorkHomeTripStarted", value);
            }
        }

        /// <summary>
        /// Property TaskWorkIsHomeTrip
        /// </summary>
        public virtual bool TaskWorkIsHomeTrip
        {
            get
            {
                // Plain bool flag, separate from the home-trip timestamps.
                return MOT.Query.Deserializer.Boolean(this.GetField("TaskWorkIsHomeTrip"));
            }
            set
            {
                this.SetField("TaskWorkIsHomeTrip", value);
            }
        }

        /// <summary>
        /// Property TaskWorkLeaveField
        /// </summary>
        public virtual System.Nullable<System.DateTime> TaskWorkLeaveField
        {
            get
            {
                // Nullable DateTime via direct cast.
                return ((System.Nullable<System.DateTime>)(this.GetField("TaskWorkLeaveField")));
            }
            set
            {
                this.SetField("TaskWorkLeaveField", value);
            }
        }

        /// <summary>
        /// Property TaskWorkOnSiteWorktime
        /// </summary>
        public virtual int TaskWorkOnSiteWorktime
        {
            get
            {
                // Plain int. It is a separate key from TaskWorkWorktime and
                // TaskWorkRemoteWorktime.
                return MOT.Query.Deserializer.Int(this.GetField("TaskWorkOnSiteWorktime"));
            }
            set
            {
                this.SetField("TaskWorkOnSiteWorktime", value);
            }
        }

        /// <summary>
        /// Property TaskWorkPkDuration
        /// </summary>
        public virtual System.Nullable<int> TaskWorkPkDuration
        {
            get
            {
                // Nullable int through Deserializer.NullableInt.
                return MOT.Query.Deserializer.NullableInt(this.GetField("TaskWorkPkDuration"));
            }
            set
            {
                this.SetField("TaskWorkPkDuration", value);
            }
        }

        /// <summary>
        /// Property TaskWorkPostWorkStarted
        /// </summary>
        public virtual System.Nullable<System.DateTime> TaskWorkPostWorkStarted
        {
            get
            {
                // Nullable DateTime via direct cast.
                return ((System.Nullable<System.DateTime>)(this.GetField("TaskWorkPostWorkStarted")));
            }
            set
            {
                this.SetField("TaskWorkPostWorkStarted", value);
            }
        }

        /// <summary>
        /// Property TaskWorkPostWorkTime
        /// </summary>
        public virtual int TaskWorkPostWorkTime
        {
            get
            {
                // Plain int read with Deserializer.Int.
                return MOT.Query.Deserializer.Int(this.GetField("TaskWorkPostWorkTime"));
            }
            set
            {
                this.SetField("TaskWorkPostWorkTime", value);
            }
        }

        /// <summary>
        /// Property TaskWorkPreparationstarted
        /// </summary>
        public virtual System.Nullable<System.DateTime> TaskWorkPreparationstarted
        {
            get
            {
                // The key uses a lowercase "s" in "started", exactly as the property name does.
                // Both accessors must keep that spelling to address the same field.
                return ((System.Nullable<System.DateTime>)(this.GetField("TaskWorkPreparationstarted")));
            }
            set
            {
                this.SetField("TaskWorkPreparationstarted", value);
            }
        }

        /// <summary>
        /// Property TaskWorkPreparationTime
        /// </summary>
        public virtual int TaskWorkPreparationTime
        {
            get
            {
                // Plain int read under its own key.
                return MOT.Query.Deserializer.Int(this.GetField("TaskWorkPreparationTime"));
            }
            set
            {
                this.SetField("TaskWorkPreparationTime", value);
            }
        }

        /// <summary>
        /// Property TaskWorkRemoteWork
        /// </summary>
        public virtual bool TaskWorkRemoteWork
        {
            get
            {
                // The flag and TaskWorkRemoteWorktime are separate keys. Setting the flag does not
                // change the time.
                return MOT.Query.Deserializer.Boolean(this.GetField("TaskWorkRemoteWork"));
            }
            set
            {
                this.SetField("TaskWorkRemoteWork", value);
            }
        }

        /// <summary>
        /// Property TaskWorkRemoteWorktime
        /// </summary>
        public virtual int TaskWorkRemoteWorktime
        {
            get
            {
                // Plain int read.
                return MOT.Query.Deserializer.Int(this.GetField("TaskWorkRemoteWorktime"));
            }
            set
            {
                this.SetField("TaskWorkRemoteWorktime", value);
            }
        }

        /// <summary>
        /// Property TaskWorkRestDuration
        /// </summary>
        public virtual System.Nullable<int> TaskWorkRestDuration
        {
            get
            {
                // Nullable int through Deserializer.NullableInt.
                return MOT.Query.Deserializer.NullableInt(this.GetField("TaskWorkRestDuration"));
            }
            set
            {
                this.SetField("TaskWorkRestDuration", value);
            }
        }

        /// <summary>
        /// Property TaskWorkSuspendStarted
        /// </summary>
        public virtual System.Nullable<System.DateTime> TaskWorkSuspendStarted
        {
            get
            {
                // Nullable DateTime via direct cast.
                return ((System.Nullable<System.DateTime>)(this.GetField("TaskWorkSuspendStarted")));
            }
            set
            {
                this.SetField("TaskWorkSuspendStarted", value);
            }
        }

        /// <summary>
        /// Property TaskWorkTravelTime
        /// </summary>
        public virtual int TaskWorkTravelTime
        {
            get
            {
                // Plain int, while TaskAllocTravelTime is a string. These are different keys with
                // different types.
                return MOT.Query.Deserializer.Int(this.GetField("TaskWorkTravelTime"));
            }
            set
            {
                this.SetField("TaskWorkTravelTime", value);
            }
        }

        /// <summary>
        /// Property TaskWorkTripStarted
        /// </summary>
        public virtual System.Nullable<System.DateTime> TaskWorkTripStarted
        {
            get
            {
                // Nullable DateTime via direct cast.
                return ((System.Nullable<System.DateTime>)(this.GetField("TaskWorkTripStarted")));
            }
            set
            {
                this.SetField("TaskWorkTripStarted", value);
            }
        }

        /// <summary>
        /// Property TaskWorkWorkStarted
        /// </summary>
        public virtual System.Nullable<System.DateTime> TaskWorkWorkStarted
        {
            get
            {
                // Nullable DateTime, independent of TaskWorkFirstWorkStart.
                return ((System.Nullable<System.DateTime>)(this.GetField("TaskWorkWorkStarted")));
            }
            set
            {
                this.SetField("TaskWorkWorkStarted", value);
            }
        }

        /// <summary>
        /// Property TaskWorkWorktime
        /// </summary>
        public virtual int TaskWorkWorktime
        {
            get
            {
                // Plain int read under its own key.
                return MOT.Query.Deserializer.Int(this.GetField("TaskWorkWorktime"));
            }
            set
            {
                this.SetField("TaskWorkWorktime", value);
            }
        }

        /// <summary>
        /// Property TemplateColor
        /// </summary>
        public virtual string TemplateColor
        {
            get
            {
                // Kept as a string. The class does not parse or check the colour value.
                return MOT.Query.Deserializer.String(this.GetField("TemplateColor"));
            }
            set
            {
                this.SetField("TemplateColor", value);
            }
        }

        /// <summary>
        /// Property TemplateId
        /// </summary>
        public virtual int TemplateId
        {
            get
            {
                // Plain int, separate from TaskTemplateId.
                return MOT.Query.Deserializer.Int(this.GetField("TemplateId"));
            }
            set
            {
                this.SetField("TemplateId", value);
            }
        }

        /// <summary>
        /// Property WorkBasketEnabled
        /// </summary>
        public virtual bool WorkBasketEnabled
        {
            get
            {
                // Plain bool flag, read separately from InWorkbasket.
                return MOT.Query.Deserializer.Boolean(this.GetField("WorkBasketEnabled"));
            }
            set
            {
                this.SetField("WorkBasketEnabled", value);
            }
        }

        /// <summary>
        /// Property COMPUTETRAVELTIME
        /// </summary>
        public virtual bool COMPUTETRAVELTIME
        {
            get
            {
                // The uppercase properties from here on read keys spelled in uppercase. Whether
                // "COMPUTETRAVELTIME" and a differently cased key would meet depends on GetField
                // and SetField.
                return MOT.Query.Deserializer.Boolean(this.GetField("COMPUTETRAVELTIME"));
            }
            set
            {
                this.SetField("COMPUTETRAVELTIME", value);
            }
        }

        /// <summary>
        /// Property FULLADDRESS
        /// </summary>
        public virtual string FULLADDRESS
        {
            get
            {
                // Read from its own key and not assembled from the ExecLocCust or ExecLocNet
                // parts. Setting those parts leaves FULLADDRESS as it was.
                return MOT.Query.Deserializer.String(this.GetField("FULLADDRESS"));
            }
            set
            {
                this.SetField("FULLADDRESS", value);
            }
        }

        /// <summary>
        /// Property ID
        /// </summary>
        public virtual int ID
        {
            get
            {
                // Plain int read with Deserializer.Int, under a key different from InternalId and
                // TASKID.
                return MOT.Query.Deserializer.Int(this.GetField("ID"));
            }
            set
            {
                this.SetField("ID", value);
            }
        }

        /// <summary>
        /// Property TASKALLOCID
        /// </summary>
        public virtual System.Nullable<int> TASKALLOCID
        {
            get
            {
                // Nullable int. TASKALLOCID, TWTASKALLOCID and TaskAllocCalId are three unrelated
                // keys.
                return MOT.Query.Deserializer.NullableInt(this.GetField("TASKALLOCID"));
            }
            set
            {
                this.SetField("TASKALLOCID", value);
            }
        }

        /// <summary>
        /// Property TASKID
        /// </summary>
        public virtual int TASKID
        {
            get
            {
                // This row field is separate from the "taskId" request parameter used by the
                // static methods. Nothing in this class copies one into the other.
                return MOT.Query.Deserializer.Int(this.GetField("TASKID"));
            }
            set
            {
                this.SetField("TASKID", value);
            }
        }

        /// <summary>
        /// Property TWTASKALLOCID
        /// </summary>
        public virtual System.Nullable<int> TWTASKALLOCID
        {
            get
            {
                // Nullable int read under its own key.
                return MOT.Query.Deserializer.NullableInt(this.GetField("TWTASKALLOCID"));
            }
            set
            {
                this.SetField("TWTASKALLOCID", value);
            }
        }

        /// <summary>
        /// Property ZIPCITY
        /// </summary>
        public virtual string ZIPCITY
        {
            get
            {
                // A single combined string key. It is not built from ExecLocCustZipCode and
                // ExecLocCustCity here.
                return MOT.Query.Deserializer.String(this.GetField("ZIPCITY"));
            }
            set
            {
                this.SetField("ZIPCITY", value);
            }
        }

        /// <summary>
        /// Set the parameter taskId and execute query
        /// </summary>
        /// <param name="taskId">Parameter taskId</param>
        /// <param name="handler">Callback method QueryExecutionCompletedEventHandler</param>
        /// <param name="whereClause">Additional where clause</param>
        /// <param name="orderByClause">Additional order by clause</param>
        /// <param name="additionalParameter">Pass additional parameter to the query execution.</param>
        /// <param name="retrieveCount">Retrieve the number of possible results</param>
        public static void Execute(
            int taskId, 
            QueryExecutionCompletedEventHandler handler = null, 
            System.Collections.Generic.List<string> whereClause = null, 
            System.Collections.Generic.List<string> orderByClause = null, 
            System.Collections.Generic.Dictionary<string, object> additionalParameter = null, 
            bool retrieveCount = false)
        {
            // A new request is built on every call, so no parameters or handlers carry over
            // between calls. Unlike the list methods, Execute never sets MaxRecord, so the request
            // keeps whatever limit QueryRequest starts with.
            QueryRequest request = new QueryRequest();
            // All six static entry points use the same query id and SQL version. They differ only
            // in row limit and in how results come back, so changing either constant changes all
            // of them together.
            request.QueryID = Queryname;
            request.SqlVersion = QuerySqlVersion;
            // The "taskId" parameter is always added before the extras. If additionalParameter
            // holds a "taskId" key too, the outcome depends on how AddParameter treats a second
            // value for the same name.
            request.AddParameter("taskId", taskId);
            request.RetrieveCount = retrieveCount;
            
            // A null dictionary is skipped. An empty one adds nothing, because the loop runs zero
            // times.
            if ((Object.ReferenceEquals(additionalParameter, null) == false))
            {
                foreach (var keyValuePair in additionalParameter)
                {
                    // Extras are added in the dictionary's enumeration order, each key as the
                    // parameter name.
                    request.AddParameter(keyValuePair.Key, keyValuePair.Value);
                }
            }
            
            // Null clause lists are passed through unchanged. Whether null means no extra clause
            // is decided inside QueryRequest.
            request.AdditionalClause = whereClause;
            
            request.AdditionalOrder = orderByClause;
            
            // Adding a null handler to an event does nothing. The query then still runs, but no
            // caller code receives its result. The handler is attached before execute so that any
            // result raised during the call reaches it.
            request.onResult += handler;
            
            // This call returns without a result. The only way to get rows from Execute is the
            // onResult handler attached above.
            request.execute();
        }
        
        /// <summary>
        /// Set the parameter taskId, fetch one item and return it.
        /// </summary>
        /// <param name="taskId">Parameter taskId</param>
        /// <param name="whereClause">Additional where clause</param>
        /// <param name="orderByClause">Additional order by clause</param>
        /// <param name="additionalParameter">Pass additional parameter to the query execution.</param>
        /// <param name="retrieveCount">Retrieve the number of possible results</param>
        public static T GetSingleSynchronous<T>(
            int taskId, 
            System.Collections.Generic.List<string> whereClause = null, 
            System.Collections.Generic.List<string> orderByClause = null, 
            System.Collections.Generic.Dictionary<string, object> additionalParameter = null, 
            bool retrieveCount = false) where T: BaseClass, new()
        {
            // Builds the same request as Execute but runs it synchronously and returns a single
            // parsed object.
            QueryRequest request = new QueryRequest();
            request.QueryID = Queryname;
            request.SqlVersion = QuerySqlVersion;
            request.AddParameter("taskId", taskId);
            
            if ((Object.ReferenceEquals(additionalParameter, null) == false))
            {
                foreach (var keyValuePair in additionalParameter)
                {
                    request.AddParameter(keyValuePair.Key, keyValuePair.Value);
                }
            }
            
            // Caps the result at two rows, which is enough to tell one match from more than one.
            // What ParseSingleResult does with a second row is decided there.
            request.MaxRecord = 2;
            
            request.RetrieveCount = retrieveCount;
            
            request.AdditionalClause = whereClause;
            
            request.AdditionalOrder = orderByClause;
            
            // executeSync blocks until the query returns. The row is parsed into T, which must
            // derive from BaseClass and have a parameterless constructor, so callers may ask for a
            // type other than QrTaskDetailsForm.
            return BaseClass.ParseSingleResult<T>(request.executeSync());
        }
        
        /// <summary>
        /// Synchronous list fetch without cancellation. Passing a bare null as the second argument
        /// is ambiguous between this overload and the one taking a nullable CancellationToken,
        /// since null converts to both, so callers must name or cast that argument.
        /// </summary>
        public static QueryList<T> GetListSynchrounous<T>(
            int taskId, 
            System.Collections.Generic.List<string> whereClause = null, 
            System.Collections.Generic.List<string> orderByClause = null, 
            System.Collections.Generic.Dictionary<string, object> additionalParameter = null, 
            int? maxRec = null, 
            bool retrieveCount = false) where T: BaseClass, new()
        {
            // Sets the same id, version and "taskId" parameter as every other entry point.
            QueryRequest request = new QueryRequest();
            request.QueryID = Queryname;
            request.SqlVersion = QuerySqlVersion;
            request.AddParameter("taskId", taskId);
            
            if ((Object.ReferenceEquals(additionalParameter, null) == false))
            {
                foreach (var keyValuePair in additionalParameter)
                {
                    request.AddParameter(keyValuePair.Key, keyValuePair.Value);
                }
            }
            
            // A null maxRec falls back to NumRecordFetch, and any given number is used as is. For
            // example, maxRec 50 asks for 50 rows, and maxRec 0 is passed through as 0, because ??
            // only replaces null.
            request.MaxRecord = maxRec ?? NumRecordFetch;
            
            request.AdditionalClause = whereClause;
            
            request.AdditionalOrder = orderByClause;
            
            // RetrieveCount is set last here, but each property is independent, so its position
            // among these assignments makes no difference before executeSync.
            request.RetrieveCount = retrieveCount;
            
            // Blocks until the query returns, then turns every row into a T through
            // ParseResultList.
            return BaseClass.ParseResultList<T>(request.executeSync());
        }
        
        /// <summary>
        /// Get list synchrounous
        /// </summary>
        public static QueryList<T> GetListSynchrounous<T>(
            int taskId, 
            System.Nullable<System.Threading.CancellationToken> ct, 
            System.Collections.Generic.List<string> whereClause = null, 
            System.Collections.Generic.List<string> orderByClause = null, 
            System.Collections.Generic.Dictionary<string, object> additionalParameter = null, 
            int? maxRec = null, 
            bool retrieveCount = false) where T: BaseClass, new()
        {
            // Same request as the overload above, except that the cancellation token is forwarded
            // to executeSync.
            QueryRequest request = new QueryRequest();
            request.QueryID = Queryname;
            request.SqlVersion = QuerySqlVersion;
            request.AddParameter("taskId", taskId);
            
            if ((Object.ReferenceEquals(additionalParameter, null) == false))
            {
                foreach (var keyValuePair in additionalParameter)
                {
                    request.AddParameter(keyValuePair.Key, keyValuePair.Value);
                }
            }
            
            // Same fallback as above: null gives NumRecordFetch, and any number, including 0, is
            // used unchanged.
            request.MaxRecord = maxRec ?? NumRecordFetch;
            
            request.AdditionalClause = whereClause;
            
            request.AdditionalOrder = orderByClause;
            
            request.RetrieveCount = retrieveCount;
            
            // ct is nullable and is handed to executeSync as given. What a null token or a
            // cancelled one does is decided there.
            return BaseClass.ParseResultList<T>(request.executeSync(ct));
        }
        
        /// <summary>
        /// Get list asynchronous
        /// </summary>
        public static void GetListAsychrounous<T>(
            int taskId, 
            QueryObservableCollection<T> result, 
            System.Collections.Generic.List<string> whereClause = null, 
            System.Collections.Generic.List<string> orderByClause = null, 
            System.Collections.Generic.Dictionary<string, object> additionalParameter = null, 
            int? maxRec = null, 
            bool retrieveCount = false) where T: BaseClass, new()
        {
            // Checked before any request is built, so nothing is sent when there is no collection
            // to fill. The exception is a plain System.Exception with a translated message.
            if ((Object.ReferenceEquals(result, null) == true))
            {
                // The message is obtained from MApplication.Translate with the key
                // "DefineResultList" and an English text.
                throw new System.Exception(EvviRel.AppBase.MApplication.Translate("DefineResultList", "Please define list to store result to."));
            }
            
            QueryRequest request = new QueryRequest();
            request.QueryID = Queryname;
            request.SqlVersion = QuerySqlVersion;
            request.AddParameter("taskId", taskId);
            if ((Object.ReferenceEquals(additionalParameter, null) == false))
            {
                foreach (var keyValuePair in additionalParameter)
                {
                    request.AddParameter(keyValuePair.Key, keyValuePair.Value);
                }
            }
            // Same row-limit fallback as the synchronous list methods.
            request.MaxRecord = maxRec ?? NumRecordFetch;
            request.RetrieveCount = retrieveCount;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            
            // The lambda captures the caller's collection. Rows are written into that object when
            // the result arrives, not returned from this method, which ends right after execute.
            request.onResult += 
            (QueryResult qRes) =>
            {
                // Rows are added only when Init accepts the result. If it returns false, the
                // collection gets no rows and LoadingComplete is not called.
                if (result.Init(qRes) == true)
                {
                    // Rows are added with CollectionChangedActive off, and a single
                    // NotifyCollectionChanged follows once it is on again. Keep that order when
                    // editing this block.
                    result.CollectionChangedActive = false;
                    
                    // getNext advances the result cursor and returns false after the last row.
                    // Each row is parsed exactly once, so an empty result adds nothing and goes
                    // straight to the notification.
                    while (qRes.getNext() == true)
                    {
                        // Each row is parsed into a new T by ParseResult. If parsing throws, the
                        // loop stops, and CollectionChangedActive stays false because no finally
                        // block restores it.
                        result.Add(BaseClass.ParseResult<T>(qRes));
                    }
                    // Re-enabled before the explicit notification, so the notification runs with
                    // the flag in its normal state.
                    result.CollectionChangedActive = true;
                    result.NotifyCollectionChanged();
                    // Reports the result's RowCount to the collection after all rows are in place.
                    result.LoadingComplete(qRes.RowCount);
                }
            };
            // Starts the query asynchronously. The collection is filled later, from the onResult
            // handler attached above.
            request.execute();
        }
        
        /// <summary>
        /// Get QueryRequest object
        /// </summary>
        /// <param name="taskId">Parameter taskId</param>
        /// <param name="whereClause">Additional where clause</param>
        /// <param name="orderByClause">Additional order by clause</param>
        /// <param name="additionalParameter">Pass additional parameter to the query execution.</param>
        /// <param name="maxRec">Maximum number of records</param>
        /// <param name="retrieveCount">Retrieve the number of possible results</param>
        public static MOT.Query.QueryRequest GetQueryRequest(
            int taskId, 
            System.Collections.Generic.List<string> whereClause = null, 
            System.Collections.Generic.List<string> orderByClause = null, 
            System.Collections.Generic.Dictionary<string, object> additionalParameter = null, 
            int? maxRec = null, 
            bool retrieveCount = false)
        {
            // Builds and configures a request exactly like GetListSynchrounous but never runs it.
            // The caller must attach a handler and call execute, or call executeSync, on the
            // returned object.
            QueryRequest request = new QueryRequest();
            request.QueryID = Queryname;
            request.SqlVersion = QuerySqlVersion;
            request.AddParameter("taskId", taskId);
            
            if ((Object.ReferenceEquals(additionalParameter, null) == false))
            {
                foreach (var keyValuePair in additionalParameter)
                {
                    request.AddParameter(keyValuePair.Key, keyValuePair.Value);
                }
            }
            
            // Null maxRec gives NumRecordFetch; any number, including 0, is kept as given.
            request.MaxRecord = maxRec ?? NumRecordFetch;
            
            request.AdditionalClause = whereClause;
            
            request.AdditionalOrder = orderByClause;
            
            request.RetrieveCount = retrieveCount;
            
            // Returns the configured request. Because nothing is executed here, the caller may
            // still change its parameters or clauses before running it.
            return request;
        }
    }
}
