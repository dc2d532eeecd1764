/*
 * Holds the terms of one service contract: number, type, description and remarks, validity dates,
 * billing type, reaction and recovery times, an insured amount, a maintenance variant, and whether
 * travel and work time are covered. Each value lives in a private field written through
 * SetProperty, and there is no derived logic.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using System;

namespace MOT.Communication.Datatypes.Task
{
    public class MCustomerApplianceContract : BindableBase, ICustomerApplianceContract, IBean
    {
        /// <summary>
        /// _BillingType, _ReactionTime and _RecoverTime are plain ints that start at 0; the code
        /// gives them no unit or range and stores whatever is set.
        /// </summary>
        private int _BillingType;
        /// <summary>
        /// _ContractStart and _ContractEnd are nullable, with null meaning not set; neither setter
        /// compares the two dates.
        /// </summary>
        private DateTime? _ContractEnd;
        private string _ContractNo;
        private DateTime? _ContractStart;

        private string _ContractType;

        private string _Description;

        /// <summary>
        /// Nullable decimal, so an absent amount (null) stays distinct from an amount of 0.
        /// </summary>
        private decimal? _InsuranceAmount;

        private MMaintenanceVariant _MaintenanceVariant;

        private int _ReactionTime;

        private int _RecoverTime;

        private string _Remarks;

        /// <summary>
        /// Both coverage flags are false on a new instance, so a contract whose flags were never
        /// set reads as covering neither travel nor work time.
        /// </summary>
        private bool _TravelTimeCovered;

        private bool _WorkTimeCovered;

        public int BillingType
        {
            get
            {
                return _BillingType;
            }

            set
            {
                SetProperty(ref _BillingType, value);
            }
        }

        public DateTime? ContractEnd
        {
            get
            {
                return _ContractEnd;
            }

            set
            {
                SetProperty(ref _ContractEnd, value);
            }
        }

        public string ContractNo
        {
            get
            {
                return _ContractNo;
            }

            set
            {
                SetProperty(ref _ContractNo, value);
            }
        }

        public DateTime? ContractStart
        {
            get
            {
                return _ContractStart;
            }

            set
            {
                SetProperty(ref _ContractStart, value);
            }
        }

        public string ContractType
        {
            get
            {
                return _ContractType;
            }

            set
            {
                SetProperty(ref _ContractType, value);
            }
        }

        public string Description
        {
            get
            {
                return _Description;
            }

            set
            {
                SetProperty(ref _Description, value);
            }
        }

        public decimal? InsuranceAmount
        {
            get
            {
                return _InsuranceAmount;
            }

            set
            {
                SetProperty(ref _InsuranceAmount, value);
            }
        }

        /// <summary>
        /// Holds a reference to an MMaintenanceVariant as given; it is null until set, and the same
        /// instance may be shared with other holders.
        /// </summary>
        public MMaintenanceVariant MaintenanceVariant
        {
            get
            {
                return _MaintenanceVariant;
            }

            set
            {
                SetProperty(ref _MaintenanceVariant, value);
            }
        }

        public int ReactionTime
        {
            get
            {
                return _ReactionTime;
            }

            set
            {
                SetProperty(ref _ReactionTime, value);
            }
        }

        public int RecoverTime
        {
            get
            {
                return _RecoverTime;
            }

            set
            {
                SetProperty(ref _RecoverTime, value);
            }
        }

        public string Remarks
        {
            get
            {
                return _Remarks;
            }

            set
            {
                SetProperty(ref _Remarks, value);
            }
        }

        public bool TravelTimeCovered
        {
            get
            {
                return _TravelTimeCovered;
            }

            set
            {
                SetProperty(ref _TravelTimeCovered, value);
            }
        }

        public bool WorkTimeCovered
        {
            get
            {
                return _WorkTimeCovered;
            }

            set
            {
                SetProperty(ref _WorkTimeCovered, value);
            }
        }

        /// <summary>
        /// Virtual so a derived type can report its own name; this one returns a fixed string.
        /// </summary>
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.task.MCustomerApplianceContract";
        }
    }
}
