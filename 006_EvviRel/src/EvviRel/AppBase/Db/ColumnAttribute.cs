using System;

namespace EvviRel.AppBase.Db
{
	/// <summary>
	/// Maps the property to the column ColumnName instead of its lowercased name; SQLType and
	/// Nullable, when given, replace the ones derived from the property type.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
	public class ColumnAttribute : Attribute
	{
		public ColumnAttribute(string columnName)
		{
			ColumnName = columnName;
		}

		public string ColumnName { get; private set; }

		public string SQLType { get; set; }

		public bool Nullable { get; set; }
	}
}
