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

		private static string Text(IEnumerable<Dictionary<string, object>> rows)
		{
			return string.Join("\n", rows.Select(r => string.Join("|", r.Values.Select(v => Convert.ToString(v, CultureInfo.InvariantCulture)))));
		}

		// ---- Stock -------------------------------------------------------------------------------

		/// <summary>
		/// Changes the stock of a material (with its serial and batch number) in a storage location
		/// and bin by a signed quantity; the stock may not go below zero. Stock taken out without a
		/// serial number comes from the bin's row of the material, whatever its serial (the
		/// material to return names the bin's stock of a material, no serial).
		/// </summary>
		public static void ChangeStock(Store store, int location, int? bin, int material, string serial, string batch, int quantity)
		{
			serial = string.IsNullOrEmpty(serial) ? null : serial;
			batch = string.IsNullOrEmpty(batch) ? null : batch;
			var values = new { location, bin, material, serial, batch, anySerial = serial == null && quantity < 0 };
			var row = store.Rows("select id, quantity from stock where storage_location_id = @location and coalesce(bin_location_id, -1) = coalesce(@bin, -1)"
				+ " and material_id = @material and (@anySerial or coalesce(serial_number, '') = coalesce(@serial, '')) and coalesce(batch_number, '') = coalesce(@batch, '')"
				+ " order by serial_number is not null, id", values).FirstOrDefault();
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

		// ---- Van: replenishment, bin locations, current van ------------------------------------

		/// <summary>A new replenishment entry of the user's van; a material has one entry a van.</summary>
		[Command("createReplenishmentEntry")]
		private static object CreateReplenishmentEntry(Call call)
		{
			var entry = call.Param<MReplenishmentEntry>(0);
			var van = CurrentVan(call);
			CheckReplenishment(entry);
			if (call.Store.Scalar("select 1 from replenishment_entries where storage_location_id = @van and material_id = @material", new { van, material = entry.MaterialMasterId }) != null)
				throw new Failure("Material " + entry.MaterialMasterId + " already has a replenishment entry");
			call.Store.Execute("insert into replenishment_entries (id, storage_location_id, material_id, min_stock, max_stock, default_bin_location, active, mot_created)"
				+ " values ((select coalesce(max(id), 0) + 1 from replenishment_entries), @van, @material, @min, @max, @bin, @active, 1)",
				new { van, material = entry.MaterialMasterId, min = entry.MinStock, max = entry.MaxStock, bin = entry.DefaultBinLocName, active = entry.Active });
			return null;
		}

		/// <summary>The user's van's replenishment entry of the entry's material takes its stocks, bin and state.</summary>
		[Command("modifyReplenishmentEntry")]
		private static object ModifyReplenishmentEntry(Call call)
		{
			var entry = call.Param<MReplenishmentEntry>(0);
			CheckReplenishment(entry);
			if (call.Store.Execute("update replenishment_entries set min_stock = @min, max_stock = @max, default_bin_location = @bin, active = @active"
				+ " where storage_location_id = @van and material_id = @material",
				new { van = CurrentVan(call), material = entry.MaterialMasterId, min = entry.MinStock, max = entry.MaxStock, bin = entry.DefaultBinLocName, active = entry.Active }) == 0)
				throw new Failure("Material " + entry.MaterialMasterId + " has no replenishment entry");
			return null;
		}

		private static void CheckReplenishment(MReplenishmentEntry entry)
		{
			if (entry.MinStock <= 0 || entry.MaxStock < entry.MinStock)
				throw new Failure("The minimum stock must be positive and not above the maximum");
		}

		/// <summary>A new bin location of a van (vanstockId, name); the names of a van are unique.</summary>
		[Command("createBinLocation")]
		private static object CreateBinLocation(Call call)
		{
			var van = call.Param<int>(0);
			var name = call.Param<string>(1);
			if (string.IsNullOrWhiteSpace(name))
				throw new Failure("A bin location needs a name");
			if (call.Store.Scalar("select 1 from bin_locations where storage_location_id = @van and name = @name", new { van, name }) != null)
				throw new Failure("Bin location " + name + " exists already");
			call.Store.Execute("insert into bin_locations (id, storage_location_id, name) values ((select coalesce(max(id), 0) + 1 from bin_locations), @van, @name)", new { van, name });
			return null;
		}

		/// <summary>Renames a van's bin location (vanstockId, oldName, newName).</summary>
		[Command("renameBinLocation")]
		private static object RenameBinLocation(Call call)
		{
			var van = call.Param<int>(0);
			var newName = call.Param<string>(2);
			if (string.IsNullOrWhiteSpace(newName))
				throw new Failure("A bin location needs a name");
			if (call.Store.Scalar("select 1 from bin_locations where storage_location_id = @van and name = @newName", new { van, newName }) != null)
				throw new Failure("Bin location " + newName + " exists already");
			if (call.Store.Execute("update bin_locations set name = @newName where storage_location_id = @van and name = @oldName", new { van, oldName = call.Param<string>(1), newName }) == 0)
				throw new Failure("Bin location " + call.Param<string>(1) + " does not exist");
			return null;
		}

		/// <summary>The user works from another van: it becomes the user's current van and is attached to the user.</summary>
		[Command("setCurrentVanStock")]
		private static object SetCurrentVanStock(Call call)
		{
			var van = call.Param<int>(0);
			if (call.Store.Scalar("select 1 from storage_locations where id = @van and kind = 'V'", new { van }) == null)
				throw new Failure("Storage location " + van + " is no van");
			var user = call.Store.Rows("select user_id, first_name || ' ' || last_name as name from users where username = @username", new { username = call.User }).Single();
			var now = DateTime.Now;
			call.Store.Execute("update storage_locations set attached_resource_id = null, attached_resource_name = null, changed = @now"
				+ " where id = (select van_id from current_vans where username = @username)", new { username = call.User, now });
			call.Store.Execute("delete from current_vans where username = @username", new { username = call.User });
			call.Store.Execute("insert into current_vans values (@username, @van)", new { username = call.User, van });
			call.Store.Execute("update storage_locations set attached_resource_id = @id, attached_resource_name = @name, changed = @now where id = @van",
				new { van, id = user["user_id"], name = user["name"], now });
			return null;
		}

		// ---- Deliveries: save, finish, postpone -------------------------------------------------

		private static Dictionary<string, object> OpenDelivery(Call call, int id)
		{
			var delivery = call.Store.Rows("select * from deliveries where id = @id", new { id }).FirstOrDefault();
			if (delivery == null)
				throw new Failure("Delivery " + id + " does not exist");
			if ((string)delivery["status"] != "OPEN")
				throw new Failure("Delivery " + id + " is " + ((string)delivery["status"]).ToLowerInvariant());
			return delivery;
		}

		/// <summary>The received quantities, positions, serial numbers and reasons of the lines (motTime, deliveryId, lines) are kept; the delivery stays open.</summary>
		[Command("saveDelivery")]
		private static object SaveDelivery(Call call)
		{
			var id = call.Param<int>(1);
			OpenDelivery(call, id);
			SaveLines(call, id);
			call.Store.Execute("update deliveries set saved = @now where id = @id", new { id, now = DateTime.Now });
			return null;
		}

		/// <summary>
		/// The delivery (motTime, deliveryId, lines) is received: the lines are kept and each line's
		/// positions, those saved before with these (or its received quantity, in the first bin),
		/// go into the destination's stock.
		/// </summary>
		[Command("finishDelivery")]
		private static object FinishDelivery(Call call)
		{
			var id = call.Param<int>(1);
			var delivery = OpenDelivery(call, id);
			var destination = Convert.ToInt32(delivery["destination_id"]);
			SaveLines(call, id);
			foreach (var line in call.Store.Rows("select * from delivery_line_view where DeliveryId = @id", new { id }).Select(Bean<MDeliveryLine>))
			{
				var positions = Positions(call.Store, line.Id);
				if (positions.Count == 0 && line.ReceivedQuantity > 0)
					positions.Add(new MDeliveryLinePosition { BinLocationId = -1, Quantity = line.ReceivedQuantity.Value });
				foreach (var position in positions)
				{
					int? bin = position.BinLocationId > 0 ? position.BinLocationId
						: (int?)(long?)call.Store.Scalar("select id from bin_locations where storage_location_id = @destination order by name limit 1", new { destination });
					ChangeStock(call.Store, destination, bin, line.MaterialMasterId, line.ReceivedSN, line.ExpectedBatchNr, position.Quantity);
				}
			}
			call.Store.Execute("update deliveries set status = 'FINISHED', finished = @now where id = @id", new { id, now = DateTime.Now });
			return null;
		}

		/// <summary>
		/// The lines sent carry what was received since the last save (the positions of the bin
		/// locations and their sum): it is added to what the lines hold.
		/// </summary>
		private static void SaveLines(Call call, int delivery)
		{
			var lines = ((System.Collections.IEnumerable)call[2] ?? new object[0]).Cast<MDeliveryLine>().ToList();
			foreach (var line in lines)
			{
				if (line.ReceivedQuantity < 0)
					throw new Failure("The received quantity of line " + line.LineNumber + " is negative");
				var values = new { delivery, id = line.Id, line = line.LineNumber, material = line.MaterialMasterId, received = line.ReceivedQuantity, sn = line.ReceivedSN, reason = line.ReasonCode, comment = line.Comment };
				if (call.Store.Execute("update delivery_lines set received_quantity = coalesce(received_quantity, 0) + coalesce(@received, 0), received_sn = @sn, reason_code = @reason, comment = @comment where id = @id and delivery_id = @delivery", values) == 0)
					call.Store.Execute("insert into delivery_lines (id, delivery_id, line_number, material_id, ordered_quantity, expected_quantity, received_quantity, received_sn, reason_code, comment)"
						+ " values ((select coalesce(max(id), 0) + 1 from delivery_lines), @delivery, @line, @material, 0, 0, @received, @sn, @reason, @comment)", values);
				var id = call.Store.Scalar("select id from delivery_lines where delivery_id = @delivery and line_number = @line", values);
				foreach (var position in (line.Positions ?? new ObservableRangeCollection<MDeliveryLinePosition>()).Where(p => p.Quantity > 0))
					call.Store.Execute("insert into delivery_line_positions values (@id, @bin, @quantity)", new { id, bin = position.BinLocationId, quantity = position.Quantity });
			}
		}

		/// <summary>The quantities received into each bin location of a delivery line.</summary>
		private static List<MDeliveryLinePosition> Positions(Store store, int line)
		{
			return store.Rows("select bin_location_id as BinLocationId, sum(quantity) as Quantity from delivery_line_positions where line_id = @line group by bin_location_id order by bin_location_id", new { line })
				.Select(Bean<MDeliveryLinePosition>).ToList();
		}

		/// <summary>The delivery (deliveryId, nrOfDays) is expected that many days later and leaves the open deliveries until then.</summary>
		[Command("postponeDelivery")]
		private static object PostponeDelivery(Call call)
		{
			var id = call.Param<int>(0);
			var days = call.Param<int>(1);
			OpenDelivery(call, id);
			if (days <= 0)
				throw new Failure("A delivery is postponed by at least one day");
			call.Store.Execute("update deliveries set status = 'POSTPONED', postponed_days = @days, expected_date = datetime(expected_date, '+' || @days || ' days') where id = @id", new { id, days });
			return null;
		}

		// ---- Inventory count ---------------------------------------------------------------------

		/// <summary>The stock of a storage location as the counts expected of it.</summary>
		private static List<MInventoryCount> ExpectedCounts(Store store, int location)
		{
			return store.Rows("select * from stock where storage_location_id = @location and quantity > 0 order by bin_location_id, material_id, serial_number", new { location })
				.Select(r => new MInventoryCount
				{
					BinlocationId = (int?)(long?)r["bin_location_id"],
					MaterialMasterId = Convert.ToInt32(r["material_id"]),
					Quantity = Convert.ToInt32(r["quantity"]),
					SerialNumber = (string)r["serial_number"],
					BatchNumber = (string)r["batch_number"],
					SplitValue = (int?)(long?)r["split_value"],
					TagNumber = (string)r["tag_number"]
				}).ToList();
		}

		private static Dictionary<string, object> InventoryTask(Call call, int id)
		{
			var task = call.Store.Rows("select * from inventory_tasks where id = @id", new { id }).FirstOrDefault();
			if (task == null)
				throw new Failure("Inventory count task " + id + " does not exist");
			return task;
		}

		/// <summary>
		/// Starts the count of the named task, or of the user's van's open task (a new full count
		/// where it has none): the task runs and is the van's count task; the answer holds the van's
		/// stock as the expected counts.
		/// </summary>
		[Command("startInventoryCount")]
		private static object StartInventoryCount(Call call)
		{
			var van = CurrentVan(call);
			var id = call.Param<int?>(0) ?? (int?)(long?)call.Store.Scalar("select id from inventory_tasks where storage_location_id = @van and status in (10, 20) order by id limit 1", new { van });
			if (id == null)
			{
				call.Store.Execute("insert into inventory_tasks (id, storage_location_id, bo_id, description, ithid, status, type) values"
					+ " ((select coalesce(max(id), 0) + 1 from inventory_tasks), @van, 1, 'Van count', null, 10, 10)", new { van });
				id = Convert.ToInt32(call.Store.Scalar("select max(id) from inventory_tasks"));
			}
			var task = InventoryTask(call, id.Value);
			if (Convert.ToInt32(task["status"]) != 10 && Convert.ToInt32(task["status"]) != 20)
				throw new Failure("Inventory count task " + id + " is closed");
			call.Store.Execute("update inventory_tasks set status = 20, started = coalesce(started, @now) where id = @id", new { id, now = DateTime.Now });
			call.Store.Execute("update storage_locations set inventory_task_id = @id where id = @location", new { id, location = task["storage_location_id"] });
			return new MStartInventoryCountResult { InventoryTaskId = id.Value, ExpectedInventoryCount = ExpectedCounts(call.Store, Convert.ToInt32(task["storage_location_id"])) };
		}

		/// <summary>The counts expected of a task's storage location (its stock).</summary>
		[Command("getExpectedInventoryCounts")]
		private static object GetExpectedInventoryCounts(Call call)
		{
			var task = InventoryTask(call, call.Param<int>(0));
			return new MStartInventoryCountResult { InventoryTaskId = Convert.ToInt32(task["id"]), ExpectedInventoryCount = ExpectedCounts(call.Store, Convert.ToInt32(task["storage_location_id"])) };
		}

		/// <summary>
		/// The counts of a running task (taskId, counts, confirmed) are stored and the task is done:
		/// the storage location's stock becomes what was counted.
		/// </summary>
		[Command("storeInventoryCount")]
		private static object StoreInventoryCount(Call call)
		{
			var task = InventoryTask(call, call.Param<int>(0));
			if (Convert.ToInt32(task["status"]) != 20)
				throw new Failure("Inventory count task " + task["id"] + " is not running");
			var counts = ((System.Collections.IEnumerable)call[1] ?? new object[0]).Cast<MInventoryCount>().ToList();
			if (counts.Any(c => c.Quantity < 0))
				throw new Failure("A counted quantity is negative");
			var location = Convert.ToInt32(task["storage_location_id"]);
			var now = DateTime.Now;
			foreach (var count in counts)
				call.Store.Execute("insert into inventory_counts (task_id, bin_location_id, material_id, quantity, serial_number, batch_number, received)"
					+ " values (@task, @bin, @material, @quantity, @serial, @batch, @now)",
					new { task = task["id"], bin = count.BinlocationId, material = count.MaterialMasterId, quantity = count.Quantity, serial = count.SerialNumber, batch = count.BatchNumber, now });
			call.Store.Execute("update stock set quantity = 0 where storage_location_id = @location", new { location });
			foreach (var count in counts)
				ChangeStock(call.Store, location, count.BinlocationId, count.MaterialMasterId, count.SerialNumber, count.BatchNumber, count.Quantity);
			call.Store.Execute("update inventory_tasks set status = 30, finished = @now where id = @id", new { id = task["id"], now });
			call.Store.Execute("update storage_locations set inventory_task_id = null where inventory_task_id = @id", new { id = task["id"] });
			return null;
		}

		/// <summary>A running or new count task is aborted; the stock stays as it was.</summary>
		[Command("abortInventoryCount")]
		private static object AbortInventoryCount(Call call)
		{
			var task = InventoryTask(call, call.Param<int>(0));
			if (Convert.ToInt32(task["status"]) != 10 && Convert.ToInt32(task["status"]) != 20)
				throw new Failure("Inventory count task " + task["id"] + " is closed");
			call.Store.Execute("update inventory_tasks set status = 210, finished = @now where id = @id", new { id = task["id"], now = DateTime.Now });
			call.Store.Execute("update storage_locations set inventory_task_id = null where inventory_task_id = @id", new { id = task["id"] });
			return null;
		}

		// ---- Packaging boxes ---------------------------------------------------------------------

		/// <summary>A packaging box with returned materials leaves the van: its barcode is unique, its materials no longer wait for a box.</summary>
		[Command("sendPackageBox")]
		private static object SendPackageBox(Call call)
		{
			var box = call.Param<MPackageBoxInfo>(0);
			if (string.IsNullOrWhiteSpace(box.Barcode))
				throw new Failure("A packaging box needs its barcode");
			if (call.Store.Scalar("select 1 from package_boxes where barcode = @barcode", new { barcode = box.Barcode }) != null)
				throw new Failure("Packaging box " + box.Barcode + " was sent already");
			var elements = box.ElementInTheBox ?? new List<MPackageBoxElement>();
			if (elements.Count == 0)
				throw new Failure("The packaging box is empty");
			foreach (var element in elements)
				if (call.Store.Scalar("select 1 from returned_materials where id = @material", new { material = element.ReturnedMaterialId }) == null
					|| call.Store.Scalar("select 1 from package_box_elements where returned_material_id = @material", new { material = element.ReturnedMaterialId }) != null)
					throw new Failure("Returned material " + element.ReturnedMaterialId + " is not waiting for a box");
			call.Store.Execute("insert into package_boxes (barcode, username, storage_location_id, sent) values (@barcode, @username, @van, @now)",
				new { barcode = box.Barcode, username = call.User, van = box.VanstockId, now = DateTime.Now });
			var id = call.Store.Scalar("select max(id) from package_boxes");
			foreach (var element in elements)
				call.Store.Execute("insert into package_box_elements values (@id, @material)", new { id, material = element.ReturnedMaterialId });
			return null;
		}

		// ---- Purchase orders ---------------------------------------------------------------------

		/// <summary>
		/// A purchase order made on the device (its id negative) is placed: it gets the server's id
		/// and the state created, its lines with it. One the server holds is closed as it stands.
		/// </summary>
		[Command("closePurchaseOrder")]
		private static object ClosePurchaseOrder(Call call)
		{
			var order = call.Param<MPurchaseOrder>(0);
			var lines = (order.PurchaseOrderLines ?? new ObservableRangeCollection<MPurchaseOrderLine>()).ToList();
			if (lines.Count == 0)
				throw new Failure("A purchase order needs a line");
			if (lines.Any(l => l.Quantity <= 0))
				throw new Failure("The quantity of a purchase order line must be positive");
			if (call.Store.Scalar("select 1 from storage_locations where id = @id and kind = 'W' and purchasing_enabled = 1", new { id = order.WareHouseId }) == null)
				throw new Failure("Warehouse " + order.WareHouseId + " takes no purchase orders");
			var now = DateTime.Now;
			if (order.Id > 0)
			{
				if (call.Store.Execute("update purchase_orders set state = 10 where id = @id and username = @username and state in (0, 10)", new { id = order.Id, username = call.User }) == 0)
					throw new Failure("Purchase order " + order.Id + " can't be closed");
				return null;
			}
			call.Store.Execute("insert into purchase_orders (id, username, warehouse_id, state, type, task_id, date_of_issue, expected_fulfil_time, remark, sub_type, task_ext_id1, task_ext_id2, task_type, customer_name, zip_code, city)"
				+ " values ((select coalesce(max(id), 0) + 1 from purchase_orders), @username, @warehouse, 10, @type, @task, @issued, @expected, @remark, @subType, @ext1, @ext2, @taskType, @customer, @zip, @city)",
				new { username = call.User, warehouse = order.WareHouseId, type = order.Type, task = order.TaskId, issued = order.DateOfIssue ?? now, expected = order.ExpectedFulfilTime,
					remark = order.PoRemark, subType = order.SubType, ext1 = order.TaskExtId1, ext2 = order.TaskExtId2, taskType = order.TaskType, customer = order.CustomerName, zip = order.ZipCode, city = order.City });
			var id = call.Store.Scalar("select max(id) from purchase_orders");
			var number = 1;
			foreach (var line in lines.OrderBy(l => l.LineNr))
				call.Store.Execute("insert into purchase_order_lines (id, purchase_order_id, line_nr, material_id, quantity, serial_nr, split_value, tag_nr, batch_nr)"
					+ " values ((select coalesce(max(id), 0) + 1 from purchase_order_lines), @id, @nr, @material, @quantity, @serial, @split, @tag, @batch)",
					new { id, nr = number++, material = line.MaterialMasterId, quantity = line.Quantity, serial = line.SerialNr, split = line.SplitValue, tag = line.TagNr, batch = line.BatchNr });
			return null;
		}

		/// <summary>The user's open purchase order is cancelled.</summary>
		[Command("discardPurchaseOrder")]
		private static object DiscardPurchaseOrder(Call call)
		{
			var id = call.Param<int>(0);
			if (call.Store.Execute("update purchase_orders set state = 40 where id = @id and username = @username and state in (0, 10, 20, 60)", new { id, username = call.User }) == 0)
				throw new Failure("Purchase order " + id + " can't be discarded");
			return null;
		}

		/// <summary>When a purchase order placed now is expected: two days later at noon (UTC).</summary>
		[Command("getPurchaseOrderDeliveryExpectedDate")]
		private static object GetPurchaseOrderDeliveryExpectedDate(Call call)
		{
			return new GetDeliveryExpectedDateResponse { Value = Store.Date(call.Store.Scalar("select datetime(date('now', '+2 days'), '+12 hours')")) };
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

		/// <summary>The client's material table (MOT.Storage.OM.MaterialMaster) as a database file.</summary>
		private static byte[] MaterialMasterDatabase(Store store)
		{
			return DatabaseFile("matmastdb", db =>
			{
				db.ExecSql(EntityTableMetadataCache.Get(typeof(MOT.Storage.OM.MaterialMaster)).CreateTableSql());
				var insert = new CompiledInsertOrReplaceStatement(db, typeof(MOT.Storage.OM.MaterialMaster));
				foreach (var row in store.Rows("select * from material_master order by Id"))
				{
					insert.BindValues(new MOT.Storage.OM.MaterialMaster(Bean<MMaterialMaster>(row)));
					insert.ExecuteInsertOrReplace();
				}
				insert.Close();
			});
		}

		/// <summary>
		/// A database file that the client attaches under that alias in place of its own: made by the
		/// client's own database class (LOSqliteDB) with the file attached under the alias, so that the
		/// client's table names (alias.table) and its encryption key apply.
		/// </summary>
		public static byte[] DatabaseFile(string alias, Action<LOSqliteDB> fill)
		{
			var folder = Path.Combine(Path.GetTempPath(), "server-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			try
			{
				var file = Path.Combine(folder, alias + ".database");
				using (var db = new LOSqliteDB(Path.Combine(folder, "build")))
				{
					db.ExecSql("ATTACH DATABASE '" + file.Replace("'", "''") + "' AS " + alias + " KEY '" + db.Password.Replace("'", "''") + "'");
					db.StartTransaction();
					fill(db);
					db.CommitTransaction();
					db.ExecSql("DETACH DATABASE " + alias);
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
					line.Positions = new ObservableRangeCollection<MDeliveryLinePosition>(Positions(store, line.Id));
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
				var hash = Store.Crc(Text(new[] { row }) + "\n" + Text(call.Store.Rows("select * from delivery_line_view where DeliveryId = @id order by LineNumber", new { id })));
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
