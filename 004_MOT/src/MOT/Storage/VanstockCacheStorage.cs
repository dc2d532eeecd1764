/*
 * Caches other vans' stock records in the tbvscache table and builds SQL queries over it.
 * Initialize creates the VanstockCache table and, when CreateTable returns true, resets the
 * VANSTOCK_CACHE synchronization date. Synchronize applies server deletions and upserts in one
 * transaction and stores each entry with its hash from the crc map, and GetCrc reads those id/hash
 * pairs back. The query methods assemble SELECT text by hand and double quotes in free-text
 * filters. Several of them exclude the current van, whose id they read from VanstockManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utils;
using MOT.DB;
using MOT.Managers;
using MOT.Sql.warehousing;
using MOT.Storage.OM;
using Log = EvviRel.AppBase.Log;

namespace MOT.Storage
{
  public static class VanstockCacheStorage
  {
    public static void Initialize()
    {
      if (MLApplication.MLInstance.DB.CreateTable(typeof(VanstockCache), 12))
      {
        MOT.Synchronization.SynchronizationManager.ResetSynchronizationDate("VANSTOCK_CACHE");
      }
    }

    public static void Synchronize(IEnumerable<IVanstockCache> updatedVanstockCache,
      Dictionary<int, long> crc, IEnumerable<int> deletedVanstockCache)
    {
      // Returns early only when both lists are null or empty; one non-empty list is enough to open
      // a transaction.
      if ((updatedVanstockCache == null || !updatedVanstockCache.Any()) &&
          (deletedVanstockCache == null || !deletedVanstockCache.Any()))
      {
        return;
      }

      MLDatabase mldb = MLApplication.MLInstance.DB;
      
      // If table not exist, return
      if (!mldb.TableExists("tbvscache")) return;

      try
      {
        mldb.StartTransaction();
        
        if (deletedVanstockCache != null)
        {
          // Deletions run before saves, so an id that is in both lists ends up saved.
          foreach (int entryId in deletedVanstockCache)
          {
            mldb.Delete(typeof(VanstockCache), entryId);  
          }
        }

        if (updatedVanstockCache != null)
        {
          foreach (IVanstockCache entry in updatedVanstockCache)
          {
            // crc must not be null whenever there are updated entries. An id missing from the map
            // is saved with hash 0, because TryGetValue leaves the out value at its default.
            crc.TryGetValue(entry.Id, out long hash);
            mldb.Save(new VanstockCache(entry, hash));
          }
        }
        
        mldb.CommitTransaction();
      }
      catch (Exception)
      {
        // The whole batch is rolled back and the original exception is rethrown unchanged.
        mldb.RollbackTransaction();
        throw;
      }
    }

    public static IEnumerable<VanstockCache> Vanstocks(string filter = null, bool ignoreOwnVan = false,
      bool licensePlateNotNull = true, bool order = true, string slDirection = null, string stockRestriction = null)
    {
      StringBuilder sb = new StringBuilder();
      
      sb.AppendFormat("SELECT * FROM {0}", "tbvscache");

      // Records whether WHERE has already been written, so later conditions are joined with AND.
      // For filter "ab", ignoreOwnVan true and current van 7, the query becomes SELECT * FROM
      // tbvscache WHERE (upper(name1) like upper('%ab%') OR ...) AND Id<>7 AND licenseplatenr IS
      // NOT NULL ORDER BY name1.
      bool where = false;
      if (!string.IsNullOrEmpty(filter))
      {
        filter = filter.Replace("'", "''");
        sb.AppendFormat(" WHERE (upper(name1) like upper('%{0}%')", filter);
        sb.AppendFormat(" OR upper(pvbnumber) like upper('%{0}%')", filter);
        sb.AppendFormat(" OR upper(licenseplatenr) like upper('%{0}%')", filter);
        sb.AppendFormat(" OR upper(attachedresourcename) like upper('%{0}%'))", filter);
        where = true;
      }

      // The own van is excluded only when VanstockManager currently holds a van; otherwise the
      // flag has no effect.
      if (ignoreOwnVan && VanstockManager.Instance.Vanstock != null)
      {
        sb.Append(where ? " AND " : " WHERE ");
        sb.AppendFormat(" Id<>{0}", VanstockManager.Instance.Vanstock.Id);
        where = true;
      }

      if (licensePlateNotNull)
      {
        sb.Append(where ? " AND " : " WHERE ");
        sb.Append("licenseplatenr IS NOT NULL");
      }

      // stockRestriction and slDirection are inserted verbatim after IN, so the caller supplies
      // the whole list text, such as (1,2).
      if (!stockRestriction.IsNullOrEmpty())
      {
        sb.Append($" AND stockrestriction in {stockRestriction} ");
      }
      
      if (!slDirection.IsNullOrEmpty())
      {
        sb.Append($" AND sldirection in {slDirection} ");
      }

      if (order)
      {
        sb.Append(" ORDER BY name1");
      }

      return MLApplication.MLInstance.DB.ExecuteQuery<VanstockCache>(sb.ToString(), null);
    }

    public static IEnumerable<VanstockCache> VanstocksByLogisticsProvider(int logisticsProvider, bool order = true,
      int? maxResult = 300, int? offset = 0, string orderField = null, string filter = null)
    {
      StringBuilder sb = new StringBuilder();
      sb.AppendFormat("SELECT * FROM {0}", "tbvscache");

      bool where = false;
      // A provider of zero or less adds no provider condition.
      if (logisticsProvider > 0)
      {
        sb.AppendFormat(" WHERE logisticsprovider = {0}", logisticsProvider);
        where = true;
      }

      // The current van is always excluded here, so VanstockManager.Instance.Vanstock must be set
      // before this is called.
      sb.Append(where ? " AND " : " WHERE ");
      sb.AppendFormat(" Id<>{0}", VanstockManager.Instance.Vanstock.Id);

      if (!string.IsNullOrEmpty(filter))
      {
        filter = filter.Replace("'", "''");
        sb.AppendFormat(" AND (upper(name1) like upper('%{0}%')", filter);
        sb.AppendFormat(" OR upper(pvbnumber) like upper('%{0}%')", filter);
        sb.AppendFormat(" OR upper(licenseplatenr) like upper('%{0}%'))", filter);
      }
      
      if (order)
      {
        // orderField is inserted verbatim as the ORDER BY expression.
        if (orderField != null)
          sb.Append(" ORDER BY " + orderField);
        else
          sb.Append(" ORDER BY name1");
      }

      // Paging is applied only for a positive maxResult; the defaults give LIMIT 300 OFFSET 0,
      // while null or 0 returns every matching row.
      if (maxResult.HasValue)
      {
        if (maxResult > 0)
        {
          sb.Append(" LIMIT " + maxResult.ToString() + " OFFSET " + offset.ToString());
        }
      }

      return MLApplication.MLInstance.DB.ExecuteQuery<VanstockCache>(sb.ToString(), null);
    }

    public static int VanstocksByLogisticsProviderCount(int logisticsProvider, bool order = true, string filter = null)
    {
      StringBuilder sb = new StringBuilder();

      sb.Append("FROM ").Append("tbvscache");
      // Unlike the listing method, the provider condition is always written, even for 0. The
      // FROM/WHERE text is built once and then prefixed with SELECT count(*).
      sb.AppendFormat(" WHERE logisticsprovider = {0}", logisticsProvider);

      if (!string.IsNullOrEmpty(filter))
      {
        filter = filter.Replace("'", "''");
        sb.AppendFormat(" AND (upper(name1) like upper('%{0}%')", filter);
        sb.AppendFormat(" OR upper(pvbnumber) like upper('%{0}%')", filter);
        sb.AppendFormat(" OR upper(licenseplatenr) like upper('%{0}%'))", filter);
      }

      sb.AppendFormat(" AND Id<>{0}", VanstockManager.Instance.Vanstock.Id);

      using (IMCursor cur = MLApplication.MLInstance.DB.ExecuteQuery("SELECT count(*) " + sb?.ToString()))
      {
        // count(*) always yields one row, so the first column of the first row is the total.
        cur.Next();
        return cur.GetInt(0);
      }
    }

    /// <summary>
    /// Runs when the current van changes. The new current van's row is removed from the cache, and
    /// the previous van's row is rewritten from its own data with no attached resource, its
    /// BoLogisticsProvider and hash 0. Errors are logged and rolled back but not rethrown.
    /// </summary>
    public static void CurrentVanstockChanged(OM.Vanstock oldVanstock, int newVanstockId)
    {
      MLDatabase mldb = MLApplication.MLInstance.DB;
      try
      {
        mldb.StartTransaction();
        mldb.ExecSql(string.Format("delete from {0} where id = {1}", "tbvscache", newVanstockId));

        // Update old entry with new information
        if (oldVanstock != null)
        {
          VanstockCache oldVanstockCache = new VanstockCache(oldVanstock.ToIVanstock(), 0);
          oldVanstockCache.AttachedResourceId = 0;
          oldVanstockCache.AttachedResourceName = null;
          oldVanstockCache.LogisticsProvider = oldVanstock.BoLogisticsProvider;
          
          mldb.Update(oldVanstockCache);
        }

        mldb.CommitTransaction();
      }
      catch (Exception e)
      {
        Log.Logger.error(e);
        mldb.RollbackTransaction();
      }
    }

    public static Dictionary<int, long> GetCrc()
    {
      Dictionary<int, long> returnValue = new Dictionary<int, long>();
      MLDatabase mldb = MLApplication.MLInstance.DB;

      if (mldb.TableExists("tbvscache"))
      {
        var query = string.Format("SELECT id,hash FROM {0}", "tbvscache");
        using (IMCursor cursor = mldb.ExecuteQuery(query))
        {
          while (cursor.Next())
          {
            // Dictionary.Add throws if the same id is read twice. A missing table yields an empty
            // map, so Synchronize then saves every entry with hash 0.
            returnValue.Add(cursor.GetInt("Id"), cursor.GetLong("Hash"));
          }
        }
      }

      return returnValue;
    }

    public static List<VanstockCache> Find(int[] ids)
    {
      // Looks up cache rows by the given ids through the database layer's id-array query.
      return MLApplication.MLInstance.DB.ExecuteQuery<VanstockCache>(ids);
    }
  }
}
