/*
 * Carries the result of fetching new cash book entries as a carry string and a list of
 * MWCCashBookEntry records, with every setter going through the inherited SetProperty.
 */
using System.Collections.Generic;

namespace EvveTra.Communication.Datatypes.Cashbook
{
    using EvviRel.AppBase.Model;
    using EvviRel.AppBase.Xml;
    using System.Collections.Generic;

    public class MNewCashBookEntriesResult : BindableBase, IBean
    {
        private string _Carry;
        /// <summary>
        /// The list defaults to null, not an empty list, until a caller assigns one.
        /// </summary>
        private List<MWCCashBookEntry> _Entries;

        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.whirlpool.monomot.comm.datatypes.Cashbook.MNewCashBookEntriesResult";
        }

        public string Carry
        {
            get => _Carry;
            set => SetProperty(ref _Carry, value);
        }

        public List<MWCCashBookEntry> Entries
        {
            get => _Entries;
            set => SetProperty(ref _Entries, value);
        }
    }
}
