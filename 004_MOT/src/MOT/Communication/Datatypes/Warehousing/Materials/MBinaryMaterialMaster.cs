/*
 * Holds a material master in a flattened form: a fixed set of columns that repeat, with the same
 * names and types, properties of MMaterialMaster, plus the record as bytes in SerializedValue. The
 * class does not implement IMaterialMaster, so the copying constructor of MMaterialMaster cannot
 * take it directly. The columns can be read without touching the bytes, and every property writes
 * through SetProperty of the base class.
 */
using System;
using System.Collections.Generic;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Warehousing.Materials
{
    /// <summary>
    /// The compact form of a material master in the server's binary material file: the columns that
    /// the local table keeps, and the whole record serialized in SerializedValue.
    /// </summary>
    public class MBinaryMaterialMaster : BindableBase, IBean
    {
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.warehousing.materials.MBinaryMaterialMaster";
        }

        /// <summary>
        /// An int here as in MMaterialMaster, so ids pass between the two types without conversion.
        /// </summary>
        private int _Id;

        public int Id
        {
            get => _Id;
            set => SetProperty(ref _Id, value);
        }

        private int _BoId;

        public int BoId
        {
            get => _BoId;
            set => SetProperty(ref _BoId, value);
        }

        /// <summary>
        /// The flags are plain bools, so a record that never set one reads as false rather than
        /// unknown. MMaterialMaster keeps its warehouse-availability flags nullable, but those
        /// flags have no column here.
        /// </summary>
        private bool _SerialNumberManaged;

        public bool SerialNumberManaged
        {
            get => _SerialNumberManaged;
            set => SetProperty(ref _SerialNumberManaged, value);
        }

        private string _Description;

        public string Description
        {
            get => _Description;
            set => SetProperty(ref _Description, value);
        }

        /// <summary>
        /// The key without any prefix; MMaterialMaster derives ExtendedMaterialKey from this value
        /// and Purchaseable, so both are needed to rebuild it.
        /// </summary>
        private string _MaterialKey;

        public string MaterialKey
        {
            get => _MaterialKey;
            set => SetProperty(ref _MaterialKey, value);
        }

        private string _ExternalId2;

        public string ExternalId2
        {
            get => _ExternalId2;
            set => SetProperty(ref _ExternalId2, value);
        }

        /// <summary>
        /// Nullable: null means no price was given, which is not the same as a price of 0.
        /// </summary>
        private decimal? _Unitprice;

        public decimal? Unitprice
        {
            get => _Unitprice;
            set => SetProperty(ref _Unitprice, value);
        }

        /// <summary>
        /// Only the unit name is kept; MMaterialMaster also carries UnitOfMeasureId, which this
        /// form lacks.
        /// </summary>
        private string _UnitOfMeasure;

        public string UnitOfMeasure
        {
            get => _UnitOfMeasure;
            set => SetProperty(ref _UnitOfMeasure, value);
        }

        private bool _Managed;

        public bool Managed
        {
            get => _Managed;
            set => SetProperty(ref _Managed, value);
        }

        private bool _Purchaseable;

        public bool Purchaseable
        {
            get => _Purchaseable;
            set => SetProperty(ref _Purchaseable, value);
        }

        private bool _Consumable;

        public bool Consumable
        {
            get => _Consumable;
            set => SetProperty(ref _Consumable, value);
        }

        private bool _StockOnly;

        public bool StockOnly
        {
            get => _StockOnly;
            set => SetProperty(ref _StockOnly, value);
        }

        /// <summary>
        /// Type and the group levels MainGroup, Group, SubGroup and CurrentGroup are plain strings,
        /// stored as given with no check or trimming.
        /// </summary>
        private string _Type;

        public string Type
        {
            get => _Type;
            set => SetProperty(ref _Type, value);
        }

        private string _MainGroup;

        public string MainGroup
        {
            get => _MainGroup;
            set => SetProperty(ref _MainGroup, value);
        }

        private string _Group;

        public string Group
        {
            get => _Group;
            set => SetProperty(ref _Group, value);
        }

        private string _SubGroup;

        public string SubGroup
        {
            get => _SubGroup;
            set => SetProperty(ref _SubGroup, value);
        }

        private string _CurrentGroup;

        public string CurrentGroup
        {
            get => _CurrentGroup;
            set => SetProperty(ref _CurrentGroup, value);
        }

        /// <summary>
        /// Replacing the array goes through SetProperty, but writing into the existing array in
        /// place does not, so the setter never sees a change made that way.
        /// </summary>
        private byte[] _SerializedValue;

        public byte[] SerializedValue
        {
            get => _SerializedValue;
            set => SetProperty(ref _SerializedValue, value);
        }

        /// <summary>
        /// Only AddInfo1 to AddInfo4 exist here; the other AddInfo fields of MMaterialMaster have
        /// no column of their own.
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

        /// <summary>
        /// A plain bool, false by default, so a record whose Active was never set reads as
        /// inactive.
        /// </summary>
        private bool _Active;

        public bool Active
        {
            get => _Active;
            set => SetProperty(ref _Active, value);
        }
    }
}
