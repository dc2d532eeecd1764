/*
 * Carries the cash book entries returned for a fetch-all request. Entries has no initialiser, so
 * it stays null until a value is assigned. Readers must therefore handle a null list as well as an
 * empty one.
 */
using System.Collections.Generic;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace EvveTra.Communication.Datatypes.Cashbook
{
    public class MGetAllCashBookEntriesResponse : BindableBase, IBean
    {
        private List<MWCCashBookEntry> _Entries;

        public virtual string getJavaEntityClassName() { return "ch.evvirel.peltaren.monomot.comm.datatypes.Cashbook.MGetAllCashBookEntriesResponse";
        }
        public List<MWCCashBookEntry> Entries {
            get { return _Entries;
            }
            set {
          SetProperty(ref _Entries, value, "Entries");
            }
        }



    }
}
