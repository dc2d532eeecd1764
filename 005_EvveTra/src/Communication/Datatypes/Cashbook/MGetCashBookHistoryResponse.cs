/*
 * Carries a list of cash book history records in a response bean. History starts as null, because
 * nothing assigns it before a setter call. A missing list and an empty one are therefore distinct
 * states.
 */
using System.Collections.Generic;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace EvveTra.Communication.Datatypes.Cashbook
{
    public class MGetCashBookHistoryResponse : BindableBase, IBean
    {
        private List<MWCCashbookHistory> _History;

        public virtual string getJavaEntityClassName() { return "ch.evvirel.peltaren.monomot.comm.datatypes.Cashbook.MGetCashBookHistoryResponse";
        }
        public List<MWCCashbookHistory> History {
            get { return _History;
            }
            set {
          SetProperty(ref _History, value, "History");
            }
        }
    }
}
