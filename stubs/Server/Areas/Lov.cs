// Stand-in for the company's server (not part of the sources): the lists of values (sync key
// LOV_SQLITE) over the tables of lov.sql, sent as a database file that the client attaches as its
// lovdb (LOVManager, UtilityManager.GetSQLiteDBFromServer).
using System;
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase.Db;
using MOT.Communication.Datatypes.Sync;
using MOT.Communication.Datatypes.Sync.Request;
using MOT.Storage;

namespace Server
{
	public static class Lov
	{
		/// <summary>
		/// The lists of values as the client's lovdb (tblovgroup, tbloventry) when their highest
		/// group hash differs from the one the client holds; the file is fetched by GET.
		/// </summary>
		[Sync("LOV_SQLITE")]
		private static MSyncResult Lists(Call call, MSyncRequest request)
		{
			var hash = Convert.ToInt64(call.Store.Scalar("select coalesce(max(hash), 0) from lov_groups"));
			var result = new MSyncResult { LastSyncDate = DateTime.Now, SyncList = new List<MSyncObject>() };
			if (request.SyncList?.FirstOrDefault()?.Hash == hash)
				return result;
			var name = "Lov" + hash + ".db";
			lock (call.Server.Files)
				if (!call.Server.Files.ContainsKey(name))
					call.Server.Files[name] = Logistics.DatabaseFile("lovdb", db =>
					{
						Fill<DbLovGroup>(db, call.Store.Rows("select id as Id, mastertype as MasterType, grouptype as GroupType, hash as Hash from lov_groups"));
						Fill<DbLovEntry>(db, call.Store.Rows("select id as Id, group_id as GroupId, father_id as FatherId, text as Text, text_it as Text_it, text_en as Text_en,"
							+ " text_fr as Text_fr, text_de as Text_de, code as Code, additionalinfo as AdditionalInfo, restrictioncode as RestrictionCode, showsequence as ShowSequence from lov_entries"));
					});
			result.SyncList.Add(new MSyncObject { Key = request.Key, Hash = hash, Value = name });
			return result;
		}

		/// <summary>The client's table of that type (its TableName, columns and indexes) with the rows.</summary>
		private static void Fill<T>(EvviRel.IOS.Database.LOSqliteDB db, List<Dictionary<string, object>> rows) where T : new()
		{
			db.ExecSql(EntityTableMetadataCache.Get(typeof(T)).CreateTableSql());
			var insert = new CompiledInsertOrReplaceStatement(db, typeof(T));
			foreach (var row in rows)
			{
				insert.BindValues(Logistics.Bean<T>(row));
				insert.ExecuteInsertOrReplace();
			}
			insert.Close();
		}
	}
}
