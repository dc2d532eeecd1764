using System;

namespace EvviRel.AppBase.Db
{
	/// <summary>
	/// Puts the column into the index Name. Columns of one index are ordered by Order, so
	/// Name = "LovGroup_Key" on two properties with Order 1 and 2 makes one composite index.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = true, Inherited = true)]
	public class IndexedAttribute : Attribute
	{
		public string Name { get; set; }

		public int Order { get; set; }
	}
}
