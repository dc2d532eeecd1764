/*
 * Describes which parts to synchronize, as a list of keyed parameters or as a full-sync marker.
 * CalculateSyncDiff compares a pending set against another one.
 */
using System.Collections.Generic;
using System.Linq;

namespace MOT.Synchronization
{
	/// <summary>
	/// One requested sync item. Skip marks items already handed on by CalculateSyncDiff, which
	/// removes them on its next pass.
	/// </summary>
	public class SynchSetParameter
    {
        public string Key { get; set; }
        public object Parameter { get; set; }
        public bool Skip { get; set; }

        public static SynchSetParameter FromKey(string key)
        {
            return new SynchSetParameter { Key = key };
        }

        public static SynchSetParameter FromKeyAndParam(string key, object parameter)
        {
            return new SynchSetParameter { Key = key, Parameter = parameter };
        }
    }

	public class SyncSet
    {
        /// <summary>
        /// Full sets built by GetFullSyncSet keep this list empty.
        /// </summary>
        public List<SynchSetParameter> SyncParams { get; set; } = new List<SynchSetParameter>();
        public bool IsFullSync { get; private set; }
        public bool Hard { get; set; } = true;

        public SyncSet()
        {
            
        }

        public SyncSet(string[] set)
        {
            SyncParams.AddRange(set.Select(x => new SynchSetParameter { Key = x }));
        }

        public SyncSet(SynchSetParameter[] set)
        {
            SyncParams.AddRange(set);
        }

        public SyncSet(List<SynchSetParameter> set)
        {
            SyncParams.AddRange(set);
        }

        /// <summary>
        /// Compares keys by ordinal string equality.
        /// </summary>
        public bool Contains(string key)
        {
            return SyncParams.FirstOrDefault(x => x.Key == key) != null;
        }

        /// <summary>
        /// Returns null when both sets are full. When only the argument is full, it takes this
        /// set's list itself (not a copy), so removing skipped items and marking the rest Skip also
        /// changes this set. In every other case the argument is returned unchanged.
        /// </summary>
        public SyncSet CalculateSyncDiff(SyncSet syncSet)
        {
            if (syncSet.IsFullSync && IsFullSync)
            {
                return null;
            }
            if (syncSet.IsFullSync && !IsFullSync)
            {
                syncSet.SyncParams = SyncParams ?? new List<SynchSetParameter>();

                syncSet.SyncParams.RemoveAll(x => x.Skip);

                foreach (var param in syncSet.SyncParams)
                {
                    param.Skip = true;
                }
            }

            return syncSet;
        }

        /// <summary>
        /// The only way to set IsFullSync, since its setter is private.
        /// </summary>
        public static SyncSet GetFullSyncSet(bool hard)
        {
            return new SyncSet
            {
                IsFullSync = true,
                Hard = hard
            };
        }

        public static SyncSet From(string[] keys) => new SyncSet(keys);
        public static SyncSet From(SynchSetParameter[] set) => new SyncSet(set);
        public static SyncSet From(List<SynchSetParameter> set) => new SyncSet(set);
    }
}
