using System;

namespace EvviRel.AppBase.Db
{
	/// <summary>
	/// Names the table that holds the rows of a storage class, e.g. "tbdelivery", or
	/// "matmastdb.tbmaterialmaster" for a table of an attached database.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
	public class TableNameAttribute : Attribute
	{
		public TableNameAttribute(string tableName)
		{
			TableName = tableName;
		}

		public string TableName { get; private set; }
	}
}
