/*
 * Collects constants only: property-name strings and three integer codes for task positions. The
 * class has no instance data, and its only method reports the entity class name.
 */
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Task
{   
   

    public class MTaskPositionConstant : BindableBase, IBean
    {

        /// <summary>
        /// The keys are compared as written and mix lower camel case ("description", "isChecked")
        /// with upper case ("TASK", "EXELOC"), so the exact spelling and case matter.
        /// </summary>
        public const string PROPNAME_DESCRIPTION = "description";

        public const string PROPNAME_ISCHECKED = "isChecked";

        public const string PROPNAME_STATUS = "status";
        public const string PROPNAME_TASK = "TASK";

        public const string PROPNAME_EXELOC = "EXELOC";
        
        public const string PROP_TOBEUNDONE = "ToBeUndone";

        public const string PROP_NORMALDONE = "normal";

        public const string PROP_ACTIONTEXT = "actionText";

        public const string PROP_POSNR = "posNumber";

        /// <summary>
        /// AVAILABLE and DONE have the same numbers as NEW and CLOSED in
        /// MTaskPositionStateConstants, but they are separate constants, so changing one set does
        /// not change the other.
        /// </summary>
        public const int AVAILABLE = 10;
        public const int DONE = 1000;
        public const int ERROR = 3;
       

        public virtual string getJavaEntityClassName()
        {
            return
                "ch.evvirel.mlogistics.monomot.comm.datatypes.task.MTaskPositionConstant";
        }
    }
}
