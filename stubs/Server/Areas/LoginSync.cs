// Stand-in for the company's server (not part of the sources): the synchronize keys of the login
// area, over the tables of login.sql. Texts and pages go as changes since the client's last sync;
// lists of values, code lists and the code map as a database file that the client fetches by GET
// and attaches in place of the one it holds.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Globalization;
using System.Text;
using EvviRel.AppBase.Utilities;
using EvviRel.IOS.Database;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Scheduling;
using MOT.Communication.Datatypes.Sync;
using MOT.Communication.Datatypes.Sync.Request;

namespace Server
{
	public static class LoginSync
	{
		/// <summary>Translations of the session user's language changed since the client's last sync, as one list of MNlsEntry.</summary>
		[Sync("NLS")]
		private static MSyncResult Nls(Call call, MSyncRequest request)
		{
			var now = DateTime.Now;
			var entries = call.Store.Rows("select key, value from nls_texts where language = (select language from users where username = @username) and changed > @since order by key",
				new { username = call.User, since = request.LastSyncDate ?? DateTime.MinValue })
				.Select(r => (object)new MNlsEntry { Key = (string)r["key"], Value = (string)r["value"] }).ToList();
			var result = new MSyncResult { LastSyncDate = now, SyncList = new List<MSyncObject>() };
			if (entries.Count > 0)
				result.SyncList.Add(new MSyncObject { Key = request.Key, Value = entries });
			return result;
		}

		/// <summary>The lists of values (tblovgroup, tbloventry) as a database file, when their highest group hash is not the one the client holds.</summary>
		[Sync("LOV_SQLITE")]
		private static MSyncResult Lov(Call call, MSyncRequest request)
		{
			var hash = Convert.ToInt64(call.Store.Scalar("select coalesce(max(hash), 0) from lov_groups"));
			if (request.SyncList?.FirstOrDefault()?.Hash == hash)
				return Unchanged(request.LastSyncDate);
			return DatabaseFile(call, request, "lovdb", hash, DateTime.Now,
				("CREATE TABLE lovdb.tblovgroup (id INTEGER PRIMARY KEY, mastertype VARCHAR(64) NOT NULL, grouptype VARCHAR(64) NOT NULL, hash INTEGER NOT NULL)",
					"tblovgroup", call.Store.Select("select id, mastertype, grouptype, hash from lov_groups order by id")),
				("CREATE TABLE lovdb.tbloventry (id INTEGER PRIMARY KEY, group_id INTEGER NOT NULL, text VARCHAR(32), text_it VARCHAR(32), text_en VARCHAR(32), text_fr VARCHAR(32), text_de VARCHAR(32), code VARCHAR(32) NOT NULL, additionalinfo VARCHAR(64), restrictioncode INTEGER, root_id INTEGER, father_id INTEGER, showsequence INTEGER)",
					"tbloventry", call.Store.Select("select id, group_id, text, text_it, text_en, text_fr, text_de, code, additionalinfo, restrictioncode, root_id, father_id, showsequence from lov_entries order by id")));
		}

		/// <summary>The code lists (tbenvcode) as a database file, when the hash of their rows is not the one the client keeps.</summary>
		[Sync("ENV_CODE_SQLITE")]
		private static MSyncResult EnvCodes(Call call, MSyncRequest request)
		{
			var rows = call.Store.Select("select id as ID, mastertype as MASTERTYPE, mastervalue as MASTERVALUE, codetype as CODETYPE, codevalue as CODEVALUE, caption as CAPTION, additionalinfo as ADDITIONALINFO, showsequence as SHOWSEQUENCE from env_codes order by id");
			var hash = Hash(rows);
			if (request.SyncList?.FirstOrDefault()?.Hash == hash)
				return Unchanged(request.LastSyncDate);
			return DatabaseFile(call, request, "envcodedb", hash, DateTime.Now,
				("CREATE TABLE envcodedb.tbenvcode (ID INTEGER NOT NULL, MASTERTYPE VARCHAR(32), MASTERVALUE VARCHAR(32), CODETYPE VARCHAR(32) NOT NULL, CODEVALUE VARCHAR(128) NOT NULL, CAPTION VARCHAR(4000) NOT NULL, ADDITIONALINFO VARCHAR(128), SHOWSEQUENCE INTEGER NOT NULL)",
					"tbenvcode", rows));
		}

