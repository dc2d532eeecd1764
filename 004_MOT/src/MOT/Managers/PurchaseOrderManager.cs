/*
 * Syncs purchase orders with the server under the key PURCHASE_ORDER and wraps
 * PurchaseOrderStorage in static calls that create, update and remove orders and lines. A sync
 * request lists the unfinished states and a hash from PurchaseOrderHasher for each order with a
 * non-negative id. Accept splits the result into deletions and updates and hands both to storage.
 * Accept and the static change calls raise a weak event, which listeners reach through
 * StorageChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utils;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Sync;
using MOT.Communication.Datatypes.Sync.Request;
using MOT.Communication.Datatypes.Warehousing.Purchaseorder;
using MOT.Storage;
using MOT.Storage.OM;
using MOT.Synchronization;
using WeakEvents = EvviRel.AppBase.WeakEvents;

namespace MOT.Managers
{
	public class PurchaseOrderManager : ISynchronizationHandler
	{
		public static readonly int StateNew              = 0;
		public static readonly int StateCreated          = 10;
		public static readonly int StatePending          = 20;
		public static readonly int StateFulfilled        = 30;
		public static readonly int StateCancelled        = 40;
		public static readonly int StateOutOfStock       = 60;

		public static readonly int TypeReplrenishment    = 10;
		public static readonly int TypePreventive        = 20;
		public static readonly int TypeTask              = 30;
		public static readonly int TypeManual            = 40;

		/// <summary>
		/// Every state except fulfilled (30) and cancelled (40); sent with each sync request.
		/// </summary>
		public static readonly List<int?> UnfinishedStates = new List<int?>
		{
			StateNew,
			StateCreated,
			StatePending,
			StateOutOfStock,
		};

		private readonly PurchaseOrderHasher _hasher;

		public PurchaseOrderManager()
		{
			_hasher = new PurchaseOrderHasher();
		}

		public void Initialize()
		{
			PurchaseOrderStorage.Initialize();
		}

		public string GetDisplayLabel()
		{
			return MApplication.Translate("Synchronization.Info.PurchaseOrders", "Purchase orders");
		}

		public string GetKey()
		{
			return "PURCHASE_ORDER";
		}

		public int Frequency() { return 6; }

		/// <summary>
		/// Returns null when the user lacks the purchase order grant.
		/// </summary>
		public virtual IEnumerable<PurchaseOrder> GetAll()
		{
			if (!MLApplication.MLInstance.UserGrants.CanPURCHASE_ORDER_ALLOWED())
				return null;

			return PurchaseOrderStorage.GetAll();
		}

		public MSyncRequest CreateSyncRequest()
		{
			if (!MLApplication.MLInstance.UserGrants.CanLOGISTICS_ENABLED())
			{
				return null;
			}

			var purchaseOrders = GetAll();
			var msg = new MPurchaseOrderSyncRequest{
				Key = GetKey(),
				Status = UnfinishedStates,
				SyncList = purchaseOrders.Where(po => po.Id >=0).Select(CreateSyncObjectRequest).ToList()
			};
			return msg;
		}

		private MSyncRequestObject CreateSyncObjectRequest(PurchaseOrder po)
		{
			// The hasher's value is cast to long to fit the sync request's hash field.
			return new MSyncRequestObject {
				Id = po.Id,
				Hash = (long)_hasher.CalculateHash(po)
			};
		}

		public MSyncRequest Accept(MSyncResult value)
		{
			if (value == null || value.SyncList == null)
			{
				Logger.info(GetKey() + " Handler return null List");
				return null;
			}
			// GroupBy on Deleted yields at most two groups, and a missing group becomes an empty
			// sequence, so both Remove and Update are always called. For example, three entries
			// with one deleted give one id to remove and two orders to update.
			var result = value.SyncList.GroupBy(po => po.Deleted).ToArray();
			var remove = result.FirstOrDefault(g => g.Key);
			PurchaseOrderStorage.Remove(remove == null ? Enumerable.Empty<int>() : remove.Select(obj => obj.Id));
			var update = result.FirstOrDefault(g => !g.Key);
			PurchaseOrderStorage.Update(update == null ? Enumerable.Empty<PurchaseOrder>() : update.Select(obj => PurchaseOrder.FromMPurchaseOrder(obj.Value as MPurchaseOrder)));

			// Groups from GroupBy are never empty, so the event fires whenever the sync list has
			// at least one entry.
			if((remove != null && remove.Any()) || (update != null && update.Any()))
				Changed.Raise(this, null);
			return null;
		}

		public static MPurchaseOrder GetCurrentTaskRelated(int? taskId = null)
		{
			if (!MLApplication.MLInstance.UserGrants.CanPURCHASE_ORDER_ALLOWED())
				return null;

			var current = PurchaseOrderStorage.GetCurrentTaskRelated(taskId);
			return current?.ToMPurchaseOrder();
		}
		/// <summary>
		/// The static change calls raise the event with a null sender.
		/// </summary>
		public static MPurchaseOrder CreatePurchaseOrder(int taskId)
		{
			var po = PurchaseOrderStorage.CreatePurchaseOrder(taskId);
			Changed.Raise(null, null, true);
			return po.ToMPurchaseOrder();
		}
		public static MPurchaseOrderLine CreatePurchaseOrderLine(int purchaseOrderId, Communication.Datatypes.Warehousing.Materials.IMaterialMaster material, int quantity)
		{
			var line = PurchaseOrderStorage.CreatePurchaseOrderLine(purchaseOrderId, material, quantity);
			Changed.Raise(null, null, true);
			return line.ToMPurchaseOrderLine();
		}
		public static void RemovePurchaseOrderLine(int id)
		{
			PurchaseOrderStorage.RemovePurchaseOrderLine(id);
			Changed.Raise(null, null, true);
		}
		public static void UpdatePurchaseOrder(MPurchaseOrder purchaseOrder, bool updateLines = false)
		{
			PurchaseOrderStorage.UpdatePurchaseOrder(PurchaseOrder.FromMPurchaseOrder(purchaseOrder), updateLines);
			Changed.Raise(null, null);
		}

		public static void RemovePurchaseOrder(int id)
		{
			PurchaseOrderStorage.Remove(new[]{id});
			Changed.Raise(null, null);
		}


		/// <summary>
		/// Backing weak event for StorageChanged; handlers are added and removed only through the
		/// event's accessors.
		/// </summary>
		static readonly WeakEvents.SmartWeakEvent<EventArgs> Changed = new WeakEvents.SmartWeakEvent<EventArgs>();
		public static event EventHandler<EventArgs> StorageChanged {
			add { Changed.Add(value); }
			remove { Changed.Remove(value); }
		}

		public static bool IsOnlineForced()
		{
			var value = ParametersStorage.Instance.Get("MonoMOT", "FORCE_PURCHASE_ORDERS_ONLINE");
			// True only when the MonoMOT parameter FORCE_PURCHASE_ORDERS_ONLINE is exactly "1"; a
			// missing or empty value gives false.
			return !value.IsNullOrEmpty() && value == "1";
		}
	}
}
