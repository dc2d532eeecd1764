// Stand-in for the company's server (not part of the sources): the logistics area's commands and
// synchronize keys, over the tables of logistics.sql (storage locations, the technicians' current
// vans, stock, material master, deliveries, inventory counts, purchase orders ...).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Utilities;
using EvviRel.IOS.Database;
using MOT.Communication.Datatypes.Sync;
using MOT.Communication.Datatypes.Sync.Request;
using MOT.Communication.Datatypes.Warehousing;
using MOT.Communication.Datatypes.Warehousing.Delivery;
using MOT.Communication.Datatypes.Warehousing.Materials;
using MOT.Communication.Datatypes.Warehousing.Purchaseorder;
using EvviRel.AppBase.Utils;

namespace Server
{
	public static class Logistics
	{
		/// <summary>A bean of the client's type with the row's values in the properties of the same name.</summary>
		public static T Bean<T>(Dictionary<string, object> row) where T : new()
		{
			var bean = new T();
			foreach (var property in typeof(T).GetProperties())
				if (property.CanWrite && property.GetIndexParameters().Length == 0 && row.TryGetValue(property.Name, out var value) && value != null)
					property.SetValue(bean, ValueOf(value, property.PropertyType));
			return bean;
		}

		private static object ValueOf(object stored, Type type)
		{
			var target = Nullable.GetUnderlyingType(type) ?? type;
			if (target == typeof(bool))
				return Convert.ToInt64(stored) != 0;
			if (target == typeof(DateTime))
				return Store.Date(stored).Value;
			if (target.IsEnum)
				return Enum.ToObject(target, Convert.ToInt64(stored));
			return Convert.ChangeType(stored, target, CultureInfo.InvariantCulture);
		}

		/// <summary>The material master of the store as the client reads it.</summary>
		public static MMaterialMaster Material(Store store, int id)
		{
			var row = store.Rows("select * from material_master where Id = @id", new { id }).FirstOrDefault();
			return row == null ? null : Bean<MMaterialMaster>(row);
		}

		/// <summary>The van that the user works from.</summary>
		public static int CurrentVan(Call call)
		{
			var van = call.Store.Scalar("select van_id from current_vans where username = @username", new { username = call.User });
			if (van == null)
				throw new Failure("No van stock is assigned to " + call.User);
			return Convert.ToInt32(van);
		}

		private static long Hash(string text)
		{
			var hasher = new Crc32Hasher();
			hasher.Update(Encoding.UTF8.GetBytes(text));
			return (long)hasher.Value;
		}

		private static string Text(IEnumerable<Dictionary<string, object>> rows)
		{
			return string.Join("\n", rows.Select(r => string.Join("|", r.Values.Select(v => Convert.ToString(v, CultureInfo.InvariantCulture)))));
		}

		// ---- Stock -------------------------------------------------------------------------------

		/// <summary>
		/// Changes the stock of a material (with its serial and batch number) in a storage location
		/// and bin by a signed quantity; the stock may not go below zero.
		/// </summary>
		public static void ChangeStock(Store store, int location, int? bin, int material, string serial, string batch, int quantity)
		{
			serial = string.IsNullOrEmpty(serial) ? null : serial;
			batch = string.IsNullOrEmpty(batch) ? null : batch;
			var values = new { location, bin, material, serial, batch };
			var row = store.Rows("select id, quantity from stock where storage_location_id = @location and coalesce(bin_location_id, -1) = coalesce(@bin, -1)"
				+ " and material_id = @material and coalesce(serial_number, '') = coalesce(@serial, '') and coalesce(batch_number, '') = coalesce(@batch, '')", values).FirstOrDefault();
			var held = row == null ? 0 : Convert.ToInt32(row["quantity"]);
			if (held + quantity < 0)
				throw new Failure("Not enough stock of material " + material + " in storage location " + location + ": " + held + " held, " + -quantity + " asked for");
			if (row == null)
				store.Execute("insert into stock (id, storage_location_id, bin_location_id, material_id, quantity, serial_number, batch_number)"
					+ " values ((select coalesce(max(id), 0) + 1 from stock), @location, @bin, @material, @quantity, @serial, @batch)",
					new { location, bin, material, quantity, serial, batch });
			else
				store.Execute("update stock set quantity = @quantity where id = @id", new { id = row["id"], quantity = held + quantity });
		}

