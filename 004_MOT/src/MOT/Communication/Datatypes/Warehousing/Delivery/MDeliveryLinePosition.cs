/*
 * Pairs a bin location id with a quantity. MDeliveryLine keeps a collection of these, and its
 * TotalReceivedQuantity adds their Quantity values to ReceivedQuantity.
 */
using MOT.Communication.Datatypes.Warehousing.Materials;
using EvviRel.AppBase.Model;
using System;
using EvviRel.AppBase.Xml;


namespace MOT.Communication.Datatypes.Warehousing.Delivery
{
    public class MDeliveryLinePosition : BindableBase , IBean 
    {
        private Int32 _BinLocationId;
        private Int32 _Quantity;


        public virtual string getJavaEntityClassName() {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.warehousing.delivery.MDeliveryLinePosition";
        }
    
        public Int32 BinLocationId
        {
            get { return _BinLocationId; }
            set { SetProperty(ref _BinLocationId, value, nameof(BinLocationId)); }
        }

    
        /// <summary>
        /// Quantity is not validated here, so a negative value is accepted and would lower the
        /// line's total.
        /// </summary>
        public Int32 Quantity
        {
            get { return _Quantity; }
            set { SetProperty(ref _Quantity, value, nameof(Quantity)); }
        }

    }
}
