/*
 * Holds the parameters for a sync-set query: the set of ids to sync, plus an optional task-id list
 * with flags saying whether a task-id policy applies and whether that list excludes rather than
 * includes. The values are fixed at construction and only read afterwards.
 */
using EvviRel.AppBase.Utilities;
using EvviRel.AppBase.Utils;
using System.Linq;

namespace MOT.Synchronization
{
    public class SyncSetQryParams
    {
        private readonly Set<int> _syncSet;
        private readonly bool _taskIdsPolicyEnabled;
        private readonly bool _isExcludeTaskIdsMode;
        private readonly int[] _taskIDs;

        public SyncSetQryParams(Set<int> syncSet, bool taskIdsPolicyEnabled = false, bool excludeMode = false, int[] taskIDs = null)
        {
            _syncSet = syncSet;
            _taskIdsPolicyEnabled = taskIdsPolicyEnabled;
            _isExcludeTaskIdsMode = excludeMode;
            _taskIDs = taskIDs;
        }

        public Set<int> SyncSet => _syncSet;

        public int[] GetTaskIDs()
        {
            // A null or empty list becomes the single-element array {-1}, so callers always get at
            // least one id. A list such as {4, 7} is returned unchanged.
            return _taskIDs.IsNullOrEmpty() ? new int[] { -1 } : _taskIDs;
        }

        internal bool IsTaskIdsPolicyEnabled => _taskIdsPolicyEnabled;

        internal bool IsExcludingMode => _isExcludeTaskIdsMode;

        public override string ToString()
        {
            return $"syncSet:[{string.Join(", ", _syncSet.OrEmptyIfNull())}] - taskIdsPolicyEnabled: '{_taskIdsPolicyEnabled}' " +
                $"- excludeMode: '{_isExcludeTaskIdsMode}' - taskIDs: [{string.Join(", ", _taskIDs.OrEmptyIfNull())}]";
        }
    }
}