		/// <summary>
		/// A stock adjustment of the user's van (a material added, counted up or down): the stock
		/// changes by the request's quantity and the adjustment is kept with its reason.
		/// </summary>
		[Command("inventoryAdjustment")]
		private static object InventoryAdjustment(Call call)
		{
			var request = call.Param<MInventoryAdjustmentRequest>(0);
			var van = CurrentVan(call);
			if (string.IsNullOrEmpty(request.Reason))
				throw new Failure("An adjustment needs a reason");
			ChangeStock(call.Store, van, request.BinLocationId, request.MaterialMasterId, request.SerialNumber, request.BatchNumber, request.Quantity);
			call.Store.Execute("insert into stock_adjustments (username, storage_location_id, bin_location_id, material_id, quantity, serial_number, batch_number, reason, received)"
				+ " values (@username, @van, @bin, @material, @quantity, @serial, @batch, @reason, @now)",
				new { username = call.User, van, bin = request.BinLocationId, material = request.MaterialMasterId, quantity = request.Quantity, serial = request.SerialNumber,
					batch = request.BatchNumber, reason = request.Reason, now = DateTime.Now });
			return null;
		}

		/// <summary>
		/// A movement of stock: (material, serial, quantity, source van, source bin, destination
		/// van, destination bin, stock type) between bins or vans, the destination bin being the
		/// first of the destination van where none is named; (material, serial, quantity, source,
		/// destination, stock type) between storage locations; (source, destination, counted
		/// materials) of a count.
		/// </summary>
		[Command("moveMaterial")]
		private static object MoveMaterial(Call call)
		{
			var count = call.Message.ParamList.Count;
			if (count == 3)
			{
				foreach (var item in (System.Collections.IEnumerable)call[2] ?? new object[0])
				{
					var counted = (MInventoryCount)item;
					Move(call, counted.MaterialMasterId, counted.SerialNumber, counted.BatchNumber, counted.Quantity, call.Param<int>(0), counted.BinlocationId, call.Param<int>(1), null);
				}
			}
			else if (count == 6)
				Move(call, call.Param<int>(0), call.Param<string>(1), null, call.Param<int>(2), call.Param<int>(3), null, call.Param<int>(4), null);
			else
				Move(call, call.Param<int>(0), call.Param<string>(1), null, call.Param<int>(2), call.Param<int>(3), call.Param<int?>(4), call.Param<int>(5), call.Param<int?>(6));
			return new MMovementRes { Code = 0 };
		}

		private static void Move(Call call, int material, string serial, string batch, int quantity, int source, int? sourceBin, int destination, int? destinationBin)
		{
			if (quantity <= 0)
				throw new Failure("The quantity to move must be positive");
			if (destinationBin == null)
				destinationBin = (int?)(long?)call.Store.Scalar("select id from bin_locations where storage_location_id = @destination order by name limit 1", new { destination });
			ChangeStock(call.Store, source, sourceBin, material, serial, batch, -quantity);
			ChangeStock(call.Store, destination, destinationBin, material, serial, batch, quantity);
			call.Store.Execute("insert into stock_movements (username, material_id, serial_number, quantity, source_id, source_bin_id, destination_id, destination_bin_id, received)"
				+ " values (@username, @material, @serial, @quantity, @source, @sourceBin, @destination, @destinationBin, @now)",
				new { username = call.User, material, serial, quantity, source, sourceBin, destination, destinationBin, now = DateTime.Now });
		}

		// ---- Material master -------------------------------------------------------------------

		/// <summary>
		/// The material master as an SQLite file (MaterialMasterStorage replaces its attached
		/// database "matmastdb" with it): when a material changed after the client's last sync, a
		/// new file is made from the store and named in the answer, and the client fetches it by GET.
		/// </summary>
		[Sync("MATERIAL_MASTER_SQLITE")]
		private static MSyncResult MaterialMasterFile(Call call, MSyncRequest request)
		{
			var changed = Store.Date(call.Store.Scalar("select max(changed) from materials")).Value;
			if (request.LastSyncDate != null && request.LastSyncDate.Value >= changed)
				return new MMaterialSyncResult { LastSyncDate = request.LastSyncDate };
			var name = "MaterialMaster" + changed.ToUniversalTime().ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture) + ".db";
			lock (call.Server.Files)
				if (!call.Server.Files.ContainsKey(name))
					call.Server.Files[name] = MaterialMasterDatabase(call.Store);
			return new MMaterialSyncResult { SyncFile = name, LastSyncDate = changed };
		}

