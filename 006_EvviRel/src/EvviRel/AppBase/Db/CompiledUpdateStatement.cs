/*
 * Compiles an update statement once per entity type, and then clears bindings and binds each
 * entity's values before use.
 */
using System;

namespace EvviRel.AppBase.Db
{
	public class CompiledUpdateStatement : BaseCompiledStatement
	{
		public CompiledUpdateStatement(IDatabase db, Type t)
		{
			NativeCs = db.CompileSql(DBUtils.CreateUpdateSql(t));
			TableMetadata = EntityTableMetadataCache.Get(t);
		}
		public void BindValues(Object e)
		{
			ClearBindings();
			DBUtils.BindUpdateSql(e, this);
		}
	}
}
