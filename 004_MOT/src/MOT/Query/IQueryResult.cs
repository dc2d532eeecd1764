namespace MOT.Query
{
    using System;
    using System.Xml.Linq;

    /// <summary>
    /// Result of a query: error details, the XML root and the request that produced it.
    /// </summary>
    public interface IQueryResult
    {
        /// <summary>
        /// Error code along a query
        /// </summary>
        int ErrorCode { get; set; }

        /// <summary>
        /// Error message along a query
        /// </summary>
        string ErrorMessage { get; set; }

        /// <summary>
        /// Holds the raised exception, apart from the code and message fields.
        /// </summary>
        Exception Error { get; set; }

        XElement RootXElement { get; set; }

        QueryRequest queryRequest { get; set; }
    }
}
