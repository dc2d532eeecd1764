/*
 * Holds one task as a row of "tbtaskstorage": an id, a list code in Type, a hash and the task
 * itself in a protected blob.
 */
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Serialization;
using MOT.Communication.Datatypes.Task;

namespace MOT.Storage.OM
{
  #region TBTaskStorageEntry
  [TableName(TableName)]
  [AutoIncrementalId(false)]
  public class TBTaskStorageEntry
  {
    public const string TableName = "tbtaskstorage";

    // List codes of Type, as the task sync sends them (see TaskStorageType).
    public const int TT_ACTIVE = 10;
    public const int TT_WORK_BASKET_TASK = 20;
    public const int TT_SCHEDULED_TASK = 30;
    public const int TT_FULL_SYNC_LOCKED = 35;
    public const int TT_P_CLOSED_TASK = 40;
    public const int TT_P_PROJECT_TASK = 50;
    public const int TT_PROCESSED_OFFLINE_TASK = 60;

    public int Id { get;  set; }
    public int Type { get; set; }
    public long Hash { get; set; }

    [BlobSerialized(Protected = true)] public MTask Value { get; set; }

    public TBTaskStorageEntry()
    {
    }

    /// <summary>
    /// Shallow copy: Value refers to the same MTask instance as the source entry, so changes to the
    /// task show in both.
    /// </summary>
    public TBTaskStorageEntry(TBTaskStorageEntry other)
    {
      Id = other.Id;
      Type = other.Type;
      Hash = other.Hash;
      Value = other.Value;
    }
  }
  #endregion
}
