/*
 * Records one work activity entry: info and note text, an int reason and status, an optional time
 * and an optional time zone offset. It can be built empty or as a copy of another entry, and
 * MOfflineCalendarWorkActivity reuses that copy constructor.
 */
using System;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Resourcecalendar
{
	public class MCalendarWorkActivity : BindableBase, IBean
	{
		public MCalendarWorkActivity () {
		}
		/// <summary>
		/// Copies all six properties of a through their setters. A null a throws
		/// NullReferenceException, and when a is a subclass only these six base values are taken.
		/// </summary>
		public MCalendarWorkActivity (MCalendarWorkActivity a){
			Info = a.Info;
			Note = a.Note;
			Reason = a.Reason;
			Status = a.Status;
			Time = a.Time;
			TimeZoneOffset = a.TimeZoneOffset;
		}

		#region IBean Member

		/// <summary>
		/// Virtual and overridden by MOfflineCalendarWorkActivity, so a call through a base
		/// reference returns the subclass name.
		/// </summary>
		public virtual string getJavaEntityClassName()
		{
			return "ch.evvirel.mlogistics.monomot.comm.datatypes.resourcecalendar.MCalendarWorkActivity";
		}
		#endregion IBean Member

		#region Public properties

		private string _Info;
		public string Info
		{
			get
			{
				return _Info;
			}
			set
			{
				SetProperty(ref _Info, value, "Info");
			}
		}
		
		private string _Note;
		public string Note
		{
			get
			{
				return _Note;
			}
			set
			{
				SetProperty(ref _Note, value, "Note");
			}
		}
		
		private int _Reason;
		public int Reason
		{
			get
			{
				return _Reason;
			}
			set
			{
				SetProperty(ref _Reason, value, "Reason");
			}
		}
		
		private int _Status;
		public int Status
		{
			get
			{
				return _Status;
			}
			set
			{
				SetProperty(ref _Status, value, "Status");
			}
		}
		
		private DateTime? _Time;
		public DateTime? Time
		{
			get
			{
				return _Time;
			}
			set
			{
				SetProperty(ref _Time, value, "Time");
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
		#endregion Public Properties
	}
}
