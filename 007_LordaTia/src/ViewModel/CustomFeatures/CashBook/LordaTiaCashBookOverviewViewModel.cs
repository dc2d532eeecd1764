/*
 * Holds a date range and the cash book entries the server returns for it, for a view to bind.
 * OnSearch sends the current FromDate and ToDate and shows the activity screen while a pool thread
 * makes the blocking service call. It then replaces Entries; a failure is logged and reported as
 * an error message instead, and the activity screen closes either way.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.X;
using EvveTra.Communication;
using EvveTra.Communication.Datatypes.Cashbook;

namespace LordaTia.ViewModel.CustomFeatures.CashBook
{
    /// <summary>
    /// Cash book overview: the entries the server holds between two dates (either bound may stay open).
    /// </summary>
    public class LordaTiaCashBookOverviewViewModel : XViewModel
    {
        /// <summary>
        /// Both bounds start at midnight, one month back and today, so a search run without edits
        /// covers the last month.
        /// </summary>
        private DateTime? _fromDate = DateTime.Today.AddMonths(-1);
        private DateTime? _toDate = DateTime.Today;
        private List<MWCCashBookEntry> _entries = new List<MWCCashBookEntry>();

        public DateTime? FromDate { get => _fromDate; set => SetProperty(ref _fromDate, value); }
        public DateTime? ToDate { get => _toDate; set => SetProperty(ref _toDate, value); }
        public List<MWCCashBookEntry> Entries { get => _entries; set => SetProperty(ref _entries, value); }

        public async void OnSearch()
        {
            var request = new MGetAllCashBookEntriesRequest { FromDate = FromDate, ToDate = ToDate };
            CancellationToken? ct = MApplication.Instance.Platform.ShowActivityScreen(true);
            try
            {
                MGetAllCashBookEntriesResponse response = await System.Threading.Tasks.Task.Run(() => MonoServiceEvveTra.EvveTraInstance.GetAllCashBookEntries(ct, request));
                // A null response or a null entry list becomes an empty list, so Entries is never
                // null after a search.
                Entries = response?.Entries ?? new List<MWCCashBookEntry>();
            }
            catch (Exception exception)
            {
                EvviRel.AppBase.Log.Logger.error(exception);
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("LordaTiaCashBookViewModel_ErrorOnBankTransfer", "Error in comminucation to server."), MessageType.Error);
            }
            finally
            {
                // Runs after success and failure alike, so the activity screen shown before the
                // call is always closed again.
                MApplication.Instance.Platform.HideActivityScreen();
            }
        }
    }
}
