/*
 * Pairs a string key with a value of any type, both written through SetProperty.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using EvviRel.AppBase.Db;
using System;
using System.Xml.Serialization;
using System.Runtime.CompilerServices;

namespace MOT.Communication.Datatypes
{
    public class MKeyValueObj: BindableBase, IBean
    {
        // MKeyValueObj attributes
        private string _Key;
        /// <summary>
        /// Typed as Object, so it can hold a boxed number, a string or null, and readers must cast
        /// to the type they expect.
        /// </summary>
        private Object _Value;
         
        public string Key
        {
            get { return _Key; }
            set { SetProperty(ref _Key, value); }
        }
        public Object Value
        {
            get { return _Value; }
            set { SetProperty(ref _Value, value); }
        }
    
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.MKeyValueObj";
        }
    }
}
