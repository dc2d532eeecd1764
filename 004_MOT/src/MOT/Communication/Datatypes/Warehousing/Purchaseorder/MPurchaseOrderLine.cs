/*
 * Describes one purchase order line as a bindable bean. It holds the line's ids, the ordered
 * material master both as an id and as an MMaterialMaster object, the quantity, and the serial,
 * tag and batch numbers plus an optional split value. Every stored property writes through
 * SetProperty. The only computed member is MaterialMaster, which wraps MMaterialMaster for the
 * screens.
 */
using System;
using System.Collections.Generic;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using EvviRel.AppBase.Db;
using MOT.Communication.Datatypes.Warehousing.Materials;
using MOT.Storage.OM;

namespace MOT.Communication.Datatypes.Warehousing.Purchaseorder
{
    /// <summary>
    /// A line of a purchase order: the material ordered and its identification.
    /// </summary>
    public class MPurchaseOrderLine : BindableBase, IBean
    {
        /// <summary>
        /// Constant dotted class name, the same for every line; virtual, so a subclass may replace
        /// it.
        /// </summary>
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.warehousing.purchaseorder.MPurchaseOrderLine";
        }

        private int _Id;

        public int Id
        {
            get => _Id;
            set => SetProperty(ref _Id, value);
        }

        private int _LineNr;

        public int LineNr
        {
            get => _LineNr;
            set => SetProperty(ref _LineNr, value);
        }

        private int _MaterialMasterId;

        public int MaterialMasterId
        {
            get => _MaterialMasterId;
            set => SetProperty(ref _MaterialMasterId, value);
        }

        /// <summary>
        /// Set independently of MaterialMasterId; neither setter updates the other, so keeping the
        /// two in step is left to whoever fills the line. MaterialMaster reads this field on every
        /// access and builds a new object each time, or answers null while it is null.
        /// </summary>
        private MMaterialMaster _MMaterialMaster;

        public MMaterialMaster MMaterialMaster
        {
            get => _MMaterialMaster;
            set => SetProperty(ref _MMaterialMaster, value);
        }

        /// <summary>
        /// The material master for the screens, built from MMaterialMaster.
        /// </summary>
        [Transient]
        public MaterialMaster MaterialMaster => MMaterialMaster == null ? null : new MaterialMaster(MMaterialMaster);

        private int _Quantity;

        public int Quantity
        {
            get => _Quantity;
            set => SetProperty(ref _Quantity, value);
        }

        private string _SerialNr;

        public string SerialNr
        {
            get => _SerialNr;
            set => SetProperty(ref _SerialNr, value);
        }

        /// <summary>
        /// The only nullable number here. Null means no split value was given, which is distinct
        /// from 0; both are sent as they stand.
        /// </summary>
        private int? _SplitValue;

        public int? SplitValue
        {
            get => _SplitValue;
            set => SetProperty(ref _SplitValue, value);
        }

        private string _TagNr;

        public string TagNr
        {
            get => _TagNr;
            set => SetProperty(ref _TagNr, value);
        }

        private string _BatchNr;

        public string BatchNr
        {
            get => _BatchNr;
            set => SetProperty(ref _BatchNr, value);
        }
    }
}
