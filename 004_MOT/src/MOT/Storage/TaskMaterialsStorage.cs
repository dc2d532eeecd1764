/*
 * Keeps each task's used, returned and missing material rows in the local database and tells
 * subscribers after writes. Callers reach one shared object through Instance, and Initialize must
 * create the three tables before the other methods run. Writes go through internal helpers that
 * delete a row when its quantity is zero or less and save it otherwise. The public wrappers add
 * checks against van stock, transactions and the change event. Using stock merges into an existing
 * used row, saves it and, when backflow tracing applies, records a returned row for the whole
 * quantity. Deleting a task's materials first corrects stock or inventory, then clears all three
 * tables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase;
using EvviRel.AppBase.WeakEvents;

using MOT.ViewModel;
using MOT.ViewModel.Task.Materials;

using MOT.Communication.Datatypes.Warehousing;
using MOT.Communication.Datatypes.Task;
using MOT.Storage.OM;

using MOT.Sql;
using MOT.Sql.warehousing;
using MOT.DB;
using MOT.Communication.Datatypes;
using EvviRel.AppBase.Utils;
using Log = EvviRel.AppBase.Log;

namespace MOT.Storage
{
    public class TaskMaterialsStorage
    {
        // Use MLApplication.MLInstance.NewTaskMaterialsStorage();
        private static TaskMaterialsStorage _Instance;
        /// <summary>
        /// Created lazily on first read through the application factory, so the object may be a
        /// subclass that overrides the virtual methods. Several methods below go through this
        /// property rather than through this object.
        /// </summary>
        public static TaskMaterialsStorage Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = MLApplication.MLInstance.NewTaskMaterialsStorage();
                }
                return _Instance;
            }
        }

        /// <summary>
        /// Holds the subscribers of StorageEventNotification. The add and remove accessors forward
        /// to it, so handlers are kept by the weak-event wrapper and not by a plain delegate list.
        /// </summary>
        private readonly SmartWeakEvent<EventArgs> TaskMaterialsNotificationEvt = new SmartWeakEvent<EventArgs>();

        public event EventHandler<EventArgs> StorageEventNotification
        {
            add { TaskMaterialsNotificationEvt.Add(value); }
            remove { TaskMaterialsNotificationEvt.Remove(value); }
        }

        /// <summary>
        /// Raised with a null sender and null arguments, so handlers learn only that something
        /// changed and must read again whatever they need.
        /// </summary>
        protected void NotifyChange()
        {
            TaskMaterialsNotificationEvt?.Raise(null, null, true);
        }

        #region Database Initialization
        /// <summary>
        /// Must run before any other method, because every query and delete below assumes these
        /// three tables exist. DeleteTasksMaterials is the only method that checks with
        /// TableExists.
        /// </summary>
        public void Initialize()
        {
            MLDatabase mldb = MLApplication.MLInstance.DB;
            mldb.CreateTable(typeof(UsedMaterial), 24);
            mldb.CreateTable(typeof(ReturnedMaterial), 13);
            mldb.CreateTable(typeof(TaskMissingMaterial), 13);
        }
        #endregion

        /// <summary>
        /// Saves or deletes the entry through the internal helper, with no transaction, no merge
        /// and no change event.
        /// </summary>
        public void UpdateUsedMaterial(UsedMaterial um)
        {
            UseMaterialInTaskInternal(um);
        }

        #region Methods to handle Task Materials in Mob database
        /// <summary>
        /// Transaction to create materials.
        /// If one fails all are rolled back.
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="taskMaterialInfo"></param>
        public void SetTaskMaterials(int taskId, TaskMaterialInfo taskMaterialInfo)
        {
            // Used and missing entries are all checked against van stock before the transaction
            // opens, so a failing check throws with nothing written. Returned entries get no such
            // check.
            foreach (var u in taskMaterialInfo.UsedList)
            {
                VanstockStorage.Instance.CheckUsedMaterialconsistency(u);
            }

            foreach (var m in taskMaterialInfo.MissingList)
            {
                VanstockStorage.Instance.CheckMissingMaterialOnVan(m);
            }

            MLDatabase mldb = MLApplication.MLInstance.DB;
            try
            {
                // Writes used, then returned, then missing entries inside one transaction. Any
                // exception rolls them all back, is logged and is rethrown. The change event is
                // then skipped, because NotifyChange here runs only after the commit.
                mldb.StartTransaction();
                foreach (var um in taskMaterialInfo.UsedList)
                {
                    UseMaterialInTaskInternal(um);
                }

                foreach (var rm in taskMaterialInfo.ReturnedList)
                {
                    ReturnMaterialForTaskInternal(rm);
                }

                foreach (var mm in taskMaterialInfo.MissingList)
                {
                    SetMissingMaterialForTaskInternal(mm);
                }

                mldb.CommitTransaction();
            }
            catch (Exception ex)
            {
                mldb.RollbackTransaction();
                Log.Logger.error(ex);
                throw;
            }
            NotifyChange();
        }

        /// <summary>
        /// Finds the row that um should be folded into. It first looks for a stored row of the task
        /// with the same Id. Otherwise it looks for one with the same master, storage location and
        /// ownership, where neither entry has a serial number and the bin matches unless um has no
        /// bin. Example: stored row 7 holds 3, and an incoming entry with an unmatched Id holds 2
        /// under the same keys; row 7 comes back with quantity 5 and the incoming object is
        /// dropped.
        /// </summary>
        protected virtual UsedMaterial MergeWithExistingUsedMaterial(UsedMaterial um)
        {
            var ums = Instance.GetUsedMaterials(um.TaskId);

            // GetUsedMaterials may return null, in which case there is nothing to merge with.
            if (ums == null)
            {
                return um;
            }

            var ium = ums.FirstOrDefault(x => x.Id == um.Id);

            if (ium == null)
            {
                ium = ums.FirstOrDefault(x => x.MaterialMasterId == um.MaterialMasterId
                                               && x.SerialNumber == null
                                               && um.SerialNumber == null
                                               && x.StorageLocationId == um.StorageLocationId
                                               && ((um.BinLocationId == null) || (um.BinLocationId == x.BinLocationId))
                                               && x.Ownership == um.Ownership);
            };

            // When the match is um's own row (same Id), um is returned unchanged, so an edited row
            // replaces its stored quantity rather than adding to it.
            if ((ium != null) && (ium.Id != um.Id))
            {
                ium.Quantity += um.Quantity;
                um = ium;
            }

            return um;
        }

        /// <summary>
        /// Used from WEB method that use materials and logs what has been used in both cases
        /// - create UsedMaterial
        /// - create ReturnedMaterial
        /// Uses overrideBackflowTracing parameter if specified (Otherwise will use material master definition)
        /// </summary>
        /// <param name="um"></param>
        /// <param name="overrideBackflowTracing"></param>
        public UsedMaterial UseMaterialInTask(UsedMaterial um, bool? overrideBackflowTracing = null)
        {
            // This overload always allows the returned entry to be created when backflow tracing
            // applies.
            return UseMaterialInTask(um, overrideBackflowTracing, true);
        }

        /// <summary>
        /// Called from WEB
        /// </summary>
        /// <param name="um"></param>
        /// <param name="overrideBackflowTracing"></param>
        /// <param name="addReturnedMaterialIfBackflowTracking"></param>
        /// <returns></returns>
        public UsedMaterial UseMaterialInTask(UsedMaterial um, bool? overrideBackflowTracing, bool addReturnedMaterialIfBackflowTracking)
        {
            // Log it in any case - And safe it only if create entries also for returning material (And also call ReturnMaterialForTask)
            Log.Logger.info("Adding used material: " + um.ToString());
            // Check if more than StockOnVan is used
            VanstockStorage.Instance.CheckUsedMaterialconsistency(um);

            // The merge runs before the transaction opens, and the merged entry is what gets
            // saved. On failure the transaction is rolled back, the error is logged and rethrown,
            // and no change event is raised.
            MLDatabase mldb = MLApplication.MLInstance.DB;
            try
            {
                um = MergeWithExistingUsedMaterial(um);

                mldb.StartTransaction();

                UseMaterialInTaskInternal(um);

                // Create ReturnedEntry on whole quantity if material master has backflowtracking
                if (addReturnedMaterialIfBackflowTracking)
                {
                    // If the MaterialMaster does not implement backflow-tracking, we can skip this step
                    bool bflowTracing = um.MaterialMaster.Value.BackflowTracing;
                    // A non-null override wins over the material master's BackflowTracing flag,
                    // whichever value the override holds.
                    if (overrideBackflowTracing != null)
                    {
                        bflowTracing = overrideBackflowTracing.GetValueOrDefault();
                    }

                    // Will return the whole quantity used
                    if (bflowTracing)
                    {                        
                        // The returned entry carries the whole quantity after merging, not just
                        // the newly added part: merging 2 into a stored 3 gives a returned
                        // quantity of 5. It sets no serial number, storage location or bin.
                        ReturnedMaterial rm = new ReturnedMaterial
                        {
                            MaterialMasterId = um.MaterialMasterId,
                            MaterialMaster = um.MaterialMaster,
                            Quantity = um.Quantity,
                            TaskId = um.TaskId,
                        };
                        rm.Quantity = um.Quantity;
                        // This call goes through the public ReturnMaterialForTask, so subscribers
                        // are notified while the transaction is still open, before the commit.
                        ReturnMaterialForTask(rm);
                    }
                }
                mldb.CommitTransaction();
            }
            catch (Exception ex)
            {
                mldb.RollbackTransaction();
                Log.Logger.error(ex);
                throw;
            }
            NotifyChange();
            // Returns the merged object, which may be a different instance from the one passed in.
            return um;
        }

        /// <summary>
        /// Used from WEB because used material needs to be returned on whole quantity
        /// If qty <= 0 then entry is deleted
        /// </summary>
        /// <param name="um"></param>
        private UsedMaterial UseMaterialInTaskInternal(UsedMaterial um)
        {
            // Check if more than StockOnVan is used
            VanstockStorage.Instance.CheckUsedMaterialconsistency(um);

            // A quantity of zero or less deletes the row by Id and returns null instead of saving
            // it.
            MLDatabase mldb = MLApplication.MLInstance.DB;

            // Need to remove UsedMaterials with Qty <= 0, since Qty <= 0 currently cannot be stored, MPF-220, MPF-222
            if (RemoveIfZeroQuantity(um))
            {
                return null;
            }
            else
            {
                // Check if material is SN managed before to check if SN already exists in tbUsedMaterial with different Id (not the same UsedMaterial)
                if (um.MaterialMaster.SerialNumberManaged && !string.IsNullOrEmpty(um.SerialNumber))
                {
                    // For serial-managed materials with a serial number, this looks for another
                    // row (different Id) of the same master with that serial in any task. Finding
                    // one throws StorageException, so a serial number can appear in at most one
                    // stored used row. Single quotes are doubled so the serial fits inside the SQL
                    // literal.
                    string strSql = $@"SELECT *
                                    FROM {SqlUsedMaterial.table}
                                    WHERE id<>{um.Id} and materialMasterId = {um.MaterialMasterId} AND SerialNumber = '{um.SerialNumber.Replace("'", "''")}' ";

                    if (mldb.ExecuteQuerySingle<UsedMaterial>(strSql) != null)
                    {
                        throw new StorageException(string.Format(MApplication.Translate("MaterialWithSameSNAlreadyUsed", "Material with SN {0} already used!"), um.SerialNumber));
                    }
                }
                // Save used material
                mldb.Save(um);
                // Returns the same object that was passed to Save.
                return um;
            }
        }

        /// <summary>
        /// When the quantity is zero or less, deletes the row with um.Id inside its own transaction
        /// and reports true. Positive quantities leave the database untouched and report false.
        /// </summary>
        protected virtual bool RemoveIfZeroQuantity(UsedMaterial um)
        {
            MLDatabase mldb = MLApplication.MLInstance.DB;
            if (um.Quantity <= 0)
            {
                mldb.StartTransaction();
                string strSqlDelUsed = string.Format("delete from {0} where Id={1} ", SqlUsedMaterial.table, um.Id);
                mldb.ExecSql(strSqlDelUsed);
                mldb.CommitTransaction();
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Takes um.Quantity back from the task's used rows. A quantity of zero or less changes
        /// nothing, although the finally block still raises the change event.
        /// </summary>
        public void RemoveTaskUsedMaterial(UsedMaterial um)
        {
            try
            {
                MLDatabase mldb = MLApplication.MLInstance.DB;

                if (um.Quantity <= 0)
                {
                    return;
                }
                // Use single material or material without SN
                List<UsedMaterial> ums = Instance.GetUsedMaterials(um.TaskId).ToList();
                // For serial-managed materials with a serial number, the first task row with that
                // serial is deleted whole, whatever quantity was passed.
                if ((um.MaterialMaster?.SerialNumberManaged ?? false)
                    && !string.IsNullOrEmpty(um.SerialNumber))
                // Use single material or material without SN
                {
                    UsedMaterial ium = ums.FirstOrDefault(x => x.SerialNumber == um.SerialNumber);
                    if (ium != null)
                    {
                        // Must find it in database
                        mldb.Delete(typeof(UsedMaterial), ium.Id);
                        return;
                    }
                }
                if (ums != null)
                {
                    // Otherwise subtracts from the first row with the same master id, without
                    // looking at serial, location or stock type. Example: a stored 5 minus 2 saves
                    // 3, while a stored 5 minus 5 or more deletes the row.
                    UsedMaterial ium = ums.FirstOrDefault(x => x.MaterialMasterId == um.MaterialMasterId);
                    if (ium != null)
                    {
                        ium.Quantity -= um.Quantity;
                        um = ium;
                    }

                    if (um.Quantity <= 0)
                    {
                        mldb.Delete(typeof(UsedMaterial), um.Id);
                        return;
                    }
                    else
                    {
                        // When no row has that master id, um itself is saved with its positive
                        // quantity.
                        mldb.Save(um);
                    }
                }
            }
            finally
            {
                NotifyChange();
            }
        }

        /// <summary>
        /// Retrieve materials with SN from Task (To mark SN as RETRIEVED CLOUD )
        /// </summary>
        /// <param name="SerialNumber"></param>
        public bool CheckMaterialBySn(string SerialNumber)
        {
            // True when the returned-material table holds any row with this serial number. A null
            // serial becomes an empty literal.
            MLDatabase mldb = MLApplication.MLInstance.DB;
            string strSql = $@"SELECT *
                                    FROM {SqlReturnedMaterial.table}
                                    WHERE  SerialNumber = '{SerialNumber?.Replace("'", "''")}' ";
            {
                return mldb.ExecuteQuerySingle<UsedMaterial>(strSql) != null;
            }
        }

        /// <summary>
        /// Returning material into database (when updating the task materials).
        /// If quantity <=0 item is deleted instead
        /// </summary>
        /// <param name="rm"></param>
        public void ReturnMaterialForTask(ReturnedMaterial rm)
        {
            // Subscribers are notified in the finally block, so they also hear about a write that
            // failed.
            try
            {
                ReturnMaterialForTaskInternal(rm);
            }
            finally
            {
                NotifyChange();
            }
        }

        /// <summary>
        /// A quantity of zero or less deletes the row by Id; anything else is saved. This helper
        /// opens no transaction of its own.
        /// </summary>
        private void ReturnMaterialForTaskInternal(ReturnedMaterial rm)
        {
            MLDatabase mldb = MLApplication.MLInstance.DB;

            // If total quantity used entry is deleted
            if (rm.Quantity <= 0)
            {
                mldb.ExecSql(string.Format("delete from {0} where Id={1} ", SqlReturnedMaterial.table, rm.Id));
            }
            else
            {
                mldb.Save(rm);
            }
        }
        /// <summary>
        /// Replaces a returned material entry.
        /// </summary>
        /// <param name="rm"></param>
        private void RetrievedReturnMaterialBySn(ReturnedMaterial rm)
        {
            // Deletes the row with rm.Id and then saves rm, so the entry is written afresh rather
            // than updated in place. No change event is raised.
            MLDatabase mldb = MLApplication.MLInstance.DB;

            // Needed for retrieving returned materials with serialnumbers
            mldb.ExecSql(string.Format("delete from {0} where Id={1} ", SqlReturnedMaterial.table, rm.Id));
            mldb.Save(rm);
        }

        /// <summary>
        /// Called from WEB to set a missing material for a task.
        /// </summary>
        /// <param name="mm"></param>
        public void SetMissingMaterialForTask(TaskMissingMaterial mm)
        {
            // A null entry throws a StorageException that points to RemoveMissingFromTask, and the
            // finally block still raises the change event.
            MLDatabase mldb = MLApplication.MLInstance.DB;
            try
            {
                if (mm == null)
                {
                    throw new StorageException("Call RemoveMissingFromTask() }");
                }
                SetMissingMaterialForTaskInternal(mm);
            }
            finally
            {
                NotifyChange();
            }
        }
        
        public void SetMissingMaterialForTaskInternal(TaskMissingMaterial mm)
        {
            // Same rule as for returned entries: a quantity of zero or less deletes by Id,
            // otherwise the entry is saved.
            MLDatabase mldb = MLApplication.MLInstance.DB;

            // Need to remove missing with Qty <= 0, since Qty <= 0 currently cannot be stored, MPF-220
            if (mm.Quantity <= 0)
            {
                mldb.ExecSql(string.Format("delete from {0} where Id={1}", SqlTaskMissingMaterial.table, mm.Id));

            }
            else
            {
                mldb.Save(mm);
            }
        }

        /// <summary>
        /// Remove usedMaterial by Id.
        /// </summary>
        /// <param name="uId"></param>
        public void RemoveUsedMaterialFromTask(int uId)
        {
            // Deletes one used row by its Id and notifies in the finally block, so subscribers
            // hear even when the delete fails.
            MLDatabase mldb = MLApplication.MLInstance.DB;
            try
            {
                mldb.Delete(typeof(UsedMaterial), uId);
            }
            finally
            {
                NotifyChange();
            }
        }

        public void RemoveUsedMaterialByIds(IEnumerable<int> ids)
        {
            // Issues one DELETE with all the given ids in the IN list and logs the SQL before
            // running it.
            MLDatabase mldb = MLApplication.MLInstance.DB;
            string sql = $"delete from {SqlUsedMaterial.table} " +
                          $"where {SqlUsedMaterial.id} in ({string.Join(", ", ids)})";
            Log.Logger.info($"{this}.RemoveUsedMaterialByIds: '{sql}'");
            mldb.ExecSql(sql);
            NotifyChange();
        }

        /// <summary>
        /// Remove usedMaterial by matMasterId.
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="matMasterId"></param>
        public void RemoveUsedMaterialByMatId(int taskId, int matMasterId)
        {            
            // Deletes every used row of that master in the task, whatever its serial or location.
            // Unlike its neighbours, it raises no change event.
            string sql = $"delete from {SqlUsedMaterial.table} " +
                         $"where TaskId = {taskId} and MaterialMasterId = {matMasterId}";
            Log.Logger.info($"{this}.RemoveUsedMaterialByMatId: {sql}");
            MLDatabase mldb = MLApplication.MLInstance.DB;
            mldb.ExecSql($"delete from {SqlUsedMaterial.table} where TaskId={taskId} and MaterialMasterId={matMasterId}");
        }
        
        /// <summary>
        /// Remove all usedMaterials by taskId.
        /// </summary>
        public void RemoveUsedMaterialFromTaskWithTaskId(int taskId)
        {
            MLDatabase mldb = MLApplication.MLInstance.DB;
            // Deletes every used row of the task in one statement.
            mldb.ExecSql(string.Format("delete from {0} where taskId={1}", SqlUsedMaterial.table, taskId));
            NotifyChange();
        }

        public void RemoveUsedMaterialFromTaskByContainer(string category)
        {
            // Deletes by the container column across all tasks. A null category matches the empty
            // text.
            MLDatabase mldb = MLApplication.MLInstance.DB;            
            mldb.ExecSql($"delete from {SqlUsedMaterial.table} where container='{category?.Replace("'", "''")}'");
            NotifyChange();
        }

        public void RemoveMissingMaterialsFromTask(int taskId)
        {
            // Deletes every missing row of one task.
            MLDatabase mldb = MLApplication.MLInstance.DB;
            mldb.ExecSql(string.Format("delete from {0} where taskId={1}", SqlTaskMissingMaterial.table, taskId));
            NotifyChange();
        }

        public void RemoveMissingMaterialsFromTasks(IEnumerable<int> taskId)
        {
            // Deletes the missing rows of all listed tasks in one IN statement.
            MLDatabase mldb = MLApplication.MLInstance.DB;
            mldb.ExecSql(string.Format($"delete from {SqlTaskMissingMaterial.table} where taskId in ({string.Join(",", taskId)})"));
            NotifyChange();
        }

        public void RemoveMissingFromTask(int taskId, IEnumerable<int> matMasterIds)
        {
            // When IsNullOrEmpty reports the id list, this returns with no delete and no event.
            // Otherwise it deletes the task's missing rows whose material id is in the list.
            if (matMasterIds.IsNullOrEmpty())
            {
                return;
            }
            MLDatabase mldb = MLApplication.MLInstance.DB;
            string sql = $"delete from {SqlTaskMissingMaterial.table} " +
                         $"where {SqlTaskMissingMaterial.taskId} = {taskId} and {SqlTaskMissingMaterial.materialId} in ({string.Join(", ", matMasterIds)}) ";
            mldb.ExecSql(sql);
            NotifyChange();
        }

        public void RemoveMissingFromTask(int taskId, int matMasterId)
        {
            MLDatabase mldb = MLApplication.MLInstance.DB;
            // Deletes every missing row of that master in the task, whatever its delivery
            // location.
            mldb.ExecSql(string.Format("delete from {0} where TaskId={1} and MaterialMasterId={2} ", SqlTaskMissingMaterial.table, taskId, matMasterId));
            NotifyChange();
        }

        public void RemoveMissingFromTaskForDeliveryLoc(int taskId, int matMasterId, int deliveryLocationId)
        {
            MLDatabase mldb = MLApplication.MLInstance.DB;
            // Narrows the delete further by matching the deliverysl column against the delivery
            // location id.
            mldb.ExecSql(string.Format("delete from {0} where TaskId={1} and MaterialMasterId={2} and deliverysl={3}", SqlTaskMissingMaterial.table, taskId, matMasterId, deliveryLocationId));
            NotifyChange();
        }

        /// <summary>
        /// Delete the material for a task.
        /// </summary>
        /// <param name="taskId"></param>
        public void DeleteTasksMaterials(IEnumerable<int> taskId)
        {
            // The first pass corrects stock for each used row of the listed tasks. It lowers the
            // matching stock entry, or, if there is none, the inventory for the same bin (a bin id
            // of -1 counts as no bin), or else only logs a warning. Any exception in this pass is
            // logged and swallowed, so the deletes below still run. Then the used, returned and
            // missing rows of those tasks are removed, each only if its table exists, and the
            // change event fires in the finally block.
            try
            {
                MLDatabase mldb = MLApplication.MLInstance.DB;
                try
                {
                    Log.Logger.info($"DeleteTasksMaterials: TaskId: {taskId}");
                    string strSqlUm = $"SELECT * FROM {SqlUsedMaterial.table} WHERE taskid in ({string.Join(",", taskId)})";
                    foreach (var um in mldb.ExecuteQuery<UsedMaterial>(strSqlUm).OrEmptyIfNull())
                    {
                        Log.Logger.info($"DeleteTaskMaterials: masterid {um.MaterialMasterId}{um.Description} - {um.SerialNumber}");
                        var stock = StockStorage.Instance.FindStock(um.MaterialMasterId, um.SerialNumber, um.StockType);
                        var inv = InventoryStorage.Instance.FindInventory(um.MaterialMasterId, um.SerialNumber,
                                    (um.BinLocationId != null && um.BinLocationId != -1) ? um.BinLocationId : null,
                                    null, um.SplitValue, um.BatchNumber);
                        if (stock != null)
                        {
                            // Stock is floored at zero: with 2 in stock and 3 used, the stock
                            // becomes 0, not -1.
                            stock.Quantity -= um.Quantity;
                            if (stock.Quantity < 0)
                            {
                                stock.Quantity = 0;
                            }
                            Log.Logger.info($"DeleteTaskMaterials: Update Stock masterid {um.MaterialMasterId}{um.Description} - {um.SerialNumber} {um.Quantity} ({stock.Quantity}) uSLId:{um.StorageLocationId} sSLId:{stock.StorageLocationId}");
                            StockStorage.Instance.UpdateStock(stock);
                        }
                        else if (inv != null)
                        {
                            Log.Logger.info($"DeleteTaskMaterials: Update Inventory masterid {um.MaterialMasterId}{um.Description} - {um.SerialNumber} - {um.Quantity} ({inv.Quantity}) uSLId:{um.StorageLocationId}");
                            // Inventory is changed by the negated used quantity. Stock takes
                            // precedence, so inventory is touched only when no stock entry was
                            // found.
                            InventoryStorage.Instance.UpdateQuantity(um.MaterialMasterId,
                                                                        -um.Quantity,
                                                                        um.SerialNumber,
                                                                        (um.BinLocationId != null && um.BinLocationId != -1) ? um.BinLocationId : null,
                                                                        false,
                                                                        um.SplitValue,
                                                                        um.BatchNumber);
                        }
                        else
                        {
                            Log.Logger.warn("No stock correction because used material has no stock: masterid" + um.MaterialMasterId);
                        }
                    }
                }
                catch
                {
                    Log.Logger.info("Error Using material from Stock. ");
                }
                if (MLApplication.MLInstance.DB.TableExists(SqlUsedMaterial.table)) 
                {
                    string strSqlUm = string.Format($"DELETE FROM {SqlUsedMaterial.table} WHERE taskid in ({string.Join(",", taskId)})");
                    mldb.ExecSql(strSqlUm);
                }

                if (MLApplication.MLInstance.DB.TableExists(SqlReturnedMaterial.table))
                {
                    string strSqlRm = string.Format($"DELETE FROM {SqlReturnedMaterial.table} WHERE taskid in ({string.Join(", ", taskId)})");
                    mldb.ExecSql(strSqlRm);
                }

                if (MLApplication.MLInstance.DB.TableExists(SqlTaskMissingMaterial.table))
                {
                    string strSqlMm = string.Format($"DELETE FROM {SqlTaskMissingMaterial.table} WHERE taskid in ({string.Join(", ", taskId)})");
                    mldb.ExecSql(strSqlMm);
                }
            }
            finally
            {
                NotifyChange();
            }
        }

        public void DeleteTaskMaterials(int taskId)
        {            
            // Single-task form that passes a one-element array to DeleteTasksMaterials.
            DeleteTasksMaterials(new [] { taskId });
        }

        // Remove the involved material from the task.
        public void RemoveReturnedMaterialFromTask(int rId)
        {
            try
            {
                MLDatabase mldb = MLApplication.MLInstance.DB;
                // Deletes one returned row by its Id and notifies in the finally block.
                string strSqlRm = $"DELETE FROM {SqlReturnedMaterial.table} WHERE id = {rId} ";
                mldb.ExecSql(strSqlRm);
            }
            finally
            {
                NotifyChange();
            }
        }

        public void RemoveReturnedMaterial(int? taskId)
        {
            try
            {
                MLDatabase mldb = MLApplication.MLInstance.DB;
                // Deletes every returned row of the given task and notifies in the finally block.
                string strSqlRm = $"DELETE FROM {SqlReturnedMaterial.table} WHERE taskid = {taskId} ";
                mldb.ExecSql(strSqlRm);
            }
            finally
            {
                NotifyChange();
            }
        }
        #endregion

        #region Used Material 
        public IEnumerable<UsedMaterial> GetUsedMaterials(int? taskId = null)
        {
            MLDatabase mldb = MLApplication.MLInstance.DB;
            // Joins used rows with MaterialMaster through BuildJoinSelect. The task filter is
            // appended with "and", so it relies on the built select already ending in a condition.
            // A null taskId returns the rows of every task.
            string strSql = mldb.BuildJoinSelect(typeof(UsedMaterial), typeof(MaterialMaster));
            if (taskId != null)
            {
                strSql += string.Format(" and TaskId={0}", taskId);
            }
            return mldb.ExecuteQuery<UsedMaterial>(strSql);
        }

        public int? GetUsedMaterialQuantity(int matMasterId, string serialNumber, int? storageLocationId, IStockType stockType, int? taskId = null)
        {
            MLDatabase mldb = MLApplication.MLInstance.DB;
            // Sums the used quantity of one master. An empty or null serial matches rows with no
            // serial, and the storage location and task filters apply only when given. Example:
            // matching rows hold 2 and 3, and only the 2 has the given stock type; the result is
            // 2, or 5 when stockType is null. The result is 0 rather than null when the query
            // returns null.
            string strSql = string.Format("SELECT * FROM {0} WHERE MaterialMasterId = {1} and serialnumber", SqlUsedMaterial.table, matMasterId);
            strSql += string.IsNullOrEmpty(serialNumber) ? " is null" : string.Format("='{0}'", serialNumber.Replace("'", "''"));
            if (storageLocationId != null)
            {
                strSql += string.Format(" and StorageLocationId={0}", storageLocationId);
            }
            if (taskId != null)
            {
                strSql += string.Format(" and TaskId={0}", taskId);
            }            
            var ums = mldb.ExecuteQuery<UsedMaterial>(strSql);
            int qty = 0;
            if (ums != null)
            {
                qty = ums.Sum(x => stockType == null || stockType.Equals(x.StockType) ? x.Quantity : 0);
            }
            return qty;
        }

        public List<UsedMaterial> GetUsedMaterialsForTask(int id)
        {
            MLDatabase mldb = MLApplication.MLInstance.DB;
            // Reads the table alone, without the MaterialMaster join that GetUsedMaterials uses.
            string strSql = string.Format("SELECT * FROM {0} WHERE taskid = {1} ", SqlUsedMaterial.table, id);
            return mldb.ExecuteQuery<UsedMaterial>(strSql);
        }
        #endregion

        #region Returned Materials
        public IEnumerable<ReturnedMaterial> GetReturnedMaterials(int? taskId)
        {
            DateTime dt1 = DateTime.Now;

            MLDatabase mldb = MLApplication.MLInstance.DB;
            // Builds the same join as GetUsedMaterials, so with no taskId it returns the returned
            // rows of every task.
            string strSql = mldb.BuildJoinSelect(typeof(ReturnedMaterial), typeof(MaterialMaster));
            if (taskId != null)
            {
                strSql += string.Format(" and TaskId={0} ", taskId);
            }

            DateTime dt2 = DateTime.Now;

            // Query errors are logged and yield null, so callers must handle null as well as an
            // empty result.
            try
            {
                return mldb.ExecuteQuery<ReturnedMaterial>(strSql);
            }
            catch (Exception e)
            {
                Log.Logger.error(e);
                return null;
            }
        }
        #endregion

        #region Missing Materials
        public IEnumerable<TaskMissingMaterial> GetMissingMaterials(int? taskId)
        {
            MLDatabase mldb = MLApplication.MLInstance.DB;
            // Builds the same join-and-filter query as the other getters, for missing rows.
            string strSql = mldb.BuildJoinSelect(typeof(TaskMissingMaterial), typeof(MaterialMaster));
            if (taskId != null)
            {
                strSql += string.Format(" and TaskId={0} ", taskId);
            }
            // As with returned materials, a failing query is logged and returns null instead of
            // throwing.
            try
            {
                return mldb.ExecuteQuery<TaskMissingMaterial>(strSql);
            }
            catch (Exception e)
            {
                Log.Logger.error(e);
                return null;
            }
        }
        #endregion

        #region private methods

        /// <summary>
        /// Uses one Single material from the stock or one with the specific serialnumber.
        /// </summary>
        /// <param name="materialKey"></param>
        /// <param name="task"></param>
        /// <param name="quantity"></param>
        /// <returns></returns>
        public virtual int TryUseMaterial(string materialKey, MTask task, int quantity = 1)
        {
            // Acts only when exactly one unused stock matches the key. With none or several it
            // returns 0 and writes nothing. Otherwise it uses the smaller of the requested and
            // available quantities: asking for 3 when 2 are in stock uses and returns 2.
            int usedCount = 0;
            var stocks = StockStorage.Instance.GetUnusedStocks(materialKey, true, null, new MStockType());

            if (stocks != null && stocks.Count() == 1)
            {
                usedCount = Math.Min(quantity, stocks.ElementAt(0).Quantity);
                UseStock(stocks.ElementAt(0), task, usedCount);
            }

            return usedCount;
        }

        /// <summary>
        /// Uses material from Stock.
        /// </summary>
        /// <param name="stock"></param>
        /// <param name="task"></param>
        /// <param name="quantity"></param>
        /// <returns></returns>
        public UsedMaterial UseStock(IStock stock, MTask task, int quantity = 1)
        {
            // Adds to the task's existing used row with the same master, serial and stock type, or
            // builds a new one on the van stock location with a copy of the material master.
            // Example: an existing 1 plus a quantity of 2 gives 3.
            var usedMaterial = Instance.GetUsedMaterials(task.Id).FirstOrDefault(x => x.MaterialMasterId == stock.MaterialMaster.Id
                                                                                      && x.SerialNumber == stock.SerialNumber
                                                                                      && x.StockType.Equals(stock.StockType));
            if (usedMaterial != null)
            {
                usedMaterial.Quantity += quantity;
            }
            else
            {
                usedMaterial = new UsedMaterial
                {
                    StorageLocationId = VanstockStorage.Instance.Vanstock.Id,
                    MaterialMaster = new MaterialMaster(stock.MaterialMaster),
                    MaterialMasterId = stock.MaterialMaster.Id,
                    TaskId = task.Id,
                    Quantity = quantity,
                    SerialNumber = stock.SerialNumber,
                    StockType = stock.StockType,
                };
            }

            // Always complete backflow-tracking lines.
            bool ret = MLApplication.MLInstance.UserGrants.CanRETURN_TASK_MATERIALS(false);
            // The returned entry is created only when the user holds the return grant. The task's
            // own backflow setting replaces the master's only when BackflowTrackingOverride is
            // set; otherwise null lets UseMaterialInTask use the master's flag. UseMaterialInTask
            // also merges the entry again before saving.
            bool? credit = null;
            if (task.BackflowTrackingOverride)
            {
                credit = task.BackflowTracking;
            }

            //From WEB - complete returning material and used material
            return Instance.UseMaterialInTask(usedMaterial, credit, ret);
        }

        public virtual UsedMaterial CreateUsedMaterial(MTask task, MaterialMaster materialMaster, int quantity, string serialNumber, int storageLocationId, string binLocationName, int binLocationId, int? splitValue = null, string batchNr = null)
        {
            // Builds the entry without saving it. Serial-managed materials always get quantity 1,
            // so a requested 4 becomes 1.
            UsedMaterial usedMaterial = new UsedMaterial
            {
                StorageLocationId = storageLocationId,
                MaterialMaster = materialMaster,
                MaterialMasterId = materialMaster.Id,
                TaskId = task.Id,
                Quantity = materialMaster.SerialNumberManaged ? 1 : quantity,                      //Do not allow e.g. "2" serialnr controlled materials.
                SerialNumber = serialNumber,
                BinLocationKey = binLocationName,
                BinLocationId = binLocationId,
                SplitValue = splitValue,
                BatchNumber = batchNr,
            };

            return usedMaterial;
        }
        #endregion
    }
}
