/*
 * Holds one inventory count line, pairing counted serial number, quantity and batch with their
 * expected values, plus bin location, stock type and material reference. The attributes map the
 * class to a table. Property setters go through the base class's SetProperty. Quantity also
 * notifies MatchExpected, which is derived from the counted and expected quantities.
 * MaterialMaster is loaded on first read from the application's material master manager by
 * MaterialMasterId and then cached. The file also declares a message-only exception for inventory
 * counting.
 */
using System;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using MOT.Communication.Datatypes.Warehousing;
using MOT.Storage.OM;
using MOT;
using Newtonsoft.Json;


namespace MOT.Storage
{
    [IgnoreAsBean]
    [TableName(TableName)]
    [AutoIncrementalId(true)]
    public class InventoryCountItem : BindableBase
    {
        /// <summary>
        /// Also used by the TableName attribute on the class, so renaming it changes the mapped
        /// table.
        /// </summary>
        public const String TableName = "tbinventorycountitem";

        /// <summary>
        /// Names of the counted values; a column is named like its property.
        /// </summary>
        public static class ColumnNames
        {
            public const string ID = "Id";
            public const string QUANTITY = "Quantity";
            public const string USED = "Used";
            public const string DEFECTIVE = "Defective";
            public const string RETURNED = "Returned";
            public const string SERIALNUMBER = "SerialNumber";
        }
        
        /// <summary>
        /// Not carried over by the copy constructor, so a copy starts with Id 0.
        /// </summary>
        private int _id;

        private int _materialMasterId;
        private string _serialNumber;
        private string _expectedSerialNumber;
        private int? _quantity;
        private int _expectedQuantity;
        private string _batchNumber;
        private string _expectedBatchNumber;
        private MStockType _stockType; 
        private DateTime _updateDt;
        private string _fixedPlaceLayout;
        private int? _binLocationId;
        private string _binlocationName;
        private MaterialMaster _materialMaster;
        private bool _added;
        private int? _splitValue;
        private string _warning;

        /// <summary>
        /// Sets StockType so a new item never starts with a null stock type.
        /// </summary>
        public InventoryCountItem()
        {
            StockType = new MStockType();
        }

        /// <summary>
        /// Assigns the backing fields directly, so no change notifications are raised. Id and
        /// NewElement keep their defaults. StockType and MaterialMaster refer to the same objects
        /// as the source rather than to clones. A null source throws on the first field access.
        /// </summary>
        public InventoryCountItem(InventoryCountItem invItem)
        {
            _materialMasterId = invItem._materialMasterId;
            _serialNumber = invItem._serialNumber;
            _expectedSerialNumber = invItem._expectedSerialNumber;
            _quantity = invItem._quantity;
            _expectedQuantity = invItem._expectedQuantity;
            _batchNumber = invItem._batchNumber;
            _expectedBatchNumber = invItem._expectedBatchNumber;
            _stockType = invItem._stockType;
            _updateDt = invItem._updateDt;
            _fixedPlaceLayout = invItem._fixedPlaceLayout;
            _binLocationId = invItem._binLocationId;
            _binlocationName = invItem._binlocationName;
            _materialMaster = invItem._materialMaster;
            _added = invItem._added;
            _splitValue = invItem._splitValue;
            _warning = invItem._warning;

        }

        public string BatchNumber
        {
            get { return _batchNumber; }
            set { SetProperty(ref _batchNumber, value); }
        }

        public string ExpectedBatchNumber
        {
            get { return _expectedBatchNumber; }
            set { SetProperty(ref _expectedBatchNumber, value); }
        }

        [Column("id")]
        public int Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }

        [ForeignKey(
            "matmastdb.tbmaterialmaster",
            "Id",
            "MaterialMaster",
            false)]
        public int MaterialMasterId
        {
            get { return _materialMasterId; }
            set { SetProperty(ref _materialMasterId, value); }
        }

        public string SerialNumber
        {
            get { return _serialNumber; }
            set { SetProperty(ref _serialNumber, value); }
        }

        public string ExpectedSerialNumber
        {
            get { return _expectedSerialNumber; }
            set { SetProperty(ref _expectedSerialNumber, value); }
        }

        public int? Quantity
        {
            get { return _quantity; }
            // MatchExpected is computed from _quantity, so bindings must be told it may have
            // changed too.
            set { SetProperty(ref _quantity, value);
                OnPropertyChanged("MatchExpected"); }
        }

        public int ExpectedQuantity
        {
            get { return _expectedQuantity; }
            set { SetProperty(ref _expectedQuantity, value); }
        }

        public int? BinLocationId
        {
            get { return _binLocationId; }
            set { SetProperty(ref _binLocationId, value); }
        }

        public string BinlocationName
        {
            get { return _binlocationName; }
            set { SetProperty(ref _binlocationName, value); }
        }

        [BlobSerialized]
        public MStockType StockType
        {
            get { return _stockType; }
            set { SetProperty(ref _stockType, value); }
        }

       public DateTime UpdateDt
        {
            get { return _updateDt; }
            set { SetProperty(ref _updateDt, value); }
        }

        public String FixedPlaceLayout
        {
            get { return _fixedPlaceLayout; }
            set { SetProperty(ref _fixedPlaceLayout, value); }
        }

        [Transient]
       public Boolean MatchExpected => _quantity == _expectedQuantity;

        [Transient]
        public MaterialMaster MaterialMaster
        {
            get
            {
                // Lookup happens only while the cache is null. If FindByMaterialId returns null,
                // the next read queries again.
                if (_materialMaster == null)
                {
                    _materialMaster = MLApplication.MLInstance.MaterialMasterManager
                             .FindByMaterialId(_materialMasterId);
                } 
                    return _materialMaster;
            }
            set
            {
                // Bypasses SetProperty, so assigning raises no change notification.
                _materialMaster = value;
            }
        }

        public bool Added
        {
            get { return _added; }
            set { SetProperty(ref _added, value); }
        }

        public int? SplitValue
        {
            get { return _splitValue; }
            set { SetProperty(ref _splitValue, value); }
        }

        [Transient]
        public Boolean NewElement { get; set; }

        public string Warning
        {
            get { return _warning; }
            set { SetProperty(ref _warning, value); }
        }
    }

    /// <summary>
    /// Carries only a message, with no inner exception.
    /// </summary>
    public class InventoryCountException : Exception
    {
        public InventoryCountException(String message) : base(message)
        {
            
        }
    }
}
