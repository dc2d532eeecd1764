// Stand-in for the company's server (not part of the sources): the synchronize keys of the login
// area, over the tables of login.sql. Texts and pages go as changes since the client's last sync.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using EvviRel.AppBase.Utilities;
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

		/// <summary>
		/// The lists of values, code lists and code map go to the client as a database file that it
		/// downloads and attaches without a key of its own; its SQLCipher connections then use their
		/// main file's derived key and salt, so no file made elsewhere can be read and the failed
		/// attach leaves the client without the database. The stand-in says so instead of sending one.
		/// </summary>
		[Sync("LOV_SQLITE")]
		private static MSyncResult Lov(Call call, MSyncRequest request) => NoDatabaseFile(request);

		[Sync("ENV_CODE_SQLITE")]
		private static MSyncResult EnvCodes(Call call, MSyncRequest request) => NoDatabaseFile(request);

		[Sync("CODE_MAP")]
		private static MSyncResult CodeMap(Call call, MSyncRequest request) => NoDatabaseFile(request);

		private static MSyncResult NoDatabaseFile(MSyncRequest request)
		{
			return new MSyncResult { ErrorMessage = request.Key + ": a database file can't be sent, the client can't attach one made elsewhere" };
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
				var hash = Hash(string.Join("|", row));
				if (!held.TryGetValue(id, out var heldHash) || heldHash != hash)
					list.Add(new MSyncObject { Id = id, Hash = hash, Value = new MSchedulerPartition { Id = id, Name = (string)row[1], Regions = new List<MRegion>() } });
			}
			list.AddRange(held.Keys.Where(id => !partitions.Rows.Any(r => (long)r[0] == id)).Select(id => new MSyncObject { Id = id, Deleted = true }));
			return new MSyncResult { LastSyncDate = DateTime.Now, SyncList = list };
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

		private static long Hash(string text)
		{
			var hasher = new Crc32Hasher();
			hasher.Update(Encoding.UTF8.GetBytes(text));
			return (long)hasher.Value;
		}
	}
}
