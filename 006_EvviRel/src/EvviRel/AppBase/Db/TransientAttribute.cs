using System;

namespace EvviRel.AppBase.Db
{
	/// <summary>
	/// Marks a property that is not stored. CommTransient keeps it out of the messages sent to the
	/// server, DBTransient out of the database columns written; both are true by default, so a bare
	/// [Transient] means neither. DBUtils reads a DB-transient property back when a query returns it.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
	public class TransientAttribute : Attribute
	{
		public bool CommTransient { get; set; } = true;

		public bool DBTransient { get; set; } = true;
	}
}
