/*
 * Defines the code type name CAL_ACT_TEAM_MEMBERSHIP_TYPE alongside three int values, NONE 0,
 * LEADER 10 and SIMPLE_MEMBER 20, in a class that also reports a fixed class name through IBean.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Resourcecalendar
{
    public class MCalendarActivityTeamMembershipTypeConstants : BindableBase, IBean
    {
		public const string CODETYPE = "CAL_ACT_TEAM_MEMBERSHIP_TYPE";
		public const int NONE = 0;
		public const int LEADER = 10;
		public const int SIMPLE_MEMBER = 20;
		#region IBean Member

		public virtual string getJavaEntityClassName()
		{
			return "ch.evvirel.mlogistics.monomot.comm.datatypes.resourcecalendar.MCalendarActivityTeamMembershipTypeConstants";
		}
		#endregion IBean Member
	}
}
