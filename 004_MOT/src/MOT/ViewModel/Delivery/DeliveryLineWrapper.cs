/*
 * Wraps a delivery line for display together with an Open flag that starts false; only Open is set
 * through SetProperty, while DeliveryLine is a plain field-backed property.
 */
using MOT.Communication.Datatypes.Warehousing.Delivery;
using EvviRel.AppBase.Model;

namespace MOT.ViewModel.Delivery
{
    public class DeliveryLineWrapper : BindableBase
    {
        private MDeliveryLine _deliveryLine;
        public MDeliveryLine DeliveryLine
        {
            get { return _deliveryLine; }
            set { _deliveryLine = value; }
        }

        private bool _open;
        public bool Open
        {
            get { return _open; }
            set { SetProperty(ref _open, value, "Open"); }
        }

        public DeliveryLineWrapper()
        {
            _deliveryLine = null;
            Open = false;
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so Open is already false when the given
        /// line is stored.
        /// </summary>
        public DeliveryLineWrapper(MDeliveryLine dl)
            : this()
        {
            _deliveryLine = dl;
        }
    }
}
