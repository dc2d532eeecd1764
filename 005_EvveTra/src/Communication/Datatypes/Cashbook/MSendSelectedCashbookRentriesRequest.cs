/*
 * Request payload that sends a chosen set of cash book entries by id, together with slip number,
 * old carry, paid and total values held as strings. Like its sibling types, it names a Java entity
 * class and sets each property through SetProperty.
 */
using System.Collections.Generic;

namespace EvveTra.Communication.Datatypes.Cashbook
{
    using EvviRel.AppBase.Model;
    using EvviRel.AppBase.Xml;
    using System.Collections.Generic;

    public class MSendSelectedCashbookRentriesRequest : BindableBase, IBean
    {
        private string _OldCarry;
        private string _Payed;
        /// <summary>
        /// The ids are nullable longs, wider than the int? Id of MWCCashBookEntry, so an entry id
        /// converts implicitly. The list starts null.
        /// </summary>
        private List<long?> _SelectedIds;
        private string _SlipNr;
        private string _Total;

        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.whirlpool.monomot.comm.datatypes.Cashbook.MSendSelectedCashbookRentriesRequest";
        }

        public string OldCarry
        {
            get => _OldCarry;
            set => SetProperty(ref _OldCarry, value);
        }

        public string Payed
        {
            get => _Payed;
            set => SetProperty(ref _Payed, value);
        }

        public List<long?> SelectedIds
        {
            get => _SelectedIds;
            set => SetProperty(ref _SelectedIds, value);
        }

        public string SlipNr
        {
            get => _SlipNr;
            set => SetProperty(ref _SlipNr, value);
        }

        public string Total
        {
            get => _Total;
            set => SetProperty(ref _Total, value);
        }
    }
}
