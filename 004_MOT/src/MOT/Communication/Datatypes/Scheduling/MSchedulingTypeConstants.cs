/*
 * Holds the scheduling type codes NONE, AUTO and MANUAL as integer constants, on a bean with no
 * instance data.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Scheduling {

    public class MSchedulingTypeConstants : BindableBase, IBean {
        /// <summary>
        /// Codes step by ten from zero.
        /// </summary>
        public const int NONE = 0;
        public const int AUTO = 10;
        public const int MANUAL = 20;

        public virtual System.String getJavaEntityClassName() { return "ch.evvirel.mlogistics.monomot.comm.datatypes.scheduling.MSchedulingTypeConstants"; }
    }
}
