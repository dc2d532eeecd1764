/*
 * Represents a material master record as a bean whose properties each write through SetProperty.
 * It implements IMaterialMaster, so any other implementation can be copied into a new instance by
 * reflection over that interface. ExtendedMaterialKey is computed on every read from the static
 * prefix, MaterialKey and Purchaseable: with prefix "X-" and key "4711", a purchaseable material
 * gives "4711" and any other gives "X-4711". If MaterialKey is null, the purchaseable case yields
 * null and the other yields only the prefix. Because the prefix is shared by all instances,
 * changing it changes every record's key at once.
 */
using System;
using System.Collections.Generic;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using EvviRel.AppBase.Db;

namespace MOT.Communication.Datatypes.Warehousing.Materials
{
    /// <summary>
    /// A material master record as the server sends it.
    /// </summary>
    public class MMaterialMaster : BindableBase, IBean, IMaterialMaster
    {
        /// <summary>
        /// Leaves every property at its default: null strings, false flags, 0 numbers and null
        /// nullable values.
        /// </summary>
        public MMaterialMaster()
        {
        }

        /// <summary>
        /// Copies every settable IMaterialMaster property of mm (a local row or another record).
        /// </summary>
        public MMaterialMaster(IMaterialMaster mm)
        {
            // GetProperties on an interface type lists only the members that interface declares
            // itself, not those of interfaces it inherits, so inherited members are not copied.
            // Properties that IMaterialMaster lacks also keep their defaults. The listing order is
            // unspecified, so no setter may depend on another having run first. A null mm throws
            // from GetValue, and each SetValue runs this class's setter and so SetProperty.
            foreach (var p in typeof(IMaterialMaster).GetProperties())
                if (p.CanWrite)
                    p.SetValue(this, p.GetValue(mm));
        }

        /// <summary>
        /// Virtual, so a subclass can report its own dotted class name instead of this fixed one.
        /// </summary>
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.warehousing.materials.MMaterialMaster";
        }

        /// <summary>
        /// Put in front of the key of materials that can't be purchased (the parameter
        /// NOT_PURCHASEABLE_MAT_PREFIX).
        /// </summary>
        public static string NotPurchaseableMaterialPrefix = "";

        /// <summary>
        /// The material key, with the prefix of non-purchaseable materials in front when the
        /// material can't be purchased.
        /// </summary>
        [Transient]
        public string ExtendedMaterialKey =>
            Purchaseable ? MaterialKey : NotPurchaseableMaterialPrefix + MaterialKey;

        /// <summary>
        /// VanstockAvailable is a plain bool, while CentralWhAvailable and LocalWhAvailable below
        /// are nullable, so only those two can express an unknown state.
        /// </summary>
        private bool _VanstockAvailable;

        public bool VanstockAvailable
        {
            get => _VanstockAvailable;
            set => SetProperty(ref _VanstockAvailable, value);
        }

        private bool _ActivateWhenNoStock;

        public bool ActivateWhenNoStock
        {
            get => _ActivateWhenNoStock;
            set => SetProperty(ref _ActivateWhenNoStock, value);
        }

        private int _ChildCid;

        public int ChildCid
        {
            get => _ChildCid;
            set => SetProperty(ref _ChildCid, value);
        }

        /// <summary>
        /// False by default, so an instance built without copying or setting it reads as inactive.
        /// </summary>
        private bool _Active;

        public bool Active
        {
            get => _Active;
            set => SetProperty(ref _Active, value);
        }

        /// <summary>
        /// The AddInfo properties run from 1 to 7, then 9, 10 and 13; no other numbers exist.
        /// </summary>
        private string _AddInfo1;

        public string AddInfo1
        {
            get => _AddInfo1;
            set => SetProperty(ref _AddInfo1, value);
        }

        private string _AddInfo2;

        public string AddInfo2
        {
            get => _AddInfo2;
            set => SetProperty(ref _AddInfo2, value);
        }

        private string _AddInfo3;

        public string AddInfo3
        {
            get => _AddInfo3;
            set => SetProperty(ref _AddInfo3, value);
        }

        private string _AddInfo4;

        public string AddInfo4
        {
            get => _AddInfo4;
            set => SetProperty(ref _AddInfo4, value);
        }

        private string _AddInfo5;

        public string AddInfo5
        {
            get => _AddInfo5;
            set => SetProperty(ref _AddInfo5, value);
        }

        private string _AddInfo6;

        public string AddInfo6
        {
            get => _AddInfo6;
            set => SetProperty(ref _AddInfo6, value);
        }

        private string _AddInfo7;

        public string AddInfo7
        {
            get => _AddInfo7;
            set => SetProperty(ref _AddInfo7, value);
        }

