/*
 * Keeps a zip code and city table in a separately attached SQLite database and keeps it current
 * through the synchronization manager. Construction attaches the database file, creates the table
 * and subscribes to database events; a database-create event repeats that setup. A sync replaces
 * the whole database file with one downloaded from the server and then re-attaches it. Search runs
 * a substring match on zip code or city for the view.
 */
using System;
using System.Collections.Generic;
using EvviRel.AppBase;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Utils;
using MOT.Communication.Datatypes.Sync;
using MOT.Communication.Datatypes.Sync.Request;
using MOT.DB;
using MOT.Managers;
using MOT.Synchronization;
using MOT.ViewModel;

namespace MOT
{
    public class ZipCityStorage : ISynchronizationHandler
    {
        /// <summary>
        /// Table name qualified with the attached database alias used in Initialize.
        /// </summary>
        private const string tabName = "zipcitydb.tbzipcity";

        #region C'tor

        public ZipCityStorage()
	    {
            Initialize();
            MLApplication.MLInstance.DB.DatabaseEventNotification += OnDBEvent;
        }

        public void Initialize()
        {
            var db = MLApplication.MLInstance.DB;
            try
            {
                // Attach failures are logged, and table creation is still attempted.
                db.DatabasePool.AttachOrCleanup("zipcitydb", MApplication.Instance.Platform.GetDatabasePath("zipcitydb.database"));
            }
            catch (Exception exc)
            {
                Logger.error(exc);
            }
            InitializeDbTable();
        }

        private void InitializeDbTable()
        {
            var db = MLApplication.MLInstance.DB;

            try
            {
                // Drops the table from the main database; the working table lives in the attached
                // zipcitydb.
                MLApplication.MLInstance.DB.DropTable("MAIN.tbzipcity");

                string createCmd = "CREATE TABLE zipcitydb.tbzipcity\r\n" +
                                      "                       (Id  INTEGER NOT NULL,\r\n" +
                                      "                        City VARCHAR2(64) NOT NULL,\r\n" +
                                      "                        ZipCode VARCHAR2(10),\r\n" +
                                      "                        COUNTRYCODE VARCHAR2(3),\r\n" +
                                      "                        Geolocation_Id INTEGER )";

                // When CreateTable reports true, or when this setup throws, the stored sync date
                // for this key is reset.
                if (db.CreateTable(tabName, createCmd, 2))
                {
                    SynchronizationManager.ResetSynchronizationDate(GetKey());
                }
            }
            catch (Exception)
            {
                SynchronizationManager.ResetSynchronizationDate(GetKey());
            }
        }

        private void OnDBEvent(object sender, DatabaseEvent e)
        {
            // Other event types are ignored. After a database is created, the attachment and table
            // are rebuilt and the sync date is reset.
            if (e.EventType == DatabaseEventType.DatabaseCreate)
            {
                Initialize();
                SynchronizationManager.ResetSynchronizationDate(GetKey());
            }
        }
		#region ISynchronizationHandler =================================================================
		public string GetKey()
        {
            return "ZIPCITY_SQLITE";
        }


        public string GetDisplayLabel()
        {
            return MApplication.Translate("Synchronization.Info.ZipCity", "Zip City");
        }

        public MSyncRequest CreateSyncRequest()
        {
            return new MSyncRequest()
            {
                Key = GetKey(),
                LastSyncDate = MLApplication.MLInstance.MOTModel.SynchronizationManager.GetSynchronizationDate(GetKey())
            };
        }

        /// <summary>
        /// Download and file replacement are done by UtilityManager; the callback re-attaches the
        /// database and re-runs table setup after the swap. This method always returns null.
        /// </summary>
        public MSyncRequest Accept(MSyncResult syncResult)
        {
            UtilityManager.GetSQLiteDBFromServer(syncResult, GetKey(), "zipcitydb", OnServerFileDownloadProgress, () => 
            {
                Initialize();
            });
            return null;
        }

        /// <summary>
        /// progress and total are longs, so 100 * progress / total is integer division before the
        /// decimal conversion: 1 of 3 bytes shows 33 %. A zero total is treated as 1 so the
        /// division cannot fail.
        /// </summary>
        private void OnServerFileDownloadProgress(long progress, long total)
        {
            if (total == 0)
            {
                total = 1;
            }
            decimal percent = 100 * progress / total;

            MApplication.Instance.SetProgressMessage($"Download Zipcode {Math.Round(percent, 0)} %");
        }

        public int Frequency()
        {
            return 1;
        }

        #endregion

        #region ISynchronizationHandler =================================================================
        /// <summary>
        /// Can return maxRes + 1 entries, because a row is added before the count check: with
        /// maxRes 500, the 501st row is kept, the warning is shown and the loop stops. A null or
        /// whitespace filter lowers the cap to 100. A null or empty filter also drops the WHERE
        /// clause, so the table is listed in zip code order.
        /// </summary>
        internal IEnumerable<ZipCityEntity> Search(string filter, int maxRes = 500)
	    {
		    if (string.IsNullOrWhiteSpace(filter))
			    maxRes = 100;

		    var range = new List<ZipCityEntity>();
		    var db = MLApplication.MLInstance.DB;

		    // Single quotes are doubled so the filter stays inside the SQL string literal; both
		    // columns are matched case-insensitively as substrings.
		    var escapedFilter = filter?.Replace("'", "''");
		    string sql = @" SELECT zc.Id , zc.City , zc.ZipCode, zc.Geolocation_Id " +
			             " FROM zipcitydb.tbzipcity zc " +
			             (filter.IsNullOrEmpty() ? "" :
				             $" WHERE UPPER(zc.ZipCode) LIKE UPPER('%' || '{escapedFilter}' || '%') OR " +
				             $"   UPPER(zc.City) LIKE UPPER('%' || '{escapedFilter}' || '%') ") +
			             " ORDER BY zc.ZipCode, zc.Id";

		    using (var cursor = db.ExecuteQuery(sql))
		    {
			    // A null cursor yields an empty list.
			    if (cursor != null)
			    {
				    int count = 0;
				    while (cursor.Next())
				    {
					    range.Add(new ZipCityEntity()
					    {
							Id = cursor.GetInt("Id"),
							City = cursor.GetString("City"),
							ZipCode = cursor.GetString("ZipCode"),
						    Geolocation_Id = cursor.GetInt("Geolocation_Id"),
					    });
					    if (++count > maxRes)
					    {
						    Logger.info($"{this}.Search: more results than handled ({range.Count} / {maxRes})");
							MLApplication.MLInstance.ShowMessage(MLApplication.Translate("Warn", "Warn"),
								MLApplication.Translate($"{nameof(ZipCityManager)}.{nameof(Search)}.TooManyResultToBeShownAdjustSearchFilterToSeeAllRightly", "Too Many Result To Be Shown! Adjust Search Filter To See All Rightly"),
								MessageType.Info);
						    break;
					    }
				    }
			    }
		    }

		    return range;
	    }

	    #endregion

	    /// <summary>
	    /// One row of the zip code table as shown in the search view; Id and Geolocation_Id are
	    /// read with GetInt.
	    /// </summary>
	    public class ZipCityEntity : BindableBase
		{
			public int Id { get; set; }
			public string ZipCode { get; set; }
			public string City { get; set; }
			public int Geolocation_Id { get; set; }
	    }
	    #endregion

    }
}
