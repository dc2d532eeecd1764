/*
 * Keeps a task's status and transaction networks in a local database table, one row per network
 * with its source and destination status, and answers lookups by task and status. A lazily built
 * single instance creates the table and subscribes to database events. When the database is
 * replaced, ClearAll drops the table and discards the instance, so the next Instance access
 * recreates both. SaveTaskNetworks replaces the whole table under a lock, then posts a change
 * notification to the UI thread. The readers rebuild status info and networks from rows, ordered
 * by sequence and then by network name.
 */
using System;
using System.Collections.Generic;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.WeakEvents;
using EvviRel.AppBase;
using EvviRel.AppBase.Db;
using MOT.Communication.Datatypes.Networks;
using MOT.Communication.Datatypes.Task;
using MOT.Communication.Datatypes.Transactionnetwork;
using MOT.Storage.OM;
using MOT.DB;
using MOT.Model.Network.Progress;
using MOT.ViewModel;
using System.Linq;
using Log = EvviRel.AppBase.Log;

namespace MOT.Storage
{
  public class TaskNetworksStorage
  {
    /// <summary>
    /// Reset to null by ClearAll, so the next Instance access runs the constructor again.
    /// </summary>
    static TaskNetworksStorage _instance;

    public static TaskNetworksStorage Instance {
      get { return _instance ?? (_instance = new TaskNetworksStorage ()); }
    }

    public event EventHandler<EventArgs> StorageEventNotification {
      add { TaskNetworksStorageNotificationEvt.Add (value); }
      remove { TaskNetworksStorageNotificationEvt.Remove (value); }
    }
    readonly SmartWeakEvent<EventArgs> TaskNetworksStorageNotificationEvt = new SmartWeakEvent<EventArgs> ();

    protected void NotifyChange ()
    {
      // The raise is posted to the UI thread, so handlers run there, after the save that triggered
      // them.
      MApplication.Instance.PostponeExecuteInUI (
        () => {
          TaskNetworksStorageNotificationEvt?.Raise (this, null, false);
        }
      );
    }

    /// <summary>
    /// Only SaveTaskNetworks takes this lock; the readers, ClearAll and RemoveByTaskId run without
    /// it.
    /// </summary>
    object lockObj = new object ();

    TaskNetworksStorage ()
    {

      MLDatabase db = MLApplication.MLInstance.DB;

      try {
        // Creates version 8 of the table. Any failure is swallowed, so construction never fails
        // because of it.
        db.CreateTable (typeof(TaskNetworkStorageEntry), 8);
      } catch {
        // ignored
      }

      // This subscription lets a replaced database reset the storage through OnDBNotification.
      MLApplication.MLInstance.DB.DatabaseEventNotification += OnDBNotification;
    }

    void OnDBNotification (object sender, DatabaseEvent e)
    {
      //db changed, reset the intance.
      if (e.EventType == DatabaseEventType.DBReplaced) {
        // Dropping the table and the cached instance first means the next Instance access builds a
        // fresh table.
        ClearAll ();
        // The networks are the active task's and come only with its sync: it is asked for again
        // (a replaced lookup database, as after a login, dropped those that the login's sync had brought).
        MLApplication.MLInstance.ForceSynchronizeActiveTask ();
      }
    }

    /// <summary>
    /// Clears all networks stored (when the DB is changed needs to call to invalidate the previous instance)
    /// </summary>
    public static void ClearAll ()
    {
      String tableName = TaskNetworkStorageEntry.TableName;
      Log.Logger.info (tableName + " >>> ClearAll !! ");

      MLDatabase db = MLApplication.MLInstance.DB;

      try {
        // A failed drop is only logged; the instance is discarded either way.
        db.DropTable (tableName);
      } catch (Exception ex) {
        Log.Logger.warn (ex.Message);
      }

      // The next Instance access rebuilds the storage, and its constructor creates the table
      // again.
      _instance = null;
    }

