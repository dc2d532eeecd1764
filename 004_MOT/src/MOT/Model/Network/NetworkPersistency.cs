/*
 * Stores the execution state of task networks in two database tables. tbexecutionnetwork holds one
 * row per network, including its blob-serialized history, tokens and token logs. tbnetworknode
 * holds rows for nodes whose state changed. A lazily created singleton keeps a one-entry cache, a
 * row plus its info/network tuple, for the network of a task's current status. FindNetwork,
 * GetUpdatedNetwork and SaveCurrentNetwork fill that cache, while DeleteCurrentNetworkData,
 * InvalidateCache and a failed save empty it. Networks taken from TaskNetworksStorage pass through
 * Load, which overlays the persisted state onto them, and a database-cleared event drops and
 * recreates both tables.
 */
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.WeakEvents;
using MOT.Communication.Datatypes.Networks;
using MOT.Communication.Datatypes.Task;
using MOT.Communication.Datatypes.Transactionnetwork;
using MOT.DB;
using MOT.Storage;
using MOT.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using Log = EvviRel.AppBase.Log;

namespace MOT.Model.Network
{

  public class NetworkPersistency
  {

    /// <summary>
    /// Table name constant and table verion. 
    /// </summary>
    [TableName("tbnetworknode")]
    [AutoIncrementalId(true)]
    public class NodePersistency
    {
      /// <summary>
      /// One row per saved node state, linked to its network row through NetworkStatusId. ChooseId
      /// is bound as NULL when the node has no choice.
      /// </summary>
      public const string TableNameNode = "tbnetworknode";
      /// <summary>
      /// Must match the version that Initialize passes to CreateTable for this table.
      /// </summary>
      public const int Version = 2;

      public int Id { get; set; }

      public int NetworkStatusId { get; set; }

      public int NodeId { get; set; }

      public string State { get; set; }

      public int? ChooseId { get; set; }
    }

    /// <summary>
    /// Table name constant and table verion. 
    /// </summary>
    [TableName("tbexecutionnetwork")]
    [AutoIncrementalId(false)]
    public class NetPersistency
    {
      /// <summary>
      /// Rows are keyed by the network's NetworkStateId, which CreatePersistencyRow copies into Id.
      /// </summary>
      public const string TableNameNetwork = "tbexecutionnetwork";
      public const int Version = 4;

      public int Id { get; set; }

      public int TaskId { get; set; }

      public int TaskAllocId { get; set; }

      /// <summary>
      /// The task status the network runs in, which is compared against task.Status in every
      /// lookup.
      /// </summary>
      public int Status { get; set; }

      /// <summary>
      /// Copied from the transaction info. The send queries accept a value equal to the source
      /// status, the requested destination, or -1.
      /// </summary>
      public int DestinationStatus { get; set; }

      public int Sequence { get; set; }

      public bool Mandatory { get; set; }

      public bool AutoStart { get; set; }

      /// <summary>
      /// Holds a NetworkState name; the SQL checks compare it against NetworkState.COMPLETED.Name
      /// and NetworkState.ACTIVE.Name.
      /// </summary>
      public string NetworkState { get; set; }

      public bool Ignored { get; set; }

      public string NetworkProcessName { get; set; }

      /// <summary>
      /// Load copies these three blob lists back onto the network, and CreatePersistencyRow takes
      /// them from it by reference.
      /// </summary>
      [BlobSerialized]
      public List<INodeHistory> History { get; set; }

      [BlobSerialized]
      public List<ITokenDt> Tokens { get; set; }

      [BlobSerialized]
      public List<ITokenLogDt> TokenLogs { get; set; }

      /// <summary>
      /// Within this class it is assigned only by CreatePersistencyRow.
      /// </summary>
      [Transient]
      public INetwork Network { get; set; }
    }


