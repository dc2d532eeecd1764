/*
 * Lazily created singleton that reads environment code rows from a tbenvcode table. The table
 * lives in a separate database file attached to the application database as envcodedb. The
 * constructor attaches that file and creates the table at version OmEnvCode.Vers, and it does so
 * again when the database reports a create event. The Get overloads filter by master type,
 * optionally by master value, and by code type. They share one static lock with initialization,
 * and they log the query before rethrowing any failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Headers;
using EvviRel.AppBase;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Utils;
using Microsoft.Data.Sqlite;
using MOT.DB;
using MOT.Storage.OM;
using Log = EvviRel.AppBase.Log;

namespace MOT.Storage
{
	public class EnvCodeStorage
	{
		public const string DatabaseName = "envcodedb";

		private static EnvCodeStorage _instance ;

		public static EnvCodeStorage Instance
		{
			get
			{
				if (_instance == null)
				{
					// Created on first access to Instance.
					_instance = new EnvCodeStorage();
				}
				return _instance;
			}

		}
		private EnvCodeStorage()
		{
			InitializeDb();

			_dB.DatabaseEventNotification += OnDbNotification;
		}

		~EnvCodeStorage()
		{
			MLApplication.MLInstance.DB.DatabaseEventNotification -= OnDbNotification;
		}

		/// <summary>
		/// Field initializers run before the constructor body, so _dB is set by the time
		/// InitializeDb uses it.
		/// </summary>
		private readonly MLDatabase _dB = MLApplication.MLInstance.DB;

		protected static readonly object LockExec = new object();


		private void InitializeDb()
		{
			Log.Logger.info($"{this}: InitDb");
			lock (LockExec)
			{
				try
				{
					// A failed attach is only logged, and table creation is still attempted
					// afterwards.
					_dB.DatabasePool.AttachOrCleanup(DatabaseName, MApplication.Instance.Platform.GetDatabasePath($"{DatabaseName}.database"));
				}
				catch (Exception ex)
				{
					Log.Logger.error(ex);
				}

				var sql =
					$"CREATE TABLE {DatabaseName}.tbenvcode (" +
					"  ID              INTEGER         NOT NULL ," +
					"MASTERTYPE      VARCHAR(32)              ," +
					"MASTERVALUE     VARCHAR(32)              ," +
					"CODETYPE        VARCHAR(32)     NOT NULL ," +
					"CODEVALUE       VARCHAR(128)    NOT NULL ," +
					"CAPTION         VARCHAR(4000)   NOT NULL ," +
					"ADDITIONALINFO  VARCHAR(128)             ," +
					"SHOWSEQUENCE    INTEGER         NOT NULL);";

				_dB.CreateTable($"{DatabaseName}.tbenvcode", sql, OmEnvCode.Vers);
			}

		}

		private void OnDbNotification(object sender, DatabaseEvent e)
		{
			if (e.EventType == DatabaseEventType.DatabaseCreate)
			{
				InitializeDb();
			}
		}

		/// <summary>
		/// Performs the same attach as InitializeDb, without taking the lock or creating the table.
		/// </summary>
		public void AttachDB()
		{
			try
			{
				_dB.DatabasePool.AttachOrCleanup(DatabaseName, MApplication.Instance.Platform.GetDatabasePath($"{DatabaseName}.database"));
			}
			catch (Exception ex)
			{
				Log.Logger.error(ex);
			}
		}

		/// <summary>
		/// Doubles single quotes for a SQL string literal, so O'Neil becomes O''Neil. Null stays
		/// null.
		/// </summary>
		private static string Escape(string value)
		{
			return value?.Replace("'", "''");
		}

		/// <summary>
		/// An empty mastertype is matched with "is null". For example, ("", "UNIT") gives: where
		/// MASTERTYPE is null and CODETYPE = 'UNIT'. Unlike the three-argument overload, this one
		/// does not trim and applies no ordering.
		/// </summary>
		public List<OmEnvCode> Get(string mastertype, string codetype)
		{
			var sqlQry =
				$"select * from {DatabaseName}.tbenvcode " +
				$"where MASTERTYPE {(mastertype.IsNullOrEmpty() ? "is null" : "='" + Escape(mastertype) + "'")}  and CODETYPE = '{Escape(codetype)}'";

			lock (LockExec)
			{
				try
				{
					return _dB.ExecuteQuery<OmEnvCode>(sqlQry, int.MaxValue, 0);
				}
				catch (Exception ex)
				{
					Log.Logger.error(ex);
					Log.Logger.error("Query:\n" + sqlQry);
					throw;
				}
			}
		}

		/// <summary>
		/// Values are trimmed, and whitespace-only or null values become "is null". A null codetype
		/// interpolates as empty and yields CODETYPE = ''. For example, (" A ", null, "X") gives
		/// MASTERTYPE ='A', MASTERVALUE is null and CODETYPE = 'X', ordered by SHOWSEQUENCE.
		/// </summary>
		public List<OmEnvCode> Get(string mastertype, string mastervalue, string codetype)
		{
			var sqlQry =
				$"select * from {DatabaseName}.tbenvcode " +
				$"where MASTERTYPE {(mastertype?.Trim().IsNullOrEmpty() ?? true ? "is null" : "='" + Escape(mastertype?.Trim()) + "'")}  and MASTERVALUE {(mastervalue?.Trim().IsNullOrEmpty() ?? true ? "is null" : "='" + Escape(mastervalue?.Trim()) + "'")}  and CODETYPE = '{Escape(codetype?.Trim())}' order by SHOWSEQUENCE";

			lock (LockExec)
			{
				try
				{
					return _dB.ExecuteQuery<OmEnvCode>(sqlQry, int.MaxValue, 0);
				}
				catch (Exception ex)
				{
					Log.Logger.error(ex);
					Log.Logger.error("Query:\n" + sqlQry);
					throw;
				}
			}
		}
	}
}
