using System;
using System.Collections.Generic;
using System.Threading;
using EvviRel.AppBase;
using ch.evvirel.mlogistics.core;
using MOT.Query;

namespace MOT.Sql.task.sync
{
    /// <summary>
    /// Auto-generated Class to do typed queries to db.
    /// 
    /// Name = MOT.Sql.task.sync.QrTaskReportTemplate
    /// Description = Query to load reptemplates of a task
    /// Revision = 3
    /// </summary>
    public class QrTaskReportTemplate : BaseClass
    {
#region Internal
        /// <summary>
        /// Identifies this query to QueryRequest. Every request built below sets it, so renaming it
        /// here changes which stored query all of them run.
        /// </summary>
        private const string Queryname = "MOT.Sql.task.sync.QrTaskReportTemplate";
        /// <summary>
        /// Sent with every request as SqlVersion alongside the query id. Keep it in step with the
        /// revision of the stored query text these properties were generated from.
        /// </summary>
        private const int QuerySqlVersion = 3;
#endregion

#region Properties
        /// <summary>
        /// internal database type: tinyint(1)
        /// </summary>
        public virtual bool AllowCommonReport
        {
            // Each property reads and writes the row field whose name is the literal string, so
            // the string must match the query's column name or alias exactly. The property name
            // alone does not bind it.
            get { return Deserializer.Boolean(GetField("AllowCommonReport")); }
            set { SetField("AllowCommonReport", value); }
        }

        /// <summary>
        /// internal database type: tinyint(1)
        /// </summary>
        public virtual bool AllowPartial
        {
            get { return Deserializer.Boolean(GetField("AllowPartial")); }
            set { SetField("AllowPartial", value); }
        }

        /// <summary>
        /// internal database type: tinyint(1)
        /// </summary>
        public virtual bool AllowPending
        {
            get { return Deserializer.Boolean(GetField("AllowPending")); }
            set { SetField("AllowPending", value); }
        }

        /// <summary>
        /// internal database type: longtext
        /// </summary>
        public virtual string Description
        {
            get { return Deserializer.String(GetField("Description")); }
            set { SetField("Description", value); }
        }

        /// <summary>
        /// internal database type: int(11)
        /// </summary>
        public virtual int DestinationStatus
        {
            get { return Deserializer.Int(GetField("DestinationStatus")); }
            set { SetField("DestinationStatus", value); }
        }

        /// <summary>
        /// internal database type: int(10)
        /// </summary>
        public virtual int FormVersion
        {
            get { return Deserializer.Int(GetField("FormVersion")); }
            set { SetField("FormVersion", value); }
        }

        /// <summary>
        /// Auto-generated Property for column Id
        /// Which references the table QualityReportTemplate
        /// internal database type: int(10)
        /// </summary>
        public virtual int Id
        {
            get { return Deserializer.Int(GetField("Id")); }
            set { SetField("Id", value); }
        }

        /// <summary>
        /// internal database type: tinyint(1)
        /// </summary>
        public virtual bool Mandatory
        {
            get { return Deserializer.Boolean(GetField("Mandatory")); }
            set { SetField("Mandatory", value); }
        }

        /// <summary>
        /// internal database type: bigint(20)
        /// </summary>
        public virtual int master_id
        {
            // The column is bigint(20) but it is read as a 32-bit int. How a value past int range
            // is handled rests on Deserializer.Int.
            get { return Deserializer.Int(GetField("master_id")); }
            set { SetField("master_id", value); }
        }

        /// <summary>
        /// internal database type: int(11)
        /// </summary>
        public virtual int? MetaReportId
        {
            // Nullable because a template need not reference a meta report. Callers must handle
            // null here rather than zero.
            get { return Deserializer.NullableInt(GetField("MetaReportId")); }
            set { SetField("MetaReportId", value); }
        }

        /// <summary>
        /// internal database type: tinyint(1)
        /// </summary>
        public virtual bool MotInstance
        {
            get { return Deserializer.Boolean(GetField("MotInstance")); }
            set { SetField("MotInstance", value); }
        }

        /// <summary>
        /// internal database type: tinyint(1)
        /// </summary>
        public virtual bool MotTemplate
        {
            get { return Deserializer.Boolean(GetField("MotTemplate")); }
            set { SetField("MotTemplate", value); }
        }

