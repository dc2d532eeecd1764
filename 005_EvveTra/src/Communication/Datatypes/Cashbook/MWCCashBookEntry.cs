/*
 * Describes one cash book entry as a bindable bean. It holds text fields for amount, customer,
 * date, payment method, slip number, report and task, plus a nullable id, a numeric reference
 * number and a selection flag. Each of these changes through the inherited SetProperty.
 */
using System.Threading.Tasks;

namespace EvveTra.Communication.Datatypes.Cashbook
{
    using EvviRel.AppBase.Model;
    using EvviRel.AppBase.Xml;

    public class MWCCashBookEntry : BindableBase, IBean
    {
        /// <summary>
        /// Defaults to false, so a new entry starts unselected.
        /// </summary>
        private bool _selected;
        /// <summary>
        /// Amount and Date are kept as strings, so any arithmetic or date parsing is left to the
        /// code that reads them.
        /// </summary>
        private string _Amount;
        private string _Customer;
        private string _Date;
        private string _ExternalID;
        /// <summary>
        /// Id is nullable, so an entry can exist without one, whereas ReferenceNumber is a plain
        /// int that reads 0 until assigned.
        /// </summary>
        private int? _Id;
        private string _PaymentMethod;
        private int _ReferenceNumber;
        private string _Report;
        private string _SlipNumber;
        private string _Task;
        public bool Selected
        {
            get => _selected;
            set => SetProperty(ref _selected, value);
        }

        /// <summary>
        /// Virtual, so a derived type can report another Java class name.
        /// </summary>
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.whirlpool.monomot.comm.datatypes.Cashbook.MWCCashBookEntry";
        }

        public string Amount
        {
            get => _Amount;
            set => SetProperty(ref _Amount, value);
        }

        public string Customer
        {
            get => _Customer;
            set => SetProperty(ref _Customer, value);
        }

        public string Date
        {
            get => _Date;
            set => SetProperty(ref _Date, value);
        }

        public string ExternalID
        {
            get => _ExternalID;
            set => SetProperty(ref _ExternalID, value);
        }

        public int? Id
        {
            get => _Id;
            set => SetProperty(ref _Id, value);
        }

        public string PaymentMethod
        {
            get => _PaymentMethod;
            set => SetProperty(ref _PaymentMethod, value);
        }

        public int ReferenceNumber
        {
            get => _ReferenceNumber;
            set => SetProperty(ref _ReferenceNumber, value);
        }

        public string Report
        {
            get => _Report;
            set => SetProperty(ref _Report, value);
        }

        public string SlipNumber
        {
            get => _SlipNumber;
            set => SetProperty(ref _SlipNumber, value);
        }

        public string Task
        {
            get => _Task;
            set => SetProperty(ref _Task, value);
        }
    }
}
