/*
 * Holds picture data as two byte arrays, Body and Thumbnail, with a name, a description and an
 * integer Material_id, all written through SetProperty.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using EvviRel.AppBase.Db;
using System.Xml.Serialization;
using System.Runtime.CompilerServices;

namespace MOT.Communication.Datatypes
{
    public class MMaterialMasterPicture: BindableBase, IBean
    {
        // MMaterialMasterPicture attributes
        private byte[] _Body;
        private string _Description;
        private int _Material_id;
        private string _Name;
        private byte[] _Thumbnail;
 
        /// <summary>
        /// Body and Thumbnail may be null. Nothing here checks their length or how they relate to
        /// each other.
        /// </summary>
        public byte[] Body
        {
            get { return _Body; }
            set { SetProperty(ref _Body, value); }
        }
        public string Description
        {
            get { return _Description; }
            set { SetProperty(ref _Description, value); }
        }
        /// <summary>
        /// A non-nullable int, so it reads 0 when never set.
        /// </summary>
        public int Material_id
        {
            get { return _Material_id; }
            set { SetProperty(ref _Material_id, value); }
        }
        public string Name
        {
            get { return _Name; }
            set { SetProperty(ref _Name, value); }
        }
        public byte[] Thumbnail
        {
            get { return _Thumbnail; }
            set { SetProperty(ref _Thumbnail, value); }
        }
    
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.MMaterialMasterPicture";
        }
    }
}
