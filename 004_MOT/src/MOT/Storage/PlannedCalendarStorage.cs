/*
 * Stores planned calendar entries in the TBPlannedCalendarEntry table and reads them back by id,
 * by a list of ids or by a time range. Store either updates an existing row in place or inserts a
 * new row carrying a CRC32 hash of its main fields. UpdateFilledReportCounter increments the
 * filled-report counter of one entry inside a transaction, then raises
 * PlannedCalendarCounterUpdate with the new value. Most reads first check that the table exists
 * and return null when it does not. Initialize creates the table.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Utilities;
using MOT.Communication.Datatypes;
using MOT.Storage.OM;
using MOT.DB;
using System;
using System.Collections.Generic;
using MOT.Communication.Datatypes.Sync;
using System.Linq;
using EvviRel.AppBase.WeakEvents;
using Log = EvviRel.AppBase.Log;

namespace MOT.Storage
{
	public class PlannedCalendarStorage
	{
		/// <summary>
		/// Subscriptions are forwarded to the SmartWeakEvent field below, which
		/// UpdateFilledReportCounter raises.
		/// </summary>
		public event EventHandler<EventArgs> PlannedCalendarCounterUpdate
		{
			add { PlannedCalendarCounterUpdateEvt.Add(value); }
			remove { PlannedCalendarCounterUpdateEvt.Remove(value); }
		}

		readonly SmartWeakEvent<EventArgs> PlannedCalendarCounterUpdateEvt = new SmartWeakEvent<EventArgs>();

		#region singleton

		private static PlannedCalendarStorage _Instance;

		public static PlannedCalendarStorage Instance
		{
			get
			{
				if (_Instance == null)
				{
					_Instance = new PlannedCalendarStorage();
				}

				return _Instance;
			}
		}

		#endregion

		public PlannedCalendarStorage()
		{
		}

		/// <summary>
		/// Deletes the planned calendar entry with the given id.
		/// </summary>
		/// <param name="id">Id.</param>
		public void Delete(int id) {
			var ModelInstance = MLApplication.MLInstance;
			// The id is written as a quoted literal; if no row matches, nothing is deleted.
			string sql = $"delete from TBPlannedCalendarEntry where id='{id}'";
			ModelInstance.DB.ExecSql(sql);
		}

		/// <summary>
		/// Exists the specified id.
		/// </summary>
		/// <returns>The exists.</returns>
		/// <param name="id">Id.</param>
		public bool Exists(int id) {
			var sql = $"select 1 from TBPlannedCalendarEntry where id='{id}' ";
			using (var cor = MLApplication.MLInstance.DB.ExecuteQuery(sql))
			{
				// Returns true when the query yields at least one row.
				return cor.Next();
			}
		}

		/// <summary>
		/// Store the specified value.
		/// </summary>
		/// <param name="value">Value.</param>
		public void Store(TBPlannedCalendarEntry value)
		{
			var id = value.Id;

			//update or insert? -- update of entry with cid.
			MLDatabase ModelInstance = MLApplication.MLInstance.DB;
			// Only the id and hash columns are read here. The existing row is then overwritten field
			// by field from value, and keeps its stored hash.
			TBPlannedCalendarEntry existing = ModelInstance.ExecuteQuerySingle<TBPlannedCalendarEntry>(
										"select id, hash from TBPlannedCalendarEntry"
										+ " where id='" + id.ToString() + "'");

			if (existing != null) {
				existing.Id = id;
				existing.Cid = value.Cid;
				existing.Color = value.Color;
				existing.IsAdditionalCalendar = value.IsAdditionalCalendar;
				existing.Description = value.Description;
				existing.Title = value.Title;
				// Begin and End must have values here, because Nullable.Value throws when either
				// is empty.
				existing.Begin = value.Begin.Value;
				existing.End = value.End.Value;
				existing.Reports = value.Reports;
				existing.FilledReportsCounter = value.FilledReportsCounter;
				existing.AdditionalData = value.AdditionalData;
				// The hash read from the database is written back unchanged, so it is not
				// recalculated when the fields change.
				ModelInstance.Update(existing);
			}
			else {
				// A hash of 0 counts as unset and is computed here; a non-zero hash supplied by
				// the caller is kept.
				if (value.Hash == 0)
				{
					value.Hash = CalculateHash(value);
				}

				ModelInstance.Save(value);
			}
		}

		/// <summary>
		/// Reports, FilledReportsCounter and AdditionalData are not part of the hash, so changing
		/// only those fields leaves the hash the same. Begin and End must have values.
		/// </summary>
		private long CalculateHash(TBPlannedCalendarEntry pc)	{
			JavaCompatibleCrc32Writer hasher = new JavaCompatibleCrc32Writer();
			hasher.Update(pc.Id);
			hasher.Update(pc.Cid);
			hasher.Update(pc.Color);
			hasher.Update(pc.IsAdditionalCalendar);
			hasher.Update(pc.Description);
			hasher.Update(pc.Title);
			hasher.Update(pc.Begin.Value);
			hasher.Update(pc.End.Value);
			return (long)hasher.Value;
		}

		public void Initialize()
		{
			MLDatabase dbInstance = MLApplication.MLInstance.DB;
			string sql =
				"create table TBPlannedCalendarEntry\n" +
				"                          (id integer primary key autoincrement,\n" +
				"                           cid integer,\n" +
				"                           color VARCHAR2(64),\n" +
				"                           isadditionalcalendar integer default 0,\n" +
				"                           description VARCHAR2(64),\n" +
				"                           title VARCHAR2(64),\n" +
				"                           begin integer,\n" +
				"                           end integer,\n" +
				"                           reports blob,\n" +
				"                           filledreportscounter integer,\n" +
				"                           additionaldata blob,\n" +
				"                           hash integer not null)";
			dbInstance.CreateTable("TBPlannedCalendarEntry", sql, 3);
		}

		public void UpdateFilledReportCounter(int calId)
		{
			MLDatabase dbInstance = MLApplication.MLInstance.DB;
			var counter = -1;
			var rolledBack = false;

			// The transaction opens before the try, so the finally block below either commits it
			// or finds that the catch already rolled it back.
			dbInstance.StartTransaction();

			try
			{
				if (dbInstance.TableExists("TBPlannedCalendarEntry"))
				{
					// Reads the current counter and writes back a value one higher; for example, a
					// stored 4 becomes 5.
					int currentCounter = 0;
					using (var resultSet
						= dbInstance.ExecuteQuery(
						$"select filledreportscounter from TBPlannedCalendarEntry where id = '{calId}'"))
					{
						if (resultSet.Next())
						{
							currentCounter = resultSet.GetInt(0);
						}
						else
						{
							Log.Logger.info("PlannedCalendarStorage.UpdateFilledReportCounter: Failed to retrieve current calendar");
							// Returning here still runs the finally block, which commits and
							// raises the event with counter still at -1. The same happens when the
							// table does not exist.
							return;
						}
					}
					counter = currentCounter + 1;
					dbInstance.ExecSql(String.Format("update {0} set {1} = '{2}' where {3} = '{4}'",
						"TBPlannedCalendarEntry",
						"filledreportscounter",
						counter,
						"id",
						calId));
				}
			}
			catch (Exception e)
			{
				// The flag stops the finally block from committing or raising the event after a
				// rollback, and the exception is then rethrown.
				dbInstance.RollbackTransaction();
				rolledBack = true;
				Log.Logger.error(e);
				throw;
			}
			finally
			{
				if (!rolledBack)
				{
					dbInstance.CommitTransaction();

					// Subscribers receive a one-entry dictionary from the calendar id to the new
					// counter, for example {12: 5}.
					var evt_ret = new Dictionary<int, int>()
					{
						{calId, counter}
					};
					PlannedCalendarCounterUpdateEvt?.Raise(evt_ret, null, true);
				}
			}
		}

		/// <summary>
		/// Gets by time interval all TBPlannedCalendarEntries from the db that overlap the given time interval
		/// </summary>
		/// <param name="interval">Interval.</param>
		public List<TBPlannedCalendarEntry> GetByTimeInterval(MTimeInterval interval)
		{
			// A missing start time becomes 0 milliseconds and a missing end time the largest value.
			long beginTimeStampMilis = interval.StartTime.HasValue ? DateTimeUtils.ToJavaMillis(interval.StartTime.Value) : 0,
				endTimeStampMilis = interval.EndTime.HasValue ? DateTimeUtils.ToJavaMillis(interval.EndTime.Value) : long.MaxValue;
			MLDatabase dbInstance = MLApplication.MLInstance.DB;
			if (dbInstance.TableExists("TBPlannedCalendarEntry"))
			{
				// Two ranges overlap when each starts no later than the other ends. For example,
				// an interval from 1000 to 2000 matches an entry from 1500 to 3000 but not one
				// from 2500 to 3000, and an entry ending exactly at 1000 still matches.
				return dbInstance.ExecuteQuery<TBPlannedCalendarEntry>(
							$"select * from TBPlannedCalendarEntry where " +
							$"begin <= '{endTimeStampMilis}' and " +
							$"end >= '{beginTimeStampMilis}'",
							100, 0);
			}
			return null;
		}

		/// <summary>
		/// Gets TBPlannedCalendarEntry by id.
		/// </summary>
		/// <returns>The by id.</returns>
		/// <param name="calId"></param>
		public TBPlannedCalendarEntry GetByCalendarId(int calId)
		{
			MLDatabase dbInstance = MLApplication.MLInstance.DB;

			if (dbInstance.TableExists("TBPlannedCalendarEntry"))
			{
				return dbInstance.ExecuteQuerySingle<TBPlannedCalendarEntry>(
							$"select * from TBPlannedCalendarEntry where id = '{calId}'");
			}
			return null;
		}

		public List<TBPlannedCalendarEntry> GetByCalendarIds(int[] calIds)
		{
			MLDatabase dbInstance = MLApplication.MLInstance.DB;

			if (dbInstance.TableExists("TBPlannedCalendarEntry"))
			{
				string querysub = "";

				// Builds a comma-separated id list; for example, ids 3 and 7 give "3,7".
				foreach (int id_ in calIds)
				{
					if (querysub.Length > 0)
					{
						querysub += ",";
					}

					querysub += id_.ToString();
				}

				return dbInstance.ExecuteQuery<TBPlannedCalendarEntry>(
							"select * from TBPlannedCalendarEntry" +
							" where id in (" + querysub + ")",
							100, 0);
			}

			return null;
		}

		public List<TBPlannedCalendarEntry> GetNotNeededOnes(int[] neededIds)
		{
			MLDatabase dbInstance = MLApplication.MLInstance.DB;

			if (dbInstance.TableExists("TBPlannedCalendarEntry"))
			{
				String querysub = "";

				foreach (int id in neededIds)
				{
					if (querysub.Length > 0)
					{
						querysub += ",";
					}
					querysub += id.ToString();
				}

				// Returns the entries whose ids are not in neededIds; with ids 3 and 7 the clause
				// becomes "not in (3,7)".
				return dbInstance.ExecuteQuery<TBPlannedCalendarEntry>(
							"select * from TBPlannedCalendarEntry" +
							" where id not in (" + querysub + ")",
							100, 0);
			}
			return null;
		}
	}
}
