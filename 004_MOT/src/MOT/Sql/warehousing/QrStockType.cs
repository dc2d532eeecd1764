using System;
using System.Collections.Generic;

using System.Threading;

using ch.evvirel.mlogistics.core;
using EvviRel.AppBase;
using MOT.Query;
using MOT.Communication.Datatypes.Warehousing;

namespace MOT.Sql.warehousing
{
    /// <summary>
    /// This class represents the auto generated QrStockType - @keytagFilter variable is required if keytag as well as id filter shall be used. Order parameter e.g. 'order by {orderBy}'
    /// </summary>
	[Serializable]
    public class QrStockType : BaseClass, IStockType, IEquatable<QrStockType>
    {
        /// <summary>
        /// Auto generated constant - name of the query
        /// </summary>
        private const string Queryname = "MOT.Sql.warehousing.QrStockType";

        /// <summary>
        /// Auto generated constant - sql version as defined in dcsetup
        /// </summary>
        private const int QuerySqlVersion = 0;

        /// <summary>
        /// Creates a stock type with all flags cleared and "-" as discriminator and qualifier.
        /// </summary>
        public QrStockType()
        {
            // New instances start as an unflagged stock type with "-" as discriminator and
            // qualifier, so the values compared by Equals and GetHashCode are set even before any
            // field is loaded.
            Used = false;
            Defective = false;
            Returned = false;
            Discriminator = "-";
            Qualifier = "-";
        }

        /// <summary>
        /// Auto generated virtual Property acting accessor to &quot;Defective&quot;.
        /// </summary>
        public virtual bool Defective { get {return Deserializer.Boolean(this.GetField("Defective")); } set {this.SetField("Defective", value); } }
        /// <summary>
        /// Auto generated virtual Primary key Property acting accessor to &quot;Discriminator&quot;.
        /// </summary>
        public virtual string Discriminator { get {return Deserializer.String(this.GetField("Discriminator")); } set {this.SetField("Discriminator", value); } }
        /// <summary>
        /// Auto generated virtual Property acting accessor to &quot;Master_id&quot;.
        /// </summary>
        public virtual int Master_id { get {return Deserializer.Int(this.GetField("Master_id")); } set {this.SetField("Master_id", value); } }
        /// <summary>
        /// Auto generated virtual Property acting accessor to &quot;Qualifier&quot;.
        /// </summary>
        public virtual string Qualifier { get {return Deserializer.String(this.GetField("Qualifier")); } set {this.SetField("Qualifier", value); } }
        /// <summary>
        /// Auto generated virtual Property acting accessor to &quot;Returned&quot;.
        /// </summary>
        public virtual bool Returned { get {return Deserializer.Boolean(this.GetField("Returned")); } set {this.SetField("Returned", value); } }
        /// <summary>
        /// Auto generated virtual Property acting accessor to &quot;Used&quot;.
        /// </summary>
        public virtual bool Used { get {return Deserializer.Boolean(this.GetField("Used")); } set {this.SetField("Used", value); } }

		/// <summary>
		/// Query enumerable &quot;QrStockType&quot; asynchronously and report to defined QueryExecutionCompletedEventHandler.
		/// </summary>
		/// <param name="handler"></param>
		/// <param name="whereClause"></param>
		/// <param name="orderByClause"></param>
		/// <param name="additionalParameter"></param>
		/// <param name="retrieveCount">If queryEngine supports retrieving query row count without retrieving actual data whole resulting data set - retrieve only the expected row count. e.g. RowCount in QueryResult properties. NOTE: if supported by the queryEngine, no rows are returned with regular execution of the query. Conversely the actual data of the query are returned but the RowCount is not available in the QueryResult</param>
		public static void Execute(QueryExecutionCompletedEventHandler handler = null, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false)
		{
			QueryRequest qreq = new QueryRequest();
			qreq.QueryID = Queryname;
			qreq.SqlVersion = QuerySqlVersion;
			qreq.RetrieveCount = retrieveCount;
            if (additionalParameter != null)
            {
                foreach (KeyValuePair<string, object> kvp in additionalParameter)
                {
                    qreq.AddParameter(kvp.Key, kvp.Value);

                }
            }
            qreq.AdditionalClause = whereClause;
			qreq.AdditionalOrder = orderByClause;
			qreq.onResult += handler;
			
			qreq.execute();
		}

