/*
 * Subclass of MMaterialMaster that adds no members and only overrides getJavaEntityClassName to
 * return its own fixed dotted class name.
 */
using MOT.Communication.Datatypes.Warehousing.Materials;

namespace MOT.Communication.Datatypes.Task
{
    public class MApplianceMaster : MMaterialMaster  
    {
        public override string getJavaEntityClassName() {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.task.MApplianceMaster";
        }
    }
}