        private string _AddInfo9;

        public string AddInfo9
        {
            get => _AddInfo9;
            set => SetProperty(ref _AddInfo9, value);
        }

        private string _AddInfo10;

        public string AddInfo10
        {
            get => _AddInfo10;
            set => SetProperty(ref _AddInfo10, value);
        }

        private string _AddInfo13;

        public string AddInfo13
        {
            get => _AddInfo13;
            set => SetProperty(ref _AddInfo13, value);
        }

        private string _AdditionalDescription;

        public string AdditionalDescription
        {
            get => _AdditionalDescription;
            set => SetProperty(ref _AdditionalDescription, value);
        }

        private bool _BackflowTracing;

        public bool BackflowTracing
        {
            get => _BackflowTracing;
            set => SetProperty(ref _BackflowTracing, value);
        }

        private bool _BatchNrManaged;

        public bool BatchNrManaged
        {
            get => _BatchNrManaged;
            set => SetProperty(ref _BatchNrManaged, value);
        }

        private int _BoId;

        public int BoId
        {
            get => _BoId;
            set => SetProperty(ref _BoId, value);
        }

        /// <summary>
        /// Null, true and false are three distinct states here; a test with == true treats null the
        /// same as false.
        /// </summary>
        private bool? _CentralWhAvailable;

        public bool? CentralWhAvailable
        {
            get => _CentralWhAvailable;
            set => SetProperty(ref _CentralWhAvailable, value);
        }

        private bool _Consumable;

        public bool Consumable
        {
            get => _Consumable;
            set => SetProperty(ref _Consumable, value);
        }

        private bool _CreditCustomerNotice;

        public bool CreditCustomerNotice
        {
            get => _CreditCustomerNotice;
            set => SetProperty(ref _CreditCustomerNotice, value);
        }

        private bool _CustomerInventoryRelevant;

        public bool CustomerInventoryRelevant
        {
            get => _CustomerInventoryRelevant;
            set => SetProperty(ref _CustomerInventoryRelevant, value);
        }

        private bool _CustomerSellingAllowed;

        public bool CustomerSellingAllowed
        {
            get => _CustomerSellingAllowed;
            set => SetProperty(ref _CustomerSellingAllowed, value);
        }

        /// <summary>
        /// May be null; AdditionalDescription is a separate field and is never merged into it here.
        /// </summary>
        private string _Description;

        public string Description
        {
            get => _Description;
            set => SetProperty(ref _Description, value);
        }

        private bool _ErrorDesc;

        public bool ErrorDesc
        {
            get => _ErrorDesc;
            set => SetProperty(ref _ErrorDesc, value);
        }

        /// <summary>
        /// Stored as sent; it is not computed from any date here.
        /// </summary>
        private bool _Expired;

        public bool Expired
        {
            get => _Expired;
            set => SetProperty(ref _Expired, value);
        }

        private string _ExternalId2;

        public string ExternalId2
        {
            get => _ExternalId2;
            set => SetProperty(ref _ExternalId2, value);
        }

        private bool _FinancialTrack;

        public bool FinancialTrack
        {
            get => _FinancialTrack;
            set => SetProperty(ref _FinancialTrack, value);
        }

        private string _FwNumber;

        public string FwNumber
        {
            get => _FwNumber;
            set => SetProperty(ref _FwNumber, value);
        }

        private string _Group;

        public string Group
        {
            get => _Group;
            set => SetProperty(ref _Group, value);
        }

        /// <summary>
        /// An int id, zero until set; the copying constructor takes it over like any other settable
        /// interface property.
        /// </summary>
        private int _Id;

        public int Id
        {
            get => _Id;
            set => SetProperty(ref _Id, value);
        }

        private bool? _LocalWhAvailable;

        public bool? LocalWhAvailable
        {
            get => _LocalWhAvailable;
            set => SetProperty(ref _LocalWhAvailable, value);
        }

        private int _LogisticsProvider;

        public int LogisticsProvider
        {
            get => _LogisticsProvider;
            set => SetProperty(ref _LogisticsProvider, value);
        }

        /// <summary>
        /// An int, not a bool, so more than two values can be stored; nothing here restricts the
        /// range.
        /// </summary>
        private int _MacAddressRequired;

        public int MacAddressRequired
        {
            get => _MacAddressRequired;
            set => SetProperty(ref _MacAddressRequired, value);
        }

        private string _MainGroup;

        public string MainGroup
        {
            get => _MainGroup;
            set => SetProperty(ref _MainGroup, value);
        }

        private bool _Managed;

        public bool Managed
        {
            get => _Managed;
            set => SetProperty(ref _Managed, value);
        }

