/*
 * Holds one cash book history record: a nullable date, an Hid string, an integer id, and
 * outstanding, paid, payment method and total values as strings. The type is paired with a Java
 * entity class name.
 */
using System;

namespace EvveTra.Communication.Datatypes.Cashbook
{
    using EvviRel.AppBase.Model;
    using EvviRel.AppBase.Xml;
    using System;

    public class MWCCashbookHistory : BindableBase, IBean
    {
        /// <summary>
        /// Nullable&lt;DateTime&gt; is the same as DateTime?, so Date holds a real date, unlike the
        /// string Date of MWCCashBookEntry. It stays null until set.
        /// </summary>
        private Nullable<DateTime> _Date;
        private string _Hid;
        /// <summary>
        /// A plain int, so it reads 0 when never assigned, unlike the nullable Id of
        /// MWCCashBookEntry.
        /// </summary>
        private int _Id;
        private string _Outstanding;
        private string _Paid;
        private string _PaymentMethod;
        private string _Total;

        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.whirlpool.monomot.comm.datatypes.Cashbook.MWCCashbookHistory";
        }

        public Nullable<DateTime> Date
        {
            get => _Date;
            set => SetProperty(ref _Date, value);
        }

        public string Hid
        {
            get => _Hid;
            set => SetProperty(ref _Hid, value);
        }

        public int Id
        {
            get => _Id;
            set => SetProperty(ref _Id, value);
        }

        public string Outstanding
        {
            get => _Outstanding;
            set => SetProperty(ref _Outstanding, value);
        }

        public string Paid
        {
            get => _Paid;
            set => SetProperty(ref _Paid, value);
        }

        public string PaymentMethod
        {
            get => _PaymentMethod;
            set => SetProperty(ref _PaymentMethod, value);
        }

        public string Total
        {
            get => _Total;
            set => SetProperty(ref _Total, value);
        }
    }
}
