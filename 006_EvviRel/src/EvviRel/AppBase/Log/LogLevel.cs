namespace EvviRel.AppBase.Log
{
	/// <summary>
	/// Values rise in steps of ten, so levels can be compared by number: a Warn (20) threshold
	/// passes Warn and Error (30) and drops Info (10).
	/// </summary>
	public enum LogLevel
	{
		/**
        * The <code>ALL</code> has the lowest possible rank and is intended
        * to turn on all logging. */
		All = 0,

		/** <code>TRACE</code> writes everything, like <code>ALL</code>; set while trace files are sent. */
		TRACE = All,

		/** The <code>INFO</code> level designates informational messages. */
		Info = 10,

		/** The <code>WARN</code> level designates potentially harmful
        situations. */
		Warn = 20,

		/** The <code>ERROR</code> level designates error events that
        might still allow the application to continue running. */
		Error = 30,

		/**
        * The <code>OFF</code> has the highest possible rank and is intended to turn
        * off logging. */
		Off = 40,
	}
}
