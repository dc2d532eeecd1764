/*
 * Holds a class id and four position type codes as constants, with no instance state.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Resourcecalendar
{
    public class MResourceCalendarPositionConst : BindableBase, IBean
    {
        public const int CLASS_ID = 11622;

        /// <summary>
        /// The type codes are spaced 0, 10, 20 and 50, leaving gaps between them.
        /// </summary>
        public const int TYPE_START = 0;

        public const int TYPE_TARGET = 10;

        public const int TYPE_WORK = 20;

        public const int TYPE_GENERAL = 50;
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.resourcecalendar.MResourceCalendarPositionConst";
        }
    }
}
