/*
 * Describes one installed appliance at a customer: identifiers, ten free-text extra-info slots,
 * service and warranty dates, and references to a master record, attachments, child appliances,
 * service history and service contracts. All values except OwnerDevice live in private fields
 * written through SetProperty. Two read-only members derive values. AttachmentTitle builds a
 * heading from a translated label and ApplianceNo, and ServiceContract picks the first entry of
 * ServiceContracts. The collections are null until a caller assigns them, since nothing here
 * creates them.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.Xml;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MOT.Communication.Datatypes.Task
{
    public class MCustomerAppliance : BindableBase, ICustomerAppliance, IMAttachmentOwner, IBean
    {
        /// <summary>
        /// The AddInfo fields are declared in text order (1, 10, 2 through 9); the numbers imply no
        /// ordering in the code, and each slot is independent.
        /// </summary>
        private string _AddInfo1;
        private string _AddInfo10;
        private string _AddInfo2;
        private string _AddInfo3;
        private string _AddInfo4;
        private string _AddInfo5;
        private string _AddInfo6;
        private string _AddInfo7;
        private string _AddInfo8;
        private string _AddInfo9;
        /// <summary>
        /// The history, child and contract collections are typed as lists of interfaces, so they
        /// can hold any implementation of those interfaces, not only the M classes of this
        /// namespace.
        /// </summary>
        private List<ICustomerApplianceHistory> _ApplianceHistory;
        private int _ApplianceId;
        private MApplianceMaster _ApplianceMaster;
        private string _ApplianceNo;
        private ObservableRangeCollection<MAttachment> _Attachments;
        private List<ICustomerAppliance> _ChildAppliances;
        private int _ClassId;
        private string _Description;
        private string _DeviceNo;
        /// <summary>
        /// The DateTime? fields use null for a date that is not set; no ordering between start,
        /// end, installation, last and next dates is checked here.
        /// </summary>
        private DateTime? _EndServiceDate;
        private int _Id;
        private string _Info;
        private DateTime? _InstallationDate;
        private DateTime? _LastServiceDate;
        private string _LocationDescription;
        private DateTime? _ManufacturerWarrantyEndDate;
        private DateTime? _ManufacturerWarrantyStartDate;
        private DateTime? _NextServiceDate;
        /// <summary>
        /// Plain int, 0 on a new instance until a value is assigned.
        /// </summary>
        private int _NumOfLastServices;
        private string _ProductFamily;
        private string _PropertyField;
        private string _SerialNo;
        private List<ICustomerApplianceContract> _ServiceContracts;
        private DateTime? _StartServiceDate;

        /// <summary>
        /// Joins the translated label, a space and ApplianceNo, computed on each read; a null
        /// ApplianceNo leaves a trailing space.
        /// </summary>
        [Transient]
        public string AttachmentTitle
        {
            get
            {
                return MApplication.Translate("CustomerApplianceAttachments", "Customer Appliance") + " " + ApplianceNo;
            }
        }

        /// <summary>
        /// Returns the first element of ServiceContracts, or null when the list is null or empty.
        /// With contracts C1 then C2 it returns C1, so the order of the list decides which contract
        /// is shown. It has no backing field and is recomputed on each access.
        /// </summary>
        public ICustomerApplianceContract ServiceContract
        {
            get
            {
                // The null check is needed because FirstOrDefault throws ArgumentNullException on
                // a null source; an empty list is handled by FirstOrDefault itself, which returns
                // null.
                if (_ServiceContracts != null)
                {
                    return _ServiceContracts.FirstOrDefault();
                }
                return null;
            }
        }

        /// <summary>
        /// Auto-property: unlike every other stored value of this class, assignments bypass
        /// SetProperty.
        /// </summary>
        public string OwnerDevice { get; set; }

        /// <summary>
        /// Each setter passes its backing field by reference to SetProperty from BindableBase, and
        /// each getter returns the field exactly as stored, null included.
        /// </summary>
        public string AddInfo1
        {
            get
            {
                return _AddInfo1;
            }

            set
            {
                SetProperty(ref _AddInfo1, value);
            }
        }

        public string AddInfo10
        {
            get
            {
                return _AddInfo10;
            }

            set
            {
                SetProperty(ref _AddInfo10, value);
            }
        }

        public string AddInfo2
        {
            get
            {
                return _AddInfo2;
            }

            set
            {
                SetProperty(ref _AddInfo2, value);
            }
        }

        public string AddInfo3
        {
            get
            {
                return _AddInfo3;
            }

            set
            {
                SetProperty(ref _AddInfo3, value);
            }
        }

        public string AddInfo4
        {
            get
            {
                return _AddInfo4;
            }

            set
            {
                SetProperty(ref _AddInfo4, value);
            }
        }

        public string AddInfo5
        {
            get
            {
                return _AddInfo5;
            }

            set
            {
                SetProperty(ref _AddInfo5, value);
            }
        }

        public string AddInfo6
        {
            get
            {
                return _AddInfo6;
            }

            set
            {
                SetProperty(ref _AddInfo6, value);
            }
        }

        public string AddInfo7
        {
            get
            {
                return _AddInfo7;
            }

            set
            {
                SetProperty(ref _AddInfo7, value);
            }
        }

        public string AddInfo8
        {
            get
            {
                return _AddInfo8;
            }

            set
            {
                SetProperty(ref _AddInfo8, value);
            }
        }

        public string AddInfo9
        {
            get
            {
                return _AddInfo9;
            }

            set
            {
                SetProperty(ref _AddInfo9, value);
            }
        }

        /// <summary>
        /// The setter replaces the list reference; calling Add or Remove on the returned list
        /// changes the shared instance without going through SetProperty.
        /// </summary>
        public List<ICustomerApplianceHistory> ApplianceHistory
        {
            get
            {
                return _ApplianceHistory;
            }

            set
            {
                SetProperty(ref _ApplianceHistory, value);
            }
        }

        public int ApplianceId
        {
            get
            {
                return _ApplianceId;
            }

            set
            {
                SetProperty(ref _ApplianceId, value);
            }
        }

        public MApplianceMaster ApplianceMaster
        {
            get
            {
                return _ApplianceMaster;
            }

            set
            {
                SetProperty(ref _ApplianceMaster, value);
            }
        }

        public string ApplianceNo
        {
            get
            {
                return _ApplianceNo;
            }

            set
            {
                SetProperty(ref _ApplianceNo, value);
            }
        }

        /// <summary>
        /// Unlike the other collections of this class, attachments use ObservableRangeCollection
        /// rather than List; the collection is null until assigned.
        /// </summary>
        public ObservableRangeCollection<MAttachment> Attachments
        {
            get
            {
                return _Attachments;
            }

            set
            {
                SetProperty(ref _Attachments, value);
            }
        }

        /// <summary>
        /// Each child is typed as ICustomerAppliance, the interface this class implements, so an
        /// MCustomerAppliance can itself appear as a child of another appliance.
        /// </summary>
        public List<ICustomerAppliance> ChildAppliances
        {
            get
            {
                return _ChildAppliances;
            }

            set
            {
                SetProperty(ref _ChildAppliances, value);
            }
        }

        public int ClassId
        {
            get
            {
                return _ClassId;
            }

            set
            {
                SetProperty(ref _ClassId, value);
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

        public string DeviceNo
        {
            get
            {
                return _DeviceNo;
            }

            set
            {
                SetProperty(ref _DeviceNo, value);
            }
        }

        public DateTime? EndServiceDate
        {
            get
            {
                return _EndServiceDate;
            }

            set
            {
                SetProperty(ref _EndServiceDate, value);
            }
        }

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

        public string Info
        {
            get
            {
                return _Info;
            }

            set
            {
                SetProperty(ref _Info, value);
            }
        }

        public DateTime? InstallationDate
        {
            get
            {
                return _InstallationDate;
            }

            set
            {
                SetProperty(ref _InstallationDate, value);
            }
        }

        public DateTime? LastServiceDate
        {
            get
            {
                return _LastServiceDate;
            }

            set
            {
                SetProperty(ref _LastServiceDate, value);
            }
        }

        public string LocationDescription
        {
            get
            {
                return _LocationDescription;
            }

            set
            {
                SetProperty(ref _LocationDescription, value);
            }
        }

        public DateTime? ManufacturerWarrantyEndDate
        {
            get
            {
                return _ManufacturerWarrantyEndDate;
            }

            set
            {
                SetProperty(ref _ManufacturerWarrantyEndDate, value);
            }
        }

        public DateTime? ManufacturerWarrantyStartDate
        {
            get
            {
                return _ManufacturerWarrantyStartDate;
            }

            set
            {
                SetProperty(ref _ManufacturerWarrantyStartDate, value);
            }
        }

        public DateTime? NextServiceDate
        {
            get
            {
                return _NextServiceDate;
            }

            set
            {
                SetProperty(ref _NextServiceDate, value);
            }
        }

        public int NumOfLastServices
        {
            get
            {
                return _NumOfLastServices;
            }

            set
            {
                SetProperty(ref _NumOfLastServices, value);
            }
        }

        public string ProductFamily
        {
            get
            {
                return _ProductFamily;
            }

            set
            {
                SetProperty(ref _ProductFamily, value);
            }
        }

        public string PropertyField
        {
            get
            {
                return _PropertyField;
            }

            set
            {
                SetProperty(ref _PropertyField, value);
            }
        }

        public string SerialNo
        {
            get
            {
                return _SerialNo;
            }

            set
            {
                SetProperty(ref _SerialNo, value);
            }
        }

        /// <summary>
        /// This list is the source of ServiceContract: whichever contract sits first here is the
        /// one that property returns.
        /// </summary>
        public List<ICustomerApplianceContract> ServiceContracts
        {
            get
            {
                return _ServiceContracts;
            }

            set
            {
                SetProperty(ref _ServiceContracts, value);
            }
        }

        public DateTime? StartServiceDate
        {
            get
            {
                return _StartServiceDate;
            }

            set
            {
                SetProperty(ref _StartServiceDate, value);
            }
        }

        /// <summary>
        /// Virtual so a derived type can report its own name; this implementation returns a fixed
        /// string.
        /// </summary>
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.task.MCustomerAppliance";
        }
    }
}
