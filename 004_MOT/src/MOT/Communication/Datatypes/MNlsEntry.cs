/*
 * Pairs a string key with a string value, both written through SetProperty. Unlike MKeyValueObj,
 * the value is typed as string, so reading it needs no cast.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using EvviRel.AppBase.Db;
using System.Xml.Serialization;
using System.Runtime.CompilerServices;

namespace MOT.Communication.Datatypes
{
    public class MNlsEntry: BindableBase, IBean
    {
        // MNlsEntry attributes
        private string _Key;
        private string _Value;
 
        public string Key
        {
            get { return _Key; }
            set { SetProperty(ref _Key, value); }
        }
        public string Value
        {
            get { return _Value; }
            set { SetProperty(ref _Value, value); }
        }
    
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.MNlsEntry";
        }
    }
}
