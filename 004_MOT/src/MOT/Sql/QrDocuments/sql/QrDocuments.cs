/*
 * Wraps one named server query as a typed row class. Each property reads or writes a named field
 * through the base class's GetField/SetField. The static methods all build a QueryRequest tagged
 * with the fixed query name and SQL version, copy in optional extra parameters, filter clauses and
 * ordering, and then run it in one of several ways. It can run asynchronously with a callback,
 * synchronously to return one row or a list, or asynchronously to fill an observable collection,
 * or it can be returned unexecuted. Rows are produced from results by the base class's parse
 * helpers, with T as the row type.
 */
using System;
using System.Collections.Generic;


namespace MOT.Sql.QrDocuments.sql
{
    public class QrDocuments : global::MOT.Sql.BaseClass
    {
		/// <summary>
		/// Query name and version together identify the stored SQL a request runs; every factory
		/// method below sets both on the request it builds.
		/// </summary>
		private const string Queryname = "MOT.Sql.QrDocuments.sql.QrDocuments";
		private const int QuerySqlVersion = 0;

		public virtual string AddInfo1
		{
			get	{ return MOT.Query.Deserializer.String(this.GetField("AddInfo1")); }		
			set { this.SetField("AddInfo1", value); }
		}

		public virtual string Category
		{
			get	{ return MOT.Query.Deserializer.String(this.GetField("Category")); }		
			set { this.SetField("Category", value); }
		}

		public virtual int Cid
		{
			get	{ return MOT.Query.Deserializer.Int(this.GetField("Cid")); }		
			set { this.SetField("Cid", value); }
		}

		public virtual string Comments
		{
			get	{ return MOT.Query.Deserializer.String(this.GetField("Comments")); }		
			set { this.SetField("Comments", value); }
		}

		public virtual DateTime Date
		{
			// Unlike the other getters, Date casts the raw field directly instead of going through
			// a Deserializer helper, so a null or non-DateTime value makes the cast throw rather
			// than yield a default.
			get	{ return (DateTime)this.GetField("Date"); }		
			set { this.SetField("Date", value); }
		}

		public virtual string Description
		{
			get	{ return MOT.Query.Deserializer.String(this.GetField("Description")); }		
			set { this.SetField("Description", value); }
		}

		public virtual int DocumentId
		{
			get	{ return MOT.Query.Deserializer.Int(this.GetField("DocumentId")); }		
			set { this.SetField("DocumentId", value); }
		}

		public virtual string Filename
		{
			get	{ return MOT.Query.Deserializer.String(this.GetField("Filename")); }		
			set { this.SetField("Filename", value); }
		}

		public virtual int IsUrl
		{
			get	{ return MOT.Query.Deserializer.Int(this.GetField("IsUrl")); }		
			set { this.SetField("IsUrl", value); }
		}

		public virtual string Name
		{
			get	{ return MOT.Query.Deserializer.String(this.GetField("Name")); }		
			set { this.SetField("Name", value); }
		}

		public virtual string DOCHID
		{
			get	{ return MOT.Query.Deserializer.String(this.GetField("DOCHID")); }		
			set { this.SetField("DOCHID", value); }
		}

		/// <summary>
		/// Fires the query and returns at once; results reach the caller only through handler. No
		/// MaxRecord is set here, so whatever limit QueryRequest uses by default applies.
		/// </summary>
		public static void Execute( MOT.Query.QueryExecutionCompletedEventHandler handler = null, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false)
		{
			var request = new MOT.Query.QueryRequest();
			request.QueryID = Queryname;
			request.SqlVersion = QuerySqlVersion;
			request.RetrieveCount = retrieveCount;
			if( additionalParameter != null)
			{
				foreach( var addParam in additionalParameter)
				{
					 request.AddParameter(addParam.Key, addParam.Value );
				}
			}
			request.AdditionalClause = whereClause;
			request.AdditionalOrder = orderByClause;
			// The handler must be attached before execute so it cannot miss the result; a null
			// handler combines to no subscription at all.
			request.onResult += handler;			
			request.execute();			
		}
					
		public static T GetSingleSynchronous<T>(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) where T : MOT.Sql.BaseClass, new()
		{
			var request = new MOT.Query.QueryRequest();
			request.QueryID = Queryname;
			request.SqlVersion = QuerySqlVersion;
			if (additionalParameter != null)
			{
				foreach( var addParam in additionalParameter)
				{
					 request.AddParameter(addParam.Key, addParam.Value );
				}
			}
			// Limits the fetch to two rows; how zero rows or more than one row are turned into the
			// return value is decided by ParseSingleResult.
			request.MaxRecord = 2;
			request.RetrieveCount = retrieveCount;
			request.AdditionalClause = whereClause;
			request.AdditionalOrder = orderByClause;
			return MOT.Sql.BaseClass.ParseSingleResult<T>(request.executeSync());
		}	
		
