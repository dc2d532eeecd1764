/*
 * Base per-item sync request object. It holds a data version string, a 64-bit hash, an int id and
 * a key. The task, delivery and calendar item request objects derive from it.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using MOT.Communication.Datatypes.Sync;

namespace MOT.Communication.Datatypes.Sync.Request {
    public class MSyncRequestObject : BindableBase, IBean {
        /// <summary>
        /// DataVersion and Key are free strings that start null. Hash and Id default to 0 until
        /// set.
        /// </summary>
        string _DataVersion;
        private long _Hash;
        private int _Id;
        string _Key;

        public virtual System.String getJavaEntityClassName() { return "ch.evvirel.mlogistics.monomot.comm.datatypes.sync.request.MSyncRequestObject"; }

        public string DataVersion {
            get { return this._DataVersion; }
            set { SetProperty(ref this._DataVersion, value); }
        }

        public long Hash {
            get { return this._Hash; }
            set { SetProperty(ref this._Hash, value); }
        }

        public int Id {
            get { return this._Id; }
            set { SetProperty(ref this._Id, value); }
        }

        public string Key {
            get { return this._Key; }
            set { SetProperty(ref this._Key, value); }
        }

    }
}
