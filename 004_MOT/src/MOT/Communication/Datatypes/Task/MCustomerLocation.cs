/*
 * Describes one customer site: its number, name and description, a contact name and phone, office
 * hours, a note for call takers, an MLocation reference and attachments. AttachmentTitle returns
 * only the translated label, with no number or name of the site. AdditionalLine is an
 * auto-property and bypasses SetProperty.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Task
{
    public class MCustomerLocation : BindableBase, IMAttachmentOwner, IBean
    {

        /// <summary>
        /// The attachments collection is null until assigned. The setter replaces the whole
        /// collection, while adding or removing items changes the current instance without the
        /// setter.
        /// </summary>
        private ObservableRangeCollection<MAttachment> _Attachments;
        private string _CallTakerNotice;
        private int _ClassId;
        private string _ContactName;
        private string _ContactPhone;
        private string _CustLocNo;
        private string _Description;
        private int _Id;
        private MLocation _Location;
        private string _LocationName;
        private string _OfficeHours;
        /// <summary>
        /// Unlike the headings in MCustomer and MCustomerAppliance, this appends neither CustLocNo
        /// nor Description, so every location yields the same text.
        /// </summary>
        public string AttachmentTitle
        {
            get
            {
                return MApplication.Translate("CustomerLocation_Attachments", "Customer Location");
            }
        }

        /// <summary>
        /// Auto-property: assignments bypass SetProperty, unlike the other stored values of this
        /// class.
        /// </summary>
        public string AdditionalLine { get; set; }

        /// <summary>
        /// Virtual so a derived type can report its own name; this one returns a fixed string.
        /// </summary>
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.task.MCustomerLocation";
        }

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

        public string CallTakerNotice
        {
            get
            {
                return _CallTakerNotice;
            }

            set
            {
                SetProperty(ref _CallTakerNotice, value);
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

        public string ContactName
        {
            get
            {
                return _ContactName;
            }

            set
            {
                SetProperty(ref _ContactName, value);
            }
        }

        public string ContactPhone
        {
            get
            {
                return _ContactPhone;
            }

            set
            {
                SetProperty(ref _ContactPhone, value);
            }
        }

        public string CustLocNo
        {
            get
            {
                return _CustLocNo;
            }

            set
            {
                SetProperty(ref _CustLocNo, value);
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

        /// <summary>
        /// Stores the MLocation reference as given and is null until set; changes made to that
        /// instance are seen by every other holder of it.
        /// </summary>
        public MLocation Location
        {
            get
            {
                return _Location;
            }

            set
            {
                SetProperty(ref _Location, value);
            }
        }

        public string LocationName
        {
            get
            {
                return _LocationName;
            }

            set
            {
                SetProperty(ref _LocationName, value);
            }
        }

        public string OfficeHours
        {
            get
            {
                return _OfficeHours;
            }

            set
            {
                SetProperty(ref _OfficeHours, value);
            }
        }
    }
}
