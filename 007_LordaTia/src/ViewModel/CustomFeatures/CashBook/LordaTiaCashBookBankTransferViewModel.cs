using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.X;
using EvveTra.Communication;
using EvveTra.Communication.Datatypes.Cashbook;

namespace LordaTia.ViewModel.CustomFeatures.CashBook
{
    /// <summary>
    /// Bank transfer of the cash book: the technician selects the new entries paid in, enters the slip
    /// number and the amount paid, and sends them to the server, which settles them.
    /// </summary>
    public class LordaTiaCashBookBankTransferViewModel : XViewModel
    {
        private string _carry;
        private List<MWCCashBookEntry> _entries;
        private string _slipNr;
        private string _payed;

        public LordaTiaCashBookBankTransferViewModel(MNewCashBookEntriesResult newEntries)
        {
            _carry = newEntries.Carry;
            _entries = newEntries.Entries ?? new List<MWCCashBookEntry>();
        }

        public string Carry { get => _carry; set => SetProperty(ref _carry, value); }
        public List<MWCCashBookEntry> Entries { get => _entries; set => SetProperty(ref _entries, value); }
        public string SlipNr { get => _slipNr; set => SetProperty(ref _slipNr, value); }
        public string Payed { get => _payed; set => SetProperty(ref _payed, value); }

        /// <summary>
        /// The carry plus the amounts of the selected entries, as text the way the server takes it.
        /// </summary>
        public string Total
        {
            get
            {
                decimal total = ParseAmount(Carry) + Entries.Where(e => e.Selected).Sum(e => ParseAmount(e.Amount));
                return total.ToString("0.00", CultureInfo.InvariantCulture);
            }
        }

        private static decimal ParseAmount(string amount)
        {
            decimal value;
            if (decimal.TryParse(amount, NumberStyles.Number, CultureInfo.InvariantCulture, out value)
                || decimal.TryParse(amount, NumberStyles.Number, CultureInfo.CurrentCulture, out value))
            {
                return value;
            }
            return 0;
        }

        public void OnSelectionChanged()
        {
            OnPropertyChanged(nameof(Total));
        }

        /// <summary>
        /// Sends the selected entries (those with an id) with the slip number and amounts; on success the
        /// screen closes.
        /// </summary>
        public void OnSend()
        {
            List<long?> selectedIds = Entries.Where(e => e.Selected && e.Id.HasValue).Select(e => (long?)e.Id.Value).ToList();
            if (selectedIds.Count == 0 || string.IsNullOrEmpty(SlipNr))
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("LordaTiaCashBookBankTransfer_SelectEntries", "Please select the entries and enter the slip number."), MessageType.Error);
                return;
            }
            var request = new MSendSelectedCashbookRentriesRequest
            {
                OldCarry = Carry,
                Payed = Payed,
                SelectedIds = selectedIds,
                SlipNr = SlipNr,
                Total = Total
            };
            try
            {
                MonoServiceEvveTra.EvveTraInstance.SendSelectedCashBookEntries(request);
            }
            catch (Exception exception)
            {
                EvviRel.AppBase.Log.Logger.error(exception);
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("LordaTiaCashBookViewModel_ErrorOnBankTransfer", "Error in comminucation to server."), MessageType.Error);
                return;
            }
            XApplication.Instance.BackToPreviousScreen();
        }
    }
}
