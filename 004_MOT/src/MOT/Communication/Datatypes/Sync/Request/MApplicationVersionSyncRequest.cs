/*
 * Sync request that reports an application's type, subtype and version string. It extends
 * MSyncRequest, so the key and last-sync fields come along.
 */
using System;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using MOT.Communication.Datatypes.Sync;

namespace MOT.Communication.Datatypes.Sync.Request {
	public class MApplicationVersionSyncRequest : MSyncRequest {
		System.Int32 _AppSubType;
		Int32 _AppType;
		/// <summary>
		/// AppType and AppSubType are plain ints with no constants defined here. AppVersion is free
		/// text.
		/// </summary>
		System.String _AppVersion;

		public override System.String getJavaEntityClassName () { return "ch.evvirel.mlogistics.monomot.comm.datatypes.sync.request.MApplicationVersionSyncRequest"; } 

		public System.Int32 AppSubType {
			get { return this._AppSubType; }
			set { SetProperty(ref this._AppSubType, value); }
		}

		public Int32 AppType {
			get { return this._AppType; }
			set { SetProperty(ref this._AppType, value); }
		}

		public System.String AppVersion {
			get { return this._AppVersion; }
			set { SetProperty(ref this._AppVersion, value); }
		}
	}
}
