/*
 * Extends MCalendarWorkActivity with an activity id and optional partition and region ids, and
 * reports its own class name in place of the base one.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Resourcecalendar
{
	public class MOfflineCalendarWorkActivity : MCalendarWorkActivity
	{
		public MOfflineCalendarWorkActivity() : base() {
		}
		/// <summary>
		/// base(a) copies only the six base properties, so ActivityId stays 0 and PartitionId and
		/// RegionId stay null, even when a is itself an offline entry.
		/// </summary>
		public MOfflineCalendarWorkActivity(MCalendarWorkActivity a) : base(a){
		}

		#region IBean Member

		public override string getJavaEntityClassName()
		{
			return "ch.evvirel.mlogistics.monomot.comm.datatypes.resourcecalendar.MOfflineCalendarWorkActivity";
		}
		#endregion IBean Member

		#region Public properties

		private int _ActivityId;
		public int ActivityId
		{
			get
			{
				return _ActivityId;
			}
			set
			{
				SetProperty(ref _ActivityId, value, "ActivityId");
			}
		}
		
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
		#endregion Public Properties
	}
}
