/*
 * Models one resource calendar: its period, start and end offsets, work, pause and absence times,
 * start and end state, partition and region data, and the lists of forms, reports, inventory
 * tasks, scheduling items, slave infos and work activities attached to it. Identity rests on Id
 * alone, through the Equals and GetHashCode overrides. Each setter goes through SetProperty with a
 * literal property name. No constructor is declared, so every list and reference starts null and
 * every int starts at 0.
 */
using System;
using System.Collections.Generic;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Xml;
using EvviRel.AppBase.Utils;
using MOT.Communication.Datatypes.Form;
using MOT.Communication.Datatypes.Report;
using MOT.Communication.Datatypes.Warehousing;
using MOT.Model;
using MOT.ViewModel.Report;


namespace MOT.Communication.Datatypes.Resourcecalendar
{
	public class MResourceCalendar : BindableBase, IBean, IReportableEntity, IEntity
	{
		#region Equals and GetHashCode
		/// <summary>
		/// Two calendars are equal when both are MResourceCalendar, or a subclass, with the same
		/// Id, whatever their other fields. Calendars with Id 42 but different Comments are equal,
		/// and two unsaved instances still at Id 0 are equal too. Null or any other type gives
		/// false.
		/// </summary>
		public override bool Equals(object obj)
		{
			var rc = obj as MResourceCalendar;
			if (rc == null)
			{
				return false;
			}
			return rc.Id == Id;
		}

		/// <summary>
		/// Id is already an int, so Convert.ToInt32 returns it unchanged and Id 42 hashes to 42,
		/// matching Equals. Id has a public setter, so changing it while the calendar is a key in a
		/// HashSet or Dictionary leaves the calendar filed under the old hash.
		/// </summary>
		public override int GetHashCode()
		{
			return Convert.ToInt32(Id);
		}
		#endregion

		#region IBean Member

		public virtual string getJavaEntityClassName()
		{
			return "ch.evvirel.mlogistics.monomot.comm.datatypes.resourcecalendar.MResourceCalendar";
		}
		#endregion IBean Member

		#region Public properties

		/// <summary>
		/// AbsenceOffset, OffsetStart, OffsetEnd, PauseTime and WorkTime are plain ints; the
		/// setters enforce no unit or range.
		/// </summary>
		private int _AbsenceOffset;
		public int AbsenceOffset
		{
			get
			{
				return _AbsenceOffset;
			}
			set
			{
				SetProperty(ref _AbsenceOffset, value, "AbsenceOffset");
			}
		}
		
		private DateTime? _ActivableAfter;
		public DateTime? ActivableAfter
		{
			get
			{
				return _ActivableAfter;
			}
			set
			{
				SetProperty(ref _ActivableAfter, value, "ActivableAfter");
			}
		}
		
		private bool _AutoEnd;
		public bool AutoEnd
		{
			get
			{
				return _AutoEnd;
			}
			set
			{
				SetProperty(ref _AutoEnd, value, "AutoEnd");
			}
		}
		
		private string _BusinessUnitName;
		public string BusinessUnitName
		{
			get
			{
				return _BusinessUnitName;
			}
			set
			{
				SetProperty(ref _BusinessUnitName, value, "BusinessUnitName");
			}
		}
		
		/// <summary>
		/// CalendarActivity holds a whole MCalendarActivity reference, so a calendar carries its
		/// activity's flags and break list rather than just an id.
		/// </summary>
		private MCalendarActivity _CalendarActivity;
		public MCalendarActivity CalendarActivity
		{
			get
			{
				return _CalendarActivity;
			}
			set
			{
				SetProperty(ref _CalendarActivity, value, "CalendarActivity");
			}
		}
		
		private string _Comments;
		public string Comments
		{
			get
			{
				return _Comments;
			}
			set
			{
				SetProperty(ref _Comments, value, "Comments");
			}
		}
		
		private bool _Ended;
		public bool Ended
		{
			get
			{
				return _Ended;
			}
			set
			{
				SetProperty(ref _Ended, value, "Ended");
			}
		}
		
		private DateTime? _FirstWorkStart;
		public DateTime? FirstWorkStart
		{
			get
			{
				return _FirstWorkStart;
			}
			set
			{
				SetProperty(ref _FirstWorkStart, value, "FirstWorkStart");
			}
		}
		
		/// <summary>
		/// Forms and the other List properties are replaced whole by their setters; adding or
		/// removing items in place does not pass through SetProperty.
		/// </summary>
		private List<MFormIns> _Forms;
		public List<MFormIns> Forms
		{
			get
			{
				return _Forms;
			}
			set
			{
				SetProperty(ref _Forms, value, "Forms");
			}
		}
		
		private int _Id;
		public int Id
		{
			get
			{
				return _Id;
			}
			set
			{
				SetProperty(ref _Id, value, "Id");
			}
		}
		
		/// <summary>
		/// InventoryTasks is the only collection here that uses ObservableRangeCollection instead
		/// of List.
		/// </summary>
		private ObservableRangeCollection<MInventoryTask> _InventoryTasks;
		public ObservableRangeCollection<MInventoryTask> InventoryTasks
		{
			get
			{
				return _InventoryTasks;
			}
			set
			{
				SetProperty(ref _InventoryTasks, value, "InventoryTasks");
			}
		}
		
		private DateTime? _LastWorkEnd;
		public DateTime? LastWorkEnd
		{
			get
			{
				return _LastWorkEnd;
			}
			set
			{
				SetProperty(ref _LastWorkEnd, value, "LastWorkEnd");
			}
		}
		
