/*
 * Keeps the device's inventory-count entries in a local database table and mirrors them in the
 * observable Inventories collection, which Load refills from a join of count rows with their
 * material rows. Scans and material picks enter through the Add overloads. These either raise the
 * count of a matching entry through manageAddInventory or build a new entry in
 * AddNewInventoryCount, which hands it to EditAndAdd when that is set and otherwise to
 * SaveInventory. Entries loaded or saved here are wired to OnInvPropertyChanged, so edits to
 * counted fields are written back at once. Bulk replacements detach those handlers before
 * reloading. The active inventory task is cached and persisted in SmallStuffStorage, and its
 * fixed-place layout supplies the place shown on entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.WeakEvents;
using EvviRel.AppBase.Db;
using MOT.Communication.Datatypes.Warehousing;
using MOT.Communication.Datatypes.Warehousing.Materials;
using MOT.Managers;
using MOT.DB;
using MOT.Extensions;
using MOT.ViewModel;
using MOT.Storage.OM;
using MOT.Synchronization;
using MOT.Sql.sync;
using MOT.Sql.warehousing;
using MOT.Sql.warehousing;
using MOT.Sql.sync;
using MOT.Communication.Datatypes.Warehousing.Materials;
using MOT.Communication.Datatypes.Warehousing;
using Log = EvviRel.AppBase.Log;

namespace MOT.Storage
{
	public class InventoryCountStorage
	{
		/// <summary>
		/// Subscriptions to StoreChanged are forwarded to this object, and the methods below call
		/// Raise on it after most changes.
		/// </summary>
		SmartWeakEvent<EventArgs> _storageChanged = new SmartWeakEvent<EventArgs>();
		public event EventHandler<EventArgs> StoreChanged {
			add {
				_storageChanged.Add (value);
			}
			remove {
				_storageChanged.Remove (value);
			}
		}

		private static InventoryCountStorage _Instance;
		/// <summary>
		/// Created through the application's factory on first access; later calls return that same
		/// object.
		/// </summary>
		public static InventoryCountStorage Instance {
			get {
				if (_Instance == null) {
					_Instance = MLApplication.MLInstance.CreateInventoryCountStorage ();
				}
				return _Instance;
			}
		}

		public void Initialize ()
		{
			// The table must exist before Load, or the join select in Load has no table to read.
			MLApplication.MLInstance.DB.CreateTable (typeof (InventoryCountItem), 14);
			Load ();
		}

		/// <summary>
		/// When true, serial-managed materials get a new entry on every scan in manageAddInventory,
		/// and CheckInventory rejects any two entries of one material with equal serial numbers.
		/// </summary>
		public bool MandatorySerialNumber;

		/// <summary>
		/// Inventories for the current view. This will be always consistent
		/// with the data in the database.
		/// </summary>
		public ObservableRangeCollection<InventoryCountItem> Inventories = new ObservableRangeCollection<InventoryCountItem> ();

		/// <summary>
		/// When set, AddNewInventoryCount passes the new item, marked NewElement, to this callback
		/// and neither stores it nor adds it to Inventories; SaveInventory does both.
		/// </summary>
		public System.Action<InventoryCountItem> EditAndAdd;

		public const string ACTICE_INVENTORY_TASK = "ACTICE_INVENTORY_TASK";

		private IInventoryTask _activeInventoryTask;

		/// <summary>
		/// The getter reads SmallStuffStorage only while the cached field is null. The setter
		/// persists every assignment, including null, and fetches the layout when the new task's
		/// layout dictionary is empty.
		/// </summary>
		public IInventoryTask ActiveInventoryTask {
			get {
				if (_activeInventoryTask == null) {
					_activeInventoryTask = SmallStuffStorage.Instance.Get<IInventoryTask>(ACTICE_INVENTORY_TASK);
				}

				return _activeInventoryTask;
			}
			set {
				_activeInventoryTask = value;
				SmallStuffStorage.Instance.Store(ACTICE_INVENTORY_TASK, 0, value, false);
				if (value != null && !value.FixedPlaceLayoutDictionary.Any()) {
					UpdateInventoryTaskFixedPlaceLayout();
				}
			}
		}

		/// <summary>
		/// When called on the UI thread, the method reposts itself through PostponeExecuteBack and
		/// returns, so the layout query runs off that thread. The final reassignment persists the
		/// filled dictionary, and because the dictionary is then non-empty, the setter does not
		/// call back in here.
		/// </summary>
		public void UpdateInventoryTaskFixedPlaceLayout()
		{
			if (MLApplication.MLInstance.Platform.IsUIThread()) {
				MLApplication.MLInstance.PostponeExecuteBack(() => {
					UpdateInventoryTaskFixedPlaceLayout();
				}, true);
				return;
			}
			var task = ActiveInventoryTask;
			var layout = QrFixedPlaceLayout.GetListSynchrounous<QrFixedPlaceLayout>(task.TaskId, task.ITHID, null, null, null, int.MaxValue);
			// An empty result leaves the existing dictionary and the stored task untouched.
			if(!layout.Any())
				return;
			task.FixedPlaceLayoutDictionary.Clear();
			foreach (var lay in layout) {
				// Each material id may appear only once, as Dictionary.Add throws on a repeated
				// key.
				task.FixedPlaceLayoutDictionary.Add(lay.MaterialMasterId, lay.Place);
			}
			ActiveInventoryTask = task;
		}

		public virtual bool InventoryTaskEnabled()
		{
			// A general task that exists but is not acknowledged blocks inventory.
			if(MLApplication.MLInstance.MOTModel != null && MLApplication.MLInstance.MOTModel.TaskModel != null && MLApplication.MLInstance.MOTModel.TaskModel.ActiveTask != null && MLApplication.MLInstance.MOTModel.TaskModel.ActiveTask.Status != TaskStatus.Acknowledged.ToInt()) {
				return false;
			}

			var activeTask = ActiveInventoryTask;
			var inventoryStarted = activeTask != null && activeTask.Status == QrInventoryTask.STATUS_EXECUTING;

			// Pending deliveries block inventory unless counting is already executing or the task
			// belongs to the current vanstock; with two deliveries and no active task, for
			// example, the method returns false.
			if(MLApplication.MLInstance.DeliveryManager?.Deliveries.Count > 0 && !inventoryStarted && (activeTask == null || activeTask.SlId != VanstockStorage.Instance.Vanstock?.Id)) {
				return false;
			}

			// Any open recall order also blocks inventory.
			if(RecallOrdersStorage.Instance.RecallOrders != null && RecallOrdersStorage.Instance.RecallOrders.Count > 0) {
				return false;
			}

			return true;
		}

		/// <summary>
		/// Deletes every row of the material across all bins. On a database error the exception is
		/// logged and rolled back, but the entries still leave the collection and listeners are
		/// still told.
		/// </summary>
		public void DeleteInventory(int masterId)
		{
			MLDatabase db = MLApplication.MLInstance.DB;
			try {
				var selStr = $"delete from {DbEntries.InventoryCount.Table} where materialmasterid = {masterId}";
				db.ExecSql (selStr);
			} catch (Exception e) {
				Log.Logger.error (e);
				db.RollbackTransaction ();
			}
			Inventories.RemoveAll (i => i.MaterialMasterId == masterId);
			_storageChanged.Raise (this, EventArgs.Empty);
		}

		/// <summary>
		/// Deletes the single row with this id and handles a failure the same way as
		/// DeleteInventory.
		/// </summary>
		public void DeleteInventoryById(int id)
		{
			MLDatabase db = MLApplication.MLInstance.DB;
			try {
				var selStr = $"delete from {DbEntries.InventoryCount.Table} where {InventoryCountItem.ColumnNames.ID} = {id}";
				db.ExecSql (selStr);
			} catch (Exception e) {
				Log.Logger.error (e);
				db.RollbackTransaction ();
			}
			Inventories.RemoveAll (i => i.Id == id);
			_storageChanged.Raise (this, EventArgs.Empty);
		}

		/// <summary>
		/// Replaces the whole table with the given items. Collection notifications stay off while
		/// this runs, and the finally block turns them back on even after a failure.
		/// </summary>
		public void SetInventories(IEnumerable<InventoryCountItem> inventories)
		{
			MLDatabase db = MLApplication.MLInstance.DB;
			try {
				Inventories.CollectionChangedActive = false;
				db.ExecSql(string.Format("delete from {0} ", DbEntries.InventoryCount.Table));
				// Handlers come off the old items before Load swaps in new objects, so the old
				// items stop saving themselves.
				foreach (InventoryCountItem inv in Inventories) {
					inv.PropertyChanged -= OnInvPropertyChanged;
				}

				db.CreateBulk(inventories);
				Load ();
				foreach (InventoryCountItem inv in inventories) {
					inv.PropertyChanged += OnInvPropertyChanged;
				}
				db.CommitTransaction();
				_storageChanged.Raise (this, EventArgs.Empty);
			} catch (Exception e) {
				Log.Logger.error (e);
				db.RollbackTransaction ();
			} finally {
				Inventories.CollectionChangedActive = true;
			}
		}

		/// <summary>
		/// The join brings each row back with its MaterialMaster, ordered by id ascending. Set
		/// replaces the collection's contents, and each loaded object is then wired for write-back.
		/// </summary>
		void Load()
		{
			MLDatabase db = MLApplication.MLInstance.DB;

			var selStr = db.BuildJoinSelect (typeof(InventoryCountItem), typeof(MaterialMaster));
			selStr += string.Format(" order by {0}.{1} ", DbEntries.InventoryCount.Table, InventoryCountItem.ColumnNames.ID);

			var invCounts = db.ExecuteQuery<InventoryCountItem> (selStr);
			Inventories.Set (invCounts);
			foreach (InventoryCountItem inv in Inventories) {
				inv.PropertyChanged += OnInvPropertyChanged;
			}
		}

		/// <summary>
		/// Empties the table inside one transaction. Unlike Clear, a failure is rolled back, logged
		/// and rethrown to the caller.
		/// </summary>
		public void AbortInventoryTask()
		{
			var db = MLApplication.MLInstance.DB;
			db.StartTransaction();
			try {
				db.ExecSql(string.Format("delete from {0} ", DbEntries.InventoryCount.Table));
				foreach (InventoryCountItem inv in Inventories) {
					inv.PropertyChanged -= OnInvPropertyChanged;
				}
				Inventories.Clear();
				db.CommitTransaction();
				_storageChanged.Raise(this, EventArgs.Empty);
			} catch (Exception ex) {
				db.RollbackTransaction();
				Log.Logger.error (ex);
				throw;
			}
		}

		/// <summary>
		/// Runs without a transaction or catch, so a failing delete throws before the collection is
		/// touched.
		/// </summary>
		public void Clear ()
		{
			MLDatabase db = MLApplication.MLInstance.DB;
			db.ExecSql (string.Format ("delete from {0} ", DbEntries.InventoryCount.Table));
			foreach (InventoryCountItem inv in Inventories) {
				inv.PropertyChanged -= OnInvPropertyChanged;
			}
			Inventories.Clear ();
			_storageChanged.Raise (this, EventArgs.Empty);
		}

		/// <summary>
		/// Handles a scan of an entry that already exists. Serial-managed materials (when serials
		/// are mandatory) and split-value materials get a separate new entry instead of an
		/// increment.
		/// </summary>
		private void manageAddInventory(InventoryCountItem inv, IBinLocation binLocation, int? quantity)
		{
			if (inv == null)
				return;

			if (isMaterialAlreadyInTheBin(inv, Inventories))
				return;

			MLDatabase db = MLApplication.MLInstance.DB;
			if (inv.MaterialMaster.SerialNumberManaged && MandatorySerialNumber) {
				AddNewInventoryCount(inv.MaterialMaster, binLocation, quantity);
				return;
			}
			if (inv.MaterialMaster.Value.SplitValueManaged) {
				AddNewInventoryCount(inv.MaterialMaster, binLocation, quantity);
				return;
			}
            // A null quantity counts as zero, so the first scan gives 1; a quantity of 4 becomes
            // 5.
            if(inv.Quantity == null) {
			    inv.Quantity = 1;
            } else {
                inv.Quantity += 1;
            }
			inv.UpdateDt = DateTime.Now;
			inv.Added = true;
			inv.UpdateDt = DateTime.Now;
			// Notifications are off while the entry moves to the top, so the remove and insert
			// fire one NotifyCollectionChanged afterwards instead of two events.
			Inventories.CollectionChangedActive = false;
			Inventories.Remove (inv);
			Inventories.Insert (0, inv);
			db.Save (inv);
			Inventories.CollectionChangedActive = true;
			Inventories.NotifyCollectionChanged ();
		}

		/// <summary>
		/// Without a bin, MaterialKey or ExternalId2 is matched ignoring case; with a bin, the
		/// match is exact and must be in that bin. A positive boid must equal the material's BoId,
		/// a negative one accepts any, and 0 matches no existing entry. Entries whose stock type is
		/// used, defective or returned are never matched.
		/// </summary>
		public void Add (string barcode, bool checkExtMatId = true, IBinLocation binLocation = null, int boid= -1, int? quantity = 1)
		{
			MLDatabase db = MLApplication.MLInstance.DB;

			InventoryCountItem inv = null;
			if (binLocation == null) {
				inv = Inventories.FirstOrDefault (i => i.MaterialMaster != null && (string.Equals (i.MaterialMaster.MaterialKey, barcode, StringComparison.OrdinalIgnoreCase) || (checkExtMatId && string.Equals (i.MaterialMaster.ExternalId2, barcode, StringComparison.OrdinalIgnoreCase))) && (boid > 0 && object.Equals (i.MaterialMaster.BoId, boid) || boid < 0) && (i.StockType == null || (!i.StockType.Used && !i.StockType.Defective && !i.StockType.Returned)));
			} else {
				inv = Inventories.FirstOrDefault (i => i.BinLocationId == binLocation.Id && i.MaterialMaster != null && (string.Equals (i.MaterialMaster.MaterialKey, barcode) || (checkExtMatId && string.Equals (i.MaterialMaster.ExternalId2, barcode))) && (boid > 0 && object.Equals (i.MaterialMaster.BoId, boid) || boid < 0) && (i.StockType == null || (!i.StockType.Used && !i.StockType.Defective && !i.StockType.Returned)));
			}
			if (inv != null) {
				manageAddInventory (inv, binLocation, quantity);
			} else {
				// With checkExtMatId set, every active managed material matching the key or
				// external key is a candidate; otherwise only the single key lookup is used. No
				// candidate, or for example two materials sharing the barcode, raises
				// InventoryCountException.
				IEnumerable<MaterialMaster> mm = null;
				if (checkExtMatId) {
					mm = MLApplication.MLInstance.MaterialMasterManager.FindByMaterialKeyOrExternalKey (barcode, boid).Where(x => x.Active && x.Managed);
				} else {
					var mmTmp = MLApplication.MLInstance.MaterialMasterManager.FindByMaterialKey(barcode, boid);
					if (mmTmp != null)
						mm = mmTmp.Yield ();
				}
				if (mm == null || !mm.Any ()) {
					throw new InventoryCountException (MApplication.Translate("Inventory_UnknownMaterial", "Unknown material {0} ", barcode));
				} else if (mm.Count () > 1) {
					throw new InventoryCountException (MApplication.Translate("Inventory_BarcodeNotUnique", "Barcode {0} is not unique", barcode));
				}
				AddNewInventoryCount (mm.First(), binLocation, quantity);
			}
			// Listeners are told even when manageAddInventory returned without changing anything.
			_storageChanged.Raise (this, EventArgs.Empty);
		}

		/// <summary>
		/// Matches by material id, and by bin when one is given, ignoring stock type. A new entry
		/// wraps mm in a new MaterialMaster.
		/// </summary>
		public void Add(IMaterialMaster mm, BinLocation binLocation = null, int quantity = 1)
		{
			InventoryCountItem inv = null;
			if (binLocation == null) {
				inv = Inventories.FirstOrDefault(i => i.MaterialMaster != null && i.MaterialMaster.Id == mm.Id);
			} else {
				inv = inv = Inventories.FirstOrDefault(i => i.MaterialMaster != null && i.MaterialMaster.Id == mm.Id  && i.BinLocationId == binLocation.Id);
			}
			if (inv != null) {
				manageAddInventory (inv, binLocation, quantity);
			} else {
				AddNewInventoryCount(new MaterialMaster (mm), binLocation, quantity);
			}
			_storageChanged.Raise (this, EventArgs.Empty);
		}

		private void AddNewInventoryCount(MaterialMaster mm, IBinLocation binLocation, int? quantity)
		{
			// Rejects unmanaged materials, and stock-only materials while the active task is a van
			// task.
			if (!mm.Value.Managed || (mm.Value.StockOnly && ActiveInventoryTask != null && ActiveInventoryTask.SlVan)) {
				throw new InventoryCountException (MApplication.Translate("Inventory_UnmanagedMaterial", "Unmanaged material {0} ", mm.Description));
			}
			int? binLocationId = binLocation == null ? null : binLocation.Id;
			// A null bin looks up the stock held outside bins; when no stock is found the expected
			// quantity is 0.
			var inv = InventoryStorage.Instance.FindInventory (mm.Id, null, binLocationId);
			var invCount = new InventoryCountItem ();
			invCount.Quantity = quantity;
			invCount.MaterialMaster = mm;
			invCount.MaterialMasterId = mm.Id;
			if (binLocation != null) {
				invCount.BinLocationId = binLocation.Id;
				invCount.BinlocationName = binLocation.Name;
			}
			invCount.ExpectedQuantity = inv == null ? 0 : inv.Quantity;
			invCount.UpdateDt = DateTime.Now;
			if (ActiveInventoryTask != null) {
				string place = null;
				// A material missing from the layout leaves FixedPlaceLayout null.
				ActiveInventoryTask.FixedPlaceLayoutDictionary.TryGetValue(mm.Id, out place);	
				invCount.FixedPlaceLayout = place;
			}
			invCount.Added = true;
			if (EditAndAdd != null) {
				invCount.NewElement = true;
				EditAndAdd (invCount);
			} else {
				SaveInventory(invCount);
			}
		}

		/// <summary>
		/// Moves the entry to the top and saves it, with one collection notification. StoreChanged
		/// is not raised here.
		/// </summary>
		public void UpdateInventory (InventoryCountItem inv)
		{
			Inventories.CollectionChangedActive = false;
			inv.UpdateDt = DateTime.Now;
			Inventories.Remove (inv);
			Inventories.Insert (0, inv);
			Inventories.CollectionChangedActive = true;
			MLApplication.MLInstance.DB.Save (inv);
			Inventories.NotifyCollectionChanged ();
		}

		/// <summary>
		/// Deletes the row by id and drops the entry from the collection without raising
		/// StoreChanged.
		/// </summary>
		public void RemoveInventory (InventoryCountItem inv)
		{
			Inventories.CollectionChangedActive = true;
			MLApplication.MLInstance.DB.Delete (inv.GetType (), inv.Id);
			Inventories.Remove (inv);
		}

		/// <summary>
		/// Stores the material row before the count row, then inserts the entry at the top.
		/// CheckNewItem runs last, once the entry is both stored and listed.
		/// </summary>
		public void SaveInventory (InventoryCountItem inv)
		{
			if (isMaterialAlreadyInTheBin(inv, Inventories))
				return;

			MLDatabase db = MLApplication.MLInstance.DB;
			inv.NewElement = false;
			inv.UpdateDt = DateTime.Now;
			db.Create (inv.MaterialMaster, true);
			db.Create (inv, false);
			// Removing before adding keeps exactly one subscription when the same object is saved
			// twice.
			inv.PropertyChanged -= OnInvPropertyChanged;
			inv.PropertyChanged += OnInvPropertyChanged;
			Inventories.Insert (0, inv);
			CheckNewItem (inv);
		}

		//Return true if a material with the same master id and bin location id is already there
		bool isMaterialAlreadyInTheBin(InventoryCountItem inv, ObservableRangeCollection<InventoryCountItem> inventories)
		{
			// Entries carrying a serial number never count as duplicates.
			if (inv.SerialNumber != null)
				return false;

			// Two entries without a bin match as well, since both bin ids are null.
			var existingInv = Inventories.Find(i => i.MaterialMasterId == inv.MaterialMasterId && i.BinLocationId == inv.BinLocationId);
			if (existingInv != null) {
				MLApplication.MLInstance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("DuplicatedInventory", $"For material {inv.MaterialMaster.MaterialKey} there is already an entry for the BinLocation {inv.BinlocationName}. You cannot add a second one. Please update the existing one."));
				return true;
			}
			return false;
		}

		/// <summary>
		/// Only serial-managed materials are checked, against other entries (by Id) of the same
		/// material. The first equal serial decides: with mandatory serials the result is false;
		/// otherwise it is true only when the serial is empty. Two entries without a serial pass,
		/// but two entries of "A1" fail.
		/// </summary>
		public bool CheckInventory (InventoryCountItem invToCheck)
		{
			if (invToCheck.MaterialMaster.SerialNumberManaged) {
				foreach (InventoryCountItem inv in Inventories) {
					if (invToCheck.Id == inv.Id)
						continue;
					if (inv.MaterialMasterId == invToCheck.MaterialMasterId) {
						if (invToCheck.SerialNumber == inv.SerialNumber) {
							if (MandatorySerialNumber) {
								return false;
							} else {
								return invToCheck.SerialNumber.IsNullOrEmpty ();
							}
						}
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Runs after SaveInventory has stored and listed a new entry; the base class does nothing
		/// here.
		/// </summary>
		protected virtual void CheckNewItem (InventoryCountItem inv)
		{
		}

		void OnInvPropertyChanged (object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// Only changes to quantity, the stock-type flags or the serial number are written
			// back; other property changes are ignored.
			if (!string.Equals (e.PropertyName, InventoryCountItem.ColumnNames.QUANTITY) &&
				!string.Equals (e.PropertyName, InventoryCountItem.ColumnNames.USED) &&
				!string.Equals (e.PropertyName, InventoryCountItem.ColumnNames.DEFECTIVE) &&
				!string.Equals (e.PropertyName, InventoryCountItem.ColumnNames.RETURNED) &&
				!string.Equals (e.PropertyName, InventoryCountItem.ColumnNames.SERIALNUMBER))
				return;
			var inv = sender as InventoryCountItem;
			if (inv != null) {
				inv.UpdateDt = DateTime.Now;
				MLApplication.MLInstance.DB.Save (inv);
				_storageChanged.Raise (sender, e, true);
			}
		}

		/// <summary>
		/// Replaces the table with the expected counts inside one transaction. New entries leave
		/// Quantity unset, so counting starts empty while the expected values are filled in.
		/// </summary>
		public void SetExpectedInventoryCount(List<MInventoryCount> expectedInventoryCount)
		{
			// Bin names are resolved by id from the current vanstock; an id missing there makes
			// the indexer throw, which rolls the whole replacement back.
			var binLocations = VanstockManager.Instance.Vanstock?.BinLocations?.ToDictionary(bl => bl.Id);
			var db = MLApplication.MLInstance.DB;
			db.StartTransaction ();
			try {
				Inventories.CollectionChangedActive = false;
				db.ExecSql (string.Format ("delete from {0}", DbEntries.InventoryCount.Table));
				// With a null list the table is only emptied, and Inventories is not reloaded.
				if (expectedInventoryCount != null) {
					List<InventoryCountItem> list = new List<InventoryCountItem> (expectedInventoryCount.Count);
					foreach (var invC in expectedInventoryCount) {
						string place = null;
						if (ActiveInventoryTask != null && ActiveInventoryTask.FixedPlaceLayoutDictionary != null) {
							ActiveInventoryTask.FixedPlaceLayoutDictionary.TryGetValue(invC.MaterialMasterId, out place);	
						}
						list.Add (new InventoryCountItem {
							BinLocationId = invC.BinlocationId,
							BinlocationName = invC.BinlocationId == null ? null : binLocations?[invC.BinlocationId.Value]?.Name,
							MaterialMasterId = invC.MaterialMasterId,
							ExpectedQuantity = invC.Quantity,
							ExpectedSerialNumber = invC.SerialNumber,
							ExpectedBatchNumber = invC.BatchNumber,
							StockType = invC.Stocktype == null ? null : MStockType.CopyFrom(invC.Stocktype),
							FixedPlaceLayout = place
						});
					}
					foreach (InventoryCountItem inv in Inventories) {
						inv.PropertyChanged -= OnInvPropertyChanged;
					}
					db.CreateBulk (list);
					Load ();
				}
				db.CommitTransaction ();
				_storageChanged.Raise (this, EventArgs.Empty);
			} catch (Exception ex) {
				db.RollbackTransaction ();
				Log.Logger.error (ex);
			} finally {
				Inventories.CollectionChangedActive = true;
			}
		}
	}
}
