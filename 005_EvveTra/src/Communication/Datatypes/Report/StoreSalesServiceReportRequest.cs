/*
 * Groups the input for a store sales service report: an optional time stamp, one task report and a
 * list of used materials. All three start unset, so the references are null until assigned.
 */
using MOT.Communication.Datatypes.Report;
using MOT.Communication.Datatypes.Warehousing.Materials;
using System;
using System.Collections.Generic;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace EvveTra.Communication.Datatypes.Report
{
    public class StoreSalesServiceReportRequest : BindableBase, IBean
    {
        /// <summary>
        /// Nullable, so a request can go out with no time.
        /// </summary>
        private DateTime? _MotTime;
        private MTaskReport _SsrReport;
        private List<MUsedMaterial> _UsedMaterials;
        public virtual string getJavaEntityClassName() { return "ch.evvirel.peltaren.monomot.comm.datatypes.report.StoreSalesServiceReportRequest";
        }
        public DateTime? MotTime {
            get { return _MotTime;
            }
            set {
          SetProperty(ref _MotTime, value, "MotTime");
            }
        }
        public MTaskReport SsrReport {
            get { return _SsrReport;
            }
            set {
          SetProperty(ref _SsrReport, value, "SsrReport");
            }
        }
        /// <summary>
        /// Holds a reference to the list as given. Adding to or removing from it later does not
        /// pass through the setter.
        /// </summary>
        public List<MUsedMaterial> UsedMaterials {
            get { return _UsedMaterials;
            }
            set {
          SetProperty(ref _UsedMaterials, value, "UsedMaterials");
            }
        }



    }
}
