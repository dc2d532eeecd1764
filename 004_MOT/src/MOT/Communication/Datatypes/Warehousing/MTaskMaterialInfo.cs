/*
 * Extends MCustomData with three delivery fields, a nullable date plus instruction and timing-code
 * strings. It overrides the base getJavaEntityClassName to report its own Java-style class name.
 */
using System;

namespace MOT.Communication.Datatypes.Warehousing
{
    public class MTaskMaterialInfo : MCustomData
    {

        public override string getJavaEntityClassName(){
	        return "ch.evvirel.mlogistics.monomot.comm.datatypes.warehousing.MTaskMaterialInfo";
        }
        /// <summary>
        /// Nullable, so null stands for no delivery date rather than a default DateTime.
        /// </summary>
        private DateTime? _DeliveryDate;
        private string _DeliveryInstruction;
        private string _DeliveryTimingCode;

        public DateTime? DeliveryDate
        {
            get { return _DeliveryDate; }
            set { SetProperty(ref _DeliveryDate, value); }
        }

        public string DeliveryInstruction
        {
            get { return _DeliveryInstruction; }
            set { SetProperty(ref _DeliveryInstruction, value); }
        }
        
        public string DeliveryTimingCode
        {
            get { return _DeliveryTimingCode; }
            set { SetProperty(ref _DeliveryTimingCode, value); }
        }

    }
}
