/*
 * Drives the network location search list, loading up to 50 matches for the current filter and
 * ordering into the inherited list and passing a chosen location to the caller's callback.
 */
using System.Linq.Expressions;
using System.Linq;
using EvviRel.AppBase;
using EvviRel.AppBase.Utils;
using MOT.ViewModel.Report;
using MOT.Managers;
using MOT.Storage.OM;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.X;
using AppBase.UIXView.KOBinding.JS;
using MOT.ViewModel.Services;
using System;
using System.Collections.Generic;

namespace MOT.ViewModel.Services
{
    public class NetworkLocationSearchViewModel :
    ListViewModel<NetworkLocation>
    {
        public const string StackMark = "/networklocation/NetworkLocationSearch.html";

        public NetworkLocationSearchViewModel(Action<NetworkLocation> onNetworkLocationSelected)
            : base(new ObservableRangeCollection<NetworkLocation>(), (item) =>
            {
                onNetworkLocationSelected(item);
            }, null)
        {
            // Routes filter updates from the base list to this class's search.
            _onSearchFilterUpdated = OnSearchFilterUpdated;
            OrderingsList.Add(new Ordering() { Key = "Station", OrderExp = "Station", Description = MApplication.Translate("ListViewModel_Ordering", "Order by") + " " + MApplication.Translate("NetworkLocation.Station", "Station") });
            // Only one ordering exists, so station order is preselected.
            _selectedOrdering = OrderingsList[0].Key;
            // The first load is postponed to the UI thread, so it runs after construction has
            // finished.
            MLApplication.MLInstance.PostponeExecuteInUI(() =>
            {
                this.RefreshList();
            });
        }


        /// <summary>
        /// A null or empty search result clears the list; otherwise the whole list is replaced by
        /// the results.
        /// </summary>
        protected virtual void OnSearchFilterUpdated(string filter, string ordering)
        {

            var locations = NetworkLocationManager.Instance.Search(filter, 50, ordering);
            if (locations == null || !(locations.Any()))
            {
                List.Clear();
                return;
            }
            List.ReplaceRange(locations);
        }


        /// <summary>
        /// Bound to the view's search icon; the argument is ignored.
        /// </summary>
        public void Search(object o)
        {
            this.RefreshList();
        }
    }
}
