namespace EvviRel.AppBase.Db
{
	/// <summary>
	/// Schema of the framework's own tables.
	/// </summary>
	public static class app_schema
	{
		/// <summary>
		/// type_namespace maps a stored type name to its namespace.
		/// </summary>
		public const string CreateTypeNamespaceTableSql =
			"create table type_namespace (id integer primary key autoincrement, typename text not null, namespace text, unique(typename))";
	}
}
