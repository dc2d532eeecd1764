/*
 * Wraps a whole synchronization round: a list of MSyncResult objects plus two boolean log flags.
 * Because the list is typed as the base class, it can hold any subclass, and each element's
 * overridden getJavaEntityClassName reports its own type.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using System.Collections.Generic;

namespace MOT.Communication.Datatypes.Sync
{
    public class MSyncronizationOverallResult : BindableBase, IBean
    {
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.sync.MSyncronizationOverallResult";
        }

        /// <summary>
        /// Null until assigned, and an empty list is a separate state from null for any reader.
        /// </summary>
        public List<MSyncResult> Result
        {
            get
            {
                return _Result;
            }
            set
            {
                SetProperty(ref _Result, value, "Result");
            }
        }
        /// <summary>
        /// Both flags default to false and are set independently of each other and of Result.
        /// </summary>
        public bool SendLogRequested
        {
            get
            {
                return _SendLogRequested;
            }
            set
            {
                SetProperty(ref _SendLogRequested, value, "SendLogRequested");
            }
        }
        public bool StartupLogRequest
        {
            get
            {
                return _StartupLogRequest;
            }
            set
            {
                SetProperty(ref _StartupLogRequest, value, "StartupLogRequest");
            }
        }

        #region
        private List<MSyncResult> _Result;
        private bool _SendLogRequested;
        private bool _StartupLogRequest;

        #endregion
    }
}
