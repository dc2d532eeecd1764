/*
 * Describes one change in CalendarStorage: Type says what kind of change it is, and Items holds
 * the added or modified items. Removed rows are listed by motid and by server id, and ServerCid
 * holds the type code that callers pass, 0 in some calls.
 */
using System;
using System.Collections.Generic;
using MOT.Communication.Datatypes.Calendar;

namespace MOT.Storage
{
    public class StorageChangedEventArgs : EventArgs
    {
        public StorageChangedEventArgs(StorageChangeType type, IEnumerable<MCalendarItem> items, IEnumerable<long> removedMotIds, int serverCid, IEnumerable<int> removedServerIds)
        {
            Type = type;
            Items = items;
            RemovedMotIds = removedMotIds;
            ServerCid = serverCid;
            RemovedServerIds = removedServerIds;
        }

        public StorageChangeType Type { get; private set; }
        public IEnumerable<MCalendarItem> Items { get; private set; }
        public IEnumerable<long> RemovedMotIds { get; private set; }
        public int ServerCid { get; private set; }
        public IEnumerable<int> RemovedServerIds { get; private set; }
    }
}
