/*
 * Declares three status codes and no instance data.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using EvviRel.AppBase.Db;
using System.Xml.Serialization;
using System.Runtime.CompilerServices;

namespace MOT.Communication.Datatypes
{
    public class MNotificationMessageConstants: BindableBase, IBean
    {
        /// <summary>
        /// Zero, the default of an int, matches none of these codes, so a status field that is
        /// never set equals no declared status. The codes step by 10.
        /// </summary>
        public const int STATUS_NEW = 10;
        public const int STATUS_SEEN = 20;
        public const int STATUS_DELETED = 30;
        
        // MNotificationMessageConstants attributes
     
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.MNotificationMessageConstants";
        }
    }
}
