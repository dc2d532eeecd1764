/*
 * Compiles an insert-or-replace statement for one entity type once, then reuses it: call
 * BindValues with each entity and then ExecuteInsertOrReplace. Clearing bindings first keeps one
 * entity's values from carrying into the next.
 */
using System;

namespace EvviRel.AppBase.Db
{
	public class CompiledInsertOrReplaceStatement : BaseCompiledStatement
	{
		public CompiledInsertOrReplaceStatement(IDatabase db, Type t)
		{
			NativeCs = db.CompileSql(DBUtils.CreateInsertOrReplaceSql(t));
			TableMetadata = EntityTableMetadataCache.Get(t);
		}

		public void BindValues(Object e)
		{
			ClearBindings();
			DBUtils.BindInsertOrReplaceSql(e, NativeCs, TableMetadata);
		}

		public Int64 ExecuteInsertOrReplace()
		{
			if (NativeCs == null)
				throw new InvalidOperationException("CompiledInsertOrReplaceStatement: trying to use null connection; sql compiled against null DB");
			return NativeCs.ExecuteInsert();
		}
	}
}
