using System.Threading;

namespace EvviRel.AppBase.Db
{
	/// <summary>
	/// One connection to a database, made by the platform (IPlatform.CreateDatabase). Transactions
	/// nest: only the outermost start and commit reach the database. AssignedThread is the thread
	/// the DatabasePool has given this connection to, null while it is free.
	/// </summary>
	public abstract class IDatabase
	{
		public Thread AssignedThread { get; set; }

		public abstract bool InTransaction();

		public abstract void StartTransaction();

		public abstract void CommitTransaction();

		public abstract void RollbackTransaction();

		/// <summary>
		/// Runs a statement without result; false when it failed.
		/// </summary>
		public abstract bool ExecSql(string sql);

		/// <summary>
		/// Runs a query; the caller closes the cursor.
		/// </summary>
		public abstract IMCursor ExecuteQuery(string sql);

		public abstract IMCompiledStatement CompileSql(string query);

		public abstract void Close();
	}
}
