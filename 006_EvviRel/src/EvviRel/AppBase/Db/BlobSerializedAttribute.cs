using System;

namespace EvviRel.AppBase.Db
{
	/// <summary>
	/// The property is stored binary-serialized in a blob column. Protected marks a value that is
	/// kept protected in that blob.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
	public class BlobSerializedAttribute : Attribute
	{
		public bool Protected { get; set; }
	}
}
