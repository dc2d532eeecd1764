/*
 * Extends MSyncResult with six removal lists for calendar-related items, one per kind of entry.
 * The inherited RemovedIds is an int array, but each list here is held as a single string, and
 * this class does no splitting or parsing of it. All six start null and stay null until set.
 */
namespace MOT.Communication.Datatypes.Sync
{
    public class MCalendarItemSyncResult : MSyncResult
    {
        /// <summary>
        /// Returns this subclass's own dotted Java-style name instead of the base one.
        /// </summary>
        public override string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.sync.MCalendarItemSyncResult";
        }

        /// <summary>
        /// Each setter passes its property name to SetProperty as a literal string, so renaming a
        /// property means updating that string as well.
        /// </summary>
        public string RemovedAbsenceRequestIds
        {
            get
            {
                return _RemovedAbsenceRequestIds;
            }
            set
            {
                SetProperty(ref _RemovedAbsenceRequestIds, value, "RemovedAbsenceRequestIds");
            }
        }
        public string RemovedProjectAllocIds
        {
            get
            {
                return _RemovedProjectAllocIds;
            }
            set
            {
                SetProperty(ref _RemovedProjectAllocIds, value, "RemovedProjectAllocIds");
            }
        }
        public string RemovedResourceAddtionalCalendarIds
        {
            get
            {
                return _RemovedResourceAddtionalCalendarIds;
            }
            set
            {
                SetProperty(ref _RemovedResourceAddtionalCalendarIds, value, "RemovedResourceAddtionalCalendarIds");
            }
        }
        public string RemovedResourceCalendarIds
        {
            get
            {
                return _RemovedResourceCalendarIds;
            }
            set
            {
                SetProperty(ref _RemovedResourceCalendarIds, value, "RemovedResourceCalendarIds");
            }
        }
        public string RemovedTaskAllocIds
        {
            get
            {
                return _RemovedTaskAllocIds;
            }
            set
            {
                SetProperty(ref _RemovedTaskAllocIds, value, "RemovedTaskAllocIds");
            }
        }
        public string RemovedTaskWorkIds
        {
            get
            {
                return _RemovedTaskWorkIds;
            }
            set
            {
                SetProperty(ref _RemovedTaskWorkIds, value, "RemovedTaskWorkIds");
            }
        }

        #region
        /// <summary>
        /// Backing fields for the six removal lists. None has an initializer, so readers must
        /// expect null.
        /// </summary>
        private string _RemovedAbsenceRequestIds;
        private string _RemovedProjectAllocIds;
        private string _RemovedResourceAddtionalCalendarIds;
        private string _RemovedResourceCalendarIds;
        private string _RemovedTaskAllocIds;
        private string _RemovedTaskWorkIds;

        #endregion
    }
}