		/// <summary>
		/// The client's material table (MOT.Storage.OM.MaterialMaster) in a database encrypted as the
		/// client's own databases are (LOSqliteDB), which the client attaches with its key.
		/// </summary>
		private static byte[] MaterialMasterDatabase(Store store)
		{
			var folder = Path.Combine(Path.GetTempPath(), "server-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			try
			{
				var file = Path.Combine(folder, "matmastdb.database");
				using (var db = new LOSqliteDB(Path.Combine(folder, "build")))
				{
					db.ExecSql("ATTACH DATABASE '" + file.Replace("'", "''") + "' AS matmastdb KEY '" + db.Password.Replace("'", "''") + "'");
					db.ExecSql(EntityTableMetadataCache.Get(typeof(MOT.Storage.OM.MaterialMaster)).CreateTableSql());
					db.StartTransaction();
					var insert = new CompiledInsertOrReplaceStatement(db, typeof(MOT.Storage.OM.MaterialMaster));
					foreach (var row in store.Rows("select * from material_master order by Id"))
					{
						insert.BindValues(new MOT.Storage.OM.MaterialMaster(Bean<MMaterialMaster>(row)));
						insert.ExecuteInsertOrReplace();
					}
					insert.Close();
					db.CommitTransaction();
					db.ExecSql("DETACH DATABASE matmastdb");
				}
				return File.ReadAllBytes(file);
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}

		// ---- Deliveries --------------------------------------------------------------------------

		/// <summary>The open delivery with its lines, each line with its material.</summary>
		private static MDelivery Delivery(Store store, Dictionary<string, object> row)
		{
			var delivery = Bean<MDelivery>(row);
			delivery.DeliveryLines = new ObservableRangeCollection<MDeliveryLine>(
				store.Rows("select * from delivery_line_view where DeliveryId = @id order by LineNumber", new { id = delivery.Id }).Select(l =>
				{
					var line = Bean<MDeliveryLine>(l);
					line.MaterialMaster = Material(store, line.MaterialMasterId);
					return line;
				}));
			return delivery;
		}

		/// <summary>
		/// The open deliveries to the user's van: those the client holds with the same hash are left
		/// out, the others sent whole; those it holds that are no longer open are sent as deleted.
		/// </summary>
		[Sync("DELIVERIES")]
		private static MSyncResult Deliveries(Call call, MSyncRequest request)
		{
			var held = (request.SyncList ?? new List<MSyncRequestObject>()).ToDictionary(o => o.Id, o => o.Hash);
			var result = new MSyncResult { SyncList = new List<MSyncObject>(), LastSyncDate = DateTime.Now };
			var open = call.Store.Rows("select * from delivery_view where DestinationId = @van and Status = 'OPEN' order by Id", new { van = CurrentVan(call) });
			foreach (var row in open)
			{
				var id = Convert.ToInt32(row["Id"]);
				var hash = Hash(Text(new[] { row }) + "\n" + Text(call.Store.Rows("select * from delivery_line_view where DeliveryId = @id order by LineNumber", new { id })));
				if (!held.TryGetValue(id, out var heldHash) || heldHash != hash)
					result.SyncList.Add(new MSyncObject { Id = id, Hash = hash, Value = Delivery(call.Store, row) });
			}
			foreach (var id in held.Keys.Where(id => open.All(r => Convert.ToInt32(r["Id"]) != id)))
				result.SyncList.Add(new MSyncObject { Id = id, Deleted = true });
			return result;
		}

		// ---- Purchase orders ---------------------------------------------------------------------

		private static MPurchaseOrder PurchaseOrder(Store store, Dictionary<string, object> row)
		{
			var order = Bean<MPurchaseOrder>(row);
			order.PurchaseOrderLines = new ObservableRangeCollection<MPurchaseOrderLine>(
				store.Rows("select * from purchase_order_line_view where PurchaseOrderId = @id order by LineNr", new { id = order.Id }).Select(l =>
				{
					var line = Bean<MPurchaseOrderLine>(l);
					line.MMaterialMaster = Material(store, line.MaterialMasterId);
					return line;
				}));
			return order;
		}

		/// <summary>
		/// The user's purchase orders in the states that the client asks for, each sent whole; those
		/// it holds that are no longer in these states are sent as deleted.
		/// </summary>
		[Sync("PURCHASE_ORDER")]
		private static MSyncResult PurchaseOrders(Call call, MSyncRequest request)
		{
			var states = ((request as MPurchaseOrderSyncRequest)?.Status ?? new List<int?>()).Where(s => s != null).Select(s => s.Value).ToList();
			var rows = call.Store.Rows("select * from purchase_order_view where Username = @username order by Id", new { username = call.User })
				.Where(r => states.Contains(Convert.ToInt32(r["State"]))).ToList();
			var result = new MSyncResult { SyncList = new List<MSyncObject>(), LastSyncDate = DateTime.Now };
			foreach (var row in rows)
				result.SyncList.Add(new MSyncObject { Id = Convert.ToInt32(row["Id"]), Value = PurchaseOrder(call.Store, row) });
			foreach (var held in request.SyncList ?? new List<MSyncRequestObject>())
				if (rows.All(r => Convert.ToInt32(r["Id"]) != held.Id))
					result.SyncList.Add(new MSyncObject { Id = held.Id, Deleted = true });
			return result;
		}
	}
}
