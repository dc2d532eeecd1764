/*
 * Declares three integer constants and no instance data.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using EvviRel.AppBase.Db;
using System.Xml.Serialization;
using System.Runtime.CompilerServices;

namespace MOT.Communication.Datatypes
{
    public class MLogisticsProviderConstants: BindableBase, IBean
    {
        /// <summary>
        /// NONE equals the default of an int, so an int field that is never assigned compares equal
        /// to it.
        /// </summary>
        public const int NONE = 0;
        public const int MLOGISTICS = 10;
        public const int EIS = 100;
        
        // MLogisticsProviderConstants attributes
     
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.MLogisticsProviderConstants";
        }
    }
}
