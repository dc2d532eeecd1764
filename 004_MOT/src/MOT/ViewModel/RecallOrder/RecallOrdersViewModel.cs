/*
 * Lists the stored recall orders and opens one for editing. SelectRecallOrder looks up the order
 * by id. If some other order is marked Active, it first asks for confirmation and passes the
 * chosen order as the message's payload. OK, or no conflict at all, leads to OnOkPre. That method
 * builds the order's view model and screen, returns to this list's screen and navigates to the new
 * screen with NavigationType.Set.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using MOT.Storage;
using MOT.Storage.OM;
using System.Linq;

namespace MOT.ViewModel.RecallOrder
{
    public class RecallOrdersViewModel : XViewModel
    {
        public ObservableRangeCollection<MOT.Storage.OM.RecallOrder> RecallOrders { get; set; }

        public RecallOrdersViewModel()
        {
            // Uses the collection held by RecallOrdersStorage directly.
            this.RecallOrders = MOT.Storage.RecallOrdersStorage.Instance.RecallOrders;
        }

        public void SelectRecallOrder(int id)
        {
            MOT.Storage.OM.RecallOrder ro = this.RecallOrders.FirstOrDefault(x => x.Id == id);
            
            foreach (MOT.Storage.OM.RecallOrder o in this.RecallOrders)
            {
                // The first other active order found opens the dialog, with its Id filling the {0}
                // placeholder. The method then returns without opening anything until OK is
                // chosen.
                if (o.Id != ro.Id && o.Active)
                {
                    MEventHandler ok = new MEventHandler(OnOkPre);
                    MEventHandler cancel = new MEventHandler(OnCancelPre);
                    MApplication.Instance.ShowConfirmMessage(MApplication.Translate("Confirm", "Confirm"),
                        MApplication.Translate("RecallOrders.WrongSelectedRecallOrderConfirmation", "Ausgewählter Rückschubauftrag ist nicht in Bearbeitung. Rückschubauftrag in Bearbeitung ist  {0}! Die Änderungen von Auftrag in Bearbeitung werden verloren. Trotzdem weiter ?", o.Id), ok, cancel, ro);
                    return;
                }
            }
            this.OnOkPre(new MEvent(ro));
        }

        private EventResult OnCancelPre(MEvent ev)
        {
            // Cancel does nothing, leaving the list screen as it is.
            return null;
        }

        private EventResult OnOkPre(MEvent ev)
        {
            MOT.Storage.OM.RecallOrder ro = ev.Additional as MOT.Storage.OM.RecallOrder;
            RecallOrderViewModel vm = MLApplication.MLInstance.MLViewModelFactory.CreateRecallOrderViewModel(ro);
            XScreen v = MLApplication.MLInstance.XViewFatory.CreateRecallOrderView(vm);
            XApplication.Instance.BackToLastScreenModel(this);
            XApplication.Instance.NavigateTo(v, NavigationType.Set);            
            return null;
        }
    }
}