		/// <summary>The code map (tbcodemap) as a database file, when a row of it changed after the client's last sync.</summary>
		[Sync("CODE_MAP")]
		private static MSyncResult CodeMap(Call call, MSyncRequest request)
		{
			var changed = Store.Date(call.Store.Scalar("select max(changed) from code_map")) ?? DateTime.MinValue;
			if (request.LastSyncDate != null && request.LastSyncDate.Value >= changed)
				return Unchanged(request.LastSyncDate);
			return DatabaseFile(call, request, "codemapdb", 0, changed,
				("CREATE TABLE codemapdb.tbcodemap (id INTEGER NOT NULL, logicname VARCHAR2(100) NOT NULL, field1 VARCHAR2(100), field2 VARCHAR2(100), field3 VARCHAR2(100), field4 VARCHAR2(100), field5 VARCHAR2(100), field6 VARCHAR2(100), field7 VARCHAR2(100), field8 VARCHAR2(100), field9 VARCHAR2(100), field10 VARCHAR2(100), codevalue VARCHAR2(100) NOT NULL, caption VARCHAR2(1000) NOT NULL, additionalinfo VARCHAR2(1000) NOT NULL, additionalinfo2 VARCHAR2(1000) NOT NULL, additionalinfo3 VARCHAR2(1000) NOT NULL, showsequence NUMBER(1) DEFAULT 0 NOT NULL)",
					"tbcodemap", call.Store.Select("select id, logicname, field1, field2, field3, field4, field5, field6, field7, field8, field9, field10, codevalue, caption, additionalinfo, additionalinfo2, additionalinfo3, showsequence from code_map order by id")));
		}

		private static MSyncResult Unchanged(DateTime? lastSyncDate)
		{
			return new MSyncResult { LastSyncDate = lastSyncDate, SyncList = new List<MSyncObject>() };
		}

		/// <summary>
		/// The tables (the client's create statement under the alias that the client attaches the
		/// file as, the table's name, its rows) in a database file encrypted as the client's own
		/// databases are (LOSqliteDB), which the client fetches by GET under the name answered and
		/// attaches with its key in place of the one it holds.
		/// </summary>
		private static MSyncResult DatabaseFile(Call call, MSyncRequest request, string alias, long hash, DateTime syncDate, params (string Create, string Name, Table Rows)[] tables)
		{
			var name = alias + "-" + Store.Crc(string.Join("\n", tables.Select(t => t.Create + "\n" + Hash(t.Rows)))).ToString(CultureInfo.InvariantCulture) + ".db";
			lock (call.Server.Files)
				if (!call.Server.Files.ContainsKey(name))
					call.Server.Files[name] = Database(alias, tables);
			return new MSyncResult { LastSyncDate = syncDate, SyncList = new List<MSyncObject> { new MSyncObject { Key = request.Key, Hash = hash, Value = name } } };
		}

		private static byte[] Database(string alias, (string Create, string Name, Table Rows)[] tables)
		{
			return Logistics.DatabaseFile(alias, db =>
			{
				foreach (var table in tables)
				{
					db.ExecSql(table.Create);
					using (var insert = db.CompileSql("insert into " + alias + "." + table.Name + " (" + string.Join(", ", table.Rows.Names) + ") values ("
						+ string.Join(", ", table.Rows.Names.Select((n, i) => "@p" + i)) + ")"))
						foreach (var row in table.Rows.Rows)
						{
							for (int i = 0; i < row.Length; i++)
								switch (row[i])
								{
									case null: insert.BindNull("@p" + i); break;
									case long number: insert.BindLong("@p" + i, number); break;
									case double number: insert.BindDouble("@p" + i, number); break;
									case byte[] bytes: insert.BindBlob("@p" + i, bytes); break;
									default: insert.BindString("@p" + i, Convert.ToString(row[i], CultureInfo.InvariantCulture)); break;
								}
							insert.ExecuteNonQuery();
						}
				}
			});
		}