		/// <summary>
		/// Returns a single result for a specific class - or null if it is not found.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="whereClause"></param>
		/// <param name="orderByClause"></param>
		/// <param name="additionalParameter"></param>
		/// <param name="retrieveCount">If queryEngine supports retrieving query row count without retrieving actual data whole resulting data set - retrieve only the expected row count. e.g. RowCount in QueryResult properties. NOTE: if supported by the queryEngine, no rows are returned with regular execution of the query. Conversely the actual data of the query are returned but the RowCount is not available in the QueryResult</param>
		/// <returns></returns>
		public static T GetSingleSynchronous<T>(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) where T : BaseClass, new()
		{
			QueryRequest qreq = new QueryRequest();
			qreq.QueryID = Queryname;
			qreq.SqlVersion = QuerySqlVersion;

			if (additionalParameter != null)
			{
				foreach (KeyValuePair<string, object> kvp in additionalParameter)
				{
					qreq.AddParameter(kvp.Key, kvp.Value);
				}
			}
			// Two records are enough to tell one match from several, so the row limit stays at 2;
			// ParseSingleResult decides what to return from those rows.
			qreq.MaxRecord = 2;
			qreq.RetrieveCount = retrieveCount;
			qreq.AdditionalClause = whereClause;
			qreq.AdditionalOrder = orderByClause;

			return ParseSingleResult<T>(qreq.executeSync());
		}

