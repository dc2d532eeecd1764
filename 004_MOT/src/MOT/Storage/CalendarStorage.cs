/*
 * Keeps calendar items in a local table, one row per item, with the item itself in the value
 * column and its type code, local motid, server id, time span and a removed flag in separate
 * columns for filtering. Reads filter on the type code, and some also test the server id against
 * -1 or the removed flag. Writes first delete the rows that match by motid or by server id and
 * then bulk-insert, so storing an item replaces any earlier copy. Every change is reported through
 * StorageChanged, with removals and additions sent as separate events. Initialize creates the
 * sequence that CreateBulk draws new motids from and the table that every query reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase.Utilities;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Calendar;
using MOT.DB;
using MOT.Extensions;
using MOT.ViewModel.ResourceCalendar;

namespace MOT.Storage
{
    public class CalendarStorage
    {
        /// <summary>
        /// Selects rows by their server id: Confirmed means serverid is not -1 and Unconfirmed
        /// means serverid is -1. GetByType accepts only the three named values, so 0 or any other
        /// value throws ArgumentOutOfRangeException.
        /// </summary>
        [Flags]
        public enum CalendarStatusFilterType
        {
            Confirmed = 0x1,
            Unconfirmed = 0x2,
            All = Confirmed | Unconfirmed
        }

        /// <summary>
        /// Raised synchronously on the calling thread by NotifyStorageChanged, and only when the
        /// arguments carry at least one item or id.
        /// </summary>
        public event EventHandler<StorageChangedEventArgs> StorageChanged;

        private const string TbName = "tbcalendar";

        /// <summary>
        /// Type codes stored in the type column. Every Get and Remove method below, apart from
        /// GetCalendarItems, filters on one or two of these codes.
        /// </summary>
        public const int ResourceCalendarCid = 10006;
        public const int ResourceAdditionalCalendarCid = 10502;

        public const int TaskWorkCid = 10239;
        public const int TaskAllocCid = 10008;
        public const int AbsenceRequestCid = 10470;
        public const int ProjectAllocCid = 10643;

        /// <summary>
        /// Creates the sequence before the table because CreateBulk calls NextValOfSequence on it
        /// for new motids. The removed column defaults to 0, which is the value GetCalendarItems
        /// requires. Returns the result of CreateTable.
        /// </summary>
        public bool Initialize()
        {
            var db = MLApplication.MLInstance.DB;
            db.CreateSequence("tbcalendar");
            var sql = string.Format(@"create table {0}(
                                    id integer primary key autoincrement, 
                                    motid text, 
                                    serverid integer, 
                                    type integer,
                                    begin integer, 
                                    end integer, 
                                    removed integer default 0, 
                                    value blob not null
                                    )", TbName);
            return db.CreateTable(TbName, sql, 7);
        }

        /// <summary>
        /// Joins the codes into an IN list, so { 10006, 10470 } gives "type in (10006,10470)", and
        /// then adds the serverid test for the filter. Unlike GetCalendarItems it does not check
        /// the removed column, so rows flagged by SetRemoved are still returned. The projection to
        /// Value is deferred until the result is enumerated.
        /// </summary>
        private IEnumerable<MCalendarItem> GetByType(int[] types, CalendarStatusFilterType filter = CalendarStatusFilterType.All)
        {
            var inValue = string.Empty;
            foreach (var i in types)
            {
                if (inValue.Length > 0)
                    inValue += ",";
                inValue += i;
            }

            var query = $"select * from {TbName} where type in ({inValue})";

            switch (filter)
            {
                case CalendarStatusFilterType.Confirmed:
                    query += " and serverid <> -1";
                    break;
                case CalendarStatusFilterType.Unconfirmed:
                    query += " and serverid = -1";
                    break;
                case CalendarStatusFilterType.All:
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(filter));
            }

            return
                MLApplication.MLInstance.DB.ExecuteQuery<CalendarStorageEntry>(query)
                    .Select(c => c.Value);
        }

        public IEnumerable<MCalendarItem> GetResourceCalendars()
        {
            return
                GetByType(new int[] { ResourceCalendarCid }, CalendarStatusFilterType.All);
        }

        public IEnumerable<MCalendarItem> GetResourceAdditionalCalendars()
        {
            return
                GetByType(new int[] { ResourceAdditionalCalendarCid }, CalendarStatusFilterType.All);
        }

        public IEnumerable<MCalendarItem> GetUnconfirmedResourceAdditionalCalendars()
        {
            return
                GetByType(new int[] { ResourceAdditionalCalendarCid }, CalendarStatusFilterType.Unconfirmed);
        }

        public IEnumerable<MCalendarItem> GetConfirmedResourceAdditionalCalendars()
        {
            return
                GetByType(new int[] { ResourceAdditionalCalendarCid }, CalendarStatusFilterType.Confirmed);
        }

        public IEnumerable<MCalendarItem> GetTaskWorks()
        {
            return
                GetByType(new int[] { TaskWorkCid }, CalendarStatusFilterType.All);
        }

        public IEnumerable<MCalendarItem> GetAbsenceRequests()
        {
            return
                GetByType(new int[] { AbsenceRequestCid }, CalendarStatusFilterType.All);
        }

        public IEnumerable<MCalendarItem> GetTaskAllocs()
        {
            return
                GetByType(new int[] { TaskAllocCid }, CalendarStatusFilterType.All);
        }

        public IEnumerable<MCalendarItem> GetProjectAllocs()
        {
            return
                GetByType(new int[] { ProjectAllocCid }, CalendarStatusFilterType.All);
        }

        /// <summary>
        /// Returns resource calendars and absence requests together, copied into an array so that
        /// the query runs once, here.
        /// </summary>
        public IEnumerable<MCalendarItem> GetResourceCalendarItems()
        {
            var items =
                GetByType(new int[] { ResourceCalendarCid, AbsenceRequestCid }, CalendarStatusFilterType.All).ToArray();

            return items;
        }

        /// <summary>
        /// Takes comma-separated id lists, so serverIds "12, 15" gives [12, 15] and a null list
        /// gives an empty one. If both lists are empty it returns before deleting anything and
        /// raises no event. A non-numeric entry throws FormatException before the delete runs. Only
        /// rows of the given type are deleted, and the event passes cid as ServerCid.
        /// </summary>
        private void RemoveByType(int cid, string motIds = null, string serverIds = null)
        {
            motIds = motIds ?? string.Empty;
            serverIds = serverIds ?? string.Empty;

            if (string.IsNullOrEmpty(motIds) && string.IsNullOrEmpty(serverIds)) return;

            var intMotIds =
                string.IsNullOrEmpty(motIds)
                    ? Enumerable.Empty<long>()
                    : motIds.Split(',').Select(id => long.Parse(id.Trim())).ToList();
            var intServerIds =
                string.IsNullOrEmpty(serverIds)
                    ? Enumerable.Empty<int>()
                    : serverIds.Split(',').Select(id => int.Parse(id.Trim())).ToList();

            var db = MLApplication.MLInstance.DB;
            var sql =
                $"delete from {TbName} where (motid in ({string.Join(",", intMotIds)}) or serverid in ({string.Join(",", intServerIds)})) and type = {cid}";
            db.ExecSql(sql);

            var args = new StorageChangedEventArgs(StorageChangeType.Removed, null, intMotIds, cid, intServerIds);
            NotifyStorageChanged(args);
        }

        /// <summary>
        /// Drops events that carry nothing, so a removal or insert with empty id and item lists
        /// never reaches subscribers. Count() enumerates each sequence once.
        /// </summary>
        private void NotifyStorageChanged(StorageChangedEventArgs args)
        {
            if ((args.Items == null || args.Items.Count() == 0) &&
                (args.RemovedMotIds == null || args.RemovedMotIds.Count() == 0) &&
                (args.RemovedServerIds == null || args.RemovedServerIds.Count() == 0))
                return;

            if (StorageChanged != null)
                StorageChanged(this, args);
        }


        /// <summary>
        /// The ids are comma-separated server ids, not motids.
        /// </summary>
        public void RemoveResourceCalendars(string ids)
        {
            RemoveByType(ResourceCalendarCid, null, ids);
        }

        /// <summary>
        /// Materializes ids once so that the SQL and the event see the same values. The event
        /// passes 0 as ServerCid and no server ids.
        /// </summary>
        public void RemoveResourceAdditionalCalendarsByMotId(IEnumerable<long> ids)
        {
            var db = MLApplication.MLInstance.DB;
            var motIds = ids as IList<long> ?? ids.ToList();
            try
            {
                var sql = string.Format("delete from {0} where motid in ({1}) and type = {2}", 
                    TbName, string.Join(",", motIds), ResourceAdditionalCalendarCid);
                db.ExecSql(sql);
            }
            catch (Exception)
            {
                throw;
            }

            NotifyStorageChanged(new StorageChangedEventArgs(StorageChangeType.Removed, null, motIds, 0, null));
        }


        /// <summary>
        /// Same pattern by server id. Here the event does carry the type code as ServerCid.
        /// </summary>
        public void RemoveResourceAdditionalCalendarsByServerId(IEnumerable<int> ids)
        {
            var db = MLApplication.MLInstance.DB;
            var serverIds = ids as IList<int> ?? ids.ToList();
            try
            {
                var sql = string.Format("delete from {0} where serverid in ({1}) and type = {2}", TbName, string.Join(",", serverIds), ResourceAdditionalCalendarCid);
                db.ExecSql(sql);
            }
            catch(Exception)
            {
                throw;
            }

            NotifyStorageChanged(new StorageChangedEventArgs(StorageChangeType.Removed, null, null, ResourceAdditionalCalendarCid, serverIds));
        }

        public void RemoveTaskWorks(string ids)
        {
            RemoveByType(TaskWorkCid, null, ids);
        }

        public void RemoveTaskAllocs(string ids)
        {
            RemoveByType(TaskAllocCid, null, ids);
        }

        public void RemoveProjectAllocs(string ids)
        {
            RemoveByType(ProjectAllocCid, null, ids);
        }

        /// <summary>
        /// Note the parameter order: server ids come first here but second in RemoveByType, so the
        /// two are swapped in the call.
        /// </summary>
        public void RemoveAbsenceRequests(string serverIds, string motIds)
        {
            RemoveByType(AbsenceRequestCid, motIds, serverIds);
        }

        /// <summary>
        /// Replaces stored items with the given ones, one delete per Cid group followed by a single
        /// insert of everything. For example, A (Cid 10008, MotId "-1", Id 5) and B (Cid 10008,
        /// MotId "42", Id 7) give "delete … where (motid in (42) or serverid in (5)) and type =
        /// 10008". An item that has a motid is matched only by its motid, and one without a motid
        /// only by its server id.
        /// </summary>
        public void SynchronizeBulk(IEnumerable<MCalendarItem> items)
        {
            var itemsList = items as IList<MCalendarItem> ?? items.ToList();

            var db = MLApplication.MLInstance.DB;
            var group = itemsList.GroupBy(i => i.Cid);

            foreach(var itemsCidMax in group)
            { 
                // MotId must parse as a long. A bad value throws after the deletes for earlier
                // groups have already run and before anything is inserted.
                var motIds = itemsCidMax.Where(i => i.MotId != "-1").Select(i => long.Parse(i.MotId)).ToList();
                var serverIds = itemsCidMax.Where(i => i.MotId == "-1").Select(i => i.Id).ToList();
                var sql =
                    string.Format("delete from {0} where (motid in ({2}) or serverid in ({1})) and type = {3}", 
                    TbName, string.Join(",", serverIds), string.Join(",", motIds), itemsCidMax.Key);
                db.ExecSql(sql);

                var intMotIds = itemsCidMax.Where(i => i.MotId != "-1").Select(i => long.Parse(i.MotId)).ToList();
                var intServerIds = itemsCidMax.Where(i => i.MotId == "-1").Select(i => i.Id).ToList();

                // notify removals for each cid
                if (intMotIds.Count() > 0 || intServerIds.Count() > 0)
                    NotifyStorageChanged(new StorageChangedEventArgs(StorageChangeType.Removed, null, intMotIds, itemsCidMax.Key, intServerIds));
                    
            }
            // Runs only after every group has been deleted, so the new rows cannot be removed by
            // the deletes above.
            CreateBulk(itemsList);
        }

        /// <summary>
        /// Turns each item into a row. An item with both MotId "-1" and Id -1 gets a fresh motid
        /// from the sequence, but only the row's MotId column changes, and the item held in Value
        /// keeps "-1". Because Select is deferred, sequence values are drawn when mldb.CreateBulk
        /// enumerates entries. One AddedModified event then carries every item, with ServerCid 0.
        /// </summary>
        public void CreateBulk(IEnumerable<MCalendarItem> items)
        {
            var mldb = MLApplication.MLInstance.DB;
            var itemsList = items as List<MCalendarItem> ?? items.ToList();
            var entries = itemsList.Select(item => new CalendarStorageEntry
            {
                Begin = item.Begin,
                End = item.End,
                MotId = (item.MotId == "-1" && item.Id == -1) ? DatabaseUtility.BuildMotId(mldb.NextValOfSequence("tbcalendar")).ToString() : item.MotId,
                ServerId = item.Id,
                Type = item.Cid,
                Value = item
            });
            mldb.CreateBulk(entries);
            NotifyStorageChanged(new StorageChangedEventArgs(StorageChangeType.AddedModified, itemsList, null, 0, null));
        }

        /// <summary>
        /// Deletes the row by motid when MotId is not -1, or by server id together with type, and
        /// then reinserts through CreateBulk. For example, MotId "-1", Id 33, Type 10239 deletes
        /// rows with serverid 33 and type 10239. The removal event is skipped only for an item that
        /// has neither id, which CreateBulk then gives a new motid.
        /// </summary>
        public void Update(MCalendarItem item)
        {
            var db = MLApplication.MLInstance.DB;
            var sql =
                $"delete from {TbName} where (motid <> -1 and motid = {long.Parse(item.MotId)}) or (serverid = {item.Id} and type = {item.Type})";
            db.ExecSql(sql);

            if (!(item.MotId == "-1" && item.Id == -1))
                NotifyStorageChanged(new StorageChangedEventArgs(
                   StorageChangeType.Removed, null, long.Parse(item.MotId).Yield(), item.Type, item.Id.Yield()));

            CreateBulk(item.Yield());
        }

        /// <summary>
        /// Returns items not flagged removed whose span touches the interval, newest begin first.
        /// With an interval of 100..200, an item at 150..300 matches on its begin, one at 50..120
        /// on its end, and one at 50..300 because it spans the whole interval. A null interval
        /// means no time filter, and null or empty types means no type filter.
        /// </summary>
        public IEnumerable<MCalendarItem> GetCalendarItems(MTimeInterval intervall, IEnumerable<int> types = null)
        {
            var db = MLApplication.MLInstance.DB;
            var query = $"select * from {TbName} where removed = 0";
            if (intervall != null)
            {
                // An open start becomes 0, so items from the earliest time on can match.
                var begin = intervall.StartTime.HasValue ? DateTimeUtils.ToJavaMillis(intervall.StartTime.Value) : 0;
                // An open end becomes the largest value, so all items from the start on match.
                var end = intervall.EndTime.HasValue ? DateTimeUtils.ToJavaMillis(intervall.EndTime.Value) : long.MaxValue;
                query += $" and ((begin >= {begin} and begin <= {end}) " +
                         $"or (end >= {begin} and end <= {end}) or (begin < {begin} and end > {end}))";
            }

            if (types != null)
            {
                var inValue = types as int[] ?? types.ToArray();
                if (inValue.Any())
                    query += $" and type in ({(string.Join(", ", inValue))})";
            }

            query += $" order by begin desc";
            
            var res = db.ExecuteQuery<CalendarStorageEntry>(query);
            return res.Select(e => e.Value);
        }



        /// <summary>
        /// Sets the value for the removed column to value, where serverid or motid corresponds.
        /// </summary>
        /// <param name="value">True if the item should be removed</param>
        /// <param name="serverId">serverid which item should be removed</param>
        /// <param name="serverCid">cid of corresponding serverids</param>
        /// <param name="motId">motid which item should be removed</param>
        public void SetRemoved(bool value, int serverId, int serverCid, long motId)
        {
            var db = MLApplication.MLInstance.DB;
            // An id of -1 on either side disables that half of the match. The type column is
            // checked for the server id half.
            var query = string.Format("update {0} set removed = {1} where (serverId <> -1 and serverid = {2} and type = {4}) or (motid <> -1 and motid = {3})"
                , TbName, value ? 1 : 0, serverId, motId, serverCid);

            db.ExecSql(query);

            // An id of -1 is left out of the event, so with both ids at -1 nothing is raised. The
            // event type is Removed even when value is false.
            var intMotIds = motId == -1 ? Enumerable.Empty<long>() : motId.Yield();
            var intServerIds = serverId == -1 ? Enumerable.Empty<int>() : serverId.Yield();
            var args = new StorageChangedEventArgs(StorageChangeType.Removed, null, intMotIds, serverCid, intServerIds);
            NotifyStorageChanged(args);
        }
    }
}
