using System;
using System.Text.RegularExpressions;
using System.Globalization;

using EvviRel.AppBase.Log;

namespace EvviRel.AppBase.Utilities
{
	public static class DateTimeUtils
	{
		public static string PrettyPrintInterval(DateTime? StartDt, DateTime? EndDt)
		{
			if (!StartDt.HasValue || !EndDt.HasValue)
			{
				return string.Empty;
			}

			return PrettyPrintInterval(StartDt.Value, EndDt.Value);
		}

		public static string PrettyPrintInterval(DateTime StartDt, DateTime EndDt)
		{
			if (StartDt.Date == EndDt.Date)
			{
				return WeekString(StartDt) + ", " + StartDt.ToDate() + ", " + StartDt.ToTime() + " - " + EndDt.ToTime();
			}

			return WeekString(StartDt) + ", " + StartDt.ToDate() + ", " + StartDt.ToTime() + " - " + WeekString(EndDt) + ", " + EndDt.ToDate() + ", " + EndDt.ToTime(); 
		}

		public static string MonthString(this DateTime datetime) {
			switch (datetime.Month) {
				case 1:
					return MApplication.Translate ("January", "Jan.");
				case 2:
					return MApplication.Translate ("February", "Feb.");
				case 3:
					return MApplication.Translate ("March", "Mar.");
				case 4:
					return MApplication.Translate ("April", "Apr.");
				case 5:
					return MApplication.Translate ("May", "May.");
				case 6:
					return MApplication.Translate ("June", "Jun.");
				case 7:
					return MApplication.Translate ("July", "Jul.");
				case 8:
					return MApplication.Translate ("August", "Aug.");
				case 9:
					return MApplication.Translate ("September", "Sep.");
				case 10:
					return MApplication.Translate ("October", "Oct.");
				case 11:
					return MApplication.Translate ("November", "Nov.");
				case 12:
					return MApplication.Translate ("December", "Dec.");
				default:
					return "";
			}
		}

		public static string WeekString(this DateTime dateTIme) {
			switch (dateTIme.DayOfWeek) {
				case DayOfWeek.Monday:
					return MApplication.Translate ("Monday", "mon.");
				case DayOfWeek.Tuesday:
					return MApplication.Translate ("Tuesday", "tue.");
				case DayOfWeek.Wednesday:
					return MApplication.Translate ("Wednesday", "wed.");
				case DayOfWeek.Thursday:
					return MApplication.Translate ("Thursday", "thu.");
				case DayOfWeek.Friday:
					return MApplication.Translate ("Friday", "fri.");
				case DayOfWeek.Saturday:
					return MApplication.Translate ("Saturday", "sat.");
				case DayOfWeek.Sunday:
					return MApplication.Translate ("Sunday", "sun.");
				default:
					return "";
			}
		}

		public static TimeSpan TryParseDDHHmmTimespan(string source)
		{
			TimeSpan ret = default(TimeSpan);
			try
			{
				string[] spl = source.Split(':');
				if (spl.Length == 3)
				{
					// A first field above 23 is read as a total hour count, so "36:15:00" becomes
					// 1 day 12 h 15 min; "hh:mm:ss" parsing below cannot take hours past 23.
					if (Int32.TryParse(spl[0], out int timeSpanDays) && timeSpanDays > 23)
					{
						ret = TimeSpan.FromHours(timeSpanDays);
						// The second and third fields are added as minutes and seconds; a
						// non-numeric value throws here and is logged, and the method then returns
						// zero.
						ret = ret.Add(new TimeSpan(0, Int32.Parse(spl[1]), Int32.Parse(spl[2])));
						return ret;
					}
				}
			}
			catch (Exception e) {
				Logger.error (e);
				return default(TimeSpan);
			}

			// Reached for anything that is not three fields with a first field above 23; bad input
			// gives zero, as above.
			return TimeSpan.TryParseExact(source, "hh\\:mm\\:ss", CultureInfo.InvariantCulture, out ret) ? ret : default(TimeSpan);
		}
			
