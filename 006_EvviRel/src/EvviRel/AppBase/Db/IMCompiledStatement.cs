using System;

namespace EvviRel.AppBase.Db
{
    /// <summary>
    /// Parameters are bound by name. The value-type binders cannot carry null, so BindNull sets a
    /// null parameter. ClearBindings drops all bound values at once. ExecuteInsert returns the new
    /// id as a long, while ExecuteNonQuery returns nothing. The statement has Close but is also
    /// IDisposable, so a using block releases it even when an execute throws.
    /// </summary>
    public interface IMCompiledStatement : IDisposable
    {
        /// <summary>
        /// Gets the query.
        /// </summary>
        /// <value>The query.</value>
        String Query { get; }

        /// <summary>
        /// Bind the parameter <paramref name="parName"/> to the value <paramref name="value"/>.
        /// </summary>
        /// <param name="parName">Par name.</param>
        /// <param name="value">Value.</param>
        void BindBlob(String parName, byte[] value);

        /// <summary>
        /// Bind the specified parName and value.
        /// </summary>
        /// <param name="parName">Par name.</param>
        /// <param name="value">Value.</param>
        void BindInt(String parName, int value);

        /// <summary>
        /// Bind the specified parName and value.
        /// </summary>
        /// <param name="parName">Par name.</param>
        /// <param name="value">Value.</param>
        void BindDouble(String parName, double value);

        /// <summary>
        /// Bind the specified parName and value.
        /// </summary>
        /// <param name="parName">Par name.</param>
        /// <param name="value">Value.</param>
        void BindDecimal(String parName, decimal value);

        /// <summary>
        /// Bind the specified parName and value.
        /// </summary>
        /// <param name="parName">Par name.</param>
        /// <param name="value">Value.</param>
        void BindLong(String parName, long value);

        /// <summary>
        /// Bind the specified parName to null.
        /// </summary>
        /// <param name="parName">Par name.</param>
        void BindNull(String parName);

        /// <summary>
        /// Bind the specified parName and value.
        /// </summary>
        /// <param name="parName">Par name.</param>
        /// <param name="value">Value.</param>
        void BindString(String parName, String value);

        /// <summary>
        /// Bind the specified parName and value.
        /// </summary>
        /// <param name="parName">Par name.</param>
        /// <param name="value">Value.</param>
        void BindDateTime(String parName, DateTime value);

        /// <summary>
        /// Clears the bindings.
        /// </summary>
        void ClearBindings();

        /// <summary>
        /// Closes the statement.
        /// </summary>
        void Close();

        /// <summary>
        /// Executes the statement.
        /// </summary>
        void ExecuteNonQuery();

        /// <summary>
        /// Executes the statement generating an insert and returning the id.
        /// </summary>
        long ExecuteInsert();
    }

}
