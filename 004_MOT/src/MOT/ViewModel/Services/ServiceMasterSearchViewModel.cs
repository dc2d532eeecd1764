/*
 * Base view model for searching service masters. It creates the list, forwards a chosen item to
 * the caller's callback, and registers the virtual OnSearchFilterUpdated as the filter callback.
 * It also adds two orderings, by key and by description, and schedules the first refresh on the UI
 * thread. Subclasses change the query by overriding OnSearchFilterUpdated.
 */
using EvviRel;
using EvviRel.AppBase;
using EvviRel.AppBase.Utils;
using MOT.Communication.Datatypes.Task;
using MOT.Managers;
using MOT.Storage.OM;
using MOT.ViewModel.Report;
using MOT.ViewModel.Task;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MOT.ViewModel.Services
{
    public class ServiceMasterSearchViewModel : ListViewModel<ServiceMaster>
    {
        public const string StackMark = ServiceMasterSearchView.HtmlPage;

        public MTask Task { get; private set; }
        protected string Type;

        /// <summary>
        /// This is the result limit this class passes to ServiceMasterManager.Search.
        /// </summary>
        public int maxResults = 50;

        public ServiceMasterSearchViewModel(MTask t, Action<ServiceMaster> onServiceMasterSelected, string type = null) : base(new ObservableRangeCollection<ServiceMaster>(), item =>
        {
            onServiceMasterSelected(item);
        })
        {
            Task = t;
            Type = type;
            // Because the method is virtual, a subclass override is what runs when the filter
            // changes.
            _onSearchFilterUpdated = OnSearchFilterUpdated;
            OrderingsList.Add(new Ordering { Key = "ServiceKey", OrderExp = "Key * 1, Key", Description = MApplication.Translate("ListViewModel_Ordering", "Order by") + " " + MApplication.Translate("ServiceMaster.Key", "Key" ) });
            OrderingsList.Add(new Ordering { Key = "Description", OrderExp = "Description", Description = MApplication.Translate("ListViewModel_Ordering", "Order by") + " " + MApplication.Translate("ServiceMaster.Description", "Description") });
            _selectedOrdering = OrderingsList[0].Key; // _selectedOrdering var to not trigger RefreshList
            // Deferring the first refresh lets a subclass constructor finish assigning its fields
            // before its overridden search runs.
            MLApplication.MLInstance.PostponeExecuteInUI(() =>
            {
                RefreshList();   // Trigger search overriden by child too
            });
        }

        protected virtual void OnSearchFilterUpdated(string filter, string ordering)
        {
            // Call search
            IEnumerable<ServiceMaster> services = ServiceMasterManager.Instance.Search(filter, Type, null, null, maxResults,ordering, false, null, null);
            // A null or empty result clears the list.
            if (services == null || !services.Any())
            {
                List.Clear();
                return;
            }
            List.ReplaceRange(services);
        }

        protected override void RefreshListFromInput()
        {
            if (MLApplication.MLInstance.UIXStyleEnabled) // Prevent RefreshList for each filter update on UIX style
                return;
            base.RefreshListFromInput();
        }

        /// <summary>
        /// The argument is ignored; this is the target of the search icon's Search click binding.
        /// </summary>
        public void Search(object o)
        {
            RefreshList();
        }
    }
}
