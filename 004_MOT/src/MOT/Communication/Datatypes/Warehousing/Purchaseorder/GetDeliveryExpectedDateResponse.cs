using System;
using System.Collections.Generic;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Warehousing.Purchaseorder
{
    /// <summary>
    /// The date at which purchase orders placed now are expected to be delivered.
    /// </summary>
    public class GetDeliveryExpectedDateResponse : BindableBase, IBean
    {
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.warehousing.purchaseorder.GetDeliveryExpectedDateResponse";
        }

        private DateTime? _Value;

        public DateTime? Value
        {
            get => _Value;
            set => SetProperty(ref _Value, value);
        }
    }
}