		/// <summary>
		/// MasterCalendarId is an int that reads 0 until set, while SlaveInfos lists
		/// MSlaveCalendarInfo entries; the setters do not tie the two together.
		/// </summary>
		private int _MasterCalendarId;
		public int MasterCalendarId
		{
			get
			{
				return _MasterCalendarId;
			}
			set
			{
				SetProperty(ref _MasterCalendarId, value, "MasterCalendarId");
			}
		}
		
		private int _OffsetEnd;
		public int OffsetEnd
		{
			get
			{
				return _OffsetEnd;
			}
			set
			{
				SetProperty(ref _OffsetEnd, value, "OffsetEnd");
			}
		}
		
		private int _OffsetStart;
		public int OffsetStart
		{
			get
			{
				return _OffsetStart;
			}
			set
			{
				SetProperty(ref _OffsetStart, value, "OffsetStart");
			}
		}
		
		/// <summary>
		/// PartitionId is nullable but PartitionType is not, so an unset partition shows a null id
		/// with type 0.
		/// </summary>
		private int? _PartitionId;
		public int? PartitionId
		{
			get
			{
				return _PartitionId;
			}
			set
			{
				SetProperty(ref _PartitionId, value, "PartitionId");
			}
		}
		
		private string _PartitionName;
		public string PartitionName
		{
			get
			{
				return _PartitionName;
			}
			set
			{
				SetProperty(ref _PartitionName, value, "PartitionName");
			}
		}
		
		private int _PartitionType;
		public int PartitionType
		{
			get
			{
				return _PartitionType;
			}
			set
			{
				SetProperty(ref _PartitionType, value, "PartitionType");
			}
		}
		
		private int _PauseTime;
		public int PauseTime
		{
			get
			{
				return _PauseTime;
			}
			set
			{
				SetProperty(ref _PauseTime, value, "PauseTime");
			}
		}
		
		private MTimeInterval _Period;
		public MTimeInterval Period
		{
			get
			{
				return _Period;
			}
			set
			{
				SetProperty(ref _Period, value, "Period");
			}
		}
		
		private MResourceCalendarPlannedBreak _PlannedBreak;
		public MResourceCalendarPlannedBreak PlannedBreak
		{
			get
			{
				return _PlannedBreak;
			}
			set
			{
				SetProperty(ref _PlannedBreak, value, "PlannedBreak");
			}
		}
		
		private string _Region;
		public string Region
		{
			get
			{
				return _Region;
			}
			set
			{
				SetProperty(ref _Region, value, "Region");
			}
		}
		
		private int? _RegionId;
		public int? RegionId
		{
			get
			{
				return _RegionId;
			}
			set
			{
				SetProperty(ref _RegionId, value, "RegionId");
			}
		}
		
		private List<MReportTemplate> _Reports;
		public List<MReportTemplate> Reports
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
		
		private List<MSchedPartParameter> _SchedParameter;
		public List<MSchedPartParameter> SchedParameter
		{
			get
			{
				return _SchedParameter;
			}
			set
			{
				SetProperty(ref _SchedParameter, value, "SchedParameter");
			}
		}
		
		private List<MSchedulerPartitionItem> _SchedPartItems;
		public List<MSchedulerPartitionItem> SchedPartItems
		{
			get
			{
				return _SchedPartItems;
			}
			set
			{
				SetProperty(ref _SchedPartItems, value, "SchedPartItems");
			}
		}
		
		private List<MSlaveCalendarInfo> _SlaveInfos;
		public List<MSlaveCalendarInfo> SlaveInfos
		{
			get
			{
				return _SlaveInfos;
			}
			set
			{
				SetProperty(ref _SlaveInfos, value, "SlaveInfos");
			}
		}
		
		private MResourceCalendarPosition _StartPosition;
		public MResourceCalendarPosition StartPosition
		{
			get
			{
				return _StartPosition;
			}
			set
			{
				SetProperty(ref _StartPosition, value, "StartPosition");
			}
		}
		
		/// <summary>
		/// Started and Ended are independent flags; nothing here stops both being true, or Ended
		/// being set without Started.
		/// </summary>
		private bool _Started;
		public bool Started
		{
			get
			{
				return _Started;
			}
			set
			{
				SetProperty(ref _Started, value, "Started");
			}
		}
		
		/// <summary>
		/// Here TimeZoneOffset is a non-nullable int, unlike the int? of the same name on
		/// MCalendarWorkActivity and MResourceCalendarAction, so an unset value reads 0 rather than
		/// null.
		/// </summary>
		private int _TimeZoneOffset;
		public int TimeZoneOffset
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
		
		private int _VersionNr;
		public int VersionNr
		{
			get
			{
				return _VersionNr;
			}
			set
			{
				SetProperty(ref _VersionNr, value, "VersionNr");
			}
		}
		
		private List<MCalendarWorkActivity> _WorkActivities;
		public List<MCalendarWorkActivity> WorkActivities
		{
			get
			{
				return _WorkActivities;
			}
			set
			{
				SetProperty(ref _WorkActivities, value, "WorkActivities");
			}
		}
		
		private int _WorkTime;
		public int WorkTime
		{
			get
			{
				return _WorkTime;
			}
			set
			{
				SetProperty(ref _WorkTime, value, "WorkTime");
			}
		}
		#endregion Public Properties
	}
}
