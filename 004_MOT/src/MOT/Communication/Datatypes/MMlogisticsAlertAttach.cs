/*
 * Describes one attachment entry: an id, an integer Cid, a name, a path string, an integer Type
 * and raw bytes in Body. MMlogisticsAlert keeps a list of these.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using EvviRel.AppBase.Db;
using System;
using System.Xml.Serialization;
using System.Runtime.CompilerServices;

namespace MOT.Communication.Datatypes
{
    public class MMlogisticsAlertAttach: BindableBase, IBean
    {
        // MMlogisticsAlertAttach attributes
        private byte[] _Body;
        private int _Cid;
        private int _Id;
        private string _Name;
        /// <summary>
        /// Body and PathUrl are independent. An entry may carry bytes, a path, both or neither,
        /// since nothing here requires either one.
        /// </summary>
        private string _PathUrl;
        /// <summary>
        /// An integer code with no constants declared for it here. When unset, it is 0.
        /// </summary>
        private int _Type;
 
        public byte[] Body
        {
            get { return _Body; }
            set { SetProperty(ref _Body, value); }
        }
        public int Cid
        {
            get { return _Cid; }
            set { SetProperty(ref _Cid, value); }
        }
        public int Id
        {
            get { return _Id; }
            set { SetProperty(ref _Id, value); }
        }
        public string Name
        {
            get { return _Name; }
            set { SetProperty(ref _Name, value); }
        }
        public string PathUrl
        {
            get { return _PathUrl; }
            set { SetProperty(ref _PathUrl, value); }
        }
        public int Type
        {
            get { return _Type; }
            set { SetProperty(ref _Type, value); }
        }
    
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.MMlogisticsAlertAttach";
        }
    }
}
