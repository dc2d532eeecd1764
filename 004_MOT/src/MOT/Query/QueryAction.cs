using System;

namespace MOT.Query
{
    /// <summary>
    /// Define all available query action.
    /// </summary>
    public enum QueryActions
    {
        /// <summary>
        /// Action CREATE
        /// </summary>
        CREATE,

        /// <summary>
        /// Action UPDATE
        /// </summary>
        UPDATE,

        /// <summary>
        /// Action DELETE
        /// </summary>
        DELETE
    }

    /// <summary>
    /// Called with the result when a query finishes running.
    /// </summary>
    public delegate void QueryExecutionCompletedEventHandler(QueryResult result);
}
