/*
 * Lists material search providers and runs a search with the chosen one. The constructor keeps
 * only the providers enabled for the SearchingTarget, calling Initialize(this) on each, and
 * creates the barcode service that cleans the Filter text. Either Initialize overload can then
 * replace or narrow SearchProviders. ProviderSelected looks the provider up in that list, switches
 * the HTML view and starts the search.
 */
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes.Task;
using MOT.Model.Logistics;
using MOT.ViewModel.InventoryCounting;

namespace MOT.ViewModel.Logistic
{
    public class MaterialSearchViewModel : EvviRel.AppBase.X.XViewModel
    {
        public Dictionary<string, bool> SearchContext = new Dictionary<string, bool>();

        private string _filter;

        private string _ProviderHtmlView;

        public MaterialSearchViewModel(SearchingTarget searchingTarget)
        {
            EvviRel.AppBase.Log.Logger.info($"Open {nameof(MaterialSearchViewModel)} for: {searchingTarget}");
            SearchingTarget = searchingTarget;
            BarcodeService = MLApplication.MLInstance.CreateBarcodeService();
            var searchProviders = new List<MaterialSearchProvider>();
            foreach (var searchProvider in MaterialSearch.Instance.SearchProviders)
            {
                if (searchProvider.IsProviderEnabled(SearchingTarget))
                {
                    searchProvider.Initialize(this);
                    searchProviders.Add(searchProvider);
                }
            }

            SearchProviders = searchProviders;

            ScanFilter = new RelayCommand(OnScanFilter);
            // The scan button is visible only when the device has a camera and the user holds the
            // barcode-scanning grant.
            ScanFilter.IsVisible = MApplication.Instance.Platform.IsCameraAvailable() && MLApplication.MLInstance.UserGrants.CanBARCODE_SCANNING(false);
        }

        public string Filter
        {
            get => _filter;
            set => SetProperty(ref _filter, value);
        }

        public RelayCommand ScanFilter { get; private set; }

        public SearchingTarget SearchingTarget { get; private set; }

        public IReadOnlyList<MaterialSearchProvider> SearchProviders { get; private set; }

        public BarcodeService BarcodeService { get; private set; }

        public MaterialSearchProvider Provider { get; set; }

        public string ProviderHtmlView
        {
            get => _ProviderHtmlView;
            set => SetProperty(ref _ProviderHtmlView, value);
        }

        public XViewModel ParentVm { get; set; }

        /// <summary>
        /// The scan result arrives through a callback, and Filter is set inside PostponeExecuteInUI
        /// so that the property change is raised on the UI side.
        /// </summary>
        private void OnScanFilter(object userdata)
        {
            MApplication.Instance.Platform.ScanBarcode(scan =>
                                                       {
                                                           MApplication.Instance.PostponeExecuteInUI(() => { Filter = BarcodeService.FilterBarcode(scan); });
                                                       },
                                                       BarcodeService.ScanPrefix,
                                                       BarcodeService.ScanSuffix);
        }
        

        /// <summary>
        /// Replaces the list built by the constructor with the providers active for the task. A
        /// mismatch in business organization between task and vanstock only produces an info
        /// message, and the list is still replaced.
        /// </summary>
        public virtual void Initialize(MTask task)
        {
            SearchProviders = MaterialSearch.Instance.GetProvidersActiveForTask(task).ToList();
            var correct = MaterialSearch.Instance.CheckVanstockTaskBusinessOrganization(task);
            if (!correct)
            {
                MLApplication.MLInstance.ShowMessage("Info", "Current task and vanstock have not the same boid", MessageType.Info);
            }
        }

        /// <summary>
        /// Keeps only the providers whose ProviderKey equals the key. A null or empty key leaves
        /// the list unchanged, and an unknown key leaves it empty.
        /// </summary>
        public virtual void Initialize(string providerKey)
        {
            if (providerKey.IsNullOrEmpty()) return;
            this.SearchProviders =
                new List<MaterialSearchProvider>(SearchProviders.Where(x => x.ProviderKey == providerKey).ToList());
        }

        /// <summary>
        /// Provider is cleared first, so an unknown key leaves it null and returns without a
        /// search. On a match, the view and navigation change before the search runs with Filter
        /// passed through FilterBarcode.
        /// </summary>
        public virtual void ProviderSelected(string providerKey)
        {
            Provider = null;
            var provider = SearchProviders.FirstOrDefault(x => x.ProviderKey == providerKey);
            if (provider == null)
                return;
            Provider = provider;
            ProviderHtmlView = provider.HtmlView;
            XApplication.Instance.BackToFirstScreenModel(this);

            provider.Search(this, BarcodeService.FilterBarcode(Filter));
        }
    }
}
