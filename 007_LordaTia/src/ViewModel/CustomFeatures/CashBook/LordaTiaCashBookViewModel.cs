/*
 * Runs the cash book menu: each handler creates a view model, asks the app's view factory (cast to
 * LordaTiaViewFactory) for the matching screen, unwinds navigation to this menu's marker, then
 * navigates to the new screen. The bank transfer handler first fetches new cash book entries off
 * the calling thread behind an activity screen.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.X;
using MOT;
using System;
using System.Threading;
using System.Threading.Tasks;
using EvveTra;
using EvveTra.Communication;
using EvveTra.Communication.Datatypes.Cashbook;

namespace LordaTia.ViewModel.CustomFeatures.CashBook
{
    public class LordaTiaCashBookViewModel : XViewModel
    {
        /// <summary>
        /// Marker name for this menu; every handler returns to it with BackToPreviousMarker before
        /// pushing the next screen.
        /// </summary>
        new public const string Stackmark = nameof(LordaTiaCashBookViewModel);

        public async void OnBankTransfer()
        {
            // The token returned with the activity screen is handed to the server fetch below.
            System.Nullable<CancellationToken> ct = MApplication.Instance.Platform.ShowActivityScreen(true);
            MNewCashBookEntriesResult? cashBookEntries = null;
            try
            {
                // Task.Run moves the server call off the calling thread; anything it throws
                // resurfaces at the await and lands in the catch.
                cashBookEntries = await System.Threading.Tasks.Task.Run(() => MonoServiceEvveTra.EvveTraInstance.GetNewCashBookEntries(ct));
            }
            catch (Exception exception)
            {

                EvviRel.AppBase.Log.Logger.error(exception);
                EvviRel.AppBase.MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("LordaTiaCashBookViewModel_ErrorOnBankTransfer", "Error in comminucation to server."), MessageType.Error);
            }
            finally
            {
                // Runs on success and on failure, so the activity screen is hidden either way.
                MApplication.Instance.Platform.HideActivityScreen();
            }

            // After an exception, or if the fetch returned null, the entries stay null and no
            // navigation happens.
            if (cashBookEntries != null)
            {
                LordaTiaCashBookBankTransferViewModel vm = new LordaTiaCashBookBankTransferViewModel(cashBookEntries);
                XScreen gui = ((LordaTiaViewFactory)EvveTra.EvveTraApplication.EvveTraInstance.XViewFatory).CreateCashbookBankTransferView(vm);
                XApplication.Instance.BackToPreviousMarker(Stackmark);
                XApplication.Instance.NavigateTo(gui);
            }

        }
        public void OnCashbookOverview()
        {
            LordaTiaCashBookOverviewViewModel viewModel = new LordaTiaCashBookOverviewViewModel();
            XScreen gui = ((LordaTiaViewFactory)EvveTra.EvveTraApplication.EvveTraInstance.XViewFatory).CreateCashbookOverviewView(viewModel);
            XApplication.Instance.BackToPreviousMarker(Stackmark);
            XApplication.Instance.NavigateTo(gui);
        }


        public void OnCashbookArchive()
        {
            LordaTiaCashBookArchiveViewModel viewModel = new LordaTiaCashBookArchiveViewModel();
            XScreen gui = ((LordaTiaViewFactory)EvveTra.EvveTraApplication.EvveTraInstance.XViewFatory).CreateCashbookArchiveView(viewModel);
            XApplication.Instance.BackToPreviousMarker(Stackmark);
            XApplication.Instance.NavigateTo(gui);
        }
    }
}
