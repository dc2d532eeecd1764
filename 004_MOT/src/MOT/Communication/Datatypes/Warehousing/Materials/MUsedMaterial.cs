/*
 * MUsedMaterial records one use of material against a task: quantity, where the material came
 * from, batch or serial data, category and billing fields. It also holds an optional
 * MUsedMaterialInfo with price and check details. It holds no logic of its own. Every property
 * stores its value through BindableBase.SetProperty, and getJavaEntityClassName supplies the
 * entity name used when the object is serialized for the Java side. MaterialMasterId is the key
 * that MUsedMaterialInfo's constructor uses to look up the unit price.
 */
using EvviRel.AppBase.Xml;
using System;
using EvviRel.AppBase.Model;
using MOT.Storage.OM;

namespace MOT.Communication.Datatypes.Warehousing.Materials
{
    public class MUsedMaterial : BindableBase, IBean
    {
        private String _BatchNumber;
        private String _BillingCode;
        /// <summary>
        /// The nullable ids (bin location, storage location, ownership, split value) can be left
        /// unset, while the material master id, quantity, consumption code and task id always carry
        /// an int, 0 by default.
        /// </summary>
        private int? _BinLocationId;
        private String _BinLocationKey;
        private String _Cat1;
        private String _Cat2;
        private String _Cat3;
        private String _Cat4;
        private int _ConsumptionCode;
        private String _Container;
        private String _LocationName;
        private int _MaterialMasterId;
        private int? _Ownership;
        private int _Quantity;
        private bool _ReadOnly;
        private String _Remark;
        private bool _Replenishment;
        private String _SerialNumber;
        private int? _SplitValue;
        /// <summary>
        /// Held as an interface reference and stored as given, with no copy made.
        /// </summary>
        private IStockType _StockType;
        private int? _StorageLocationId;
        private int _TaskId;
        private MUsedMaterialInfo _UsedMaterialInfo;

        /// <summary>
        /// Virtual, so a subclass can report a different entity name.
        /// </summary>
        public virtual String getJavaEntityClassName()
        {
			return "ch.evvirel.mlogistics.monomot.comm.datatypes.warehousing.materials.MUsedMaterial";
        }

        public string BatchNumber { get { return _BatchNumber; } set { SetProperty(ref _BatchNumber, value); } }
        public string BillingCode { get { return _BillingCode; } set { SetProperty(ref _BillingCode, value); } }
        public int? BinLocationId { get { return _BinLocationId; } set { SetProperty(ref _BinLocationId, value); } }
        public string BinLocationKey { get { return _BinLocationKey; } set { SetProperty(ref _BinLocationKey, value); } }
        public string Cat1 { get { return _Cat1; } set { SetProperty(ref _Cat1, value); } }
        public string Cat2 { get { return _Cat2; } set { SetProperty(ref _Cat2, value); } }
        public string Cat3 { get { return _Cat3; } set { SetProperty(ref _Cat3, value); } }
        public string Cat4 { get { return _Cat4; } set { SetProperty(ref _Cat4, value); } }
        public int ConsumptionCode { get { return _ConsumptionCode; } set { SetProperty(ref _ConsumptionCode, value); } }
        public string Container { get { return _Container; } set { SetProperty(ref _Container, value); } }
        public string LocationName { get { return _LocationName; } set { SetProperty(ref _LocationName, value); } }
        /// <summary>
        /// Used by the MUsedMaterialInfo(MUsedMaterial) constructor to find the material master
        /// entry whose unit price becomes FinalPrice.
        /// </summary>
        public int MaterialMasterId { get { return _MaterialMasterId; } set { SetProperty(ref _MaterialMasterId, value); } }
        public int? Ownership { get { return _Ownership; } set { SetProperty(ref _Ownership, value); } }
        public int Quantity { get { return _Quantity; } set { SetProperty(ref _Quantity, value); } }
        public bool ReadOnly { get { return _ReadOnly; } set { SetProperty(ref _ReadOnly, value); } }
        public string Remark { get { return _Remark; } set { SetProperty(ref _Remark, value); } }
        public bool Replenishment { get { return _Replenishment; } set { SetProperty(ref _Replenishment, value); } }
        public string SerialNumber { get { return _SerialNumber; } set { SetProperty(ref _SerialNumber, value); } }
        public int? SplitValue { get { return _SplitValue; } set { SetProperty(ref _SplitValue, value); } }
        public IStockType StockType { get { return _StockType; } set { SetProperty(ref _StockType, value); } }
        public int? StorageLocationId { get { return _StorageLocationId; } set { SetProperty(ref _StorageLocationId, value); } }
        public int TaskId { get { return _TaskId; } set { SetProperty(ref _TaskId, value); } }
        /// <summary>
        /// Starts as null, and nothing in this class creates it. Callers attach it, for example
        /// with new MUsedMaterialInfo(this).
        /// </summary>
        public MUsedMaterialInfo UsedMaterialInfo { get { return _UsedMaterialInfo; } set { SetProperty(ref _UsedMaterialInfo, value); } }
    }
}
