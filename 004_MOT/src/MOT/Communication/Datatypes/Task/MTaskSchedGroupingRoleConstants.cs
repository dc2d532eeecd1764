/*
 * Defines the integer codes for a task's role in a scheduling group: no group, or the father or
 * child role in a dynamic, static or automatic package.
 */
using System.Xml.Serialization;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Task
{    
    public class MTaskSchedGroupingRoleConstants : BindableBase, IBean
    {        
        /// <summary>
        /// Each package kind has a father code and a child code 10 apart (10/20, 50/60, 70/80),
        /// with 0 meaning no group.
        /// </summary>
        public const int NOGROUP = 0;
        public const int DYNAMIC_PACKAGE_FATHER = 10;
        public const int DYNAMIC_PACKAGE_CHILD = 20;
        public const int STATIC_PACKAGE_FATHER = 50;
        public const int STATIC_PACKAGE_CHILD = 60;
        public const int AUTO_PACKAGE_FATHER = 70;
        public const int AUTO_PACKAGE_CHILD = 80;

       
        public virtual string getJavaEntityClassName()
        {
            return
                "ch.evvirel.mlogistics.monomot.comm.datatypes.task.MTaskSchedGroupingRoleConstants";
        }
    }
}
