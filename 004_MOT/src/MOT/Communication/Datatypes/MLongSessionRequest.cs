/*
 * Carries a single integer named Guid, written through SetProperty.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using EvviRel.AppBase.Db;
using System;
using System.Xml.Serialization;
using System.Runtime.CompilerServices;

namespace MOT.Communication.Datatypes
{
    public class MLongSessionRequest: BindableBase, IBean
    {
        // MLongSessionRequest attributes
        private int _Guid;
 
        /// <summary>
        /// A plain int, so an instance that never sets it holds 0, unlike the nullable Guid in
        /// MLoginRequest.
        /// </summary>
        public int Guid
        {
            get { return _Guid; }
            set { SetProperty(ref _Guid, value); }
        }
    
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.MLongSessionRequest";
        }
    }
}
