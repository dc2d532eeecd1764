using System;

namespace EvviRel.AppBase.Db
{
	/// <summary>
	/// The property's column is declared as a large (blob) column.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
	public class ClobSerializedAttribute : Attribute
	{
	}
}
