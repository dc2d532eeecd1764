/*
 * Identifies a task by a long numeric Id paired with a string Hid, both bindable through
 * SetProperty.
 */
using System.Xml.Serialization;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Task
{
    public class MTaskId : BindableBase, IBean
    {
        private string _Hid;
        
        /// <summary>
        /// This Id is a long, while the sibling task types here use int Ids and task references, so
        /// copying between them can lose range.
        /// </summary>
        private long _Id;
        
        public virtual string getJavaEntityClassName()
        {
            return
                "ch.evvirel.mlogistics.monomot.comm.datatypes.task.MTaskId";
        }
        public string Hid { get { return _Hid; } set { SetProperty(ref _Hid, value); } }
        public long Id { get { return _Id; } set { SetProperty(ref _Id, value); } }
    }
}
