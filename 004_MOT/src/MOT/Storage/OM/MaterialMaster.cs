/*
 * Database entity for a material master row in matmastdb.tbmaterialmaster, filled from the
 * communication interface IMaterialMaster. AssigMaterialMaster copies selected fields into
 * individual columns and also keeps the whole source object in Value, which is stored serialized
 * in a single column. Transient members serve the display: favourite and selection flags whose
 * difference shows pending additions and removals, a key prefixed for non-purchaseable items, and
 * a price read from the stored source object.
 */
using System;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using MOT.Communication;
using MOT.Communication.Datatypes.Warehousing;
using MOT.Communication.Datatypes.Warehousing.Materials;

namespace MOT.Storage.OM
{
    [IgnoreAsBean]
    [TableName(TableName)]
    [AutoIncrementalId(false)]
    public class MaterialMaster : BindableBase
    {
        /// <summary>
        /// Starts with Id -1 rather than the int default of 0. The value is written to the field
        /// directly, so no change notification fires.
        /// </summary>
        public MaterialMaster()
        {
            _Id = -1;
        }

        /// <summary>
        /// Delegates to AssigMaterialMaster, so it throws ArgumentNullException on a null source.
        /// </summary>
        public MaterialMaster(IMaterialMaster mm)
        {
            this.AssigMaterialMaster(mm);
        }

        /// <summary>
        /// Overwrites the listed columns from mm, each through its property so that change
        /// notifications fire. Several names differ between the two sides: MainGroup, Group and
        /// SubGroup go to CustomerMainGroup, CustomerGroup and CustomerSubGroup, and Unitprice goes
        /// to UnitPrice. EanCode, Favourite, Selection and VanstockAvailable keep their previous
        /// values.
        /// </summary>
        public void AssigMaterialMaster(IMaterialMaster mm)
        {
            if(mm == null)
            {
                throw new ArgumentNullException("mm","Failed to create a db entity");
            }

            this.Active = mm.Active;
            this.BoId = mm.BoId;
            this.Consumable = mm.Consumable;
            this.Description = mm.Description;
            this.ExternalId2 = mm.ExternalId2;

            this.Id = mm.Id;
            this.Managed = mm.Managed;
            this.MaterialKey = mm.MaterialKey;
            this.Purchaseable = mm.Purchaseable;
            this.SerialNumberManaged = mm.SerialNumberManaged;
            this.StockOnly = mm.StockOnly;



            this.CustomerMainGroup = mm.MainGroup;
            this.CustomerGroup = mm.Group;
            this.CustomerSubGroup = mm.SubGroup;
            this.Type = mm.Type;
            this.AddInfo1 = mm.AddInfo1;
            this.AddInfo2 = mm.AddInfo2;
            this.AddInfo3 = mm.AddInfo3;
            this.AddInfo4 = mm.AddInfo4;
            this.AddInfo5 = mm.AddInfo5;

            this.AddInfo6 = mm.AddInfo6;
            this.AddInfo7 = mm.AddInfo7;
            this.AddInfo9 = mm.AddInfo9;
            this.AddInfo10 = mm.AddInfo10;
            this.AddInfo13 = mm.AddInfo13;
            this.UnitPrice = mm.Unitprice;
            this.ScrappingAllowed = mm.ScrappingAllowed;
            this.CurrentGroup = mm.CurrentGroup;
            this.ReplacementMatID = mm.ReplacementMatID;
            this.ChildCid = mm.ChildCid;
            // Keeps the source object itself, so data without its own column stays reachable
            // through Value, for example the price read by UnitPriceAsDecimal.
            this.Value = mm;
        }
        public const string TableName = "matmastdb.tbmaterialmaster";
        public const int TableVr = 41;

        int _Id;
        int _childCid;
        int _BoId;
        bool _SerialNumberManaged;
        string _Description;
        string _MaterialKey;
        string _ExternalId2;
        bool _Managed;
        bool _Purchaseable;
        bool _Consumable;
        bool _stockOnly;
        bool _active;
        string _customerMainGroup;
        string _customerGroup;
        string _currentGroup;
        string _customerSubGroup;
        string _addInfo1;
        string _addInfo2;
        string _addInfo3;
        string _addInfo4;
        string _addInfo5;
        string _addInfo6;
        string _addInfo7;
        string _addInfo9;
        string _addInfo10;
        string _addInfo13;
        string _type;
        decimal? _unitPrice;
        int _ScrappingAllowed;
        int? _replacementMatID;
        IMaterialMaster _value;

