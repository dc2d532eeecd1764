/*
 * Describes a document allowed for a task template: a name, a description, three identifiers (Id,
 * Cid and Hid) and the document content as raw bytes in Body. Each value is a bindable property
 * set through SetProperty. No member checks the bytes or ties the identifiers together.
 */
using System.Xml.Serialization;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Task
{
    public class MTaskTemplateAllowedDoc : BindableBase, IBean
    {
        /// <summary>
        /// Body holds raw bytes; no encoding, size limit or content type is stated or checked here.
        /// </summary>
        private byte[] _Body;
        /// <summary>
        /// Cid and Id are ints while Hid is a string; the three are set independently.
        /// </summary>
        private int _Cid;
        private string _Description;
        private string _Hid;
        private int _Id;
        private string _Name;
       
        public byte[] Body { get { return _Body; } set { SetProperty(ref _Body, value); } }

        public virtual string getJavaEntityClassName()
        {
            return
                "ch.evvirel.mlogistics.monomot.comm.datatypes.task.MTaskTemplateAllowedDoc";
        }

    
        public int Cid { get { return _Cid; } set { SetProperty(ref _Cid, value); } }
        public string Description { get { return _Description; } set { SetProperty(ref _Description, value); } }
        public string Hid { get { return _Hid; } set { SetProperty(ref _Hid, value); } }
        public int Id { get { return _Id; } set { SetProperty(ref _Id, value); } }
        public string Name { get { return _Name; } set { SetProperty(ref _Name, value); } }
    }
}