		public static ch.evvirel.mlogistics.core.QueryList<T> GetListSynchrounous<T>(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : MOT.Sql.BaseClass, new()
		{
			var request = new MOT.Query.QueryRequest();
			request.QueryID = Queryname;
			request.SqlVersion = QuerySqlVersion;
			if (additionalParameter != null)
			{
				foreach( var addParam in additionalParameter)
				{
					 request.AddParameter(addParam.Key, addParam.Value );
				}
			}
			// A null maxRec falls back to the inherited NumRecordFetch; passing 50, for example,
			// caps the fetch at 50 rows.
			request.MaxRecord = maxRec ?? NumRecordFetch;
			request.AdditionalClause = whereClause;
			request.AdditionalOrder = orderByClause;
			request.RetrieveCount = retrieveCount;
			return MOT.Sql.BaseClass.ParseResultList<T>(request.executeSync());
		}
		
		/// <summary>
		/// Same as the previous overload except that the nullable cancellation token is handed to
		/// executeSync, which lets the caller cancel the blocking call.
		/// </summary>
		public static ch.evvirel.mlogistics.core.QueryList<T> GetListSynchrounous<T>(System.Threading.CancellationToken? ct, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : MOT.Sql.BaseClass, new()
		{
			var request = new MOT.Query.QueryRequest();
			request.QueryID = Queryname;
			request.SqlVersion = QuerySqlVersion;
			if (additionalParameter != null)
			{
				foreach( var addParam in additionalParameter)
				{
					 request.AddParameter(addParam.Key, addParam.Value );
				}
			}
			request.MaxRecord = maxRec ?? NumRecordFetch;
			request.AdditionalClause = whereClause;
			request.AdditionalOrder = orderByClause;
			request.RetrieveCount = retrieveCount;
			return MOT.Sql.BaseClass.ParseResultList<T>(request.executeSync(ct));
		}		
		
		public static void GetListAsychrounous<T>(ch.evvirel.mlogistics.core.QueryObservableCollection<T> result, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : MOT.Sql.BaseClass, new()
		{
			// Checked before any request is built, so a missing target list stops the call without
			// querying.
			if (result == null) throw new Exception(EvviRel.AppBase.MApplication.Translate("DefineResultList", "Please define list to store result to."));
			
			var request = new MOT.Query.QueryRequest();
			request.QueryID = Queryname;
			request.SqlVersion = QuerySqlVersion;
			if (additionalParameter != null)
			{
				foreach( var addParam in additionalParameter)
				{
					 request.AddParameter(addParam.Key, addParam.Value );
				}
			}
			request.MaxRecord = maxRec ?? NumRecordFetch;
			request.RetrieveCount = retrieveCount;
			request.AdditionalClause = whereClause;
			request.AdditionalOrder = orderByClause;
			 
			// Runs when the result arrives. If result.Init rejects the result, nothing is added
			// and LoadingComplete is not called.
			request.onResult += ( qRes ) =>
			{
				if ( result.Init( qRes ))
				{
					// Per-item change events are switched off while rows are added one by one, so
					// a large result raises a single notification instead of one per row.
					result.CollectionChangedActive = false; //Turn of to avoinde Flooding of Collection Changed event.
					while(qRes.getNext())
					{
						result.Add(MOT.Sql.BaseClass.ParseResult<T>(qRes));					
					}
					// Events must be re-enabled before NotifyCollectionChanged, or the summary
					// notification would also be suppressed; LoadingComplete then receives the
					// total row count.
					result.CollectionChangedActive = true;
					result.NotifyCollectionChanged();
					result.LoadingComplete(qRes.RowCount);
				}
			};
			
			request.execute();

		}
				
		/// <summary>
		/// Builds the same request the other methods use but leaves it unexecuted, so the caller
		/// can attach onResult and choose when to run it.
		/// </summary>
		public static MOT.Query.QueryRequest GetQueryRequest( List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false)
		{
			var request = new MOT.Query.QueryRequest();
			request.QueryID = Queryname;
			request.SqlVersion = QuerySqlVersion;
			if (additionalParameter != null)
			{
				foreach( var addParam in additionalParameter)
				{
					 request.AddParameter(addParam.Key, addParam.Value );
				}
			}
			request.MaxRecord = maxRec ?? NumRecordFetch;
			request.AdditionalClause = whereClause;
			request.AdditionalOrder = orderByClause;
			request.RetrieveCount = retrieveCount;
			return request;
		}
		
		
    }
}
