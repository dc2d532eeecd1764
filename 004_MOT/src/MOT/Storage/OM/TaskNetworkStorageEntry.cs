/*
 * Stores one status network of a task as a row of "tbtasknetworksstorage", keeping the MNetwork
 * object as GZip-compressed binary bytes in NetworkByteArray. Setting Network serializes at once
 * into the byte array. Reading Network deserializes from the bytes on first access and caches the
 * result. The same SerializationKey is passed in both directions, so bytes written with one key
 * can only be read back with that key.
 */
using EvviRel.AppBase.Db;
using System.IO;
using EvviRel.AppBase.Serialization;
using MOT.Communication.Datatypes.Networks;
using System.IO.Compression;
using MOT.Communication.Datatypes.Networks;

namespace MOT.Storage.OM
{
  #region TaskNetworkStorageEntry
  [TableName(TableName)]
  [AutoIncrementalId(true)]
  public class TaskNetworkStorageEntry
  {
    public const string TableName = "tbtasknetworksstorage";
    public const string TaskIdColumn = "taskid";
    private const string SerializationKey = "<serialization-key>";
    private MNetwork _Network;

    public int Id { get; set; }
    public int FatherId { get; set; }
    public int TaskId { get; set; }
    public string State { get; set; }
    public int SourceState { get; set; }
    public int DestinationState { get; set; }
    
    public bool Mandatory { get; set; }
    public bool AutoStart { get; set; }
    public int StatusNetworkTransactionTemplId { get; set; }
    public long crc { get; set; }
    public int TaskStatusNetworkId { get; set; }
    public int Sequence { get; set; }
    public string NetworkName { get; set; }


    [BlobSerialized] public byte[] NetworkByteArray { get; set; } 
    [Transient]
    public MNetwork Network
    {

      get
      {
        // The cache is filled once; if NetworkByteArray is later replaced directly, the getter
        // keeps returning the old object, and a null byte array makes the MemoryStream constructor
        // throw.
        if (_Network == null)
        {
          _Network = GetNetwork();
        }
        return _Network;

      }
      set
      {
        // The field must be assigned first because ConvertNetwork serializes _Network, not the
        // incoming value.
        _Network = value;
        NetworkByteArray = ConvertNetwork();

      }
    }

    private MNetwork GetNetwork()
    {
      MNetwork _Network = null;

      using (MemoryStream ms = new MemoryStream(NetworkByteArray))
      {
        using (GZipStream zipOut = new GZipStream(ms, CompressionMode.Decompress))
        using(MemoryStream ms1 = new MemoryStream())
        {
          // The whole payload is decompressed into a second stream and rewound to position 0 so
          // the deserializer reads from the start.
          zipOut.CopyTo(ms1);
          ms1.Position = 0;
          BinaryDeserialization bd = new BinaryDeserialization();

          _Network = (MNetwork)bd.Deserialize(ms1, SerializationKey);
        }
      }


      return _Network;
    }

    private byte[] ConvertNetwork()
    {
      BinarySerialization bs = new BinarySerialization();
      using (MemoryStream ms = new MemoryStream())
      {
        // leaveOpen is true so disposing the GZipStream writes the final compressed data while ms
        // stays usable for ToArray afterwards.
        using (GZipStream zipIn = new GZipStream(ms, CompressionMode.Compress, true))
        {
          // The default value of SerlializationDestination is passed as the destination.
          bs.Serialize(zipIn, _Network, SerializationKey, default(SerlializationDestination));
        }
        return ms.ToArray();
      }
    }

  }
  #endregion
}
