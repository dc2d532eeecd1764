/*
 * Stores the long session token in the local database and reads it back, through a lazily created
 * shared instance. StoreLongToken deletes every row before saving a copy, so the table holds one
 * token after each store; GetLongToken reads rows with a cursor, and ReplaceLongTokenAndExpire
 * updates token and expiry in place. The table is created at construction and again whenever the
 * database reports a create event, so it exists after the database is rebuilt. Delete and update
 * statements go through ExecuteSqlSafetly, which turns any execution failure into a
 * DatabaseException.
 */
using MOT.DB;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utilities;
using System.Linq;
using EvviRel.AppBase.Utils;
using System;
using static MOT.MLApplication;

namespace MOT.Storage
{
    public class LongSessionTokenStorage
    {
        static LongSessionTokenStorage _Instance;
        public static LongSessionTokenStorage Instance
        {
            get
            {
                // The instance is built on first access, which also creates the table and
                // subscribes to database events.
                return _Instance ?? (_Instance = new LongSessionTokenStorage());
            }
        }

        public LongSessionTokenStorage()
        {
            this.Initialize();
            MLInstance.DB.DatabaseEventNotification += this.OnDBNotification;
        }

        void OnDBNotification(object sender, DatabaseEvent evt)
        {
            if (evt.EventType == DatabaseEventType.DatabaseCreate)
            {
                this.Initialize();
            }
        }

        public void Initialize()
        {
            MLInstance.DB.CreateTable(typeof(LongSessionToken), 2);
        }

        /// <summary>
        /// Only the token and expiry of the argument are saved; the argument itself is not handed
        /// to Save.
        /// </summary>
        public void StoreLongToken(LongSessionToken longSessionToken)
        {
            RemoveOldValue();
            var tmp = new LongSessionToken() { Expires = longSessionToken.Expires, Token = longSessionToken.Token };
            MLInstance.DB.Save(tmp);
        }
        public string GetLongToken()
        {
            var sql = string.Format("select token from {0}", LongSessionToken.TableName);
            Logger.info("{0} Query >> {1}", LongSessionToken.TableName, sql);
            using (var cursor = MLInstance.DB.ExecuteQuery(sql))
            {
                // Returns an empty string when the table has no row; if several rows exist, the
                // last one the cursor yields wins.
                string longSessionTokenResponse = "";
                while (cursor.Next())
                {
                    longSessionTokenResponse = cursor.GetString(nameof(LongSessionToken.Token));
                }
                return longSessionTokenResponse;
            }
        }
        public void RemoveOldValue()
        {
            var sql = string.Format("delete from {0}",LongSessionToken.TableName);
            Logger.info("{0} Query >> {1}", LongSessionToken.TableName, sql);
            this.ExecuteSqlSafetly(sql);
        }
        public void ReplaceLongTokenAndExpire(string newToken , DateTime? newExpire)
        {
            // Quotes in the token are doubled. A null token formats as an empty literal, and a
            // null expiry is written as SQL null, otherwise as its ToJavaMillis value. Every row
            // is updated, so an empty table stays empty.
            var sql = string.Format("update {0} set token = '{1}', " + "expires = {2}",LongSessionToken.TableName, newToken?.Replace("'", "''"), (object)newExpire?.ToJavaMillis() ?? "null");
            // The logged statement masks the token.
            var loggedSql = string.Format("update {0} set token = '***', " + "expires = {1}", LongSessionToken.TableName, newExpire?.ToJavaMillis());
            Logger.info("{0} Query >> {1}", LongSessionToken.TableName, loggedSql);
            this.ExecuteSqlSafetly(sql);
        }

        /// <summary>
        /// Returns false without executing when the query is empty. Any execution error is rethrown
        /// as a DatabaseException wrapping the original, so a failure never returns false.
        /// </summary>
        private bool ExecuteSqlSafetly(string query)
        {
            if (query.IsNullOrEmpty())
                return false;

            MLDatabase db = MLInstance.DB;
            try
            {
                db.ExecSql(query);
            }
            catch (Exception e)
            {
                throw new DatabaseException(e.Message, e);
            }
            return true;
        }
    }
}
