/*
 * Compiles an insert for one entity type, optionally ignoring conflicts, and reuses it by binding
 * each entity and then calling ExecuteInsert. Binding receives the whole statement, not only the
 * native one.
 */
using System;

namespace EvviRel.AppBase.Db
{
	public class CompiledInsertStatement : BaseCompiledStatement
	{
		public CompiledInsertStatement(IDatabase db, Type t, bool onConflictIgnore = false)
		{
			NativeCs = db.CompileSql(DBUtils.CreateInsertSql(t, onConflictIgnore));
			TableMetadata = EntityTableMetadataCache.Get(t);
		}

		public void BindValues(Object e)
		{
			DBUtils.BindInsertSql(e, this);
		}

		public Int64 ExecuteInsert()
		{
			if (NativeCs == null)
				throw new InvalidOperationException("CompiledInsertStatement: trying to use null connection; sql compiled against null DB");
			return NativeCs.ExecuteInsert();
		}
	}
}
