/*
 * Keeps purchase orders and their lines in two local tables, and offers static create, read,
 * update and delete helpers over them. Locally created orders take fixed negative ids: -1 for an
 * order without a task and -2 for one tied to a task, and GetCurrentTaskRelated looks orders up by
 * -2. Reading an order also loads its lines joined with their material master. Update and Remove
 * join a transaction the caller already holds or open their own, and after rolling back they do
 * not rethrow the exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using EvviRel.AppBase.Communication.Exceptions;


using MOT.DB;
using MOT.Query;
using MOT.Managers;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Task;
using MOT.Communication.Datatypes.Warehousing.Materials;
using MOT.Communication.Datatypes.Sync;
using MOT.Storage.OM;
using MOT.Sql;
using EvviRel.AppBase;

namespace MOT.Storage
{
	public static class PurchaseOrderStorage
	{
		/// <summary>
		/// Id given to a purchase order not linked to a task; it is also used as the task id and
		/// warehouse id when none is found.
		/// </summary>
		private const int LocalId = -1;

		/// <summary>
		/// Id given to the purchase order created for a task; GetCurrentTaskRelated selects by this
		/// id.
		/// </summary>
		private const int TaskRelatedId = -2;
		
		public static void Initialize()
		{
			var db = MLApplication.MLInstance.DB;
			db.CreateTable(typeof(PurchaseOrder), 2);
			db.CreateTable(typeof(PurchaseOrderLine), 6);
		}

		public static IEnumerable<PurchaseOrder> GetAll(string orderingClause = null, int? limitClause = null)
		{
			if (!MLApplication
				.MLInstance
				.UserGrants
				.CanPURCHASE_ORDER_ALLOWED())
			{
				// Without the purchase order grant, callers get an empty sequence rather than an
				// error.
				return Enumerable.Empty<PurchaseOrder>();
			}

			string sql = string.Format(
									"select * from {0}",
									"tbpurchaseorder");
			if (!string.IsNullOrEmpty(orderingClause))
			{
				// orderingClause is appended as raw SQL text after "order by".
				sql += " order by " + orderingClause;
			}
			MLDatabase db = MLApplication.MLInstance.DB;

			var purchaseOrders = db.ExecuteQuery<PurchaseOrder>(sql, limitClause);
			foreach (var po in purchaseOrders)
			{
				// Each order costs one extra query, which loads its lines joined with their
				// material master and filtered by poid.
				sql = db.BuildJoinSelect(
									typeof(PurchaseOrderLine),
									typeof(MaterialMaster));
				sql += string.Format(" and poid = {0}", po.Id);
				po.PurchaseOrderLines = db.ExecuteQuery<PurchaseOrderLine>(sql);
			}
			return purchaseOrders;
		}

		public static PurchaseOrder GetCurrentTaskRelated(int? taskId = null)
		{
			string sql = string.Format(
									"select * from {0} where id = {1}",
									"tbpurchaseorder",
									TaskRelatedId);

			MLDatabase db = MLApplication.MLInstance.DB;

			if (taskId != null)
			{
				// With a taskId, the row must also belong to that task; for example, taskId 42
				// appends " and taskId=42".
				sql += " and taskId=" + taskId;
			}

			PurchaseOrder purchaseOrder = db.ExecuteQuerySingle<PurchaseOrder>(sql);

			if (purchaseOrder == null)
			{
				return null;
			}

			sql = db.BuildJoinSelect(
									typeof(PurchaseOrderLine),
									typeof(MaterialMaster));
			sql += string.Format(" and poid = {0}", purchaseOrder.Id);
			purchaseOrder.PurchaseOrderLines = db.ExecuteQuery<PurchaseOrderLine>(sql);

			return purchaseOrder;
		}

		public static void Update(IEnumerable<PurchaseOrder> purchaseOrders)
		{
			MLDatabase db = MLApplication.MLInstance.DB;
			// Remembers whether the caller already holds a transaction, so this method commits
			// only a transaction it opened itself.
			bool transactionInProgress = db.InTransaction();

			try
			{
				// safer to check a second time if a transaction is in progress. Both conditional checks down the line are kind of important...
				if ((!transactionInProgress) && (!db.InTransaction()))
				{
					db.StartTransaction();
				}

				foreach (var purchaseOrder in purchaseOrders)
				{
					db.Save(purchaseOrder);
					foreach (var line in purchaseOrder.PurchaseOrderLines)
					{
						// Each line's material master is written before the line itself.
						db.Create(line.MaterialMaster, true);
						db.Save(line);
					}
				}

				if (!transactionInProgress)
				{
					db.CommitTransaction();
				}
			}
			catch (Exception)
			{
				// The exception is not rethrown, so a failed update gives the caller no error.
				db.RollbackTransaction();
			}
		}

		public static void Remove(IEnumerable<int> ids)
		{
			MLDatabase db = MLApplication.MLInstance.DB;
			bool transactionInProgress = db.InTransaction();
			int[] idsArray = ids.ToArray();
			try
			{
				// safer to check a second time if a transaction is in progress. Both conditional checks down the line are kind of important...
				if ((!transactionInProgress) && (!db.InTransaction()))
				{
					db.StartTransaction();
				}

				// Lines are deleted before their orders; for example, ids 3 and 5 give "WHERE poid
				// in (3, 5)".
				string sql = string.Format(
										"DELETE FROM {0} WHERE poid in ({1})",
										"tbpurchaseorderline",
										string.Join(", ", idsArray));

				db.ExecSql(sql);

				sql = string.Format("DELETE FROM {0} WHERE id in ({1})",
										"tbpurchaseorder",
										string.Join(", ", idsArray));

				db.ExecSql(sql);

				if (!transactionInProgress)
				{
					db.CommitTransaction();
				}
			}
			catch (Exception)
			{
				// As in Update, the error leads to a rollback and is not rethrown.
				db.RollbackTransaction();
			}
		}

		public static PurchaseOrder CreatePurchaseOrder(int taskId)
		{
			MTask mTask = MLApplication
				.MLInstance
				.MOTModel
				.TaskModel
				.FindTaskById(taskId);

            // The warehouse with Sequence 0 becomes the order's warehouse; if there is none, the
            // id is -1.
            Warehouse warehouse = WarehouseCacheStorage.GetWarehouses(null).FirstOrDefault(w => w.Sequence == 0);
            MLDatabase db = MLApplication.MLInstance.DB;

			// An order for a task that was found gets id -2, and any other order gets -1, so each
			// kind of locally created order shares one fixed id.
			PurchaseOrder po = new PurchaseOrder()
			{
				Id = mTask == null ? LocalId : TaskRelatedId,
				DateOfIssue = DateTime.Now,
				TaskId = mTask != null ? mTask.Id : LocalId,
				Type = mTask != null ? PurchaseOrderManager.TypeTask : PurchaseOrderManager.TypeManual,
				TaskExtId2 = mTask != null ? mTask.ExternalId2 : null,
				TaskType = mTask != null ? mTask.TaskType.Name : null,
				WareHouseId = warehouse != null ? warehouse.Id : LocalId,
				PurchaseOrderLines = new List<PurchaseOrderLine>()
			};

			db.Save(po);
			
			return po;
		}

		public static PurchaseOrderLine CreatePurchaseOrderLine(int purchaseOrderId, IMaterialMaster material, int quantity)
		{
			MLDatabase db = MLApplication.MLInstance.DB;
			string sql = string.Format("SELECT * FROM {0}", "tbpurchaseorderline");
			var result = db.ExecuteQuery<PurchaseOrderLine>(sql);
			
			// New line ids stay negative and count down across the whole line table: existing ids
			// 5 and -3 give -4, and an empty table or only positive ids give -1. LineNr is one
			// more than the largest value over every line in the table, not only this order's
			// lines: numbers 0, 1 and 4 give 5, and an empty table gives 0.
			PurchaseOrderLine po = new PurchaseOrderLine()
			{
				Id = Math.Min(result.Any() ? result.Min(pol => pol.Id) : 0, 0) - 1,
				LineNr = result.Any() ? result.Max(pol => pol.LineNr) + 1 : 0,
				MaterialMasterId = material.Id,
				MaterialMaster = new MaterialMaster(material),
				PurchaseOrderId = purchaseOrderId,
				Quantity = quantity
			};

			db.Create(po);

			return po;
		}

		public static void RemovePurchaseOrderLine(int id)
		{
			MLApplication.MLInstance.DB.Delete(typeof(PurchaseOrderLine), id);
		}
		
		public static void UpdatePurchaseOrder(PurchaseOrder po, bool updateLines = false)
		{
			var db = MLApplication.MLInstance.DB;

			db.Save(po);

			if (updateLines)
			{
				// Lines are saved only when updateLines is true; otherwise only the order row is
				// written.
				foreach (PurchaseOrderLine pol in po.PurchaseOrderLines)
				{
					db.Save(pol);
				}
			}
		}
		
	}
}
