/*
 * Hands out connections for one database name and keeps a list of attached databases (alias and
 * path) that is applied to every connection. With the ThreadSafe strategy, each live thread gets
 * its own connection. These come from a pool that starts with one connection and grows on demand,
 * and a background task frees the entries of threads that have ended. Otherwise, one shared
 * connection is created lazily. Attach, Detach and Replace change the list and every open
 * connection under the same lock, so connections created later receive the same attachments.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace EvviRel.AppBase.Db
{
  public class DatabasePool
  {
    private string databaseName;
    private DatabasePoolStategy poolStrategy;
    /// <summary>
    /// Number of connections FillPool opens; GetThreadDatabase creates more when none is free.
    /// </summary>
    private static readonly int InitialPoolSize = 1;
    private readonly List<IDatabase> pooledDatabases = new List<IDatabase>();
    /// <summary>
    /// Maps each thread to the connection reserved for it; that connection's AssignedThread points
    /// back at the key.
    /// </summary>
    private readonly Dictionary<System.Threading.Thread, IDatabase> threadDatabases =
      new Dictionary<System.Threading.Thread, IDatabase>();
    private readonly object syncRoot = new object();
    private IDatabase sharedDatabase;
    /// <summary>
    /// Alias and path pairs in attach order; ClearPool keeps them, and they are reapplied to every
    /// connection created afterwards.
    /// </summary>
    private readonly List<System.Tuple<string, string>> attachments = 
      new List<System.Tuple<string, string>>();

    public DatabasePool(string dbname, DatabasePoolStategy strategy)
    {
      this.databaseName = dbname;

      // Only ThreadSafe stores the strategy and opens connections here; otherwise poolStrategy
      // keeps the enum's default value and GetOne chooses from it.
      if (strategy == DatabasePoolStategy.ThreadSafe)
      {
        this.poolStrategy = strategy;
        this.FillPool();
        // The cleaner runs for the pool's life, polling every 10 seconds.
        Task cleaner = new Task(this.RemoveFinishedThreads);
        cleaner.Start();
      }
    }

    private void FillPool()
    {
      lock (syncRoot)
      {
        for (var j = 0; j < InitialPoolSize; ++j)
        {
          var db = MApplication.Instance.Platform.CreateDatabase(this.databaseName);
          pooledDatabases.Add(db);
        }

        AttachAllToPool();
      }
    }

    private void RemoveFinishedThreads()
    {
      while (System.Threading.Thread.CurrentThread.IsAlive)
      {
        lock (syncRoot)
        {
          System.Threading.Thread[] finishedThreads = threadDatabases.Keys.ToArray();
          for (int i = 0; i < finishedThreads.Length; ++i)
          {
            var thread = finishedThreads[i];
            if (!thread.IsAlive)
            {
              // Clearing AssignedThread lets GetThreadDatabase's search for an unassigned pooled
              // connection pick this one again.
              threadDatabases[thread].AssignedThread = null;
              threadDatabases.Remove(thread);
            }
          }
        }
        Task.Delay(10000).Wait();
      }
    }

    public void Replace(string dbAlias, string dbFile)
    {
      // The lock is reentrant, so Detach and Attach taking it again do not block, and no other
      // caller sees the alias missing in between.
      lock (syncRoot)
      {
        Detach(dbAlias);

        // The copy goes where the storages attach the alias at every start (<alias>.database).
        string newSchemaFile = MApplication.Instance.Platform.CreateDatabase(
          dbAlias + ".database",
          dbFile);

        // If attaching the copy fails, AttachOrCleanup detaches, removes the copy and attaches the
        // same path once more.
        AttachOrCleanup(dbAlias, newSchemaFile);
      }
    }

    /// <summary>
    /// Attaches the alias; on failure it detaches, removes the file at dbpath and attaches again,
    /// and an exception from that last attempt reaches the caller.
    /// </summary>
    public void AttachOrCleanup(
      string dbalias, 
      string dbpath)
    {
      // Errors before the second attempt are only logged; if it succeeds, nothing is thrown.
      System.Exception ex = null;
      try
      {
        Attach(dbalias, dbpath);
      }
      catch (System.Exception e)
      {
        Log.Logger.error(e);
        ex = e;

        try
        {
          Detach(dbalias);
        }
        catch (System.Exception e1)
        {
          Log.Logger.error(e1);
          ex = e1;
        }

        try
        {
          MApplication.Instance.Platform.FileSystemService.RemoveFile(dbpath);
        }
        catch (System.Exception e1)
        {
          Log.Logger.error(e1);
          ex = e1;
        }

        Attach(dbalias, dbpath);
        ex = null;
      }

      if (ex != null)
      {
        throw ex;
      }
    }

    private void AttachAllToPool()
    {
      foreach (var db in this.pooledDatabases)
      {
        this.ApplyAttachments(db);
      }
    }

    private void ApplyAttachments(IDatabase database)
    {
      foreach (var attachment in this.attachments)
      {
        this.AttachTo(database, attachment.Item1, attachment.Item2);
      }
    }

    public void Attach(string dbalias, string dbpath)
    {
      lock (syncRoot)
      {
        // An alias already listed is left as it is, even when dbpath differs.
        var existing = this.attachments.FirstOrDefault(y => y.Item1 == dbalias);
        if (existing == null)
        {
          // A file that does not exist yet is written (its header with the key's salt) through the
          // first connection before the others attach it: each connection attaching an empty file
          // would take a salt of its own, and all but the writer's would fail to read it.
          var isNew = !System.IO.File.Exists(dbpath) || new System.IO.FileInfo(dbpath).Length == 0;
          foreach (var database in this.pooledDatabases)
          {
            this.AttachTo(database, dbalias, dbpath);
            if (isNew)
            {
              database.ExecSql("PRAGMA " + QuoteIdentifier(dbalias) + ".user_version = 0;");
              isNew = false;
            }
          }

          // The shared connection gets the alias if it exists; one created later takes it from the
          // list.
          if (sharedDatabase != null)
          {
            this.AttachTo(sharedDatabase, dbalias, dbpath);
          }

          this.attachments.Add(new System.Tuple<string, string>(dbalias, dbpath));
        }
      }
    }

    private void AttachTo(IDatabase database, string dbalias, string dbpath)
    {
      // Skips the ATTACH when the alias is already present, since attaching a used name fails.
      // pragma database_list as a statement: SQLCipher 3.4 (SQLite 3.15) has no pragma table functions.
      using (IMCursor cursor = database.ExecuteQuery("pragma database_list"))
      {
        while (cursor.Next())
        {
          if (cursor.GetString("name") == dbalias)
            return;
        }
      }

      // A file with content (one downloaded from the server has a salt of its own) is attached with
      // the key, from which SQLCipher derives the file's key. An empty file is attached without it,
      // so every connection gives it the main database's key and salt: with the key, each
      // connection would choose a salt of its own before the first write.
      var file = new System.IO.FileInfo(dbpath);
      // Connections of other types attach without a key.
      var key = file.Exists && file.Length > 0 ? (database as EvviRel.IOS.Database.LOSqliteDB)?.Password : null;
      database.ExecSql("ATTACH DATABASE '" + EscapeLiteral(dbpath) + "' AS " + QuoteIdentifier(dbalias) + (key == null ? "" : " KEY '" + EscapeLiteral(key) + "'") + ";");
    }

    private static string EscapeLiteral(string value)
    {
      // Doubles single quotes for an SQL string literal, e.g. a'b becomes a''b.
      return value == null ? null : value.Replace("'", "''");
    }

    private static string QuoteIdentifier(string name)
    {
      // Wraps the name in double quotes and doubles inner ones, e.g. my"db becomes "my""db"; null
      // gives an empty quoted name.
      return "\"" + (name ?? string.Empty).Replace("\"", "\"\"") + "\"";
    }

    public void Detach(string dbalias)
    {
      Log.Logger.info("Detach database " + dbalias);

      lock (syncRoot)
      {
        // With nothing listed, no DETACH is sent, not even for an alias attached outside the list.
        if (this.attachments.Count > 0)
        {
          foreach (var database in this.pooledDatabases)
          {
            try
            {
              // A failure on one connection is logged and the loop goes on, so the alias still
              // leaves the list.
              database.ExecSql("DETACH DATABASE " + QuoteIdentifier(dbalias) + ";");
            }
            catch (System.Exception e)
            {
              Log.Logger.error(e);
            }
          }

          if (sharedDatabase != null)
          {
            try
            {
              // Errors on the shared connection are ignored without logging.
              sharedDatabase.ExecSql("DETACH DATABASE " + QuoteIdentifier(dbalias));
            }
            catch
            {
            }
          }

          this.attachments.RemoveAll(x => x.Item1 == dbalias);
        }
      }
    }

    public void ClearPool(bool shutDown = false)
    {
      // Closes every connection and forgets thread assignments. The attachment list stays, so
      // FillPool reopens with the same aliases unless shutDown is true.
      lock (syncRoot)
      {
        foreach (var db in pooledDatabases)
        {
          db.Close();
        }
        pooledDatabases.Clear();
        threadDatabases.Clear();

        if (sharedDatabase != null)
        {
          sharedDatabase.Close();
          sharedDatabase = null;
        }

        if (!shutDown)
        {
          this.FillPool();
        }
      }
    }

    public IDatabase GetOne()
    {
      IDatabase result = null;

      switch (this.poolStrategy)
      {
        case DatabasePoolStategy.NonThreadSafe:
          result = this.GetSharedDatabase();
          break;
        case DatabasePoolStategy.ThreadSafe:
          result = this.GetThreadDatabase();
          break;
      }

      // Reached when the strategy matched neither case, so the shared connection serves instead.
      if (result == null)
      {
        Log.Logger.info("Basically an unnecessary operation has been done by " +
                        "(new instead of shared) creating a database connection.");
        
        result = this.GetSharedDatabase();
      }

      return result;
    }

    private IDatabase GetThreadDatabase()
    {
      IDatabase ret;

      lock (syncRoot)
      {
        // Order of choice: this thread's own connection, then one left by an ended thread, then an
        // unassigned pooled one, then a new one.
        if (threadDatabases.TryGetValue(System.Threading.Thread.CurrentThread, out var assigned))
        {
          return assigned;
        }

        ret = null;

        // Reusing a dead thread's connection here does not wait for the cleaner task.
        var invalidThread = threadDatabases.Keys.FirstOrDefault(x => !x.IsAlive);
        if (invalidThread != null)
        {
          ret = threadDatabases[invalidThread];
          threadDatabases.Remove(invalidThread);
        }

        if (ret == null)
        {
          ret = pooledDatabases.FirstOrDefault(d => d.AssignedThread == null);
        }

        if (ret == null)
        {
          // A new connection joins the pool and receives every listed attachment before use.
          ret = MApplication.Instance.Platform.CreateDatabase(this.databaseName);

          this.pooledDatabases.Add(ret);

          this.ApplyAttachments(ret);
        }

        ret.AssignedThread = System.Threading.Thread.CurrentThread;

        threadDatabases.Add(System.Threading.Thread.CurrentThread, ret);
      }

      return ret;
    }

    private IDatabase GetSharedDatabase()
    {
      lock (syncRoot)
      {
        // Created on first request and kept until ClearPool; the same connection is returned to
        // every caller.
        if (sharedDatabase == null)
        {
          this.sharedDatabase = MApplication.Instance.Platform.CreateDatabase(this.databaseName);

          foreach (var attachment in this.attachments)
          {
            this.AttachTo(sharedDatabase, attachment.Item1, attachment.Item2);
          }
        }
      }

      return sharedDatabase;
    }
  }
}
