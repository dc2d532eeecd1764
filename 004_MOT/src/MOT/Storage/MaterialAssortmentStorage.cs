/*
 * Attaches the material assortment database file to the shared database pool under the name
 * materialassortmentdb. The class is a singleton that Init creates under a lock, and Instance
 * stays null until Init has run, so Init must be called before Instance is used. Attach errors,
 * both at construction and in AttachDB, are logged rather than thrown.
 */
using MOT.DB;
using MOT.Sql.lov;
using EvviRel.AppBase;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Log;
using System;
using MOT.Communication.Datatypes.Lov;
using static MOT.MLApplication;

namespace MOT.Storage
{
    public class MaterialAssortmentStorage
    {
        public const string DatabaseName = "materialassortmentdb";
        private static MaterialAssortmentStorage _instance = null;
        public static MaterialAssortmentStorage Instance
        {
            get
            {
                return _instance;
            }
        }
        /// <summary>
        /// Captures the shared database when the instance is built.
        /// </summary>
        private readonly MLDatabase _dB = MLInstance.DB;

        private MaterialAssortmentStorage()
        {
            Logger.info($"{this}: InitDb");
            // The same lock as Init; the lock is re-entrant, so taking it again inside Init on the
            // same thread does not block.
            lock (locker)
            {
                try
                {
                    _dB.DatabasePool.AttachOrCleanup(DatabaseName, MApplication.Instance.Platform.GetDatabasePath("materialassortmentdb.database"));
                }
                catch (Exception e)
                {
                    Logger.error(e);
                }
            }
        }

        public static void Init()
        {
            lock (locker)
            {
                if (_instance == null)
                {
                    _instance = new MaterialAssortmentStorage();
                }
            }
        }

        /// <summary>
        /// Attaches the same file again on demand; failures are only logged.
        /// </summary>
        public void AttachDB()
        {
            try
            {
                _dB.DatabasePool.AttachOrCleanup(DatabaseName, MApplication.Instance.Platform.GetDatabasePath("materialassortmentdb.database"));
            }
            catch (Exception e)
            {
                Logger.error(e);
            }
        }

        private static object locker = new object();
    }
}
