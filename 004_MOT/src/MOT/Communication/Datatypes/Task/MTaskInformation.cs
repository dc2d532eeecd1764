/*
 * Carries no data of its own; it only reports a constant entity class name.
 */
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Task
{
    public class MTaskInformation : BindableBase, IBean
    {
       

        public virtual string getJavaEntityClassName()
        {
            return
                "ch.evvirel.mlogistics.monomot.comm.datatypes.task.MTaskInformation";
        }

    }
}
