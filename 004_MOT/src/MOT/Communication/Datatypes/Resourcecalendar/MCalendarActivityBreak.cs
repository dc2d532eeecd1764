/*
 * Holds one break as three ints, DurationMin, StartHour and StartMin, each set through SetProperty
 * with a literal property name.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Resourcecalendar
{
	public class MCalendarActivityBreak : BindableBase, IBean
	{
		#region IBean Member

		public virtual string getJavaEntityClassName()
		{
			return "ch.evvirel.mlogistics.monomot.comm.datatypes.resourcecalendar.MCalendarActivityBreak";
		}
		#endregion IBean Member

		#region Public properties

		/// <summary>
		/// No range check applies: StartMin 75 is stored as 75 and is not carried over into
		/// StartHour, and a negative duration is kept as given.
		/// </summary>
		private int _DurationMin;
		public int DurationMin
		{
			get
			{
				return _DurationMin;
			}
			set
			{
				SetProperty(ref _DurationMin, value, "DurationMin");
			}
		}
		
		private int _StartHour;
		public int StartHour
		{
			get
			{
				return _StartHour;
			}
			set
			{
				SetProperty(ref _StartHour, value, "StartHour");
			}
		}
		
		private int _StartMin;
		public int StartMin
		{
			get
			{
				return _StartMin;
			}
			set
			{
				SetProperty(ref _StartMin, value, "StartMin");
			}
		}
		#endregion Public Properties
	}
}
