/*
 * Holds the current van's record (tbvanstock), its bin locations and its inventory or stock rows,
 * and keeps them in line with server synchronization. The NewLogistics flag on the model selects
 * either the tbstock/Stock path or the tbinventoryitem/Inventory path. The singleton comes from
 * MLApplication.CreateVanstockStorage, and the constructor subscribes to database events so that a
 * database-create event drops the cached van and reruns Initialize. The Vanstock property loads
 * tbvanstock after Initialize and keeps the result in _vanStock, which Synchronize,
 * SetCurrentVanstock and ClearVanstock replace or reset. Changes are announced through
 * StorageEventNotification, raised on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.WeakEvents;
using MOT.Communication.Datatypes.Sync;
using MOT.Communication.Datatypes.Warehousing;
using MOT.DB;
using MOT.Sql.sync;
using MOT.Sql.warehousing;
using MOT.Storage.OM;
using Log = EvviRel.AppBase.Log;

namespace MOT.Storage
{
  public class VanstockStorage
  {
    #region Members

    /// <summary>
    /// Set only by Initialize; until then Vanstock returns null and VanInventoryCountStarted
    /// returns false.
    /// </summary>
    private bool _initialized = false;

    public bool Initialized
    {
      get
      {
        return _initialized;
      }
    }

    private static VanstockStorage _instance;

    /// <summary>
    /// Read once in the constructor and used by the consistency checks, while SyncInventories and
    /// ClearVanstock read the model flag again on each call.
    /// </summary>
    private bool _newLogistics;

    #endregion

    #region VanstockEvents

    private readonly SmartWeakEvent<EventArgs> _vanstockEventNotificationEvt = new SmartWeakEvent<EventArgs>();
    public event EventHandler<EventArgs> StorageEventNotification
    {
      add { _vanstockEventNotificationEvt.Add(value); }
      remove { _vanstockEventNotificationEvt.Remove(value); }
    }
    #endregion

    public VanstockStorage()
    {
      _newLogistics = MLApplication.MLInstance.MOTModel.NewLogistics;
      MLApplication.MLInstance.DB.DatabaseEventNotification += OnDBEvent;
    }

    public static VanstockStorage Instance
    {
      get
      {
        return _instance ?? (_instance = MLApplication.MLInstance.CreateVanstockStorage());
      }
    }

    #region vanstock

    /// <summary>
    /// In-memory copy of the single tbvanstock row; null means the next Vanstock read queries the
    /// database.
    /// </summary>
    protected OM.Vanstock _vanStock;

    private void OnDBEvent(object sender, DatabaseEvent e)
    {
      if (e.EventType == DatabaseEventType.DatabaseCreate)
      {
        // The cache is cleared before Initialize so that the next read loads from the newly
        // created database.
        this._vanStock = null;
        this.Initialize();
      }
    }

    public void Initialize()
    {
      MLDatabase mldb = MLApplication.MLInstance.DB;

      mldb.CreateTable(typeof(OM.Vanstock), 14);

      // InventoryStorage.Instance is evaluated only for the side effect of creating that
      // singleton, before the Stock and BinLocation tables are created.
      _ = InventoryStorage.Instance;

      mldb.CreateTable(typeof(OM.Stock), 7);
      mldb.CreateTable(typeof(OM.BinLocation), 1);

      this._initialized = true;
      
      // Register for the synchronization dates
      MLApplication.MLInstance.MOTModel.SynchronizationManager?.RegisterSynchronizationKey("VANSTOCK");
    }

    public virtual void CheckUsedMaterialconsistency(UsedMaterial um)
    {
      // Checks only materials booked on the current van that are managed and not stock-only, and
      // then delegates to the storage that matches the logistics mode.
      if (Vanstock is not null && um.StorageLocationId == Vanstock.Id
                               && !um.MaterialMaster.StockOnly
                               && um.MaterialMaster.Managed)
      {
        if (_newLogistics)
        {
          StockStorage.Instance.CheckUsedMaterialconsistency(um);
        }
        else
        {
          InventoryStorage.Instance.CheckUsedMaterialconsistency(um);
        }
      }
    }

    public void CheckMissingMaterialOnVan(TaskMissingMaterial mm)
    {
      if (_newLogistics)
      {
        StockStorage.Instance.CheckMissingMaterialOnVan(mm);
      }
      else
      {
        InventoryStorage.Instance.CheckMissingMaterialOnVan(mm);
      }
    }

    public virtual void Synchronize(IVanstock updatedVan, List<MSyncObject> inventories)
    {
      MLDatabase mldb = MLApplication.MLInstance.DB;
      bool eventShouldBeFired = false;

      try
      {
        mldb.StartTransaction();
        if (updatedVan == null)
        {
          ClearVanstock(mldb);
        }
        else
        {
          // The van row and bin locations are rewritten only when there is no cached van or it
          // differs from the server's van.
          if (Vanstock == null || !Vanstock.Equals(updatedVan))
          {
            OM.Vanstock vs = new OM.Vanstock(updatedVan);
            SetCurrentVanstock(mldb, vs);
            
            // SMALLSTUFF: OLD LOGISTICS
            mldb.ExecSql(string.Format("DELETE FROM {0} where binlocationid not in ({1})",
                                            "tbinventoryitem",
                                            string.Join(",", updatedVan.BinLocations
                                                                           .Select(x => x.Id.ToString()))));
            
            mldb.ExecSql(string.Format("DELETE FROM {0} where id not in ({1})",
                                        "tbbinlocation",
                                        string.Join(",", updatedVan.BinLocations
                                                                   .Select(x => x.Id.ToString()))));
            
            foreach (IBinLocation bl in updatedVan.BinLocations)
            {
              mldb.Save(new OM.BinLocation(bl) { StorageLocationId = vs.Id });
            }

            eventShouldBeFired = true;
          }

          if (inventories != null && inventories.Any())
          {
            SyncInventories(mldb, inventories);
            eventShouldBeFired = true;
          }
        }

        // Listeners are notified only after the commit, so they read committed data.
        mldb.CommitTransaction();

        if (eventShouldBeFired)
        {
          NotifyStorageChange();
        }
      }
      catch (Exception)
      {
        mldb.RollbackTransaction();
        // The cache is dropped because SetCurrentVanstock may already have replaced it with a van
        // whose save was rolled back.
        _vanStock = null;
        throw;
      }
    }

    public void SyncInventories(MLDatabase mldb, List<MSyncObject> syncList)
    {
      Log.Logger.info($"{this}: SyncInventories  {syncList?.Count} logistics: {(MLApplication.MLInstance.MOTModel.NewLogistics ? "New" : "Old")}");
      
      string table = MLApplication.MLInstance.MOTModel.NewLogistics ? "tbstock" : "tbinventoryitem";

      if (mldb.TableExists(table))
      {
        // All rows with negative ids are removed from the active table before the sync list is
        // applied.
        mldb.ExecSql(string.Format("DELETE FROM {0} WHERE id < 0", table));
      }

      foreach (MSyncObject obj in syncList.OrEmptyIfNull())
      {
        if (obj.Deleted)
        {
          mldb.ExecSql(string.Format(@"DELETE FROM {0}
                                                          WHERE id = {1}",
            MLApplication.MLInstance.MOTModel.NewLogistics ? "tbstock" : "tbinventoryitem", 
            obj.Id));
        }
        else
        {
          if (!MLApplication.MLInstance.MOTModel.NewLogistics)
          {
            if (obj.Value is IInventory mInventory)
            {
              if (mInventory.MaterialMaster is not null)
                mldb.Create(new OM.MaterialMaster(mInventory.MaterialMaster), true);
              else
                Log.Logger.warn("Not available material master for ID: " + mInventory.MaterialMasterId);
              
              OM.Inventory tmpInventory = new OM.Inventory(obj.Value as IInventory);
              // Each item keeps the sync object's hash.
              tmpInventory.Hash = obj.Hash;
              mldb.Save(tmpInventory);
            }
            else
            {
              Log.Logger.error("Synchronization object is not a MInventory");
            }
          }
          else
          {
            if (obj.Value is IStock mStock)
            {
              if (mStock.MaterialMaster is not null)
                mldb.Create(new OM.MaterialMaster(mStock.MaterialMaster), true);
              else
                Log.Logger.warn("Not available material master for ID: " + mStock.MaterialMasterId);
              
              mldb.Save(new OM.Stock(mStock, obj.Hash));
            }
            else
            {
              Log.Logger.error("Synchronization object is not a IStock");
            }
          }
        }
      }
    }

    public virtual void ClearVanstock(Database mldb)
    {
      // Deletes only the table of the active logistics mode, ignores a failure to clear
      // tbvanstock, and always drops the cached van.
      mldb.ExecSql(string.Format("DELETE FROM {0}", MLApplication.MLInstance.MOTModel.NewLogistics ? "tbstock" : "tbinventoryitem"));
      try { mldb.ExecSql(string.Format("DELETE FROM {0}", "tbvanstock")); }
      catch { }
      _vanStock = null;
    }

    public void SetCurrentVanstock(Database mldb, OM.Vanstock vs)
    {
      // tbvanstock holds one row, so every row is deleted before the new van is saved; a failed
      // delete is ignored.
      try { mldb.ExecSql(string.Format("DELETE FROM {0}", "tbvanstock")); }
      catch { }

      mldb.Save(vs);
      
      // create replenishments material masters if necessary
      
      if (vs.ReplenishmentList != null)
      {
        foreach (IReplenishmentEntry rpEntry in vs.ReplenishmentList)
        {
          // Material masters for replenishment entries are created so their rows exist alongside
          // the van.
          mldb.Create(new OM.MaterialMaster(rpEntry.MMaterialMaster), true);
        }
      }

      _vanStock = vs;

      // Notifies at once, even inside Synchronize's open transaction.
      NotifyStorageChange();
    }

    public void ReplaceCurrentVanstock(Database mldb, OM.Vanstock vs)
    {
      // Clears both logistics tables and the van row whatever the mode, and ignores each failure
      // separately. It neither updates _vanStock nor notifies listeners.
      try { mldb.ExecSql(string.Format("DELETE FROM {0}", "tbinventoryitem")); }
      catch { }
      try { mldb.ExecSql(string.Format("DELETE FROM {0}", "tbstock")); }
      catch { }
      try { mldb.ExecSql(string.Format("DELETE FROM {0}", "tbvanstock")); }
      catch { }

      if (vs is not null)
      {
        mldb.Save(vs);
      }
    }

    public void NotifyStorageChange()
    {
      if (_vanstockEventNotificationEvt is not null)
      {
        // Listeners run synchronously when already on the UI thread; otherwise the raise is posted
        // to the UI thread.
        if (MApplication.Instance.Platform.IsUIThread())
          _vanstockEventNotificationEvt.Raise(null, null, true);
        else
          MApplication.Instance.PostponeExecuteInUI(() =>
          {
            _vanstockEventNotificationEvt.Raise(null, null, true);
          });
      }
    }

    public OM.Vanstock Vanstock
    {
      get
      {
        try
        {
          if (!_initialized) return null;

          MLDatabase mINSTANCEDB = MLApplication.MLInstance.DB;
          const string QUERY = "SELECT * FROM tbvanstock";

          // A cached van is returned without a query. A null result is not cached, so later reads
          // query again.
          if (_vanStock != null) return _vanStock;

          // Property notifications for this thread stay suspended while the row is loaded, and the
          // finally block resumes them.
          BindNotificationManager.Instance.SuspendPropertyNotificationsForThread();
          _vanStock = mINSTANCEDB.ExecuteQuerySingle<OM.Vanstock>(QUERY);
          return _vanStock;
        }
        catch (Exception e)
        {
          // Any error is logged and reported as no van.
          Log.Logger.error(e);
          return null;
        }
        finally
        {
          BindNotificationManager.Instance.ResumePropertyNotificationsForThread();
        }
      }
    }

    /// <summary>
    /// Checks if ongoing vanstock has an inventory count event running
    /// </summary>
    /// <returns></returns>
    public bool VanInventoryCountStarted()
    {
      try
      {
        if (!_initialized) return false;

        // read the current logged in Vanstock from memory, if it is already there
        if (_vanStock != null)
        {
          // From memory, the result is true only when the active inventory task is the van's task
          // and its status is STATUS_EXECUTING; a task mismatch is logged as an error and gives
          // false.
          IInventoryTask activVanInventoryTask = InventoryCountStorage.Instance.ActiveInventoryTask;
          if (activVanInventoryTask == null)
            return false;

          if (_vanStock.InventoryTaskId == null)
            return false;
          else if (activVanInventoryTask.TaskId == _vanStock.InventoryTaskId)
            return activVanInventoryTask.Status == QrInventoryTask.STATUS_EXECUTING;

          Log.Logger.error(
            $"{this}.VanInventoryCountStarted: SmallStuffStorage.ACTICE_INVENTORY_TASK: " +
            $"'{activVanInventoryTask.TaskId}' != vanStock.InventoryTaskId '{_vanStock.InventoryTaskId}'");
          return false;
        }

        // read the currently logged in Vanstock directly from DB
        MLDatabase mlDb = MLApplication.MLInstance.DB;
        // Without a cached van, only the first row's InventoryTaskId is read. Any positive id
        // counts as started, and the task status is not checked.
        string query = $"SELECT InventoryTaskId FROM {"tbvanstock"}";
        using IMCursor cur = mlDb.ExecuteQuery(query);
        if (!cur.Next())
          return false;

        return !cur.IsNull(0) && cur.GetInt(0) > 0;
      }
      catch (Exception e)
      {
        Log.Logger.error(e);
        return false;
      }
    }

    #endregion
  }
}
