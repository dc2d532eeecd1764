/*
 * Holds constants only, with no instance state: the code type string CODETYPE, site codes 0 to 40
 * in steps of 10, and location type codes 1 to 3.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using System;

namespace MOT.Communication.Datatypes.Task
{
    public class MExecutionLocationTypeConstant : BindableBase, IBean
    {
        public const String CODETYPE = "EXEC_LOC_TYPE";

        /// <summary>
        /// NONE is 0, which is also the value of an int that was never assigned.
        /// </summary>
        public const int NONE = 0;
        public const int SITE_A = 10;
        public const int SITE_Z = 20;
        public const int SITE_A_SOURCE = 30;
        public const int SITE_Z_SOURCE = 40;

        public const int LOC_TYPE_VT = 1;
        /// <summary>
        /// location comes from network
        /// </summary>
        public const int LOC_TYPE_NETWORK = 2;
        /// <summary>
        /// location is customer specific
        /// </summary>
        public const int LOC_TYPE_CUSTOMER = 3;

        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.task.MExecutionLocationTypeConstant";
        }
    }
}
