/*
 * Holds one row of tbinventoryitem: a quantity of a material at a bin location, optionally with
 * serial, batch and tag numbers. It can be built from the communication type MInventory or from
 * the SQL-side IInventory. Both constructors use the same field mapping but handle a null source
 * differently. BinLocation and MaterialMaster are transient cached objects that sit beside their
 * persisted Id columns, and BinLocationName reads through the cached bin location.
 */
using System;
using System.Collections.Generic;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

using MOT.Communication.Datatypes.Warehousing;

namespace MOT.Storage.OM
{
    [IgnoreAsBean]
    [TableName(TableName)]
    [AutoIncrementalId(false)]
    public class Inventory : BindableBase
    {
        int _id;
        int _materialMasterId;
        string _serialNumber;
        int _quantity;

        string _externalId;
        int _splitValue;
        /// <summary>
        /// Backed by _batchNumber, which is declared further down next to _binLocationId.
        /// </summary>
        public string BatchNumber
        {
            get
            {
                return _batchNumber;
            }

            set
            {
                SetProperty(ref _batchNumber, value);
            }
        }

        string _tagNumber;

        public string TagNumber
        {
            get
            {
                return _tagNumber;
            }

            set
            {
                SetProperty(ref _tagNumber, value);
            }
        }

     
        public int SplitValue
        {
            get
            {
                return _splitValue;
            }

            set
            {
                SetProperty(ref _splitValue, value);
            }
        }


        public string ExternalId
        {
            get
            {
                return _externalId;
            }

            set
            {
                SetProperty(ref _externalId, value);
            }
        }
        int _binLocationId;
        string _batchNumber;

        public const string TableName = "tbinventoryitem";

        [Column("id")]
        public int Id
        {
            get
            {
                return _id;
            }

            set
            {
                SetProperty(ref _id, value);
            }
        }

        [ForeignKey("matmastdb.tbmaterialmaster", referencedPropertyName: "Id", childPropertyName: "MaterialMaster", false)]
        public int MaterialMasterId
        {
            get
            {
                return _materialMasterId;
            }
            set
            {
                SetProperty(ref _materialMasterId, value);
            }
        }

        public string SerialNumber
        {
            get
            {
                return _serialNumber;
            }

            set
            {
                SetProperty(ref _serialNumber, value);
            }
        }

        public int Quantity
        {
            get
            {
                return _quantity;
            }

            set
            {
                SetProperty(ref _quantity, value);
            }
        }
        
        [ForeignKey("tbbinlocation", "Id", childPropertyName: "BinLocation", false)]
        public int BinLocationId
        {
            get
            {
                return _binLocationId;
            }

            set
            {
                SetProperty(ref _binLocationId, value);
            }
        }

        /// <summary>
        /// Computed from the cached BinLocation and has no setter; it yields null when that object
        /// has not been loaded.
        /// </summary>
        [Transient]
        public string BinLocationName
        {
            get
            {
                return BinLocation?.Name;
            }
        }
        public Inventory()
        {

        }

        /// <summary>
        /// A null inv leaves a default entity instead of throwing, unlike the IInventory
        /// constructor. A missing BinLocationId becomes -1, so an item with no bin gets
        /// BinLocationId -1.
        /// </summary>
        public Inventory(MInventory inv)
        {
            if(inv == null)
            {
                return;
            }

            Id = inv.Id;
            ExternalId = inv.ExternalId;
            MaterialMasterId = inv.MaterialMasterId;
            Quantity = inv.Quantity;
            SerialNumber = inv.SerialNumber;
            SplitValue = inv.SplitValue;
            TagNumber = inv.TagNumber;
            BatchNumber = inv.BatchNumber;
            BinLocationId = inv.BinLocationId ?? -1;
        }

        /// <summary>
        /// Uses the same mapping as the MInventory constructor, but a null source throws
        /// ArgumentNullException. A null BinLocationId likewise becomes -1.
        /// </summary>
        public Inventory(MOT.Sql.warehousing.IInventory inv)
        {
            if (inv == null)
            {
                throw new ArgumentNullException("inv", "Failed to create a db entity");
            }

             

            Id = inv.Id;
            ExternalId = inv.ExternalId;
            MaterialMasterId = inv.MaterialMasterId;
            Quantity = inv.Quantity;
            SerialNumber = inv.SerialNumber;
            SplitValue = inv.SplitValue;
            TagNumber = inv.TagNumber;
            BatchNumber = inv.BatchNumber;
            BinLocationId = inv.BinLocationId ?? -1;
        }

        /// <summary>
        /// This is only a cached instance. It may be changed between ReLoads!
        /// </summary>
        [Transient]
        public BinLocation BinLocation { get; set; } // only a cached infomartion.

        /// <summary>
        /// This is only a cached instance. It may be changed between ReLoads!
        /// </summary>
        [Transient]
        public MaterialMaster MaterialMaster { get; set; } // only a cached infomartion.

        /// <summary>
        /// Transient extra texts outside the table; neither constructor fills them.
        /// </summary>
        [Transient]
        public List<String> AddInfos
        {
            get;
            set;
        }

        [Transient]
        public string AddInfo2
        {
            get;set;
        }


        long _hash;

        /// <summary>
        /// Persisted hash value. Neither constructor sets it, so it stays 0 until it is assigned.
        /// </summary>
        public long Hash
        {
            get
            {
                return _hash;
            }

            set
            {
                SetProperty(ref _hash, value);
            }
        }
    }
}