        /// <summary>
        /// Stored without any prefix; the prefixed form is produced only on read, by
        /// ExtendedMaterialKey.
        /// </summary>
        private string _MaterialKey;

        public string MaterialKey
        {
            get => _MaterialKey;
            set => SetProperty(ref _MaterialKey, value);
        }

        /// <summary>
        /// A free string next to Unitprice; the class does not tie the currency to the price or
        /// check it.
        /// </summary>
        private string _PriceCurrency;

        public string PriceCurrency
        {
            get => _PriceCurrency;
            set => SetProperty(ref _PriceCurrency, value);
        }

        /// <summary>
        /// Decides whether ExtendedMaterialKey adds the non-purchaseable prefix, so changing it
        /// changes the next read of that key.
        /// </summary>
        private bool _Purchaseable;

        public bool Purchaseable
        {
            get => _Purchaseable;
            set => SetProperty(ref _Purchaseable, value);
        }

        /// <summary>
        /// Null means no replacement material is named; a value is an id that is not checked here
        /// against the Id of any record.
        /// </summary>
        private int? _ReplacementMatID;

        public int? ReplacementMatID
        {
            get => _ReplacementMatID;
            set => SetProperty(ref _ReplacementMatID, value);
        }

        /// <summary>
        /// Another int switch, like MacAddressRequired, rather than a bool.
        /// </summary>
        private int _ScrappingAllowed;

        public int ScrappingAllowed
        {
            get => _ScrappingAllowed;
            set => SetProperty(ref _ScrappingAllowed, value);
        }

        /// <summary>
        /// Each of the managed flags (serial, batch, split value, tag) is set on its own; this
        /// class does not stop several of them from being true at once.
        /// </summary>
        private bool _SerialNumberManaged;

        public bool SerialNumberManaged
        {
            get => _SerialNumberManaged;
            set => SetProperty(ref _SerialNumberManaged, value);
        }

        private bool _SplitValueManaged;

        public bool SplitValueManaged
        {
            get => _SplitValueManaged;
            set => SetProperty(ref _SplitValueManaged, value);
        }

        private bool _StockOnly;

        public bool StockOnly
        {
            get => _StockOnly;
            set => SetProperty(ref _StockOnly, value);
        }

        private string _SubGroup;

        public string SubGroup
        {
            get => _SubGroup;
            set => SetProperty(ref _SubGroup, value);
        }

        /// <summary>
        /// Substituted and ReplacementMatID are independent here: setting one does not change the
        /// other.
        /// </summary>
        private bool _Substituted;

        public bool Substituted
        {
            get => _Substituted;
            set => SetProperty(ref _Substituted, value);
        }

        private bool _TagNumberManaged;

        public bool TagNumberManaged
        {
            get => _TagNumberManaged;
            set => SetProperty(ref _TagNumberManaged, value);
        }

        private string _Type;

        public string Type
        {
            get => _Type;
            set => SetProperty(ref _Type, value);
        }

        private string _UnitOfMeasure;

        public string UnitOfMeasure
        {
            get => _UnitOfMeasure;
            set => SetProperty(ref _UnitOfMeasure, value);
        }

        /// <summary>
        /// Kept apart from UnitOfMeasure; this class does not keep the id and the name in step, so
        /// a copy or update must set both.
        /// </summary>
        private int _UnitOfMeasureId;

        public int UnitOfMeasureId
        {
            get => _UnitOfMeasureId;
            set => SetProperty(ref _UnitOfMeasureId, value);
        }

        /// <summary>
        /// Null means no price; 0 is a real price of zero.
        /// </summary>
        private decimal? _Unitprice;

        public decimal? Unitprice
        {
            get => _Unitprice;
            set => SetProperty(ref _Unitprice, value);
        }

        /// <summary>
        /// A string held alongside the decimal Unitprice; nothing here parses it or keeps the two
        /// in step.
        /// </summary>
        private string _Unitprice2;

        public string Unitprice2
        {
            get => _Unitprice2;
            set => SetProperty(ref _Unitprice2, value);
        }

        private bool _WarrantyTracking;

        public bool WarrantyTracking
        {
            get => _WarrantyTracking;
            set => SetProperty(ref _WarrantyTracking, value);
        }

        private bool _Unspecific;

        public bool Unspecific
        {
            get => _Unspecific;
            set => SetProperty(ref _Unspecific, value);
        }

        /// <summary>
        /// Separate from MainGroup, Group and SubGroup, and not derived from them here.
        /// </summary>
        private string _CurrentGroup;

        public string CurrentGroup
        {
            get => _CurrentGroup;
            set => SetProperty(ref _CurrentGroup, value);
        }
    }
}