        /// <summary>
        /// internal database type: tinyint(1)
        /// </summary>
        public virtual bool MultiCopies
        {
            get { return Deserializer.Boolean(GetField("MultiCopies")); }
            set { SetField("MultiCopies", value); }
        }

        /// <summary>
        /// internal database type: tinyint(1)
        /// </summary>
        public virtual bool Multilingual
        {
            get { return Deserializer.Boolean(GetField("Multilingual")); }
            set { SetField("Multilingual", value); }
        }

        /// <summary>
        /// internal database type: longtext
        /// </summary>
        public virtual string Name
        {
            get { return Deserializer.String(GetField("Name")); }
            set { SetField("Name", value); }
        }

        /// <summary>
        /// internal database type: smallint(1)
        /// </summary>
        public virtual bool Printable
        {
            get { return Deserializer.Boolean(GetField("Printable")); }
            set { SetField("Printable", value); }
        }

        /// <summary>
        /// internal database type: int(4)
        /// </summary>
        public virtual int ShowSequence
        {
            get { return Deserializer.Int(GetField("ShowSequence")); }
            set { SetField("ShowSequence", value); }
        }

        /// <summary>
        /// internal database type: tinyint(1)
        /// </summary>
        public virtual bool Signature
        {
            get { return Deserializer.Boolean(GetField("Signature")); }
            set { SetField("Signature", value); }
        }

        /// <summary>
        /// internal database type: int(11)
        /// </summary>
        public virtual int? Signature2FormTemplateId
        {
            // The second and third signature form ids are nullable like the first one. A null id
            // means no form is linked for that signature slot.
            get { return Deserializer.NullableInt(GetField("Signature2FormTemplateId")); }
            set { SetField("Signature2FormTemplateId", value); }
        }

        /// <summary>
        /// internal database type: int(1)
        /// </summary>
        public virtual int Signature2FormVersion
        {
            get { return Deserializer.Int(GetField("Signature2FormVersion")); }
            set { SetField("Signature2FormVersion", value); }
        }

        /// <summary>
        /// internal database type: tinyint(1)
        /// </summary>
        public virtual bool Signature2MotInstance
        {
            get { return Deserializer.Boolean(GetField("Signature2MotInstance")); }
            set { SetField("Signature2MotInstance", value); }
        }

        /// <summary>
        /// internal database type: tinyint(1)
        /// </summary>
        public virtual bool Signature2MotTemplate
        {
            get { return Deserializer.Boolean(GetField("Signature2MotTemplate")); }
            set { SetField("Signature2MotTemplate", value); }
        }

        /// <summary>
        /// internal database type: int(11)
        /// </summary>
        public virtual int? Signature3FormTemplateId
        {
            get { return Deserializer.NullableInt(GetField("Signature3FormTemplateId")); }
            set { SetField("Signature3FormTemplateId", value); }
        }

        /// <summary>
        /// internal database type: int(1)
        /// </summary>
        public virtual int Signature3FormVersion
        {
            get { return Deserializer.Int(GetField("Signature3FormVersion")); }
            set { SetField("Signature3FormVersion", value); }
        }

        /// <summary>
        /// internal database type: tinyint(1)
        /// </summary>
        public virtual bool Signature3MotInstance
        {
            get { return Deserializer.Boolean(GetField("Signature3MotInstance")); }
            set { SetField("Signature3MotInstance", value); }
        }

        /// <summary>
        /// internal database type: tinyint(1)
        /// </summary>
        public virtual bool Signature3MotTemplate
        {
            get { return Deserializer.Boolean(GetField("Signature3MotTemplate")); }
            set { SetField("Signature3MotTemplate", value); }
        }

        /// <summary>
        /// internal database type: int(11)
        /// </summary>
        public virtual int? SignatureFormTemplateId
        {
            get { return Deserializer.NullableInt(GetField("SignatureFormTemplateId")); }
            set { SetField("SignatureFormTemplateId", value); }
        }

        /// <summary>
        /// internal database type: int(1)
        /// </summary>
        public virtual int SignatureFormVersion
        {
            get { return Deserializer.Int(GetField("SignatureFormVersion")); }
            set { SetField("SignatureFormVersion", value); }
        }

