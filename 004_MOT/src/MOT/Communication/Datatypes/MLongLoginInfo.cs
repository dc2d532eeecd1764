/*
 * Holds a new long token with its optional expiry and a session token, each written through
 * SetProperty with no checks between them.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using EvviRel.AppBase.Db;
using System;
using System.Xml.Serialization;
using System.Runtime.CompilerServices;

namespace MOT.Communication.Datatypes
{
    public class MLongLoginInfo: BindableBase, IBean
    {
        // MLongLoginInfo attributes
        private string _NewLongToken;
        /// <summary>
        /// Null when no expiry is given. Check HasValue before comparing, since a lifted comparison
        /// with null yields false.
        /// </summary>
        private DateTime? _NewLongTokenExpires;
        private string _SessionToken;

        public string NewLongToken
        {
            get { return _NewLongToken; }
            set { SetProperty(ref _NewLongToken, value); }
        }
        public DateTime? NewLongTokenExpires
        {
            get { return _NewLongTokenExpires; }
            set { SetProperty(ref _NewLongTokenExpires, value); }
        }
        public string SessionToken
        {
            get { return _SessionToken; }
            set { SetProperty(ref _SessionToken, value); }
        }
    
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.MLongLoginInfo";
        }
    }
}
