/*
 * Shared base for this application's report view models, built on BaseTaskReportViewModel. It adds
 * three ContactPanel slots with show flags, a completeness check for contacts, and helpers that
 * read and append report entries keyed by category, field name and sequence, for derived view
 * models to use when loading and saving.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Utilities;
using MOT.Communication.Datatypes.Task;
using MOT.Communication.Datatypes.Lov;
using MOT.Storage;
using MOT.ViewModel.Report;

using System.Linq;

namespace LordaTia.ViewModel.Report
{
    using EvveTra.Communication.Datatypes.Report;
    using EvveTra.Helpers;
    using MOT.Communication.Datatypes.Report;

    public abstract class EvveTraBaseTaskReportViewModel : BaseTaskReportViewModel
    {
        private ContactPanel _ownerContactPanel;

        private ContactPanel _customerContactPanel;

        private ContactPanel _invoiceContactPanel;

        /// <summary>
        /// Casts the shared Task to MWCTaskSe; reading it throws InvalidCastException when Task
        /// holds another type.
        /// </summary>
        public EvveTra.Communication.Datatypes.Task.MWCTaskSe WCSeTask => (EvveTra.Communication.Datatypes.Task.MWCTaskSe)Task;

        public virtual bool IsShowOwner
        {
            get => _isShowOwner;
            set => SetProperty(ref _isShowOwner, value, nameof(IsShowOwner));
        }

        public virtual bool IsShowInvoice
        {
            get => _isShowInvoice;
            set => SetProperty(ref _isShowInvoice, value, nameof(IsShowInvoice));
        }

        public virtual bool IsShowCustomer
        {
            get => _isShowCustomer;
            set => SetProperty(ref _isShowCustomer, value, nameof(IsShowCustomer));
        }

        public ContactPanel OwnerContactPanel
        {
            get => _ownerContactPanel;
            set => SetProperty(ref _ownerContactPanel, value, nameof(OwnerContactPanel));
        }

        public ContactPanel CustomerContactPanel
        {
            get => _customerContactPanel;
            set => SetProperty(ref _customerContactPanel, value, nameof(CustomerContactPanel));
        }

        public ContactPanel InvoiceContactPanel
        {
            get => _invoiceContactPanel;
            set => SetProperty(ref _invoiceContactPanel, value, nameof(InvoiceContactPanel));
        }

        /// <summary>
        /// All three contact sections start visible until a derived class or caller turns them off.
        /// </summary>
        private bool _isShowOwner = true;
        private bool _isShowInvoice = true;
        private bool _isShowCustomer = true;

        /// <summary>
        /// A contact passes only when last name, zipcode and city are all non-empty; contact and
        /// its ContactInformation must not be null.
        /// </summary>
        protected bool CheckContactValid(MTaskContact contact)
        {
            return !string.IsNullOrEmpty(contact.ContactInformation.LastName) && !string.IsNullOrEmpty(contact.ContactInformation.Zipcode) && !string.IsNullOrEmpty(contact.ContactInformation.City);
        }

        protected EvveTraBaseTaskReportViewModel(ReportContext context) : base(context) { }

        /// <summary>
        /// Returns the value of the first entry whose category, field name and sequence all match;
        /// a null sequence matches only entries without one. No match, or a null value, gives the
        /// default, which is empty text unless given.
        /// </summary>
        protected string PullEntryValue(MReport r, string category, string fieldname, int? sequence = null, string defaultValueIfMissing = "")
        {
            MReportEntry e = r.Entries.FirstOrDefault(re => re.Category == category && re.Fieldname == fieldname && re.Sequence == sequence);

            if (e == null || e.Fieldvalue == null)
            {
                return defaultValueIfMissing;
            }

            return e.Fieldvalue;
        }

        /// <summary>
        /// Appends without looking for an existing entry, so pushing one key twice leaves two
        /// entries and PullEntryValue returns the first.
        /// </summary>
        protected void PushEntryValue(MTaskReport r, string category, string fieldname, string fieldvalue, int? sequence = null, bool hidden = false)
        {
            r.Entries.Add(new MReportEntry { Category = category, Fieldname = fieldname, Fieldvalue = fieldvalue, Sequence = sequence, Hidden = hidden });
        }

        /// <summary>
        /// Raising a change for WCSeTask makes bindings read the task again after its model or
        /// serial data changed.
        /// </summary>
        protected virtual void OnChangeModelSerialCompleteDoRefresh()
        {
            OnPropertyChanged(nameof(WCSeTask));
        }
    }
}
