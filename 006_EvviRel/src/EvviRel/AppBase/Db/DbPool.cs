/*
 * Holds pooled connection bookkeeping: each PoolItem records a hash and a date, and ConnectionPool
 * groups them with one IDatabase and a size.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Security.Cryptography;

using Microsoft.Data.Sqlite;

namespace EvviRel.AppBase.Db
{
	class PoolItem
	{
		public String hash
		{ get; set; }
		public DateTime date
		{ get; set; }
	}

	class ConnectionPool
	{
		public Int32 poolSize
		{ get; set; }
		public IDatabase db
		{ get; set; }
		public List<PoolItem> items = new List<PoolItem>();
		/// <summary>
		/// Returns the earliest item date. Min throws on an empty list, so read this only after an
		/// item is added.
		/// </summary>
		public DateTime lastAccessed
		{ get { return items.Min(i => i.date); } }
	}
}
