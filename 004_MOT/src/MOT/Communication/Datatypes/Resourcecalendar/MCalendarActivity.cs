/*
 * Describes a calendar activity as bindable flags, texts, ints and a list of breaks. An activity
 * can be built empty or copied from an ICalendarActivity, and the copying constructor fills only
 * some of the properties, leaving the rest at their defaults. Each setter goes through SetProperty
 * with a literal property name.
 */
using System.Collections.Generic;
using MOT.Sql.sync;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Resourcecalendar
{
	public class MCalendarActivity : BindableBase, IBean
	{
		public MCalendarActivity(){
		}
        /// <summary>
        /// Copies seven values from ca, taking Schedulable from ca.Scheduling.
        /// CalendarActivityBreaks and DefaultWorkingAccountingInfo stay null, RenderingColor and
        /// TeamMembershipType stay 0, and ToBeReported stays false. A null ca throws
        /// NullReferenceException on the first read.
        /// </summary>
        public MCalendarActivity( ICalendarActivity ca ){
			this.Id = ca.Id;
			this.Absence = ca.Absence;
			this.Activity = ca.Activity;
			this.ExternalId = ca.ExternalId;
			this.OfficeHour = ca.OfficeHour;
			this.Paid = ca.Paid;
			// The source member is named Scheduling while the target is Schedulable, so a rename
			// search on one name will miss the other.
			this.Schedulable = ca.Scheduling;
		}

		#region IBean Member

		public virtual string getJavaEntityClassName()
		{
			return "ch.evvirel.mlogistics.monomot.comm.datatypes.resourcecalendar.MCalendarActivity";
		}
		#endregion IBean Member

		#region Public properties

		private bool _Absence;
		public bool Absence
		{
			get
			{
				return _Absence;
			}
			set
			{
				SetProperty(ref _Absence, value, "Absence");
			}
		}
		
		private string _Activity;
		public string Activity
		{
			get
			{
				return _Activity;
			}
			set
			{
				SetProperty(ref _Activity, value, "Activity");
			}
		}
		
		/// <summary>
		/// The break list starts null and the setter replaces it whole; adding to it in place does
		/// not call SetProperty.
		/// </summary>
		private List<MCalendarActivityBreak> _CalendarActivityBreaks;
		public List<MCalendarActivityBreak> CalendarActivityBreaks
		{
			get
			{
				return _CalendarActivityBreaks;
			}
			set
			{
				SetProperty(ref _CalendarActivityBreaks, value, "CalendarActivityBreaks");
			}
		}
		
		private string _DefaultWorkingAccountingInfo;
		public string DefaultWorkingAccountingInfo
		{
			get
			{
				return _DefaultWorkingAccountingInfo;
			}
			set
			{
				SetProperty(ref _DefaultWorkingAccountingInfo, value, "DefaultWorkingAccountingInfo");
			}
		}
		
		private string _ExternalId;
		public string ExternalId
		{
			get
			{
				return _ExternalId;
			}
			set
			{
				SetProperty(ref _ExternalId, value, "ExternalId");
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
		
		private bool _OfficeHour;
		public bool OfficeHour
		{
			get
			{
				return _OfficeHour;
			}
			set
			{
				SetProperty(ref _OfficeHour, value, "OfficeHour");
			}
		}
		
		private bool _Paid;
		public bool Paid
		{
			get
			{
				return _Paid;
			}
			set
			{
				SetProperty(ref _Paid, value, "Paid");
			}
		}
		
		private int _RenderingColor;
		public int RenderingColor
		{
			get
			{
				return _RenderingColor;
			}
			set
			{
				SetProperty(ref _RenderingColor, value, "RenderingColor");
			}
		}
		
		private bool _Schedulable;
		public bool Schedulable
		{
			get
			{
				return _Schedulable;
			}
			set
			{
				SetProperty(ref _Schedulable, value, "Schedulable");
			}
		}
		
		/// <summary>
		/// TeamMembershipType is a plain int with no check against the constants in
		/// MCalendarActivityTeamMembershipTypeConstants; any value is stored.
		/// </summary>
		private int _TeamMembershipType;
		public int TeamMembershipType
		{
			get
			{
				return _TeamMembershipType;
			}
			set
			{
				SetProperty(ref _TeamMembershipType, value, "TeamMembershipType");
			}
		}
		
		private bool _ToBeReported;
		public bool ToBeReported
		{
			get
			{
				return _ToBeReported;
			}
			set
			{
				SetProperty(ref _ToBeReported, value, "ToBeReported");
			}
		}
		#endregion Public Properties
	}
}
