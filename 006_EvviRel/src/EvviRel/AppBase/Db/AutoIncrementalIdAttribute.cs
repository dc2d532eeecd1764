using System;

namespace EvviRel.AppBase.Db
{
	/// <summary>
	/// Tells whether the database assigns the id of a storage class (true, the default) or the
	/// caller sets it before the insert (false).
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
	public class AutoIncrementalIdAttribute : Attribute
	{
		public AutoIncrementalIdAttribute(bool autoinc = true)
		{
			Autoinc = autoinc;
		}

		public bool Autoinc { get; private set; }
	}
}
