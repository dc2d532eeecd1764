/*
 * Coordinates data synchronisation between registered handlers and the server, from a background
 * loop or on demand. Each Synchronize call collects requests from due handlers (or lets
 * query-capable ones sync themselves) and runs the standalone query handlers. It then sends all
 * requests in one RPC and passes each result to the handler registered under its key, repeating
 * with follow-ups for up to 100 exchanges. Background and forced syncs share one lock, so only one
 * Synchronize runs at a time. Per-key dates live in a static cache backed by their own table,
 * shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using EvviRel.AppBase;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.WeakEvents;
using MOT.Communication.Datatypes.Sync;
using MOT.Communication.Datatypes.Sync.Request;

namespace MOT.Synchronization
{
    /// <summary>
    /// Runs the synchronisation with the server. Request handlers build an MSyncRequest and accept
    /// the server's MSyncResult (again and again while they return a follow-up request); query
    /// handlers fetch their data themselves. A background thread syncs all handlers at the pace of
    /// the scheduler, each handler every Frequency()-th round; ForceNow syncs at once.
    /// </summary>
    public class SynchronizationManager
    {
        public enum ThreadStatus
        {
            Stopped,
            Active,
            /// <summary>Like Active, but the first round only waits.</summary>
            ActiveSkipFirst
        }

        /// <summary>
        /// Two columns: the key as primary key and the date as DateTime ticks.
        /// </summary>
        private const string SyncDateTable = "tbsynchronizationdate";
        private const string SyncMethod = "synchronize";
        /// <summary>
        /// Passed to ExecRpcSynch as the timeout of each exchange.
        /// </summary>
        private const int SyncTimeout = 60;
        /// <summary>
        /// Caps the request/follow-up exchanges of one Synchronize at 100, so handlers that keep
        /// returning follow-ups cannot loop forever.
        /// </summary>
        private const int MaxRounds = 100;

        /// <summary>
        /// Guards the static date cache and its table for all instances together.
        /// </summary>
        private static readonly object DatesLock = new object();
        /// <summary>
        /// Null means not loaded yet; Dates() loads it from the table on its next call.
        /// </summary>
        private static Dictionary<string, DateTime> _dates;
        /// <summary>
        /// Set once the clear-event handler has been subscribed, so it is added only once per
        /// process.
        /// </summary>
        private static bool _watchingClear;

        private readonly SynchronizationScheduler _scheduler;
        private readonly object _syncLock = new object();
        private readonly List<ISynchronizationHandler> _handlers = new List<ISynchronizationHandler>();
        private readonly List<IQuerySyncHandler> _queryHandlers = new List<IQuerySyncHandler>();
        /// <summary>
        /// Keys are only ever added here; removing a handler leaves its key in the set.
        /// </summary>
        private readonly HashSet<string> _keys = new HashSet<string>();
        private Thread _thread;
        /// <summary>
        /// Volatile because Stop and Start write it from other threads while the loop reads it.
        /// </summary>
        private volatile ThreadStatus _status = ThreadStatus.Stopped;
        /// <summary>
        /// Background round counter, so the first round is 1; forced syncs pass 0 instead.
        /// </summary>
        private long _round;

        public SynchronizationManager(SynchronizationScheduler scheduler)
        {
            _scheduler = scheduler;
        }

        /// <summary>
        /// When set, handlers that can also query sync themselves do so instead of sending a request.
        /// </summary>
        public bool SyncQuery { get; set; }

        public bool LastSynchError { get; private set; }

        public ThreadStatus Status => _status;

        /// <summary>
        /// True while the background thread runs.
        /// </summary>
        public bool Alive => _thread != null && _thread.IsAlive;

        /// <summary>
        /// True while the background thread is meant to run, i.e. started and not stopped.
        /// </summary>
        public bool Active => _status != ThreadStatus.Stopped;

        public event EventHandler SynchronizationNotification;

        public SmartWeakEvent<EventArgs> SynchronizationNotificationEvt { get; } = new SmartWeakEvent<EventArgs>();

        #region handlers

        public void RegisterHandler(ISynchronizationHandler handler)
        {
            if (handler == null) return;
            lock (_handlers)
            {
                // A handler with the same key replaces the earlier one, so each key has at most
                // one handler.
                _handlers.RemoveAll(h => h.GetKey() == handler.GetKey());
                _handlers.Add(handler);
            }
            RegisterSynchronizationKey(handler.GetKey());
        }

        public bool RemoveHandler(ISynchronizationHandler handler)
        {
            lock (_handlers)
            {
                // Removes by Equals, not by key; a null handler returns false.
                return handler != null && _handlers.Remove(handler);
            }
        }

        public void RegisterQueryHandler(IQuerySyncHandler handler)
        {
            if (handler == null) return;
            lock (_queryHandlers)
            {
                _queryHandlers.RemoveAll(h => h.GetKey() == handler.GetKey());
                _queryHandlers.Add(handler);
            }
            RegisterSynchronizationKey(handler.GetKey());
        }

        public bool RemoveQueryHandler(IQuerySyncHandler handler)
        {
            lock (_queryHandlers)
            {
                return handler != null && _queryHandlers.Remove(handler);
            }
        }

        /// <summary>
        /// Makes a key known whose data is synchronised outside the handlers; Reset clears its date too.
        /// </summary>
        public void RegisterSynchronizationKey(string key)
        {
            lock (_keys)
            {
                _keys.Add(key);
            }
        }

        private List<ISynchronizationHandler> Handlers()
        {
            List<ISynchronizationHandler> list;
            lock (_handlers)
            {
                // A copy, so Synchronize iterates without holding the lock; registrations made
                // during a sync take effect in the next one.
                list = new List<ISynchronizationHandler>(_handlers);
            }
            // The task list is always synchronised; the tasks model is not registered by anyone.
            var taskModel = MLApplication.MLInstance?.MOTModel?.TaskModel;
            if (taskModel != null && list.All(h => h.GetKey() != taskModel.GetKey()))
            {
                // Put first, so the task list request precedes the others.
                list.Insert(0, taskModel);
            }
            return list;
        }

        private List<IQuerySyncHandler> QueryHandlers()
        {
            lock (_queryHandlers)
            {
                return new List<IQuerySyncHandler>(_queryHandlers);
            }
        }

        #endregion

        #region thread

        public void Start(ThreadStatus status)
        {
            // Status is set before the check, so Start on a running thread changes its mode;
            // ActiveSkipFirst matters only when a new thread is created, since a running one is
            // just woken.
            _status = status;
            _scheduler.ForceInfiniteWait = false;
            if (_thread != null && _thread.IsAlive)
            {
                _scheduler.WakeUp();
                return;
            }
            bool skipFirst = status == ThreadStatus.ActiveSkipFirst;
            _thread = new Thread(() => Run(skipFirst)) { IsBackground = true, Name = "SynchronizationManager" };
            _thread.Start();
        }

        public void Stop()
        {
            // The thread is not joined: it leaves its loop once the current sync or scheduler wait
            // returns.
            _status = ThreadStatus.Stopped;
            _scheduler.Stop();
        }

        private void Run(bool skipFirst)
        {
            while (_status != ThreadStatus.Stopped)
            {
                // With skipFirst, the first pass goes straight to the scheduler wait.
                if (!skipFirst)
                {
                    try
                    {
                        lock (_syncLock)
                        {
                            // Incremented under the lock, so rounds are numbered in the order they
                            // run.
                            _round++;
                            Synchronize(SyncSet.GetFullSyncSet(false), false, _round);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Logged and swallowed, so one failed round does not end the thread.
                        EvviRel.AppBase.Log.Logger.error(ex);
                    }
                }
                skipFirst = false;
                // Checked again so that a Stop during the sync does not wait for another scheduled
                // round.
                if (_status == ThreadStatus.Stopped) break;
                _scheduler.Schedule();
            }
        }

        /// <summary>
        /// After the data was cleared: forgets every synchronisation date and starts the rounds anew.
        /// </summary>
        public void Reset()
        {
            lock (DatesLock)
            {
                // An empty dictionary rather than null, so the cache counts as loaded and is not
                // reread from the table just emptied.
                _dates = new Dictionary<string, DateTime>();
                ExecDates(db => db.ExecSql("delete from " + SyncDateTable));
            }
            // The next background round is 1, where every handler is due whatever its frequency.
            _round = 0;
            LastSynchError = false;
        }

        #endregion

        #region force

        public void ForceNow()
        {
            ForceNow(SyncSet.GetFullSyncSet(true));
        }

        public void ForceNow(params string[] keys)
        {
            ForceNow(SyncSet.From(keys));
        }

        public void ForceNow(params SynchSetParameter[] parameters)
        {
            ForceNow(SyncSet.From(parameters));
        }

        public void ForceNow(SyncSet syncSet)
        {
            lock (_syncLock)
            {
                // Round 0 makes every handler due, and the set's Hard flag becomes the forced flag
                // given to query handlers. This call blocks while a background round holds the
                // lock.
                Synchronize(syncSet, syncSet.Hard, 0);
            }
        }

        public Task ForceNowAsync()
        {
            return ForceNowAsync(null, SyncSet.GetFullSyncSet(true));
        }

        public Task ForceNowAsyncAll()
        {
            return ForceNowAsync();
        }

        public Task ForceNowAsync(CancellationToken? ct, params SynchSetParameter[] parameters)
        {
            return ForceNowAsync(ct, SyncSet.From(parameters));
        }

        public Task ForceNowAsync(CancellationToken? ct, SyncSet syncSet)
        {
            // The sync runs on the thread pool; the token can only keep it from starting and does
            // not stop a sync already running.
            return Task.Run(() => ForceNow(syncSet), ct ?? CancellationToken.None);
        }

        #endregion

        /// <summary>
        /// One synchronisation of the handlers in the set. Round 0 is a forced sync, which ignores
        /// the handlers' frequency.
        /// </summary>
        protected virtual void Synchronize(SyncSet syncSet, bool forced, long round)
        {
            bool error = false;
            var requestHandlers = new Dictionary<string, ISynchronizationHandler>();
            var requests = new List<MSyncRequest>();
            var queried = new HashSet<string>();

            foreach (var handler in Handlers())
            {
                string key = handler.GetKey();
                // The callers ask for the task list by TasksModel.SYNC_KEY ("TASKLIST"), also where
                // a derived tasks model keeps its data under a key of its own.
                string asked = handler is MOT.Model.TasksModel && !InSet(syncSet, key) && InSet(syncSet, MOT.Model.TasksModel.SYNC_KEY) ? MOT.Model.TasksModel.SYNC_KEY : key;
                // Handlers outside the set, or not due in this round, contribute nothing; in a
                // forced sync every handler in the set is due.
                if (!InSet(syncSet, asked) || !Due(handler.Frequency(), round)) continue;
                // With SyncQuery on, a handler that is also a query handler syncs itself and is
                // remembered, so the loop below does not query it a second time.
                if (SyncQuery && handler is IQuerySyncHandler qh)
                {
                    error |= !Query(qh, forced, Parameter(syncSet, asked));
                    queried.Add(key);
                    continue;
                }
                try
                {
                    var request = handler.CreateSyncRequest();
                    if (request == null) continue;
                    // A request without a key gets the handler's, which is how its result finds
                    // the way back; if two requests share a key, the later handler receives the
                    // result.
                    if (request.Key == null) request.Key = key;
                    requestHandlers[request.Key] = handler;
                    requests.Add(request);
                }
                catch (Exception ex)
                {
                    EvviRel.AppBase.Log.Logger.error(ex);
                    error = true;
                }
            }

            // Standalone query handlers run in every sync whose set contains their key; their
            // frequency is not checked.
            foreach (var qh in QueryHandlers())
            {
                string key = qh.GetKey();
                if (queried.Contains(key) || !InSet(syncSet, key)) continue;
                error |= !Query(qh, forced, Parameter(syncSet, key));
            }

            int rounds = 0;
            // Ends when no handler returns a follow-up or after MaxRounds exchanges: rounds is 0
            // to 99 on entry, so at most 100 RPC calls are made.
            while (requests.Count > 0 && rounds++ < MaxRounds)
            {
                MSyncronizationOverallResult overall;
                try
                {
                    overall = MLApplication.MLInstance.MainCommunicationManager
                        .ExecRpcSynch<MSyncronizationOverallResult>(SyncMethod, SyncTimeout, false, false, requests);
                }
                catch (Exception ex)
                {
                    EvviRel.AppBase.Log.Logger.error(ex);
                    error = true;
                    // A failed call ends the exchange; pending follow-ups are dropped and the
                    // error flag is set.
                    break;
                }

                var next = new List<MSyncRequest>();
                foreach (var result in overall?.Result ?? new List<MSyncResult>())
                {
                    // Results without a key, or with a key no request of this sync used, are
                    // skipped.
                    if (result == null || result.Key == null || !requestHandlers.TryGetValue(result.Key, out var handler)) continue;
                    if (!string.IsNullOrEmpty(result.ErrorMessage))
                    {
                        EvviRel.AppBase.Log.Logger.error("Synchronization " + result.Key + ": " + result.ErrorMessage);
                        error = true;
                        // A handler whose result reports an error is not called and gives no
                        // follow-up.
                        continue;
                    }
                    try
                    {
                        var followUp = handler.Accept(result);
                        if (followUp != null)
                        {
                            if (followUp.Key == null) followUp.Key = result.Key;
                            next.Add(followUp);
                        }
                    }
                    catch (Exception ex)
                    {
                        EvviRel.AppBase.Log.Logger.error(ex);
                        error = true;
                    }
                }
                // Only follow-ups go into the next exchange; handlers that are done are not asked
                // again.
                requests = next;
            }

            // Reflects this sync only; both notifications are raised even when it failed.
            LastSynchError = error;
            SynchronizationNotification?.Invoke(this, EventArgs.Empty);
            SynchronizationNotificationEvt.Raise(this, EventArgs.Empty, false);
        }

        private static bool Query(IQuerySyncHandler handler, bool forced, object parameter)
        {
            try
            {
                handler.Sync(forced, parameter);
                return true;
            }
            catch (Exception ex)
            {
                EvviRel.AppBase.Log.Logger.error(ex);
                return false;
            }
        }

        private static bool InSet(SyncSet syncSet, string key)
        {
            // A full sync takes every key except those given with Skip; otherwise only the keys
            // listed in the set are taken.
            return syncSet.IsFullSync ? !syncSet.SyncParams.Any(p => p.Key == key && p.Skip) : syncSet.Contains(key);
        }

        private static object Parameter(SyncSet syncSet, string key)
        {
            // The first parameter listed for the key, or null when there is none.
            return syncSet.SyncParams.FirstOrDefault(p => p.Key == key)?.Parameter;
        }

        private static bool Due(int frequency, long round)
        {
            // Round 0 and frequencies up to 1 are always due; otherwise the rounds with the same
            // remainder as round 1, so frequency 3 runs in rounds 1, 4, 7 and so on.
            return round == 0 || frequency <= 1 || round % frequency == 1 % frequency;
        }

        #region synchronisation dates

        /// <summary>
        /// Date of the last synchronisation of the key, DateTime.MinValue when there is none.
        /// </summary>
        public DateTime GetSynchronizationDate(string key)
        {
            lock (DatesLock)
            {
                // MinValue tells a handler it has never synchronised the key.
                return Dates().TryGetValue(key, out var date) ? date : DateTime.MinValue;
            }
        }

        public void RefreshSynchronizationDate(string key, DateTime date)
        {
            lock (DatesLock)
            {
                // Cache first, then the row, which stores the date as its Ticks.
                Dates()[key] = date;
                ExecDates(db =>
                {
                    using (var stmt = db.CompileSql("insert or replace into " + SyncDateTable + " (synckey, syncdate) values (:key, :date)"))
                    {
                        stmt.BindString(":key", key);
                        stmt.BindLong(":date", date.Ticks);
                        stmt.ExecuteNonQuery();
                    }
                });
            }
        }

        /// <summary>
        /// Forgets the date of the key, so its next request asks for all data.
        /// </summary>
        public static void ResetSynchronizationDate(string key)
        {
            lock (DatesLock)
            {
                // Removing an unknown key does nothing.
                Dates().Remove(key);
                ExecDates(db =>
                {
                    using (var stmt = db.CompileSql("delete from " + SyncDateTable + " where synckey = :key"))
                    {
                        stmt.BindString(":key", key);
                        stmt.ExecuteNonQuery();
                    }
                });
            }
        }

        private static Dictionary<string, DateTime> Dates()
        {
            // Callers hold DatesLock, so the lazy load runs only once until the cache is dropped.
            if (_dates != null) return _dates;
            _dates = new Dictionary<string, DateTime>();
            ExecDates(db =>
            {
                using (IMCursor c = db.ExecuteQuery("select synckey, syncdate from " + SyncDateTable))
                {
                    while (c.Next())
                    {
                        // Ticks are turned back into a DateTime; the Kind is not stored, so dates
                        // come back as Unspecified.
                        _dates[c.GetString("synckey")] = new DateTime(c.GetLong("syncdate"));
                    }
                }
            });
            return _dates;
        }

        private static void OnDatabaseEvent(object sender, MOT.DB.DatabaseEvent e)
        {
            // Only a cleared database drops the cache; the next Dates() call reloads from the
            // table, which is then empty.
            if (e.EventType == MOT.DB.DatabaseEventType.DBCleared)
                lock (DatesLock)
                    _dates = null;
        }

        private static void ExecDates(Action<Database> action)
        {
            var db = MLApplication.MLInstance?.DB;
            // Without a database nothing is read or written.
            if (db == null) return;
            if (!_watchingClear)
            {
                // A cleared database (clear cache at the login screen, where no manager is there
                // to Reset) has lost the dates: the next requests ask for all data.
                db.DatabaseEventNotification += OnDatabaseEvent;
                _watchingClear = true;
            }
            try
            {
                // Created before every action, so the table exists again after the database was
                // cleared.
                db.ExecSql("create table if not exists " + SyncDateTable + " (synckey text primary key, syncdate integer)");
                action(db);
            }
            catch (Exception ex)
            {
                // Errors are logged and not passed on, so callers see no failure.
                EvviRel.AppBase.Log.Logger.error(ex);
            }
        }

        #endregion
    }
}
