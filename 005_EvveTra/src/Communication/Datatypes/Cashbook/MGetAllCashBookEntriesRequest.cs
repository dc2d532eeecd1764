/*
 * Holds an optional date range for a request to fetch all cash book entries. Both bounds are
 * nullable, so either can be left unset. Each setter goes through SetProperty with the property's
 * name as a string.
 */
using System;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace EvveTra.Communication.Datatypes.Cashbook
{
    public class MGetAllCashBookEntriesRequest : BindableBase, IBean
    {
        private DateTime? _FromDate;
        private DateTime? _ToDate;
        /// <summary>
        /// Returns the fixed Java class name that this bean reports for itself. The string is not
        /// derived from the C# type, so it does not follow a rename or a namespace move.
        /// </summary>
        public virtual string getJavaEntityClassName() { return "ch.evvirel.peltaren.monomot.comm.datatypes.Cashbook.MGetAllCashBookEntriesRequest";
        }
        public DateTime? FromDate {
            get { return _FromDate;
            }
            set {
          SetProperty(ref _FromDate, value, "FromDate");
            }
        }
        public DateTime? ToDate {
            get { return _ToDate;
            }
            set {
          SetProperty(ref _ToDate, value, "ToDate");
            }
        }



    }
}
