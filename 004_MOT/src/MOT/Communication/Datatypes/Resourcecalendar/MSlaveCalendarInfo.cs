/*
 * Holds identifying details of one slave calendar as a bindable bean: calendar and resource ids,
 * user name, first and last name, and an accounting-info string, each stored through SetProperty
 * with no checks.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Resourcecalendar
{
    public class MSlaveCalendarInfo : BindableBase, IBean
    {
        private string _AccountingInfo;

        /// <summary>
        /// The ids are non-nullable ints, so unset ones read as 0 rather than null.
        /// </summary>
        private int _CalendarId;

        private string _FirstName;

        private string _LastName;

        private int _ResourceId;

        private string _UserName;

        public string AccountingInfo { get { return _AccountingInfo; } set { SetProperty(ref _AccountingInfo, value); } }

        public int CalendarId { get { return _CalendarId; } set { SetProperty(ref _CalendarId, value); } }

        public string FirstName { get { return _FirstName; } set { SetProperty(ref _FirstName, value); } }

        public string LastName { get { return _LastName; } set { SetProperty(ref _LastName, value); } }

        public int ResourceId { get { return _ResourceId; } set { SetProperty(ref _ResourceId, value); } }

        public string UserName { get { return _UserName; } set { SetProperty(ref _UserName, value); } }

        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.resourcecalendar.MSlaveCalendarInfo";
        }
    }
}
