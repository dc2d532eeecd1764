/*
 * Tracks, per database object, how many commands are open and where each was issued, so that
 * long-held ones can be reported. addCommandHistory raises a use count and records a timestamped
 * stack trace, while releaseDatabase and releaseAllResouce lower the count and drop the database's
 * entry once it reaches zero. checkCommandTimeout has an event-handler signature; it walks the
 * entries and logs the stack traces of commands older than the one-minute threshold. Every public
 * method locks on the instance, so all of them share the dictionary under one lock.
 */
using System;
using System.Collections.Generic;

namespace EvviRel.AppBase.Db
{
    class DatabaseCommandRelease
    {
        private Dictionary<IDatabase, DatabaseCommandHistory> commandHistory =
            new Dictionary<IDatabase, DatabaseCommandHistory>();

        private TimeSpan CommandThreashold =
            TimeSpan.FromMinutes(1);

        public DatabaseCommandRelease()
        {
        }

        public void checkCommandTimeout(object sender, EventArgs e)
        {
            lock (this)
            {
                foreach (DatabaseCommandHistory item in
                    this.commandHistory.Values)
                {
                    // Only entries created more than one minute ago are reported, and within them
                    // each command is logged only if its own timestamp is also past the threshold.
                    if (DateTime.Now - item.createTime <= this.CommandThreashold)
                    {
                        continue;
                    }

                    Log.Logger.error(StringResources.Get(41597));
                    Log.Logger.error(StringResources.Get(41922));
                    foreach (DatabaseCommandHistoryItem historyItem
                        in item.commandHistory)
                    {
                        if (DateTime.Now - historyItem.time <= this.CommandThreashold)
                        {
                            continue;
                        }

                        Log.Logger.error(StringResources.Get(41797));
                        Log.Logger.error(historyItem.stackTrace);
                        Log.Logger.error(StringResources.Get(41797));
                    }

                    Log.Logger.error(StringResources.Get(41922));
                }
            }
        }

        private DatabaseCommandHistory getHistory(IDatabase database)
        {
            // The lock is re-entrant, so the callers that already hold it can still call this
            // method.
            lock (this)
            {
                DatabaseCommandHistory history = null;
                if (!this.commandHistory.TryGetValue(database, out history))
                {
                    history = new DatabaseCommandHistory
                    {
                        database = database
                    };
                    this.commandHistory.Add(database, history);
                }

                // Clamps a negative count, which releaseAllResouce can leave behind, back to zero
                // before the history is returned.
                if (history.useCount < 0)
                {
                    history.useCount = 0;
                }

                return history;
            }
        }

        private string createStackTrace()
        {
            return Environment.StackTrace;
        }

        public void addCommandHistory(IDatabase database)
        {
            lock (this)
            {
                DatabaseCommandHistory history = this.getHistory(database);

                // Each call adds one to the count and one item to the list, so two calls followed
                // by two releases remove the entry.
                history.useCount++;
                DatabaseCommandHistoryItem item = new DatabaseCommandHistoryItem
                {
                    time = DateTime.Now,
                    stackTrace = this.createStackTrace()
                };
                history.commandHistory.Add(item);
            }
        }

        public void releaseDatabase(IDatabase database)
        {
            lock (this)
            {
                DatabaseCommandHistory history = this.getHistory(database);

                // Releasing with no open command logs an error and the current stack but still
                // proceeds; the clamp keeps the count at zero and the entry is removed.
                if (history.useCount == 0)
                {
                    Log.Logger.error(StringResources.Get(41847));
                    Log.Logger.error(this.createStackTrace());
                }

                history.useCount--;
                if (history.useCount < 0)
                {
                    history.useCount = 0;
                }

                if (history.useCount == 0)
                {
                    this.commandHistory.Remove(database);
                }
            }
        }

        public void releaseAllResouce(IDatabase database)
        {
            lock (this)
            {
                DatabaseCommandHistory history = this.getHistory(database);
                if (history.useCount == 0)
                {
                    Log.Logger.error(StringResources.Get(42100));
                    Log.Logger.error(this.createStackTrace());
                }

                // There is no clamp here, so a count of 0 becomes -1 and the entry is not removed
                // until the next getHistory call resets it to 0. A count of 2 becomes 1 and the
                // entry is kept, while a count of 1 becomes 0 and the entry is removed.
                history.useCount--;

                if (history.useCount == 0)
                {
                    this.commandHistory.Remove(database);
                }
            }
        }
    }
}
