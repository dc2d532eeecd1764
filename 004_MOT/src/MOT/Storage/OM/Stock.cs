/*
 * Maps a warehouse stock item (IStock) onto a flat row of the "tbstock" table. Material-master and
 * stock-type details are copied into plain columns, several of them indexed, and the whole source
 * object is kept in a blob. The parameterless constructor leaves every property at its default.
 * The mapping constructor throws on a null stock, and it leaves the matching columns at their
 * defaults when the material master or the stock type is missing.
 */
using System;
using MOT.Sql.warehousing;
using MOT.Communication.Datatypes.Warehousing.Materials;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using MOT.Sql;

namespace MOT.Storage.OM
{
  /// <summary>
  /// No generated id is relied on here; the mapping constructor copies Id from the source stock.
  /// </summary>
  [TableName(TableName)]
  [AutoIncrementalId(false)]
  public class Stock : BindableBase
  {
    public const string TableName = "tbstock";

    public Stock()
    {
    }

    public Stock(IStock stock, long hash = 0)
    {
      if (stock == null) throw new ArgumentNullException(nameof(stock), "Failed to create a db entity");

      Id = stock.Id;
      // Hash is whatever the caller passes, or 0 when omitted; nothing in this class computes it.
      Hash = hash;
      SerialNumber = stock.SerialNumber;
      Quantity = stock.Quantity;

      // Without a material master, MaterialMasterId stays 0 and the key, description and
      // ExternalId2 columns stay null.
      if (stock.MaterialMaster != null)
      {
        MaterialMasterId = stock.MaterialMaster.Id;
        Description = stock.MaterialMaster.Description;
        MaterialKey = stock.MaterialMaster.MaterialKey;
        ExternalId2 = stock.MaterialMaster.ExternalId2;
      }

      // Without a stock type, the Used, Defective and Returned flags stay false and Discriminator
      // and Qualifier stay null.
      if (stock.StockType != null)
      {
        Used = stock.StockType.Used;
        Defective = stock.StockType.Defective;
        Returned = stock.StockType.Returned;
        Discriminator = stock.StockType.Discriminator;
        Qualifier = stock.StockType.Qualifier;
      }

      FixedPlaceLayout = stock.FixedPlaceLayout;
      StorageLocationId = stock.StorageLocationId;

      // The source object itself is assigned, so the blob and the flat columns describe the same
      // stock at construction time.
      MStock = stock;
    }

    [Column("id")]
    public int Id { get; set; }

    [Indexed(Name = "Stock_SerialNumber")]
    public string SerialNumber { get; set; }

    public int MaterialMasterId { get; set; }

    [Indexed(Name = "Stock_MaterialKey")]
    public string MaterialKey { get; set; }

    [Indexed(Name = "Stock_ExternalId2")]
    public string ExternalId2 { get; set; }

    [Indexed(Name = "Stock_Description")]
    public string Description { get; set; }

    [Indexed(Name = "Stock_SlId")]
    public int StorageLocationId { get; set; }

    public int Quantity { get; set; }

    public bool Used { get; set; }

    public bool Defective { get; set; }

    public bool Returned { get; set; }

    public string Discriminator { get; set; }

    public string Qualifier { get; set; }

    public string FixedPlaceLayout { get; set; }

    public long Hash { get; set; }

    [BlobSerialized] public IStock MStock { get; set; }
  }
}
