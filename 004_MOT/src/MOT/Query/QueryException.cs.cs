/*
 * Defines exception types for query failures. Each builds its message from "QueryName :" and the
 * request's QueryID; the result-based ones read the QueryID through the QueryResult's
 * queryRequest.
 */
using System;

namespace MOT.Query
{
    public class QueryException : Exception
    {
        public QueryException(string message) : base(message)
        {

        }
        public QueryException(QueryRequest qRequest, string message) : base("QueryName :" + qRequest.QueryID.ToString() + "\n" + message)
        {

        }
    }

    public class QueryCommunicationException : Exception
    {
        /// <summary>
        /// Uses the same QueryName, ErrorCode and ErrorMessage layout that ParseQueryResult shows
        /// for server errors.
        /// </summary>
        public QueryCommunicationException(QueryResult result) :
            base("QueryName :" + result.queryRequest.QueryID + "\nErrorCode: " + result.ErrorCode + "\nErrorMessage: " + result.ErrorMessage)
        {
        }
    }

    public class QueryResultException : Exception
    {
        public QueryResultException(QueryResult result, string message) : base("QueryName :" + result.queryRequest.QueryID + "\n" + message)
        {

        }
    }
}
