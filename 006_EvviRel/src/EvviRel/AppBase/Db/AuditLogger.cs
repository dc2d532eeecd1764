using EvviRel.AppBase.Log;

namespace EvviRel.AppBase.Db
{
	/// <summary>
	/// Writes the transaction steps of the Database to the log, with the thread that owns the
	/// connection, so a hanging or failing transaction can be followed there.
	/// </summary>
	public class AuditLogger
	{
		public void auditBeginTransaction(IDatabase db)
		{
			Logger.info("DB begin transaction " + Describe(db));
		}

		public void auditEndTransaction(IDatabase db)
		{
			Logger.info("DB commit transaction " + Describe(db));
		}

		public void auditRollbackTransaction(IDatabase db)
		{
			Logger.warn("DB rollback transaction " + Describe(db));
		}

		/// <summary>
		/// A busy or locked database; the pool is cleared after this.
		/// </summary>
		public void auditBadError(IDatabase db, string message)
		{
			Logger.error("DB busy or locked " + Describe(db) + (message == null ? "" : ": " + message));
		}

		private static string Describe(IDatabase db)
		{
			if (db == null) return "";
			var thread = db.AssignedThread;
			return "(" + db.GetHashCode() + (thread == null ? "" : ", thread " + thread.ManagedThreadId) + ")";
		}
	}
}
