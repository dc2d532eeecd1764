using EvviRel.AppBase.Db;
using EvviRel.AppBase.Serialization;
using EvviRel.mLogistics.Storage;
using MOT.Communication.Datatypes.Task;

namespace FENTEVEX.Storage.OM
{
  #region TBTaskStorageEntry
  /// <summary>
  /// Stores a whole task as a protected blob under the caller-supplied Id.
  /// </summary>
  [TableName(TableName)]
  [AutoIncrementalId(false)]
  public class TBTaskStorageEntry
  {
    public const string TableName = "tbtaskstorage";

    public int Id { get;  set; }
    public int Type { get; set; }
    public long Hash { get; set; }

    [BlobSerialized(Protected = true)] public MTask Value { get; set; }

    public TBTaskStorageEntry()
    {
    }

    /// <summary>
    /// Shallow copy. Value refers to the same MTask instance as other.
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
