/*
 * Keeps local delivery records in sync with the server and applies the device's delivery actions.
 * The storage holds the delivery collection and answers the sync handler calls, sending each
 * delivery's id and hash. Save, finish and postpone first call the server service. Then
 * HandleDelivery does one database transaction: it writes the delivery and its lines back,
 * optionally moves received quantities into stock or inventory, and for finish and postpone
 * removes the delivery from tasks and local storage. Consistency checks throw DeliveryException,
 * which SaveDelivery turns into an error message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MOT.Communication.Datatypes.Task;
using MOT.Communication.Datatypes.Warehousing.Delivery;
using MOT.DB;
using MOT.Sql.warehousing;
using MOT.Storage;
using MOT.Storage.OM;
using MOT.Synchronization;
using MOT.Communication;
using MOT.Communication.Datatypes.Sync.Request;
using MOT.Communication.Datatypes.Sync;
using MOT.ViewModel.Delivery;
using EvviRel.AppBase;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utilities;

namespace MOT.Managers
{
	public class DeliveryException : Exception
	{
		public DeliveryException(string message) : base(message) { }
	}

	public class DeliveryManager : ISynchronizationHandler
	{
		/// <summary>
		/// Null until InitDeliveryStorage runs, so Deliveries, Initialize and every storage call
		/// need that method called first.
		/// </summary>
		protected DeliveriesStorage _storage;

		public const string SyncKey = "DELIVERIES";

		public EvviRel.AppBase.Utils.ObservableRangeCollection<Delivery> Deliveries { get { return _storage.Deliveries; } }

		protected DeliveryHasher hasher = new DeliveryHasher();

		public DeliveryManager()
		{
		}

		public virtual void InitDeliveryStorage()
		{
			_storage = new DeliveriesStorage();
		}

		public void SetMaxNumberResult(int maxNunmberResult)
		{
			_storage.SetMaxNumberResult(maxNunmberResult);
		}

		#region ISynchronizationHandler Members

		public string GetDisplayLabel()
		{
			return MApplication.Translate("Synchronization.Info.Deliveries", "Deliveries");
		}

		public string GetKey()
		{
			return SyncKey;
		}

		public int Frequency()
		{
			return 1;
		}

		public MSyncRequest CreateSyncRequest()
		{
			return _customCreateSyncRequest();
		}
		protected virtual MSyncRequest _customCreateSyncRequest()
		{
			var requests = CreateSyncRequestObjects();
			return new MDeliverySyncRequest
			{
				Key = this.GetKey(),
				SyncList = new List<MSyncRequestObject>(requests)
			};
		}

		/// <summary>
		/// Lazily yields one request object per delivery; StartedOnMOT is true for any status other
		/// than PDA.
		/// </summary>
		protected virtual IEnumerable<MDeliverySyncRequestObject> CreateSyncRequestObjects()
		{
			foreach (var d in this.Deliveries)
				yield return new MDeliverySyncRequestObject()
				{
					Id = d.Id,
					StartedOnMOT = d.StatusOnMOT != (int)MOT.Communication.Datatypes.Warehousing.Delivery.DeliveryStatus.PDA,
					Hash = d.Hash
				};
		}

		public MSyncRequest Accept(MSyncResult value)
		{
			_storage.Synchronize(value);
			return null;
		}

		#endregion

		public void Initialize()
		{
			_storage.Initialize();
		}

		/// <summary>
		/// Attaches a new line and gives it a negative local id below every existing one. Example:
		/// min id -3 gives -4; min id 5 gives 4, clamped to -1.
		/// </summary>
		internal void CreateDeliveryLine(Delivery d, DeliveryLine dl)
		{
			if (d.DeliveryLines == null)
				d.DeliveryLines = new EvviRel.AppBase.Utils.ObservableRangeCollection<DeliveryLine>();

			dl.DeliveryId = d.Id;
			d.DeliveryLines.Add(dl);

			MLDatabase db = MLApplication.MLInstance.DB;
			EvviRel.AppBase.Db.IMCursor reader = null;
			try
			{
				reader = db.ExecuteQuery("select min(id) from tbdeliveryline");
				reader.Next();
				dl.Id = reader.GetInt(0) - 1; //min of new deliveryLine is -1
				if (dl.Id > 0)
					dl.Id = -1;
			}
			finally
			{
				// The cursor is closed even when the query or read throws.
				if (reader != null)
					reader.Close();
			}
			d.DeliveryLines.NotifyCollectionChanged();

			_storage.Update(d);
		}

		public void Update(Delivery d)
		{
			_storage.Update(d);
		}

		public void Update(DeliveryLine dl)
		{
			_storage.Update(dl);
		}

		public void Delete(int deliveryId)
		{
			_storage.Delete(deliveryId);
		}

		public void CheckDeliveryConsistency(Delivery delivery)
		{
			if (delivery.DeliveryLines == null)
				return;
			foreach (var dl in delivery.DeliveryLines)
				CheckDeliveryLineConsistency(dl);
		}

		/// <summary>
		/// The first failed rule throws. Quantity must be present and non-negative. A quantity that
		/// differs from the expected one needs a reason code. For serial-managed material, a
		/// positive quantity needs a received serial when one is expected, and a received serial
		/// allows at most quantity 1. An expected quantity of zero or less is only logged.
		/// </summary>
		private void CheckDeliveryLineConsistency(DeliveryLine dl)
		{
			if (!dl.ReceivedQuantity.HasValue || dl.ReceivedQuantity < 0)
				throw new DeliveryException(MApplication.Translate("DeliveryView_WrongQuantity", "Quantity is not valid"));

			if (dl.ReceivedQuantity != dl.ExpectedQuantity && string.IsNullOrEmpty(dl.ReasonCode))
				throw new DeliveryException(MApplication.Translate("DeliveryView_CheckMessage", "Consistency check failed"));

			if (dl.MaterialMaster.SerialNumberManaged)
			{
				if (dl.ExpectedSN != null && dl.ReceivedQuantity > 0 && string.IsNullOrEmpty(dl.ReceivedSN))
					throw new DeliveryException(MApplication.Translate("DeliveryView_WongSerialNumber", "Invalid value for serial number"));

				if (!string.IsNullOrEmpty(dl.ReceivedSN) && dl.ReceivedQuantity > 1)
					throw new DeliveryException(MApplication.Translate("DeliveryView_WrongQuantity", "Quantity is not valid"));
			}

			if (dl.ExpectedQuantity <= 0)
				Logger.info("DeliveryManager.CheckDeliveryLineConsistency: delivery line with expected quantity {0}", dl.ExpectedQuantity);
		}

		public void DeleteLine(Delivery d, DeliveryLine dl)
		{
			_storage.DeleteLine(d, dl);
		}

		public Delivery FindDelivery(int deliveryId)
		{
			return Deliveries.FirstOrDefault(d => d.Id == deliveryId);
		}

		/// <summary>
		/// Only DeliveryException is caught here; other exceptions from the service call or cloning
		/// reach the caller.
		/// </summary>
		public void SaveDelivery(MDelivery delivery, int binLocationId, bool SaveToServerDuringStore, bool updateVanStock = false, Action cleanDataOnSaveToServer = null)
		{
			try
			{
				if (SaveToServerDuringStore)
				{
					// Clones are sent so that clearing MaterialMaster and recomputing
					// ReceivedQuantity from the positions leaves the caller's lines unchanged.
					var linesCopy = delivery.DeliveryLines.Select(l =>
					{
						var lCopy = Cloner.Clone<MDeliveryLine>(l);
						lCopy.MaterialMaster = null;
						lCopy.ReceivedQuantity = lCopy.Positions.Sum(p => p.Quantity);
						return lCopy;
					}).ToList();
					MonoService.Instance.SaveDelivery(new SaveDeliveryResultHandler { cleanDataOnSaveToServer = cleanDataOnSaveToServer },
																DateTime.Now,
																delivery.Id, linesCopy);
				}
				// saveOnly true keeps the delivery stored locally after the update.
				this.HandleDelivery(delivery, binLocationId, true, updateVanStock);
				delivery.OnPropertyChanged("");
			}
			catch (DeliveryException e)
			{
				MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), e.Message, EvviRel.AppBase.MessageType.Error);
			}
		}

		public void PostponeDelivery(MDelivery delivery, int nrOfDay)
		{
			if (delivery == null)
				return;

			MonoService.Instance.PostponeDelivery(new PostponeDeliveryResultHandler(),
													delivery.Id, nrOfDay);

			// removeOnly skips the updates and goes straight to task removal and deletion;
			// binLocationId -1 is unused on that path.
			this.HandleDelivery(delivery, -1, false, false, true);

			// Refreshes van stock and deliveries from the server after the local removal.
			MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNowAsync(null,
				SynchSetParameter.FromKey("VANSTOCK"),
				SynchSetParameter.FromKey(DeliveryManager.SyncKey));
		}

		public void FinishDelivery(MDelivery delivery, int binLocationId, bool copyReceivedSn = false)
		{
			if (delivery == null)
				return;

			List<MDeliveryLine> linesCopy = delivery.DeliveryLines.Select(l =>
			{
				var lCopy = Cloner.Clone<MDeliveryLine>(l);
				lCopy.MaterialMaster = null;
				lCopy.ReceivedQuantity = lCopy.Positions.Sum(p => p.Quantity);
				return lCopy;
			}).ToList();

			if (copyReceivedSn)
				CheckSerialForCopyLines(linesCopy);

			MonoService.Instance.FinishDelivery(BuilderFinishDeliveryResH(), DateTime.Now, delivery.Id, linesCopy);

			this.HandleDelivery(delivery, binLocationId, saveOnly: false, updateVanStock: true);
		}

		protected void CheckSerialForCopyLines(List<MDeliveryLine> linesCopy)
		{
			if (linesCopy == null)
				return;

			foreach (var line in linesCopy)
			{
				// Example: a copied line with received quantity 1 and an expected serial takes
				// that serial; quantity 2 or no expected serial leaves it as it is.
				if (line.ReceivedQuantity.HasValue && line.ReceivedQuantity.Value == 1 && line.ExpectedSN != null)
					line.ReceivedSN = line.ExpectedSN;
			}
		}

		/// <summary>
		/// Virtual so subclasses can supply their own finish result handler.
		/// </summary>
		protected virtual FinishDeliveryResultHandler BuilderFinishDeliveryResH()
		{
			return new FinishDeliveryResultHandler();
		}

		protected void HandleDelivery(MDelivery delivery, int binLocationId, bool saveOnly, bool updateVanStock, bool removeOnly = false)
		{
			if (delivery == null)
				return;

			Logger.info(
				$"DeliveryManager.HandleDelivery: Delivery {delivery.Id} BinLocationId {binLocationId} SaveOnly {saveOnly} UpdateVanStock {updateVanStock}");

			var db = MLApplication.MLInstance.DB;
			// Any exception rolls back every write and forces a van stock sync, and is not
			// rethrown, so callers get no failure signal.
			try
			{
				db.StartTransaction();

				if (!removeOnly)
				{
					#region Udate delivery and delivery lines
					if (true)
					{
						Delivery d = Delivery.fromMDelivery(delivery);
						d.StatusOnMOT = (int)DeliveryStatus.UpdatedByPDA;
						Update(d);

						foreach (MDeliveryLine item in delivery.DeliveryLines)
						{
							Logger.info($"Update deliveryline {item.Id} where ReceivedQuantity {item.ReceivedQuantity} and TotalReceivedQUantity {item.TotalReceivedQuantity}");

							if (item.Positions.Any())
							{
								// This overwrites ReceivedQuantity on the caller's own line
								// objects, not on copies.
								item.ReceivedQuantity = item.TotalReceivedQuantity;
							}

							MLApplication.MLInstance.DeliveryManager.Update(DeliveryLine.fromMDeliveryLine(delivery.Id, item));
						}
					}
					#endregion

					#region Udpate VanStock and inventory
					if (VanstockStorage.Instance.Vanstock != null && updateVanStock)
					{
						// With new logistics and the van as destination, each line becomes a stock
						// record; otherwise received quantities go into inventory.
						if (MLApplication.MLInstance.MOTModel.NewLogistics && VanstockStorage.Instance.Vanstock.Id == delivery.DestinationId)
						{
							foreach (var line in delivery.DeliveryLines)
							{
								var stock = line.ToStock();
								StockStorage.Instance.UpdateStock(stock);
							}
						}
						else
						{
							foreach (var line in delivery.DeliveryLines)
							{
								if (MLApplication.MLInstance.isBinLocationManaged())
								{
									// With bin location management, -1 means no bin was chosen, so
									// the inventory update is skipped; without it, each position
									// books its quantity into its own bin.
									if (binLocationId != -1)
									{
										InventoryStorage.Instance.UpdateQuantity(line.MaterialMasterId,
											line.ReceivedQuantity.GetValueOrDefault(), line.ReceivedSN, binLocationId, false, line.ExpectedSplitValue, line.ExpectedBatchNr);
									}
								}
								else
								{
									foreach (var position in line.Positions)
									{
										InventoryStorage.Instance.UpdateQuantity(line.MaterialMasterId, position.Quantity, line.ReceivedSN, position.BinLocationId, false, line.ExpectedSplitValue, line.ExpectedBatchNr);
									}
								}
							}
						}
					}
					#endregion
				}

				// Finish and postpone reach this removal; save keeps the delivery.
				if (!saveOnly || removeOnly)
				{
					#region Remove delivery from tasks
					// Only tasks whose delivery list actually lost an entry are written back.
					foreach (var task in MLApplication.MLInstance.MOTModel.TaskModel.WhereInCache(x => x.MaterialDeliveries != null && x.MaterialDeliveries.Any()))
						if (task.MaterialDeliveries.RemoveAll(x => x.Id == delivery.Id) > 0)
							MLApplication.MLInstance.MOTModel.TaskModel.UpdateTask(task);
					#endregion

					#region Delete delivery
					try
					{
						var deleteDelivery = delivery;

						Delete(deleteDelivery.Id);

						DeliveryLinesLog.RemoveDelivery(deleteDelivery.Id);

						foreach (var dLine in deleteDelivery.DeliveryLines)
						{
							dLine.Positions.Clear();
						}
					}
					catch (Exception ex)
					{
						Logger.error(ex);
						MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), ex.Message, EvviRel.AppBase.MessageType.Error);
					}
					#endregion
				}

				db.CommitTransaction();
			}
			catch (Exception ex)
			{
				Logger.error(ex);
				db.RollbackTransaction();
				MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNowAsync(null, SynchSetParameter.FromKey("VANSTOCK"));
			}
		}
	}
}
