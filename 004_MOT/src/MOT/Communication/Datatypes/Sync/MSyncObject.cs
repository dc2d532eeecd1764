/*
 * Describes one synchronized item as a bindable bean: an integer Id, the strings HID and Key, a
 * Hash, a Deleted flag and an untyped Value. MSyncResult collects these in its SyncList.
 * ChangeTaskStatusResultSyncObject derives from this class and overrides the virtual
 * getJavaEntityClassName, so each subclass reports its own name.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Sync
{
    public class MSyncObject : BindableBase, IBean
    {
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.sync.MSyncObject";
        }

        /// <summary>
        /// Defaults to false, and because a bool cannot be null there is no unknown state.
        /// </summary>
        public bool Deleted
        {
            get
            {
                return _Deleted;
            }
            set
            {
                SetProperty(ref _Deleted, value, "Deleted");
            }
        }
        public string HID
        {
            get
            {
                return _HID;
            }
            set
            {
                SetProperty(ref _HID, value, "HID");
            }
        }
        public long Hash
        {
            get
            {
                return _Hash;
            }
            set
            {
                SetProperty(ref _Hash, value, "Hash");
            }
        }
        public int Id
        {
            get
            {
                return _Id;
            }
            set
            {
                SetProperty(ref _Id, value, "Id");
            }
        }
        public string Key
        {
            get
            {
                return _Key;
            }
            set
            {
                SetProperty(ref _Key, value, "Key");
            }
        }
        /// <summary>
        /// Typed as object, so it can hold any value or boxed struct. Callers must cast it back to
        /// the type they expect.
        /// </summary>
        public object Value
        {
            get
            {
                return _Value;
            }
            set
            {
                SetProperty(ref _Value, value, "Value");
            }
        }

        #region
        private bool _Deleted;
        private string _HID;
        private long _Hash;
        private int _Id;
        private string _Key;
        private object _Value;

        #endregion
    }
}
