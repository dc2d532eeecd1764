/*
 * Subclasses the SQLite connection so that callers can read the transaction currently set on it.
 */
using Microsoft.Data.Sqlite;

namespace EvviRel.IOS.Database
{
    public class LOSqliteConnection : SqliteConnection
    {
        public LOSqliteConnection(string connectionString) : base(connectionString)
        {
        }

        public SqliteTransaction GetActiveTransaction()
        {
            return Transaction;
        }
    }
}