        /// <summary>
        /// internal database type: tinyint(1)
        /// </summary>
        public virtual bool SignatureMandatory
        {
            get { return Deserializer.Boolean(GetField("SignatureMandatory")); }
            set { SetField("SignatureMandatory", value); }
        }

        /// <summary>
        /// internal database type: tinyint(1)
        /// </summary>
        public virtual bool SignatureMotInstance
        {
            get { return Deserializer.Boolean(GetField("SignatureMotInstance")); }
            set { SetField("SignatureMotInstance", value); }
        }

        /// <summary>
        /// internal database type: tinyint(1)
        /// </summary>
        public virtual bool SignatureMotTemplate
        {
            get { return Deserializer.Boolean(GetField("SignatureMotTemplate")); }
            set { SetField("SignatureMotTemplate", value); }
        }

        /// <summary>
        /// internal database type: tinyint(1)
        /// </summary>
        public virtual bool SignatureSE
        {
            get { return Deserializer.Boolean(GetField("SignatureSE")); }
            set { SetField("SignatureSE", value); }
        }

        /// <summary>
        /// internal database type: tinyint(1)
        /// </summary>
        public virtual bool SignatureSEMandatory
        {
            get { return Deserializer.Boolean(GetField("SignatureSEMandatory")); }
            set { SetField("SignatureSEMandatory", value); }
        }

        /// <summary>
        /// internal database type: int(10)
        /// </summary>
        public virtual int SourceStatus
        {
            get { return Deserializer.Int(GetField("SourceStatus")); }
            set { SetField("SourceStatus", value); }
        }

        /// <summary>
        /// internal database type: int(10)
        /// </summary>
        public virtual int TaskTypeId
        {
            get { return Deserializer.Int(GetField("TaskTypeId")); }
            set { SetField("TaskTypeId", value); }
        }

        /// <summary>
        /// internal database type: int(10)
        /// </summary>
        public virtual int Type
        {
            get { return Deserializer.Int(GetField("Type")); }
            set { SetField("Type", value); }
        }

        /// <summary>
        /// Custom property for query column FORM_TEMPLATE_ID
        /// Alias: formtemplateId
        /// internal database type: int(10)
        /// </summary>
        public virtual int? FORM_TEMPLATE_ID
        {
            // Read from the column alias FORM_TEMPLATE_ID and not from a table column, so the
            // field key must match the alias spelling in the query text.
            get { return Deserializer.NullableInt(GetField("FORM_TEMPLATE_ID")); }
            set { SetField("FORM_TEMPLATE_ID", value); }
        }

        /// <summary>
        /// Custom property for query column REPORTTEMPLATEID
        /// Alias: reportTemplateId
        /// internal database type: int(10)
        /// </summary>
        public virtual int REPORTTEMPLATEID
        {
            // Unlike FORM_TEMPLATE_ID this alias is read as a non-nullable int, so any missing
            // value comes back as whatever Deserializer.Int yields for it.
            get { return Deserializer.Int(GetField("REPORTTEMPLATEID")); }
            set { SetField("REPORTTEMPLATEID", value); }
        }

#endregion

#region Query Execution

        /// <summary>
        /// Executes the Query asynchronously and calls the handler method when result is ready to be processed.
        /// </summary>
        /// <param name="handler">Method which should be called when the result of the query is ready to be processed</param>
        /// <param name="whereClause">more WHERE clause statements which should be added to query</param>
        /// <param name="orderByClause">more ORDER BY clause statements which should be added to query</param>
        /// <param name="additionalParameter">named parameters which are used in more WHERE clauses - only needed, if you are using custom clauses</param>
        /// <param name="retrieveCount">set to tue if you want to receive the count of all possible results without LIMIT and OFFSET clause</param>
        public static void Execute(QueryExecutionCompletedEventHandler handler = null, List<string> whereClause = null, List<string> orderByClause = null,
                                   Dictionary<string, object> additionalParameter = null, bool retrieveCount = false)
        {
            // The request gets no MaxRecord here, unlike the list methods. The row limit is
            // whatever QueryRequest uses when none is set.
            QueryRequest request = new QueryRequest();
            request.QueryID = Queryname;
            request.SqlVersion = QuerySqlVersion;
            request.RetrieveCount = retrieveCount;

            if (additionalParameter != null)
            {
                // Each entry becomes a named parameter for the extra WHERE clauses. The keys must
                // match the names used inside whereClause. When additionalParameter is null, no
                // parameters are added.
                foreach (KeyValuePair<string, object> parameter in additionalParameter)
                {
                    request.AddParameter(parameter.Key, parameter.Value);
                }
            }

            // The lists are handed over as references, not copied, so a caller that changes them
            // before execution runs may change the query.
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;

            // A null handler subscribes nothing, so the query still runs but no one sees its
            // result.
            request.onResult += handler;
            request.execute();
        }

#endregion

#region get Data

