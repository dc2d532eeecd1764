/*
 * Holds a token, a user name and an optional expiry time. The three values are independent, and
 * each setter goes through SetProperty.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using EvviRel.AppBase.Db;
using System;
using System.Xml.Serialization;
using System.Runtime.CompilerServices;

namespace MOT.Communication.Datatypes
{
    public class MLongSessionResponse: BindableBase, IBean
    {
        // MLongSessionResponse attributes
        private DateTime? _Expires;
        private string _Token;
        private string _Username;
 
        /// <summary>
        /// Nullable, so a response without an expiry leaves this null rather than holding a
        /// sentinel date.
        /// </summary>
        public DateTime? Expires
        {
            get { return _Expires; }
            set { SetProperty(ref _Expires, value); }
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
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.MLongSessionResponse";
        }
    }
}
