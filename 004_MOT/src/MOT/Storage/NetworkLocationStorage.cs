/*
 * Synchronizes network locations from a server query into a local table, acting as a query sync
 * handler under the key "NetworkLocation". The constructor creates the table and subscribes to
 * database events, so the table is created again after the database is cleared. Sync fetches
 * records newer than the stored synchronization date, deletes rows whose record is inactive,
 * inserts or replaces the active ones and advances the date, inside one transaction. Database
 * errors roll the transaction back, can reset the date, request a sync of all handlers and surface
 * as a SilentException.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Communication.Exceptions;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

using MOT;
using MOT.Communication.Datatypes.Sync;
using MOT.Communication.Datatypes;
using MOT.DB;
using MOT.Query;
using MOT.Storage.OM;
using MOT.Synchronization;
using MOT.Sql.sync;
using MOT.Sql;
using MOT.Query;

namespace MOT.Storage
{
	public class NetworkLocationStorage : IQuerySyncHandler
	{
		internal const string SyncKey = "NetworkLocation";

		public void Initialize()
		{
			// When CreateTable reports true, the stored date for this key is reset.
			if (MLApplication.MLInstance.DB.CreateTable(typeof(NetworkLocation), 1))
			{
				SynchronizationManager.ResetSynchronizationDate(SyncKey);
			}
		}

		public NetworkLocationStorage()
		{
			Initialize();
			MLApplication.MLInstance.DB.DatabaseEventNotification += OnDbNotification;
		}

		private void OnDbNotification(object sender, DatabaseEvent e)
		{
			if (e.EventType == DatabaseEventType.DBCleared)
			{
				// After a clear, the table is created again and the date is reset through the same
				// path used at startup.
				Initialize();
			}
		}

		public string GetDisplayLabel()
		{
			return MApplication.Translate("Synchronization.Info.NetworkLocations", "Network Locations");
		}

		public string GetKey()
		{
			return SyncKey;
		}

		public int Frequency()
		{
			return 1;
		}

		protected virtual QueryRequest GetQueryRequest()
		{
			return QrNetworkLocations.GetQueryRequest(
				MLApplication.MLInstance.MOTModel.SynchronizationManager.GetSynchronizationDate(SyncKey));
		}

		public void Sync(bool forced, object pars)
		{
			MSyncResult rootSyncObject = new MSyncResult { SyncList = new List<MSyncObject>() };

			// The request carries the last stored sync date for this key, so only the records the
			// server returns for that date are handled.
			var NetworkLocations = BaseClass.ParseResultList<QrNetworkLocations>(GetQueryRequest().executeSync());
			if(NetworkLocations == null || !NetworkLocations.Any())
			{
				return;
			}

			MLDatabase db = MLApplication.MLInstance.DB;

			try
			{
				var conn = db.StartTransaction();

				var inactiveLocations = from x in NetworkLocations where !x.Active select x;
				if(inactiveLocations.Any())
				{
					// Inactive records become deletions by id; for example, ids 4 and 9 give
					// "DELETE FROM tbnetworklocation WHERE id IN (4,9)".
					db.ExecSql(String.Format("DELETE FROM {0} WHERE id IN ({1})", "tbnetworklocation", String.Join(",", inactiveLocations.Select(x => x.Id))));
				}

				using (CompiledInsertOrReplaceStatement stmt = new CompiledInsertOrReplaceStatement(conn, typeof(NetworkLocation)))
				{
					var activeLocations = from x in NetworkLocations where x.Active select x;
					if(activeLocations.Any())
					{
						foreach (var storageObject in activeLocations)
						{
							// Insert-or-replace lets a record that already exists locally
							// overwrite its row instead of failing on the key.
							stmt.BindValues(new NetworkLocation(storageObject));
							stmt.ExecuteInsertOrReplace();
						}
					}
				}

				// The new date is the SyncDate of the last record, in the order the server
				// returned the records.
				MLApplication.MLInstance.MOTModel.SynchronizationManager.RefreshSynchronizationDate(GetKey(), NetworkLocations.Last().SyncDate);

				db.CommitTransaction();
			}
			catch (DatabaseException ex)
			{
				db.RollbackTransaction();

				// Error code 11 also resets the date for this key.
				if (ex.ErrorCode == 11)
				{
					SynchronizationManager.ResetSynchronizationDate(GetKey());
				}

				// Every handler is asked to sync again, and the failure is rethrown as a
				// SilentException that carries the same message.
				MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNowAsyncAll();

				throw new SilentException(ex.Message);
			}
			catch (Exception)
			{
				// Any other error also undoes the transaction and propagates unchanged.
				db.RollbackTransaction();
				throw;
			}
		}
	}
}