    /// <summary>
    /// Raised with a null sender and null args after a successful save and after
    /// DeleteCurrentNetworkData.
    /// </summary>
    private readonly SmartWeakEvent<EventArgs> _networkPersistencyEvt = new SmartWeakEvent<EventArgs>();
    public event EventHandler<EventArgs> NetworkPersistencyEvNotification
    {
      add { _networkPersistencyEvt.Add(value); }
      remove { _networkPersistencyEvt.Remove(value); }
    }

    static object lockObj = "";
    private static NetworkPersistency _instance;
    public static NetworkPersistency Instance
    {
      get
      {
        // The instance is built on first access under the lock, so that first access creates the
        // tables and subscribes to database events.
        lock (lockObj) { return _instance ?? (_instance = new NetworkPersistency()); }
      }
    }

    /// <summary>
    /// Runs from the constructor and again from ClearAll after the tables are dropped. It empties
    /// the cache so that no row refers to a dropped table.
    /// </summary>
    protected void Initialize()
    {
      _currentNetwork = null;
      _currentNetInfo = null;
      MLDatabase db = MLApplication.MLInstance.DB;
      db.CreateTable(typeof(NodePersistency), 2);
      db.CreateTable(typeof(NetPersistency), 4);
    }
      
    private NetworkPersistency()
    {
      Initialize();      
      MLApplication.MLInstance.DB.DatabaseEventNotification += OnDBNotification;      
    }    

    private void OnDBNotification(object sender, DatabaseEvent e)
    {
      // Only DBCleared is acted on; every other event type is ignored.
      switch (e.EventType)
      {
        case DatabaseEventType.DBCleared:
          ClearAll();
          break;
      }
    }

    public void DeleteCurrentNetworkData(int? networkStatusToRemove)
    {
      Log.Logger.info("DeleteCurrentNetwork: Network to remove:" + networkStatusToRemove);
      // With a null id nothing is deleted, but the cache is still cleared and listeners are still
      // notified. Each delete has its own try block, so a failure on the network row does not stop
      // the node rows from being removed.
      if (networkStatusToRemove != null)
      {
        var db = MLApplication.MLInstance.DB;
        try { db.ExecSql("delete from tbexecutionnetwork where id=" + networkStatusToRemove); } catch { Log.Logger.info("Eroor deleting tbexecutionnetwork, maybe already deleted!"); }
        try { db.ExecSql("delete from tbnetworknode where NetworkStatusId=" + networkStatusToRemove); } catch { Log.Logger.info("Eroor deleting tbnetworknode, maybe already deleted!"); }
      }
      _currentNetwork = null;
      _currentNetInfo = null;
      _networkPersistencyEvt.Raise(null, null);
    }

    public Tuple<MSatusTransactionNetworkInfo, INetwork> GetCurrentNetwork(MTask task)
    {
      return FindNetwork(task);
    }

    NetPersistency _currentNetwork;
    Tuple<MSatusTransactionNetworkInfo, INetwork> _currentNetInfo;

    private Tuple<MSatusTransactionNetworkInfo, INetwork> FindNetwork(MTask task)
    {
      Log.Logger.info("Network Persistency: Find Network for task:" + task.Id + " state:" + task.TaskStatusStr);
      var current = _currentNetwork;
      // A cache hit needs the same task and allocation, with both Status and DestinationStatus
      // equal to the task's status. For example, with a task in status 3, a cached row with Status
      // 3 and DestinationStatus 5 misses and is reloaded.
      if (current != null && current.TaskAllocId == task.TaskAllocId && current.TaskId == task.Id && current.Status == task.Status && current.DestinationStatus == task.Status)
      {
        Log.Logger.info("\t\tUsing network cached on Network Storage: " + current.Network.NetworkProcessName);
        return _currentNetInfo;
      }

      // Returns null when storage has no network for the task's current status, and the cache is
      // left untouched.
      if (TaskNetworksStorage.Instance.CountNetworkOnCurrentState(task) == 0)
      {
        Log.Logger.info("\t\tNo network Found!");
        return null;
      }

      var t = TaskNetworksStorage.Instance.GetTaskStatusNetwork(task.Id, task.Status);
      Communication.Datatypes.Networks.MNetwork n = t?.Item2;
      Communication.Datatypes.Transactionnetwork.MSatusTransactionNetworkInfo tni = t?.Item1;
      n = Load(n);
      // The new row replaces the cached one, so the cache follows the last task that was looked
      // up.
      _currentNetwork = CreatePersistencyRow(n, tni, task);
      _currentNetInfo = new Tuple<MSatusTransactionNetworkInfo, INetwork>(tni, n);
      Log.Logger.info("\t\tUsing network from Task Network Storage (Use EMPTY network)");
      return _currentNetInfo;
    }