        /// <summary>
        /// Executes Query synchronous and parses first available result into typed object.
        /// </summary>
        /// <typeparam name="T">type of Object to return</typeparam>
        /// <param name="whereClause">more where clause statements</param>
        /// <param name="orderByClause">more order by clause statements</param>
        /// <param name="additionalParameter">additional Parameter used in whereClauses</param>
        /// <param name="retrieveCount">set to tue if you want to receive the count of all possible results without LIMIT and OFFSET clause</param>
        /// <returns>T type object</returns>
        public static T GetSingleSynchronous<T>(List<string> whereClause = null, List<string> orderByClause = null,
                                                Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            QueryRequest request = new QueryRequest();
            request.QueryID = Queryname;
            request.SqlVersion = QuerySqlVersion;

            if (additionalParameter != null)
            {
                foreach (KeyValuePair<string, object> parameter in additionalParameter)
                {
                    request.AddParameter(parameter.Key, parameter.Value);
                }
            }

            // Two rows are fetched, not one, so that ParseSingleResult gets a second row if the
            // filter matched more than one.
            request.MaxRecord = 2;

            request.RetrieveCount = retrieveCount;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;


            // This blocks the calling thread until the query finishes.
            return ParseSingleResult<T>(request.executeSync());
        }

        /// <summary>
        /// Executes Query synchronous and parses all available result rows into typed object list.
        /// </summary>
        /// <typeparam name="T">type of Object to return</typeparam>
        /// <param name="whereClause">more where clause statements</param>
        /// <param name="orderByClause">more order by clause statements</param>
        /// <param name="additionalParameter">additional Parameter used in whereClauses</param>
        /// <param name="maxRec">set maximum of rows which should be loaded</param>
        /// <param name="retrieveCount">set to tue if you want to receive the count of all possible results without LIMIT and OFFSET clause</param>
        /// <returns>QueryList of type T</returns>
        public static QueryList<T> GetListSynchrounous<T>(List<string> whereClause = null, List<string> orderByClause = null,
                                                          Dictionary<string, object> additionalParameter = null,
                                                          int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            QueryRequest request = new QueryRequest();
            request.QueryID = Queryname;
            request.SqlVersion = QuerySqlVersion;

            if (additionalParameter != null)
            {
                foreach (KeyValuePair<string, object> parameter in additionalParameter)
                {
                    request.AddParameter(parameter.Key, parameter.Value);
                }
            }

            // When maxRec is null, the configured NumRecordFetch limit applies instead. For
            // example, maxRec 50 loads at most 50 rows whatever that default is.
            request.MaxRecord = maxRec != null ? (int)maxRec : NumRecordFetch;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            request.RetrieveCount = retrieveCount;


            return ParseResultList<T>(request.executeSync());
        }

        /// <summary>
        /// Executes Query synchronous and parses all available result rows into typed object list.
        /// </summary>
        /// <typeparam name="T">type of Object to return</typeparam>
        /// <param name="ct">CancellationToken</param>
        /// <param name="whereClause">more where clause statements</param>
        /// <param name="orderByClause">more order by clause statements</param>
        /// <param name="additionalParameter">additional Parameter used in whereClauses</param>
        /// <param name="maxRec">set maximum of rows which should be loaded</param>
        /// <param name="retrieveCount">set to tue if you want to receive the count of all possible results without LIMIT and OFFSET clause</param>
        /// <returns>QueryList of type T</returns>
        public static QueryList<T> GetListSynchrounous<T>(CancellationToken? ct, List<string> whereClause = null, List<string> orderByClause = null,
                                                          Dictionary<string, object> additionalParameter = null,
                                                          int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            QueryRequest request = new QueryRequest();
            request.QueryID = Queryname;
            request.SqlVersion = QuerySqlVersion;

            if (additionalParameter != null)
            {
                foreach (KeyValuePair<string, object> parameter in additionalParameter)
                {
                    request.AddParameter(parameter.Key, parameter.Value);
                }
            }

            request.MaxRecord = maxRec != null ? (int)maxRec : NumRecordFetch;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            request.RetrieveCount = retrieveCount;


            // The token is nullable and passed straight through. Passing null runs the query the
            // same as the overload without a token.
            return ParseResultList<T>(request.executeSync(ct));
        }