        [Column("id")]
        public int Id
        {
            get
            {
                return _Id;
            }

            set
            {
                SetProperty(ref _Id, value);
            }
        }
        public int ChildCid
        {
            get
            {
                return _childCid;
            }

            set
            {
                SetProperty(ref _childCid, value);
            }
        }

        public int BoId
        {
            get
            {
                return _BoId;
            }

            set
            {
                SetProperty(ref _BoId, value);
            }
        }

        public bool SerialNumberManaged
        {
            get
            {
                return _SerialNumberManaged;
            }

            set
            {
                SetProperty(ref _SerialNumberManaged, value);
            }
        }

        public string Description
        {
            get
            {
                return _Description;
            }

            set
            {
                SetProperty(ref _Description, value);
            }
        }
        /// <summary>
        /// Declares a named index on this column for lookups by material key.
        /// </summary>
        [Indexed(Name = "MaterialMaster_MaterialKey")]
        public string MaterialKey
        {
            get
            {
                return _MaterialKey;
            }

            set
            {
                SetProperty(ref _MaterialKey, value);
            }
        }

        [Indexed(Name = "MaterialMaster_ExternalId2")]
        public string ExternalId2
        {
            get
            {
                return _ExternalId2;
            }

            set
            {
                SetProperty(ref _ExternalId2, value);
            }
        }

        public bool Managed
        {
            get
            {
                return _Managed;
            }

            set
            {
                SetProperty(ref _Managed, value);
            }
        }

        public bool Purchaseable
        {
            get
            {
                return _Purchaseable;
            }

            set
            {
                SetProperty(ref _Purchaseable, value);
            }
        }

        public bool Consumable
        {
            get
            {
                return _Consumable;
            }

            set
            {
                SetProperty(ref _Consumable, value);
            }
        }

        public bool StockOnly
        {
            get
            {
                return _stockOnly;
            }

            set
            {
                SetProperty(ref _stockOnly, value);
            }
        }

        public bool Active
        {
            get
            {
                return _active;
            }

            set
            {
                SetProperty(ref _active, value);
            }
        }

        public string CustomerMainGroup
        {
            get
            {
                return _customerMainGroup;
            }

            set
            {
                SetProperty(ref _customerMainGroup, value);
            }
        }

        public string CustomerGroup
        {
            get
            {
                return _customerGroup;
            }

            set
            {
                SetProperty(ref _customerGroup, value);
            }
        }

        public string CurrentGroup
        {
            get
            {
                return _currentGroup;
            }

            set
            {
                SetProperty(ref _currentGroup, value);
            }
        }

        public string CustomerSubGroup
        {
            get
            {
                return _customerSubGroup;
            }

            set
            {
                SetProperty(ref _customerSubGroup, value);
            }
        }
        public string AddInfo1
        {
            get
            {
                return _addInfo1;
            }

            set
            {
                SetProperty(ref _addInfo1, value);
            }
        }

        public string AddInfo2
        {
            get
            {
                return _addInfo2;
            }

            set
            {
                SetProperty(ref _addInfo2, value);
            }
        }

        public string AddInfo3
        {
            get
            {
                return _addInfo3;
            }

            set
            {
                SetProperty(ref _addInfo3, value);
            }
        }

        public string AddInfo4
        {
            get
            {
                return _addInfo4;
            }

            set
            {
                SetProperty(ref _addInfo4, value);
            }
        }

        public string AddInfo5
        {
            get
            {
                return _addInfo5;
            }

            set
            {
                SetProperty(ref _addInfo5, value);
            }
        }

        public string AddInfo6
        {
            get
            {
                return _addInfo6;
            }

            set
            {
                SetProperty(ref _addInfo6, value);
            }
        }
        public string AddInfo7

