/*
 * Exception whose message reports that a traced operation took too long.
 */
using System;

namespace EvviRel.AppBase.Db
{
	public class DBMonitorTraceException : Exception
	{
		public DBMonitorTraceException():
			base("operation between trace start and stop too long")
		{
		}
	}
}