    /// <summary>
    /// Clears all networks associated to a given Task
    /// </summary>
    public static void RemoveByTaskId (int taskId)
    {
      String tableName = TaskNetworkStorageEntry.TableName;
      Log.Logger.info (tableName + " >>> Removing by task Id: " + taskId + " ...");

      MLDatabase db = MLApplication.MLInstance.DB;

      // Records whether the catch rolled back, so the finally block commits only when the delete
      // went through.
      bool rolledBack = false;
      try {
        // If StartTransaction itself throws, the catch still calls RollbackTransaction.
        db.StartTransaction ();
        // Removes every row for the task, whatever its source or destination status. No change
        // notification is raised.
        db.ExecSql ($"delete from {tableName} where {TaskNetworkStorageEntry.TaskIdColumn} = {taskId}");
      } catch (Exception ex) {
        Log.Logger.warn (ex.Message);
        rolledBack = true;
        db.RollbackTransaction ();
      } finally {
        if (!rolledBack)
          db.CommitTransaction ();
      }
    }

    /// <summary>
    /// Replaces all stored rows, not just those of taskId, with the networks in networkMap. Each
    /// saved row keeps taskId as FatherId and takes TaskId from its key. A null map empties the
    /// table and notifies at once. Otherwise the delete and the saves share one transaction, which
    /// commits and then notifies. On failure it rolls back, logs and rethrows the error, and sends
    /// no notification.
    /// </summary>
    public void SaveTaskNetworks (int taskId, Dictionary<MSatusTransactionNetworkInfo, MNetwork> networkMap)
    {
      bool fireChange = false;
      // The lock serializes saves, so one save's delete cannot interleave with another save's
      // inserts.
      lock (lockObj) {
        MLDatabase db = MLApplication.MLInstance.DB;

        if (networkMap == null) {
          // On the null path the delete runs outside a transaction, and the method notifies
          // directly before returning inside the lock.
          db.ExecSql ($"delete from {TaskNetworkStorageEntry.TableName}");
          Log.Logger.info ("Saving Task Network for Task Id:" + taskId);
          Log.Logger.info ("******************************************* REMOVETD!"); 
          fireChange = true;
          NotifyChange ();

          MTask activeTask = MLApplication.MLInstance.MOTModel.TaskModel.ActiveTask;
          // When another task is active, an exception is thrown and caught only to log the current
          // stack trace. Both branches then return without saving.
          if (activeTask != null && activeTask.Id != taskId) {
            Log.Logger.info ("Saving Task Network for Task Id:" + taskId+" NOT CURRENT TASK!");
            Log.Logger.info ("******************************************* IGNORE SAVE NETWORK !");
            try {
              throw new Exception("Network stack trace");
            } catch (Exception ex) {
              Log.Logger.info (ex.StackTrace);
                  return;
            } 
          } 

          return;
        }
        try {
          db.StartTransaction ();
          // The delete shares the transaction with the saves, so a failure while saving restores
          // the earlier rows.
          db.ExecSql ($"delete from {TaskNetworkStorageEntry.TableName}");
          foreach (MSatusTransactionNetworkInfo transactionStatusInfo in networkMap.Keys) {
            MNetwork network = networkMap [transactionStatusInfo];

            // Only networks whose Progress equals the WORKFLOW name are stored; all others are
            // logged and skipped.
            if (!network.Progress.Equals ( NetworkProgress.WORKFLOW.Name)) {
              Log.Logger.info(NetworkProgress.WORKFLOW.Name +" Network. IGNORED!!!");
              continue;
            }
            Log.Logger.info ("Saving Task Network for Task Id:" + transactionStatusInfo.TaskId);
            Log.Logger.info ("\t\tNetwork Name:" + network.NetworkProcessName);
            Log.Logger.info ("\t\tState:" + TaskStatusExtensions.AsString ((TaskStatus)transactionStatusInfo.SourceStatus));
            Log.Logger.info ("\t\tNode size:" + (network.NodeList?.Count ?? 0));
            Log.Logger.info ("\t\tLink size:" + (network.NodeLink?.Count ?? 0));

            // Example: a key with TaskId 12, SourceStatus 3 and DestinationStatus 3, saved under
            // taskId 7, gives a row with FatherId 7 and TaskId 12. The status lookups for task 12
            // in state 3 will find that row.
            var record = new TaskNetworkStorageEntry {
              FatherId = taskId,
              TaskId = transactionStatusInfo.TaskId,
              SourceState = transactionStatusInfo.SourceStatus,
              DestinationState = transactionStatusInfo.DestinationStatus,
              TaskStatusNetworkId = network.NetworkStateId,
              Mandatory = transactionStatusInfo.Mandatory,
              StatusNetworkTransactionTemplId = transactionStatusInfo.StnId,
              crc = transactionStatusInfo.Crc,
              Sequence = transactionStatusInfo.Sequence,
              Network = network,
              NetworkName = network.NetworkProcessName,
              AutoStart = transactionStatusInfo.AutoStart,
              State = network.State
            };
            db.Save (record);
          }

          db.CommitTransaction ();
          // Set only after the commit, so the finally block notifies only on success.
          fireChange = true;
        } catch (Exception ex) {
          db.RollbackTransaction ();
          Log.Logger.error (ex);
          throw;
        } finally {
          if (fireChange) {
            NotifyChange ();
          }
        }
      }
    }

