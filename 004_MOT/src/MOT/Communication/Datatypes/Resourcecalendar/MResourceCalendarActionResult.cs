/*
 * Holds two values, a long NewHash and an int NewResourceStatus, each stored through SetProperty
 * and reading 0 until assigned, plus a fixed class name for IBean.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Resourcecalendar
{
	public class MResourceCalendarActionResult : BindableBase, IBean
	{
		#region IBean Member

		public virtual string getJavaEntityClassName()
		{
			return "ch.evvirel.mlogistics.monomot.comm.datatypes.resourcecalendar.MResourceCalendarActionResult";
		}
		#endregion IBean Member

		#region Public properties

		/// <summary>
		/// NewHash is a long, wider than the int fields elsewhere, so values outside the int range
		/// are kept.
		/// </summary>
		private long _NewHash;
		public long NewHash
		{
			get
			{
				return _NewHash;
			}
			set
			{
				SetProperty(ref _NewHash, value, "NewHash");
			}
		}
		
		private int _NewResourceStatus;
		public int NewResourceStatus
		{
			get
			{
				return _NewResourceStatus;
			}
			set
			{
				SetProperty(ref _NewResourceStatus, value, "NewResourceStatus");
			}
		}
		#endregion Public Properties
	}
}