        /// <summary>
        /// Executes Query asynchronous.
        /// The Result list object will be filled with available results.
        /// </summary>
        /// <typeparam name="T">type of Object to return</typeparam>
        /// <param name="result">result list object, which should be filled with result objects</param>
        /// <param name="whereClause">more where clause statements</param>
        /// <param name="orderByClause">more order by clause statements</param>
        /// <param name="additionalParameter">additional Parameter used in whereClauses</param>
        /// <param name="maxRec">max of result objects to receive. default is defined in Sync Config parameter "NumRecordFetch"</param>
        /// <param name="retrieveCount">Check count of all objects and store in result list</param>
        public static void GetListAsychrounous<T>(QueryObservableCollection<T> result, List<string> whereClause = null, List<string> orderByClause = null,
                                                          Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false)
                                              where T: BaseClass, new()
        {
            // The result list is checked before anything runs, because rows can only be delivered
            // into it. A null list fails at once and never produces a silent no-op.
            if (result == null)
            {
                throw new Exception(MApplication.Translate("DefineResultList", "Please define list to store result to."));
            }

            QueryRequest request = new QueryRequest();
            request.QueryID = Queryname;
            request.SqlVersion = QuerySqlVersion;

            if (additionalParameter != null)
            {
                foreach (KeyValuePair<string, object> parameter in additionalParameter)
                {
                    request.AddParameter(parameter.Key, parameter.Value);
                }
            }

            request.MaxRecord = maxRec != null ? (int)maxRec : NumRecordFetch;
            request.RetrieveCount = retrieveCount;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;


            // The callback runs when the query completes, after this method has returned. Callers
            // must watch the collection and not read it right after the call.
            request.onResult += (QueryResult qRes) =>
            {
                // Rows are only added when Init accepts the result. If Init returns false, the
                // collection is left untouched and LoadingComplete is not called.
                if (result.Init(qRes))
                {
                    // Change notifications are switched off while rows are added, so listeners get
                    // a single refresh rather than one per row. They are switched back on before
                    // NotifyCollectionChanged, or that call would not reach them.
                    result.CollectionChangedActive = false;

                    while (qRes.getNext())
                    {
                        result.Add(ParseResult<T>(qRes));
                    }

                    result.CollectionChangedActive = true;
                    result.NotifyCollectionChanged();
                    // This passes qRes.RowCount to the collection; with retrieveCount set, that is
                    // meant to be the total without LIMIT and OFFSET.
                    result.LoadingComplete(qRes.RowCount);
                }
            };

            request.execute();
        }

        /// <summary>
        /// Get Query Request to directly start Execution afterwards without parsing Results
        /// </summary>
        /// <param name="whereClause">more where clause statements</param>
        /// <param name="orderByClause">more order by clause statements</param>
        /// <param name="additionalParameter">additional Parameter used in whereClauses</param>
        /// <param name="maxRec">set maximum of rows which should be loaded</param>
        /// <param name="retrieveCount">set to tue if you want to receive the count of all possible results without LIMIT and OFFSET clause</param>
        /// <returns>Query Request</returns>
        public static QueryRequest GetQueryRequest(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null,
                    int? maxRec = null, bool retrieveCount = false)
        {
            // This builds the same request as the list methods but neither executes it nor
            // attaches a handler. Starting it and subscribing to onResult is left to the caller.
            QueryRequest request = new QueryRequest();
            request.SqlVersion = QuerySqlVersion;
            request.QueryID = Queryname;

            if (additionalParameter != null)
            {
                foreach (KeyValuePair<string, object> parameter in additionalParameter)
                {
                    request.AddParameter(parameter.Key, parameter.Value);
                }
            }

            request.MaxRecord = maxRec != null ? (int)maxRec : NumRecordFetch;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            request.RetrieveCount = retrieveCount;

            return request;
        }

#endregion

    }
}