		/// <summary>
		/// The pages of the page store changed or removed since the client's last sync: each an
		/// MSyncObject named as the web view asks for it, with an MWebPageSyncObject holding the
		/// page in base64 (the client's diff update).
		/// </summary>
		[Sync("WebPages_SQLITE")]
		private static MSyncResult WebPages(Call call, MSyncRequest request)
		{
			StorePages(call.Store);
			var now = DateTime.Now;
			var since = request.LastSyncDate ?? DateTime.MinValue;
			var list = call.Store.Rows("select id, name, content, postprocessing from web_pages where deleted is null and changed > @since order by id", new { since })
				.Select(r => new MSyncObject
				{
					Id = (int)(long)r["id"],
					Key = (string)r["name"],
					Value = new MWebPageSyncObject { Content = Convert.ToBase64String((byte[])r["content"]), Postprocessing = (long)r["postprocessing"] != 0 }
				}).ToList();
			list.AddRange(call.Store.Rows("select id from web_pages where deleted > @since", new { since })
				.Select(r => new MSyncObject { Id = (int)(long)r["id"], Deleted = true }));
			return new MSyncResult { LastSyncDate = now, SyncList = list };
		}

		/// <summary>The scheduling partitions that the client lacks or holds with another hash; those it holds that are gone as deleted.</summary>
		[Sync("SCHEDULER_PARTITIONS")]
		private static MSyncResult SchedulerPartitions(Call call, MSyncRequest request)
		{
			var held = (request.SyncList ?? new List<MSyncRequestObject>()).ToDictionary(o => o.Id, o => o.Hash);
			var list = new List<MSyncObject>();
			var partitions = call.Store.Select("select id, name, changed from scheduler_partitions order by id");
			foreach (var row in partitions.Rows)
			{
				var id = (int)(long)row[0];
				var hash = Store.Crc(string.Join("|", row));
				if (!held.TryGetValue(id, out var heldHash) || heldHash != hash)
					list.Add(new MSyncObject { Id = id, Hash = hash, Value = new MSchedulerPartition { Id = id, Name = (string)row[1], Regions = new List<MRegion>() } });
			}
			list.AddRange(held.Keys.Where(id => !partitions.Rows.Any(r => (long)r[0] == id)).Select(id => new MSyncObject { Id = id, Deleted = true }));
			return new MSyncResult { LastSyncDate = DateTime.Now, SyncList = list };
		}

		/// <summary>
		/// The version that the application type must run, as verifyMotVersion answers it; where the
		/// store names none, a result without one (the client then asks for no update).
		/// </summary>
		[Sync("APPUPDATE")]
		private static MSyncResult AppUpdate(Call call, MSyncRequest request)
		{
			var version = Login.ApplicationVersion(call.Store, (request as MApplicationVersionSyncRequest)?.AppType);
			if (version == null)
				return new MSyncResult { LastSyncDate = DateTime.Now };
			version.LastSyncDate = DateTime.Now;
			return version;
		}

		/// <summary>A password change that the server asks of the user: LastId 1 when the user's password must be changed.</summary>
		[Sync("PwChange")]
		private static MSyncResult PasswordChange(Call call, MSyncRequest request)
		{
			return new MSyncResult { LastSyncDate = DateTime.Now, LastId = Convert.ToInt32(call.Store.Scalar("select force_password_change from users where username = @username", new { username = call.User }) ?? 0L) };
		}

		/// <summary>Puts the pages that the server holds (embedded under "/<path>") into the page store, named "~/<path>" as the web view asks for them.</summary>
		private static void StorePages(Store store)
		{
			var assembly = typeof(LoginSync).Assembly;
			lock (typeof(LoginSync))
			foreach (var resource in assembly.GetManifestResourceNames().Where(n => n.StartsWith("/")))
			{
				var name = "~" + resource;
				if (store.Scalar("select 1 from web_pages where name = @name", new { name }) != null)
					continue;
				byte[] content;
				using (var stream = assembly.GetManifestResourceStream(resource))
				using (var copy = new MemoryStream())
				{
					stream.CopyTo(copy);
					content = copy.ToArray();
				}
				store.Execute("insert into web_pages (name, content, postprocessing, changed) values (@name, @content, 0, @now)", new { name, content, now = DateTime.Now });
			}
		}

		private static long Hash(Table table)
		{
			return Store.Crc(string.Join("\n", table.Rows.Select(r => string.Join("|", r.Select(v => Convert.ToString(v, CultureInfo.InvariantCulture))))));
		}
	}
}
