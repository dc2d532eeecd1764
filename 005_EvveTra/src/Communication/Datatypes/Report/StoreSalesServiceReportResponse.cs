/*
 * Returns a job number as a string and a task id as a long. Until set, these are null and 0.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace EvveTra.Communication.Datatypes.Report
{
    public class StoreSalesServiceReportResponse : BindableBase, IBean
    {
        private string _JobNumber;
        private long _TaskId;
        public virtual string getJavaEntityClassName() { return "ch.evvirel.peltaren.monomot.comm.datatypes.report.StoreSalesServiceReportResponse";
        }
        public string JobNumber {
            get { return _JobNumber;
            }
            set {
          SetProperty(ref _JobNumber, value, "JobNumber");
            }
        }
        /// <summary>
        /// A long, wider than the int TaskId in MOfferP2C.
        /// </summary>
        public long TaskId {
            get { return _TaskId;
            }
            set {
          SetProperty(ref _TaskId, value, "TaskId");
            }
        }



    }
}
