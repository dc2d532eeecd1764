using System;
using System.Collections.Generic;
using System.Linq;

namespace EvviRel.AppBase.Db
{
	/// <summary>
	/// What the database layer knows of one storage class: its table (TableNameAttribute), whether
	/// the database assigns its id (AutoIncrementalIdAttribute) and one ColumnMapping per property,
	/// base class properties first. The id is the column named "id". DB-transient properties are
	/// kept apart in TransientColumnMapping: they are never written, only read back.
	/// </summary>
	public class EntityTableMetadata
	{
		public EntityTableMetadata(Type entityType)
		{
			EntityType = entityType;
			// Both are needed before the columns are mapped: ColumnMapping builds its extended
			// names from TableName.
			TableName = DBUtils.EntityTableName(entityType);
			AutoincrementalId = DBUtils.EntityAutoIncId(entityType);

			ColumnMapping = new List<ColumnMapping>();
			TransientColumnMapping = new List<ColumnMapping>();
			DBUtils.Col2PropMapping(this, entityType, ColumnMapping, TransientColumnMapping);
			IdMapping = ColumnMapping.FirstOrDefault(c => c.IsId());
		}

		public Type EntityType { get; private set; }

		public string TableName { get; private set; }

		public bool AutoincrementalId { get; private set; }

		public List<ColumnMapping> ColumnMapping { get; private set; }

		public List<ColumnMapping> TransientColumnMapping { get; private set; }

		public ColumnMapping IdMapping { get; private set; }

		public long GetId(object entity)
		{
			var value = RequireId().ClassProp.GetValue(entity, null);
			return value == null ? 0 : Convert.ToInt64(value);
		}

		public void SetId(object entity, long id)
		{
			var prop = RequireId().ClassProp;
			var type = Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType;
			prop.SetValue(entity, Convert.ChangeType(id, type), null);
		}

		private ColumnMapping RequireId()
		{
			if (IdMapping == null)
				throw new DatabaseException($"{EntityType.FullName} has no id column");
			return IdMapping;
		}

		/// <summary>
		/// The CREATE TABLE statement for this class, followed by one CREATE INDEX per index
		/// name of its IndexedAttributes. The id column is the INTEGER PRIMARY KEY (so it is the
		/// row id that an insert reports), AUTOINCREMENT when the database assigns it.
		/// </summary>
		public string CreateTableSql()
		{
			if (TableName == null)
				throw new DatabaseException($"Missing table name for entity {EntityType.FullName}");

			var columns = ColumnMapping.Select(c => c.IsId()
				? c.ColumnName + " INTEGER PRIMARY KEY" + (AutoincrementalId ? " AUTOINCREMENT" : "")
				: (c.ColumnName + " " + c.SQLType).TrimEnd());
			var sql = "CREATE TABLE " + TableName + " (" + string.Join(", ", columns) + ");";

			// An index lives in the schema of its table and names the table without the schema,
			// e.g. "CREATE INDEX lovdb.LovGroup_Key ON tblovgroup (mastertype, grouptype)".
			var pos = TableName.LastIndexOf('.');
			var schema = pos > 0 ? TableName.Substring(0, pos + 1) : "";
			var table = TableName.Substring(pos + 1);
			var indices = ColumnMapping
				.SelectMany(c => c.Indices.Select(i => new { Index = i, Column = c.ColumnName }))
				.GroupBy(x => x.Index.Name ?? (table + "_" + x.Column));
			foreach (var index in indices)
			{
				sql += " CREATE INDEX IF NOT EXISTS " + schema + index.Key + " ON " + table
					+ " (" + string.Join(", ", index.OrderBy(x => x.Index.Order).Select(x => x.Column)) + ");";
			}
			return sql;
		}
	}
}