		public static DateTime ToBeginOfMonth(this DateTime datetime) {
			return new DateTime (datetime.Year, datetime.Month, 1);
		}

		public static DateTime ToEndOfMonth(this DateTime datetime)
		{
			// Returns the first day of the next month, an exclusive upper bound, not the last day.
			DateTime lastDayOfMonth = datetime.ToBeginOfMonth();
			lastDayOfMonth = lastDayOfMonth.AddMonths(1);
			return lastDayOfMonth;
		}

		/// <summary>
		/// Returns datetime for first day of quarter of <see cref="dateTime"/>
		/// </summary>
		/// <param name="dateTime">the input datetime</param>
		public static DateTime ToStartOfQuarter(this DateTime dateTime)
		{
			// Maps months 1-3 to 1, 4-6 to 2 and so on; May gives quarter 2, whose start month is
			// 4.
			int quarterNumber = (dateTime.Month - 1) / 3 + 1;
			return new DateTime(dateTime.Year, (quarterNumber - 1) * 3 + 1, 1);
		}

		/// <summary>
		/// Returns datetime for first day of the quarter following the quarter of <see cref="dateTime"/>
		/// </summary>
		/// <param name="dateTime">the input datetime</param>
		public static DateTime ToEndOfQuarter(this DateTime dateTime)
		{
			return dateTime.ToStartOfQuarter().AddMonths(3);
		}
			
		public static DateTime ToBeginOfYear(this DateTime datetime) {
			return new DateTime (datetime.Year, 1, 1);
		}

		/// <summary>
		/// Like ToEndOfMonth, this returns an exclusive bound: January 1 of the next year.
		/// </summary>
		public static DateTime ToEndOfYear(this DateTime datetime)
		{
			DateTime firstDayOfYear = datetime.ToBeginOfYear();
			firstDayOfYear = firstDayOfYear.AddYears(1);
			return firstDayOfYear;
		}
				
		public static DateTime RoundToPrevHour(this DateTime datetime) {
			DateTime my = new DateTime (datetime.Ticks);
			TimeSpan roundTo = TimeSpan.FromHours (1);
			// The decimal division avoids double rounding on large tick counts; the floor gives
			// the start of the hour, and Kind becomes Unspecified.
			return new DateTime((Convert.ToInt64(Math.Floor((decimal)my.Ticks / roundTo.Ticks)) * roundTo.Ticks));
		}
			
		public static DateTime RoundToNextQuarterHour(this DateTime datetime)
		{
			DateTime my = new DateTime (datetime.Ticks);
			TimeSpan roundTo = TimeSpan.FromMinutes (15);
			// Ceiling leaves a value already on a quarter hour unchanged, so 10:15 stays 10:15 and
			// 10:16 becomes 10:30.
			return new DateTime ((Convert.ToInt64 (Math.Ceiling ((decimal)my.Ticks / roundTo.Ticks)) * roundTo.Ticks));
		}

		public static DateTime RoundToNextHour(this DateTime datetime)
		{
			DateTime my = new DateTime(datetime.Ticks);
			TimeSpan roundTo = TimeSpan.FromHours(1);
			return new DateTime((Convert.ToInt64(Math.Ceiling((decimal)my.Ticks / roundTo.Ticks)) * roundTo.Ticks));
		}

		public static DateTime RoundToEndOfDay(this DateTime datetime)
		{
			return datetime.RoundToBeginOfDay().AddDays(1);
		}

		public static DateTime RoundToBeginOfDay(this DateTime datetime)
		{
			DateTime my = new DateTime(datetime.Ticks);
			TimeSpan roundTo = TimeSpan.FromDays(1);
			// Same as .Date, except that Kind is dropped.
			return new DateTime((Convert.ToInt64(Math.Floor((decimal)my.Ticks / roundTo.Ticks)) * roundTo.Ticks));
		}

