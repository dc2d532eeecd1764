/*
 * Groups six int constants spaced by 10, from NONE at 0 to ATTACHMENT at 50, in a class that also
 * implements IBean with a fixed class name.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Resource
{
	public class MUserNotificationActionTypeConstants : BindableBase, IBean
	{
		public const int NONE = 0;
		public const int DELETED = 10;
		public const int CREATED = 20;
		public const int TIME_CHANGED = 30;
		public const int MODIFIED = 40;
		public const int ATTACHMENT = 50;
		#region IBean Member

		public virtual string getJavaEntityClassName()
		{
			return "ch.evvirel.mlogistics.monomot.comm.datatypes.resource.MUserNotificationActionTypeConstants";
		}
		#endregion IBean Member
	}
}
