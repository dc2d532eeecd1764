/*
 * Holds a task's additional-info record, which carries only an integer Id set through SetProperty,
 * and reports a constant entity class name.
 */
using System.Xml.Serialization;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Task
{
    public class MTaskAdditionalInfo : BindableBase, IBean
    {
       private int _Id;

        /// <summary>
        /// Returns a fixed, fully qualified class name whose last segment matches this class's
        /// name; the method is virtual, so a subclass can report a different name.
        /// </summary>
        public virtual string getJavaEntityClassName()
        {
            return
                "ch.evvirel.mlogistics.monomot.comm.datatypes.task.MTaskAdditionalInfo";
        }
        public int Id { get { return _Id; } set { SetProperty(ref _Id, value); } }
    }
}
