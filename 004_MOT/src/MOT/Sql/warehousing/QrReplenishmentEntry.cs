/*
 * Maps rows of one named server query to replenishment entries, keeping every column in the base
 * class's field store through GetField and SetField and converting values on read with
 * Deserializer. The static helpers all build a QueryRequest the same way: fixed query ID and SQL
 * version, caller parameters, extra WHERE and ORDER BY fragments, row limit and count flag. They
 * then either run it with a callback, run it synchronously and parse one row or a list, fill an
 * observable collection when the result arrives, or return the request unexecuted. Equality and
 * hashing compare field values, not references.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using ch.evvirel.mlogistics.core;
using MOT.Communication.Datatypes.Warehousing;
using MOT.Query;
using EvviRel.AppBase;
using MOT.Communication.Datatypes.Warehousing.Materials;
namespace MOT.Sql.warehousing
{
/// <summary>
/// Implements IReplenishmentEntry over the field map, and IEquatable for MReplenishmentEntry, a
/// separate type from this one.
/// </summary>
public class QrReplenishmentEntry : BaseClass, IReplenishmentEntry, IEquatable<MReplenishmentEntry>
    {
        /// <summary>
        /// Sent as QueryID, together with QuerySqlVersion as SqlVersion, on every request built in
        /// this class, so each helper targets the same query.
        /// </summary>
        private const string Queryname = "MOT.Sql.warehousing.QrReplenishmentEntry";
        private const int QuerySqlVersion = 0;
        
        public virtual bool Active {
            get { return Deserializer.Boolean(GetField("Active")); }
            set { SetField("Active", value);}
        }
        
        public virtual string DefaultBinLocName {
            get { return Deserializer.String(GetField("DefaultBinLocName")); }
            set { SetField("DefaultBinLocName", value);}
        }
        
        public virtual int Id {
            get { return Deserializer.Int(GetField("Id")); }
            set { SetField("Id", value);}
        }
        
        public virtual System.DateTime? LastOrderDate {
            // Unlike the other properties this is a plain unboxing cast with no Deserializer call,
            // so the stored value must be a DateTime or null; any other type throws
            // InvalidCastException.
            get { return (System.DateTime?)GetField("LastOrderDate"); }
            set { SetField("LastOrderDate", value);}
        }
        
        public virtual int? LastOrderQuantity {
            // Stays null when the column is empty, so callers must handle an entry that has no
            // recorded order quantity.
            get { return Deserializer.NullableInt(GetField("LastOrderQuantity")); }
            set { SetField("LastOrderQuantity", value);}
        }
        
        public virtual int Master_id {
            get { return Deserializer.Int(GetField("Master_id")); }
            set { SetField("Master_id", value);}
        }
        
        public virtual int MaterialMasterId {
            get { return Deserializer.Int(GetField("MaterialMasterId")); }
            set { SetField("MaterialMasterId", value);}
        }
        
        public virtual int MaxStock {
            get { return Deserializer.Int(GetField("MaxStock")); }
            set { SetField("MaxStock", value);}
        }
        
        public virtual int MinStock {
            get { return Deserializer.Int(GetField("MinStock")); }
            set { SetField("MinStock", value);}
        }
        
        public virtual bool MotCreated {
            get { return Deserializer.Boolean(GetField("MotCreated")); }
            set { SetField("MotCreated", value);}
        }
        
        /// <summary>
        /// Fire-and-forget run: the result only reaches handler through onResult. Passing a null
        /// handler subscribes nothing, so the query still runs but nobody sees its rows. MaxRecord
        /// is not set here, so the request keeps its own default.
        /// </summary>
        public static void Execute(
                            QueryExecutionCompletedEventHandler handler = null,
                            List<string> whereClause = null,
                            List<string> orderByClause = null,
                            Dictionary<string, object> additionalParameter = null,
                            bool retrieveCount = false
                        ) {
                QueryRequest query = new QueryRequest();
                query.QueryID = Queryname;
                query.SqlVersion = QuerySqlVersion;
                query.RetrieveCount = retrieveCount;
                // Parameters are added in dictionary enumeration order; a null dictionary simply
                // adds none.
                if (additionalParameter != null) {
                    foreach (KeyValuePair<string, object> val in additionalParameter) {
                        query.AddParameter(val.Key, val.Value);
                    }
                }
                query.AdditionalClause = whereClause;
                query.AdditionalOrder = orderByClause;
                query.onResult += handler;
                query.execute();
            }
            
            /// <summary>
            /// Blocks until executeSync returns, then turns the result into a single T with
            /// ParseSingleResult.
            /// </summary>
            public static T GetSingleSynchronous<T>(
                            List<string> whereClause = null,
                            List<string> orderByClause = null,
                            Dictionary<string, object> additionalParameter = null,
                            bool retrieveCount = false
                        )
                        where T : BaseClass, new() {
                QueryRequest query = new QueryRequest();
                query.QueryID = Queryname;
                query.SqlVersion = QuerySqlVersion;
                if (additionalParameter != null) {
                    foreach (KeyValuePair<string, object> val in additionalParameter) {
                        query.AddParameter(val.Key, val.Value);
                    }
                }
                // Caps the fetch at two rows, so ParseSingleResult never receives more than two
                // however many rows match.
                query.MaxRecord = 2;
                query.RetrieveCount = retrieveCount;            
                query.AdditionalClause = whereClause;
                query.AdditionalOrder = orderByClause;
                return BaseClass.ParseSingleResult<T>(query.executeSync());
            }
            
            /// <summary>
            /// Blocks the calling thread until executeSync returns and parses every returned row
            /// into a QueryList of T.
            /// </summary>
            public static QueryList<T> GetListSynchrounous<T>(
                            List<string> whereClause = null,
                            List<string> orderByClause = null,
                            Dictionary<string, object> additionalParameter = null,
                            int? maxRec = null,
                            bool retrieveCount = false
                        )
                        where T : BaseClass, new() {
                QueryRequest query = new QueryRequest();
                query.QueryID = Queryname;
                query.SqlVersion = QuerySqlVersion;
                if (additionalParameter != null) {
                    foreach (KeyValuePair<string, object> val in additionalParameter) {
                        query.AddParameter(val.Key, val.Value);
                    }
                }
                // A null maxRec falls back to the inherited NumRecordFetch; for example, passing
                // 50 fetches at most 50 rows.
                query.MaxRecord = maxRec ?? NumRecordFetch;
                query.AdditionalClause = whereClause;
                query.AdditionalOrder = orderByClause;
                query.RetrieveCount = retrieveCount;
                return BaseClass.ParseResultList<T>(query.executeSync());
            }
            
            /// <summary>
            /// Same as the overload above, but the token is handed to executeSync so the wait can
            /// be cancelled.
            /// </summary>
            public static QueryList<T> GetListSynchrounous<T>(
                            CancellationToken? ct,
                            List<string> whereClause = null,
                            List<string> orderByClause = null,
                            Dictionary<string, object> additionalParameter = null,
                            int? maxRec = null,
                            bool retrieveCount = false
                        )
                        where T : BaseClass, new() {
                QueryRequest query = new QueryRequest();
                query.QueryID = Queryname;
                query.SqlVersion = QuerySqlVersion;
                if (additionalParameter != null) {
                    foreach (KeyValuePair<string, object> val in additionalParameter) {
                        query.AddParameter(val.Key, val.Value);
                    }
                }
                query.MaxRecord = maxRec ?? NumRecordFetch;
                query.AdditionalClause = whereClause;
                query.AdditionalOrder = orderByClause;
                query.RetrieveCount = retrieveCount;
                return BaseClass.ParseResultList<T>(query.executeSync(ct));
            }
            
            /// <summary>
            /// Loads rows asynchronously into a caller-owned collection, which is filled inside the
            /// onResult callback after execute() has returned.
            /// </summary>
            public static void GetListAsychrounous<T>(
                            QueryObservableCollection<T> result,
                            List<string> whereClause = null,
                            List<string> orderByClause = null,
                            Dictionary<string, object> additionalParameter = null,
                            int? maxRec = null,
                            bool retrieveCount = false
                        )
                        where T : BaseClass, new() {
                // Checked before any request is built, so a missing list fails at once instead of
                // inside the callback.
                if (result == null) {
                    throw new Exception(MApplication.Translate("DefineResultList", "Please define list to store result to."));
                }
                QueryRequest query = new QueryRequest();
                query.QueryID = Queryname;
                query.SqlVersion = QuerySqlVersion;
                if (additionalParameter != null) {
                    foreach (KeyValuePair<string, object> val in additionalParameter) {
                        query.AddParameter(val.Key, val.Value);
                    }
                }
                query.MaxRecord = maxRec ?? NumRecordFetch;
                query.RetrieveCount = retrieveCount;
                query.AdditionalClause = whereClause;
                query.AdditionalOrder = orderByClause;
                // Rows are added only when result.Init accepts this result; otherwise the
                // collection is left untouched.
                query.onResult += (QueryResult qRes) => {
                    if (result.Init(qRes)) {
                        // Change notification is switched off while rows are added and switched
                        // back on afterwards. A single NotifyCollectionChanged then reports the
                        // whole batch.
                        result.CollectionChangedActive = false;
                        while (qRes.getNext()) {
                            result.Add(BaseClass.ParseResult<T>(qRes));
                        }
                        result.CollectionChangedActive = true;
                        result.NotifyCollectionChanged();
                        // Reports the result's RowCount to the collection once every row has been
                        // parsed and added.
                        result.LoadingComplete(qRes.RowCount);
                    }
                };
                query.execute();
            }
            
            /// <summary>
            /// Returns a fully configured request that is not executed and has no result handler,
            /// so the caller must subscribe and run it.
            /// </summary>
            public static QueryRequest GetQueryRequest(
                            List<string> whereClause = null,
                            List<string> orderByClause = null,
                            Dictionary<string, object> additionalParameter = null,
                            int? maxRec = null,
                            bool retrieveCount = false
                        ) {
                QueryRequest query = new QueryRequest();
                query.QueryID = Queryname;
                query.SqlVersion = QuerySqlVersion;
                if (additionalParameter != null) {
                    foreach (KeyValuePair<string, object> val in additionalParameter) {
                        query.AddParameter(val.Key, val.Value);
                    }
                }
                query.MaxRecord = maxRec ?? NumRecordFetch;
                query.AdditionalClause = whereClause;
                query.AdditionalOrder = orderByClause;
                query.RetrieveCount = retrieveCount;
                return query;
            }
            
            /// <summary>
            /// Stored under the field key "MaterialMaster", separate from MaterialMasterId, so
            /// setting one does not change the other.
            /// </summary>
            public IMaterialMaster MMaterialMaster {
            get { return (IMaterialMaster)GetField("MaterialMaster"); }
            set { SetField("MaterialMaster", value);}
        }
        /// <summary>
        /// After the base class loads fieldMap, the material master object is reset to null, so
        /// whatever the map held under that key is discarded.
        /// </summary>
        protected override void Initialize(Dictionary<string, object> fieldMap) {
            base.Initialize(fieldMap);
            
            MMaterialMaster = null;
        }
        
        /// <summary>
        /// Accepts any IReplenishmentEntry. It compares Active, LastOrderDate, LastOrderQuantity,
        /// MaterialMasterId, MaxStock and MotCreated. Id, Master_id, MinStock, DefaultBinLocName
        /// and MMaterialMaster are not compared, so entries differing only in those count as equal.
        /// </summary>
        public override bool Equals(object o) {
            IReplenishmentEntry other = o as IReplenishmentEntry;
            if (other == null) { return false; }
            if (Active != other.Active) { return false; } 
            // object.Equals treats two nulls as equal, and a null against a value as unequal.
            if (!object.Equals(LastOrderDate, other.LastOrderDate)) { return false; } 
            if (!object.Equals(LastOrderQuantity, other.LastOrderQuantity)) { return false; } 
            if (!object.Equals(MaterialMasterId, other.MaterialMasterId)) { return false; } 
            if (!object.Equals(MaxStock, other.MaxStock)) { return false; } 
            if (!object.Equals(MotCreated, other.MotCreated)) { return false; } 
            return true;
        }
        
        /// <summary>
        /// Typed comparison that, unlike Equals(object), also checks MinStock and the material
        /// master object through its default comparer. Lifted == on the nullable fields makes two
        /// nulls equal.
        /// </summary>
        public bool Equals(MReplenishmentEntry other) {
            return (other != null
                    && Active == other.Active
                    && LastOrderDate == other.LastOrderDate
                    && LastOrderQuantity == other.LastOrderQuantity
                    && EqualityComparer<IMaterialMaster>.Default.Equals(MMaterialMaster, other.MMaterialMaster)
                    && MaterialMasterId == other.MaterialMasterId
                    && MaxStock == other.MaxStock
                    && MinStock == other.MinStock
                    && MotCreated == other.MotCreated);
        }

        /// <summary>
        /// Folds the same fields as the typed Equals, in the same order: each step multiplies the
        /// running value by -1521134295 and adds the next field's hash. Null nullables and a null
        /// MMaterialMaster each contribute 0.
        /// </summary>
        public override int GetHashCode() {
            int hashCode = -311342924;
            hashCode = hashCode * -1521134295 + Active.GetHashCode();
            hashCode = hashCode * -1521134295 + LastOrderDate.GetHashCode();
            hashCode = hashCode * -1521134295 + LastOrderQuantity.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<IMaterialMaster>.Default.GetHashCode(MMaterialMaster);
            hashCode = hashCode * -1521134295 + MaterialMasterId.GetHashCode();
            hashCode = hashCode * -1521134295 + MaxStock.GetHashCode();
            hashCode = hashCode * -1521134295 + MinStock.GetHashCode();
            hashCode = hashCode * -1521134295 + MotCreated.GetHashCode();
            return hashCode;
        }

    }
}