		/// <summary>
		/// Returns new DateTime that has the same details as "dt", but that has a tick value rounded up to the next "d"
		/// </summary>
		/// <remarks>If passed DateTime is already exactly at the rounding value, it's returned unchanged</remarks>
		public static DateTime RoundUp(DateTime dt, TimeSpan d)
		{
			// d must be non-zero, or the modulo throws DivideByZeroException.
			var excessTicks = dt.Ticks % d.Ticks;
			// An aligned value gets nothing added, so 10:00 stays 10:00 rather than moving to the
			// next step.
			var add = excessTicks == 0 ? 0 : (d.Ticks - excessTicks);
			return new DateTime(dt.Ticks + add, dt.Kind);
		}

		/// <summary>
		/// Returns new DateTime that has the same details as "dt", but that has a tick value rounded down to the previous "d"
		/// </summary>
		/// <remarks>If passed DateTime is already exactly at the rounding value, it's returned unchanged</remarks>
		public static DateTime RoundDown(DateTime dt, TimeSpan d)
		{
			var excessTicks = dt.Ticks % d.Ticks;
			return new DateTime(dt.Ticks - excessTicks, dt.Kind);
		}

		/// <summary>
		/// Returns the first day of the month of <see cref="datetime"/>
		/// </summary>
		public static DateTime FirstDayOfMonth(this DateTime datetime)
		{
			return datetime.AddDays(1 - datetime.Day);
		}

		/// <summary>
		/// Returns <see cref="date"/> without seconds and milliseconds
		/// </summary>
		/// <param name="date">the date</param>
		public static DateTime TrimToMinutes(this DateTime date)
		{
			return new DateTime(date.Ticks - (date.Ticks % TimeSpan.TicksPerMinute));
		}

		public static DateTime StartOfWeek(this DateTime dt, DayOfWeek startOfWeek)
		{
			// Relies on DayOfWeek running 0 (Sunday) to 6; adding 7 wraps a negative gap, so a
			// Sunday with a Monday start goes back 6 days.
			int diff = (dt.DayOfWeek - startOfWeek);
			if (diff < 0)
			{
				diff += 7;
			}
			return dt.AddDays(-1 * diff).Date;
		}

		public static DateTime EndOfWeek(this DateTime dt, DayOfWeek startOfWeek)
		{
			DateTime endOfWeek = dt.StartOfWeek(startOfWeek);
			// The exclusive end: the start of the following week.
			endOfWeek = endOfWeek.AddDays(7);
			return endOfWeek.Date;
		}

		public static DateTime Min(DateTime a, DateTime b)
		{
			return a < b ? a : b;
		}

		public static DateTime Max(DateTime a, DateTime b)
		{
			return a > b ? a : b;
		}

		/// <summary>
		/// Marshals dt to string for using with server.
		/// </summary>
		/// <returns>Empty string if <see cref="dt"/> is empty, otherwise: a string in the format "dd.MM.yyyy, HH:mm"</returns>
		/// <param name="dt">the datetime</param>
		public static string ToDateTime(this DateTime dt)
		{
			// Ticks of zero (default DateTime) stands for "no date" and gives an empty string.
			if (dt.Ticks == 0)
				return "";
			return dt.ToDateTime(", ");
		}

		public static string ToServerDateTime(this DateTime dt)
		{
			if(dt.Ticks == 0)
				return "";
			return dt.ToDateTime(", ");
		}

		public static DateTime? FromServerDateTime(string value) {
			return FromDateTimeString(value, ", ");
		}

		public static string TimeZoneFromServerDateTime(string value) {
			if (value == null)
				return null;
			string ret = "GMT";
			// A "Z" suffix is UTC; a trailing ±hh:mm is copied as it is; otherwise the string is
			// parsed and the local offset is used.
			if (value.EndsWith("Z"))
				ret += "+00:00";
			else if (Regex.Match(value, @".*([-+])(\d\d):(\d\d)").Success)
				ret += value.Substring(value.Length - 6);
			else 
				ret += FromServerDateTime(value)?.ToString("zzz");
			return ret;
		}

