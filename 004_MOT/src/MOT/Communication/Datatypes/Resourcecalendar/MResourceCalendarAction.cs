/*
 * Describes an action on resource calendars. It holds an int action code with named constants
 * START to TRIP_ENDED, two calendar ids, an optional position, reason code, timestamp and time
 * zone offset, a notice, suspend minutes, a list of reports and two flags. Each setter stores its
 * value through SetProperty under a literal property name.
 */
using System;
using System.Collections.Generic;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Resourcecalendar
{
	public class MResourceCalendarAction : BindableBase, IBean
	{
		#region IBean Member

		public virtual string getJavaEntityClassName()
		{
			return "ch.evvirel.mlogistics.monomot.comm.datatypes.resourcecalendar.MResourceCalendarAction";
		}
		/// <summary>
		/// The constants run from 10 to 60 in steps of 10. Because they are const, their values are
		/// copied into calling code at compile time, so changing one needs the callers rebuilt.
		/// </summary>
		public const int START = 10;
		public const int END = 20;
		public const int SUSPEND = 30;
		public const int RESUME = 40;
		public const int CHANGE = 50;
		public const int TRIP_ENDED = 60;
		#endregion IBean Member

		#region Public properties

		/// <summary>
		/// Action accepts any int; the setter does not check it against the constants above.
		/// </summary>
		private int _Action;
		public int Action
		{
			get
			{
				return _Action;
			}
			set
			{
				SetProperty(ref _Action, value, "Action");
			}
		}
		
		private string _Notice;
		public string Notice
		{
			get
			{
				return _Notice;
			}
			set
			{
				SetProperty(ref _Notice, value, "Notice");
			}
		}
		
		private MGeoPosition _Position;
		public MGeoPosition Position
		{
			get
			{
				return _Position;
			}
			set
			{
				SetProperty(ref _Position, value, "Position");
			}
		}
		
		private int? _ReasonCode;
		public int? ReasonCode
		{
			get
			{
				return _ReasonCode;
			}
			set
			{
				SetProperty(ref _ReasonCode, value, "ReasonCode");
			}
		}
		
		/// <summary>
		/// Reports uses the fully qualified MOT.Communication.Datatypes.Report.MReport type and
		/// stays null until a list is assigned.
		/// </summary>
		private List<MOT.Communication.Datatypes.Report.MReport> _Reports;
		public List<MOT.Communication.Datatypes.Report.MReport> Reports
		{
			get
			{
				return _Reports;
			}
			set
			{
				SetProperty(ref _Reports, value, "Reports");
			}
		}
		
		/// <summary>
		/// ResourceCalendarId1 and ResourceCalendarId2 are plain ints, so an unused one reads 0
		/// rather than null.
		/// </summary>
		private int _ResourceCalendarId1;
		public int ResourceCalendarId1
		{
			get
			{
				return _ResourceCalendarId1;
			}
			set
			{
				SetProperty(ref _ResourceCalendarId1, value, "ResourceCalendarId1");
			}
		}
		
		private int _ResourceCalendarId2;
		public int ResourceCalendarId2
		{
			get
			{
				return _ResourceCalendarId2;
			}
			set
			{
				SetProperty(ref _ResourceCalendarId2, value, "ResourceCalendarId2");
			}
		}
		
		/// <summary>
		/// SuspendMinutes is an int with no range check; negative values are stored as given.
		/// </summary>
		private int _SuspendMinutes;
		public int SuspendMinutes
		{
			get
			{
				return _SuspendMinutes;
			}
			set
			{
				SetProperty(ref _SuspendMinutes, value, "SuspendMinutes");
			}
		}
		
		private DateTime? _TimeStamp;
		public DateTime? TimeStamp
		{
			get
			{
				return _TimeStamp;
			}
			set
			{
				SetProperty(ref _TimeStamp, value, "TimeStamp");
			}
		}
		
		private int? _TimeZoneOffset;
		public int? TimeZoneOffset
		{
			get
			{
				return _TimeZoneOffset;
			}
			set
			{
				SetProperty(ref _TimeZoneOffset, value, "TimeZoneOffset");
			}
		}
		
		private bool _ToDeduct;
		public bool ToDeduct
		{
			get
			{
				return _ToDeduct;
			}
			set
			{
				SetProperty(ref _ToDeduct, value, "ToDeduct");
			}
		}
		
		private bool _UpdateSubCalendars;
		public bool UpdateSubCalendars
		{
			get
			{
				return _UpdateSubCalendars;
			}
			set
			{
				SetProperty(ref _UpdateSubCalendars, value, "UpdateSubCalendars");
			}
		}
		#endregion Public Properties
	}
}
