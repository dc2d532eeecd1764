/*
 * Lets the user filter a cached price list by product family and model text, and sends the chosen
 * price-list id back to the screen that opened it. The constructor loads the whole price list once
 * and builds the family combo with a leading "-" entry. It then wires the filter command and the
 * OK and Cancel menu handlers. OnFilter rebuilds FilteredPriceList from the cached list each time
 * it runs. OnSelectPriceListElement must be called before OK, because OK raises
 * AddPriceListAppliance with the last recorded id and then returns to the exchange proposal
 * marker.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes.Lov;
using MOT.ViewModel.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using LordaTia.Storage;

namespace LordaTia.ViewModel.OfferP2C
{
    public class EvveTraExchangeApplianceResearch : XViewModel
    {
        /// <summary>
        /// Subscribers receive the price-list id from _lastSelectedPriceListID, which is -1 when
        /// nothing has been selected.
        /// </summary>
        public delegate void AddApplianceFromPricelistHandler(int x);
        public event AddApplianceFromPricelistHandler AddPriceListAppliance;

        /// <summary>
        /// Stays -1 until OnSelectPriceListElement is called, and OK does not reset it afterwards.
        /// </summary>
        private int _lastSelectedPriceListID = -1;
        public void OnSelectPriceListElement(int priceListID)
        {
            _lastSelectedPriceListID = priceListID;
        }

        protected MMenuCommand miOk = new MMenuCommand(MApplication.GuiTranslate("Ok", "Ok"), null);
        protected MMenuCommand miCancel = new MMenuCommand(MApplication.GuiTranslate("Cancel", "Cancel"), null);

        List<WcSeP2CPriceListElement> _priceList;
        ObservableRangeCollection<WcSeP2CPriceListElement> _filteredPriceList;
        public ObservableRangeCollection<WcSeP2CPriceListElement> FilteredPriceList { get { return _filteredPriceList; } set { SetProperty(ref _filteredPriceList, value); } }

        ComboInfo _prodFamily;
        public ComboInfo ProdFamily { get { return _prodFamily; } set { SetProperty(ref _prodFamily, value); } }
        public RelayCommand FilterCommand { get; private set; }

        string _modelFilter;
        public string ModelFilter { get { return _modelFilter; } set { SetProperty(ref _modelFilter, value); } }

        public EvveTraExchangeApplianceResearch()
        {


            // Must run before any filtering, because OnFilter reads _priceList without a null
            // check.
            LoadData();
            ProdFamily = new ComboInfo();
            ProdFamily.ListLOV = LordaTiaApplication.LordaTiaInstance.P2CPriceListManager.GetP2CProductFamilyList().OrderBy(e => e.Text).ToList();

            // The "-" entry is inserted after sorting so that it stays first; OnFilter treats "-"
            // as no restriction on family.
            ProdFamily.ListLOV.Insert(0, new MLOVEntry() { Code = "-", Text = "-" });
            ProdFamily.SelectedEntry = "-";
            // With an empty filter, Contains("") matches every model, so the first filter run
            // keeps all elements of the selected family.
            ModelFilter = "";

            // Stays empty until FilterCommand runs; the constructor does not filter.
            FilteredPriceList = new ObservableRangeCollection<WcSeP2CPriceListElement>();


            FilterCommand = new RelayCommand(OnFilter);
            // The navigation for OK and Cancel is done inside these pre handlers.
            miOk.OnEvent.OnEventPre = OnOkPre;
            miCancel.OnEvent.OnEventPre = OnCancelPre;
        }

        private EventResult OnOkPre(MEvent ev)
        {
            if (AddPriceListAppliance != null)
            {
                AddPriceListAppliance.Invoke(_lastSelectedPriceListID);
            }
            XApplication.Instance.BackToPreviousMarker("Stackmark_ExchangeProposal");
            return EventResult.Canceled();
        }

        private EventResult OnCancelPre(MEvent ev)
        {
            XApplication.Instance.BackToPreviousMarker("Stackmark_ExchangeProposal");
            return EventResult.Canceled();
        }

        private void OnFilter(object userdata)
        {

            //Filter

            var filteredList = new List<WcSeP2CPriceListElement>();
            // Both branches require the model to contain ModelFilter, ignoring case. For example,
            // with family "-" and filter "ab", a model "xAbz" from any family is kept; with family
            // "F1", only elements whose ProdFamily equals "F1" are kept, so elements without a
            // family appear only under "-".
            filteredList.AddRange(_priceList.Where(elem => (ProdFamily.GetSelectedEntryCode() == "-" && elem.Model.ToUpper().Contains(ModelFilter.ToUpper()))
                                                    || (ProdFamily.GetSelectedEntryCode().Equals(elem.ProdFamily) && elem.Model.ToUpper().Contains(ModelFilter.ToUpper()))));

            // Checks the full cached list, not the filtered one, so the message appears on every
            // filter run while any element lacks a family; filtering still continues.
            if (_priceList.Count(elem => elem.ProdFamily == null) > 0)
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Warning", "Warning"), MApplication.Translate("ResearchApplianceP2C_Alert", "Found at least one element in PriceList that have No ProductFamily defined. Please signal this to you backdesk."), MessageType.Info);
            }

            // Refilled in place, so the bound collection instance stays the same.
            FilteredPriceList.Clear();
            FilteredPriceList.AddRange(filteredList);
        }

        /// <summary>
        /// Loads _priceList (all) from DB
        /// </summary>
        private void LoadData()
        {
            var pl = LordaTiaApplication.LordaTiaInstance.P2CPriceListManager.GetP2CPriceList().ToList();
            _priceList = new List<WcSeP2CPriceListElement>(pl);
        }
        public override void AssignMenuCommands(XScreen xcs)
        {
            xcs.AddMenuElement(miOk);
            xcs.AddMenuElement(miCancel);
        }
    }
}