    public INetwork GetUpdatedNetwork(MTask task, MSatusTransactionNetworkInfo tNetworkInfo)
    {
      // Refreshes the cached row and _currentNetInfo together, so both point at the same
      // network.
      var network = TaskNetworksStorage.Instance.GetTaskTransactionStatusNetworkById(tNetworkInfo.StnId);
      network = Load(network);
      _currentNetwork = CreatePersistencyRow(network, tNetworkInfo, task);
      _currentNetInfo = new Tuple<MSatusTransactionNetworkInfo, INetwork>(tNetworkInfo, network);
      return network;
    }

    /// <summary>
    /// tsnId is matched against the row Id. The result is true only for a row that is not ignored
    /// and is in the Completed state.
    /// </summary>
    public bool IsCompletedNetwork(int tsnId)
    {
      var queryStr = $@"
                select 1 
                from tbexecutionnetwork 
                where id={tsnId} and Ignored=0 and
                      NetworkState='{NetworkState.COMPLETED.Name}'";
      using (var c = MLApplication.MLInstance.DB.ExecuteQuery(queryStr))
      {
        return c.Next();
      }
    }

    public bool IsIgnoredNetwork(int tsnId)
    {
      var queryStr = $@"
                select 1 
                from tbexecutionnetwork 
                where id={tsnId} and Ignored=1";
      using (var c = MLApplication.MLInstance.DB.ExecuteQuery(queryStr))
      {
        return c.Next();
      }
    }

    /// <summary>
    /// Only the Active state counts, so a network still in New is not reported as started.
    /// </summary>
    public bool IsStartedNetwork(int tsnId)
    {
      var queryStr = $@"
                select 1 
                from tbexecutionnetwork 
                where id={tsnId} and Ignored=0 and  NetworkState='{NetworkState.ACTIVE.Name}'";
      using (var c = MLApplication.MLInstance.DB.ExecuteQuery(queryStr))
      {
        return c.Next();
      }
    }

