/*
 * Loads the past cash book entries from the server on a background thread while an activity screen
 * is shown, and publishes them through History for the page to bind. On failure the exception is
 * logged and a translated error message is shown. The activity screen is hidden in every case.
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
    /// Cash book archive: the past settlements (bank transfers) the server holds.
    /// </summary>
    public class LordaTiaCashBookArchiveViewModel : XViewModel
    {
        private List<MWCCashbookHistory> _history = new List<MWCCashbookHistory>();

        public List<MWCCashbookHistory> History { get => _history; set => SetProperty(ref _history, value); }

        /// <summary>
        /// This is async void, so callers cannot await it; every exception is caught inside.
        /// </summary>
        public async void OnLoadHistory()
        {
            CancellationToken? ct = MApplication.Instance.Platform.ShowActivityScreen(true);
            try
            {
                // The cancellation token from the activity screen is passed to the request, and
                // the blocking call runs on the thread pool so the UI stays responsive.
                MGetCashBookHistoryResponse response = await System.Threading.Tasks.Task.Run(() => MonoServiceEvveTra.EvveTraInstance.GetCashBookHistory(ct));
                // A null response or null history gives an empty list, so the binding never sees
                // null.
                History = response?.History ?? new List<MWCCashbookHistory>();
            }
            catch (Exception exception)
            {
                EvviRel.AppBase.Log.Logger.error(exception);
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("LordaTiaCashBookViewModel_ErrorOnBankTransfer", "Error in comminucation to server."), MessageType.Error);
            }
            finally
            {
                // This runs after both success and failure, so the activity screen never stays up.
                MApplication.Instance.Platform.HideActivityScreen();
            }
        }
    }
}