		/// <summary>
		/// Get a list of results optionally with where and orderby clause. - if maxRec is defined use it - else use DEFAULT_MAXREC = Int32.MaxValue
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="whereClause"></param>
		/// <param name="orderByClause"></param>
		/// <param name="maxRec">Number of records fetched by each chunk request.</param>
		/// <param name="additionalParameter"></param>
		/// <param name="retrieveCount">If queryEngine supports retrieving query row count without retrieving actual data whole resulting data set - retrieve only the expected row count. e.g. RowCount in QueryResult properties. NOTE: if supported by the queryEngine, no rows are returned with regular execution of the query. Conversely the actual data of the query are returned but the RowCount is not available in the QueryResult</param>
		/// <returns></returns>
		public static QueryList<T> GetListSynchrounous<T>(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
		{
			QueryRequest qreq = new QueryRequest();
			qreq.QueryID = Queryname;
			qreq.SqlVersion = QuerySqlVersion;

			if (additionalParameter != null)
			{
				foreach (KeyValuePair<string, object> kvp in additionalParameter)
				{
					qreq.AddParameter(kvp.Key, kvp.Value);
				}
			}
			// Without maxRec the record limit falls back to NumRecordFetch, the chunk size
			// inherited from BaseClass.
			qreq.MaxRecord = maxRec ?? NumRecordFetch;
			qreq.AdditionalClause = whereClause;
			qreq.AdditionalOrder = orderByClause;
			qreq.RetrieveCount = retrieveCount;

			return ParseResultList<T>(qreq.executeSync());
		}

		/// <summary>
		/// Get a list of results optionally with where and orderby clause. - if maxRec is defined use it - else use DEFAULT_MAXREC = Int32.MaxValue
		/// </summary>
		/// <param name="ct"></param>
		/// <typeparam name="T"></typeparam>
		/// <param name="whereClause"></param>
		/// <param name="orderByClause"></param>
		/// <param name="maxRec">Number of records fetched by each chunk request.</param>
		/// <param name="additionalParameter"></param>
		/// <param name="retrieveCount">If queryEngine supports retrieving query row count without retrieving actual data whole resulting data set - retrieve only the expected row count. e.g. RowCount in QueryResult properties. NOTE: if supported by the queryEngine, no rows are returned with regular execution of the query. Conversely the actual data of the query are returned but the RowCount is not available in the QueryResult</param>
		/// <returns></returns>
		public static QueryList<T> GetListSynchrounous<T>(CancellationToken? ct, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
		{
			QueryRequest qreq = new QueryRequest();
			qreq.QueryID = Queryname;
			qreq.SqlVersion = QuerySqlVersion;

			if (additionalParameter != null)
			{
				foreach (KeyValuePair<string, object> kvp in additionalParameter)
				{
					qreq.AddParameter(kvp.Key, kvp.Value);
				}
			}
			qreq.MaxRecord = maxRec ?? NumRecordFetch;
			qreq.AdditionalClause = whereClause;
			qreq.AdditionalOrder = orderByClause;
			qreq.RetrieveCount = retrieveCount;

			// Same as the overload above, except that the optional token is handed to executeSync
			// so the caller can cancel the running query.
			return ParseResultList<T>(qreq.executeSync(ct));
		}

		/// <summary>
		/// Query a list of result and fill it into a defined list.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="result">Define a list to fill in the results.</param>
		/// <param name="whereClause"></param>
		/// <param name="orderByClause"></param>
		/// <param name="maxRec">Number of records fetched by each chunk request.</param>
		/// <param name="additionalParameter"></param>
		/// <param name="retrieveCount">If queryEngine supports retrieving query row count without retrieving actual data whole resulting data set - retrieve only the expected row count. e.g. RowCount in QueryResult properties. NOTE: if supported by the queryEngine, no rows are returned with regular execution of the query. Conversely the actual data of the query are returned but the RowCount is not available in the QueryResult</param>
		public static void GetListAsychrounous<T>(QueryObservableCollection<T> result, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
		{
			// The result list is checked before any request is built, so a missing list fails at
			// once instead of inside the callback after the query has run.
			if (result == null)
			{
				throw new Exception(MApplication.Translate("DefineResultList", "Please define list to store result to."));
			}

			QueryRequest qreq = new QueryRequest();
			qreq.QueryID = Queryname;
			qreq.SqlVersion = QuerySqlVersion;
            if (additionalParameter != null)
            {
                foreach (KeyValuePair<string, object> kvp in additionalParameter)
                {
                    qreq.AddParameter(kvp.Key, kvp.Value);
                }
            }
            qreq.MaxRecord = maxRec ?? NumRecordFetch;

			qreq.RetrieveCount = retrieveCount;
			qreq.AdditionalClause = whereClause;
			qreq.AdditionalOrder = orderByClause;
			qreq.onResult += qRes =>
			{
				// Rows are added only if the collection accepts this result in Init; otherwise the
				// callback leaves the collection unchanged.
				if (result.Init(qRes))
				{
                    // Change notifications are switched off while rows are added and raised once
                    // afterwards, so listeners see a single change for the whole load.
                    result.CollectionChangedActive = false;

                    while (qRes.getNext())
					{
						result.Add(ParseResult<T>(qRes));
					}
                    result.CollectionChangedActive = true;
                    result.NotifyCollectionChanged();

                    result.LoadingComplete(qRes.RowCount);
				}
			};

			qreq.execute();
		}

		/// <summary>
		/// Builds the same request as the execute methods but does not run it, so the caller can
		/// adjust or execute it later.
		/// </summary>
		public static QueryRequest GetQueryRequest(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false)
		{
			QueryRequest qreq = new QueryRequest();
			qreq.QueryID = Queryname;
			qreq.SqlVersion = QuerySqlVersion;
			if (additionalParameter != null)
			{
				foreach (KeyValuePair<string, object> kvp in additionalParameter)
				{
					qreq.AddParameter(kvp.Key, kvp.Value);
				}
			}
			qreq.MaxRecord = maxRec ?? NumRecordFetch;
			qreq.AdditionalClause = whereClause;
			qreq.AdditionalOrder = orderByClause;
			qreq.RetrieveCount = retrieveCount;

			return qreq;
		}

		#region Equals
        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            // Any IStockType can compare equal to this one, not only another QrStockType, so two
            // different implementations with the same five values are equal.
            if (obj is not IStockType stockType)
                return false;
            
            // Equality depends solely on the StockType's values, not it's test entry data class object (query container). 
            bool isEqual = this.Used          == stockType.Used &&
                           this.Defective     == stockType.Defective &&
                           this.Returned      == stockType.Returned &&
                           string.Equals(this.Discriminator, stockType.Discriminator) &&
                           string.Equals(this.Qualifier,     stockType.Qualifier);

            // Master_id and the query fields are left out, so two rows with different Master_id
            // but the same flags, discriminator and qualifier count as equal.
            return isEqual;
        }

        /// <inheritdoc />
        public bool Equals(QrStockType other)
        {
            // This typed overload compares the same five values as Equals(object), so both
            // overloads give the same answer for a QrStockType argument.
            return other != null &&
                   Defective == other.Defective &&
                   Discriminator == other.Discriminator &&
                   Qualifier == other.Qualifier &&
                   Returned == other.Returned &&
                   Used == other.Used;
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // Hashes exactly the five values that Equals compares, so objects that are equal
            // always get the same hash code; adding a field to one without the other breaks
            // dictionary and set lookups.
            int hashCode = 1970635970;
            // The multiplications are allowed to overflow and wrap around, which is normal for
            // this hash combination.
            hashCode = hashCode * -1521134295 + Defective.GetHashCode();
            // The default string comparer returns 0 for a null discriminator or qualifier, so a
            // null value does not throw here.
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Discriminator);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Qualifier);
            hashCode = hashCode * -1521134295 + Returned.GetHashCode();
            hashCode = hashCode * -1521134295 + Used.GetHashCode();
            return hashCode;
        }
		#endregion		
	}
}
