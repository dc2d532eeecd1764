using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Log;
using Microsoft.Data.Sqlite;

namespace EvviRel.IOS.Database
{
    /// <summary>
    /// Wraps one SqliteCommand on the given connection and keeps one SqliteParameter per name, so
    /// binding the same name again updates that parameter instead of adding a duplicate.
    /// </summary>
    public class TDbPreparedStatement : IMCompiledStatement, IDisposable
    {


        /// <summary>
        /// Main database connection.
        /// </summary>
        private LOSqliteConnection Connection;

        /// <summary>
        /// Sqlite prepared command.
        /// </summary>
        private SqliteCommand Command;


        /// <summary>
        /// Query SQL.
        /// </summary>
        private string _query;

        /// <summary>
        /// Query SQL.
        /// </summary>
        public string Query
        {
            get { return _query; }
            set { _query = value; }
        }

        /// <summary>
        /// NTX id.
        /// </summary>
        private string TransactionID;

        /// <summary>
        /// Parameter collection
        /// </summary>
        private Dictionary<string, SqliteParameter> params_dict = new Dictionary<string, SqliteParameter>();

        public TDbPreparedStatement(LOSqliteConnection connection, string query, bool prepare, SqliteTransaction transaction = null) 
        {
            Connection = connection;
            _query = query;
            if (Command != null)
            {
                Command.Dispose();
            }
            Command = Connection.CreateCommand();
            Command.CommandType = System.Data.CommandType.Text;
            Command.CommandText = _query;
            // Preparing is optional; without it the command is compiled when it first executes.
            if (prepare) { Command.Prepare(); }
        }

        /// <summary>
        /// destructor
        /// </summary>
        ~TDbPreparedStatement()
        {
            // The finalizer path also runs Close, so the command is disposed even if Dispose was
            // never called.
            this.Dispose(false);
        }

        /// <summary>
        /// close && dispose
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(Boolean disposing)
        {
            this.Close();
        }

        /// <summary>
        /// Dispose.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Close sets Command to null, so running it a second time does nothing.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Bind an SQL parameter
        /// To avaoid recreation of SqlParameter, check if the parameter does exist already
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        private void LOSqliteParameterBind(String name, object value)
        {
            // A bind on a closed connection or a closed statement is dropped without an error.
            if (Connection == null || Connection.State != System.Data.ConnectionState.Open || Command == null) return;


            SqliteParameter pr;
            // Parameters are looked up by the exact name passed in, so the same name must be used
            // for every bind of one placeholder.
            if (this.params_dict.TryGetValue(name, out pr)) // already exist
            {
                // A null value becomes DBNull.Value, the ADO.NET marker for SQL NULL.
                pr.Value = value == null ? DBNull.Value : value;
            }
            else
            {   // not yet exist
                pr = new SqliteParameter(name, value == null ? DBNull.Value : value);
                this.Command.Parameters.Add(pr);
                this.params_dict.Add(name, pr);// remember the param
            }
        }
















        #region public-functions

        /// <summary>
        /// sqlite binder to bind blob data to the prepared statement
        /// </summary>
        /// <param name="parName"></param>
        /// <param name="value"></param>
        public void BindBlob(string parName, byte[] value)
        {
            this.LOSqliteParameterBind(parName, value);
        }

        /// <summary>
        /// sqlite binder to bind double value to the prepared statement
        /// </summary>
        /// <param name="parName"></param>
        /// <param name="value"></param>
        public void BindDouble(string parName, double value)
        {
            this.LOSqliteParameterBind(parName, value);
        }


        /// <summary>
        /// Note: This is faked - sqlite does not have a Decimal type
        /// sqlite binder to bind decimal value to the prepared statement
        /// </summary>
        /// <param name="parName"></param>
        /// <param name="value"></param>
        public void BindDecimal(string parName, decimal value)
        {
            this.LOSqliteParameterBind(parName, value);
        }

        /// <summary>
        /// sqlite binder to bind int value to the prepared statement
        /// </summary>
        /// <param name="parName"></param>
        /// <param name="value"></param>
        public void BindInt(string parName, int value)
        {
            this.LOSqliteParameterBind(parName, value);
        }

        /// <summary>
        /// sqlite binder to bind long value to the prepared statement
        /// </summary>
        /// <param name="parName"></param>
        /// <param name="value"></param>
        public void BindLong(string parName, long value)
        {
            this.LOSqliteParameterBind(parName, value);
        }

        /// <summary>
        /// sqlite binder to bind NULL value to the prepared statement
        /// </summary>
        /// <param name="parName"></param>
        public void BindNull(string parName)
        {
            this.LOSqliteParameterBind(parName, null);
        }

        /// <summary>
        /// sqlite binder to bind string value to the prepared statement
        /// </summary>
        /// <param name="parName"></param>
        /// <param name="value"></param>
        public void BindString(string parName, string value)
        {
            this.LOSqliteParameterBind(parName, value);
        }

        /// <summary>
        /// sqlite binder to bind DateTime value to the prepared statement
        /// </summary>
        /// <param name="parName"></param>
        /// <param name="value"></param>
        public void BindDateTime(string parName, DateTime value)
        {
            // Fixed-width 24-hour text with seconds and no fraction, so stored values sort as text
            // in time order, e.g. 14:05:09.750 is stored as 14:05:09.
            this.BindString(parName, value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Existing bindings are kept; parameters are reused on the next bind.
        /// </summary>
        public void ClearBindings()
        {
        }

        /// <summary>
        /// sqlite command to close the prepared statement
        /// </summary>
        public void Close()
        {
            // After Close, later binds are ignored by the Command check in LOSqliteParameterBind.
            if (this.Command != null)
            {
                this.Command.Dispose();
                this.Command = null;
            }
        }

        /// <summary>
        /// sqlite command to execute a query with no result set
        /// </summary>
        public void ExecuteNonQuery()
        {
            // set transaction context: Microsoft.Data.Sqlite rejects a command whose Transaction
            // is not the connection's current one, both while a transaction is pending and after
            // the one the command was created in has ended (then it must be null).
            this.Command.Transaction = Connection.GetActiveTransaction();
            this.Command.ExecuteNonQuery();
        }

        /// <summary>
        /// execute a query that begins with the insert key word
        /// </summary>
        /// <returns></returns>
        public long ExecuteInsert()
        {
            long rowId = 0;

            // set transaction context (the current one, or none)
            this.Command.Transaction = Connection.GetActiveTransaction();
            // last_insert_rowid is tracked per connection, so it is read on the same Connection
            // right after the insert. Any other insert in between changes it. If no row was
            // inserted, it keeps its earlier value, or 0 if none.
            this.Command.ExecuteNonQuery();
            using (SqliteCommand cmd = Connection.CreateCommand())
            {
                cmd.CommandType = System.Data.CommandType.Text;
                cmd.CommandText = "SELECT last_insert_rowid();";
                rowId = Convert.ToInt64(cmd.ExecuteScalar());
            }
            return rowId;
        }

        #endregion
    }


}