    /// <summary>
    /// Counts the task's rows whose source and destination both equal its current status; any query
    /// error yields 0. Example: a task with Id 5 in status 2 counts rows with TaskId 5, SourceState
    /// 2 and DestinationState 2.
    /// </summary>
    public int CountNetworkOnCurrentState(MTask t)
    {
      int taskId = t.Id;
      int sourceState = t.Status;

      MLDatabase db = MLApplication.MLInstance.DB;
      try {
        String sql = $"select count(*) from {TaskNetworkStorageEntry.TableName} where TaskId={taskId} and SourceState={sourceState} and DestinationState={sourceState}";

        using (IMCursor c = db.ExecuteQuery (sql)) {
          if (c.Next ()) {
            return c.GetInt (0);
          }
        }
        return 0;
      } catch {
        return 0;
      }
    }

    /// <summary>
    /// Looks only at rows whose source equals their destination. A first row reads the selected
    /// constant 1 and returns true; no rows return false. Unlike the count, query errors are not
    /// caught.
    /// </summary>
    public bool HasNetworks (int taskId)
    {
      String sql = $"select 1 from {TaskNetworkStorageEntry.TableName} where TaskId={taskId} and SourceState=DestinationState";
      MLDatabase db = MLApplication.MLInstance.DB;
      using (IMCursor c = db.ExecuteQuery (sql)) {
        bool hasNetworks = c.Next () ? c.GetInt (0) > 0 : false;

        Log.Logger.info ("Task " + taskId + " is network Managed: " + hasNetworks);
        return hasNetworks;
      }
    }

    /// <summary>
    /// Matches any stored row of the task, regardless of its statuses.
    /// </summary>
    public bool HasNetworks (MTask task, int destnaitionState)
    {
      String sql = $"select 1 from {TaskNetworkStorageEntry.TableName} where TaskId={task.Id}";
      MLDatabase db = MLApplication.MLInstance.DB;
      using (IMCursor c = db.ExecuteQuery (sql)) {
        bool hasNetworks = c.Next () ? c.GetInt (0) > 0 : false;
        Log.Logger.info ("Task " + task.Id + " is network Managed: " + hasNetworks);
        return hasNetworks;
      }
    }

    /// <summary>
    /// Collects the TaskStatusNetworkId of each matching row, in the order the query returns them.
    /// </summary>
    public List<int?> GetNetworksIds (int taskId)
    {
      MLDatabase db = MLApplication.MLInstance.DB;
      List<int?> networksIds = new List<int?> ();
      using (IMCursor c = db.ExecuteQuery ("select TaskStatusNetworkId from tbtasknetworksstorage where TaskId=" + taskId)) {
        while (c.Next ()) {
          networksIds.Add (c.GetInt (0));
        }
      }

      return networksIds;
    }



