/*
 * Maps one row of the TbTempEntityStorage table: an auto-incremented integer Id, a Name and a
 * Category, and a Value that the database layer stores as a protected, blob-serialized object.
 */
using EvviRel.AppBase.Db;

namespace MOT.Storage
{
  #region TempEntityStorage Entry

  [TableName("TbTempEntityStorage")]
  [AutoIncrementalId(true)]
  public class TempEntityStorageEntry
  {
    public const string TableName = "TbTempEntityStorage";

    public int Id
    {
      get;
      set;
    }

    public string Name
    {
      get;
      set;
    }

    public string Category
    {
      get;
      set;
    }

    [BlobSerialized(Protected = true)]
    public object Value
    {
      get;
      set;
    }

    public TempEntityStorageEntry()
    {

    }
  }
  #endregion
}
