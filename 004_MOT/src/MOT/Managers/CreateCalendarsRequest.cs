/*
 * Carries the settings for one calendar-creation command as plain settable properties: an
 * activity, billing and description, a date range, start and end clock times, recurrence and
 * weekday options.
 */
using System;

namespace MOT.Managers
{
	/// <summary>
	/// Calendar manager request (command).
	/// </summary>
	public class CreateCalendarsRequest
	{
		public String CalendarActivityName { get; set; }
		public int CalendarActivityId { get; set; }
		public String BillingType { get; set; }
		public String Description { get; set; }
		public DateTime Start { get; set; }
		public DateTime End { get; set; }
		/// <summary>
		/// The time of day is held as separate hour and minute integers next to the Start and End
		/// dates; nothing here checks ranges or consistency.
		/// </summary>
		public int StartHour { get; set; }
		public int StartMinute { get; set; }
		public int EndHour { get; set; }
		public int EndMinute { get; set; }
		public int Pattern { get; set; }
		public int NumDays { get; set; }
		public bool OnlyWorkingDays	{ get; set; }
		public bool Monday { get; set; }
		public bool Tuesday { get; set; }
		public bool Wednesday { get; set; }
		public bool Thursday { get; set; }
		public bool Friday { get; set; }
		public bool Saturday { get; set; }
		public bool Sunday { get; set; }
		public int MonthType { get; set; }
		public int MonthDay { get; set; }
	}
}
