using System;

namespace EvviRel.AppBase.Db
{
	/// <summary>
	/// The column refers to referencedPropertyName of the table referencedTableName. When
	/// childPropertyName names a property of the class, a read fills that property with the
	/// referenced row taken from the same (joined) result.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
	public class ForeignKeyAttribute : Attribute
	{
		public ForeignKeyAttribute(string referencedTableName, string referencedPropertyName, string childPropertyName = null, bool deleteCascade = true)
		{
			ReferencedTableName = referencedTableName;
			ReferencedField = referencedPropertyName;
			StoragePropertyName = childPropertyName;
			DeleteCascade = deleteCascade;
		}

		public string ReferencedTableName { get; private set; }

		public string ReferencedField { get; private set; }

		public string StoragePropertyName { get; private set; }

		public bool DeleteCascade { get; private set; }
	}
}
