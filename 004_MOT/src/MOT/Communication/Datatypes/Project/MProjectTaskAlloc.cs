/*
 * Carries a project task allocation, with planned start and end, planned and consumed durations in
 * minutes, a status code and a display color. It also carries the response to a status change of
 * such an allocation, which returns new hash values and updated durations. Both classes store
 * their fields through SetProperty and report a Java class name for their entity.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using System;

namespace MOT.Communication.Datatypes.Project
{
	public class MProjectTaskAlloc: BindableBase, IBean 
	{		
		private string _HtmlColor;
		/// <summary>
		/// Durations are whole minutes held as int.
		/// </summary>
		private int _ConsumedDurationMin;
		private int _Id;
		private int _PlannedDurationMin;
		/// <summary>
		/// Planned dates are nullable and stay null until they are set.
		/// </summary>
		private DateTime? _PlannedEnd;
		private DateTime? _PlannedStart;
		private int _Status;
		private int _TaskId;
		
		/// <summary>
		/// Acceptable and Startable are plain auto-properties, so assigning them skips SetProperty,
		/// unlike every other property here.
		/// </summary>
		public bool Acceptable{get; set;}
		public bool Startable{get; set;}
		public string HtmlColor{
			get { return _HtmlColor; }
			set { SetProperty(ref _HtmlColor, value); }
		}
		public virtual string getJavaEntityClassName()
		{
			return "ch.evvirel.mlogistics.monomot.comm.datatypes.project.MProjectTaskAlloc";
		}
		public int ConsumedDurationMin
		{
		   get { return _ConsumedDurationMin; }
		   set { SetProperty(ref _ConsumedDurationMin, value); }
		}


		public int Id
		{
		   get { return _Id; }
		   set { SetProperty(ref _Id, value); }
		}


		public int PlannedDurationMin
		{
		   get { return _PlannedDurationMin; }
		   set { SetProperty(ref _PlannedDurationMin, value); }
		}


		public DateTime? PlannedEnd
		{
		   get { return _PlannedEnd; }
		   set { SetProperty(ref _PlannedEnd, value); }
		}


		public DateTime? PlannedStart
		{
		   get { return _PlannedStart; }
		   set { SetProperty(ref _PlannedStart, value); }
		}


		public int Status
		{
		   get { return _Status; }
		   set { SetProperty(ref _Status, value); }
		}


		public int TaskId
		{
		   get { return _TaskId; }
		   set { SetProperty(ref _TaskId, value); }
		}
	}

	/// <summary>
	/// Its ids and hashes are long, while the allocation class above keeps Id and TaskId as int.
	/// </summary>
	public class ProjectTaskAllocChangeStatusResponse: BindableBase, IBean 
	{		
		private int _ConsumedDurationMin;
		/// <summary>
		/// NewHash and TaskNewHash are two separate values; nothing in this class relates them.
		/// </summary>
		private long _NewHash;
		private int _PlannedDurationMin;
		private long _ProjectTaskAllocId;
		private int _Status;
		private long _TaskAllocId;
		private long _TaskNewHash;
		
		public virtual string getJavaEntityClassName()
		{
			return "ch.evvirel.mlogistics.monomot.comm.datatypes.project.ProjectTaskAllocChangeStatusResponse";
		}
		public int ConsumedDurationMin
		{
		   get { return _ConsumedDurationMin; }
		   set { SetProperty(ref _ConsumedDurationMin, value); }
		}


		public long NewHash
		{
		   get { return _NewHash; }
		   set { SetProperty(ref _NewHash, value); }
		}


		public int PlannedDurationMin
		{
		   get { return _PlannedDurationMin; }
		   set { SetProperty(ref _PlannedDurationMin, value); }
		}


		public long ProjectTaskAllocId
		{
		   get { return _ProjectTaskAllocId; }
		   set { SetProperty(ref _ProjectTaskAllocId, value); }
		}


		public int Status
		{
		   get { return _Status; }
		   set { SetProperty(ref _Status, value); }
		}


		public long TaskAllocId
		{
		   get { return _TaskAllocId; }
		   set { SetProperty(ref _TaskAllocId, value); }
		}


		public long TaskNewHash
		{
		   get { return _TaskNewHash; }
		   set { SetProperty(ref _TaskNewHash, value); }
		}
	}
}