        {
            get
            {
                return _addInfo7;
            }

            set
            {
                SetProperty(ref _addInfo7, value);
            }
        }

     
        public string AddInfo9
        {
            get
            {
                return _addInfo9;
            }

            set
            {
                SetProperty(ref _addInfo9, value);
            }
        }

        public string AddInfo10
        {
            get
            {
                return _addInfo10;
            }

            set
            {
                SetProperty(ref _addInfo10, value);
            }
        }

        public string AddInfo13
        {
            get
            {
                return _addInfo13;
            }

            set
            {
                SetProperty(ref _addInfo13, value);
            }
        }
        public string Type
        {
            get
            {
                return _type;
            }

            set
            {
                SetProperty(ref _type, value);
            }
        }

        public decimal? UnitPrice
        {
            get
            {
                return _unitPrice;
            }

            set
            {
                SetProperty(ref _unitPrice, value);
            }
        }

        public int ScrappingAllowed
        {
            get
            {
                return _ScrappingAllowed;
            }

            set
            {
                SetProperty(ref _ScrappingAllowed, value);
            }
        }

        public int? ReplacementMatID
        {
            get
            {
                return _replacementMatID;
            }

            set
            {
                SetProperty(ref _replacementMatID, value);
            }
        }

        /// <summary>
        /// Holds the full IMaterialMaster passed to AssigMaterialMaster. It is marked for
        /// serialized storage in one column rather than mapped field by field.
        /// </summary>
        [ClobSerialized]
        public IMaterialMaster Value
        {
            get
            {
                return _value;
            }

            set
            {
                SetProperty(ref _value, value);
            }
        }

        [Transient]
        public bool VanstockAvailable { get; set; }

        /// <summary>
        /// Static and shared by all instances, so changing it alters ExtendedMaterialKey for every
        /// material at once.
        /// </summary>
        public static String NotPurchaseableMaterialPrefix = "";
        /// <summary>
        /// Adds the prefix only for non-purchaseable materials. Example: with the prefix set to N
        /// and MaterialKey 4711, a non-purchaseable material shows N4711 and a purchaseable one
        /// shows 4711. A null MaterialKey on a non-purchaseable material yields just the prefix.
        /// </summary>
        [Transient]
        public string ExtendedMaterialKey
        {
            get
            {
                string res = this.MaterialKey;
                if (Purchaseable == false)
                    return NotPurchaseableMaterialPrefix + res;
                return res;
            }
        }

        /// <summary>
        /// Reads the price from the stored Value object, not from the UnitPrice column, and returns
        /// 0 when Value is null. Right after AssigMaterialMaster the two agree, but a later change
        /// to UnitPrice alone is not reflected here.
        /// </summary>
        [Transient]
        public decimal? UnitPriceAsDecimal
        {
            get
            {
                if (Value != null) return Value.Unitprice;
                else return new decimal();
            }
        }

        /// <summary>
        /// Favorites do not go to the server
        /// </summary>
        bool _Favourite;
        [Transient]
        public bool Favourite
        {
            get
            {
                return _Favourite;
            }

            // Setting the favourite flag also sets Selection to the same value, so Added and
            // Removed both become false until Selection is changed on its own.
            set
            {
                SetProperty(ref _Favourite, value);
                Selection = value;
            }
        }

        bool _Selection;
        [Transient]
        public bool Selection
        {
            get
            {
                return _Selection;
            }

            set
            {
                SetProperty(ref _Selection, value);
            }
        }

        /// <summary>
        /// True when a favourite has been deselected. Example: setting Favourite to true and then
        /// Selection to false gives Removed true and Added false.
        /// </summary>
        [Transient]
        public bool Removed { get { return !this._Selection && this.Favourite; } }

        /// <summary>
        /// True when a material that is not a favourite has been selected, for example Favourite
        /// false followed by Selection true.
        /// </summary>
        [Transient]
        public bool Added { get { return _Selection && !this.Favourite; } }

        string _EanCode;
        /// <summary>
        /// A column that AssigMaterialMaster never fills, so it keeps whatever value was set
        /// separately.
        /// </summary>
        public string EanCode
        {
            get
            {
                return _EanCode;
            }

            set
            {
                SetProperty(ref _EanCode, value);
            }
        }
    }
}
