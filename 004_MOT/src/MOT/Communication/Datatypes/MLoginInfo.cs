/*
 * Carries twelve stored values: codes for country and language, grants, parameters, session and
 * refresh tokens with the session's expiry, version and download text, a password flag and an
 * MUser object. Every property is written through SetProperty, and no field is checked against or
 * derived from another.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using EvviRel.AppBase.Db;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Runtime.CompilerServices;

namespace MOT.Communication.Datatypes
{
    public class MLoginInfo: BindableBase, IBean
    {
        // MLoginInfo attributes
        private string _Countrycode;
        /// <summary>
        /// Grants and Parameters start as null, not as empty lists. Assigning a whole new list goes
        /// through SetProperty, but adding or removing items in place does not.
        /// </summary>
        private List<String> _Grants;
        private string _Language;
        private string _MotDownloadUrl;
        private string _MotVersion;
        /// <summary>
        /// Defaults to false, so an instance that never sets it reports no new password as
        /// required.
        /// </summary>
        private bool _NewPasswordRequired;
        private List<MParameter> _Parameters;
        private string _RefreshToken;
        /// <summary>
        /// Nullable, so an unknown expiry is null rather than a sentinel date, and callers must
        /// check HasValue before reading the time.
        /// </summary>
        private DateTime? _SessionExpires;
        private string _SessionToken;
        private MUser _User;
        private string _WorkingCountry;
 
        public string Countrycode
        {
            get { return _Countrycode; }
            set { SetProperty(ref _Countrycode, value); }
        }
        public List<String> Grants
        {
            get { return _Grants; }
            set { SetProperty(ref _Grants, value); }
        }
        public string Language
        {
            get { return _Language; }
            set { SetProperty(ref _Language, value); }
        }
        public string MotDownloadUrl
        {
            get { return _MotDownloadUrl; }
            set { SetProperty(ref _MotDownloadUrl, value); }
        }
        public string MotVersion
        {
            get { return _MotVersion; }
            set { SetProperty(ref _MotVersion, value); }
        }
        public bool NewPasswordRequired
        {
            get { return _NewPasswordRequired; }
            set { SetProperty(ref _NewPasswordRequired, value); }
        }
        public List<MParameter> Parameters
        {
            get { return _Parameters; }
            set { SetProperty(ref _Parameters, value); }
        }
        public string RefreshToken
        {
            get { return _RefreshToken; }
            set { SetProperty(ref _RefreshToken, value); }
        }
        public DateTime? SessionExpires
        {
            get { return _SessionExpires; }
            set { SetProperty(ref _SessionExpires, value); }
        }
        public string SessionToken
        {
            get { return _SessionToken; }
            set { SetProperty(ref _SessionToken, value); }
        }
        public MUser User
        {
            get { return _User; }
            set { SetProperty(ref _User, value); }
        }
        public string WorkingCountry
        {
            get { return _WorkingCountry; }
            set { SetProperty(ref _WorkingCountry, value); }
        }
    
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.MLoginInfo";
        }
    }
}