    /// <summary>
    /// Returns the single network whose source and destination both equal state; zero or several
    /// matches give null. Example: two rows of task 4 from 2 to 2 under different names give null,
    /// while exactly one such row gives its pair.
    /// </summary>
    public Tuple<MSatusTransactionNetworkInfo, MNetwork> GetTaskStatusNetwork (int taskId, int state)
    {
      List<Tuple<MSatusTransactionNetworkInfo, MNetwork>> taskstatusNetworks = GetTaskTransactionStatusNetwork (taskId, state, state);

      if (taskstatusNetworks.Count != 1) {
        return null;
      }

      return taskstatusNetworks.First ();
    }

    /// <summary>
    /// Reads the task's rows that start from status state. With onlyTransactionStatusNetwork true,
    /// the destination must equal destinationStatus. With false, rows whose destination is
    /// destinationStatus, state itself or -1 also match. Example: state 1, destinationStatus 3 and
    /// false return rows 1→3, 1→1 and 1→-1. Results are ordered by sequence, then network name.
    /// </summary>
    public List<Tuple<MSatusTransactionNetworkInfo, MNetwork>> GetTaskTransactionStatusNetwork (int taskId, int state, int destinationStatus, bool onlyTransactionStatusNetwork = true)
    {
      List<Tuple<MSatusTransactionNetworkInfo, MNetwork>> networksMap = new List<Tuple<MSatusTransactionNetworkInfo, MNetwork>> ();

      MLDatabase db = MLApplication.MLInstance.DB;

      try {
        String sql = onlyTransactionStatusNetwork ? $"Select * from {TaskNetworkStorageEntry.TableName} where TaskId={taskId}  and SourceState={state} and (DestinationState={destinationStatus}) order by sequence, networkname"
          : $"Select * from {TaskNetworkStorageEntry.TableName} where TaskId={taskId}  and SourceState={state} and (DestinationState= {destinationStatus} or DestinationState= {state} or DestinationState= -1 ) order by sequence, networkname";
        List<TaskNetworkStorageEntry> l = db.ExecuteQuery<TaskNetworkStorageEntry> (sql);
        if (l != null) {
          foreach (TaskNetworkStorageEntry storageEntry in l) {
            // Only destination, auto-start, source, mandatory and template id are copied back into
            // the info; task id, crc and sequence are not set.
            MSatusTransactionNetworkInfo taskStatusNetworkInfo = new MSatusTransactionNetworkInfo {
              DestinationStatus = storageEntry.DestinationState,
              AutoStart = storageEntry.AutoStart,
              SourceStatus = storageEntry.SourceState,
              Mandatory = storageEntry.Mandatory,
              StnId = storageEntry.StatusNetworkTransactionTemplId
            };
            MNetwork network = storageEntry.Network;
            networksMap.Add (new Tuple<MSatusTransactionNetworkInfo, MNetwork> (taskStatusNetworkInfo, network));
          }
        }
      } catch (MultipleRecordsFoundException) {
        // Should not happen
      }
      return networksMap;
    }
    /// <summary>
    /// Works like the int overload, but either status may be null to leave it unfiltered. Example:
    /// srcStatus 3 with dstStatus null gives SourceState=3 and 1=1, which is every row of the task
    /// leaving status 3. With onlyTransactionStatusNetwork false, the 1=1 inside the parentheses
    /// makes the OR always true, so the result is the same.
    /// </summary>
    public List<Tuple<MSatusTransactionNetworkInfo, MNetwork>> GetTaskTransactionStatusNetwork (int taskId, int? srcStatus, int? dstStatus, bool onlyTransactionStatusNetwork = true)
    {
      List<Tuple<MSatusTransactionNetworkInfo, MNetwork>> networksMap = new List<Tuple<MSatusTransactionNetworkInfo, MNetwork>> ();

      MLDatabase db = MLApplication.MLInstance.DB;

      try {
        // A null status becomes 1=1, which drops that filter, in both branches below. In the
        // other branch a null source state also matches no destination of its own.
        string whereSourceState = srcStatus.HasValue ? $"SourceState={srcStatus}":"1=1";
        string whereDestinationState = dstStatus.HasValue ? $"DestinationState={dstStatus}" : "1=1";
         
        String sql = onlyTransactionStatusNetwork ? $"Select * from {TaskNetworkStorageEntry.TableName} where TaskId={taskId}  and {whereSourceState} and {whereDestinationState} order by sequence, networkname"
          : $"Select * from {TaskNetworkStorageEntry.TableName} where TaskId={taskId}  and {whereSourceState} and ({whereDestinationState} or DestinationState= {srcStatus ?? -1} or DestinationState= -1 ) order by sequence, networkname";
        List<TaskNetworkStorageEntry> l = db.ExecuteQuery<TaskNetworkStorageEntry> (sql);
        if (l != null) {
          foreach (TaskNetworkStorageEntry storageEntry in l) {
            MSatusTransactionNetworkInfo taskStatusNetworkInfo = new MSatusTransactionNetworkInfo {
              DestinationStatus = storageEntry.DestinationState,
              AutoStart = storageEntry.AutoStart,
              SourceStatus = storageEntry.SourceState,
              Mandatory = storageEntry.Mandatory,
              StnId = storageEntry.StatusNetworkTransactionTemplId
            };
            MNetwork network = storageEntry.Network;
            networksMap.Add (new Tuple<MSatusTransactionNetworkInfo, MNetwork> (taskStatusNetworkInfo, network));
          }
        }
      } catch (MultipleRecordsFoundException) {
        // Should not happen
      }
      return networksMap;
    }

