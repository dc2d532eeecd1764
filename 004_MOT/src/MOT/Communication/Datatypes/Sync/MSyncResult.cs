/*
 * Base type for the per-area synchronization results; the Sync subclasses derive from it and add
 * their own fields. It carries an error message, a Key, the last id, an optional last sync date,
 * an int array of removed ids and a list of MSyncObject items. getJavaEntityClassName is virtual,
 * so a result held as an MSyncResult still returns its subclass's name.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using System;
using System.Collections.Generic;

namespace MOT.Communication.Datatypes.Sync
{
    public class MSyncResult : BindableBase, IBean
    {
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.sync.MSyncResult";
        }

        public string ErrorMessage
        {
            get
            {
                return _ErrorMessage;
            }
            set
            {
                SetProperty(ref _ErrorMessage, value, "ErrorMessage");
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
        public int LastId
        {
            get
            {
                return _LastId;
            }
            set
            {
                SetProperty(ref _LastId, value, "LastId");
            }
        }
        /// <summary>
        /// Nullable, so a result with no date (null) can be told apart from any real DateTime
        /// value.
        /// </summary>
        public DateTime? LastSyncDate
        {
            get
            {
                return _LastSyncDate;
            }
            set
            {
                SetProperty(ref _LastSyncDate, value, "LastSyncDate");
            }
        }
        /// <summary>
        /// An array rather than a list. Null and an empty array are different states to a reader.
        /// </summary>
        public int[] RemovedIds
        {
            get
            {
                return _RemovedIds;
            }
            set
            {
                SetProperty(ref _RemovedIds, value, "RemovedIds");
            }
        }
        public List<MSyncObject> SyncList
        {
            get
            {
                return _SyncList;
            }
            set
            {
                SetProperty(ref _SyncList, value, "SyncList");
            }
        }

        #region
        private string _ErrorMessage;
        private string _Key;
        private int _LastId;
        private DateTime? _LastSyncDate;
        private int[] _RemovedIds;
        private List<MSyncObject> _SyncList;

        #endregion
    }
}
