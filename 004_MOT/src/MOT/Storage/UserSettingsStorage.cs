/*
 * Keeps user settings as key/value rows in the tbusersettings table, with each value stored as a
 * serialized blob. A lazily created singleton passes the table schema to the database layer's
 * CreateTable when it is first built. Reads select every row for a key and return the first row's
 * value, logging when there is no row, more than one row, or a null value. Store reads the key
 * first; if a non-null value comes back, it deletes every row with that key in a transaction
 * before saving the new row, so a key normally ends up with one row.
 */
using System;
using System.Linq;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utils;
using Log = EvviRel.AppBase.Log;
using MOT.DB;

namespace MOT.Storage
{
  #region UserSettings Entry

  [TableName("tbusersettings")]
  [AutoIncrementalId(true)]
  public class UserSettingsEntry
  {
    public long Id
    {
      get;
      set;
    }
    public string Key
    {
      get;
      set;
    }

    [BlobSerialized]
    public object Value
    {
      get;
      set;
    }
  }
  #endregion
  
  public class UserSettingsStorage
  {

    /// <summary>
    /// <para>Settings are saved by Key</para>
    /// </summary>
    public const string TabName = "tbusersettings";
  
    private static UserSettingsStorage _instance;
  
    public static UserSettingsStorage Instance
    {
      get
      {
        return _instance ?? (_instance = new UserSettingsStorage());
      }
    }

    private UserSettingsStorage()
    {
      Initialize();
    }

    public const string CalendarPrefereceKey = "CALENDAR_PREFERENCE";

    public const string AbsencePrefereceKey = "ABSENCE_PREFERENCE";

    public const string AbsExtendedInfoPrefKey = "ABSENCE_EXTENDED_INFO";

    public const string AbsencePrefereceHash = "ABSENCE_PREFERENCE_HASH";

    public void Initialize()
    {

      string query = $@"create table {TabName} 
                                (id integer primary key autoincrement,
                                key varchar(64) not null,
                                value blob not null)";

      MLApplication.MLInstance.DB.CreateTable(TabName, query);
    }

    public object GetSettingsByKey(string key)
    {
      if (MLApplication.MLInstance.DB.TableExists(TabName))
      {
        string query;

        // Doubling single quotes keeps the key inside one SQL string literal, so O'Brien is sent
        // as 'O''Brien'.
        query = $"select * from {TabName} where key = '{key?.Replace("'", "''")}'";

        Log.Logger.info($"{TabName} Query >> {query}");

        var resultValue = MLApplication.MLInstance.DB.ExecuteQuery<UserSettingsEntry>(query);
        if (resultValue is null  || !resultValue.Any())
        {
          Log.Logger.warn($"{TabName} >> key: '{key}' not found!");
          return null;
        }
        
        // Duplicate rows are only logged; the first row's value is still returned.
        if (resultValue.Count > 1)
        {
          Log.Logger.error($"{TabName} >> key: '{key}' find multiple entry!! Some error in store funct.");
        }
        
        UserSettingsEntry userSettingsEntry = resultValue.FirstOrDefault();
        if (userSettingsEntry.Value is null)
          Log.Logger.error($"{TabName} >> key '{key}' retrieve a empty value!");
        
        return userSettingsEntry.Value;
      }

      Log.Logger.info($"{TabName} >> Table not defined");
      return null;
    }

    public void Store(string key, object value)
    {
      object settingsValue = GetSettingsByKey(key);
      // A missing key and a stored null value both read as null here, and in both cases no old
      // rows are deleted before the save.
      if (settingsValue != null)
      {
        Log.Logger.info($"{TabName} >> key '{key}' already exists: overriding the old value '{settingsValue.ToString()}' with '{value.ToString()}'");
        RemoveOldValues(key);
      }

      MLApplication.MLInstance.DB.Save(new UserSettingsEntry() { Value = value, Key = key });
    }

    public void RemoveOldValues(string key)
    {
      // A null key deletes nothing and returns without error.
      if (key == null)
      {
        return;
      }

      string query = $"delete from {TabName} where key = '{key.Replace("'", "''")}'";
      Log.Logger.info($"{TabName} Query >> {query}");

      ExecuteSqlSafetly(query);
    }

    /// <summary>
    /// Runs one statement in its own transaction. A null or empty query returns false without
    /// touching the database. A failure rolls back and is rethrown as a DatabaseException that
    /// wraps the original exception, and success returns true.
    /// </summary>
    private bool ExecuteSqlSafetly(string query)
    {
      if (query.IsNullOrEmpty())
        return false;

      MLDatabase mldb = MLApplication.MLInstance.DB;
      mldb.StartTransaction();

      try
      {
        mldb.ExecSql(query);
        mldb.CommitTransaction();
      }
      catch (Exception e)
      {
        mldb.RollbackTransaction();
        throw new DatabaseException(e.Message, e);
      }

      return true;
    }
  }
}