    /// <summary>
    /// Applies the same filter as the int overload of GetTaskTransactionStatusNetwork, but returns
    /// only each row's StatusNetworkTransactionTemplId, in the same order.
    /// </summary>
    public List<int> GetTaskTransactionStatusNetworkList (int taskId, int state, int destinationStatus, bool onlyTransactionStatusNetwork = true)
    {
      List<int> sTNList = new List<int> ();

      MLDatabase db = MLApplication.MLInstance.DB;
      String sql = onlyTransactionStatusNetwork ? $"Select StatusNetworkTransactionTemplId from {TaskNetworkStorageEntry.TableName} where TaskId={taskId}  and SourceState={state} and (DestinationState={destinationStatus}) order by sequence, networkname"
        : $"Select StatusNetworkTransactionTemplId from {TaskNetworkStorageEntry.TableName} where TaskId={taskId}  and SourceState={state} and (DestinationState= {destinationStatus} or DestinationState= {state} or DestinationState= -1 ) order by sequence, networkname";
      using (IMCursor cur = db.ExecuteQuery (sql)) {
        while (cur.Next ()) {
          sTNList.Add (cur.GetInt (0)); 
        }
      }
      return sTNList;
    }



    /// <summary>
    /// Get the network associated to a TaskStatusNetworkInfo object
    /// </summary>
    /// <returns>MNetwork</returns>
    /// <param name="networkStatusId">TaskStatusNetworkInfo Id that identifies the network</param>
    public MNetwork GetTaskTransactionStatusNetworkById (int networkStatusId)
    {

      MLDatabase db = MLApplication.MLInstance.DB;
      try {
        string sql = $"Select * from {TaskNetworkStorageEntry.TableName} where TaskStatusNetworkId={networkStatusId} ";
        // A missing row gives null through the null-conditional. A MultipleRecordsFoundException
        // from the single-row query is caught and also gives null.
        return db.ExecuteQuerySingle<TaskNetworkStorageEntry> (sql)?.Network;
      } catch (MultipleRecordsFoundException) {
        // Should not happen
      }
      return null;
    }
  }
}
