/*
 * Stores the services performed on tasks as rows of TBTASKPERFORMEDSERVICE. It reads them back by
 * task alone, or by service master key or type through a join with tbservicemaster. The write
 * paths route each service through the virtual RemoveIfZeroQuantity first, so a quantity of zero
 * or less deletes the row instead of saving it. Most writes raise the storage change event
 * afterwards. The grouping helpers sort performed services by key and bucket them into
 * GroupedListItem entries named after their customer main group, group and subgroup.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using MOT.Storage;
using System.Linq;
using EvviRel.AppBase.WeakEvents;
using EvviRel.AppBase;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.Db;
using MOT.DB;
using MOT.Storage.OM;
using MOT.ViewModel.Task.Services;
using Log = EvviRel.AppBase.Log;

namespace MOT.Storage
{
  /// <summary>
  /// Task serices storage.
  /// </summary>
  public class TaskServiceStorage
  {
    /// <summary>
    /// Singleton access
    /// </summary>
    static TaskServiceStorage _instance;       
    /// <summary>
    /// Singleton method to obtain the singleton instance.
    /// </summary>
    /// <returns>The instance.</returns>
    public static TaskServiceStorage Instance {
      // Built lazily on first access. The constructor creates no table; only Initialize does.
      get { return _instance ?? (_instance = new TaskServiceStorage ()); }
    }

    public event EventHandler<EventArgs> StorageEventNotification {
      add { _taskStorageEventNotificationEvt.Add (value); }
      remove { _taskStorageEventNotificationEvt.Remove (value); }
    }
    readonly SmartWeakEvent<EventArgs> _taskStorageEventNotificationEvt = new SmartWeakEvent<EventArgs> ();

    void NotifyChange ()
    {
      // Raised with a null sender and null args, so handlers cannot tell which task or service
      // changed.
      if (_taskStorageEventNotificationEvt != null)
        _taskStorageEventNotificationEvt.Raise (null, null, true);
    }

    public void Initialize ()
    {
      // Creates the PerformedService table at version 2.
      MLApplication.MLInstance.DB.CreateTable (typeof(PerformedService), 2);
    }

    public void SetTaskService (int taskId, MLTaskServiceInfo tsi)
    {
      MLDatabase db = MLApplication.MLInstance.DB;
      try {
        // A quantity of zero or less deletes the stored row and skips the save. The finally block
        // still notifies in that case, and also when the save throws.
        if (RemoveIfZeroQuantity(tsi.Performed))
          return;

        db.Save (tsi.Performed);
      } catch (Exception ex) {
        Log.Logger.error (ex);
        throw;
      } finally {
        NotifyChange ();
      }
    }

    /// <summary>
    /// Removes the Performed Service when Quantity is Zero ('0'). 
    /// </summary>
    /// <returns><c>true</c>, if it was removed, <c>false</c> otherwise.</returns>
    /// <param name="ps">Ps.</param>
    protected virtual bool RemoveIfZeroQuantity (PerformedService ps)
    {
      MLDatabase db = MLApplication.MLInstance.DB;
      // Negative quantities count as zero. The delete matches by Id and leaves the caller's object
      // unchanged.
      if (ps.Quantity <= 0) {
        db.ExecSql ($"delete from TBTASKPERFORMEDSERVICE where Id={ps.Id} ");
        return true;
      }
      return false;
    }

    /// <summary>
    /// Store a performed service.
    /// </summary>
    /// <returns>The performed service.</returns>
    /// <param name="um">Um.</param>
    public PerformedService PerformServiceInTask (PerformedService um)
    {
      try {
        MLDatabase db = MLApplication.MLInstance.DB;
        // Returns null when the quantity caused a removal, so callers must check the result before
        // using it.
        if (RemoveIfZeroQuantity(um))
          return null;

        db.Save (um);

        return um;
      } finally {
        NotifyChange ();
      }
    }


    /// <summary>
    /// Creates a performed service.
    /// </summary>
    /// <returns>The performed service.</returns>
    /// <param name="taskId">Task identifier.</param>
    /// <param name="serviceMaster">Service master.</param>
    /// <param name="quantity">Quantity.</param>
    public virtual PerformedService CreatePerformedService (int taskId, ServiceMaster serviceMaster, int quantity)
    {
      // Instantiates the entity type registered for PerformedService in EntityTableMetadataCache,
      // which may be a derived type. If the created object is not a PerformedService, the method
      // returns null. The new service is not saved.
      var ps = Activator.CreateInstance (EntityTableMetadataCache.Get (typeof(PerformedService)).EntityType) as PerformedService;
      if (ps == null)
        return null;

      ps.TaskId = taskId;
      ps.Assign (serviceMaster);
      ps.Quantity = quantity;
      return ps;
    }

    /// <summary>
    /// Remove the specified performed services.
    /// </summary>
    /// <param name="taskServiceMaster">Task service master.</param>
    public void Remove (PerformedService taskServiceMaster)
    {
      MLDatabase db = MLApplication.MLInstance.DB;
      // Deletes by Id and notifies, with no quantity check.
      String sql = $"DELETE FROM TBTASKPERFORMEDSERVICE WHERE id = '{taskServiceMaster.Id}'";
      db.ExecSql (sql);
      NotifyChange ();
    }

    /// <summary>
    /// Removes all services performed in a task.
    /// </summary>
    /// <param name="taskId">Task identifier.</param>
    public void RemoveAllByTaskId (int taskId)
    {
      // A negative task id returns without deleting or notifying.
      if (taskId < 0)
        return;

      string sql = $"DELETE  FROM TBTASKPERFORMEDSERVICE where TaskId={taskId}";
      MLApplication.MLInstance.DB.ExecSql (sql);
      NotifyChange ();
    }

    /// <summary>
    /// Store the service.
    /// </summary>
    /// <param name="ps">Performed service.</param>
    public void Store (PerformedService ps)
    {
      // Unlike SetTaskService, a zero-quantity removal here returns before NotifyChange, so
      // subscribers are not told about it.
      if (ps == null)
        return;

      //dont save performed services with quantity equal zero
      if (RemoveIfZeroQuantity(ps))
        return;

      MLApplication.MLInstance.DB.Save (ps); 
      NotifyChange ();
    }

    /// <summary>
    /// Finds the TBTaskPerformedService by task identifier and key.
    /// </summary>
    /// <returns>The performed service.</returns>
    /// <param name="taskId">Task identifier.</param>
    /// <param name="key">Key (Service Master Key)</param>
    public PerformedService FindByTaskIdAndKey (int taskId, String key)
    {
      // Joins each performed service to its service master and matches the master's Key, with
      // single quotes doubled. A null key becomes an empty literal.
      string sql = $@"select perfsvc.* 
                           from TBTASKPERFORMEDSERVICE as perfsvc , tbservicemaster as sm
                           where 
                             perfsvc.TaskId={taskId} and 
                             sm.id=perfsvc.servicemasterid and
                             sm.Key='{key?.Replace ("'", "''")}'";

      var l = MLApplication.MLInstance.DB.ExecuteQuery<PerformedService> (sql);
      // No match gives null; several matches give the first in query order.
      if (l.Count == 0)
        return null;
      return l[0];
    }

    /// <summary>
    /// Get PerformedService by TaskId
    /// </summary>
    /// <returns>The performed services.</returns>
    /// <param name="taskId">Task identifier.</param>
    public List<PerformedService> FindByTaskId (int taskId)
    {
      string sql = "select * from TBTASKPERFORMEDSERVICE where TaskId=" + taskId;
      return MLApplication.MLInstance.DB.ExecuteQuery<PerformedService> (sql);
    }

    /// <summary>
    /// Finds the performed services by task identifier and type.
    /// </summary>
    /// <returns>The performed services.</returns>
    /// <param name="taskId">Task identifier.</param>
    /// <param name="type">Type = Service type (national_sevice, custom_service)</param>
    public List<PerformedService> FindByTaskIdAndType (int taskId, String type)
    {
      // Returns null rather than an empty list for a negative task id, an empty type, or no
      // matches.
      if (taskId < 0 || type.IsNullOrEmpty ())
        return null;

      string sql = $@"select perfsvc.* 
                           from TBTASKPERFORMEDSERVICE as perfsvc , tbservicemaster as sm
                           where 
                             perfsvc.TaskId={taskId} and 
                             sm.id=perfsvc.servicemasterid and
                             sm.type='{type.Replace ("'", "''")}'";
      var l = MLApplication.MLInstance.DB.ExecuteQuery<PerformedService> (sql);
      if (l.Count == 0)
        return null;
      return l;
    }

    public void AddTaskServiceMasterToGroupedList (List<PerformedService> taskServiceMasterList, ObservableRangeCollection<GroupedListItem> serviceMasterGroupedList)
    {
      if (taskServiceMasterList == null) {
        return;
      }

      // Sorting by Key first sets the order of items inside each group and the order in which new
      // groups are appended.
      taskServiceMasterList = taskServiceMasterList.OrderBy (o => o.Key).ToList ();
            
      foreach (var taskServiceMastert in taskServiceMasterList) {
        string groupsName = GroupedListItem.GetGroupName (taskServiceMastert);

        // Groups already in the target are reused, so repeated calls append to them;
        // UpdateGroupedList clears the list first.
        GroupedListItem group = serviceMasterGroupedList.FirstOrDefault (x => x.GroupsName == groupsName);
        if (group != null) {
          group.TaskServiceMasterList.Add (taskServiceMastert);

        } else {
          serviceMasterGroupedList.Add (new GroupedListItem (groupsName, new ObservableCollection <PerformedService> () { taskServiceMastert }));
        }
      }

      // A single collection-changed notification follows all additions, then the storage change
      // event.
      serviceMasterGroupedList.NotifyCollectionChanged ();
      NotifyChange ();
    }

    public void UpdateGroupedList (ObservableRangeCollection<GroupedListItem> groupdedList, String type)
    {
      if (groupdedList == null) {
        return;
      }

      groupdedList.Clear ();

      // Reloads from the active task. When that task has no services of this type, the list stays
      // cleared and no event is raised.
      List<PerformedService> taskServicesList = FindByTaskIdAndType (MLApplication.MLInstance.MOTModel.TaskModel.ActiveTask.Id, type);
      if (taskServicesList == null) return;

      AddTaskServiceMasterToGroupedList (taskServicesList, groupdedList);
    }
    
    public int GetTaskServiceCount (int taskid)
    {
      // Counts the PerformedService rows returned for the task; a null result counts as 0.
      string sql = string.Format ("select distinct * from {0} where taskid = {1}",
                    "TBTASKPERFORMEDSERVICE", taskid);
      
      var l = MLApplication.MLInstance.DB.ExecuteQuery<PerformedService> (sql);
      
      if(l != null) {
        return l.Count;
      } else {
      return 0;
      }
    }
    /// <summary>
    /// Searches service masters by filter, up to maxResultSize results, excluding the master ids
    /// already performed in the task.
    /// </summary>
    public IEnumerable<ServiceMaster> GetNotPerformedServices(int taskid, String filter, int maxResultSize) {
      return Managers.ServiceMasterManager.Instance.Search(filter, null, null, null, maxResultSize,
        forbiddenIds: FindByTaskId(taskid).Select(s => s.ServiceMasterId).ToArray());
    }
  }

  /// <summary>
  /// Grouped list item.
  /// </summary>
  public class GroupedListItem
  {
    public String GroupsName;

    public ObservableCollection<PerformedService> TaskServiceMasterList { get; set; }

    public GroupedListItem (string groupsName, ObservableCollection<PerformedService> list)
    {
      this.GroupsName = groupsName;
      this.TaskServiceMasterList = list;
    }

    /// <summary>
    /// Example: main group A, group B and subgroup C give "A / B / C". A null part becomes an empty
    /// string between the separators.
    /// </summary>
    public static String GetGroupName (PerformedService taskServiceMaster)
    {
      return taskServiceMaster.CustomerMaingroup + " / " + taskServiceMaster.CustomerGroup+" / " +taskServiceMaster.CustomerSubgroup;
    }

    /// <summary>
    /// Reverses GetGroupName by splitting on '/' and trimming each part, so "A / B / C" gives A, B
    /// and C. A part that itself contains '/' yields more than three entries.
    /// </summary>
    public static string[] SplitGroupsName (string groupsName)
    {
      if (groupsName == null)
        return null;

      var s = groupsName.Split (new[] { '/' }, StringSplitOptions.None);
      for (int i = 0; i < s.Length; i++) {
        s [i] = s [i].Trim ();
      }
      return s;
    }
  }
}