		public static string ToDate(this DateTime dt) {
			if (dt.Ticks == 0)
				return "";
			return dt.ToString (FlowsAsUtils.DateFormat, DateTimeFormatInfo.InvariantInfo);
		}

		public static string ToTime(this DateTime dt) {
			return dt.ToString ("HH:mm", DateTimeFormatInfo.InvariantInfo);
		}

		public static string ToTime(this TimeSpan ts)
		{
			return ts.ToString(@"h\:mm", DateTimeFormatInfo.InvariantInfo);
		}

		public static string ToDateTimeWithSeconds (this DateTime dt, string separator = ", ")
		{
			return dt.ToDate() + separator + dt.ToString ("HH:mm:ss", DateTimeFormatInfo.InvariantInfo);
		}

		public static string ToDateTime (this DateTime dt, string separator)
		{
			if (separator != null)
			{
				return dt.ToString(FlowsAsUtils.DateFormat + separator + "HH:mm", CultureInfo.InvariantCulture);
			}
			// With a null separator, the ", " overload is called, which gives the same output as
			// passing ", ".
			return ToDateTime (dt, ", ");
		}

		public static DateTime? FromDateTimeString (string input) {
			return DateTimeUtils.FromDateTimeString (input, ", ");
		}

		public static DateTime? FromDateTimeString (string input, string separator)
		{
			if (string.IsNullOrWhiteSpace (input))
				return null;

			string fmt = FlowsAsUtils.DateFormat + separator + "HH:mm";
			// A longer input than the minute format is taken to carry seconds, for example "…,
			// 14:30:15" against "…, HH:mm".
			if (fmt.Length < input.Length)
				fmt += ":ss";
			return DateTime.ParseExact (input, fmt, DateTimeFormatInfo.InvariantInfo);
		}

		public static DateTime? FromDateString (string input)
		{
			if (string.IsNullOrWhiteSpace (input))
				return null;

			string fmt = FlowsAsUtils.DateFormat;
			return DateTime.ParseExact (input, fmt, DateTimeFormatInfo.InvariantInfo);
		}

		public static string ToMonthYear(this DateTime dt, string separator) {
			if (separator != null) {
				return dt.ToString ("MMM" + separator + "yyyy");
			}
			// A null separator falls back to the full date and time string, not month and year.
			return ToDateTime (dt, ", ");
		}

		public static string ToTimeSpanString (this TimeSpan span)
		{
			// Whole hours can go past 24, so 26.5 h gives "26:30"; for negative spans the floor
			// and the minutes use different signs.
			return string.Format ("{0:00}:{1:00}", (int)Math.Floor(span.TotalHours), span.Minutes);
		}

		public static string ToTimeSpanStringDesc (this TimeSpan span)
		{
			string ret = "";
			// Builds text such as "2 Std. 5 Min."; seconds are ignored, and a zero or negative
			// span gives "0 Std.".
			if ((int)Math.Floor(span.TotalHours) > 0)
			{
				ret += string.Format("{0} Std.", (int)Math.Floor(span.TotalHours));
			}

			if (span.Minutes > 0)
			{
				if (ret != "")
				{
					ret += " ";
				}
				ret += string.Format("{0} Min.", span.Minutes);
			}

			if (string.IsNullOrEmpty(ret))
			{
				ret = "0 Std.";
			}
			return ret;
		}

		public static string ToTimeIntervall (this DateTime date1, DateTime date2, string separator)
		{
			// An end at exact midnight is shown as a date, because the interval runs into the next
			// day.
			if (date2.Hour == 0 && date2.Minute == 0)
			{
				// The end date always uses "dd.MM.yyyy" and the current culture, not
				// FlowsAsUtils.DateFormat.
				return date1.ToString ("HH:mm") + separator + date2.ToString ("dd.MM.yyyy");
			}
			return date1.ToString ("HH:mm") + separator + date2.ToString ("HH:mm");
		}

