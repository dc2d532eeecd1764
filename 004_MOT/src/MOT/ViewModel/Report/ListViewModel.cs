/*
 * Provides a searchable, sortable list screen whose filtering and sorting are delegated to a
 * callback supplied by the caller. Setting SearchFilter treats the text as a scan when the barcode
 * service recognizes its suffix. Otherwise it schedules RefreshList, which resolves
 * SelectedOrdering to an Ordering and passes the filter and its order expression to the callback
 * on the UI thread. Changing SelectedOrdering refreshes the same way, OnScanPre feeds hardware
 * scans back through SearchFilter, and SelectListItem reports a chosen row to the selection
 * callback.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes.Lov;
using MOT.ViewModel.InventoryCounting;

namespace MOT.ViewModel.Report
{
    /// <summary>
    /// One sort option: Key is matched against SelectedOrdering, and RefreshList passes on only
    /// OrderExp, not OracleOrderExp.
    /// </summary>
    public class Ordering : BindableBase
    {
        private string _key;
        public string Key
        {
            get { return _key; }
            set { SetProperty(ref _key, value); }
        }
        
        private string _orderExp;
        public string OrderExp
        {
            get { return _orderExp; }
            set { SetProperty(ref _orderExp, value); }
        }
        
        private string _oracleOrderExp;
        public string OracleOrderExp
        {
            get { return _oracleOrderExp; }
            set { SetProperty(ref _oracleOrderExp, value); }
        }

        private string _description;
        public string Description
        {
            get { return _description; }
            set { SetProperty(ref _description, value); }
        }
    }

    public class ListViewModel<T> : XViewModel
    {
        public delegate void NotifyListItemSelected(T listItem);
        public delegate void NotifySearchFilterUpdated(string filter, string ordering = null);
        
        protected NotifySearchFilterUpdated _onSearchFilterUpdated;

        private ObservableRangeCollection<T> _list;
        public BarcodeService BarcodeService { get; private set; }

        /// <summary>The scanner's suffix, which tells a scanned search text from a typed one.</summary>
        public string ScanSuffix => BarcodeService?.ScanSuffix;

        public ObservableRangeCollection<T> List
        {
            get { return _list; }
            private set { SetProperty(ref _list, value); }
        }

        public NotifyListItemSelected OnListItemSelected { get; protected set; }

        protected string _searchFilter = "";

        public string SearchFilter
        {
            get { return _searchFilter; }
            set
            {
                SetProperty(ref  _searchFilter, value);
                // A value ending with the scanner suffix is processed as a barcode instead of
                // triggering a list refresh.
                if (BarcodeService.SuffixMatch(value))
                {
                    ProcessBarcode();
                }
                else
                {
                    RefreshListFromInput();
                }
            }
        }

        protected virtual void RefreshListFromInput()
        {
            RefreshList();
        }

        public void ProcessBarcode(object o = null)
        {
            // Writes the field directly, so the processed value does not pass through the setter
            // and its suffix check again.
            _searchFilter = BarcodeService.ProcessBarcode(SearchFilter);
        }

        public List<Ordering> OrderingsList { get; set; }

        protected string _selectedOrdering;
        public string SelectedOrdering
        {
            get { return _selectedOrdering; }
            set
            {
                SetProperty(ref  _selectedOrdering, value);
                SortChanged();
            }
        }

        protected virtual void SortChanged()
        {
            RefreshList();
        }

        protected virtual void RefreshList()
        {
            // Runs later on the UI thread, so it reads the filter and ordering that are current at
            // that time, not at the time of the call.
            MApplication.Instance.PostponeExecuteInUI(()=>
            {
                // A key with no match gives a null order expression; the callback is optional and
                // is skipped when absent.
                var ordering = OrderingsList.FirstOrDefault(x => string.Equals(x.Key, _selectedOrdering));
                var orderexp = ordering == null ? null : ordering.OrderExp;
                if (_onSearchFilterUpdated != null)
                {
                    _onSearchFilterUpdated(this._searchFilter, orderexp);
                }
            });
        }
        

        public ListViewModel(ObservableRangeCollection<T> list, NotifyListItemSelected onListItemSelected, NotifySearchFilterUpdated onSearchFilterUpdated = null)
        {
            // Created first because the SearchFilter setter and OnScanPre both depend on it.
            BarcodeService = MLApplication.MLInstance.CreateBarcodeService();

            // Starts empty, so RefreshList finds no ordering rather than failing before any
            // orderings are added.
            OrderingsList = new List<Ordering>();
            List = list;
                
            
            OnListItemSelected = onListItemSelected;
            _onSearchFilterUpdated = onSearchFilterUpdated;
        }

        protected virtual EventResult OnScanPre(MEvent ev)
        {
            MApplication.Instance.Platform.ScanBarcode(delegate (string scan)
            {
                MApplication.Instance.PostponeExecuteInUI(() =>
                {
                    // Assigning through the property routes the scan through the suffix check in
                    // the SearchFilter setter.
                    SearchFilter = scan;
                });
            }, BarcodeService.ScanPrefix, BarcodeService.ScanSuffix);

            return EventResult.Canceled();
        }

        public virtual void SelectListItem(int index)
        {
            if (OnListItemSelected != null)
            {
                OnListItemSelected(List[index]);
            }
        }

        public override void AssignMenuCommands(XScreen xcs)
        {

        }

    }

}
