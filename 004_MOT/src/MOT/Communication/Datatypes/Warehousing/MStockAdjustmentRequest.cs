/*
 * Bean describing one stock adjustment: a quantity of one material master id at one storage
 * location, moving from a source to a destination, each given by serial number and stock type,
 * plus a reason code and free reason text. Every setter goes through BindableBase.SetProperty, and
 * no value is checked or defaulted here.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Warehousing
{
    public class MStockAdjustmentRequest : BindableBase, IBean{

        public virtual string getJavaEntityClassName(){
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.warehousing.MStockAdjustmentRequest";
        }
        private string _DestinationSerialNumber;
        /// <summary>
        /// Typed as the IStockType interface, so any implementation fits here; MStockType.CopyFrom
        /// can turn one into a concrete MStockType.
        /// </summary>
        private IStockType _DestinationStockType;
        private int _MaterialMasterId;
        /// <summary>
        /// Plain int with no range check in this class, so zero or negative quantities pass through
        /// unchanged.
        /// </summary>
        private int _Quantity;
        /// <summary>
        /// Code and text are separate strings, and either may stay null.
        /// </summary>
        private string _ReasonCode;
        private string _ReasonText;
        private string _SourceSerialNumber;
        private IStockType _SourceStockType;
        private int _StorageLocationId;

        public string DestinationSerialNumber
        {
            get { return _DestinationSerialNumber; }
            set { SetProperty(ref _DestinationSerialNumber, value); }
        }

        public IStockType DestinationStockType
        {
            get { return _DestinationStockType; }
            set { SetProperty(ref _DestinationStockType, value); }
        }

        public int MaterialMasterId
        {
            get { return _MaterialMasterId; }
            set { SetProperty(ref _MaterialMasterId, value); }
        }

        public int Quantity
        {
            get { return _Quantity; }
            set { SetProperty(ref _Quantity, value); }
        }

        public string ReasonCode
        {
            get { return _ReasonCode; }
            set { SetProperty(ref _ReasonCode, value); }
        }

        public string ReasonText
        {
            get { return _ReasonText; }
            set { SetProperty(ref _ReasonText, value); }
        }
        
        public string SourceSerialNumber
        {
            get { return _SourceSerialNumber; }
            set { SetProperty(ref _SourceSerialNumber, value); }
        }
        
        public IStockType SourceStockType
        {
            get { return _SourceStockType; }
            set { SetProperty(ref _SourceStockType, value); }
        }

        public int StorageLocationId
        {
            get { return _StorageLocationId; }
            set { SetProperty(ref _StorageLocationId, value); }
        }

    }
}
