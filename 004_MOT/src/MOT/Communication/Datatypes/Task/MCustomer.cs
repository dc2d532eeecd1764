/*
 * Represents a customer with number, description, class id, id, language and a collection of
 * attachments. The stored values go through SetProperty, while CustName is an auto-property that
 * does not. AttachmentTitle builds a display heading from a translated label, CustNo and
 * Description on every read.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.Xml;
using MOT.Sql.task.sync;

namespace MOT.Communication.Datatypes.Task
{
    public class MCustomer : BindableBase, IMAttachmentOwner, IBean, ICustomer
    {
        private ObservableRangeCollection<MAttachment> _Attachments;
        private int _ClassId;
        private string _CustNo;
        private string _Description;
        private int _Id;

        private string _Language;

        /// <summary>
        /// Builds label, space and CustNo, then adds a comma and Description only when Description
        /// is not null. CustNo 100 with Description D gives label 100, D. A null CustNo
        /// concatenates as empty and leaves a trailing space, and an empty, non-null Description
        /// still adds the comma.
        /// </summary>
        public string AttachmentTitle
        {
            get
            {
                return MApplication.Translate("CustomerAttachments", "Customer") + " " + CustNo + (Description == null ? "" : ", " + Description);
            }
        }
        /// <summary>
        /// Auto-property: assignments here bypass SetProperty, unlike the other values of this
        /// class.
        /// </summary>
        public string CustName { get; set; }

        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.task.MCustomer";
        }

        /// <summary>
        /// The setter replaces the whole collection; adding or removing items changes the existing
        /// instance without running the setter. The collection is null until a caller assigns one.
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

        public string CustNo
        {
            get
            {
                return _CustNo;
            }

            set
            {
                SetProperty(ref _CustNo, value);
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

        public string Language
        {
            get
            {
                return _Language;
            }

            set
            {
                SetProperty(ref _Language, value);
            }
        }
    }
}
