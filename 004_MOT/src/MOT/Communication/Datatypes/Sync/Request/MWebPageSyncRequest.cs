/*
 * Sync request for web pages. It extends MSyncRequest with an application type, an application
 * version string and a tag string.
 */
using EvviRel.AppBase.Xml;
using MOT.Communication.Datatypes.Sync;

namespace MOT.Communication.Datatypes.Sync.Request
{
    public class MWebPageSyncRequest : MSyncRequest
    {
        int _AppType;
        string _AppVersion;
        /// <summary>
        /// Tag is free text that starts null. AppType defaults to 0 and is not checked against any
        /// constants here.
        /// </summary>
        string _Tag;

        public override System.String getJavaEntityClassName()
        { return "ch.evvirel.mlogistics.monomot.comm.datatypes.sync.request.MWebPageSyncRequest"; }

        public int AppType
        {
            get { return this._AppType; }
            set { SetProperty(ref this._AppType, value); }
        }

        public System.String AppVersion
        {
            get { return this._AppVersion; }
            set { SetProperty(ref this._AppVersion, value); }
        }

        public System.String Tag
        {
            get { return this._Tag; }
            set { SetProperty(ref this._Tag, value); }
        }

    }
}
