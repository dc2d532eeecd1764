/*
 * Groups five values written through SetProperty: an MApplicationInfo object, an optional integer
 * named Guid, an optional time stamp, a token and a user name.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using EvviRel.AppBase.Db;
using System;
using System.Xml.Serialization;
using System.Runtime.CompilerServices;

namespace MOT.Communication.Datatypes
{
    public class MLoginRequest: BindableBase, IBean
    {
        // MLoginRequest attributes
        private MApplicationInfo _AppInfo;
        /// <summary>
        /// Int32? rather than int, so an unset Guid stays null and is distinct from 0.
        /// MLongSessionRequest declares its Guid as a plain int that defaults to 0.
        /// </summary>
        private Int32? _Guid;
        /// <summary>
        /// Null means no time was set. A lifted comparison against null yields false.
        /// </summary>
        private DateTime? _MotTime;
        private string _Token;
        private string _Username;
 
        public MApplicationInfo AppInfo
        {
            get { return _AppInfo; }
            set { SetProperty(ref _AppInfo, value); }
        }
        public Int32? Guid
        {
            get { return _Guid; }
            set { SetProperty(ref _Guid, value); }
        }
        public DateTime? MotTime
        {
            get { return _MotTime; }
            set { SetProperty(ref _MotTime, value); }
        }
        public string Token
        {
            get { return _Token; }
            set { SetProperty(ref _Token, value); }
        }
        public string Username
        {
            get { return _Username; }
            set { SetProperty(ref _Username, value); }
        }
    
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.MLoginRequest";
        }
    }
}