		public static string ToTimeIntervallPadded(this int minutes)
		{
			// The "hh" format holds only the hour part of the time, so 1500 minutes shows "01:00"
			// and the day is lost.
			return TimeSpan.FromMinutes(minutes).ToString(@"hh\:mm");
		}

		public static string ToTimeIntervall (this int minutes)
		{
			TimeSpan ts = TimeSpan.FromMinutes(minutes);
			// Total hours are not capped, so 1500 minutes gives "25:00".
			return string.Format("{0:00}:{1:00}", Math.Floor(ts.TotalHours), ts.Minutes);
		}

		public static string ToDateTimeIntervall (DateTime date1, DateTime date2, string separator)
		{
			// If one end is unset, only the other end's date is shown, without a time.
			if (date1.Ticks == 0)
				return ToDate (date2);
			if (date2.Ticks == 0)
				return ToDate (date1);
			return ToDateTime (date1) + separator + ToDateTime (date2);
		}

		public static string ToDateInterval (DateTime date1, DateTime date2, string separator)
		{
			return ToDate (date1) + separator + ToDate (date2);
		}

		/// <summary>
		/// Tests if two datetime intervals intersect
		/// </summary>
		/// <returns><c>true</c>, if interval overlaps was intersected, <c>false</c> otherwise.</returns>
		/// <param name="intervalStart">start date of container interval</param>
		/// <param name="intervalEnd">end date of container interval</param>
		/// <param name="valStart">start date of interval that is checked for intersection</param>
		/// <param name="valEnd">end date of interval that is checked for intersection</param>
		public static bool Overlap (DateTime intervalStart, DateTime intervalEnd, DateTime valStart, DateTime valEnd)
		{
			// An unset end (MinValue) turns the value into a single point at valStart.
			if (valEnd == DateTime.MinValue)
				valEnd = valStart;
			if (valStart == valEnd) 
			{
				// A point interval counts as inside when intervalStart <= point < intervalEnd, so
				// the end bound is exclusive.
				return valStart >= intervalStart && valEnd < intervalEnd;
			}
			long start = intervalStart.Ticks;
			long realstart = valStart.Ticks;
			long commonstart = start > realstart ? start : realstart;

			start = valEnd.Ticks;
			long end = intervalEnd.Ticks;
			long commonend = end < start ? end : start;

			// The overlap must have positive length; intervals that only touch, such as
			// 10:00-11:00 and 11:00-12:00, do not overlap.
			return commonend - commonstart > 0;
		}

		private static long RoundDownJavaMillis(double a, int b)
		{
			// Integer truncation drops the sub-second part, so 1500.7 ms becomes 1000; negative
			// values truncate toward zero, not down.
			return (long)(a / b) * b;
		}

