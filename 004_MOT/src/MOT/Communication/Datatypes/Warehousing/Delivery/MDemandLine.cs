/*
 * Represents one demand line: a material id and reference, a position, ordered and delivered
 * quantities, a serial number, remarks, an expected date and extra text fields. The copy
 * constructor takes any IMaterialDemandLine, and MDemand uses it to wrap each line of a source
 * demand. Apart from DeliveryBlocked, the setters forward to SetProperty by name.
 */
using EvviRel.AppBase.Model;
using MOT.Communication.Datatypes.Warehousing.Materials;
using System;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Warehousing.Delivery
{
    public class MDemandLine : BindableBase , IBean , IMaterialDemandLine
    {
        private String _AddInfo1;
        private Int32 _DeliveredQuantity;

        /// <summary>
        /// DeliveryBlocked is an auto-property, so unlike the other members its assignment does not
        /// go through SetProperty and no property name is passed.
        /// </summary>
        public bool DeliveryBlocked { get; set; }

        private Nullable<DateTime> _Expected;
        private String _FixedPlaceLayout;
        private Int32 _Id;
        private IMaterialMaster _MaterialMaster;
        private Int32 _MaterialMasterId;
        private MMaterialPosition _Position;
        private Int32 _Quantity;
        private String _Remarks;
        private String _SerialNumber;
                      

        public MDemandLine()
        {
        }

        /// <summary>
        /// Copies six values: Id, DeliveredQuantity, MaterialMasterId, Quantity, SerialNumber and
        /// Remarks. DeliveryBlocked, AddInfo1, Expected, FixedPlaceLayout, MaterialMaster and
        /// Position keep their defaults, and a null argument leaves every member at its default.
        /// </summary>
        public MDemandLine(IMaterialDemandLine l)
        {
            if (l == null) {
                return;
            }
            Id = l.Id;
            DeliveredQuantity = l.DeliveredQuantity;
            MaterialMasterId = l.MaterialMasterId;
            Quantity = l.Quantity;
            SerialNumber = l.SerialNumber;
            Remarks = l.Remarks;
        }

        public virtual string getJavaEntityClassName() {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.warehousing.delivery.MDemandLine";
        }

    
        public String AddInfo1
        {
            get { return _AddInfo1; }
            set { SetProperty(ref _AddInfo1, value, nameof(AddInfo1)); }
        }

    
        /// <summary>
        /// DeliveredQuantity and Quantity are independent; nothing here keeps DeliveredQuantity at
        /// or below Quantity, so 12 delivered against 10 is accepted.
        /// </summary>
        public Int32 DeliveredQuantity
        {
            get { return _DeliveredQuantity; }
            set { SetProperty(ref _DeliveredQuantity, value, nameof(DeliveredQuantity)); }
        }

    
        public Nullable<DateTime> Expected
        {
            get { return _Expected; }
            set { SetProperty(ref _Expected, value, nameof(Expected)); }
        }

    
        public String FixedPlaceLayout
        {
            get { return _FixedPlaceLayout; }
            set { SetProperty(ref _FixedPlaceLayout, value, nameof(FixedPlaceLayout)); }
        }

    
        public Int32 Id
        {
            get { return _Id; }
            set { SetProperty(ref _Id, value, nameof(Id)); }
        }

    
        /// <summary>
        /// As in MDeliveryLine, the MaterialMaster object and MaterialMasterId are stored
        /// separately, and the copy constructor sets only the id.
        /// </summary>
        public IMaterialMaster MaterialMaster
        {
            get { return _MaterialMaster; }
            set { SetProperty(ref _MaterialMaster, value, nameof(MaterialMaster)); }
        }

    
        public Int32 MaterialMasterId
        {
            get { return _MaterialMasterId; }
            set { SetProperty(ref _MaterialMasterId, value, nameof(MaterialMasterId)); }
        }

    
        public MMaterialPosition Position
        {
            get { return _Position; }
            set { SetProperty(ref _Position, value, nameof(Position)); }
        }

    
        public Int32 Quantity
        {
            get { return _Quantity; }
            set { SetProperty(ref _Quantity, value, nameof(Quantity)); }
        }

    
        public String Remarks
        {
            get { return _Remarks; }
            set { SetProperty(ref _Remarks, value, nameof(Remarks)); }
        }

    
        public String SerialNumber
        {
            get { return _SerialNumber; }
            set { SetProperty(ref _SerialNumber, value, nameof(SerialNumber)); }
        }

    }
}