    /// <summary>
    /// Here, active means only that a matching row exists and is not ignored; NetworkState is not
    /// checked. The cached row is used when it matches the task, and otherwise the database is
    /// queried. No row gives false.
    /// </summary>
    public bool HasActiveNetwork(MTask task)
    {
      var current = _currentNetwork;
      if (current != null && current.TaskAllocId == task.TaskAllocId && current.TaskId == task.Id && current.Status == task.Status && current.DestinationStatus == task.Status)
          return !current.Ignored;

      IMCursor c = MLApplication.MLInstance.DB.ExecuteQuery
               (@"
                select Ignored 
                from tbexecutionnetwork 
                where TaskId=" + task.Id + @"
                and Status=" + task.Status + @"
                and DestinationStatus=" + task.Status + @"
                and TaskAllocId=" + task.TaskAllocId);

      try
      {
        return (c.Next()) ? c.GetInt("Ignored") == 0 : false;
      }
      finally
      {
        c?.Dispose();
      }
    }

    /// <summary>
    /// Builds a SQL IN list of task ids. For example, task 7 alone gives "(7)", and a father task 7
    /// with children 8 and 9 gives "(7,8, 9)" when children are included.
    /// </summary>
    private string getTaskIdsAsSqlInString(MTask task, bool aincludeChilds)
    {
      string sql = "(" + task.Id.ToString() ;
      if (aincludeChilds && task.IsFather && task.Children.OrEmptyIfNull().Count() > 0)
          sql += "," + string.Join(", ", task.Children.Select(t => t.Id));
      sql += ")";
      return sql;
    }

    /// <summary>
    /// Same as the task id list, but built from TaskAllocId values. The two lists are matched
    /// independently in the queries.
    /// </summary>
    private string getTaskAllocIdsAsSqlInString(MTask task, bool includeChilds)
    {
      string sql = "(" + task.TaskAllocId.ToString();
      if (includeChilds && task.IsFather && task.Children.OrEmptyIfNull().Count() > 0)
        sql += "," + string.Join(", ", task.Children.Select(t => t.TaskAllocId));
      sql += ")";
      return sql;
    }

    /// <summary>
    /// Any non-ignored row for the task, and optionally its children, in srcStatus with a matching
    /// destination makes this true. Unlike GetNetworksToSend, it does not require the Completed
    /// state.
    /// </summary>
    public bool HasNetworkToSend(MTask task, int srcStatus, int dstStatus, bool includeChilds = true)
    {
      var queryStr = $@"
                SELECT 1 
                FROM {NetworkPersistency.NetPersistency.TableNameNetwork}
                WHERE TaskId       IN {getTaskIdsAsSqlInString(task,includeChilds)} 
                   AND TaskAllocId IN {getTaskAllocIdsAsSqlInString(task,includeChilds)}
                   AND Ignored = 0
                   AND Status = {srcStatus}
                   AND (DestinationStatus = {srcStatus}  or DestinationStatus = {dstStatus} or DestinationStatus = {-1})";

      using (var c = MLApplication.MLInstance.DB.ExecuteQuery(queryStr)) {
        return c.Next();
      }
    }

    public List<INetwork> GetNetworksToSend(MTask task, int srcStatus, int dstStatus, bool aincludeChilds = true)
    {
      List<INetwork> ret = new List<INetwork>();
      var db = MLApplication.MLInstance.DB;
      try
      {
        var query = $@"SELECT * 
                             FROM {NetworkPersistency.NetPersistency.TableNameNetwork} 
                             WHERE TaskId       IN {getTaskIdsAsSqlInString(task,aincludeChilds)}  
                                AND TaskAllocId IN {getTaskAllocIdsAsSqlInString(task,aincludeChilds)}
                                AND Status = {srcStatus} 
                                AND (DestinationStatus = {srcStatus}  or DestinationStatus = {dstStatus} or DestinationStatus = {-1})
                             ORDER BY sequence, NetworkProcessName";
        // Rows come back ordered by sequence and then by process name, so the returned networks
        // keep that order.
        var netList = db.ExecuteQuery<NetPersistency>(query, 100,0);
        if (netList != null)
        {
          foreach (NetPersistency n in netList)
          {
            Log.Logger.info($"GetNetworksToSend: Task {n.TaskId} -> Add Network  {(n.Ignored ? "Ignored" : "")} {n.NetworkProcessName} to change task status request : {((TaskStatus)dstStatus).AsString()}");
            if (n.Ignored)
            {
              Log.Logger.info("\t\tNetwork is IGNORED.");
              continue;
            }
            else if (n.NetworkState == NetworkState.COMPLETED)
            {
              Communication.Datatypes.Networks.MNetwork network = TaskNetworksStorage.Instance.GetTaskTransactionStatusNetworkById(n.Id);
              network = Load(network);
              // If a single network cannot be found, the whole call returns null instead of a
              // partial list.
              if (network == null) return null;
              // Tags the network with the row's task id, which can be a child's id when children
              // are included.
              network.TaskId = n.TaskId;
              ret.Add(network);
            }
          }
        }
      }
      catch (MultipleRecordsFoundException rfe)
      {
        Log.Logger.error(rfe);
      }
      return ret;
    }

    public List<INodeHistory> GetNetworksHistories(MTask task, int destinationStatus)
    {
      MLDatabase db = MLApplication.MLInstance.DB;
      var result = new List<INodeHistory>();
      List<NetPersistency> networks;
      try
      {
        // Reads every network row and filters them in memory to the task's Completed networks. Any
        // failure here yields an empty list.
        networks = db.ExecuteQuery<NetPersistency>().FindAll(x =>
        {
          return (x.TaskId == task.Id && x.NetworkState == NetworkState.COMPLETED);
        });
      }
      catch
      {
        return result;
      }

      if (networks.Any())
      {
        foreach (var net in networks)
        {
          // Ignored networks add nothing. The histories of the others are concatenated in row
          // order.
          if (net.Ignored)
          {
            if (net.Network != null)
              Log.Logger.info("Ignoring network " + net.Network.NetworkProcessName);
          }
          else if (net.History != null)
          {
            Log.Logger.info("Adding network history" + net.NetworkProcessName);
            result.AddRange(net.History);
          }
        }
      }
      else
      {
        Log.Logger.info("Task " + task.Id + " have no complete network. No history for prefill report!");
      }
      return result;
    }

    /// <summary>
    /// Drop All Persistency tables: tbexecutionnetwork and tbnetworknode.
    /// All process currently executing will be lost.
    /// </summary>
    public static void ClearAll()
    {
      MLDatabase db = MLApplication.MLInstance.DB;
      try
      {
        // A failed drop is only logged, so the table is recreated by Initialize even if it still
        // exists.
        db.DropTable(NetworkPersistency.NetPersistency.TableNameNetwork);
      }
      catch
      {
        Log.Logger.warn("Error on Deleting Table " + NetworkPersistency.NetPersistency.TableNameNetwork + ".");
      }
      try
      {
        db.DropTable(NetworkPersistency.NodePersistency.TableNameNode);
      }
      catch
      {
        Log.Logger.warn($"Error on Deleting Table {NetworkPersistency.NodePersistency.TableNameNode}.");

      }
      // If no instance exists yet, Instance constructs one, which already runs Initialize once
      // before this call.
      NetworkPersistency.Instance.Initialize();
    }

    /// <summary>
    /// Deletes only network rows; node rows in tbnetworknode are not touched here.
    /// </summary>
    public static void RemoveByTaskId(int taskId)
    {
      string tableName = NetworkPersistency.NetPersistency.TableNameNetwork;
      Log.Logger.info($"{tableName} >>> Removing by task Id: {taskId} ...");
      MLDatabase db = MLApplication.MLInstance.DB;
      bool rolledBack = false;
      try
      {
        db.StartTransaction();
        db.ExecSql($"delete from {tableName} where TaskId = {taskId}");       
        // The finally block commits unless the catch rolled back.
        return;
      }catch (Exception e)
      {
        Log.Logger.warn(e.Message);
        rolledBack = true;
        db.RollbackTransaction();
        return;
      }
      finally { if (!rolledBack) db.CommitTransaction(); }
    }


    /// <summary>
    /// The old network row, the new row and the changed nodes are all written in one transaction.
    /// The cache is set before writing, so on any failure it is rolled back and emptied, which
    /// forces the next lookup to reload. Listeners are notified only after a successful commit.
    /// </summary>
    public void SaveCurrentNetwork(MTask task, INetwork network, MSatusTransactionNetworkInfo networkInfo)
    {
      MLDatabase db = MLApplication.MLInstance.DB;
      var t0 = DateTime.Now;            
      var nodePersistences = new List<NodePersistency>();
      IMCompiledStatement cst = null;
      try {
        db.StartTransaction();
        db.Delete(typeof(NetPersistency), network.Id);
        var cn = CreatePersistencyRow(network, networkInfo, task);
        _currentNetwork = cn;
        _currentNetInfo = new Tuple<MSatusTransactionNetworkInfo, INetwork>(networkInfo, network);
        db.Save(cn);
        Log.Logger.info("Network status saved: " + DateTime.Now.Subtract(t0) + " History size:" + network.History.Count + " TokenLogs:" + network.TokenLogs.Count);
        var t2 = DateTime.Now;

        // Node rows are always inserted and never updated, so one node can have several rows. Load
        // applies them in id order, so the most recently saved state wins.
        cst = db.CompileSql("insert into tbnetworknode (NetworkStatusId,NodeId,ChooseId,State) values (:NetworkStatusId,:NodeId,:ChooseId,:State)");
        int i = 0;
        // Only nodes flagged Changed are written, and each flag is reset once its row is inserted.
        foreach (INode n in network.NodeList.Where(x => x.Changed))
        {
          cst.ClearBindings();
          cst.BindInt("NetworkStatusId", network.NetworkStateId);
          cst.BindInt("NodeId", n.Id);
          if (n.ChooseId != null)
            cst.BindInt("ChooseId", n.ChooseId.Value);
          else
            cst.BindNull("ChooseId");
          cst.BindString("State", n.StateName);
          cst.ExecuteInsert();
          n.Changed = false;
          i++;
        }
        db.CommitTransaction();
        Log.Logger.info("Nodes saved: " + DateTime.Now.Subtract(t2) + " size:" + i);
        Log.Logger.info("Total Time: " + DateTime.Now.Subtract(t0));
      } catch (Exception e) {        
        Log.Logger.error(e);
        db.RollbackTransaction();
        _currentNetwork = null;
        _currentNetInfo = null;
        return;
      } finally {
        cst?.Close();
      }

      _networkPersistencyEvt.Raise(null, null);
    }

    private Communication.Datatypes.Networks.MNetwork Load(Communication.Datatypes.Networks.MNetwork network)
    {
      if (network == null) return null;
      MLDatabase db = MLApplication.MLInstance.DB;
      var np = db.FindById<NetPersistency>(network.NetworkStateId);
      // With no saved row, the network is returned exactly as storage supplied it.
      if(np == null) return network;

      network.State = np.NetworkState;
      network.Ignored = np.Ignored;
      network.TokenLogs = np.TokenLogs;
      network.Tokens = np.Tokens;
      network.History = np.History;

      var nodeMap = new Dictionary<int,INode>(1000);
      foreach (INode n in network.NodeList)
      {
        // Every node starts unchanged, so the next save writes only what changes after loading.
        n.Changed = false;
        // Dictionary.Add throws if two nodes share an Id.
        nodeMap.Add(n.Id, n);
      }

      var nodePersistences = new List<NodePersistency>();
      using (IMCursor c = 
        db.ExecuteQuery("select * from tbnetworknode where NetworkStatusId=" + network.NetworkStateId +  " order by id")) {

        while (c.Next())
        {
          INode n = null;

          // Node rows whose NodeId is not part of this network are skipped.
          if (nodeMap.TryGetValue(c.GetInt("NodeId"), out n))
          {
            n.StateName = c.GetString("State");
            n.ChooseId = (c.IsNull("chooseid") ? default(Int32?) : c.GetInt("chooseid"));
          }
        }
      }

      return network;
    }

    /// <summary>
    /// Status comes from the task's current status, while destination, mandatory, sequence and
    /// auto-start come from the transaction info. The blob lists are shared with the network, not
    /// copied.
    /// </summary>
    private NetPersistency CreatePersistencyRow(INetwork network, MSatusTransactionNetworkInfo tNetworkInfo, MTask task)
    {
      return new NetPersistency()
      {
        Id = network.NetworkStateId,
        TaskAllocId = task.TaskAllocId,
        Status = task.Status,
        DestinationStatus = tNetworkInfo.DestinationStatus,
        Mandatory = tNetworkInfo.Mandatory,
        Sequence = tNetworkInfo.Sequence,
        AutoStart = tNetworkInfo.AutoStart,
        TaskId = task.Id,
        NetworkState = network.State,
        NetworkProcessName = network.NetworkProcessName,
        Ignored = network.Ignored,
        Network = network,
        TokenLogs = network.TokenLogs,
        Tokens = network.Tokens,
        History = network.History
      };
    }

    /// <summary>
    /// Forces the next FindNetwork or HasActiveNetwork call to read from storage or the database.
    /// </summary>
    public void InvalidateCache()
    {
      _currentNetwork = null;
      _currentNetInfo = null;
    }
  }
}