		/// <summary>
		/// Converts DateTime to JavaMillis
		/// </summary>
		/// <returns>DateTime as JavaMillis</returns>
		/// <param name="dt">the DateTime</param>
		public static long ToJavaMillis(this DateTime dt)
		{
			// Only whole seconds survive, so a round trip through FromJavaMillis loses
			// milliseconds.
			return RoundDownJavaMillis((dt.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds, 1000);
		}

		/// <summary>
		/// Converts JavaMillis to DateTime
		/// </summary>
		/// <param name="millis">JavaMillis</param>
		/// <returns>JavaMillis as DateTime</returns>
		public static DateTime FromJavaMillis(long millis)
		{
			TimeSpan ts = TimeSpan.FromMilliseconds(RoundDownJavaMillis(millis, 1000));
			// The epoch is built with Kind Unspecified, which ToLocalTime treats as UTC, so the
			// result is local time.
			return (new DateTime(1970, 1, 1, 0, 0, 0) + ts).ToLocalTime();
		}

		/// <summary>
		/// Determines whether the specified <see cref="dt"/> is null or empty.
		/// </summary>
		/// <returns><c>true</c> if the specified dt is null or empty; otherwise, <c>false</c>.</returns>
		/// <param name="dt">Date</param>
		public static bool IsNullOrEmpty (DateTime? dt)
		{
			if (dt != null) {
				// Ticks can never be negative in a DateTime, so "<= 0" only matches the default
				// value.
				return dt.Value.Ticks <= 0;
			}
			return true;
		}

		/// <summary>
		/// Determines whether this <see cref="dt"/> is empty.
		/// </summary>
		/// <returns><c>true</c> if this instance is empty; otherwise, <c>false</c>.</returns>
		public static bool IsEmpty (this DateTime dt)
		{
			return dt.Ticks <= 0;
		}

		/// <summary>
		/// Determines whether this DateTime before the specified DateTime.
		/// </summary>
		/// <param name="other">the datetime to compare with.</param>
		public static bool Before(this DateTime dt, DateTime other) {
			return dt.Ticks < other.Ticks;
		}

		/// <summary>
		/// Determines whether this DateTime after the specified DateTime.
		/// </summary>
		/// <param name="other">the datetime to compare with.</param>
		public static bool After(this DateTime dt, DateTime other) {
			return dt.Ticks > other.Ticks;
		}

		public static string ToOldMotDateTime(this DateTime dt)
		{
			string hour, minute;
			if (dt.Hour < 10)
				hour = "0" + dt.Hour.ToString();
			else
				hour = dt.Hour.ToString();
			string midsplit = ":";
			if (dt.Minute < 10)
				minute = "0" + dt.Minute.ToString();
			else
				minute = dt.Minute.ToString();
			var timeString = hour + midsplit + minute;
			return dt.ToString(FlowsAsUtils.DateFormat, DateTimeFormatInfo.InvariantInfo) + ", " + timeString;
		}

		public static string ToOldMotDateTimeServer(this DateTime dt) {
			string hour, minute;
			if (dt.Hour < 10)
				hour = "0" + dt.Hour.ToString();
			else
				hour = dt.Hour.ToString();
			string midsplit = ":";
			if (dt.Minute < 10)
				minute = "0" + dt.Minute.ToString();
			else
				minute = dt.Minute.ToString();
			var timeString = hour + midsplit + minute;
			return dt.ToString ("yyyy-MM", DateTimeFormatInfo.InvariantInfo) + ", " + timeString;
		}

		public static string ToFullTime(this DateTime dt) {
			string year, month, hour, minutes, seconds;

			year = dt.Year.ToString();
			if (dt.Month < 10)
				month = "0" + dt.Month.ToString();
			else
				month = dt.Month.ToString();
			if (dt.Hour < 10)
				hour = "0" + dt.Hour.ToString();
			else
				hour = dt.Hour.ToString();
			if (dt.Minute < 10)
				minutes = "0" + dt.Minute.ToString();
			else
				minutes = dt.Minute.ToString();
			if (dt.Second < 10)
				seconds = "0" + dt.Second.ToString();
			else
				seconds = dt.Second.ToString();
			var fullTime = hour + minutes + seconds;
			return  year + month + dt.Day.ToString("00", CultureInfo.InvariantCulture) + fullTime;
		}
			
		/// <summary>
		/// Returns the time zone offset in minutes, with either the time zone from dt or the time zone from current system.
		/// </summary>
		/// <param name="dt">the datetime to get time zone from. default is now</param>
		/// <returns>time zone offset in minutes</returns>
		public static int GetTimeZoneOffset(DateTime? dt = null) {
			if (dt == null)
				dt = DateTime.Now;
			// Kind Utc gives an offset of 0; Local and Unspecified use the local zone's offset on
			// that date.
			return (int) new DateTimeOffset(dt.Value).Offset.TotalMinutes;
		}

		public static int GetMinutesForOffset(string offset) {
			if (offset.StartsWith("GMT", StringComparison.CurrentCultureIgnoreCase))
				offset = offset.Substring(3);
			// Expects a signed "hh:mm" offset after an optional GMT prefix.
			return (int) DateTimeOffset.ParseExact(offset, "zzz", CultureInfo.InvariantCulture).Offset.TotalMinutes;
		}

		/// <summary>
		/// Returns the time zone
		/// </summary>
		/// <param name="dt">the datetime to get the time zone from. default is now</param>
		/// <returns>the time zone, for example: "GMT-05:00" or "GMT+02:00"</returns>
		public static string GetTimeZone(DateTime? dt = null) {
			if (dt == null)
				dt = DateTime.Now;
			return GetTimeZoneFromMinutes(GetTimeZoneOffset(dt));
		}

		public static string GetTimeZoneFromMinutes(int minutes) {
			string offset = "GMT";
			if (minutes < 0) {
				offset += "-";
			} else {
				offset += "+";
			}
			minutes = Math.Abs(minutes);
			// Builds text such as "GMT+05:30" from 330, or "GMT-03:00" from -180.
			offset += "" + (minutes / 60).ToString().PadLeft(2, '0');
			offset += ":";
			offset += "" + (minutes % 60).ToString().PadLeft(2, '0');
			return offset;
		}

		/// <summary>
		/// Creates a new DateTimeOffset with this DateTimeOffset's date and time and a given offset.
		/// </summary>
		/// <param name="dt">the DateTime for the date and time</param>
		/// <param name="offset">the offset, for example: "GMT-05:00" or "GMT+02:00"</param>
		public static DateTime SetOffset(this DateTime dt, string offset) {
			if (string.IsNullOrEmpty(offset))
				return dt;
			var format = @"yyyy'-'MM'-'dd'T'HH':'mm':'ss";
			// The offset text is appended after the seconds, and parsing converts the time to
			// local time, so the wall clock changes unless the offset matches the local one.
			return DateTime.ParseExact(dt.ToString(format, CultureInfo.InvariantCulture) + offset,
				format + "zzz",
				CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Creates a new DateTimeOffset with this DateTimeOffset's date and time and a given time zone.
		/// </summary>
		/// <param name="dt">the DateTime for the date and time</param>
		/// <param name="timeZone">the time zone, for example: "GMT-05:00" or "GMT+02:00"</param>
		public static DateTime SetTimeZone(this DateTime dt, string timeZone) {
			if (string.IsNullOrEmpty(timeZone)) {
				Logger.info("Cannot set time zone, given time zone is null or empty: {0}", timeZone);
				return dt;
			}
			// cut "GMT" away
			if (timeZone.StartsWith("GMT"))
				timeZone = timeZone.Substring(timeZone.IndexOf("GMT") + 3);
			return dt.SetOffset(timeZone);
		}

		/// <summary>
		/// Returns this DateTime moved from the local time zone to a given time zone.
		/// </summary>
		/// <param name="dt">the DateTime for the date and time</param>
		/// <param name="timeZone">the time zone to move the date and time to, for example: "GMT-05:00" or "GMT+02:00"</param>
		public static DateTime MoveToTimeZone(this DateTime dt, string timeZone) {
			if (string.IsNullOrEmpty(timeZone))
			{
				return dt;
			}

			// cut "GMT" away
			var foreignTimeZone = timeZone;
			if (foreignTimeZone.StartsWith("GMT"))
			{
				foreignTimeZone = foreignTimeZone.Substring(foreignTimeZone.IndexOf("GMT", StringComparison.Ordinal) + 3);
			}
			
			var localTimeZone = GetTimeZoneOffset(dt);
			var foreignTimeZoneOffset = DateTimeUtils.GetMinutesForOffset(foreignTimeZone);
			// Moves the wall-clock time by the difference; a local +60 and a target of +120 adds
			// 60 minutes. Kind is left as it was.
			return dt.AddMinutes(foreignTimeZoneOffset - localTimeZone);
		}
	}
}
