/*
 * Records one past service event on an appliance: when it happened, who carried it out, task type,
 * problem and solution text, measurements, materials and services used, travel and work time, a
 * report reference and a validity date. Values are stored as given, mostly as strings, with no
 * parsing or checks. Counter and BillingCode are auto-properties that do not pass through
 * SetProperty.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using System;

namespace MOT.Communication.Datatypes.Task
{
    public class MCustomerApplianceHistory : BindableBase, ICustomerApplianceHistory, IBean
    {
        private string _Comments;
        /// <summary>
        /// _Date and _ValidUntil are nullable; null means the date is unset, and nothing relates
        /// the two.
        /// </summary>
        private DateTime? _Date;
        private int _Id;
        private string _Measurements;
        private string _ProblemDescription;
        private string _ProblemSolution;
        private string _ReportRef;
        private string _TaskType;
        /// <summary>
        /// _TravelTime and _WorkTime are strings, so durations are kept as text exactly as
        /// received; any arithmetic on them needs parsing first.
        /// </summary>
        private string _TravelTime;
        private string _UsedMaterials;
        private string _UsedServices;
        /// <summary>
        /// _User and _UserName are separate strings; nothing here keeps them consistent with each
        /// other.
        /// </summary>
        private string _User;
        private string _UserName;
        private DateTime? _ValidUntil;
        private string _WorkTime;

        /// <summary>
        /// Counter is a string, not a number, and, like BillingCode, it is an auto-property, so
        /// assignments bypass SetProperty.
        /// </summary>
        public string Counter { get; set; }

        public string BillingCode { get; set; }

        /// <summary>
        /// Each setter hands its backing field by reference to SetProperty from BindableBase; each
        /// getter returns the stored value, null included.
        /// </summary>
        public string Comments
        {
            get
            {
                return _Comments;
            }

            set
            {
                SetProperty(ref _Comments, value);
            }
        }

        public DateTime? Date
        {
            get
            {
                return _Date;
            }

            set
            {
                SetProperty(ref _Date, value);
            }
        }

        /// <summary>
        /// Plain int, 0 on a new instance until assigned.
        /// </summary>
        public int Id
        {
            get
            {
                return _Id;
            }

            set
            {
                SetProperty(ref _Id, value);
            }
        }

        public string Measurements
        {
            get
            {
                return _Measurements;
            }

            set
            {
                SetProperty(ref _Measurements, value);
            }
        }

        public string ProblemDescription
        {
            get
            {
                return _ProblemDescription;
            }

            set
            {
                SetProperty(ref _ProblemDescription, value);
            }
        }

        public string ProblemSolution
        {
            get
            {
                return _ProblemSolution;
            }

            set
            {
                SetProperty(ref _ProblemSolution, value);
            }
        }

        public string ReportRef
        {
            get
            {
                return _ReportRef;
            }

            set
            {
                SetProperty(ref _ReportRef, value);
            }
        }

        public string TaskType
        {
            get
            {
                return _TaskType;
            }

            set
            {
                SetProperty(ref _TaskType, value);
            }
        }

        public string TravelTime
        {
            get
            {
                return _TravelTime;
            }

            set
            {
                SetProperty(ref _TravelTime, value);
            }
        }

        public string UsedMaterials
        {
            get
            {
                return _UsedMaterials;
            }

            set
            {
                SetProperty(ref _UsedMaterials, value);
            }
        }

        public string UsedServices
        {
            get
            {
                return _UsedServices;
            }

            set
            {
                SetProperty(ref _UsedServices, value);
            }
        }

        public string User
        {
            get
            {
                return _User;
            }

            set
            {
                SetProperty(ref _User, value);
            }
        }

        public string UserName
        {
            get
            {
                return _UserName;
            }

            set
            {
                SetProperty(ref _UserName, value);
            }
        }

        public DateTime? ValidUntil
        {
            get
            {
                return _ValidUntil;
            }

            set
            {
                SetProperty(ref _ValidUntil, value);
            }
        }

        public string WorkTime
        {
            get
            {
                return _WorkTime;
            }

            set
            {
                SetProperty(ref _WorkTime, value);
            }
        }

        /// <summary>
        /// Virtual so a derived type can report its own name; this one returns a fixed string.
        /// </summary>
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.task.MCustomerApplianceHistory";
        }
    }
}
